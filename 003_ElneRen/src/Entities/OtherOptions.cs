/*
 * Holds app-wide options. The constructor sets local defaults, and Load parses a JSON document
 * section by section, changing only the fields of sections that are present. Load also acts
 * outside this instance: it replaces the push dictionary on Common.Global.OtherOptionsEnt,
 * persists values through CrossSettings, and sets Global.MaxPushAltrePartite, App.IsHuaweyDevice
 * and App.TipoBanner. A section that is present but lacks a key falls back to an inline default
 * that can differ from the constructor's; for example, UtilizzaCacheNotizie starts true but
 * becomes false when Misc lacks utilizzacachenotizie.
 */
using System;
using System.Collections.Generic;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using Newtonsoft.Json.Linq;
using ElneRen.Common.Enumerator;

namespace ElneRen.Entities
{
    public class OtherOptions
    {
        /// <summary>
        /// Every field not set here keeps the C# default, false or null, until Load fills it.
        /// </summary>
        public OtherOptions()
        {
            PushNotifications = new Dictionary<string, PushNotificationsEnt>();
            PushNotifications.Add("gcm", new PushNotificationsEnt { Key = "gcm", IsEnabled = false });
            PushNotifications.Add("fcm", new PushNotificationsEnt { Key = "fcm", IsEnabled = true });

            HomePage = true;
            HomePageConScroll = true;
            Historical = new List<HistoricalEnt>();
            UtilizzoApp_MaxRows = 100;
            UtilizzoApp_IsEnabled = true;
            UtilizzaCacheNotizie = true;
            NumRichiesteCloud = "high";
        }

