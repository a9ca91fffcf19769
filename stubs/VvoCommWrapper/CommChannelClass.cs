// Stands in for CommChannelClass of the native COM communication wrapper VvoCommWrapper: the
// communication channel of a gateway DTM, which scans the bus below through the DTM's cWrapperClass
// and keeps the devices a scan result names as the channel's children.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace VvoCommWrapper
{
	public class CommChannelClass
	{
		private cWrapperClass server;

		/// <summary>The devices found by scans, one ScanIdentification element each.</summary>
		public readonly List<XElement> Children = new List<XElement>();

		/// <summary>Binds the channel to the communication server that runs its scans.</summary>
		public void initScan(cWrapperClass server)
		{
			this.server = server;
		}

		/// <summary>Scans the addresses in range ("1-15", "1,3,5"); the result comes as the server's OnScanResponse.</summary>
		public void StartScan(string addressRange)
		{
			if (server == null)
				throw new InvalidOperationException("CommChannelClass.StartScan before initScan");
			server.Scan(addressRange);
		}

		/// <summary>Adds the devices of a scan result (FDT ScanIdentifications) not yet known by address.</summary>
		public void EvalScanResponseAddChildren(string responseData)
		{
			foreach (XElement found in XElement.Parse(responseData).Descendants())
			{
				if (found.Name.LocalName != "ScanIdentification")
					continue;
				string address = (string)found.Attribute("address");
				if (!Children.Exists(child => (string)child.Attribute("address") == address))
					Children.Add(found);
			}
		}
	}
}
