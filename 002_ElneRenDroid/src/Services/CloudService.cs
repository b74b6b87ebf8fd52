/*
 * Talks to the Parse REST API and keeps a local JSON copy of the reads. Chiamata sends each
 * request to ServerUrl with DbApp's id and key headers and throws on a non-success status. Query,
 * Conta, Crea, Aggiorna and Salva build class paths, where conditions, order and bodies on top of
 * it. PerParse and Normalizza convert dates and files on the way out and back. Leggi chooses
 * between the local file and the cloud by init and stores each cloud answer under "cloud_" + key,
 * and LeggiRighe and LeggiLista turn that text into rows or entities. The user row, installation
 * and logs are tied to this device's InstallationId.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// ICloudService on the Parse REST API. Server address: setting "ParseServerUrl"; app id and
    /// .NET key: App.dbApps. Reads with init=true answer from the local copy of the last cloud
    /// read (null/false when there is none); init=false reads the cloud and refreshes that copy.
    /// A failed cloud call throws, as the ParseServices wrapper expects.
    /// </summary>
    public partial class CloudService : ICloudService
    {
        // Parse .NET SDK default host, for the app id / .NET key pair in DbApps
        const string ServerUrlPredefinito = "https://api.parse.com/1";
        /// <summary>
        /// One client for the Parse calls and the sound downloads, with a 30-second limit per
        /// request.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public event EventHandler<ImmagineSalvataEventArgs> OnImmagineSalvata;
        /// <summary>
        /// Raised by Progresso with the step, total and a tag naming the read.
        /// </summary>
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        #region Parse REST
        /// <summary>
        /// Read from the settings on each call, so a changed ParseServerUrl applies to the next
        /// request. A trailing slash is removed because every path begins with '/'.
        /// </summary>
        string ServerUrl => CrossSettings.Current.GetValueOrDefault("ParseServerUrl", ServerUrlPredefinito).TrimEnd('/');

        static DbApp DbApp
        {
            get
            {
                // Without App.dbApps a new DbApps is built here.
                DbApps apps = App.dbApps ?? new DbApps("sashido");
                // The "CalcioMania" entry when present, otherwise the first entry.
                // Enumerable.First throws InvalidOperationException on an empty collection.
                return apps.ContainsKey("CalcioMania") ? apps["CalcioMania"] : apps.First().Value;
            }
        }

        static string Tabella(string funzione, string classe)
        {
            // The class configured for the function in App.funzionalitaApp, or the given default
            // class when there is no such entry.
            return App.funzionalitaApp != null && App.funzionalitaApp.ContainsKey(funzione) ? App.funzionalitaApp[funzione].NomeTabella : classe;
        }

        async Task<JToken> Chiamata(HttpMethod metodo, string percorso, HttpContent contenuto = null)
        {
            var req = new HttpRequestMessage(metodo, ServerUrl + percorso) { Content = contenuto };
            req.Headers.Add("X-Parse-Application-Id", DbApp.ParseAppId);
            req.Headers.Add("X-Parse-Windows-Key", DbApp.ParseNetKey);
            // The response is disposed after its body is read, whatever the outcome.
            using (var res = await http.SendAsync(req))
            {
                string testo = await res.Content.ReadAsStringAsync();
                // A non-success answer throws with the method, path, status and body. A success
                // body is parsed as JSON, so an empty body throws too.
                if (!res.IsSuccessStatusCode)
                    throw new HttpRequestException($"Parse {metodo} {percorso}: {(int)res.StatusCode} {testo}");
                return JToken.Parse(testo);
            }
        }

        /// <summary>
        /// Compact JSON body, UTF-8, application/json.
        /// </summary>
        static StringContent Json(JToken dati) => new StringContent(dati.ToString(Formatting.None), Encoding.UTF8, "application/json");

        async Task<JArray> Query(string classe, object where = null, int limit = 1000, int skip = 0, string order = null)
        {
            string q = $"/classes/{classe}?limit={limit}&skip={skip}";
            // where is serialized and URL-escaped, whether it is an anonymous object or a JObject.
            // For example, new { Serie = "x" } gives where={"Serie":"x"}.
            if (where != null) q += "&where=" + Uri.EscapeDataString(JObject.FromObject(where).ToString(Formatting.None));
            if (order != null) q += "&order=" + Uri.EscapeDataString(order);
            // Rows are normalized in place before they are returned.
            var risultati = (JArray)(await Chiamata(HttpMethod.Get, q))["results"];
            foreach (var riga in risultati) Normalizza(riga);
            return risultati;
        }

        async Task<int> Conta(string classe, object where)
        {
            // limit=0 with count=1 asks only for the number of matching rows.
            string q = $"/classes/{classe}?limit=0&count=1&where=" + Uri.EscapeDataString(JObject.FromObject(where).ToString(Formatting.None));
            return (int)(await Chiamata(HttpMethod.Get, q))["count"];
        }

        async Task<string> Crea(string classe, object dati)
        {
            // Returns the objectId of the new row.
            return (string)(await Chiamata(HttpMethod.Post, $"/classes/{classe}", Json(PerParse(dati))))["objectId"];
        }

        Task Aggiorna(string classe, string objectId, object dati)
        {
            return Chiamata(HttpMethod.Put, $"/classes/{classe}/{objectId}", Json(PerParse(dati)));
        }

        /// <summary>Updates the first row matching where, or creates it with the extra fields of nuovo.</summary>
        async Task<string> Salva(string classe, object where, object dati, object nuovo = null)
        {
            // Only the first matching row is updated when several rows match.
            var riga = (await Query(classe, where, 1)).FirstOrDefault();
            if (riga != null)
            {
                await Aggiorna(classe, (string)riga["objectId"], dati);
                return (string)riga["objectId"];
            }
            // On creation the where fields are stored too, merged with dati and then nuovo. Fields
            // of nuovo are written only here, so IsFullVersion=false is never reset on later
            // updates.
            var tutto = PerParse(where);
            tutto.Merge(PerParse(dati));
            if (nuovo != null) tutto.Merge(PerParse(nuovo));
            return await Crea(classe, tutto);
        }

        /// <summary>
        /// Nulls are omitted, reference loops ignored and member errors swallowed, so one bad field
        /// does not stop the conversion. The same settings serve PerParse and row-to-entity
        /// conversion.
        /// </summary>
        static readonly JsonSerializer serializzatore = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = true
        });

        /// <summary>An object as Parse fields: dates become Parse dates, Parse's own fields are dropped.</summary>
        static JObject PerParse(object dati)
        {
            // A JObject is used and changed as it is; any other object is converted first.
            JObject o = dati as JObject ?? JObject.FromObject(dati, serializzatore);
            foreach (var p in o.Properties().ToList())
            {
                // objectId, createdAt and updatedAt are removed in any letter case.
                if (new[] { "objectid", "createdat", "updatedat" }.Contains(p.Name.ToLower())) p.Remove();
                else if (p.Value.Type == JTokenType.Date)
                    p.Value = new JObject { ["__type"] = "Date", ["iso"] = ((DateTime)p.Value).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") };
            }
            return o;
        }

        /// <summary>Parse dates and files become plain values, as the entities hold them.</summary>
        static void Normalizza(JToken riga)
        {
            // A Date object becomes its iso text and a File its url. Other __type values stay
            // unchanged.
            foreach (var p in ((JObject)riga).Properties())
                if (p.Value is JObject v && v["__type"] != null)
                    p.Value = (string)v["__type"] == "Date" ? v["iso"] : (string)v["__type"] == "File" ? v["url"] : p.Value;
        }

        static T A<T>(JToken riga) => riga.ToObject<T>(serializzatore);

        /// <summary>init: the local copy of the last read under chiave; otherwise the cloud read, kept locally.</summary>
        async Task<string> Leggi(string chiave, bool init, Func<Task<string>> letturaCloud)
        {
            // On init the cloud is not contacted; a missing or unreadable local copy gives null.
            if (init)
                return await LeggiDatiDaLocale<string>("cloud_" + chiave, null);
            // A null cloud answer is not stored, so the previous copy stays. An exception also
            // leaves the copy untouched.
            string dati = await letturaCloud();
            if (dati != null)
                await SalvaDatiInLocale("cloud_" + chiave, dati);
            return dati;
        }

        async Task<JArray> LeggiRighe(string chiave, bool init, string classe, object where = null, int limit = 1000, string order = null, int skip = 0)
        {
            // Rows are cached as compact JSON array text and parsed back on every call.
            string dati = await Leggi(chiave, init, async () => (await Query(classe, where, limit, skip, order)).ToString(Formatting.None));
            return dati == null ? null : JArray.Parse(dati);
        }

        async Task<List<T>> LeggiLista<T>(string chiave, bool init, string classe, object where = null, int limit = 1000, string order = null)
        {
            var righe = await LeggiRighe(chiave, init, classe, where, limit, order);
            // Each row is converted with the shared serializer; a missing copy gives null.
            return righe?.Select(r => A<T>(r)).ToList();
        }

        void Progresso(int progr, int totale, string tag)
        {
            // A total of 0 is reported as 1, so the total is never zero.
            DownloadProgress?.Invoke(this, new DownloadProgressEventArgs { Progr = progr, Totale = totale == 0 ? 1 : totale, Tag = tag });
        }

        // before CaricaImpostazioni loads it (the push registration runs at launch), the saved one
        static string InstallationId => Impostazioni.InstallationId ?? CrossSettings.Current.GetValueOrDefault("InstallationId", Impostazioni.DeviceId ?? "");
        #endregion

        #region Avvio: impostazioni, serie, squadre
        public async Task<bool> LetturaTableSettings(bool init)
        {
            // The settings always come from CM_Settings, with no Tabella lookup.
            var righe = await LeggiRighe("settings", init, "CM_Settings");
            if (righe == null || righe.Count == 0) return false;
            // Keys are lowercased. A duplicate key makes ToDictionary throw ArgumentException, and
            // a null Key throws on ToLower.
            var valori = righe.ToDictionary(r => ((string)r["Key"]).ToLower(), r => (string)r["Value"]);
            // SourceFeedsInfo first: the team feeds and Twitter sources look it up
            string[] ordine = { "otheroptions", "sourcefeedsinfo", "fontinewscloud", "admonetize", "products", "fullversionids", "soundsetting", "parolebloccate", "mediaevents", "twitter" };
            int fase = 0;
            foreach (string chiave in ordine)
            {
                // Progress advances before the skip, so every step is reported even for a missing
                // key.
                Progresso(++fase, ordine.Length, "settings");
                // A missing or empty value is skipped and its global keeps its current content.
                if (!valori.TryGetValue(chiave, out string json) || string.IsNullOrEmpty(json)) continue;
                switch (chiave)
                {
                    case "otheroptions": Global.OtherOptionsEnt.Load(json); break;
                    case "sourcefeedsinfo": Global.SourceFeedsInfo.Load(json); break;
                    case "fontinewscloud": Global.FontiNewsCloud = JsonConvert.DeserializeObject<List<NewsEnt>>(json); break;
                    case "admonetize": Global.AdMonetize.Load(json); break;
                    case "products": Global.Products.Load(json); break;
                    case "fullversionids": Global.FullVersionIds.Load(json); break;
                    case "soundsetting": Global.SoundSettingEnt.Load(json); break;
                    case "parolebloccate": Global.ParoleBloccate.Load(json); break;
                    case "mediaevents":
                        Global.MediaEvents.Load(json);
                        // GoalEvent and SquadraEvent keep their earlier values when no media event
                        // has the key "goal" or "squadra".
                        Global.GoalEvent = Global.MediaEvents.Values.FirstOrDefault(m => m.Key.ToLower() == "goal") ?? Global.GoalEvent;
                        Global.SquadraEvent = Global.MediaEvents.Values.FirstOrDefault(m => m.Key.ToLower() == "squadra") ?? Global.SquadraEvent;
                        break;
                    case "twitter": Global.Twitter.Load(json); break;
                }
            }
            // Once the table has rows, the result is true even if every key was skipped.
            return true;
        }

        public async Task<Dictionary<string, SerieAbilitate>> LetturaSerie(bool init)
        {
            // Series come in Ordine order. A duplicate Key replaces the earlier entry.
            var righe = await LeggiRighe("serie", init, Tabella("LetturaSerie", "CM_Leagues"), null, 1000, "Ordine");
            if (righe == null) return null;
            var serie = new Dictionary<string, SerieAbilitate>();
            int i = 0;
            foreach (var riga in righe)
            {
                var s = A<SerieAbilitate>(riga);
                serie[s.Key] = s;
                Progresso(++i, righe.Count, "serie");
            }
            return serie;
        }

        public async Task<Dictionary<string, SquadraEnt>> LetturaSquadrePaese(string paese, bool init)
        {
            // "*all" adds no condition. The cache key drops the leading '*', so it caches as
            // "squadre_all".
            object where = paese == "*all" ? null : new { Paese = paese };
            var righe = await LeggiRighe("squadre_" + paese.TrimStart('*'), init, Tabella("LetturaSquadrePaese", "CM_TeamDetailsAll"), where);
            if (righe == null) return null;
            var squadre = new Dictionary<string, SquadraEnt>();
            int i = 0;
            foreach (JObject riga in righe)
            {
                // Teams are keyed by Nome; a duplicate name keeps the last row.
                squadre[(string)riga["Nome"]] = CreaSquadra(riga);
                Progresso(++i, righe.Count, "squadre");
            }
            return squadre;
        }

        static SquadraEnt CreaSquadra(JObject riga)
        {
            string feeds = (string)riga["Feeds"], twitter = (string)riga["Twitter"];
            // Feeds and Twitter are JSON text loaded into their own objects, so they are removed
            // from a copy before the rest is converted. The row itself is not changed.
            var campi = (JObject)riga.DeepClone();
            campi.Remove("Feeds");
            campi.Remove("Twitter");
            var squadra = A<SquadraEnt>(campi);
            squadra.FeedsList = new FeedsList();
            if (!string.IsNullOrEmpty(feeds)) squadra.FeedsList.Load(feeds);
            squadra.Twitter = new Twitter();
            if (!string.IsNullOrEmpty(twitter)) squadra.Twitter.Load(twitter);
            return squadra;
        }

        public bool SoloSquadrePaese()
        {
            // True only when both the team list and the preferred team are set and every team
            // shares its country.
            return Global.SquadreList != null && Global.SquadraPreferita != null &&
                   Global.SquadreList.Values.All(s => s.Paese == Global.SquadraPreferita.Paese);
        }

        public async Task<DatiSquadrAppEnt> LetturaSquadraDaCloud(string squadra)
        {
            var riga = (await Query("CM_DatiSquadraApp", new { Squadra = squadra }, 1)).FirstOrDefault();
            // A team with no row gives an empty entity instead of null.
            return riga == null ? new DatiSquadrAppEnt() : A<DatiSquadrAppEnt>(riga);
        }

        public async Task<DbMigrationEnt> LeggiParametroMigrazione(string tipoDb)
        {
            var riga = (await Query("CM_Settings", new { Key = "DbMigration" }, 1)).FirstOrDefault();
            // The DbMigration value is JSON text. Without that row, only TipoDb is set.
            return riga == null ? new DbMigrationEnt { TipoDb = tipoDb } : JsonConvert.DeserializeObject<DbMigrationEnt>((string)riga["Value"]);
        }

        public async Task<List<NotizieSquadraEnt>> LetturaNotizie(SquadraEnt squadraEnt, bool notizieSuddivise)
        {
            // News is newest first and never cached.
            return (await Query(Tabella("LetturaNotizie", "CM_Notizie"), new { Squadra = squadraEnt.Nome }, 1000, 0, "-createdAt"))
                .Select(r => A<NotizieSquadraEnt>(r)).ToList();
        }
        #endregion

        #region Utente, device, push
        public async Task InizializzaUser(string userDevice, string deviceId)
        {
            // The user row is keyed by InstallationId. UltimoAccesso is local time that PerParse
            // turns into a UTC Parse date. IsFullVersion=false is written only when the row is
            // created.
            await Salva(Tabella("NomeUtente", "CM_users2"), new { InstallationId },
                new { UserName = userDevice, DeviceId = deviceId, Squadra = App.SquadraApp, AppVersion = App.CurrentAppVersion, UltimoAccesso = DateTime.Now },
                new { IsFullVersion = false });
        }

        public async Task<bool> InizializzaCanalePush(string squadra)
        {
            // The installation's channels are set to the team alone. A token from App.HMSToken2
            // takes precedence over the stored push token.
            await Chiamata(HttpMethod.Post, "/installations", Json(new JObject
            {
                ["installationId"] = InstallationId,
                ["deviceType"] = "android",
                // A token refreshed by HMS (MyMessagingService.OnNewToken) replaces the one of the registration.
                ["deviceToken"] = string.IsNullOrEmpty(App.HMSToken2) ? Impostazioni.PushToken : App.HMSToken2,
                ["appVersion"] = App.CurrentAppVersion.ToString(),
                ["channels"] = new JArray(squadra)
            }));
            return true;
        }

        public Task<bool> InizializzaParsePush(string squadra)
        {
            // Same call as InizializzaCanalePush.
            return InizializzaCanalePush(squadra);
        }

        /// <summary>Adds or removes one channel of this device's installation.</summary>
        async Task<bool> CanalePush(string canale, bool attiva)
        {
            // AddUnique adds the channel without duplicating it; Remove takes out only this
            // channel.
            await Chiamata(HttpMethod.Post, "/installations", Json(new JObject
            {
                ["installationId"] = InstallationId,
                ["deviceType"] = "android",
                ["channels"] = new JObject { ["__op"] = attiva ? "AddUnique" : "Remove", ["objects"] = new JArray(canale) }
            }));
            return true;
        }

        public async Task<InfoDeviceEnt> LeggiInfoDevice(string installationId, bool init)
        {
            // The cache key is "infodevice" whatever installationId is, so init returns the last
            // device read.
            var righe = await LeggiRighe("infodevice", init, Tabella("LetturaInfoDevice", "CM_users2"), new { InstallationId = installationId }, 1);
            var riga = righe?.FirstOrDefault();
            if (riga == null) return null;
            // IsFullVersion defaults to false. createdAt, left as iso text by Normalizza, is cast
            // to DateTime.
            return new InfoDeviceEnt
            {
                UserName = (string)riga["UserName"],
                InstallationId = (string)riga["InstallationId"],
                DeviceId = (string)riga["DeviceId"],
                IsFullVersion = (bool?)riga["IsFullVersion"] ?? false,
                DataCreazione = (DateTime)riga["createdAt"]
            };
        }

        public async Task<bool> IsFullVersion()
        {
            // Always reads the cloud and so refreshes the "infodevice" copy; a missing row counts
            // as not full.
            return (await LeggiInfoDevice(InstallationId, false))?.IsFullVersion ?? false;
        }

        public async Task<bool> LeggiDeviceAsync()
        {
            // True when the cloud has a user row for this device.
            return await LeggiInfoDevice(InstallationId, false) != null;
        }

        public async Task<bool> SalvaDeviceAsync(string oldUserName, string newUserName, string status)
        {
            // IsFullVersion=false applies only when the row is new.
            await Salva(Tabella("NomeUtente", "CM_users2"), new { InstallationId },
                new { UserName = newUserName, OldUserName = oldUserName, Status = status, DeviceId = Impostazioni.DeviceId, AvatarLink = Impostazioni.AvatarLink, UltimoAccesso = DateTime.Now },
                new { IsFullVersion = false });
            return true;
        }

        public async Task<bool> ControlloUserNameAsync(string userName)
        {
            // A name is free when no other installation holds exactly this UserName; this device's
            // own row is excluded.
            return await Conta(Tabella("NomeUtente", "CM_users2"), new JObject
            {
                ["UserName"] = userName,
                ["InstallationId"] = new JObject { ["$ne"] = InstallationId }
            }) == 0;
        }

        public async Task<bool> SaveReplicaCommenti(bool value)
        {
            // Creates the user row when missing, with only InstallationId and this flag.
            await Salva(Tabella("NomeUtente", "CM_users2"), new { InstallationId }, new { RisposteAiCommenti = value });
            return true;
        }

        public async Task<string> SalvaAvatar(string nomeAvatar, MemoryStream avatar)
        {
            // The stream's whole content is uploaded as PNG, whatever its Position.
            var contenuto = new ByteArrayContent(avatar.ToArray());
            contenuto.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png");
            // The file name is escaped; the url from the answer is then stored as AvatarLink and
            // returned.
            string url = (string)(await Chiamata(HttpMethod.Post, "/files/avatar_" + Uri.EscapeDataString(nomeAvatar) + ".png", contenuto))["url"];
            await Salva(Tabella("NomeUtente", "CM_users2"), new { InstallationId }, new { AvatarLink = url });
            return url;
        }
        #endregion

        #region Log e mail
        public async Task InserisciLog(Log log)
        {
            // Written to the class configured for "Log", default CM_LogAudio.
            await Crea(Tabella("Log", "CM_LogAudio"), Log(log));
        }

        public async Task<bool> InserisciLogAudio(Log log)
        {
            // Written to the class configured for "AudioLog", default CM_Logs.
            await Crea(Tabella("AudioLog", "CM_Logs"), Log(log));
            return true;
        }

        static JObject Log(Log log)
        {
            // UserName and InstallationId overwrite any fields of the same name from the log.
            var o = PerParse(log);
            o["UserName"] = Impostazioni.UserName;
            o["InstallationId"] = InstallationId;
            return o;
        }

        public async Task<bool> InserisciLogStore(string azione)
        {
            // Plain creation with no lookup, so each call adds a row.
            await Crea("CM_LogStore", new { Azione = azione, Impostazioni.UserName, InstallationId });
            return true;
        }

        public async Task<bool> InserisciLogStoreAcquisto(AcquistoEnt acquistpEnt)
        {
            await Crea("CM_LogStoreAcquisto", new { acquistpEnt.Id, acquistpEnt.ProductId, acquistpEnt.State, acquistpEnt.Token, Impostazioni.UserName, InstallationId });
            return true;
        }

        /// <summary>The server sends no mail: the message is stored as an object.</summary>
        public async void SendMail(string stringMail)
        {
            // Errors are caught here because an exception from an async void method cannot reach
            // the caller.
            try
            {
                await Crea("CM_Mail", new { Mail = stringMail, Impostazioni.UserName, InstallationId, DataOra = DateTime.Now });
            }
            catch (Exception) { }
        }
        #endregion

        #region Suoni live
        public async Task<IList<SoundEnt>> GetListLiveSound(bool init)
        {
            // Only enabled sounds not marked Deleted, ordered by Progr.
            return await LeggiLista<SoundEnt>("livesound", init, Tabella("Audio", "CM_Audio"), new JObject { ["IsEnabled"] = true, ["Deleted"] = new JObject { ["$ne"] = true } }, 1000, "Progr");
        }

        /// <summary>Saves each sound's file in the storage folder as Categoria_NomeSuono_Progr.wav, the name it is played by.</summary>
        public async Task<bool> DownloadLiveSound(IList<SoundEnt> suoniDaScaricare)
        {
            int i = 0;
            foreach (var suono in suoniDaScaricare)
            {
                // by the fields of its file name: the sound list renumbers Id
                var riga = (await Query(Tabella("Audio", "CM_Audio"), new { suono.Categoria, suono.NomeSuono, suono.Progr }, 1)).FirstOrDefault();
                // The first sound without a row or file url ends the download with false; files
                // saved before remain.
                string url = (string)riga?["File"];
                if (url == null) return false;
                byte[] dati = await http.GetByteArrayAsync(url);
                // Each write overwrites an earlier file of the same name.
                File.WriteAllBytes(Path.Combine(Cartella(""), suono.Categoria + "_" + suono.NomeSuono + "_" + suono.Progr + ".wav"), dati);
                Progresso(++i, suoniDaScaricare.Count, "livesound");
            }
            return true;
        }

        public async void SalvaPushLiveSound(bool attiva)
        {
            try
            {
                // Errors are swallowed, as in SendMail, since nothing awaits this method.
                await CanalePush("livesound", attiva);
            }
            catch (Exception) { }
        }

        public async Task<bool> SendLiveSound(SoundEnt soundEnt)
        {
            // Progr is sent as text.
            await Crea("CM_LiveSound", new SendLiveSoundEnt
            {
                Category = soundEnt.Categoria,
                SoundName = soundEnt.NomeSuono,
                Progr = soundEnt.Progr.ToString(),
                UserName = soundEnt.UserName,
                HomeTeam = soundEnt.HomeTeam,
                AwayTeam = soundEnt.AwayTeam,
                Orario = soundEnt.Orario
            });
            return true;
        }
        #endregion

        #region Dati locali
        /// <summary>The app's storage folder; a folder name "@x" is the subfolder x.</summary>
        static string Cartella(string nome)
        {
            // An empty name gives the ElneRen folder itself. The folder is created on each call if
            // it is missing.
            string cartella = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ElneRen", nome.TrimStart('@'));
            Directory.CreateDirectory(cartella);
            return cartella;
        }

        /// <summary>
        /// Local data lives in the "dati" subfolder, one key.json file per key.
        /// </summary>
        static string FileDati(string key) => Path.Combine(Cartella("dati"), key + ".json");

        public async Task<T> LeggiDatiDaLocale<T>(string key, T result)
        {
            string file = FileDati(key);
            // A missing file, or content that fails to deserialize, gives the caller's default.
            if (!File.Exists(file)) return result;
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
            }
            catch (Exception)
            {
                return result;
            }
        }

        public Task<T> LeggiDatiDaLocale<T>(string key, T result, FunzioneApp funz)
        {
            // A stale or missing copy gives the default without reading the file.
            return DatiLocaliScaduti(funz, key) ? Task.FromResult(result) : LeggiDatiDaLocale(key, result);
        }

        public async Task SalvaDatiInLocale<T>(string key, T result)
        {
            // written aside and moved, so a concurrent read never sees half a file
            string file = FileDati(key), temp = file + "." + Guid.NewGuid().ToString("N");
            // The temporary name is unique per write, so concurrent saves of one key do not share
            // a file.
            File.WriteAllText(temp, JsonConvert.SerializeObject(result, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
            File.Move(temp, file, true);
        }

        public Task SalvaDatiInLocale<T>(string key, T result, FunzioneApp funz)
        {
            // funz does not affect the write; freshness is judged later from the file's write
            // time.
            return SalvaDatiInLocale(key, result);
        }

        /// <summary>Stale when missing, or older than the function's MinDataCaching minutes.</summary>
        public bool DatiLocaliScaduti(FunzioneApp funz, string key)
        {
            string file = FileDati(key);
            if (!File.Exists(file)) return true;
            // With no funz, or MinDataCaching 0, an existing file never goes stale. Example:
            // MinDataCaching 30 and a file written at 10:00 means it is stale after 10:30.
            return funz != null && funz.MinDataCaching > 0 && File.GetLastWriteTime(file).AddMinutes(funz.MinDataCaching) < DateTime.Now;
        }

        public async Task WriteTextFile(string folderName, string fileName, string text)
        {
            // A null text writes an empty file; an existing file is overwritten.
            File.WriteAllText(Path.Combine(Cartella(folderName), fileName), text ?? "");
        }

        public async Task<string> ReadTextFile(string folderName, string fileName)
        {
            string file = Path.Combine(Cartella(folderName), fileName);
            // A missing file gives null.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
        #endregion

        #region Stagione, partite, giocatori
        public Task<string> GetLeaderBoard(bool init)
        {
            // Uses the preferred series key, which is null when there is no preferred series.
            return GetLeaderBoard(Global.SeriePreferita?.Key, init);
        }

        public Task<string> GetTopScorers(bool init)
        {
            return GetTopScorers(Global.SeriePreferita?.Key, init);
        }

        public Task<Dictionary<string, string>> GetNextMatchesItalia(bool init)
        {
            // Series of Italia and "All", with no single-series filter.
            return GetNextMatches("Italia", "", init);
        }

        public async Task<IList<Odds>> GetOddsDetail(int match, bool init)
        {
            // Odds of one match ordered by Priority, cached per match.
            return await LeggiLista<Odds>("odds_" + match, init, Tabella("Odds", "CM_Odds"), new { MatchId = match }, 1000, "Priority");
        }

        public async Task<bool> InviaVotoSuCloud(string matchId, string teamIdPlayerHome, string playerHomeOld, string playerHomeNew, string teamIdPlayerAway, string playerAwayOld, string playerAwayNew)
        {
            // One vote row per device and match; a later vote replaces both players.
            await Salva(Tabella("VotazionePartita", "CM_Vote"), new { MatchId = matchId, InstallationId },
                new { TeamIdHome = teamIdPlayerHome, PlayerHome = playerHomeNew, TeamIdAway = teamIdPlayerAway, PlayerAway = playerAwayNew });
            return true;
        }
        #endregion

        #region Post, commenti, notifiche
        public async Task<bool> SendPushCommenti(int commentoId, string userReply, bool isReply)
        {
            // Each call adds a row, with no lookup.
            await Crea("CM_PushCommenti", new { CommentoId = commentoId, UserReply = userReply, IsReply = isReply, InstallationId });
            return true;
        }
        #endregion

        #region Eventi utente
        public async Task<bool> InserisciEventoUser(UserEvent userEvent)
        {
            // The event is written through PerParse, so its dates become Parse dates.
            await Crea("CM_EventiUser", userEvent);
            return true;
        }
        #endregion
    }
}
