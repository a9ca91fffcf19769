using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FrameStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.sgControls;

namespace Gui.Tests
{
    // The sensor assistants as MainView starts them: AssistentSensorControl picks
    // the navigator from the assistant name; this test plays MainView, answering the actions and comm jobs
    // the pages send and handing the device's results back through CallbackMessage.
    public class SensorAssistantTests : IDisposable
    {
        /// <summary>
        /// Every user message the frame shows is answered with buttonOk, so dialogs never block a
        /// test.
        /// </summary>
        private readonly Frame frame = new Frame { DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>" };
        private readonly DtmContext context = new DtmContext();
        /// <summary>
        /// Texts come from the language folder under the installation path; the message assertions
        /// look up the same ids through this dictionary.
        /// </summary>
        private readonly TextProvider dictionary = new TextProvider(Path.Combine(new VendorSpecifics.Installation("").InstallPath, "language"));
        /// <summary>
        /// Holds, in send order, "id request" for each action and the job type name for each comm
        /// job.
        /// </summary>
        private readonly List<string> sent = new List<string>();
        private bool finished, dataChanged;
        private object result;
        private AssistentSensorControl assistant;
        private Form form;

        public SensorAssistantTests()
        {
            context.SpecificFunctionContext.FdtContainer = frame;
            // 1033 is the English (US) locale id.
            dictionary.LoadTextStorage(1033);
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private Control start(string name, InstanceVariables data)
        {
            form = new Form();
            assistant = new AssistentSensorControl { Dock = DockStyle.Fill };
            form.Controls.Add(assistant);
            form.Show();
            // Both handlers log the request and answer "1" to every action and comm job. They are
            // attached before Initialize, so they are already in place when the first page is
            // built.
            assistant.OnAction += (object s, string id, string request, ref string answer) => { sent.Add(id + " " + request); answer = "1"; };
            assistant.OnStartCommJob += (object s, JobRequestData rd, ref string answer) => { sent.Add(rd.JobType.ToString()); answer = "1"; };
            // The download flag is ignored; only the end, the changed flag and the result are kept
            // for assertions.
            assistant.OnAssistentFinished += (s, changed, res, download) => { finished = true; dataChanged = changed; result = res; };
            // The same data set is passed for both variable arguments.
            assistant.Initialize(context, new Parameters(), data, data, new ViewSettings(), 0, dictionary, name, new Pages(), 0);
            return page();
        }

        private Control page()
        {
            // Searches all descendants and takes the first control named "page", which is the page
            // currently shown.
            return assistant.Controls.Find("page", true)[0];
        }

        private void forward()
        {
            ((Button)assistant.Controls.Find("cmdFwd", true)[0]).PerformClick();
        }

        /// <summary>
        /// Plays the device's reply: the job type goes in as its enum name, Success as an int, and
        /// data as the job-specific payload.
        /// </summary>
        private void answer(CommJob.JobTypes job, int success, object data)
        {
            assistant.CallbackMessage("ServiceCallback", new CommServiceResult { JobType = job.ToString(), Success = success, SpecificData = data });
        }

        /// <summary>
        /// Joins the text of c and all its descendants, depth first, with "|"; for example, a page
        /// "A" with one label "Counts: 812" gives "A|Counts: 812".
        /// </summary>
        private static string texts(Control c)
        {
            string all = c.Text;
            foreach (Control child in c.Controls)
                all += "|" + texts(child);
            return all;
        }

        /// <summary>
        /// Each name becomes one Int variable, so data() with no names gives an empty set.
        /// </summary>
        private static InstanceVariables data(params string[] names)
        {
            InstanceVariables data = new InstanceVariables();
            foreach (string name in names)
                data.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int));
            return data;
        }

        // Each assistant name MainView hands over opens its own navigator's first page.
        [Theory]
        [InlineData("StartLockAssistent", typeof(LockUnlockPin))]
        [InlineData("StartUnlockP3Assistent", typeof(LockUnlockPin))]
        [InlineData("StartLockedForVerifyP3Assistent", typeof(LockUnlockVerifyString))]
        [InlineData("StartOffsetCorrectionAssistent", typeof(OffsetCorrectionPage1))]
        [InlineData("StartCurrentCalibrationAssistent", typeof(CurrentCalibrationIntro))]
        [InlineData("StartCalibrationAssistent", typeof(CalibrationInfo))]
        [InlineData("StartNullCalibrationAssistent", typeof(CalibrationNullGetCounts))]
        public void NameOpensItsNavigatorsFirstPage(string name, Type firstPage)
        {
            // Every case gets a WeighCalibrationMode variable, so one data set serves all the
            // navigators.
            Assert.IsType(firstPage, start(name, data("WeighCalibrationMode")));
        }

        // An assistant name without a navigator: Initialize has nothing to run and fails (MainView only hands over known names).
        [Fact]
        public void UnknownNameHasNoNavigator()
        {
            // start has already created the form before Initialize throws, so Dispose still has a
            // form to close.
            Assert.Throws<NullReferenceException>(() => start("StartWhateverAssistent", data()));
        }

