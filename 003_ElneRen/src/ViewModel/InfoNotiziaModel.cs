/*
 * Backs the page that shows a single news item. Setting NotiziaEnt raises a change notification so
 * the page's bindings refresh. The close command pops the page held in View off its navigation
 * stack.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using Newtonsoft.Json;
using System.Xml.XPath;
using System.ServiceModel.Syndication;
using System.Net.Http;
using System.Security;
using Xamarin.Forms;

namespace ElneRen.ViewModel
{
    public class InfoNotiziaModel : ModelBase
    {
        private NotiziaEnt notiziaEnt;

        public InfoNotiziaModel()
        {
            ChiudiFinestraCommand = new RelayCommand(ChiudiFinestra, CanChiudiFinestra);
        }

        /// <summary>
        /// Only settable from outside, and it must be assigned before ChiudiFinestraCommand runs,
        /// because ChiudiFinestra navigates through it.
        /// </summary>
        public InfoNotiziaPage View { private get; set; }

        public NotiziaEnt NotiziaEnt
        {
            get { return notiziaEnt; }
            set { notiziaEnt = value; RaisePropertyChanged("NotiziaEnt"); }
        }

        public RelayCommand ChiudiFinestraCommand { get; private set; }

        private bool CanChiudiFinestra()
        {
            return true;
        }

        private async void ChiudiFinestra()
        {
            await View.Navigation.PopAsync();
        }
    }
}
