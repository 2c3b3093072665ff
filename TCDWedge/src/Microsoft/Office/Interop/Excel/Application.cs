/*
 * Declares the few members of Excel's Application that the program calls: quitting, the alert and
 * visibility switches and the workbook collection. Each call goes through IDispatch by its DispId,
 * so the ids, not the order of the members, decide what Excel runs.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Excel's Application object; new Application() starts Excel through its coclass.
    /// </summary>
    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(302)]
        void Quit();

        // Properties
        [DispId(148)]
        Application Application { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
        /// <summary>
        /// Set to false, Excel stops asking the user before it overwrites or closes files.
        /// </summary>
        [DispId(343)]
        bool DisplayAlerts { [MethodImpl(MethodImplOptions.PreserveSig)] get; [param: In] [MethodImpl(MethodImplOptions.PreserveSig)] set; }
        [DispId(558)]
        bool Visible { [MethodImpl(MethodImplOptions.PreserveSig)] get; [param: In] [MethodImpl(MethodImplOptions.PreserveSig)] set; }
        [DispId(572)]
        Workbooks Workbooks { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.PreserveSig)] get; }
    }
}
