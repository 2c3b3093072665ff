namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Handler of the workbook's BeforeClose event; setting Cancel keeps the workbook open.
    /// </summary>
    public delegate void WorkbookEvents_BeforeCloseEventHandler(ref bool Cancel);
}
