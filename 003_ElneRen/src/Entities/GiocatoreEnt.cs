/*
 * Holds data objects for players and for a voting screen. GiocatoreEnt carries a player's
 * identifiers in two external sources, personal and contract details and two nullable ratings.
 * Only Foto and FotoSmall notify listeners when they change, so the other fields must be set
 * before the object is bound. VotoGiocatoriEnt pairs a player id with an integer vote and has no
 * notification. Voto is a fully observable row whose every setter raises a change event through
 * the base class.
 */
using ElneRen.ViewModel;

namespace ElneRen.Entities
{
    public class GiocatoreEnt : NotifyPropertyChanged
    {

        string _foto;
        string _fotoSmall;

        public string IdFootballApi { get; set; }
        public string IdXmlSoccer { get; set; }
        public string PlayerId { get; set; }
        public string Nome { get; set; }
        public string Ruolo { get; set; }
        public int Numero { get; set; }
        public string Nazione { get; set; }
        public string LuogoNascita { get; set; }
        public string DataNascita { get; set; }
        public string Altezza { get; set; }
        public string Peso { get; set; }
        public string DataContratto { get; set; }
        public string Contratto { get; set; }
        public string Valore { get; set; }
        public int Posizione { get; set; }
        /// <summary>
        /// Nullable so that a player with no ratings yet can be told apart from one rated zero; the
        /// same holds for TuoVoto.
        /// </summary>
        public double? MediaVoto { get; set; }
        public double? TuoVoto { get; set; }
        public string Foto
        {
            get
            {
                return _foto;
            }

            set
            {
                // The field is stored before the event is raised, so a listener that reads Foto in
                // its handler sees the new value.
                _foto = value;
                this.RaisePropertyChanged("Foto");
            }
        }
        public string FotoSmall
        {
            get
            {
                return _fotoSmall;
            }

            set
            {
                _fotoSmall = value;
                this.RaisePropertyChanged("FotoSmall");
            }
        }
        public string Sort { get; set; }
    }


    /// <summary>
    /// Plain transfer pair with no change notification: updating Voto after binding does not
    /// refresh the view.
    /// </summary>
    public class VotoGiocatoriEnt
    {
        public string PlayerId { get; set; }
        public int Voto { get; set; }
    }

    /// <summary>
    /// Each setter raises its event even when the new value equals the old one, since none compares
    /// before assigning. Votato, Subentrato, Allenatore and Arbitro are independent flags, and
    /// nothing here keeps them mutually exclusive.
    /// </summary>
    public class Voto : NotifyPropertyChanged
    {
        bool _votato;

        public bool Votato
        {
            get
            {
                return _votato;
            }

            set
            {
                _votato = value;
                this.RaisePropertyChanged("Votato");
            }
        }

        string _giocatore;

        public string Giocatore
        {
            get { return _giocatore; }
            set
            {
                _giocatore = value;
                this.RaisePropertyChanged("Giocatore");
            }
        }

        int _numeroVoti;

        public int NumeroVoti
        {
            get { return _numeroVoti; }
            set
            {
                _numeroVoti = value;
                this.RaisePropertyChanged("NumeroVoti");
            }
        }
        bool _subentrato;

        public bool Subentrato
        {
            get
            {
                return _subentrato;
            }

            set
            {
                _subentrato = value;
                this.RaisePropertyChanged("Subentrato");
            }
        }
        bool _allenatore;

        public bool Allenatore
        {
            get
            {
                return _allenatore;
            }

            set
            {
                _allenatore = value;
                this.RaisePropertyChanged("Allenatore");
            }
        }
        bool _arbitro;

        public bool Arbitro
        {
            get
            {
                return _arbitro;
            }

            set
            {
                _arbitro = value;
                this.RaisePropertyChanged("Arbitro");
            }
        }
    }
}
