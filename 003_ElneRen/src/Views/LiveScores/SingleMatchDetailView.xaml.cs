/*
 * A match-detail view whose event video buttons take the clicked event from the control's Tag and
 * pass it to the shared model's show-video command, but only if the command's CanExecute allows
 * it.
 */
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views.LiveScores
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleMatchDetailView : ContentView
    {
        LiveScoreDetailModel _model;
        public SingleMatchDetailView()
        {
            InitializeComponent();
            // The model comes from App and is read once here.
            _model = App.LiveScoreDetailModel;
        }

        void btnEventiVideo_Clicked(object sender, EventArgs e)
        {
            // Direct casts throw if the sender is not a MyBaseControl or its Tag is not an Evento.
            var gol = (ElneRen.Entities.Evento)((UserControl.MyBaseControl)sender).Tag;
            if(gol != null)
                if(_model.MostraVideoEventoPartitaCommand.CanExecute(gol))
                    _model.MostraVideoEventoPartitaCommand.Execute(gol);
        }
    }
}
