/*
 * Builds the DataTemplates the page uses for its list cells. Each template wraps a lambda that
 * runs for every cell the list creates, so each cell gets its own fresh view and event handlers.
 * Cells bind to their list item, and taps or clicks go to the page's handlers. Styles are found
 * through FindResource, which checks page resources before application resources.
 */
using ElneRen.UserControl;
using ElneRen.UserControl.Stagione;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class StagionePage : PageBase
    {
        private DataTemplate CreateNextMatchTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell { StyleId = "cellCalendario" };
                // ClassId carries the item's Id so the tap handler can tell which row was tapped.
                cell.SetBinding(Element.ClassIdProperty, "Id");
                cell.Tapped += cellCalendario_Tapped;
                cell.View = new NextMatchSingleView();
                return cell;
            });
        }

        private DataTemplate CreateGiornataTemplate()
        {
            return new DataTemplate(() => new ViewCell { View = new GiornateSingleView() });
        }

        private DataTemplate CreateClassificaGruppoTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new CustomGrid();
                // Tag holds the whole bound item, and the grid and the button share one click
                // handler, so a click on either reaches the same code with the item attached.
                grid.SetBinding(CustomGrid.TagProperty, new Binding("."));
                grid.Click += btnClassificaGruppo_Clicked;
                // A fixed 20-unit first row leaves space above the button, which is placed in the
                // second row.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var button = new ButtonControl
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(button, 1);
                button.SetBinding(Button.TextProperty, "Nome");
                button.SetBinding(VisualElement.OpacityProperty, "Opacity");
                button.Clicked += btnClassificaGruppo_Clicked;
                button.Style = (Style)FindResource("buttonPivotOn");
                button.SetBinding(ButtonControl.TagProperty, new Binding("."));
                grid.Children.Add(button);

                // The grid is rotated 90 degrees inside a cell 150 units high, so it is laid out
                // sideways.
                var content = new ContentView { Rotation = 90, Content = grid };
                return new ViewCell { Height = 150, View = content };
            });
        }

        private DataTemplate CreateClassificaTemplate()
        {
            return new DataTemplate(() => new ViewCell { StyleId = "cellClassifica", View = new ClassificaSingleView() });
        }

        private DataTemplate CreateTopScoresTemplate()
        {
            return new DataTemplate(() => new ViewCell { StyleId = "cellTopScores", View = new TopScoreSingleView() });
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // When the page has no such key, application resources are used, and their indexer
            // throws KeyNotFoundException if the key is missing there too.
            return Application.Current.Resources[key];
        }
    }
}
