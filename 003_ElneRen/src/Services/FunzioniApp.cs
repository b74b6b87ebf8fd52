/*
 * Builds the registry of data functions the app calls. Each entry is keyed by name and points to a
 * phase, a database, a Parse table, an async flag and caching and timeout settings. The
 * constructor seeds the built-in entries, prefixing table names with "CM_" for the sashido
 * provider. Load then overlays a JSON object, updating known keys field by field and adding
 * unknown ones. AggiungiAppIdKey joins a table name with the Parse credentials held in App.dbApps.
 * After Initialize empties the registry, Load can only add entries, and each JSON entry must then
 * carry every required field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace ElneRen.Services
{
    public class FunzioniApp : Dictionary<string, FunzioneApp>
    {
        /// <summary>
        /// Read from App.dbApps when the object is created, before the constructor body runs.
        /// </summary>
        DbApps DbApps = App.dbApps;
        /// <summary>
        /// Provider name that Load uses for the prefix rule; the constructor always overwrites this
        /// default.
        /// </summary>
        string tipoDb = "back4app";
        public FunzioniApp(string tipoDb)
        {
            this.tipoDb = tipoDb;
            string defaultDbName = "CalcioMania"; // tutte le funzioni vanno su CalciaManiDB
            string parseCorrect = "";
            // This check is case-sensitive, while Load lowers the name first, so "SashiDo" gets no
            // prefix here but would get one in Load.
            if(tipoDb == "sashido")
            {
                parseCorrect = "CM_";
            }
            // Several keys share a NomeFunzione (RosaSquadraGenerica with RosaSquadra, LiveScore2
            // with LiveScore, AudioLog with Log), and LetturaInfoDevice uses LeggiInfoDevice, so
            // entries must be looked up by key, not by function name. Only LetturaNotizie sets
            // UtilizzaChiamataHttp to false; the rest keep the FunzioneApp default of true.
            // BatchCode stays null and TimeOutMilliSeconds stays 0 until Load supplies them.
            this.Add("LetturaNotizie", new FunzioneApp { NomeFunzione = "LetturaNotizie", NomeFase = "Notizie", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Notizie", NomeSoloTabella = parseCorrect + "Notizie", IsAsync = false, MinDataCaching = 0 , UtilizzaChiamataHttp = false});
            this.Add("LetturaSerie", new FunzioneApp { NomeFunzione = "LetturaSerie", NomeFase = "Startup", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Leagues", NomeSoloTabella = parseCorrect + "Leagues", IsAsync = false, UtilizzaChiamataHttp = true });
            this.Add("LetturaSquadrePaese", new FunzioneApp { NomeFunzione = "LetturaSquadrePaese", NomeFase = "Startup", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "TeamDetailsAll", NomeSoloTabella = parseCorrect + "TeamDetailsAll", IsAsync = false });
            this.Add("LetturaSquadreSerie", new FunzioneApp { NomeFunzione = "LetturaSquadreSerie", NomeFase = "Startup", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "TeamDetailsAll", NomeSoloTabella = parseCorrect + "TeamDetailsAll", IsAsync = false });
            this.Add("LetturaInfoDevice", new FunzioneApp { NomeFunzione = "LeggiInfoDevice", NomeFase = "Startup", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "users2", NomeSoloTabella = parseCorrect + "users2", IsAsync = false });
            this.Add("NomeUtente", new FunzioneApp { NomeFunzione = "NomeUtente", NomeFase = "Impostazioni", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "users2", NomeSoloTabella = parseCorrect + "users2", IsAsync = false });
            this.Add("Classifica", new FunzioneApp { NomeFunzione = "Classifica", NomeFase = "Stagione", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Statistics", NomeSoloTabella = parseCorrect + "Statistics", IsAsync = true });
            this.Add("Marcatori", new FunzioneApp { NomeFunzione = "Marcatori", NomeFase = "Stagione", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Statistics", NomeSoloTabella = parseCorrect + "Statistics", IsAsync = true });
            this.Add("ProssimePartite", new FunzioneApp { NomeFunzione = "ProssimePartite", NomeFase = "Stagione", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Fixtures", NomeSoloTabella = parseCorrect + "Fixtures", IsAsync = true });
            this.Add("Calendario", new FunzioneApp { NomeFunzione = "Calendario", NomeFase = "Stagione", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Fixtures", NomeSoloTabella = parseCorrect + "Fixtures", IsAsync = true });
            this.Add("Log", new FunzioneApp { NomeFunzione = "Log", NomeFase = "Log", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "LogAudio", NomeSoloTabella = parseCorrect + "LogAudio", IsAsync = true });
            // This placeholder table name gets no prefix here. Under sashido, a Load update for
            // this key without NomeTabella turns it into "CM_<only cloud code>".
            this.Add("SingoloMatch", new FunzioneApp { NomeFunzione = "SingoloMatch", NomeFase = "Stagione", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = "<only cloud code>", NomeSoloTabella = "<only cloud code>", IsAsync = true });
            this.Add("Post", new FunzioneApp { NomeFunzione = "Post", NomeFase = "Post", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Post", NomeSoloTabella = parseCorrect + "Post", IsAsync = true });
            this.Add("RosaSquadra", new FunzioneApp { NomeFunzione = "RosaSquadra", NomeFase = "Player", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Team", NomeSoloTabella = parseCorrect + "Team", IsAsync = true });
            this.Add("RosaSquadraGenerica", new FunzioneApp { NomeFunzione = "RosaSquadra", NomeFase = "Player", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "TeamPlayersXML", NomeSoloTabella = parseCorrect + "TeamPlayersXML", IsAsync = true });
            this.Add("VotazioneRosaSquadra", new FunzioneApp { NomeFunzione = "VotazioneRosaSquadra", NomeFase = "Player", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "PlayerVotes", NomeSoloTabella = parseCorrect + "PlayerVotes", IsAsync = true });
            this.Add("Commenti", new FunzioneApp { NomeFunzione = "Commenti", NomeFase = "SupportoLive", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Comments", NomeSoloTabella = parseCorrect + "Comments", IsAsync = true });
            this.Add("VotazionePartita", new FunzioneApp { NomeFunzione = "VotazionePartita", NomeFase = "SupportoLive", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Vote", NomeSoloTabella = parseCorrect + "Vote", IsAsync = true });
            this.Add("LiveScore", new FunzioneApp { NomeFunzione = "LiveScore", NomeFase = "LiveScore", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "LiveResults", NomeSoloTabella = parseCorrect + "LiveResults", IsAsync = true });
            this.Add("LiveScore2", new FunzioneApp { NomeFunzione = "LiveScore", NomeFase = "LiveScore", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "LiveResults", NomeSoloTabella = parseCorrect + "LiveResults", IsAsync = false });
            this.Add("Odds", new FunzioneApp { NomeFunzione = "Odds", NomeFase = "Odds", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Odds", NomeSoloTabella = parseCorrect + "Odds", IsAsync = false });
            this.Add("Commentary", new FunzioneApp { NomeFunzione = "Commentary", NomeFase = "Live", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Commentary", NomeSoloTabella = parseCorrect + "Commentary", IsAsync = false });
            this.Add("Audio", new FunzioneApp { NomeFunzione = "Audio", NomeFase = "Audio", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Audio", NomeSoloTabella = parseCorrect + "Audio", IsAsync = false });
            this.Add("AudioLog", new FunzioneApp { NomeFunzione = "Log", NomeFase = "Log", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "Logs", NomeSoloTabella = parseCorrect + "Logs", IsAsync = true });
            this.Add("VideoSquadra", new FunzioneApp { NomeFunzione = "VideoSquadra", NomeFase = "Video", AppDb = defaultDbName, NomeDb = defaultDbName, NomeTabella = parseCorrect + "VideoSquadra", NomeSoloTabella = parseCorrect + "VideoSquadra", IsAsync = true });
        }

        public void Initialize()
        {
            // Clearing also drops the seeded defaults, so a later Load creates every entry through
            // the add branch.
            this.Clear();
        }

        public void Load(string data)
        {

            // The JSON root must be an object whose values are objects. Each value's Key property
            // selects the entry, and a value without Key throws. Load never clears, so entries not
            // mentioned keep their current settings.
            foreach (Newtonsoft.Json.Linq.JToken jToken in JObject.Parse(data).Values())
            {

                var item = this.Where(v => v.Key == ((JObject)jToken)["Key"].ToString()).FirstOrDefault();
                // FirstOrDefault on a miss gives a default pair whose Value is null, which selects
                // the add branch.
                if (item.Value != null)
                {
                    item.Value.AppDb = ((JObject)jToken)["AppDb"] != null ? ((JObject)jToken)["AppDb"].ToString() : item.Value.AppDb;
                    item.Value.NomeDb = ((JObject)jToken)["NomeDb"] != null ? ((JObject)jToken)["NomeDb"].ToString() : item.Value.NomeDb;
                    item.Value.NomeFase = ((JObject)jToken)["NomeFase"] != null ? ((JObject)jToken)["NomeFase"].ToString() : item.Value.NomeFase;
                    item.Value.NomeFunzione = ((JObject)jToken)["NomeFunzione"] != null ? ((JObject)jToken)["NomeFunzione"].ToString() : item.Value.NomeFunzione;
                    // Without NomeTabella in the JSON, the current NomeTabella is reused; that is
                    // the already-prefixed name, so the prefix test below leaves it unchanged.
                    item.Value.NomeSoloTabella = ((JObject)jToken)["NomeTabella"] != null ? ((JObject)jToken)["NomeTabella"].ToString() : item.Value.NomeTabella;
                    if(tipoDb.ToLower() == "sashido")
                    {
                        // The case-insensitive StartsWith keeps the prefix from being doubled:
                        // "Fixtures" becomes "CM_Fixtures", while "cm_Fixtures" stays as given.
                        if (!item.Value.NomeSoloTabella.ToLower().StartsWith("cm_"))
                        {
                             
                             item.Value.NomeSoloTabella = "CM_" + item.Value.NomeSoloTabella;

                        }
                    }
                    // NomeTabella always ends up equal to NomeSoloTabella, whatever the JSON sent
                    // for it.
                    item.Value.NomeTabella = item.Value.NomeSoloTabella;
                    // IsAsync changes only when the JSON carries it, and only the exact string "S"
                    // makes it true.
                    if (((JObject)jToken)["IsAsync"] != null)
                        item.Value.IsAsync = ((JObject)jToken)["IsAsync"] != null ? ((JObject)jToken)["IsAsync"].ToString() == "S" ? true : false : false;
                    item.Value.DurataCaching = ((JObject)jToken)["DurataCaching"] != null ? ((JObject)jToken)["DurataCaching"].ToString() : item.Value.DurataCaching;
                    // Int32.Parse throws FormatException on a non-integer MinDataCaching, which
                    // aborts the rest of the load.
                    item.Value.MinDataCaching = ((JObject)jToken)["MinDataCaching"] != null ? Int32.Parse(((JObject)jToken)["MinDataCaching"].ToString()) : item.Value.MinDataCaching;
                    // Unlike the fields above, these four do not keep prior values. When absent
                    // they reset to "0", "Unknown", 10 and false, so a seeded entry with the
                    // default UtilizzaChiamataHttp of true becomes false unless the JSON sends
                    // "S".
                    item.Value.DataVersion = ((JObject)jToken)["DataVersion"] != null ? ((JObject)jToken)["DataVersion"].ToString() : "0";
                    item.Value.BatchCode = ((JObject)jToken)["BatchCode"] != null ? ((JObject)jToken)["BatchCode"].ToString() : "Unknown";
                    // The explicit int conversion throws if TimeOutMilliSeconds is not numeric.
                    item.Value.TimeOutMilliSeconds = ((JObject)jToken)["TimeOutMilliSeconds"] != null ? (int)((JObject)jToken)["TimeOutMilliSeconds"] : 10;
                    item.Value.UtilizzaChiamataHttp = ((JObject)jToken)["UtilizzaChiamataHttp"] != null ? jToken.Value<string>("UtilizzaChiamataHttp") == "S" ? true : false : false;

                    this[item.Key] = item.Value;

                }
                else
                {
                    // New entries need AppDb, NomeDb, NomeFase, NomeFunzione, NomeTabella and
                    // IsAsync; if one is missing, ToString runs on null and the load throws.
                    // DurataCaching, MinDataCaching and DataVersion fall back to the same defaults
                    // as the FunzioneApp constructor, while UtilizzaChiamataHttp is false when
                    // absent.
                    FunzioneApp fun = new FunzioneApp
                    {
                        AppDb = ((JObject)jToken)["AppDb"].ToString(),
                        NomeDb = ((JObject)jToken)["NomeDb"].ToString(),
                        NomeFase = ((JObject)jToken)["NomeFase"].ToString(),
                        NomeFunzione = ((JObject)jToken)["NomeFunzione"].ToString(),
                        NomeSoloTabella = ((JObject)jToken)["NomeTabella"].ToString(),
                        IsAsync = ((JObject)jToken)["IsAsync"].ToString() == "S" ? true : false,
                        DurataCaching = ((JObject)jToken)["DurataCaching"] != null ? ((JObject)jToken)["DurataCaching"].ToString() : "N/D",
                        MinDataCaching = ((JObject)jToken)["MinDataCaching"] != null ? Int32.Parse(((JObject)jToken)["MinDataCaching"].ToString()) : 0,
                        DataVersion = ((JObject)jToken)["DataVersion"] != null ? ((JObject)jToken)["DataVersion"].ToString() : "0",
                        BatchCode = ((JObject)jToken)["BatchCode"] != null ? ((JObject)jToken)["BatchCode"].ToString() : "Unknown",
                        TimeOutMilliSeconds = ((JObject)jToken)["TimeOutMilliSeconds"] != null ? (int)((JObject)jToken)["TimeOutMilliSeconds"] : 10,
                        UtilizzaChiamataHttp = ((JObject)jToken)["UtilizzaChiamataHttp"] != null ? jToken.Value<string>("UtilizzaChiamataHttp") == "S" ? true : false : false,
                    };
                    // The same prefix rule as the update branch applies, so new and updated
                    // entries end up with table names in the same form.
                    if (tipoDb.ToLower() == "sashido")
                    {
                        if (!fun.NomeSoloTabella.ToLower().StartsWith("cm_"))
                        {
                            fun.NomeSoloTabella = "CM_" + fun.NomeSoloTabella;
                        }
                    }
                    fun.NomeTabella = fun.NomeSoloTabella;
                    // A Key repeated in one payload does not throw here: the second occurrence
                    // finds the entry added by the first and goes through the update branch.
                    this.Add(((JObject)jToken)["Key"].ToString(), fun);

                }
            }

        }

        /// <summary>
        /// Returns the table name joined by "|" with the Parse app id and net key, such as
        /// "Notizie|&lt;ParseAppId&gt;|&lt;ParseNetKey&gt;". An unknown nomeDb falls back to the
        /// first entry App.dbApps enumerates. If App.dbApps is empty, ElementAt(0) throws
        /// ArgumentOutOfRangeException, and a null nomeDb makes ContainsKey throw.
        /// </summary>
        private string AggiungiAppIdKey(string nomeDb, string nomeTabella)
        {
            string retVal = nomeTabella;
            if (App.dbApps.ContainsKey(nomeDb))
            {
                retVal = nomeTabella + "|" + App.dbApps[nomeDb].ParseAppId + "|" + App.dbApps[nomeDb].ParseNetKey;
            }
            else
            {
                retVal = nomeTabella + "|" + App.dbApps.ElementAt(0).Value.ParseAppId + "|" + App.dbApps.ElementAt(0).Value.ParseNetKey;
            }
            return retVal;
        }
    }

    /// <summary>
    /// Connection settings for one database, filled by DbApps from its seed values and from JSON.
    /// </summary>
    public class DbApp
    {
        public string DbName { get; set; }
        public string ApiKey { get; set; }
        public string ApiSecret { get; set; }
        public string ParseAppId { get; set; }
        public string ParseNetKey { get; set; }
    }

    public class FunzioneApp
    {
        /// <summary>
        /// These defaults apply to the entries the constructor seeds; Load's add branch sets
        /// UtilizzaChiamataHttp to false when the JSON omits it.
        /// </summary>
        public FunzioneApp()
        {
            DataVersion = "0";
            DurataCaching = "N/D";
            MinDataCaching = 0;
            UtilizzaChiamataHttp = true;
        }
        public string NomeFunzione { get; set; }
        public string NomeFase { get; set; }
        public string AppDb { get; set; }
        public string NomeDb { get; set; }
        /// <summary>
        /// Holds the table name after the provider prefix is applied; Load copies it into
        /// NomeTabella.
        /// </summary>
        public string NomeSoloTabella { get; set; }
        public string NomeTabella { get; set; }
        public bool IsAsync { get; set; }
        public string DurataCaching { get; set; }
        public int MinDataCaching { get; set; }
        public string DataVersion { get; set; }
        public string BatchCode { get; set; }
        /// <summary>
        /// Seeded entries have 0 here until Load runs; after that the value is 10 unless the JSON
        /// gives one.
        /// </summary>
        public int TimeOutMilliSeconds { get; set; }
        public bool UtilizzaChiamataHttp { get; set; }

    }
}
