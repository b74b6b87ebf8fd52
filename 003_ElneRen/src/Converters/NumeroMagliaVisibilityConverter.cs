namespace ElneRen
{
    /// <summary>
    /// The number on the shirt is shown only when it is a real number (GiocatoreEnt.Numero greater
    /// than 0), so 0 is never printed.
    /// </summary>
    public class NumeroMagliaVisibilityConverter : MagliaVisibilityConverter
    {
    }
}
