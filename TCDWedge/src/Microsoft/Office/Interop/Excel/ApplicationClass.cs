namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Excel.Application coclass, created by new Application().
    /// </summary>
    [ComImport, Guid("00024500-0000-0000-C000-000000000046")]
    public class ApplicationClass
    {
    }
}
