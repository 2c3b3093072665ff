/*
 * Dialog for editing the device's connection settings. It fills its combo boxes with fixed
 * baud-rate and data-size strings and with the names of the StopBits, Parity and Handshake enums,
 * then selects the values currently held on MelvaDor. TCDWedgeUtility.Instance.eCommunicationType
 * decides which group is editable: Bluetooth enables only the pairing code, and any other type
 * enables only the serial group. Apply writes the values back to MelvaDor and to the saved
 * application settings, then closes; Cancel closes without writing.
 */
namespace TCDWedge
{
    using LandeTra;
    using System;
    using System.IO.Ports;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for PortSettings.xaml
    /// </summary>
    public partial class PortSettings : Window
    {
        public PortSettings()
        {
            InitializeComponent();
            // The lists must be filled before LoadSettings, because LoadSettings selects items by
            // matching strings against them.
            InitializePortSettings();
            LoadSettings();
        }

        private void InitializePortSettings()
        {
            String[] bauds = { "600", "1200", "2400", "4800", "9600", "14400", "19200", "38400", "56000", "57600", "115200" };
            for (int i = 0; i < bauds.Length; i++)
            {
                cbxBaud.Items.Add(bauds[i]);
            }

            String[] databits = { "7", "8" };
            for (int i = 0; i < databits.Length; i++)
            {
                cbxDatasize.Items.Add(databits[i]);
            }

            // Enum names such as One or None are the same strings that the enum values' ToString
            // returns, so LoadSettings can select them and UpdateDeviceSettings can turn them back
            // into values with Enum.Parse.
            String[] names = Enum.GetNames(typeof(StopBits));
            for (int i = 0; i < names.Length; i++)
            {
                cbxStopBits.Items.Add(names[i]);
            }

            names = Enum.GetNames(typeof(Parity));
            for (int i = 0; i < names.Length; i++)
            {
                cbxParity.Items.Add(names[i]);
            }

            names = Enum.GetNames(typeof(Handshake));
            for (int i = 0; i < names.Length; i++)
            {
                cbxHandshake.Items.Add(names[i]);
            }
        }

        private void LoadSettings()
        {
            // Only the group that matches the current communication type is filled and left
            // enabled; the other group box is disabled.
            if (TCDWedgeUtility.Instance.eCommunicationType == CommunicationType.Bluetooth)
            {
                tbxPairCode.Text = MelvaDor.BluetoothPairingCode;
                gbxSP.IsEnabled = false;
            }
            else
            {
                cbxBaud.SelectedItem = MelvaDor.SerialPortBaudRate.ToString();
                cbxDatasize.SelectedItem = MelvaDor.SerialPortDataBits.ToString();
                cbxHandshake.SelectedItem = MelvaDor.SerialPortHandshake.ToString();
                cbxParity.SelectedItem = MelvaDor.SerialPortParity.ToString();
                cbxStopBits.SelectedItem = MelvaDor.SerialPortStopBits.ToString();
                gbxBT.IsEnabled = false;
            }
        }

        public CommunicationType CTCommunicationType { get; internal set; }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            UpdateDeviceSettings();
        }

        private void UpdateDeviceSettings()
        {
            if (TCDWedgeUtility.Instance.eCommunicationType != CommunicationType.Bluetooth)
            {
                // Every serial box needs a selection here, since SelectedItem.ToString() is called
                // on each one.
                MelvaDor.SerialPortBaudRate = Convert.ToInt32(cbxBaud.SelectedItem.ToString());
                MelvaDor.SerialPortDataBits = Convert.ToInt32(cbxDatasize.SelectedItem.ToString());
                MelvaDor.SerialPortHandshake = (Handshake)Enum.Parse(typeof(Handshake), cbxHandshake.SelectedItem.ToString());
                MelvaDor.SerialPortParity = (Parity)Enum.Parse(typeof(Parity), cbxParity.SelectedItem.ToString());
                MelvaDor.SerialPortStopBits = (StopBits)Enum.Parse(typeof(StopBits), cbxStopBits.SelectedItem.ToString());
                // Saved in the order baud, data bits, stop bits, handshake, parity, for example
                // 9600,8,One,None,None.
                Properties.Settings.Default.ComSettings = cbxBaud.SelectedItem.ToString() + "," + cbxDatasize.SelectedItem.ToString() 
                    + "," + cbxStopBits.SelectedItem.ToString() + "," + cbxHandshake.SelectedItem.ToString() + "," + cbxParity.SelectedItem.ToString();
                Properties.Settings.Default.Save();
            }
            else
            {
                MelvaDor.BluetoothPairingCode = tbxPairCode.Text;
                // The pairing code goes both to MelvaDor for the running session and to the saved
                // AccessCode setting.
                Properties.Settings.Default.AccessCode = tbxPairCode.Text;
                Properties.Settings.Default.Save();
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without UpdateDeviceSettings leaves MelvaDor and the saved settings
            // unchanged.
            this.Close();
        }
    }
}
