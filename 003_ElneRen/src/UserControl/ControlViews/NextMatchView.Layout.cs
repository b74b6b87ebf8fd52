/*
 * Builds one next-match row in code: a heading block and a match grid, both shown or hidden from
 * "Intestazione" through one converter (the grid passes "!"), plus an odds strip read from the
 * bound item.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.ControlViews
{
    public partial class NextMatchView : ContentView
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("MyShowVideoIsVisibleConverter", new ShowVideoIsVisibleConverter());
            Resources.Add("MyFontWeigthConverter", new FontWeigthConverter());
            Resources.Add("MyIntestazioneConverter", new IntestazioneConverter());
            Resources.Add("MyIntestazioneIsVisibleConverter", new IntestazioneIsVisibleConverter());
            Resources.Add("MyIsVisibleConverter", new IsVisibleConverter());
            Resources.Add("styleSeparator", new Style(typeof(BoxView)) { BasedOn = (Style)LookupResource("styleSeparator2") });
            Resources.Add("labelProssimePartite", new Style(typeof(Label)) { BasedOn = (Style)LookupResource("labelProssimePartite2") });
            Resources.Add("labelProssimePartiteBold", new Style(typeof(Label)) { BasedOn = (Style)LookupResource("labelProssimePartiteBold2") });

            var root = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 15)
            };

            // Heading
            var header = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 5)
            };
            header.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intestazione", converter: (IValueConverter)LookupResource("MyIntestazioneConverter")));

            var headerLine1 = new Label();
            headerLine1.SetDynamicResource(VisualElement.StyleProperty, "labelProssimePartiteBold");
            headerLine1.SetBinding(Label.TextProperty, "RigaIntestazione1");
            header.Children.Add(headerLine1);

            var headerLine2 = new Label();
            headerLine2.SetDynamicResource(VisualElement.StyleProperty, "labelProssimePartiteBold");
            headerLine2.SetBinding(VisualElement.IsVisibleProperty, new Binding("RigaIntestazione2", converter: (IValueConverter)LookupResource("MyIntestazioneIsVisibleConverter")));
            headerLine2.SetBinding(Label.TextProperty, "RigaIntestazione2");
            header.Children.Add(headerLine2);

            header.Children.Add(new StackLayout { Padding = new Thickness(0, 5, 0, 0) });

            var separator = new BoxView();
            separator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
            header.Children.Add(separator);

            root.Children.Add(header);

            // Match
            var match = new Grid { HorizontalOptions = LayoutOptions.Fill };
            match.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intestazione", converter: (IValueConverter)LookupResource("MyIntestazioneConverter"), converterParameter: "!"));
            match.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            match.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            match.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            match.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            match.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            match.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            match.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            match.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var location = new Label();
            location.SetDynamicResource(VisualElement.StyleProperty, "labelProssimePartite");
            Grid.SetColumnSpan(location, 5);
            location.FontSize = (double)LookupResource("fontsmall");
            location.SetBinding(Label.TextProperty, "Location");
            match.Children.Add(location);

            var homeTeam = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(homeTeam, 1);
            Grid.SetColumn(homeTeam, 0);
            homeTeam.SetBinding(CustomLabel.TagProperty, "HomeTeam");
            homeTeam.Click += dettaglioSquadra_Tapped;
            homeTeam.SetBinding(Label.FontAttributesProperty, new Binding("HomeTeam", converter: (IValueConverter)LookupResource("MyFontWeigthConverter")));
            homeTeam.Style = (Style)LookupResource("labelProssimePartite");
            homeTeam.SetBinding(Label.TextProperty, "HomeTeam");
            match.Children.Add(homeTeam);

            var homeCrest = new CustomImage
            {
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center
            };
            homeCrest.SetBinding(CustomImage.TagProperty, "HomeTeam");
            homeCrest.Click += dettaglioSquadra_Tapped;
            homeCrest.SetBinding(CachedImage.SourceProperty, "HomeStemma");
            Grid.SetRow(homeCrest, 1);
            Grid.SetColumn(homeCrest, 1);
            match.Children.Add(homeCrest);

            var details = new StackLayout { Padding = new Thickness(5, 0, 5, 5) };
            Grid.SetRow(details, 1);
            Grid.SetColumn(details, 2);
            var detailsLabel = new Label { Style = (Style)LookupResource("labelProssimePartite") };
            detailsLabel.SetBinding(Label.TextProperty, "DettaglioMatch");
            details.Children.Add(detailsLabel);
            match.Children.Add(details);

            var awayCrest = new CustomImage
            {
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center
            };
            awayCrest.SetBinding(CustomImage.TagProperty, "AwayTeam");
            awayCrest.Click += dettaglioSquadra_Tapped;
            awayCrest.SetBinding(CachedImage.SourceProperty, "AwayStemma");
            Grid.SetRow(awayCrest, 1);
            Grid.SetColumn(awayCrest, 3);
            match.Children.Add(awayCrest);

            var awayPanel = new StackLayout { Padding = new Thickness(0, 0, 0, 5) };
            Grid.SetRow(awayPanel, 1);
            Grid.SetColumn(awayPanel, 4);
            var awayTeam = new CustomLabel { HorizontalOptions = LayoutOptions.Start };
            awayTeam.SetBinding(CustomLabel.TagProperty, "AwayTeam");
            awayTeam.Click += dettaglioSquadra_Tapped;
            awayTeam.SetBinding(Label.FontAttributesProperty, new Binding("AwayTeam", converter: (IValueConverter)LookupResource("MyFontWeigthConverter")));
            awayTeam.Style = (Style)LookupResource("labelProssimePartite");
            awayTeam.SetBinding(Label.TextProperty, "AwayTeam");
            awayPanel.Children.Add(awayTeam);
            match.Children.Add(awayPanel);

            // Odds
            var odds = new Grid { HorizontalOptions = LayoutOptions.Fill };
            Grid.SetRow(odds, 2);
            Grid.SetColumnSpan(odds, 5);
            odds.SetBinding(VisualElement.IsVisibleProperty, new Binding("Type", converter: (IValueConverter)LookupResource("MyIntestazioneIsVisibleConverter")));
            odds.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            odds.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            odds.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            odds.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            odds.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var bookmakerLeft = CreateOddsPanel(0, LayoutOptions.Start, new Thickness(0));
            bookmakerLeft.Children.Add(CreateOddsLabel("("));
            var bookmakerLeftName = CreateOddsLabel(null);
            bookmakerLeftName.SetBinding(Label.TextProperty, "Bookmaker");
            bookmakerLeft.Children.Add(bookmakerLeftName);
            bookmakerLeft.Children.Add(CreateOddsLabel(")"));
            odds.Children.Add(bookmakerLeft);

            var homeOdds = CreateOddsPanel(1, LayoutOptions.End, new Thickness(0, 0, 10, 0));
            var homeOddsCaption = CreateOddsLabel("1:");
            homeOddsCaption.HorizontalTextAlignment = TextAlignment.End;
            homeOdds.Children.Add(homeOddsCaption);
            var homeOddsValue = CreateOddsLabel(null);
            Grid.SetColumn(homeOddsValue, 1);
            homeOddsValue.HorizontalTextAlignment = TextAlignment.End;
            homeOddsValue.SetBinding(Label.TextProperty, "HomeOdds");
            homeOdds.Children.Add(homeOddsValue);
            odds.Children.Add(homeOdds);

            var drawOdds = CreateOddsPanel(2, LayoutOptions.Center, new Thickness(0, 0, 10, 0));
            drawOdds.Children.Add(CreateOddsLabel("X:"));
            var drawOddsValue = CreateOddsLabel(null);
            drawOddsValue.HorizontalTextAlignment = TextAlignment.Center;
            drawOddsValue.SetBinding(Label.TextProperty, "DrawOdds");
            drawOdds.Children.Add(drawOddsValue);
            odds.Children.Add(drawOdds);

            var awayOdds = CreateOddsPanel(3, LayoutOptions.Fill, new Thickness(10, 0, 0, 0));
            var awayOddsCaption = CreateOddsLabel("2:");
            awayOddsCaption.HorizontalTextAlignment = TextAlignment.Start;
            awayOdds.Children.Add(awayOddsCaption);
            var awayOddsValue = CreateOddsLabel(null);
            awayOddsValue.HorizontalTextAlignment = TextAlignment.Start;
            awayOddsValue.SetBinding(Label.TextProperty, "AwayOdds");
            awayOdds.Children.Add(awayOddsValue);
            odds.Children.Add(awayOdds);

            var bookmakerRight = CreateOddsPanel(4, LayoutOptions.End, new Thickness(0));
            bookmakerRight.Children.Add(CreateOddsLabel("("));
            var bookmakerRightName = CreateOddsLabel(null);
            bookmakerRightName.SetBinding(Label.TextProperty, "Bookmaker");
            bookmakerRight.Children.Add(bookmakerRightName);
            bookmakerRight.Children.Add(CreateOddsLabel(")"));
            odds.Children.Add(bookmakerRight);

            match.Children.Add(odds);
            root.Children.Add(match);

            Content = root;
        }

        private StackLayout CreateOddsPanel(int column, LayoutOptions horizontalOptions, Thickness margin)
        {
            var panel = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = margin,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontalOptions
            };
            Grid.SetColumn(panel, column);
            return panel;
        }

        private Label CreateOddsLabel(string text)
        {
            var label = new Label { Style = (Style)LookupResource("labelProssimePartite") };
            label.FontSize = (double)LookupResource("fontsmall");
            // Null text leaves Text unset so that a binding can supply it.
            if (text != null)
                label.Text = text;
            return label;
        }

        /// <summary>
        /// Looks in the view's own resources first, then in the application's.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
