/*
 * Lets a page run without MainView. Every action is answered "1" and every comm job is accepted
 * without being recorded. The host never reports assistant mode, and its app id is 0.
 */
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    /// <summary>Page host of the tests: counts parameter changes, keeps the actions ("type:data") and hands out Data as the online data.</summary>
    class TestHost : IHostInterface
    {
        public int Changes;
        public List<string> Actions = new List<string>();
        public InstanceVariables Data;
        public void OnParameterChanged(bool treeUpdateRequired) { Changes++; }
        public string DoActions(string actionType, string actionData) { Actions.Add(actionType + ":" + actionData); return "1"; }
        /// <summary>
        /// The block number is dropped, so both overloads log to the same Actions list.
        /// </summary>
        public string DoActions(string actionType, string actionData, int blockNo) { return DoActions(actionType, actionData); }
        public void OnMinimalSizeChanged() { }
        public bool StartCommJob(JobRequestData rd) { return true; }
        /// <summary>
        /// Null unless the test has set Data.
        /// </summary>
        public InstanceVariables GetOnlineDeviceData() { return Data; }
        public bool AssistantMode() { return false; }
        public int FdtAppId() { return 0; }
    }
}
