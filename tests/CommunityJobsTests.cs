using System;
using System.IO;
using System.Linq;
using ElneRen.Common;
using Stubs.Android;
using Xunit;

namespace ElneRen.Tests
{
    // Posts, comments, likes, polls, notifications, profile events and the welcome post, as the app reaches them.
    public class CommunityJobsTests
    {
        const string Marco = "5a55a0e1-0000-4000-8000-000000000002";

        static string Apri(Action menu)
        {
            AppHost.Run(menu);
            return AppHost.Settle();
        }

        [Fact]
        public void PostsBoardListThreadNewPostWithImageReplyAndReport()
        {
            var page = Apri(() => App.MainModel.PostCommand.Execute(""));
            var m = App.PostViewModel;
            var ids = m.PostList.Select(p => int.Parse(p.PostId)).ToList();
            Assert.Equal(ids.OrderByDescending(i => i), ids);
            Assert.Contains(1, ids);
            Assert.Contains("Forza Sassuolo", page);

            AppHost.Run(() => m.DettaglioPostCommand.Execute("1"));
            AppHost.Settle();
            Assert.True(m.SinglePostList.Count >= 3);
            Assert.False(m.SinglePostList[0].IsReply);

            int notifiche = Server.Query("CM_Notifiche", new { Destinatario = Marco, Category = "post" }).Count;
            AppHost.Run(() => m.ReplicaPostCommand.Execute(null));
            var risposta = "Risposta di prova " + Guid.NewGuid().ToString("N").Substring(0, 6);
            AppHost.Run(() => { m.NewPostItem.Text = risposta; m.ConfermaPostCommand.Execute(null); });
            AppHost.Settle();
            Assert.NotEmpty(Server.Query("CM_Post", new { PostId = "1", Text = risposta, IsReply = true }));
            Assert.Equal(notifiche + 1, Server.Query("CM_Notifiche", new { Destinatario = Marco, Category = "post" }).Count);

            Apri(() => App.MainModel.PostCommand.Execute(""));
            AppHost.Run(() => m.NuovoPostCommand.Execute(null));
            AppHost.Run(() => m.AllegaImmaginePostCommand.Execute(null));
            AppLauncher.PickImage(Path.Combine(Repo.Root, "stubs", "server", "web", "data", "img", "news-red.png"));
            AppHost.Settle();
            Assert.Single(m.NewPostItem.Allegati);
            var testo = "Nuovo post " + Guid.NewGuid().ToString("N").Substring(0, 6);
            AppHost.Run(() => { m.NewPostItem.Text = testo; m.ConfermaPostCommand.Execute(null); });
            AppHost.Settle();
            var primo = m.PostList.First();
            Assert.Equal(testo, primo.Text);
            Assert.True(int.Parse(primo.PostId) > ids.Max());
            Assert.StartsWith("http", primo.Allegati.Single().ImmagineLink);

            m.PostAttuale = primo;
            AppHost.Run(() => m.SegnalaPostCommand.Execute(null));
            AppHost.Settle();
            Assert.True((bool)Server.Query("CM_Post", new { objectId = primo.ObjectId })[0]["Warning"]);
        }
    }
}
