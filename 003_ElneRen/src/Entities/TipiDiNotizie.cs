/*
 * Two-valued enum: NotizieSerie is 0 and NotizieSquadra is 1 by default numbering.
 */
namespace ElneRen.Entities
{
    public enum TipiDiNotizie
    {
        NotizieSerie,
        NotizieSquadra
    }
}
