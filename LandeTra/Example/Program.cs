using System;
using System.Linq;
using System.Threading;
using LandeTra;

namespace LandeTra.Example
{
    /// <summary>
    /// Searches serial and Bluetooth gauges, connects to the one named on the command line (a port
    /// or a Bluetooth device name), prints its name, sends each command character and prints the
    /// reading lines that come back.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example.exe PORT-OR-DEVICE [COMMANDS]");
                return 2;
            }
            JallatixDeviceDetails[] bluetooth;
            try
            {
                bluetooth = MelvaDor.GetBluetoothDigiatalForceDevices();
            }
            catch (Exception ex)
            {
                // With no radio the library shows its error in a message box, which needs a display.
                Console.Error.WriteLine("no Bluetooth search: {0}", ex.GetBaseException().Message);
                bluetooth = new JallatixDeviceDetails[0];
            }
            JallatixDeviceDetails[] devices = MelvaDor.GetSerialDigiatalForceDevices().Concat(bluetooth).ToArray();
            foreach (JallatixDeviceDetails found in devices)
                Console.WriteLine("found {0} {1}", found.CommunicationType, found.PortName ?? found.DeviceName);
            // The search writes a probe byte to each port, which the gauge answers: its answer
            // comes in while the port is closed, and is gone before the port opens again.
            Thread.Sleep(1000);
            JallatixDeviceDetails device = devices.FirstOrDefault(d => d.PortName == args[0] || d.DeviceName == args[0]);
            if (device == null || !MelvaDor.Connect(device.CommunicationType, device.PortName ?? device.DeviceName))
            {
                Console.Error.WriteLine("no gauge {0}", args[0]);
                return 1;
            }
            try
            {
                string name;
                MelvaDor.IsJallatixDevice(out name);
                Console.WriteLine("gauge {0}", name);
                MelvaDor.JallatixDataReceived += (type, data) => Console.WriteLine("{0} {1}", type, data[1].Trim());
                MelvaDor.StartReceiving();
                foreach (char command in args.Length > 1 ? args[1] : string.Empty)
                {
                    MelvaDor.SendCommand(command);
                    Thread.Sleep(500);
                }
            }
            finally
            {
                MelvaDor.Disconnect();
            }
            return 0;
        }
    }
}
