using System;
using System.Text;
using System.Data;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace DrataVio
{
    /**
     * Class to provide the programming interface to the Handheld Scanner
     */
    public class HHSDKScanner
    {
        /// <summary>
        /// Baud Rate e.g. "9600"
        /// </summary>
        public string BaudRate
        {
            get
            {
                return _baudRate;
            }
            set
            {
                _baudRate = value;
            }
        }

        /// <summary>
        /// Parity e.g. "None"
        /// </summary>
        public string Parity
        {
            get
            {
                return _parity;
            }
            set
            {
                _parity = value;
            }
        }

        /// <summary>
        /// Stop Bits e.g. "1"
        /// </summary>
        public string StopBits
        {
            get
            {
                return _stopBits;
            }
            set
            {
                _stopBits = value;
            }
        }

        /// <summary>
        /// Data Bits e.g. "8"
        /// </summary>
        public string DataBits
        {
            get
            {
                return _dataBits;
            }
            set
            {
                _dataBits = value;
            }
        }

        /// <summary>
        /// Name of the Port e.g. "COM1"
        /// </summary>
        public string PortName
        {
            get
            {
                return _portName;
            }
            set
            {
                _portName = value;
            }
        }

        /// <summary>
        /// Handle to the window for invocation
        /// </summary>
        public Form FormWindow
        {
            get
            {
                return _Form;
            }
            set
            {
                _Form = value;
            }
        }

        /// <summary>
        /// Status result codes of the Scanner
        /// </summary>
        /// 
        public enum MessageType
        {
            Incoming,
            Outgoing,
            Normal,
            Warning,
            Error,
            Timeout
        }
        public delegate void ScannerResult(string s, MessageType type);
        /// <summary>
        /// This delegate is invoked on the FormWindow thread for every status message, read and
        /// timeout. It must be assigned before OpenPort.
        /// </summary>
        public ScannerResult ScannerDelegate;

        //
        // Private members of the Scanner
        // 
        private string _baudRate = string.Empty;
        private string _parity = string.Empty;
        private string _stopBits = string.Empty;
        private string _dataBits = string.Empty;
        private string _portName = string.Empty;
        private bool bScanRunning = false;
        private string sResult = "";
        /// <summary>
        /// Guards bScanRunning and sResult, which the timer thread and the serial event thread share
        /// </summary>
        private readonly object scanLock = new object();

        private Form _Form = null;
        System.Timers.Timer tTimeout;

        /* Serial port Intsance */
        private SerialPort comPort = new SerialPort();

        /// <summary>
        /// ByteList hold the current response message
        /// </summary>
        private List<byte> ListByte = new List<byte>();

        /// <summary>
        /// Command to trigger the scanner start scanning reads
        /// </summary>
        private readonly byte[] COMMAND_SCAN_START = new byte[] {
            0x16, 0x54, 0x0D // Scan Start
        };

        /// <summary>
        /// Command to stop the scanning
        /// </summary>
        private readonly byte[] COMMAND_SCAN_STOP = new byte[] {
0x16, 0x55, 0x0D // Scan Stop
        };

        /// <summary>
        /// Command to get the revision info from the scanner/decoder
        /// </summary>
        private readonly byte[] COMMAND_REVINF = new byte[] {
            0x16, 0x4D, 0x0D, // Revision Read
            0x52, 0x45, 0x56, 0x49, 0x4E, 0x46, 0x21 // REVINF!
        };

        /// <summary>
        /// Command to set the Suffix to STX ETX
        /// </summary>
        private readonly byte[] COMMAND_SUFFIX = new byte[] {
            0x16, 0x4D, 0x0D,
            0x53, 0x55, 0x46, 0x42, 0x4B, 0x32, 0x39, 0x39, 0x30, 0x32, 0x30, 0x33, 0x21 // SUFBK2990203!
        };

        /// <summary>
        /// Command to set the scan timeout
        /// </summary>
        private readonly byte[] COMMAND_TIMEOUT = new byte[] {
            0x16, 0x4D, 0x0D,
            0x54, 0x52, 0x47, 0x53, 0x54, 0x4F, 0x35, 0x30, 0x30, 0x30, 0x21 // TRGSTO5000!
        };

        /// <summary>
        /// The settings are stored as strings and only parsed in OpenPort, so bad values surface
        /// there as an Error message rather than here.
        /// </summary>
        public HHSDKScanner(string baud, string par, string sBits, string dBits, string name, Form frm)
        {
            _baudRate = baud;
            _parity = par;
            _stopBits = sBits;
            _dataBits = dBits;
            _portName = name;
            _Form = frm;
            HHSDKScannerInit();
        }

        public HHSDKScanner()
        {
            _baudRate = string.Empty;
            _parity = string.Empty;
            _stopBits = string.Empty;
            _dataBits = string.Empty;
            // No baud, parity, stop or data bits are set here, so OpenPort will fail in parsing
            // unless the properties are assigned first.
            _portName = "COM1";
            _Form = null;
            HHSDKScannerInit();
        }

        private void HHSDKScannerInit()
        {
            // The timer starts disabled and is only enabled by ScanStart. Elapsed fires on a
            // thread-pool thread, not on the form's thread, and because AutoReset is left at its
            // default, it keeps firing every 5100 ms until ScanStop or ClosePort disables it.
            tTimeout = new System.Timers.Timer() { Enabled = false, Interval = 5100 };
            tTimeout.Elapsed += new ElapsedEventHandler(TTimeout_Elapsed);
        }

        /// <summary>
        /// This runs when no terminated read arrived within the interval. It stops the scan first
        /// and then reports a Timeout through the form. _Form must be non-null by then, and the
        /// parameterless constructor leaves it null.
        /// </summary>
        private void TTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (scanLock)
            {
                // A read that was delivered meanwhile has already stopped the scan.
                if (!bScanRunning)
                {
                    return;
                }
                ScanStop();
            }
            // Invoke blocks this timer thread until the delegate has run on the form's UI thread.
            _Form.Invoke(ScannerDelegate, new object[] { "Timeout", MessageType.Timeout });
        }

        /// <summary>
        /// Opens the port and configures the scanner
        /// </summary>
        public bool OpenPort()
        {
            try
            {
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
                // int.Parse throws on empty or non-numeric text. The catch below turns that into
                // an Error message and a false return.
                comPort.BaudRate = int.Parse(_baudRate);
                comPort.DataBits = int.Parse(_dataBits);
                // Enum.Parse accepts either the member name, such as "One" or "None", or its
                // numeric text. Names are case-sensitive here.
                comPort.StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), _stopBits);
                comPort.Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), _parity);
                comPort.PortName = _portName;
                comPort.Open();
                // The code waits one second after opening before the first command is sent.
                Thread.Sleep(1000);

                // The three configuration steps run in this order, and the first failure closes
                // the port again and returns false.
                if (!ScanGetREVINF())
                {
                    comPort.Close();
                    _Form.Invoke(ScannerDelegate, new object[] { "Scanner not found!", MessageType.Error });
                    return false;
                }
                if (!ScanSetSUFFIX())
                {
                    comPort.Close();
                    _Form.Invoke(ScannerDelegate, new object[] { "Not possible to set Suffix!", MessageType.Error });
                    return false;
                }
                if (!ScanSetTIMEOUT())
                {
                    comPort.Close();
                    _Form.Invoke(ScannerDelegate, new object[] { "Not possible to set Timeout!", MessageType.Error });
                    return false;
                }

                // The handler is attached only after configuration. Before this point,
                // readResponse polls the port itself and nothing else drains the incoming bytes.
                // The subscription of an earlier open is removed first, so there is only ever one.
                comPort.DataReceived -= new SerialDataReceivedEventHandler(ReceiveData);
                comPort.DataReceived += new SerialDataReceivedEventHandler(ReceiveData);
                return true;
            }
            catch (Exception ex)
            {
                // Parse, open and I/O failures all end here as a single Error message.
                comPort.Close();
                _Form.Invoke(ScannerDelegate, new object[] { ex.Message, MessageType.Error });
                return false;
            }
        }

        /// <summary>
        /// Closes the port
        /// </summary>
        public void ClosePort()
        {
            // A running scan ends with the port, so its timeout does not fire on the closed port
            // and a ScanStart after the next OpenPort starts a new scan.
            lock (scanLock)
            {
                bScanRunning = false;
                tTimeout.Enabled = false;
            }
            comPort.Close();
            // The message is sent through the form, so _Form and ScannerDelegate must be set even
            // just to close the port.
            _Form.Invoke(ScannerDelegate, new object[] { "Port CLOSED at " + DateTime.Now, MessageType.Normal });
        }

        /// <summary>
        /// Starts a scan if none is running
        /// </summary>
        public void ScanStart()
        {
            lock (scanLock)
            {
                // A second call while a scan is running is ignored, so the running timeout is not
                // restarted.
                if (!bScanRunning)
                {
                    // Stale bytes are discarded and the buffer is cleared before the trigger, so an
                    // earlier reply is not mistaken for part of this read.
                    comPort.DiscardInBuffer();
                    comPort.DiscardOutBuffer();
                    sResult = "";
                    bScanRunning = true;
                    // Setting Enabled to true starts a new full interval for the timeout.
                    tTimeout.Enabled = true;
                    WriteData(COMMAND_SCAN_START);
                }
            }
        }

        /// <summary>
        /// Stops the scan
        /// </summary>
        public void ScanStop()
        {
            // The stop command is sent even when no scan is running. This path is used by both the
            // timeout and a completed read.
            WriteData(COMMAND_SCAN_STOP);
            bScanRunning = false;
            tTimeout.Enabled = false;
        }

        private bool ScanGetREVINF()
        {
            WriteData(COMMAND_REVINF);
            // readResponse returns "" when nothing terminated arrives within 500 ms, so Contains
            // then fails and the check reports false.
            sResult = readResponse(500);
            if (sResult.Contains("REVINF"))
            {
                return true;
            }
            return false;
        }

        private bool ScanSetSUFFIX()
        {
            WriteData(COMMAND_SUFFIX);
            // This check passes only if the echoed reply contains the command text.
            sResult = readResponse(500);
            if (sResult.Contains("SUFBK"))
            {
                return true;
            }
            return false;
        }

        private bool ScanSetTIMEOUT()
        {
            WriteData(COMMAND_TIMEOUT);
            sResult = readResponse(500);
            if (sResult.Contains("TRGSTO"))
            {
                return true;
            }
            return false;
        }

        private void WriteData(string msg)
        {
            try
            {
                comPort.Write(msg);
            }
            catch (FormatException ex)
            {
                _Form.Invoke(ScannerDelegate, new object[] { ex.Message, MessageType.Error });
            }
        }

        private void WriteData(byte[] bmsg)
        {
            try
            {
                // Only FormatException is caught here. Other exceptions, such as those on a closed
                // port, propagate to the caller.
                comPort.Write(bmsg, 0, bmsg.Length);
            }
            catch (FormatException ex)
            {
                _Form.Invoke(ScannerDelegate, new object[] { ex.Message, MessageType.Error });
            }
        }

        /// <summary>
        /// Reads a response terminated by ENQ, ACK or NAK within the timeout
        /// </summary>
        private string readResponse(int timeout)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            // The deadline is based on wall-clock time, and the loop spins without sleeping until
            // it passes.
            DateTime endTime = DateTime.Now.AddMilliseconds(timeout);
            byte[] buffer = new byte[1024];
            int count = 0;

            do
            {
                // A reply ends at the byte after ENQ (0x05), ACK (0x06) or NAK (0x15). That
                // trailing byte is read, and both it and the terminator are dropped. For example,
                // the bytes 'A' 'B' 'C' ACK 'X' reach the check with count 4, see ACK at index 3,
                // and return "ABC".
                if (comPort.BytesToRead > 0)
                {
                    buffer[count] = (byte)comPort.ReadByte();
                    if (count > 0)
                    {
                        // Only the previous byte is tested, so a terminator that arrives last,
                        // with no byte after it, is never recognised before the deadline.
                        if (buffer[count - 1] == 0x05 || buffer[count - 1] == 0x06 || buffer[count - 1] == 0x15)
                        {
                            byte[] response = new byte[count - 1];
                            Buffer.BlockCopy(buffer, 0, response, 0, count - 1);
                            return encoding.GetString(response);
                        }
                    }
                    count++;
                }
            } while (DateTime.Now < endTime);

            return "";
        }

        private void ReceiveData(object sender, SerialDataReceivedEventArgs e)
        {
            // This handler runs on a serial-port worker thread. Data that arrives while no scan is
            // running is left unread in the port buffer.
            lock (scanLock)
            {
                if (bScanRunning)
                {
                    try
                    {
                        ASCIIEncoding encoding = new ASCIIEncoding();
                        // The end of a read is STX followed by ETX, which is the suffix that
                        // ScanSetSUFFIX configures.
                        byte[] terminatorBytes = new byte[] { 0x02, 0x03 };
                        string terminator = encoding.GetString(terminatorBytes);

                        // The read may arrive in several events, so the pieces accumulate in sResult
                        // until the terminator appears.
                        sResult += comPort.ReadExisting();
                        if (sResult.Contains(terminator))
                        {
                            // Only the first STX ETX pair is removed. Any text received after it stays
                            // in the string that is delivered.
                            // BeginInvoke does not wait for the form's thread, which may itself be
                            // waiting in ClosePort for this handler to return.
                            _Form.BeginInvoke(ScannerDelegate, new object[] { sResult.Remove(sResult.IndexOf(terminator), terminator.Length), MessageType.Incoming });
                            // The scan is stopped once the read is handed on, which also disables
                            // the timeout.
                            ScanStop();
                        }
                    }
                    catch (Exception ex)
                    {
                        _Form.BeginInvoke(ScannerDelegate, new object[] { ex.Message, MessageType.Error });
                    }
                }
            }
        }

        /// <summary>
        /// Spaces are removed and each pair of hex digits becomes one byte. For example, "0D 16"
        /// becomes { 0x0D, 0x16 }. An odd digit count makes the last Substring throw.
        /// </summary>
        private byte[] HexToByte(string msg)
        {
            msg = msg.Replace(" ", "");
            byte[] result = new byte[msg.Length / 2];
            for (int i = 0; i < msg.Length; i += 2)
            {
                result[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            }
            return result;
        }

        private string ByteToHex(byte[] comByte)
        {
            StringBuilder builder = new StringBuilder(comByte.Length * 3);
            foreach (byte data in comByte)
            {
                // Each byte becomes two uppercase digits and a space. For example, { 0x0D, 0x16 }
                // gives "0D 16 ", with a trailing space.
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));
            }
            return builder.ToString().ToUpper();
        }

        private byte[] Combine(byte[] first, byte[] second)
        {
            // The result is the arrays concatenated in argument order. Each block is written at
            // the offset equal to the summed lengths of the arrays before it.
            byte[] result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }

        private byte[] Combine(byte[] first, byte[] second, byte[] third)
        {
            byte[] result = new byte[first.Length + second.Length + third.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            Buffer.BlockCopy(third, 0, result, first.Length + second.Length, third.Length);
            return result;
        }

        private byte[] Combine(byte[] first, byte[] second, byte[] third, byte[] fourth)
        {
            byte[] result = new byte[first.Length + second.Length + third.Length + fourth.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            Buffer.BlockCopy(third, 0, result, first.Length + second.Length, third.Length);
            Buffer.BlockCopy(fourth, 0, result, first.Length + second.Length + third.Length, fourth.Length);
            return result;
        }

        private byte[] Combine(byte[] first, byte[] second, byte[] third, byte[] fourth, byte[] fifth)
        {
            byte[] result = new byte[first.Length + second.Length + third.Length + fourth.Length + fifth.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            Buffer.BlockCopy(third, 0, result, first.Length + second.Length, third.Length);
            Buffer.BlockCopy(fourth, 0, result, first.Length + second.Length + third.Length, fourth.Length);
            Buffer.BlockCopy(fifth, 0, result, first.Length + second.Length + third.Length + fourth.Length, fifth.Length);
            return result;
        }
    }
    
    /// <summary>
    /// Class to provide the programming interface to the native SDK library
    /// </summary>
    class HH_SDK
    {

        /* Initializes the SDK */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern bool InitializeHHGLibrary();

        /* Deinitializes the SDK */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern bool DeinitializeHHGLibrary();

        /*this function is used to get the feedback given by the screen when a finger d */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetScreenTouchMode(byte* pbyScreenTouchMode);

        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern bool SetScreenTouchMode(byte byScreenTouchMode);

        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetCPUTemperature(byte* pbyValue);

        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetRAMTemperature(byte* pbyValue);

        /* Gets key binding definition. */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetKeyBinding(uint dwKeyCode, byte* pbFunction, uint* adwVKCodes, byte* psArguments);

        /* Sets key binding definition. */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool SetKeyBinding(uint dwKeyCode, byte byFunction, uint* adwVKCodes, byte* psArguments);

        /* Gets the device state of the HA. */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetDeviceState(ushort* pwDeviceState);

        /* Sets the device state. */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern bool SetDeviceState(ushort wDeviceState);

        /* This function is used to retrieve the information relative to the device's docking state.*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetDockingState(byte* pbyDockingState);

        /* This function is used to retrieve the information relative to the battery connected to one of ou*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetBatteryInformation(byte bySlot, byte byCommand, ushort* pwValue);

        /* This function is used to retrieve the current Accelerometer, Gyroscope and Magnetometer Power Spec*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetPositionalSenorData(double* pdAccelX, double* pdAccelY, double* pdAccelZ, double* pdGyroX, double* pdGyroY, double* pdGyroZ, double* pdMagX, double* pdMagY, double* pdMagZ);

        /* This function is used to control the camera flash when flash support is enabled.*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern bool SetCameraFlashState(byte byCameraFlashState);

        /* This function is used to retrieve the camera flash state.*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetCameraFlashState(byte* pbyCameraFlashState);

        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetLightSensorData(uint* pdwLuxReading);

        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetProximitySensorData(uint* pdwProximityReading);

        /* This function is used to get the current CPU Power Limit*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetCPUPowerLimit(byte* pbyPowerLimit);

        /* This function is used to set the current CPU Power Limit*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern bool SetCPUPowerLimit(byte byPowerLimit);

        /* You can retrieve the hardware model of the system by calling the GetSMBIOSInfo function with the */
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetSMBIOSInfo(byte* psCommand, byte* psValue);

        /* This function is used to get the device model.*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetHWModel(byte* psValue);

        /* This function is used to get the serial number.*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetSerialNumber(byte* psValue);

        /* This function is used to get the degree bearing of the scanner relative the earths rotation.*/
        [DllImport("HH_SDK3.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern unsafe bool GetCompassDegree(ushort* puDegree);


    }
}
