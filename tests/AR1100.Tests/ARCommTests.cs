/*
 * Drives the ARComm IO, Device and Bootloader calls against the simulated controller and checks
 * each result through both the library's return values and the controller's own fields. Tests
 * reset the controller first, since Reset drops any open link. Handlers added to static events are
 * removed in finally blocks, so none outlives its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ARComm;
using Xunit;
using static AR1100.Tests.TestSupport;

namespace AR1100.Tests
{
    public class ARCommTests
    {
        /// <summary>
        /// Reset closes the link and sets the product id, so determineCommMode has to find the
        /// controller afresh; asserting the mode here stops a test early if the wrong device
        /// answers.
        /// </summary>
        static void find_controller(string p_state, IO.COMM_MODE p_mode)
        {
            Tub.Controller.Reset(p_state);
            Assert.Equal((int)p_mode, IO.determineCommMode());
        }

        [Fact]
        public void Reads_the_firmware_version()
        {
            find_controller("hid", IO.COMM_MODE.HID);
            string version = "";
            byte major = 0;

            // The version reply carries major 1 and minor 5, which comes back as "1.05", with the
            // major byte also returned on its own.
            Assert.True(Bootloader.Read_AR1100_FW_Version(ref version, ref major));
            Assert.Equal("1.05", version);
            Assert.Equal(1, major);
        }

        [Fact]
        public void Switches_the_USB_mode()
        {
            find_controller("digitizer", IO.COMM_MODE.DIGITIZER);

            // Each switch makes the controller enumerate under a new product id (0x0C02 for mouse,
            // 0x0C01 for HID) and drops the link, so the mode is found again before the next step.
            Assert.True(Device.switch_ar1100_to_Mouse());
            Assert.Equal((int)IO.COMM_MODE.MOUSE, IO.determineCommMode());
            Assert.True(Device.switch_ar1100_to_HID());
            Assert.Equal((int)IO.COMM_MODE.HID, IO.determineCommMode());
        }

        [Fact]
        public void Turns_touch_off_and_on()
        {
            find_controller("hid", IO.COMM_MODE.HID);

            Assert.True(IO.EnableDisableTouch(false));
            // The disable and enable commands only flip TouchEnabled, so the test reads that field
            // straight after each call.
            Assert.False(Tub.Controller.TouchEnabled);
            Assert.True(IO.EnableDisableTouch(true));
            Assert.True(Tub.Controller.TouchEnabled);
        }

        [Fact]
        public void Writes_reads_saves_and_loads_the_EEPROM()
        {
            find_controller("hid", IO.COMM_MODE.HID);
            // The cast wraps i * 7 + 3 modulo 256, so i = 37 gives 262 and stores 6; neighbouring
            // bytes always differ, so a byte at the wrong offset shows up.
            byte[] image = Enumerable.Range(0, IO.EEPROM_SIZE).Select(i => (byte)(i * 7 + 3)).ToArray();
            byte[] read = new byte[IO.EEPROM_SIZE];
            byte[] loaded = new byte[IO.EEPROM_SIZE];
            string file = Path.GetTempFileName();

            Assert.True(IO.WriteEEPROM(ref image));
            // The write is checked against the controller's memory before any read, so a failure
            // in either direction shows up on its own.
            Assert.Equal(image, Tub.Controller.Eeprom);
            Assert.True(IO.ReadEEPROM(ref read));
            Assert.Equal(image, read);
            Assert.True(IO.copy_EE_array_to_file(file, ref read));
            Assert.True(IO.copy_EE_file_to_array(file, ref loaded));
            Assert.Equal(image, loaded);
        }

        [Fact]
        public void ReadEEPROM_fails_when_a_segment_reply_is_lost()
        {
            Tub.Controller.Reset("hid");
            // Counts every reply the controller queues; add_to_FIFO raises the event after the
            // bytes are in, so clearing on the third drops that very reply.
            int replies = 0;
            // runs before IO's handler, which determineCommMode subscribes afresh; reply 3 (after
            // the touch disable and segment 0) never reaches IO
            Tub.USBRead.ReadFIFOUpdated lose_one = n => { if (++replies == 3) Tub.USBRead.Clear_Read_FIFO(); };
            Tub.USBRead.FIFOHasBeenUpdated += lose_one;
            try
            {
                IO.determineCommMode();
                byte[] read = new byte[IO.EEPROM_SIZE];

                Assert.False(IO.ReadEEPROM(ref read));
            }
            finally
            {
                // Left subscribed, this handler would go on clearing the FIFO in later tests.
                Tub.USBRead.FIFOHasBeenUpdated -= lose_one;
            }
        }

        [Theory]
        [InlineData("checksum", "bad record or checksum at line 2")]
        [InlineData("sibling", "AR1100_UPPER.HEX' does not exist")]
        [InlineData("unplugged", "not found in HID mode")]
        public void Failed_download_is_reported(string p_fault, string p_error)
        {
            Tub.Controller.Reset(p_fault == "unplugged" ? "none" : "hid");
            string boot_file = make_release(new Dictionary<int, byte>());
            string lower_file = boot_file.Replace("BOOT", "LOWER");
            if (p_fault == "checksum")
            {
                string[] lines = File.ReadAllLines(lower_file);
                lines[1] = lines[1].Substring(0, 9) + (lines[1][9] == '0' ? '1' : '0') + lines[1].Substring(10);
                File.WriteAllLines(lower_file, lines);
            }
            if (p_fault == "sibling")
            {
                File.Delete(boot_file.Replace("BOOT", "UPPER"));
            }
            List<string> errors = new List<string>();
            int final_status = -1;
            ManualResetEvent done = new ManualResetEvent(false);
            IO.ErrorMsg on_error = message => errors.Add(message);
            // Only the first status other than UPDATE_IN_PROGRESS is kept; it releases the wait
            // below.
            IO.DownloadStatus on_status = (status, file) =>
            {
                if (status != (int)IO.DOWNLOAD_STATUS.UPDATE_IN_PROGRESS)
                {
                    final_status = status;
                    done.Set();
                }
            };
            IO.ErrorMsgAvailable += on_error;
            IO.DownloadStatusAvailable += on_status;
            try
            {
                Bootloader.Load_AR1100_Firmware(boot_file, 1);

                Assert.True(done.WaitOne(30000));
                Assert.Equal((int)IO.DOWNLOAD_STATUS.UPDATE_FAILURE, final_status);
                Assert.Contains(errors, e => e.Contains(p_error));
                // Flash only takes bytes on a flush command, so an empty dictionary shows nothing
                // was committed before the failure.
                Assert.Empty(Tub.Controller.Flash);
            }
            finally
            {
                IO.ErrorMsgAvailable -= on_error;
                IO.DownloadStatusAvailable -= on_status;
            }
        }
    }
}
