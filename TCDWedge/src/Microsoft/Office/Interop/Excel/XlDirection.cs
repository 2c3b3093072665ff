namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Directions for Range.get_End.
    /// </summary>
    public enum XlDirection
    {
        xlDown = -4121,
        xlToLeft = -4159,
        xlToRight = -4161,
        xlUp = -4162
    }
}
