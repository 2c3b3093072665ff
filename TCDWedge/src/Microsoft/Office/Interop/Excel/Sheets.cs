/*
 * Declares Excel's Sheets collection with only adding and indexing. As an IEnumerable it can also
 * be walked by foreach, which OpenXLS uses to find a sheet by name.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Collections;

    /// <summary>
    /// All four of Add's arguments are optional. Passing Missing.Value for each, as OpenXLS does,
    /// leaves them at Excel's defaults.
    /// </summary>
    [ComImport, Guid("000208D7-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Sheets : IEnumerable
    {
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(181)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([Optional, In, MarshalAs(UnmanagedType.Struct)] object Before, [Optional, In, MarshalAs(UnmanagedType.Struct)] object After, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Count, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Type);

        /// <summary>
        /// DispId 0 is the default member: sheets[1] is the first sheet.
        /// </summary>
        [IndexerName("_Default")]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] {
            // The result is a plain IDispatch object, so callers cast it to Worksheet.
            [MethodImpl(MethodImplOptions.PreserveSig), DispId(0)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
