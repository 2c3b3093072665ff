// Stand-in for the 32feet.NET 3.x API (InTheHand.Net.Sockets): the simulated radio's air is a
// loopback TCP connection to the gauge's port; a pairing code that differs from the gauge's is
// refused as an unreachable device would be.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient
    {
        TcpClient _tcp;
        string _pin;

        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            return BluetoothRadio.DevicesInRange().Select(d => new BluetoothDeviceInfo(d)).ToArray();
        }

        public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly)
        {
            return DiscoverDevices();
        }

        public void SetPin(BluetoothAddress device, string pin)
        {
            _pin = pin;
        }

        public void Connect(BluetoothAddress address, Guid service)
        {
            BluetoothRadio.Device device = BluetoothRadio.DevicesInRange().FirstOrDefault(d => d.Port == address.Port);
            if (device == null || service != BluetoothService.SerialPort || _pin != device.Code)
                throw new SocketException((int)SocketError.ConnectionRefused);
            _tcp = new TcpClient();
            _tcp.Connect(IPAddress.Loopback, device.Port);
        }

        public bool Connected
        {
            get { return _tcp != null && _tcp.Connected; }
        }

        public NetworkStream GetStream()
        {
            if (_tcp == null)
                throw new InvalidOperationException("The client is not connected.");
            return _tcp.GetStream();
        }

        public void Close()
        {
            if (_tcp != null)
                _tcp.Close();
        }
    }
}
