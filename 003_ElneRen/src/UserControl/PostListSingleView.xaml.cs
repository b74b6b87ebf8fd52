/*
 * Code-behind for one post in a list: the constructor puts the app's shared post and settings view
 * models into application resources before the XAML loads, and tap handlers pass the tapped
 * control's Tag or ClassId to the shared post view model.
 */
using static ElneRen.Common.Global;
using ElneRen.Entities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostListSingleView : ContentView
    {
        public PostListSingleView()
        {
            // Add throws on a duplicate key, and every instance runs this check, so only the first
            // registers; it must precede InitializeComponent so the XAML can find these keys.
            if (!Application.Current.Resources.ContainsKey("PostViewModel"))
            {
                Application.Current.Resources.Add("PostViewModel", App.PostViewModel);
            }
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }
            InitializeComponent();
        }

        private void visualizzaProfilo_Click(object sender, EventArgs e)
        {
            MyBaseControl myBaseControl = (MyBaseControl)sender;
            App.PostViewModel.ApriDettaglioAvatarCommand.Execute(myBaseControl.Tag);
        }

        private void post_Click(object sender, EventArgs e)
        {
            var obj = ((View)sender).ClassId;
            // The id is stored before the command runs.
            App.PostViewModel.CurrentPostId = obj;
            App.PostViewModel.DettaglioPostCommand.Execute(obj);

        }


        private void opzioniPost_Click(object sender, EventArgs e)
        {
            MyBaseControl myBaseControl = (MyBaseControl)sender;
            // The tapped post is stored before the options panel is shown.
            App.PostViewModel.PostAttuale = (PostItem)myBaseControl.Tag;
            App.PostViewModel.OpzioniPostIsVisible = true;
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (VibrationService.CanVibrate)
            {
                VibrationService.Vibrate();
            }
        }


    }

}
