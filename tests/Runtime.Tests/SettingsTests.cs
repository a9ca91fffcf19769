/*
 * Round-trips the settings classes that persist to XML files and to the registry. Each test uses a
 * unique temporary path, or a test vendor key under the current user, and removes it in finally.
 * Values are always written through one object and compared through a fresh load, so only what
 * actually reached the file or the registry is checked.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace Runtime.Tests
{
    public class SettingsTests
    {
        // Both classes keep their own element under one Settings root; saving one keeps the other.
        [Fact]
        public void UserAndLanguageSettingsShareOneFile()
        {
            // The file lies in a subfolder that does not exist yet, so loading must cope with a
            // missing file and saving must create the folder; 50 is the value given when nothing
            // is stored.
            string file = Path.Combine(Path.GetTempPath(), "rt_settings_" + Guid.NewGuid().ToString("N"), "dtm.xml");
            try
            {
                DtmUserSettings user = DtmUserSettings.LoadSettings(file);
                Assert.Equal(50, user.SplitterPositionPercent);
                user.SplitterPositionPercent = 35;
                // SaveSettings takes no path, so it writes to the path given to LoadSettings.
                user.SaveSettings();
                LanguageSettings lang = new LanguageSettings(file);
                lang.LanguageId = "de-DE";
                lang.SaveSettings();

                Assert.Equal("de-DE", LanguageSettings.LoadSettings(file).LanguageId);
                DtmUserSettings back = DtmUserSettings.LoadSettings(file);
                Assert.Equal(35, back.SplitterPositionPercent);
                Assert.Equal(file, back.FilePath);
                // FilePath comes back as the load path but is not written into the XML.
                Assert.DoesNotContain("FilePath", File.ReadAllText(file));
            }
            finally { Directory.Delete(Path.GetDirectoryName(file), true); }
        }

        [Fact]
        public void ViewSettingsKeepNamedAndArgbColors()
        {
            string file = Path.Combine(Path.GetTempPath(), "rt_view_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                ViewSettings view = new ViewSettings();
                view.ShowAddInfo = false;
                view.TreeColor = Color.Red;
                // An alpha of 128 has no named colour, so this value goes through the ARGB form,
                // while Color.Red must come back as the named colour, because Color equality also
                // compares the name.
                view.MeasValueBoxColor = Color.FromArgb(128, 1, 2, 3);
                view.SaveSettings(file);

                ViewSettings back = ViewSettings.LoadFromFile(file);
                Assert.False(back.ShowAddInfo);
                Assert.Equal(Color.Red, back.TreeColor);
                // Compared through ToArgb because a colour rebuilt from ARGB values need not be
                // equal as a Color even with the same channels.
                Assert.Equal(Color.FromArgb(128, 1, 2, 3).ToArgb(), back.MeasValueBoxColor.ToArgb());
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void MissingViewSettingsFileGivesDefaults()
        {
            // A path that does not exist gives the default values instead of throwing.
            ViewSettings view = ViewSettings.LoadFromFile(Path.Combine(Path.GetTempPath(), "rt_missing_" + Guid.NewGuid().ToString("N") + ".xml"));
            Assert.True(view.ShowAddInfo);
            Assert.Equal(Color.White, view.TreeColor);
        }

        // Elements missing from xml\DtmVersionInfo.xml keep their placeholders.
        [Fact]
        public void VersionInfoIsReadFromXml()
        {
            string file = Path.Combine(Path.GetTempPath(), "rt_version_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                File.WriteAllText(file, "<?xml version=\"1.0\"?><DtmVersionInfo><DtmVersion>1.2.3</DtmVersion></DtmVersionInfo>");
                DtmVersionInfo info = DtmVersionInfo.Deserialize(file);
                Assert.Equal("1.2.3", info.DtmVersion);
                Assert.Equal("?", info.DtmCollection);
                Assert.Equal("2000-01-01", info.DtmDate);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void RegistryUserValueIsWrittenAndReadBack()
        {
            DtmRegistry reg = new DtmRegistry("RuntimeTestsVendor");
            // The vendor name becomes a subkey under Software in the current user hive; finally
            // deletes it, and false stops the delete from throwing when the key was never created.
            try
            {
                Assert.True(reg.WriteRegValueUser(DtmRegistry.RegPath.VEGADTM2, DtmRegistry.RegValuesUser.language, "1031"));
                Assert.Equal("1031", reg.ReadRegValueUser(DtmRegistry.RegPath.VEGADTM2, DtmRegistry.RegValuesUser.language, "0"));
                // DebugMode was never written, so the given default "0" is returned.
                Assert.Equal("0", reg.ReadRegValueUser(DtmRegistry.RegPath.VEGADTM2, DtmRegistry.RegValuesUser.DebugMode, "0"));
            }
            finally { Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\RuntimeTestsVendor", false); }
        }
    }
}
