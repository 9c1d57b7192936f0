// Stand-in for the USB library Tub: only the members ARComm calls. Instead of a real USB device
// the link talks to the simulated AR1100 controller in Controller.cs.
using System;
using System.Collections.Generic;

namespace Tub
{
    public class Device
    {
        internal static bool m_link_open = false;

        /// <summary>
        /// Opens the link when a controller with this vendor and product id is plugged in.
        /// </summary>
        public static bool Initialize_TUB(UInt16 p_VID, UInt16 p_PID, ref UInt16 p_found_PID)
        {
            m_link_open = Controller.Plugged && p_VID == Controller.VENDOR_ID && p_PID == Controller.ProductId;
            if (m_link_open)
            {
                p_found_PID = p_PID;
            }
            return m_link_open;
        }

        public static void Terminate_Comm_Threads()
        {
            m_link_open = false;
        }
    }

    public class USBRead
    {
        public delegate void ReadFIFOUpdated(UInt32 p_byte_count);
        public static event ReadFIFOUpdated FIFOHasBeenUpdated;

        static readonly List<byte> m_fifo = new List<byte>();

        public static void Clear_Read_FIFO()
        {
            lock (m_fifo) m_fifo.Clear();
        }

        public static UInt32 Retrieve_Read_FIFO_Byte_Count()
        {
            lock (m_fifo) return (UInt32)m_fifo.Count;
        }

        /// <summary>
        /// Moves p_count bytes from the front of the FIFO into p_data.
        /// </summary>
        public static bool Retrieve_FIFO_Data(ref byte[] p_data, UInt32 p_count)
        {
            lock (m_fifo)
            {
                if (p_count > m_fifo.Count || p_count > p_data.Length)
                {
                    return false;
                }
                m_fifo.CopyTo(0, p_data, 0, (int)p_count);
                m_fifo.RemoveRange(0, (int)p_count);
            }
            return true;
        }

        internal static void add_to_FIFO(byte[] p_data)
        {
            lock (m_fifo) m_fifo.AddRange(p_data);
            FIFOHasBeenUpdated?.Invoke((UInt32)p_data.Length);
        }
    }

    public class USBWrite
    {
        /// <summary>
        /// Hands the packet to the controller; its reply, if any, goes into the read FIFO.
        /// </summary>
        public static bool write_N_bytes_to_device(ref byte[] p_data, UInt32 p_count)
        {
            if (!Device.m_link_open || !Controller.Plugged || p_count > p_data.Length)
            {
                return false;
            }
            byte[] packet = new byte[p_count];
            Array.Copy(p_data, packet, p_count);
            byte[] reply = Controller.Answer(packet);
            if (reply != null)
            {
                USBRead.add_to_FIFO(reply);
            }
            return true;
        }
    }
}
