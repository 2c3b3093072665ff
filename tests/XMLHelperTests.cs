/*
 * Checks XMLHelper's settings export and import. A dictionary holding every key DF2 Wedge writes,
 * including the grouped communication and output keys, must come back unchanged and flat. A
 * truncated file must yield an empty dictionary rather than a partial one.
 */
using System.Collections.Generic;
using System.IO;
using TCDWedge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DF2 Wedge's settings export and import (Settings > Export / Import).
    /// </summary>
    public class XMLHelperTests
    {
        [Fact]
        public void ExportedSettingsComeBackAsOneFlatDictionary()
        {
            // The temp file is both the export target and the SettingsFileName value, so a path
            // string also has to survive the round trip.
            string path = Path.GetTempFileName();
            // The keys TCDWedgeUtility.ExportSettings writes, the groups' keys among them.
            var settings = new Dictionary<string, string>
            {
                { "SettingsFileName", path }, { "Language", "de-DE" }, { "ComType", "USBOrCom" },
                { "ComMode", "Manual" }, { "BluetoothPairCode", "2468" }, { "Baud", "19200" },
                { "Parity", "Even" }, { "DataBits", "7" }, { "StopBits", "One" }, { "Handshake", "None" },
                { "Port", "/dev/ttyUSB3" }, { "User_Dir", "/data" }, { "StartRow", "C5" },
                { "FollowOutput", "True" }, { "Format", "Natural" }, { "UseTimeStamp", "False" },
                { "CloseOutputFile", "True" }, { "ProgramUsed", "Excel" }, { "TableName", "Force" },
                { "OutputFile", "/data/out.xlsx" }, { "ProductVersion", "1.0.0.0" }
            };
            // Export and import use the same path, and the file is deleted before asserting, so a
            // failure leaves nothing behind.
            XMLHelper.ExportSettings(path, settings);

            Dictionary<string, string> read;
            XMLHelper.ImportSettings(path, out read);
            File.Delete(path);

            // Keys written inside groups such as the communication settings must come back at the
            // top level next to Language.
            Assert.Equal(settings, read);
        }

        [Fact]
        public void DamagedFileGivesNoSettings()
        {
            string path = Path.GetTempFileName();
            // The document stops inside an unclosed Baud element, so it is not well-formed even
            // though Language was complete.
            File.WriteAllText(path, "<TCDWedgeSettings><Language>en-US</Language><CommSettings><Baud>9600");

            Dictionary<string, string> read;
            XMLHelper.ImportSettings(path, out read);
            File.Delete(path);

            // The Language value read before the break is not kept; a damaged file gives no
            // settings at all.
            Assert.Empty(read);
        }
    }
}
