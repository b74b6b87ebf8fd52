/*
 * Builds its star images itself, one for each of NumeroStelle, each tagged in ClassId with its
 * 1-based number and wired to one tap handler. A tap writes that number into ActualStar before
 * Click is raised, so Click handlers already see the new rating, and the property's change
 * callback refreshes the opacities. Changing NumeroStelle rebuilds all the stars and reapplies the
 * current rating.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    /// <summary>
    /// A row of NumeroStelle stars for rating. Tapping star n sets ActualStar to "n" (as text)
    /// and raises Click; stars up to ActualStar are shown full, the others faded.
    /// </summary>
    public class StarControl : StackLayout
    {
        public delegate void ClickHandler(object sender, EventArgs e);
        public event ClickHandler Click;

        public static readonly BindableProperty ActualStarProperty = BindableProperty.Create(propertyName: "ActualStar", returnType: typeof(string), declaringType: typeof(StarControl), defaultValue: "0",
            propertyChanged: (b, o, n) => ((StarControl)b).AggiornaStelle());
        public static readonly BindableProperty NumeroStelleProperty = BindableProperty.Create(propertyName: "NumeroStelle", returnType: typeof(int), declaringType: typeof(StarControl), defaultValue: 5,
            propertyChanged: (b, o, n) => ((StarControl)b).CreaStelle());

        public StarControl()
        {
            Orientation = StackOrientation.Horizontal;
            // Called directly because the property-changed callback does not fire for the default
            // of 5.
            CreaStelle();
        }

        public string ActualStar
        {
            get { return (string)GetValue(ActualStarProperty); }
            set { SetValue(ActualStarProperty, value); }
        }
        public int NumeroStelle
        {
            get { return (int)GetValue(NumeroStelleProperty); }
            set { SetValue(NumeroStelleProperty, value); }
        }

        void CreaStelle()
        {
            // Dropping the old images, together with their tap handlers, keeps a rebuild from
            // leaving duplicate stars.
            Children.Clear();
            for (int i = 1; i <= NumeroStelle; i++)
            {
                var stella = new Image { Source = "stella.png", WidthRequest = 32, HeightRequest = 32, ClassId = i.ToString(CultureInfo.InvariantCulture) };
                var tap = new TapGestureRecognizer();
                tap.Tapped += Stella_Tapped;
                stella.GestureRecognizers.Add(tap);
                Children.Add(stella);
            }
            AggiornaStelle();
        }

        void AggiornaStelle()
        {
            // Null, or anything that is not a whole number in invariant form (such as "3.5"),
            // parses as 0, so every star is faded. "3" out of 5 lights indices 0 to 2, the first
            // three stars.
            int.TryParse(ActualStar, NumberStyles.Integer, CultureInfo.InvariantCulture, out int voto);
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Opacity = i < voto ? 1.0 : 0.3;
            }
        }

        void Stella_Tapped(object sender, EventArgs e)
        {
            // Tapping the star already selected sets the same value, so the change callback does
            // not run, but Click is still raised.
            ActualStar = ((View)sender).ClassId;
            Click?.Invoke(this, e);
        }
    }
}
