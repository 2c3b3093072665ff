/*
 * Main window of the wedge program. It shows a trace editor over the shared ForceDataDocument,
 * passes device data to that trace and to Excel through the dispatcher, and runs the file,
 * connect, print, help and exit commands. Device callbacks queue Trace and TraceExcel on the UI
 * thread, and those unpack their arguments into TraceData and Trace2Excel. Connection state is
 * held in TCDWedgeUtility.Instance and in the Tag of tcdMenu.miConnect, which OpenOutputFile sets
 * after a successful connect. The child controls write their settings into Settings.Default on
 * exit, and UpdateData reads them back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Media;
using System.IO;
using LandeTra;
using ICSharpCode.AvalonEdit.Rendering;

namespace TCDWedge
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region VARIABLE DECLARATION
        /// <summary>
        /// Built with the trace editor and used by the print and print preview commands.
        /// </summary>
        private readonly PrintManager _printManager;
        public string DeviceTypeImage { get; set; }
        #endregion

        #region CTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Runs before InitData and the teTrace assignments, since those use controls created
            // here from the XAML.
            InitializeComponent();

            InitData();
            // Bindings in the window resolve against the shared setup data held by the utility
            // singleton.
            this.DataContext = TCDWedgeUtility.Instance.ExcelSetupData;
            // Initialize PrintManager
            _printManager = new PrintManager(this.teTrace);

            // The editor shows the same document that TraceData inserts into, so each traced line
            // appears here.
            teTrace.Document = TCDWedgeUtility.Instance.ExcelSetupData.ForceDataDocument;



            // ShowDialog blocks until the splash window closes, so the constructor returns only
            // after that.
            SplashWindow splash = new SplashWindow();
            splash.ShowDialog();

        }
        #endregion

        #region INIT
        private void InitData()
        {
            dataSetup.InitData();
            comSetup.InitData();
        }
        #endregion

        #region UI General
        /// <summary>
        /// Handles the MouseLeftButtonDown event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging
            DragMove();
     
        }

        /// <summary>
        /// Asks for confirmation, and a No does nothing. On Yes, settings are saved and the device
        /// is disconnected. The finally block shuts the application down even if either step
        /// throws, because the catch discards the error.
        /// </summary>
        public void CloseApplication()
        {
            string msg = (string)Application.Current.FindResource("Program_Exit_Confm");

            MessageBoxResult mbResult = MessageBox.Show(msg, "DF2Wedge Application", MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (mbResult == MessageBoxResult.Yes)
            {
                try
                {
                    SaveAllSettings();
                    TCDWedgeUtility.Instance.DisconnectDevice();
                }
                catch
                {
                }
                finally
                {
                    Application.Current.Shutdown();
                }
            }
        }
        #endregion

        #region SAVE
        /// <summary>
        /// Settings.Default.Save runs last, so values the calls above write into settings are
        /// persisted in one write, such as the language tcdMenu stores.
        /// </summary>
        private void SaveAllSettings()
        {
            tcdMenu.SaveConfigData();
            comSetup.SaveConfigData();
            dataSetup.SaveConfigData();
            TCDWedge.Properties.Settings.Default.Save();
        }
        #endregion

        #region Events
        /// <summary>
        /// Handles the JallatixDataReceived event of the MelvaDor control.
        /// </summary>
        /// <param name="eType">The event type.</param>
        /// <param name="sData">The data.</param>
        public void MelvaDor_JallatixDataReceived(CommunicationType eType, string[] sData)
        {
            // BeginInvoke only queues the work, so this try catches failures in queuing, not
            // failures inside Trace or TraceExcel. The trace update is queued at Send priority and
            // the Excel update at Background, so the display is handled first when both are
            // pending.
            try
            {
                // Append data
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                     new UpdateTraceText(Trace), new object[] { ReceivedDataType.ForceGaugeData, sData });

                // Add data to Excel
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new UpdateTraceText(TraceExcel),
                    new object[] { ReceivedDataType.ForceGaugeData, sData});
            }
            catch (Exception ex)
            {
                // After a queuing failure, the message is traced in red and also passed to
                // TraceExcel, which ignores it because it accepts only ForceGaugeData.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                     new UpdateTraceText(Trace), new object[] { ReceivedDataType.ErrorData, new string[] { string.Empty, ex.Message } });
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new UpdateTraceText(TraceExcel),
                    new object[] { ReceivedDataType.ErrorData, new string[] { string.Empty, ex.Message } });
            }
        }

        
        /// <summary>
        /// Unpacks the single object[] queued by BeginInvoke: slot 0 holds the data type and slot 1
        /// the string array.
        /// </summary>
        private void Trace(object[] parameters)
        {
            TraceData((ReceivedDataType)parameters[0], (string[])parameters[1]);
        }

        private void TraceExcel(object[] parameters)
        {
            Trace2Excel((ReceivedDataType)parameters[0], (string[])parameters[1]);
        }
        
        /// <summary>
        /// Trace2s the excel.
        /// </summary>
        /// <param name="eType">The event type.</param>
        /// <param name="sText">The s text.</param>
        public void Trace2Excel(ReceivedDataType eType, string[] sText)
        {

            // Only force gauge data reaches Excel, and only while Excel output is enabled.
            if (TCDWedgeUtility.Instance.IsExcelEnabled && eType ==  ReceivedDataType.ForceGaugeData)
            {
                try
                {
                    string strData = sText[1].Trim();
                    if (!string.IsNullOrWhiteSpace(strData))
                    {
                        // Worked example: an sText[1] of " 12.5 N " is trimmed to "12.5 N" and
                        // split into ["12.5", "N"]; two adjacent spaces would give an empty entry
                        // between them. sText[0] is passed to AddData unchanged, and the catch
                        // drops any failure here.
                        string[] splitData = strData.Split(' ');
                        XLHelper.AddData(sText[0], splitData);
                    }
                }
                catch
                {
                }
            }
        }

        public void TraceData(ReceivedDataType eType, string sText)
        {
            // An empty value stands in the timestamp slot
            TraceData(eType, new string[] { string.Empty, sText});
        }

        /// <summary>
        /// Adds a colour range starting at the current end of the text and spanning the length of
        /// sText[1], then inserts sText[1]. Only sText[1] is shown; sText[0] is not used here.
        /// ForceGaugeData gets no colour range, so it shows in the editor's default colour.
        /// </summary>
        public void TraceData(ReceivedDataType eType, string[] sText)
        {
            var document = TCDWedgeUtility.Instance.ExcelSetupData.ForceDataDocument;

            if (eType == ReceivedDataType.ErrorData)
            {
                teTrace.TextArea.TextView.LineTransformers.Add(
                    new OffsetColorizer(Brushes.Red, document.TextLength, document.TextLength + sText[1].Length));
            }
            else if (eType == ReceivedDataType.NormalData)
            {
                teTrace.TextArea.TextView.LineTransformers.Add(
                    new OffsetColorizer(Brushes.LimeGreen, document.TextLength, document.TextLength + sText[1].Length));
            }

            // The text is inserted at the start of the last line. When that line is empty, as it
            // is after the newline-ended lines traced here, this offset equals TextLength, so the
            // colour range above covers exactly the inserted text.
            TCDWedgeUtility.Instance.ExcelSetupData.ForceDataDocument.Insert(document.GetOffset(document.LineCount, 0), sText[1]);
            teTrace.ScrollToEnd();
        }

        #endregion

        #region CommandBindings

        /// <summary>
        /// Print failures are discarded, so a failed print shows no message.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _printManager.Print();
            }
            catch
            {
            }
        }

        private void PrintPreview(object sender, ExecutedRoutedEventArgs e)
        {
            _printManager.PrintPreview();
        }

        /// <summary>
        /// Re-reads the communication settings and reapplies the saved language, checking its menu
        /// item.
        /// </summary>
        internal void UpdateData()
        {
            comSetup.UpdateData();
            tcdMenu.LoadConfigData();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            string commandName = (string)Application.Current.FindResource("Btn_Txt_Command");
            // The command is echoed in green before sending, so it appears in the trace even when
            // the send is refused below.
            TraceData(ReceivedDataType.NormalData, commandName + " : " + tbxCommand.Text + Environment.NewLine);

            if (TCDWedgeUtility.Instance.ConnectStatus)
            {
                // TrimEnd removes trailing whitespace, including any newline typed into the box,
                // before the command goes to the device.
                TCDWedgeUtility.Instance.SendCommand(tbxCommand.Text.TrimEnd());
            }
            else
            {
                string commandStatusMsg = (string)Application.Current.FindResource("Send_Cmd_ConnectionStatus");
                TraceData(ReceivedDataType.ErrorData, commandStatusMsg + Environment.NewLine);
                
            }

            
        }
        
        #endregion

        #region PROPERTIES
        public void ShowStatusBar(bool bShow)
        {
            // Hidden keeps the elements' layout space, so showing or hiding them does not shift
            // the surrounding layout.
            tblSearch.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
            pBarSearch.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region DATACOMMANDS

        private void CommandBinding_New(object sender, ExecutedRoutedEventArgs e)
        {
            // Selects the New option in dataSetup before the shared open flow runs.
            dataSetup.rdNew.IsChecked = true;
            OpenOutputFile();
        }

        private void CommandBinding_Open(object sender, ExecutedRoutedEventArgs e)
        {
            dataSetup.rdExisting.IsChecked = true;
            OpenOutputFile();
        }

        /// <summary>
        /// While connected, the user must confirm closing Excel, or the method stops. A file is
        /// then browsed for, and nothing more happens if none is chosen. If a file is chosen while
        /// disconnected, the user may connect; refusing, a negative PortIndx or a failed connect
        /// opens the settings panel and returns. If a file is chosen while connected, OpenExcel is
        /// called and the settings panel is collapsed.
        /// </summary>
        private void OpenOutputFile()
        {

            if (TCDWedgeUtility.Instance.ConnectStatus)
            {
                string msg = (string)Application.Current.FindResource("File_Menu_OpenConfirm");
                MessageBoxResult mbResult = MessageBox.Show(msg
                    , "DF2 Wedge", MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                if (mbResult == MessageBoxResult.Yes)
                {
                    XLHelper.CloseExcel();
                }
                else
                {
                    return;
                }
            }

            if (dataSetup.BrowseFile())
            {
                if (TCDWedgeUtility.Instance.ConnectStatus == false)
                {
                    string msg = (string)Application.Current.FindResource("File_Menu_ConnectConfirm");
                    MessageBoxResult mbResult = MessageBox.Show(msg
                        , "DF2 Wedge", MessageBoxButton.YesNo,
                        MessageBoxImage.Question);
                    if (mbResult == MessageBoxResult.Yes)
                    {
                        // A negative PortIndx is reported with the same connectivity message as a
                        // failed connect.
                        if (TCDWedgeUtility.Instance.PortIndx > -1)
                        {
                            TCDWedgeUtility.Instance.SetCurrentDevice(TCDWedgeUtility.Instance.PortIndx);
                            if (TCDWedgeUtility.Instance.ConnectDevice() == false)
                            {
                                string errMsg = (string)Application.Current.FindResource("Error_Msg_Connectivity");

                                MessageBox.Show(errMsg);
                                // After the failed connect, the device is disconnected and the
                                // settings panel is opened so a different port can be chosen.
                                TCDWedgeUtility.Instance.DisconnectDevice();
                                ExpSettings.IsExpanded =  true;
                                return;
                            }
                            else
                            {
                                // The menu's Tag holds its state, so its next click disconnects.
                                tcdMenu.miConnect.Tag = "Disconnect";
                                tcdMenu.miConnect.Header = (string)Application.Current.FindResource("ComWindow_Disconnect");
                                ExpSettings.IsExpanded = false;
                            }
                        }
                        else
                        {
                            string errMsg = (string)Application.Current.FindResource("Error_Msg_Connectivity");

                            MessageBox.Show(errMsg);
                            TCDWedgeUtility.Instance.WedgeMainWindow.ExpSettings.IsExpanded = true;
                            return;
                        }
                    }
                    else
                    {
                        ExpSettings.IsExpanded = true;
                        return;
                    }
                }
                else
                {
                TCDWedgeUtility.Instance.OpenExcel();
                ExpSettings.IsExpanded = false;
                }
            
            }            
        }

        private void CommandBinding_Save(object sender, ExecutedRoutedEventArgs e)
        {
            XLHelper.Save();
        }

        #endregion

        #region MENU COMMANDS
        private void Close(object sender, ExecutedRoutedEventArgs e)
        {
            CloseApplication();
        }
        #endregion

        #region Disconnect

        /// <summary>
        /// When an output file is set, it is marked as not new and the Existing option in dataSetup
        /// is checked.
        /// </summary>
        internal void UpdateOnDisconnect()
        {
            if (!string.IsNullOrEmpty(TCDWedgeUtility.Instance.ExcelSetupData.OutputFile))
            {
                dataSetup.rdExisting.IsChecked = true;
                TCDWedgeUtility.Instance.ExcelSetupData.IsNewFile = false;
            }
            
        }
        #endregion

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Colour ranges are kept by offset, so they are cleared along with the text; otherwise
            // the old ranges would colour new text written at those offsets.
            this.teTrace.Clear();
            this.teTrace.TextArea.TextView.LineTransformers.Clear();
        }

        private void Command_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;            
            // Appends the button's Content to the command box as text; Clear_Click empties the
            // box.
            this.tbxCommand.Text +=btn.Content;
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            this.tbxCommand.Text =string.Empty;
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // While connected, any expand is undone at once, so the settings panel stays closed
            // until disconnect.
            if (TCDWedgeUtility.Instance.ConnectStatus == true)
            {
                Expander exp = sender as Expander;
                exp.IsExpanded = false;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                try
                {
                    string strLanguageCode = TCDWedge.Properties.Settings.Default.Language;

                    // Opens the first file in the Help folder for the saved language code. A
                    // missing folder throws and the catch ignores it; an empty folder opens
                    // nothing.
                    string helpPath = App.Directory + "\\Help\\" + strLanguageCode;
                    string[] files = Directory.GetFiles(helpPath);

                    if (files.Length > 0)
                        Process.Start(files[0]);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Takes one object[] so the whole array travels as the single argument that BeginInvoke
        /// passes; Trace and TraceExcel unpack it.
        /// </summary>
        private delegate void UpdateTraceText(object[] data);
    }

}//End of NameSpace
