/*
 * Splash window that binds to itself to show the file version and a fixed part number, and closes
 * itself when its key-frame animation completes.
 */
namespace TCDWedge
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow
    {
        /// <summary>
        /// Returns the file version of the currently running program
        /// </summary>
        public string Version
        {
            get
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                // The file version resource of the assembly's file on disk is read, not the
                // assembly version.
                System.Diagnostics.FileVersionInfo fileinfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
                return "Version " + fileinfo.FileVersion;
            }
        }
        public string PartNumber
        {
            get
            {
                return "Part No E91-135";
            }
        }
        public SplashWindow()
        {
            this.InitializeComponent();
            // Binding to itself lets the XAML read Version and PartNumber.
            this.DataContext = this;
        }

        private void SWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void DoubleAnimationUsingKeyFrames_Completed(object sender, System.EventArgs e)
        {
            // Setting DialogResult to true closes a window that was shown with ShowDialog.
            this.DialogResult = true;
        }
    }
}
