/*
 * Declares the data contract the app uses for remote and local data: user and device setup, push
 * channels, leaderboards, top scorers, matches, odds, players and votes, posts, comments, polls,
 * notifications, likes, videos, sounds, logs, text files and a generic local cache. Most members
 * return Tasks; SoloSquadrePaese, SendMail, DatiLocaliScaduti and SalvaPushLiveSound are the four
 * synchronous ones. Many reads take a bool init flag, and GetLiveScore, GetListaCommenti,
 * GetCommentary and GetVideoSquadra default it to false. Two events, OnImmagineSalvata and
 * DownloadProgress, deliver notifications outside the return values.
 */
using ElneRen.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ElneRen.Services
{
    public interface ICloudService
    {
        Task InizializzaUser(string userDevice, string deviceId);
        Task<bool> InizializzaCanalePush(string squadra);
        Task<bool> InizializzaParsePush(string squadra);
        Task<DbMigrationEnt> LeggiParametroMigrazione(string tipoDb);
        Task<List<NotizieSquadraEnt>> LetturaNotizie(SquadraEnt squadraEnt, bool notizieSuddivise);
        bool SoloSquadrePaese();
        Task<bool> LetturaTableSettings(bool init);
        Task<Dictionary<string, SerieAbilitate>> LetturaSerie(bool init);
        Task<Dictionary<string, SquadraEnt>> LetturaSquadrePaese(string paese, bool init);
        Task<DatiSquadrAppEnt> LetturaSquadraDaCloud(string squadra);
        Task<string> GetMatchByMatchId(string matchId);
        Task<string> GetCalendario(string XmlSoccerTeamID, bool init);
        Task<string> GetLeaderBoard(string serie, bool init);
        Task<string> GetStoricoLeaderBoard(string serie, string stagione, bool init);
        /// <summary>
        /// Overload of GetLeaderBoard without a serie argument; GetTopScorers comes in the same two
        /// shapes.
        /// </summary>
        Task<string> GetLeaderBoard(bool init);
        Task<string> GetTopScorers(bool init);
        Task<string> GetTopScorers(string serie, bool init);
        Task<Dictionary<string, string>> GetNextMatchesItalia(bool init);
        Task<Dictionary<string, string>> GetNextMatches(string paese, string league, bool init);
        Task<GiornataInfoEnt> GetGiornata(string serie, string giornata, bool init);
        Task<GiornataInfoEnt> GetUltimaGiornata(string serie, bool init);
        Task<string> GetStoricoTopScores(string serie, string stagione, bool init);
        /// <summary>
        /// The two GetGiocatori overloads accept either a team id string or a SquadraEnt, and both
        /// take init.
        /// </summary>
        Task<List<GiocatoreEnt>> GetGiocatori(string squadraId, bool init);
        Task<List<GiocatoreEnt>> GetGiocatori(SquadraEnt squadra, bool init);
        /// <summary>
        /// Takes the roster list the caller already holds, plus two separate bool flags, init and
        /// forzaLettura.
        /// </summary>
        Task<List<GiocatoreEnt>> GetVotiGiocatori(SquadraEnt squadra, List<GiocatoreEnt> rosaSquadraList, bool init, bool forzaLettura);
        Task<bool> InviaVotoGiocatoreSuCloud(SquadraEnt squadra, string playerId, string playerName, double voto);
        Task<int> ContaUserOnline();
        /// <summary>
        /// Takes a list of int match values and returns a dictionary keyed by int, each entry
        /// holding an IList of Odds; GetOddsDetail covers a single int match.
        /// </summary>
        Task<Dictionary<int, IList<Odds>>> GetListOdds(IList<int> matches, bool init);
        Task<IList<Odds>> GetOddsDetail(int match, bool init);
        Task<InfoDeviceEnt> LeggiInfoDevice(string installationId, bool init);
        Task<bool> IsFullVersion();
        Task<bool> LeggiDeviceAsync();
        Task<bool> SalvaDeviceAsync(string oldUserName, string newUserName, string status);
        Task<bool> InserisciLogStore(string azione);
        Task<bool> InserisciLogAudio(Log log);
        Task<bool> InserisciLogStoreAcquisto(AcquistoEnt acquistpEnt);
        Task<bool> ControlloUserNameAsync(string userName);
        Task<bool> SaveReplicaCommenti(bool value);
        void SendMail(string stringMail);
        Task<bool> AddPostNotify(PostItem postItem, string avatarLink);
        Task<bool> AddCommentNotify(Commento commento, string avatarLink);
        Task<bool> AggiornaNotifica(NotificheEnt notificaEnt, bool visualizzata, bool init);
        Task<bool> DisabilitaNotifiche(List<NotificheEnt> notificheList, bool init);
        event EventHandler<ImmagineSalvataEventArgs> OnImmagineSalvata;
        Task<string> InserisciPost(PostItem post);
        /// <summary>
        /// Paging inputs are fromPost and maxReturnRows; the caller also passes its current
        /// postList and receives a List&lt;PostItem&gt; back.
        /// </summary>
        Task<List<PostItem>> ElencoPost(int fromPost, int maxReturnRows, List<PostItem> postList, bool welcomePost, bool init);
        Task<List<PostItem>> ElencoSingoloPost(string postId);
        Task InserisciLog(Log log);
        Task SegnalaPost(PostItem postId);
        Task<string> GetLiveScore(bool init = false);
        Task<List<Commento>> GetListaCommenti(string id, string tipoCommento, string fonte, string dataId, bool init = false);
        /// <summary>
        /// Returns an int, the same type SendPushCommenti takes as commentoId.
        /// </summary>
        Task<int> InserisciCommento(Commento commento);
        Task<bool> SendPushCommenti(int commentoId, string userReply, bool isReply);
        /// <summary>
        /// Returns only a bool; the home and away vote lists are supplied by the caller.
        /// </summary>
        Task<bool> LeggiVotiDaCloud(string matchId, List<Voto> VotazioneHomeList, List<Voto> VotazioneAwayList);
        /// <summary>
        /// Carries a team id plus an old and a new player string for each of home and away.
        /// </summary>
        Task<bool> InviaVotoSuCloud(string matchId, string teamIdPlayerHome, string playerHomeOld, string playerHomeNew, string teamIdPlayerAway, string playerAwayOld, string playerAwayNew);
        Task<bool> PulisciPushCommenti();
        Task<bool> SalvaPushAltrePartite(string matchId, string teamHome, string teamAway, bool attiva);
        Task<string> GetCommentary(string paese, string matchId, bool init = false);
        Task<IList<Video>> GetStoricoVideo(SquadraEnt squadra, bool altreSquadre, bool init);
        Task<IList<Video>> GetStoricoVideoPerSerie(string serie, bool altreSerie, bool init);
        Task<IList<Video>> GetVideoSquadra(string nomeSquadra, string type, bool init = false);
        /// <summary>
        /// Takes a MemoryStream, the type IBitmapServices.CreateBitmap returns, and yields a
        /// string.
        /// </summary>
        Task<string> SalvaAvatar(string nomeAvatar, MemoryStream avatar);
        Task<bool> InserisciEventoUser(UserEvent userEvent);
        /// <summary>
        /// Unlike ElencoPost, which returns its list, this returns only a bool alongside the
        /// caller's eventiUserList, starting from fromProgr and capped by numeroMaxEventi.
        /// </summary>
        Task<bool> ElencoEventiUser(string deviceId, string tipoEvento, int fromProgr, List<UserEvent> eventiUserList, int numeroMaxEventi, bool init);
        Task<bool> UpdateVisibilityEventoUser(UserEvent eventoUser, string newVisibility);
        Task<bool> DeleteEventoUser(UserEvent eventoUser);
        /// <summary>
        /// DatiLocaliScaduti, LeggiDatiDaLocale and SalvaDatiInLocale share a string key; their
        /// FunzioneApp overloads add a function argument, and each read receives a result of the
        /// same type T that it returns.
        /// </summary>
        bool DatiLocaliScaduti(FunzioneApp funz, string key);
        Task<T> LeggiDatiDaLocale<T>(string key, T result);
        Task<T> LeggiDatiDaLocale<T>(string key, T result, FunzioneApp funz);
        Task SalvaDatiInLocale<T>(string key, T result);
        Task SalvaDatiInLocale<T>(string key, T result, FunzioneApp funz);
        Task WriteTextFile(string folderName, string fileName, string text);
        Task<string> ReadTextFile(string folderName, string fileName);
        Task<IList<SoundEnt>> GetListLiveSound(bool init);
        Task<bool> DownloadLiveSound(IList<SoundEnt> suoniDaScaricare);
        void SalvaPushLiveSound(bool attiva);
        Task<bool> SendLiveSound(SoundEnt soundEnt);
        Task<IList<SondaggioEnt>> GetListSondaggi(bool noSondaggiChiusi, int pageNumber, bool init);
        /// <summary>
        /// This overload adds numMaxSondaggi ahead of pageNumber; both take noSondaggiChiusi and
        /// init.
        /// </summary>
        Task<IList<SondaggioEnt>> GetListSondaggi(bool noSondaggiChiusi, int numMaxSondaggi, int pageNumber, bool init);
        Task<SondaggioEnt> GetSondaggio(string idSondaggio, bool init);
        /// <summary>
        /// InviaVotoSondaggio, RimuoviVotoSondaggio and InserisciVotoUserSondaggio all take the
        /// same pair: a SondaggioEnt and an int answer index.
        /// </summary>
        Task<bool> InviaVotoSondaggio(SondaggioEnt sondaggioEnt, int indexRisposta);
        Task<bool> RimuoviVotoSondaggio(SondaggioEnt sondaggioEnt, int indexRisposta);
        Task<bool> InserisciVotoUserSondaggio(SondaggioEnt sondaggioEnt, int indexRisposta);
        Task<int> ContaNotifiche(bool init);
        Task<IList<NotificheEnt>> GetListNotifiche(bool init);
        Task<IList<LikeEnt>> GetLikeNotizie(string fonte, DateTime dataDa, DateTime dataA, bool init);
        Task<IList<LikeEnt>> GetCommentiNotizie(string fonte, DateTime dataDa, DateTime dataA, bool init);
        Task<bool> AggiornaLikeNotizia(LikeEnt likeEnt, string tipoLike, bool aggiungiLike);
        /// <summary>
        /// AggiornaLikeNotizia takes a string like type and an add flag, while this takes a
        /// YourLikeEnt and a string action.
        /// </summary>
        Task<bool> AggiornaLikeUser(LikeEnt likeEnt, YourLikeEnt tipoLike, string tipoAzione);
        Task SegnalaCommento(Commento commento);
        event EventHandler<DownloadProgressEventArgs> DownloadProgress;
    }
}
