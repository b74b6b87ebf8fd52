/*
 * Code-behind for the page where news sources are chosen. It binds to the shared selection model
 * and marks itself as the current page when it appears. When it disappears and the choices have
 * changed, it stores a persistent flag. Toggle and undo events go to the model.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class SceltaNotiziePage : PageBase
    {
        SceltaNotizieModel _model;

        public SceltaNotiziePage()
        {
            // Added before InitializeComponent so the XAML can resolve the key; the check prevents
            // adding it twice.
            if (!Application.Current.Resources.ContainsKey("SceltaNotizieViewModel"))
                Application.Current.Resources.Add("SceltaNotizieViewModel", App.SceltaNotizieModel);

            InitializeComponent();

            _model = App.SceltaNotizieModel;
            BindingContext = _model;

            NavigationPage.SetHasBackButton(this, true);
            this.Appearing += SceltaNotiziePage_Appearing;
            this.Disappearing += SceltaNotiziePage_Disappearing;
        }

        void SceltaNotiziePage_Appearing(object sender, EventArgs e)
        {
            Global.PaginaAttuale = Global.PagineAppEnum.SceltaNotizie;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        void SceltaNotiziePage_Disappearing(object sender, EventArgs e)
        {
            // The flag is only ever set to true here. Leaving without changes does not clear a
            // flag stored earlier.
            if (_model.VerificaSeNotizieModificate())
            {
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("NotizieModificate", true);
            }
        }

        async void undoSceltaNotizie_Click(object sender, EventArgs e)
        {
            // Undo runs only when the command allows it. The vibration check follows only after
            // the awaited undo finishes.
            if (_model.UndoSceltaNotizieCommand.CanExecute(null))
            {
                await _model.UndoSceltaNotizieCommand.Execute(null);
                ControllaVibrazione();
            }
        }

        void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }

        void chkBoxFonteNotizia_Toggled(object sender, ToggledEventArgs e)
        {
            // Each toggle control carries its SceltaNotiziaEnt in Tag. A control without one would
            // fail the cast.
            var control = (UserControl.MyBaseControl)sender;

            var scelta = (SceltaNotiziaEnt)control.Tag;

            _model.SceltaNotizia(scelta);
        }
    }
}
