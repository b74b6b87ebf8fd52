/*
 * Each test builds a converter, passes a value and an optional parameter through Conv, and checks
 * the result against the Xamarin.Forms type the view binds to: bool for visibility, LayoutOptions,
 * FontAttributes or a string. The favourite-team check reads the shared static
 * Global.SquadraPreferita, so that test sets it and puts the earlier value back in a finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElneRen;
using ElneRen.Common;
using ElneRen.Entities;
using Xamarin.Forms;
using Xunit;

namespace ElneRen.Tests
{
    // The rules of the value converters that the live-score, season and roster views rest on.
    public class ConvertersTests
    {
        /// <summary>
        /// Invariant culture keeps "1,234.50" and "6.3" independent of the machine's culture; the
        /// target type is just object, so each test casts the result itself.
        /// </summary>
        static object Conv(IValueConverter c, object value, object parameter = null) =>
            c.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        [Fact]
        public void VisibilityIsFalseForNothingAndInvertsWithBang()
        {
            var c = new IsVisibleConverter();
            // Null, "", zero and an empty list all count as nothing and hide; a non-empty string
            // and a non-zero double show.
            Assert.False((bool)Conv(c, null));
            Assert.False((bool)Conv(c, ""));
            Assert.False((bool)Conv(c, 0));
            Assert.False((bool)Conv(c, new List<int>()));
            Assert.True((bool)Conv(c, "x"));
            Assert.True((bool)Conv(c, 2.5));
            // The "!" parameter reverses the outcome, so null, which hides, turns visible.
            Assert.True((bool)Conv(c, null, "!"));
            Assert.False((bool)Conv(new ShowVideoIsVisibleConverter(), new List<string>()));
        }

        [Fact]
        public void LiveScoreEventsSplitTeamEventsFromMilestonesAndSides()
        {
            // 0-4: goal, yellow, red, player in, player out; anything else is a milestone of the match.
            Assert.True((bool)Conv(new EventoVisibilityConverter(), (int)TipoEvento.Goal));
            Assert.False((bool)Conv(new EventoVisibilityConverter(), (int)TipoEvento.NPres));
            Assert.True((bool)Conv(new EventoVisibilityConverter(), (int)TipoEvento.NPres, "!"));
            // The line converter is the reverse of the event one: 99, not a team event, shows the
            // line, and a substitution out hides it.
            Assert.True((bool)Conv(new VisibilityLineLiveScoreConverter(), 99));
            Assert.False((bool)Conv(new VisibilityLineLiveScoreConverter(), (int)TipoEvento.SostitutoEscie));
            // "A" is the home side, "B" the away side.
            Assert.True((bool)Conv(new VisibilityImageLiveScoreConverter(), "A", "imageLeft"));
            Assert.False((bool)Conv(new VisibilityImageLiveScoreConverter(), "A", "imageRight"));
            Assert.Equal(LayoutOptions.Start, Conv(new HorizontalAlignmentConverter(), "A"));
            Assert.Equal(LayoutOptions.End, Conv(new HorizontalAlignmentConverter(), "B"));
        }

        [Fact]
        public void FavouriteTeamIsBoldAndRosterShowsAverageRoleAndShirt()
        {
            var before = Global.SquadraPreferita;
            Global.SquadraPreferita = new SquadraEnt { Nome = "Sassuolo" };
            try
            {
                // Leading spaces and lower case still match "Sassuolo", so the comparison trims
                // and ignores case.
                Assert.Equal(FontAttributes.Bold, Conv(new FontWeigthConverter(), " sassuolo "));
                Assert.Equal(FontAttributes.None, Conv(new FontWeigthConverter(), "Bologna"));
            }
            finally { Global.SquadraPreferita = before; }

            // 6.26 lies off the .x5 midpoint, so one decimal gives "6.3" whatever the midpoint
            // rounding; null gives an empty string.
            Assert.Equal("6.3", Conv(new VotoMedioConverter(), 6.25 + 0.01));
            Assert.Equal("", Conv(new VotoMedioConverter(), null));
            // An unknown role comes back unchanged, while a known one is turned into something
            // else.
            Assert.Equal("Zorro", Conv(new RuoloConverter(), "Zorro"));
            Assert.NotEqual("Goalkeeper", Conv(new RuoloConverter(), "Goalkeeper"));
            Assert.True((bool)Conv(new MagliaVisibilityConverter(), 25));
            Assert.False((bool)Conv(new NumeroMagliaVisibilityConverter(), 0));
        }

        [Fact]
        public void FormatsUseTheirParameter()
        {
            Assert.Equal("2026-12-14", Conv(new DateTimeFormatConverter(), new DateTime(2026, 12, 14), "yyyy-MM-dd"));
            Assert.Equal("", Conv(new DateTimeFormatConverter(), null, "d"));
            Assert.Equal("1,234.50", Conv(new NumberFormatConverter(), 1234.5, "#,##0.00"));
        }
    }
}
