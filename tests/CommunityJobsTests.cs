/*
 * Drives the app's community features as a user would and checks the result twice: in the view
 * models and pages, and in the rows on the local Parse Server. Each action is run on the app's
 * main thread through AppHost.Run and followed by AppHost.Settle, so reads happen only after the
 * screen has gone quiet. All tests share one running app and one server whose rows pile up across
 * runs. For that reason counts are taken before and after each action, and texts are made unique.
 * Dispose puts the app back on the team's news page after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using Newtonsoft.Json.Linq;
using Stubs.Android;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ElneRen.Tests
{
    // Posts, comments, likes, polls, notifications, profile events and the welcome post, as the app reaches them.
    public class CommunityJobsTests : IDisposable
    {
        /// <summary>
        /// The installation id of another seeded user. Tests count the notifications addressed to
        /// it before and after an action.
        /// </summary>
        const string Marco = "5a55a0e1-0000-4000-8000-000000000002";

        /// <summary>Each test leaves the phone on the team's news, where the app starts, for the tests that follow.</summary>
        public void Dispose() => Apri(() => App.MainModel.NotizieSquadraCommand.Execute(""));

        /// <summary>
        /// The helpers below all open a page this way: run the menu command on the main thread,
        /// then wait for the screen to settle and return the visible page as text.
        /// </summary>
        static string Apri(Action menu)
        {
            // Running the command alone is not enough, because its loading goes on after it
            // returns. Settle lets that work finish before the caller reads any model.
            AppHost.Run(menu);
            return AppHost.Settle();
        }

        /// <summary>
        /// Appends six hex characters of a new Guid, for example "Bel commento 3f9a1c". A server
        /// query by text then finds only the row from this run, even though earlier runs left rows
        /// with the same words.
        /// </summary>
        static string Nuovo(string testo) => testo + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>The messages of the alerts the app shows while work runs, each answered on the phone with its accept button.</summary>
        static List<string> Avvisi(Action work)
        {
            // Counts the log entries first, so that only the alerts this work raises are returned.
            int prima = DeviceLog.Entries("alert").Count;
            AppHost.Run(work);
            // Repeats settle-then-accept while AnswerAlert reports true. An alert that appears
            // only after an earlier one is answered is therefore answered as well.
            do AppHost.Settle(); while (AppHost.Run(() => System.Threading.Tasks.Task.FromResult(AppLauncher.AnswerAlert(true))));
            // The log entries start with "alert: ". The next ": " after that prefix ends the
            // title, so "alert: Titolo: Messaggio" yields "Messaggio".
            return DeviceLog.Entries("alert").Skip(prima).Select(a => a.Substring(a.IndexOf(": ", "alert: ".Length) + 2)).ToList();
        }

        /// <summary>The comments of the live match 900106, opened from the live-score list.</summary>
        static ElneRen.ViewModel.LiveScoreDetailModel CommentiPartitaLive()
        {
            // Starts from the live-score list, where the detail command is reached.
            Apri(() => App.MainModel.LiveScoreCommand.Execute(""));
            // Chooses match 900106 before the detail command runs.
            App.LiveScoreListModel.PartitaId = "900106";
            AppHost.Run(() => App.LiveScoreListModel.VisualizzaDettaglioLiveScoreCommand.Execute(""));
            AppHost.Settle();
            var d = App.LiveScoreDetailModel;
            // Opens the comment entry of the detail page. Callers then set TestoCommento and
            // confirm, or ask for a reply.
            AppHost.Run(() => d.AggiungiCommentoCommand.Execute(null));
            AppHost.Settle();
            return d;
        }

        /// <summary>The team's news page, and the seeded item on it that has likes and comments.</summary>
        static NotiziaEnt Notizia()
        {
            // Every test that needs the news item goes through this page, so each one starts from
            // the same screen.
            Apri(() => App.MainModel.NotizieSquadraCommand.Execute(""));
            // First throws if the seeded item is missing from the list, which fails the test at
            // this point.
            return App.NotizieModel.NotizieList.First(x => x.Titolo.StartsWith("Sassuolo, vittoria convincente"));
        }

        /// <summary>A row another user's app leaves on the server (here written with the master key).</summary>
        static string Inserisci(string className, object row) => (string)Server.Send(HttpMethod.Post, className, row)["objectId"];

        /// <summary>How many rows match, however many runs have added.</summary>
        static int Conta(string className, object where) =>
            (int)Server.Send(HttpMethod.Get, $"{className}?count=1&limit=0&where={Uri.EscapeDataString(JObject.FromObject(where).ToString())}")["count"];

        /// <summary>The events the profile page lists, in its order, from the rows it built.</summary>
        static List<UserEvent> Eventi()
        {
            // Several elements of one row share the row's bound event, because in Xamarin.Forms
            // children inherit the BindingContext. The Contains check keeps only the first of
            // them.
            var eventi = new List<UserEvent>();
            void Visita(Element e)
            {
                if (e.BindingContext is UserEvent u && !eventi.Contains(u)) eventi.Add(u);
                // The walk goes depth-first through the logical children. Events are therefore
                // added in the order the page lays out its rows.
                foreach (var figlio in ((IElementController)e).LogicalChildren) Visita(figlio);
            }
            Visita(App.ProfileModel.ProfilePage);
            return eventi;
        }

        /// <summary>
        /// Null stands for the phone's own profile in these tests. A ProfiloEnt with another
        /// installation id opens that user's profile.
        /// </summary>
        static List<UserEvent> Profilo(ProfiloEnt profilo)
        {
            // Goes through the news page first, so the profile command always runs from the same
            // page.
            Notizia();
            Apri(() => App.MainModel.ProfiloUserCommand.Execute(profilo));
            return Eventi();
        }

        /// <summary>
        /// Only the filters that are passed are added to the where clause, and a missing one
        /// matches any value. For example, Notifiche(Marco, "post", null, "1") counts Marco's post
        /// notifications with Data1 "1", whatever their TipoEvento.
        /// </summary>
        static int Notifiche(string destinatario, string categoria, string tipo = null, string data1 = null, string data2 = null)
        {
            var dove = new JObject { ["Destinatario"] = destinatario, ["Category"] = categoria };
            if (tipo != null) dove["TipoEvento"] = tipo;
            if (data1 != null) dove["Data1"] = data1;
            if (data2 != null) dove["Data2"] = data2;
            return Conta("CM_Notifiche", dove);
        }

        [Fact]
        public void PostsBoardListThreadNewPostWithImageReplyAndReport()
        {
            var page = Apri(() => App.MainModel.PostCommand.Execute(""));
            var m = App.PostViewModel;
            // The board must list posts newest first, so the numeric ids must already be in
            // descending order.
            var ids = m.PostList.Select(p => int.Parse(p.PostId)).ToList();
            Assert.Equal(ids.OrderByDescending(i => i), ids);
            Assert.InRange(ids.Count, 3, 10);
            // The board shows only opening posts. Replies appear only inside a thread.
            Assert.DoesNotContain(m.PostList, p => p.IsReply);
            Assert.Contains(m.PostList[0].Text, page);

            // Opens the thread of post 1. Its first entry is the opening post, followed by at
            // least two replies.
            AppHost.Run(() => m.DettaglioPostCommand.Execute("1"));
            AppHost.Settle();
            Assert.True(m.SinglePostList.Count >= 3);
            Assert.False(m.SinglePostList[0].IsReply);

            // Counts Marco's notifications for post 1 before the reply is sent.
            Func<int> notifiche = () => Notifiche(Marco, "post", null, "1");
            int prima = notifiche();
            AppHost.Run(() => m.ReplicaPostCommand.Execute(null));
            var risposta = Nuovo("Risposta di prova");
            AppHost.Run(() => { m.NewPostItem.Text = risposta; m.ConfermaPostCommand.Execute(null); });
            AppHost.Settle();
            // The reply must be stored under the thread's PostId with IsReply set.
            Assert.NotEmpty(Server.Query("CM_Post", new { PostId = "1", Text = risposta, IsReply = true }));
            // Exactly one new notification follows the reply.
            Assert.Equal(prima + 1, notifiche());

            Apri(() => App.MainModel.PostCommand.Execute(""));
            AppHost.Run(() => m.NuovoPostCommand.Execute(null));
            AppHost.Run(() => m.AllegaImmaginePostCommand.Execute(null));
            // Hands this image file to the picker that the attach command opened. The Settle that
            // follows lets the attachment reach NewPostItem.
            AppLauncher.PickImage(Path.Combine(Repo.Root, "stubs", "server", "web", "data", "img", "news-red.png"));
            AppHost.Settle();
            Assert.Single(m.NewPostItem.Allegati);
            var testo = Nuovo("Nuovo post");
            AppHost.Run(() => { m.NewPostItem.Text = testo; m.ConfermaPostCommand.Execute(null); });
            AppHost.Settle();
            var primo = m.PostList.First();
            Assert.Equal(testo, primo.Text);
            // A new post takes an id above every id listed before, which is why it comes first on
            // the board.
            Assert.True(int.Parse(primo.PostId) > ids.Max());
            // Once the post is saved, the attachment has a link that starts with "http".
            Assert.StartsWith("http", primo.Allegati.Single().ImmagineLink);

            // Choosing the post to report is a plain property set. Only the report command itself
            // runs on the main thread.
            m.PostAttuale = primo;
            AppHost.Run(() => m.SegnalaPostCommand.Execute(null));
            AppHost.Settle();
            // Reporting shows up on the server as the Warning flag on the post's row.
            Assert.True((bool)Server.Query("CM_Post", new { objectId = primo.ObjectId })[0]["Warning"]);
        }

        [Fact]
        public void CommentsOnANewsItemAndOnALiveMatch()
        {
            var notizia = Notizia();
            // Comments on a news item are keyed by its source and the first 40 characters of its
            // title.
            Apri(() => App.MainModel.CommentiCommand.Execute(new CommentiEventArgs { Tipo = "news", Fonte = notizia.Fonte, DataId = notizia.Titolo.Substring(0, 40) }));
            var c = App.CommentiViewModel;
            int prima = c.CommentiList.Count;
            Assert.Contains(c.CommentiList, x => x.TestoCommento == "Grande vittoria, meritata!");
            int aMarco = Notifiche(Marco, "news");
            var testo = Nuovo("Bel commento");
            AppHost.Run(() => c.AggiungiCommentoCommand.Execute(null));
            AppHost.Run(() => { c.TestoCommento = testo; c.ConfermaCommentoCommand.Execute(null); });
            AppHost.Settle();
            // A new comment is shown at the top of the list.
            Assert.Equal(testo, c.CommentiList[0].TestoCommento);
            // The comment just written is reported as it stands in the list.
            c.CommentoAttuale = c.CommentiList[0];
            AppHost.Run(() => c.SegnalaCommentoCommand.Execute(null));
            AppHost.Settle();
            // Single holds because the text is unique to this run.
            var scritto = Server.Query("CM_Comments", new { TestoCommento = testo }).Single();
            Assert.True((bool)scritto["Segnalato"]);
            // Besides flagging the comment, reporting adds exactly one report row that points to
            // the comment's objectId.
            Assert.Single(Server.Query("CM_Segnalazioni", new { Tipo = "commento", Ref_ObjectId = (string)scritto["objectId"] }));
            // Reloading from the server must give one more comment than before, with the new one
            // on top. This proves the server kept it, not just the list.
            AppHost.Run(() => c.VisualizzaCommentiCommand.Execute(null));
            AppHost.Settle();
            Assert.Equal(prima + 1, c.CommentiList.Count);
            Assert.Equal(testo, c.CommentiList[0].TestoCommento);
            Assert.Equal(aMarco + 1, Notifiche(Marco, "news"));

            var d = CommentiPartitaLive();
            Assert.Contains(d.CommentiList, x => x.TestoCommento == "Che gol! Forza neroverdi!");
            testo = Nuovo("Forza ragazzi");
            AppHost.Run(() => { d.TestoCommento = testo; d.ConfermaCommentoCommand.Execute(null); });
            AppHost.Settle();
            Assert.Equal(testo, d.CommentiList[0].TestoCommento);
            Assert.NotEmpty(Server.Query("CM_Comments", new { TipoCommento = "match", MatchId = "900106", TestoCommento = testo }));
        }

        [Fact]
        public void LikeOnANewsItemCountsAndASecondTapTakesItBack()
        {
            var notizia = Notizia();
            var n = App.NotizieModel;
            // The server keeps like rows by publication time in UTC. The filter writes that time
            // as a Parse Date with milliseconds and a trailing Z.
            var data = notizia.DateTimePubblicazione.ToUniversalTime();
            // When the item has no like row yet, the server count reads as 0.
            Func<int> cuori = () => (int?)Server.Query("CM_LikeNotizie", new { notizia.Fonte, Data = new { __type = "Date", iso = data.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") } }).SingleOrDefault()?["NumCuore"] ?? 0;
            // Refreshes the app's likes for this source first, so that its count can be compared
            // with the server's.
            AppHost.Run(() => n.AggiornaLikeNotizie(notizia.Fonte));
            int prima = n.LikeEntNotizie.SingleOrDefault(l => l.Data == data)?.NumCuore ?? 0;
            Assert.Equal(cuori(), prima);
            // The tag names the kind of like, the time and the source, separated by semicolons.
            var tag = "cuore;" + data + ";" + notizia.Fonte;
            // The first tap adds one heart. The same tap run a second time takes it back, and the
            // count returns to the starting value.
            AppHost.Run(() => n.AggiungiLikeCommand.Execute(tag));
            AppHost.Settle();
            Assert.Equal(prima + 1, cuori());
            AppHost.Run(() => n.AggiungiLikeCommand.Execute(tag));
            AppHost.Settle();
            Assert.Equal(prima, cuori());
        }

        /// <summary>
        /// The vote counts of one poll, one entry per answer, in the order of RisposteList.
        /// </summary>
        static int[] Voti(string id) =>
            Server.Query("CM_Sondaggi", new { Id = id })[0]["RisposteList"].Select(r => (int)r["NumeroVoti"]).ToArray();

        /// <summary>Opens a poll of the polls page, picks an answer and sends the vote; gives the poll as the detail page shows it.</summary>
        static SondaggioEnt Vota(string id, int risposta)
        {
            var s = App.SondaggiModel;
            // Opens the poll from the list, picks the answer on the detail page, then sends the
            // vote.
            AppHost.Run(() => s.ParticipaSondaggioCommand.Execute(s.SondaggiList.First(x => x.Id == id)));
            AppHost.Settle();
            var d = App.DettaglioSondaggiModel;
            AppHost.Run(() => d.SettaRisposta(d.SondaggioEnt.RisposteList[risposta]));
            AppHost.Run(() => d.InviaVotoCommand.Execute(null));
            AppHost.Settle();
            return d.SondaggioEnt;
        }

        [Fact]
        public void PollsListFiltersClosedPollsAndAVoteShowsTheNewCounts()
        {
            Apri(() => App.MainModel.SondaggiCommand.Execute(""));
            var s = App.SondaggiModel;
            Assert.Equal(new[] { "1", "2", "3" }, s.SondaggiList.Select(x => x.Id).OrderBy(x => x));
            Assert.True(s.SondaggiList.Single(x => x.Id == "3").SondaggioChiuso);
            // Hiding closed polls removes poll 3 from the list. The flag is turned off again, so
            // later tests see all three polls.
            AppHost.Run(() => s.NoSondaggiChiusi = true);
            AppHost.Settle();
            Assert.Equal(new[] { "1", "2" }, s.SondaggiList.Select(x => x.Id).OrderBy(x => x));
            AppHost.Run(() => s.NoSondaggiChiusi = false);
            AppHost.Settle();

            var prima = Voti("2");
            var sondaggio = Vota("2", 1);
            var dopo = Voti("2");
            // Only the chosen answer gains a vote. The detail page and the list both show the
            // server's new count.
            Assert.Equal(prima[1] + 1, dopo[1]);
            Assert.Equal(prima[0], dopo[0]);
            Assert.Equal(dopo[1], sondaggio.RisposteList[1].NumeroVoti);
            // The detail page records the text of the answer just chosen as the phone's vote.
            Assert.Equal("A metà classifica", sondaggio.TuoVoto);
            Assert.Equal(dopo[1], s.SondaggiList.Single(x => x.Id == "2").RisposteList[1].NumeroVoti);
        }

        [Fact]
        public void ChangingAVoteMovesOneVoteAndTheSameAnswerCannotBeSentAgain()
        {
            Apri(() => App.MainModel.SondaggiCommand.Execute(""));
            var prima = Voti("1");
            // Votes for answer 0 and then for answer 2. Only answer 2 may end one higher than
            // before, so the second vote must move the first one instead of adding to it.
            Vota("1", 0);
            var sondaggio = Vota("1", 2);
            var dopo = Voti("1");
            Assert.Equal(new[] { prima[0], prima[1], prima[2] + 1 }, dopo);
            Assert.Equal(dopo, sondaggio.RisposteList.Select(r => r.NumeroVoti));
            // The phone's vote row now holds index 2.
            Assert.Equal(2, (int)Server.Query("CM_VotiSondaggi", new { IdSondaggio = "1", InstallationId = AppHost.InstallationId })[0]["IndexRisposta"]);
            AppHost.Run(() => App.DettaglioSondaggiModel.SettaRisposta(sondaggio.RisposteList[2]));
            // With the stored answer picked again, the send command is disabled.
            Assert.False(App.DettaglioSondaggiModel.InviaVotoCommand.CanExecute(null));
        }

        [Fact]
        public void NotificationsListOpensAReplyToAPostAndDeletesIt()
        {
            // A reply notification from another user, dated now. Being the newest, it must be
            // first in the list.
            var id = Inserisci("CM_Notifiche", new
            {
                Destinatario = AppHost.InstallationId, Category = "post", TipoEvento = "reply", Data1 = "2", Data2 = "", OriginalUser = "MarcoBianchi",
                Avatar = "avatar.png", DataOraEvento = new { __type = "Date", iso = DateTime.UtcNow.ToString("o") }, Visualizzata = false, Aperta = false, IsEnabled = true
            });
            Notizia();
            AppHost.Run(() => App.NotizieModel.ApriElencoNotificheCommand.Execute(null));
            AppHost.Settle();
            var nm = App.NotificheModel;
            // The list shows every notification of this phone that is enabled on the server.
            Assert.Equal(Conta("CM_Notifiche", new { Destinatario = AppHost.InstallationId, IsEnabled = true }), nm.NotificheList.Count);
            // The seeded reply in a match thread is described with its own resource text.
            Assert.Contains(nm.NotificheList, x => x.Category == "match" && x.Data2 == "900106" && x.Descrizione1 == AppResources.replicacommentopartita);
            var nuova = nm.NotificheList[0];
            Assert.Equal(id, nuova.ObjectId);
            Assert.Equal(AppResources.replicatoaltuopost, nuova.Descrizione1);

            // Opening the notification opens thread 2 on the board and marks the notification as
            // read on the server.
            AppHost.Run(() => nm.VisualizzaNotificaCommand.Execute(nuova));
            AppHost.Settle();
            Assert.Equal("2", App.PostViewModel.SinglePostList[0].PostId);
            Assert.True((bool)Server.Query("CM_Notifiche", new { objectId = id })[0]["Visualizzata"]);

            int prima = nm.NotificheList.Count;
            // Deleting removes the notification from the list. On the server the row stays, but
            // IsEnabled becomes false.
            AppHost.Run(() => nm.EliminaNotificaCommand.Execute(nuova));
            AppHost.Settle();
            Assert.Equal(prima - 1, nm.NotificheList.Count);
            Assert.DoesNotContain(nm.NotificheList, x => x.ObjectId == id);
            Assert.False((bool)Server.Query("CM_Notifiche", new { objectId = id })[0]["IsEnabled"]);

            // With no unread one left, the read ones stay listed and the empty message stays hidden.
            var nonLette = nm.NotificheList.Where(x => !x.Visualizzata).ToList();
            // The unread notifications are deleted here and re-enabled in the finally block. Later
            // runs therefore still find them, even if an assertion fails.
            try
            {
                foreach (var n in nonLette)
                {
                    AppHost.Run(() => nm.EliminaNotificaCommand.Execute(n));
                    AppHost.Settle();
                }
                Assert.NotEmpty(nm.NotificheList);
                Assert.False(nm.NessunaNotificaIsVisible);
            }
            finally
            {
                foreach (var n in nonLette) Server.Send(HttpMethod.Put, "CM_Notifiche/" + n.ObjectId, new { IsEnabled = true });
            }
        }

        [Fact]
        public void ProfileEventsCanBeHiddenAndDeleted()
        {
            var eventi = Profilo(null);
            // The profile loads ten events per page.
            Assert.Equal(10, eventi.Count);
            var nascosto = eventi[1];
            // The event's "..." opens its options over the list, which dims until they close.
            var opzioni = AppHost.Find<ElneRen.UserControl.CustomLabel>(App.ProfileModel.ProfilePage, l => l.Text == "..." && l.Tag == nascosto);
            AppHost.Run(() => ((TapGestureRecognizer)opzioni.GestureRecognizers[0]).SendTapped(opzioni));
            AppHost.Settle();
            Assert.Same(nascosto, App.ProfileModel.EventoAttuale);
            Assert.True(App.ProfileModel.OpzioniEventoIsVisible);
            Assert.True(App.ProfileModel.ElencoEventiOpacity < 1);
            // Making the event private saves the new visibility to the server and closes the
            // options, which brings the list back to full opacity.
            AppHost.Run(() => App.ProfileModel.CambiaVisibilitaEventoCommand.Execute("private"));
            AppHost.Settle();
            Assert.Equal("private", (string)Server.Query("CM_EventiUser", new { objectId = nascosto.ObjectId })[0]["Visibilita"]);
            Assert.False(App.ProfileModel.OpzioniEventoIsVisible);
            Assert.Equal(1, App.ProfileModel.ElencoEventiOpacity);

            var eliminato = eventi[0];
            App.ProfileModel.EventoAttuale = eliminato;
            // Deleting asks for confirmation. Avvisi accepts it and returns the texts of the
            // alerts, which must include the confirmation question.
            var avvisi = Avvisi(() => App.ProfileModel.EliminaEventoCommand.Execute(null));
            Assert.Contains(AppResources.richiestaeliminaevento, avvisi);
            Assert.False((bool)Server.Query("CM_EventiUser", new { objectId = eliminato.ObjectId })[0]["IsEnabled"]);
            // After a refresh, the deleted event is gone and the hidden event is still listed,
            // marked private.
            AppHost.Run(() => App.ProfileModel.AggiornaDatiCommand.Execute(null));
            AppHost.Settle();
            Assert.DoesNotContain(Eventi(), e => e.ObjectId == eliminato.ObjectId);
            Assert.Contains(Eventi(), e => e.ObjectId == nascosto.ObjectId && e.Visibilita == "private");
        }

        [Fact]
        public void ProfileEventsComeTenAPageAndAnotherUserSeesOnlyThePublicOnes()
        {
            int totale = Conta("CM_EventiUser", new { InstallationId = AppHost.InstallationId, IsEnabled = true });
            var eventi = Profilo(null);
            Assert.Equal(10, eventi.Count);
            // Neighbouring events must never go forward in time, so the page is ordered newest
            // first.
            Assert.True(eventi.Zip(eventi.Skip(1), (a, b) => a.DataOraEvento >= b.DataOraEvento).All(x => x));
            Assert.True(App.ProfileModel.CaricaAltriEventiIsVisible);
            AppHost.Run(() => App.ProfileModel.CaricaAltriEventiCommand.Execute(null));
            AppHost.Settle();
            // The second page brings the total to at most 20. The load-more button stays only when
            // the total is 20 or more.
            Assert.Equal(Math.Min(20, totale), Eventi().Count);
            Assert.Equal(totale >= 20, App.ProfileModel.CaricaAltriEventiIsVisible);

            // Another user's profile, seen from this phone, must list exactly one event: that
            // user's public text post.
            var marco = Profilo(new ProfiloEnt { InstallationId = Marco, UserName = "MarcoBianchi" });
            Assert.Equal("newpublictextpost", marco.Single().TipoEvento);
        }

        [Fact]
        public void BlockedWordsAndEmptyTextAreRefusedWithTheirAlertAndNothingIsSaved()
        {
            Apri(() => App.MainModel.PostCommand.Execute(""));
            var m = App.PostViewModel;
            AppHost.Run(() => m.NuovoPostCommand.Execute(null));
            AppHost.Settle();
            var bloccato = Nuovo("Sei un INSULTO");
            // Text with a blocked word and empty text each raise exactly one alert, with the
            // matching message.
            Assert.Equal(new[] { AppResources.testobloccato }, Avvisi(() => { m.NewPostItem.Text = bloccato; m.ConfermaPostCommand.Execute(null); }));
            Assert.Equal(new[] { AppResources.testovuoto }, Avvisi(() => { m.NewPostItem.Text = ""; m.ConfermaPostCommand.Execute(null); }));
            // Nothing is saved for the refused text.
            Assert.Empty(Server.Query("CM_Post", new { Text = bloccato }));

            var notizia = Notizia();
            Apri(() => App.MainModel.CommentiCommand.Execute(new CommentiEventArgs { Tipo = "news", Fonte = notizia.Fonte, DataId = notizia.Titolo.Substring(0, 40) }));
            var c = App.CommentiViewModel;
            int prima = c.CommentiList.Count;
            bloccato = Nuovo("che parolaccia");
            AppHost.Run(() => c.AggiungiCommentoCommand.Execute(null));
            Assert.Equal(new[] { AppResources.testobloccato }, Avvisi(() => { c.TestoCommento = bloccato; c.ConfermaCommentoCommand.Execute(null); }));
            // A refused comment adds nothing to the list and nothing to the server.
            Assert.Equal(prima, c.CommentiList.Count);
            Assert.Empty(Server.Query("CM_Comments", new { TestoCommento = bloccato }));
        }

        [Fact]
        public void FirstRunWelcomeWizardEndsWithItsWelcomePost()
        {
            // Waits for the screen to go quiet before the run count is read.
            AppHost.Settle();
            int esecuzioni = Global.NumeroEsecuzioni;
            try
            {
                // A run count of 1 makes AppStart show the welcome wizard as on a first run. The
                // finally block restores the real count for the tests that follow.
                Apri(() => { Global.NumeroEsecuzioni = 1; App.MainModel.AppStart(true); });
                var w = App.WelcomePageModel;
                Assert.True(w.Pagina1IsVisible);
                // Three taps on the forward button go from page 1 to page 4, the welcome post.
                AppHost.Tap(w.View, AppResources.avanti);
                AppHost.Tap(w.View, AppResources.avanti);
                AppHost.Tap(w.View, AppResources.avanti);
                Assert.True(w.Pagina4IsVisible);
                // The suggested post contains the user's name.
                Assert.Contains(AppHost.UserName, w.WelcomePost);
                var testo = Nuovo(w.WelcomePost);
                w.WelcomePost = testo;
                // Closing the wizard publishes the post and shows its end screen.
                AppHost.Tap(w.View, AppResources.chiudi);
                Assert.True(w.FineIntroIsVisible);
            }
            finally { Global.NumeroEsecuzioni = esecuzioni; }
            // The query uses the unique text, so it finds only this run's welcome post, stored as
            // an opening post marked FromWelcome.
            var post = Server.Query("CM_Post", new { Text = App.WelcomePageModel.WelcomePost });
            Assert.True((bool)post.Single()["FromWelcome"]);
            Assert.False((bool)post.Single()["IsReply"]);
        }

        [Fact]
        public void TermsOfUseShowOnTheBoardUntilAccepted()
        {
            Apri(() => App.MainModel.PostCommand.Execute(""));
            var m = App.PostViewModel;
            Assert.True(m.TermsOfUseIsVisible);
            Assert.False(m.TermsOfUseAccepted);
            var termini = AppHost.Find<ElneRen.UserControl.TermsOfUseView>(m.View);
            var link = termini.FindByName<Label>("terminiECondizioniLink");
            // Tapping the link opens the terms page, and the device log records it as an activity.
            AppHost.Run(() => ((TapGestureRecognizer)link.GestureRecognizers[0]).SendTapped(link));
            AppHost.Settle();
            Assert.Contains("TermsOfUse.html", DeviceLog.Last("activity"));
            // The switch sets the model's acceptance in both directions.
            AppHost.Run(() => termini.FindByName<Switch>("chkTermsOfUse").IsToggled = true);
            Assert.True(m.TermsOfUseAccepted);
            AppHost.Run(() => termini.FindByName<Switch>("chkTermsOfUse").IsToggled = false);
            Assert.False(m.TermsOfUseAccepted);
            AppHost.Run(() => termini.FindByName<Switch>("chkTermsOfUse").IsToggled = true);
            AppHost.Tap(termini, termini.FindByName<Button>("btnChiudiTermsOfUse").Text);
            Assert.False(m.TermsOfUseIsVisible);
            // Once accepted and closed, the terms stay hidden when the board is reloaded.
            AppHost.Run(() => m.AggiornaPostListCommand.Execute(null));
            AppHost.Settle();
            Assert.False(m.TermsOfUseIsVisible);
        }

        [Fact]
        public void AReplyNotifiesOnlyTheRepliedUserWithWhatOpensTheItem()
        {
            // The installation id of the seeded user who wrote the comment that the match reply
            // answers.
            const string Giulia = "5a55a0e1-0000-4000-8000-000000000003";
            var d = CommentiPartitaLive();
            // Counts the notifications before the reply, both Giulia's match replies for this
            // match and Marco's match notifications.
            int aGiulia = Notifiche(Giulia, "match", "reply", "Sassuolo - Inter", "900106"), aMarco = Notifiche(Marco, "match");
            var testo = Nuovo("Hai ragione");
            // Replies to comment 2 of the match.
            AppHost.Run(() => d.AggiungiReplicaCommand.Execute(2));
            AppHost.Run(() => { d.TestoCommento = testo; d.ConfermaCommentoCommand.Execute(null); });
            AppHost.Settle();
            // Only the user being answered is notified, with the match title and the match id,
            // which is what opens the item. Marco gets nothing.
            Assert.Equal(aGiulia + 1, Notifiche(Giulia, "match", "reply", "Sassuolo - Inter", "900106"));
            Assert.Equal(aMarco, Notifiche(Marco, "match"));
            var risposta = Server.Query("CM_Comments", new { TestoCommento = testo }).Single();
            // The stored reply keeps Id 2 and is marked as a reply.
            Assert.Equal(2, (int)risposta["Id"]);
            Assert.True((bool)risposta["IsReply"]);

            var notizia = Notizia();
            var dataId = notizia.Titolo.Substring(0, 40);
            Apri(() => App.MainModel.CommentiCommand.Execute(new CommentiEventArgs { Tipo = "news", Fonte = notizia.Fonte, DataId = dataId }));
            var c = App.CommentiViewModel;
            int prima = Notifiche(Marco, "news", "reply", notizia.Fonte, dataId);
            // On the news item, the reply answers Marco's opening comment. His notification
            // carries the source and the 40-character title prefix.
            AppHost.Run(() => c.AggiungiReplicaCommand.Execute(c.CommentiList.First(x => x.InstallationId == Marco && !x.IsReply)));
            AppHost.Run(() => { c.TestoCommento = Nuovo("D'accordo"); c.ConfermaCommentoCommand.Execute(null); });
            AppHost.Settle();
            Assert.Equal(prima + 1, Notifiche(Marco, "news", "reply", notizia.Fonte, dataId));
        }
    }
}
