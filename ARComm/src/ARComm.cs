/*
 * Talks to an AR1100 touch controller over either a USB link (through the Tub library) or a serial
 * port, and reads and writes its EEPROM image of EEPROM_SIZE bytes. determineCommMode picks the
 * link by trying three USB product codes and then a serial port scan, and stores the result in
 * IO.m_CommMode, which SendData switches on for every packet. Each request clears the shared
 * buffer IO.m_read_data, sets m_expected_byte_count, resets m_data_is_ready and sends. The serial
 * or USB receive handler appends reply bytes and sets the event when the expected count is
 * reached, while the caller waits up to 200 ms and then checks the reply header. EEPROM transfers
 * travel in segments of 8 bytes with touch reporting disabled around them, two helpers move the
 * image to and from a hex text file, and status and error text reaches the application only
 * through the static events.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

namespace ARComm
{
    /// <summary>
    /// Holds the single shared serial port. IO.SendData writes through m_serialPort and
    /// Handle_Serial_Event_Data reads from it, and a new port always replaces the previous one
    /// after that one is closed.
    /// </summary>
    public class Serial
    {
        #region member variables

        /// <summary>
        /// Every port is opened at this rate with 8 data bits, no parity and one stop bit; the rate
        /// is also printed in the status and error text.
        /// </summary>
        private const int m_default_baud_rate = 9600;
        /// <summary>
        /// Empty until a scan reaches a port; setup_comPort(true) tries this name first. Only the
        /// scan loop assigns it, so the name of the last port scanned stays here between calls.
        /// </summary>
        static string m_last_comm_port = string.Empty;
        /// <summary>
        /// Replaced by a new SerialPort on each attempt and closed when replaced. It is null until
        /// the first attempt, so it must have been created by setup_comPort before IO.SendData runs
        /// in RS232USART mode.
        /// </summary>
        internal static System.IO.Ports.SerialPort m_serialPort = null;

        #endregion


        // First try the last comm port we worked with, else
        // loop through the existing serial ports on the computer
        // and try to locate an AR1100 controller device
        public static bool setup_comPort(bool p_use_last_comm_port)
        {
            bool ret_val = false;
            // The mode is set before any probe so that any packet sent through IO.SendData during
            // the probe goes to the serial port; every failing exit resets it to UNKNOWN.
            IO.m_CommMode = IO.COMM_MODE.RS232USART;
            bool found_device = false;


            try
            {
                //first try the previous com port
                if (p_use_last_comm_port && (m_last_comm_port != string.Empty))
                {
                    if (m_serialPort != null)
                    {
                        m_serialPort.Close();
                        // Removing with a newly built delegate works because delegates compare
                        // equal by target and method; the port being replaced is closed and
                        // detached before a new one is built.
                        m_serialPort.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(Handle_Serial_Event_Data);
                    }

                    m_serialPort = new System.IO.Ports.SerialPort(m_last_comm_port, m_default_baud_rate, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);

                    if (m_serialPort.IsOpen == false)
                    {
                        // A port that fails to open is reported below and the scan goes on.
                        try { m_serialPort.Open(); } catch { }
                    }

                    // IsOpen is still false here if Open threw, which sends control to the error
                    // branch instead of the probe.
                    if ((m_serialPort != null) && m_serialPort.IsOpen)
                    {
                        // The receive handler is attached only to a port that opened, and before
                        // the probe, so any reply arriving during the probe is stored in
                        // IO.m_read_data.
                        m_serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(Handle_Serial_Event_Data);

                        string status = string.Format("Serial Comm port {0} correctly operating at {1} baud . . . Looking for AR1100 . . .", m_last_comm_port, m_default_baud_rate.ToString());

                        IO.display_status_string(false, status);

                        string outStr = "";
                        string ar1100_version = "";
                        byte maj_version = 0;

                        // The AR1100 counts as found only if this firmware version read returns
                        // true; an open port that does not answer is reported and left for the
                        // scan below to replace.
                        if (Bootloader.Read_AR1100_FW_Version(ref ar1100_version, ref maj_version))
                        {
                            outStr = string.Format("Found AR1100 - FW Ver: {0}", ar1100_version);
                            IO.display_status_string(false, outStr);
                            found_device = true;
                            ret_val = true;
                        }
                        else
                        {
                            status = string.Format("Could not find AR1100 on Comm port {0}.", m_last_comm_port);
                            IO.display_error_string(status);
                        }
                    }
                    else
                    {
                        string err_string = string.Format("Error opening Comm port {0} at {1} baud.", m_last_comm_port, m_default_baud_rate.ToString());
                        IO.display_error_string(err_string);

                    }
                }

                //now try each com port on the system exhaustively
                if (found_device == false)
                {
                    // Reached when the stored port was not requested, was empty, or did not
                    // answer; the scan includes that same port again if it is still listed.
                    IO.display_status_string(false, "Looping through existing Comm ports looking for AR1100 . . .\n");
                    // With no ports listed the loop does nothing and the method ends up returning
                    // false.
                    string[] ports = System.IO.Ports.SerialPort.GetPortNames();

                    foreach (string port in ports)
                    {
                        if (m_serialPort != null)
                        {
                            m_serialPort.Close();
                            m_serialPort.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(Handle_Serial_Event_Data);
                        }

                        // The port name is stored before opening it, so the error messages name
                        // the port that failed. The name also becomes the first one tried on the
                        // next call.
                        m_last_comm_port = port;

                        m_serialPort = new System.IO.Ports.SerialPort(m_last_comm_port, m_default_baud_rate, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);

                        if (m_serialPort.IsOpen == false)
                        {
                            // A port that fails to open is reported below and the scan goes on.
                            try { m_serialPort.Open(); } catch { }
                        }

                        if ((m_serialPort != null) && m_serialPort.IsOpen)
                        {
                            m_serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(Handle_Serial_Event_Data);

                            string status = string.Format("Serial Comm port {0} correctly operating at {1} baud . . . Looking for AR1100 . . .", m_last_comm_port, m_default_baud_rate.ToString());

                            IO.display_status_string(false, status);

                            string outStr = "";
                            string ar1100_version = "";
                            byte maj_version = 0;

                            if (Bootloader.Read_AR1100_FW_Version(ref ar1100_version, ref maj_version))
                            {
                                outStr = string.Format("Found AR1100 - FW Ver: {0}", ar1100_version);
                                IO.display_status_string(false, outStr);
                                found_device = true;
                                ret_val = true;
                                // The loop stops at the first port that answers, so that port
                                // stays open with its handler attached and its name stays in
                                // m_last_comm_port.
                                break;
                            }
                            else
                            {
                                status = string.Format("Could not find AR1100 on Comm port {0}.", m_last_comm_port);
                                IO.display_error_string(status);
                            }
                        }
                        else
                        {
                            string err_string = string.Format("Error opening com port {0} at {1} baud.", m_last_comm_port, m_default_baud_rate.ToString());
                            IO.display_error_string(err_string);
                        }
                    }
                }
            }
            catch
            {
                // An exception escaping the probes lands here, and the method returns false at
                // once, skipping the close below.
                string err_string = string.Format("Error - could not open com port {0} at {1} baud.", m_last_comm_port, m_default_baud_rate.ToString());
                IO.display_error_string(err_string);
                IO.m_CommMode = IO.COMM_MODE.UNKNOWN;
                return false;
            }

            // Only a failed search reaches the close, so a found port remains the live
            // m_serialPort for later sends.
            if (ret_val == false)
            {
                IO.m_CommMode = IO.COMM_MODE.UNKNOWN;

                // no AR1100 answered, so the last port tried is not kept open
                if (m_serialPort != null)
                {
                    m_serialPort.Close();
                    m_serialPort.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(Handle_Serial_Event_Data);
                }
            }

            return ret_val;
        }

        /// <summary>
        /// Called by IO.SendData just before each serial write, so bytes left from an earlier reply
        /// or an unanswered request are not counted toward the next reply; it expects m_serialPort
        /// to be non-null.
        /// </summary>
        internal static void ClearCommPortDataArray()
        {
            if (m_serialPort.IsOpen)
            {
                m_serialPort.DiscardOutBuffer();
                m_serialPort.DiscardInBuffer();
            }            
        }

        #region event handlers

        /// <summary>
        /// SerialPort raises this on a thread of its own, not the caller's. It appends the bytes
        /// now waiting to IO.m_read_data and signals IO.m_data_is_ready once IO.m_listen_byte_count
        /// reaches IO.m_expected_byte_count.
        /// </summary>
        private static void Handle_Serial_Event_Data(object s, System.IO.Ports.SerialDataReceivedEventArgs e)
        {           
            // Scratch buffer; the size check below limits each event to at most 499 bytes.
            byte[] data_in = new byte[500];
            Array.Clear(data_in, 0, data_in.Length);

            // Serial comm port can re-init while reading back data (unlikely but must check)
            if (m_serialPort== null || m_serialPort.IsOpen == false)
            {
               
                return;
            }

            int bytes_in_buffer = m_serialPort.BytesToRead;

            //double check that we have come here through valid means
            if (m_serialPort== null)
            {
               
                return;
            }

            if (bytes_in_buffer == 0)
            {
                                
                return;
            }

            // A backlog of 500 bytes or more is left unread here and stays in the port buffer
            // until a later event or until ClearCommPortDataArray discards it.
            if (bytes_in_buffer >= data_in.Length)
            {
                
                return;
            }

            // Read may return fewer bytes than BytesToRead reported; only those are passed on.
            bytes_in_buffer = m_serialPort.Read(data_in, 0, bytes_in_buffer);
            if (bytes_in_buffer == 0)
            {
                             
                return;
            }


            {
                // pass data to the data pool
                for (int i = 0; i < bytes_in_buffer; i++)
                {
                    // Bytes past the 128-byte capacity of IO.m_read_data are skipped without any
                    // error, unlike the USB handler, which resets the buffer.
                    if (IO.m_listen_byte_count < IO.m_read_data.Length)
                    {
                        IO.m_read_data[IO.m_listen_byte_count] = data_in[i];
                        IO.m_listen_byte_count++;

                        // The count rises by one per byte, so equality is met once per request
                        // when the expected count is 128 or less. For example, with 12 expected
                        // and chunks of 5, 5 and 2 bytes, the event is set on the twelfth byte,
                        // and later bytes are still stored.
                        if (IO.m_listen_byte_count == IO.m_expected_byte_count)
                        {
                            IO.m_data_is_ready.Set();
                        }
                    }
                }                
            }
        }


        #endregion


    }
}


/*Contents of ARCommunications must be specific to the comMode type returned from DLL
 Thus each comMode has a set SendData case, available API (not necessarily the same 
 between comMode types) and data manipulation structure. 
 */

