/*
 * A data holder for reaction counts, comment text and author details. It implements
 * INotifyPropertyChanged, but no setter raises the event, so callers must call
 * RaisePropertyChanged themselves after changing a bound value.
 */
using System;

namespace ElneRen.Entities
{
    public class LikeEnt : System.ComponentModel.INotifyPropertyChanged
    {
        public string Key { get; set; }
        public string Tipo { get; set; }
        public string Fonte { get; set; }
        public string ObjectId { get; set; }
        public DateTime Data { get; set; }
        public string DataId { get; set; }
        public int NumMiPiace { get; set; }
        public int NumCuore { get; set; }
        public int NumSorpresa { get; set; }
        public int NumArrabbiato { get; set; }
        public int NumLacrima { get; set; }
        public int NumRisata { get; set; }
        public int NumCommenti { get; set; }
        public string Commento { get; set; }
        public bool IsReply { get; set; }
        public string UserName { get; set; }
        public string Avatar { get; set; }
        public string UserNameCommento { get; set; }
        public string AvatarCommento { get; set; }
        public int CommentoId { get; set; }
        public string InstallationIdUserCommento { get; set; }

        public void RaisePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                // Any exception thrown by a subscriber is caught and discarded, so it never
                // reaches the caller, but handlers after the one that threw do not run.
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
