/*
 * Drives the DTM trend manager and the device trend manager with the same serialized service
 * results the communication layer produces. It then checks what reaches the trend page, its view
 * and the trend files in the temp folder. Each test builds device data whose serial number names
 * those files and attaches a TrendPage to the manager, so both see the same trend. It then feeds
 * ServiceCallback, reads the view's private fields by reflection, and reopens the written file
 * with a fresh manager.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace EchoTrend.Tests
{
    /// <summary>DTM trend and device trend through their managers, the trend page and its view.</summary>
    public class TrendManagerTests
    {
        /// <summary>
        /// Texts come from the language folder of the installation. The constructor loads language
        /// 1033 into this provider before any test runs, and every manager and page gets the same
        /// provider.
        /// </summary>
        private readonly TextProvider dictionary = new TextProvider(Path.Combine(new VendorSpecifics.Installation("").InstallPath, "language"));
        private readonly TestHost host = new TestHost();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own serial: "T" plus
        /// eight hex digits. The trend files are named after it, which keeps one test's files apart
        /// from another's and from earlier runs.
        /// </summary>
        private readonly string serial = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public TrendManagerTests()
        {
            dictionary.LoadTextStorage(1033);
        }

        /// <summary>
        /// Builds device data with the four text variables every test needs: Serialnumber set to
        /// serial and the others set to "x". It adds one empty Int variable per name given. The
        /// data also becomes host.Data, so host and caller share one object and a later removal is
        /// seen by both.
        /// </summary>
        private InstanceVariables deviceData(params string[] intVariables)
        {
            InstanceVariables data = new InstanceVariables();
            foreach (string name in new string[] { "Serialnumber", "DeviceName", "SubDeviceType", "DeviceTag" })
                data.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = name == "Serialnumber" ? serial : "x" });
            foreach (string name in intVariables)
                data.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int));
            host.Data = data;
            return data;
        }

        private TrendPage page(DtmContext context, InstanceVariables data)
        {
            TrendPage trendPage = new TrendPage();
            // InitPage must succeed. The page gets fresh Parameters, Page and ViewSettings, view
            // number 0 and the shared dictionary.
            Assert.True(trendPage.InitPage(context, new Parameters(), new Page(), host, data, new ViewSettings(), 0, dictionary));
            return trendPage;
        }

        private static T field<T>(object o, string name)
        {
            // Reads a private instance field by name from the object's runtime type, so a private
            // field declared in a base class is not found. An unknown name makes GetField return
            // null, so the call then fails with a NullReferenceException instead of returning a
            // default.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static bool isStatus(MvItemInfo item)
        {
            // Status items are matched without regard to case, and an item with no ContentType
            // counts as a value.
            return item.ContentType != null && item.ContentType.ToLower() == "status";
        }

        // A DTM trend manager that records and passes each trend it shows to shown.
        private DtmTrendManager recording(DtmContext context, InstanceVariables data, Action<TrendData> shown)
        {
            DtmTrendManager manager = new DtmTrendManager();
            manager.Host = host;
            // The handler is attached before SetEnv and RecordOn, so every trend the manager
            // raises from then on reaches shown.
            manager.NewTrendData += (s, d) => shown(d);
            manager.SetEnv(data, new Parameters(), context, dictionary);
            manager.RecordOn = true;
            return manager;
        }

        /// <summary>The reply of the P3 dynamic values job: the k-th trend value is offset + k, each with a valid status.</summary>
        private static string dynamicValues(MvItemInfoList list, double offset)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<DynValues/>");
            int k = 0;
            foreach (MvItemInfo item in list.Items)
            {
                XmlElement v = doc.CreateElement("DynVal");
                v.SetAttribute("name", item.Name);
                // k only advances on value items. With items A, status, B and offset 1.5, A gets
                // 1.5, the status gets 0 and B gets 2.5, so curve c holds offset + c. The
                // invariant culture keeps the decimal point independent of the machine's locale.
                v.SetAttribute("valueStr", (isStatus(item) ? 0 : offset + k++).ToString(System.Globalization.CultureInfo.InvariantCulture));
                v.SetAttribute("unitStr", "m");
                v.SetAttribute("status", "3");
                doc.DocumentElement.AppendChild(v);
            }
            CsrDynValues values = new CsrDynValues { XmlData = doc.OuterXml };
            // Success 1 marks the job as succeeded, and the serialized string is what
            // ServiceCallback takes as its second argument.
            return new CommServiceResult { JobType = CommJob.JobTypes.dynamicValues.ToString(), Success = 1, SpecificData = values }.Serialize();
        }

        // While recording, each dynamic values reply adds a row to the DTM trend file; the
        // trend page shows it, saving is not offered without a licence, and the file reads back.
        [Fact]
        public void DtmTrendIsRecordedShownAndReopened()
        {
            DtmContext context = new DtmContext { Plattform = "P3", FunctionNameSpace = "P3", DeviceTypeId = "31063", DtmVersion = "1.2.0" };
            InstanceVariables data = deviceData();
            // The trend list comes from the P3 function set with the same data and context the
            // manager gets, so the generated reply names exactly the items the manager looks for.
            MvItemInfoList trendList = DtmMethodsBase.GetFunctionsByNamespace("P3").MeasValueTrendList(new DtmMethodArgument(data, context, dictionary, 0, new Parameters()));
            Assert.NotEmpty(trendList.Items);

            TrendData shown = null;
            DtmTrendManager manager = recording(context, data, d => shown = d);
            TrendPage trendPage = page(context, data);
            trendPage.InitializeTrendData(manager);

            manager.ServiceCallback("ServiceCallback", dynamicValues(trendList, 1.5));
            manager.ServiceCallback("ServiceCallback", dynamicValues(trendList, 2.5));

            // One curve per value item and one row per reply.
            Assert.Equal(trendList.Items.FindAll(i => !isStatus(i)).Count, shown.GetCurveCount());
            Assert.Equal(2, shown.GetLength());
            // The first index is the curve and the second the row. Curve 1 of row 0 is 1.5 + 1 =
            // 2.5, and the read-back check below, curve 2 of row 1, is 2.5 + 2 = 4.5.
            Assert.Equal(2.5, shown.GetCurveVal(1, 0));
            TrendView view = field<TrendView>(trendPage, "trendView");
            TrendCurveViewer viewer = field<TrendCurveViewer>(view, "curveViewer");
            // Curve 0 got 1.5 from the first reply and 2.5 from the second, so the viewer's range
            // for it spans exactly those two values.
            Assert.Equal(1.5, viewer.daMinValue[0]);
            Assert.Equal(2.5, viewer.daMaxValue[0]);
            // A background image on the bitmap panel shows that the view has drawn the curves.
            Assert.NotNull(field<Panel>(view, "panelBitmap").BackgroundImage);
            Assert.False(field<MenuItem>(view, "miFileSave").Visible);

            // This manager has no host and no SetEnv. NewDataSet alone finds the file that
            // recording wrote in the temp folder, named serial_Trend with the DTM trend extension,
            // and raises NewTrendData with its contents.
            DtmTrendManager reopened = new DtmTrendManager();
            TrendData read = null;
            reopened.NewTrendData += (s, d) => read = d;
            Assert.True(reopened.NewDataSet(Path.GetTempPath(), serial + "_Trend"));
            Assert.Equal(2, read.GetLength());
            Assert.Equal(4.5, read.GetCurveVal(2, 1));
            File.Delete(Path.Combine(Path.GetTempPath(), serial + "_Trend" + TrendFileBase.DtmTrendExt));
        }

        // A device variable the trend layout needs is missing: the data that arrives builds no
        // trend and adds no row, and the callback does not fail.
        [Fact]
        public void DtmTrendWithoutDeviceTagSkipsTheData()
        {
            DtmContext context = new DtmContext { Plattform = "P3", FunctionNameSpace = "P3", DeviceTypeId = "31063", DtmVersion = "1.2.0" };
            InstanceVariables data = deviceData();
            // DeviceTag is removed before the trend list is built, so the list and the manager
            // both see the same reduced data.
            data.Variables.Remove(data.GetVariable("DeviceTag"));
            MvItemInfoList trendList = DtmMethodsBase.GetFunctionsByNamespace("P3").MeasValueTrendList(new DtmMethodArgument(data, context, dictionary, 0, new Parameters()));

            TrendData shown = null;
            DtmTrendManager manager = recording(context, data, d => shown = d);

            manager.ServiceCallback("ServiceCallback", dynamicValues(trendList, 1.5));

            // shown stays null, so NewTrendData was never raised.
            Assert.Null(shown);
        }

        // The device trend upload leaves the device's trend memory in a file named by the
        // job's result; the device trend manager reads it and the trend page shows it.
        [Fact]
        public void DeviceTrendMemoryIsReadAndShown()
        {
            DtmContext context = new DtmContext { Plattform = "P2", FunctionNameSpace = "plics", DeviceTypeId = "21063" };
            InstanceVariables data = deviceData();
            // as CommJobDeviceTrendP2 writes the points it read from the device
            DateTime start = new DateTime(2024, 5, 1, 12, 0, 0);
            DeviceTrendV1 upload = new DeviceTrendV1();
            Assert.True(upload.OpenFile(Path.GetTempPath(), serial + "_trend"));
            // Point k lies at start + 60·k seconds, so the third point is at start + 120 s. The
            // values 1.25, 1.5 and 1.75 are exact in float, so the double comparisons below hold
            // without a tolerance.
            Assert.True(upload.SetValue(null, new float[,] { { 1.25f, 1.5f, 1.75f } }, new string[] { "00100000", "00100000", "00100000" },
                new DeviceTrendInfo { TrendAktAnzahl = 3, TrendMerkmalRaster = 60, TrendStartTime = start.ToOADate() }, new TrendSensorInfo { DeviceTypeNo = "21063", SerialNumber = serial }));

            DeviceTrendManager manager = new DeviceTrendManager();
            manager.SetEnv(data, new Parameters(), context, dictionary);
            manager.Context = context;
            TrendPage trendPage = page(context, data);
            trendPage.InitializeTrendData(manager);
            string filename = null;
            // ExportRecord reports the full name of the file the manager loaded; the test uses it
            // both to check the name and to delete the file.
            manager.ExportRecord += (s, f) => filename = f;

            // SpecificData is the path without an extension; the manager adds the device trend
            // extension itself, as the EndsWith check below shows.
            CommServiceResult result = new CommServiceResult { JobType = CommJob.JobTypes.deviceTrend.ToString(), Success = 1, SpecificData = Path.Combine(Path.GetTempPath(), serial + "_trend") };
            manager.ServiceCallback("ServiceCallback", result.Serialize());

            TrendData trend;
            manager.GetTrendCurve(out trend);
            Assert.Equal(3, trend.GetLength());
            Assert.Equal(start.AddSeconds(120), trend.GetXVal(2));
            Assert.Equal(1.75, trend.GetCurveVal(0, 2));
            TrendCurveViewer viewer = field<TrendCurveViewer>(field<TrendView>(trendPage, "trendView"), "curveViewer");
            // dMaxDate is an OLE Automation date counted in days, so agreement to six decimal
            // places allows about 0.09 s of difference.
            Assert.Equal(start.AddSeconds(120).ToOADate(), viewer.dMaxDate, 6);
            Assert.EndsWith(serial + "_trend" + TrendFileBase.DeviceTrendExt, filename);
            File.Delete(filename);
        }

        // A device trend file read back reports success; a new file given by path is written where
        // the manager's file name says.
        [Fact]
        public void DeviceTrendFileIsReadAndSavedUnderTheGivenName()
        {
            string dir = Path.GetTempPath();
            DeviceTrendV1 upload = new DeviceTrendV1();
            Assert.True(upload.OpenFile(dir, serial + "_trend"));
            Assert.True(upload.SetValue(null, new float[,] { { 1.25f } }, new string[] { "00100000" },
                new DeviceTrendInfo { TrendAktAnzahl = 1, TrendMerkmalRaster = 60 }, new TrendSensorInfo { DeviceTypeNo = "21063", SerialNumber = serial }));
            DeviceTrendManager manager = new DeviceTrendManager();
            manager.SetEnv(deviceData(), new Parameters(), new DtmContext { Plattform = "P2", DeviceTypeId = "21063" }, dictionary);
            Assert.True(manager.NewDataSet(dir, serial + "_trend"));

            // NewFile is given a full path without an extension and returns only the file name,
            // with the device trend extension added; the file itself is placed in dir.
            string name = manager.NewFile(Path.Combine(dir, serial + "_new"));

            Assert.Equal(serial + "_new" + TrendFileBase.DeviceTrendExt, name);
            Assert.True(File.Exists(Path.Combine(dir, name)));
            File.Delete(Path.Combine(dir, name));
            File.Delete(Path.Combine(dir, serial + "_trend" + TrendFileBase.DeviceTrendExt));
        }

        // A failed upload clears the upload progress and is reported instead of loading a file.
        [Fact]
        public void FailedDeviceTrendUploadIsReported()
        {
            DeviceTrendManager manager = new DeviceTrendManager();
            manager.SetEnv(deviceData(), new Parameters(), new DtmContext(), dictionary);
            // Progress is set to a nonzero value first, so that the reset to 0 by the failed
            // result can be seen.
            manager.Progress = 40;
            bool broken = false;
            manager.UploadBroken += s => broken = true;
            TrendData loaded = null;
            manager.NewTrendData += (s, d) => loaded = d;

            // Success 0 with empty SpecificData means no file name is given to load.
            manager.ServiceCallback("ServiceCallback", new CommServiceResult { JobType = CommJob.JobTypes.deviceTrend.ToString(), Success = 0, SpecificData = "" }.Serialize());

            Assert.True(broken);
            Assert.Equal(0, manager.Progress);
            Assert.Null(loaded);
        }
    }
}
