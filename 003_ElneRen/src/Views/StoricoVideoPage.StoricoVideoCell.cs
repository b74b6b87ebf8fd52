/*
 * Builds in code the list cell for the video history page. Each cell is a three-row grid bound to
 * one video item: a half-transparent background behind the first two rows, the thumbnail, an info
 * row with date, title and a theme-dependent icon, and two ad banners in the last row. The grid,
 * the thumbnail and the icon all send taps to btnMostraVideo_Click, and each carries the bound
 * item in its Tag. Most colours, fonts and styles are dynamic resources, so they follow runtime
 * changes. The title style and the theme source are looked up once, when the cell is built.
 */
using FFImageLoading.Forms;
using ElneRen.Common;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    public partial class StoricoVideoPage : PageBase
    {
        /// <summary>
        /// Looks in the page's own resources first, then in the application's resources, and
        /// returns null when neither has the key. The value is read once, so later replacement of
        /// the entry does not reach whatever used it.
        /// </summary>
        private object TrovaRisorsaStatica(string chiave)
        {
            if (Resources != null && Resources.TryGetValue(chiave, out var valore))
                return valore;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(chiave, out valore))
                return valore;
            return null;
        }

        private ViewCell CreaCellaStoricoVideo()
        {
            var grigliaVideo = new CustomGrid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 5),
                HorizontalOptions = LayoutOptions.Fill
            };
            // Binding "." puts the whole bound item in Tag, so the shared click handler can tell
            // which video was tapped; the thumbnail and the icon do the same.
            grigliaVideo.SetBinding(CustomGrid.TagProperty, new Binding("."));
            grigliaVideo.Click += btnMostraVideo_Click;
            grigliaVideo.VerticalOptions = LayoutOptions.Center;
            // Row 0 holds the thumbnail, row 1 the info grid and row 2 the banners.
            grigliaVideo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grigliaVideo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grigliaVideo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grigliaVideo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var sfondo = new Grid
            {
                VerticalOptions = LayoutOptions.Fill
            };
            // Spanning rows 0 and 1 puts the tint behind the thumbnail and the info but not behind
            // the banners. It is added first so it draws beneath them.
            Grid.SetRowSpan(sfondo, 2);
            Grid.SetColumnSpan(sfondo, 1);
            sfondo.SetDynamicResource(VisualElement.BackgroundColorProperty, "notificationbackcolor");
            sfondo.Opacity = 0.5;
            grigliaVideo.Children.Add(sfondo);

            var anteprima = new CustomImage();
            Grid.SetColumn(anteprima, 0);
            anteprima.Margin = new Thickness(0);
            anteprima.Aspect = Aspect.Fill;
            anteprima.HorizontalOptions = LayoutOptions.Start;
            anteprima.VerticalOptions = LayoutOptions.Start;
            // A fixed 440x240 request with Aspect.Fill stretches every thumbnail to that box,
            // whatever the proportions of the source.
            anteprima.WidthRequest = 440;
            anteprima.HeightRequest = 240;
            anteprima.SetBinding(CachedImage.SourceProperty, new Binding("Thumbnail"));
            anteprima.SetBinding(CustomImage.TagProperty, new Binding("."));
            anteprima.Click += btnMostraVideo_Click;
            grigliaVideo.Children.Add(anteprima);

            var grigliaInfo = new Grid
            {
                Margin = new Thickness(5, 0)
            };
            Grid.SetRow(grigliaInfo, 1);
            // The date column is a fixed 100 units, the title takes the remaining width and the
            // icon column sizes to its content.
            grigliaInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grigliaInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grigliaInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var labelData = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetColumn(labelData, 0);
            labelData.SetDynamicResource(Label.FontSizeProperty, "fontsmall");
            labelData.SetBinding(Label.TextProperty, new Binding("DataMatch"));
            labelData.SetDynamicResource(VisualElement.StyleProperty, "labelStoricoVideoBold");
            grigliaInfo.Children.Add(labelData);

            var labelTitolo = new Label();
            Grid.SetColumn(labelTitolo, 1);
            labelTitolo.SetDynamicResource(Label.FontSizeProperty, "fontsmall");
            labelTitolo.LineBreakMode = LineBreakMode.WordWrap;
            labelTitolo.VerticalOptions = LayoutOptions.Start;
            labelTitolo.HorizontalOptions = LayoutOptions.Fill;
            // Unlike the date label, this style is set once from the lookup. If the key is
            // missing, the as-cast yields null and the label keeps its default style.
            labelTitolo.Style = TrovaRisorsaStatica("labelStoricoVideo") as Style;
            labelTitolo.SetBinding(Label.TextProperty, new Binding("Title"));
            grigliaInfo.Children.Add(labelTitolo);

            var iconaVideo = new CustomImage();
            Grid.SetColumn(iconaVideo, 2);
            iconaVideo.SetBinding(CustomImage.TagProperty, new Binding("."));
            iconaVideo.HeightRequest = 32;
            iconaVideo.WidthRequest = 32;
            iconaVideo.HorizontalOptions = LayoutOptions.End;
            iconaVideo.VerticalOptions = LayoutOptions.Center;
            iconaVideo.Click += btnMostraVideo_Click;

            // Both triggers bind to SfondoTema on the "StoricoViewModel" resource, not on the
            // cell's item. A value of "0" selects the white icon and "1" the black one; any other
            // value matches neither, and the icon then has no source set.
            var triggerTemaScuro = new DataTrigger(typeof(CustomImage))
            {
                Binding = new Binding("SfondoTema", source: TrovaRisorsaStatica("StoricoViewModel")),
                Value = "0"
            };
            triggerTemaScuro.Setters.Add(new Setter
            {
                Property = CachedImage.SourceProperty,
                Value = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_video_library_white_48dp.png")
            });
            iconaVideo.Triggers.Add(triggerTemaScuro);

            var triggerTemaChiaro = new DataTrigger(typeof(CustomImage))
            {
                Binding = new Binding("SfondoTema", source: TrovaRisorsaStatica("StoricoViewModel")),
                Value = "1"
            };
            triggerTemaChiaro.Setters.Add(new Setter
            {
                Property = CachedImage.SourceProperty,
                Value = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_video_library_black_48dp.png")
            });
            iconaVideo.Triggers.Add(triggerTemaChiaro);

            grigliaInfo.Children.Add(iconaVideo);
            grigliaVideo.Children.Add(grigliaInfo);

            // Both banners share row 2, and each one's visibility comes from its own flag on the
            // item.
            var bannerGMS = new CustomAdGMSView();
            Grid.SetRow(bannerGMS, 2);
            bannerGMS.SetBinding(VisualElement.IsVisibleProperty, new Binding("BannerGMSIsVisible"));
            bannerGMS.Margin = new Thickness(0, 5);
            // Both banners are given the "medium" unit size.
            bannerGMS.SetValue(CustomAdGMSView.AdUnitSizeProperty, "medium");
            grigliaVideo.Children.Add(bannerGMS);

            var bannerHMS = new CustomAdHMSView();
            Grid.SetRow(bannerHMS, 2);
            bannerHMS.SetBinding(VisualElement.IsVisibleProperty, new Binding("BannerHMSIsVisible"));
            bannerHMS.Margin = new Thickness(0, 5);
            bannerHMS.SetValue(CustomAdHMSView.AdUnitSizeProperty, "medium");
            grigliaVideo.Children.Add(bannerHMS);

            return new ViewCell { View = grigliaVideo };
        }
    }
}
