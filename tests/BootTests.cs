using System.Linq;
using ElneRen.Common;
using Xunit;

namespace ElneRen.Tests
{
    // The app's start on the phone stand-in: boot data from the local Parse Server, the first page, the user.
    public class BootTests
    {
        [Fact]
        public void StartReadsTheBootDataAndShowsTheTeamsNews()
        {
            _ = AppHost.Activity;
            var page = AppHost.FirstPage;
            Assert.Contains("Notizie", page);
            Assert.Contains("Sassuolo", page);
            Assert.Equal("Sassuolo", Global.SquadraPreferita.Nome);
            Assert.True(Global.SquadreList.Count >= 20);
            Assert.Contains("seriea", Global.SerieList.Keys);
            Assert.NotEmpty(Server.Query("CM_users2", new { InstallationId = AppHost.InstallationId }));
        }
    }
}