// this section must mimic the DLL utilized and the calls used must be the same.
#region ARComm interface --------------------

namespace ARComm
{
    /// <summary>
    /// Static hub shared by all callers: the current link mode, the reply buffer and its counters,
    /// the message events, and the touch and EEPROM commands built on SendData.
    /// </summary>
    public class IO
    {
        #region constant definitions

        /// <summary>
        /// Public and not const, so a caller can change it; ReadEEPROM, WriteEEPROM and
        /// copy_EE_file_to_array derive their counts from it, while copy_EE_array_to_file always
        /// writes 256 bytes.
        /// </summary>
        public static int EEPROM_SIZE = 256;

        // for the streaming protocol these will not change
        internal static byte m_SYNC = 0x55;
        /// <summary>
        /// Replies are checked for m_SYNC at index 0 and this status at index 2 before they count
        /// as good; index 3 must echo the command byte.
        /// </summary>
        internal static byte m_SUCCESS = 0x00;

        // comm commands
        const byte WRITE_REG_TO_EEPROM_REQ = 0x23;
        const byte EEPROM_START_ADDR_REQ = 0x2A;
        const byte EEPROM_WRITE_REQ = 0x29;
        const byte EEPROM_READ_REQ = 0x28;
        const byte REG_READ_REQ = 0x20;
        const byte REG_WRITE_REQ = 0x21;
        const byte REG_START_ADDR_REQ = 0x22;
        const byte ENABLE_TOUCH_CMD = 0x12;
        const byte DISABLE_TOUCH_CMD = 0x13;
        const byte CALIBRATION_CMD = 0x14;
        /// <summary>
        /// Internal rather than private like the other command bytes, so code outside this class
        /// can build the firmware version request.
        /// </summary>
        internal const byte READ_FW_CMD = 0x10;




