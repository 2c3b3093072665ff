/*
 * Gives callers one static entry point for talking to a force device over serial (USB or RS232) or
 * Bluetooth, routing each call by eCommType, which records the type of the last successful
 * Connect. Connect first tears down the previous link, then opens the new one through the shared
 * CT_SerialPortCommunicator or BTCommunicator and hooks a forwarder that re-raises each line as
 * JallatixDataReceived. The Bluetooth reader starts inside Connect, but the serial reader is only
 * created there and runs once StartReceiving is called. Device lists come from WMI queries, with a
 * fallback that probes each port name by opening it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using LandeTra;

namespace LandeTra
{
    public static class MelvaDor
    {
        /// <summary>
        /// One communicator of each kind lives for the whole process, so settings made through the
        /// properties below persist across connects.
        /// </summary>
        static CT_SerialPortCommunicator _serialPort = new CT_SerialPortCommunicator();
        static BTCommunicator _btCommunicator = new BTCommunicator();
        /// <summary>
        /// Defaults to RS232 (0), so before any successful Connect, Disconnect, SendCommand and
        /// IsJallatixDevice go to the serial communicator.
        /// </summary>
        static CommunicationType eCommType;
        public static event DeviceDataReceived JallatixDataReceived;       

        public static string BluetoothPairingCode
        {
            get
            {
                return _btCommunicator.PairingCode;
            }

            set
            {
                _btCommunicator.PairingCode = value;
            }
        }

        /// <summary>
        /// These settings write straight to the shared port. Its Connect sets only the port name
        /// and timeouts, so baud rate, data bits, parity, handshake and stop bits set beforehand
        /// are kept.
        /// </summary>
        public static int SerialPortBaudRate
        {
            get
            {
                return _serialPort.BaudRate;
            }

            set
            {
                _serialPort.BaudRate = value;
            }
        }

        public static int SerialPortDataBits
        {
            get
            {
                return _serialPort.DataBits;
            }

            set
            {
                _serialPort.DataBits = value;
            }
        }

        public static System.IO.Ports.Parity SerialPortParity
        {
            get
            {
                return _serialPort.Parity;
            }

            set
            {
                _serialPort.Parity = value;
            }
        }

        public static System.IO.Ports.Handshake SerialPortHandshake
        {
            get
            {
                return _serialPort.Handshake;
            }

            set
            {
                _serialPort.Handshake = value;
            }
        }

        public static System.IO.Ports.StopBits SerialPortStopBits
        {
            get
            {
                return _serialPort.StopBits;
            }

            set
            {
                _serialPort.StopBits = value;
            }
        }

        /// <summary>
        /// Also the port used by the parameterless ConnectSerialPort.
        /// </summary>
        public static string SerialPortName
        {
            get
            {
                return _serialPort.PortName;
            }

            set
            {
                _serialPort.PortName = value;
            }
        }
        
        public static JallatixDeviceDetails[] GetBluetoothDigiatalForceDevices()
        {
           return _btCommunicator.GetBTDigitalForceDevice();
        }

        /// <summary>
        /// FTDI serial ports found by WMI, or every port that opens if the WMI query fails.
        /// </summary>
        public static JallatixDeviceDetails[] GetSerialDigiatalForceDevices()
        {
            return CT_SerialPortCommunicator.GetSerialDFS();
        }

        /// <summary>
        /// Every plug-and-play device with "(COM" in its caption, except those from Broadcom or
        /// Microsoft, with the same probing fallback.
        /// </summary>
        public static JallatixDeviceDetails[] GetAllSerialPortDevices()
        {
            return CT_SerialPortCommunicator.GetAllSerialDevices();
        }

        /// <summary>
        /// Write-only; sets the flag on both communicators, whichever one is in use.
        /// </summary>
        public static bool NeedTimeStamp
        {
            set
            {
                _btCommunicator._needTimeStamp = value;
                _serialPort._needTimeStamp = value;
            }
        }

        /// <summary>
        /// USB and RS232 (and USBOrCom, which equals RS232) take the serial path. A Bluetooth
        /// failure returns false, while a serial open failure is rethrown to the caller. On failure
        /// the old link is already closed and eCommType keeps its earlier value.
        /// </summary>
        public static bool Connect(CommunicationType eType,string device)
        {
            bool bRet = false;
            try
            {
                // An earlier link is ended first, so its reader and handler do not stay beside
                // the new ones.
                Disconnect();
                // The previous link was closed under the earlier eCommType, so the communicator
                // that was actually open is the one stopped, even when the type changes.
                if (eType == CommunicationType.Bluetooth)
                {
                    bRet = _btCommunicator.Connect(device);
                    if (bRet)
                    {
                        _btCommunicator.ReceivedData += new DeviceDataReceived(BTCommunicator_ReceivedData);
                    }
                }
                else // USB or RS232
                {
                    bRet = ConnectSerialPort(device);
                    if (bRet)
                    {
                        _serialPort.JallatixSerialDataReceived += new DeviceDataReceived(m_SerialPort_JallatixSerialDataReceived);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (bRet)
            {
                eCommType = eType;
            }
            return bRet;
        }

        /// <summary>
        /// The serial reader raises its event with USB, but callers always receive RS232 here.
        /// Exceptions from the handlers, or from having no subscriber, are swallowed.
        /// </summary>
        static void m_SerialPort_JallatixSerialDataReceived(CommunicationType eType, string[] sData)
        {
            try
            {
                JallatixDataReceived(CommunicationType.RS232, sData);
            }
            catch
            {}
        }

        /// <summary>
        /// Passes the type through unchanged and skips the call when nobody is subscribed.
        /// </summary>
        static void BTCommunicator_ReceivedData(CommunicationType eType, string[] sData)
        {
            if (JallatixDataReceived != null)
                JallatixDataReceived(eType, sData);
        }

        /// <summary>
        /// Routes by eCommType and swallows every error, so it can be called with no link open, as
        /// Connect does.
        /// </summary>
        public static void Disconnect()
        {
            try
            {
                switch (eCommType)
                {
                    case CommunicationType.RS232:
                    case CommunicationType.USB:
                        _serialPort.Disconnect();
                        _serialPort.JallatixSerialDataReceived -= m_SerialPort_JallatixSerialDataReceived;
                        break;
                    case CommunicationType.Bluetooth:
                        _btCommunicator.Disconnect();
                        // Delegate removal matches on target and method, so this new delegate
                        // instance removes the one added in Connect.
                        _btCommunicator.ReceivedData -= new DeviceDataReceived(BTCommunicator_ReceivedData);
                        break;
                }
            }
            catch
            {}
        }
             
        /// <summary>
        /// Returns the communicator's string, which both leave empty. A serial write error is
        /// swallowed inside the port class; a Bluetooth one is rethrown here.
        /// </summary>
        public static string SendCommand(Char cCommand)
        {
            string sData = string.Empty;
            try
            {
                switch (eCommType)
                {
                case CommunicationType.RS232:
                case CommunicationType.USB:
                    sData = _serialPort.SendCommand(cCommand);
                    break;
                case CommunicationType.Bluetooth:
                    sData = _btCommunicator.SendCommand(cCommand);
                    break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
     
            return sData;
        }

        /// <summary>
        /// Opens the port named in SerialPortName, but unlike Connect it neither hooks the
        /// forwarder nor changes eCommType.
        /// </summary>
        public static bool ConnectSerialPort()
        {
            return ConnectSerialPort(_serialPort.PortName);
        }

        /// <summary>
        /// On serial this queries the device with 'G' and returns the reply line; on Bluetooth it
        /// only checks the connection.
        /// </summary>
        public static bool IsJallatixDevice(out string sDeviceName)
        {
            bool bRet = false;
            sDeviceName = string.Empty;
            switch(eCommType)
            {
                case CommunicationType.RS232:
                case CommunicationType.USB:
                   bRet = _serialPort.IsJallatixDevice(out sDeviceName);
                    break;
                case CommunicationType.Bluetooth:
                     bRet = _btCommunicator.IsJallatixDevice(out sDeviceName);
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Each serial Connect creates a new reader thread without starting it; this starts it.
        /// Call it once per Connect, as starting a started thread throws ThreadStateException.
        /// Before any serial Connect the thread is null and nothing happens.
        /// </summary>
        public static void StartReceiving()
        {
            if (eCommType == CommunicationType.Bluetooth)
                return;
            _serialPort.StartThread();
        }

        #region Private Functions
        /// <summary>
        /// Closes any open port first; on failure closes it and rethrows.
        /// </summary>
        static bool ConnectSerialPort(string sPort)
        {
            bool bRet = false;
            try
            {
                if (_serialPort.IsOpen)
                    _serialPort.Close();
                bRet = _serialPort.Connect(sPort);
            }
            catch (Exception ex)
            {
                if (_serialPort.IsOpen)
                    _serialPort.Close();
                bRet = false;
                throw ex;
            }
            return bRet;
        }

        /// <summary>
        /// 9600 baud, 8 data bits, no parity, one stop bit, 500 ms timeouts.
        /// </summary>
        static void InitilizeSerialPortSettings()
        {
            _serialPort.BaudRate = 9600;
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.ReadTimeout = 500;
            _serialPort.WriteTimeout = 500;
        }
        #endregion
               
    }

    #region Private Classes
    /// <summary>
    /// A SerialPort with a polling reader thread and a device query. The thread is created by
    /// Connect, started by StartThread and stopped by Disconnect through SPCommunicationStutus.
    /// </summary>
    internal class CT_SerialPortCommunicator : SerialPort
    {
        Thread _thead;
        public CommunicationStatus SPCommunicationStutus { get; internal set; }
        public event DeviceDataReceived JallatixSerialDataReceived;
        internal bool _needTimeStamp = false;
        public CT_SerialPortCommunicator()
        {

        }

        public void  StartThread()
        {
            if(_thead!=null)
                _thead.Start(this);
        }

        /// <summary>
        /// Closes any open port, sets 500 ms timeouts and the port name, and opens it; open errors
        /// go to the caller. The new reader thread is left unstarted until StartThread.
        /// </summary>
        public bool Connect(string sCOMPort)
        {
            bool bRet = false;
            try
            {
                if (IsOpen)
                    Close();
                this.ReadTimeout = 500;
                this.WriteTimeout = 500;
                this.PortName = sCOMPort;
                Open();
                // A background thread, so a reader left running does not keep the process alive.
                _thead = new Thread(ReadData) { IsBackground = true };
                this.SPCommunicationStutus = CommunicationStatus.Running;
                bRet = this.IsOpen;
            }
            catch (Exception ex)
            {
                bRet = false;
                throw ex;
            }
            return bRet;
        }

        public void Disconnect()
        {
            try
            {
                if (IsOpen)
                    Close();
                this.SPCommunicationStutus = CommunicationStatus.Stopped;
                // Aborting before Connect dereferences a null thread; the catch then tries again
                // and throws to the caller. The reader ends by itself once Stopped, and is waited
                // for first, as Mono fails when it aborts a thread that is ending.
                if (_thead.IsAlive)
                    _thead.Join(1000);
                _thead.Abort();
            }
            catch
            {
                this.SPCommunicationStutus = CommunicationStatus.Stopped;
                _thead.Abort();
            }
        }

        /// <summary>
        /// Both buffers are emptied before the byte is written, so any unread input, such as part
        /// of a line, is dropped. Write errors are swallowed and the result is always empty.
        /// </summary>
        public string SendCommand(Char cCommand)
        {
            string sData = string.Empty;
            try
            {
                Byte[] writerBytes;
                writerBytes = new Byte[1] { (Byte)cCommand };
                this.DiscardInBuffer();
                this.DiscardOutBuffer();
                this.Write(writerBytes,0,1);
            }
            catch
            {
            }

            return sData;
        }

        /// <summary>
        /// Polls BytesToRead without sleeping and reads a line at a time within the 500 ms timeout.
        /// SerialPort.ReadLine stops at NewLine, a line feed by default, so a carriage return
        /// before it stays in the text, and no newline is added back, unlike the Bluetooth reader.
        /// Timeouts and handler errors are swallowed.
        /// </summary>
        static void ReadData(object sender)
        {
            CT_SerialPortCommunicator arg = sender as CT_SerialPortCommunicator;
            while (arg.SPCommunicationStutus == CommunicationStatus.Running)
            {
                try
                {
                    if (arg.BytesToRead > 0)
                    {
                        String line = arg.ReadLine();
                        String[] data = new String[2];
                        data[0] = string.Empty;
                        if (arg._needTimeStamp)
                            data[0] = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff");
                        data[1] = line.Replace("= ", string.Empty);
                        // Raised with USB even for RS232 links; MelvaDor's forwarder replaces it
                        // with RS232.
                        arg.JallatixSerialDataReceived(CommunicationType.USB, data);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Lists Win32_SerialPort entries whose caption contains "(COM" and whose manufacturer is
        /// exactly FTDI; Convert.ToString turns a missing manufacturer into an empty string. If the
        /// query fails, the partial list is dropped and the probing fallback's list is returned
        /// instead.
        /// </summary>
        public static JallatixDeviceDetails[] GetSerialDFS()
        {
            List<JallatixDeviceDetails> deviceList = new List<JallatixDeviceDetails>();
            try
            {
                System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM WIN32_SerialPort");
                foreach (System.Management.ManagementObject obj in searcher.Get())
                {
                    if ((obj["Caption"].ToString().Contains("(COM") && Convert.ToString(obj["Manufacturer"]) == "FTDI"))
                    {
                        JallatixDeviceDetails param = new JallatixDeviceDetails();
                        param.sDeviceName = obj["Caption"].ToString();
                        int iStartIndex = param.DeviceName.LastIndexOf("(");
                        int iEndIndex = param.DeviceName.LastIndexOf(")");
                        // The port name is taken from between the last parentheses: "USB Serial
                        // Port (COM5)" gives "COM5".
                        string sPortName = param.DeviceName.Substring(iStartIndex + 1, iEndIndex - iStartIndex - 1);
                        param.sPortName = sPortName;
                        param.CommunicationType = CommunicationType.USB;
                        deviceList.Add(param);
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    if (deviceList != null)
                        deviceList = null;
                    GetSerialDFSManually(out deviceList);
                }
                catch { }
            }
            return deviceList.ToArray();
        }

        public static JallatixDeviceDetails[] GetAllSerialDevices()
        {
            List<JallatixDeviceDetails> deviceList = new List<JallatixDeviceDetails>();
            try
            {
                System.Management.ManagementObjectSearcher searcher = 
                      new System.Management.ManagementObjectSearcher("root\\CIMV2", 
                      "SELECT * FROM Win32_PnPEntity"); 
                System.Management.ManagementObjectCollection collection = searcher.Get();
                foreach (System.Management.ManagementObject obj  in collection)
                {
                    if (obj != null && obj["Caption"] != null && obj["Caption"].ToString().Contains("(COM"))
                    {
                        var manufacturer = Convert.ToString(obj["Manufacturer"]);
                        // Exact, case-sensitive comparisons; any other manufacturer, including an
                        // empty one, is kept.
                        if (!manufacturer.Equals("Broadcom") && !manufacturer.Equals("Microsoft"))
                        {
                            JallatixDeviceDetails param = new JallatixDeviceDetails();
                            param.sDeviceName = obj["Caption"].ToString();
                            int iStartIndex = param.DeviceName.LastIndexOf("(");
                            int iEndIndex = param.DeviceName.LastIndexOf(")");
                            // Same parsing as in GetSerialDFS: the text between the last '(' and
                            // the last ')'.
                            string sPortName = param.DeviceName.Substring(iStartIndex + 1, iEndIndex - iStartIndex - 1);
                            param.CommunicationType = CommunicationType.USB;
                            param.sPortName = sPortName;
                            deviceList.Add(param);
                        }
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    if (deviceList != null)
                        deviceList = null;
                    GetSerialDFSManually(out deviceList);
                }
                catch { }
            }
            return deviceList.ToArray();
        }

        /// <summary>
        /// Opens each port name reported by the system at 9600 8N1 and writes an 'X'. No reply is
        /// read, so every port that opens and takes the write is listed, with the port name as both
        /// name and port and the type left at RS232. Ports that fail to open are skipped.
        /// </summary>
        static void GetSerialDFSManually(out List<JallatixDeviceDetails> deviceList)
        {
            deviceList =   new List<JallatixDeviceDetails>();
            string[] ports = SerialPort.GetPortNames();
            SerialPort serialPort = new SerialPort();
            serialPort.BaudRate = 9600;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.ReadTimeout = 500;
            serialPort.WriteTimeout = 500;
            for (int i = 0; i < ports.Length; i++)
            {
                try
                {
                    serialPort.PortName = ports[i];
                    serialPort.Open();
                    if (serialPort.IsOpen)
                    {
                        Byte[] writerBytes;
                        writerBytes = new Byte[1] { (Byte)'X' };
                        serialPort.Write(writerBytes, 0, 1);
                        JallatixDeviceDetails param = new JallatixDeviceDetails();
                        param.sDeviceName = ports[i];
                        param.sPortName = ports[i];
                        deviceList.Add(param);
                    }
                    serialPort.Close();
                   
                }
                catch
                {
                    if (serialPort.IsOpen)
                        serialPort.Close();
                }
            }
        }

        /// <summary>
        /// Writes 'G', waits 500 ms and reads one line within the 500 ms read timeout, trimming
        /// trailing carriage returns. A non-empty line counts as a device and becomes its name; a
        /// timeout or a closed port gives false with an empty name.
        /// </summary>
        internal bool IsJallatixDevice(out string sDeviceName)
        {
            bool bRet = false;
            sDeviceName = string.Empty;
            try
            {
                if (this.IsOpen)
                {
                    try
                    {
                        byte[] writerBytes = new byte[1] { (byte)'G' };
                        Write(writerBytes, 0, 1);
                        Thread.Sleep(500);
                        sDeviceName = ReadLine();
                        sDeviceName = sDeviceName.TrimEnd('\r');
                        if (sDeviceName.Length>0)
                        {
                            bRet = true;
                        }
                    }
                    catch
                    {
                        bRet = false;
                    }

                }
            }
            catch (Exception)
            {
                bRet = false;
            }

            return bRet;
        }
    }
    #endregion
}
