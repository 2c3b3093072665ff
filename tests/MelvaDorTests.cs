/*
 * Drives the MelvaDor static API the way DF2 Wedge does, over serial and Bluetooth links to gauges
 * opened in using blocks, and checks the readings raised through JallatixDataReceived. MelvaDor is
 * static, so the constructor resets its shared settings and subscribes before each test, and
 * Dispose disconnects and unsubscribes after it. Each test connects, checks the device name,
 * starts receiving, then sends single-character commands through SendAndWait. SendAndWait blocks
 * until the running total of readings reaches a target. It returns every reading captured so far,
 * not only the new ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LandeTra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LandeTra through MelvaDor, as DF2 Wedge calls it, against the gauge stand-in.
    /// </summary>
    public class MelvaDorTests : IDisposable
    {
        /// <summary>
        /// Filled from the event handler while test code reads it, so both sides lock it; it is
        /// never cleared, so counts and indexes grow across a test.
        /// </summary>
        readonly List<KeyValuePair<CommunicationType, string[]>> _received = new List<KeyValuePair<CommunicationType, string[]>>();

        public MelvaDorTests()
        {
            MelvaDor.NeedTimeStamp = false;
            MelvaDor.BluetoothPairingCode = "1111";
            MelvaDor.JallatixDataReceived += OnData;
            // The Bluetooth tests expect DFG-A on port 47311 with code 1111 and DFG-B on 47312
            // with code 2222, matching these two entries.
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

        /// <summary>
        /// Sends each character of commands as one command, then polls every 100 ms for at most 50
        /// rounds (about five seconds) until the total count is reached. For example, after two
        /// readings a call with count 3 waits for one more.
        /// </summary>
        KeyValuePair<CommunicationType, string[]>[] SendAndWait(string commands, int count)
        {
            foreach (char command in commands)
                MelvaDor.SendCommand(command);
            // A timeout is not an error here; the caller's assertions then fail on the short
            // snapshot.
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
                // With NeedTimeStamp off, the timestamp slot of each reading is empty, as the
                // assertion on first[0] shows.
                var first = SendAndWait("D", 1);
                MelvaDor.NeedTimeStamp = true;
                var both = SendAndWait("D", 2);
                // Connected again without a Disconnect: each reading still comes once.
                Assert.True(MelvaDor.Connect(type, "/dev/ttyUSB42"));
                MelvaDor.StartReceiving();
                SendAndWait("D", 3);
                var again = SendAndWait("D", 4);
                MelvaDor.Disconnect();

                Assert.Equal(CommunicationType.RS232, first[0].Key);
                // A reading arrives as two strings: the timestamp slot, then the value.
                Assert.Equal(new[] { string.Empty, "1.25" }, first[0].Value.Select(s => s.Trim()));
                Assert.Equal("-3.50", both[1].Value[1].Trim());
                // With NeedTimeStamp on, the first string parses in this exact format and lies
                // within a minute of now.
                Assert.True(DateTime.Now - DateTime.ParseExact(both[1].Value[0], "dd-MM-yyyy HH:mm:ss.fff", null) < TimeSpan.FromMinutes(1));
                // After the second connect, totals 3 and 4 are awaited one command at a time.
                // Skipping the two earlier readings leaves the two new ones, so a duplicated
                // delivery would show up as a repeated value or an early count.
                Assert.Equal(new[] { "1.25", "-3.50" }, again.Skip(2).Select(r => r.Value[1].Trim()));

                // A program that ends without a Disconnect is not kept alive by the reader.
                string program = "LandeTra.MelvaDor.Connect(LandeTra.CommunicationType.RS232, \"/dev/ttyUSB42\"); LandeTra.MelvaDor.StartReceiving();";
                // Runs the two calls through the csharp command with the library referenced. If
                // the receiver kept the process alive, it would not end within 15 seconds.
                using (Process shell = Process.Start(new ProcessStartInfo("csharp", "-r:" + typeof(MelvaDor).Assembly.Location + " -e '" + program + "'") { UseShellExecute = false }))
                {
                    bool ended = shell.WaitForExit(15000);
                    if (!ended)
                        shell.Kill();
                    Assert.True(ended);
                }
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
            using (new Gauge("tcp", 47312, "DFG-B", "8.5", "9.5"))
            {
                Assert.Equal(new[] { "DFG-A", "DFG-B" }, MelvaDor.GetBluetoothDigiatalForceDevices().Select(d => d.DeviceName));
                // DFG-B is refused because the current pairing code is 1111, and DFG-C is refused
                // because it is not in the device list.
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

                // Connected twice in a row, the second time with the gauge's own code: each reading
                // comes once, from the second link.
                MelvaDor.BluetoothPairingCode = "2222";
                Assert.True(MelvaDor.Connect(CommunicationType.Bluetooth, "DFG-B"));
                Assert.True(MelvaDor.Connect(CommunicationType.Bluetooth, "DFG-B"));
                SendAndWait("D", 2);
                var again = SendAndWait("D", 3);
                // The total is now 3; skipping the DFG-A reading leaves the two DFG-B readings,
                // one per command.
                Assert.Equal(new[] { "8.5", "9.5" }, again.Skip(1).Select(r => r.Value[1].Trim()));
            }
        }

        [Fact]
        public void BluetoothReadingsThatArriveInOnePacketAreEachReported()
        {
            MelvaDor.GetBluetoothDigiatalForceDevices();
            // The listener takes DFG-A's port directly, so the test controls exactly what is
            // written on the link.
            var listener = new TcpListener(IPAddress.Loopback, 47311);
            listener.Start();
            // A gauge that answers a command with two reading lines in one write.
            Task gauge = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // Waits for the command byte before answering, so both lines arrive after the
                    // link is up.
                    stream.ReadByte();
                    byte[] lines = Encoding.ASCII.GetBytes("= 1.5\r\n= 2.5\r\n");
                    stream.Write(lines, 0, lines.Length);
                    // Blocks until another byte or the link closes, holding the connection open
                    // until Disconnect.
                    stream.ReadByte();
                }
            });
            try
            {
                Assert.True(MelvaDor.Connect(CommunicationType.Bluetooth, "DFG-A"));
                var received = SendAndWait("D", 2);
                // Two lines in one write must give two readings, each with its value in the second
                // slot.
                Assert.Equal(new[] { "1.5", "2.5" }, received.Select(r => r.Value[1].Trim()));
            }
            finally
            {
                MelvaDor.Disconnect();
                // Lets the listener task end before the port is released, so later tests can bind
                // 47311 again.
                gauge.Wait(5000);
                listener.Stop();
            }
        }
    }
}
