namespace TCDWedge
{
    /// <summary>
    /// The About box: the program's name and file version.
    /// </summary>
    public partial class About
    {
        public About()
        {
            InitializeComponent();
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            tblVersion.Text = "Version " + System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location).FileVersion;
        }
    }
}
