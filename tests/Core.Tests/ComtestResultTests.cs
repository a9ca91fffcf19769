using System.Collections.Generic;
using DeviceStandIn;
using VVOExchange;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Core.Tests
{
    public class ComtestResultTests
    {
        // A VVO3 transaction Comtest asks for runs as a comtest job on the device (as DtmBo's
        // doComtestJobs and commJobResultCheck do it); its result goes back to Comtest.
        private static string RunComtestRequest(Device device, string request)
        {
            DeviceBus bus = new DeviceBus();
            // The device gets address 5 to match the TargetAddress below.
            device.Address = "5";
            bus.Devices.Add(device);
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TargetAddress", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "5" });
            TextProvider dictionary = new TextProvider("");
            NetCommWrapper server = new NetCommWrapper(new DtmContext(), "EN", devData, "", dictionary);
            Assert.True(server.SetCommunication(bus));

            ComtestApplication comtest = new ComtestApplication(new DtmContext(), new VvoDeviceTypeInfo());
            comtest.StartApplication();
            ServerConnectionPointClass remote = ServerConnectionPointClass.Current;
            remote.RequestTransaction(request);

            CommJob job = new CommJobVvo3Parameter(comtest.GetNextTransaction(), server, dictionary);
            // Polled up to 200 times with a 10 ms pause, about two seconds, after which the result
            // is taken whatever state the job is in.
            for (int i = 0; i < 200 && job.JobState != CommJob.JobStates.done; i++)
            {
                job.DoJob();
                System.Threading.Thread.Sleep(10);
            }
            CommServiceResult result = new CommServiceResult();
            job.GetSpecificData(ref result);
            comtest.SendTransactionResult(result);
            comtest.Release();
            return remote.LastResponse;
        }

        [Fact]
        public void ComtestTransactionRunsOnTheDeviceAndItsAnswerGoesBack()
        {
            Device device = new Device();
            // 0x1234 is the request's index 4660; 2024 and 5 come back as "07E805", two bytes and
            // then one, in hex.
            device.SetG3(0x1234, "VU16;VU8", "2024;5");

            string response = RunComtestRequest(device, "<transaction ParameterIndex=\"4660\" ParameterSubIndex=\"0\" Direction=\"up\"/>");

            Assert.Equal("<transaction commStatus=\"0\" ParameterIndex=\"4660\" ParameterSubIndex=\"0\" errorMsg=\"\" responseData=\"07E805\" />", response);
        }

        // An index the device lacks comes back with the device's parameter status, no data.
        [Fact]
        public void MissingIndexReturnsTheParameterStatus()
        {
            string response = RunComtestRequest(new Device(), "<transaction ParameterIndex=\"4661\" ParameterSubIndex=\"0\" Direction=\"up\"/>");

            // commStatus 1 comes with the device's StatusNotPresent and no responseData attribute.
            Assert.Equal("<transaction commStatus=\"1\" ParameterIndex=\"4661\" ParameterSubIndex=\"0\" errorMsg=\"\" parameterStatus=\"" + Device.StatusNotPresent + "\" />", response);
        }

        // Comtest hears of the connection only when its state really changes.
        [Fact]
        public void OnlyRealConnectionChangesReachComtest()
        {
            ComtestApplication comtest = new ComtestApplication(new DtmContext(), new VvoDeviceTypeInfo());
            comtest.StartApplication();
            List<bool> reported = new List<bool>();
            ServerConnectionPointClass.Current.ConnectionStateReported += reported.Add;

            comtest.ConnectionState(false);
            comtest.ConnectionState(true);
            comtest.ConnectionState(true);

            // The first false causes no report, matching the state Comtest starts from, and the
            // repeated true is no change, so only one true is reported.
            Assert.Equal(new List<bool> { true }, reported);
            comtest.Release();
        }
    }
}
