/*
 * Backs a Xamarin.Forms content view whose markup is compiled at build time.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.UserControl;
using ElneRen.UserControl.Stagione;

namespace ElneRen.UserControl.Stagione
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GiornateSingleView : ContentView
	{
        public GiornateSingleView ()
		{
			// Builds the XAML-defined layout; named elements stay null until this runs.
			InitializeComponent ();
        }

        void calendario_Click(object sender, EventArgs e)
        {
           
        }


    }
}
