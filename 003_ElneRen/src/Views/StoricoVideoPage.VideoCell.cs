/*
 * Builds in code the list cell that shows one match record in the video history. The cell is a
 * four-row grid with a date and series header, a centred home/score/away line, a translated
 * video-count line and a separator, plus a video icon that follows the theme. The grid and the
 * icon both carry the bound record as their Tag and send taps to btnMostraPartite_Click. Styles
 * are applied either as dynamic resources, which follow later changes, or once through
 * LookupStaticResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.Common;
using ElneRen.UserControl;

namespace ElneRen.Views
{
    public partial class StoricoVideoPage : PageBase
	{
		/// <summary>
		/// Each call returns a new cell with its own controls. All bindings resolve against the
		/// item the list sets as the cell's BindingContext, so that item must expose DataMatch,
		/// Serie, HomeTeam, HomeGoal, AwayGoal, AwayTeam and NumeroDiVideo.
		/// </summary>
		private ViewCell CreateVideoCell()
		{
			var cell = new ViewCell();

			var cellGrid = new CustomGrid
			{
				Padding = new Thickness(0),
				Margin = new Thickness(5, 10),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center
			};
			// The "." path binds the whole item, so Tag holds the record itself and the click
			// handler can tell which row was tapped.
			cellGrid.SetBinding(CustomGrid.TagProperty, new Binding("."));
			cellGrid.Click += btnMostraPartite_Click;
			// The star column gives the text rows the remaining width and the auto column fits the
			// icon. The four auto rows hold the header, score, count and separator.
			cellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			cellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			cellGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			cellGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			cellGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			cellGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Match date and series
			var header = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(header, 0);

			var dateLabel = new Label();
			dateLabel.SetBinding(Label.TextProperty, "DataMatch");
			// A dynamic resource keeps the style in step if the resource is replaced at runtime,
			// unlike the one-time LookupStaticResource reads used further down.
			dateLabel.SetDynamicResource(VisualElement.StyleProperty, "labelStoricoVideoBold");
			header.Children.Add(dateLabel);

			var dashLabel = new Label { Text = "-", Margin = new Thickness(5, 0) };
			dashLabel.SetDynamicResource(VisualElement.StyleProperty, "labelStoricoVideoBold");
			header.Children.Add(dashLabel);

			var serieLabel = new Label();
			serieLabel.SetBinding(Label.TextProperty, "Serie");
			serieLabel.SetDynamicResource(VisualElement.StyleProperty, "labelStoricoVideoBold");
			header.Children.Add(serieLabel);

			cellGrid.Children.Add(header);

			// Teams and score
			var scoreGrid = new Grid();
			Grid.SetRow(scoreGrid, 1);
			// The star columns at both ends share the leftover width equally around the five auto
			// columns, which centres the "home goal : goal away" run. Team names sit next to the
			// score because the home name aligns to the end and the away name to the start.
			scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var homeTeamLabel = new Label
			{
				Margin = new Thickness(5, 0),
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment = TextAlignment.End,
				Style = (Style)LookupStaticResource("labelStoricoVideo")
			};
			Grid.SetColumn(homeTeamLabel, 1);
			homeTeamLabel.SetBinding(Label.TextProperty, "HomeTeam");
			scoreGrid.Children.Add(homeTeamLabel);

			var homeGoalLabel = new Label { Style = (Style)LookupStaticResource("labelStoricoVideo") };
			Grid.SetColumn(homeGoalLabel, 2);
			homeGoalLabel.SetBinding(Label.TextProperty, "HomeGoal");
			scoreGrid.Children.Add(homeGoalLabel);

			var separatorLabel = new Label
			{
				Margin = new Thickness(0),
				Style = (Style)LookupStaticResource("labelStoricoVideo"),
				Text = ":"
			};
			Grid.SetColumn(separatorLabel, 3);
			scoreGrid.Children.Add(separatorLabel);

			var awayGoalLabel = new Label { Style = (Style)LookupStaticResource("labelStoricoVideo") };
			Grid.SetColumn(awayGoalLabel, 4);
			awayGoalLabel.SetBinding(Label.TextProperty, "AwayGoal");
			scoreGrid.Children.Add(awayGoalLabel);

			var awayTeamLabel = new Label
			{
				Margin = new Thickness(5, 0),
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment = TextAlignment.Start,
				Style = (Style)LookupStaticResource("labelStoricoVideo")
			};
			Grid.SetColumn(awayTeamLabel, 5);
			awayTeamLabel.SetBinding(Label.TextProperty, "AwayTeam");
			scoreGrid.Children.Add(awayTeamLabel);

			cellGrid.Children.Add(scoreGrid);

			// Number of videos
			var countGrid = new Grid();
			Grid.SetRow(countGrid, 2);
			// The same star–auto–auto–star layout centres the caption and the count as one pair.
			countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var countCaptionLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment = TextAlignment.End,
				Style = (Style)LookupStaticResource("labelListView")
			};
			Grid.SetColumn(countCaptionLabel, 1);
			// The markup extension is called directly, with no service provider. The caption is
			// computed once when the cell is built and is not bound, so it keeps that text
			// afterwards.
			countCaptionLabel.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "numerodivideo" }).ProvideValue(null);
			countGrid.Children.Add(countCaptionLabel);

			var countLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment = TextAlignment.Start,
				Style = (Style)LookupStaticResource("labelStoricoVideo")
			};
			Grid.SetColumn(countLabel, 2);
			countLabel.SetBinding(Label.TextProperty, "NumeroDiVideo");
			countGrid.Children.Add(countLabel);

			cellGrid.Children.Add(countGrid);

			// Video icon following the theme
			var videoImage = new CustomImage
			{
				Margin = new Thickness(10, 0, 0, 0),
				HeightRequest = 32,
				WidthRequest = 32,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			// The icon spans rows 0–2 of the right column and stays out of the separator row.
			Grid.SetRowSpan(videoImage, 3);
			Grid.SetColumn(videoImage, 1);
			// This uses the same Tag binding and handler as the grid, so tapping the icon yields
			// the same record.
			videoImage.SetBinding(CustomImage.TagProperty, new Binding("."));
			videoImage.Click += btnMostraPartite_Click;

			// These triggers bind to SfondoTema on the StoricoViewModel resource, not on the row
			// item, so every cell switches icon together. "0" selects the white icon and "1" the
			// black one. For any other value neither setter applies.
			var darkThemeTrigger = new DataTrigger(typeof(CustomImage))
			{
				Binding = new Binding("SfondoTema", source: LookupStaticResource("StoricoViewModel")),
				Value = "0"
			};
			darkThemeTrigger.Setters.Add(new Setter
			{
				Property = FFImageLoading.Forms.CachedImage.SourceProperty,
				Value = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_video_library_white_48dp.png")
			});
			videoImage.Triggers.Add(darkThemeTrigger);

			var lightThemeTrigger = new DataTrigger(typeof(CustomImage))
			{
				Binding = new Binding("SfondoTema", source: LookupStaticResource("StoricoViewModel")),
				Value = "1"
			};
			lightThemeTrigger.Setters.Add(new Setter
			{
				Property = FFImageLoading.Forms.CachedImage.SourceProperty,
				Value = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_video_library_black_48dp.png")
			});
			videoImage.Triggers.Add(lightThemeTrigger);

			cellGrid.Children.Add(videoImage);

			// Row separator
			var separator = new BoxView { Margin = new Thickness(0, 5) };
			Grid.SetRow(separator, 3);
			// The separator spans both columns, so it runs under the icon as well.
			Grid.SetColumnSpan(separator, 2);
			separator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
			cellGrid.Children.Add(separator);

			cell.View = cellGrid;
			return cell;
		}

		/// <summary>
		/// Returns the value stored under key, checking the page's own resources first and then the
		/// application's. A value found under key that is not a Style makes the callers' cast throw
		/// InvalidCastException.
		/// </summary>
		private object LookupStaticResource(string key)
		{
			// The null check lets the lookup fall through to the application resources when the
			// page has no resource dictionary.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
    }
}
