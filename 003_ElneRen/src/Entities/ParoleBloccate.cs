/*
 * Loads a blocked-word list from JSON and checks text against it. The file also declares small
 * holders for logs, database settings, purchases and app-update settings, where AppUpdate.Load
 * fills defaults for missing keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElneRen.Entities
{
    public class ParoleBloccate : List<string>
    {
        public void Load(string data)
        {
            Clear();

            foreach (JToken jt in JObject.Parse(data).Values())
            {
                // Each top-level value must be an array or object of strings. For example,
                // {"a":["x","y"]} adds "x" and "y".
                this.AddRange(jt.Values<string>());
            }
        }

        public bool ParolaCorretta(string parola)
        {
            // Matching is a case-insensitive substring test: a blocked word "ab" rejects "Cabin".
            // An empty list accepts everything, and a null parola throws.
            if (this.Where(p => parola.ToLower().Contains(p.ToLower())).Count() != 0)
            {
                return false;
            }
            return true;
        }

    }

    public class Log
    {
        public string TipoLog { get; set; }
        public DateTime DataEvento { get; set; }
        public string NoteLog { get; set; }
        public string AppVersion { get; set; }
    }

    public class DbMigrationEnt
    {
        public string TipoDb = "Back4App";
        public string DurataCaching = "1H";
    }

    public class AppUpdate
    {
        public void Load(string data)
        {
            JToken jt = JObject.Parse(data)["appupdate"];
            // Unlike OnlineUserCount, a missing "activate" defaults to true here.
            Activated = jt[@"activate"]== null? true: jt.Value<string>(@"activate").ToUpper()=="S";
            UpdateEvery = jt[@"updateevery"] == null ? "24H" : jt.Value<string>(@"updateevery").ToUpper();
            MaxRequest = jt[@"maxrequest"] == null ? 1 : jt.Value<int>(@"maxrequest");
            MinHourForUpdate = jt[@"minhourforupdate"] == null ? 10 : jt.Value<int>(@"minhourforupdate");
            MaxHourForUpdate = jt[@"maxhourforupdate"] == null ? 22 : jt.Value<int>(@"maxhourforupdate");
            // Supplied message texts are upper-cased, but the built-in defaults keep their
            // original casing.
            MessageText_IT= jt[@"messagetext_it"] == null ? "Un aggiornamento dell'app Passione <team> è disponibile. Vuoi aprire lo store per scaricare l'aggiornamento?" : jt.Value<string>(@"messagetext_it").ToUpper();
            MessageText_EN= jt[@"messagetext_en"] == null ? "An update of Passion for <team> is available. Do you want to open the store and download it now?" : jt.Value<string>(@"messagetext_en").ToUpper();
        }
        public Boolean Activated { get; set; }
        public string UpdateEvery { get; set; }
        public int MaxRequest { get; set; }
        public int MinHourForUpdate { get; set; }
        public int MaxHourForUpdate { get; set; }
        public string MessageText_IT { get; set; }
        public string MessageText_EN { get; set; }
    }
    

    public class AcquistoEnt
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public string State { get; set; }
        public string ProductId { get; set; }
    }
    
}
