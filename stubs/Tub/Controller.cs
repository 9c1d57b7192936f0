// Stand-in for the AR1100 touch controller, which these machines lack: a simulated device that
// answers the project's packet protocol from its own state. It starts as the environment variable
// AR1100_STUB says: digitizer (default), mouse, hid or none (unplugged). Tests may set and read it.
using System;
using System.Collections.Generic;

namespace Tub
{
    public static class Controller
    {
        public const UInt16 VENDOR_ID = 1240;
        public const UInt16 HID_PID = 0x0C01;

        public static bool Plugged;
        public static UInt16 ProductId;
        public static bool InBootLoader;
        public static byte ModeCode;
        public static bool TouchEnabled;
        public static byte[] Eeprom = new byte[256];
        // sparse flash, erased bytes (absent) read as 0xFF; writes land on FLUSH
        public static Dictionary<int, byte> Flash = new Dictionary<int, byte>();
        public static byte VersionMajor = 1, VersionMinor = 5, Type = 0x02;

        static readonly Dictionary<int, byte> m_unflushed = new Dictionary<int, byte>();

        static Controller()
        {
            Reset(Environment.GetEnvironmentVariable("AR1100_STUB"));
        }

        /// <summary>
        /// Plugs in a fresh controller in the application: "digitizer" (also for null or unknown
        /// names), "mouse" or "hid"; "none" leaves it unplugged.
        /// </summary>
        public static void Reset(string p_state)
        {
            Plugged = p_state != "none";
            ProductId = (UInt16)(p_state == "hid" ? HID_PID : p_state == "mouse" ? 0x0C02 : 0x0C03);
            InBootLoader = false;
            ModeCode = 0;
            TouchEnabled = true;
            Array.Clear(Eeprom, 0, Eeprom.Length);
            Flash.Clear();
            m_unflushed.Clear();
            Device.m_link_open = false;
        }

        /// <summary>
        /// Takes a command packet (0x55, SIZE, CMD, data) and returns the reply
        /// (0x55, SIZE, STATUS, CMD, data), or null for a packet that is not one.
        /// </summary>
        internal static byte[] Answer(byte[] p)
        {
            if (p.Length < 3 || p[0] != 0x55 || p[1] != p.Length - 2)
            {
                return null;
            }
            byte cmd = p[2];
            byte[] data = new byte[0];
            bool known = true;
            UInt16 enumerate_as = 0;

            try
            {
                if (!InBootLoader)
                {
                    switch (cmd)
                    {
                        case 0x10: data = new byte[] { VersionMajor, VersionMinor, Type }; break;
                        case 0x12: TouchEnabled = true; break;
                        case 0x13: TouchEnabled = false; break;
                        case 0x28:
                            data = new byte[p[5]];
                            Array.Copy(Eeprom, p[4], data, 0, p[5]);
                            break;
                        case 0x29: Array.Copy(p, 6, Eeprom, p[4], p[5]); break;
                        case 0x70:
                            known = p[3] >= 0x01 && p[3] <= 0x03;
                            enumerate_as = (UInt16)(0x0C00 | p[3]);
                            break;
                        case 0xF5:
                            if (p[6] != 0)
                            {
                                InBootLoader = true;
                                ModeCode = p[6];
                                enumerate_as = HID_PID;
                            }
                            break;
                        default: known = false; break;
                    }
                }
                else
                {
                    int address = p.Length >= 6 ? (p[3] << 16) | (p[4] << 8) | p[5] : 0;
                    switch (cmd)
                    {
                        case 0xF2:
                            known = p[6] <= 32 && p.Length == 7 + p[6];
                            for (int i = 0; known && i < p[6]; ++i)
                            {
                                m_unflushed[address + i] = p[7 + i];
                            }
                            break;
                        case 0xF3:
                            known = p[6] <= 32;
                            data = new byte[known ? p[6] : 0];
                            for (int i = 0; i < data.Length; ++i)
                            {
                                byte b;
                                data[i] = Flash.TryGetValue(address + i, out b) ? b : (byte)0xFF;
                            }
                            break;
                        case 0xF4:
                            foreach (KeyValuePair<int, byte> pair in m_unflushed)
                            {
                                Flash[pair.Key] = pair.Value;
                            }
                            m_unflushed.Clear();
                            break;
                        case 0xF5:
                            ModeCode = p[6];
                            if (p[6] == 0)
                            {
                                InBootLoader = false;
                                enumerate_as = HID_PID;
                            }
                            break;
                        default: known = false; break;
                    }
                }
            }
            catch (Exception)
            {
                // a packet too short for its command, or an EEPROM range past the end
                known = false;
                data = new byte[0];
            }

            if (known && enumerate_as != 0)
            {
                // the device resets or changes its USB mode: the open link is gone
                ProductId = enumerate_as;
                m_unflushed.Clear();
                Device.m_link_open = false;
            }

            byte[] reply = new byte[4 + data.Length];
            reply[0] = 0x55;
            reply[1] = (byte)(2 + data.Length);
            reply[2] = (byte)(known ? 0x00 : 0x01);
            reply[3] = cmd;
            data.CopyTo(reply, 4);
            return reply;
        }
    }
}
