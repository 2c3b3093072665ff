/*
 * Declares Excel's Workbooks collection: adding a blank workbook, opening a file and closing them
 * all, each by dispatch id.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000208DB-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Workbooks
    {
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(181)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Workbook Add([Optional, In, MarshalAs(UnmanagedType.Struct)] object Template);
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(277)]
        void Close();
        /// <summary>
        /// Open is declared with the file name only. OpenXLS passes the path it is given.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(1923)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Workbook Open([In, MarshalAs(UnmanagedType.BStr)] string Filename);
    }
}
