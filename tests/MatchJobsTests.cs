/*
 * Tests open each match page the way the menu does, by running a MainModel command inside
 * AppHost.Run, then read both the view model and the page text that AppHost.Settle returns, and
 * sometimes the server rows through Server.Query. Apri is the one step every test shares,
 * including those of MatchRulesTests. Both classes are IDisposable, so xUnit calls Dispose after
 * every test and each test starts from the team news page. Fixed ids such as 900101 or 900106 name
 * matches in the server's data, and several tests rely on their scores, states and players.
 */
using System.Globalization;
using System.Linq;
using ElneRen.Common;
using ElneRen.Entities;
using Xunit;

namespace ElneRen.Tests
{
    // Season, history, calendar, live scores, roster and videos, opened from the menu as the app opens them.
    public class MatchJobsTests : System.IDisposable
    {
        // back on the team's news, the page the app starts on, for the tests that follow
        public void Dispose() => Apri(() => App.MainModel.NotizieSquadraCommand.Execute(""));

        /// <summary>
        /// Runs the tap on the app's side, then waits until work settles and returns the shown page
        /// as text, which starts with the page heading such as "== Calendario ==" and holds its
        /// labels.
        /// </summary>
        internal static string Apri(System.Action tap)
        {
            AppHost.Run(tap);
            return AppHost.Settle();
        }

        [Fact]
        public void SeasonPageShowsTableScorersNextMatchesRoundAndOdds()
        {
            var page = Apri(() => App.MainModel.ProssimePartiteCommand.Execute(""));
            var m = App.StagioneModel;
            Assert.Equal(20, m.ClassificaList.Count);
            Assert.True(m.TopScoresList.Count > 1);
            // Entries with MatchId 0 or less are not counted as matches.
            Assert.True(m.NextMatchesList.Count(n => n.MatchId > 0) > 1);
            // Napoli - Atalanta is today's and finished: it is no longer a next match.
            Assert.DoesNotContain(m.NextMatchesList, n => n.MatchId == 900108);
            // The round number is a two-digit string, so round six reads "06".
            Assert.Equal("06", m.NumeroGiornata);
            Assert.Equal(4, m.GiornataList.Count);
            Assert.True(m.Odds.Count > 1);
            Assert.Contains("Fiorentina", page);
            Assert.Contains("Snai", page);
        }

        [Fact]
        public void ChampionsLeagueShowsItsOwnGroupsTableAndScorers()
        {
            Apri(() => App.MainModel.MostraCoppeCommand.Execute("championsleague"));
            var m = App.StagioneModel;
            // The table is turned on from the cup page, and only this second Apri returns the
            // table's text.
            var page = Apri(() => m.AbilitaClassifica());
            Assert.Equal("championsleague", m.ClassificaSerie.Key);
            // Groups come in this order, named as the app shows them.
            Assert.Equal(new[] { "Gruppo A", "Gruppo B" }, m.GruppiList.Select(g => g.Nome));
            Assert.Contains("Bayern Monaco", page);
            Assert.Contains(m.TopScoresList, t => t.Name == "Mbappe");
        }

        [Fact]
        public void HistoryPageShowsAPastSeasonsTableAndScorers()
        {
            var page = Apri(() => App.MainModel.StoricoStagioniCommand.Execute(""));
            var m = App.HistoricalModel;
            Assert.Contains("2024/2025", page);
            Assert.Equal(20, m.ClassificaList.Count);
            // The "marcatori" parameter switches the page from the table to the scorers.
            Apri(() => m.AggiornaDatiCommand.Execute("marcatori"));
            Assert.True(m.TopScoresList.Count > 1);
        }