        #endregion

        #region events

        public delegate void StatusMsg(string p_msg);
        /// <summary>
        /// Handlers receive the text already prefixed with the time by display_status_string; with
        /// no subscriber the message is dropped.
        /// </summary>
        public static event StatusMsg StatusMsgAvailable;

        public delegate void ErrorMsg(string p_msg);
        /// <summary>
        /// Fed by display_error_string with the same time prefix; nothing is recorded when no
        /// handler is attached.
        /// </summary>
        public static event ErrorMsg ErrorMsgAvailable;

        public delegate void FileStatus(int p_file_number, int p_state, double p_value);
        public static event FileStatus FileStatusAvailable;

        public delegate void DownloadStatus(int p_status_index, string p_filename);
        public static event DownloadStatus DownloadStatusAvailable;

        #endregion

        #region functions called by exe to relay information to the exe and/or display

        /// <summary>
        /// Produces the current time in the current culture's long time format followed by two
        /// spaces; the caller's string is replaced, not appended to.
        /// </summary>
        private static void format_time(ref string p_time_str)
        {
            p_time_str = DateTime.Now.ToLongTimeString() + "  ";
        }

        internal static void display_error_string(string p_err_str)
        {

            string l_time_str = "";
            format_time(ref l_time_str);
            p_err_str = l_time_str + p_err_str;

          
                if (ErrorMsgAvailable != null)
                {
                    ErrorMsgAvailable(p_err_str);
                }
   
        }

        internal static void display_status_string(bool p_touch_report, string p_status_str)
        {
            string l_time_str = "";
            format_time(ref l_time_str);
            p_status_str = l_time_str + p_status_str;

            if (StatusMsgAvailable != null)
            {
                StatusMsgAvailable(p_status_str);
            }
            
        }

        /// <summary>
        /// Forwards progress unchanged to FileStatusAvailable subscribers, with no time prefix or
        /// formatting.
        /// </summary>
        internal static void send_progress_info(int p_file_number, int p_state, double p_value)
        {
            if (FileStatusAvailable != null)
            {
                FileStatusAvailable(p_file_number, p_state, p_value);               
            }
        }
        internal static void send_status_info(int p_status_index, string p_filename)
        {
            if (DownloadStatusAvailable != null)
            {
                DownloadStatusAvailable(p_status_index, p_filename);                
            }
        }