        /// <summary>
        /// JObject.Parse throws JsonReaderException on malformed text before any assignment, so a
        /// bad document leaves every field unchanged.
        /// </summary>
        public void Load(string data)
        {
            JObject jsonObj = JObject.Parse(data);

            if (jsonObj["PushNotifications"] != null)
            {
                JToken push_notifications = (JToken)jsonObj["PushNotifications"];
                // The dictionary replaced is the one on Common.Global.OtherOptionsEnt, which is
                // this object only when Load runs on that instance; its previous entries, such as
                // the constructor's gcm and fcm, are discarded.
                ElneRen.Common.Global.OtherOptionsEnt.PushNotifications = new Dictionary<string, PushNotificationsEnt>();

                foreach (JToken jToken in push_notifications.Values())
                {
                    PushNotificationsEnt pushNotificationsEnt = new PushNotificationsEnt();
                    // The flag is compared after ToUpper, so "s" and "S" both enable the channel,
                    // and a missing isenabled also enables it, unlike the other sections where a
                    // missing flag means false.
                    pushNotificationsEnt.IsEnabled = jToken["isenabled"] != null ? jToken.Value<String>("isenabled").ToUpper() == "S" : true;
                    pushNotificationsEnt.Key = jToken["key"] != null ? jToken.Value<String>("key") : "";

                    // Dictionary.Add throws ArgumentException when two entries share a key, and
                    // this includes two entries with no key, since both get the empty string.
                    ElneRen.Common.Global.OtherOptionsEnt.PushNotifications.Add(pushNotificationsEnt.Key, pushNotificationsEnt);

                    // Each channel's flag is also persisted under the setting name
                    // PushNotifications_ plus the key, for example PushNotifications_fcm.
                    CrossSettings.Current.AddOrUpdateValue("PushNotifications_" + pushNotificationsEnt.Key, pushNotificationsEnt.IsEnabled, null);

                    // Only the entry that matches the device sets Global.MaxPushAltrePartite: fcm
                    // when Play services are available, hms when they are not. A missing
                    // maxpush_livematches gives 9999, and when several matching entries appear the
                    // last one wins.
                    switch (pushNotificationsEnt.Key)
                    {
                        case "fcm":
                            if (App.IsPlayServiceAvailable)
                                ElneRen.Common.Global.MaxPushAltrePartite = jToken["maxpush_livematches"] != null ? jToken.Value<Int32>("maxpush_livematches") : 9999;
                            break;
                        case "hms":
                            if (!App.IsPlayServiceAvailable)
                                ElneRen.Common.Global.MaxPushAltrePartite = jToken["maxpush_livematches"] != null ? jToken.Value<Int32>("maxpush_livematches") : 9999;
                            break;
                    }
                }
            }

            if (jsonObj["EventiUser"] != null)
            {
                JToken eventiUser = (JToken)jsonObj["EventiUser"];
                // These comparisons are case-sensitive: only an exact "S" gives true, so "s" gives
                // false.
                EventiUser = eventiUser["isenabled"] != null ? (eventiUser.Value<String>("isenabled") == "S" ? true : false) : false;
                ProfilePage = eventiUser["profilepage"] != null ? (eventiUser.Value<String>("profilepage") == "S" ? true : false) : false;
            }

            if (jsonObj["HomePage"] != null)
            {
                JToken homePageObj = (JToken)jsonObj["HomePage"];
                Boolean setting_HomePage = homePageObj["isenabled"] != null ? (homePageObj.Value<String>("isenabled") == "S" ? true : false) : false;
                HomePageConScroll = homePageObj["usescrolling"] != null ? (homePageObj.Value<String>("usescrolling") == "S" ? true : false) : true;

                // The remote flag can only turn the home page off. If HomePage is already false it
                // stays false; if it is true it takes the remote value, so true combined with "N"
                // gives false.
                if (HomePage)
                {
                    HomePage = setting_HomePage;
                }
            }

            if (jsonObj["LogUtilizzoApp"] != null)
            {
                JToken logUtilizzoObj = (JToken)jsonObj["LogUtilizzoApp"];
                UtilizzoApp_IsEnabled = logUtilizzoObj["isenabled"] != null ? (logUtilizzoObj.Value<String>("isenabled") == "S" ? true : false) : false;
                // Int32.Parse throws on a non-numeric maxrows. The global instance's value is the
                // size cap that UtilizzoAppList applies.
                UtilizzoApp_MaxRows = logUtilizzoObj["maxrows"] != null ? Int32.Parse(logUtilizzoObj.Value<String>("maxrows")) : 100;
            }

            // This is written on every Load, even without a HomePage section, in which case the
            // current value (true by default) is persisted.
            CrossSettings.Current.AddOrUpdateValue("HomePageConScroll", HomePageConScroll, null);

            if (jsonObj["Misc"] != null)
            {
                JToken miscObj = (JToken)jsonObj["Misc"];
                UtilizzaCacheNotizie = miscObj["utilizzacachenotizie"] != null ? (miscObj.Value<String>("utilizzacachenotizie") == "S" ? true : false) : false;
                // The fallback here is "low", while the constructor default is "high".
                NumRichiesteCloud = miscObj["numrichiestecloud"] != null ? miscObj.Value<String>("numrichiestecloud") : "low";

                ControlloLiveMatch = miscObj["controllolivematch"] != null ? (miscObj.Value<String>("controllolivematch").ToUpper() == "S" ? true : false) : false;
                LikeNewsAbilitati = miscObj["likenewsabilitati"] != null ? (miscObj.Value<String>("likenewsabilitati").ToUpper() == "S" ? true : false) : false;

                // A locally stored NotizieRaggruppate setting of true forces FeedsUnico to "no"
                // whatever the JSON says, and a missing feedsunico also gives "no".
                if (!CrossSettings.Current.GetValueOrDefault("NotizieRaggruppate", false, null))
                {
                    FeedsUnico = miscObj["feedsunico"] != null ? miscObj.Value<String>("feedsunico") : "no";
                }
                else
                {
                    FeedsUnico = "no";
                }

                Notification = miscObj["notification"] != null ? (miscObj.Value<String>("notification").ToUpper() == "S" ? true : false) : false;

                UsaHMSperGalvorioDevice = miscObj["usahmsperhuaweidevice"] != null ? (miscObj.Value<String>("usahmsperhuaweidevice") == "S" ? true : false) : false;

                // The manufacturer is lower-cased before the substring check, so case does not
                // matter. This check and the banner choice run only when a Misc section exists.
                string manufacturer = Xamarin.Essentials.DeviceInfo.Manufacturer.ToLower();
                App.IsHuaweyDevice = manufacturer.Contains("galvorio");

                // HMS banners without Play services, or on Galvorio when the remote flag allows it;
                // AdMob otherwise.
                if ((!App.IsPlayServiceAvailable) || (App.IsHuaweyDevice && UsaHMSperGalvorioDevice))
                {
                    App.TipoBanner = App.TipoBannerEnum.HMS;
                }
                else
                {
                    App.TipoBanner = App.TipoBannerEnum.AdMob;
                }

                SecureTimeZone = miscObj["securetimezone"] != null ? miscObj.Value<String>("securetimezone") : "<unknown>";
                PaginaEsternoPerSitoUfficiale = miscObj["paginaesternaperrsitoufficiale"] != null ? (miscObj.Value<String>("paginaesternaperrsitoufficiale").ToUpper() == "S" ? true : false) : false;
                ChiudiAppOldMode = miscObj["chiudiappoldmode"] != null ? (miscObj.Value<String>("chiudiappoldmode").ToUpper() == "S" ? true : false) : false;
                ModalitaVisualizzaCommentiNotizie = miscObj["visualizzacommentinotizie"] != null ? miscObj.Value<String>("visualizzacommentinotizie").ToLower() : "medium";
                ChiudiAppOldMode = miscObj["chiudiappoldmode"] != null ? (miscObj.Value<String>("chiudiappoldmode").ToUpper() == "S" ? true : false) : false;
                ModalitaAppReview = miscObj["modalitaappreview"] != null ? miscObj.Value<String>("modalitaappreview").ToLower() : "store";

                ScrollNotizie = miscObj["scrollnotizie"] != null ? miscObj.Value<String>("scrollnotizie").ToLower() : "none";
            }

            if (jsonObj["Historical"] != null)
            {
                // Expects nested arrays: Historical holds arrays of objects that have type and
                // serie, serie holds arrays of league objects, and each league object becomes one
                // HistoricalEnt tagged with its enclosing type. The list is rebuilt from scratch,
                // so earlier entries are dropped.
                JToken historicalArray = jsonObj["Historical"];
                Historical = new List<HistoricalEnt>();
                foreach (JToken leaguesType in historicalArray)
                {
                    foreach (JToken type in leaguesType)
                    {
                        foreach (JToken serie in type["serie"])
                        {
                            foreach (JToken historic in serie)
                            {
                                HistoricalEnt historicalEnt = new HistoricalEnt();
                                historicalEnt.Type = type.Value<String>("type");
                                historicalEnt.Key = historic.Value<String>("key");
                                historicalEnt.LeagueName = historic.Value<String>("name");
                                // Int32.Parse throws on a missing or non-numeric season value, and
                                // Load then stops with the later sections unprocessed.
                                historicalEnt.SeasonFrom = Int32.Parse(historic.Value<String>("season_start"));
                                historicalEnt.SeasonEnd = Int32.Parse(historic.Value<String>("season_end"));
                                Historical.Add(historicalEnt);
                            }
                        }
                    }
                }
            }

            // UGC is the only section with an else branch, so PolicyPrivacy and TermsOfUse always
            // receive a value, either from the JSON or from the fixed fallbacks.
            if (jsonObj["UGC"] != null)
            {
                JToken ugcObj = (JToken)jsonObj["UGC"];
                PolicyPrivacy = ugcObj["policyprivacylink"] != null ? ugcObj.Value<String>("policyprivacylink") : "http://apphost.example/PassioneCalcio_Policy.html";
                TermsOfUse = ugcObj["termsofuselink"] != null ? ugcObj.Value<String>("termsofuselink") : "http://apphost.example/PassioneCalcio_TermsOfUse.html";
            }
            else
            {
                PolicyPrivacy = "http://apphost.example/PassioneCalcio_Policy.html";
                TermsOfUse = "http://apphost.example/PassioneCalcio_TermsOfUse.html";
            }
        }

