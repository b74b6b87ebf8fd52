using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ElneRen.Tests
{
    // Reads what the app left on the local Parse Server of stubs/server, and changes rows as another client would, with its master key.
    public static class Server
    {
        static readonly JObject config = JObject.Parse(File.ReadAllText(Path.Combine(Repo.Root, "stubs", "server", "config.json")));

        public static JArray Query(string className, object where)
            => (JArray)Send(HttpMethod.Get, $"{className}?where={Uri.EscapeDataString(JObject.FromObject(where).ToString())}")["results"];

        /// <summary>Changes a row's fields, as another client of the server would.</summary>
        public static void Update(string className, string objectId, object fields) => Send(HttpMethod.Put, $"{className}/{objectId}", fields);

        /// <summary>One request to the server's classes, e.g. "CM_Post" or "CM_Post/objectId?…"; the answer's JSON.</summary>
        public static JObject Send(HttpMethod method, string address, object fields = null)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(method, $"{config["serverURL"]}/classes/{address}");
            if (fields != null) request.Content = new StringContent(JObject.FromObject(fields).ToString(), System.Text.Encoding.UTF8, "application/json");
            request.Headers.Add("X-Parse-Application-Id", (string)config["appId"]);
            request.Headers.Add("X-Parse-Master-Key", (string)config["masterKey"]);
            return JObject.Parse(http.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }
    }
}
