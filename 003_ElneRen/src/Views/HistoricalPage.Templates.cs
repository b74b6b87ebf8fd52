/*
 * Builds the list-cell templates for the season lists of the historical page. Both template
 * methods call one builder, whose flag only picks which click handler gets wired. Each cell holds
 * a rotated two-row grid with a styled button in the lower row. The grid and the button both bind
 * their tag to the whole item.
 */
using ElneRen.Common;
using ElneRen.UserControl;
using ElneRen.UserControl.Storico;
using ElneRen.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    public partial class HistoricalPage : PageBase
    {
        // Template delle stagioni della lista classifica
        private DataTemplate TemplateStagioneClassifica()
        {
            return CreaTemplateStagione(true);
        }

        // Template delle stagioni della lista marcatori
        private DataTemplate TemplateStagioneTopScores()
        {
            return CreaTemplateStagione(false);
        }

        private DataTemplate CreaTemplateStagione(bool classifica)
        {
            // The factory runs once for each cell created, so every row gets its own grid, button
            // and handler subscriptions.
            return new DataTemplate(() =>
            {
                var cella = new ViewCell { Height = 150d };

                var contenitore = new ContentView { Rotation = 90d };

                var griglia = new CustomGrid();
                // Binding to "." passes the whole bound item rather than one property, so a
                // handler can read the season from the sender.
                griglia.SetBinding(CustomGrid.TagProperty, ".");
                griglia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var pulsante = new ButtonControl
                {
                    Margin = new Thickness(0d, 0d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Style = TrovaStile("buttonPivotOn")
                };
                // Row 1 is the star row, so the fixed 20-unit row 0 stays an empty spacer above
                // the button.
                Grid.SetRow(pulsante, 1);
                pulsante.SetBinding(Button.TextProperty, "Nome");
                pulsante.SetBinding(VisualElement.OpacityProperty, "Opacity");
                pulsante.SetBinding(ButtonControl.TagProperty, ".");

                // The grid and the button get the same handler, so a tap on either one leads to
                // the same season action.
                if (classifica)
                {
                    griglia.Click += btnStagioneClassifica_Clicked;
                    pulsante.Clicked += btnStagioneClassifica_Clicked;
                }
                else
                {
                    griglia.Click += btnStagioneTopScores_Clicked;
                    pulsante.Clicked += btnStagioneTopScores_Clicked;
                }

                griglia.Children.Add(pulsante);
                contenitore.Content = griglia;
                cella.View = contenitore;
                return cella;
            });
        }

        private Style TrovaStile(string chiave)
        {
            object stile;
            // Page resources win over application resources for the same key, and "as Style" gives
            // null if the stored value is not a Style.
            if (Resources != null && Resources.TryGetValue(chiave, out stile))
                return stile as Style;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(chiave, out stile))
                return stile as Style;
            // With no match in either dictionary, the button keeps a null Style.
            return null;
        }
    }
}
