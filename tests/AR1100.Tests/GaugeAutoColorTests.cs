/*
 * Checks that GaugeAutoColor restyles Form1's gauges for the chosen gauge type and theme, and that
 * a running form loads only the colour properties its serializer filter names.
 */
using System.Drawing;
using System.Linq;
using AR1100_Download;
using Dundas.Gauges.Utilities;
using Dundas.Gauges.WinControl;
using Xunit;
using static AR1100.Tests.TestSupport;

namespace AR1100.Tests
{
    public class GaugeAutoColorTests
    {
        static GaugeContainer gauges_of_a_new_form()
        {
            // The form is built but never shown or run; only its gauge container is used.
            return (GaugeContainer)new Form1().Controls["gaugeContainer1"];
        }

        [Fact]
        public void Theme_for_all_gauges_styles_every_gauge()
        {
            GaugeContainer gauges = gauges_of_a_new_form();

            // With GaugeType.All the theme has to reach the circular gauge and every linear gauge
            // alike.
            GaugeAutoColor.AutoColor(gauges, GaugeType.All, GaugeColorTheme.Midnight);

            CircularGauge circular = gauges.CircularGauges["Default"];
            Assert.Equal(Color.DimGray, circular.BackFrame.FrameColor);
            Assert.Equal(Color.FromArgb(65, 140, 240), circular.Pointers["Default"].FillGradientEndColor);
            Assert.All(gauges.LinearGauges, linear =>
            {
                Assert.Equal(Color.Silver, linear.BackFrame.FrameGradientEndColor);
                Assert.Equal(Color.FromArgb(128, 255, 255, 255), linear.Scales["Default"].FillColor);
            });
            // later loads of saved gauge state are not run as templates
            Assert.False(gauges.Serializer.TemplateMode);
        }

        [Fact]
        public void Circular_theme_leaves_linear_gauges_alone()
        {
            GaugeContainer gauges = gauges_of_a_new_form();
            // Four colours are captured per linear gauge; xUnit compares the arrays by content, so
            // a change to any one of them fails the final check.
            var before = gauges.LinearGauges.Select(g => new[] { g.BackFrame.FrameColor, g.BackFrame.BackColor, g.Scales[0].FillColor, g.Pointers[0].FillColor }).ToList();

            GaugeAutoColor.AutoColor(gauges, GaugeType.Circular, GaugeColorTheme.Midnight);

            Assert.Equal(Color.DimGray, gauges.CircularGauges["Default"].BackFrame.FrameColor);
            Assert.Equal(before, gauges.LinearGauges.Select(g => new[] { g.BackFrame.FrameColor, g.BackFrame.BackColor, g.Scales[0].FillColor, g.Pointers[0].FillColor }).ToList());
        }

        [Fact]
        public void Loaded_form_takes_only_the_colours_the_filter_names()
        {
            // A HID controller is plugged in before the form runs.
            Tub.Controller.Reset("hid");
            run_form(form =>
            {
                GaugeContainer gauges = (GaugeContainer)form.Controls["gaugeContainer1"];
                LinearPointer download = on_ui(form, () => gauges.LinearGauges["Download"].Pointers["Default"]);

                // The download bar's pointer and the circular pointer end with the same partly
                // transparent white fill.
                Assert.Equal(Color.FromArgb(220, 255, 255, 255), download.FillColor);
                Assert.Equal(download.FillColor, gauges.CircularGauges["Default"].Pointers["Default"].FillColor);
                // the template's ThermometerBackColor="" is not in SerializableContent
                Assert.Equal(Color.FromArgb(0, 0, 0, 0), gauges.LinearGauges["Read"].Pointers["Default"].ThermometerBackColor);
            });
        }
    }
}
