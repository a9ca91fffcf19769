using System;
using FrameStandIn;
using VVOExchange;
using Xunit;
using VVO.EddDtmSuite.Runtime;

namespace Core.Tests
{
    public class ComtestDtmTests
    {
        // Comtest started from the DTM's GUI ("StartComtestP3"): the DTM's timer takes the tool's
        // request; with no device connected Comtest still gets an answer, the no-connection one.
        [Fact]
        public void RequestWithoutConnectionGetsTheNoConnectionAnswer()
        {
            Frame frame = new Frame();
            DtmCore dtm = (DtmCore)frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10061", "10061", "planningEngineer", 1033);
            dtm.SendPrivateMessage("StartComtestP3", "");
            ServerConnectionPointClass remote = ServerConnectionPointClass.Current;
            remote.RequestTransaction("<transaction ParameterIndex=\"4660\" ParameterSubIndex=\"0\" Direction=\"up\"/>");

            DateTime end = DateTime.Now.AddSeconds(5);
            while (remote.LastResponse == null && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            dtm.PrepareToRelease();

            Assert.StartsWith("<transaction commStatus=\"4\"", remote.LastResponse);
        }
    }
}
