using System.IO;
using DeviceStandIn;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;

namespace Core.Tests
{
    // The scan of a gateway DTM's communication channel, as an FDT 1.2.1 frame runs
    // it: the channel from IDtmChannel.GetChannels, IFdtChannelScan.ScanRequest, the result as
    // IDtmScanEvents.OnScanResponse.
    public class GatewayScanTests
    {
        /// <summary>
        /// Asks for a scan of all addresses in the bus category given by the GUID; internal, so
        /// other tests of the assembly can reuse it.
        /// </summary>
        internal const string AllAddresses = "<FDT xmlns=\"x-schema:FDTScanRequestSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">"
            + "<ScanMode fdt:busCategory=\"{41AC4930-B617-11D4-9393-004033A0F806}\" scanMode=\"allAddresses\"/></FDT>";

        [Fact]
        public void ChannelScanReportsTheChildAddresses()
        {
            Frame frame = new Frame();
            IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "gw1", "98", "170610", "170610", "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, DeviceBus.Load(Path.Combine("TestData", "gateway170610.xml"))));
            IFdtChannelCollection channels = ((IDtmChannel)dtm).GetChannels();

            // The scan is accepted at once; the result arrives later as OnScanResponse, matched
            // with a trailing space so ids that only start with scan1 are not taken.
            Assert.True(((IFdtChannelScan)channels["VVOCommunication"]).ScanRequest("scan1", AllAddresses));
            Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("OnScanResponse scan1 ")), 30000));
            string response = frame.Events.Find(e => e.StartsWith("OnScanResponse scan1 "));
            // Addresses 1 and 2 are those of the child devices in gateway170610.xml.
            Assert.Contains("address=\"1\"", response);
            Assert.Contains("address=\"2\"", response);
        }
    }
}
