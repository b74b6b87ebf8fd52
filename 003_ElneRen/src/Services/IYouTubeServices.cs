/*
 * Contract for searching videos and events, fetching details for a list of results, and loading or
 * saving events by key and FunzioneApp; it also declares TipoEventoEnum.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElneRen.Services
{
    public interface IYouTubeServices
    {
        Task<IList<DettaglioEventiYouTube>> CercaVideo(RicercaEventiYouTube video);
        Task<IList<DettaglioEventiYouTube>> CercaEventi(IList<RicercaEventiYouTube> eventi);
        Task<IList<DettaglioEventiYouTube>> CercaDettaglioEventi(IList<DettaglioEventiYouTube> videoIds);
        Task<IDictionary<string, string>> CaricaEventi(string key, FunzioneApp funz);
        /// <summary>
        /// key defaults to empty and funz to null, so a caller may pass only pulisciEventi.
        /// </summary>
        Task SalvaEventi(bool pulisciEventi, string key = "", FunzioneApp funz = null);
    }

    /// <summary>
    /// Three event kinds with default values 0 to 2.
    /// </summary>
    public enum TipoEventoEnum
    {
        Goal,
        Squadra,
        Canale
    }
}
