/*
 * Holds one video found for an event: the event guid, video id, title, description, three
 * thumbnail strings (small, medium and high) and the publish time. Every property is settable and
 * nothing is checked.
 */
using System;

namespace ElneRen.Services
{
    public class DettaglioEventiYouTube
    {
        public string EventoGuid { get; set; }
        public string VideoId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ThumbnailSmall { get; set; }
        public string ThumbnailMedium { get; set; }
        public string ThumbnailHigh { get; set; }
        public DateTime PublishedAt { get; set; }
    }
}
