namespace TCDWedge
{
    /// <summary>
    /// What a trace line is: a gauge reading, an error (red) or a status line (green).
    /// </summary>
    public enum ReceivedDataType
    {
        ForceGaugeData,
        ErrorData,
        NormalData
    }

    /// <summary>
    /// Automatic lists the gauges found; Manual lists every serial port.
    /// </summary>
    public enum SearchMode
    {
        Automatic,
        Manual
    }
}
