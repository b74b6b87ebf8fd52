/*
 * Searches videos for match events and caches the results per event guid. CercaEventi loads the
 * store with an empty key and no feature. For each event it reuses the stored JSON, skips the
 * event when it is cache-only, or calls Cerca and stores a non-empty result, then writes the store
 * back. CaricaEventi keeps one dictionary per settings key in a static map, so edits made through
 * it are what SalvaEventi persists. CercaVideo always queries the service unless the request is
 * cache-only. CercaDettaglioEventi fetches snippets for known ids in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Plugin.Settings;

using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// YouTube Data API v3 search. The base address is the setting "YouTubeApiUrl", else the event's SearchBaseUrl,
    /// else the public service; the key is the event's ApiKey. Videos found for an event are kept by the event's guid
    /// in the settings store, per key and feature, so a later search can read them from there.
    /// </summary>
    public class YouTubeServices : IYouTubeServices
    {
        /// <summary>
        /// Base address used when neither the setting nor the event supplies one.
        /// </summary>
        const string YouTubeApiUrl = "https://www.googleapis.com/youtube/v3/";
        /// <summary>
        /// A single client is shared by all instances.
        /// </summary>
        static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Maps each settings key to its loaded dictionary. CaricaEventi fills an entry once and
        /// later returns the same instance.
        /// </summary>
        static readonly Dictionary<string, IDictionary<string, string>> eventiSalvati = new Dictionary<string, IDictionary<string, string>>();

        /// <summary>
        /// For key "abc" and a feature named "Home", the key is "eventiyoutube_Home_abc". With an
        /// empty key and no feature, it is "eventiyoutube__".
        /// </summary>
        static string ChiaveEventi(string key, FunzioneApp funz)
        {
            return "eventiyoutube_" + (funz != null ? funz.NomeFunzione : "") + "_" + key;
        }

        static string IndirizzoBase(MediaEvent evento)
        {
            // The event's SearchBaseUrl replaces the constant only when it is non-empty, and the
            // setting overrides both.
            string predefinito = string.IsNullOrEmpty(evento.SearchBaseUrl) ? YouTubeApiUrl : evento.SearchBaseUrl;
            string url = CrossSettings.Current.GetValueOrDefault("YouTubeApiUrl", predefinito);
            return url.EndsWith("/") ? url : url + "/";
        }

        public async Task<IList<DettaglioEventiYouTube>> CercaVideo(RicercaEventiYouTube video)
        {
            // A cache-only request returns an empty list without touching the network or the
            // stored results.
            if (video.UtilizzaSoloCache)
            {
                return new List<DettaglioEventiYouTube>();
            }
            return await Cerca(video);
        }

        public async Task<IList<DettaglioEventiYouTube>> CercaEventi(IList<RicercaEventiYouTube> eventi)
        {
            List<DettaglioEventiYouTube> videoList = new List<DettaglioEventiYouTube>();
            // Always reads the store for an empty key and no feature.
            IDictionary<string, string> salvati = await CaricaEventi("", null);
            foreach (RicercaEventiYouTube evento in eventi)
            {
                string guid = evento.EventoGuid ?? "";
                // A stored guid is served from the store without a request, even when the event is
                // not cache-only. A null guid maps to "", so all guid-less events share one entry.
                if (salvati.ContainsKey(guid))
                {
                    videoList.AddRange(JsonConvert.DeserializeObject<List<DettaglioEventiYouTube>>(salvati[guid]));
                    continue;
                }
                if (evento.UtilizzaSoloCache)
                {
                    continue;
                }
                // A failed request throws out of the loop before SalvaEventi, so entries added so
                // far stay only in memory.
                IList<DettaglioEventiYouTube> trovati = await Cerca(evento);
                foreach (DettaglioEventiYouTube v in trovati)
                {
                    // Tags each found video with its event guid before it is stored.
                    v.EventoGuid = guid;
                }
                // A search with no video yet is tried again next time.
                if (trovati.Count > 0)
                {
                    salvati[guid] = JsonConvert.SerializeObject(trovati);
                }
                videoList.AddRange(trovati);
            }
            // Passing false keeps the entries and writes the whole dictionary back to the
            // settings.
            await SalvaEventi(false, "", null);
            return videoList;
        }

        public async Task<IList<DettaglioEventiYouTube>> CercaDettaglioEventi(IList<DettaglioEventiYouTube> videoIds)
        {
            List<DettaglioEventiYouTube> videoList = new List<DettaglioEventiYouTube>();
            // A null or empty list returns empty without a request.
            if (videoIds == null || videoIds.Count == 0)
            {
                return videoList;
            }
            // All ids go in one comma-joined request, using the goal event's base address and key
            // whatever event each video came from.
            string url = IndirizzoBase(Global.GoalEvent) + "videos?part=snippet&id=" + Uri.EscapeDataString(string.Join(",", videoIds.Select(v => v.VideoId)))
                + "&key=" + Uri.EscapeDataString(Global.GoalEvent.ApiKey ?? "");
            JObject risposta = JObject.Parse(await client.GetStringAsync(url));
            // Ids the service does not return are left out, and items follow the response order.
            foreach (JToken item in risposta["items"])
            {
                DettaglioEventiYouTube v = Dettaglio(item["id"].ToString(), item["snippet"]);
                // Takes the guid of the first input entry with the same id.
                v.EventoGuid = videoIds.First(d => d.VideoId == v.VideoId).EventoGuid;
                videoList.Add(v);
            }
            return videoList;
        }

        public Task<IDictionary<string, string>> CaricaEventi(string key, FunzioneApp funz)
        {
            string chiave = ChiaveEventi(key, funz);
            // The lock guards the shared map. The result is already complete, so FromResult wraps
            // it without any asynchronous work.
            lock (eventiSalvati)
            {
                if (!eventiSalvati.ContainsKey(chiave))
                {
                    string testo = CrossSettings.Current.GetValueOrDefault(chiave, "");
                    // An absent or empty setting starts an empty dictionary.
                    eventiSalvati[chiave] = testo == "" ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(testo);
                }
                return Task.FromResult(eventiSalvati[chiave]);
            }
        }

        public async Task SalvaEventi(bool pulisciEventi, string key, FunzioneApp funz)
        {
            IDictionary<string, string> salvati = await CaricaEventi(key, funz);
            if (pulisciEventi)
            {
                // Clearing the cached instance empties both the memory copy and, after the write,
                // the store.
                salvati.Clear();
            }
            CrossSettings.Current.AddOrUpdateValue(ChiaveEventi(key, funz), JsonConvert.SerializeObject(salvati));
        }

        /// <summary>
        /// One search call: a goal by its text within its time window, a team by its text, a channel by its id.
        /// </summary>
        async Task<IList<DettaglioEventiYouTube>> Cerca(RicercaEventiYouTube ricerca)
        {
            // Only Goal uses the goal event's base address and key; every other type, Canale
            // included, uses the team event.
            MediaEvent evento = ricerca.TpoEvento == TipoEventoEnum.Goal ? Global.GoalEvent : Global.SquadraEvent;
            string url = IndirizzoBase(evento) + "search?part=snippet&type=video";
            // Canale searches by channel id; other types search by free text.
            url += ricerca.TpoEvento == TipoEventoEnum.Canale ? "&channelId=" + Uri.EscapeDataString(ricerca.Ricerca ?? "") : "&q=" + Uri.EscapeDataString(ricerca.Ricerca ?? "");
            if (ricerca.MaxResults > 0)
            {
                url += "&maxResults=" + ricerca.MaxResults;
            }
            if (!string.IsNullOrEmpty(ricerca.OrderBy))
            {
                url += "&order=" + Uri.EscapeDataString(ricerca.OrderBy);
            }
            if (!string.IsNullOrEmpty(ricerca.VideoLenght))
            {
                url += "&videoDuration=" + Uri.EscapeDataString(ricerca.VideoLenght);
            }
            // DateTime.MinValue means no bound. Each bound is sent in UTC with a 'Z' suffix.
            if (ricerca.DataDa != DateTime.MinValue)
            {
                url += "&publishedAfter=" + Uri.EscapeDataString(ricerca.DataDa.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));
            }
            if (ricerca.DataA != DateTime.MinValue)
            {
                url += "&publishedBefore=" + Uri.EscapeDataString(ricerca.DataA.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));
            }
            url += "&key=" + Uri.EscapeDataString(evento.ApiKey ?? "");

            JObject risposta = JObject.Parse(await client.GetStringAsync(url));
            // Keeps only items whose id carries a videoId.
            return risposta["items"].Where(i => i["id"]["videoId"] != null)
                .Select(i => Dettaglio(i["id"]["videoId"].ToString(), i["snippet"])).ToList();
        }

        static DettaglioEventiYouTube Dettaglio(string videoId, JToken snippet)
        {
            JToken thumbnails = snippet["thumbnails"];
            // HtmlDecode turns entities such as "&amp;" into "&". Missing thumbnails give null
            // URLs. A missing publishedAt gives DateTime.MinValue; otherwise it is converted to
            // local time.
            return new DettaglioEventiYouTube
            {
                VideoId = videoId,
                Title = WebUtility.HtmlDecode(snippet["title"]?.ToString() ?? ""),
                Description = WebUtility.HtmlDecode(snippet["description"]?.ToString() ?? ""),
                ThumbnailSmall = thumbnails?["default"]?["url"]?.ToString(),
                ThumbnailMedium = thumbnails?["medium"]?["url"]?.ToString(),
                ThumbnailHigh = thumbnails?["high"]?["url"]?.ToString(),
                PublishedAt = snippet["publishedAt"] != null ? snippet["publishedAt"].ToObject<DateTime>().ToLocalTime() : DateTime.MinValue
            };
        }
    }
}
