/*
 * Menu bar control that builds a language menu from the subfolders of Languages and switches and
 * stores the chosen language. It also connects and disconnects the device and opens import,
 * export, help, about and exit. Each language item's Tag holds its culture name. The Tag of
 * miConnect holds "Connect" or "Disconnect" and decides what its next click does, whatever the
 * header shows. Language choices are written to Settings.Default here; MainWindow saves them to
 * disk on exit and calls LoadConfigData to reapply them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;
using TCDWedge.Properties;
using System.Diagnostics;
using System.Globalization;

namespace TCDWedge
{
    public partial class TCDWedgeMenuBar : UserControl
    {
        #region CTOR
        public TCDWedgeMenuBar()
        {
            InitializeComponent();
            // LoadLanguages must run before LoadConfigData, because LoadConfigData looks through
            // the items LoadLanguages creates.
            InitData();


        }
        #endregion

        #region PRIVATE
        private void InitData()
        {
        
            LoadLanguages();
            LoadConfigData();

        }
        #endregion

        #region Init Menus
        /// <summary>
        /// Checks the item whose Tag equals the saved language and unchecks the rest. It then
        /// switches the application to that language even if no item matched.
        /// </summary>
        public void LoadConfigData()
        {
           string strLanguage =  TCDWedge.Properties.Settings.Default.Language;
                      
            foreach (MenuItem item in miLang.Items)
            {
                
                if (item.Tag.ToString().Equals(strLanguage))
                {

                    item.IsChecked = true;                    
                }
                else
                {

                    item.IsChecked =false;                    
                }
            }
            
            App.Instance.SwitchLanguage(strLanguage);
        }


        #endregion 

        #region DATASAVE FullCheck, Export, import
        /// <summary>
        /// Only the clicked item stays checked. Settings.Default.Language is updated through
        /// SaveConfigData, but it is written to disk only later.
        /// </summary>
        private void LanguageChange(object sender, RoutedEventArgs e)
        {

            foreach (MenuItem item in miLang.Items)
            {

                item.IsChecked = false;
                
                
            }

            MenuItem m = (sender as MenuItem);
            m.IsChecked = true;
            App.Instance.SwitchLanguage(m.Tag.ToString());

            // Headers come from resources, so after a switch the connect item's header is looked
            // up again in the new language; its Tag, which holds the state, does not change.
            if (miConnect.Tag.ToString().Equals("Connect"))
            {
                miConnect.Header = (string)Application.Current.FindResource("Menu_Connect");
            }
            else
            {
                miConnect.Header = (string)Application.Current.FindResource("ComWindow_Disconnect");
            }

            SaveConfigData();
        }

        private void MenuItem_Import(object sender, RoutedEventArgs e)
        {
            TCDWedgeUtility.Instance.ImportSettings();
        }

        private void MenuItem_Export(object sender, RoutedEventArgs e)
        {
            TCDWedgeUtility.Instance.ExportSettings();

        }

        /// <summary>
        /// Copies the checked item's Tag into Settings.Default.Language. If several items are
        /// checked the last one wins, and if none is checked the value is left unchanged.
        /// </summary>
        public void SaveConfigData()
        {

            foreach (MenuItem item in miLang.Items)
            {

                if (item.IsChecked == true)
                {
                    TCDWedge.Properties.Settings.Default.Language = item.Tag.ToString();                    
                }

            }

        }
        public void LoadLanguages()
        {
           
            // Each subfolder named after a culture becomes a language item. Names that
            // GetCultureInfo rejects throw and are skipped by the catch.
            string[] Dirs = Directory.GetDirectories(App.Directory + "\\Languages");
            DirectoryInfo info;
            foreach (var dir in Dirs)
            {
                info = new DirectoryInfo(dir);

                try
                {
                    CultureInfo ci = CultureInfo.GetCultureInfo(info.Name);
                    MenuItem m = new MenuItem();
                    m.Tag = info.Name;
                    // The header is the parent culture's native name, so a folder named de-DE is
                    // listed as Deutsch.
                    m.Header = ci.Parent.NativeName;
                    miLang.Items.Add(m);

                    m.Click += new RoutedEventHandler(LanguageChange);
                }
                catch
                {

                }
            }

            

        }

        #endregion

        #region About Us
        private void AboutUs(object sender, RoutedEventArgs e)
        {
            About w = new About();
            w.ShowDialog();
        }
        #endregion

        /// <summary>
        /// In the Connect state, the Tag and header switch to Disconnect before connecting, and a
        /// failed connect or any exception calls DisconnectDevice to switch them back. In the
        /// Disconnect state, the device is disconnected and a status line, a time line and a
        /// separator are traced.
        /// </summary>
        private void MenuItem_Connect_Click(object sender, RoutedEventArgs e)
        {
            string sConnect = (string)Application.Current.FindResource("Menu_Connect");
           
            if (miConnect.Tag.ToString().Equals("Connect"))
            {
                try
                {
                    // With a negative PortIndx no connect is tried; the error is shown and the
                    // settings panel is opened.
                    if (TCDWedgeUtility.Instance.PortIndx > -1)
                    {
                        miConnect.Tag = "Disconnect";
                        miConnect.Header = (string)Application.Current.FindResource("ComWindow_Disconnect");
                        TCDWedgeUtility.Instance.SetCurrentDevice(TCDWedgeUtility.Instance.PortIndx);
                        if (TCDWedgeUtility.Instance.ConnectDevice() == false)
                        {
                            string msg = (string)Application.Current.FindResource("Error_Msg_Connectivity");

                            MessageBox.Show(msg);
                            DisconnectDevice();
                            
                        }
                        else
                        {
                            TCDWedgeUtility.Instance.WedgeMainWindow.ExpSettings.IsExpanded = false;
                        }
                    }
                    else
                    {
                        string msg = (string)Application.Current.FindResource("Error_Msg_Connectivity");

                        MessageBox.Show(msg);
                        TCDWedgeUtility.Instance.WedgeMainWindow.ExpSettings.IsExpanded = true;
                    }
                }
                catch (Exception ex)
                {

                    // Any exception from the connect path is shown, and the link and the menu go
                    // back to the Connect state, as after a failed connect.
                    string msg = (string)Application.Current.FindResource("Error_Msg_Connectivity");
                    MessageBox.Show(msg + Environment.NewLine + ex.Message);
                    DisconnectDevice();
                }

            }
            else
            {
                DisconnectDevice();                
                string header = (string)Application.Current.FindResource("Info_StatusHeader");
                string msg1 = (string)Application.Current.FindResource("Info_DisConnectStatusMsg");
                TCDWedgeUtility.Instance.WedgeMainWindow.TraceData(ReceivedDataType.NormalData, header + " " + msg1 + Environment.NewLine);

                string msg2 = (string)Application.Current.FindResource("Info_Time");
                TCDWedgeUtility.Instance.WedgeMainWindow.TraceData(ReceivedDataType.NormalData, 
                    msg2 + " : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt" + Environment.NewLine));
                TCDWedgeUtility.Instance.WedgeMainWindow.TraceData(ReceivedDataType.NormalData,
                    "------------------------------------" + Environment.NewLine);
            }
        }

        /// <summary>
        /// Both branches of the connect click use this, so the device and the menu state return to
        /// Connect together.
        /// </summary>
        private void DisconnectDevice()
        {
            TCDWedgeUtility.Instance.DisconnectDevice();
            miConnect.Tag = "Connect";
            miConnect.Header = (string)Application.Current.FindResource("Menu_Connect");
        }

        private void MenuItem_Exit(object sender, RoutedEventArgs e)
        {
            // Exit goes through CloseApplication, which asks for confirmation first.
            TCDWedgeUtility.Instance.WedgeMainWindow.CloseApplication();
        }

        private void UserManual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strLanguageCode = TCDWedge.Properties.Settings.Default.Language;

                string helpPath = App.Directory + "\\Help\\" + strLanguageCode;
                string[] files = Directory.GetFiles(helpPath);


                // A missing or empty help folder makes this throw, and the catch ignores it, so
                // nothing opens.
                Process.Start(files[0]);

            }
            catch
            {

            }
        }
        

     
       
    }
}
