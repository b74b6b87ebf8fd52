/*
 * Reads the "onlineusercount" section of a JSON document into flags and limits. Each absent key
 * takes a fixed default. If the section itself is missing, jt is null and the first lookup throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElneRen.Common;
using System;

namespace ElneRen.Entities
{
    public class OnlineUserCount
    {
        public void Load(string data)
        {

            JToken jt = JObject.Parse(data)["onlineusercount"];
            // Activated is true when "activate" upper-cases to "S", so "s" also counts.
            // VisibilityType is upper-cased too, while its default "Admin" is not.
            Activated = jt[@"activate"] == null ? false : jt.Value<string>(@"activate").ToUpper() == "S";
            VisibilityType =jt[@"visibilitytype"] ==null? "Admin": jt.Value<string>(@"visibilitytype").ToUpper();
            MinNumberAddUser = jt[@"minnumberadduser"] == null ? 5 : jt.Value<int>(@"minnumberadduser");
            MaxNumberAddUser = jt[@"maxnumberadduser"] == null ? 15 : jt.Value<int>(@"maxnumberadduser");
            MaxGiorniOnline = jt[@"maxgiornionline"] == null ? 30 : jt.Value<int>(@"maxgiornionline");
        }
        public Boolean Activated { get; set; }
        public string VisibilityType { get; set; }
        public int MinNumberAddUser { get; set; }
        public int MaxNumberAddUser { get; set; }
        public int MaxGiorniOnline { get; set; }        
    }

}
