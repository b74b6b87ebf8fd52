/*
 * Manages the user's favourite team. It lists the teams of the favourite's series from
 * Global.SquadreList and tracks the selection being edited (SquadraPreferita) against the saved
 * one (SquadraPreferitaOld). The choice is persisted by name in the settings store. Setting or
 * removing the favourite updates the shared Global and App fields and re-registers the cloud push
 * channel under the team name. The two visibility properties compare the current and saved
 * selections so the page shows either a set button or a remove button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Views;
using Plugin.Settings;
using ElneRen.Services;
using HtmlAgilityPack;
using System.Net.Http;
using System.Timers;
using System.Net.Http.Headers;

namespace ElneRen.ViewModel
{
    public class SquadraPreferitaModel : ModelBase
    {        
        private ICloudService CloudService;

        public SquadraPreferitaModel()
        {
            ElencoSquadreCommand = new AsyncCommand(ElencoSquadre, CanElencoSquadre);
            SettaSquadraPreferitaCommand = new RelayCommand(SettaSquadraPreferita, CanSettaSquadraPreferita);
            RimuoviSquadraPreferitaCommand = new RelayCommand(RimuoviSquadraPreferita, CanRimuoviSquadraPreferita);

            CloudService = App.CreateService.CloudService();            
        }

        public SquadraPreferitaPage View { get; set; }

        /// <summary>
        /// Starts from an empty list, runs the listing command and, if a team name was saved, looks
        /// it up by Nome in the list. A name not found there at this point leaves both selections
        /// null.
        /// </summary>
        public async void Inizializza()
        {
            _squadreList = new List<SquadraEnt>();
            var squadraPreferita = CrossSettings.Current.GetValueOrDefault("SquadraPreferita", "");

            // Goes through App.SquadraPreferitaModel rather than calling this instance's command
            // directly.
            App.SquadraPreferitaModel.ElencoSquadreCommand.Execute("");

            if (squadraPreferita != "")
            {
                SquadraPreferita = _squadreList.Where(s => s.Nome == squadraPreferita).FirstOrDefault();
                SquadraPreferitaOld = SquadraPreferita;
            }
            else
            {
                SquadraPreferita = null;
                SquadraPreferitaOld = null;
            }            
        }

        /// <summary>
        /// SquadraPreferita is the current selection from the page; SquadraPreferitaOld is the one
        /// last saved. The two are compared by Nome.
        /// </summary>
        public SquadraEnt SquadraPreferita { get; set; }
        public SquadraEnt SquadraPreferitaOld { get; set; }

        public AsyncCommand ElencoSquadreCommand { get; private set; }

        private bool CanElencoSquadre()
        {
            return true;
        }

        private async Task ElencoSquadre()
        {
            SquadreList = await GetSquadre();            

            App.MainModel.AggiungiUtilizzoApp("other", "list", "");

            RaisePropertyChanged("SquadreList");
        }

        private IList<SquadraEnt> _squadreList;
        public IList<SquadraEnt> SquadreList
        {
            get
            {                
                return _squadreList;
            }
            set
            {
                _squadreList = value;
                RaisePropertyChanged("SquadreList");
            }
        }

        /// <summary>
        /// Callers use this after changing SquadraPreferita, since that auto-property raises no
        /// notification itself.
        /// </summary>
        public void AggiornaButtonSquadraPreferita()
        {
            RaisePropertyChanged("SettaSquadraPreferitaIsVisible");
            RaisePropertyChanged("RimuoviSquadraPreferitaIsVisible");
        }

        /// <summary>
        /// Exactly one of the two visibility properties is true at any time. If either selection is
        /// null, only this one is. Otherwise this one is true when the names differ and the remove
        /// button's when they match.
        /// </summary>
        public bool SettaSquadraPreferitaIsVisible
        {
            get
            {
                if (SquadraPreferita == null || SquadraPreferitaOld == null)
                    return true;
                else
                    return SquadraPreferita.Nome != SquadraPreferitaOld.Nome;
            }
        }

        public bool RimuoviSquadraPreferitaIsVisible
        {
            get
            {
                if (SquadraPreferita == null || SquadraPreferitaOld == null)
                    return false;
                else
                    return SquadraPreferita.Nome == SquadraPreferitaOld.Nome;
            }
        }

        public RelayCommand SettaSquadraPreferitaCommand { get; set; }

        private bool CanSettaSquadraPreferita()
        {
            return true;                
        }

        private async void SettaSquadraPreferita()
        {            
            if (SquadraPreferita == null)
                return;

            // Stored by name, so Inizializza can resolve it against the team list on the next
            // start.
            CrossSettings.Current.AddOrUpdateValue("SquadraPreferita", SquadraPreferita.Nome);            
            SquadraPreferitaOld = SquadraPreferita;
           
            RaisePropertyChanged("SettaSquadraPreferitaIsVisible");
            RaisePropertyChanged("RimuoviSquadraPreferitaIsVisible");

            //Carico la squadra preferita nelle global
            Global.SquadraPreferita = SquadraPreferita;
            
            Global.SquadraSelezionata = SquadraPreferita;            

            App.SquadraPreferita = Global.SquadraPreferita.Nome;
            App.SquadraId = Global.SquadraPreferita.XmlSoccerTeamID;

            // Reassigning a copy hands bindings a new list instance along with the change
            // notification raised by the setter.
            SquadreList = SquadreList.ToList();

            CloudService.InizializzaCanalePush(Global.SquadraPreferita.Nome);
        }

        public RelayCommand RimuoviSquadraPreferitaCommand { get; set; }

        private bool CanRimuoviSquadraPreferita()
        {
            return true;
        }

        private void RimuoviSquadraPreferita()
        {
            // Only the saved selection is cleared. SquadraPreferita stays, so afterwards the set
            // button shows again.
            SquadraPreferitaOld = null;
            CrossSettings.Current.Remove("SquadraPreferita");            

            RaisePropertyChanged("SettaSquadraPreferitaIsVisible");
            RaisePropertyChanged("RimuoviSquadraPreferitaIsVisible");

            // Falls back to the Global.SquadreList entry whose key is "calcio", compared
            // case-insensitively. The lines after it require that key to exist.
            Global.SquadraPreferita = Global.SquadreList.Where(s => s.Key.ToLower() == "calcio").FirstOrDefault().Value;
            
            Global.SquadraSelezionata = Global.SquadraPreferita;

            App.SquadraPreferita = Global.SquadraPreferita.Nome;
            App.SquadraId = Global.SquadraPreferita.XmlSoccerTeamID;

            CloudService.InizializzaCanalePush(Global.SquadraPreferita.Nome);

            SquadreList = SquadreList.ToList();
        }               

        /// <summary>
        /// Lists single teams (MultiTeam false) in the same series as Global.SquadraPreferita,
        /// comparing series case-insensitively, so Global.SquadraPreferita must already be set. It
        /// completes synchronously despite the Task return type.
        /// </summary>
        public async Task<IList<SquadraEnt>> GetSquadre()
        {
            return Global.SquadreList.Values.Where(s => s.MultiTeam == false && s.Serie.ToLower() == Global.SquadraPreferita.Serie.ToLower()).ToList();            
        }
    }
}
