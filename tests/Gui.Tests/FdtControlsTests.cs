/*
 * Opens several FDT controls through Init, as a frame would: About, ServiceLogin, device, slave
 * and DTM address changes, VvoPassword and CommTest. The nested Frame class serves at once as
 * core, container, dialog host, ActiveX host, topology and parameter source. Most tests follow the
 * same path. Init gets a function-call XML built by call(). Any communication job the control
 * posted is answered by serializing a CommServiceResult and passing it to the GUI's
 * ServiceCallback. The control is then shown in a Form and its WinForms children are driven
 * directly. Frame records sent messages, dialogs, close requests and the last job, and the
 * assertions read these.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Jigfdt.Fdt100;
using Microsoft.Win32;
using VVO.EddDtmSuite.Runtime;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static Gui.Tests.Views;

namespace Gui.Tests
{
    // The FDT controls beside MainView, opened the way a frame opens them, with a core that
    // answers the GUI's private messages and a frame that answers message dialogs.
    public class FdtControlsTests
    {
        /// <summary>
        /// A single object answers every frame-side interface. GetDtmForSystemTag returns the
        /// object itself, so calls meant for child DTMs land here too.
        /// </summary>
        class Frame : IDtm, IDtmCore, IFdtContainer, IFdtDialog, IFdtActiveX, IFdtTopology, IDtmParameter
        {
            /// <summary>
            /// The constructor fills in the path and language, and each test adds the device type,
            /// connection state, DTM state or vendor it needs.
            /// </summary>
            public DtmContext Context = new DtmContext();
            /// <summary>
            /// The last GUI that registered. Tests call its CallbackMessageString to deliver job
            /// results. It is null after UnRegisterGui.
            /// </summary>
            public IDtmGui Gui;
            /// <summary>
            /// Each private message is recorded as "type:data", and GetChildNodes calls as
            /// "GetChildNodes:path", so tests can check what was asked and what was not.
            /// </summary>
            public List<string> Sent = new List<string>();
            /// <summary>
            /// Each user message XML passed to UserDialog is recorded, so the count equals the
            /// number of dialogs the control raised.
            /// </summary>
            public List<string> Dialogs = new List<string>();
            /// <summary>
            /// An empty list means the control never asked the frame to close it.
            /// </summary>
            public List<string> Closed = new List<string>();
            /// <summary>
            /// Holds only the most recent NewCommJob, replaced by each new one. An unchanged
            /// SpecificData after a click therefore means no new request was sent.
            /// </summary>
            public JobRequestData Job;

            public Frame()
            {
                // Sets DtmPath to the install path that VendorSpecifics.Installation reports for
                // an empty argument, rather than a temporary folder.
                Context.DtmPath = new VendorSpecifics.Installation("").InstallPath;
                Context.LanguageId = "1033";
            }
            public IFdtContainer GetFdtContainer() { return this; }
            public bool RegisterGui(string invokeId, string applicationId, IDtmGui gui, bool sendFunctionChanged) { Gui = gui; return true; }
            public bool UnRegisterGui(string invokeId, bool sendFunctionChanged) { Gui = null; return true; }
            public string SendPrivateMessage(string messageType, string messageData)
            {
                Sent.Add(messageType + ":" + messageData);
                if (messageType == "GetContext") return Context.Serialize();
                if (messageType == "GetOfflineData")
                {
                    // The answer holds exactly three ASCII variables, DeviceBmp, PasswordVVO and
                    // PasswordVV, each with an empty string value.
                    InstanceVariables data = new InstanceVariables();
                    foreach (string name in new[] { "DeviceBmp", "PasswordVVO", "PasswordVV" })
                        data.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "" });
                    return data.Serialize();
                }
                // HART is the bus type; the device address test expects bustype="HART" in the job
                // it posts.
                if (messageType == "GetBusType") return "HART";
                // The job is stored and accepted with "1" but never run. The test plays its result
                // back itself through ServiceCallback.
                if (messageType == "NewCommJob") { Job = JobRequestData.DeSerialize(messageData); return "1"; }
                // Every other message type answers "0", including SetZalvarenService.
                return "0";
            }
            public string UserDialog(string systemTag, string userMessage)
            {
                Dialogs.Add(userMessage);
                // The dialog is answered OK by inserting resultMessage="buttonOk" right after the
                // element name. A message without "<FDTUserMessage " followed by a space comes
                // back unchanged.
                return userMessage.Replace("<FDTUserMessage ", "<FDTUserMessage resultMessage=\"buttonOk\" ");
            }
            public bool CloseActiveXControlRequest(string invokeId) { Closed.Add(invokeId); return true; }
            public bool OpenActiveXControlRequest(string systemTag, string functionCall) { return true; }
            // The topology has one child DTM on every channel; the frame object stands for it too.
            public string ChildParameters = "";
            public string GetChildNodes(string systemTag, string channelPath)
            {
                Sent.Add("GetChildNodes:" + channelPath);
                // Always answers with one child, child1, whatever channel path is asked for. The
                // path is still recorded in Sent.
                return "<FDT xmlns=\"x-schema:DTMSystemTagListSchema.xml\"><DtmChildList><DtmSystemTagList><DtmSystemTag systemTag=\"child1\"/></DtmSystemTagList></DtmChildList></FDT>";
            }
            public IDtm GetDtmForSystemTag(string systemTag) { return this; }
            public bool ReleaseDtmForSystemTag(string systemTag) { return true; }
            public string CreateChild(string deviceType, string channelPath) { return ""; }
            public bool DeleteChild(string systemTag, string channelPath) { return false; }
            public string GetDtmInfoList() { return ""; }
            public string GetParentNodes(string systemTag) { return ""; }
            public bool MoveChild(string systemTag, string destinationchannelPath) { return false; }
            public string GetParameters(string parameterPath) { return ChildParameters; }
            public bool SetParameters(string parameterPath, string xmlDocument) { return false; }
            public string GetXmlSchemaPath() { return ""; }
            public bool LockDataSet(string systemTag) { return true; }
            public bool SaveRequest(string systemTag) { return true; }
            public bool UnlockDataSet(string systemTag) { return true; }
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

        /// <summary>
        /// Builds the function-call XML for functionId. The tests use 19 for About, 20 for
        /// ServiceLogin, 28 and 22 for the device and slave address changes, 21 for the DTM
        /// address, 18 for VvoPassword and 24 for CommTest.
        /// </summary>
        static string call(int functionId)
        {
            return "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"" + functionId + "\"/></FDT>";
        }

        // A shown form, so that buttons take clicks.
        static Form show(Control control)
        {
            // Button.PerformClick does nothing unless the button can be selected, which needs a
            // visible, enabled control on a shown form.
            Form form = new Form();
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            // Processes pending window messages so handles and layout exist before the test
            // touches the children.
            Application.DoEvents();
            return form;
        }

        // The licence key entry of About checks the key before it is stored: a key whose last
        // group is not its checksum is refused with a message and nothing is written.
        [Fact]
        public void AboutRefusesALicenceKeyWithAWrongChecksum()
        {
            Frame frame = new Frame();
            frame.Context.DtmVendor.ShortName = "ZALVAREN";
            About about = new About();
            Assert.True(about.Init("id1", call(19), frame));
            using (Form form = show(about))
            {
                // The stored licence is read first, so the equality after the click proves nothing
                // was written, whether or not a licence was already present.
                string stored = Licence.ReadFirstLicence("ZALVAREN");
                Inner<TextBox>(Find<Control>(about, "sgLicence")).Text = "abcd-1234-abcd-1234-0000";
                Button button = Find<Button>(about, "btLicence");
                // The button must be enabled, or the click below would do nothing and the
                // assertions would pass vacuously.
                Assert.True(button.Enabled);
                button.PerformClick();

                Assert.Single(frame.Dialogs);
                Assert.Contains("devB_sId_327", frame.Dialogs[0]);
                Assert.Equal(stored, Licence.ReadFirstLicence("ZALVAREN"));
            }
        }

        // The service login refuses a wrong password with a message: the DTM user stays and the
        // dialog stays open.
        [Fact]
        public void ServiceLoginRefusesAWrongPassword()
        {
            Frame frame = new Frame();
            ServiceLogin login = new ServiceLogin();
            Assert.True(login.Init("id1", call(20), frame));
            using (Form form = show(login))
            {
                Find<TextBox>(login, "txtPw").Text = "wrong";
                Find<Button>(login, "cmdOk").PerformClick();
                Assert.Single(frame.Dialogs);
                // Asserting on Sent, not on the dialog alone, shows that no login was passed to
                // the core.
                Assert.DoesNotContain(frame.Sent, m => m.StartsWith("SetZalvarenService"));
                Assert.Empty(frame.Closed);
            }
        }

        // The address change of a HART device (not P3) reads the current address and offers the
        // addresses 0..15; the change is offered only once another address is picked.
        [Fact]
        public void ChangeDeviceAddressOffersTheHartAddressRange()
        {
            Frame frame = new Frame();
            frame.Context.DeviceTypeId = "10061";
            // Online with device type 10061. Init itself posts the read job, before the control is
            // shown.
            frame.Context.ConnectionState = DtmContext.ConnectionStates.Online;
            FdtControlChangeDeviceAddress control = new FdtControlChangeDeviceAddress();
            Assert.True(control.Init("id1", call(28), frame));
            Assert.Contains("subJob=\"getAddress\" bustype=\"HART\"", frame.Job.SpecificData);

            CommServiceResult result = new CommServiceResult();
            result.JobType = CommJob.JobTypes.changeDeviceAddress.ToString();
            // The owner id is copied from the posted job, so the result answers that request.
            result.OwnerId = frame.Job.OwnerId;
            result.Finished = "1";
            result.Success = 1;
            // The device reports address 3, which becomes the dropdown's current value.
            result.SpecificData = "<ChangeDeviceAddress address=\"3\" loopCurrentMode=\"0\" />";
            frame.Gui.CallbackMessageString("ServiceCallback", result.Serialize());

            ZALVAREN.EddDtmSuite.sgControls.sgDropdownList address = Find<ZALVAREN.EddDtmSuite.sgControls.sgDropdownList>(control, "sgAddr");
            ComboBox list = Inner<ComboBox>(address);
            // 16 entries, address 0 at index 0 up to "15" at index 15.
            Assert.Equal(16, list.Items.Count);
            Assert.Equal("15", list.Items[15]);
            Assert.Equal("3", address.CurrentValue);
            Control change = control.Controls.Find("sgButtonChangeAddress", true)[0];
            Assert.False(change.Enabled);

            // Picking any address other than the read 3 enables the change button.
            list.SelectedItem = "5";
            Assert.True(change.Enabled);
        }
    
        // The access protection reads the device's password state, then writes new passwords;
        // a password shorter than six characters is refused before anything is sent.
        [Fact]
        public void VvoPasswordRefusesAShortPassword()
        {
            Frame frame = new Frame();
            VvoPassword control = new VvoPassword();
            Assert.True(control.Init("id1", call(18), frame));
            // Init posts an upload that reads the device's password state.
            Assert.Equal("<req mode=\"upload\"/>", frame.Job.SpecificData);
            CommServiceResult result = new CommServiceResult();
            result.JobType = "vvoPassword";
            result.Finished = "1";
            result.Success = 1;
            // Both password states are 1. The control then shows the six asterisks checked below.
            result.SpecificData = new CsrVvoPassword { PwVvo = 1, PwVv = 1 };
            frame.Gui.CallbackMessageString("ServiceCallback", result.Serialize());
            using (Form form = show(control))
            {
                TextBox password = Inner<TextBox>(Find<Control>(control, "sgPwDtm"));
                Assert.Equal("******", password.Text);
                // Seven characters with the spaces but five without. The test expects a refusal,
                // so the length rule counts the trimmed text.
                password.Text = " abc12 ";
                Find<Button>(control, "cmdApply").PerformClick();
                Assert.Single(frame.Dialogs);
                // The job is unchanged, so the refused entry sent nothing.
                Assert.Equal("<req mode=\"upload\"/>", frame.Job.SpecificData);

                password.Text = "abc123";
                Find<Button>(control, "cmdApply").PerformClick();
                // Both passwords get the one typed value, with savePw="0".
                Assert.Equal("<req mode=\"download\" newVvoPw=\"abc123\" newVvPw=\"abc123\" savePw=\"0\" />", frame.Job.SpecificData);
            }
        }

        // A short password typed under Activated does not stop turning the protection off.
        [Fact]
        public void VvoPasswordTurnsOffAfterAShortPasswordWasTyped()
        {
            Frame frame = new Frame();
            VvoPassword control = new VvoPassword();
            Assert.True(control.Init("id1", call(18), frame));
            CommServiceResult result = new CommServiceResult { JobType = "vvoPassword", Finished = "1", Success = 1, SpecificData = new CsrVvoPassword { PwVvo = 1, PwVv = 1 } };
            frame.Gui.CallbackMessageString("ServiceCallback", result.Serialize());
            using (Form form = show(control))
            {
                Inner<TextBox>(Find<Control>(control, "sgPwDtm")).Text = "abc";
                // Deactivated sends empty passwords, so the short text typed above is not checked
                // (no dialog).
                Find<RadioButton>(control, "rbDeactivated").Checked = true;
                Find<Button>(control, "cmdApply").PerformClick();
                Assert.Empty(frame.Dialogs);
                Assert.Equal("<req mode=\"download\" newVvoPw=\"\" newVvPw=\"\" savePw=\"0\" />", frame.Job.SpecificData);
            }
        }

        // The communication test lists the parameters of the shipped xml\vvoparameterp2v2.xml and asks for
        // the selected one with as many indices as it has; empty index boxes are sent as 0.
        [Fact]
        public void CommTestUploadsTheSelectedParameter()
        {
            Frame frame = new Frame();
            // CommTest is opened with the DTM state set online.
            frame.Context.DtmState = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtTypes.FdtStates.online;
            FdtControlCommTest control = new FdtControlCommTest();
            Assert.True(control.Init("id1", call(24), frame));
            using (Form form = show(control))
            {
                ComboBox list = Find<ComboBox>(control, "lstParameter");
                // FindString selects the first entry whose text begins with "Device tag".
                list.SelectedIndex = list.FindString("Device tag");     // 6, two indices
                Find<TextBox>(control, "txtIdx1").Text = "3";
                Assert.False(Find<TextBox>(control, "txtIdx2").Enabled);
                Find<Button>(control, "cmdUpload").PerformClick();
                // The test expects "6;0;3" for the index box holding 3 and the disabled second
                // box.
                Assert.Equal(CommJob.JobTypes.singleVvoParameterUpload, frame.Job.JobType);
                Assert.Equal("<VvoUpload ParameterData=\"6;0;3\" />", frame.Job.SpecificData);
                // The upload button stays disabled after the click, while the posted job has no
                // result yet.
                Assert.False(Find<Button>(control, "cmdUpload").Enabled);
            }
        }
    
        // The slave address change first takes over the channel; on a HART channel without the
        // extended range the old address can then be picked from 0..15.
        [Fact]
        public void ChangeSlaveAddressOffersTheHartChannelRange()
        {
            Frame frame = new Frame();
            // Online with device type 240000. Init's first job asks to check the communication
            // path.
            frame.Context.DeviceTypeId = "240000";
            frame.Context.ConnectionState = DtmContext.ConnectionStates.Online;
            FdtControlChangeSlaveAddress control = new FdtControlChangeSlaveAddress();
            Assert.True(control.Init("id1", call(22), frame));
            Assert.Equal(CsrChangeSlaveAddress.GuiStates.checkCommunicationPath, CsrChangeSlaveAddress.DeSerialize(frame.Job.SpecificData).GuiState);

            CommServiceResult result = new CommServiceResult();
            result.JobType = CommJob.JobTypes.changeSlaveAddress.ToString();
            result.OwnerId = frame.Job.OwnerId;
            result.Finished = "1";
            result.Success = 1;
            // The result echoes the request's own SpecificData, so the control continues from the
            // state it sent.
            result.SpecificData = frame.Job.SpecificData;
            frame.Gui.CallbackMessageString("ServiceCallback", result.Serialize());

            ComboBox old = Inner<ComboBox>(Find<Control>(control, "sgOld"));
            Assert.Equal(16, old.Items.Count);
            Assert.Equal("15", old.Items[15]);
            // The new-address list is still empty after this first result.
            Assert.Empty(Inner<ComboBox>(Find<Control>(control, "sgNew")).Items);
        }
    
        // The child address list shows the DTMs below the VVO communication channel with their
        // address, name and tag; picking one puts its address into the edit field.
        [Fact]
        public void ChangeDtmAddressListsTheChildDtms()
        {
            Frame frame = new Frame();
            // One child device with bus address 7, tag "LT 1" and name "Sensor A".
            frame.ChildParameters = "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\"><DtmDevice busAddress=\"7\" tag=\"LT 1\">" +
                "<VersionInformation name=\"Sensor A\"/></DtmDevice></FDT>";
            FdtControlChangeDtmAddress control = new FdtControlChangeDtmAddress();
            Assert.True(control.Init("id1", call(21), frame));
            // The children are asked for under a channel path ending in /VVOCommunication.
            Assert.Contains(frame.Sent, m => m.StartsWith("GetChildNodes:") && m.EndsWith("/VVOCommunication"));
            using (Form form = show(control))
            {
                ListView list = Find<ListView>(control, "listViewDtms");
                Assert.Single(list.Items);
                // The columns are address, then name, then tag.
                Assert.Equal(new[] { "7", "Sensor A", "LT 1" }, new[] { list.Items[0].Text, list.Items[0].SubItems[1].Text, list.Items[0].SubItems[2].Text });
                list.Items[0].Selected = true;
                // Processes pending messages so the selection reaches the address field before it
                // is read.
                Application.DoEvents();
                Assert.Equal("7", Find<ZALVAREN.EddDtmSuite.sgControls.sgTextBox>(control, "sgTextBoxAddress").CurrentValue);
            }
        }
    }
}
