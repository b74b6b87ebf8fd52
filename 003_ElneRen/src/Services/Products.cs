/*
 * Rebuilds the product settings from a JSON array. Each element is read by case-insensitive
 * property name into a Product and stored under its Key, and each Load replaces the previous
 * contents.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ElneRen.Services
{
    public class Products : Dictionary<string, Product>
    {
        public void Load(string data)
        {
            this.Clear();

            JToken jsonRoot = JToken.Parse(data);

            foreach (JToken item in jsonRoot) {
                // Reparsing the element on its own makes each value's Path its bare property name,
                // which the switch matches.
                JObject joeNested1 = JObject.Parse(item.ToString());
                Product p = new Product();

                foreach (Newtonsoft.Json.Linq.JToken jToken in joeNested1.Values())
                {
                    switch (jToken.Path.ToLower())
                    {
                        case "key":
                            p.Key = jToken.ToString();
                            break;
                        case "firstexecution":
                            // The explicit int conversion throws if the value is not a number;
                            // counters whose property is missing stay 0.
                            p.FirstExecution = (int)jToken;
                            break;
                        case "numminexecution":
                            p.NumMinExecution = (int)jToken;
                            break;
                        case "nummaxexecution":
                            p.NumMaxExecution = (int)jToken;
                            break;
                        case "step":
                            p.Step = (int)jToken;
                            break;
                        case "isenabled":
                            // Only the exact string "S" enables the product; a missing property
                            // leaves it false.
                            p.IsEnabled = jToken.ToString() == "S" ? true : false;
                            break;
                    }
                }
                // Add throws on a repeated key, or on a null key when the element has no key
                // property.
                this.Add(p.Key, p);

            }
        }
    }

    public class Product
    {
        public string Key { get; set; }
        public int FirstExecution { get; set; }
        public int NumMinExecution { get; set; }
        public int NumMaxExecution { get; set; }
        public int Step { get; set; }
        public bool IsEnabled { get; set; }
    }





}
