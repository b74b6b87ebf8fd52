/*
 * Tests go through the app's own commands inside AppHost.Run and read the page text that
 * AppHost.Settle returns. News opens the team's news from one source and is the usual way back to
 * the start state. Tests that change settings shared by later tests, such as the source choice,
 * the grouping, the other-team source or the login, put them back in a finally. Comments written
 * from a page are checked on the server through Server.Query.
 */
using System.Linq;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

namespace ElneRen.Tests
{
    // News from the team's RSS feeds and from Twitter, the news detail, the choice of sources, the video lists and
    // goal videos from YouTube, and login with Google: from the app's start, on the web stand-ins of stubs/server/web.
    public class NewsJobsTests
    {
        /// <summary>
        /// The first Settle lets work left by the previous test finish before the command runs; the
        /// source is passed as the command's parameter.
        /// </summary>
        static string News(string fonte = "")
        {
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.NotizieSquadraCommand.Execute(fonte));
            return AppHost.Settle();
        }

        [Fact]
        public void TheNewsPageListsTheItemsOfEachFeedOfTheTeam()
        {
            // Each feed is read by its source's mode (syndication, rss), newest first, its HTML cleaned.
            var page = News("Sassuolo News");
            Assert.Contains("Sassuolo, vittoria convincente al Mapei Stadium", page);
            var sindacato = App.NotizieModel.NotizieList;
            Assert.All(sindacato, n => Assert.Equal("Sassuolo News", n.Fonte));
            // Sassuolo News gives four items, ordered by publication time, newest first.
            Assert.Equal(4, sindacato.Count);
            Assert.Equal(sindacato.OrderByDescending(n => n.DateTimePubblicazione), sindacato);
            Assert.Equal("http://127.0.0.1:1338/news/sassuolonews/101", sindacato[0].Link);
            Assert.Equal("http://127.0.0.1:1338/img/news-green.png", sindacato[0].ImageLink);
            // Syndication items keep a date text with its offset, unlike the rss date checked
            // further down.
            Assert.EndsWith("+00:00", sindacato[0].DataPubblicazione);
            Assert.Equal("I neroverdi vincono 2-0 davanti al proprio pubblico.", sindacato[0].Descrizione);
            // Tags are removed with no space put in, so two sentences run together after the full
            // stop.
            Assert.Equal("Due recuperi importanti per il tecnico.Out ancora un difensore.", sindacato[1].Descrizione);
            Assert.Equal("La società valuta diversi profili – nessuna trattativa chiusa.", sindacato[2].Descrizione);
            Assert.Equal("Quinta vittoria di fila per la Primavera neroverde.", sindacato[3].Descrizione);

            // Switches the same page to another source without going back to the menu.
            AppHost.Run(() => App.NotizieModel.VisualizzaNotizieCommand.Execute("Calcio News Sassuolo"));
            page = AppHost.Settle();
            Assert.Contains("Serie A, i risultati della giornata: bene il Sassuolo", page);
            // An item about Torino must not appear among this team's news.
            Assert.DoesNotContain("Torino, rinnovo in arrivo per il capitano", page);
            var rss = App.NotizieModel.NotizieList;
            Assert.All(rss, n => Assert.Equal("Calcio News Sassuolo", n.Fonte));
            // Only these two items remain, in this order.
            Assert.Equal(new[] { "http://127.0.0.1:1338/news/calcionews/201", "http://127.0.0.1:1338/news/calcionews/202" }, rss.Select(n => n.Link));
            Assert.Equal("http://127.0.0.1:1338/img/news-blue.png", rss[0].ImageLink);
            Assert.StartsWith("Sun, 13 Dec 2026 19:05:00", rss[0].DataPubblicazione);
            Assert.Equal("Tutti i risultati e la classifica aggiornata.", rss[0].Descrizione);
            // Heading tags go without a space between; "è" becomes "é" as the cleaning writes it.
            Assert.Equal("Numeri da recordIl reparto offensivo é tra i più prolifici.", rss[1].Descrizione);
        }

