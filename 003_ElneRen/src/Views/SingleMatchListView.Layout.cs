/*
 * Builds one match row in code: converters and styles go into local resources, then a grid bound
 * to the match item shows the league header, time, minute, teams, video icon, score and push
 * toggle. FindStaticResource checks local resources before the application's, so each style must
 * be added before it is looked up.
 */
using FFImageLoading.Forms;
using ElneRen.UserControl;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    public partial class SingleMatchListView : ContentView
    {
        private CustomImage btnPushAltrePartite;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("MyFontWeigthConverter", new FontWeigthConverter());
            Resources.Add("MyIsVisibleConverter", new IsVisibleConverter());
            Resources.Add("MyIntestazioneConverter", new IntestazioneConverter());
            Resources.Add("MyShowVideoIsVisibleConverter", new ShowVideoIsVisibleConverter());

            var labelSmallStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)FindStaticResource("labelSmallStyle2")
            };
            labelSmallStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("fontmedium") });
            Resources.Add("labelSmallStyle", labelSmallStyle);

            var imageOptionStyle = new Style(typeof(CustomImage));
            imageOptionStyle.Triggers.Add(CreateOptionTrigger("0", "False", "ic_check_circle_unchecked_white_48dp.png"));
            imageOptionStyle.Triggers.Add(CreateOptionTrigger("1", "False", "ic_check_circle_unchecked_black_48dp.png"));
            imageOptionStyle.Triggers.Add(CreateOptionTrigger("0", "True", "ic_check_circle_outline_white_48dp"));
            imageOptionStyle.Triggers.Add(CreateOptionTrigger("1", "True", "ic_check_circle_outline_black_48dp"));
            imageOptionStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 32d });
            imageOptionStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 32d });
            Resources.Add("imageOptionStyle", imageOptionStyle);

            var root = new CustomGrid();
            root.SetBinding(CustomGrid.TagProperty, new Binding("Id"));
            root.Click += visulizzaDettaglioPartite_Click;
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Separator shown when the league header is hidden
            var topSeparator = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(topSeparator, 0);
            Grid.SetColumnSpan(topSeparator, 2);
            topSeparator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
            topSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("NomeSerieIsVisible",
                converter: (IValueConverter)FindStaticResource("MyIsVisibleConverter"), converterParameter: "!"));
            root.Children.Add(topSeparator);

            // League header
            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumnSpan(headerGrid, 2);
            headerGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("NomeSerieIsVisible"));
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerLeftSeparator = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(headerLeftSeparator, 0);
            headerLeftSeparator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
            headerGrid.Children.Add(headerLeftSeparator);

            var leagueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(leagueLabel, 1);
            leagueLabel.SetBinding(Label.TextProperty, new Binding("SerieDettaglio"));
            leagueLabel.SetDynamicResource(Label.TextColorProperty, "evidenzatextcolor");
            leagueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NomeSerieIsVisible"));
            leagueLabel.SetDynamicResource(VisualElement.StyleProperty, "labelSmallStyle");
            leagueLabel.SetDynamicResource(Label.FontSizeProperty, "fontmedium");
            headerGrid.Children.Add(leagueLabel);

            var headerRightSeparator = new BoxView
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(headerRightSeparator, 2);
            headerRightSeparator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
            headerGrid.Children.Add(headerRightSeparator);

            root.Children.Add(headerGrid);

            // Row background, highlighted for the own team or active notifications
            var backgroundGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 80d,
                Opacity = 0.5
            };
            Grid.SetRow(backgroundGrid, 1);
            Grid.SetColumnSpan(backgroundGrid, 2);
            backgroundGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "notificationbackcolor");

            var backgroundStyle = new Style(typeof(Grid));
            var ownTeamTrigger = new MultiTrigger(typeof(Grid));
            ownTeamTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("PropriaSquadra"), Value = "-1" });
            ownTeamTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("highlightcolor") });
            backgroundStyle.Triggers.Add(ownTeamTrigger);
            var pushTrigger = new MultiTrigger(typeof(Grid));
            pushTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("NotifichePush"), Value = "true" });
            pushTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("highlightcolor") });
            backgroundStyle.Triggers.Add(pushTrigger);
            backgroundStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            backgroundGrid.Style = backgroundStyle;
            root.Children.Add(backgroundGrid);

            // Match details
            var matchGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(matchGrid, 1);
            matchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            matchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            matchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var timeStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            var timeLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)FindStaticResource("labelSmallStyle"),
                HorizontalOptions = LayoutOptions.Center
            };
            timeLabel.SetBinding(Label.TextProperty, new Binding("Ora"));
            timeStack.Children.Add(timeLabel);
            matchGrid.Children.Add(timeStack);

            var minuteStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(minuteStack, 1);
            var minuteLabel = new Label
            {
                Style = (Style)FindStaticResource("labelSmallStyle"),
                LineBreakMode = LineBreakMode.CharacterWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };
            minuteLabel.SetBinding(Label.TextProperty, new Binding("MinutoTradotto"));
            minuteStack.Children.Add(minuteLabel);
            matchGrid.Children.Add(minuteStack);

            var teamsStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(teamsStack, 2);

            var homeTeamLabel = new Label { HorizontalOptions = LayoutOptions.Start };
            homeTeamLabel.SetBinding(Label.TextProperty, new Binding("SquadraHome"));
            homeTeamLabel.SetBinding(Label.FontAttributesProperty, new Binding("SquadraHome",
                converter: (IValueConverter)FindStaticResource("MyFontWeigthConverter")));
            homeTeamLabel.Style = (Style)FindStaticResource("labelSmallStyle");
            teamsStack.Children.Add(homeTeamLabel);

            var teamsSeparator = new BoxView();
            teamsSeparator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
            teamsStack.Children.Add(teamsSeparator);

            var awayTeamLabel = new Label { HorizontalOptions = LayoutOptions.Start };
            awayTeamLabel.SetBinding(Label.TextProperty, new Binding("SquadraAway"));
            awayTeamLabel.SetBinding(Label.FontAttributesProperty, new Binding("SquadraAway",
                converter: (IValueConverter)FindStaticResource("MyFontWeigthConverter")));
            awayTeamLabel.Style = (Style)FindStaticResource("labelSmallStyle");
            teamsStack.Children.Add(awayTeamLabel);

            matchGrid.Children.Add(teamsStack);

            var videoImage = new CustomImage
            {
                HeightRequest = 32d,
                WidthRequest = 32d,
                Margin = new Thickness(2),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(videoImage, 3);
            videoImage.SetBinding(CustomImage.TagProperty, new Binding("."));
            videoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Videos",
                converter: (IValueConverter)FindStaticResource("MyShowVideoIsVisibleConverter")));
            videoImage.Click += btnVideo_Clicked;
            videoImage.Triggers.Add(CreateVideoTrigger("0", "ic_video_library_white_48dp.png"));
            videoImage.Triggers.Add(CreateVideoTrigger("1", "ic_video_library_black_48dp.png"));
            matchGrid.Children.Add(videoImage);

            var scoreStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetColumn(scoreStack, 4);
            var homeGoalsLabel = new Label();
            homeGoalsLabel.SetBinding(Label.TextProperty, new Binding("GoalHome"));
            homeGoalsLabel.Style = (Style)FindStaticResource("labelSmallStyle");
            scoreStack.Children.Add(homeGoalsLabel);
            var awayGoalsLabel = new Label();
            awayGoalsLabel.SetBinding(Label.TextProperty, new Binding("GoalAway"));
            awayGoalsLabel.Style = (Style)FindStaticResource("labelSmallStyle");
            scoreStack.Children.Add(awayGoalsLabel);
            matchGrid.Children.Add(scoreStack);

            root.Children.Add(matchGrid);

            // Push notification toggle
            var pushGrid = new CustomGrid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(pushGrid, 1);
            Grid.SetRow(pushGrid, 1);

            var pushStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(1)
            };
            pushStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("GlobalPushEnabled"));

            btnPushAltrePartite = new CustomImage
            {
                WidthRequest = 32d,
                HeightRequest = 32d
            };
            btnPushAltrePartite.SetValue(CachedImage.SourceProperty, ImageSource.FromFile("ic_check_circle_outline_black_48dp.png"));
            btnPushAltrePartite.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled"));
            btnPushAltrePartite.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            btnPushAltrePartite.SetBinding(CustomImage.TagProperty, new Binding("Id"));
            btnPushAltrePartite.Click += btnPushAltrePartite_Clicked;
            btnPushAltrePartite.Style = (Style)FindStaticResource("imageOptionStyle");
            pushStack.Children.Add(btnPushAltrePartite);

            pushGrid.Children.Add(pushStack);
            root.Children.Add(pushGrid);

            Content = root;
        }

        /// <summary>
        /// Both conditions must hold: the theme comes from the shared LiveScoreListViewModel
        /// resource and the push flag from the row's item, so theme "1" with push "False" gives the
        /// unchecked black icon.
        /// </summary>
        private MultiTrigger CreateOptionTrigger(string theme, string push, string image)
        {
            var trigger = new MultiTrigger(typeof(CustomImage));
            trigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("SfondoTema", source: FindStaticResource("LiveScoreListViewModel")),
                Value = theme
            });
            trigger.Conditions.Add(new BindingCondition { Binding = new Binding("NotifichePush"), Value = push });
            trigger.Setters.Add(new Setter { Property = CachedImage.SourceProperty, Value = ImageSource.FromFile(image) });
            return trigger;
        }

        /// <summary>
        /// Chooses the video icon by theme alone, so "0" gives the white icon.
        /// </summary>
        private DataTrigger CreateVideoTrigger(string theme, string image)
        {
            var trigger = new DataTrigger(typeof(CustomImage))
            {
                Binding = new Binding("SfondoTema", source: FindStaticResource("LiveScoreListViewModel")),
                Value = theme
            };
            trigger.Setters.Add(new Setter { Property = CachedImage.SourceProperty, Value = ImageSource.FromFile(image) });
            return trigger;
        }

        private object FindStaticResource(string key)
        {
            object value;
            // A local key hides an application key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key throws rather than returning null, so the failure happens while the
            // layout is built.
            throw new KeyNotFoundException(key);
        }
    }
}