        [Fact]
        public void CalendarShowsTheSeasonAndAFinishedMatchsDetail()
        {
            Apri(() => App.MainModel.CalendarioCommand.Execute(""));
            var m = App.CalendarioModel;
            Assert.True(m.CalendarioAndataList.Count > 1);
            Assert.True(m.CalendarioRitornoList.Count > 1);
            Assert.NotEmpty(m.CalendarioCoppeList);
            Assert.Equal("Sassuolo", m.StatisticheSquadraEnt.NomeSquadra);
            // Match 900101 is in the first-half list and finished, so the detail opens with its
            // 2-1 score.
            var page = Apri(() => m.DettaglioPartitaCommand.Execute(m.CalendarioAndataList.First(c => c.Id == "900101")));
            var d = App.DettaglioPartitaModel.DettaglioPartita;
            Assert.Equal((2, 1), (d.GoalHome, d.GoalAway));
            Assert.True(App.DettaglioPartitaModel.EventiList.Count > 1);
            Assert.Contains("Bologna", page);
            Assert.Contains("2 - 1", page);
            // The formations view lists players of both sides, one from each team checked.
            page = Apri(() => App.DettaglioPartitaModel.AbilitaFormazioniCommand.Execute(null));
            Assert.Contains("Muric", page);
            Assert.Contains("Skorupski", page);
            Apri(() => App.DettaglioPartitaModel.AbilitaBestPlayerCommand.Execute(null));
            // Player names are trimmed before use as keys, since the list may pad them;
            // ToDictionary would throw on a player listed twice.
            var voti = App.DettaglioPartitaModel.VotazioneHomeList.ToDictionary(v => v.Giocatore.Trim(), v => v.NumeroVoti);
            Assert.Equal((2, 1), (voti["Berardi"], voti["Pinamonti"]));
        }

        [Fact]
        public void LiveListFollowsAnotherMatchAndOpensALiveMatchWithTimelineAndCommentary()
        {
            var page = Apri(() => App.MainModel.LiveScoreCommand.Execute(""));
            var lista = App.LiveScoreListModel;
            Assert.True(lista.ElencoLiveScoreList.Count > 1);
            Assert.Contains("Roma", page);

            // The expected state after the toggle is the reverse of the match's current push flag.
            bool seguita = !lista.ElencoLiveScoreList.First(p => p.Id == "900107").NotifichePush;
            Apri(() => lista.PushAltraPartita("900107"));
            // Single fails if the toggle left no row or more than one for this installation and
            // match.
            var riga = Server.Query("CM_PushAltrePartite", new { InstallationId = AppHost.InstallationId, MatchId = "900107" }).Single();
            Assert.Equal(seguita, (bool)riga["Attiva"]);

            // The detail command reads the match from PartitaId, so it is set before the command
            // runs.
            lista.PartitaId = "900106";
            page = Apri(() => lista.VisualizzaDettaglioLiveScoreCommand.Execute(""));
            var d = App.LiveScoreDetailModel;
            Assert.True(d.EventiPartita.Count > 1);
            Assert.Contains("Berardi", page);
            Apri(() => d.AbilitaCronacaPartitaCommand.Execute(""));
            Assert.True(d.CommentaryList.Count > 1);
            // Commentary runs newest first: the live minute "67'" on top, a first-half entry at
            // the bottom.
            Assert.Equal(("67'", "1T"), (d.CommentaryList.First().Minuto, d.CommentaryList.Last().Minuto));
        }

