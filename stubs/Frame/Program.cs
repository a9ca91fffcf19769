// Stand-in for the FDT frame application's user: starts one DTM from the command line.
//   Frame.exe <ProgId> <manufacturerId> <deviceTypeId> <subDeviceType> [userLevel] [languageId]
// runs the start sequence of a new instance and prints the DTM's function menu and parameters.
using System;
using Jigfdt.Fdt100;

namespace FrameStandIn
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.Error.WriteLine("Frame.exe <ProgId> <manufacturerId> <deviceTypeId> <subDeviceType> [userLevel] [languageId]");
				return 2;
			}
			Frame frame = new Frame();
			try
			{
				IDtm dtm = frame.StartNew(args[0], "dtm1", args[1], args[2], args[3], args.Length > 4 ? args[4] : "planningEngineer", args.Length > 5 ? int.Parse(args[5]) : 1033);
				Console.WriteLine(dtm.GetFunctions(Frame.OperationPhaseXml("engineering")));
				IDtmParameter parameters = dtm as IDtmParameter;
				if (parameters != null) Console.WriteLine(parameters.GetParameters(""));
				dtm.PrepareToRelease();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
			finally
			{
				foreach (string line in frame.Events) Console.Error.WriteLine(line);
			}
			return 0;
		}
	}
}
