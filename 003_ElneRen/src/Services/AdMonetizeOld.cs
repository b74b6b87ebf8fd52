/*
 * Rebuilds the dictionary from a JSON array of ad settings. Each array element becomes one
 * AdMonetizeEntOld, filled by matching its property names case-insensitively, and is stored under
 * its Key. Load clears first, so each call replaces the whole set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ElneRen.ViewModel;
using System.Runtime.CompilerServices;

namespace ElneRen.Services
{
    public class AdMonetizeOld : Dictionary<string, AdMonetizeEntOld>
    {
        public void Load(string data)
        {
            this.Clear();

            JToken jsonRoot = JToken.Parse(data);

            foreach (JToken item in jsonRoot)
            {
                // Reparsing the element on its own makes it a root object, so each value's Path is
                // its bare property name (such as "isEnabled") rather than a prefixed path like
                // "[0].isEnabled"; the switch below depends on that.
                JObject joeNested1 = JObject.Parse(item.ToString());
                AdMonetizeEntOld p = new AdMonetizeEntOld();

                foreach (Newtonsoft.Json.Linq.JToken jToken in joeNested1.Values())
                {
                    switch (jToken.Path.ToLower())
                    {
                        case "key":
                            p.Key = jToken.ToString();
                            break;
                        case "nome":
                            p.Key = jToken.ToString();
                            break;
                        case "isenabled":
                            // Only the exact string "S" enables the entry; "s", "true" or a
                            // missing property leave it false.
                            p.IsEnabled = jToken.ToString() == "S" ? true : false;
                            break;
                        case "apikey":
                            p.AdUnit = jToken.ToString();
                            break;
                        case "step":
                            p.AdUnit = jToken.ToString();
                            break;
                    }
                }
                // Dictionary.Add throws if two elements share a key, or if no key property was
                // found and Key is still null.
                this.Add(p.Key, p);

            }
        }
    }

    public class AdMonetizeEntOld
    {
        public string Key { get; set; }
        public string Nome { get; set; }
        public bool IsEnabled { get; set; }
        public string ApiKey { get; set; }
        public string AdUnit { get; set; }
                   
    }


}