        // The dashboard's live card opens the combined live page: score, the day's list, the comments, a new comment.
        [Fact]
        public void CombinedLivePageShowsTheScoreTheDaysListAndTakesAComment()
        {
            var (home, newsAtStart) = (Global.OtherOptionsEnt.HomePage, Impostazioni.VisualizzaNotizieAvvio);
            // Both settings are changed on the app's side so the home page opens with the
            // dashboard rather than the news.
            AppHost.Run(() => { Global.OtherOptionsEnt.HomePage = true; Impostazioni.VisualizzaNotizieAvvio = false; });
            Apri(() => App.MainModel.HomePageCommand.Execute(""));
            var m = App.LiveScoreModel;
            // The live card for match 900107 opens the combined page, which shows each side with
            // its goals.
            Assert.Contains("Juventus: 0 Roma: 1", Apri(() => App.HomePageModel.DettaglioLiveCommand.Execute("900107")));
            var page = Apri(() => m.AbilitaAllLivesCommand.Execute(""));
            // Every match of the day's list must appear by its away team on the page.
            Assert.All(m.ElencoLiveScoreList, p => Assert.Contains(p.SquadraAway, page));
            Apri(() => m.AbilitaCommentiCommand.Execute(""));
            Assert.Equal(Server.Query("CM_Comments", new { MatchId = "900107", TipoCommento = "match" }).Count, m.CommentiList.Count);
            // The tick count makes the text unique, so the later server check finds only this
            // run's comment.
            string testo = "Ripresa tutta da giocare " + System.DateTime.Now.Ticks;
            Apri(() => m.AggiungiCommentoCommand.Execute(null));
            // The text is set and the comment confirmed in one run, after the editor was opened by
            // the previous step.
            page = Apri(() => { m.TestoCommento = testo; m.ConfermaCommentoCommand.Execute(null); });
            // Settings go back before the last assertions, so a failing check there still leaves
            // them as found.
            AppHost.Run(() => { Global.OtherOptionsEnt.HomePage = home; Impostazioni.VisualizzaNotizieAvvio = newsAtStart; });
            Assert.Contains(testo, page);
            Assert.Single(Server.Query("CM_Comments", new { MatchId = "900107", TestoCommento = testo }));
        }

        [Fact]
        public void RosterShowsPlayersAndRatingOneShowsTheNewAverage()
        {
            Apri(() => App.MainModel.RosaSquadraCommand.Execute(""));
            var m = App.RosaSquadraModel;
            Assert.True(m.RosaSquadraList.Count > 1);
            var g = m.RosaSquadraList.First();
            Apri(() => m.DettaglioGiocatoriCommand.Execute(g.Nome));
            // Picks a vote different from the stored one: 1 if it was 5, else 5, so voting always
            // changes something.
            double voto = m.DettaglioGiocatore.TuoVoto == 5 ? 1 : 5;
            m.DettaglioGiocatore.TuoVoto = voto;
            Apri(() => m.VotaGiocatoreCommand.Execute(null));
            // Popping back returns the roster's page text, refreshed with the new vote.
            var page = Apri(() => m.View.Navigation.PopAsync());
            var voti = Server.Query("CM_PlayerVotes", new { PlayerId = g.PlayerId }).Select(v => (double)v["Voto"]).ToList();
            var dopo = m.RosaSquadraList.First(x => x.PlayerId == g.PlayerId);
            Assert.Equal(voto, dopo.TuoVoto);
            // The average of all server votes for the player must match MediaVoto to three
            // decimals; with votes 5 and 6 that is 5.5.
            Assert.Equal(voti.Average(), dopo.MediaVoto.Value, 3);
            // Each roster row shows name, role and average on separate lines, the average with one
            // decimal and an Italian comma, so 5.5 reads "5,5".
            Assert.Contains(g.Nome + "\n" + g.Ruolo + "\n" + voti.Average().ToString("0.0", new CultureInfo("it-IT")), page);
        }

        [Fact]
        public void VideoListsShowTheTeamsChannelAndMatchVideos()
        {
            Apri(() => App.MainModel.MostraVideoCommand.Execute(""));
            var m = App.StoricoVideoModel;
            Assert.True(m.VideoSquadraList.Count > 1);
            Apri(() => m.AltriVideoCommand.Execute(""));
            Assert.True(m.AltriVideoList.Count > 1);
            Apri(() => m.PartiteSquadraCommand.Execute(""));
            Assert.True(m.PartiteSquadraList.Count > 1);
            // the first match plays its first clip from the web stand-in, with both clips listed
            var page = Apri(() => m.MostraPartiteCommand.Execute(m.PartiteSquadraList.First()));
            // The clips are listed in this order by their Base.
            Assert.Equal(new[] { "Sintesi", "Gol" }, App.DettaglioVideoModel.VideoList.Select(v => v.Base));
            Assert.Contains(m.PartiteSquadraList.First().Title + ": la sintesi", page);
            // Loading of the video page must be over when the page settles.
            Assert.False(App.DettaglioVideoModel.BusyRunning);
            // Back to the video lists before asking for the other matches.
            Apri(() => m.View.Navigation.PopAsync());
            Apri(() => m.AltrePartiteCommand.Execute(""));
            Assert.True(m.AltrePartiteList.Count > 1);
        }
    }

