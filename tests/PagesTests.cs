/*
 * Drives the running app through AppHost, one tap at a time. Each test runs a menu or view-model
 * command on the app's side, lets the screen settle and reads it back as text. It then checks the
 * page type on top of the detail navigation stack and that the text carries the model's rows in
 * their rendered format. Open fails a test when the tap adds any crash entry to DeviceLog. Every
 * test shares the static App models and settings, so each one puts back what it changes, and
 * Dispose returns to the news screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Views;
using Stubs.Android;
using Xamarin.Forms;
using Xunit;

namespace ElneRen.Tests
{
    // The pages as the app opens them (menu commands, App.<X>Page, the view models' own pushes):
    // each is built from its XAML with the app resources and shows its model's data; and the jobs of the home dashboard, the other teams and the web views.
    public class PagesTests : IDisposable
    {
        // Each test leaves the app on the team's news, the screen it starts on.
        public void Dispose()
        {
            // xUnit builds a fresh instance for each test and disposes it afterwards, so this
            // reset runs after every test, including failed ones. Settling here means the next
            // test starts from a quiet screen and a stable crash count.
            AppHost.Run(() => App.MainModel.NotizieSquadraCommand.Execute(""));
            AppHost.Settle();
        }

        /// <summary>
        /// The last page of the flyout's detail stack is the screen on top. The cast throws if the
        /// main view is not a FlyoutPage. Pages pushed onto the dashboard's own stack do not show
        /// up here, so the home test reads HomePageModel.View instead.
        /// </summary>
        static Page Shown => OnMain(() => ((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail.Navigation.NavigationStack.Last());

        /// <summary>
        /// f is called inside the lambda given to AppHost.Run, so it runs where Run runs its work.
        /// Task.FromResult turns its value into the task whose result Run hands back.
        /// </summary>
        static T OnMain<T>(Func<T> f) => AppHost.Run(() => Task.FromResult(f()));

        // Taps, lets the screen settle and gives it as text; a page whose XAML or resources fail crashes the tap.
        static string Open(Action tap)
        {
            // Counting first and then skipping that many entries means crashes left by earlier
            // tests cannot fail this tap, and any crash this tap adds always does.
            var crashes = DeviceLog.Entries("crash").Count;
            AppHost.Run(tap);
            var text = AppHost.Settle();
            Assert.Empty(DeviceLog.Entries("crash").Skip(crashes));
            return text;
        }

        [Fact]
        public void ShellAndNewsPagesShowTheirData()
        {
            // The open flyout renders as a "[menu]" line followed by one entry per line, indented
            // by two spaces. The trailing newline in the check makes each entry match a whole line
            // rather than the start of a longer one. The menu is closed again before the
            // assertions so later taps in this test find it hidden.
            var menu = Open(() => App.MainModel.IsMasterVisible = true);
            AppHost.Run(() => App.MainModel.IsMasterVisible = false);
            Assert.Contains("[menu]", menu);
            foreach (var entry in new[] { "Notizie", "Live", "Stagione", "Rosa", "Post", "Altre squadre", "Impostazioni", "Sito ufficiale" })
                Assert.Contains("  " + entry + Environment.NewLine, menu);

            Open(() => App.MainModel.NotizieSquadraCommand.Execute(""));
            // The comment key is built from this row. Id is the publication time in ticks as a
            // string, and DataId is the title cut to 40 characters: a 55-character title keeps its
            // first 40, and a 30-character one is kept whole.
            var first = App.NotizieModel.NotizieList[0];
            // The comment button of a news row (NotiziePage.BtnCommenti_Clicked) opens its comments.
            var comments = Open(() => App.MainModel.CommentiCommand.Execute(new CommentiEventArgs
            {
                Tipo = "news", Fonte = first.Fonte, Id = first.DateTimePubblicazione.Ticks.ToString(),
                DataId = first.Titolo.Length > 40 ? first.Titolo.Substring(0, 40) : first.Titolo
            }));
            Assert.IsType<CommentiPage>(Shown);
            Assert.NotEmpty(App.CommentiViewModel.CommentiList);
            // Each comment renders as "- user | text | short date"; only the first 20 of the list
            // are checked against the text.
            Assert.All(App.CommentiViewModel.CommentiList.Take(20), c => Assert.Contains("- " + c.User + " | " + c.TestoCommento + " | " + c.DataOraShort, comments));

            // With a null argument the command opens the source chooser, where each source renders
            // as "- description |".
            var sources = Open(() => App.NotizieModel.ScegliNotizieCommand.Execute(null));
            Assert.IsType<SceltaNotiziePage>(Shown);
            Assert.All(App.SceltaNotizieModel.SceltaNotizieList, s => Assert.Contains("- " + s.Descrizione + " |", sources));
        }

        [Fact]
        public void MatchSeasonAndTeamPagesShowTheirData()
        {
            var live = Open(() => App.MainModel.LiveScoreCommand.Execute(""));
            Assert.IsType<LiveScoreListPage>(Shown);
            Assert.NotEmpty(App.LiveScoreListModel.ElencoLiveScoreList);
            // Each match card shows the home team with the away team on the next line.
            Assert.All(App.LiveScoreListModel.ElencoLiveScoreList, m => Assert.Contains(m.SquadraHome + Environment.NewLine + m.SquadraAway, live));

            var match = App.LiveScoreListModel.ElencoLiveScoreList[0];
            // The command gets only an empty string, so the chosen match is passed through
            // PartitaId, set first inside the same Run.
            var liveDetail = Open(() => { App.LiveScoreListModel.PartitaId = match.Id; App.LiveScoreListModel.VisualizzaDettaglioLiveScoreCommand.Execute(""); });
            Assert.IsType<LiveScoreDetailPage>(Shown);
            Assert.Contains(App.LiveScoreDetailModel.DettaglioPartitaLive.Stadio, liveDetail);
            Assert.Contains(match.SquadraAway, liveDetail);

            var table = Open(() => App.MainModel.ClassificaCommand.Execute(""));
            Assert.IsType<StagionePage>(Shown);
            // Table rows render as "- team | points |", and the scorers' rows below as "| name |
            // team | goals".
            Assert.All(App.StagioneModel.ClassificaList, r => Assert.Contains("- " + r.NomeSquadra + " | " + r.Punti + " |", table));
            var scorers = Open(() => App.MainModel.MarcatoriCommand.Execute(""));
            Assert.All(App.StagioneModel.TopScoresList, r => Assert.Contains("| " + r.Name + " | " + r.TeamName + " | " + r.Goals, scorers));
            // The round view is switched on by calling the model method directly rather than
            // through a command.
            var round = Open(() => App.StagioneModel.AbilitaGiornata());
            Assert.All(App.StagioneModel.GiornataList, r => Assert.Contains("- " + r.SquadraHome + " | " + r.SquadraAway + " |", round));
            // The toolbar's series filter opens the series chooser over the next matches; a second tap closes it.
            var series = Open(() => App.StagioneModel.SceltaSerieCommand.Execute(null));
            // The chooser's text was already captured; the second execution closes it again.
            AppHost.Run(() => App.StagioneModel.SceltaSerieCommand.Execute(null));
            Assert.NotEmpty(App.StagioneModel.SerieList);
            Assert.All(App.StagioneModel.SerieList, r => Assert.Contains("- " + r.Descrizione, series));

            var calendar = Open(() => App.MainModel.CalendarioCommand.Execute(""));
            Assert.IsType<CalendarioPage>(Shown);
            // A result containing ":" marks a match already played, for example "2:1". First
            // throws if the first-leg list has none.
            var played = App.CalendarioModel.CalendarioAndataList.First(c => c.Risultato != null && c.Risultato.Contains(":"));
            Assert.Contains(played.SquadraHome + Environment.NewLine + played.SquadraAway + Environment.NewLine + played.Risultato, calendar);

            Open(() => App.MainModel.RosaSquadraCommand.Execute(""));
            var player = App.RosaSquadraModel.RosaSquadraList[0];
            // The detail command takes the player's name, not the roster entry.
            var playerPage = Open(() => App.RosaSquadraModel.DettaglioGiocatoriCommand.Execute(player.Nome));
            Assert.IsType<DettaglioGiocatorePage>(Shown);
            Assert.Contains(player.Nome + Environment.NewLine, playerPage);
            Assert.Contains(player.Nazione, playerPage);
        }

        [Fact]
        public void PostsProfileSettingsAndWelcomePagesShowTheirData()
        {
            var posts = Open(() => App.MainModel.PostCommand.Execute(""));
            Assert.IsType<ListOfPostPage>(Shown);
            Assert.All(App.PostViewModel.PostList, p => Assert.Contains(p.UserName + " | " + p.DataOraInsShort, posts));
            var post = App.PostViewModel.PostList.Last();
            // The thread is opened by the post's PostId; the list's last post is the one checked.
            var thread = Open(() => App.PostViewModel.DettaglioPostCommand.Execute(post.PostId));
            Assert.IsType<DetailOfPostPage>(Shown);
            Assert.Contains(post.Text, thread);

            var profile = Open(() => App.MainModel.ProfiloUserCommand.Execute(null));
            Assert.IsType<ProfilePage>(Shown);
            // The profile greets the user with their name directly followed by " Hai".
            Assert.Contains(AppHost.UserName + " Hai", profile);

            var settings = Open(() => App.MainModel.ImpostazioniCommand.Execute(""));
            Assert.IsType<ImpostazioniPage>(Shown);
            // Each switch renders as its label line followed by "[on]" or "[off]", matching the
            // stored setting.
            Assert.Contains("Notifiche push" + Environment.NewLine + (Impostazioni.PushNotification ? "[on]" : "[off]"), settings);
            Assert.Contains("Mostra notizie all'avvio" + Environment.NewLine + (Impostazioni.VisualizzaNotizieAvvio ? "[on]" : "[off]"), settings);

            // The welcome page is pushed straight onto the detail stack, and it is popped again at
            // the end so Dispose resets from the usual stack.
            var welcome = Open(() => ((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail.Navigation.PushAsync(App.WelcomePage));
            Assert.IsType<WelcomePage>(Shown);
            Assert.Contains(App.WelcomePageModel.Intro_1, welcome);
            var welcomePage = Shown;
            // The "Avanti" button is looked up inside the nested grids of the page's first Grid,
            // on the app's side; First throws if no button has that text.
            var next = OnMain(() => AppHost.Find<Grid>(welcomePage).Children.OfType<Grid>().SelectMany(g => g.Children).OfType<Button>().First(b => b.Text == "Avanti"));
            // SendClicked raises the button's click as a tap would; the next screen must show the
            // user's name.
            Assert.Contains(AppHost.UserName, Open(() => ((IButtonController)next).SendClicked()));
            AppHost.Run(() => ((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail.Navigation.PopAsync());
        }

        // With the home option on and news not at start, the menu's home entry opens the dashboard of every section.
        [Fact]
        public void HomeDashboardShowsEverySection()
        {
            // Both settings are saved here and put back in finally, so later tests see the
            // original values even when an assertion fails.
            var (home, newsAtStart) = (Global.OtherOptionsEnt.HomePage, Impostazioni.VisualizzaNotizieAvvio);
            try
            {
                AppHost.Run(() => { Global.OtherOptionsEnt.HomePage = true; Impostazioni.VisualizzaNotizieAvvio = false; });
                // Opening news first gives the home command the same starting screen in every run.
                Open(() => App.MainModel.NotizieSquadraCommand.Execute(""));
                var dashboard = Open(() => App.MainModel.HomePageCommand.Execute(""));
                Assert.IsType<MainPage>(Shown);
                Assert.True(App.MainModel.HomePageMenuIsVisible);
                Assert.Contains(App.NotizieModel.NotizieList[0].Titolo, dashboard);
                Assert.Contains(App.LiveScoreModel.ElencoLiveScoreList[0].SquadraHome, dashboard);
                Assert.Contains(App.PostViewModel.PostList[0].Text, dashboard);
                foreach (var section in new[] { "Tutte le notizie", "Tutti i live", "Tutta la classifica", "Tutto il calendario", "Tutti i post" })
                    Assert.Contains(section, dashboard);
                // A live card opens that match on the combined live page (LiveScorePage, reached only from here).
                var other = App.LiveScoreModel.ElencoLiveScoreList.First(m => m.SquadraHome != Global.SquadraPreferita.Nome && m.SquadraAway != Global.SquadraPreferita.Nome);
                var live = Open(() => App.HomePageModel.DettaglioLiveCommand.Execute(other.Id));
                // The dashboard pushes onto its own navigation stack, so this reads
                // HomePageModel.View's stack, not Shown.
                Assert.IsType<LiveScorePage>(OnMain(() => App.HomePageModel.View.Navigation.NavigationStack.Last()));
                Assert.Contains(other.SquadraHome + Environment.NewLine + other.Risultato, live);
                Assert.Contains(other.Stadio, live);
                // A section opened from the dashboard goes onto the dashboard's own stack.
                Open(() => App.MainModel.RosaSquadraCommand.Execute(""));
                // The roster page landing on the dashboard's stack shows that sections opened from
                // here stay inside it.
                Assert.IsType<RosaSquadraPage>(OnMain(() => App.HomePageModel.View.Navigation.NavigationStack.Last()));
            }
            finally
            {
                AppHost.Run(() => { Global.OtherOptionsEnt.HomePage = home; Impostazioni.VisualizzaNotizieAvvio = newsAtStart; });
                Open(() => App.MainModel.NotizieSquadraCommand.Execute(""));
                // The news page opened after the dashboard shows a download error until it is refreshed (see report).
                Open(() => App.NotizieModel.AggiornaNotizieFonteCommand.Execute(null));
            }
        }

        // The other teams of the league, and a team's calendar and roster from its row (its news: NewsJobsTests).
        [Fact]
        public void OtherTeamsOpenTheirCalendarAndRoster()
        {
            // The league list leaves out the favourite team, and each row shows a team's name with
            // a "Notizie" line under it.
            var teams = Open(() => App.MainModel.AltreSquadreCommand.Execute(""));
            Assert.IsType<ListOfTeamPage>(Shown);
            var league = App.ListOfTeamModel.SquadreList;
            Assert.DoesNotContain(league, s => s.Nome == Global.SquadraPreferita.Nome);
            Assert.All(league, s => Assert.Contains(s.Nome + Environment.NewLine + "Notizie", teams));
            // First throws if the named team is not in the league list.
            var other = league.First(s => s.Nome == "Inter");

            // The team's commands take the team entry itself, and the roster model then holds that
            // team in SquadraDaVisualizzare.
            Open(() => App.ListOfTeamModel.VisualizzaRosaSquadraCommand.Execute(other));
            Assert.IsType<RosaSquadraPage>(Shown);
            Assert.Equal("Inter", App.RosaSquadraModel.SquadraDaVisualizzare.Nome);
            Assert.DoesNotContain(App.RosaSquadraModel.RosaSquadraList, g => g.Nome == "Berardi");

            var calendar = Open(() => App.ListOfTeamModel.VisualizzaCalendarioCommand.Execute(other));
            Assert.IsType<CalendarioPage>(Shown);
            // Every first-leg fixture on the opened calendar must include the chosen team, home or
            // away.
            Assert.All(App.CalendarioModel.CalendarioAndataList, c => Assert.True(c.SquadraHome == "Inter" || c.SquadraAway == "Inter"));
        }

        // The news article and the menu's official site load in the page's web view, and their busy state ends.
        [Fact]
        public void TheArticleAndTheOfficialSiteLoadTheirPages()
        {
            // Passing a source name to the news command loads that source's list, whose first
            // article is then opened.
            Open(() => App.MainModel.NotizieSquadraCommand.Execute("Sassuolo News"));
            var article = Open(() => App.NotizieModel.ApriDettaglioNotiziaCommand.Execute(App.NotizieModel.NotizieList.First()));
            Assert.Contains("Partita dominata dal primo minuto", article);
            // BusyRunning false after the settle shows the load finished rather than stopping
            // halfway.
            Assert.False(App.NotizieModel.BusyRunning);

            // News is opened again so the official site is reached from the menu's usual starting
            // screen.
            Open(() => App.MainModel.NotizieSquadraCommand.Execute(""));
            var site = Open(() => App.MainModel.SitoUfficialeCommand.Execute(""));
            Assert.IsType<SitoUfficialePage>(Shown);
            Assert.Contains("Sassuolo - Sito ufficiale", site);
            Assert.Contains("Sassuolo, vittoria convincente al Mapei Stadium", site);
            Assert.False(App.SitoUfficialeModel.BusyRunning);
        }
    }
}
