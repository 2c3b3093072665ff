/*
 * Stores the program's user-scoped settings through ApplicationSettingsBase. Each property reads
 * and writes its value under its own name through the base indexer. When no saved value exists,
 * the DefaultSettingValue text is converted to the property's type. One synchronized instance,
 * Default, is shared by the whole program.
 */
using System.Configuration;

namespace TCDWedge.Properties
{
    /// <summary>
    /// The user's settings, saved between runs; the defaults are those the program starts with.
    /// ComSettings is "baud,databits,stopbits,handshake,parity", as PortSettings writes it.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a SettingsBase that serializes access from several threads, hence
        /// the cast back to Settings.
        /// </summary>
        static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("en-US")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// This is text, not the enum: the default is the name of SearchMode.Automatic.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Automatic")]
        public string ComMode
        {
            get { return (string)this["ComMode"]; }
            set { this["ComMode"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("USBOrCom")]
        public string ComType
        {
            get { return (string)this["ComType"]; }
            set { this["ComType"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Port
        {
            get { return (string)this["Port"]; }
            set { this["Port"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ExcelFile
        {
            get { return (string)this["ExcelFile"]; }
            set { this["ExcelFile"] = value; }
        }

        /// <summary>
        /// For bool settings, the default text True or False is parsed to the bool on first read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool NeedClose
        {
            get { return (bool)this["NeedClose"]; }
            set { this["NeedClose"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NeedTimeStamp
        {
            get { return (bool)this["NeedTimeStamp"]; }
            set { this["NeedTimeStamp"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool NeedScrolling
        {
            get { return (bool)this["NeedScrolling"]; }
            set { this["NeedScrolling"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Sheet1")]
        public string Sheet
        {
            get { return (string)this["Sheet"]; }
            set { this["Sheet"] = value; }
        }

        /// <summary>
        /// An Excel cell address such as A1, the sheet's top-left cell.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("A1")]
        public string StartCell
        {
            get { return (string)this["StartCell"]; }
            set { this["StartCell"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastUsedDir
        {
            get { return (string)this["LastUsedDir"]; }
            set { this["LastUsedDir"] = value; }
        }

        /// <summary>
        /// Empty, the default, means no configuration file has been recorded.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LastConfigFile
        {
            get { return (string)this["LastConfigFile"]; }
            set { this["LastConfigFile"] = value; }
        }

        /// <summary>
        /// Kept as text, so a code with leading zeros keeps them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1111")]
        public string AccessCode
        {
            get { return (string)this["AccessCode"]; }
            set { this["AccessCode"] = value; }
        }

        /// <summary>
        /// Read by position: with the default, this is 9600 baud, 8 data bits, One stop bit, no
        /// handshake and no parity.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("9600,8,One,None,None")]
        public string ComSettings
        {
            get { return (string)this["ComSettings"]; }
            set { this["ComSettings"] = value; }
        }
    }
}
