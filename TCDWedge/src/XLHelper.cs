/*
 * Drives one Excel workbook through COM interop as a row-by-row data log, with all state held in
 * static fields, so only one workbook is handled at a time. OpenExcel either starts a separate
 * Excel or, when the file is locked, joins the running Excel that holds it. StartingCell then
 * places a write cursor (iRowIndex, iColumnIndex): at the given cell of an empty sheet, or below
 * the last data that NextFreeCell finds. Each AddData call writes one row at the cursor and moves
 * it down one row, and CloseExcel saves, closes or quits according to CloseOnExit, and releases
 * the COM references through ReleaseObject.
 */
namespace TCDWedge
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Reflection;
    using Microsoft.Office.Interop.Excel;
    using System.Globalization;

    public static partial class XLHelper
    {
        /// <summary>
        /// COM references kept between calls; CloseExcel and CloseAndRelease release them and set
        /// them back to null.
        /// </summary>
        private static Application xlApp = null;
        private static Workbooks xlWorkbooks = null;
        private static Workbook workbook = null;
        private static Worksheet worksheet = null;
        /// <summary>
        /// 1-based Excel row and column of the next cell AddData writes, set by StartingCell or
        /// NextFreeCell.
        /// </summary>
        private static int iRowIndex = 0;
        private static int iColumnIndex = 0;
        private static string sFileName = "";
        private static string sSheetName = "Sheet1";
        /// <summary>
        /// workbook_BeforeClose cancels a close while this is false; OpenExcel clears it and
        /// CloseExcel sets it.
        /// </summary>
        private static bool bCanClose = false;
        private static bool bNewFile = true;
        /// <summary>
        /// Set when the workbook is open in the user's own Excel, which then stays open.
        /// </summary>
        private static bool bUserExcel = false;
        /// <summary>
        /// Set to true when a cell name cannot be resolved and the used range is taken instead.
        /// </summary>
        public static bool CellNameException = false;

        public static string FileName
        { set { sFileName = value; } }
        public static string SheetName
        { set { sSheetName = value; } }

        public static bool ShowExcel
        {
            set
            {
                // Does nothing until an Excel is open, and writes Visible only when the value
                // changes.
                if (xlApp != null && xlApp.Visible != value)
                    xlApp.Visible = value;
            }
        }

        /// <summary>
        /// Moves the cursor below the existing data in the column of sCell and the two columns to
        /// its right. Each column's last filled row is found by jumping up from the sheet's bottom
        /// row with End(xlUp), and the greatest of the three is used. Example: sCell B5 with data
        /// ending at row 12 in column C gives row 13, while data ending at row 3 leaves the cursor
        /// at row 5.
        /// </summary>
        public static void NextFreeCell(string sCell)
        {
            Range range = null;
            try
            {
                range = worksheet.get_Range(sCell, Missing.Value);
            }
            catch
            {
                // An unparsable cell name falls back to the used range, whose top-left cell then
                // gives the column and the start row.
                range = worksheet.UsedRange;
                CellNameException = true;
            }

            Range cellFromA = (Range)worksheet.Cells[worksheet.Rows.Count, range.Column];
            Range cellFromB = (Range)worksheet.Cells[worksheet.Rows.Count, range.Column + 1];
            Range cellFromC = (Range)worksheet.Cells[worksheet.Rows.Count, range.Column + 2];

            int iStartRow = range.Row;
            int iLastRowA = cellFromA.get_End(XlDirection.xlUp).Row;
            int iLastRowB = cellFromB.get_End(XlDirection.xlUp).Row;
            int iLastRowC = cellFromC.get_End(XlDirection.xlUp).Row;

            int iLastRow = Enumerable.Max(new[] { iLastRowA, iLastRowB, iLastRowC });

            var cellLast = worksheet.Cells[iLastRowA, range.Column] as Range;
            string value = Convert.ToString(cellLast.Value2);

            ReleaseObject(cellFromA);
            ReleaseObject(cellFromB);
            ReleaseObject(cellFromC);
            ReleaseObject(cellLast);

            // A last row of 1 with an empty cell in the first column means nothing was found above
            // the bottom, so writing starts at row 1.
            if ((iLastRow == 1) && (value == null))
            {
                iRowIndex = iLastRow;
            }
            else
            {
                if (iStartRow > iLastRow)
                    iRowIndex = iStartRow;
                else
                    iRowIndex = iLastRow + 1;
            }

            iColumnIndex = range.Column;
            if (TCDWedgeUtility.Instance.ExcelSetupData.NeedTimeStamp == true)
            {
                // Widens the start column, which receives the time stamp in the AddData overload
                // that takes one.
                range.EntireColumn.ColumnWidth = 23;
            }
            ReleaseObject(range);
        }

        public static string StartingCell
        {
            set
            {
                // An empty sheet starts at the named cell itself; a sheet with data goes through
                // NextFreeCell, so existing rows are not overwritten.
                if (IsEmptySheet())
                {
                    try
                    {
                        Range range = worksheet.get_Range(value, Missing.Value);
                        iColumnIndex = range.Column;
                        iRowIndex = range.Row;
                        if (TCDWedgeUtility.Instance.ExcelSetupData.NeedTimeStamp == true)
                        {
                            range.EntireColumn.ColumnWidth = 23;
                        }
                        ReleaseObject(range);
                    }
                    catch
                    {
                        // Same fallback as in NextFreeCell: the used range's top-left cell, which
                        // on an empty sheet is A1.
                        CellNameException = true;
                        Range range = worksheet.UsedRange;
                        iColumnIndex = range.Column;
                        iRowIndex = range.Row;
                        if (TCDWedgeUtility.Instance.ExcelSetupData.NeedTimeStamp == true)
                        {
                            range.EntireColumn.ColumnWidth = 23;
                        }
                        ReleaseObject(range);
                    }
                }
                else
                    NextFreeCell(value);
            }
        }

        public static bool IsExcelInstalled()
        {
            //Get the type associated with the specified program identifier (progID). 
            Boolean isExcelInstalled = false;
            try
            {
                // GetTypeFromProgID returns null when the progID is not registered, so a non-null
                // type means the Excel COM server is present; any exception counts as not
                // installed.
                Type officeType = Type.GetTypeFromProgID("Excel.Application");
                if (officeType != null)
                {
                    isExcelInstalled = true;
                }
            }
            catch (Exception)
            { }

            return isExcelInstalled;

        }

        public static bool OpenExcel(string FileName, Boolean bNew)
        {
            Boolean bRet = false;
            bCanClose = false;
            bNewFile = bNew;
            bUserExcel = false;
            FileInfo fileExcel = new FileInfo(FileName);

            // A new file, or one that no other process has locked, gets a separate Excel instance.
            // A locked file is taken to be open in a running Excel and is joined through its
            // moniker.
            if (bNewFile || !IsFileinUse(fileExcel))
            {
                xlApp = new Application();
            }
            else
            {
                bUserExcel = true;
                // Up to five attempts, each followed by a 500 ms wait; the loop ends as soon as
                // xlApp is set.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        Workbook book = (Workbook)Marshal.BindToMoniker(FileName);
                        xlApp = book.Application;
                        System.Threading.Thread.Sleep(500);
                    }
                    catch
                    {
                        // Excel may be busy for a moment, so the next try waits.
                        System.Threading.Thread.Sleep(500);
                    }
                    if (xlApp != null)
                        break;
                }
            }

            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
            if (xlApp != null)
            {
                // Alerts are turned off so Save and Close do not stop on Excel dialogs.
                xlApp.DisplayAlerts = false;
                if (bNewFile)
                    CreateNewXLS(FileName);
                else
                    OpenXLS(FileName);
                bRet = true;
            }

            return bRet;
        }

        public static void Save()
        {
            if (workbook != null)
                workbook.Save();
        }

        /// <summary>
        /// Returns the column letters of the first used column, for example C when the used range
        /// starts at C4.
        /// </summary>
        public static string DefautlCellName()
        {
            Range range = worksheet.UsedRange;
            string sRet = GetExcelColumnName(range.Column);
            ReleaseObject(range);
            return sRet;
        }
        public static void CloseExcel()
        {
            bCanClose = true;
            if (workbook != null)
            {
                // The workbook is always saved. Without CloseOnExit, Excel stays open and only the
                // COM references are released; the user's own Excel keeps its other workbooks.
                workbook.Save();

                if (TCDWedgeUtility.Instance.ExcelSetupData.CloseOnExit == true)
                {
                    workbook.Close(Missing.Value, Missing.Value, Missing.Value);
                    if (!bUserExcel)
                        xlWorkbooks.Close();
                }
                ReleaseObject(worksheet);
                ReleaseObject(workbook);
                ReleaseObject(xlWorkbooks);
            }

            if (xlApp != null)
            {
                if (TCDWedgeUtility.Instance.ExcelSetupData.CloseOnExit == true && !bUserExcel)
                {
                    xlApp.Application.Quit();
                    xlApp.Quit();
                }
                // The user's own Excel gets its prompts back, so it asks before dropping unsaved work.
                if (bUserExcel)
                    xlApp.DisplayAlerts = true;
                ReleaseObject(xlApp);
            }

            // Clearing the fields lets IsEmptySheet and ShowExcel see no open workbook, and lets
            // the next OpenExcel start fresh.
            worksheet = null;
            workbook = null;
            xlWorkbooks = null;
            xlApp = null;
            GC.Collect();
        }

        /// <summary>
        /// Writes the time stamp in the cursor column and the fields in the columns to its right,
        /// then moves down one row. Example: with the cursor at B7, two fields fill B7, C7 and D7
        /// and leave the cursor at B8.
        /// </summary>
        public static void AddData(string sTimeStamp, string[] data)
        {
            int iCol = 0;
            worksheet.Cells[iRowIndex, iColumnIndex] = sTimeStamp;
            iCol++;
            foreach (string cell in data)
            {
                worksheet.Cells[iRowIndex, iColumnIndex + iCol] = cell;
                iCol++;
            }
            if (TCDWedgeUtility.Instance.ExcelSetupData.ScrollToContent == true)
                worksheet.Cells[iRowIndex, iColumnIndex].Select();
            iRowIndex++;
        }

        /// <summary>
        /// Same as the other overload but without a time stamp, so the first field goes in the
        /// cursor column.
        /// </summary>
        public static void AddData(string[] data)
        {
            int iCol = 0;
            foreach (string cell in data)
            {
                worksheet.Cells[iRowIndex, iColumnIndex + iCol] = cell; 
                iCol++;
            }
            if (TCDWedgeUtility.Instance.ExcelSetupData.ScrollToContent == true)
                worksheet.Cells[iRowIndex, iColumnIndex].Select();
            iRowIndex++;
        }

        /// <summary>
        /// A sheet counts as empty only when its used range starts at A1 and A1 holds no value.
        /// </summary>
        public static bool IsEmptySheet()
        {
            if (worksheet == null)
                return false;
            int iRowCount = worksheet.UsedRange.Row;
            int iColCount = worksheet.UsedRange.Column;
            Range cellSheet = worksheet.Cells[1, 1] as Range;
            string value = Convert.ToString(cellSheet.Value2);
            ReleaseObject(cellSheet);
            if ((iRowCount > 1) || (iColCount > 1))
                return false;
            if (value != null)
                return false;
            return true;
        }

        /// <summary>
        /// Unlike CloseExcel, this saves, closes and quits whatever CloseOnExit says, and whether
        /// or not the Excel belongs to the user.
        /// </summary>
        private static void CloseAndRelease()
        {
            if (workbook != null)
            {
                workbook.Save();
                workbook.Close(Missing.Value, Missing.Value, Missing.Value);
                xlWorkbooks.Close();
                ReleaseObject(worksheet);
                ReleaseObject(workbook);
                ReleaseObject(xlWorkbooks);
            }

            if (xlApp != null)
            {
                xlApp.Application.Quit();
                xlApp.Quit();
                ReleaseObject(xlApp);
            }

            worksheet = null;
            workbook = null;
            xlWorkbooks = null;
            xlApp = null;
        }

        private static void workbook_BeforeClose(ref bool Cancel)
        {
            // Cancels the close unless CloseExcel has set bCanClose.
            Cancel = !bCanClose;
        }

        public static bool IsFileinUse(FileInfo file)
        {
            if (file.Exists)
            {
                FileStream stream = null;

                try
                {
                    // An exclusive read-write open fails with IOException while another process
                    // has the file open. Only that exception counts as in use, and a file that
                    // does not exist is never in use.
                    stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    return true;
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }
            }
            return false;
        }

        private static void ReleaseObject(object obj)
        {
            try
            {
                // FinalReleaseComObject drops the wrapper's reference count to zero; any failure,
                // such as a non-COM argument, is ignored.
                Marshal.FinalReleaseComObject(obj);
                obj = null;
            }
            catch (Exception)
            {
                obj = null;
            }
            finally
            {
                // Two collect-and-finalize rounds reclaim wrappers for intermediate objects such
                // as Cells or UsedRange that were not released one by one.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Converts a 1-based column number to letters in bijective base 26, where 65 is the
        /// character code of A. Example: 28 gives modulo 1, which is B, and dividend 1; that gives
        /// modulo 0, which is A, so the result is AB.
        /// </summary>
        private static string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }
    }
}
