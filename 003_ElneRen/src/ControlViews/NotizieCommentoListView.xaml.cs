/*
 * Item view for a bound LikeEnt that registers the shared main view model as an app resource when
 * absent; its two tap handlers open the item's comment thread, then start either a new comment or
 * a reply to the item's comment.
 */
using ElneRen.Entities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.ControlViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotizieCommentoListView : ContentView
    {
        public NotizieCommentoListView()
        {
            // Done before InitializeComponent so the XAML can find "MainViewModel"; the
            // ContainsKey guard stops a second instance from adding a duplicate key.
            if (!App.Current.Resources.ContainsKey("MainViewModel"))
                App.Current.Resources.Add("MainViewModel", App.MainModel);
            InitializeComponent();
        }

        private void lblCommento_Click(object sender, EventArgs e)
        {
            var model = (LikeEnt)BindingContext;
            App.NotizieModel.ApriCommentiNotiziaCommand.Execute(model);
            App.CommentiViewModel.AggiungiCommentoCommand.Execute("");
        }

        private void btnReplica_Click(object sender, EventArgs e)
        {
            var model = (LikeEnt)BindingContext;
            App.NotizieModel.ApriCommentiNotiziaCommand.Execute(model);

            // The reply target carries the comment's id, author name and installation id, with
            // IsReply set.
            Commento commento = new Commento
            {
                Id=model.CommentoId,
                User=model.UserNameCommento,
                InstallationId=model.InstallationIdUserCommento,
                IsReply=true
            };
            App.CommentiViewModel.AggiungiReplicaCommand.Execute(commento);
        }
    }
}
