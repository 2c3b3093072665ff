/*
 * A single, lazily created instance holds the connection and spreadsheet state: the search mode,
 * the device list, the chosen device, Excel output settings and the flags for connection and Excel
 * use. Callers fill AvailableDevices from GetSerialDevice or GetBluetoothDevices, pick an entry
 * with SetCurrentDevice, then call ConnectDevice. ConnectDevice opens the link through MelvaDor,
 * routes incoming data to the main window, traces status lines and runs OpenExcel, which may go on
 * to StartExcel. DisconnectDevice undoes those steps. Settings make a round trip through a
 * key/value XML file via ExportSettings and ImportSettings. Instance must first be read once the
 * application's main window is a MainWindow, because the constructor keeps that window for all
 * later tracing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using LandeTra;
using TCDWedge.Properties;

namespace TCDWedge
{
    public class TCDWedgeUtility
    {
        #region Private Members

        /// <summary>
        /// Set on the first read of Instance and never replaced afterwards.
        /// </summary>
        private static TCDWedgeUtility _instance;
        public Process PExcel;
        #endregion

        #region Public Properties

        /// <summary>
        /// Picks which serial search GetSerialDevice runs. The constructor sets it to Automatic.
        /// </summary>
        public SearchMode SearchMode
        {
            get;
            internal set;
        }

        /// <summary>
        /// USB or RS232 type
        /// </summary>
        public LandeTra.CommunicationType eCommunicationType
        {
            get;
            internal set;
        }

        /// <summary>
        /// Current device connected to the PC
        /// </summary>
        public JallatixDeviceDetails CurrentDevice
        {
            // Null after a failed SetCurrentDevice. ConnectDevice reads it inside its try block,
            // so a null device gives a false result instead of an exception.
            get;
            internal set;
        }

        /// <summary>
        /// List of available devices including serial and bluetooth
        /// </summary>
        public JallatixDeviceDetails[] AvailableDevices
        {
            get;
            internal set;
        }

        /// <summary>
        /// Product name
        /// </summary>
        public string AppName
        {
            get;set;
        }

        /// <summary>
        /// Data from the device
        /// </summary>
        public string ReceivedData
        {
            get;set;
        }

        /// <summary>
        /// Main Window of DF2 Wedge
        /// </summary>
        public MainWindow WedgeMainWindow
        {
            get;
            private set;
        }

        /// <summary>
        /// Excel data
        /// </summary>
        public XLSSetupData ExcelSetupData
        {
            get;
            internal set;
        }

        /// <summary>
        /// Bool for Excel Opening flag
        /// </summary>
        public bool IsExcelEnabled
        {
            get;
            internal set;
        }

        /// <summary>
        /// Connetion status flag
        /// </summary>
        public bool ConnectStatus
        {
            get;internal set;
        }

        public int PortIndx = -1;

        #endregion

        #region Private Constructor

        /// <summary>
        /// WedgeMainWindow uses an "as" cast, so it is null if the main window is not yet a
        /// MainWindow. SetDefaultSettings runs last. If it throws on malformed settings, _instance
        /// stays null, and the next read of Instance tries again.
        /// </summary>
        private TCDWedgeUtility()
        {
            SearchMode = SearchMode.Automatic;
            AppName = "DF2 Wedge";           
            WedgeMainWindow = Application.Current.MainWindow as MainWindow;
            IsExcelEnabled = true;
            ExcelSetupData = new XLSSetupData();
            SetDefaultSettings();
        }

        #endregion

        #region Public Instance

        public static TCDWedgeUtility Instance
            {
            get
            {
                // No instance exists until the first read. After that, the same object is returned
                // every time.
                if (_instance == null)
                {
                    _instance = new TCDWedgeUtility();
                }
                return _instance;
            }
         }

        #endregion

        #region Public Methods

        /// <summary>
        /// Search for serial digitalforce device connected to the PC
        /// </summary>
        /// <returns>array of serial digitalforce devices</returns>
        public JallatixDeviceDetails[] GetSerialDevice()
        {
            JallatixDeviceDetails[] serialDevices = null;
            // Manual lists every serial port through GetAllSerialPortDevices. Automatic asks
            // GetSerialDigiatalForceDevices for the filtered list. Any other SearchMode value
            // returns null. The result is not stored in AvailableDevices here.
            if (SearchMode == SearchMode.Manual)
            {
                serialDevices = MelvaDor.GetAllSerialPortDevices();
            }
            else if (SearchMode == SearchMode.Automatic)
            {
                
                serialDevices = MelvaDor.GetSerialDigiatalForceDevices();
            }
            return serialDevices;
        }

        /// <summary>
        /// Search for bluetooth digitalforce device connected to the PC
        /// </summary>
        /// <returns>array of bluetooth digital Force devices </returns>
        public JallatixDeviceDetails[] GetBluetoothDevices()
        {
            // The search mode plays no part here: the MelvaDor result is returned as it is.
            return MelvaDor.GetBluetoothDigiatalForceDevices();
        }

        /// <summary>
        /// Connect to device
        /// </summary>
        /// <returns>Bool status of connection</returns>
        public bool ConnectDevice()
        {
            // The result starts as true but is always overwritten by the Connect call, or set to
            // false by the catch.
            bool cStatus =  true;
            try
            {
                // Bluetooth devices connect by DeviceName and every other type by PortName. Any
                // exception, including one from a null CurrentDevice, becomes false.
                if (CurrentDevice.CommunicationType == CommunicationType.Bluetooth)
                {
                    cStatus = MelvaDor.Connect(CurrentDevice.CommunicationType, CurrentDevice.DeviceName);
                }
                else
                {
                    cStatus = MelvaDor.Connect(CurrentDevice.CommunicationType, CurrentDevice.PortName);
                }
            }
            catch 
            {
                cStatus = false;
            }

            // All of the following happens only after a successful connect. On failure,
            // ConnectStatus keeps its earlier value and nothing is subscribed.
            if (cStatus == true)
            {
                // After this lookup, the main window's handler is added to JallatixDataReceived.
                // Each successful connect adds it once, and DisconnectDevice removes it.
                string sMsg = Application.Current.FindResource("Msg_OnDeviceConnect") as string;
                //Connecting datareceive event from jallatix device
                MelvaDor.JallatixDataReceived += new DeviceDataReceived(WedgeMainWindow.MelvaDor_JallatixDataReceived);
                string dtype = "";
                // The device type is filled in as an out argument. A blank result is shown as the
                // localized "unknown" text.
                MelvaDor.IsJallatixDevice(out dtype);
                if (string.IsNullOrWhiteSpace(dtype))
                {
                    dtype = Application.Current.FindResource("Msg_Unknown") as string;
                }

                // Receiving starts only after the handler is attached, so incoming data already
                // has somewhere to go.
                MelvaDor.StartReceiving();
                WedgeMainWindow.TraceData(ReceivedDataType.NormalData, sMsg + " " + dtype + Environment.NewLine);
                string sHeader = Application.Current.FindResource("Info_StatusHeader") as string;
                string sBody = Application.Current.FindResource("Info_ConnectStatusMsg") as string;
                WedgeMainWindow.TraceData(ReceivedDataType.NormalData, sHeader + " " + sBody + Environment.NewLine);
                string stime = Application.Current.FindResource("Info_Time") as string;
                // The time stamp puts the day first and uses a 12-hour clock with an AM/PM marker.
                WedgeMainWindow.TraceData(ReceivedDataType.NormalData, stime + " : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt" + Environment.NewLine));

                // OpenExcel's outcome does not change cStatus. The device stays connected even if
                // the spreadsheet is declined or fails to open.
                OpenExcel();
                WedgeMainWindow.ExpSettings.IsExpanded = false;
                // This is the only place that sets ConnectStatus to true.
                this.ConnectStatus = cStatus;
            }

            return cStatus;
            
        }

        /// <summary>
        /// Send Command to the device
        /// </summary>
        /// <param name="sCommand">input args</param>
        public void SendCommand(string sCommand)
        {
            // Spaces are removed and each remaining character is sent alone, in order. For
            // example, "A B 1" sends 'A', 'B' and '1'. An empty string sends nothing.
            sCommand = sCommand.Replace(" ", string.Empty);
            for (int i = 0; i < sCommand.Length; i++)
            {
                MelvaDor.SendCommand(sCommand[i]);
            }
        }

        /// <summary>
        /// Open spread sheet
        /// </summary>
        public void OpenExcel()            
        {
            // IsExcelEnabled is first set true on a Yes answer, then cleared by each path that
            // gives up. It decides at the end whether StartExcel runs.
            String message = Application.Current.FindResource("Msg_ExcelOpeningConfirmation") as string;            

            if (MessageBox.Show(message, AppName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                IsExcelEnabled = true;

                if (XLHelper.IsExcelInstalled())
                {
                    // With no output file set, answering Yes to the prompt turns Excel off.
                    // Answering No opens the browse dialog, and StartExcel then runs with whatever
                    // settings remain after browsing.
                    if (string.IsNullOrWhiteSpace(this.ExcelSetupData.OutputFile))
                    {
                        String msg = Application.Current.FindResource("Error_Msg_OutPutFile") as string;
                        if (MessageBox.Show(msg, this.AppName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            IsExcelEnabled = false;
                        }
                        else
                        {
                            WedgeMainWindow.dataSetup.BrowseFile();
                        }
                    }
                    else if ((!ExcelSetupData.IsNewFile) && !File.Exists(this.ExcelSetupData.OutputFile))
                    {
                        String msg = Application.Current.FindResource("Error_Msg_NoOutPutFileExist") as string;
                        
                        if (MessageBox.Show(msg, this.AppName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            IsExcelEnabled = false;
                        }
                        else
                        {
                            WedgeMainWindow.dataSetup.BrowseFile();
                        }
                    }
                }
                else
                {
                   // Excel is not installed, so the flag is cleared before the plain message is
                   // shown.
                   string emsg = Application.Current.FindResource("Error_Msg_NoExcelInstalled") as string;
                   IsExcelEnabled = false; 
                   MessageBox.Show(emsg);
                }
            }
            else
            {
                IsExcelEnabled = false;
            }

            if (IsExcelEnabled)
            {
                this.StartExcel();
            }
        }

        /// <summary>
        /// Order matters in this method. The file is logged, a stale new-file target is deleted,
        /// and the sheet name is set before OpenExcel reads it. The starting cell is set only after
        /// a successful open. Any exception shows the error text, turns Excel off and closes the
        /// workbook through CloseExcel.
        /// </summary>
        private void StartExcel()
        {           
                        
            try
            {
                string fileStr = Application.Current.FindResource("Menu_File") as string;
                WedgeMainWindow.TraceData(ReceivedDataType.NormalData, fileStr + " : " + ExcelSetupData.OutputFile + Environment.NewLine);               
                // When CloseOnExit is false and the setup is for a new file, an existing file at
                // that path is deleted first.
                if (!ExcelSetupData.CloseOnExit)
                {
                    FileInfo fi = new FileInfo(ExcelSetupData.OutputFile);
                    if (ExcelSetupData.IsNewFile && fi.Exists)
                    {
                        fi.Delete();
                    }
                }
                // The sheet name must be set before OpenExcel, which opens or creates the
                // workbook.
                XLHelper.SheetName = ExcelSetupData.SheetName;
                if (XLHelper.OpenExcel(ExcelSetupData.OutputFile, ExcelSetupData.IsNewFile))
                {
                    XLHelper.StartingCell = ExcelSetupData.StartCell;
                    // Assigning StartingCell sets CellNameException when the cell name is
                    // rejected. The flag is cleared so that a later open starts clean, and
                    // StartCell is reset to row 1 of the default column. For example, a default
                    // column of "A" gives "A1".
                    if (XLHelper.CellNameException == true)
                    {
                        XLHelper.CellNameException = false;
                        String started = Application.Current.FindResource("Error_Msg_InvalidExcelCell") as string;
                        MessageBox.Show(started);
                        ExcelSetupData.StartCell = XLHelper.DefautlCellName() + "1";
                    }
                    // The workbook is shown only after a successful open.
                    XLHelper.ShowExcel = true;
                }
            }
            catch(Exception ex)
            {
               // Excel use is turned off here, so DisconnectDevice will not try to close Excel
               // again.
               string emsg = Application.Current.FindResource("Error_Msg_ExcelOpeningError") as string;
               MessageBox.Show(emsg + Environment.NewLine + ex.Message);
               IsExcelEnabled = false;
               XLHelper.CloseExcel();
            }
        }

        /// <summary>
        /// Set the current device param
        /// </summary>
        /// <param name="iIndex">device path</param>
        public void SetCurrentDevice(int iIndex)
        {
            // An index out of range, or a null device list, clears CurrentDevice, so the next
            // connect fails rather than reach an earlier device. On success the chosen array entry
            // itself gets the current communication type.
            try
            {
                
                this.CurrentDevice = this.AvailableDevices[iIndex];
                this.CurrentDevice.CommunicationType = this.eCommunicationType;
            }
            catch (Exception)
            {
                this.CurrentDevice = null;
            }
        }

        /// <summary>
        /// ComSettings must hold five comma-separated fields in this order: baud, data bits, stop
        /// bits, handshake, parity. An example is "9600,8,One,None,None". The enum names are parsed
        /// case-sensitively. Too few fields, or a bad number or name, throws out of the
        /// constructor.
        /// </summary>
        void SetDefaultSettings()
        {
            // The pairing code comes from the AccessCode setting.
            MelvaDor.BluetoothPairingCode = Settings.Default.AccessCode;
            //Serial port mode uses the Com settings data from settings
            string[] comSettings = Settings.Default.ComSettings.Split(',');
            MelvaDor.SerialPortBaudRate = Convert.ToInt32(comSettings[0]);
            MelvaDor.SerialPortDataBits = Convert.ToInt32(comSettings[1]);
            MelvaDor.SerialPortStopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), comSettings[2]);
            MelvaDor.SerialPortHandshake = (System.IO.Ports.Handshake)Enum.Parse(typeof(System.IO.Ports.Handshake), comSettings[3]);
            MelvaDor.SerialPortParity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), comSettings[4]);
        }

        /// <summary>
        /// Disconnect device
        /// </summary>
        internal void DisconnectDevice()
        {
            // The UI is updated first, then the link is closed, the data handler is removed, and
            // Excel is closed if it is in use. An exception silently skips the remaining steps,
            // but ConnectStatus is still cleared.
            try
            {
                WedgeMainWindow.UpdateOnDisconnect();
                MelvaDor.Disconnect();
                MelvaDor.JallatixDataReceived -= WedgeMainWindow.MelvaDor_JallatixDataReceived;
                if (this.IsExcelEnabled)
                {
                    XLHelper.CloseExcel();
                }
            }
            catch
            {
                
            }
            this.ConnectStatus = false;
        }

        /// <summary>
        /// Save connection and setttings 
        /// </summary>
        internal bool ExportSettings(string sFile)
        {
            // The keys form a flat map in a fixed order. LoadSettings reads back only some of
            // them; SettingsFileName, StopBits, User_Dir, Format, ProgramUsed and ProductVersion
            // are written but never read by it. Booleans are written through ToString as "True" or
            // "False", which Convert.ToBoolean accepts when loading.
            bool bStatus = true;
            try
            {
                Dictionary<string, string> exportDictionary = new Dictionary<string, string>();

                #region Export

                exportDictionary.Add("SettingsFileName", sFile);
                exportDictionary.Add("Language", Settings.Default.Language);
                exportDictionary.Add("ComType", ExcelSetupData.ConnectType);
                exportDictionary.Add("ComMode", ExcelSetupData.ConnectMode);
                exportDictionary.Add("BluetoothPairCode", MelvaDor.BluetoothPairingCode);
                exportDictionary.Add("Baud", MelvaDor.SerialPortBaudRate.ToString());
                exportDictionary.Add("Parity", MelvaDor.SerialPortParity.ToString());
                exportDictionary.Add("DataBits", MelvaDor.SerialPortDataBits.ToString());
                exportDictionary.Add("StopBits", "One");
                exportDictionary.Add("Handshake", MelvaDor.SerialPortHandshake.ToString());
                exportDictionary.Add("Port", ExcelSetupData.ConnectPort);
                // User_Dir holds the folder of the output file. For example, "Data\out.xlsx" gives
                // "Data", and an empty path gives an empty string.
                if (string.IsNullOrEmpty(ExcelSetupData.OutputFile))
                {
                    exportDictionary.Add("User_Dir", string.Empty);
                }
                else
                {
                    exportDictionary.Add("User_Dir", Path.GetDirectoryName(ExcelSetupData.OutputFile));
                }
                exportDictionary.Add("StartRow", ExcelSetupData.StartCell);
                exportDictionary.Add("FollowOutput", ExcelSetupData.ScrollToContent.ToString());
                exportDictionary.Add("Format", "Natural");
                exportDictionary.Add("UseTimeStamp", ExcelSetupData.NeedTimeStamp.ToString());
                exportDictionary.Add("CloseOutputFile", ExcelSetupData.CloseOnExit.ToString());
                exportDictionary.Add("ProgramUsed", "Excel");
                exportDictionary.Add("TableName", ExcelSetupData.SheetName);

                // A null or empty OutputFile is stored as an empty string, so the key is always
                // present for LoadSettings.
                if (string.IsNullOrEmpty(ExcelSetupData.OutputFile))
                {
                    exportDictionary.Add("OutputFile", string.Empty);
                }
                else
                {
                    exportDictionary.Add("OutputFile", ExcelSetupData.OutputFile);
                }                
                // This records the assembly version, not the file version shown on the splash
                // window.
                exportDictionary.Add("ProductVersion", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                XMLHelper.ExportSettings(sFile, exportDictionary);
                

                #endregion
            }
            catch (Exception)
            {
                // Any failure, from building the map or from writing the file, returns false. The
                // dialog overload then deletes the file.
                String msg = Application.Current.FindResource("Error_Msg_Export") as string;
                MessageBox.Show(msg, "DF2 Wedge", MessageBoxButton.OK, MessageBoxImage.Hand);
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Cancelling the dialog does nothing. The last directory and config file are saved before
        /// the file is read, so they are kept even if the import fails. LoadSettings reports its
        /// own errors, so the import message is traced even after a partial load.
        /// </summary>
        public void ImportSettings()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "TCD Wedge files|*.xml";
            dlg.InitialDirectory = Settings.Default.LastUsedDir;

            if (dlg.ShowDialog() == true)
            {
                // open file dialog box returns the selected file name
                string fileName = dlg.FileName;
                Settings.Default.LastUsedDir = System.IO.Path.GetDirectoryName(dlg.FileName);
                Settings.Default.LastConfigFile = dlg.FileName;
                Settings.Default.Save();
                Dictionary<string, string> dictionary;
                // The file's key/value pairs come back through the out dictionary, which
                // LoadSettings then applies.
                XMLHelper.ImportSettings(dlg.FileName, out dictionary);
                LoadSettings(dictionary);
                string smsg = Application.Current.FindResource("Info_Msg_Import") as string;
                WedgeMainWindow.TraceData(ReceivedDataType.NormalData, smsg + " : " + fileName + Environment.NewLine);
            }

        }

        /// <summary>
        /// Initialize the settings
        /// </summary>
        /// <param name="settingsDictionary"></param>
        void LoadSettings(Dictionary<string, string> settingsDictionary)
        {
            // Values are applied in order. A missing key throws KeyNotFoundException, and a bad
            // number, boolean or enum name throws a format or parse error. Either way, earlier
            // values stay applied, later ones keep their old values, and UpdateData is skipped.
            try
            {
                #region ConnectionSettings
                MelvaDor.BluetoothPairingCode = settingsDictionary["BluetoothPairCode"];
                MelvaDor.SerialPortBaudRate = Convert.ToInt32(settingsDictionary["Baud"]);
                MelvaDor.SerialPortParity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), settingsDictionary["Parity"]);
                MelvaDor.SerialPortDataBits = Convert.ToInt32(settingsDictionary["DataBits"]);
                MelvaDor.SerialPortHandshake = (System.IO.Ports.Handshake)Enum.Parse(typeof(System.IO.Ports.Handshake), settingsDictionary["Handshake"]);
                this.ExcelSetupData.ConnectMode = settingsDictionary["ComMode"];
                this.ExcelSetupData.ConnectType = settingsDictionary["ComType"];
                this.ExcelSetupData.ConnectPort = settingsDictionary["Port"];
                this.ExcelSetupData.OutputFile = settingsDictionary["OutputFile"];
                // FileName is the last part of OutputFile. For example, "Data\out.xlsx" gives
                // "out.xlsx".
                this.ExcelSetupData.FileName = System.IO.Path.GetFileName(settingsDictionary["OutputFile"]);
                this.ExcelSetupData.StartCell = settingsDictionary["StartRow"];
                this.ExcelSetupData.ScrollToContent = Convert.ToBoolean(settingsDictionary["FollowOutput"]);
                this.ExcelSetupData.NeedTimeStamp = Convert.ToBoolean(settingsDictionary["UseTimeStamp"]);
                this.ExcelSetupData.CloseOnExit = Convert.ToBoolean(settingsDictionary["CloseOutputFile"]);
                this.ExcelSetupData.SheetName = settingsDictionary["TableName"];
                // Language is changed in memory here; this method does not call Save.
                Settings.Default.Language = settingsDictionary["Language"];
               // The window is refreshed only after every value has been set.
               WedgeMainWindow.UpdateData();
                #endregion

               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Export settings 
        /// </summary>
        public void ExportSettings()
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // The same filter and starting folder as ImportSettings are used, so exported files
            // can be picked again when importing.
            dlg.Filter = "TCD Wedge files|*.xml";
            dlg.InitialDirectory = Settings.Default.LastUsedDir;
            
            if (dlg.ShowDialog() == true)
            {
                // Save document
                string fileName = dlg.FileName;                
                // The last directory and config file are stored only after a successful export.
                if (this.ExportSettings(fileName))
                {
                    string smsg = Application.Current.FindResource("Info_Msg_Export") as string;
                    WedgeMainWindow.TraceData(ReceivedDataType.NormalData, smsg + " : " + fileName + Environment.NewLine);
                    Settings.Default.LastUsedDir = System.IO.Path.GetDirectoryName(dlg.FileName);
                    Settings.Default.LastConfigFile = dlg.FileName;
                    Settings.Default.Save();
                }
                else
                {
                    // After a failed export, a file left at the chosen path is deleted.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
            }

        }

        #endregion
    }
}
