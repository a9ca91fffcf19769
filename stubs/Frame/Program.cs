// Stand-in for the FDT frame application's user: starts one DTM from the command line.
//   Frame.exe <ProgId> <manufacturerId> <deviceTypeId> <subDeviceType> [userLevel] [languageId] [--device <bus.xml>] [--function <id>]
// runs the start sequence of a new instance and prints the DTM's function menu and parameters; with
// --device the DTM is first connected to the device stand-in's bus and uploads the device; with --function
// it opens the user interface of that function in a window instead. The window closes when the
// DTM asks to close it, when the user closes it, or after FRAME_CLOSE_AFTER_MS milliseconds when that is set.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jigfdt.Fdt100;

namespace FrameStandIn
{
	static class Program
	{
		[STAThread]
		static int Main(string[] arguments)
		{
			List<string> args = new List<string>(arguments);
			int function = 0;
			int option = args.IndexOf("--function");
			if (option >= 0 && option + 1 < args.Count)
			{
				function = int.Parse(args[option + 1]);
				args.RemoveRange(option, 2);
			}
			string busFile = null;
			option = args.IndexOf("--device");
			if (option >= 0 && option + 1 < args.Count)
			{
				busFile = args[option + 1];
				args.RemoveRange(option, 2);
			}
			if (args.Count < 4)
			{
				Console.Error.WriteLine("Frame.exe <ProgId> <manufacturerId> <deviceTypeId> <subDeviceType> [userLevel] [languageId] [--device <bus.xml>] [--function <id>]");
				return 2;
			}
			Frame frame = new Frame();
			try
			{
				IDtm dtm = frame.StartNew(args[0], "dtm1", args[1], args[2], args[3], args.Count > 4 ? args[4] : "planningEngineer", args.Count > 5 ? int.Parse(args[5]) : 1033);
				if (busFile != null && !(frame.Connect(dtm, DeviceStandIn.DeviceBus.Load(busFile)) && frame.Upload(dtm)))
					Console.Error.WriteLine("Upload from the device failed");
				if (function > 0)
					showFunction(frame, dtm, function);
				else
				{
					Console.WriteLine(dtm.GetFunctions(Frame.OperationPhaseXml("engineering")));
					IDtmParameter parameters = dtm as IDtmParameter;
					if (parameters != null) Console.WriteLine(parameters.GetParameters(""));
				}
				dtm.PrepareToRelease();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine((e.InnerException ?? e).ToString());
				return 1;
			}
			finally
			{
				foreach (string line in frame.Events) Console.Error.WriteLine(line);
			}
			return 0;
		}

		// Opens the function's user interface in a window and runs it until it is closed.
		static void showFunction(Frame frame, IDtm dtm, int function)
		{
			string invokeId = frame.NewInvokeId();
			Control control = UserInterfaceHost.Open(dtm, function, invokeId);
			GenericControl wrapper = control as GenericControl;
			Console.WriteLine("Opened function " + function + ": " + (wrapper != null ? wrapper.InnerControl : control).GetType().FullName);
			using (Form form = UserInterfaceHost.Window(control, "Function " + function, frame, invokeId))
			{
				Timer timer = new Timer();
				timer.Interval = 200;
				DateTime start = DateTime.Now;
				string closeAfter = Environment.GetEnvironmentVariable("FRAME_CLOSE_AFTER_MS");
				timer.Tick += delegate
				{
					if (frame.Events.Contains("CloseActiveXControlRequest " + invokeId)
						|| (!string.IsNullOrEmpty(closeAfter) && (DateTime.Now - start).TotalMilliseconds > int.Parse(closeAfter)))
						form.Close();
				};
				timer.Start();
				Application.Run(form);
				timer.Dispose();
			}
		}
	}
}
