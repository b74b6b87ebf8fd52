// The Resource class the Xamarin.Android build generates from Resources/, for the ids the code uses.
namespace ElneRen.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int icon = 0x7f020000;
		}
	}
}
