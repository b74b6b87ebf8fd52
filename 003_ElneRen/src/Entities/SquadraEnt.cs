/*
 * Holds a team's configuration and parses the JSON lists of news feeds and of feed publisher info.
 * SquadraEnt is an observable record whose Feeds, FeedsList, Twitter and Serie values drive how
 * FontiList builds the team's news sources. FeedsList.Load turns a JSON "source" array into
 * FeedEnt entries and looks up each key in Global.SourceFeedsInfo, so that global must be
 * populated before feeds are loaded. Both loaders clear the list first and skip entries whose
 * minimum version exceeds App.CurrentAppVersion.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElneRen.Common;
using ElneRen.Services;
using ElneRen.ViewModel;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElneRen.Entities
{
    /// <summary>
    /// Every property raises a change event through the base class after storing its value, except
    /// the three auto-properties at the end, which never notify.
    /// </summary>
    public class SquadraEnt : NotifyPropertyChanged
    {
        string _nome;
        string _stadio;
        string _serie;
        bool _multiTeam;
        string _xmlSoccerTeamID;
        string _propriaApp_ID;
        string _propriaApp_KEY;
        string _footballApiTeamID;
        string _homePageUrl;
        /// <summary>
        /// Two feed representations: Feeds holds raw "name|url|flags" strings and FeedsList the
        /// parsed entries; FontiList uses FeedsList when it is non-null and falls back to Feeds.
        /// </summary>
        string[] _feeds;
        FeedsList _feedsList;
        Services.Twitter _twitter;
        bool _sondaggi;
        bool _postAbilitati;
        string _paese;
        bool _dettaglioGiocatori;
        string _stemma;
        string _rigaIntestazione1;
        bool _intestazione;
        bool _preferita;
        bool _abilitato;
        bool _checked;
        public string Nome
        {
            get
            {
                return _nome;
            }

            set
            {
                _nome = value;
                this.RaisePropertyChanged("Nome");
            }
        }
        /// <summary>
        /// Works on the stored Nome: null yields an empty string, an empty name is returned
        /// unchanged, and otherwise the first character is upper-cased and the rest kept, so "roma"
        /// gives "Roma".
        /// </summary>
        public string NomeToFirstUpper(string data)
        {
            if (_nome == null) return "";
            if (_nome.Length == 0)
            {
                return _nome;
            }

            return _nome.Substring(0, 1).ToUpper() + _nome.Substring(1);
        }
        public string Stadio
        {
            get
            {
                return _stadio;
            }

            set
            {
                _stadio = value;
                this.RaisePropertyChanged("Stadio");
            }
        }

        /// <summary>
        /// FontiList lower-cases this value and compares it with "serieb" to decide whether
        /// placeholder sources are expanded for the team, so it must be set before building a
        /// source list that contains templates.
        /// </summary>
        public string Serie
        {
            get
            {
                return _serie;
            }

            set
            {
                _serie = value;
                this.RaisePropertyChanged("Serie");
            }
        }

        public bool MultiTeam
        {
            get
            {
                return _multiTeam;
            }

            set
            {
                _multiTeam = value;
                this.RaisePropertyChanged("MultiTeam");
            }
        }

        public string XmlSoccerTeamID
        {
            get
            {
                return _xmlSoccerTeamID;
            }

            set
            {
                _xmlSoccerTeamID = value;
                this.RaisePropertyChanged("XmlSoccerTeamID");
            }
        }

        public string PropriaApp_ID
        {
            get
            {
                return _propriaApp_ID;
            }

            set
            {
                _propriaApp_ID = value;
                this.RaisePropertyChanged("PropriaApp_ID");
            }
        }

        public string PropriaApp_KEY
        {
            get
            {
                return _propriaApp_KEY;
            }

            set
            {
                _propriaApp_KEY = value;
                this.RaisePropertyChanged("PropriaApp_KEY");
            }
        }

        public string FootballApiTeamID
        {
            get
            {
                return _footballApiTeamID;
            }

            set
            {
                _footballApiTeamID = value;
                this.RaisePropertyChanged("FootballApiTeamID");
            }
        }

        public string HomePageUrl
        {
            get
            {
                return _homePageUrl;
            }

            set
            {
                _homePageUrl = value;
                this.RaisePropertyChanged("HomePageUrl");
            }
        }

        public string[] Feeds
        {
            get
            {
                return _feeds;
            }

            set
            {
                _feeds = value;
                this.RaisePropertyChanged("Feeds");
            }
        }

        public FeedsList FeedsList
        {
            get
            {
                return _feedsList;
            }

            set
            {
                _feedsList = value;
                this.RaisePropertyChanged("FeedsList");
            }
        }

        public Services.Twitter Twitter
        {
            get
            {
                return _twitter;
            }

            set
            {
                _twitter = value;
                this.RaisePropertyChanged("Twitter");
            }
        }

        public bool Sondaggi
        {
            get
            {
                return _sondaggi;
            }

            set
            {
                _sondaggi = value;
                this.RaisePropertyChanged("Sondaggi");
            }
        }

        public bool PostAbilitati
        {
            get
            {
                return _postAbilitati;
            }

            set
            {
                _postAbilitati = value;
                this.RaisePropertyChanged("PostAbilitati");
            }
        }

        public string Paese
        {
            get
            {
                return _paese;
            }

            set
            {
                _paese = value;
                this.RaisePropertyChanged("Paese");
            }
        }

        public bool DettaglioGiocatori
        {
            get
            {
                return _dettaglioGiocatori;
            }

            set
            {
                _dettaglioGiocatori = value;
                this.RaisePropertyChanged("DettaglioGiocatori");
            }
        }

        public string Stemma
        {
            get
            {
                return _stemma;
            }

            set
            {
                _stemma = value;
                this.RaisePropertyChanged("Stemma");
            }
        }

        public string RigaIntestazione1
        {
            get
            {
                return _rigaIntestazione1;
            }

            set
            {
                _rigaIntestazione1 = value;
                this.RaisePropertyChanged("RigaIntestazione1");
            }
        }

        public bool Intestazione
        {
            get
            {
                return _intestazione;
            }

            set
            {
                _intestazione = value;
                this.RaisePropertyChanged("Intestazione");
            }
        }

        public bool Preferita
        {
            get
            {
                return _preferita;
            }

            set
            {
                _preferita = value;
                this.RaisePropertyChanged("Preferita");
            }
        }

        public bool Abilitato
        {
            get
            {
                return _abilitato;
            }

            set
            {
                _abilitato = value;
                this.RaisePropertyChanged("Abilitato");
            }
        }

        public bool Checked
        {
            get
            {
                return _checked;
            }

            set
            {
                _checked = value;
                this.RaisePropertyChanged("Checked");
            }
        }

        /// <summary>
        /// Plain auto-properties: unlike the rest of the class, they raise no change event.
        /// </summary>
        public string OneSignalAppId { get; set; }
        public string OneSignalApiKey { get; set; }
        public string NextMatches { get; set; }
       


    }


    public class FeedsList : List<FeedEnt>
    {
        public void Load(string data)
        {
            // Clearing first makes a repeated Load replace the list rather than append to it.
            Clear();
            // JObject.Parse throws on malformed JSON, and the root must hold a "source" array to
            // iterate.
            var JsonRow = JObject.Parse(data);
            int ind = 0;

            foreach (var jd in JsonRow["source"])
            {
                ind++;
                FeedEnt ent = new FeedEnt();
                // Enabled defaults to true when the key is absent; when it is present, only the
                // value "S" counts as enabled. A second key "isenabled2" equal to "S" forces it
                // back on.
                ent.IsEnabled = jd["isenabled"] != null ? jd["isenabled"].ToString() == "S" : true;
                if (jd["isenabled2"] != null && jd["isenabled2"].ToString() == "S") ent.IsEnabled = true;


                // Default works the other way round: an absent key or any value other than "S"
                // means false.
                ent.IsDefault = jd["isdefault"] != null && jd["isdefault"].ToString() == "S" ? true : false;

                ent.Key = jd["key"] != null ? jd["key"].ToString() : "";
                // progr and minversion are parsed with int.Parse, so a non-numeric value throws
                // and aborts the whole load; missing ones become 0.
                ent.Progr = jd["progr"] != null ? int.Parse(jd["progr"].ToString()) : 0;
                ent.Description = jd["description"] != null ? jd["description"].ToString() : "";
                ent.Url = jd["url"] != null ? jd["url"].ToString() : "";
                ent.Language = jd["language"] != null ? jd["language"].ToString() : "";
                ent.MinVersion = jd["minversion"] != null ? int.Parse(jd["minversion"].ToString()) : 0;
                // Missing display settings fall back to the same defaults FontiList uses: UTF8,
                // margin 5,5,0,10 and the syndication read mode.
                ent.Encoding = jd["encoding"] != null ? jd["encoding"].ToString() : "UTF8";
                ent.Margin = jd["margin"] != null ? jd["margin"].ToString() : "5,5,0,10";
                ent.BlogReadMode = jd["blogreadmode"] != null ? jd["blogreadmode"].ToString() : "syndication";
                // Publisher info is matched on the key, ignoring case. Global.SourceFeedsInfo must
                // already be loaded, and entries dropped from that list by the version check
                // cannot match.
                var fonteSource = Global.SourceFeedsInfo.Where(s => s.Key.ToLower() == ent.Key.ToLower()).FirstOrDefault();
                // A match overrides the contact fields, the read mode and also the enabled flag
                // computed above, so the publisher list has the last word on whether a feed is on.
                if (fonteSource != null)
                {
                    ent.ContactSite = fonteSource.ContactSite;
                    ent.ContactMail = fonteSource.ContactMail;
                    ent.ContactPublisher = fonteSource.ContactPublisher;
                    ent.BlogReadMode = fonteSource.BlogReadMode;
                    ent.IsEnabled = fonteSource.IsEnabled;
                }
                else
                {
                    // Without a match, contact data is derived from the key: the site is the key
                    // behind a web prefix, and the mail is the key behind a mailbox prefix.
                    ent.ContactPublisher = Global.PublisherMail;
                    ent.ContactSite = "https://www." + ent.Key;
                    ent.ContactMail = "info@" + ent.Key;
                    ent.BlogReadMode = "syndication";
                    // A key ending in neither ".it" nor ".com" gets ".it" appended to both derived
                    // values, so a key "abc" yields a site and a mail ending in "abc.it".
                    if (!ent.Key.EndsWith(".it") && !ent.Key.EndsWith(".com"))
                    {
                        ent.ContactSite = ent.ContactSite + ".it";
                        ent.ContactMail = ent.ContactMail + ".it";
                    }
                }
                // Version gate: 0 means no minimum; with minversion 5 the entry is kept from app
                // version 5 upward and skipped on version 4.
                if (ent.MinVersion == 0 || App.CurrentAppVersion >= ent.MinVersion)
                {
                    Add(ent);
                }

            }
        }
    }

    /// <summary>
    /// Parsed form of one feed entry; FontiList copies its fields into a NewsEnt, using Description
    /// as both the key and the shown name.
    /// </summary>
    public class FeedEnt
    {
        public int Progr { get; set; }
        public string Key { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDefault { get; set; }
        public string Language { get; set; }
        public string ContactSite { get; set; }
        public string ContactMail { get; set; }
        public string ContactPublisher { get; set; }
        public int MinVersion { get; set; }
        public string Encoding { get; set; }
        public string Margin { get; set; }
        public string BlogReadMode { get; set; }
    }
    /// <summary>
    /// Publisher contact list keyed by site key, consulted by FeedsList.Load to fill in feed
    /// contact data.
    /// </summary>
    public class SourceFeedsInfo : List<SourceFeedsInfoEnt>
    {
        public void Load(string data)
        {
            Clear();
            var JsonRow = JObject.Parse(data);
            int ind = 0;

            foreach (var jd in JsonRow["sourcefeedsinfo"])
            {
                ind++;
                SourceFeedsInfoEnt ent = new SourceFeedsInfoEnt();
                // Same enabled rule as for feeds: an absent key means true, and otherwise only "S"
                // is true.
                ent.IsEnabled = jd["isenabled"] != null ? jd["isenabled"].ToString() == "S" : true;
                ent.Key = jd["key"] != null ? jd["key"].ToString() : "";
                ent.ContactSite = jd["contactsite"] != null ? jd["contactsite"].ToString() : "";
                ent.ContactMail = jd["contactmail"] != null ? jd["contactmail"].ToString() : "";
                // A missing publisher falls back to Global.PublisherMail, while a missing site or
                // mail becomes an empty string.
                ent.ContactPublisher = jd["contactpublisher"] != null ? jd["contactpublisher"].ToString() : Global.PublisherMail;
                ent.MinVersion = jd["minversion"] != null ? int.Parse(jd["minversion"].ToString()) : 0;
                ent.BlogReadMode = jd["blogreadmode"] != null ? jd["blogreadmode"].ToString() : "syndication";
                // Entries above the running app's version are left out here, so FeedsList.Load
                // treats their keys as unknown and derives contact data instead.
                if (ent.MinVersion == 0 || App.CurrentAppVersion >= ent.MinVersion)
                {
                    Add(ent);
                }

            }
        }
    }

    /// <summary>
    /// One publisher record; its IsEnabled and BlogReadMode replace those of any feed with the same
    /// key.
    /// </summary>
    public class SourceFeedsInfoEnt
    {
        public string Key { get; set; }
        public string ContactSite { get; set; }
        public string ContactMail { get; set; }
        public string ContactPublisher { get; set; }
        public int MinVersion { get; set; }
        public bool IsEnabled { get; set; }
        public string BlogReadMode { get; set; }
    }
}
