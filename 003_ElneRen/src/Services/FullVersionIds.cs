/*
 * Holds full-version unlock records loaded from a JSON array and answers whether a given id or
 * user name is registered. Each record is keyed by its Id or by its UserName. ControllaEsistenzaID
 * searches either the keys or the record fields, depending on which arguments are empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace ElneRen.Services
{
    public class FullVersionIds : Dictionary<string, FullVersionId>
    {
        public void Load(string data)
        { 
            this.Clear();

            JToken jsonRoot = JToken.Parse(data);

            foreach (JToken item in jsonRoot)
            {
                JObject joeNested1 = JObject.Parse(item.ToString());
                FullVersionId p = new FullVersionId();
                // Whichever of id or username appears last in the element decides the key.
                // {"AppName":"X","Id":"1","UserName":"u"} is stored under "u", while
                // {"UserName":"u","Id":"1"} goes under "1". An element with neither is stored
                // under its null Id, so Add throws.
                bool foundId = true;
                foreach (JToken jToken in joeNested1.Values())
                {
                    switch (jToken.Path.ToLower())
                    {
                        case "appname":
                            p.AppName = jToken.ToString();
                            break;
                        case "id":
                            foundId = true;
                            p.Id = jToken.ToString();
                            break;
                        case "username":
                            foundId = false;
                            p.UserName = jToken.ToString();
                            break;
                    }
                }
                if (foundId)
                {
                    this.Add(p.Id, p);
                }
                else
                {
                    this.Add(p.UserName, p);
                }
            }
        }

        public bool ControllaEsistenzaID(string appName, string id, string userName)
        {
            IEnumerable<KeyValuePair<string, FullVersionId>> elenco;
            // Arguments are compared with "" and lowered without null checks, so a null argument
            // throws. With no appName, both branches compare id to the key and ignore userName.
            // With an appName, the AppName substring match is combined with Id when userName is
            // empty, or with UserName otherwise, and id is then ignored.
            if (userName == "")
            {
                if (appName == "")
                {
                    elenco = this.Where(x => (id.ToLower() == x.Key.ToLower()));
                }
                else
                {
                    elenco = this.Where(x =>(x.Value.AppName.ToLower().Contains(appName.ToLower()) 
                                             && (id.ToLower() == x.Value.Id.ToLower())));
                }
            }
            else
            {
                if (appName == "")
                {
                    elenco = this.Where(x => (id.ToLower() == x.Key.ToLower()));
                }
                else
                {
                    elenco = this.Where(x => (x.Value.AppName.ToLower().Contains(appName.ToLower())
                                              && (userName.ToLower() == x.Value.UserName.ToLower())));
                }
            }
            // Count enumerates the lazy filter here, so a record lacking AppName, Id or UserName
            // can make the lowered comparisons throw at this point.
            return elenco == null ? false : elenco.Count() > 0;

        }
    }

    public class FullVersionId
    {
        public string AppName { get; set; }
        public string Id { get; set; }
        public string UserName { get; set; }
    }



}
