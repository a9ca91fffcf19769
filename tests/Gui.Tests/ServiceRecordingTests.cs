using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;

namespace Gui.Tests
{
	// Service recording of MainView (function 12), offered by the FMCW family (type 10169) online, on the device stand-in.
	public class ServiceRecordingTests : IDisposable
	{
		private readonly Frame frame = new Frame();
		private IDtm dtm;

		public void Dispose()
		{
			if (dtm != null) dtm.PrepareToRelease();
		}

		private static ToolBarButton button(ToolBar toolBar, int imageIndex)
		{
			foreach (ToolBarButton b in toolBar.Buttons)
				if (b.ImageIndex == imageIndex) return b;
			return null;
		}

		// a click on a toolbar button, as the toolbar raises it
		private static void click(ToolBar toolBar, ToolBarButton b)
		{
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(b) });
		}

		// Start (toolbar) records the device's echo curves and the DTM trend of its measured values to ServiceRecord_<type>_<time> in the service record folder of
		// the start options; End closes the record and the zip tool (stubs/CreateServiceZipFile) packs it into <record>.zip.
		[Fact]
		public void ServiceRecordingRecordsEchoCurvesAndZipsTheRecord()
		{
			DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/fmcw10169.xml"));
			DtmStartOptions options = new DtmStartOptions();
			options.Read("", "ZALVAREN");
			DateTime started = DateTime.Now.AddSeconds(-1);
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
			// the install folder (HKLM Path, else the assemblies' folder) is this test folder, whose Bin holds the zip tool
			using (Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\ZALVAREN\ZALVARENDTM2"))
			{
				object path = reg.GetValue("Path");
				reg.SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
				dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10169", "10169", "planningEngineer", 1033);
				if (path != null) reg.SetValue("Path", path); else reg.DeleteValue("Path");
			}
			Assert.True(frame.Connect(dtm, bus));
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			{
				form.Show();
				ToolBar toolBar = (ToolBar)view.Controls.Find("toolBar1", true)[0];
				ServiceRecordingControl panel = (ServiceRecordingControl)view.Controls.Find("panelServiceRecording", true)[0];
				ToolBarButton start = button(toolBar, 16), end = button(toolBar, 17);
				Assert.True(Frame.WaitFor(() => start.Visible && start.Enabled && view.Controls.Find("panelPage", true)[0].Controls.Count > 0, 30000), string.Join("\n", frame.Events));

				click(toolBar, start);
				Assert.True(panel.Checked && end.Enabled && !start.Enabled);
				FileInfo echo = null;
				Assert.True(Frame.WaitFor(() => (echo = new DirectoryInfo(options.ServiceRecordPath).GetFiles("ServiceRecord_10169_*.ech3").FirstOrDefault(f => f.LastWriteTime >= started)) != null
					&& echo.Length > 1000, 30000), string.Join("\n", frame.Events));

				string record = Path.Combine(echo.DirectoryName, Path.GetFileNameWithoutExtension(echo.Name));
				// the DTM trend of the measured values beside the echo curves
				Assert.True(Frame.WaitFor(() => File.Exists(record + TrendFileBase.DtmTrendExt) && new FileInfo(record + TrendFileBase.DtmTrendExt).Length > 0, 30000), string.Join("\n", frame.Events));
				click(toolBar, end);
				Assert.True(Frame.WaitFor(() => File.Exists(record + ".zip") && new FileInfo(record + ".zip").Length > 0 && !panel.Checked && start.Enabled, 30000), string.Join("\n", frame.Events));
				Frame.WaitFor(() => false, 1000);
				string unzipped = Path.Combine(Path.GetTempPath(), "svcrec_" + Guid.NewGuid().ToString("N"));
				ZipFile.ExtractToDirectory(record + ".zip", unzipped);
				Assert.Equal(File.ReadAllBytes(echo.FullName), File.ReadAllBytes(Path.Combine(unzipped, echo.Name)));
				Directory.Delete(unzipped, true);
				EchoFileV2 recorded = new EchoFileV2 { Filepath = echo.DirectoryName, Filename = Path.GetFileNameWithoutExtension(echo.Name), Fileext = echo.Extension };
				Assert.True(recorded.Open() && recorded.Length > 0);
				recorded.Close();
				foreach (string f in Directory.GetFiles(echo.DirectoryName, Path.GetFileName(record) + ".*"))
					File.Delete(f);
			}
		}

		// Only families that offer it (ServiceRecordingAvailable) show the recording: the P3 type 10162 online has neither
		// the panel nor the toolbar buttons.
		[Fact]
		public void ServiceRecordingIsNotOfferedByTheP3Type()
		{
			DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/p3_10162.xml"));
			frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
			dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
			Assert.True(frame.Connect(dtm, bus));
			Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
			using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
			{
				form.Show();
				Assert.True(Frame.WaitFor(() => view.Controls.Find("panelPage", true)[0].Controls.Count > 0, 30000), string.Join("\n", frame.Events));
				ToolBar toolBar = (ToolBar)view.Controls.Find("toolBar1", true)[0];
				Assert.False(button(toolBar, 16).Visible || view.Controls.Find("panelServiceRecording", true)[0].Visible);
			}
		}
	}
}