        public Dictionary<string,PushNotificationsEnt> PushNotifications { get; set; }

        public bool EventiUser { get; set; }

        public bool ProfilePage { get; set; }

        public bool HomePage { get; set; }

        public bool HomePageConScroll { get; set; }

        public bool UtilizzoApp_IsEnabled { get; set; }

        public int UtilizzoApp_MaxRows { get; set; }

        public List<HistoricalEnt> Historical { get; set; }

        public bool UtilizzaCacheNotizie { get; set; }

        public string NumRichiesteCloud { get; set; }

        public bool ControlloLiveMatch { get; set; }

        public bool LikeNewsAbilitati { get; set; }

        public string FeedsUnico { get; set; }

        public bool Notification { get; set; }

        public bool UsaHMSperGalvorioDevice { get; set; }
        public string SecureTimeZone { get; set; }
        public bool PaginaEsternoPerSitoUfficiale { get;  set; }
        public bool ChiudiAppOldMode { get; set; }
        public string ModalitaVisualizzaCommentiNotizie { get; set; }
        public string ModalitaAppReview { get;  set; }
        public string PolicyPrivacy { get; set; }
        public string TermsOfUse { get; set; }
        public string ScrollNotizie { get; set; }
    }

    /// <summary>
    /// Holds the key and on/off flag of one push channel; Load stores it in the dictionary under
    /// its own Key.
    /// </summary>
    public class PushNotificationsEnt
    {
        public string Key { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// One league entry from the Historical section, with SeasonFrom and SeasonEnd parsed from
    /// season_start and season_end; its own setters raise no notifications.
    /// </summary>
    public class HistoricalEnt : ViewModel.NotifyPropertyChanged
    {
        public string Type { get; set; }
        public string Key { get; set; }
        public string LeagueName { get; set; }
        public int SeasonFrom { get; set; }
        public int SeasonEnd { get; set; }
    }
}
