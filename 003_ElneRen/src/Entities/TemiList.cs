/*
 * Builds the list of selectable themes as an observable collection of TemaEnt in its constructor,
 * choosing the entries and default flags from App.MultiTeam. With MultiTeam set, the list holds
 * temachiaro and temascuro, both flagged IsDefault. Without it, temachiaro is not a default and
 * temadefault is appended as a third entry. Every added entry gets ShowInList false. TemaEnt
 * stores each theme's name, colours, opacity and flags, and only IsChecked and IsDefault raise
 * PropertyChanged, so bindings see later changes to those two alone.
 */
using ElneRen.Common.Enumerator;
using System.Collections.ObjectModel;

namespace ElneRen.Entities
{
    public class TemiList : ObservableCollection<TemaEnt>
    {
        public TemiList()
        {
            TemaEnt entity = null;

            // Progr holds the integer of the matching TemiEnum member, and Nome repeats that
            // member's name.
            entity = new TemaEnt() { Progr = (int)TemiEnum.temachiaro, Nome = "temachiaro", Descrizione = Resx.AppResources.temachiaro, OpacityValue = 100, ShowInList=false,
                FirstBackColor = System.Drawing.Color.White, SecondBackColor = System.Drawing.Color.White, ResourceName = "", ScritteBianche = false, IsDefault = App.MultiTeam };
            this.Add(entity);

            // temascuro is the only entry with ScritteBianche true, and its IsDefault is true in
            // both configurations.
            entity = new TemaEnt() { Progr = (int)TemiEnum.temascuro, Nome = "temascuro", Descrizione = Resx.AppResources.temascuro, OpacityValue = 100, ShowInList=false,
                FirstBackColor = System.Drawing.Color.Black, SecondBackColor = System.Drawing.Color.Black, ResourceName = "", ScritteBianche = true, IsDefault = true };
            this.Add(entity);

            // temadefault takes its colours from App.FirstBackContentColor and
            // App.SecondBackContentColor and uses an OpacityValue of 75 instead of 100.
            entity = new TemaEnt() { Progr = (int)TemiEnum.temadefault, Nome = "temadefault", Descrizione = Resx.AppResources.temadefault, OpacityValue = 75, ShowInList = false,
                FirstBackColor = App.FirstBackContentColor, SecondBackColor = App.SecondBackContentColor, ResourceName = "", IsDefault = false };
            if (!App.MultiTeam)
            {
                this.Add(entity);
            }

            entity = new TemaEnt() { Progr = (int)TemiEnum.temacustom, Nome = "temacustom", Descrizione = Resx.AppResources.temacustom, OpacityValue = 75, ShowInList = false,
                FirstBackColor = App.FirstBackContentColor, SecondBackColor = App.SecondBackContentColor, ResourceName = "", IsDefault = false };
        }
    }

    /// <summary>
    /// A theme entry with private backing fields. Before initialisation its defaults are white
    /// colours, opacity 100, ShowInList true and empty strings, though TemiList sets ShowInList to
    /// false.
    /// </summary>
    public class TemaEnt : System.ComponentModel.INotifyPropertyChanged
    {
        int progr;
        string nome = "";
        string descrizione = "";
        System.Drawing.Color firstBackColor = System.Drawing.Color.White;
        System.Drawing.Color secondBackColor = System.Drawing.Color.White;
        string resourceName = "";
        bool showInList = true;
        double opacityValue = 100;
        bool isChecked;
        bool isDefault = false;
        bool scritteBianche = false;
        public int Progr
        {
            get
            {
                return progr;
            }
            set
            {
                progr = value;
            }
        }
        public string Nome
        {
            get
            {
                return nome;
            }
            set
            {
                nome = value;
            }
        }
        public string Descrizione
        {
            get
            {
                return descrizione;
            }
            set
            {
                descrizione = value;
            }
        }
        public System.Drawing.Color FirstBackColor
        {
            get
            {
                return firstBackColor;
            }
            set
            {
                firstBackColor = value;
            }
        }
        public System.Drawing.Color SecondBackColor
        {
            get
            {
                return secondBackColor;
            }
            set
            {
                secondBackColor = value;
            }
        }
        public string ResourceName
        {
            get
            {
                return resourceName;
            }
            set
            {
                resourceName = value;
            }
        }
        public bool ShowInList
        {
            get
            {
                return showInList;
            }
            set
            {
                showInList = value;
            }
        }
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // This raises PropertyChanged on every set, even when the value is unchanged.
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
            set
            {
                isDefault = value;
                NotifyPropertyChanged("IsDefault");
            }
        }
        /// <summary>
        /// This setter raises no notification, so a bound view is not told when the opacity
        /// changes.
        /// </summary>
        public double OpacityValue
        {
            get
            {
                return opacityValue;
            }
            set
            {
                opacityValue = value;
            }
        }
        public bool ScritteBianche
        {
            get
            {
                return scritteBianche;
            }
            set
            {
                scritteBianche = value;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is copied to a local before the null check, so a subscriber removed on another
        /// thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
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
