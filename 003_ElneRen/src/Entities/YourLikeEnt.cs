/*
 * A plain record of Fonte, Key, Data, Funzione, TipoLike and ObjectId, with no logic.
 */
using System;

namespace ElneRen.Entities
{
    public class YourLikeEnt
    {
        public string Fonte { get; set; }
        public string Key { get; set; }
        public DateTime Data { get; set; }
        public string Funzione { get; set; }
        public string TipoLike { get; set; }

        public string ObjectId { get; set; }
    }
}
