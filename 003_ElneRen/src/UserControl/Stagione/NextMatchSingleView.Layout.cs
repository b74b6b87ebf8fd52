/*
 * Builds a match row in code: header, teams with tappable crests, and odds.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.Stagione
{
    public partial class NextMatchSingleView : ContentView
    {
        /// <summary>
        /// Dynamic style keys resolve against the Resources dictionary filled at the start.
        /// </summary>
        private void InitializeComponent()
        {
            var fontWeigthConverter = new FontWeigthConverter();
            var intestazioneConverter = new IntestazioneConverter();
            var intestazioneIsVisibleConverter = new IntestazioneIsVisibleConverter();
            var isVisibleConverter = new IsVisibleConverter();
            var applicationResources = Application.Current.Resources;

            var styleSeparator = new Style(typeof(BoxView)) { BasedOn = (Style)applicationResources["styleSeparator2"] };
            var labelProssimePartite = new Style(typeof(Label)) { BasedOn = (Style)applicationResources["labelProssimePartite2"] };
            var labelProssimePartiteBold = new Style(typeof(Label)) { BasedOn = (Style)applicationResources["labelProssimePartiteBold2"] };

            Resources = new ResourceDictionary
            {
                { "MyFontWeigthConverter", fontWeigthConverter },
                { "MyIntestazioneConverter", intestazioneConverter },
                { "MyIntestazioneIsVisibleConverter", intestazioneIsVisibleConverter },
                { "MyIsVisibleConverter", isVisibleConverter },
                { "styleSeparator", styleSeparator },
                { "labelProssimePartite", labelProssimePartite },
                { "labelProssimePartiteBold", labelProssimePartiteBold }
            };

            double fontSmall = (double)applicationResources["fontsmall"];

            Label CreateSmallLabel()
            {
                return new Label { Style = labelProssimePartite, FontSize = fontSmall };
            }

            var root = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 15, 0, 0)
            };

            // Header
            var header = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0, 5) };
            header.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intestazione", converter: intestazioneConverter));

            var headerLine1 = new Label();
            headerLine1.SetDynamicResource(VisualElement.StyleProperty, "labelProssimePartiteBold");
            headerLine1.SetBinding(Label.TextProperty, "RigaIntestazione1");
            header.Children.Add(headerLine1);

            var headerLine2 = new Label();
            headerLine2.SetDynamicResource(VisualElement.StyleProperty, "labelProssimePartiteBold");
            headerLine2.SetBinding(VisualElement.IsVisibleProperty, new Binding("RigaIntestazione2", converter: intestazioneIsVisibleConverter));
            headerLine2.SetBinding(Label.TextProperty, "RigaIntestazione2");
            header.Children.Add(headerLine2);

            header.Children.Add(new StackLayout { Padding = new Thickness(0, 5, 0, 0) });

            var separator = new BoxView();
            separator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
            header.Children.Add(separator);

            root.Children.Add(header);

            // Background
            var background = new Grid { VerticalOptions = LayoutOptions.Fill };
            background.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intestazione", converter: intestazioneConverter, converterParameter: "!"));
            background.SetDynamicResource(VisualElement.BackgroundColorProperty, "notificationbackcolor");
            background.Opacity = 0.5;
            root.Children.Add(background);

            // Match
            var matchGrid = new Grid { HorizontalOptions = LayoutOptions.Fill };
            matchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intestazione", converter: intestazioneConverter, converterParameter: "!"));
            matchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            matchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            matchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var locationLabel = new Label();
            locationLabel.SetDynamicResource(VisualElement.StyleProperty, "labelProssimePartite");
            Grid.SetColumnSpan(locationLabel, 5);
            locationLabel.FontSize = fontSmall;
            locationLabel.SetBinding(Label.TextProperty, "Location");
            matchGrid.Children.Add(locationLabel);

            var homeTeamLabel = new CustomLabel();
            Grid.SetRow(homeTeamLabel, 1);
            Grid.SetColumn(homeTeamLabel, 0);
            homeTeamLabel.SetBinding(CustomLabel.TagProperty, "HomeTeam");
            homeTeamLabel.Click += dettaglioSquadra_Tapped;
            homeTeamLabel.HorizontalOptions = LayoutOptions.Fill;
            homeTeamLabel.HorizontalTextAlignment = TextAlignment.End;
            homeTeamLabel.SetBinding(Label.FontAttributesProperty, new Binding("HomeTeam", converter: fontWeigthConverter));
            homeTeamLabel.Style = labelProssimePartite;
            homeTeamLabel.SetBinding(Label.TextProperty, "HomeTeam");
            matchGrid.Children.Add(homeTeamLabel);

            var homeCrest = new CustomImage { WidthRequest = 24, HeightRequest = 24 };
            homeCrest.SetBinding(CustomImage.TagProperty, "HomeTeam");
            homeCrest.Click += dettaglioSquadra_Tapped;
            homeCrest.SetBinding(CachedImage.SourceProperty, "HomeStemma");
            Grid.SetRow(homeCrest, 1);
            Grid.SetColumn(homeCrest, 1);
            homeCrest.VerticalOptions = LayoutOptions.Center;
            matchGrid.Children.Add(homeCrest);

            var detailLayout = new StackLayout { Padding = new Thickness(5, 0, 5, 5) };
            Grid.SetRow(detailLayout, 1);
            Grid.SetColumn(detailLayout, 2);
            var detailLabel = new Label { Style = labelProssimePartite };
            detailLabel.SetBinding(Label.TextProperty, "DettaglioMatch");
            detailLayout.Children.Add(detailLabel);
            matchGrid.Children.Add(detailLayout);

            var awayCrest = new CustomImage { WidthRequest = 24, HeightRequest = 24 };
            awayCrest.SetBinding(CustomImage.TagProperty, "AwayTeam");
            awayCrest.Click += dettaglioSquadra_Tapped;
            awayCrest.SetBinding(CachedImage.SourceProperty, "AwayStemma");
            Grid.SetRow(awayCrest, 1);
            Grid.SetColumn(awayCrest, 3);
            awayCrest.VerticalOptions = LayoutOptions.Center;
            matchGrid.Children.Add(awayCrest);

            var awayTeamLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 5) };
            Grid.SetRow(awayTeamLayout, 1);
            Grid.SetColumn(awayTeamLayout, 4);
            var awayTeamLabel = new CustomLabel { HorizontalOptions = LayoutOptions.Start };
            awayTeamLabel.SetBinding(CustomLabel.TagProperty, "AwayTeam");
            awayTeamLabel.Click += dettaglioSquadra_Tapped;
            awayTeamLabel.SetBinding(Label.FontAttributesProperty, new Binding("AwayTeam", converter: fontWeigthConverter));
            awayTeamLabel.Style = labelProssimePartite;
            awayTeamLabel.SetBinding(Label.TextProperty, "AwayTeam");
            awayTeamLayout.Children.Add(awayTeamLabel);
            matchGrid.Children.Add(awayTeamLayout);

            // Odds
            var oddsGrid = new Grid { HorizontalOptions = LayoutOptions.Fill };
            Grid.SetRow(oddsGrid, 2);
            Grid.SetColumnSpan(oddsGrid, 5);
            oddsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Type", converter: intestazioneIsVisibleConverter));
            oddsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            oddsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            oddsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            oddsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            oddsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var leftBookmakerLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(leftBookmakerLayout, 0);
            var leftOpen = CreateSmallLabel();
            leftOpen.Text = "(";
            leftBookmakerLayout.Children.Add(leftOpen);
            var leftBookmaker = CreateSmallLabel();
            leftBookmaker.SetBinding(Label.TextProperty, "Bookmaker");
            leftBookmakerLayout.Children.Add(leftBookmaker);
            var leftClose = CreateSmallLabel();
            leftClose.Text = ")";
            leftBookmakerLayout.Children.Add(leftClose);
            oddsGrid.Children.Add(leftBookmakerLayout);

            var homeOddsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 10, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(homeOddsLayout, 1);
            var homeOddsCaption = CreateSmallLabel();
            homeOddsCaption.HorizontalTextAlignment = TextAlignment.End;
            homeOddsCaption.Text = "1:";
            homeOddsLayout.Children.Add(homeOddsCaption);
            var homeOdds = CreateSmallLabel();
            Grid.SetColumn(homeOdds, 1);
            homeOdds.HorizontalTextAlignment = TextAlignment.End;
            homeOdds.SetBinding(Label.TextProperty, "HomeOdds");
            homeOddsLayout.Children.Add(homeOdds);
            oddsGrid.Children.Add(homeOddsLayout);

            var drawOddsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(drawOddsLayout, 2);
            var drawOddsCaption = CreateSmallLabel();
            drawOddsCaption.Text = "X:";
            drawOddsLayout.Children.Add(drawOddsCaption);
            var drawOdds = CreateSmallLabel();
            drawOdds.HorizontalTextAlignment = TextAlignment.Center;
            drawOdds.SetBinding(Label.TextProperty, "DrawOdds");
            drawOddsLayout.Children.Add(drawOdds);
            oddsGrid.Children.Add(drawOddsLayout);

            var awayOddsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(awayOddsLayout, 3);
            var awayOddsCaption = CreateSmallLabel();
            awayOddsCaption.HorizontalTextAlignment = TextAlignment.Start;
            awayOddsCaption.Text = "2:";
            awayOddsLayout.Children.Add(awayOddsCaption);
            var awayOdds = CreateSmallLabel();
            awayOdds.HorizontalTextAlignment = TextAlignment.Start;
            awayOdds.SetBinding(Label.TextProperty, "AwayOdds");
            awayOddsLayout.Children.Add(awayOdds);
            oddsGrid.Children.Add(awayOddsLayout);

            var rightBookmakerLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(rightBookmakerLayout, 4);
            var rightOpen = CreateSmallLabel();
            rightOpen.Text = "(";
            rightBookmakerLayout.Children.Add(rightOpen);
            var rightBookmaker = CreateSmallLabel();
            rightBookmaker.SetBinding(Label.TextProperty, "Bookmaker");
            rightBookmakerLayout.Children.Add(rightBookmaker);
            var rightClose = CreateSmallLabel();
            rightClose.Text = ")";
            rightBookmakerLayout.Children.Add(rightClose);
            oddsGrid.Children.Add(rightBookmakerLayout);

            matchGrid.Children.Add(oddsGrid);
            root.Children.Add(matchGrid);

            Content = root;
        }
    }
}
