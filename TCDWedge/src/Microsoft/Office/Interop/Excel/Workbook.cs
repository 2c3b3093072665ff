/*
 * Declares the part of Excel's Workbook the program uses: closing, saving and its sheets. XLHelper
 * gets one from Workbooks.Add or Open and keeps it in a static field.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000208DA-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Workbook
    {
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(277)]
        void Close([Optional, In, MarshalAs(UnmanagedType.Struct)] object SaveChanges, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Filename, [Optional, In, MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(283)]
        void Save();
        /// <summary>
        /// Only the Filename argument of SaveAs is declared, so Excel's defaults hold for the file
        /// format and the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(1925)]
        void SaveAs([Optional, In, MarshalAs(UnmanagedType.Struct)] object Filename);

        // Properties
        [DispId(148)]
        Application Application { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        /// <summary>
        /// OpenXLS walks this collection comparing each Name, and adds a sheet to it when none
        /// matches.
        /// </summary>
        [DispId(494)]
        Sheets Worksheets { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
    }
}
