/*
 * A user event record derived from ViewModel.NotifyPropertyChanged. Visibilita, IsEnabled,
 * IsChecked, CanCambioVisibility and CanElimina raise change notifications through the inherited
 * RaisePropertyChanged, while the identity, text and reference fields are plain properties. The
 * nested NotifyPropertyChanged class is a separate type, because the base class is named with its
 * full namespace.
 */
using System;
using System.Collections.Generic;

namespace ElneRen.Entities
{
    public class UserEvent : ElneRen.ViewModel.NotifyPropertyChanged
    {
        public string ObjectId { get; set; }
        public string CategoriaEvento { get; set; }
        public string TipoEvento { get; set; }
        public string TestoEvento { get; set; }
        public DateTime DataOraEvento { get; set; }
        /// <summary>
        /// Visibilita starts empty rather than null, and IsEnabled starts true.
        /// </summary>
        string _visibilita = "";
        public string Visibilita
        {
            get
            {
                return _visibilita;
            }
            set
            {
                _visibilita = value;
                RaisePropertyChanged("Visibilita");
            }
        }

        bool _isEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public string InstallationId { get; set; }
        public string UserName { get; set; }
        public string Avatar { get; set; }
        public string Ref_Id { get; set; }
        public string Ref_User { get; set; }
        public string Data1 { get; set; }
        public string Data2 { get; set; }
        public string Ref_ObjectId { get; set; }
        public string Ref_InstallationId { get; set; }
        public string AllegatiString { get; set; }

        /// <summary>
        /// Allegati starts null, and nothing in this class fills it or keeps it in step with
        /// AllegatiString.
        /// </summary>
        public List<string> Allegati { get; set; }

        bool isChecked;
        public Boolean IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Each of these notifying setters raises PropertyChanged even when the value is
                // unchanged.
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        bool canCambioVisibility;
        public Boolean CanCambioVisibility
        {
            get
            {
                return canCambioVisibility;
            }
            set
            {
                canCambioVisibility = value;
                RaisePropertyChanged("CanCambioVisibility");
            }
        }

        bool canElimina;
        public Boolean CanElimina
        {
            get
            {
                return canElimina;
            }
            set
            {
                canElimina = value;
                RaisePropertyChanged("CanElimina");
            }
        }

        /// <summary>
        /// A nested helper class, distinct from the base class that UserEvent derives from. Its
        /// RaisePropertyChanged swallows any exception thrown by a subscriber, so handlers after
        /// the one that threw do not run and the caller never sees the error.
        /// </summary>
        public class NotifyPropertyChanged : System.ComponentModel.INotifyPropertyChanged
        {

            public void RaisePropertyChanged(string propertyname)
            {
                if (PropertyChanged != null)
                {
                    try
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }
    }
}
