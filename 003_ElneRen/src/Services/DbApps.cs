/*
 * Keeps the database credentials for each database name. The constructor seeds one CalcioMania
 * entry whose Parse ids depend on the provider name. Load then overlays a JSON object whose values
 * each describe one database, updating the matching entry field by field or adding a new one.
 * Initialize empties the set, and Load never clears, so repeated calls accumulate.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElneRen.Services
{
    public class DbApps : Dictionary<string, DbApp>
    {
        public DbApps(string tipoDb)
        {
            DbApp app;

            // Matching is case-insensitive; any other provider name leaves the dictionary empty,
            // and a null name throws.
            switch(tipoDb.ToLower())
            {
                case "back4app":
                    app = new DbApp
                    {
                        DbName = "CalcioMania",
                        ParseAppId = "BACK4APP_PARSE_APP_ID",
                        ParseNetKey = "BACK4APP_PARSE_NET_KEY"
                    };
                    this.Add("CalcioMania", app);
                    break;
                case "sashido":
                    app = new DbApp
                    {
                        DbName = "CalcioMania",
                        ParseAppId = "SASHIDO_PARSE_APP_ID",
                        ParseNetKey = "SASHIDO_PARSE_NET_KEY"
                    };
                    this.Add("CalcioMania", app);
                    break;
            }

        }
        public void Initialize()
        {
            this.Clear();
        }

        public void Load(string data)
        {

            foreach (Newtonsoft.Json.Linq.JToken jToken in Newtonsoft.Json.Linq.JObject.Parse(data).Values())
            {

                // Each value must be a JSON object with a NomeDb property; without it ToString is
                // called on null and the load throws. A miss returns a default pair whose Value is
                // null, which is what the next test checks.
                var item = this.Where(v => v.Key == ((JObject)jToken)["NomeDb"].ToString()).FirstOrDefault();
                if (item.Value != null)
                {
                    FunzioneApp f = new FunzioneApp();
                    // Only fields present in the JSON overwrite; the others keep their prior
                    // values. For example, {"NomeDb":"CalcioMania","Key":"k"} changes ApiKey alone
                    // and keeps the seeded Parse ids.
                    item.Value.DbName = ((JObject)jToken)["NomeDb"] != null ? ((JObject)jToken)["NomeDb"].ToString() : item.Value.DbName;
                    item.Value.ApiKey = ((JObject)jToken)["Key"] != null ? ((JObject)jToken)["Key"].ToString() : item.Value.ApiKey;
                    item.Value.ApiSecret = ((JObject)jToken)["Secret"] != null ? ((JObject)jToken)["Secret"].ToString() : item.Value.ApiSecret;
                    item.Value.ParseAppId = ((JObject)jToken)["ParseAppId"] != null ? ((JObject)jToken)["ParseAppId"].ToString() : item.Value.ParseAppId;
                    item.Value.ParseNetKey = ((JObject)jToken)["ParseNetKey"] != null ? ((JObject)jToken)["ParseNetKey"].ToString() : item.Value.ParseNetKey;
                }
                else
                {
                    // New databases get empty strings for absent fields and are keyed by their
                    // NomeDb.
                    DbApp app = new DbApp
                    {
                        DbName = ((JObject)jToken)["NomeDb"] != null ? ((JObject)jToken)["NomeDb"].ToString() : "",
                        ApiKey = ((JObject)jToken)["Key"] != null ? ((JObject)jToken)["Key"].ToString() : "",
                        ApiSecret = ((JObject)jToken)["Secret"] != null ? ((JObject)jToken)["Secret"].ToString() : "",
                        ParseAppId = ((JObject)jToken)["ParseAppId"] != null ? ((JObject)jToken)["ParseAppId"].ToString() : "",
                        ParseNetKey = ((JObject)jToken)["ParseNetKey"] != null ? ((JObject)jToken)["ParseNetKey"].ToString() : "",
                    };
                    this.Add(app.DbName, app);
                }
            }
        }

    }
}
