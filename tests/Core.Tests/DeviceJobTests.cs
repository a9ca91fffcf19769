/*
 * Tests the DTM's online jobs by driving it through the test Frame. Each test starts a DTM
 * instance for one device type and connects it to a DeviceBus loaded from TestData. It then calls
 * an FDT interface (upload, download, diagnosis, scan or single-item access), or posts a
 * NewCommJob private message and waits for the result. Results come back either as events the
 * Frame records or as ServiceCallback messages collected by a registered Gui. xUnit builds a new
 * class instance for every test, so the frame and buses are fresh each time and device edits made
 * with SetVvo or SetG3 do not carry into other tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DeviceStandIn;
using FrameStandIn;
using Jigfdt.Fdt100;
using VVO.EddDtmSuite.Runtime;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Core.Tests
{
    // The online jobs, driven by the frame stand-in as a frame drives a DTM placed below
    // a communication channel: SetCommunication with the bus of the device stand-in, then the FDT
    // online requests, the frame pumping the DTM's job timer.
    public class DeviceJobTests
    {
        private const string ProgId = "ZALVAREN.EddDtmSuite.Dtm";
        private readonly Frame frame = new Frame();
        /// <summary>
        /// The 10061 bus. Online connects to it, and tests change its first device's values or
        /// address before or during a job.
        /// </summary>
        private readonly DeviceBus bus = DeviceBus.Load(Path.Combine("TestData", "plics10061.xml"));
        /// <summary>
        /// The bus for P3 type 10162. Its device is read and written by G3 id (GetG3/SetG3), not by
        /// the Vvo addresses the 10061 device uses.
        /// </summary>
        private readonly DeviceBus p3Bus = DeviceBus.Load(Path.Combine("TestData", "p3_10162.xml"));
        /// <summary>
        /// The device the 10061 tests read and change directly, the first device on the bus.
        /// </summary>
        private Device Device { get { return bus.Devices[0]; } }

        /// <summary>
        /// Starts a new 10061 instance as dtm1 in English (1033) and connects it to the bus. The
        /// assert stops the test here if the connection fails, rather than in a later job.
        /// userLevel lets a test run as observer.
        /// </summary>
        private IDtm Online(string userLevel = "planningEngineer")
        {
            IDtm dtm = frame.StartNew(ProgId, "dtm1", "98", "10061", "10061", userLevel, 1033);
            Assert.True(frame.Connect(dtm, bus));
            return dtm;
        }

        /// <summary>
        /// Like Online, but for P3 type 10162 on its own bus, always as planningEngineer.
        /// </summary>
        private IDtm OnlineP3()
        {
            IDtm dtm = frame.StartNew(ProgId, "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, p3Bus));
            return dtm;
        }

        // A user interface of the DTM: it starts jobs by private message and gets their results.
        private class Gui : IDtmGui
        {
            /// <summary>
            /// Holds only ServiceCallback messages, in the order they arrive; other message types
            /// are dropped, so Result sees the first job result.
            /// </summary>
            public readonly List<string> Results = new List<string>();
            public void CallbackMessageVoid(string messageType, string messageData) { if (messageType == "ServiceCallback") Results.Add(messageData); }
            /// <summary>
            /// Any string callback the DTM makes to this GUI gets an empty answer.
            /// </summary>
            public string CallbackMessageString(string messageType, string messageData) { return ""; }
        }

        /// <summary>
        /// Registers a Gui as ui1 before posting the job, so the GuiId in the job names a
        /// registered GUI that will get the result. The DTM answers "1" when it accepts the job;
        /// refused jobs answer "0", which other tests check directly without a Gui.
        /// </summary>
        private static Gui StartJob(IDtm dtm, CommJob.JobTypes jobType, string specificData)
        {
            Gui gui = new Gui();
            IDtmCore core = (IDtmCore)dtm;
            Assert.True(core.RegisterGui("ui1", "1", gui, false));
            JobRequestData job = new JobRequestData { GuiId = "ui1", JobType = jobType, SpecificData = specificData };
            Assert.Equal("1", core.SendPrivateMessage("NewCommJob", job.Serialize()));
            return gui;
        }

        /// <summary>
        /// Waits up to 30 s for the first ServiceCallback. If none arrives, the assert fails the
        /// test before the empty list would be indexed.
        /// </summary>
        private static string Result(Gui gui)
        {
            Assert.True(Frame.WaitFor(() => gui.Results.Count > 0, 30000));
            return gui.Results[0];
        }

        /// <summary>
        /// Each call deserializes a new snapshot, so tests call it again after a job to see the
        /// state that job left.
        /// </summary>
        private static DtmContext Context(IDtm dtm)
        {
            return DtmContext.DeSerialize(((IDtmCore)dtm).SendPrivateMessage("GetContext", ""));
        }

        // A field of the DTM's business object: its own context (GetContext gives a copy), to put a family
        // without test data behind the DTM, or its job queue.
        private static T BoField<T>(IDtm dtm, string name)
        {
            // bo and the named field are private instance fields. If either is renamed, GetField
            // returns null and the test fails with a NullReferenceException.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            object bo = dtm.GetType().GetField("bo", flags).GetValue(dtm);
            return (T)bo.GetType().GetField(name, flags).GetValue(bo);
        }

        [Fact]
        public void SetCommunicationPutsTheDtmOnline()
        {
            IDtm dtm = Online();

            // Connecting alone already sets Online in the context. OnOnlineStateChanged is only
            // expected after the upload, the first job.
            Assert.Equal(DtmContext.ConnectionStates.Online, Context(dtm).ConnectionState);
            Assert.True(frame.Upload(dtm));   // the first job connects to the device
            Assert.Contains("OnOnlineStateChanged dtm1 True", frame.Events);
        }

        [Fact]
        public void IdentificationReportsTheDeviceAndADeviceOfAnotherTypeAsSuch()
        {
            IDtm dtm = Online();
            Assert.True(frame.Upload(dtm));
            Assert.Equal("Level sensor 61", Context(dtm).OnlineInfo.DeviceName);
            Assert.Equal("12345678", Context(dtm).OnlineInfo.SerialNumber);
            // The first upload passes the type check.
            Assert.Equal(OnlineDeviceTypeInfo.TypeCheckInfo.checkedOk, Context(dtm).OnlineInfo.TypeCheckState);

            Device.SetVvo(true, 29, "0", "UBYTE", "62");   // now a device number 62
            // With the device number changed, the next upload fails the type check, reports
            // checkedWrong and raises an error message to the frame.
            Assert.False(frame.Upload(dtm));
            Assert.Equal(OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong, Context(dtm).OnlineInfo.TypeCheckState);
            Assert.Contains(frame.Events, e => e.StartsWith("OnErrorMessage dtm1"));
        }

        [Fact]
        public void UploadBringsTheDeviceValuesIntoTheInstanceData()
        {
            IDtm dtm = Online();

            Assert.True(frame.Upload(dtm));
            // The device tag read by the upload, LT-101, shows up as fdt:tag in the FDT parameter
            // document.
            Assert.Contains("fdt:tag=\"LT-101\"", ((IDtmParameter)dtm).GetParameters(""));
        }

        [Fact]
        public void ObserverMayNotDownload()
        {
            IDtm observer = Online("observer");

            // The observer's download is refused at once with false and reported through
            // OnErrorMessage; no job is started.
            Assert.False(((IDtmOnlineParameter)observer).DownloadRequest("obs", ""));
            Assert.Contains(frame.Events, e => e.StartsWith("OnErrorMessage dtm1"));
        }

        // Edits the tag in the DTM's data as a page does offline (SetOfflineData).
        private static void EditTagOffline(IDtm dtm, string tag)
        {
            // Round trip as a page does it: read the offline set, change DeviceTag, mark it
            // offline-changed with SetOfflineChanged, then send the whole set back with
            // SetOfflineData.
            IDtmCore core = (IDtmCore)dtm;
            InstanceVariables data = InstanceVariables.DeSerialize(core.SendPrivateMessage("GetOfflineData", ""));
            data.GetVariable("DeviceTag").ValueStr = tag;
            data.GetVariable("DeviceTag").SetOfflineChanged();
            core.SendPrivateMessage("SetOfflineData", data.Serialize());
        }

        [Fact]
        public void DownloadBringsAnOfflineEditedValueIntoTheDevice()
        {
            IDtm dtm = Online();
            // Uploading first fills the data set with the device's values, so after the edit only
            // the tag differs.
            Assert.True(frame.Upload(dtm));
            EditTagOffline(dtm, "LT-102");

            Assert.True(frame.Download(dtm));
            // The tag is read back from the device itself, not from the DTM's data.
            Assert.Equal("LT-102", Device.GetVvo(true, 6, "0,0"));
        }

        [Fact]
        public void DownloadP3BringsAnOfflineEditedValueIntoTheDevice()
        {
            IDtm dtm = OnlineP3();
            Assert.True(frame.Upload(dtm));
            EditTagOffline(dtm, "LT-302");

            Assert.True(frame.Download(dtm));
            // On this device the tag and the device name share G3 id 1005 as tag;name. Only the
            // tag part changed.
            Assert.Equal("LT-302;Level sensor 162", p3Bus.Devices[0].GetG3(1005));
        }

        [Fact]
        public void SingleParameterIsReadFromAndWrittenToTheDevice()
        {
            IDtm dtm = OnlineP3();
            IDtmSingleDeviceDataAccess access = (IDtmSingleDeviceDataAccess)dtm;
            // Namespace attributes both request documents need: the item list schema, plus the FDT
            // data types schema for the fdt: prefix.
            const string ns = "xmlns=\"x-schema:DTMItemListSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"";

            // The read is asynchronous: the call returns at once, and the answer comes later as
            // the OnReadResponse event for rd1.
            access.ReadRequest("rd1", "<FDT " + ns + "><DtmItemSelectionList><DtmItemSelection fdt:id=\"DeviceTag\"/></DtmItemSelectionList></FDT>");
            Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("OnReadResponse rd1")), 30000));
            Assert.Contains("LT-300", frame.Events.Find(e => e.StartsWith("OnReadResponse rd1")));

            // The write carries the new tag as a string variant. Its OnWriteResponse is awaited
            // before the device value is checked.
            access.WriteRequest("wr1", "<FDT " + ns + "><DtmItemList><DtmItem fdt:id=\"DeviceTag\"><fdt:Variant><fdt:StringData string=\"LT-301\"/></fdt:Variant></DtmItem></DtmItemList></FDT>");
            Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("OnWriteResponse wr1")), 30000));
            Assert.Equal("LT-301;Level sensor 162", p3Bus.Devices[0].GetG3(1005));
        }

        [Fact]
        public void DeviceStatusAndCompareAskTheDevice()
        {
            IDtm dtm = Online();
            Assert.True(frame.Upload(dtm));

            Assert.Contains("statusFlag=\"ok\"", ((IDtmOnlineDiagnosis)dtm).GetDeviceStatus());
            // Compare checks the device against the uploaded data: equal right after the upload,
            // notEqual once the tag is changed in the device directly.
            Assert.Contains("statusFlag=\"equal\"", ((IDtmOnlineDiagnosis)dtm).Compare());
            Device.SetVvo(true, 6, "0,0", "ASCII[8]", "LT-999");
            Assert.Contains("statusFlag=\"notEqual\"", ((IDtmOnlineDiagnosis)dtm).Compare());
        }

        [Fact]
        public void HardwareScanAnswersWithTheDeviceFound()
        {
            IDtm dtm = Online();

            // The scan is accepted at once. The device found arrives later in
            // OnScanHardwareResponse, with its tag and deviceID as hartident attributes.
            Assert.True(((IDtmHardwareIdentification)dtm).ScanHardwareRequest("scan1", ""));
            Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("OnScanHardwareResponse scan1")), 30000));
            string response = frame.Events.Find(e => e.StartsWith("OnScanHardwareResponse scan1"));
            Assert.Contains("hartident:tag=\"LT-101\"", response);
            Assert.Contains("hartident:deviceID=\"12345\"", response);
        }

        [Fact]
        public void ResetReachesTheDeviceAndTheDataIsReadAgain()
        {
            IDtm dtm = Online();
            // The tag is changed in the device before the reset. Finding LT-202 in GetOnlineData
            // afterwards shows the data was read again after the reset.
            Device.SetVvo(true, 6, "0,0", "ASCII[8]", "LT-202");

            Gui gui = StartJob(dtm, CommJob.JobTypes.reset, "<Reset id=\"4\" blockNr=\"0\" blockSel=\"0\"/>");

            string result = Result(gui);
            Assert.Contains("Success=\"1\"", result);
            Assert.Contains("LT-202", ((IDtmCore)dtm).SendPrivateMessage("GetOnlineData", ""));
        }

        [Fact]
        public void LockingWithPinReachesTheDevice()
        {
            IDtm dtm = OnlineP3();

            string result = Result(StartJob(dtm, CommJob.JobTypes.lockingP3, "<Locking action=\"3\" pin=\"1234\"/>"));
            Assert.Contains("Success=\"1\"", result);
            // The device keeps the locking action and pin at G3 id 1041 as action;pin.
            Assert.Equal("3;1234", p3Bus.Devices[0].GetG3(1041));
        }

        [Fact]
        public void EventListIsRequestedFromTheDevice()
        {
            IDtm dtm = OnlineP3();

            string result = Result(StartJob(dtm, CommJob.JobTypes.eventList, "<EventList/>"));
            Assert.Contains("Success=\"1\"", result);
            Assert.StartsWith("1;", p3Bus.Devices[0].GetG3(21));   // all events from id 1 were asked for
            Assert.Contains("deviceTag=\"LT-300\"", result);     // an empty event history of this device
        }

        // A request status the job does not know ends the job with an error instead of polling the finished packet forever.
        [Fact]
        public void EventListEndsWithAnErrorOnARequestStatusItDoesNotKnow()
        {
            IDtm dtm = OnlineP3();
            // G3 id 22 is overwritten before the job starts, so the job finds these values on its
            // first read.
            p3Bus.Devices[0].SetG3(22, "VU16;VU8", "0;3");

            string result = Result(StartJob(dtm, CommJob.JobTypes.eventList, "<EventList/>"));
            Assert.Contains("Success=\"0\"", result);
        }

        [Fact]
        public void EchoCurveIsUploadedFromTheDevice()
        {
            IDtm dtm = OnlineP3();

            // The job's specific data is the P3 echo curve request serialized to XML, asking for
            // the raw curve.
            string result = Result(StartJob(dtm, CommJob.JobTypes.deviceCurves, new RequestEchoCurvesP3 { RawCurveUpload = true }.SerializeXml()));
            Assert.Contains("Success=\"1\"", result);
            Assert.NotEqual("0;0;0", p3Bus.Devices[0].GetG3(1086));               // the curve was requested
            Assert.Contains("RawCurveP3\" SerializedData=\"1;16;1;1;0;0;0;0;4;3;006400650064;", result);   // 100, 101, 100
        }

        [Fact]
        public void DynamicValuesReachTheUserInterface()
        {
            IDtm dtm = OnlineP3();

            // Dynamic values need no specific data. The DynVal list sits as escaped XML inside an
            // attribute of the result, hence the &quot; entities in the expected text.
            string result = Result(StartJob(dtm, CommJob.JobTypes.dynamicValues, ""));
            Assert.Contains("Success=\"1\"", result);
            Assert.Contains("DynVal name=&quot;NamurState&quot; transaction=&quot;DeviceState&quot; no=&quot;1&quot; status=&quot;3&quot; active=&quot;1&quot; valueStr=&quot;2&quot;", result);
        }

        [Fact]
        public void NewDevicePasswordIsWrittenToTheDevice()
        {
            IDtm dtm = Online();

            string result = Result(StartJob(dtm, CommJob.JobTypes.vvoPassword, "<Password mode=\"download\" newVvoPw=\"1234\" savePw=\"0\"/>"));
            Assert.Contains("Success=\"1\"", result);
            // The new password is read back from the device at the place the job wrote it.
            Assert.Equal("1234", Device.GetVvo(false, 161, "1"));
        }

        [Fact]
        public void DeviceThatDoesNotAnswerEndsTheUploadWithAnError()
        {
            bus.Devices[0].Address = "7";   // the DTM addresses 0: nobody answers
            IDtm dtm = Online();

            // Waits up to 60 s, longer than the other tests, for the DTM to give up on the silent
            // device and report the upload as failed.
            Assert.False(frame.Upload(dtm, 60000));
            Assert.Contains(frame.Events, e => e.StartsWith("OnUploadFinished frame1 False"));
        }

        // The page upload is the P3 families' and Dis's; any other family refuses it.
        [Fact]
        public void PageUploadIsRefusedByAFamilyWithoutIt()
        {
            IDtm dtm = Online();
            JobRequestData job = new JobRequestData { JobType = CommJob.JobTypes.uploadGuiNonSync, SpecificData = "DeviceTag" };

            // "0" is the refusal. The upload that follows shows the refused request left the DTM
            // still able to run jobs.
            Assert.Equal("0", ((IDtmCore)dtm).SendPrivateMessage("NewCommJob", job.Serialize()));
            Assert.True(frame.Upload(dtm));
        }

        // Only the plics and P3 families have an echo curve job; the gateway's family refuses the false signal
        // and the echo curve request.
        [Fact]
        public void EchoCurveRequestsAreRefusedByAFamilyWithoutEchoCurves()
        {
            // The gateway type 170610 runs as gw1 on its own bus from TestData.
            IDtm dtm = frame.StartNew(ProgId, "gw1", "98", "170610", "170610", "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, DeviceBus.Load(Path.Combine("TestData", "gateway170610.xml"))));
            JobRequestData falseSignal = new JobRequestData { JobType = CommJob.JobTypes.falseSignal };
            JobRequestData curves = new JobRequestData { JobType = CommJob.JobTypes.deviceCurves, SpecificData = new RequestEchoCurves().SerializeXml() };

            Assert.Equal("0", ((IDtmCore)dtm).SendPrivateMessage("NewCommJob", falseSignal.Serialize()));
            Assert.Equal("0", ((IDtmCore)dtm).SendPrivateMessage("NewCommJob", curves.Serialize()));
        }

        // A transaction check identifies the device once and then runs the family's upload, for Dis as for the others.
        [Fact]
        public void TransactionCheckOfADisDeviceQueuesTheIdentificationAndTheDisUpload()
        {
            IDtm dtm = OnlineP3();
            // Changes the family in the DTM's live context so this P3 instance is handled as Dis.
            // Changing a GetContext copy would have no effect.
            BoField<DtmContext>(dtm, "context").FunctionNameSpace = "Dis";
            JobRequestData check = new JobRequestData { JobType = CommJob.JobTypes.checkTransaction };

            Assert.Equal("1", ((IDtmCore)dtm).SendPrivateMessage("NewCommJob", check.Serialize()));
            // The queue is read right after the check is accepted, before the job timer has taken
            // the jobs: identification first, then the Dis upload.
            CommJobCollection queue = BoField<JobManager>(dtm, "jobs").Items;
            Assert.Equal(2, queue.Count);
            Assert.IsType<CommJobDeviceIdent>(queue[0]);
            Assert.IsType<CommJobUploadJobDis82>(queue[1]);
            queue.Clear();   // the Dis upload is not run against the P3 device
        }

        // The offset correction of the P3 FMCW radar runs the P3 offset job (entered 5 - measured 4.8 + old offset 0.1
        // + user offset 0.05); P3Bar, whose offset has its own request, refuses it.
        [Fact]
        public void OffsetCorrectionRunsForAP3FmcwDeviceAndIsRefusedByAP3BarDevice()
        {
            DeviceBus fmcwBus = DeviceBus.Load(Path.Combine("TestData", "fmcw10169.xml"));
            IDtm dtm = frame.StartNew(ProgId, "dtm1", "98", "10169", "10169", "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, fmcwBus));
            // Measured value 4.8 (first field of G3 130), old offset 0.1 (156) and user offset
            // 0.05 (137). With entered 5, the job writes 5 - 4.8 + 0.1 + 0.05 = 0.35 back to 156.
            fmcwBus.Devices[0].SetG3(130, "VFLT32;VU16;VU8", "4.8;45;0");
            fmcwBus.Devices[0].SetG3(156, "VFLT32", "0.1");
            fmcwBus.Devices[0].SetG3(157, "VFLT32", "-1");
            fmcwBus.Devices[0].SetG3(137, "VFLT32", "0.05");
            const string offset = "<OffsetCorrection mode=\"start\" newOffset=\"5\"/>";

            Assert.Contains("Success=\"1\"", Result(StartJob(dtm, CommJob.JobTypes.offsetCorrection, offset)));
            // Compared to 4 decimal places; the invariant culture makes the dot parse the same on
            // any machine.
            Assert.Equal(0.35, double.Parse(fmcwBus.Devices[0].GetG3(156), System.Globalization.CultureInfo.InvariantCulture), 4);

            // The same instance switched to the P3Bar family refuses the same request.
            BoField<DtmContext>(dtm, "context").FunctionNameSpace = "P3Bar";
            JobRequestData request = new JobRequestData { JobType = CommJob.JobTypes.offsetCorrection, SpecificData = offset };
            Assert.Equal("0", ((IDtmCore)dtm).SendPrivateMessage("NewCommJob", request.Serialize()));
        }

        // Dis has no device trend job: its trend request is refused.
        [Fact]
        public void DeviceTrendRequestIsRefusedByADisDevice()
        {
            IDtm dtm = OnlineP3();
            // The family is switched through the live context as above; the P3 device itself is
            // never asked.
            BoField<DtmContext>(dtm, "context").FunctionNameSpace = "Dis";
            JobRequestData trend = new JobRequestData { JobType = CommJob.JobTypes.deviceTrend };

            Assert.Equal("0", ((IDtmCore)dtm).SendPrivateMessage("NewCommJob", trend.Serialize()));
        }
    }
}