        // Locking: the PIN goes to the P3 locking job; a wrong PIN the device refuses is reported and
        // the PIN page stays; the right one locks and ends the assistant.
        [Fact]
        public void LockWithPinReportsWrongPin()
        {
            context.Plattform = context.FunctionNameSpace = "P3";
            context.DeviceTypeId = "11063";
            // The device starts unlocked, so this assistant runs the locking path.
            context.OnlineInfo.LockState = DtmContext.DeviceLockStates.Unlocked;
            ((sgTextBox)start("StartLockP3Assistent", data()).Controls.Find("sgPin", true)[0]).CurrentValue = "1234";
            forward();
            // The first thing sent is the LockUnlock action carrying the maskShow XML for the
            // entered PIN.
            Assert.Equal("LockUnlock " + SilFunctions.GetLockActionXml(SilFunctions.Actions.maskShow, "1234"), sent[0]);

            // Events counted beforehand, so the refusal message must be the single event at index
            // dialogs.
            int dialogs = frame.Events.Count;
            // The job itself succeeds (1), but the device's locking payload reports a refusal.
            answer(CommJob.JobTypes.lockingP3, 1, new CsrLocking { Success = false });
            Assert.False(finished);
            Assert.Equal(dialogs + 1, frame.Events.Count);
            Assert.Contains(dictionary.Text("msmith_sId_270"), frame.Events[dialogs]);
            Assert.IsType<LockUnlockPin>(page());

            // The PIN box still holds "1234", so forward sends it again for the second, accepted
            // attempt.
            forward();
            answer(CommJob.JobTypes.lockingP3, 1, new CsrLocking { Success = true });
            Assert.True(finished);
            Assert.True(dataChanged);
            Assert.Null(result);
        }

        // Current calibration starts its comm job, the device's replies move it through both
        // points to the final page, whose "end" closes the job and the assistant.
        [Fact]
        public void CurrentCalibrationRunsItsJob()
        {
            start("StartCurrentCalibrationAssistent", data());
            forward();
            // Forward on the intro page starts the calibration comm job and sends nothing else.
            Assert.Equal(new[] { "currentOutputCalibration" }, sent);
            // Each progress reply moves the assistant one step. Forward follows the first two
            // replies only, because the third reply already lands on the final page.
            foreach (string reply in new[] { "initStep1Resp", "initStep2Resp", "initStep3Resp" })
            {
                assistant.CallbackMessage("ServiceCallbackProgress", new ProgressInfo { JobType = CommJob.JobTypes.currentOutputCalibration, AdditionalInformation = reply });
                if (reply != "initStep3Resp")
                    forward();
            }
            Assert.IsType<CurrentCalibrationFinal>(page());
            forward();
            // The job completion after the final forward ends the assistant without marking the
            // data as changed.
            answer(CommJob.JobTypes.currentOutputCalibration, 1, null);
            Assert.True(finished);
            Assert.False(dataChanged);
            // Forward on the final page sends the calibration end action as the last request.
            Assert.EndsWith("<calibration action=\"end\"/>", sent[sent.Count - 1]);
        }

        // The ProTrac null calibration collects the count rate; the measured counts reach
        // the final page and the assistant ends.
        [Fact]
        public void NullCalibrationCollectsCounts()
        {
            context.Plattform = "P2";
            start("StartNullCalibrationAssistent", data());
            forward();
            // The first request is the GetCounts action for the Nullrate data collection.
            Assert.StartsWith("GetCounts <DataCollect PageName=\"Nullrate\"", sent[0]);
            // The payload reports 812 counts, which the next page must show.
            answer(CommJob.JobTypes.dataCollect, 1, "<DataCollect CollectedCounts=\"812\" TaraDifference=\"3\"/>");
            Assert.IsType<CalibrationNullInfo>(page());
            Assert.Contains("Counts: 812", texts(page()));
            // Forward on the info page ends the assistant with no further job.
            forward();
            Assert.True(finished);
        }

        // The echo curve storage assistant takes the recording settings (timed interval) and
        // starts the storage with its job; the device's modification date comes back in the data set.
        [Fact]
        public void EchoCurveStorageSendsItsJob()
        {
            context.Plattform = "P3";
            context.FunctionNameSpace = "P3FMCW";
            context.DeviceTypeId = "20063";
            List<string> names = new List<string> { "EchoStorage_TriggerUnit", "LastModificationDate", "DeviceUnits_PhysicalValueUnit" };
            // Every parameterless P3Functions method named GetParNameEchoStorage… is invoked on
            // the P3FMCW function object and returns a variable name, so the data set holds each
            // echo-storage variable the pages read.
            foreach (System.Reflection.MethodInfo m in typeof(P3Functions).GetMethods())
                if (m.Name.StartsWith("GetParNameEchoStorage") && m.GetParameters().Length == 0)
                    names.Add((string)m.Invoke(DtmMethodsBase.GetFunctionsByNamespace("P3FMCW"), null));
            InstanceVariables echoData = data(names.ToArray());
            // A 60 s sample time, which must show up in the download XML.
            echoData.GetVariable("EchoCurveStorageBaseRecordingConfiguration_SampleTime_s").ValueInt = 60;

            Assert.IsType<DeviceTrendP3Page2>(start("StartEchoCurveStorageAssistent", echoData));
            forward();
            Assert.IsType<DeviceTrendPageFinal>(page());
            forward();
            // After both forwards, the first request is the StartRecording download for the echo
            // curve storage.
            Assert.StartsWith("EchoCurveStorage <EchoCurveStorage selection=\"StartRecording\"><Download ", sent[0]);
            Assert.Contains("EchoCurveStorageBaseRecordingConfiguration_SampleTime_s=\"60\"", sent[0]);

            answer(CommJob.JobTypes.echoCurveStorage, 1, "<EchoCurveStorage modificationDate=\"2026-12-14 05:10\"/>");
            Assert.True(finished);
            Assert.True(dataChanged);
            // The modification date from the device's reply is written into the returned data
            // set's LastModificationDate.
            Assert.Equal("2026-12-14 05:10", ((InstanceVariables)result).GetVariable("LastModificationDate").ValueStr);
        }
    }
}