    // The rules the match pages rest on: state and minute, goals and cards, table order, odds per match.
    public class MatchRulesTests : System.IDisposable
    {
        /// <summary>
        /// Same return to the team news as in MatchJobsTests, after every test.
        /// </summary>
        public void Dispose() => MatchJobsTests.Apri(() => App.MainModel.NotizieSquadraCommand.Execute(""));

        [Fact]
        public void LiveMatchesTakeTheirStateMinuteAndScoreFromTheFeed()
        {
            MatchJobsTests.Apri(() => App.MainModel.LiveScoreCommand.Execute(""));
            var lista = App.LiveScoreListModel.ElencoLiveScoreList.ToDictionary(p => p.Id);
            // Match 900106 heads the live list.
            Assert.Equal("900106", App.LiveScoreListModel.ElencoLiveScoreList.First().Id);
            // A match in play keeps its minute as it comes, "67'", also as the shown text; the
            // score is 1-1.
            Assert.Equal(("67'", "67'", 1, 1), (lista["900106"].Minuto, lista["900106"].MinutoTradotto, lista["900106"].GoalHome, lista["900106"].GoalAway));
            // Half time, full time and not started each show a word instead of a minute.
            Assert.Equal(("Intervallo", 0, 1), (lista["900107"].MinutoTradotto, lista["900107"].GoalHome, lista["900107"].GoalAway));
            Assert.Equal(("Finale", 2, 0), (lista["900108"].MinutoTradotto, lista["900108"].GoalHome, lista["900108"].GoalAway));
            Assert.Equal("Non iniziata", lista["900109"].MinutoTradotto);
        }

        [Fact]
        public void GoalsCardsAndSubstitutionsBecomeTheTimelineOfEachSide()
        {
            MatchJobsTests.Apri(() => App.MainModel.LiveScoreCommand.Execute(""));
            App.LiveScoreListModel.PartitaId = "900106";
            MatchJobsTests.Apri(() => App.LiveScoreListModel.VisualizzaDettaglioLiveScoreCommand.Execute(""));
            // Only entries with a minute of zero or more are kept for the side timelines.
            var eventi = App.LiveScoreDetailModel.EventiPartita.Where(e => e.MinutoInt >= 0).ToList();
            // Di joins, for one event type and in list order, the minute, the trimmed player and
            // the side letter, "A" home and "B" away.
            string Di(int tipo) => string.Join(",", eventi.Where(e => e.Tipo == tipo).Select(e => e.Minuto + e.Giocatore.Trim() + e.AwayHome));
            // Newest first: Lautaro's 51' goal comes before Berardi's 23'.
            Assert.Equal("51'LautaroB,23'BerardiA", Di((int)TipoEvento.Goal));
            Assert.Equal("40'MaticA,33'BarellaB", Di((int)TipoEvento.CartelliniGiallo));
            // The whole kept timeline is sorted by minute, descending.
            Assert.Equal(eventi.Select(e => e.MinutoInt).OrderByDescending(x => x), eventi.Select(e => e.MinutoInt));

            // a finished match's detail, from the calendar
            MatchJobsTests.Apri(() => App.MainModel.CalendarioCommand.Execute(""));
            MatchJobsTests.Apri(() => App.CalendarioModel.DettaglioPartitaCommand.Execute(App.CalendarioModel.CalendarioAndataList.First(c => c.Id == "900101")));
            var d = App.DettaglioPartitaModel;
            // Yellow cards are 1 home and 2 away, first-half goals 1-0.
            Assert.Equal((1, 2, 1, 0), (d.DettaglioPartita.YellowCardHome, d.DettaglioPartita.YellowCardAway, d.DettaglioPartita.GoalPTHome, d.DettaglioPartita.GoalPTAway));
            // In a finished match the home side is marked "H" and the minute has no apostrophe.
            Assert.Equal(new[] { "71Pinamonti", "23Berardi" }, d.EventiList.Where(e => e.Tipo == (int)TipoEvento.Goal && e.AwayHome == "H").Select(e => e.Minuto + e.Giocatore));
            // The two away yellows in the events agree with YellowCardAway above.
            Assert.Equal(2, d.EventiList.Count(e => e.Tipo == (int)TipoEvento.CartelliniGiallo && e.AwayHome == "A"));
        }

