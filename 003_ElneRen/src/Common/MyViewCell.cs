using ElneRen.Entities;
using ElneRen.Resx;
using Xamarin.Forms;

namespace ElneRen.Common
{

	class MyViewCell
	{
		public class SessionCell : ViewCell
		{
			Label title, label;

			StackLayout layout;

			public SessionCell()
			{
				title = new Label { YAlign = TextAlignment.Center };
				title.SetBinding(Label.TextProperty, "Title");
				label = new Label
				{
					YAlign = TextAlignment.Center,
					Font = Font.SystemFontOfSize(10)
				};
				label.SetBinding(Label.TextProperty, "LocationDisplay");

                var myImage = new Image();

                var leftStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children =
                    {
                        title, label
                    }
                };

       			layout = new StackLayout
				{
					Padding = new Thickness (20, 0, 0, 0),
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Children =
					{
						leftStack, myImage
					}
				};

				View = layout;
			}

			/// <summary>
			/// A null BindingContext is ignored; otherwise it must be a NotiziaEnt with a non-null
			/// Titolo, or the cast or Length throws. Height steps by title length: over 75 chars gives 110, 61–75 gives 80, 31–60
			/// gives 60, up to 30 gives 40; a 70-char title gets 80.
			/// </summary>
			protected override void OnBindingContextChanged()
			{
				base.OnBindingContextChanged();
				var info = (NotiziaEnt)BindingContext;
				if (info == null)
					return;

				if (info.Titolo.Length > 75)
					Height = 110;
				else if (info.Titolo.Length > 60)
					Height = 80;
				else if (info.Titolo.Length > 30)
					Height = 60;
				else
					Height = 40;
			}
		}

	}
}
