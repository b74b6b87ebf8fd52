/*
 * A plain data record for one notification, with identifiers, the event time and category, two
 * description strings, two data strings, an avatar, and the Aperta and Visualizzata flags; it has
 * no logic.
 */
using System;

namespace ElneRen.Entities
{
    public class NotificheEnt
    {
        public string ObjectId { get; set; }
        public string Ref_Id { get; set; }
        public DateTime DataOraEvento { get; set; }
        public string Category { get; set; }
        public string TipoEvento { get; set; }
        public string OriginalUser { get; set; }
        public string Descrizione1 { get; set; }
        public string Descrizione2 { get; set; }
        public string Data1 { get; set; }
        public string Data2 { get; set; }
        public string Avatar { get; set; }
        public Boolean Aperta { get; set; }
        public Boolean Visualizzata { get; set; }
    }
}
