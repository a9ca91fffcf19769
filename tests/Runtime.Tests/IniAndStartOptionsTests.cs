/*
 * Checks the INI reader and writer and the start options built on it. Each test makes its own
 * files and removes them in a finally block, so nothing is left behind even when an assertion
 * fails. The first two tests call IniFile directly. The third lets DtmStartOptions.Read find
 * dtm.ini and dtm.xml by itself, then checks both the values written and the defaults for keys
 * that are absent.
 */
using System;
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace Runtime.Tests
{
    public class IniAndStartOptionsTests
    {
        [Fact]
        public void IniValuesAreWrittenAndReadBack()
        {
            // A GUID formatted with "N" has no hyphens or braces, so each run gets a fresh file
            // name and a leftover file from an earlier run cannot be picked up.
            string file = Path.Combine(Path.GetTempPath(), "rt_ini_" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                IniFile ini = new IniFile(file);
                Assert.True(ini.WriteIniValue("Settings", "Language", "1031"));
                Assert.True(ini.WriteIniValue("Other", "Language", "2057"));
                // Writing the same key again in the same section must replace the value rather
                // than add a second entry, and must leave the key of the same name in the Other
                // section untouched.
                Assert.True(ini.WriteIniValue("Settings", "Language", "1033"));
                // Reading through a fresh IniFile on the same path shows the value is on disk, not
                // held only by the instance that wrote it.
                Assert.Equal("1033", new IniFile(file).GetIniValue("Settings", "Language"));
                Assert.Equal("2057", ini.GetIniValue("Other", "Language"));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void MissingIniKeyGivesDefaultReturn()
        {
            string file = Path.Combine(Path.GetTempPath(), "rt_ini_" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                File.WriteAllText(file, "[StartOptions]\nEchodata = 0\n");
                IniFile ini = new IniFile(file);
                // DefaultReturn is set to "1" so that it differs from the stored "0"; a missing
                // key and a missing section must both give it back.
                ini.DefaultReturn = "1";
                Assert.Equal("0", ini.GetIniValue("StartOptions", "Echodata"));
                Assert.Equal("1", ini.GetIniValue("StartOptions", "AuditTrail"));
                Assert.Equal("1", ini.GetIniValue("Missing", "Echodata"));
            }
            finally { File.Delete(file); }
        }

        // Read takes dtm.ini and dtm.xml from <common application data>\<vendor>; the installPath is not used.
        [Fact]
        public void StartOptionsAreReadFromDtmIni()
        {
            string vendor = "RuntimeTestsVendor";
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), vendor);
            string records = Path.Combine(Path.GetTempPath(), "rt_records_" + Guid.NewGuid().ToString("N"));
            // The test creates the vendor folder because Read looks for both files there and does
            // not take them from the argument.
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "dtm.ini"),
                    "[StartOptions]\nTrendAutostart = 1\nEchodata = 0\nAutoEchoUpload = 2\nServiceRecordPath = " + records + "\n");
                File.WriteAllText(Path.Combine(dir, "dtm.xml"),
                    "<Settings><DtmUserSettings><SplitterPositionPercent>30</SplitterPositionPercent></DtmUserSettings></Settings>");
                DtmStartOptions options = new DtmStartOptions();
                options.Read("unused", vendor);

                Assert.True(options.TrendAutostart);
                Assert.False(options.Echodata);
                Assert.Equal(2, options.AutoEchoUpload);
                Assert.Equal(records, options.ServiceRecordPath);
                // Read creates the ServiceRecordPath folder when it does not exist, so the finally
                // block has to remove it again.
                Assert.True(Directory.Exists(records));
                Assert.Equal(30, options.UserSettings.SplitterPositionPercent);
                // missing keys: each group's own default
                Assert.True(options.IdentificationArea);
                Assert.False(options.HighResolution);
                Assert.Equal(500, options.MaxFileSizeEchos);
                Assert.Equal(255, options.MaxCommunicationDataLen);
                Assert.Equal(0, options.CyclicParameterRefreshTime);
                Assert.False(options.UseVvoChannelInfo);   // on by default only for ZALVAREN
            }
            finally
            {
                // Deleting recursively also removes dtm.ini and dtm.xml.
                Directory.Delete(dir, true);
                // The records folder may not exist if Read stopped before creating it, and
                // Directory.Delete throws on a missing folder, hence the check.
                if (Directory.Exists(records)) Directory.Delete(records);
            }
        }
    }
}