        [Fact]
        public void ANewsItemOpensItsDetailWithItsCommentsAndSourceInfo()
        {
            News("Sassuolo News");
            var notizia = App.NotizieModel.NotizieList.First();
            AppHost.Run(() => App.NotizieModel.ApriDettaglioNotiziaCommand.Execute(notizia));
            var page = AppHost.Settle();
            // The detail page on top of the stack is kept to reach its toolbar after other pages
            // open and close.
            var dettaglio = (Views.DettaglioNotiziaPage)App.NotizieModel.View.Navigation.NavigationStack.Last();
            // The detail holds the very item that was tapped, not a copy.
            Assert.Same(notizia, App.NotizieModel.DettaglioNotiziaEnt);
            Assert.Contains("Sassuolo, vittoria convincente al Mapei Stadium", page);
            Assert.Equal("http://127.0.0.1:1338/news/sassuolonews/101", App.NotizieModel.DettaglioNotiziaLink);
            Assert.Equal("https://sassuolonews.example", notizia.ContactSite);

            // The toolbar item is found by its localized text and activated as a tap would.
            AppHost.Run(() => ((IMenuItemController)dettaglio.ToolbarItems.Single(t => t.Text == AppResources.infonotizia)).Activate());
            page = AppHost.Settle();
            Assert.Equal(notizia.Titolo, App.InfoNotiziaModel.NotiziaEnt.Titolo);
            Assert.Contains("https://sassuolonews.example", page);
            Assert.Contains("info@sassuolonews.example", page);
            // The info page is closed by tapping its close button.
            AppHost.Tap(App.NotizieModel.View.Navigation.NavigationStack.Last(), AppResources.chiudi);

            AppHost.Run(() => ((IMenuItemController)dettaglio.ToolbarItems.Single(t => t.Text == AppResources.commenti)).Activate());
            AppHost.Settle();
            var c = App.CommentiViewModel;
            Assert.Contains(c.CommentiList, x => x.TestoCommento == "Grande vittoria, meritata!");
            // A random six-character suffix makes the comment unique for the server check.
            var testo = "Dal dettaglio " + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            AppHost.Run(() => { c.AggiungiCommentoCommand.Execute(null); c.TestoCommento = testo; c.ConfermaCommentoCommand.Execute(null); });
            AppHost.Settle();
            // A news comment is stored with its source as FonteId and the first 40 characters of
            // its title as DataId.
            Assert.NotEmpty(Server.Query("CM_Comments", new { FonteId = "Sassuolo News", DataId = notizia.Titolo.Substring(0, 40), TestoCommento = testo }));
            AppHost.Run(() => App.NotizieModel.View.Navigation.PopAsync());
            AppHost.Settle();

            // Info opens again after the comments page was popped, proving the toolbar still
            // works.
            AppHost.Run(() => ((IMenuItemController)dettaglio.ToolbarItems.Single(t => t.Text == AppResources.infonotizia)).Activate());
            Assert.Contains("info@sassuolonews.example", AppHost.Settle());
            // Two pops: the info page, then the detail, back to the list.
            AppHost.Run(() => App.NotizieModel.View.Navigation.PopAsync());
            AppHost.Run(() => App.NotizieModel.View.Navigation.PopAsync());
        }

        [Fact]
        public void ChoosingTheSourcesGroupsTheFeedsAndSetsTheirNotifications()
        {
            News("Sassuolo News");
            AppHost.Run(() => App.NotizieModel.ScegliNotizieCommand.Execute(null));
            AppHost.Settle();
            var scelte = App.SceltaNotizieModel;
            Assert.Contains(scelte.SceltaNotizieList, s => s.Descrizione == "Calcio News Sassuolo");
            var calcio = scelte.SceltaNotizieList.First(s => s.Descrizione == "Calcio News Sassuolo");
            // The current state is kept so the finally can put it back.
            bool push = calcio.Selezionato;
            try
            {
                AppHost.Run(() =>
                {
                    calcio.Selezionato = !push;
                    // SceltaNotizia applies the toggled choice, and it shows at once as the
                    // source's PushNotification flag.
                    scelte.SceltaNotizia(calcio);
                    // Grouping makes the news list mix the chosen sources, checked after popping
                    // back.
                    scelte.NotizieRaggruppate = true;
                });
                Assert.Equal(!push, App.NotizieModel.FontiList.First(f => f.Key == "Calcio News Sassuolo").PushNotification);
                AppHost.Run(() => App.NotizieModel.View.Navigation.PopAsync());
                AppHost.Settle();
                var fonti = App.NotizieModel.NotizieList.Select(n => n.Fonte).Distinct().ToList();
                Assert.Contains("Sassuolo News", fonti);
                Assert.Contains("Calcio News Sassuolo", fonti);
            }
            finally
            {
                AppHost.Run(() =>
                {
                    // Choice and grouping go back to how they were for the tests that follow.
                    calcio.Selezionato = push;
                    scelte.SceltaNotizia(calcio);
                    scelte.NotizieRaggruppate = false;
                });
            }
        }

