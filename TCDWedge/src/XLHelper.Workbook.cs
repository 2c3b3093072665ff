namespace TCDWedge
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Excel;

    public static partial class XLHelper
    {
        /// <summary>
        /// The workbook events interface and the DispId of its BeforeClose event.
        /// </summary>
        private static readonly Guid WorkbookEventsIid = new Guid("00024412-0000-0000-C000-000000000046");
        private const int BeforeCloseDispId = 1546;

        /// <summary>
        /// Adds a workbook whose first sheet takes the sheet name, and saves it under FileName.
        /// </summary>
        private static void CreateNewXLS(string FileName)
        {
            xlWorkbooks = xlApp.Workbooks;
            workbook = xlWorkbooks.Add(Missing.Value);
            worksheet = (Worksheet)workbook.Worksheets[1];
            worksheet.Name = sSheetName;
            workbook.SaveAs(FileName);
            UseSheet(FileName);
        }

        /// <summary>
        /// Opens the workbook FileName and uses its sheet of the sheet name, added when it has none.
        /// </summary>
        private static void OpenXLS(string FileName)
        {
            xlWorkbooks = xlApp.Workbooks;
            workbook = xlWorkbooks.Open(FileName);
            worksheet = null;
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                if (sheet.Name == sSheetName)
                    worksheet = sheet;
            }
            if (worksheet == null)
            {
                worksheet = (Worksheet)workbook.Worksheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                worksheet.Name = sSheetName;
            }
            UseSheet(FileName);
        }

        /// <summary>
        /// Activates the sheet, keeps the file name and lets workbook_BeforeClose decide whether
        /// the workbook may close.
        /// </summary>
        private static void UseSheet(string FileName)
        {
            worksheet.Activate();
            sFileName = FileName;
            ComEventsHelper.Combine(workbook, WorkbookEventsIid, BeforeCloseDispId,
                new WorkbookEvents_BeforeCloseEventHandler(workbook_BeforeClose));
        }
    }
}