        #region Device Read/Write
        //p_read_data is a global read buffer. In order to facilitate reliable function calling there should be no other
        //calls of comm read functions outside of intersetted function.
        //read buffer must be cleared before calling the function in order to not mix data up with
        //previous read commands and to be able to accurately measure expected byte counts
        internal static byte[] m_read_data = new byte[128];
        /// <summary>
        /// Number of reply bytes stored so far; the receive handlers use it as the next write index
        /// into m_read_data and compare it with m_expected_byte_count.
        /// </summary>
        internal static uint m_listen_byte_count = 0;
        /// <summary>
        /// Set by each request before sending to the header length plus data length, for example 4
        /// for a touch or write acknowledgement and 12 for an 8-byte EEPROM read.
        /// </summary>
        internal static uint m_expected_byte_count = 0;
        /// <summary>
        /// Auto-reset, so one WaitOne consumes one Set; callers Reset it before sending so a signal
        /// left from an earlier reply cannot end the next wait early.
        /// </summary>
        internal static System.Threading.AutoResetEvent m_data_is_ready = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// The zeroing matters: a reply that never arrives leaves index 0 at zero, which differs
        /// from m_SYNC, so header checks fail instead of matching stale bytes.
        /// m_expected_byte_count is left for the caller to set afterwards.
        /// </summary>
        internal static void clear_read_buffer()
        {
            Array.Clear(m_read_data, 0, m_read_data.Length);
            m_listen_byte_count = 0;
        }

