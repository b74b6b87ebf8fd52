/*
 * Progress data whose sender and percentage are set by the constructor. Tag stays null until a
 * caller assigns it. The class does not derive from EventArgs.
 */
namespace ElneRen.Services
{
    public class ImmagineSalvataEventArgs
    {
        public object Sender;
        public double Percentuale;
        public object Tag;

        public ImmagineSalvataEventArgs(object sender, double percentuale)
        {
            Sender = sender;
            Percentuale = percentuale;
        }
    }
}
