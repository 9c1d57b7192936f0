using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ARComm
{
    public class Bootloader
    {
        // boot loader commands
        const byte WRITE_CMD = 0xF2;
        const byte READ_CMD = 0xF3;
        const byte FLUSH_CMD = 0xF4;
        const byte WRITE_MODE_CMD = 0xF5;

        // WRITE_MODE codes: what the boot loader programs, or 0x00 to run the application
        const byte NORMAL_APPLICATION = 0x00;
        const byte UPPER_APPLICATION = 0x01;
        const byte LOWER_APPLICATION = 0x02;
        const byte TEMPORARY_BOOT_MODULE = 0x03;

        // data bytes in one WRITE or READ
        const int CHUNK_SIZE = 32;

        public static bool Read_AR1100_FW_Version(ref string p_version, ref byte p_maj_version)
        {
            byte[] buffer_out = new byte[8];
            buffer_out[0] = IO.m_SYNC;
            buffer_out[1] = 1; // byteCount - 2 (cmd size)
            buffer_out[2] = IO.READ_FW_CMD;

            // the reply data is MAJ, MIN and TYPE
            if (send_command(3, ref buffer_out, 3))
            {
                p_maj_version = IO.m_read_data[4];
                p_version = string.Format("{0}.{1:D2}", IO.m_read_data[4], IO.m_read_data[5]);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts the download of a release in the background and returns at once. A release is
        /// three Intel HEX files in one folder: the selected one ending in BOOT.HEX, then the same
        /// name ending in LOWER.HEX and UPPER.HEX. Progress and the result come only through IO's
        /// events.
        /// </summary>
        public static void Load_AR1100_Firmware(string p_file_name, int p_timeout_seconds)
        {
            System.Threading.Thread thread = new System.Threading.Thread(() => download(p_file_name, p_timeout_seconds));
            thread.IsBackground = true;
            thread.Start();
        }

        private static void download(string p_file_name, int p_timeout_seconds)
        {
            string file_name = p_file_name;
            byte[] mode_codes = { TEMPORARY_BOOT_MODULE, LOWER_APPLICATION, UPPER_APPLICATION };
            string[] file_names = null;
            SortedDictionary<int, byte>[] images = new SortedDictionary<int, byte>[3];
            string version = "";
            byte maj_version = 0;
            bool ok = p_file_name.ToUpper().EndsWith("BOOT.HEX");

            try
            {
                if (ok)
                {
                    string stem = p_file_name.Substring(0, p_file_name.Length - "BOOT.HEX".Length);
                    file_names = new string[] { p_file_name, stem + "LOWER.HEX", stem + "UPPER.HEX" };
                }
                else
                {
                    IO.display_error_string(string.Format("Error C-170, file '{0}' does not end in BOOT.HEX.", p_file_name));
                }

                // all three files are read before the device is touched
                for (int i = 0; ok && i < 3; ++i)
                {
                    file_name = file_names[i];
                    ok = read_hex_file(file_name, ref images[i]);
                }

                ok = ok && wait_for_device(p_timeout_seconds, false, ref version, ref maj_version) &&
                     write_mode(TEMPORARY_BOOT_MODULE) && wait_for_device(p_timeout_seconds, false, ref version, ref maj_version);

                for (int i = 0; ok && i < 3; ++i)
                {
                    file_name = file_names[i];
                    IO.send_status_info((int)IO.DOWNLOAD_STATUS.UPDATE_IN_PROGRESS, file_name);
                    ok = write_mode(mode_codes[i]) && program_file(i + 1, images[i]);
                }

                ok = ok && write_mode(NORMAL_APPLICATION) && wait_for_device(p_timeout_seconds, true, ref version, ref maj_version);
            }
            catch (System.Exception ex)
            {
                IO.display_error_string(string.Format("Error '{0}' downloading file '{1}'.", ex.Message, file_name));
                ok = false;
            }

            if (ok)
            {
                IO.display_status_string(false, string.Format("Firmware download complete - AR1100 FW Ver: {0}", version));
                IO.send_status_info((int)IO.DOWNLOAD_STATUS.UPDATE_COMPLETE, file_name);
            }
            else
            {
                IO.send_status_info((int)IO.DOWNLOAD_STATUS.UPDATE_FAILURE, file_name);
            }
        }

        /// <summary>
        /// Reads the data records (00) of an Intel HEX file into address/byte pairs, following
        /// extended linear address records (04) up to the end-of-file record (01). Each record's
        /// bytes, checksum included, must add up to 0.
        /// </summary>
        private static bool read_hex_file(string p_file_name, ref SortedDictionary<int, byte> p_image)
        {
            if (!File.Exists(p_file_name))
            {
                IO.display_error_string(string.Format("Error - File '{0}' does not exist.", p_file_name));
                return false;
            }

            p_image = new SortedDictionary<int, byte>();
            string error = "no end-of-file record";
            int upper_address = 0;
            int line_number = 0;

            foreach (string text in File.ReadAllLines(p_file_name))
            {
                line_number++;
                string line = text.Trim();
                if (line == "")
                {
                    continue;
                }

                byte[] record = null;
                try
                {
                    if (line[0] == ':' && line.Length % 2 == 1)
                    {
                        record = Enumerable.Range(0, line.Length / 2).Select(i => Convert.ToByte(line.Substring(1 + 2 * i, 2), 16)).ToArray();
                    }
                }
                catch (FormatException)
                {
                }

                // record: count, address high, address low, type, data, checksum
                if (record == null || record.Length < 5 || record.Length != record[0] + 5 || (record.Sum(b => b) & 0xFF) != 0)
                {
                    error = string.Format("bad record or checksum at line {0}", line_number);
                    break;
                }

                int address = upper_address + ((record[1] << 8) | record[2]);

                if (record[3] == 0x00)
                {
                    for (int i = 0; i < record[0]; ++i)
                    {
                        p_image[address + i] = record[4 + i];
                    }
                }
                else if (record[3] == 0x01)
                {
                    error = (p_image.Count == 0) ? "no data" : null;
                    break;
                }
                // the device takes 24-bit addresses
                else if (record[3] == 0x04 && record[0] == 2 && record[4] == 0)
                {
                    upper_address = record[5] << 16;
                }
                else
                {
                    error = string.Format("unsupported record at line {0}", line_number);
                    break;
                }
            }

            if (error != null)
            {
                IO.display_error_string(string.Format("Error C-171, {0} in file '{1}'.", error, p_file_name));
            }

            return error == null;
        }

        /// <summary>
        /// Writes the image in chunks of contiguous addresses, flushes, then reads it back and
        /// compares. The last report of each section is 100.
        /// </summary>
        private static bool program_file(int p_file_number, SortedDictionary<int, byte> p_image)
        {
            List<KeyValuePair<int, byte[]>> chunks = new List<KeyValuePair<int, byte[]>>();
            List<byte> bytes = new List<byte>();
            int start = 0;
            foreach (KeyValuePair<int, byte> pair in p_image)
            {
                if (bytes.Count == CHUNK_SIZE || (bytes.Count > 0 && pair.Key != start + bytes.Count))
                {
                    chunks.Add(new KeyValuePair<int, byte[]>(start, bytes.ToArray()));
                    bytes.Clear();
                }
                if (bytes.Count == 0)
                {
                    start = pair.Key;
                }
                bytes.Add(pair.Value);
            }
            chunks.Add(new KeyValuePair<int, byte[]>(start, bytes.ToArray()));

            byte[] buffer_out = new byte[7 + CHUNK_SIZE];
            buffer_out[0] = IO.m_SYNC;
            int done = 0;
            int last_percent = -1;

            foreach (KeyValuePair<int, byte[]> chunk in chunks)
            {
                set_address_packet(ref buffer_out, WRITE_CMD, chunk.Key, chunk.Value.Length);
                buffer_out[1] = (byte)(5 + chunk.Value.Length); // byteCount - 2 (cmd, address, count, data)
                chunk.Value.CopyTo(buffer_out, 7);

                if (!send_command((byte)(7 + chunk.Value.Length), ref buffer_out, 0))
                {
                    IO.display_error_string(string.Format("Error C-173, writing address 0x{0:X6} of file {1}", chunk.Key, p_file_number));
                    return false;
                }
                done += chunk.Value.Length;
                send_progress(p_file_number, IO.DOWNLOAD_SECTION.ERASE_WRITE, done * 100 / p_image.Count, ref last_percent);
            }

            buffer_out[1] = 1;
            buffer_out[2] = FLUSH_CMD;
            if (!send_command(3, ref buffer_out, 0))
            {
                IO.display_error_string(string.Format("Error C-174, flushing file {0}", p_file_number));
                return false;
            }

            done = 0;
            last_percent = -1;
            foreach (KeyValuePair<int, byte[]> chunk in chunks)
            {
                set_address_packet(ref buffer_out, READ_CMD, chunk.Key, chunk.Value.Length);
                buffer_out[1] = 5; // byteCount - 2 (cmd, address, count)

                if (!send_command(7, ref buffer_out, (uint)chunk.Value.Length) ||
                    !IO.m_read_data.Skip(4).Take(chunk.Value.Length).SequenceEqual(chunk.Value))
                {
                    IO.display_error_string(string.Format("Error C-175, verify failed at address 0x{0:X6} of file {1}", chunk.Key, p_file_number));
                    return false;
                }
                done += chunk.Value.Length;
                send_progress(p_file_number, IO.DOWNLOAD_SECTION.VERIFY, done * 100 / p_image.Count, ref last_percent);
            }

            return true;
        }

        private static void set_address_packet(ref byte[] p_buffer, byte p_cmd, int p_address, int p_count)
        {
            p_buffer[2] = p_cmd;
            p_buffer[3] = (byte)(p_address >> 16);
            p_buffer[4] = (byte)(p_address >> 8);
            p_buffer[5] = (byte)p_address;
            p_buffer[6] = (byte)p_count;
        }

        // only whole percent steps are reported
        private static void send_progress(int p_file_number, IO.DOWNLOAD_SECTION p_section, int p_percent, ref int p_last_percent)
        {
            if (p_percent != p_last_percent)
            {
                IO.send_progress_info(p_file_number, (int)p_section, p_percent);
                p_last_percent = p_percent;
            }
        }

        private static bool write_mode(byte p_mode_code)
        {
            byte[] buffer_out = { IO.m_SYNC, 5, WRITE_MODE_CMD, 0, 0, 0, p_mode_code };

            if (send_command(7, ref buffer_out, 0))
            {
                return true;
            }

            IO.display_error_string(string.Format("Error C-176, no reply to write mode 0x{0:X2}", p_mode_code));
            return false;
        }

        /// <summary>
        /// A reset re-enumerates the device as HID-generic, so it is looked for again until it
        /// answers in HID mode; the application is told from the boot loader by its answer to
        /// the firmware version request.
        /// </summary>
        private static bool wait_for_device(int p_timeout_seconds, bool p_application, ref string p_version, ref byte p_maj_version)
        {
            DateTime end_time = DateTime.Now.AddSeconds(p_timeout_seconds);

            while ((IO.determineCommMode() != (int)IO.COMM_MODE.HID) ||
                   (p_application && !Read_AR1100_FW_Version(ref p_version, ref p_maj_version)))
            {
                if (DateTime.Now > end_time)
                {
                    IO.display_error_string(string.Format("Error C-177, AR1100 {0} not found in HID mode within {1} s", p_application ? "application" : "boot loader", p_timeout_seconds));
                    return false;
                }
                System.Threading.Thread.Sleep(100);
            }

            return true;
        }

        /// <summary>
        /// Sends a command and waits for its reply: the 4-byte header (sync, count, status,
        /// echoed command) and p_data_count data bytes. True on a whole success reply. IO.SendData
        /// only speaks in HID and serial modes; p_usb_link writes to the open USB link in any mode.
        /// </summary>
        internal static bool send_command(byte p_byte_count, ref byte[] p_data, uint p_data_count, bool p_usb_link = false)
        {
            string status_str = "";

            IO.clear_read_buffer();
            IO.m_expected_byte_count = 4 + p_data_count;
            IO.m_data_is_ready.Reset();
            if (p_usb_link)
            {
                Tub.USBRead.Clear_Read_FIFO();
            }
            if (p_usb_link ? Tub.USBWrite.write_N_bytes_to_device(ref p_data, p_byte_count) : IO.SendData(p_byte_count, ref p_data, ref status_str))
            {
                IO.m_data_is_ready.WaitOne(200, false);

                return (IO.m_listen_byte_count >= IO.m_expected_byte_count) &&
                       (IO.m_read_data[0] == IO.m_SYNC) &&
                       (IO.m_read_data[2] == IO.m_SUCCESS) &&
                       (IO.m_read_data[3] == p_data[2]);
            }

            return false;
        }
    }
}
