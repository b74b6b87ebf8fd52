/*
 * A bindable group entry in which only the Opacity setter raises PropertyChanged; Id, Nome and
 * IsEnabled are plain properties.
 */
namespace ElneRen.Entities
{
    public class GruppoEnt : System.ComponentModel.INotifyPropertyChanged
    {
        private double _opacity = 0.85;

        public GruppoEnt()
        {
            // The field starts at 0.85, but this assignment replaces it with 85 for every new
            // instance, and its notification fires before anyone can have subscribed.
            Opacity = 85;
        }

        public string Id { get; set; }
        public string Nome { get; set; }
        public bool IsEnabled { get; set; }
        public double Opacity
        {
            get { return _opacity; }
            set {
                    _opacity = value;
                    NotifyPropertyChanged("Opacity");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
