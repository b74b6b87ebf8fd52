/*
 * A plain record of the strings Category, SoundName, Progr, UserName, HomeTeam, AwayTeam and
 * Orario, with no logic.
 */
namespace ElneRen.Entities
{
    public class SendLiveSoundEnt
    {
        public string Category { get; set; }
        public string SoundName { get; set; }
        public string Progr { get; set; }
        public string UserName { get; set; }
        public string HomeTeam { get; set; }
        public string AwayTeam { get; set; }
        public string Orario { get; set; }
    }
}
