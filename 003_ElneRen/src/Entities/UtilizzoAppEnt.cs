/*
 * A usage log list kept newest first and capped by the global UtilizzoApp_MaxRows.
 */
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElneRen.Entities
{
    public class UtilizzoAppList : List<UtilizzoAppEnt>
    {
        /// <summary>
        /// This hides List.Add instead of overriding it, so only calls typed as UtilizzoAppList are
        /// capped. At the cap it removes the last, oldest item and then inserts at index 0.
        /// </summary>
        public void Add(UtilizzoAppEnt utilizzoAppEnt)
        {
            if (this.Count >= ElneRen.Common.Global.OtherOptionsEnt.UtilizzoApp_MaxRows)
            {
                RemoveAt(this.Count() - 1);
            }
            this.Insert(0, utilizzoAppEnt);
        }
    }
    public class UtilizzoAppEnt
    {
        public DateTime DT { get; set; }
        public string Fun { get; set; }
        public string SF { get; set; }
        public string Note { get; set; }
    }
}
