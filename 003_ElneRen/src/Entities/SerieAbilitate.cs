/*
 * Represents one enabled series or competition as an observable settings row. Every property
 * stores its value and then raises a change event through the base class, with no equality check,
 * so assigning the same value still notifies. The field initializers set the defaults that a
 * freshly created row shows before any data is applied.
 */
using ElneRen.Services;
using ElneRen.ViewModel;
using Plugin.Settings;
using System.Runtime.Serialization;


namespace ElneRen.Entities
{
    public class SerieAbilitate : NotifyPropertyChanged
    {
        /// <summary>
        /// Text fields start as empty strings rather than null, so bindings and string calls on a
        /// new row see an empty value; only Stemma starts null.
        /// </summary>
        string _key = "";
        string _descrizione = "";
        string _xmlSoccerHttp = "";
        string _nome = "";
        string _paese = "";
        /// <summary>
        /// All five flags default to true, so a new row is enabled, shown as a championship,
        /// checked and offering player detail and per-team news until told otherwise.
        /// </summary>
        bool _campionato = true;
        bool _abilitato = true;
        bool _dettaglioGiocatori = true;
        bool _newsPerSquadra = true;
        bool _checked = true;
        /// <summary>
        /// Both default to the same code "FA"; a row that is never configured keeps it.
        /// </summary>
        string _stagioneCorrente = "FA";
        string _fonteGiocatori = "FA";
        string _stemma;
        /// <summary>
        /// Ordine starts at 0, so rows never given an order all share the lowest value;
        /// UtilizzaGiornate starts false.
        /// </summary>
        int _ordine = 0;
        bool _utilizzaGiornate;
        public string Key
        {
            get
            {
                return _key;
            }

            set
            {
                _key = value;
                this.RaisePropertyChanged("Key");
            }
        }

        public string Descrizione
        {
            get
            {
                return _descrizione;
            }

            set
            {
                _descrizione = value;
                this.RaisePropertyChanged("Descrizione");
            }
        }

        public string XmlSoccerHttp
        {
            get
            {
                return _xmlSoccerHttp;
            }

            set
            {
                _xmlSoccerHttp = value;
                this.RaisePropertyChanged("XmlSoccerHttp");
            }
        }

        public string Nome
        {
            get
            {
                return _nome;
            }

            set
            {
                _nome = value;
                this.RaisePropertyChanged("Nome");
            }
        }

        public string Paese
        {
            get
            {
                return _paese;
            }

            set
            {
                _paese = value;
                this.RaisePropertyChanged("Paese");
            }
        }

        public bool Campionato
        {
            get
            {
                return _campionato;
            }

            set
            {
                _campionato = value;
                this.RaisePropertyChanged("Campionato");
            }
        }

        public bool Abilitato
        {
            get
            {
                return _abilitato;
            }

            set
            {
                _abilitato = value;
                this.RaisePropertyChanged("Abilitato");
            }
        }


        public bool DettaglioGiocatori
        {
            get
            {
                return _dettaglioGiocatori;
            }

            set
            {
                _dettaglioGiocatori = value;
                this.RaisePropertyChanged("DettaglioGiocatori");
            }
        }

        public bool NewsPerSquadra
        {
            get
            {
                return _newsPerSquadra;
            }

            set
            {
                _newsPerSquadra = value;
                this.RaisePropertyChanged("NewsPerSquadra");
            }
        }

        /// <summary>
        /// Checked is separate from Abilitato: both start true and each notifies independently, so
        /// a view can bind one to a selection box without touching the other.
        /// </summary>
        public bool Checked
        {
            get
            {
                return _checked;
            }

            set
            {
                _checked = value;
                this.RaisePropertyChanged("Checked");
            }
        }

        /// <summary>
        /// This DataMember attribute is the only serialization marker in the class; the other
        /// properties carry none.
        /// </summary>
        [DataMember]
        public string Stemma
        {
            get
            {
                return _stemma;
            }

            set
            {
                _stemma = value;
                this.RaisePropertyChanged("Stemma");
            }
        }

        /// <summary>
        /// Settable at runtime; changing it raises its own event, so views bound to the season code
        /// refresh.
        /// </summary>
        public string StagioneCorrente
        {
            get
            {
                return _stagioneCorrente;
            }

            set
            {
                _stagioneCorrente = value;
                this.RaisePropertyChanged("StagioneCorrente");
            }
        }

        public string FonteGiocatori
        {
            get
            {
                return _fonteGiocatori;
            }

            set
            {
                _fonteGiocatori = value;
                this.RaisePropertyChanged("FonteGiocatori");
            }
        }

        /// <summary>
        /// Plain integer with no range check; negative or duplicate values are stored as given.
        /// </summary>
        public int Ordine
        {
            get
            {
                return _ordine;
            }

            set
            {
                _ordine = value;
                this.RaisePropertyChanged("Ordine");
            }
        }

        public bool UtilizzaGiornate
        {
            get
            {
                return _utilizzaGiornate;
            }

            set
            {
                _utilizzaGiornate = value;
                this.RaisePropertyChanged("UtilizzaGiornate");
            }
        }
    }
}
