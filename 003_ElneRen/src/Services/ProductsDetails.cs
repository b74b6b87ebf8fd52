/*
 * Rebuilds product detail rows from a JSON object whose values each describe one row. It picks the
 * Italian or English description by the app language and stores each row under its Key, replacing
 * the previous contents.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ElneRen.Services
{
    public class ProductsDetails : Dictionary<string, ProductsDetail>
    {
        public void Load(string data)
        {
            this.Clear();

            foreach (Newtonsoft.Json.Linq.JToken jsonObject in JObject.Parse(data).Values())
            {
                ProductsDetail p = new ProductsDetail();
                p.Key = jsonObject["Key"] != null ? jsonObject["Key"].ToString() : "";
                p.Type = jsonObject["Type"] != null ? jsonObject["Type"].ToString() : "";
                p.Progr = jsonObject["Progr"] != null ? (int)jsonObject["Progr"] : 0;
                // Only "it" selects Description_It; any other language uses Description_En, and a
                // missing field gives "".
                if (App.TwoLetterLanguage == "it")
                {
                    p.Description = jsonObject["Description_It"] != null ? jsonObject["Description_It"].ToString() : "";
                }
                else
                {
                    p.Description = jsonObject["Description_En"] != null ? jsonObject["Description_En"].ToString() : "";
                }

                p.Product = jsonObject["Product"] != null ? jsonObject["Product"].ToString() : "";
                p.Value = jsonObject["Value"] != null ? jsonObject["Value"].ToString() : "";
                // A missing IsEnabled counts as enabled, unlike Products and AdMonetizeOld, where
                // a missing flag stays false; any value other than "S" disables the row.
                p.IsEnabled = (jsonObject["IsEnabled"] != null ? jsonObject["IsEnabled"].ToString() : "S") == "S" ? true : false;
                // Rows without Key all land under "", so a second such row makes Add throw.
                this.Add(p.Key, p);
            }
        }
    }

    public class ProductsDetail
    {
        public string Key { get; set; }
        public string Type { get; set; }
        public int Progr { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public string Product { get; set; }
        public string Value { get; set; }
    }



}
