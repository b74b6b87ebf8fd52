/*
 * A poll record whose answers sit in an ObservableCollection of RisposteEnt, so adding or removing
 * answers notifies bound lists. Among the shown setters only an answer's IsChecked raises
 * PropertyChanged; the poll's own setters never notify.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ElneRen.Entities
{
    public class SondaggioEnt
    {
        public string Id { get; set; }
        public string ObjectId { get; set; }
        /// <summary>
        /// DtCreazione and IsTest have no access modifier, so they are private and cannot be seen
        /// outside the class.
        /// </summary>
        DateTime DtCreazione { get; set; }
        public Boolean Abilitato { get; set; }
        public string Ref_Team { get; set; }
        public string Image { get; set; }
        public string Testo { get; set; }
        public string Note { get; set; }
        public DateTime ValidoDa { get; set; }
        public DateTime ValidoA { get; set; }
        public string TuoVoto { get; set; }
        public int TuoVotoIndex { get; set; }
        public Boolean SondaggioChiuso { get; set; }
        Boolean IsTest { get; set; }
        public ObservableCollection<RisposteEnt> RisposteList { get; set; }

        public Boolean DaNotizie { get; set; } = false;

        public class RisposteEnt : System.ComponentModel.INotifyPropertyChanged
        {
            public int Index { get; set; }
            public string Testo { get; set; }
            public int NumeroVoti { get; set; }
            public double Percentuale { get; set; }
            /// <summary>
            /// This is the backing field for IsChecked, whose setter raises PropertyChanged even
            /// when the value does not change.
            /// </summary>
            bool isChecked;

            public void RaisePropertyChanged(string propertyname)
            {
                if (PropertyChanged != null)
                {
                    // Exceptions from subscribers are caught and dropped, and handlers after the
                    // one that threw do not run.
                    try
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            public Boolean IsChecked
            {
                get
                {
                    return isChecked;
                }
                set
                {
                    isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        }
    }
}
