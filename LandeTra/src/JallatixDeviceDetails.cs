/*
 * Holds one discovered device for callers: a display name, a serial port name (set only by the
 * serial listings) and the link type, with internal fields the discovery code fills directly.
 */
namespace LandeTra
{
   public class JallatixDeviceDetails
    {
        internal string sDeviceName;
        internal string sPortName;
        CommunicationType  eCommType;
        public CommunicationType CommunicationType
        {
            get { return eCommType; }
            set { eCommType = value; }
        }
        public string DeviceName
        {
            get { return sDeviceName; }
            set { sDeviceName = value; }
        }
        public string PortName
        {
            get { return sPortName; }
            set { sPortName = value; }
        }
    }
}
