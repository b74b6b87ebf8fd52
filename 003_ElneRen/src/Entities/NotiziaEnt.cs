/*
 * Models one news item as displayed: its source, the publication time kept both as a DateTime and
 * as separate date and time strings, the original and shown description, links, contact details
 * and reaction counters. Only ImageLink raises a change notification, so an image found after
 * binding can still appear, while the other fields must be set beforehand.
 */
using ElneRen.ViewModel;
using System;
using System.Collections.Generic;

namespace ElneRen.Entities
{
    /// <summary>
    /// Dettalio Notizia visualizzato
    /// </summary>
    public class NotiziaEnt : NotifyPropertyChanged
    {


        string _imageLink;
        public string Fonte { get; set; }
        public DateTime DateTimePubblicazione { get; set; }
        public string DataPubblicazione { get; set; }
        public string OraPubblicazione { get; set; }
        public string DescrizioneOrig { get; set; }
        public string Descrizione { get; set; }
        public string Titolo { get; set; }
        public string Link { get; set; }
        public string ContactSite { get; set; }
        public string ContactMail { get; set; }
        public string ContactPublisher { get; set; }
        public int Progr { get; set; }
        public List<string> Links { get; set; }
        public string ImageLink
        {
            get
            {
                return _imageLink;
            }

            set
            {
                _imageLink = value;
                this.RaisePropertyChanged("ImageLink");
            }
        }

        public string DettaglioNotizia { get; set; }
        public bool ApriUrlDisponibile { get; set; }

        /// <summary>
        /// Plain reaction counters; incrementing one after binding does not refresh the view.
        /// </summary>
        public int NumMiPiace { get; set; }
        public int NumCuore { get; set; }
        public int NumSorpresa { get; set; }
        public int NumArrabbiato { get; set; }

    }

}
