// Stands in for the CONNECT 4 USB adapter driver (COM library VvoUsbComm). It answers from an
// adapter list configured in the environment variable VVOUSBCOMM_CONNECTS, entries separated by
// ';', each "serialNumber,vendorId,productId" (decimal), e.g. "12345678,6383,4660".
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace VvoUsbComm
{
	/// <summary>Status codes returned by OpenUsb.</summary>
	public enum VVOUsbStatus
	{
		vvoUsbSuccess = 0,
		vvoUsbNoConnectInstalled,
		vvoUsbConnectNotClosed,
		vvoUsbProtocoll,
		vvoUsbDriverNotInstalled
	}

	public class cUsbConnectionClass
	{
		/// <summary>Serial numbers of adapters opened in this process.</summary>
		private static readonly HashSet<int> openAdapters = new HashSet<int>();

		private int openSnr = 0;

		/// <summary>
		/// Calls a driver function by name: OpenUsb(serialNumber, processId) returns a short
		/// VVOUsbStatus, GetConnectSnr the opened serial number, GetConnectList the adapter list
		/// as XML, CloseUsb releases the adapter.
		/// </summary>
		public object VVOFunction(string function, ref object[] parameters)
		{
			switch (function)
			{
				case "OpenUsb":
					int snr = int.Parse((string)parameters[0]);
					foreach (int[] adapter in Adapters())
					{
						if (snr != 0 && adapter[0] != snr) continue;
						lock (openAdapters)
						{
							if (snr == 0 && openAdapters.Contains(adapter[0])) continue;
							if (!openAdapters.Add(adapter[0])) return (short)VVOUsbStatus.vvoUsbConnectNotClosed;
						}
						openSnr = adapter[0];
						return (short)VVOUsbStatus.vvoUsbSuccess;
					}
					return (short)VVOUsbStatus.vvoUsbNoConnectInstalled;

				case "GetConnectSnr":
					return openSnr;

				case "GetConnectList":
					XElement list = new XElement("connects");
					foreach (int[] adapter in Adapters())
						list.Add(new XElement("connect", new XAttribute("snr", adapter[0]),
							new XAttribute("vendorId", adapter[1]), new XAttribute("productId", adapter[2])));
					return list.ToString();

				case "CloseUsb":
					lock (openAdapters) openAdapters.Remove(openSnr);
					openSnr = 0;
					return (short)VVOUsbStatus.vvoUsbSuccess;
			}
			throw new ArgumentException("Unknown driver function: " + function);
		}

		/// <summary>The configured adapters as {serial number, vendor id, product id}.</summary>
		private static List<int[]> Adapters()
		{
			List<int[]> adapters = new List<int[]>();
			string config = Environment.GetEnvironmentVariable("VVOUSBCOMM_CONNECTS") ?? "";
			foreach (string entry in config.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = entry.Split(',');
				adapters.Add(new int[] { int.Parse(f[0]), int.Parse(f[1]), int.Parse(f[2]) });
			}
			return adapters;
		}
	}
}
