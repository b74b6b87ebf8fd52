/*
 * Shares the app-wide App.NotificheModel with every instance by registering it once as the
 * resource "NotificheModel" and using it as the binding context. Click handlers pass the tapped
 * item's Tag to that model's commands, while closing the list goes through App.NotizieModel.
 */
using Plugin.DeviceOrientation;
using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ElneRen.Entities;
using ElneRen.ViewModel;
using FFImageLoading.Forms;

namespace ElneRen.UserControl
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationView : ContentView
	{
		NotificheModel model;
		public NotificationView()
		{
			// The check matters because each new view runs this, and adding a duplicate key
			// throws.
			if (!Application.Current.Resources.ContainsKey("NotificheModel"))
			{
				Application.Current.Resources.Add("NotificheModel", App.NotificheModel);
			}
			InitializeComponent();

			model = App.NotificheModel;
			this.BindingContext = model;

		}

		void CustomGrid_Click(object sender, EventArgs e)
		{
			App.NotizieModel.ChiudiElencoNotificheCommand.Execute("");
		}
		void grdNotifica_Click(object sender, EventArgs e)
		{
			MyBaseControl g = (MyBaseControl)sender;
			// The sender's Tag must hold a NotificheEnt, or this cast throws.
			model.VisualizzaNotificaCommand.Execute((NotificheEnt)g.Tag);
		}

		async void imgCancel_Click(object sender, EventArgs e)
		{
			MyBaseControl g = (MyBaseControl)sender;
			model.EliminaNotificaCommand.Execute((NotificheEnt)g.Tag);
		}
		async void btnRimuovi_Clicked(object sender, EventArgs e)
		{
			model.EliminaTutteLeNotificheCommand.Execute("");
		}
	}
}
