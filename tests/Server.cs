using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ElneRen.Tests
{
    // Reads what the app left on the local Parse Server of stubs/server, with its master key.
    public static class Server
    {
        /// <summary>
        /// Read once per test run from the stub server's config.
        /// </summary>
        static readonly JObject config = JObject.Parse(File.ReadAllText(Path.Combine(Repo.Root, "stubs", "server", "config.json")));

        public static JArray Query(string className, object where)
        {
            using var http = new HttpClient();
            // The filter object becomes escaped JSON; new { UserName = "x" } gives
            // where={"UserName":"x"}.
            var url = $"{config["serverURL"]}/classes/{className}?where={Uri.EscapeDataString(JObject.FromObject(where).ToString())}";
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add("X-Parse-Application-Id", (string)config["appId"]);
            // The master key lets the tests read rows whatever their access rules.
            request.Headers.Add("X-Parse-Master-Key", (string)config["masterKey"]);
            var body = http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            // Parse returns the matching rows under "results".
            return (JArray)JObject.Parse(body)["results"];
        }
    }
}
