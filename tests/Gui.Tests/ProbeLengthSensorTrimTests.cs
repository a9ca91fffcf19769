using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// Probe length calculation and sensor trim of the P3 type online, against the device stand-in.
	public class ProbeLengthSensorTrimTests : IDisposable
	{
		private readonly Frame frame = new Frame();
		private Form window;
		private readonly DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/p3_10162.xml"));

		// ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
		public void Dispose()
		{
			if (window != null) window.Dispose();
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
		}

		private IDtm connected()
		{
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
			IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
			Assert.True(frame.Connect(dtm, bus));
			return dtm;
		}

		// The setup assistant's device data page with a new length chosen: the auto button starts the device's
		// calculation (165), which the device reports done, with the given result (167: valid, length).
		private Control calculate(IDtm dtm, string result)
		{
			bus.Devices[0].SetG3(167, "VU8;VFLT32", result);
			Assert.True(frame.Upload(dtm));
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 29, frame.NewInvokeId())).InnerControl;
			window = UserInterfaceHost.Window(view.Parent, "test");
			window.Show();
			Application.DoEvents();
			Control assi = Assistant(view);
			Assert.Equal("DeviceDataPage", assi.Controls.Find("page", true)[0].GetType().Name);
			First<ComboBox>(assi.Controls.Find("sgDropdownListSL", true)[0]).SelectedIndex = 0;
			((Button)assi.Controls.Find("buttonAuto", true)[0]).PerformClick();
			return assi;
		}

		// A valid measured length shows as the new length, and forward writes it to the probe (1111).
		[Fact]
		public void MeasuredProbeLengthIsWrittenOnForward()
		{
			Control assi = calculate(connected(), "1;1.75");
			var newLength = (ZALVAREN.EddDtmSuite.sgControls.sgTextBox)assi.Controls.Find("sgTextBoxNewSL", true)[0];
			Assert.True(Frame.WaitFor(() => newLength.CurrentValue.StartsWith("1.75"), 30000), newLength.CurrentValue);
			((Button)assi.Controls.Find("cmdFwd", true)[0]).PerformClick();
			Assert.True(Frame.WaitFor(() => bus.Devices[0].GetG3(1111) == "1.75", 30000), bus.Devices[0].GetG3(1111));
		}

		// A result the device marks not valid is refused with a message; the probe length stays as it was.
		[Fact]
		public void InvalidProbeLengthIsRefused()
		{
			Control assi = calculate(connected(), "0;1.75");
			Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("UserDialog")), 30000), string.Join("\n", frame.Events));
			Button fwd = (Button)assi.Controls.Find("cmdFwd", true)[0];
			fwd.PerformClick();
			Assert.True(Frame.WaitFor(() => fwd.Enabled && assi.Controls.Find("page", true)[0].GetType().Name == "ApplicationPage", 30000));
			Assert.Equal("1", bus.Devices[0].GetG3(1111));
		}

		// Sensor trim low from the device functions page's button: the view's blocking job ends once the device reports
		// the trim (1350) done.
		[Fact]
		public void SensorTrimLowRunsUntilTheDeviceIsDone()
		{
			IDtm dtm = connected();
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			{
				form.Show();
				FieldInfo pending = view.GetType().GetField("pendingCommJob", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.True(Frame.WaitFor(() => First<TextBox>(view, "LT-300") != null, 30000), string.Join("\n", frame.Events));
				ClickPageButton(ShowPage(view, "Device functions"), "Run sensor trim");   // SensorTrim 0: low
				Assert.NotNull(pending.GetValue(view));
				Assert.True(Frame.WaitFor(() => pending.GetValue(view) == null, 30000), string.Join("\n", frame.Events));
			}
		}
	}
}
