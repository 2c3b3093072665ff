/*
 * Declares the part of Excel's COM Range object that this program calls. It is a dispatch
 * interface, so every member is reached through its DispId. Type equivalence lets it stand in for
 * Excel's own Range type.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid ties the interface to Excel's Range. With InterfaceIsIDispatch,
    /// each call goes through IDispatch by DispId, so the DispIds, not the member order, pick the
    /// Excel member.
    /// </summary>
    [ComImport, Guid("00020846-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Range : IEnumerable
    {
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig), SpecialName, DispId(500)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Range @get_End([In] XlDirection Direction);

        // Properties
        [DispId(240)]
        int Column { [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        /// <summary>
        /// ColumnWidth and Value2 are marshalled as VARIANTs, so callers get and pass object and
        /// must cast the result.
        /// </summary>
        [DispId(242)]
        object ColumnWidth { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.PreserveSig)] get; [param: MarshalAs(UnmanagedType.Struct)] [param: In] [MethodImpl(MethodImplOptions.PreserveSig)] set; }
        [DispId(118)]
        int Count { [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        [DispId(246)]
        Range EntireColumn { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        [DispId(257)]
        int Row { [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        [DispId(1388)]
        object Value2 { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.PreserveSig)] get; [param: MarshalAs(UnmanagedType.Struct)] [param: In] [MethodImpl(MethodImplOptions.PreserveSig)] set; }

        /// <summary>
        /// The indexer maps to DispId 0, the default member. Both indices are optional VARIANTs,
        /// and the dynamic result is bound at run time.
        /// </summary>
        [IndexerName("_Default")]
        dynamic this[[Optional, In, MarshalAs(UnmanagedType.Struct)] object RowIndex, [Optional, In, MarshalAs(UnmanagedType.Struct)] object ColumnIndex] { 
            [MethodImpl(MethodImplOptions.PreserveSig), DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get; 
            [MethodImpl(MethodImplOptions.PreserveSig), DispId(0)]
            [param: In] [param: Optional] [param: MarshalAs(UnmanagedType.Struct)]
            set; 
        }
    }


}