        /// <summary>
        /// Sends the first p_byte_count bytes of p_data on the current link and fills p_str with a
        /// hex trace, e.g. " [55] [01] [13] " for a touch-disable packet. It returns true only for
        /// RS232USART after the write and for HID when the USB write succeeds; other modes send
        /// nothing and return false.
        /// </summary>
        internal static bool SendData(byte p_byte_count, ref byte[] p_data, ref string p_str)
        {
            bool ret_val = false;

            try
            {
                switch (m_CommMode)
                {
                    case COMM_MODE.RS232USART:
                        {
                            p_str = " ";
                            for (int i = 0; i < p_byte_count; ++i)
                            {
                                string s = string.Format("[{0:X2}] ", p_data[i]);
                                p_str = p_str + s;
                            }

                            // Both port buffers are discarded before the write so the receive
                            // handler sees only the reply to this packet.
                            ARComm.Serial.ClearCommPortDataArray();
                            Serial.m_serialPort.Write(p_data, 0, p_byte_count);
                            ret_val = true;
                        }
                        break;

                    case COMM_MODE.HID:
                        {
                            p_str = " ";
                            for (int i = 0; i < p_byte_count; ++i)
                            {
                                string s = string.Format("[{0:X2}] ", p_data[i]);
                                p_str = p_str + s;
                            }
                            // The USB read FIFO is cleared before the write for the same reason
                            // the serial path discards its buffers.
                            Tub.USBRead.Clear_Read_FIFO();
                            if (Tub.USBWrite.write_N_bytes_to_device(ref p_data, p_byte_count))
                            {
                                ret_val = true;
                            }
                            else
                            {
                                display_error_string("Error C-103-2, sending USB data in SendData");
                            }

                        }
                        break;


                    case COMM_MODE.USART:
                        {
                            //unknown comm mode                         
                        }
                        break;

                    case COMM_MODE.I2C:
                        {
                            //unknown comm mode
                        }
                        break;


                    case COMM_MODE.SPI:
                        {
                            //unknown comm mode 
                        }
                        break;

                    default:
                        {
                            //unknown comm mode - no communication possible
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, such as writing to a serial port that is not open, is reported
                // and becomes a false return.
                display_error_string(string.Format("Error '{0}' sending data in SendData", ex.Message));
            }

            return ret_val;
        }

        #region event handlers
        /// <summary>
        /// Subscribed to Tub.USBRead.FIFOHasBeenUpdated by setupDLL; the handler reads the byte
        /// count from the FIFO itself.
        /// </summary>
        private static void USB_DataReceived(UInt32 byte_count)
        {
            Handle_USB_Event_Data();

        }

        /// <summary>
        /// Moves the bytes now in the Tub read FIFO into m_read_data with the same 499-byte limit
        /// per call as the serial handler; an empty FIFO, a larger backlog or a failed retrieve
        /// leaves m_read_data as it was.
        /// </summary>
        private static void Handle_USB_Event_Data()
        {
            byte[] data_in = new byte[500];
            Array.Clear(data_in, 0, data_in.Length);

            UInt32 bytes_in_buffer = Tub.USBRead.Retrieve_Read_FIFO_Byte_Count();

            if (bytes_in_buffer == 0)
            {
                return;
            }

            if (bytes_in_buffer >= data_in.Length)
            {
                return;
            }

            if (Tub.USBRead.Retrieve_FIFO_Data(ref data_in, bytes_in_buffer) == false)
            {
                return;
            }

            {
                for (int i = 0; i < bytes_in_buffer; ++i)
                {
                    if (m_listen_byte_count < m_read_data.Length)
                    {
                        m_read_data[m_listen_byte_count] = data_in[i];
                        m_listen_byte_count++;

                        // Reaching the 128-byte capacity clears the buffer and the count, so the
                        // data is reported and discarded, and a waiting caller then finds a
                        // cleared buffer unless more bytes arrive.
                        if (m_listen_byte_count >= m_read_data.Length)
                        {
                            //bummer, we have been tricked
                            display_error_string("Data exceeded read buffer size, buffer reset.");
                            clear_read_buffer();
                            return;
                        }

                        if (m_listen_byte_count == m_expected_byte_count)
                        {
                            m_data_is_ready.Set();
                            // Returning here drops any further bytes in data_in from this call,
                            // whereas the serial handler keeps storing them.
                            return;
                        }
                    }
                }
            }
        }



        #endregion



        #endregion


        #endregion

        #region device / comms helper functions

        //Comm modes recognized
        public enum COMM_MODE: int
        {
            USART = 0,
            I2C = 1,
            SPI = 2,
            HID = 3,
            RS232USART = 4,
            DIGITIZER = 5,
            MOUSE = 6,      // Interrupt EP 1 and 2
            UNKNOWN = 7,
            /// <summary>
            /// Aliases share values, so ERROR equals UNKNOWN (7) and HID_DOWNLOAD_MODE equals HID
            /// (3), and a switch on m_CommMode cannot tell an alias from its base name.
            /// </summary>
            ERROR = UNKNOWN,
            DIGITIZER_MODE = DIGITIZER,
            MOUSE_MODE = MOUSE,
            HID_DOWNLOAD_MODE = HID,
            /// <summary>
            /// HID_BOOT_MODE (8) is not among the values determineCommMode can return.
            /// </summary>
            HID_BOOT_MODE = 8
        }

        // which pass of a file a progress report is for
        public enum DOWNLOAD_SECTION
        {
            ERASE_WRITE,
            VERIFY
        }

        public enum DOWNLOAD_STATUS
        {
            UPDATE_IN_PROGRESS,
            UPDATE_COMPLETE,
            UPDATE_FAILURE
        }

        //comm types active
        public static COMM_MODE m_CommMode = COMM_MODE.UNKNOWN;

        // touch enable/disable
        public static bool EnableDisableTouch(bool p_enable)
        {
            // The packet is SYNC, length field 1 and the command byte, three bytes in all. The
            // reply must be four bytes with SYNC at index 0, m_SUCCESS at index 2 and the command
            // echoed at index 3; index 1 is not checked.
            bool ret_val = false;
            string status_str = "";

            // enable/disable cmds have no data for transfer
            byte[] buffer_out = new byte[8];
            buffer_out[0] = m_SYNC;
            buffer_out[1] = 1; // byteCount - 1 (cmd size)

            // The status text is shown before the packet is sent, so it appears even when the send
            // fails.
            if (p_enable)
            {
                buffer_out[2] = ENABLE_TOUCH_CMD;
                display_status_string(false, "Touch Enable cmd sent");
            }
            else
            {
                buffer_out[2] = DISABLE_TOUCH_CMD;
                display_status_string(false, "Touch Disable cmd sent");
            }

            // Clearing, setting the count and resetting the event all happen before SendData,
            // because the reply can arrive on the receive thread before SendData returns.
            clear_read_buffer();

            m_expected_byte_count = 4;
            m_data_is_ready.Reset();
            if (SendData(3, ref buffer_out, ref status_str))
            {
                // The wait's result is not used; after a timeout the header check below decides,
                // and a missing reply fails it because m_read_data was zeroed.
                m_data_is_ready.WaitOne(200, false);

                if ((m_read_data[0] == m_SYNC) &&
                    (m_read_data[2] == m_SUCCESS) &&
                    (m_read_data[3] == buffer_out[2]))
                {
                    ret_val = true;
                }
                else
                {
                    display_error_string("Error C-111, data mismatch in EnableDisableTouch");
                }
            }
            else
            {
                display_error_string("Error C-113, sending data in EnableDisableTouch");
            }

            // Decided by the command byte in the packet, so the pause runs after every disable,
            // including one whose send or check failed.
            if (buffer_out[2] != ENABLE_TOUCH_CMD)
            {
                // system is disabled, give it time to settle
                System.Threading.Thread.Sleep(200);
            }

            return ret_val;
        }

        #endregion

        #region comms establishment - open and setup comms ports by type

        /// <summary>
        /// Returns the detected mode as an int: DIGITIZER, HID or MOUSE for the first product code
        /// Tub.Device.Initialize_TUB accepts, tried in that order; otherwise RS232USART if the
        /// serial scan finds an AR1100; otherwise UNKNOWN (7).
        /// </summary>
        public static int determineCommMode()
        {
            // The USB receive handler is registered again before any device is tried, so replies
            // from a USB device reach m_read_data.
            setupDLL();

            int success_val = (int)COMM_MODE.UNKNOWN;

            UInt16 found_PID = 0;

            if (Tub.Device.Initialize_TUB(1240, 0x0C03, ref found_PID)) // digitizer mode
            {
                success_val = (int)COMM_MODE.DIGITIZER;
                m_CommMode = COMM_MODE.DIGITIZER;
            }
            else if (Tub.Device.Initialize_TUB(1240, 0x0C01, ref found_PID)) // HID mode
            {
                success_val = (int)COMM_MODE.HID;
                m_CommMode = COMM_MODE.HID;
            }
            else if (Tub.Device.Initialize_TUB(1240, 0x0C02, ref found_PID)) // MOUSE mode
            {
                success_val = (int)COMM_MODE.MOUSE;
                m_CommMode = COMM_MODE.MOUSE;
            }
            else if (ARComm.Serial.setup_comPort(false))  // RS232 mode
            {
                // setup_comPort(false) ignores the stored port, scans every listed port and has
                // already set m_CommMode; this line sets it again.
                success_val = (int)COMM_MODE.RS232USART;
                m_CommMode = COMM_MODE.RS232USART;
            }

            return success_val;
        }


        /// <summary>
        /// The handler is removed before it is added so that repeated calls do not stack a second
        /// subscription.
        /// </summary>
        private static void setupDLL()
        {
            Tub.USBRead.FIFOHasBeenUpdated -= new Tub.USBRead.ReadFIFOUpdated(USB_DataReceived);
            Tub.Device.Terminate_Comm_Threads();
            Tub.USBRead.FIFOHasBeenUpdated += new Tub.USBRead.ReadFIFOUpdated(USB_DataReceived);
            Tub.USBRead.Clear_Read_FIFO();            
        }






        #endregion

        #region EEPROM functions

        /// <summary>
        /// Fills p_ee_array, which must hold EEPROM_SIZE bytes, from hex tokens separated by
        /// spaces, commas or tabs on any number of lines. It reads the format copy_EE_array_to_file
        /// writes, such as "A0, 3F, ", where RemoveEmptyEntries drops the empty token after the
        /// trailing ", ".
        /// </summary>
        public static bool copy_EE_file_to_array(string p_file_name, ref byte[] p_ee_array)
        {
            bool ret_val = false;
            string string_val = "";

            int index = 0;
            int array_index = 0;

            if (File.Exists(p_file_name))
            {
                string delimiter_str = " ,\t";
                // convert the delimiter string to char[]
                char[] Delimiter = delimiter_str.ToCharArray();

                System.IO.StreamReader file = null;

                try
                {
                    file = System.IO.File.OpenText(p_file_name);

                    while (file.Peek() >= 0)
                    {
                        string_val = file.ReadLine();
                        index = 0;

                        // split the line into its hex values
                        string[] strSplit = string_val.Split(Delimiter, StringSplitOptions.RemoveEmptyEntries);

                        // Tokens after the first EEPROM_SIZE are ignored; with fewer tokens, the
                        // entries already filled keep their new values even though false is
                        // returned.
                        for (index = 0; index < strSplit.Length; ++index)
                        {
                            // if not the last character of the line or a space

                            if (strSplit[index] != "" && array_index < EEPROM_SIZE)
                            {
                                // A token that is not valid hex throws, and the catch then closes
                                // the file, reports the error and returns false.
                                p_ee_array[array_index++] = Convert.ToByte(strSplit[index], 16);
                            }
                        }
                    }

                    file.Close();

                    // Exactly EEPROM_SIZE stores are needed; for example, a file of 15 full lines
                    // of 16 tokens stores 240 and returns false.
                    if (array_index == EEPROM_SIZE)
                    {
                        ret_val = true;
                    }
                }
                catch (System.Exception ex)
                {
                    if (file != null)
                    {
                        file.Close();
                    }

                    // The whole exception, not just its message, is formatted into the error text.
                    string_val = string.Format("Error '{0}' trying to open file '{1}'.", ex, p_file_name);
                    display_error_string(string_val);
                }
            }
            else
            {
                string_val = string.Format("Error - File '{0}' does not exist.", p_file_name);
                display_error_string(string_val);
            }

            return ret_val;
        }

        /// <summary>
        /// Writes 16 lines of 16 two-digit uppercase hex values, each followed by ", ", so a line
        /// reads like "00, 1A, FF, ". The loops fix the size at 256 bytes regardless of
        /// EEPROM_SIZE, and an existing file is overwritten.
        /// </summary>
        public static bool copy_EE_array_to_file(string p_file_name, ref byte[] p_ee_array)
        {
            bool ret_val = false;
            System.IO.StreamWriter f;

            string line;
            int index = 0;

            try
            {
                // the writer is closed on a failed write as well
                using (f = System.IO.File.CreateText(p_file_name))
                {
                    for (int i = 0; i < 16; ++i)
                    {
                        line = "";

                        for (int j = 0; j < 16; ++j)
                        {
                            // p_ee_array needs 256 entries; a shorter array throws
                            // IndexOutOfRangeException, which the catch reports before false is
                            // returned.
                            string str = string.Format("{0:X2}, ", p_ee_array[index++]);
                            line += str;
                        }

                        f.WriteLine(line);
                    }

                    f.Flush();
                    f.Close();
                }

                ret_val = true;
            }
            catch (System.Exception ex)
            {
                string str = string.Format("Error '{0}' trying to access file '{1}'.", ex, p_file_name);
                display_error_string(str);
            }

            return ret_val;
        }

        #endregion

        #region Comm Test 

        #region read/write EEPROM

        // read EEPROM
        public static bool ReadEEPROM(ref byte[] p_ee_array)
        {
            // Reads EEPROM_SIZE bytes into p_ee_array in requests of at most 8, between a touch
            // disable and a final touch enable. With EEPROM_SIZE 256 that is 32 requests at
            // addresses 0, 8 and so on up to 248, with no short last segment.
            bool ret_val = false;
            bool seg_of_8 = false;
            byte remainder = 0;

            string status_str = "";

            byte[] buffer_out = new byte[8];

            if (EnableDisableTouch(false))
            {
                // need to package in groups of 8 since there is a data buffer constraint
                UInt32 divided_segments = (UInt32)(EEPROM_SIZE / 8);
                // A size not divisible by 8 adds a short last segment; for example, 260 gives 32 +
                // 1 = 33 segments and a last request for 4 bytes.
                remainder = (byte)(EEPROM_SIZE % 8);
                if (remainder != 0)
                {
                    divided_segments++;
                    seg_of_8 = true;
                }

                // The request is SYNC, length field 4, EEPROM_READ_REQ, a zero byte, the start
                // address and the byte count, six bytes in all; only the address, and on a short
                // last segment the count, change between requests.
                buffer_out[0] = m_SYNC;
                buffer_out[1] = 0x04; // byteCount - 1  (not counting buffer_out[0])
                buffer_out[2] = EEPROM_READ_REQ;
                buffer_out[3] = 0x00; // reserved
                buffer_out[4] = 0x00; // EEPROM addr - send in segments of 8 because of buffer size constraint                           
                buffer_out[5] = 8; // count - 1  (not counting addr or count bytes)
                // ^^ this will be modified if remainder > 0 (which always happens on the last seg so set back to 8 after the EEPROM read is done)                       

                display_status_string(false, "Read EEPROM cmd sent");

                for (int i = 0; i < divided_segments; ++i)
                {
                    // modify last segment if there are less than 8 to distribute to buffer
                    if (i == divided_segments - 1)
                    {
                        if (seg_of_8 == true)
                        {
                            buffer_out[5] = remainder;
                        }
                    }

                    clear_read_buffer();

                    // The reply carries four header bytes before the data, so 8 requested bytes
                    // mean 12 expected, well within the 128-byte buffer.
                    m_expected_byte_count = (UInt32)(buffer_out[5] + 4);

                    m_data_is_ready.Reset();
                    if (SendData(6, ref buffer_out, ref status_str))
                    {
                        // Only HID and RS232USART wait here, and SendData returns true only for
                        // those two modes.
                        switch (m_CommMode)
                        {
                            case COMM_MODE.HID:
                                {
                                    // The wait result is ignored. The check below fails unless the
                                    // whole reply has arrived.
                                    m_data_is_ready.WaitOne(200, false);
                                }
                                break;
                            case COMM_MODE.RS232USART:
                                {
                                    m_data_is_ready.WaitOne(200, false);
                                }
                                break;
                            default:
                                {

                                }
                                break;
                        }

                        // This check also requires the full reply, because its data bytes are
                        // copied out and a partial reply would otherwise copy zeros.
                        if ((m_listen_byte_count >= m_expected_byte_count) &&
                            (m_read_data[0] == m_SYNC) &&
                            (m_read_data[2] == m_SUCCESS) &&
                            (m_read_data[3] == EEPROM_READ_REQ))
                        {
                            // ret_val turns true only when byte EEPROM_SIZE - 1 (index 255) has
                            // been stored. A failed segment stops the loop, as in WriteEEPROM.
                            for (int j = 0; j < buffer_out[5]; ++j)
                            {
                                // Data starts at m_read_data[4], and segment i lands at
                                // p_ee_array[i*8 + j], so segment 31 fills indices 248 to 255.
                                p_ee_array[j + (i * 8)] = m_read_data[j + 4];
                                if ((j + (i * 8)) == EEPROM_SIZE - 1)
                                {
                                    ret_val = true;
                                }
                            }

                            // The next address is set only after a good reply, so a failed segment
                            // is never skipped; the break below ends the read instead.
                            buffer_out[4] = (byte)((i + 1) * 8);
                        }
                        else
                        {
                            display_error_string("Error C-142, reading data in ReadEEPROM");
                            break;
                        }
                    }
                    else
                    {
                        display_error_string("Error C-143, sending data in ReadEEPROM");
                        break;
                    }
                }
            }
            else
            {
                display_error_string("Error C-144, disabling touch in ReadEEPROM");
            }

            // Touch is re-enabled even when the disable or a segment failed, and its result does
            // not change the return value.
            EnableDisableTouch(true);

            return ret_val;
        }

        // write EEPROM
        internal static bool WritePartialEEPROM(byte p_register, byte p_num_bytes, ref byte[] p_value_array)
        {
            // Writes p_num_bytes from the start of p_value_array to EEPROM address p_register in
            // one packet and waits for a four-byte acknowledgement echoing EEPROM_WRITE_REQ. Touch
            // is not disabled here; WriteEEPROM does that around its calls.
            bool ret_val = false;

            string status_str = "";

            // 48 is buffer size - modify on mender change
            byte[] buffer_out = new byte[48];

            // Zero passes this check and sends a packet with no data bytes.
            if (p_num_bytes > 8)
            {
                display_error_string("Error C-149, Cannot write more than 8 bytes at a time in WritePartialEEPROM.");
                return false;
            }

            buffer_out[0] = m_SYNC;
            // The length field counts the bytes after it (command, reserved, address, count and
            // data), so 8 data bytes give 12 and SendData below sends 14 bytes in total.
            buffer_out[1] = (byte)(0x04 + p_num_bytes); // byteCount - 1
            buffer_out[2] = EEPROM_WRITE_REQ;
            buffer_out[3] = 0x00; // reserved
            buffer_out[4] = p_register; // EEPROM addr - send in segments of 8 or less
            buffer_out[5] = p_num_bytes; // count - 1

            for (int j = 0; j < p_num_bytes; ++j)
            {
                buffer_out[6 + j] = p_value_array[j]; // value pulled from ee array            
            }

            clear_read_buffer();

            // Only the acknowledgement is awaited; the written data is not read back.
            m_expected_byte_count = 4;

            m_data_is_ready.Reset();
            if (SendData((byte)(0x04 + 2 + p_num_bytes), ref buffer_out, ref status_str))
            {
                switch (m_CommMode)
                {
                    case COMM_MODE.HID:
                        {
                            m_data_is_ready.WaitOne(200, false);
                        }
                        break;
                    case COMM_MODE.RS232USART:
                        {
                            m_data_is_ready.WaitOne(200, false);
                        }
                        break;
                    default:
                        {

                        }
                        break;
                }

                // There is no length check here; a missing reply fails because clear_read_buffer
                // left index 0 at zero.
                if ((m_read_data[0] == m_SYNC) &&
                    (m_read_data[2] == m_SUCCESS) &&
                    (m_read_data[3] == EEPROM_WRITE_REQ))
                {
                    ret_val = true;
                }
                else
                {
                    display_error_string("Error C-151, data mismatch in WritePartialEEPROM");
                }
            }
            else
            {
                display_error_string("Error C-153, SendData error in WritePartialEEPROM");
            }

            return ret_val;
        }

        public static bool WriteEEPROM(ref byte[] p_ee_array)
        {
            // Writes p_ee_array in 8-byte segments with one WritePartialEEPROM call per segment
            // and stops at the first failure. It returns true only when the segment ending at
            // EEPROM_SIZE succeeds.
            bool ret_val = false;
            bool seg_of_8 = false;
            byte remainder = 0;

            byte[] buffer_out = new byte[48]; // this needs to be modified if register space is made larger (more than 8 bytes)
            byte num_reg_to_write = 8;

            if (EnableDisableTouch(false))
            {
                display_status_string(false, "WriteEEPROM cmd sent");

                int divided_segments = EEPROM_SIZE / 8;
                remainder = (byte)(EEPROM_SIZE % 8);
                if (remainder != 0)
                {
                    divided_segments++;
                    seg_of_8 = true;
                }

                for (int i = 0; i < divided_segments; ++i)
                {
                    // modify last segment if there are less than 8 to distribute to buffer
                    if (i == divided_segments - 1)
                    {
                        if (seg_of_8 == true)
                        {
                            num_reg_to_write = remainder;
                        }
                    }

                    for (int j = 0; j < num_reg_to_write; ++j)
                    {
                        // The segment is copied to the start of buffer_out, and WritePartialEEPROM
                        // copies it again into its own packet after the six header bytes.
                        buffer_out[j] = p_ee_array[j + (i * 8)];
                    }

                    // The address is i*8 cast to a byte; for EEPROM_SIZE 256 the addresses run
                    // from 0 to 248.
                    if (WritePartialEEPROM((byte)(i * 8), num_reg_to_write, ref buffer_out))
                    {
                        // For 256, segment 31 gives 8 + 248 = 256, the only case that sets
                        // ret_val.
                        if (num_reg_to_write + (i * 8) == EEPROM_SIZE)
                        {
                            ret_val = true;
                        }
                    }
                    else
                    {
                        ret_val = false;
                        break;
                    }
                }
            }
            else
            {
                display_error_string("Error C-147, disabling touch in ReadEEPROM");
            }

            // Runs after both success and failure to re-enable touch; its result is not part of
            // the return value.
            EnableDisableTouch(true);

            return ret_val;
        }

        #endregion

        #endregion
    }
}
#endregion
