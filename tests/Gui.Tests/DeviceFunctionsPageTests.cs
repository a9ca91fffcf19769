using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// The buttons of the device functions page (P2 10061, P3 10162/10169) and of the P2 false signal suppression
	// page, clicked in function 12 against the device stand-in: each starts its assistant or device action, whose
	// request reaches the bus.
	public class DeviceFunctionsPageTests : IDisposable
	{
		private readonly Frame frame = new Frame();
		private Form window;
		private DeviceStandIn.Device device;
		private Control view;

		// closes the view as a frame does (the DTM no longer calls it) and ends the DTMs' cyclic jobs and timers
		public void Dispose()
		{
			if (view != null) ((IDtmActiveXControl)view.Parent).PrepareToRelease();
			if (window != null) window.Dispose();
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
		}

		// The type online in function 12 with its example bus (questions answered Yes), once the upload (P2: and the
		// echo upload that follows it) has ended: the view hands job results to an assistant only when running.
		// Returns the page of the tree node.
		private Panel open(string type, string node = "Device functions")
		{
			DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData",
				type == "10061" ? "plics10061.xml" : type == "10162" ? "p3_10162.xml" : "fmcw10169.xml"));
			device = bus.Devices[0];
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonYes\"/></FDT>";
			IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", type, type, "planningEngineer", 1033);
			Assert.True(frame.Connect(dtm, bus));
			view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
			window = UserInterfaceHost.Window(view.Parent, "test");
			window.Show();
			Assert.True(Frame.WaitFor(() => Find<Button>(view, "cmdApply").Enabled && running(), 30000), string.Join("\n", frame.Events));
			return ShowPage(view, node);
		}

		// The view is in its running state.
		private bool running()
		{
			return view.GetType().GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view).ToString() == "running";
		}

		// Waits until the device record holds the value.
		private void busHolds(int index, string value)
		{
			Assert.True(Frame.WaitFor(() => device.GetG3(index) == value, 30000), index + ": " + device.GetG3(index) + "\n" + string.Join("\n", frame.Events));
		}

		// The view runs a blocking job.
		private bool jobPending()
		{
			return view.GetType().GetField("pendingCommJob", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view) != null;
		}

		// Clicks the page's button: the blocking job it starts runs to its end (its progress reaches 100), its progress
		// box goes and the view is free. Returns the frame's events from the click on.
		private List<string> runToEnd(Panel page, string button)
		{
			int events = frame.Events.Count;
			ClickPageButton(page, button);
			Assert.True(jobPending());
			Assert.True(Frame.WaitFor(() => frame.Events.FindIndex(events, e => e.EndsWith(" 100 False")) >= 0 && !jobPending(), 30000), string.Join("\n", frame.Events));
			Assert.False(Find<Panel>(view, "panelCommunication").Visible);
			return frame.Events.GetRange(events, frame.Events.Count - events);
		}

		// Forward on the assistant's last page, which ends it.
		private void finish(Control assi)
		{
			((Button)assi.Controls.Find("cmdFwd", true)[0]).PerformClick();
			Assert.True(Frame.WaitFor(() => Assistant(view) == null, 30000), string.Join("\n", frame.Events));
		}

		// Types into the sg text box of this name on the assistant's page.
		private static void enter(Control page, string name, string text)
		{
			Inner<TextBox>(page.Controls.Find(name, true)[0]).Text = text;
		}

		// The page's field of this variable.
		private static Control field(Control parent, string id)
		{
			foreach (Control c in parent.Controls)
			{
				Control found = id.Equals(c.Tag) ? c : field(c, id);
				if (found != null) return found;
			}
			return null;
		}

		// Lock and SIL lock of an unlocked device: the PIN goes to the device's lock action (SilAction: action, PIN)
		// and the assistant ends.
		[Theory]
		[InlineData("10162", "Lock")]
		[InlineData("10169", "SIL lock")]
		public void LockSendsThePin(string type, string button)
		{
			ClickPageButton(open(type), button);
			Control assi = Assistant(view);
			Assert.Equal("LockUnlockPin", Page(assi).GetType().Name);
			enter(Page(assi), "sgPin", "1234");
			finish(assi);
			busHolds(1041, "25;1234");
		}

		// Locked for verify on a device not locked for verify: its verify string is refused, the device is told
		// so (verification failed) and the assistant ends on the error page.
		[Fact]
		public void LockedForVerifyRefusedEndsTheVerification()
		{
			ClickPageButton(open("10169"), "Locked for verify");
			Control assi = Assistant(view);
			Assert.Equal("LockUnlockVerifyString", Page(assi).GetType().Name);
			Forward(assi);
			Assert.Equal("LockUnlockInfo", Page(assi).GetType().Name);
			finish(assi);
			busHolds(1041, "6;0");
		}

		// Activating and deactivating SIL, each confirmed, send their SIL actions.
		[Fact]
		public void SilActivationAndDeactivationReachTheDevice()
		{
			Panel page = open("10169");
			ClickPageButton(page, "Activate SIL");
			busHolds(1041, "1;0");
			Assert.True(Frame.WaitFor(() => !jobPending(), 30000));
			ClickPageButton(page, "Deactivate SIL");
			busHolds(1041, "2;0");
		}

		// Proof test: the device's test starts and, once the device reports it done, the job ends without a failure message
		// and the view is free.
		[Fact]
		public void ProofTestRunsUntilTheDeviceIsDone()
		{
			Assert.DoesNotContain(runToEnd(open("10169"), "Proof test"), e => e.StartsWith("UserDialog"));
		}

		// Current output calibration: both measured currents (mA) reach the device in uA; the final page shows the output current.
		[Fact]
		public void CurrentCalibrationWritesBothPoints()
		{
			ClickPageButton(open("10162"), "Current output calibration");
			Control assi = Assistant(view);
			Forward(assi);
			enter(Page(assi), "sgCurrent", "4.01");
			Forward(assi);
			enter(Page(assi), "sgCurrent", "19.99");
			Forward(assi);
			busHolds(174, "4010;19990");
			Assert.Equal("CurrentCalibrationFinal", Page(assi).GetType().Name);
			finish(assi);
		}

		// Offset correction: the entered distance against the measured one (130: 1.43 m) gives the new offset (156).
		[Fact]
		public void OffsetCorrectionWritesTheOffset()
		{
			ClickPageButton(open("10162"), "Offset correction");
			Control assi = Assistant(view);
			Forward(assi);
			enter(Page(assi), "sgTextBoxDist", "1.4");
			Forward(assi);
			Assert.True(Frame.WaitFor(() => device.GetG3(156) != "0", 30000), string.Join("\n", frame.Events));
			Assert.Equal(-0.03, double.Parse(device.GetG3(156), System.Globalization.CultureInfo.InvariantCulture), 4);
			Forward(assi);
			finish(assi);
		}

		// Linearisation by percent values, as each family names its scaling: the finished assistant downloads the
		// table (its first record 1200 is written).
		[Theory]
		[InlineData("10162")]
		[InlineData("10169")]
		public void LinearisationDownloadsTheTable(string type)
		{
			ClickPageButton(open(type), "Linearisation");
			Control assi = Assistant(view);
			Assert.Equal("LinearizationAssistentPage1", Page(assi).GetType().Name);
			string table = device.GetG3(1200);
			Find<RadioButton>(Page(assi), "radioButtonPercent").Checked = true;
			for (int step = 0; step < 4; step++)
				Forward(assi);
			Assert.Equal("LinAssiFinal", Page(assi).GetType().Name);
			finish(assi);
			Assert.True(Frame.WaitFor(() => device.GetG3(1200) != table, 30000), device.GetG3(1200) + "\n" + string.Join("\n", frame.Events));
		}

		// The P3 resets, each confirmed: the selected parameter reset (factory settings) and the fixed ones run until the
		// device reports them done; the view is free again.
		[Theory]
		[InlineData("Run reset")]
		[InlineData("Reset min/max distance")]
		[InlineData("Reset min/max reliability")]
		[InlineData("Reset min/max electronics temperature")]
		[InlineData("Reset min/max sensor temperature")]
		[InlineData("Reset HART device state")]
		public void ResetRunsUntilTheDeviceIsDone(string button)
		{
			runToEnd(open("10169"), button);
		}

		// False signal suppression of both families: the chosen action and distance go to the device's
		// create/extend command (1019).
		[Theory]
		[InlineData("10162", "FalseSignalFunctionDistance", "2;1.5")]
		[InlineData("10169", "FalseSignalManualAction_Distance", "1;1.5")]
		public void FalseSignalActionSendsItsCommand(string type, string distance, string command)
		{
			Panel page = open(type);
			if (type == "10162")
				Inner<ComboBox>(field(page, "FalseSignalFunctionSel")).SelectedIndex = 1;   // 2
			Inner<TextBox>(field(page, distance)).Text = "1.5";
			ClickPageButton(page, "Run false signal action");
			busHolds(1019, command);
		}

		// Comtest: the DTM opens its link to the Comtest program and reports the connected device.
		[Fact]
		public void ComtestOpensTheLink()
		{
			Panel page = open("10162");
			VVOExchange.ServerConnectionPointClass before = VVOExchange.ServerConnectionPointClass.Current;
			ClickPageButton(page, "Comtest");
			Assert.True(Frame.WaitFor(() => VVOExchange.ServerConnectionPointClass.Current != before, 30000));
			Assert.True(VVOExchange.ServerConnectionPointClass.Current.DeviceConnected);
		}

		// P2 reset of the number on the page (5, the tag): once the device reports the reset done, the view reads the
		// device again (the tag it holds now) and is free.
		[Fact]
		public void P2ResetReadsTheDeviceAgain()
		{
			Panel page = open("10061");
			device.SetVvo(true, 6, "0,0", "ASCII[8]", "Sensor");
			runToEnd(page, "Reset");
			Assert.NotNull(First<TextBox>(ShowPage(view, "Identification"), "Sensor"));
		}

		// P2 offset correction: after the reflector distance its own step (the parameter reset notice) starts the
		// job, which writes offset = entered - measured + old (2 - 1.5 + 0); the assistant ends with an upload and
		// the view holds the new offset.
		[Fact]
		public void P2OffsetCorrectionWritesTheOffsetOfTheEnteredDistance()
		{
			ClickPageButton(open("10061"), "Offset correction");
			Control assi = Assistant(view);
			Forward(assi);
			enter(Page(assi), "sgTextBoxDist", "2");
			Forward(assi);
			Assert.Equal("OffsetCorrectionPage3", Page(assi).GetType().Name);
			Forward(assi);
			Assert.Equal("0.5", device.GetVvo(true, 17, "0"));
			Assert.Equal("OffsetCorrectionPage4", Page(assi).GetType().Name);
			Forward(assi);
			finish(assi);
			object data = view.GetType().GetField("devData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
			Assert.Equal(0.5, ((ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables)data).GetVariable("Offset").ValueDbl, 6);
		}

		// The P2 false signal suppression page's button, answered Yes, sends the false signal action with the page's
		// values (action 1: up to the distance) to the device.
		[Fact]
		public void P2FalseSignalButtonSendsTheActionToTheDevice()
		{
			Panel page = open("10061", "False signal suppression");
			Assert.True(Frame.WaitFor(() => page.Controls[0].Enabled, 30000), string.Join("\n", frame.Events));
			Inner<TextBox>(Find<Control>(page, "editField2")).Text = "2.5";   // the page's second field is the distance
			ClickPageButton(page, "Execute");
			Assert.True(Frame.WaitFor(() => device.GetVvo(true, 84, "2") == "2.5", 30000), string.Join("\n", frame.Events));
			Assert.Equal("1", device.GetVvo(true, 84, "0"));
		}
	}
}
