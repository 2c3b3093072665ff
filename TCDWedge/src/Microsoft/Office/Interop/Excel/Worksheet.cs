/*
 * Declares the Excel worksheet members the program needs: activating and naming a sheet, and
 * reaching its cells, rows and used area as Range objects.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000208D8-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Worksheet
    {
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(304)]
        void Activate();
        /// <summary>
        /// get_Range is the accessor form of Range[Cell1, Cell2]. Cell1 takes an address such as
        /// A1, and Cell2, when given, is the opposite corner of the block.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig), SpecialName, DispId(197)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Range @get_Range([In, MarshalAs(UnmanagedType.Struct)] object Cell1, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Cell2);

        // Properties
        [DispId(238)]
        Range Cells { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        /// <summary>
        /// OpenXLS finds its sheet by comparing this name with ==, so case must match too.
        /// </summary>
        [DispId(110)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.PreserveSig)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.PreserveSig)] set; }
        [DispId(258)]
        Range Rows { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        [DispId(412)]
        Range UsedRange { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
    }
}
