/*
 * Lets the user pick a communication type, search mode and port, searches for devices on a
 * BackgroundWorker and fills the port list from the result. Changing the type or pressing refresh
 * shows the status bar, disables the type box and starts the worker. DoWorkHandler picks AutoLoad
 * or ManualLoad by the search mode, and these store the devices found in _deviceDetails. When the
 * worker completes, UpdatePortDetails fills cbxPort from that field, SearchCompleted is set and
 * the type box is enabled again. Choices go into the shared ExcelSetupData and the TCDWedgeUtility
 * singleton, and LoadConfigData and SaveConfigData move them to and from application settings.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

using System.ComponentModel;

using LandeTra;


namespace TCDWedge
{
    /// <summary>
    /// Interaction logic for CommunicationSetup.xaml
    /// </summary>
    public partial class CommunicationSetup : UserControl
    {
        /// <summary>
        /// Created only in InitData, so InitData must run before a type change or refresh starts a
        /// search. RunWorkerAsync throws while a search is still running, which is why the type box
        /// is disabled until the worker completes.
        /// </summary>
        private BackgroundWorker _Worker;
        /// <summary>
        /// Written by AutoLoad or ManualLoad on the worker thread and read on the UI thread in
        /// Worker_RunWorkerCompleted. It holds the last search's result until the next search
        /// overwrites it.
        /// </summary>
        JallatixDeviceDetails[] _deviceDetails;
        public bool IsValidated
        {
            get
            {
                // The mode box is not checked here; a type and a port selection are enough.
                bool isValidated = cbxComType.SelectedIndex > -1 && cbxPort.SelectedIndex > -1;
                return isValidated;
            }
        }


        public CommunicationSetup()
        {
            InitializeComponent();
        }
        #region communication stack 
        internal void InitData()
        {
            _Worker = new BackgroundWorker();
            _Worker.WorkerSupportsCancellation = true;
            _Worker.DoWork += new DoWorkEventHandler(DoWorkHandler);
            _Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

            // Stays false until the first search completes; Worker_RunWorkerCompleted sets it to
            // true.
            TCDWedgeUtility.Instance.ExcelSetupData.SearchCompleted = false;

            LoadConfigData();
           
        }

        /// <summary>
        /// Only the shared setup data is filled here; the combo boxes are not selected from the
        /// saved values.
        /// </summary>
        private void LoadConfigData()
        {
            TCDWedgeUtility.Instance.ExcelSetupData.ConnectMode = Properties.Settings.Default.ComMode;
            TCDWedgeUtility.Instance.ExcelSetupData.ConnectType = Properties.Settings.Default.ComType;
            TCDWedgeUtility.Instance.ExcelSetupData.ConnectPort = Properties.Settings.Default.Port;
          
        }
        /// <summary>
        /// save Common data
        /// </summary>
        public void SaveConfigData()
        {
            // Each setting is overwritten only when something is selected, so an empty box keeps
            // the previously saved value.
            string sValue = cbxComType.SelectedItem != null ? cbxComType.SelectedItem.ToString() : null;
            if(sValue != null)
              Properties.Settings.Default.ComType = sValue;

            sValue = cbxMode.SelectedItem != null ? cbxMode.SelectedItem.ToString() : null;
            if(sValue != null)
              Properties.Settings.Default.ComMode = sValue;

            if (cbxPort.SelectedIndex != -1)
                Properties.Settings.Default.Port = cbxPort.SelectedValue.ToString();

        }

        /// <summary>
        /// Runs on the UI thread, so it can fill cbxPort from the result the worker left in
        /// _deviceDetails.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            TCDWedgeUtility.Instance.WedgeMainWindow.ShowStatusBar(false);
            // A search that failed lists nothing rather than the devices of an earlier search.
            UpdatePortDetails(e.Error == null ? _deviceDetails : null);
            TCDWedgeUtility.Instance.ExcelSetupData.SearchCompleted = true;
            cbxComType.IsEnabled = true;
        }

        /// <summary>
        /// Runs on the worker thread. The devices found reach the UI only through _deviceDetails,
        /// which is read when the worker completes.
        /// </summary>
        private void DoWorkHandler(object sender, DoWorkEventArgs e)
        {
            TCDWedgeUtility.Instance.ExcelSetupData.SearchCompleted = false;
            InitPortDetails();
            return;
        }

        #endregion 
        #region Form events

        private void cbxComType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxComType.SelectedIndex != -1)
            {
                string sValue = cbxComType.SelectedItem.ToString();
                TCDWedgeUtility.Instance.ExcelSetupData.ConnectType = sValue;
                // The selected item's text must be the name of a CommunicationType member, or
                // Enum.Parse throws.
                TCDWedgeUtility.Instance.eCommunicationType = (LandeTra.CommunicationType)Enum.Parse(typeof(LandeTra.CommunicationType), sValue);
                if (TCDWedgeUtility.Instance.eCommunicationType == LandeTra.CommunicationType.Bluetooth)
                {
                    lblPort.Content = (string)Application.Current.FindResource("ComWindow_Device");
                }
                else
                {
                    lblPort.Content = (string)Application.Current.FindResource("ComWindow_Port");
                }
                // Clears the old port choice; cbxPort_SelectionChanged then sets PortIndx to -1
                // until the new search selects a port.
                cbxPort.SelectedIndex = -1;
                TCDWedgeUtility.Instance.WedgeMainWindow.ShowStatusBar(true);
                // Blocks a second type change while the worker is busy; Worker_RunWorkerCompleted
                // enables the box again.
                cbxComType.IsEnabled = false;
                _Worker.RunWorkerAsync();
              
            }
        }

        private void cbxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxMode.SelectedIndex != -1)
            {
                string sValue = cbxMode.SelectedItem.ToString();
                TCDWedgeUtility.Instance.ExcelSetupData.ConnectMode = sValue;
                // Only the stored mode changes here; it takes effect on the next search and starts
                // none itself.
                TCDWedgeUtility.Instance.SearchMode = (SearchMode)Enum.Parse(typeof(SearchMode), sValue);
            }
        }

        private void btnConfigure_Click(object sender, RoutedEventArgs e)
        {
            PortSettings settingWindow = new PortSettings();
            settingWindow.ShowDialog();
        }

        
        #endregion
        #region public functions

        /// <summary>
        /// Init the device details
        /// </summary>
        private void InitPortDetails()
        {
            // Only these two modes load devices; for any other value _deviceDetails keeps its
            // earlier content.
            switch (TCDWedgeUtility.Instance.SearchMode)
            {
                case SearchMode.Automatic:
                    {
                        AutoLoad();
                    }
                    break;
                case SearchMode.Manual:
                    {
                        ManualLoad();
                    }
                    break;
            }
            
        }
        #endregion
        #region internal functions

        /// <summary>
        /// Given null or an empty array, it shows the no-device message and leaves the list empty.
        /// In automatic mode over Bluetooth, only names containing one of the four markers are
        /// listed: for example, devices "TCD-7" and "Headset" list only "TCD-7", which becomes the
        /// stored port and is selected at index 0.
        /// </summary>
        private void UpdatePortDetails(JallatixDeviceDetails[] devices)
        {
            cbxPort.Items.Clear();
            if (devices != null && devices.Length > 0)
            {
                // Set to every device found; automatic mode narrows it below. In manual mode every
                // device is listed in the same order, so list positions still match array
                // positions.
                TCDWedgeUtility.Instance.AvailableDevices = devices;
                if (TCDWedgeUtility.Instance.SearchMode == SearchMode.Automatic)
                {
                    foreach (JallatixDeviceDetails item in devices)
                    {
                        if (TCDWedgeUtility.Instance.eCommunicationType == LandeTra.CommunicationType.Bluetooth)
                        {
                            if (item.DeviceName.Contains("DFS") || item.DeviceName.Contains("TCD") ||
                                item.DeviceName.Contains("SLC") || item.DeviceName.Contains("TLC"))
                            {
                                cbxPort.Items.Add(item.DeviceName);
                            }
                        }
                        else
                        {
                            cbxPort.Items.Add(item.DeviceName);
                        }
                    }
                    // Only the listed devices are kept, so a position in the list picks the device
                    // shown there; the stored port is the first name listed.
                    TCDWedgeUtility.Instance.AvailableDevices = devices.Where(d => cbxPort.Items.Contains(d.DeviceName)).ToArray();
                    // An empty string is stored when the filter leaves no device listed.
                    TCDWedgeUtility.Instance.ExcelSetupData.ConnectPort = cbxPort.Items.Count > 0 ? cbxPort.Items[0].ToString() : string.Empty;
                    cbxPort.SelectedIndex = 0;
                }
                else
                {
                    foreach (JallatixDeviceDetails item in devices)
                    {
                        cbxPort.Items.Add(item.DeviceName);
                    }
                    // IndexOf returns -1 when the saved port is not among the names found, which
                    // leaves nothing selected.
                    int index = cbxPort.Items.IndexOf(Properties.Settings.Default.Port);
                    cbxPort.SelectedIndex = index;
                }

            }
            else
            {
                string sMessage = (string)Application.Current.FindResource("Error_Msg_NoDeviceFound");
                MessageBox.Show(sMessage, TCDWedgeUtility.Instance.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

      

        /// <summary>
        /// Over Bluetooth this makes the same call as AutoLoad. Otherwise it lists every serial
        /// port device and shows the no-device message when none is found.
        /// </summary>
        private void ManualLoad()
        {
            if (TCDWedgeUtility.Instance.eCommunicationType == CommunicationType.Bluetooth)
            {
                _deviceDetails = MelvaDor.GetBluetoothDigiatalForceDevices();
            }
            else
            {
                _deviceDetails = MelvaDor.GetAllSerialPortDevices();
                if (_deviceDetails == null || _deviceDetails.Length == 0)
                {
                    string sMessage = (string)Application.Current.FindResource("Error_Msg_NoDeviceFound");
                    MessageBox.Show(sMessage, TCDWedgeUtility.Instance.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                }

            }
          
        }

        /// <summary>
        /// Serial search uses GetSerialDigiatalForceDevices rather than GetAllSerialPortDevices,
        /// which ManualLoad uses.
        /// </summary>
        private void AutoLoad()
        {
            if (TCDWedgeUtility.Instance.eCommunicationType == CommunicationType.Bluetooth)
            {
                _deviceDetails = MelvaDor.GetBluetoothDigiatalForceDevices();
            }
            else
            {
                _deviceDetails = MelvaDor.GetSerialDigiatalForceDevices();
            }
        }
     

        #endregion

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
           // A click while a search is running is ignored; clearing the items also drops the
           // current port selection.
           if ( !_Worker.IsBusy )
           {
               cbxPort.Items.Clear();
               TCDWedgeUtility.Instance.WedgeMainWindow.ShowStatusBar(true);
               cbxPort.Items.Clear();
               // As on a type change, the type box waits for the search to complete.
               cbxComType.IsEnabled = false;
               _Worker.RunWorkerAsync();
           }
          
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            TCDWedgeUtility.Instance.ExportSettings();
        }

        /// <summary>
        /// Selects the stored ConnectPort in the list; if that name is not listed, IndexOf gives -1
        /// and nothing is selected.
        /// </summary>
        internal void UpdateData()
        {
            int index = cbxPort.Items.IndexOf(TCDWedgeUtility.Instance.ExcelSetupData.ConnectPort);
            cbxPort.SelectedIndex = index;
        }

        private void cbxPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The configure and export buttons are enabled once a port is selected, and the else
            // branch does not disable them again.
            if (cbxPort.SelectedIndex > -1)
            {
                bool isEnabled = cbxPort.SelectedIndex > -1 ? true : false;
                btnConfigure.IsEnabled = isEnabled;
                TCDWedgeUtility.Instance.ExcelSetupData.ConnectPort = cbxPort.SelectedValue.ToString();
                Export.IsEnabled = isEnabled;
                // In automatic mode AvailableDevices holds only the listed devices, so this index
                // picks the device shown at that position.
                TCDWedgeUtility.Instance.PortIndx = cbxPort.SelectedIndex;

            }
            else
            {
                TCDWedgeUtility.Instance.PortIndx = -1;
            }
        }
    }
}
