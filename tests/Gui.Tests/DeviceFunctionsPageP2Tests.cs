using System;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// The buttons of the P2 type's device functions page (install data), clicked in function 12 against the example bus.
	public class DeviceFunctionsPageP2Tests : IDisposable
	{
		private readonly Frame frame = new Frame();
		private readonly DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/plics10061.xml"));
		private Form window;
		private Control view;

		// ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
		public void Dispose()
		{
			if (window != null) window.Dispose();
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
		}

		private DeviceStandIn.Device device { get { return bus.Devices[0]; } }

		// 10061 online in function 12 (questions answered Yes), the tree's node of that text selected.
		private void open(string node)
		{
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonYes\"/></FDT>";
			IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10061", "10061", "planningEngineer", 1033);
			Assert.True(frame.Connect(dtm, bus));
			view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
			window = UserInterfaceHost.Window(view.Parent, "test");
			window.Show();
			Assert.True(Frame.WaitFor(() => Find<Button>(view, "cmdApply").Enabled, 30000), string.Join("\n", frame.Events));
			// the echo upload that follows the upload ends first: the view hands job results to an assistant only when running
			Assert.True(Frame.WaitFor(() => view.GetType().GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view).ToString() == "running", 30000));
			select(node);
		}

		private void select(string node)
		{
			TreeView tree = Find<TreeView>(view, "treeView1");
			foreach (TreeNode n in tree.Nodes)
				if (n.Text == node) tree.SelectedNode = n;
		}

		// Reset of the number on the page (5, the tag): the device's action item is set; once the device has reset
		// (its tag back to the default), the view reads the device again and shows the new tag.
		[Fact]
		public void ResetSetsTheActionItemAndReadsTheDeviceAgain()
		{
			open("Device functions");
			First<Button>(view, "Reset").PerformClick();
			Assert.True(Frame.WaitFor(() => device.GetVvo(true, 60, "5,0,0") == "1", 30000), string.Join("\n", frame.Events));
			device.SetVvo(true, 6, "0,0", "ASCII[8]", "Sensor");
			device.SetVvo(true, 60, "5,0,0", "UBYTE", "0");
			select("Identification");
			Assert.True(Frame.WaitFor(() => First<TextBox>(Find<Panel>(view, "panelPage"), "Sensor") != null, 30000), string.Join("\n", frame.Events));
		}

		// Offset correction of a P2 device: after the reflector distance its own step (the parameter reset notice)
		// starts the job, which writes offset = entered - measured + old (2 - 1.5 + 0); the assistant ends with an
		// upload and the view holds the new offset.
		[Fact]
		public void OffsetCorrectionWritesTheOffsetOfTheEnteredDistance()
		{
			open("Device functions");
			First<Button>(view, "Offset correction").PerformClick();
			Control assi = Assistant(view);
			Forward(assi);
			First<TextBox>(Page(assi).Controls.Find("sgTextBoxDist", true)[0]).Text = "2";
			Forward(assi);
			Assert.Equal("OffsetCorrectionPage3", Page(assi).GetType().Name);
			Forward(assi);
			Assert.Equal("0.5", device.GetVvo(true, 17, "0"));
			Assert.Equal("OffsetCorrectionPage4", Page(assi).GetType().Name);
			Forward(assi);
			Forward(assi);
			Assert.True(Frame.WaitFor(() => Assistant(view) == null, 30000));
			object data = view.GetType().GetField("devData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
			Assert.Equal(0.5, ((ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables)data).GetVariable("Offset").ValueDbl, 6);
		}
	}
}
