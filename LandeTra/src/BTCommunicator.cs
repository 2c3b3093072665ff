/*
 * Finds nearby Bluetooth devices through the InTheHand.Net library, connects to one by name over
 * the serial-port service and exchanges data with it. GetBTDigitalForceDevice must run first: it
 * fills _btDeviceInfoList, which Connect searches by name, and _swManufacturer, which decides
 * whether Connect sets the PIN. Connect then starts ReadData on a background thread that turns
 * each received line into a two-element array and raises ReceivedData. SendCommand writes single
 * bytes on the same client stream, and Disconnect closes the client and stops the reader through
 * BTCommunicationStutus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace LandeTra
{
    internal class BTCommunicator
    {
        internal string _sPairingCode = "1111";
        internal BluetoothClient _btClient;
        /// <summary>
        /// Filled by GetBTDigitalForceDevice and reused by GetDeviceInfo, so a name only resolves
        /// if it was seen in the last discovery.
        /// </summary>
        internal BluetoothDeviceInfo[] _btDeviceInfoList;
        internal InTheHand.Net.Bluetooth.Manufacturer _swManufacturer;
        string _sDeviceName;
        public CommunicationStatus BTCommunicationStutus { get; internal set; }
        Thread _ReceiverThread;
        /// <summary>
        /// Written by MelvaDor.NeedTimeStamp and read by the reader thread for each line, so a
        /// change applies to the next line received.
        /// </summary>
        internal bool _needTimeStamp = false;
        public event DeviceDataReceived ReceivedData;

        public string PairingCode
        {
            get { return _sPairingCode; }
            set
            {
                _sPairingCode = value;
            }
        }

        /// <summary>
        /// Returns one entry per discovered device, holding its name and the Bluetooth type, then
        /// closes the client; Connect makes a new one. On any exception the error is shown in a
        /// message box and the entries gathered so far are returned, which can be none.
        /// </summary>
        public JallatixDeviceDetails[] GetBTDigitalForceDevice()
        {
            List<JallatixDeviceDetails> deviceList = new List<JallatixDeviceDetails>();
            try
            {
                _swManufacturer = InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.SoftwareManufacturer;
                _btClient = new BluetoothClient();
                // The Microsoft stack uses the default discovery call; any other stack uses the
                // overload with explicit arguments.
                if(_swManufacturer==InTheHand.Net.Bluetooth.Manufacturer.Microsoft )
                    _btDeviceInfoList = _btClient.DiscoverDevices();
                else
                     _btDeviceInfoList = _btClient.DiscoverDevices(0, false, false, false, true);
                for (int iIndex = 0; iIndex < _btDeviceInfoList.Length; iIndex++)
                {
                    string sName = _btDeviceInfoList[iIndex].DeviceName.Replace(":","");
                    int iCount = 0;
                    // Re-reads the name while it, with ':' removed, still matches the address
                    // text. iCount is tested before it grows, so the break comes on the eleventh
                    // pass: up to about 11 seconds of waiting per device.
                    while (sName == _btDeviceInfoList[iIndex].DeviceAddress.ToString())
                    {
                        Thread.Sleep(1000);
                        _btDeviceInfoList[iIndex].Refresh();
                        sName = _btDeviceInfoList[iIndex].DeviceName.Replace(":", "");
                        if (iCount++ == 10) break;
                    }

                    JallatixDeviceDetails deviceDetails = new JallatixDeviceDetails();
                    // The stored name is the raw DeviceName, with any ':' kept, and may still be
                    // the address if it never changed.
                    deviceDetails.sDeviceName = _btDeviceInfoList[iIndex].DeviceName;
                    deviceDetails.CommunicationType = CommunicationType.Bluetooth;
                    deviceList.Add(deviceDetails);
                }

                _btClient.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                if (_btClient != null)
                     _btClient.Close();
            }

            return deviceList.ToArray();
           
        }

        public bool Connect(string deviceName)
        {
            bool bResult = false;
            try
            {
                _sDeviceName = deviceName;
                // Null when the name is not in the last discovery list, or no discovery ran; the
                // following deviceInfo.DeviceAddress then throws and the catch returns false.
                BluetoothDeviceInfo deviceInfo = GetDeviceInfo(deviceName);
                _btClient = new BluetoothClient();
                if (_swManufacturer == InTheHand.Net.Bluetooth.Manufacturer.Microsoft)
                    _btClient.SetPin(deviceInfo.DeviceAddress, _sPairingCode);
                _btClient.Connect(deviceInfo.DeviceAddress, InTheHand.Net.Bluetooth.BluetoothService.SerialPort);
                bResult = _btClient.Connected;
                _btClient.GetStream().WriteTimeout = 500;
                _btClient.GetStream().ReadTimeout = 200;
                 _ReceiverThread = new Thread(ReadData) { IsBackground = true };
                // ReadData loops only while the status is Running, so it is set before Start.
                this.BTCommunicationStutus = CommunicationStatus.Running;
                _ReceiverThread.Start(this);
            }
            catch (Exception)
            {
                if (_btClient != null)
                    _btClient.Close();
                bResult = false;
            }

            return bResult;
        }

    
        public void Disconnect()
        {
            try
            {
                _btClient.Close();
                BTCommunicationStutus = CommunicationStatus.Stopped;
                // The client is closed first so a blocked read fails, then the status change and
                // Abort stop the reader loop. The reader ends by itself once Stopped, and is waited
                // for first, as Mono fails when it aborts a thread that is ending.
                _ReceiverThread.Join(1000);
                _ReceiverThread.Abort();
                _ReceiverThread = null;
            }
            catch
            {
                BTCommunicationStutus = CommunicationStatus.Stopped;
            }
        }

        /// <summary>
        /// Linear scan by exact name; with duplicate names the last match wins. A null list throws
        /// inside the try and is swallowed, giving null.
        /// </summary>
        private BluetoothDeviceInfo GetDeviceInfo(string deviceName)
        {
            BluetoothDeviceInfo deviceInfo = null;
            try
            {
                for (int iIndex = 0; iIndex < _btDeviceInfoList.Length; iIndex++)
                {
                    if (_btDeviceInfoList[iIndex].DeviceName == deviceName)
                    {
                        deviceInfo = _btDeviceInfoList[iIndex];
                    }
                }
            }
            catch
            {
            }

            return deviceInfo;
        }

        /// <summary>
        /// Runs on the receiver thread with the communicator passed as the Start argument. Each
        /// line becomes data[0], the local time as day-month-year with milliseconds or empty when
        /// no timestamp is wanted, and data[1], the line itself.
        /// </summary>
        private static void ReadData(object client)
        {
            BTCommunicator comm = client as BTCommunicator;
            NetworkStream stream = comm._btClient.GetStream();
           
            StreamReader reader = new StreamReader(stream);
            while (comm.BTCommunicationStutus == CommunicationStatus.Running)
            {
                try
                {
                    if (stream.DataAvailable)
                    {
                        // Read failures are swallowed and the loop polls again without sleeping,
                        // so it spins while Running. Lines that came in the same packet wait in
                        // the reader's buffer, so they are read while it holds any.
                        while (stream.DataAvailable || reader.Peek() >= 0)
                        {
                            String[] data = new String[2];
                            data[0] = string.Empty;
                            if (comm._needTimeStamp)
                                data[0] = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff");
                            // ReadLine drops the line ending, so it is added back, and every "= "
                            // is removed: "Load= 3.2" becomes "Load3.2" plus a newline.
                            string data1 = reader.ReadLine() + Environment.NewLine;
                            data[1] = data1.Replace("= ", string.Empty);
                            comm.ReceivedData(CommunicationType.Bluetooth, data);
                        }
                    }
                }
                catch { }
            }
           
        }

        /// <summary>
        /// Sends one byte: the char is cast to Byte, keeping its low 8 bits, so 'G' goes out as
        /// 0x47. Any failure is passed to the caller; the returned string is always empty.
        /// </summary>
        public string SendCommand(Char cCommand)
        {
            string sData = string.Empty;
            try
            {
                Byte[] data;
                data = new Byte[1] { (Byte)cCommand };
                var stream = _btClient.GetStream();
                stream.Write(data, 0, 1);            
            }
            catch (Exception ex)
            {
               throw ex;
            }

            return sData;
        }

        /// <summary>
        /// Reports only whether the client is still connected and, if so, the name given to
        /// Connect; nothing is sent to the device.
        /// </summary>
        internal bool IsJallatixDevice(out string sDeviceName)
        {
            bool bRet = false;
            sDeviceName = string.Empty;
            if (_btClient.Connected)
            {
                bRet = true;
                sDeviceName = _sDeviceName;
            }
            return bRet;
        }
    }
}
