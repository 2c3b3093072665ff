/*
 * Binds the Excel output options to the shared ExcelSetupData, moves them between that object and
 * application settings, and lets the user choose the workbook. LoadConfigData checks the
 * existing-file or new-file radio button by whether the saved path exists on disk, then copies the
 * flags, sheet name and start cell. SaveConfigData writes the same values back. BrowseFile opens
 * an open or a save dialog by the radio button, rejects a new file that is in use, and stores the
 * chosen path and name. The sheet and start-cell boxes push every edit into the setup data.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;
using System.Diagnostics;


namespace TCDWedge {
    /// <summary>
    /// Interaction logic for DataSetup.xaml
    /// </summary>
    public partial class DataSetup: UserControl
    {
       
        public DataSetup()
        {
            InitializeComponent();
            // LoadConfigData sets the same singleton again, so bindings keep pointing at one
            // shared object.
            this.DataContext = TCDWedgeUtility.Instance.ExcelSetupData;
        }

        #region public functions
        public void InitData() 
        {
            LoadConfigData();
        }
        /// <summary>
        /// Load data common data
        /// </summary>
        public void LoadConfigData()
        {
            XLSSetupData excelData = TCDWedgeUtility.Instance.ExcelSetupData;
            this.DataContext = excelData;

            // A saved path whose file no longer exists is cleared, and the new-file option is
            // checked.
            if ( File.Exists(Properties.Settings.Default.ExcelFile) )
            {
                rdExisting.IsChecked = true;
                rdNew.IsChecked = false;

                // FileName holds only the name for display, while OutputFile keeps the full path.
                excelData.FileName   = Path.GetFileName(Properties.Settings.Default.ExcelFile);
                excelData.OutputFile = Properties.Settings.Default.ExcelFile;
            }
            else
            {
                rdExisting.IsChecked = false;
                rdNew.IsChecked = true;

                excelData.FileName = string.Empty;
                excelData.OutputFile = string.Empty;
            }

            excelData.CloseOnExit = Properties.Settings.Default.NeedClose;
            excelData.NeedTimeStamp = Properties.Settings.Default.NeedTimeStamp;
            excelData.ScrollToContent = Properties.Settings.Default.NeedScrolling;
            excelData.SheetName = Properties.Settings.Default.Sheet;
            excelData.StartCell = Properties.Settings.Default.StartCell;
        }

        /// <summary>
        /// save Common data
        /// </summary>
        public void SaveConfigData()
        {
            XLSSetupData excelData = TCDWedgeUtility.Instance.ExcelSetupData;

            // An empty OutputFile is saved as empty, so the next LoadConfigData finds no file and
            // checks the new-file option.
            Properties.Settings.Default.ExcelFile = excelData.OutputFile;
            Properties.Settings.Default.NeedClose = excelData.CloseOnExit;
            Properties.Settings.Default.NeedTimeStamp = excelData.NeedTimeStamp;
            Properties.Settings.Default.NeedScrolling = excelData.ScrollToContent;
            Properties.Settings.Default.Sheet = excelData.SheetName;
            Properties.Settings.Default.StartCell = excelData.StartCell;
        }

        #endregion

        #region Form events
        
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // While connected, the click does nothing, so the output file can't change during a
            // connection.
            if ( !TCDWedgeUtility.Instance.ConnectStatus )
             BrowseFile();
        }
       
        #endregion
        #region internal functions

        /// <summary>
        /// Returns false when the chosen new file is in use or when no name results from the
        /// dialog, and true otherwise. On cancel, FileName is empty, so the no-output message is
        /// shown, Excel output is turned off, and OutputFile and FileName are both set to empty.
        /// </summary>
        internal bool BrowseFile()
        {
            bool status = true;
            FileDialog dialog;
            // IsChecked is a nullable bool, so an unset state falls to the new-file branch and a
            // save dialog.
            if (rdExisting.IsChecked == true)
            {
                TCDWedgeUtility.Instance.ExcelSetupData.IsNewFile = false;
                dialog = new OpenFileDialog();
                rdExisting.IsChecked = true;
            }
            else
            {
                TCDWedgeUtility.Instance.ExcelSetupData.IsNewFile = true;
                dialog = new SaveFileDialog();
                rdNew.IsChecked = true;
            }
            dialog.Filter = "Excel (*.xlsx)|*.xlsx|Excel 97-2003(*.xls)|*.xls";
            dialog.InitialDirectory = Properties.Settings.Default.LastUsedDir;
            // Show open file dialog box
            bool? result = dialog.ShowDialog();

            // Process open file dialog box results 
            if (result == true)
            {
                // Only a file chosen for saving is checked for use. If it is in use, the choice
                // reverts to the existing-file option.
                if (TCDWedgeUtility.Instance.ExcelSetupData.IsNewFile)
                {
                    FileInfo fileInfo = new FileInfo(dialog.FileName);
                    if (XLHelper.IsFileinUse(fileInfo))
                    {
                        string sMessage = (string)Application.Current.FindResource("Error_Msg_ExcelFileInUse");
                        MessageBox.Show(sMessage, "DF2 Wedge", MessageBoxButton.OK, MessageBoxImage.Error);
                        rdExisting.IsChecked = true;
                        rdNew.IsChecked = false;
                        TCDWedgeUtility.Instance.ExcelSetupData.IsNewFile = false;
                        // Returns before the stored path is updated, so the previous OutputFile
                        // and FileName remain.
                        return false;
                    }
                }

                try
                {
                    string fileName = Path.GetFileName(dialog.FileName);
                    TCDWedgeUtility.Instance.IsExcelEnabled = true;
                }
                catch
                {
                    TCDWedgeUtility.Instance.IsExcelEnabled = false;
                    tbxFile.Text = string.Empty;
                }
            }

            if (string.IsNullOrEmpty(dialog.FileName))
            {
                string sMessage = (string)Application.Current.FindResource("Error_Msg_NoOutPutFile");
                TCDWedgeUtility.Instance.IsExcelEnabled = false;
                MessageBox.Show(sMessage);
                status = false;
            }

            // Stored even when empty, so a cancelled dialog clears the previous choice.
            TCDWedgeUtility.Instance.ExcelSetupData.OutputFile = dialog.FileName;
            TCDWedgeUtility.Instance.ExcelSetupData.FileName = Path.GetFileName(dialog.FileName);

            return status;
        }
        /// <summary>
        /// Store the sheet name
        /// </summary>
        private void tbxSheet_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every keystroke; the SheetName setter raises PropertyChanged for bound
            // controls.
            TCDWedgeUtility.Instance.ExcelSetupData.SheetName = tbxSheet.Text;
        }
        private void tbxSheet_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            
        }

        private void tbxStartCell_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Like the sheet name, the start cell is stored as typed without checking that it
            // names a cell.
            TCDWedgeUtility.Instance.ExcelSetupData.StartCell = tbxStartCell.Text;
        }

      

        #endregion
    }
}
