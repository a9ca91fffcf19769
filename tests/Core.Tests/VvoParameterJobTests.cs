using DeviceStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Core.Tests
{
    // The raw VVO parameter jobs of the communication test window (VVO_READ/WRITE_PARAMETER),
    // queued and polled by the JobManager as the DTM timer does, against the device stand-in.
    public class VvoParameterJobTests
    {
        /// <summary>
        /// Its Address matches the TargetAddress value handed to the wrapper in the constructor. A
        /// test that never calls SetVvo therefore talks to a device with no VVO values at all.
        /// </summary>
        private readonly Device device = new Device { Address = "5" };
        private readonly NetCommWrapper server;

        public VvoParameterJobTests()
        {
            DeviceBus bus = new DeviceBus();
            bus.Devices.Add(device);
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TargetAddress", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "5" });
            server = new NetCommWrapper(new DtmContext(), "EN", devData, "", new TextProvider(""));
            // SetCommunication returns false if the wrapper cannot take the bus, and that fails
            // every test at construction time.
            Assert.True(server.SetCommunication(bus));
        }

        /// <summary>
        /// SelectNextJob must run before the polling loop so that the added job becomes the current
        /// one. The loop stops after 20 DoJobs calls, so a job that never finishes fails the
        /// following Assert instead of hanging. The result is read from the callback XML of the
        /// current job index.
        /// </summary>
        private CommServiceResult Run(CommJob job)
        {
            JobManager jobs = new JobManager();
            jobs.Add(job);
            jobs.SelectNextJob();
            for (int i = 0; i < 20 && jobs.State != JobManager.JobManagerStates.jobDone; i++)
                jobs.DoJobs();
            Assert.Equal(JobManager.JobManagerStates.jobDone, jobs.State);
            return CommServiceResult.DeSerialize(jobs.GetServiceCallbackXml(jobs.CurrentJobIndex));
        }

        private static JobRequestData Request(string xml)
        {
            return new JobRequestData { GuiId = "gui", SpecificData = xml };
        }

        [Fact]
        public void ReadJobReturnsTheDeviceValue()
        {
            device.SetVvo(true, 72, "0,1", "UBYTE", "20");

            CommServiceResult result = Run(new CommJobReadVvoParameter(Request("<VvoUpload ParameterData=\"72;0;1\"/>"), server, new TextProvider("")));

            Assert.Equal(1, result.Success);
            Assert.Equal("20", ((CsrSingleParameterUpload)result.SpecificData).Data);
        }

        [Fact]
        public void ReadOfAMissingParameterReportsTheParameterStatus()
        {
            // No SetVvo here, so the job reports Success 0 and carries the device's
            // StatusNotPresent code, as text, in ErrInfo.Number.
            CommServiceResult result = Run(new CommJobReadVvoParameter(Request("<VvoUpload ParameterData=\"72;0;1\"/>"), server, new TextProvider("")));

            Assert.Equal(0, result.Success);
            Assert.Equal(Device.StatusNotPresent.ToString(), result.ErrInfo.Number);
        }

        [Fact]
        public void WriteJobSetsTheDeviceValue()
        {
            device.SetVvo(true, 72, "0,1", "UBYTE", "20");

            CommServiceResult result = Run(new CommJobWriteVvoParameter(Request("<VvoDownload ParameterData=\"72;0;1\" Content=\"33\"/>"), server, new TextProvider("")));

            Assert.Equal(1, result.Success);
            // Reading back with the same address arguments as SetVvo shows that the Content "33"
            // reached the device.
            Assert.Equal("33", device.GetVvo(true, 72, "0,1"));
        }
    }
}
