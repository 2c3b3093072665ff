// Stand-in for the 32feet.NET 3.x API (InTheHand.Net), only the members LandeTra calls.
// The radio is simulated: the environment variable LANDETRA_BT_DEVICES lists the gauges in range
// as "name=port:code;name=port:code", each reachable on 127.0.0.1:port with pairing code "code".
// With no such setting there is no radio, and PrimaryRadio is null.
using System;
using System.Collections.Generic;

namespace InTheHand.Net.Bluetooth
{
    public enum Manufacturer
    {
        Microsoft
    }

    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public class BluetoothRadio
    {
        public const string DevicesVariable = "LANDETRA_BT_DEVICES";

        public Manufacturer SoftwareManufacturer
        {
            get { return Manufacturer.Microsoft; }
        }

        public static BluetoothRadio PrimaryRadio
        {
            get { return string.IsNullOrEmpty(Environment.GetEnvironmentVariable(DevicesVariable)) ? null : new BluetoothRadio(); }
        }

        internal class Device
        {
            internal string Name;
            internal int Port;
            internal string Code;
        }

        /// <summary>Reads the gauges in range from the setting.</summary>
        internal static List<Device> DevicesInRange()
        {
            List<Device> devices = new List<Device>();
            string setting = Environment.GetEnvironmentVariable(DevicesVariable) ?? string.Empty;
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = entry.LastIndexOf('=');
                string[] portAndCode = entry.Substring(equals + 1).Split(':');
                devices.Add(new Device { Name = entry.Substring(0, equals), Port = int.Parse(portAndCode[0]), Code = portAndCode.Length > 1 ? portAndCode[1] : string.Empty });
            }
            return devices;
        }
    }
}
