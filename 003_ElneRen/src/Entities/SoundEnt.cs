/*
 * Plain data holder for one sound entry: category, team, file and match details. Every property is
 * an automatic getter and setter with no validation or change notification.
 */
using System;

namespace ElneRen.Entities
{
    public class SoundEnt
    {
        public int Id { get; set; }
        public string Categoria { get; set; }
        public string DescrCategoria { get; set; }
        public string Team { get; set; }
        public string NomeSuono { get; set; }
        public string Descrizione { get; set; }
        public string NomeFile { get; set; }
        public int Progr { get; set; }
        public Boolean IsEnabled { get; set; }
        /// <summary>
        /// Deleted and IsEnabled are independent flags. Nothing here ties one to the other.
        /// </summary>
        public Boolean Deleted { get; set; }
        public int Lenght { get; set; }
        public string UserName { get; set; }
        public string DeviceId { get; set; }
        public string HomeTeam { get; set; }
        public string AwayTeam { get; set; }
        public string Orario { get; set; }
    }
}
