/*
 * Static strings for live match status labels, taken from AppResources when the class is
 * initialized and not re-read afterwards. Three of the finished states read the same
 * live_stato_finita resource, so they show identical text.
 */
using ElneRen.Resx;

namespace ElneRen.Entities
{
    public static class ProprietaStatiche
    {
        public static string IntervalString = AppResources.live_stato_intervallo;
        public static string FinitaString = AppResources.live_stato_finita;
        public static string NonIniziataString = AppResources.live_stato_noniniziata;
        public static string FinitaExtraTimeString = AppResources.live_stato_finita;
        public static string FinitaDopoRigoriString = AppResources.live_stato_finita;
        public static string PrimoTempoSuppl = AppResources.live_stato_primotemposupplementare;
        public static string SecondoTempoSuppl = AppResources.live_stato_secondotemposupplementare;
        public static string AttesaTempiSuppl = AppResources.live_stato_attesaextratime;
        public static string AttesaRigori = AppResources.live_stato_waitingforpenalty;
         
    }
}
