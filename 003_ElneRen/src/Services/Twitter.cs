/*
 * Reads the "twitter" object of a JSON settings string into this instance: flags, keys, base URL,
 * ordering, tweet limit, encoding, margin and a list of sources. The constructor sets starting
 * values, but Load replaces each one it reads. Load's fallbacks for missing keys are not all the
 * constructor's: BaseUrl and SearchOrderBy become empty strings. Each source takes its contact
 * site and mail from Global.SourceFeedsInfo when an entry matches its name, and otherwise builds
 * them from the name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElneRen.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElneRen.Common;
using Xamarin.Forms;

namespace ElneRen.Services
{
    public class Twitter
    {
        /// <summary>
        /// One entry of the Sources array. Load fills only IsEnabled, IsDefault, Name, Display,
        /// ContactSite and ContactMail.
        /// </summary>
        public class Source
        {
            public string Display { get; set; }
            public string Name { get; set; }
            public bool IsEnabled { get; set; }
            public bool IsDefault { get; set; }
            public string ContactSite { get; set; }
            public string ContactMail { get; set; }
            public string ContactPublisher { get; set; }
            public string Encoding { get; set; }
            public string Margin { get; set; }
            public string BlogReadMode { get; set; }
        }

        /// <summary>
        /// These values hold only until Load runs, and Sources stays null until then.
        /// </summary>
        public Twitter()
        {
            this.IsEnabled = false;
            this.IsEnabled = false;
            this.ConsumerApi = "";
            this.ConsumerKey = "";
            this.BaseUrl = "https://twitter.com/";
            this.MaxTweets = 30;
            this.SearchOrderBy = "latest";
        }
        public void Load(string data)
        {
            var joResponse = JObject.Parse(data);
            // Every setting below is read from this object, not from the top level.
            JToken twitterListArray = joResponse["twitter"];

            string enabled = (twitterListArray["IsEnabled"] != null ? twitterListArray["IsEnabled"].ToString() : "S");
            // Enabled only for the exact text S. A missing key counts as S.
            this.IsEnabled = (enabled == "S");

            this.ConsumerApi = (twitterListArray["ConsumerApi"] != null ? twitterListArray["ConsumerApi"].ToString() : "");
            this.ConsumerKey = (twitterListArray["ConsumerKey"] != null ? twitterListArray["ConsumerKey"].ToString() : "");
            this.BaseUrl = (twitterListArray["BaseUrl"] != null ? twitterListArray["BaseUrl"].ToString() : "");
            this.SearchOrderBy = (twitterListArray["SearchOrderBy"] != null ? twitterListArray["SearchOrderBy"].ToString() : "");
            // int.Parse throws on text that is not a number. A missing key falls back to 30.
            this.MaxTweets = (twitterListArray["MaxTweets"] != null ? int.Parse(twitterListArray["MaxTweets"].ToString()) : 30);
            this.Encoding = (twitterListArray["encoding"] != null ? twitterListArray["encoding"].ToString() : "UTF8");
            this.Margin = (twitterListArray["margin"] != null ? twitterListArray["margin"].ToString() : "5,5,0,10");

            // Replaced on every Load, so earlier sources are dropped. Without a Sources array the
            // list is empty, not null.
            this.Sources = new List<Source>();
            if (twitterListArray["Sources"] != null)
            {
                foreach (JToken siteArray in twitterListArray["Sources"])
                {
                    Source ts = new Source();

                    enabled = (siteArray["IsEnabled"] != null ? siteArray["IsEnabled"].ToString() : "S");
                    ts.IsEnabled = (enabled == "S");

                    string isDefault = (siteArray["IsDefault"] != null ? siteArray["IsDefault"].ToString() : "S");
                    // Like IsEnabled, a missing key makes the source a default one.
                    ts.IsDefault = (isDefault == "S");

                    ts.Name = (siteArray["Name"] != null ? siteArray["Name"].ToString() : "");
                    // Display falls back to Name, which itself falls back to an empty string.
                    ts.Display = (siteArray["Display"] != null ? siteArray["Display"].ToString() : ts.Name);

                    // Compares Key with Name after ToLower on both, so case is ignored. The first
                    // match wins, and no match leaves src null.
                    SourceFeedsInfoEnt src = Global.SourceFeedsInfo.Where(s => s.Key.ToLower() == ts.Name.ToLower()).FirstOrDefault();
                    if (src != null)
                    {
                        ts.ContactSite = src.ContactSite;
                        ts.ContactMail = src.ContactMail;
                    }
                    else
                    {
                        // Builds the site and mail by adding a fixed prefix to the name.
                        ts.ContactSite = "https://www." + ts.Name;
                        ts.ContactMail = "info@" + ts.Name;

                        // A name already ending in .it or .com is kept as is, while a bare name
                        // such as sport gets .it added to both the site and the mail.
                        if (!ts.Name.EndsWith(".it") && !ts.Name.EndsWith(".com"))
                        {
                            ts.ContactSite = ts.ContactSite + ".it";
                            ts.ContactMail = ts.ContactMail + ".it";
                        }
                    }

                    this.Sources.Add(ts);
                }
            }
        }

        public bool IsEnabled { get; set; }
        public string ConsumerApi { get; set; }
        public string ConsumerKey { get; set; }
        public string SearchBaseUrl { get; set; }
        public string BaseUrl { get; set; }
        public string Encoding { get; set; }
        public string Margin { get; set; }
        public int MaxTweets { get; set; }
        public string SearchOrderBy { get; set; }
        public List<Source> Sources { get; set; }
    }
}
