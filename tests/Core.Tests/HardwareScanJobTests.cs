using DeviceStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Core.Tests
{
    // The hardware scan job of IDtmHardwareIdentification.ScanHardwareRequest over a VVO link,
    // against the device stand-in.
    public class HardwareScanJobTests
    {
        // the scan result classes are internal to the DTM
        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name).GetValue(o);
        }

        // Runs the scan job over the bus with a P2 pressure device at address 5 until it is done (at most 30 rounds).
        private static CommJobHwScan scan(DeviceBus bus, out JobManager jobs)
        {
            Device device = new Device { Address = "5" };
            device.SetVvo(false, 93, "0", "UBYTE", "20");        // P2 platform
            device.SetVvo(true, 41, "0,0", "ASCII[8]", "12345678"); // serial number
            device.SetVvo(true, 6, "0,0", "ASCII[8]", "TANK1");     // tag
            device.SetVvo(true, 29, "0", "UBYTE", "61");         // device type number
            device.SetVvo(true, 29, "1", "UBYTE", "2");          // measuring type: pressure
            device.SetVvo(true, 29, "6", "UBYTE", "0");          // bus type: HART
            device.SetVvo(true, 9, "", "ASCII[8]", "BAR61");        // device name
            device.SetVvo(true, 44, "1,1", "UBYTE", "3");        // HART address
            bus.Devices.Add(device);
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TargetAddress", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "5" });
            NetCommWrapper server = new NetCommWrapper(new DtmContext(), "EN", devData, "", new TextProvider(""));
            Assert.True(server.SetCommunication(bus));

            CommJobHwScan job = new CommJobHwScan(new JobRequestData { GuiId = "" }, server, new DtmContext(), new TextProvider(""));
            jobs = new JobManager();
            jobs.Add(job);
            jobs.SelectNextJob();
            for (int i = 0; i < 30 && jobs.State != JobManager.JobManagerStates.jobDone; i++)
                jobs.DoJobs();
            return job;
        }

        [Fact]
        public void ScanIdentifiesAP2DeviceAndTakesAMissingTypeIdFromTheTable()
        {
            JobManager jobs;
            CommJobHwScan job = scan(new DeviceBus(), out jobs);

            object ident = job.GetScanResult();
            Assert.Equal("VvoScanIdent", ident.GetType().Name);
            Assert.Equal("VVO", job.ScannedBusType);
            Assert.Equal("51061", Field(ident, "DtmTypeID"));
            Assert.Equal("226", Field(ident, "DeviceTypeID"));   // the device has no type id parameter
            Assert.Equal(3, Field(ident, "Address"));
            Assert.Equal("12345678", Field(ident, "SerialNumber"));
            Assert.Equal("BAR61", Field(ident, "DeviceName"));
            Assert.Equal(0x62, Field(ident, "ManufacturerIdentificationCode"));
        }

        [Fact]
        public void ScanOverAFieldbusFoundationLinkFinishes()
        {
            JobManager jobs;
            CommJobHwScan job = scan(new DeviceBus { Protocol = "FF" }, out jobs);

            Assert.Equal(JobManager.JobManagerStates.jobDone, jobs.State);
            Assert.Equal("FF", job.ScannedBusType);
        }
    }
}
