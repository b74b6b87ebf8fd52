/*
 * Tap handlers use the bound LikeEnt to open a news item's comments through shared app view
 * models, then start a new comment or a reply.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.Entities;

namespace ElneRen.ControlViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotizieCommentoView : ContentView
	{
		public NotizieCommentoView()
		{
			// Registers the shared model before InitializeComponent so it exists when the XAML
			// loads; the check avoids a duplicate-key Add.
			if (!Application.Current.Resources.ContainsKey("MainViewModel"))
			{
				Application.Current.Resources.Add("MainViewModel", App.MainModel);
			}
			InitializeComponent();
		}

		private void lblCommento_Click(object sender, EventArgs e)
		{
			// Throws if BindingContext is not a LikeEnt.
			LikeEnt LE = (LikeEnt)BindingContext;

			App.NotizieModel.ApriCommentiNotiziaCommand.Execute(LE);
			App.CommentiViewModel.AggiungiCommentoCommand.Execute("");
		}
		private void btnReplica_Click(object sender, EventArgs e)
		{
			LikeEnt LE = (LikeEnt)BindingContext;

			App.NotizieModel.ApriCommentiNotiziaCommand.Execute(LE);

			// The reply target copies the bound item's comment id, user and installation id.
			Commento c = new Commento();
			c.Id = LE.CommentoId;
			c.User = LE.UserNameCommento;
			c.InstallationId = LE.InstallationIdUserCommento;
			c.IsReply = true;

			App.CommentiViewModel.AggiungiReplicaCommand.Execute(c);
		}
	}
}
