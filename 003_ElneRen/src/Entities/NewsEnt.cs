/*
 * Describes news sources and builds the list of them shown for a team. NewsEnt is a serializable,
 * observable source record. FontiList fills itself with NewsEnt items in its constructor: it takes
 * team-specific sources either from the team's feed data or from its Twitter sources, then appends
 * the shared sources in Global.FontiNewsCloud. Shared sources whose name holds the placeholder {1}
 * or {2} become team-specific by substituting the team name into their URL. Priorita is a running
 * counter across both phases. DettaglioAvatarUser is a separate observable pair of user name and
 * avatar link.
 */
using ElneRen.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace ElneRen.Entities
{

    /// <summary>
    /// Only members marked DataMember take part in data-contract serialization; Opacity is kept
    /// through its backing field, while PushNotification is not serialized.
    /// </summary>
    [DataContract]
    public class NewsEnt : INotifyPropertyChanged
    {

        /// <summary>
        /// Parameterless form used by the object initializers in FontiList; it leaves Encoding,
        /// Margin and BlogReadMode null unless the caller sets them.
        /// </summary>
        public NewsEnt()
        { }

        /// <summary>
        /// Sets the identity and locale fields from the arguments plus fixed display defaults;
        /// Priorita, Abilitato, Default and the contact fields stay at their type defaults.
        /// </summary>
        public NewsEnt(string squadra, string key, string nomeNews, string descrizione, string url, bool versioneWeb, string lingua, string paese, bool newsSquadra, string footballApiTeamID)
        {
            Key = key;
            Url = url;
            NomeNews = nomeNews;
            VersioneWeb = versioneWeb;
            Lingua = lingua;
            Paese = paese;
            Squadra = squadra;
            FootballApiTeamID = footballApiTeamID;
            NewsSquadra = newsSquadra;
            // Setting Opacity here raises PropertyChanged, but no handler can be attached yet
            // during construction, so it only stores the value.
            Opacity = 0.85;
            Encoding = "UTF8";
            Margin = "5,5,0,10";
            BlogReadMode = "syndicate";
        }


        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public int Priorita { get; set; }
        [DataMember]
        public string NomeNews { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public bool VersioneWeb { get; set; }

        [DataMember]
        public string Lingua { get; set; }


        [DataMember]
        public bool NewsSquadra { get; set; }

        [DataMember]
        public string Squadra { get; set; }

        [DataMember]
        public string Paese { get; set; }
        [DataMember]
        public string FootballApiTeamID { get; set; }

        [DataMember]
        public bool Abilitato { get; set; }
        [DataMember]
        public bool Default { get; set; }
        [DataMember]
        public string ContactSite { get; set; }
        [DataMember]
        public string ContactMail { get; set; }
        [DataMember]
        public string ContactPublisher { get; set; }
        [DataMember]
        public string Encoding { get; set; }
        [DataMember]
        public string BlogReadMode { get; set; }

        /// <summary>
        /// Marked as a data member so that opacity survives serialization even though the Opacity
        /// property itself is not marked; the initializer gives 0.85 to instances built by either
        /// constructor.
        /// </summary>
        [DataMember]
        private double _opacity=0.85;
        [DataMember]
        public string Margin { get; set; }


        /// <summary>
        /// Sets and gets the Opacity property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public double Opacity
        {
            get
            {
                return _opacity;
            }

            set
            {
                _opacity = value;
                NotifyPropertyChanged("Opacity");
            }
        }



        private bool _pushNotification = false;


        /// <summary>
        /// Sets and gets the PushNotification property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool PushNotification
        {
            get
            {
                return _pushNotification;
            }

            set
            {
                _pushNotification = value;
                NotifyPropertyChanged("PushNotification");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks the event for null before invoking it, so a change with no subscribers does
        /// nothing.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
    }

    /// <summary>
    /// Observable pair of user name and avatar link; each setter notifies with its own property
    /// name, so a bound view updates either field separately.
    /// </summary>
    public class DettaglioAvatarUser : INotifyPropertyChanged
    {
        private string _userName;
        private string _avatarLink;

        public string UserName
        {
            get { return this._userName; }
            set
            {
                this._userName = value;
                this.NotifyPropertyChanged("UserName");
            }
        }



        public string AvatarLink
        {
            get { return this._avatarLink; }
            set
            {
                this._avatarLink = value;
                this.NotifyPropertyChanged("AvatarLink");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The list is complete once the constructor returns and there is no separate load call, so a
    /// new FontiList must be built to reflect changed team or cloud data.
    /// </summary>
    public class FontiList : List<NewsEnt>
    {
        public FontiList(SquadraEnt squadra)
        {
            CaricaFontiStandard(squadra);
        }

        /// <summary>
        /// twitter selects Twitter sources instead of feeds as the team part; the shared cloud
        /// sources are appended in both cases.
        /// </summary>
        public FontiList(SquadraEnt squadra, bool twitter)
        {
            if (twitter)
                CaricaFontiStandardTwitter(squadra);
            else
                CaricaFontiStandard(squadra);

        }



        /// <summary>
        /// Adds team sources first, then shared sources. A null squadra skips the team part but
        /// still adds the cloud sources that have no placeholder.
        /// </summary>
        void CaricaFontiStandard(SquadraEnt squadra)
        {
            
            // Running priority counter. The FeedsList branch does not advance it, so after that
            // branch the cloud sources start at 1; after three Feeds strings they start at 4.
            int index = 0;
            if (squadra != null)
            {

                // FeedsList takes precedence: when it is set, the raw Feeds array is ignored even
                // if it also holds entries.
                if (squadra.FeedsList != null)
                {
                    foreach (FeedEnt r in squadra.FeedsList)
                    {
                        // Priority, enabled and default flags come from the parsed feed entry,
                        // including the contact data that FeedsList.Load merged in.
                        Add(new Entities.NewsEnt
                        {

                            Priorita = r.Progr,
                            Squadra = squadra.Nome,
                            Key = r.Description,
                            NomeNews = r.Description,
                            Url = r.Url,
                            Paese = squadra.Paese,
                            FootballApiTeamID = squadra.FootballApiTeamID,
                            Lingua = r.Language,
                            NewsSquadra = true,
                            VersioneWeb = true,
                            Abilitato = r.IsEnabled,
                            Default = r.IsDefault,
                            ContactSite = r.ContactSite,
                            ContactMail = r.ContactMail,
                            ContactPublisher = r.ContactPublisher,
                            Encoding = r.Encoding,
                            Margin = r.Margin,
                            BlogReadMode = r.BlogReadMode
                        }); ;


                    }
                }
                else if (squadra.Feeds != null)
                {
                    foreach (string f in squadra.Feeds)
                    {
                       index++;
                        // Each string is split on '|': the first part is the name and key, the
                        // second the URL, so a string with no '|' makes ElementAt(1) throw.
                        string[] items = f.Split('|');
                        // Feed strings carry no language, so the device's current culture supplies
                        // it, e.g. "it" on an Italian device. The flags come from a
                        // case-insensitive search of the whole string: any occurrence of
                        // "disabled" turns Abilitato off and "isdefault" turns Default on, so
                        // "Name|url|IsDefault" gives Abilitato true and Default true.
                        Add(new Entities.NewsEnt
                        {

                            Priorita = index,
                            Squadra = squadra.Nome,
                            Key = items.ElementAt(0),
                            NomeNews = items.ElementAt(0),
                            Url = items.ElementAt(1),
                            Paese = squadra.Paese,
                            FootballApiTeamID = squadra.FootballApiTeamID,
                            Lingua = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
                            NewsSquadra = true,
                            VersioneWeb = true,
                            Abilitato = f.ToLower().Contains("disabled") ? false : true,
                            Default = f.ToLower().Contains("isdefault") ? true : false,
                            Encoding = "UTF8",
                            Margin = "5,5,0,10",
                            BlogReadMode = "syndication"
                        }); ;


                    }
                }

            }
            // Shared sources from Global.FontiNewsCloud are appended after the team sources; with
            // the null check and Count() > 0, nothing is added when the cloud list is missing or
            // empty.
            if (Global.FontiNewsCloud != null && Global.FontiNewsCloud.Count() > 0)
            {
                foreach (var item in Global.FontiNewsCloud)
                {
                    // A name without {1} or {2} is a general source: it is added regardless of the
                    // team, with empty Squadra and FootballApiTeamID and NewsSquadra false.
                    if (!item.NomeNews.Contains("{1}") && !item.NomeNews.Contains("{2}"))
                    {
                        index++;
                        Add(new Entities.NewsEnt()
                        {
                            Key = item.Key,
                            Priorita = index,
                            NomeNews = item.NomeNews,
                            Url = item.Url,
                            Lingua = item.Lingua,
                            FootballApiTeamID = "",
                            Paese = item.Paese,
                            NewsSquadra = false,
                            VersioneWeb = true,
                            Squadra = "",
                            Encoding = "UTF8",
                            Margin = "5,5,0,10",
                            BlogReadMode = "syndication"
                        });

                    }
                    else
                    {
                        // Template sources apply only to a known team whose lower-cased Serie is
                        // not "serieb"; otherwise they are dropped. Serie must be non-null here
                        // because ToLower is called on it.
                        if (squadra != null && squadra.Serie.ToLower() != "serieb")
                        {
                            string nomesquadra = "";
                            string nomeNews = "";
                            string url = "";
                            // {1} expects the team name passed through Global.ToFirstUpper with
                            // spaces turned into hyphens; {2} expects it fully lower-cased, so
                            // "Team Uno" becomes "team-uno". The display name loses its "({1})" or
                            // "({2})" marker, and the placeholder in the URL is replaced.
                            if (item.NomeNews.Contains("{1}"))
                            {
                                nomesquadra = Global.ToFirstUpper(squadra.Nome).Replace(" ", "-");
                                nomeNews = item.NomeNews.Replace("({1})", "");
                                url = item.Url.Replace("{1}", nomesquadra);
                            }
                            else
                            {
                                nomesquadra = squadra.Nome.ToLower().Replace(" ", "-");
                                nomeNews = item.NomeNews.Replace("({2})", "");
                                url = item.Url.Replace("{2}", nomesquadra);
                            }





                            index++;
                            // The expanded source counts as a team source: NewsSquadra is true and
                            // it carries the team's name and identifier.
                            Add(new Entities.NewsEnt()
                            {
                                Key = item.Key,
                                Priorita = index,
                                NomeNews = nomeNews,
                                Url = url,
                                Lingua = item.Lingua,
                                Paese = item.Paese,
                                NewsSquadra = true,
                                VersioneWeb = true,
                                Squadra = squadra.Nome,
                                FootballApiTeamID = squadra.FootballApiTeamID,
                                Encoding = "UTF8",
                                Margin = "5,5,0,10",
                                BlogReadMode = "syndication"
                            });
                        }


                    }

                }
            }

        }

        void CaricaFontiJson(SquadraEnt squadra)
        {
        }
        /// <summary>
        /// Same two phases as CaricaFontiStandard, with enabled Twitter sources as the team part; a
        /// missing Twitter object or Sources list skips only that part.
        /// </summary>
        void CaricaFontiStandardTwitter(SquadraEnt squadra)
        {
            int index = 0;
            if (squadra != null && squadra.Twitter != null && squadra.Twitter.Sources != null)
            {

                // Disabled sources are filtered out, so each added item has Abilitato and Default
                // both true. The source Name fills both Key and Url, and Display gives the shown
                // name.
                foreach (Services.Twitter.Source t in squadra.Twitter.Sources.Where(t => t.IsEnabled))
                {
                    index++;
                    Add(new Entities.NewsEnt
                    {

                        Priorita = index,
                        Squadra = squadra.Nome,
                        Key = t.Name,
                        NomeNews = t.Display,
                        Url = t.Name,
                        Paese = squadra.Paese,
                        FootballApiTeamID = squadra.FootballApiTeamID,
                        Lingua = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
                        NewsSquadra = true,
                        VersioneWeb = true,
                        Abilitato = t.IsEnabled,
                        Default = t.IsEnabled,
                        ContactSite = t.ContactSite,
                        ContactMail = t.ContactMail,
                        ContactPublisher = t.ContactPublisher,
                        Encoding = t.Encoding,
                        Margin = t.Margin,
                        BlogReadMode = t.BlogReadMode
                    }); ;


                }
            }
            // Shared-source phase identical to the one in CaricaFontiStandard, continuing the same
            // priority counter after the Twitter sources.
            if (Global.FontiNewsCloud != null && Global.FontiNewsCloud.Count() > 0)
            {
                foreach (var item in Global.FontiNewsCloud)
                {
                    if (!item.NomeNews.Contains("{1}") && !item.NomeNews.Contains("{2}"))
                    {
                        index++;
                        Add(new Entities.NewsEnt()
                        {
                            Key = item.Key,
                            Priorita = index,
                            NomeNews = item.NomeNews,
                            Url = item.Url,
                            Lingua = item.Lingua,
                            FootballApiTeamID = "",
                            Paese = item.Paese,
                            NewsSquadra = false,
                            VersioneWeb = true,
                            Squadra = "",
                            Encoding = "UTF8",
                            Margin = "5,5,0,10",
                            BlogReadMode = "syndication"
                        });

                    }
                    else
                    {
                        // Same rule as the standard list: templates are expanded only for a known
                        // team whose Serie is not "serieb".
                        if (squadra != null && squadra.Serie.ToLower() != "serieb")
                        {
                            string nomesquadra = "";
                            string nomeNews = "";
                            string url = "";
                            if (item.NomeNews.Contains("{1}"))
                            {
                                nomesquadra = Global.ToFirstUpper(squadra.Nome).Replace(" ", "-");
                                nomeNews = item.NomeNews.Replace("({1})", "");
                                url = item.Url.Replace("{1}", nomesquadra);
                            }
                            else
                            {
                                nomesquadra = squadra.Nome.ToLower().Replace(" ", "-");
                                nomeNews = item.NomeNews.Replace("({2})", "");
                                url = item.Url.Replace("{2}", nomesquadra);
                            }





                            index++;
                            Add(new Entities.NewsEnt()
                            {
                                Key = item.Key,
                                Priorita = index,
                                NomeNews = nomeNews,
                                Url = url,
                                Lingua = item.Lingua,
                                Paese = item.Paese,
                                NewsSquadra = true,
                                VersioneWeb = true,
                                Squadra = squadra.Nome,
                                FootballApiTeamID = squadra.FootballApiTeamID,
                                Encoding = "UTF8",
                                Margin = "5,5,0,10",
                                BlogReadMode = "syndication"
                            });
                        }


                    }

                }
            }

        }
    }



}
