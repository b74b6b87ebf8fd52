/*
 * Builds, in code, the list cell for a requested series: a ViewCell holding a padded grid with one
 * 60-unit row, where the bound Descrizione text fills the star-width column, a CheckBox showing
 * the bound Checked value sits in the auto-width column, and a styled separator spans both.
 */
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class StagionePage : PageBase
	{
        private sealed partial class RichiestaSerieCellTemplate
        {
            internal object LoadDataTemplate()
            {
                var cellRichiestaSerie = new ViewCell();
                // A StyleId that is already set is kept.
                if (cellRichiestaSerie.StyleId == null)
                    cellRichiestaSerie.StyleId = "cellRichiestaSerie";

                var requestedSeriesGrid = new Grid
                {
                    Padding = new Thickness(30, 0)
                };
                requestedSeriesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                requestedSeriesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                requestedSeriesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

                var descrizioneLabel = new Label();
                Grid.SetColumn(descrizioneLabel, 0);
                // A dynamic resource lets the label pick up a replaced floatContentLabel2 style at
                // runtime.
                descrizioneLabel.SetDynamicResource(VisualElement.StyleProperty, "floatContentLabel2");
                descrizioneLabel.SetBinding(Label.TextProperty, "Descrizione");
                requestedSeriesGrid.Children.Add(descrizioneLabel);

                var checkedBox = new CheckBox();
                Grid.SetColumn(checkedBox, 1);
                // OneWay means ticking the box does not write back to Checked; only the bound item
                // changes it.
                checkedBox.SetBinding(CheckBox.IsCheckedProperty, "Checked", BindingMode.OneWay);
                checkedBox.VerticalOptions = LayoutOptions.Center;
                checkedBox.HorizontalOptions = LayoutOptions.Center;
                requestedSeriesGrid.Children.Add(checkedBox);

                var separator = new BoxView();
                // No row is set, so the separator shares row 0 with the label and the checkbox.
                Grid.SetColumnSpan(separator, 2);
                separator.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
                requestedSeriesGrid.Children.Add(separator);

                cellRichiestaSerie.View = requestedSeriesGrid;
                return cellRichiestaSerie;
            }
        }
    }
}
