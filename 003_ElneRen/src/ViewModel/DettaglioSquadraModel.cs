/*
 * Gives a team-detail screen read-only access to the team and series currently held in Global, and
 * commands that open that team's news, squad and calendar. Each navigation command hands the
 * selected team to the matching command on App.MainModel, which does the actual work. The team is
 * read from Global when a command runs, so it is whichever team is selected at that moment.
 */
namespace ElneRen.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using ElneRen.Common;
    using ElneRen.Entities;

    public partial class DettaglioSquadraModel : ModelBase
    {
        public DettaglioSquadraModel()
        {
            // The detail command is built on the project's AsyncCommand type; the other three are
            // plain RelayCommands.
            this.VisualizzaDettaglioSquadraCommand = new ElneRen.Common.AsyncCommand(this.VisualizzaDettaglioSquadra, this.CanVisualizzaDettaglioSquadra);
            this.VisualizzaNotizieSquadraCommand = new RelayCommand(this.VisualizzaNotizieSquadra, this.CanVisualizzaNotizieSquadra);
            this.VisualizzaRosaSquadraCommand = new RelayCommand(this.VisualizzaRosaSquadra, this.CanVisualizzaRosaSquadra);
            this.VisualizzaCalendarioCommand = new RelayCommand(this.VisualizzaCalendario, this.CanVisualizzaCalendario);
        }

        public void Inizializza()
        {
        }

        /// <summary>
        /// Squadra Selezionata dal Menu
        /// </summary>
        public SquadraEnt SquadraSelezionata
        {
            get
            {
                // The value is read from Global on every access, and this getter raises no change
                // notification of its own.
                return Global.SquadraSelezionata;
            }
        }

        /// <summary>
        /// Serie Selezionata dal Menu
        /// </summary>
        public SerieAbilitate SerieSelezionata
        {
            get
            {
                return Global.SerieSelezionata;
            }
        }

        #region VisualizzaNotizieSquadra

        /// <summary>
        /// Visualizza le notizie Squadra
        /// </summary>
        public RelayCommand VisualizzaNotizieSquadraCommand { get; set; }
        private bool CanVisualizzaNotizieSquadra()
        {
            // Always true, so the news command is always enabled; the same holds for the squad and
            // calendar commands.
            return true;
        }
        private void VisualizzaNotizieSquadra()
        {
            // The selected team is passed as the command parameter, so the main model decides
            // which screen opens for it.
            App.MainModel.NotizieAltraSquadraCommand.Execute(this.SquadraSelezionata);
        }

        #endregion

        #region VisualizzaRosaSquadra

        /// <summary>
        /// Visualizza la rosa della Squadra
        /// </summary>
        public RelayCommand VisualizzaRosaSquadraCommand { get; set; }
        private bool CanVisualizzaRosaSquadra()
        {
            return true;
        }

        public bool VisualizzaRosaSquadraIsVisible
        {
            get
            {
                // The squad is shown if either the team or the series allows player detail. Both
                // Global values must be non-null when this is read.
                return this.SquadraSelezionata.DettaglioGiocatori || this.SerieSelezionata.DettaglioGiocatori;
            }
        }

        private void VisualizzaRosaSquadra()
        {
            App.MainModel.RosaAltraSquadraCommand.Execute(this.SquadraSelezionata);
        }

        #endregion

        #region VisualizzaCalendario

        /// <summary>
        /// Visualizza il Calendario delle altre squadre
        /// </summary>
        public RelayCommand VisualizzaCalendarioCommand { get; set; }
        private bool CanVisualizzaCalendario()
        {
            return true;
        }
        private void VisualizzaCalendario()
        {
            // Same forwarding pattern as the news and squad commands, with the current team as the
            // parameter.
            App.MainModel.CalendarioAltraSquadraCommand.Execute(this.SquadraSelezionata);
        }

        #endregion

    }
}
