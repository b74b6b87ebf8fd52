/*
 * Lists four app variants as an enum with default values 0 to 3.
 */
namespace ElneRen.Entities
{
    public enum TipiDiApp
    {
        PassioneCommon,
        PassioneCommon2,
        CalcioMania,
        CalcioMania2
    }
}
