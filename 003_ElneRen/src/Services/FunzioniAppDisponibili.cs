/*
 * Enumerates fifteen app functions numbered 0 to 14 by declaration order, so inserting or
 * reordering members shifts the value of every later one.
 */
namespace ElneRen.Services
{
    public enum FunzioniAppDisponibili
    {
        LetturaSerie,
        LetturaSquadrePaese,
        LetturaInfoDevice,
        Classifica,
        Marcatori,
        ProssimePartite,
        Calendario,
        SingoloMatch,
        Post,
        NomeUtente,
        RosaSquadra,
        VotazioneRosaSquadra,
        Commenti,
        VotazionePartita,
        LiveScore
    }
}
