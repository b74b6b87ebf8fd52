/*
 * Holds one search request as plain settable properties: event type, text, a DataDa to DataA
 * range, result count, ordering, time offset, length filter, event guid and cache options. The
 * class itself checks none of the values.
 */
using System;

namespace ElneRen.Services
{
    public class RicercaEventiYouTube
    {
        public ElneRen.Services.TipoEventoEnum TpoEvento { get; set; }

        public string Ricerca { get; set; }
        public DateTime DataDa { get; set; }
        public DateTime DataA { get; set; }

        public bool UtilizzaSoloCache { get; set; }
        public int MaxResults { get; set; }
        public string OrderBy { get; set; }
        public int OffsetTime { get; set; }
        public string VideoLenght { get; set; }

        public string EventoGuid { get; set; }
        public int CacheInMinuti { get; set; }
    }
}
