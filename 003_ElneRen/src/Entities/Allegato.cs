/*
 * Holds one attachment image for data binding: an image source, a link string, a numeric id and an
 * in-memory stream. Each setter stores the new value and then passes the property's name to the
 * inherited RaisePropertyChanged, even when the value is unchanged.
 */
using System.ComponentModel;
using System.IO;
using ElneRen.ViewModel;
using Xamarin.Forms;

namespace ElneRen.Entities
{
    public class Allegato : NotifyPropertyChanged, INotifyPropertyChanged
    {
        #region private
        private ImageSource _immagine;
        /// <summary>
        /// Starts as an empty string rather than null, so ImmagineLink reads "" until a link is
        /// assigned.
        /// </summary>
        private string _immagineLink = "";
        private int _id;
        private MemoryStream _immagineStream;
        #endregion

        #region Public

        public ImageSource Immagine
        {
            get { return _immagine; }
            set
            {
                _immagine = value;
                RaisePropertyChanged("Immagine");
            }
        }

        public string ImmagineLink
        {
            get { return _immagineLink; }
            set
            {
                _immagineLink = value;
                RaisePropertyChanged("ImmagineLink");
            }
        }

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// The setter stores the reference it is given, so the caller and this object share one
        /// stream and its position.
        /// </summary>
        public MemoryStream ImmagineStream
        {
            get { return _immagineStream; }
            set
            {
                _immagineStream = value;
                RaisePropertyChanged("ImmagineStream");
            }
        }
        #endregion
    }
}
