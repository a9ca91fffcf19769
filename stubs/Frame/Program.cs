// Stand-in for the FDT frame application's user: starts one DTM from the command line.
//   Frame.exe <ProgId> <manufacturerId> <deviceTypeId> <subDeviceType> [userLevel] [languageId] [--device <bus.xml>]
//             [--gateway <deviceTypeId> --address <busAddress>] [--function <id>]
// runs the start sequence of a new instance and prints the DTM's function menu and parameters; with
// --device the DTM is first connected to the device stand-in's bus and uploads the device; with --gateway
// a gateway DTM of that type is connected to the bus instead and the DTM, placed at the address below
// the gateway's channel, is connected to that channel; with --function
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
			string functionId = option(args, "--function"), busFile = option(args, "--device");
			string gateway = option(args, "--gateway"), address = option(args, "--address");
			int function = functionId != null ? int.Parse(functionId) : 0;
			if (args.Count < 4)
			{
				Console.Error.WriteLine("Frame.exe <ProgId> <manufacturerId> <deviceTypeId> <subDeviceType> [userLevel] [languageId] [--device <bus.xml>] [--gateway <deviceTypeId> --address <busAddress>] [--function <id>]");
				return 2;
			}
			Frame frame = new Frame();
			try
			{
				string userLevel = args.Count > 4 ? args[4] : "planningEngineer";
				int languageId = args.Count > 5 ? int.Parse(args[5]) : 1033;
				IDtm parent = gateway != null ? frame.StartNew(args[0], "gw1", args[1], gateway, gateway, userLevel, languageId) : null;
				IDtm dtm = frame.StartNew(args[0], "dtm1", args[1], args[2], args[3], userLevel, languageId);
				if (busFile != null)
				{
					DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(busFile);
					bool connected = parent == null ? frame.Connect(dtm, bus)
						: frame.Connect(parent, bus) && frame.ConnectBelow("gw1/VVOCommunication", "dtm1", dtm, address ?? "0");
					if (!(connected && frame.Upload(dtm)))
						Console.Error.WriteLine("Upload from the device failed");
				}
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

		// The value of the command-line option, taken out of the arguments; null when it is not given.
		static string option(List<string> args, string name)
		{
			int at = args.IndexOf(name);
			if (at < 0 || at + 1 >= args.Count)
				return null;
			string value = args[at + 1];
			args.RemoveRange(at, 2);
			return value;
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
