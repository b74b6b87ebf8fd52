/*
 * Reads advertising configuration from JSON into a list of AdMonetizeEnt settings and declares
 * plain holders for purchases-free odds data. AdMonetize.Load clears the list and builds one entry
 * per top-level JSON value, filling absent keys with fixed defaults. The remaining classes carry
 * no logic.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElneRen.Common;
using System;
using System.Collections.Generic;

namespace ElneRen.Entities
{
    public class AdMonetize : List<AdMonetizeEnt>
    {
        public void Load(string data)
        {
            // Clearing happens before parsing, so malformed JSON or a bad number leaves the list
            // empty or partly rebuilt. The exception is not caught here and reaches the caller.
            Clear();

            // Only the values of the top-level object are visited, and the property names are
            // ignored. Each value must itself be an object whose keys are read below.
            foreach (JToken jt in JObject.Parse(data).Values())
            {
                var myJson = new AdMonetizeEnt();
                myJson.Key = jt["Key"] != null ? jt["Key"].ToString() : "";
                // int.Parse throws on any text that is not an integer, so a present but
                // non-numeric field stops the whole load. Only a missing key gets the default,
                // here 1.
                myJson.Priorita = jt["Priorita"] != null ? int.Parse(jt["Priorita"].ToString()) : 1;
                // Flags are true only for the exact string "S". Lowercase "s", "true" or any other
                // text gives false.
                myJson.IsEnabled = (jt["IsEnabled"] != null && jt["IsEnabled"].ToString() == "S" ? true : false);
                myJson.Nome = jt["Nome"] != null ? jt["Nome"].ToString() : "";
                myJson.AppId = jt["AppId"] != null ? jt["AppId"].ToString() : "";
                myJson.UnitId = jt["UnitId"] != null ? jt["UnitId"].ToString() : "";
                myJson.AppId = jt["AppId"] != null ? jt["AppId"].ToString() : "";
                myJson.UnitId = jt["UnitId"] != null ? jt["UnitId"].ToString() : "";
                myJson.AppHMSId = jt["AppHMSId"] != null ? jt["AppHMSId"].ToString() : "";
                myJson.UnitHMSId = jt["UnitHMSId"] != null ? jt["UnitHMSId"].ToString() : "";
                myJson.NumMinEsecuzioni = jt["NumMinEsecuzioni"] != null ? int.Parse(jt["NumMinEsecuzioni"].ToString()) : 0;
                myJson.OraMinima = jt["OraMinima"] != null ? int.Parse(jt["OraMinima"].ToString()) : 4;
                myJson.OraMassima = jt["OraMassima"] != null ? int.Parse(jt["OraMassima"].ToString()) : 21;
                myJson.NumGiorniValidita = jt["NumGiorniValidita"] != null ? int.Parse(jt["NumGiorniValidita"].ToString()) : 1;
                myJson.RichiediOgniNumOre= jt["RichiediOgniNumOre"] != null ? int.Parse(jt["RichiediOgniNumOre"].ToString()) : 24;
                myJson.IsTesting = (jt["IsTesting"] != null && jt["IsTesting"].ToString() == "S" ? true : false);
                myJson.IsRewarded = (jt["IsRewarded"] != null && jt["IsRewarded"].ToString() == "S" ? true : false);
                myJson.PercConRichiesta = jt["PercConRichiesta"] != null ? int.Parse(jt["PercConRichiesta"].ToString()) : 100;
                myJson.NumeroMaxDiAvvisi = jt["NumeroMaxDiAvvisi"] != null ? int.Parse(jt["NumeroMaxDiAvvisi"].ToString()) : 100;
                // The JSON keys for the fake-banner settings carry numeric suffixes
                // ("UseFakeBanner3", "PercFakeBanner3", and "...FakeBanner2" below) that the
                // property names lack. Data written under the plain names is ignored and the
                // defaults apply.
                myJson.UseFakeBanner = (jt["UseFakeBanner3"] != null && jt["UseFakeBanner3"].ToString() == "S" ? true : false);
                myJson.PercFakeBanner = jt["PercFakeBanner3"] != null ? int.Parse(jt["PercFakeBanner3"].ToString()) : 0;
                myJson.GiorniPerAttivareFakeBanner = jt["GiorniPerAttivareFakeBanner"] != null ? int.Parse(jt["GiorniPerAttivareFakeBanner"].ToString()) : 0;
                myJson.NumMinEsecuzioniFakeBanner = jt["NumMinEsecuzioniFakeBanner2"] != null ? int.Parse(jt["NumMinEsecuzioniFakeBanner2"].ToString()) : 2;
                myJson.NumMaxEsecuzioniFakeBanner = jt["NumMaxEsecuzioniFakeBanner2"] != null ? int.Parse(jt["NumMaxEsecuzioniFakeBanner2"].ToString()) : 100;
                myJson.AdType = jt["AdType"] != null ? jt["AdType"].ToString() : "admob";
                myJson.StoreId = jt["StoreId"] != null ? jt["StoreId"].ToString() : "";
                myJson.PercUtilizzoAd = jt["PercUtilizzoAd"] != null ? int.Parse(jt["PercUtilizzoAd"].ToString()) : 0;
                this.Add(myJson);
            }
        }

    }

    public class AdMonetizeEnt
    {
        public string Key { get; set; }
        public int Priorita { get; set; }
        public string Nome { get; set; }
        public Boolean IsEnabled { get; set; }
        public string AppId { get; set; }
        public string UnitId { get; set; }
        public string AppHMSId { get; set; }
        public string UnitHMSId { get; set; }
        public int OraMinima { get; set; }
        public int OraMassima { get; set; }
        public int NumMinEsecuzioni { get; set; }
        public int NumGiorniValidita { get; set; }
        public int RichiediOgniNumOre { get; set; }
        public Boolean IsTesting { get; set; }
        public Boolean IsRewarded { get; set; }
        /// <summary>
        /// Load never assigns this flag, so every freshly loaded entry has it false.
        /// </summary>
        public Boolean AlreadyUsed { get; set; }
        public int PercConRichiesta { get; set; }
        public Boolean UseFakeBanner { get; set; }
        public int PercFakeBanner { get; set; }
        public int GiorniPerAttivareFakeBanner { get; set; }
        public int NumMinEsecuzioniFakeBanner { get; set; }
        public int NumMaxEsecuzioniFakeBanner { get; set; }
        public string AdType { get; set; }
        public string StoreId { get; set; }
        public int PercUtilizzoAd { get; set; }
        public int NumeroMaxDiAvvisi { get; set; }
    }

    /// <summary>
    /// Adds no members. It exists as a separate type with exactly the inherited settings.
    /// </summary>
    public class AdMonetizeBannerEnt : AdMonetizeEnt
    {

    }

    public class Odds
    {
        public int MatchId { get; set; }
        public DateTime LastUpdate { get; set; }
        public string Bookmaker { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The odds are nullable, so an absent price stays null instead of reading as 0.
        /// </summary>
        public double? HomeOdds { get; set; }
        public double? AwayOdds { get; set; }
        public double? DrawOdds { get; set; }
        public double? Handicap { get; set; }
        public int Priority { get; set; }
    }
}
