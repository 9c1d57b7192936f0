using System;

namespace ARComm
{
    public class Device
    {
        const byte USB_MODE_CMD = 0x70;

        // USB modes, the low byte of the product id the device enumerates under
        const byte USB_MODE_HID = 0x01;
        const byte USB_MODE_MOUSE = 0x02;
        const byte USB_MODE_DIGITIZER = 0x03;

        public static bool switch_ar1100_to_HID()
        {
            return switch_usb_mode(USB_MODE_HID);
        }

        public static bool switch_ar1100_to_Digitizer()
        {
            return switch_usb_mode(USB_MODE_DIGITIZER);
        }

        public static bool switch_ar1100_to_Mouse()
        {
            return switch_usb_mode(USB_MODE_MOUSE);
        }

        /// <summary>
        /// IO.SendData only speaks in HID and serial modes, so the command goes straight to the USB
        /// link; the reply still comes back through IO's read buffer. After a switch the device
        /// re-enumerates, so the link is closed and the comm mode must be determined again.
        /// </summary>
        private static bool switch_usb_mode(byte p_mode)
        {
            bool ret_val = false;

            byte[] buffer_out = new byte[8];
            buffer_out[0] = IO.m_SYNC;
            buffer_out[1] = 2; // byteCount - 2 (cmd and mode)
            buffer_out[2] = USB_MODE_CMD;
            buffer_out[3] = p_mode;

            IO.clear_read_buffer();
            IO.m_expected_byte_count = 4;
            IO.m_data_is_ready.Reset();
            Tub.USBRead.Clear_Read_FIFO();
            if (Tub.USBWrite.write_N_bytes_to_device(ref buffer_out, 4))
            {
                IO.m_data_is_ready.WaitOne(200, false);

                if ((IO.m_read_data[0] == IO.m_SYNC) &&
                    (IO.m_read_data[2] == IO.m_SUCCESS) &&
                    (IO.m_read_data[3] == USB_MODE_CMD))
                {
                    ret_val = true;
                }
                else
                {
                    IO.display_error_string("Error C-161, data mismatch in switch_usb_mode");
                }
            }
            else
            {
                IO.display_error_string("Error C-163, sending USB data in switch_usb_mode");
            }

            Tub.Device.Terminate_Comm_Threads();
            IO.m_CommMode = IO.COMM_MODE.UNKNOWN;

            return ret_val;
        }
    }
}
