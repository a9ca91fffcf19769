using System.IO;
using DeviceStandIn;
using FrameStandIn;
using Jigfdt.Fdt100;
using VVO.EddDtmSuite.Runtime;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;

namespace Core.Tests
{
    public class ChildDtmTests
    {
        // A child DTM below the gateway's channel: it answers IDtmParameter with DTMParameterSchema XML.
        public class SensorDtm : IDtm, IDtmParameter
        {
            public string Parameters = "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">"
                + "<fdt:DtmDeviceType manufacturerId=\"98\" deviceTypeId=\"10061\" subDeviceType=\"10061\"><fdt:VersionInformation name=\"Level sensor 61\"/></fdt:DtmDeviceType>"
                + "<DtmDevice fdt:tag=\"LT-1\"><BusInformation><MasterSlaveBus busAddress=\"3\"/></BusInformation>"
                + "<ExportedVariables><fdt:DtmVariable name=\"SerialNumber\"><fdt:Value>4711</fdt:Value></fdt:DtmVariable></ExportedVariables></DtmDevice></FDT>";
            public string Written;
            public string GetParameters(string parameterPath) { return Parameters; }
            public bool SetParameters(string parameterPath, string xmlDocument) { Written = xmlDocument; return true; }
            public bool Config(string userInfo) { return true; }
            public bool Environment(string systemTag, IFdtContainer container) { return true; }
            public string GetFunctions(string operationState) { return ""; }
            public bool InitNew(string deviceType) { return true; }
            public bool InvokeFunctionRequest(string invokeId, string functionCall) { return false; }
            public bool PrepareToDelete() { return true; }
            public bool PrepareToRelease() { return true; }
            public bool PrepareToReleaseCommunication() { return true; }
            public bool PrivateDialogEnabled(bool enabled) { return true; }
            public bool ReleaseCommunication() { return true; }
            public bool SetCommunication(IFdtCommunication communication) { return true; }
            public bool SetLanguage(int languageId) { return true; }
        }

        // The gateway reads its children through the frame's topology and changes a child's bus
        // address with the child's data set locked; a data set locked elsewhere refuses the change.
        [Fact]
        public void ChildIsReadAndReaddressedUnderTheDataSetLock()
        {
            Frame frame = new Frame();
            SensorDtm sensor = new SensorDtm();
            frame.AddChild("gw/HART", "s1", sensor);
            DtmContext context = new DtmContext();
            context.FdtContainer = frame;
            context.DtmSystemTag = "gw";

            ChildDtm child = new ChildDtm(new FdtChildList("gw", "HART", context).ChildList[0], context, false, false);
            string message;

            Assert.True(child.DataValid);
            Assert.Equal(new[] { "3", "LT-1", "98", "10061", "Level sensor 61", "4711" },
                new[] { child.Address, child.DeviceTag, child.ManuId, child.BusDevId, child.Name, child.SerialNumber });
            Assert.True(child.ChangeAddress("5", out message));
            Assert.True(child.SetParameters(out message));
            Assert.Contains("busAddress=\"5\"", sensor.Written);
            Assert.Equal(new[] { "LockDataSet s1", "UnlockDataSet s1" }, frame.Events.ToArray());

            frame.Locked.Add("s1");
            sensor.Written = null;
            Assert.False(child.SetParameters(out message));
            Assert.Null(sensor.Written);
        }

        // The frame connects the gateway DTM to the bus and a child DTM, at its address, to the gateway's
        // channel (GetChannels); the child's requests go through the gateway to the device there.
        private static IDtm ChildBelowGateway(Frame frame, string address)
        {
            IDtm gateway = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "gw1", "98", "170610", "170610", "planningEngineer", 1033);
            Assert.True(frame.Connect(gateway, DeviceBus.Load(Path.Combine("TestData", "gateway170610.xml"))));
            IDtm child = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "s1", "98", "10061", "10061", "planningEngineer", 1033);
            Assert.True(frame.ConnectBelow("gw1/VVOCommunication", "s1", child, address));
            return child;
        }

        [Fact]
        public void ChildBelowTheGatewayUploadsItsDeviceThroughTheChannel()
        {
            Frame frame = new Frame();
            IDtm child = ChildBelowGateway(frame, "1");

            Assert.True(frame.Upload(child));
            Assert.Contains("fdt:tag=\"LT-201\"", ((IDtmParameter)child).GetParameters(""));
            Assert.Equal("20000001", DtmContext.DeSerialize(((IDtmCore)child).SendPrivateMessage("GetContext", "")).OnlineInfo.SerialNumber);
        }

        // The gateway's own connection (its channel scan) and the child's, to the device below, stay apart.
        [Fact]
        public void GatewayScanLeavesTheChildConnectedToItsDevice()
        {
            Frame frame = new Frame();
            IDtm child = ChildBelowGateway(frame, "1");
            Assert.True(frame.Upload(child));

            IFdtChannelScan scan = (IFdtChannelScan)((IDtmChannel)frame.Dtms["gw1"]).GetChannels()["VVOCommunication"];
            Assert.True(scan.ScanRequest("scan1", GatewayScanTests.AllAddresses));
            Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("OnScanResponse scan1 ")), 30000));
            Assert.True(frame.Upload(child));
        }

        // No device answers at the child's address: the upload ends with the communication error, as it does
        // for a DTM connected directly to a silent address.
        [Fact]
        public void ChildAtASilentAddressBelowTheGatewayEndsWithTheCommunicationError()
        {
            Frame frame = new Frame();
            IDtm child = ChildBelowGateway(frame, "3");

            Assert.False(frame.Upload(child));
            Assert.Contains("OnErrorMessage s1 No response from the device", frame.Events);
        }
    }
}
