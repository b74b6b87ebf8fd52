/*
 * Builds the match, standings, scorer, odds and video answers the view models read, out of Parse
 * rows. Most public reads go through Leggi under a cache key: init=true returns the last stored
 * copy, and init=false queries the cloud and stores the result. DocumentoPartite, Classifica and
 * Marcatori turn rows into XML under an XMLSOCCER.COM root, and PartitaApiFootball turns a single
 * match row into JSON. Class names come from Tabella, so a configured table replaces the default
 * one. Download steps are reported through Progresso. Votes and followed matches are written with
 * Salva and CanalePush and keyed by this device's InstallationId.
 */
using ElneRen.Common;
using ElneRen.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// Season, matches, live scores, players and videos. A match row (CM_Fixtures) holds the
    /// xmlsoccer fields by name, with its Date in UTC; the service writes the rows out as the
    /// xmlsoccer documents the view models parse, or a finished match as API-Football JSON.
    /// </summary>
    public partial class CloudService
    {
        #region Documenti xmlsoccer
        /// <summary>
        /// Fields copied, in this order, from a match row into each Match element. A field whose
        /// text is null or missing is left out, so the children follow this array minus the empty
        /// ones.
        /// </summary>
        static readonly string[] CampiMatch = { "Id", "Date", "League", "Round", "HomeTeam", "HomeTeam_Id", "AwayTeam", "AwayTeam_Id", "Time", "HomeGoals", "AwayGoals",
            "HomeGoalDetails", "AwayGoalDetails", "HomeTeamYellowCardDetails", "AwayTeamYellowCardDetails", "HomeTeamRedCardDetails", "AwayTeamRedCardDetails",
            "HomeSubDetails", "AwaySubDetails", "HomeLineupGoalkeeper", "HomeLineupDefense", "HomeLineupMidfield", "HomeLineupForward",
            "AwayLineupGoalkeeper", "AwayLineupDefense", "AwayLineupMidfield", "AwayLineupForward", "HomeLineUpCoach", "AwayLineUpCoach",
            "HomeTeamFormation", "AwayTeamFormation", "Referee", "Location", "Stadium" };
        /// <summary>
        /// Standing fields in output order. Goal_Difference is always written, computed from goals
        /// for and against instead of read from the row.
        /// </summary>
        static readonly string[] CampiClassifica = { "Team", "Team_Id", "Played", "PlayedAtHome", "PlayedAway", "Won", "Draw", "Lost", "NumberOfShots",
            "YellowCards", "RedCards", "Goals_For", "Goals_Against", "Goal_Difference", "Points", "Group", "Group_Id" };
        /// <summary>
        /// Scorer fields. Unlike the other lists, a missing value is written as "0" instead of
        /// being skipped.
        /// </summary>
        static readonly string[] CampiMarcatori = { "Name", "Nationality", "TeamName", "Team_Id", "Goals", "FirstScorer", "Penalties", "MissedPenalties" };

        /// <summary>
        /// Reads a JSON value as text. A missing or JSON-null token gives null, a date is formatted
        /// by Utc, and any other value uses the string conversion, so the number 3 becomes "3".
        /// </summary>
        static string Testo(JToken t) => t == null || t.Type == JTokenType.Null ? null : t.Type == JTokenType.Date ? Utc((DateTime)t) : (string)t;

        /// <summary>
        /// Converts to UTC and formats it as ISO 8601 to the second with a literal trailing Z. It
        /// is used both for Date texts in the documents and for the date bounds in queries.
        /// </summary>
        static string Utc(DateTime d) => d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

        /// <summary>
        /// Wraps the elements in a root named XMLSOCCER.COM, in namespace ns when one is given, and
        /// writes it without indentation or line breaks.
        /// </summary>
        static string Documento(IEnumerable<XElement> elementi, XNamespace ns = null) =>
            new XElement((ns ?? XNamespace.None) + "XMLSOCCER.COM", elementi).ToString(SaveOptions.DisableFormatting);

        /// <summary>
        /// Queries the match table: the class configured for "Calendario", otherwise CM_Fixtures.
        /// Rows are ordered by Date ascending unless order is given; a "-" prefix sorts descending
        /// and null leaves the server order. At most limit rows are returned, 1000 by default.
        /// </summary>
        Task<JArray> Partite(object where, string order = "Date", int limit = 1000) => Query(Tabella("Calendario", "CM_Fixtures"), where, limit, 0, order);

        /// <summary>
        /// A Parse "$in" condition: the field matches any one of the given values.
        /// </summary>
        static JObject InIds(IEnumerable<JToken> ids) => new JObject { ["$in"] = new JArray(ids) };

        /// <summary>Matches as xmlsoccer Match elements, with their videos ("title*url;...") from CM_VideoSquadra.
        /// live: the live-score form, with Priority, the Commentary flag and goals always present.</summary>
        async Task<string> DocumentoPartite(IEnumerable<JToken> righe, bool live)
        {
            // Materialized once, because the rows are enumerated for the video query, again for
            // the commentary query, and again for the output.
            var partite = righe.ToList();
            // Match videos of these matches, grouped by MatchId as text. When a match has several
            // videos, only the first row's Url is kept. The key has the same text form as the
            // Testo of the match Id used for the lookup below.
            var video = (await Query(Tabella("VideoSquadra", "CM_VideoSquadra"), new JObject { ["Tipo"] = "partita", ["MatchId"] = InIds(partite.Select(p => (JToken)Testo(p["Id"]))) }))
                .GroupBy(v => Testo(v["MatchId"])).ToDictionary(g => g.Key, g => Testo(g.First()["Url"]));
            // Only in the live form: the set of match ids that have at least one commentary row.
            // Otherwise it is null and never read.
            var cronache = live ? (await Query(Tabella("Commentary", "CM_Commentary"), new JObject { ["MatchId"] = InIds(partite.Select(p => p["Id"])) }))
                .Select(c => Testo(c["MatchId"])).ToHashSet() : null;
            return Documento(partite.Select(p =>
            {
                // Each non-null field of CampiMatch becomes a child element holding that field's
                // text.
                var m = new XElement("Match", CampiMatch.Where(c => Testo(p[c]) != null).Select(c => new XElement(c, Testo(p[c]))));
                string id = Testo(p["Id"]);
                if (live)
                {
                    // In the live form, HomeGoals and AwayGoals are added empty when the row has
                    // none. They come after the other fields.
                    foreach (string c in new[] { "HomeGoals", "AwayGoals" })
                        if (m.Element(c) == null) m.Add(new XElement(c, ""));
                    // Priority is fixed at 10. Commentary is "yes" only when the match id is in
                    // the commentary set.
                    m.Add(new XElement("Priority", "10"), new XElement("Commentary", cronache.Contains(id) ? "yes" : "no"));
                }
                // The video text goes under Videos in the live form and under Video otherwise; a
                // match without a video gets neither.
                if (video.TryGetValue(id, out string v)) m.Add(new XElement(live ? "Videos" : "Video", v));
                return m;
            }));
        }

        /// <summary>
        /// The league row whose Key is the series key, or null when there is none.
        /// </summary>
        async Task<JToken> Lega(string serie) => (await Query(Tabella("LetturaSerie", "CM_Leagues"), new { Key = serie }, 1)).FirstOrDefault();

        /// <summary>The table of a season (null: the league's current one), ordered by points, then goal difference, then goals scored.</summary>
        async Task<string> Classifica(string serie, string stagione)
        {
            var lega = await Lega(serie);
            // A null season falls back to the league's StagioneCorrente. With no league row, the
            // season condition is null.
            var righe = await Query(Tabella("Classifica", "CM_Statistics"), new { Tipo = "Classifica", Serie = serie, Stagione = stagione ?? Testo(lega?["StagioneCorrente"]) });
            // Only a league whose Campionato is the boolean false counts as a cup. A missing or
            // non-boolean value gives the league form.
            bool coppa = lega != null && lega["Campionato"]?.Type == JTokenType.Boolean && !(bool)lega["Campionato"];
            // The namespace and element name depend on the cup flag, and both the root and every
            // child carry the namespace.
            XNamespace ns = coppa ? "http://xmlsoccer.com/TeamCupStanding" : "http://xmlsoccer.com/LeagueStanding";
            int Diff(JToken r) => (int)r["Goals_For"] - (int)r["Goals_Against"];
            // Rows are first grouped by Group_Id, with missing ids sorting first as empty. Within
            // a group they are ordered by points, goal difference, then goals for, all descending.
            // Example: two teams on 40 points with 30-20 and 28-20 come in that order, because +10
            // beats +8.
            var ordinate = righe.OrderBy(r => Testo(r["Group_Id"]) ?? "").ThenByDescending(r => (int)r["Points"]).ThenByDescending(Diff).ThenByDescending(r => (int)r["Goals_For"]);
            return Documento(ordinate.Select(r => new XElement(ns + (coppa ? "TeamCupStanding" : "TeamLeagueStanding"),
                CampiClassifica.Where(c => c == "Goal_Difference" || Testo(r[c]) != null)
                    .Select(c => new XElement(ns + c, c == "Goal_Difference" ? Diff(r).ToString() : Testo(r[c]))))), ns);
        }

        /// <summary>Top scorers by goals; scorers level on goals share the rank.</summary>
        async Task<string> Marcatori(string serie, string stagione)
        {
            // Same season fallback as Classifica: a null season becomes the league's current one.
            stagione = stagione ?? Testo((await Lega(serie))?["StagioneCorrente"]);
            // Sorted by goals descending and kept as a list so ranks can be found by index.
            var righe = (await Query(Tabella("Marcatori", "CM_Statistics"), new { Tipo = "Marcatori", Serie = serie, Stagione = stagione }))
                .OrderByDescending(r => (int)r["Goals"]).ToList();
            // Rank is one more than the index of the first scorer with the same goals, so goals
            // 10, 8, 8, 5 give ranks 1, 2, 2, 4.
            return Documento(righe.Select(r => new XElement("Topscorer",
                new XElement("Rank", righe.FindIndex(x => (int)x["Goals"] == (int)r["Goals"]) + 1),
                CampiMarcatori.Select(c => new XElement(c, Testo(r[c]) ?? "0")))));
        }
        #endregion

        #region Stagione, calendario
        /// <summary>
        /// The standings and scorer reads cache under the series key. The historic reads add the
        /// season to the key, so each season keeps its own local copy.
        /// </summary>
        public Task<string> GetLeaderBoard(string serie, bool init)
        {
            return Leggi("classifica_" + serie, init, () => Classifica(serie, null));
        }

        public Task<string> GetStoricoLeaderBoard(string serie, string stagione, bool init)
        {
            return Leggi("classifica_" + serie + "_" + stagione, init, () => Classifica(serie, stagione));
        }

        public Task<string> GetTopScorers(string serie, bool init)
        {
            return Leggi("marcatori_" + serie, init, () => Marcatori(serie, null));
        }

        public Task<string> GetStoricoTopScores(string serie, string stagione, bool init)
        {
            return Leggi("marcatori_" + serie + "_" + stagione, init, () => Marcatori(serie, stagione));
        }

        /// <summary>Every match of the team, league and cups.</summary>
        public Task<string> GetCalendario(string XmlSoccerTeamID, bool init)
        {
            // A match is included when the team plays at home or away. Rows come in date order, at
            // most 1000.
            return Leggi("calendario_" + XmlSoccerTeamID, init, async () =>
            {
                var righe = await Partite(new JObject { ["$or"] = new JArray(new JObject { ["HomeTeam_Id"] = XmlSoccerTeamID }, new JObject { ["AwayTeam_Id"] = XmlSoccerTeamID }) });
                // Progress is reported as one step of one, after the query.
                Progresso(1, 1, "calendario");
                return await DocumentoPartite(righe, false);
            });
        }

        /// <summary>Matches from today on, by series of the country (and of "All"), or of one series: "nextmatch_" + series key to its XML.</summary>
        public async Task<Dictionary<string, string>> GetNextMatches(string paese, string league, bool init)
        {
            string dati = await Leggi("prossimepartite_" + paese + "_" + league, init, async () =>
            {
                var where = new JObject();
                // With a country, the series of that country and those marked "All" are taken. An
                // empty country adds no condition.
                if (!string.IsNullOrEmpty(paese)) where["Paese"] = new JObject { ["$in"] = new JArray(paese, "All") };
                // A non-empty league narrows the query to the one series with that Key.
                if (!string.IsNullOrEmpty(league)) where["Key"] = league;
                var leghe = await Query(Tabella("LetturaSerie", "CM_Leagues"), where);
                // Matches of those series from the start of today, as UTC text, in date order.
                var partite = await Partite(new JObject { ["Serie"] = InIds(leghe.Select(l => l["Key"])), ["Date"] = new JObject { ["$gte"] = Utc(DateTime.Today) } });
                var risultato = new JObject();
                int i = 0;
                // One document per series, stored under "nextmatch_" + series key. The whole set
                // is cached as one compact JSON object string.
                foreach (var serie in partite.GroupBy(p => Testo(p["Serie"])))
                {
                    risultato["nextmatch_" + serie.Key] = await DocumentoPartite(serie, false);
                    // Progress is reported once per series, with the number of matches as the
                    // total.
                    Progresso(++i, partite.Count, "prossimepartite");
                }
                return risultato.ToString(Formatting.None);
            });
            // The cached JSON object is read back into a dictionary; a missing local copy gives
            // null.
            return dati == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(dati);
        }

        public Task<GiornataInfoEnt> GetGiornata(string serie, string giornata, bool init)
        {
            // giornata must be an integer text; anything else makes int.Parse throw a
            // FormatException.
            return Giornata("giornata_" + serie + "_" + giornata, serie, int.Parse(giornata), init);
        }

        public Task<GiornataInfoEnt> GetUltimaGiornata(string serie, bool init)
        {
            // -1 asks Giornata for the last round of the series.
            return Giornata("ultimagiornata_" + serie, serie, -1, init);
        }

        /// <summary>Round numero of the series: 0 is the current round (that of the latest match up to today), -1 the last round.</summary>
        async Task<GiornataInfoEnt> Giornata(string chiave, string serie, int numero, bool init)
        {
            string dati = await Leggi(chiave, init, async () =>
            {
                // The row with the highest Round serves both the -1 case and the UltimaGiornata
                // flag. A series with no matches returns null, and nothing is cached.
                var ultima = (await Partite(new { Serie = serie }, "-Round", 1)).FirstOrDefault();
                if (ultima == null) return null;
                if (numero == 0)
                    numero = (int?)(await Partite(new JObject { ["Serie"] = serie, ["Date"] = new JObject { ["$lt"] = Utc(DateTime.Today.AddDays(1)) } }, "-Date", 1)).FirstOrDefault()?["Round"] ?? 1;
                // Any negative number becomes the last round.
                if (numero < 0) numero = (int)ultima["Round"];
                var righe = await Partite(new { Serie = serie, Round = numero });
                // Giornata is zero-padded to two digits, so 3 gives "03". UltimaGiornata is true
                // when the round is at or past the highest. The entity is serialized so that Leggi
                // can cache it as text.
                return JsonConvert.SerializeObject(new GiornataInfoEnt { Giornata = numero.ToString("00"), Data = await DocumentoPartite(righe, false), UltimaGiornata = numero >= (int)ultima["Round"] });
            });
            return dati == null ? null : JsonConvert.DeserializeObject<GiornataInfoEnt>(dati);
        }

        public async Task<Dictionary<int, IList<Odds>>> GetListOdds(IList<int> matches, bool init)
        {
            // Odds of all the listed matches come from one query, cached under the ids joined by
            // "_", e.g. "odds_12_15".
            var righe = await LeggiRighe("odds_" + string.Join("_", matches), init, Tabella("Odds", "CM_Odds"),
                new JObject { ["MatchId"] = new JObject { ["$in"] = new JArray(matches) } });
            // Grouped per MatchId and ordered by Priority within each match. A match without odds
            // has no key, and a missing local copy gives null.
            return righe?.Select(r => A<Odds>(r)).GroupBy(o => o.MatchId).ToDictionary(g => g.Key, g => (IList<Odds>)g.OrderBy(o => o.Priority).ToList());
        }

        /// <summary>The match as API-Football JSON (response[0]: fixture, league, teams, goals, score, statistics, events, lineups).</summary>
        public async Task<string> GetMatchByMatchId(string matchId)
        {
            // matchId must parse as an integer. This read bypasses the cache.
            var riga = (await Partite(new { Id = int.Parse(matchId) }, null, 1)).FirstOrDefault();
            Progresso(1, 1, "match");
            // A match that is not found gives an empty string. Otherwise the answer wraps one
            // converted match in a single-element response array.
            return riga == null ? "" : new JObject { ["get"] = "fixtures", ["results"] = 1, ["response"] = new JArray(PartitaApiFootball(riga)) }.ToString(Formatting.None);
        }

        /// <summary>"16': Rossi;70': Bianchi" as (minute, name) pairs.</summary>
        static List<(string minuto, string nome)> Voci(JToken t)
        {
            // Entries are split on ';' and those without ':' are dropped. The minute is the text
            // before the first ':' with apostrophes removed, and the name is the rest; both are
            // trimmed. Example: "45+2': Verdi" gives ("45+2", "Verdi").
            return (Testo(t) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(v => v.Contains(":"))
                .Select(v => (v.Substring(0, v.IndexOf(':')).Replace("'", "").Trim(), v.Substring(v.IndexOf(':') + 1).Trim())).ToList();
        }

        static JObject PartitaApiFootball(JToken r)
        {
            string tempo = Testo(r["Time"]) ?? "";
            // A match counts as finished when Time starts with "finished", ignoring case.
            bool finita = tempo.ToLower().StartsWith("finished");
            var eventi = new JArray();
            var squadre = new JObject();
            var statistiche = new JArray();
            var formazioni = new JArray();
            var primoTempo = new JObject();
            // Statistiche is read as an object whose properties hold arrays: home value at index
            // 0, away value at 1. The counter i follows the side, and a missing object gives no
            // stored statistics.
            var stat = r["Statistiche"] as JObject ?? new JObject();
            int i = 0;
            foreach (string lato in new[] { "Home", "Away" })
            {
                // The {id, name} object of this side is used in its events, statistics and
                // lineups.
                var squadra = new JObject { ["id"] = Testo(r[lato + "Team_Id"]), ["name"] = Testo(r[lato + "Team"]) };
                squadre[lato.ToLower()] = squadra;
                // Builds one event with its minute, this side's team, the player name, a type and
                // a detail.
                JObject Evento(string minuto, string tipo, string dettaglio, string giocatore) => new JObject
                {
                    ["time"] = new JObject { ["elapsed"] = minuto }, ["team"] = squadra, ["player"] = new JObject { ["name"] = giocatore }, ["type"] = tipo, ["detail"] = dettaglio
                };
                var goal = Voci(r[lato + "GoalDetails"]);
                var gialli = Voci(r[lato + "TeamYellowCardDetails"]);
                var rossi = Voci(r[lato + "TeamRedCardDetails"]);
                // For each side, goals are added first, then yellow cards, then red cards. Events
                // are not sorted by minute, so all home events come before the away ones.
                foreach (var g in goal) eventi.Add(Evento(g.minuto, "Goal", "Normal Goal", g.nome));
                foreach (var c in gialli) eventi.Add(Evento(c.minuto, "Card", "Yellow Card", c.nome));
                foreach (var c in rossi) eventi.Add(Evento(c.minuto, "Card", "Red Card", c.nome));
                // a substitution: the player coming in ("in X"), with the one going out at the same minute as "assist"
                var cambi = Voci(r[lato + "SubDetails"]);
                // An "in" entry with no "out" at the same minute gets no assist. Names keep their
                // "in " and "out " prefixes.
                foreach (var entra in cambi.Where(c => c.nome.StartsWith("in ")))
                {
                    var evento = Evento(entra.minuto, "subst", "Substitution", entra.nome);
                    var esce = cambi.FirstOrDefault(c => c.minuto == entra.minuto && c.nome.StartsWith("out "));
                    if (esce.nome != null) evento["assist"] = new JObject { ["name"] = esce.nome };
                    eventi.Add(evento);
                }
                // Half-time goals are those whose minute has leading digits of at most 45. So
                // "45+2" counts as first half and "46" does not.
                primoTempo[lato.ToLower()] = goal.Count(g => int.Parse(new string(g.minuto.TakeWhile(char.IsDigit).ToArray())) <= 45);
                // The stored statistics come first, then the yellow and red card counts taken from
                // the card details.
                var valori = new JArray(stat.Properties().Select(p => new JObject { ["type"] = p.Name, ["value"] = p.Value[i] }));
                valori.Add(new JObject { ["type"] = "Yellow Cards", ["value"] = gialli.Count });
                valori.Add(new JObject { ["type"] = "Red Cards", ["value"] = rossi.Count });
                statistiche.Add(new JObject { ["team"] = squadra, ["statistics"] = valori });
                // Each lineup field is a ';' list. Every name becomes a startXI entry with
                // position G, D, M or F, starting with the goalkeeper.
                var titolari = new[] { ("Goalkeeper", "G"), ("Defense", "D"), ("Midfield", "M"), ("Forward", "F") }
                    .SelectMany(p => (Testo(r[lato + "Lineup" + p.Item1]) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(n => new JObject { ["player"] = new JObject { ["name"] = n.Trim(), ["pos"] = p.Item2 } }));
                formazioni.Add(new JObject
                {
                    ["team"] = squadra, ["formation"] = Testo(r[lato + "TeamFormation"]) ?? "",
                    ["coach"] = new JObject { ["name"] = Testo(r[lato + "LineUpCoach"]) ?? "" }, ["startXI"] = new JArray(titolari)
                });
                // Moves the statistics index from the home column to the away column.
                i++;
            }
            // The venue uses Stadium, then Location, then empty. A finished match shows "Match
            // Finished", "FT" and 90 elapsed. Otherwise the raw Time text is the long status and,
            // without apostrophes, the elapsed value. Goals are the row's own values.
            return new JObject
            {
                ["fixture"] = new JObject
                {
                    ["id"] = (int)r["Id"], ["date"] = Testo(r["Date"]), ["venue"] = new JObject { ["name"] = Testo(r["Stadium"]) ?? Testo(r["Location"]) ?? "" },
                    ["status"] = new JObject { ["long"] = finita ? "Match Finished" : tempo, ["short"] = finita ? "FT" : "", ["elapsed"] = finita ? "90" : tempo.Replace("'", "") }
                },
                ["league"] = new JObject { ["name"] = Testo(r["League"]), ["round"] = Testo(r["Round"]) },
                ["teams"] = squadre,
                ["goals"] = new JObject { ["home"] = r["HomeGoals"], ["away"] = r["AwayGoals"] },
                ["score"] = new JObject { ["halftime"] = primoTempo, ["fulltime"] = new JObject { ["home"] = r["HomeGoals"], ["away"] = r["AwayGoals"] } },
                ["statistics"] = statistiche,
                ["events"] = eventi,
                ["lineups"] = formazioni
            };
        }
        #endregion

        #region Live
        /// <summary>The day's matches in the live-score form.</summary>
        public Task<string> GetLiveScore(bool init)
        {
            // Matches from the start of today to the start of tomorrow, local days converted to
            // UTC, written in the live form.
            return Leggi("livescore", init, async () => await DocumentoPartite(await Partite(new JObject
            {
                ["Date"] = new JObject { ["$gte"] = Utc(DateTime.Today), ["$lt"] = Utc(DateTime.Today.AddDays(1)) }
            }), true));
        }

        /// <summary>The match's commentary lines as one Cronaca text: "minute[TD]text", joined by "[TR]".</summary>
        public Task<string> GetCommentary(string paese, string matchId, bool init)
        {
            // Commentary rows are ordered by Progr. The League comes from the match row and is
            // empty when the match is missing.
            return Leggi("commentary_" + matchId, init, async () =>
            {
                var partita = (await Partite(new { Id = int.Parse(matchId) }, null, 1)).FirstOrDefault();
                var righe = await Query(Tabella("Commentary", "CM_Commentary"), new { MatchId = int.Parse(matchId) }, 1000, 0, "Progr");
                return Documento(new[] { new XElement("Match", new XElement("Id", matchId), new XElement("League", Testo(partita?["League"]) ?? ""),
                    new XElement("Cronaca", string.Join("[TR]", righe.Select(c => Testo(c["Minuto"]) + "[TD]" + Testo(c["Testo"]))))) });
            });
        }

        /// <summary>Sets each listed player's vote count, and Votato for this device's own vote.</summary>
        public async Task<bool> LeggiVotiDaCloud(string matchId, List<Voto> VotazioneHomeList, List<Voto> VotazioneAwayList)
        {
            // All votes of the match are read at once, then counted per player.
            var righe = await Query(Tabella("VotazionePartita", "CM_Vote"), new { MatchId = matchId });
            foreach (var (lista, campo) in new[] { (VotazioneHomeList, "PlayerHome"), (VotazioneAwayList, "PlayerAway") })
                foreach (var v in lista)
                {
                    // Player names are matched after trimming and lowercasing; a null name on
                    // either side counts as empty.
                    var suoi = righe.Where(r => ((string)r[campo] ?? "").Trim().ToLower() == (v.Giocatore ?? "").Trim().ToLower()).ToList();
                    v.NumeroVoti = suoi.Count;
                    // Votato is true when any of that player's rows carries this device's
                    // InstallationId.
                    v.Votato = suoi.Any(r => (string)r["InstallationId"] == InstallationId);
                }
            return true;
        }

        /// <summary>The device follows another match: stored for the device, and its push channel "match-id".</summary>
        public async Task<bool> SalvaPushAltrePartite(string matchId, string teamHome, string teamAway, bool attiva)
        {
            // One row per device and match: Salva updates it or creates it. The push channel is
            // then added or removed according to attiva.
            await Salva("CM_PushAltrePartite", new { InstallationId, MatchId = matchId }, new { TeamHome = teamHome, TeamAway = teamAway, Attiva = attiva });
            return await CanalePush("match-" + matchId, attiva);
        }

        public Task<bool> PulisciPushCommenti()
        {
            // Removes only the "comments" channel from this device's installation.
            return CanalePush("comments", false);
        }
        #endregion

        #region Giocatori
        public Task<List<GiocatoreEnt>> GetGiocatori(string squadraId, bool init)
        {
            // Squad players ordered by Numero and cached per team id.
            return LeggiLista<GiocatoreEnt>("giocatori_" + squadraId, init, Tabella("RosaSquadra", "CM_Team"), new { IdXmlSoccer = squadraId }, 1000, "Numero");
        }

        public Task<List<GiocatoreEnt>> GetGiocatori(SquadraEnt squadra, bool init)
        {
            return GetGiocatori(squadra.XmlSoccerTeamID, init);
        }

        /// <summary>Sets each player's MediaVoto, the average of the votes stored for the team, and TuoVoto, this device's vote.</summary>
        public async Task<List<GiocatoreEnt>> GetVotiGiocatori(SquadraEnt squadra, List<GiocatoreEnt> rosaSquadraList, bool init, bool forzaLettura)
        {
            // forzaLettura skips the local copy even when init is set. On init with no cached copy
            // the result is null and the roster is left unchanged.
            var voti = await LeggiRighe("voti_" + squadra.XmlSoccerTeamID, init && !forzaLettura, Tabella("VotazioneRosaSquadra", "CM_PlayerVotes"), new { TeamId = squadra.XmlSoccerTeamID });
            if (voti == null) return null;
            foreach (var g in rosaSquadraList)
            {
                var suoi = voti.Where(v => (string)v["PlayerId"] == g.PlayerId).ToList();
                // MediaVoto changes only for players with at least one vote. TuoVoto keeps its
                // earlier value when this device has not voted.
                if (suoi.Count > 0) g.MediaVoto = suoi.Average(v => (double)v["Voto"]);
                g.TuoVoto = (double?)suoi.FirstOrDefault(v => (string)v["InstallationId"] == InstallationId)?["Voto"] ?? g.TuoVoto;
            }
            return rosaSquadraList;
        }

        /// <summary>One vote per device and player: a new vote replaces the device's earlier one.</summary>
        public async Task<bool> InviaVotoGiocatoreSuCloud(SquadraEnt squadra, string playerId, string playerName, double voto)
        {
            // Team, player and device locate the row to update; the player name and vote are
            // written on it.
            await Salva(Tabella("VotazioneRosaSquadra", "CM_PlayerVotes"), new { TeamId = squadra.XmlSoccerTeamID, PlayerId = playerId, InstallationId },
                new { PlayerName = playerName, Voto = voto });
            return true;
        }
        #endregion

        #region Video
        Task<List<Video>> LeggiVideo(string chiave, bool init, JObject where)
        {
            // Videos newest first by DataOra, at most 1000, cached under the caller's key.
            return LeggiLista<Video>(chiave, init, Tabella("VideoSquadra", "CM_VideoSquadra"), where, 1000, "-DataOra");
        }

        /// <summary>Match videos: of the team's matches, or (altreSquadre) of the matches of other teams.</summary>
        public async Task<IList<Video>> GetStoricoVideo(SquadraEnt squadra, bool altreSquadre, bool init)
        {
            var where = new JObject { ["Tipo"] = "partita" };
            // altreSquadre selects matches where neither side is this team. Otherwise the team
            // must be on either side.
            if (altreSquadre)
            {
                where["HomeTeam"] = new JObject { ["$ne"] = squadra.Nome };
                where["AwayTeam"] = new JObject { ["$ne"] = squadra.Nome };
            }
            else
                where["$or"] = new JArray(new JObject { ["HomeTeam"] = squadra.Nome }, new JObject { ["AwayTeam"] = squadra.Nome });
            // The cache key includes the flag's text, "True" or "False", so the two lists are
            // cached apart.
            return await LeggiVideo("videopartite_" + squadra.Nome + "_" + altreSquadre, init, where);
        }

        /// <summary>Match videos of the series (by name), or (altreSerie) of the other series.</summary>
        public async Task<IList<Video>> GetStoricoVideoPerSerie(string serie, bool altreSerie, bool init)
        {
            // altreSerie puts a "$ne" condition on the series; otherwise it matches the series
            // name exactly.
            return await LeggiVideo("videoserie_" + serie + "_" + altreSerie, init,
                new JObject { ["Tipo"] = "partita", ["Serie"] = altreSerie ? new JObject { ["$ne"] = serie } : (JToken)serie });
        }

        /// <summary>The team's videos of a type ("team", "channel").</summary>
        public async Task<IList<Video>> GetVideoSquadra(string nomeSquadra, string type, bool init)
        {
            // Videos of one type and team, cached per team and type.
            return await LeggiVideo("video_" + nomeSquadra + "_" + type, init, new JObject { ["Tipo"] = type, ["Squadra"] = nomeSquadra });
        }
        #endregion
    }
}
