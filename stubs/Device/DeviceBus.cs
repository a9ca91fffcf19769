// Stands in for the communication channel a frame application (or the parent communication DTM)
// hands to the DTM in SetCommunication: an IFdtCommunication reaching the devices on one bus.
// It takes the communication wrapper stand-in's frames, picks the device by address (connect) or
// sub address (attribute subAddr: a device below the connected one, e.g. a gateway's child, whose
// connect and disconnect leave the connection as it is) and answers through IFdtCommunicationEvents:
//   <VvoConnect address=".." pw=".."/> -> <VvoConnectResponse status="0|4" childBus=".."/>
//   <VvoScan range="0;15"/> -> <VvoScanResponse status="0"><Device address=".." [ident]/></VvoScanResponse>
//   (the devices the connected gateway finds on its bus: every other device in range)
//   other requests go to Device.Answer; no device at the address answers status="4" (no response).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Jigfdt.Fdt100;

namespace DeviceStandIn
{
	public class DeviceBus : IFdtCommunication
	{
		/// <summary>FDT bus category ids of the buses the stand-in can be (others count as VVO).</summary>
		private static readonly Dictionary<string, string> busCategories = new Dictionary<string, string>
		{
			{ "HART", "036D1498-387B-11D4-86E1-00E0987270B9" },
			{ "PB_DPV1", "036D1499-387B-11D4-86E1-00E0987270B9" },
			{ "FF", "036D1691-387B-11D4-86E1-00E0987270B9" },
		};

		public readonly List<Device> Devices = new List<Device>();

		/// <summary>Bus type: HART, PB_DPV1, FF or VVO.</summary>
		public string Protocol = "VVO";

		private IFdtCommunicationEvents client;
		private Device connected;
		private int password;

		/// <summary>Reads &lt;Bus protocol=".."&gt; with &lt;Device&gt; children (see Device.FromXml).</summary>
		public static DeviceBus Load(string path)
		{
			XElement bus = XElement.Load(path);
			DeviceBus b = new DeviceBus();
			b.Protocol = (string)bus.Attribute("protocol") ?? "VVO";
			foreach (XElement d in bus.Elements("Device"))
				b.Devices.Add(Device.FromXml(d));
			return b;
		}

		/// <summary>The device with this address (or HART long frame address); an empty address
		/// means the first device.</summary>
		public Device Find(string address)
		{
			foreach (Device d in Devices)
			{
				string longAddress;
				if (address == "" || d.Address == address || (d.Ident.TryGetValue("longAddress", out longAddress) && longAddress == address))
					return d;
			}
			return null;
		}

		public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			XElement frame = XElement.Parse(fieldbusFrame);
			client = callBack;
			string subAddr = (string)frame.Attribute("subAddr");
			Device device = Find(subAddr ?? (string)frame.Attribute("address") ?? "");
			if (subAddr == null)
			{
				connected = device;
				password = (int?)frame.Attribute("pw") ?? 0;
			}
			XElement response = new XElement("VvoConnectResponse", new XAttribute("status", device == null ? 4 : 0));
			string childBus;
			if (device != null && device.Ident.TryGetValue("childBus", out childBus))
				response.Add(new XAttribute("childBus", childBus));
			callBack.OnConnectResponse(invokeId, response.ToString());
			return true;
		}

		public bool TransactionRequest(string invokeId, string fieldbusFrame)
		{
			if (client == null)
				return false;
			XElement request = XElement.Parse(fieldbusFrame);
			XElement response;
			if (request.Name == "VvoScan")
				response = Scan((string)request.Attribute("range"));
			else
			{
				string subAddr = (string)request.Attribute("subAddr") ?? "";
				Device target = subAddr == "" ? connected : Find(subAddr);
				if (target == null)
					response = new XElement(request.Name.LocalName.Replace("Request", "Response"), new XAttribute("status", 4));
				else
					response = target.Answer(request, password);
			}
			client.OnTransactionResponse(invokeId, response.ToString());
			return true;
		}

		public bool DisconnectRequest(string invokeId, string fieldbusFrame)
		{
			if (client == null)
				return false;
			IFdtCommunicationEvents c = client;
			if (XElement.Parse(fieldbusFrame).Attribute("subAddr") == null)
			{
				client = null;
				connected = null;
			}
			c.OnDisconnectResponse(invokeId, new XElement("VvoDisconnectResponse", new XAttribute("status", 0)).ToString());
			return true;
		}

		public void Abort(string communicationReference)
		{
			IFdtCommunicationEvents c = client;
			client = null;
			connected = null;
			if (c != null)
				c.OnAbort(communicationReference);
		}

		public string GetSupportedProtocols()
		{
			XElement protocol = new XElement("SupportedProtocol", new XAttribute("name", Protocol));
			string busCategory;
			if (busCategories.TryGetValue(Protocol, out busCategory))
				protocol.Add(new XAttribute("busCategory", busCategory));
			return new XElement("FDT", new XElement("SupportedProtocols", protocol)).ToString();
		}

		/// <summary>The devices other than the connected one whose address lies in range ("start;end" parts joined by ',').</summary>
		private XElement Scan(string range)
		{
			XElement response = new XElement("VvoScanResponse", new XAttribute("status", 0));
			foreach (Device d in Devices)
			{
				int address;
				if (d == connected || !int.TryParse(d.Address, NumberStyles.Integer, CultureInfo.InvariantCulture, out address) || !InRange(address, range ?? ""))
					continue;
				XElement found = new XElement("Device", new XAttribute("address", d.Address));
				foreach (KeyValuePair<string, string> ident in d.Ident)
					found.Add(new XAttribute(ident.Key, ident.Value));
				response.Add(found);
			}
			return response;
		}

		private static bool InRange(int address, string range)
		{
			foreach (string part in range.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] ends = part.Split(';');
				int low = int.Parse(ends[0].Trim(), CultureInfo.InvariantCulture);
				int high = ends.Length > 1 ? int.Parse(ends[1].Trim(), CultureInfo.InvariantCulture) : low;
				if (address >= low && address <= high)
					return true;
			}
			return false;
		}
	}
}
