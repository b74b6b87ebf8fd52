/*
 * Represents one post in a bindable feed: author identifiers, text, reply links, votes, flags and
 * attachments. Every setter stores its value and raises PropertyChanged through
 * NotifyPropertyChanged, so bound views refresh. Several values that look related are stored
 * independently and must be kept consistent by whoever fills the item. These include DataOraIns
 * and DataOraInsShort, Allegati and AllegatiPresenti, and Text and TestoPresente. Avatar is the
 * one computed read: HideAvatar masks it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace ElneRen.Entities
{
    public class PostItem : INotifyPropertyChanged
    {
        #region Objetto FrasiItem

        private DateTime _dataOraIns;
        private string _objectId;
        private ProfiloEnt _profiloEnt;
        private string _dataOraInsShort;
        private string _text;
        private string _postId;
        private string _postIdSort;
        private string _userName;
        private string _userId;
        private string _replyId;
        private bool _isReply;
        private string _replyUser;
        private string _replyInstallationIdUser;
        private bool _isEnabled;
        private int _voteUp;
        private int _voteDown;
        private bool _warning;
        private string _deviceId;
        private string _installationId;
        private bool _ultimoPost;
        private string _avatar;
        private bool _hideAvatar;
        private int _progr;
        private bool _fromWelcome;
        private bool _allegatiPresenti;
        private bool _testoPresente;
        /// <summary>
        /// Initialized to an empty collection, so Allegati is never null unless a caller assigns
        /// null.
        /// </summary>
        private ObservableCollection<Allegato> _allegati = new ObservableCollection<Allegato>();

        #endregion Objetto FrasiItem

        #region Dichiarazione Proprietà

        /// <summary>
        /// Setters raise the notification unconditionally, even when the new value equals the old
        /// one.
        /// </summary>
        public DateTime DataOraIns
        {
            get { return _dataOraIns; }
            set
            {
                _dataOraIns = value;
                NotifyPropertyChanged("DataOraIns");
            }
        }
        public string ObjectId
        {
            get { return _objectId; }
            set
            {
                _objectId = value;
                NotifyPropertyChanged("ObjectId");
            }
        }
        public ProfiloEnt ProfiloEnt
        {
            get { return _profiloEnt; }
            set
            {
                _profiloEnt = value;
                NotifyPropertyChanged("ProfiloEnt");
            }
        }
        /// <summary>
        /// Not derived from DataOraIns. Setting DataOraIns leaves this string untouched, so both
        /// must be assigned.
        /// </summary>
        public string DataOraInsShort
        {
            get { return _dataOraInsShort; }
            set
            {
                _dataOraInsShort = value;
                NotifyPropertyChanged("DataOraInsShort");
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyPropertyChanged("Text");
            }
        }

        public string PostId
        {
            get { return _postId; }
            set
            {
                _postId = value;
                NotifyPropertyChanged("PostId");
            }
        }

        /// <summary>
        /// A separate string from PostId. Nothing here builds one from the other.
        /// </summary>
        public string PostIdSort
        {
            get { return _postIdSort; }
            set
            {
                _postIdSort = value;
                NotifyPropertyChanged("PostIdSort");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                NotifyPropertyChanged("UserName");
            }
        }

        public string UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                NotifyPropertyChanged("UserId");
            }
        }

        public string ReplyId
        {
            get { return _replyId; }
            set
            {
                _replyId = value;
                NotifyPropertyChanged("ReplyId");
            }
        }
        public bool IsReply
        {
            //+* viene visualizzata come risposta 
            get { return _isReply; }
            set
            {
                _isReply = value;
                NotifyPropertyChanged("IsReply");
            }
        }
        public string ReplyUser
        {
            get { return _replyUser; }
            set
            {
                _replyUser = value;
                NotifyPropertyChanged("ReplyUser");
            }
        }
        public string ReplyInstallationIdUser
        {
            get { return _replyInstallationIdUser; }
            set
            {
                _replyInstallationIdUser = value;
                NotifyPropertyChanged("ReplyInstallationIdUser");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }
        public int VoteUp
        {
            get { return _voteUp; }
            set
            {
                _voteUp = value;
                NotifyPropertyChanged("VoteUp");
            }
        }
        public int VoteDown
        {
            get { return _voteDown; }
            set
            {
                _voteDown = value;
                NotifyPropertyChanged("VoteDown");
            }
        }
        public bool Warning
        {
            get { return _warning; }
            set
            {
                _warning = value;
                NotifyPropertyChanged("Warning");
            }
        }
        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                _deviceId = value;
                NotifyPropertyChanged("DeviceId");
            }
        }
        public string InstallationId
        {
            get { return _installationId; }
            set
            {
                _installationId = value;
                NotifyPropertyChanged("InstallationId");
            }
        }

        public bool UltimoPost
        {
            get { return _ultimoPost; }
            set
            {
                _ultimoPost = value;
                NotifyPropertyChanged("UltimoPost");
            }
        }

        /// <summary>
        /// Stringa con l'avatar
        /// </summary>
        public string Avatar
        {
            // When HideAvatar is true, the getter returns null even though _avatar still holds the
            // string. Clearing HideAvatar makes the stored value visible again.
            get { return _hideAvatar == true ? null : _avatar; }
            set
            {
                _avatar = value;
                NotifyPropertyChanged("Avatar");
            }
        }

        public bool HideAvatar
        {
            get { return _hideAvatar; }
            set
            {
                _hideAvatar = value;
                // Raises the change for Avatar, whose returned value this flag alters, so bindings
                // on Avatar re-read it. No notification carries the name HideAvatar.
                NotifyPropertyChanged("Avatar");
            }
        }

        public int Progr
        {
            get { return _progr; }
            set
            {
                _progr = value;
                NotifyPropertyChanged("Progr");
            }
        }

        public bool FromWelcome
        {
            get { return _fromWelcome; }
            set
            {
                _fromWelcome = value;
                NotifyPropertyChanged("FromWelcome");
            }
        }

        /// <summary>
        /// A stored flag, not computed from Allegati. Adding or removing attachments does not
        /// update it.
        /// </summary>
        public bool AllegatiPresenti
        {
            get { return _allegatiPresenti; }
            set
            {
                _allegatiPresenti = value;
                NotifyPropertyChanged("AllegatiPresenti");
            }
        }

        public bool TestoPresente
        {
            get { return _testoPresente; }
            set
            {
                _testoPresente = value;
                NotifyPropertyChanged("TestoPresente");
            }
        }

        /// <summary>
        /// Replacing the whole collection raises "Allegati". Adding or removing items inside it is
        /// reported by the ObservableCollection's own events instead.
        /// </summary>
        public ObservableCollection<Allegato> Allegati
        {
            get { return _allegati; }
            set
            {
                _allegati = value;
                NotifyPropertyChanged("Allegati");
            }
        }

        #endregion Dichiarazione Proprietà

        #region NotifyPropertyChanged

        /// <summary>
        /// Raised by every property setter with the property's name as a string, so a renamed
        /// property needs its string updated too.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local before the null check means a subscriber removed on
            // another thread between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion NotifyPropertyChanged
    }

}
