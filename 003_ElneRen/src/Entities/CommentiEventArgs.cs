/*
 * A plain data holder with the strings Tipo, Id, DataId, Fonte and Testo plus a FocusTesto flag,
 * and no logic.
 */
using System;

namespace ElneRen.Entities
{
    public class CommentiEventArgs
    {
        public String Tipo { get; set; }
        public String Id { get; set; }
        public String DataId { get; set; }
        public String Fonte { get; set; }
        public String Testo { get; set; }
        public Boolean FocusTesto { get; set; } 
    }
}
