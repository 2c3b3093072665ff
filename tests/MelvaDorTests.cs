using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LandeTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LandeTra through MelvaDor, as DF2 Wedge calls it, against the gauge stand-in.
    /// </summary>
    public class MelvaDorTests : IDisposable
    {
        readonly List<KeyValuePair<CommunicationType, string[]>> _received = new List<KeyValuePair<CommunicationType, string[]>>();

        public MelvaDorTests()
        {
            MelvaDor.NeedTimeStamp = false;
            MelvaDor.BluetoothPairingCode = "1111";
            MelvaDor.JallatixDataReceived += OnData;
            Environment.SetEnvironmentVariable("LANDETRA_BT_DEVICES", "DFG-A=47311:1111;DFG-B=47312:2222");
        }

        public void Dispose()
        {
            MelvaDor.Disconnect();
            MelvaDor.JallatixDataReceived -= OnData;
        }

        void OnData(CommunicationType eType, string[] sData)
        {
            lock (_received)
                _received.Add(new KeyValuePair<CommunicationType, string[]>(eType, sData));
        }

        KeyValuePair<CommunicationType, string[]>[] SendAndWait(string commands, int count)
        {
            foreach (char command in commands)
                MelvaDor.SendCommand(command);
            for (int i = 0; i < 50 && _received.Count < count; i++)
                Thread.Sleep(100);
            lock (_received)
                return _received.ToArray();
        }

        [Fact]
        public void SerialSearchListsTheGaugePort()
        {
            using (new Gauge("serial", 41, "DFG-S", "1.0"))
            {
                Assert.Contains(MelvaDor.GetSerialDigiatalForceDevices(), d => d.PortName == "/dev/ttyUSB41");
                Assert.Contains(MelvaDor.GetAllSerialPortDevices(), d => d.PortName == "/dev/ttyUSB41");
            }
        }

        [Fact]
        public void SerialLinkIdentifiesTheGaugeAndReportsReadingsAsRS232()
        {
            using (new Gauge("serial", 42, "DFG-S", "1.25", "-3.50"))
            {
                // DF2 Wedge parses its type box's "USBOrCom" and connects with that type.
                var type = (CommunicationType)Enum.Parse(typeof(CommunicationType), "USBOrCom");
                Assert.True(MelvaDor.Connect(type, "/dev/ttyUSB42"));
                string name;
                Assert.True(MelvaDor.IsJallatixDevice(out name));
                Assert.Equal("DFG-S", name);
                MelvaDor.StartReceiving();
                var first = SendAndWait("D", 1);
                MelvaDor.NeedTimeStamp = true;
                var both = SendAndWait("D", 2);
                MelvaDor.Disconnect();

                Assert.Equal(CommunicationType.RS232, first[0].Key);
                Assert.Equal(new[] { string.Empty, "1.25" }, first[0].Value.Select(s => s.Trim()));
                Assert.Equal("-3.50", both[1].Value[1].Trim());
                Assert.True(DateTime.Now - DateTime.ParseExact(both[1].Value[0], "dd-MM-yyyy HH:mm:ss.fff", null) < TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void ConnectToAMissingSerialPortThrows()
        {
            Assert.ThrowsAny<Exception>(() => MelvaDor.Connect(CommunicationType.RS232, "/dev/ttyUSB49"));
        }

        [Fact]
        public void BluetoothGaugeConnectsOnlyWithItsPairingCode()
        {
            using (new Gauge("tcp", 47311, "DFG-A", "7.5"))
            using (new Gauge("tcp", 47312, "DFG-B", "8.5"))
            {
                Assert.Equal(new[] { "DFG-A", "DFG-B" }, MelvaDor.GetBluetoothDigiatalForceDevices().Select(d => d.DeviceName));
                Assert.False(MelvaDor.Connect(CommunicationType.Bluetooth, "DFG-B"));
                Assert.False(MelvaDor.Connect(CommunicationType.Bluetooth, "DFG-C"));

                Assert.True(MelvaDor.Connect(CommunicationType.Bluetooth, "DFG-A"));
                string name;
                Assert.True(MelvaDor.IsJallatixDevice(out name));
                Assert.Equal("DFG-A", name);
                MelvaDor.StartReceiving();
                var received = SendAndWait("D", 1);
                MelvaDor.Disconnect();

                Assert.Equal(CommunicationType.Bluetooth, received[0].Key);
                Assert.Equal(new[] { string.Empty, "7.5" }, received[0].Value.Select(s => s.Trim()));
            }
        }
    }
}
