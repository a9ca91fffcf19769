using System;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;

namespace Gui.Tests
{
	// Hardware exchange (function 23) against the device stand-in: the intro page reads the new electronics,
	// the manual page writes the old device's values into them, the restore page downloads the DTM's data set.
	public class HwExchangeAssistantTests : IDisposable
	{
		private readonly Frame frame = new Frame();
		private DeviceStandIn.DeviceBus bus;

		// ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
		public void Dispose()
		{
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
		}

		private static string page(Control assistant)
		{
			return assistant.Controls.Find("page", true)[0].GetType().Name;
		}

		private static TextBox text(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				TextBox box = c as TextBox ?? text(c);
				if (box != null) return box;
			}
			return null;
		}

		// Forward, then wait while the page's job runs.
		private static void forward(Control assistant)
		{
			Button fwd = (Button)assistant.Controls.Find("cmdFwd", true)[0];
			fwd.PerformClick();
			Frame.WaitFor(() => fwd.Enabled, 30000);
		}

		// The old P3 device's data set is uploaded into the DTM, then the electronics are exchanged: the new
		// ones come without name and tag.
		private IDtm exchangedP3()
		{
			bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/p3_10162.xml"));
			IDtm dtm = online("10162");
			Assert.True(frame.Upload(dtm));
			bus.Devices[0].SetG3(2, "VCHAR[20]", "");
			bus.Devices[0].SetG3(1005, "VCHAR[32];VCHAR[32]", ";");
			return dtm;
		}

		private IDtm online(string type)
		{
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonYes\"/></FDT>";
			IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", type, type, "planningEngineer", 1033);
			Assert.True(frame.Connect(dtm, bus));
			return dtm;
		}

		// Runs the assistant as the frame opens it: selection "manual", the old device's name entered (checked
		// in the device by name()), then the restore page's choice; returns which restore choices it offered.
		private string run(IDtm dtm, Func<string> name)
		{
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 23, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			{
				form.Show();
				Control assi = view.Controls.Find("panelAssistent", true)[0].Controls["Assistent"];
				// forward waits for the read of the new electronics
				Assert.True(Frame.WaitFor(() => assi.Controls.Find("cmdFwd", true)[0].Enabled, 30000), string.Join("\n", frame.Events));
				forward(assi);
				((RadioButton)assi.Controls.Find("rbManual", true)[0]).Checked = true;
				forward(assi);
				text(assi.Controls.Find("sgName", true)[0]).Text = "Old sensor";
				forward(assi);
				Assert.Equal("Old sensor", name());
				Assert.Equal("RestoreDataPage", page(assi));
				string restore = "" + assi.Controls.Find("rbStandard", true)[0].Enabled + assi.Controls.Find("rbNone", true)[0].Enabled;
				while (page(assi) != "FinalPage")
					forward(assi);
				// the last page uploads the new electronics into the DTM, then the view closes with the assistant
				((Button)assi.Controls.Find("cmdFwd", true)[0]).PerformClick();
				Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("CloseActiveXControlRequest")), 30000), string.Join("\n", frame.Events));
				return restore;
			}
		}

		[Fact]
		public void ManualEntryAndTheDtmsDataSetReachTheNewElectronics()
		{
			Assert.Equal("TrueTrue", run(exchangedP3(), () => bus.Devices[0].GetG3(2)));
			Assert.StartsWith("LT-300;", bus.Devices[0].GetG3(1005));
		}

		// A P2 device (its own exchange job and manual page) and no data set of the old device in the DTM:
		// only "no restore" is offered, the tag stays as the new electronics have it.
		[Fact]
		public void P2ElectronicsWithoutTheOldDataSetGetOnlyTheManualEntry()
		{
			bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/plics10061.xml"));
			bus.Devices[0].SetVvo(true, 6, "0,0", "ASCII[8]", "NEW");
			Assert.Equal("FalseTrue", run(online("10061"), () => bus.Devices[0].GetVvo(true, 9, "")));
			Assert.Equal("NEW", bus.Devices[0].GetVvo(true, 6, "0,0"));
		}
	}
}
