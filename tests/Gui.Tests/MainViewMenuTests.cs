using System;
using System.IO;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
	// The menu jobs of MainView, clicked as the options menu wires them, against the device stand-in.
	public class MainViewMenuTests : IDisposable
	{
		private const string ok = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
		private readonly Frame frame = new Frame();
		private readonly DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/p3_10162.xml"));
		private IDtm dtm;

		// ends the DTM's cyclic jobs, which would otherwise call into this test's closed view
		public void Dispose()
		{
			if (dtm != null) dtm.PrepareToRelease();
		}

		private void start()
		{
			frame.DialogAnswer = ok;
			dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
		}

		// Function 12 online, shown until the device's tag is on the page.
		private Control openOnline(out Form form)
		{
			Assert.True(frame.Connect(dtm, bus));
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
			form = UserInterfaceHost.Window(view.Parent, "test");
			form.Show();
			Assert.True(Frame.WaitFor(() => First<TextBox>(view, "LT-300") != null, 30000), string.Join("\n", frame.Events));
			return view;
		}

		// The options menu: service login, -, export, import, -, service recording, -, load all, -, change address.
		private static Menu options(Control view)
		{
			foreach (ToolBarButton button in ((ToolBar)view.Controls.Find("toolBar1", true)[0]).Buttons)
				if (button.DropDownMenu != null && button.DropDownMenu.MenuItems.Count == 10)
					return button.DropDownMenu;
			return null;
		}

		// Load all reads the whole data set from the device: a value changed in the device shows up.
		[Fact]
		public void LoadAllReadsTheDevicesValues()
		{
			start();
			Form form;
			Control view = openOnline(out form);
			using (form)
			{
				bus.Devices[0].SetG3(1005, "VCHAR[32];VCHAR[32]", "LT-301;Level sensor 162");
				options(view).MenuItems[7].PerformClick();
				Assert.True(Frame.WaitFor(() => First<TextBox>(view, "LT-301") != null, 30000), string.Join("\n", frame.Events));
				Assert.Contains("fdt:tag=\"LT-301\"", ((IDtmParameter)dtm).GetParameters(""));
			}
		}

		// Export writes the data set to the data file named in the save dialog; the import assistant's reader
		// takes it back as a data set of this device type.
		[Fact]
		public void ExportWritesTheDataFile()
		{
			start();
			string file = Path.Combine(Path.GetTempPath(), "menu_export.dtm2");
			File.Delete(file);
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 1, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			using (Timer timer = new Timer { Interval = 200 })
			{
				form.Show();
				timer.Tick += (s, e) =>
				{
					foreach (Form f in Application.OpenForms)
						if (f.Modal && f.Text == "Save As")
						{
							Views.AnswerFileDialog(f, file, "Save");
							return;
						}
				};
				timer.Start();
				options(view).MenuItems[2].PerformClick();
			}
			Assert.True(File.Exists(file));
			var data = (ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables)ZALVAREN.EddDtmSuite.GenericSerialization.ReadObjectFromXml(file, typeof(ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables));
			Assert.Equal("10162", data.GetVariable("SubDeviceType").ValueStr);
			Assert.Contains("fdt:tag=\"" + data.GetVariable("DeviceTag").ValueStr + "\"", ((IDtmParameter)dtm).GetParameters(""));
		}
	}
}
