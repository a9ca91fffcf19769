using System;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// The setup assistant (function 29) online, against the device stand-in: each page sends its changes on forward.
	public class SetupAssistantOnlineTests : IDisposable
	{
		private readonly Frame frame = new Frame();

		// ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
		public void Dispose()
		{
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
		}

		// The device uploaded, then the assistant: the application page's new medium type (solids) and the
		// output mapping the page derives from it reach the device on forward; the adjustment page stores
		// the comparison curve; the language of the last page reaches the device when the assistant ends.
		[Fact]
		public void SetupAssistantDownloadsThePagesToTheDevice()
		{
			DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/p3_10162.xml"));
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
			IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
			bus.Devices[0].SetG3(1108, "VU8;VU8", "9;9");   // PV/SV codes the application page corrects
			Assert.True(frame.Connect(dtm, bus));
			Assert.True(frame.Upload(dtm));
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 29, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			{
				form.Show();
				Application.DoEvents();
				Control assi = Assistant(view);
				Forward(assi);
				Assert.Equal("ApplicationPage", Page(assi).GetType().Name);
				First<ComboBox>(assi.Controls.Find("sgDropdownListType", true)[0]).SelectedIndex = 1;
				Forward(assi);
				Assert.Equal("AdjustmentInterfacePage", Page(assi).GetType().Name);
				Assert.StartsWith("1;", bus.Devices[0].GetG3(1106));
				Assert.Equal("2;0", bus.Devices[0].GetG3(1108));
				Forward(assi);
				Assert.Equal("AdditionalPage", Page(assi).GetType().Name);   // no false signal page for solids
				ComboBox language = First<ComboBox>(assi.Controls.Find("page", true)[0]);
				language.SelectedIndex = language.Items.Count - 1;
				int chosen = ((ZALVAREN.EddDtmSuite.sgControls.sgDropdownList)language.Parent).CurrentValueId;
				((Button)assi.Controls.Find("cmdFwd", true)[0]).PerformClick();
				Assert.True(Frame.WaitFor(() => bus.Devices[0].GetG3(1105) == chosen.ToString(), 30000), string.Join("\n", frame.Events));
			}
		}
	}
}
