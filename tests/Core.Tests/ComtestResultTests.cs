using System.Collections.Generic;
using VVOExchange;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace Core.Tests
{
    public class ComtestResultTests
    {
        // The result of a comtest job goes back to Comtest as its text; Comtest hears of the
        // connection only when its state really changes.
        [Fact]
        public void ResultGoesBackAndOnlyStateChangesAreReported()
        {
            ComtestApplication comtest = new ComtestApplication(new DtmContext(), new VvoDeviceTypeInfo());
            comtest.StartApplication();
            ServerConnectionPointClass remote = ServerConnectionPointClass.Current;
            List<bool> reported = new List<bool>();
            remote.ConnectionStateReported += reported.Add;

            comtest.ConnectionState(false);
            comtest.ConnectionState(true);
            comtest.ConnectionState(true);
            comtest.SendTransactionResult(new CommServiceResult { SpecificData = "<transaction commStatus=\"0\" responseData=\"14\"/>" });

            Assert.Equal(new List<bool> { true }, reported);
            Assert.Equal("<transaction commStatus=\"0\" responseData=\"14\"/>", remote.LastResponse);
            comtest.Release();
        }
    }
}
