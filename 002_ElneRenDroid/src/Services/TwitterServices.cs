/*
 * Gets a bearer token with GetAccessToken, lists a user's timeline as raw JSON with ElencoTweets,
 * and turns that JSON into news items with ElencoTweetsToList. GetAccessToken has to succeed
 * before ElencoTweets, because ElencoTweets sends whatever token is stored at that moment. The
 * HTTP client and the token are static, so every instance shares them. GetAccessToken blocks the
 * calling thread, while ElencoTweets is awaited.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Plugin.Settings;

using ElneRen.Entities;
using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// Twitter API: an app-only bearer token from the client credentials (oauth2/token), then a user's timeline
    /// (1.1/statuses/user_timeline.json). The base address is the setting "TwitterApiUrl", else the public service.
    /// The token is kept for the next calls, since the app asks a new instance for each call.
    /// </summary>
    public class TwitterServices : ITwitterServices
    {
        /// <summary>
        /// Base address used when the "TwitterApiUrl" setting is absent.
        /// </summary>
        const string TwitterApiUrl = "https://api.twitter.com/";
        /// <summary>
        /// A single client is reused by every instance and call.
        /// </summary>
        static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Holds the last token from GetAccessToken. It is static so that a fresh instance still
        /// sends it.
        /// </summary>
        static string accessToken = "";

        static string IndirizzoBase()
        {
            // The setting wins over the constant default.
            string url = CrossSettings.Current.GetValueOrDefault("TwitterApiUrl", TwitterApiUrl);
            // Adds a final slash when one is missing, so "oauth2/token" and "1.1/..." join as path
            // segments.
            return url.EndsWith("/") ? url : url + "/";
        }

        public string GetAccessToken(string clientKey, string clientSecret)
        {
            // Each part is percent-encoded before the two are joined with ':' and Base64-encoded,
            // as the Basic scheme for client credentials expects. A null key or secret becomes
            // empty.
            string credenziali = Uri.EscapeDataString(clientKey ?? "") + ":" + Uri.EscapeDataString(clientSecret ?? "");
            var request = new HttpRequestMessage(HttpMethod.Post, IndirizzoBase() + "oauth2/token")
            {
                Content = new StringContent("grant_type=client_credentials", Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credenziali)));
            // Waits synchronously for the response, because the method is not async.
            HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult();
            // A non-success status throws here and leaves the previously stored token unchanged.
            response.EnsureSuccessStatusCode();
            // The stored token is replaced only after the body parses and holds "access_token".
            accessToken = JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult())["access_token"].ToString();
            return accessToken;
        }

        public async Task<string> ElencoTweets(TweetServicesEnt tweetServicesEnt)
        {
            // The screen name is escaped, so spaces or '&' cannot break the query. Null becomes
            // empty.
            string url = IndirizzoBase() + "1.1/statuses/user_timeline.json?screen_name=" + Uri.EscapeDataString(tweetServicesEnt.PageName ?? "");
            // With MaxTweets at 0 or below, count is left out and the service's default count
            // applies.
            if (tweetServicesEnt.MaxTweets > 0)
            {
                url += "&count=" + tweetServicesEnt.MaxTweets;
            }
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            // Sends the static token from the latest GetAccessToken call.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            HttpResponseMessage response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// One news item per tweet: the text without its links as title, the author as description, the first linked
        /// page (else the tweet itself) as link, the first photo (else the author's picture) as image.
        /// </summary>
        public List<NotiziaEnt> ElencoTweetsToList(string json, string fonte)
        {
            List<NotiziaEnt> notizie = new List<NotiziaEnt>();
            // Any JSON value parses, but only an array yields items; an object such as an error
            // reply gives an empty list.
            JToken tweets = JToken.Parse(json);
            if (!(tweets is JArray))
            {
                return notizie;
            }
            foreach (JToken tweet in tweets)
            {
                JToken user = tweet["user"];
                JToken entities = tweet["entities"];
                // Prefers full_text, then text, then empty.
                string testo = (tweet["full_text"] ?? tweet["text"])?.ToString() ?? "";
                // Fallback link to the tweet, built from the author's screen name and id_str.
                string link = "https://twitter.com/" + user?["screen_name"] + "/status/" + tweet["id_str"];
                // Only the first URL entity supplies the link.
                JToken url = entities?["urls"]?.FirstOrDefault();
                if (url != null)
                {
                    link = url["expanded_url"]?.ToString() ?? link;
                }
                // Strips the short "url" text of every url and media entity from the title. A
                // missing list counts as empty.
                foreach (JToken u in (entities?["urls"] ?? new JArray()).Concat(entities?["media"] ?? new JArray()))
                {
                    if (u["url"] != null)
                    {
                        testo = testo.Replace(u["url"].ToString(), "");
                    }
                }
                // ParseExact applies the "zzz" offset and gives local time. A created_at in any
                // other layout throws FormatException and ends the whole conversion.
                DateTime data = DateTime.ParseExact(tweet["created_at"].ToString(), "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture);
                notizie.Add(new NotiziaEnt
                {
                    Fonte = fonte,
                    Titolo = System.Net.WebUtility.HtmlDecode(testo.Trim()),
                    Descrizione = user?["name"]?.ToString() ?? "",
                    Link = link,
                    DataPubblicazione = data.ToString(),
                    DateTimePubblicazione = data,
                    ImageLink = entities?["media"]?.FirstOrDefault()?["media_url_https"]?.ToString() ?? user?["profile_image_url_https"]?.ToString()
                });
            }
            // Items keep the order of the JSON array.
            return notizie;
        }
    }
}
