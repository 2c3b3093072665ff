using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the gauge stand-in (stubs/gauge/gauge) for one test: over a serial line at
    /// /dev/ttyUSB&lt;n&gt; or on a loopback TCP port for the Bluetooth stand-in.
    /// </summary>
    sealed class Gauge : IDisposable
    {
        readonly Process _process;

        public Gauge(string link, int number, string name, params string[] values)
        {
            string dir = Path.GetDirectoryName(typeof(Gauge).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "stubs/gauge/gauge")))
                dir = Path.GetDirectoryName(dir);
            _process = Process.Start(new ProcessStartInfo(Path.Combine(dir, "stubs/gauge/gauge"),
                string.Join(" ", link, number, name, string.Join(" ", values))) { UseShellExecute = false });
            // Ready once the pseudo-terminal's link is there, or the port takes connections.
            for (int i = 0; i < 50 && !Ready(link, number); i++)
                Thread.Sleep(100);
        }

        static bool Ready(string link, int number)
        {
            if (link == "serial")
                return File.Exists("/dev/ttyUSB" + number);
            try
            {
                using (new System.Net.Sockets.TcpClient("127.0.0.1", number))
                    return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // Asked to stop, the stand-in ends its parts and removes the pseudo-terminal's link.
            Process.Start("kill", "-TERM " + _process.Id).WaitForExit();
            _process.WaitForExit(5000);
        }
    }
}
