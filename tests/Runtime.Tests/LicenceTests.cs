/*
 * Tests the licence key checks and the round trip of a stored key. The second test writes into the
 * shared common application data folder. It therefore saves any existing key file first and
 * restores it afterwards, and it deletes the folder only if the test created it.
 */
using System;
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace Runtime.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void KeyWithWrongChecksumIsRefused()
        {
            // A key of five groups whose last group is not the expected checksum is refused by the
            // plain check, and the per-device check gives none.
            Assert.False(Licence.CheckLicenceKey("1234-5678-9ABC-DEF0-0000"));
            Assert.Equal(Licence.eLicence.none, Licence.CheckLicenceKeyForDevice("1234-5678-9ABC-DEF0-0000", Licence.eLicence.cal));
            // A key of only four groups is refused as well.
            Assert.False(Licence.CheckLicenceKey("1234-5678-9ABC-DEF0"));
            // nor does a public checksum (CRC-16/CCITT of the four groups) make a key
            Assert.False(Licence.CheckLicenceKey("1234-5678-9ABC-DEF0-4358"));
        }

        // The stored key is read back, but CheckLicence still refuses it; other vendors are not checked.
        [Fact]
        public void StoredKeyWithWrongChecksumLeavesDtmUnlicensed()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZALVAREN");
            string file = Path.Combine(dir, "ZALVARENDtmLiKe");
            bool hadDir = Directory.Exists(dir);
            string backup = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(dir);
            try
            {
                // Any existing key is removed first so that ReadFirstLicence returns the one
                // written here.
                if (backup != null) File.Delete(file);
                Assert.True(Licence.WriteLicence("1234-5678-9ABC-DEF0-0000", "ZALVAREN"));
                Assert.Equal("1234-5678-9ABC-DEF0-0000", Licence.ReadFirstLicence("ZALVAREN"));
                Assert.Equal(0, Licence.CheckLicence("ZALVAREN"));
                Assert.Equal(1, Licence.CheckLicence("OTHER"));
            }
            finally
            {
                if (backup != null) File.WriteAllText(file, backup);
                else File.Delete(file);
                if (!hadDir) Directory.Delete(dir, true);
            }
        }
    }
}
