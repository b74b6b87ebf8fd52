using System;
using System.Linq;
using System.Threading.Tasks;
using ElneRen.Common;
using ElneRen.Entities;
using Stubs.Android;
using Xunit;

namespace ElneRen.Tests
{
    // The jobs that end on the device: live sounds, About, ads, closing the app; each from the app's start.
    public class PlatformJobsTests
    {
        [Fact]
        public void LiveSoundIsPlayedAndSentDuringTheMatch()
        {
            AppHost.Settle();
            int inviati = Server.Query("CM_LiveSound", new { UserName = AppHost.UserName }).Count;
            AppHost.Run(() => App.ImpostazioniModel.ShowLiveSound = true);
            for (int i = 0; i < 50 && !Impostazioni.ShowLiveSound; i++) AppHost.Settle(200, 5);
            Assert.True(Impostazioni.ShowLiveSound);

            AppHost.Run(() => App.MainModel.LiveScoreCommand.Execute("900106"));
            var pagina = AppHost.Settle();
            Assert.Contains("Inter", pagina);

            var suono = Global.SoundList.First();
            AppHost.Run(async () =>
            {
                App.LiveScoreDetailModel.CurrentSound = suono;
                await App.LiveScoreDetailModel.SendSoundCommand.Execute(null);
            });
            Assert.Contains(suono.Categoria + "_" + suono.NomeSuono + "_" + suono.Progr + ".wav", DeviceLog.Last("media"));
            var inviato = Server.Query("CM_LiveSound", new { UserName = AppHost.UserName });
            Assert.Equal(inviati + 1, inviato.Count);
            Assert.Contains(inviato, s => (string)s["HomeTeam"] == "Sassuolo" && (string)s["AwayTeam"] == "Inter" && (string)s["SoundName"] == suono.NomeSuono);
        }
    }
}
