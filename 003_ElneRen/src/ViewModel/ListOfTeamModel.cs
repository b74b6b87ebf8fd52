/*
 * Drives the page that lists the other teams in the favourite team's league. ElencoSquadre fills
 * the list from Global.SquadreList, tells the page to rebuild, then records a usage entry. Each
 * per-team command forwards the chosen team to the matching command on App.MainModel. View must be
 * set before ElencoSquadreCommand runs.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Linq;

namespace ElneRen.ViewModel
{
    public class ListOfTeamModel : ModelBase
    {
        private ICloudService ParseService;

        private System.Collections.Generic.IList<SquadraEnt> _squadreList;

        public ListOfTeamModel()
        {
            ElencoSquadreCommand = new RelayCommand(ElencoSquadre, CanElencoSquadre);
            VisualizzaNotizieSquadraCommand =new RelayCommand<SquadraEnt>(VisualizzaNotizieSquadra,CanVisualizzaNotizieSquadra);
            VisualizzaRosaSquadraCommand = new RelayCommand<SquadraEnt>(VisualizzaRosaSquadra, CanVisualizzaRosaSquadra);
            VisualizzaCalendarioCommand = new RelayCommand<SquadraEnt>(VisualizzaCalendario, CanVisualizzaCalendario);

            ParseService=App.CreateService.CloudService();
        }

        public async void Inizializza()
        {
            // Resets the list to empty without raising a SquadreList change.
            _squadreList=new System.Collections.Generic.List<SquadraEnt>();
        }

        public ListOfTeamPage View { get; set; }

        public RelayCommand ElencoSquadreCommand { get; private set; }

        private bool CanElencoSquadre()
        {
            return true;
        }

        private void ElencoSquadre()
        {
            // Assigns the field directly, so no SquadreList change event fires. The page rebuilds
            // through CreaListaSquadre instead, which must come after this assignment so it sees
            // the new list.
            _squadreList = GetSquadre();
            View.CreaListaSquadre();

            App.MainModel.AggiungiUtilizzoApp("other", "list", "");
        }

        public System.Collections.Generic.IList<SquadraEnt> SquadreList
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

        public RelayCommand<SquadraEnt> VisualizzaNotizieSquadraCommand { get; set; }

        private bool CanVisualizzaNotizieSquadra(SquadraEnt team)
        {
            return true;
        }

        private async void VisualizzaNotizieSquadra(SquadraEnt team)
        {
            App.MainModel.NotizieAltraSquadraCommand.Execute(team);
        }

        public RelayCommand<SquadraEnt> VisualizzaRosaSquadraCommand { get; set; }

        private bool CanVisualizzaRosaSquadra(SquadraEnt team)
        {
            return true;
        }

        private void VisualizzaRosaSquadra(SquadraEnt team)
        {
            App.MainModel.RosaAltraSquadraCommand.Execute(team);
        }

        public RelayCommand<SquadraEnt> VisualizzaCalendarioCommand { get; set; }

        private bool CanVisualizzaCalendario(SquadraEnt team)
        {
            return true;
        }

        private void VisualizzaCalendario(SquadraEnt team)
        {
            App.MainModel.CalendarioAltraSquadraCommand.Execute(team);
        }

        public System.Collections.Generic.IList<SquadraEnt> GetSquadre()
        {
            // Keeps teams whose name differs from the favourite's and whose league matches after
            // lower-casing both sides. For example, with a favourite in serie "A", a differently
            // named team in serie "a" is kept. This throws if Global.SquadraPreferita or any
            // team's Serie is null.
            return Global.SquadreList.Values.Where(s=>s.Nome!= Global.SquadraPreferita.Nome && s.Serie.ToLower()==Global.SquadraPreferita.Serie.ToLower()).ToList();
        }
    }
}
