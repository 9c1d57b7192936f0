using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AR1100_Download;
using ARComm;
using Xunit;

// ARComm, the simulated controller and the form's delegates are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AR1100.Tests
{
    static class TestSupport
    {
        /// <summary>
        /// Runs Form1 as Program.Main does, on a UI thread of its own, hands it to p_test and
        /// closes it. Form1 never unsubscribes from IO's events, so they are cleared afterwards.
        /// </summary>
        public static void run_form(Action<Form1> p_test)
        {
            Form1 form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                form = new Form1();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(30000));
            try
            {
                p_test(form);
            }
            finally
            {
                form.Invoke((Action)form.Close);
                ui.Join();
                foreach (string name in new[] { "StatusMsgAvailable", "ErrorMsgAvailable", "FileStatusAvailable", "DownloadStatusAvailable" })
                {
                    typeof(IO).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
        }

        public static T on_ui<T>(Control p_control, Func<T> p_read)
        {
            return (T)p_control.Invoke(p_read);
        }

        public static bool wait_for(Func<bool> p_condition, int p_seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(p_seconds);
            while (!p_condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Writes a release of three Intel HEX files into a new folder and returns the BOOT file's
        /// path; p_expected gets every address and byte of the three. UPPER crosses 64 KiB, so it
        /// needs an extended linear address record.
        /// </summary>
        public static string make_release(Dictionary<int, byte> p_expected)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Random random = new Random(1100);
            var parts = new[] { Tuple.Create("BOOT", 0x000800, 100), Tuple.Create("LOWER", 0x001000, 300), Tuple.Create("UPPER", 0x00FFE0, 200) };
            foreach (var part in parts)
            {
                byte[] data = new byte[part.Item3];
                random.NextBytes(data);
                List<string> lines = new List<string>();
                for (int i = 0; i < data.Length; i += 16)
                {
                    int address = part.Item2 + i;
                    if (i == 0 || (address & 0xFFFF) == 0)
                    {
                        lines.Add(record(0, 0x04, new byte[] { 0, (byte)(address >> 16) }));
                    }
                    lines.Add(record(address & 0xFFFF, 0x00, data.Skip(i).Take(16).ToArray()));
                    for (int j = i; j < Math.Min(i + 16, data.Length); ++j)
                    {
                        p_expected[part.Item2 + j] = data[j];
                    }
                }
                lines.Add(record(0, 0x01, new byte[0]));
                File.WriteAllLines(Path.Combine(folder, "AR1100_" + part.Item1 + ".HEX"), lines);
            }
            return Path.Combine(folder, "AR1100_BOOT.HEX");
        }

        static string record(int p_address, byte p_type, byte[] p_data)
        {
            byte[] bytes = new byte[] { (byte)p_data.Length, (byte)(p_address >> 8), (byte)p_address, p_type }.Concat(p_data).ToArray();
            byte checksum = (byte)(-bytes.Sum(b => b));
            return ":" + BitConverter.ToString(bytes).Replace("-", "") + checksum.ToString("X2");
        }
    }
}
