using System.IO;
using DeviceStandIn;
using FrameStandIn;
using Jigfdt.Fdt100;
using VVO.EddDtmSuite.Runtime;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace Core.Tests
{
    // The online jobs of issue 6, driven by the frame stand-in as a frame drives a DTM placed below
    // a communication channel: SetCommunication with the bus of the device stand-in, then the FDT
    // online requests, the frame pumping the DTM's job timer.
    public class DeviceJobTests
    {
        private const string ProgId = "ZALVAREN.EddDtmSuite.Dtm";
        private readonly Frame frame = new Frame();
        private readonly DeviceBus bus = DeviceBus.Load(Path.Combine("TestData", "plics10061.xml"));
        private Device Device { get { return bus.Devices[0]; } }

        private IDtm Online(string userLevel = "planningEngineer")
        {
            IDtm dtm = frame.StartNew(ProgId, "dtm1", "98", "10061", "10061", userLevel, 1033);
            Assert.True(frame.Connect(dtm, bus));
            return dtm;
        }

        private static DtmContext Context(IDtm dtm)
        {
            return DtmContext.DeSerialize(((IDtmCore)dtm).SendPrivateMessage("GetContext", ""));
        }

        [Fact]
        public void SetCommunicationPutsTheDtmOnline()
        {
            IDtm dtm = Online();

            Assert.Equal(DtmContext.ConnectionStates.Online, Context(dtm).ConnectionState);
            Assert.True(frame.Upload(dtm));   // the first job connects to the device
            Assert.Contains("OnOnlineStateChanged dtm1 True", frame.Events);
        }

        [Fact]
        public void IdentificationReportsTheConnectedDevice()
        {
            IDtm dtm = Online();

            Assert.True(frame.Upload(dtm));
            Assert.Equal("Level sensor 61", Context(dtm).OnlineInfo.DeviceName);
            Assert.Equal(OnlineDeviceTypeInfo.TypeCheckInfo.checkedOk, Context(dtm).OnlineInfo.TypeCheckState);
        }

        [Fact]
        public void UploadBringsTheDeviceValuesIntoTheInstanceData()
        {
            IDtm dtm = Online();

            Assert.True(frame.Upload(dtm));
            Assert.Contains("fdt:tag=\"LT-101\"", ((IDtmParameter)dtm).GetParameters(""));
        }

        [Fact]
        public void ObserverMayNotDownload()
        {
            IDtm observer = Online("observer");

            Assert.False(((IDtmOnlineParameter)observer).DownloadRequest("obs", ""));
            Assert.Contains(frame.Events, e => e.StartsWith("OnErrorMessage dtm1"));
        }

        [Fact]
        public void DeviceStatusAndCompareAskTheDevice()
        {
            IDtm dtm = Online();
            Assert.True(frame.Upload(dtm));

            Assert.Contains("statusFlag=\"ok\"", ((IDtmOnlineDiagnosis)dtm).GetDeviceStatus());
            Assert.Contains("statusFlag=\"equal\"", ((IDtmOnlineDiagnosis)dtm).Compare());
            Device.SetVvo(true, 6, "0,0", "ASCII[8]", "LT-999");
            Assert.Contains("statusFlag=\"notEqual\"", ((IDtmOnlineDiagnosis)dtm).Compare());
        }

        [Fact]
        public void HardwareScanAnswersWithTheDeviceFound()
        {
            IDtm dtm = Online();

            Assert.True(((IDtmHardwareIdentification)dtm).ScanHardwareRequest("scan1", ""));
            Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("OnScanHardwareResponse scan1")), 30000));
            string response = frame.Events.Find(e => e.StartsWith("OnScanHardwareResponse scan1"));
            Assert.Contains("hartident:tag=\"LT-101\"", response);
            Assert.Contains("hartident:deviceID=\"12345\"", response);
        }

        [Fact]
        public void DeviceThatDoesNotAnswerEndsTheUploadWithAnError()
        {
            bus.Devices[0].Address = "7";   // the DTM addresses 0: nobody answers
            IDtm dtm = Online();

            Assert.False(frame.Upload(dtm, 60000));
            Assert.Contains(frame.Events, e => e.StartsWith("OnUploadFinished frame1 False"));
        }
    }
}
