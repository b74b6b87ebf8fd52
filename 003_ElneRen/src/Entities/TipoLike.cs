/*
 * Single-member enum in which MiPiace takes the default value 0.
 */
namespace ElneRen.Entities
{
    public enum TipoLike
    {
        MiPiace
    }
}
