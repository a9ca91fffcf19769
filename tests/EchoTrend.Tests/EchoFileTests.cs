/*
 * Tests that EchoFileV2 writes echo files, reads them back and keeps them consistent. A file is
 * created, given shots with AddShot, closed, and then opened again through a second EchoFileV2 on
 * the same folder and name. Other tests cover sensor info deserialisation, appending after Close,
 * SaveAs at a chosen curve, a header written with a temp copy, and refusing a newer file version.
 * Each test works in its own temporary folder, which the finally block deletes even when an assert
 * fails.
 */
using System;
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace EchoTrend.Tests
{
    public class EchoFileTests
    {
        static string newFolder()
        {
            // A GUID in the folder name gives each test its own folder, so no test sees another
            // test's files.
            string dir = Path.Combine(Path.GetTempPath(), "echotrend_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static EchoFileV2 echoFile(string dir)
        {
            EchoFileV2 file = new EchoFileV2();
            file.Filepath = dir;
            // The name has no extension, and the version test writes "echo" plus EchoCurveP2Ext
            // for this name, so Open adds that extension itself.
            file.Filename = "echo";
            return file;
        }

        // Creates an echo file with the data that set gives and reads it back.
        static EchoFileV2 createdAndReadBack(Action<EchoFileV2> set)
        {
            string dir = newFolder();
            try
            {
                EchoFileV2 file = echoFile(dir);
                // Version and the serial number are set before set runs, so set can override them
                // before Create writes the header.
                file.Version = EchoFileBase.CurrentFileVersionP2;
                file.SensorInfo.SerialNumber = "12345678";
                set(file);
                Assert.True(file.Create());
                file.Close();

                EchoFileV2 read = echoFile(dir);
                Assert.True(read.Open());
                // The read file is closed before it is returned, and the callers still read its
                // SensorInfo and FileInfo, so those stay filled after Close.
                read.Close();
                return read;
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void EchoShotsWrittenToEchoFileAreReadBack()
        {
            string dir = newFolder();
            try
            {
                EchoFileV2 file = echoFile(dir);
                file.Version = EchoFileBase.CurrentFileVersionP2;
                file.SensorInfo.SerialNumber = "12345678";
                file.SensorInfo.Min_abgleich = "0.5";
                file.SensorInfo.Max_abgleich = "10";
                file.FileInfo.Comment = "filling";
                Assert.True(file.Create());
                for (int i = 0; i < 2; i++)
                {
                    EchoKurveData curve = new EchoKurveData(EchoKurveData.CurveTypes.echokurve);
                    // The middle point depends on i, so shot 1 has the curve {1, 3, 3} and
                    // distance 3.25 + 1 = 4.25, which the asserts below check.
                    curve.CurveData = new short[] { 1, (short)(2 + i), 3 };
                    EchoShot shot = new EchoShot();
                    shot.DateValue = 45000 + i;
                    shot.Items[(int)EchoShot.EchoShotItems.Echokurve] = new EchoShotItem(EchoShot.EchoShotItems.Echokurve) { Data = curve };
                    shot.Items[(int)EchoShot.EchoShotItems.Distanz] = new EchoShotItem(EchoShot.EchoShotItems.Distanz) { Data = 3.25 + i };
                    Assert.True(file.AddShot(shot));
                }
                file.Close();

                EchoFileV2 read = echoFile(dir);
                Assert.True(read.Open());
                // Length counts the shots in the file, not bytes.
                Assert.Equal(2, read.Length);
                Assert.Equal("12345678", read.SensorInfo.SerialNumber);
                Assert.Equal("filling", read.FileInfo.Comment);
                EchoShot back = read.GetEchoShotFromIndex(1);
                read.Close();
                Assert.Equal(45001, back.DateValue);
                Assert.Equal(new short[] { 1, 3, 3 }, ((EchoKurveData)back.GetItemData((int)EchoShot.EchoShotItems.Echokurve)).CurveData);
                Assert.Equal(4.25, (double)back.GetItemData((int)EchoShot.EchoShotItems.Distanz));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void EchoFileWithoutCalibrationIsReadBack()
        {
            EchoFileV2 read = createdAndReadBack(f => f.SensorInfo.DtmVersion = "1.2.3");
            // A calibration value that was never set reads back as an empty string, not null.
            Assert.Equal("", read.SensorInfo.Min_abgleich);
            Assert.Equal("1.2.3", read.SensorInfo.DtmVersion);
        }

        [Fact]
        public void EchoFileWithDeviceVersionButNoDtmVersionIsReadBack()
        {
            EchoFileV2 read = createdAndReadBack(f => { f.SensorInfo.DeviceVersion = "1.2.3"; f.FileInfo.Comment = "filling"; });
            Assert.Equal("1.2.3", read.SensorInfo.DeviceVersion);
            Assert.Equal("filling", read.FileInfo.Comment);
        }

        [Fact]
        public void SensorInfoOfVersion4WithoutOffsetIsReadToItsEnd()
        {
            string dir = newFolder();
            try
            {
                string path = Path.Combine(dir, "sensor");
                // BinaryWriter writes each string with a length prefix, which is the layout
                // DeSerialize reads for version 4.
                using (BinaryWriter w = new BinaryWriter(File.Create(path)))
                    foreach (string s in new[] { "tag", "123", "name", "10061", "1", "0", "10", "-20", "1", "2", "1.2.3", "4.5.6" })
                        w.Write(s);
                EchoSensorInfo info = new EchoSensorInfo();
                info.Version = 4;
                using (FileStream stm = File.OpenRead(path))
                {
                    Assert.True(info.DeSerialize(stm));
                    // The stream ends exactly at its length, so all twelve strings are read and
                    // none is left behind.
                    Assert.Equal(stm.Length, stm.Position);
                }
                // The seventh string is read as Max_abgleich, and the eleventh and twelfth as
                // DtmVersion and DeviceVersion.
                Assert.Equal("10", info.Max_abgleich);
                Assert.Equal("1.2.3", info.DtmVersion);
                Assert.Equal("4.5.6", info.DeviceVersion);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void ShotAddedAfterCloseIsAppendedToTheEchoFile()
        {
            string dir = newFolder();
            try
            {
                EchoFileV2 file = echoFile(dir);
                file.Version = EchoFileBase.CurrentFileVersionP2;
                Assert.True(file.Create());
                for (int i = 0; i < 2; i++)
                {
                    EchoShot shot = new EchoShot();
                    shot.DateValue = 45000 + i;
                    shot.Items[(int)EchoShot.EchoShotItems.Distanz] = new EchoShotItem(EchoShot.EchoShotItems.Distanz) { Data = 3.25 + i };
                    Assert.True(file.AddShot(shot));
                    // Close runs after each shot, so the second AddShot goes to a closed file and
                    // must append to it rather than overwrite it.
                    file.Close();
                }

                EchoFileV2 read = echoFile(dir);
                Assert.True(read.Open());
                Assert.Equal(2, read.Length);
                EchoShot back = read.GetEchoShotFromIndex(1);
                read.Close();
                Assert.Equal(45001, back.DateValue);
                Assert.Equal(4.25, (double)back.GetItemData((int)EchoShot.EchoShotItems.Distanz));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void EchoFileSavedAtItsLastCurveKeepsThatCurve()
        {
            string dir = newFolder();
            try
            {
                EchoFileV2 file = echoFile(dir);
                file.Version = EchoFileBase.CurrentFileVersionP2;
                Assert.True(file.Create());
                for (int i = 0; i < 2; i++)
                    Assert.True(file.AddShot(new EchoShot { DateValue = 45000 + i }));
                file.Close();
                Assert.True(file.Open());
                // CurrentIndex picks the curve for SaveAs, and the asserts check that saving
                // leaves the index and its data on the second shot.
                file.CurrentIndex = 1;
                Assert.True(file.SaveAs(Path.Combine(dir, "copy" + EchoFileBase.EchoCurveP2Ext)));
                Assert.Equal(1, file.CurrentIndex);
                Assert.Equal(45001, file.CurrentData.DateValue);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void HeaderWrittenWithTempCopyKeepsTheTempCurvesAndReportsAFailedWrite()
        {
            string dir = newFolder();
            try
            {
                // the named file holds one curve, its temp copy two
                foreach (string name in new[] { "echo", "temp" })
                {
                    EchoFileV2 f = echoFile(dir);
                    f.Filename = name;
                    f.Version = EchoFileBase.CurrentFileVersionP2;
                    Assert.True(f.Create());
                    // The named file gets one shot (45000) and the temp copy two (45000 and
                    // 45001).
                    for (int i = 0; i < (name == "echo" ? 1 : 2); i++)
                        Assert.True(f.AddShot(new EchoShot { DateValue = 45000 + i }));
                    f.Close();
                }
                EchoFileV2 file = echoFile(dir);
                file.FilepathTemp = dir;
                file.FilenameTemp = "temp";
                // Opening through the named file with temp settings and then writing the header
                // gives Length 2, so the header takes the temp copy's curves.
                Assert.True(file.Open());
                Assert.True(file.WriteFileHeader());
                Assert.Equal(2, file.Length);
                // After the third shot, reopening gives 3 curves, and the second one is still the
                // temp copy's 45001.
                Assert.True(file.AddShot(new EchoShot { DateValue = 45002 }));
                file.Close();
                Assert.True(file.Open());
                Assert.Equal(3, file.Length);
                Assert.Equal(45001, file.GetEchoShotFromIndex(1).DateValue);
                file.Close();

                file.Filename = "missing";
                // WriteFileHeader reports a failed write by returning false.
                Assert.False(file.WriteFileHeader());
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void EchoFileOfNewerVersionIsRefused()
        {
            string dir = newFolder();
            try
            {
                using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(dir, "echo" + EchoFileBase.EchoCurveP2Ext))))
                {
                    // The file starts with a version one above the current one as a short,
                    // followed by a zero int.
                    w.Write((short)(EchoFileBase.CurrentFileVersionP2 + 1));
                    w.Write(0);
                }
                EchoFileV2 file = echoFile(dir);
                Assert.False(file.Open());
                // LastError names the file that was refused.
                Assert.Contains("echo", file.LastError);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
