namespace LandeTra
{
    /// <summary>
    /// sData[0] holds the timestamp or is empty, and sData[1] holds the line text.
    /// </summary>
    public delegate void DeviceDataReceived(CommunicationType eType, string[] sData);

    public enum CommunicationStatus
    {
        Running,
        Stopped
    }


    /// <summary>
    /// The order sets the numeric values, and RS232 = 0 is the default routing. USBOrCom is the
    /// serial routing under the name DF2 Wedge's type box offers.
    /// </summary>
    public enum CommunicationType
    {
        RS232,
        USB,
        Bluetooth,
        USBOrCom = RS232
    }


}