        [Fact]
        public void TheTwitterModeListsTheTweetsOfTheTeamsSources()
        {
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.NotizieTwitterSquadraCommand.Execute(""));
            var page = AppHost.Settle();
            Assert.Contains("Buongiorno tifosi neroverdi! Oggi allenamento a porte aperte.", page);
            var tweets = App.NotizieModel.NotizieList;
            // Tweets and feed items share one list: the oldest is a tweet, the newest a news item.
            Assert.Equal("https://twitter.com/SassuoloNews/status/1860000000000000103", tweets.Last().Link);
            Assert.Equal("http://127.0.0.1:1338/news/sassuolonews/101", tweets.First().Link);
            // The list is ordered newest first.
            Assert.True(tweets.First().DateTimePubblicazione > tweets.Last().DateTimePubblicazione);
            // Back to news mode for the tests that follow.
            AppHost.Run(() => App.MainModel.NotizieSquadraCommand.Execute(""));
            AppHost.Settle();
        }

        [Fact]
        public void AnotherTeamsNewsPageListsItsOwnItemsOrTheDownloadError()
        {
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.AltreSquadreCommand.Execute(""));
            AppHost.Settle();
            try
            {
                // Bologna is picked by name from the list of other teams.
                var bologna = App.ListOfTeamModel.SquadreList.First(s => s.Nome == "Bologna");
                AppHost.Run(() => App.ListOfTeamModel.VisualizzaNotizieSquadraCommand.Execute(bologna));
                var page = AppHost.Settle();
                // The page now uses Bologna's own source.
                Assert.Equal("Bologna News", App.NotizieModel.FonteAttuale);
                Assert.Contains("Bologna, settimana di lavoro in vista del turno infrasettimanale", page);
                // No Sassuolo item may leak into Bologna's page.
                Assert.DoesNotContain("Il Sassuolo e il record di gol dei suoi attaccanti", page);
                // A team whose feed has no items for it: the page says the download failed.
                AppHost.Run(() => App.MainModel.AltreSquadreCommand.Execute(""));
                AppHost.Settle();
                AppHost.Run(() => App.ListOfTeamModel.VisualizzaNotizieSquadraCommand.Execute(App.ListOfTeamModel.SquadreList.First(s => s.Nome == "Atalanta")));
                page = AppHost.Settle();
                // With no items the list is empty and the page shows the download error text.
                Assert.Empty(App.NotizieModel.NotizieList);
                Assert.Contains(AppResources.dwnloaderror, page);
            }
            finally
            {
                // Back to the team's own news (a change of mode navigates again).
                AppHost.Run(() => App.MainModel.NotizieTwitterSquadraCommand.Execute(""));
                // Then the usual Sassuolo source, as the other tests expect.
                News("Sassuolo News");
            }
        }

        [Fact]
        public void TheTeamsVideoListComesFromYouTube()
        {
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.MostraVideoCommand.Execute(""));
            var page = AppHost.Settle();
            // "Calcio Sassuolo" in the last week, newest first, from the stand-in's videos (the cloud is read first:
            // the seed must hold no "team" rows in CM_VideoSquadra).
            Assert.Equal(new[] { "ssl00000001", "ssl00000002", "sra00000001", "ssl00000003" },
                App.StoricoVideoModel.VideoSquadraList.Select(v => v.Url));
            Assert.Contains("Calcio Sassuolo: gli highlights della vittoria", page);

            // Opens the second video of the list.
            AppHost.Run(() => App.StoricoVideoModel.MostraVideoCommand.Execute(App.StoricoVideoModel.VideoSquadraList[1]));
            page = AppHost.Settle();
            // The video page is on top of the stack and has finished loading.
            Assert.IsType<Views.DettaglioVideoPage>(App.StoricoVideoModel.View.Navigation.NavigationStack.Last());
            Assert.Contains("Sassuolo, conferenza stampa del tecnico", page);
            Assert.False(App.DettaglioVideoModel.BusyRunning);
            // Pops the video page so the next test starts from the list.
            AppHost.Run(() => App.StoricoVideoModel.View.Navigation.PopAsync());
        }

        [Fact]
        public void TheLiveMatchsGoalsGetTheirVideosFromYouTube()
        {
            AppHost.Settle();
            // Opens match 900106 straight into its live detail, as the task for that match does.
            AppHost.Run(() => App.MainModel.LiveScore_task("900106"));
            AppHost.Settle();
            AppHost.Run(() => App.LiveScoreDetailModel.AbilitaLiveMatchCommand.Execute(null));
            // The timer command is run at once rather than awaited, and the longer settle gives
            // the video lookups time to finish.
            AppHost.Run(() => App.LiveScoreDetailModel.UpdateLiveScoreTimerCommand.Execute(null));
            AppHost.Settle(3000);
            // ToDictionary assumes one goal per player; names are trimmed because the list may pad
            // them.
            var gol = App.LiveScoreDetailModel.EventiPartita.Where(e => e.Tipo == (int)TipoEvento.Goal).ToDictionary(e => e.Giocatore.Trim());
            // Berardi's goal has two videos whose order is not fixed, hence the sort; Lautaro's
            // has one.
            Assert.Equal(new[] { "gol00000001", "gol00000002" }, gol["Berardi"].VideoIds.OrderBy(v => v));
            Assert.Equal(new[] { "gol00000003" }, gol["Lautaro"].VideoIds);
            Assert.EndsWith("/img/video.png", gol["Lautaro"].ThumbnailGoal);
        }

        [Fact]
        public void LoginWithGoogleShowsTheUsersNameAndDisconnectEndsIt()
        {
            AppHost.Settle();
            var impostazioni = App.ImpostazioniModel;
            try
            {
                AppHost.Run(() => impostazioni.AuthenticateCommand.Execute(null));
                AppHost.Settle();
                Assert.Equal("Mario Rossi", impostazioni.UserName);
                Assert.True(impostazioni.GoogleLogin);
                Assert.False(impostazioni.UserNameEnabled);
                // The Google user id is stored in the settings.
                Assert.Equal("108000000000000000001", CrossSettings.Current.GetValueOrDefault("userid", ""));
                // The name is kept where the next start reads it.
                Assert.Equal("Mario Rossi", CrossSettings.Current.GetValueOrDefault("UserName", ""));
                AppHost.Run(() => impostazioni.DisconnettiCommand.Execute(null));
                AppHost.Settle();
                Assert.False(impostazioni.GoogleLogin);
                Assert.True(impostazioni.UserNameEnabled);
                // The "x" default shows the key is stored as empty, not missing.
                Assert.Equal("", CrossSettings.Current.GetValueOrDefault("userid", "x"));
                // The true default shows googlelogin is stored as false, not missing.
                Assert.False(CrossSettings.Current.GetValueOrDefault("googlelogin", true));
            }
            finally
            {
                // The device's own name again, as the user would type it back.
                AppHost.Run(() => { Impostazioni.UserName = AppHost.UserName; impostazioni.DisconnettiCommand.Execute(null); });
                // The stored name is written too, since the next start reads it from the settings.
                CrossSettings.Current.AddOrUpdateValue("UserName", AppHost.UserName);
                AppHost.Settle();
            }
        }
    }
}
