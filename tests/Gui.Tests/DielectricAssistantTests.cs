using System;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// The dielectric constant assistant of the P3 type online, against the device stand-in.
	public class DielectricAssistantTests : IDisposable
	{
		private readonly Frame frame = new Frame();

		// ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
		public void Dispose()
		{
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
		}

		private DeviceStandIn.Device device;
		private Control view;

		// 10162 online in function 12 with the calculation's result in the device (675: valid, value), then the
		// assistant started by the device functions page's button; the distance is entered on the action page and sent
		// on forward; returns the assistant.
		private Control startAndSendDistance(out Form form, string result)
		{
			DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/p3_10162.xml"));
			device = bus.Devices[0];
			device.SetG3(675, "VU8;VFLT32", result);
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
			IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
			Assert.True(frame.Connect(dtm, bus));
			view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
			form = UserInterfaceHost.Window(view.Parent, "test");
			form.Show();
			Assert.True(Frame.WaitFor(() => First<TextBox>(view, "LT-300") != null, 30000), string.Join("\n", frame.Events));
			ClickPageButton(ShowPage(view, "Device functions"), "Dielectric constant");
			Control assi = Assistant(view);
			Assert.Equal("DielectricCalculateActionP3", Page(assi).GetType().Name);
			First<TextBox>(Page(assi).Controls.Find("sgTextBoxDistSensor", true)[0]).Text = "0.5";
			((Button)assi.Controls.Find("cmdFwd", true)[0]).PerformClick();
			// the calculation started with the distance and the device reported it done
			Assert.True(Frame.WaitFor(() => device.GetG3(674) == "0;0.5", 30000), device.GetG3(674) + "\n" + string.Join("\n", frame.Events));
			return assi;
		}

		private double erValue()
		{
			object data = view.GetType().GetField("devData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
			return ((ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables)data).GetVariable("ERValue").ValueDbl;
		}

		// The pipe calculation (674) reads its result (675) once the device reports the action done; the result
		// page writes the value back (305) and it lands in the data set's ERValue.
		[Fact]
		public void CalculatedDielectricConstantReachesDeviceAndDataSet()
		{
			Form form;
			Control assi = startAndSendDistance(out form, "1;2.5");
			using (form)
			{
				Assert.True(Frame.WaitFor(() => Page(assi).GetType().Name == "DielectricCalculateResultP3", 30000), string.Join("\n", frame.Events));
				Assert.Equal("2.500", First<TextBox>(Page(assi).Controls.Find("sgTextBoxErValue", true)[0]).Text);
				((Button)assi.Controls.Find("cmdFwd", true)[0]).PerformClick();
				Assert.True(Frame.WaitFor(() => device.GetG3(305) == "2.5", 30000), string.Join("\n", frame.Events));
				Assert.True(Frame.WaitFor(() => Assistant(view) == null, 30000));
				Assert.Equal(2.5, erValue());
			}
		}

		// A result the device marks invalid fails the job: the action page stays, nothing is written back.
		[Fact]
		public void InvalidResultKeepsTheActionPage()
		{
			Form form;
			Control assi = startAndSendDistance(out form, "0;1");   // not valid
			using (form)
			{
				Button fwd = (Button)assi.Controls.Find("cmdFwd", true)[0];
				Assert.True(Frame.WaitFor(() => fwd.Enabled, 30000));
				Assert.Equal("DielectricCalculateActionP3", Page(assi).GetType().Name);
				Assert.Equal("1", device.GetG3(305));
				Assert.Equal(1.0, erValue());
			}
		}
	}
}
