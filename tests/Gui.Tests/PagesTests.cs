/*
 * Tests that open the main view's pages the way it does, by page name through
 * MainView.GetPageControl. Each page is initialised with the shared context, dictionary, host and
 * instance data, then fed dynamic values through ServiceCallback. Private controls are read by
 * reflection through Field. xUnit builds a new instance for every test, so each test gets fresh
 * fields. The P2 tests run a DTM that the frame starts and connects to a device bus loaded from
 * test data, and they poll for up to 30 seconds until the device's values arrive.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Microsoft.Win32;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    // The pages of functions 5 (configuration), 6 (diagnosis) and 9 (measured values) as the main
    // view shows them: created by page name, initialised with the DTM's data, fed by the
    // dynamic values the main view collects.
    public class PagesTests : System.IDisposable
    {
        /// <summary>
        /// Records what the pages ask of the host; tests check host.Actions for strings such as
        /// "ChangeDeviceType:P3" and "SetCommJobData:...".
        /// </summary>
        readonly TestHost host = new TestHost();
        readonly Frame frame = new Frame();
        /// <summary>
        /// Tests change fields of this context before opening a page, because InitPage and the
        /// picture generator read it; after Open, changes come too late.
        /// </summary>
        readonly DtmContext context = new DtmContext { DtmPath = new VendorSpecifics.Installation("").InstallPath, LanguageId = "1033" };
        readonly InstanceVariables devData = new InstanceVariables(true);
        readonly TextProvider dictionary;

        public PagesTests()
        {
            // Runs for every test, so the English text storage is loaded again from the "language"
            // folder under the DTM path each time.
            dictionary = new TextProvider(System.IO.Path.Combine(context.DtmPath, "language"));
            dictionary.LoadTextStorage(1033);
        }

        InstanceVariable Variable(string name, string value)
        {
            // Variables are Ascii with status allDataLoaded and go into the shared devData, so
            // they must be added before Open hands devData to InitPage.
            var v = new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = value, Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded };
            devData.Variables.Add(v);
            return v;
        }

        // The page as the main view creates it for a page name.
        IPageInterface Open(string name)
        {
            IPageInterface page = MainView.GetPageControl(name);
            // A page that reports a failed initialisation fails the test here, before any callback
            // is sent.
            Assert.True(page.InitPage(context, new Parameters(), new Page { Name = name }, host, devData, new ViewSettings(), 0, dictionary));
            return page;
        }

        // The start page MainView shows for a function of the P2 type 10061, connected to its example bus.
        IPageInterface OpenP2(int functionId)
        {
            // Started through the frame, so Dispose releases it.
            IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10061", "10061", "planningEngineer", 1033);
            // The path climbs four levels from the test output directory to Core.Tests' test data.
            Assert.True(frame.Connect(dtm, DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/plics10061.xml"))));
            // a view started alone compares the data set with the device: the user reads the device
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonYes\"/></FDT>";
            // The function id selects the view; the test works on the control inside the
            // GenericControl wrapper.
            Control view = ((GenericControl)UserInterfaceHost.Open(dtm, functionId, frame.NewInvokeId())).InnerControl;
            // The page is the first child of the panel named "panelPage"; the cast throws if that
            // child is not a page.
            return (IPageInterface)Views.Find<Panel>(view, "panelPage").Controls[0];
        }

        public void Dispose()
        {
            // Ends every DTM the frame started; for tests that only call Open the dictionary is
            // empty and nothing happens.
            foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
        }

        /// <summary>
        /// Wraps the DynVal fragments in a DynValues root with simulation and commError 0 and the
        /// current ticks as time. For example, one PV entry becomes "&lt;DynValues simulation=\"0\"
        /// commError=\"0\" time=\"&lt;ticks&gt;\"&gt;&lt;DynVal name=\"PV\"
        /// .../&gt;&lt;/DynValues&gt;", in a successful dynamicValues result.
        /// </summary>
        static CommServiceResult DynamicValues(string dynVals) => new CommServiceResult
        {
            JobType = CommJob.JobTypes.dynamicValues.ToString(),
            Success = 1,
            SpecificData = new CsrDynValues { XmlData = "<DynValues simulation=\"0\" commError=\"0\" time=\"" + System.DateTime.Now.Ticks + "\">" + dynVals + "</DynValues>" }
        };

        /// <summary>
        /// A wrong field name makes GetField return null, and the call then throws
        /// NullReferenceException instead of failing an assertion.
        /// </summary>
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        [Fact]
        public void MeasuredValuesPageShowsTheCyclicValuesTheManagerHolds()
        {
            context.FunctionNameSpace = "Modbus";
            Variable("SubDeviceType", "10061");
            IPageInterface page = Open("Messwerte");

            // The manager only holds the last result here; the page receives that same object
            // through ServiceCallback.
            var dynValues = new DynamicValueManager("ui1");
            dynValues.LastDynamicValues = DynamicValues("<DynVal name=\"PV\" valueStr=\"1.234\" valueStrFm=\"1.234\" unitStr=\"m\" status=\"0\"/>"
                + "<DynVal name=\"SV\" valueStr=\"2\" valueStrFm=\"2.0\" unitStr=\"bar\" status=\"1\"/>");
            page.ServiceCallback("ServiceCallback", dynValues.LastDynamicValues);

            // The list is private to the page, so it is read by reflection.
            ExList list = Field<ExList>(page, "exList1");
            var pv = (MesswertSensorListItem)list.GetListItem("PV");
            Assert.Equal("1.234", pv.CurrentValue);
            Assert.Equal("m", pv.Unit);
            Assert.Equal("?", ((MesswertSensorListItem)list.GetListItem("SV")).CurrentValue);     // status 1: not valid
            // TV has an item in the list even though no DynVal for it was sent.
            Assert.Equal("---", ((MesswertSensorListItem)list.GetListItem("TV")).CurrentValue);   // not delivered
        }
        // Function 9 for a P2 level sensor: the values the P2 cyclic job reads from the device, under the
        // plics family's names.
        [Fact]
        public void MeasuredValuesPageShowsTheCyclicValuesOfAP2Sensor()
        {
            IPageInterface page = OpenP2(9);    // 10061: pulse radar, HART, P2

            ExList list = Field<ExList>(page, "exList1");
            // Values come from the device bus through the DTM's cyclic job, so the test polls; on
            // timeout the frame's event log becomes the failure message.
            Assert.True(Frame.WaitFor(() => ((MesswertSensorListItem)list.GetListItem("Distance")).CurrentValue == "1.500", 30000), string.Join("\n", frame.Events));
            Assert.Equal("m", ((MesswertSensorListItem)list.GetListItem("Distance")).Unit);
            Assert.Equal("14.000", ((MesswertSensorListItem)list.GetListItem("Current")).CurrentValue);
            Assert.Null(list.GetListItem("Temperature"));      // no temperature on a radar sensor
        }

        // Function 6 for a P2 level sensor: device state and sensor value from the device.
        [Fact]
        public void DiagnosisPageOfAP2SensorShowsTheDeviceStateAndTheSensorValue()
        {
            IPageInterface page = OpenP2(6);

            ExList list = Field<ExList>(page, "exList1");
            // The item joins the value and the unit: "1.500" and "m" give "1.500m".
            Assert.True(Frame.WaitFor(() => ((DiagListItemSensorStatus)list.GetListItem("Distance")).MessageText == "1.500m", 30000), string.Join("\n", frame.Events));
            Assert.Equal("OK", ((DiagListItemSensorStatus)list.GetListItem("DeviceState")).ErrorText);
        }

        [Fact]
        public void DiagnosisPageShowsTheDeviceStateAndAsksForTheAdditionalDiagnosis()
        {
            context.FunctionNameSpace = "P3Bar";
            context.DeviceTypeId = "40151";     // pressure, HART, P3
            Variable("SubDeviceType", "40151");
            Variable("ApplicationConfigPressure_ActiveApplication", "0");
            Variable("SensorSystemConfig_IsSlaveActive", "0");
            Variable("DeviceConfig_AdditionalElectronicsType", "0");
            // The namespace, device type and variables above are all set before Open, because
            // InitPage reads them.
            IPageInterface page = Open("DiagnoseSensorP3");

            // The formatted value "S0" of the state entry is what the item shows as its error
            // text, not the raw "0".
            page.ServiceCallback("ServiceCallback", DynamicValues("<DynVal name=\"ZalvarenState\" valueStr=\"0\" valueStrFm=\"S0\"/>"
                + "<DynVal name=\"NamurState\" valueStr=\"0\"/><DynVal name=\"DetailedState\" valueStr=\"\"/>"));

            var state = (DiagListItemSensorStatus)Field<ExList>(page, "exList1").GetListItem("ZalvarenState");
            Assert.Equal("S0", state.ErrorText);
            // Shows that the page asked the host to turn on the additional diagnosis job.
            Assert.Contains("SetCommJobData:<AdditionalDiagnosisInfo enabled=\"1\"/>", host.Actions);
        }

        [Fact]
        public void ConfigurationPageSwitchesThePlatformAndRemembersItForTheProgId()
        {
            context.TypeData.PlattformSupport = true;
            context.Plattform = "P2";
            context.DtmProgId = "PagesTests.Dtm";
            Variable("DeviceName", "Sensor");
            Variable("Serialnumber", "1");
            Variable("FirmwareVersionConfig", "P2");
            Variable("FirmwareVersion", "100");
            IPageInterface page = Open("Configuration");

            // Choosing the second platform and "forever" before OnApply makes the page switch the
            // device type and store the choice.
            Field<System.Windows.Forms.RadioButton>(page, "radioButton2").Checked = true;
            Field<System.Windows.Forms.CheckBox>(page, "checkForever").Checked = true;
            Assert.True(page.OnApply());

            Assert.Contains("ChangeDeviceType:P3", host.Actions);
            // Opened writable so the stored value can be deleted after the check; if the key is
            // missing, OpenSubKey returns null and the next line throws.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\" + context.DtmVendor.ShortName + @"\" + context.DtmVendor.ShortName + @"DTM2\PreferenceTypes", true))
            {
                Assert.Equal("P3", key.GetValue("PagesTests.Dtm"));
                // Removes the value so later runs do not start with the stored platform.
                key.DeleteValue("PagesTests.Dtm");
            }
        }

        // The current output picture of a guided-wave sensor is drawn without instance data, as the
        // generator allows: the grid without scale texts.
        [Fact]
        public void CurrentOutputPictureOfAGuidedWaveSensorWithoutDataIsDrawn()
        {
            context.DeviceTypeId = "31081";
            ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator generator = ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator.GetPictureGenerator("StromAusgang");
            // Null instance data and 0 as the number, so the picture is drawn from the device type
            // in the context alone.
            generator.Initialize(context.DtmPath, new ViewSettings(), null, 0, dictionary, context);
            Assert.NotNull(generator.GetPicture());
        }

        // Real-time clock of a MET device: while a device trend runs (TrendAction of TB 0) the time is not written.
        [Fact]
        public void RealtimeClockRefusesTheDownloadWhileADeviceTrendRuns()
        {
            context.FunctionNameSpace = "met";
            // With the frame as container, the refusal message goes to the frame, where the
            // buttonOk answer closes it and the event log records it.
            context.SpecificFunctionContext.FdtContainer = frame;
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
            Variable("MaxTbCount", "1");
            // A separate host holding devData; its empty action list shows that nothing was
            // written.
            TestHost online = new TestHost { Data = devData };
            IPageInterface page = MainView.GetPageControl("RealtimeClock");
            Assert.True(page.InitPage(context, new Parameters(), new Page { Name = "RealtimeClock" }, online, devData, new ViewSettings(), 0, dictionary));

            // TrendAction 1 in block TB_000 marks the trend as running; SB_001 supplies the clock
            // data the page needs.
            page.ServiceCallback("ServiceCallback", DynamicValues("<SB_001><SystemTimeDifference valueStr=\"0\" timeUploadCount=\"1\" timeFormat=\"0\"/></SB_001>"
                + "<TB_000><DynVar name=\"TrendAction\" valueStr=\"1\"/></TB_000>"));
            // The private click handler is called directly, with a null sender and empty event
            // arguments.
            page.GetType().GetMethod("buttonDownload_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, System.EventArgs.Empty });

            Assert.Contains(frame.Events, e => e.StartsWith("UserDialog"));
            Assert.Empty(online.Actions);
        }
    }
}
