/*
 * Drives a page of video and match lists backed by the app-wide StoricoVideoModel. The constructor
 * registers that model as an application resource before InitializeComponent, sets the cell
 * templates, binds the page and hands the model a reference back to the page. Item buttons read
 * their Video from the sender's Tag and pass it to a model command. The four tab buttons wrap
 * their command between a press and a release of the matching box.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using ElneRen.UserControl;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoricoVideoPage : PageBase
    {
        StoricoVideoModel _model;

        public StoricoVideoPage()
        {
            // The check matters because adding a key that already exists throws, and every new
            // page instance reaches this line.
            if (!Application.Current.Resources.ContainsKey("StoricoViewModel"))
            {
                Application.Current.Resources.Add("StoricoViewModel", App.StoricoVideoModel);
            }

            InitializeComponent();
            // Both video lists share one cell factory, and both match lists share the other.
            lsvVideoSquadra.ItemTemplate = new DataTemplate(CreaCellaStoricoVideo);
            lsvAltriVideo.ItemTemplate = new DataTemplate(CreaCellaStoricoVideo);
            lsvPartiteSquadra.ItemTemplate = new DataTemplate(CreateVideoCell);
            lsvAltrePartite.ItemTemplate = new DataTemplate(CreateVideoCell);

            // The model is shared across pages, so its View points to whichever page was built
            // last.
            _model = App.StoricoVideoModel;
            
            this.BindingContext = _model;
            _model.View = this;

            Appearing += StoricoVideoPage_Appearing;
        }

        private void StoricoVideoPage_Appearing(object sender, EventArgs e)
        {
            Global.ControllaNavigationBack(this);

            // This runs on every Appearing, not only the first, and records the current page
            // before the main model refreshes.
            Global.PaginaAttuale = Global.PagineAppEnum.Video;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        private void btnMostraPartite_Click(object sender, EventArgs e)
        {
            Video video = (Video)((MyBaseControl)sender).Tag;
            // A null Tag, or a command that refuses the video, leaves the click with no effect.
            if (video != null && _model.MostraPartiteCommand.CanExecute(video))
            {
                _model.MostraPartiteCommand.Execute(video);
            }
        }

        private void btnMostraVideo_Click(object sender, EventArgs e)
        {
            Video video = (Video)((MyBaseControl)sender).Tag;
            if (video != null && _model.MostraVideoCommand.CanExecute(video))
            {
                _model.MostraVideoCommand.Execute(video);
            }
        }

        async private void btnVideoSquadra_Click(object sender, EventArgs e)
        {
            // Execute is not awaited, so the box is released as soon as Execute returns.
            await PageBase.PressButton(boxVideoSquadra, true);
            _model.VideoSquadraCommand.Execute("");
            await PageBase.PressButton(boxVideoSquadra, false);
        }

        async private void btnAltriVideo_Click(object sender, EventArgs e)
        {
            await PageBase.PressButton(boxAltriVideo, true);
            _model.AltriVideoCommand.Execute("");
            await PageBase.PressButton(boxAltriVideo, false);
        }

        async private void btnPartiteSquadra_Click(object sender, EventArgs e)
        {
            await PageBase.PressButton(boxPartiteSquadra, true);
            _model.PartiteSquadraCommand.Execute("");
            await PageBase.PressButton(boxPartiteSquadra, false);
        }

        async private void btnAltrePartite_Click(object sender, EventArgs e)
        {
            await PageBase.PressButton(boxAltrePartite, true);
            _model.AltrePartiteCommand.Execute("");
            await PageBase.PressButton(boxAltrePartite, false);
        }
    }
}
