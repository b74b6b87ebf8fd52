using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen
{
	[XamlFilePath("Custom\\Custom.xaml")]
	public class CustomDictionary : ContentPage
	{
		[System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CustomDictionary));
		}

		public CustomDictionary()
		{
		}
	}
}
