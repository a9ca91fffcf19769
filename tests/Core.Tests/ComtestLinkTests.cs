using VVOExchange;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace Core.Tests
{
    public class ComtestLinkTests
    {
        // StartApplication (function "StartApplication"/"StartComtestP3") links the DTM with Comtest:
        // a transaction Comtest asks for becomes one single-parameter comm job, the connection state
        // goes to Comtest, and Comtest closing with changed data asks the DTM for an upload.
        [Fact]
        public void ComtestTransactionsBecomeCommJobs()
        {
            ComtestApplication comtest = new ComtestApplication(new DtmContext(), new VvoDeviceTypeInfo());
            Assert.Null(comtest.GetNextTransaction());

            comtest.StartApplication();
            ServerConnectionPointClass remote = ServerConnectionPointClass.Current;
            remote.RequestTransaction("<Vvo3 index=\"1\"/>");
            JobRequestData job = comtest.GetNextTransaction();
            comtest.ConnectionState(true);

            Assert.Equal(CommJob.JobTypes.singleVvo3Parameter, job.JobType);
            Assert.Equal("<Vvo3 index=\"1\"/>", job.SpecificData);
            Assert.Null(comtest.GetNextTransaction());
            Assert.True(remote.DeviceConnected);

            remote.CloseFromApplication(true);
            Assert.Equal(ComtestApplication.AppClosed.close, comtest.ApplicationClosed);
            Assert.True(remote.Closed);
            Assert.Null(comtest.GetNextTransaction());
        }
    }
}
