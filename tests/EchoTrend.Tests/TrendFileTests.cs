using System;
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace EchoTrend.Tests
{
    public class TrendFileTests
    {
        static readonly DateTime t0 = new DateTime(2024, 5, 1, 12, 0, 0);

        static string newFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "echotrend_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static DtmTrendV1 newRecording(bool withVisibility)
        {
            DtmTrendV1 file = new DtmTrendV1();
            file.NewFile();
            TrendData td;
            file.GetValue(out td);
            DtmTrendData data = (DtmTrendData)td;
            data.trendSensorInfo.SerialNumber = "12345678";
            data.MenuEntry.alIsParent.Add(false);
            data.MenuEntry.alParentPosition.Add(-1);
            data.MenuEntry.alText.Add("");
            data.MenuEntry.alMstNr.Add("1");
            data.MenuEntry.alTypeNr.Add("1");
            data.MenuEntry.alTextId.Add("2003");
            data.MenuEntry.alValueId.Add("1");
            data.MenuEntry.alStatusId.Add("2");
            data.MenuEntry.alIndexOfCol.Add(0);
            if (withVisibility) data.MenuEntry.alUserVisibility.Add(true);
            data.ColEntry.alId.Add("1");
            data.ColEntry.alColType.Add("value");
            data.ColEntry.alVisibleUnit.Add("45");
            data.ColEntry.alStorageUnit.Add("45");
            data.ColEntry.alUnitString.Add("m");
            data.ColEntry.alFormatDzp.Add("2");
            data.ColEntry.alScaleMin.Add("0");
            data.ColEntry.alScaleMax.Add("10");
            data.alValueName.Add("2003");
            return file;
        }

        [Fact]
        public void DtmTrendWrittenIsReadBack()
        {
            string dir = newFolder();
            try
            {
                DtmTrendV1 file = newRecording(true);
                TrendData td;
                file.GetValue(out td);
                DtmTrendData data = (DtmTrendData)td;
                data.AddData(t0, new double[] { 1.5 }, new int[] { 0 }, "0", "0", "0");
                data.AddData(t0.AddSeconds(10), new double[] { 2.5 }, new int[] { 0x1000 }, "1", "2", "3");
                file.Filepath = dir;
                file.Filename = "trend";
                Assert.True(file.CreateFileHeader());
                Assert.True(file.AddNewData());

                DtmTrendV1 read = new DtmTrendV1();
                Assert.True(read.OpenFile(dir + Path.DirectorySeparatorChar, "trend"));
                Assert.True(read.ReadFile());
                Assert.True(read.AllowSaving());
                read.GetValue(out td);
                Assert.Equal("12345678", td.trendSensorInfo.SerialNumber);
                Assert.Equal(2, td.GetLength());
                Assert.Equal(t0.AddSeconds(10), td.GetXVal(1));
                Assert.Equal(2.5, td.GetCurveVal(0, 1));
                Assert.Equal(0x1000, td.GetCurveStatus(0, 1));
                Assert.Equal("2", td.GetNamurStatus(1));
                Assert.Equal("2003", td.GetName(0));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void DtmTrendWithoutVisibilityIsReadBack()
        {
            string dir = newFolder();
            try
            {
                DtmTrendV1 file = newRecording(false);
                TrendData td;
                file.GetValue(out td);
                ((DtmTrendData)td).AddData(t0, new double[] { 1.5 }, new int[] { 0 }, "0", "0", "0");
                file.Filepath = dir;
                file.Filename = "trend";
                Assert.True(file.CreateFileHeader());
                Assert.True(file.AddNewData());

                DtmTrendV1 read = new DtmTrendV1();
                Assert.True(read.OpenFile(dir + Path.DirectorySeparatorChar, "trend"));
                Assert.True(read.ReadFile());
                read.GetValue(out td);
                Assert.Equal(1, td.GetLength());
                Assert.Equal(1.5, td.GetCurveVal(0, 0));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void OldDtmTrendIsLoadedButNotSaved()
        {
            string dir = newFolder();
            try
            {
                File.WriteAllLines(Path.Combine(dir, "old" + TrendFileBase.DtmTrendExt), new string[] {
                    "0.93; 11063; VEGAPULS; 12345678; Tank 1", "x; x; x; Distance", "x; x; x; 0", "x; x; x; 10",
                    "1; 0; " + t0.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture) + "; 4.5" });
                DtmTrendV1 file = new DtmTrendV1();
                file.OpenFile(dir + Path.DirectorySeparatorChar, "old");
                Assert.False(file.ReadFile());
                Assert.False(file.AllowSaving());
                TrendData td;
                file.GetValue(out td);
                Assert.Equal(1, td.GetLength());
                Assert.Equal(4.5, td.GetCurveVal(0, 0));
                Assert.Equal("Distance", td.GetName(0));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void P2DeviceTrendWrittenIsReadBack()
        {
            string dir = newFolder();
            try
            {
                DeviceTrendInfo info = new DeviceTrendInfo();
                info.TrendAktAnzahl = 2;
                info.TrendMerkmalRaster = 60;
                info.TrendOptionTemp = 1;
                info.TrendStartTime = t0.ToOADate();
                TrendSensorInfo sensor = new TrendSensorInfo();
                sensor.DeviceTypeNo = "11063";
                DeviceTrendV1 file = new DeviceTrendV1();
                Assert.True(file.OpenFile(dir, "p2"));
                Assert.True(file.SetValue(null, new float[,] { { 1.5f, 2.5f }, { 25f, 26.5f } }, new string[] { "00000000", "00100000" }, info, sensor));

                DeviceTrendV1 read = new DeviceTrendV1();
                read.OpenFile(dir, "p2");
                Assert.True(read.ReadFile());
                TrendData td;
                read.GetValue(out td);
                Assert.Equal(2, td.GetCurveCount());
                Assert.Equal(2, td.deviceTrendInfo.TrendAktAnzahl);
                Assert.Equal(t0.AddSeconds(60), td.GetXVal(1));
                Assert.Equal(26.5, td.GetCurveVal(1, 1));
                // all-zero status marks a pause, "out of range" an error bar
                Assert.Equal(1000, td.GetCurveStatus(0, 0));
                Assert.Equal(8192, td.GetCurveStatus(0, 1));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void Flex67DeviceTrendValueHasItsOwnCaption()
        {
            DeviceTrendInfo info = new DeviceTrendInfo { TrendMesswertAuswahl = 0, TrendMesswertNr = 1, TrendMesswertSelect = 1 };
            Assert.Equal("130", info.GetCurveName("31067"));
            Assert.Equal("130", info.GetCurveName("32067"));
            Assert.Equal("8", info.GetCurveName("31063"));
        }

        [Fact]
        public void P3DeviceTrendWrittenIsReadBack()
        {
            string dir = newFolder();
            try
            {
                DeviceTrendInfo info = new DeviceTrendInfo();
                info.TrendAktAnzahl = 2;
                info.TrendStartTime = t0.ToOADate();
                DeviceTrendP3.ColumnInfo col = new DeviceTrendP3.ColumnInfo();
                col.NameId = "2003";
                col.Max = 10;
                DeviceTrendP3 file = new DeviceTrendP3();
                Assert.True(file.OpenFile(dir, "p3"));
                Assert.True(file.SetValue(new ulong[] { 0, 1500 }, new float[,] { { 1.25f, 7.5f } }, new int[,] { { 0, 2 } },
                    new int[] { 0, 0 }, new int[] { 0, 4 }, new int[] { 0, 8 }, new DeviceTrendP3.ColumnInfo[] { col }, info, new TrendSensorInfo()));

                DeviceTrendP3 read = new DeviceTrendP3();
                read.OpenFile(dir, "p3");
                Assert.True(read.ReadFile());
                TrendData td;
                read.GetValue(out td);
                Assert.Equal(2, td.GetLength());
                Assert.Equal("2003", td.GetName(0));
                Assert.Equal(t0.AddMilliseconds(1500), td.GetXVal(1));
                Assert.Equal(7.5, td.GetCurveVal(0, 1));
                // device error bit 8 adds the line-interruption flag to the value status
                Assert.Equal(2 | 0x1000, td.GetCurveStatus(0, 1));
                Assert.Equal("4", td.GetNamurStatus(1));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
