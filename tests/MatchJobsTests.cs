using System.Linq;
using System.Threading.Tasks;
using ElneRen.Common;
using Xunit;

namespace ElneRen.Tests
{
    // Season, history, calendar, live scores, roster and videos, from the menu as the app opens them.
    public class MatchJobsTests
    {
        static string Apri(System.Action menu)
        {
            AppHost.Run(menu);
            return AppHost.Settle();
        }

        [Fact]
        public void SeasonPageShowsTableScorersNextMatchesRoundAndOdds()
        {
            var page = Apri(() => App.MainModel.ProssimePartiteCommand.Execute(""));
            var m = App.StagioneModel;
            Assert.Equal(20, m.ClassificaList.Count);
            Assert.Equal(new[] { "Inter", "Napoli" }, m.ClassificaList.Take(2).Select(c => c.NomeSquadra));
            Assert.True(m.TopScoresList.Count > 1);
            Assert.True(m.NextMatchesList.Count(n => n.MatchId > 0) > 1);
            Assert.True(m.GiornataList.Count > 1);
            Assert.Contains("Fiorentina", page);
            Assert.True(m.Odds.Count > 1);
        }

        [Fact]
        public void HistoryPageShowsAPastSeason()
        {
            Apri(() => App.MainModel.StoricoStagioniCommand.Execute(""));
            var m = App.HistoricalModel;
            AppHost.Run(() => m.AggiornaDatiCommand.Execute("classifica"));
            AppHost.Settle();
            AppHost.Run(() => m.AggiornaDatiCommand.Execute("marcatori"));
            AppHost.Settle();
            Assert.Equal(20, m.ClassificaList.Count);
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
            var partita = m.CalendarioAndataList.First(c => c.Id == "900101");
            AppHost.Run(() => m.DettaglioPartitaCommand.Execute(partita));
            var page = AppHost.Settle();
            var d = App.DettaglioPartitaModel;
            Assert.Equal(2, d.DettaglioPartita.GoalHome);
            Assert.Equal(1, d.DettaglioPartita.GoalAway);
            Assert.True(d.EventiList.Count > 1);
            Assert.Contains("Bologna", page);
        }

        [Fact]
        public void LiveListAndALiveMatchsDetailWithTimelineAndCommentary()
        {
            var page = Apri(() => App.MainModel.LiveScoreCommand.Execute(""));
            var lista = App.LiveScoreListModel;
            Assert.True(lista.ElencoLiveScoreList.Count > 1);
            Assert.Contains("Inter", page);
            lista.PartitaId = "900106";
            AppHost.Run(() => lista.VisualizzaDettaglioLiveScoreCommand.Execute(""));
            AppHost.Settle();
            var d = App.LiveScoreDetailModel;
            Assert.True(d.EventiPartita.Count > 1);
            AppHost.Run(() => d.AbilitaCronacaPartitaCommand.Execute(""));
            AppHost.Settle();
            Assert.True(d.CommentaryList.Count > 1);
        }

        [Fact]
        public void RosterShowsPlayersAndRatingOneShowsTheNewAverage()
        {
            Apri(() => App.MainModel.RosaSquadraCommand.Execute(""));
            var m = App.RosaSquadraModel;
            Assert.True(m.RosaSquadraList.Count > 1);
            var g = m.RosaSquadraList.First();
            AppHost.Run(() => m.DettaglioGiocatoriCommand.Execute(g.Nome));
            AppHost.Settle();
            double voto = m.DettaglioGiocatore.TuoVoto == 5 ? 1 : 5;
            m.DettaglioGiocatore.TuoVoto = voto;
            AppHost.Run(() => m.VotaGiocatoreCommand.Execute(null));
            AppHost.Settle();
            var dopo = m.RosaSquadraList.First(x => x.PlayerId == g.PlayerId);
            Assert.Equal(voto, dopo.TuoVoto);
            var voti = Server.Query("CM_PlayerVotes", new { PlayerId = g.PlayerId }).Select(v => (double)v["Voto"]).ToList();
            Assert.Equal(voti.Average(), dopo.MediaVoto.Value, 3);
        }

        [Fact]
        public void VideoListsShowTeamChannelAndMatchVideos()
        {
            Apri(() => App.MainModel.MostraVideoCommand.Execute(""));
            var m = App.StoricoVideoModel;
            Assert.True(m.VideoSquadraList.Count > 1);
            AppHost.Run(() => m.PartiteSquadraCommand.Execute(""));
            AppHost.Settle();
            Assert.True(m.PartiteSquadraList.Count > 1);
        }
    }
}
