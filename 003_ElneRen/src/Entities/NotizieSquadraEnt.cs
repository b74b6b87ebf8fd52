/*
 * A plain record pairing Team and Fonte with a Feeds string and an IsEnabled flag.
 */
using System;

namespace ElneRen.Entities
{
    public class NotizieSquadraEnt
    {
        public string Team { get; set; }
        public string Fonte { get; set; }
        public string Feeds { get; set; }
        public Boolean IsEnabled { get; set; }
    }
}
