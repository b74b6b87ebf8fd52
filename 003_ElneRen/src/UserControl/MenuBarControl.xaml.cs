/*
 * A menu bar view shares the app-wide App.MainModel, and each of its tap handlers briefly
 * highlights one grid and then runs one action on that model. The constructor registers the model
 * in the application resources under "MainViewModel" if that key is missing, then loads the XAML
 * and binds the view to the same model. Every handler follows one sequence: grow and fade the grid
 * in over 300 ms, trigger the action, then shrink and fade it out over 200 ms.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuBarControl : ContentView
    {
        readonly ViewModel.ModelBase _modelBase;

        public MenuBarControl()
        {
            // The key check stops ResourceDictionary.Add from throwing on a duplicate key when a
            // second MenuBarControl is created, so only the first instance registers the model.
            if (!Application.Current.Resources.ContainsKey("MainViewModel"))
            {
                Application.Current.Resources.Add("MainViewModel", App.MainModel);
            };

            // The registration runs before InitializeComponent, so any lookup of "MainViewModel"
            // made while the XAML loads finds it.
            InitializeComponent();
            BindingContext = App.MainModel;
        }

        private async void imgNextMatches_Click(object sender, EventArgs e)
        {
            // Opacity and scale animate at once, and awaiting both means the command runs only
            // after the full 300 ms highlight ends.
            await Task.WhenAll(
                grdNextMatches.FadeTo(1, 300),
                grdNextMatches.ScaleTo(1.5, 300)
            );
            // The command runs directly with an empty string argument, and CanExecute is not
            // consulted first.
            App.MainModel.ProssimePartiteCommand.Execute("");
            // This returns the grid to opacity 0 and scale 1, so the next tap starts from the same
            // state. If the command throws, this step is skipped.
            await Task.WhenAll(
                grdNextMatches.FadeTo(0, 200),
                grdNextMatches.ScaleTo(1, 200)
            );
        }

        private async void imgVideo_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdVideo.FadeTo(1, 300),
                grdVideo.ScaleTo(1.5, 300)
            );
            App.MainModel.MostraVideoCommand.Execute("");
            await Task.WhenAll(
                grdVideo.FadeTo(0, 200),
                grdVideo.ScaleTo(1, 200)
            );
        }

        private async void imgCalendario_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdCalendario.FadeTo(1, 300),
                grdCalendario.ScaleTo(1.5, 300)
            );
            App.MainModel.CalendarioCommand.Execute("");
            await Task.WhenAll(
                grdCalendario.FadeTo(0, 200),
                grdCalendario.ScaleTo(1, 200)
            );
        }

        private async void imgSettings_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdSettings.FadeTo(1, 300),
                grdSettings.ScaleTo(1.5, 300)
            );
            App.MainModel.ImpostazioniCommand.Execute("");
            await Task.WhenAll(
                grdSettings.FadeTo(0, 200),
                grdSettings.ScaleTo(1, 200)
            );
        }

        private async void imgNoAdv_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdAdvertising.FadeTo(1, 300),
                grdAdvertising.ScaleTo(1.5, 300)
            );
            // This handler calls a model method with true instead of executing a command, but it
            // keeps the same animation pattern.
            App.MainModel.MostraProssimoVideoAd(true);
            await Task.WhenAll(
                grdAdvertising.FadeTo(0, 200),
                grdAdvertising.ScaleTo(1, 200)
            );
        }

        private async void imgNews_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdNews.FadeTo(1, 300),
                grdNews.ScaleTo(1.5, 300)
            );
            App.MainModel.NotizieSquadraCommand.Execute("");
            await Task.WhenAll(
                grdNews.FadeTo(0, 200),
                grdNews.ScaleTo(1, 200)
            );
        }

        private async void imgLive_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdLive.FadeTo(1, 300),
                grdLive.ScaleTo(1.5, 300)
            );
            // Only the live score command is wrapped, so an exception it raises is swallowed and
            // the closing animation below still runs.
            try
            {
                App.MainModel.LiveScoreCommand.Execute("");
            }
            catch (Exception)
            {

            }
            await Task.WhenAll(
                grdLive.FadeTo(0, 200),
                grdLive.ScaleTo(1, 200)
            );
        }

        private async void imgPost_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdPost.FadeTo(1, 300),
                grdPost.ScaleTo(1.5, 300)
            );
            App.MainModel.PostCommand.Execute("");
            await Task.WhenAll(
                grdPost.FadeTo(0, 200),
                grdPost.ScaleTo(1, 200)
            );
        }

        private async void imgRosaSquadra_Click(object sender, EventArgs e)
        {
            await Task.WhenAll(
                grdRosaSquadra.FadeTo(1, 300),
                grdRosaSquadra.ScaleTo(1.5, 300)
            );
            // The roster handler repeats the shared pattern, with the grid finishing at opacity 0
            // and scale 1.
            App.MainModel.RosaSquadraCommand.Execute("");
            await Task.WhenAll(
                grdRosaSquadra.FadeTo(0, 200),
                grdRosaSquadra.ScaleTo(1, 200)
            );
        }
    }
}
