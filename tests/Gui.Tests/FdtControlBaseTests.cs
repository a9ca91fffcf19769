/*
 * Tests the FdtControlBase plumbing with no frame running. FakeCore acts as the DTM core and its
 * container, and Screen is a minimal subclass that records what the base class hands it. The first
 * test runs the lifecycle in order: Init registers the GUI and fetches the context, the core
 * pushes instance data through the registered IDtmGui, a nested callback is tried during the
 * screen's own outgoing message, and PrepareToRelease unregisters. The second test shows that
 * malformed call XML stops Init before registration. FakeCore's Guis dictionary is the state that
 * both sides touch and the assertions inspect.
 */
using System.Collections.Generic;
using Jigfdt.Fdt100;
using VVO.EddDtmSuite.Runtime;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class FdtControlBaseTests
    {
        // The DTM core as the frame hands it to a user interface: it keeps the context and the
        // registered GUIs and answers "GetContext".
        class FakeCore : IDtm, IDtmCore, IFdtContainer
        {
            /// <summary>
            /// Serialized afresh on every GetContext, so the values the test sets before Init are
            /// the ones the screen receives.
            /// </summary>
            public DtmContext Context = new DtmContext();
            /// <summary>
            /// Keyed by invoke id. A second registration under the same id overwrites the first,
            /// and UnRegisterGui removes the entry, so an empty dictionary after release shows the
            /// screen unregistered itself.
            /// </summary>
            public Dictionary<string, IDtmGui> Guis = new Dictionary<string, IDtmGui>();
            /// <summary>
            /// Holds the applicationId of the last registration. The test expects "1", the
            /// functionId of OfflineParameterize.
            /// </summary>
            public string AppId;
            /// <summary>
            /// When false, RegisterGui refuses and Guis stays unchanged.
            /// </summary>
            public bool Register = true;

            public IFdtContainer GetFdtContainer() { return this; }
            public bool RegisterGui(string invokeId, string applicationId, IDtmGui gui, bool sendFunctionChanged)
            {
                if (!Register) return false;
                Guis[invokeId] = gui;
                AppId = applicationId;
                return true;
            }
            public bool UnRegisterGui(string invokeId, bool sendFunctionChanged) { return Guis.Remove(invokeId); }
            public string SendPrivateMessage(string messageType, string messageData)
            {
                // Calls back into the GUI registered as "id1" while the screen's own message is
                // still being handled. That GUI's answer becomes the answer to the screen's
                // message. Without an "id1" entry the indexer throws KeyNotFoundException.
                if (messageType == "CallBack")
                    return Guis["id1"].CallbackMessageString("SetPersistenceState", "1");
                return messageType == "GetContext" ? Context.Serialize() : "0";
            }
            public string GetXmlSchemaPath() { return ""; }
            public bool LockDataSet(string systemTag) { return true; }
            public bool SaveRequest(string systemTag) { return true; }
            public bool UnlockDataSet(string systemTag) { return true; }
            // IDtm: the frame's calls are not part of these tests.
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

        class Screen : FdtControlBase
        {
            public bool Initialised;
            public InstanceVariables Received;
            /// <summary>
            /// Initialised is true only if the base class had already set context and dictionary
            /// when it called this hook.
            /// </summary>
            protected override bool addFdtAxInit() { Initialised = context != null && dictionary != null; return true; }
            protected override void instanceDataChanged(InstanceVariables data) { Received = data; }
            /// <summary>
            /// Exposes the protected sendMessageToBoString, with empty message data.
            /// </summary>
            public string Ask(string type) { return sendMessageToBoString(type, ""); }
        }

        const string OfflineParameterize = "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"1\"/></FDT>";

        // The frame opens a screen: it registers with the core, gets the context and then takes
        // the core's messages (here new instance data).
        [Fact]
        public void ScreenRegistersAndReceivesTheCoresMessages()
        {
            FakeCore core = new FakeCore();
            core.Context.DtmPath = System.IO.Path.GetTempPath();
            core.Context.LanguageId = "1033";
            core.Context.DeviceTypeId = "170610";
            Screen screen = new Screen();

            Assert.True(screen.Init("id1", OfflineParameterize, core));
            Assert.True(screen.Initialised);
            Assert.Equal("1", core.AppId);

            InstanceVariables data = new InstanceVariables();
            Assert.Equal("1", core.Guis["id1"].CallbackMessageString("SetInstanceData", data.Serialize()));
            Assert.NotNull(screen.Received);

            // While the screen's own call to the core runs, a message back from the core is refused.
            Assert.Equal("0", screen.Ask("CallBack"));
            // The same callback now succeeds, so the refusal held only while the screen's call was
            // running.
            Assert.Equal("1", core.Guis["id1"].CallbackMessageString("SetPersistenceState", "1"));

            Assert.True(screen.PrepareToRelease());
            Assert.Empty(core.Guis);
        }

        // A function call that is not FDT function call XML is refused before the core is asked.
        [Fact]
        public void WrongFunctionCallIsRefused()
        {
            FakeCore core = new FakeCore();
            // This root element lacks the FDT element and schema namespaces of a real function
            // call.
            Assert.False(new Screen().Init("id1", "<DTM_FdtFunctionCall/>", core));
            Assert.Empty(core.Guis);
        }
    }
}
