/*
 * Runs Form1 on its own UI thread against the simulated controller and drives it as a user would:
 * it checks the status text after start, then picks a release in the open dialog and follows a
 * download to its end. Each read of a control goes through on_ui, and the controller's flash and
 * product id are checked after the form has closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dundas.Gauges.WinControl;
using Xunit;
using static AR1100.Tests.TestSupport;

namespace AR1100.Tests
{
    public class FormTests
    {
        [Theory]
        [InlineData("hid", "AR1100 found, ready for download.")]
        [InlineData("none", "Cannot communicate with AR1100.")]
        public void Start_reports_the_controller(string p_state, string p_status)
        {
            Tub.Controller.Reset(p_state);
            run_form(form =>
            {
                Control status = form.Controls["label_Status"];
                // Polls for up to 20 s; on failure the assertion message is the label's last text.
                Assert.True(wait_for(() => on_ui(form, () => status.Text).StartsWith(p_status), 20), on_ui(form, () => status.Text));
            });
        }

        [Fact]
        public void Download_programs_all_three_files_and_restores_digitizer_mode()
        {
            Tub.Controller.Reset("digitizer");
            Dictionary<int, byte> expected = new Dictionary<int, byte>();
            string boot_file = make_release(expected);

            run_form(form =>
            {
                GaugeContainer gauges = (GaugeContainer)form.Controls["gaugeContainer1"];
                Button download = (Button)form.Controls["button_Download"];
                // the mode switch on load waits 10 s on the UI thread
                Assert.True(wait_for(() => on_ui(form, () => form.Controls["label_Status"].Text).Contains("ready for download"), 30));

                // the user picks the BOOT file in the dialog that 'Download Firmware' opens
                Timer pick = new Timer { Interval = 200 };
                // A Windows Forms timer ticks on the UI thread, so it keeps firing while a modal
                // dialog runs; it stops itself before filling in the name, so the file is opened
                // once.
                pick.Tick += (s, e) =>
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        // The exact-type check passes over ComboBox subclasses and keeps the
                        // editable name box.
                        ComboBox name = all_controls(dialog).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                        Button open = all_controls(dialog).OfType<Button>().FirstOrDefault(b => b.Text.Contains("Open"));
                        if (name != null && open != null)
                        {
                            pick.Stop();
                            name.Text = boot_file;
                            open.PerformClick();
                        }
                    }
                };
                // BeginInvoke lets the test thread go on polling while the click, and any dialog
                // it opens, run on the UI thread.
                form.BeginInvoke((Action)(() => { pick.Start(); download.PerformClick(); }));

                Func<Color> file_light = () => on_ui(form, () => gauges.StateIndicators[0].FillColor);
                Assert.True(wait_for(() => file_light() == Color.LawnGreen || file_light() == Color.Red, 60));
                Assert.True(file_light() == Color.LawnGreen, on_ui(form, () => form.Controls["label_Status"].Text));
                // 3 matches the three HEX files make_release writes.
                Assert.Equal(3, on_ui(form, () => gauges.CircularGauges["Default"].Pointers["Default"].Value));
                foreach (string bar in new[] { "Download", "Read", "Verify" })
                {
                    Assert.Equal(100, on_ui(form, () => gauges.LinearGauges[bar].Pointers["Default"].Value));
                }
                Assert.True(on_ui(form, () => download.Enabled && form.Controls["button_Find"].Enabled));
            });

            // make_release wrote 600 bytes at separate addresses (100 + 300 + 200), so equal
            // counts plus equal values mean nothing else reached flash.
            Assert.Equal(expected.Count, Tub.Controller.Flash.Count);
            Assert.All(expected, pair => Assert.Equal(pair.Value, Tub.Controller.Flash[pair.Key]));
            Assert.False(Tub.Controller.InBootLoader);
            // 0x0C03 is the digitizer id Reset gave the controller, so the form left the boot
            // loader and returned it to that mode.
            Assert.Equal(0x0C03, Tub.Controller.ProductId);
        }

        static IEnumerable<Control> all_controls(Control p_parent)
        {
            // Depth first: each control is followed by all of its descendants.
            return p_parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all_controls(c)));
        }
    }
}
