// Stand-in for the 32feet.NET 3.x API (InTheHand.Net.Sockets): a gauge found by the simulated radio.
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        internal BluetoothDeviceInfo(BluetoothRadio.Device device)
        {
            DeviceName = device.Name;
            DeviceAddress = new BluetoothAddress(device.Port);
        }

        public string DeviceName { get; private set; }

        public BluetoothAddress DeviceAddress { get; private set; }

        /// <summary>The simulated radio resolves names at discovery, so there is nothing to re-read.</summary>
        public void Refresh()
        {
        }
    }
}