        [Fact]
        public void OnlyAFinishedMatchOfTheCalendarOpensItsDetail()
        {
            MatchJobsTests.Apri(() => App.MainModel.CalendarioCommand.Execute(""));
            var m = App.CalendarioModel;
            // Match 900106 is in play, not finished, so the command leaves the calendar page
            // shown.
            var page = MatchJobsTests.Apri(() => m.DettaglioPartitaCommand.Execute(m.CalendarioRitornoList.First(c => c.Id == "900106")));
            Assert.StartsWith("== Calendario ==", page);
            // Match 900102 is finished and opens its detail.
            page = MatchJobsTests.Apri(() => m.DettaglioPartitaCommand.Execute(m.CalendarioAndataList.First(c => c.Id == "900102")));
            Assert.StartsWith("== Dettaglio partita ==", page);
            Assert.Contains("Torino", page);
        }

        [Fact]
        public void TablesRankByPointsThenGoalDifferenceAndTiesShareThePlace()
        {
            MatchJobsTests.Apri(() => App.MainModel.ClassificaCommand.Execute(""));
            var t = App.StagioneModel.ClassificaList;
            // Inter and Napoli tie and both take place 1; Milan, third in the list, is 3, not 2.
            Assert.Equal(new[] { "Inter 1", "Napoli 1", "Milan 3" }, t.Take(3).Select(c => c.NomeSquadra + " " + c.Posizione));
            for (int i = 1; i < t.Count; i++)
            {
                // Points and goal difference are strings, so they are parsed; each row must have
                // fewer points than the one above, or as many with no better goal difference.
                int p0 = int.Parse(t[i - 1].Punti), p1 = int.Parse(t[i].Punti);
                Assert.True(p0 > p1 || p0 == p1 && int.Parse(t[i - 1].DiffReti) >= int.Parse(t[i].DiffReti), t[i].NomeSquadra);
            }
            // The "statistiche" parameter opens the calendar on the team's statistics, whose place
            // must equal the table's.
            MatchJobsTests.Apri(() => App.MainModel.CalendarioCommand.Execute("statistiche"));
            Assert.Equal(t.First(c => c.NomeSquadra == "Sassuolo").Posizione, App.CalendarioModel.StatisticheSquadraEnt.Posizione);
        }

        [Fact]
        public void EachNextMatchShowsItsOwnOddsFromTheFirstBookmaker()
        {
            MatchJobsTests.Apri(() => App.MainModel.ProssimePartiteCommand.Execute(""));
            var m = App.StagioneModel;
            // Odds are keyed by match id, only for these four matches.
            Assert.Equal(new[] { 900109, 900110, 900111, 900112 }, m.Odds.Keys.OrderBy(k => k));
            var n = m.NextMatchesList.Where(x => x.MatchId > 0).ToDictionary(x => x.MatchId);
            // Odds keep the Italian decimal comma as text.
            Assert.Equal(("Snai", "1,95", "3,4", "3,9"), (n[900110].Bookmaker, n[900110].HomeOdds, n[900110].DrawOdds, n[900110].AwayOdds));
            Assert.Equal("2,45", n[900111].HomeOdds);
            // Match 900113 has no odds, so its home odds are empty or null.
            Assert.True(string.IsNullOrEmpty(n[900113].HomeOdds));
        }
    }
}
