using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace TCDWedge
{
    /// <summary>
    /// Starts the main window and holds the strings of the chosen language.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Instance = this;
        }

        public static App Instance { get; private set; }

        /// <summary>
        /// The program's folder, without a trailing separator; Languages and Help lie under it.
        /// </summary>
        public static string Directory
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }

        /// <summary>
        /// Replaces the application's strings with those of Languages/&lt;culture&gt;/Strings.xaml.
        /// </summary>
        public void SwitchLanguage(string culture)
        {
            ResourceDictionary strings = new ResourceDictionary();
            strings.Source = new Uri(Path.Combine(Directory, "Languages", culture, "Strings.xaml"));
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(strings);
        }
    }
}
