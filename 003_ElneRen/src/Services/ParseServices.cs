/*
 * Wraps the ICloudService given to the constructor and forwards each call to the matching method
 * on it. Most wrappers catch any exception and return a fixed fallback instead: false, null, an
 * empty string, -1 or a new DbMigrationEnt. Callers must read those values as failure, although
 * the service may also return them itself. SoloSquadrePaese and the last group (log, mail, avatar,
 * local data and text files) have no catch, so their exceptions reach the caller. No state is kept
 * besides the service, and no call order is enforced here.
 */
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElneRen.Services
{
    public class ParseServices
    {
        /// <summary>
        /// The only collaborator. It is set once in the constructor and never replaced.
        /// </summary>
        private ICloudService cloudService;

        public ParseServices(ICloudService parseService)
        {
            // Stored without a null check. With a null service, each catching wrapper would
            // quietly return its fallback.
            this.cloudService = parseService;
        }

        public async Task<DbMigrationEnt> LeggiParametroMigrazione(string tipoDb)
        {
            DbMigrationEnt dbMigration;
            try
            {
                // When the read throws, the catch below returns a newly built DbMigrationEnt
                // instead of null. Callers can use the result without a null check but cannot tell
                // a failed read from a real one.
                dbMigration = await cloudService.LeggiParametroMigrazione(tipoDb);
            }
            catch (Exception ex)
            {
                dbMigration = new DbMigrationEnt();
            }

            return dbMigration;
        }

        public async Task InizializzaUser(string userDevice, string deviceId)
        {
            try
            {
                // Failures are caught, so a finished task does not mean the user was set up.
                await cloudService.InizializzaUser(userDevice, deviceId);
            }
            catch (Exception ex)
            {
            }
        }


        public async Task<bool> InizializzaCanalePush(string squadra)
        {
            bool ret = false;
            try
            {
                // Returns false both when the service answers false and when it throws. The two
                // cases look the same to the caller.
                ret = await cloudService.InizializzaCanalePush(squadra);
            }
            catch { }
            return ret;
        }

        public async Task<bool> InizializzaParsePush(string squadra)
        {
            bool ret = false;
            try
            {
                // Keeps the same contract as InizializzaCanalePush and forwards squadra unchanged.
                ret = await cloudService.InizializzaParsePush(squadra);
            }
            catch { }
            return ret;
        }


        /// <summary>
        /// Legge i settings
        /// </summary>
        public async Task<bool> LetturaTableSettings_Boot(bool init)
        {
            // Starts as false, so a thrown exception yields false. The init flag goes to
            // LetturaTableSettings unchanged.
            bool result = false;
            try
            {
                result = await cloudService.LetturaTableSettings(init);
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Legge le serie abilitate
        /// </summary>
        public async Task<Dictionary<string, SerieAbilitate>> LetturaSerie(bool init)
        {
            // Null means failure, and the caller cannot tell it apart from the service itself
            // returning null.
            Dictionary<string, SerieAbilitate> ret = null;
            try
            {
                ret = await cloudService.LetturaSerie(init);
            }
            catch (Exception ex)
            {
            }
            return ret;
        }

        public bool SoloSquadrePaese()
        {
            // This call has no try/catch, so a service exception reaches the caller, unlike in the
            // async wrappers around it.
            return cloudService.SoloSquadrePaese();
        }

        public async Task<Dictionary<string, SquadraEnt>> LetturaSquadrePaese(string paese, bool init)
        {
            Dictionary<string, SquadraEnt> ret = null;
            try
            {
                // Returns null if the read throws.
                ret = await cloudService.LetturaSquadrePaese(paese, init);
            }
            catch { }
            return ret;
        }

        public async Task<string> GetCalendario(string xmlSoccerTeamId, bool init)
        {
            string ret = null;
            try
            {
                // Returns the service's string as is, or null on failure. Any reading of its
                // content is left to the caller.
                ret = await cloudService.GetCalendario(xmlSoccerTeamId, init);
            }
            catch { }
            return ret;
        }

        public async Task<string> GetLeaderBoard(string serie, bool init)
        {
            string ret = null;
            try
            {
                // This overload takes a serie. The overload further down forwards only init.
                ret = await cloudService.GetLeaderBoard(serie, init);
            }
            catch { }
            return ret;
        }

        public async Task<string> GetMatchByMatchId(string matchId)
        {
            string ret = null;
            try
            {
                // Takes no init flag and forwards only matchId. Returns null on failure.
                ret = await cloudService.GetMatchByMatchId(matchId);
            }
            catch { }
            return ret;
        }

        public async Task<string> GetLeaderBoard(bool init)
        {
            string ret = null;
            try
            {
                // Calls the service's single-argument GetLeaderBoard and keeps the same
                // null-on-failure rule.
                ret = await cloudService.GetLeaderBoard(init);
            }
            catch { }
            return ret;
        }

        public async Task<string> GetTopScorers(bool init)
        {
            string ret = null;
            try
            {
                // Returns null if the service throws.
                ret = await cloudService.GetTopScorers(init);
            }
            catch { }
            return ret;
        }

        public async Task<Dictionary<string, string>> GetNextMatches(string paese, string league, bool init)
        {
            Dictionary<string, string> ret = null;
            try
            {
                // Passes paese and league in that order. Returns null on failure.
                ret = await cloudService.GetNextMatches(paese, league, init);
            }
            catch { }
            return ret;
        }

        public async Task<Dictionary<string, string>> GetNextMatchesItalia(bool init)
        {
            Dictionary<string, string> ret = null;
            try
            {
                // Forwards only init. Returns null on failure.
                ret = await cloudService.GetNextMatchesItalia(init);
            }
            catch { }
            return ret;
        }

        public async Task<List<GiocatoreEnt>> GetGiocatori(SquadraEnt squadra, bool init)
        {
            List<GiocatoreEnt> ret = null;
            try
            {
                // The SquadraEnt is passed as given. Returns null on failure.
                ret = await cloudService.GetGiocatori(squadra, init);
            }
            catch { }
            return ret;
        }

        public async Task<List<GiocatoreEnt>> GetVotiGiocatori(SquadraEnt squadra, List<GiocatoreEnt> rosaSquadraList, bool init, bool forzaLettura)
        {
            List<GiocatoreEnt> ret = null;
            try
            {
                // Forwards forzaLettura along with init, and passes rosaSquadraList as the same
                // list object. Returns null on failure.
                ret = await cloudService.GetVotiGiocatori(squadra, rosaSquadraList, init, forzaLettura);
            }
            catch { }
            return ret;
        }

        public async Task<bool> InviaVotoGiocatoreSuCloud(SquadraEnt squadra, string playerId, string playerName, double voto)
        {
            var ret = false;
            try
            {
                // The vote is passed as a double without rounding or range checks. Returns false
                // on failure.
                ret = await cloudService.InviaVotoGiocatoreSuCloud(squadra, playerId, playerName, voto);
            }
            catch { }
            return ret;
        }

        public async Task<Dictionary<int, IList<Odds>>> GetListOdds(IList<int> matches, bool init)
        {
            Dictionary<int, IList<Odds>> ret = null;
            try
            {
                // Match ids are passed as the caller's list. The result is keyed by int, or null
                // on failure.
                ret = await cloudService.GetListOdds(matches, init);
            }
            catch { }
            return ret;
        }

        public async Task LeggiInfoDevice(string installationId, bool init)
        {
            try
            {
                // Has no return value, so the caller never sees a failure.
                await cloudService.LeggiInfoDevice(installationId, init);
            }
            catch { }
        }

        public async Task<bool> SalvaUserNameAsync(string oldUserName, string newUserName, string status)
        {
            var ret = false;
            try
            {
                // Named for user names, but it forwards to SalvaDeviceAsync with the old name, the
                // new name and the status, in that order.
                ret = await cloudService.SalvaDeviceAsync(oldUserName, newUserName, status);
            }
            catch { }
            return ret;
        }

        public async Task<bool> ControlloUserNameAsync(string userName)
        {
            var ret = false;
            try
            {
                // Returns false both for a negative answer and for an exception.
                ret = await cloudService.ControlloUserNameAsync(userName);
            }
            catch { }
            return ret;
        }

        public async Task<bool> SaveReplicaCommenti(bool value)
        {
            var ret = false;
            try
            {
                // Forwards the flag unchanged. Returns false on failure.
                ret = await cloudService.SaveReplicaCommenti(value);
            }
            catch { }
            return ret;
        }

        public async Task<string> GetLiveScore(bool init)
        {
            string ret = null;
            try
            {
                // Returns null on failure.
                ret = await cloudService.GetLiveScore(init);
            }
            catch { }
            return ret;
        }

        public async Task<List<Commento>> GetListaCommenti(string matchId, bool init)
        {
            List<Commento> ret = null;
            try
            {
                // Fixes the other arguments to "match", an empty string and null, so only matchId
                // and init vary between calls.
                ret = await cloudService.GetListaCommenti(matchId, "match", "", null, init);
            }
            catch { }
            return ret;
        }

        public async Task<int> InserisciCommento(Commento commento)
        {
            int ret = -1;
            try
            {
                // -1 is the failure value. Any other number is whatever the service returned.
                ret = await cloudService.InserisciCommento(commento);
            }
            catch { }
            return ret;
        }

        public async Task<bool> SendPushCommenti(int commentoId, string userReply, bool isReply)
        {
            var ret = false;
            try
            {
                // Forwards the comment id, the reply user and the isReply flag unchanged. Returns
                // false on failure.
                ret = await cloudService.SendPushCommenti(commentoId, userReply, isReply);
            }
            catch { }
            return ret;
        }

        public async Task<bool> LeggiVotiDaCloud(string matchId, List<Voto> VotazioneHomeList, List<Voto> VotazioneAwayList)
        {
            var ret = false;
            try
            {
                // The two lists are handed to the service as the same objects. The bool is the
                // only result reported here, false on failure.
                ret = await cloudService.LeggiVotiDaCloud(matchId, VotazioneHomeList, VotazioneAwayList);
            }
            catch { }
            return ret;
        }

        public async Task<bool> InviaVotoSuCloud(string matchId, string teamIdHome, string playerHomeOld, string playerHomeNew,
                                        string teamIdAway, string playerAwayOld, string playerAwayNew)
        {
            var ret = false;
            try
            {
                // Forwards all seven arguments in the same order, with the old and new player for
                // each side passed unchanged.
                ret = await cloudService.InviaVotoSuCloud(matchId, teamIdHome, playerHomeOld, playerHomeNew, teamIdAway, playerAwayOld, playerAwayNew);
            }
            catch { }
            return ret;
        }

        public async Task<bool> PulisciPushCommenti()
        {
            var ret = false;
            try
            {
                // Takes no arguments. Returns false on failure.
                ret = await cloudService.PulisciPushCommenti();
            }
            catch { }
            return ret;
        }

        public async Task<bool> SalvaPushAltrePartite(string matchId, string teamHome, string teamAway, bool attiva)
        {
            var ret = false;
            try
            {
                // The attiva flag is forwarded with the match and team names. Returns false on
                // failure.
                ret = await cloudService.SalvaPushAltrePartite(matchId, teamHome, teamAway, attiva);
            }
            catch { }
            return ret;
        }

        public async Task<string> GetCommentary(string paese, string matchId, bool init)
        {
            string ret = null;
            try
            {
                // Returns null on failure.
                ret = await cloudService.GetCommentary(paese, matchId, init);
            }
            catch { }
            return ret;
        }

        public async Task<string> InserisciPost(PostItem post)
        {
            var ret = "";
            try
            {
                // Returns an empty string on failure, not null as the other string wrappers do, so
                // check it with string.IsNullOrEmpty.
                ret = await cloudService.InserisciPost(post);
            }
            catch { }
            return ret;
        }

        public async Task<List<PostItem>> ElencoPost(int fromPost, int maxReturnRows, List<PostItem> postList, bool fromWelcome, bool init)
        {
            List<PostItem> ret = null;
            try
            {
                // The paging values fromPost and maxReturnRows, the postList and the flags are
                // forwarded as given. Returns null on failure.
                ret = await cloudService.ElencoPost(fromPost, maxReturnRows, postList, fromWelcome, init);
            }
            catch { }
            return ret;
        }

        public async Task<List<PostItem>> ElencoSingoloPost(string postId)
        {
            List<PostItem> ret = null;
            try
            {
                // Returns null on failure.
                ret = await cloudService.ElencoSingoloPost(postId);
            }
            catch { }
            return ret;
        }

        public async Task<IList<SoundEnt>> GetListLiveSound(bool init)
        {
            IList<SoundEnt> ret = null;
            try
            {
                // Returns null on failure.
                ret = await cloudService.GetListLiveSound(init);
            }
            catch { }
            return ret;
        }

        public async Task InserisciLog(Log log)
        {
            // Awaited without a catch, so a failed log write throws to the caller.
            await cloudService.InserisciLog(log);
        }

        public void SendMail(string stringMail)
        {
            // A synchronous call with no catch.
            cloudService.SendMail(stringMail);
        }

        //AVATAR
        public async Task<string> SalvaAvatar(string nomeAvatar, MemoryStream avatar)
        {
            // Exceptions propagate. The stream is passed on without being rewound or disposed
            // here.
            return await cloudService.SalvaAvatar(nomeAvatar, avatar);
        }

        public bool DatiLocaliScaduti(FunzioneApp funz, string key)
        {
            // A plain pass-through with no catch. The result is decided entirely by the service.
            return cloudService.DatiLocaliScaduti(funz, key);
        }

        public async Task<T> LeggiDatiDaLocale<T>(string key, T result, FunzioneApp funz)
        {
            // Passes key, result and funz to the service. With no catch, read errors reach the
            // caller.
            return await cloudService.LeggiDatiDaLocale<T>(key, result, funz);
        }

        public async Task SalvaDatiInLocale<T>(string key, T result, FunzioneApp funz) 
        {
            // With no catch, a failed save throws to the caller.
            await cloudService.SalvaDatiInLocale<T>(key, result, funz);
        }

        public async Task WriteTextFile(string folderName, string fileName, string text)
        {
            // Folder, file name and text are forwarded unchanged, and errors propagate.
            await cloudService.WriteTextFile(folderName, fileName, text);
        }

        public async Task<string> ReadTextFile(string folderName, string fileName)
        {
            // Errors propagate instead of producing null.
            return await cloudService.ReadTextFile(folderName, fileName);
        }
    }
}
