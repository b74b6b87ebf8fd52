/*
 * Rebuilds the block list from a JSON object whose values are arrays and whose property names
 * (Device, User, InstallationId, All) say which field to fill. Each array element becomes one
 * UserBlocked with only that field set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ElneRen.Services
{
    public class UsersBlocked : List<UserBlocked>
    {
        public void Load(string data)
        {
             this.Clear();

            foreach (Newtonsoft.Json.Linq.JToken jArray in Newtonsoft.Json.Linq.JObject.Parse(data).Values())
            {

                foreach (Newtonsoft.Json.Linq.JToken jToken in jArray)
                {
                    var e = new UserBlocked();
                    // The switch tests the array's property name, not the element, so
                    // {"Device":["a","b"],"User":["u"]} yields three entries. An unknown name
                    // still adds an entry with every field null.
                    switch (jArray.Path.ToLower())
                    {
                        case "device":
                            e.Device= jToken.ToString();
                            break;
                        case "user":
                            e.UserName = jToken.ToString();
                            break;
                        case "installationid":
                            e.InstallationId = jToken.ToString();
                            break;
                        case "all":
                            e.BlockedAll = jToken.ToString();
                            break;
                    }
                    this.Add(e);

                }
            }
        }
    }

    public class UserBlocked
    {
        public string UserName { get; set; }
        public string Device { get; set; }
        public string InstallationId { get; set; }
        public string BlockedAll { get; set; }
    }

}
