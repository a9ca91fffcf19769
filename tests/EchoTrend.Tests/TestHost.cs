using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace EchoTrend.Tests
{
    /// <summary>Page host of the tests: counts parameter changes, answers actions with Result and hands out Data as the online data.</summary>
    internal class TestHost : IHostInterface
    {
        public int Changed;
        public InstanceVariables Data;
        public string Result = "1";
        public void OnParameterChanged(bool treeUpdateRequired) { Changed++; }
        public string DoActions(string actionType, string actionData) { return Result; }
        public string DoActions(string actionType, string actionData, int blockNo) { return Result; }
        public void OnMinimalSizeChanged() { }
        public bool StartCommJob(JobRequestData rd) { return true; }
        public InstanceVariables GetOnlineDeviceData() { return Data; }
        public bool AssistantMode() { return false; }
        public int FdtAppId() { return 12; }
    }
}
