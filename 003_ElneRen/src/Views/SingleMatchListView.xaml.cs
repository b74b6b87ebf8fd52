/*
 * Xamarin.Forms view for a list of matches. The constructor adds the shared live-score and
 * settings view models to the application resources before InitializeComponent, so they exist when
 * the XAML loads. Each click handler vibrates where the device allows, reads a value from the
 * sender control's Tag and passes it to the shared live-score model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using ElneRen.Entities;
using ElneRen.ViewModel;
using GalaSoft.MvvmLight.Command;
using ElneRen.UserControl;


namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleMatchListView : ContentView
    {
        LiveScoreListModel _model;
        public SingleMatchListView()
        {
            // The ContainsKey checks stop later instances of this view from adding a key that is
            // already present, which Add would reject with an exception.
            if (!Application.Current.Resources.ContainsKey("LiveScoreListViewModel"))
            {
                Application.Current.Resources.Add("LiveScoreListViewModel", App.LiveScoreListModel);
            }
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }
            InitializeComponent();
            _model = App.LiveScoreListModel;

        }
       
       

        private void SingleMatchListView_BindingContextChanged(object sender, EventArgs e)
        {
 
        }

        private async void visulizzaDettaglioPartite_Click(object sender, EventArgs e)
        {
            vibrazioneButton_Click(null, null);
            // The sender must be a MyBaseControl whose Tag holds the match id as a string, or the
            // casts throw.
            string partitaId = (string)((ElneRen.UserControl.MyBaseControl)sender).Tag;
            App.LiveScoreListModel.PartitaId = partitaId;
            // The command reads no id from its argument; the match id was stored on the model
            // first.
            await _model.VisualizzaDettaglioLiveScoreCommand.Execute("");
        }


        private void btnVideo_Clicked(object sender, EventArgs e)
        {
            // Here the Tag holds a DetailMatchEnt; a null Tag yields null, which the check below
            // skips.
            var partita = (DetailMatchEnt)((ElneRen.UserControl.MyBaseControl)sender).Tag;
            if (partita != null && _model.MostraVideoPartitaCommand.CanExecute(partita))
            {
                _model.MostraVideoPartitaCommand.Execute(partita);
            }
        }

        private void btnPushAltrePartite_Clicked(object sender, EventArgs e)
        {
            if (ElneRen.Common.Global.VibrationService.CanVibrate)
                ElneRen.Common.Global.VibrationService.Vibrate();

            string cf = (string)((MyBaseControl)sender).Tag;
            // A null or empty Tag means there is nothing to push, so nothing is sent.
            if (cf != null && cf!="")
            {
                _model.PushAltraPartita(cf);
            }
        }

        /// <summary>
        /// Also called with null arguments from the detail handler, so it must never use sender or
        /// e.
        /// </summary>
        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (ElneRen.Common.Global.VibrationService.CanVibrate)
                ElneRen.Common.Global.VibrationService.Vibrate();
           
        }
    }
}
