/*
 * Enumerates match phases with explicit values 0 to 8, and keeps None at 99, apart from that run.
 */
namespace ElneRen.Entities
{
    public enum EnumTimingPartita : int
    {
        Prepartita = 0,
        InizioPrimoTempo = 1,
        PrimoTempo = 2,
        Intervallo = 3,
        InizioSecondoTempo = 4,
        SecondoTempo = 5,
        PartitaFinita = 6,
        PrimoTempoSupplementare = 7,
        SecondoTempoSupplementare = 8,
        None = 99
    }
}
