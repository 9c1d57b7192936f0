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
        /// The device may be in digitizer or mouse mode, so the command goes straight to the USB
        /// link. After a switch the device re-enumerates, so the link is closed and the comm mode
        /// must be determined again.
        /// </summary>
        private static bool switch_usb_mode(byte p_mode)
        {
            byte[] buffer_out = { IO.m_SYNC, 2, USB_MODE_CMD, p_mode };

            bool ret_val = Bootloader.send_command(4, ref buffer_out, 0, true);
            if (!ret_val)
            {
                IO.display_error_string("Error C-161, switching the USB mode in switch_usb_mode");
            }

            Tub.Device.Terminate_Comm_Threads();
            IO.m_CommMode = IO.COMM_MODE.UNKNOWN;

            return ret_val;
        }
    }
}
