using System;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// Hardware exchange (function 23) against the device stand-in: the intro page reads the new electronics,
	// the manual page (or the file page, from a service file) writes the old device's values into them, the
	// restore page downloads the DTM's data set (or the DTM file page a data file's).
	public class HwExchangeAssistantTests : IDisposable
	{
		private readonly Frame frame = new Frame();
		private DeviceStandIn.DeviceBus bus;

		// ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
		public void Dispose()
		{
			foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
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

		// Runs the assistant as the frame opens it: the selection's mode, the input on the page it leads to
		// (enter), then the restore page's choice (restore, if given); returns which restore choices it offered.
		private string run(IDtm dtm, string mode, Action<Control> enter, Action<Control> restore = null)
		{
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 23, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			{
				form.Show();
				Control assi = Assistant(view);
				// forward waits for the read of the new electronics
				Assert.True(Frame.WaitFor(() => assi.Controls.Find("cmdFwd", true)[0].Enabled, 30000), string.Join("\n", frame.Events));
				Forward(assi);
				((RadioButton)assi.Controls.Find(mode, true)[0]).Checked = true;
				Forward(assi);
				enter(assi);
				Forward(assi);
				Assert.Equal("RestoreDataPage", Page(assi).GetType().Name);
				string offered = "" + assi.Controls.Find("rbStandard", true)[0].Enabled + assi.Controls.Find("rbNone", true)[0].Enabled;
				if (restore != null) restore(assi);
				while (Page(assi).GetType().Name != "FinalPage")
					Forward(assi);
				// the last page uploads the new electronics into the DTM, then the view closes with the assistant
				((Button)assi.Controls.Find("cmdFwd", true)[0]).PerformClick();
				Assert.True(Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("CloseActiveXControlRequest")), 30000), string.Join("\n", frame.Events));
				return offered;
			}
		}

		private static void enterName(Control assi)
		{
			First<TextBox>(assi.Controls.Find("sgName", true)[0]).Text = "Old sensor";
		}

		// Answers the modal dialogs the DTM opens once the frame lets it: a file dialog with the next file
		// and Open, a message box with Yes.
		private static Timer answer(params string[] files)
		{
			var next = new System.Collections.Generic.Queue<string>(files);
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms)
				{
					if (!f.Modal) continue;
					if (f.Text == "Open")
						Views.AnswerFileDialog(f, next.Dequeue(), "Open");
					else
						f.DialogResult = DialogResult.Yes;
					return;
				}
			};
			timer.Start();
			return timer;
		}

		private static void clickOpen(Control assi)
		{
			((Button)assi.Controls.Find("buttonOpen", true)[0]).PerformClick();
		}

		[Fact]
		public void ManualEntryAndTheDtmsDataSetReachTheNewElectronics()
		{
			Assert.Equal("TrueTrue", run(exchangedP3(), "rbManual", enterName));
			Assert.Equal("Old sensor", bus.Devices[0].GetG3(2));
			Assert.StartsWith("LT-300;", bus.Devices[0].GetG3(1005));
		}

		// A P2 device (its own exchange job and manual page) and no data set of the old device in the DTM:
		// only "no restore" is offered, the tag stays as the new electronics have it.
		[Fact]
		public void P2ElectronicsWithoutTheOldDataSetGetOnlyTheManualEntry()
		{
			bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/plics10061.xml"));
			bus.Devices[0].SetVvo(true, 6, "0,0", "ASCII[8]", "NEW");
			Assert.Equal("FalseTrue", run(online("10061"), "rbManual", enterName));
			Assert.Equal("Old sensor", bus.Devices[0].GetVvo(true, 9, ""));
			Assert.Equal("NEW", bus.Devices[0].GetVvo(true, 6, "0,0"));
		}

		// A P2 device whose data set was uploaded into the DTM before the exchange: the DTM's data set is
		// restored into the new electronics.
		[Fact]
		public void P2DataSetOfTheDtmReachesTheNewElectronics()
		{
			bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/plics10061.xml"));
			IDtm dtm = online("10061");
			Assert.True(frame.Upload(dtm));
			bus.Devices[0].SetVvo(true, 6, "0,0", "ASCII[8]", "NEW");
			Assert.Equal("TrueTrue", run(dtm, "rbManual", enterName));
			Assert.Equal("LT-101", bus.Devices[0].GetVvo(true, 6, "0,0"));
		}

		// File mode: the old device's service file goes into the new electronics; then its data set is
		// restored from a data file of the DTM instead of the DTM's own.
		[Fact]
		public void ServiceFileAndDataFileReachTheNewElectronics()
		{
			string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hwex_backup.dtm3");
			InstanceVariables set = new InstanceVariables();
			set.Variables.Add(new InstanceVariable("SubDeviceType", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "10162" });
			set.Variables.Add(new InstanceVariable("DeviceTag", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "LT-FILE" });
			System.IO.File.WriteAllText(data, set.Serialize());
			string service = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../TestData/service_10162.xml");
			IDtm dtm = exchangedP3();
			Assert.True(dtm.PrivateDialogEnabled(true));	// the frame lets the DTM open its file dialogs
			using (answer(System.IO.Path.GetFullPath(service), data))
				run(dtm, "rbFile", clickOpen, a =>
				{
					((RadioButton)a.Controls.Find("rbFile", true)[0]).Checked = true;
					Forward(a);
					clickOpen(a);
				});
			Assert.Equal("Sensor from file", bus.Devices[0].GetG3(2));
			Assert.StartsWith("LT-FILE;", bus.Devices[0].GetG3(1005));
		}
	}
}
