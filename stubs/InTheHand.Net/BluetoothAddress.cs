// Stand-in for the 32feet.NET 3.x API (InTheHand.Net): a device address of the simulated radio,
// made from the gauge's loopback port.
namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        internal readonly int Port;

        internal BluetoothAddress(int port)
        {
            Port = port;
        }

        public override string ToString()
        {
            return ((long)Port).ToString("X12");
        }
    }
}
