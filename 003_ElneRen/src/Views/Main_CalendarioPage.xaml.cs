/*
 * Calendar view that shares the app's home page model as a named application resource and as its
 * binding context, runs that model's command on a calendar click, and vibrates on a button click.
 */
using System;
using ElneRen.UserControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.UserControl;
using static ElneRen.Common.Global;

namespace ElneRen.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Main_Calendario : ContentView {
        public Main_Calendario() { 
            // The ContainsKey guard stops Add from throwing on a duplicate key when another
            // instance is built, and registering before InitializeComponent lets the markup find
            // the model by key.
            if (!Application.Current.Resources.ContainsKey("HomePageModel")) Application.Current.Resources.Add("HomePageModel", App.HomePageModel);
            InitializeComponent();
            this.BindingContext = App.HomePageModel;  
        }

        void Calendario_Click(object sender, EventArgs e) {
            App.HomePageModel.TutteLePartiteCommand.Execute("");
        }  
        void vibrazioneButton_Click(object sender, EventArgs e) {
            if (VibrationService.CanVibrate) VibrationService.Vibrate();
        }
    }
}
