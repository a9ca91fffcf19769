// Stands in for cWrapperClass, the communication server of the native COM communication wrapper
// VvoCommWrapper. It creates the packet objects, connects to the device at the address set (on the
// first packet, or on reconnect) through the IFdtCommunication handed to SetCommunicationPtr, sends
// the packets' telegrams as transactions and gives the answers back to the packets. It also passes
// the requests of child DTMs on to the parent, addressed to the device at the child's connect address
// (attribute subAddr, gateway role), and runs bus scans for CommChannelClass.
// Its frames are its own XML (see stubs/Device/Device.cs):
//   <VvoConnect address=".." pw=".."/> -> <VvoConnectResponse status="0" childBus=".."/>
//   <VvoDisconnect/>, <VvoScan range=".."/>, and the packets' VvoRequest/HartRequest/ModbusRequest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Jigfdt.Fdt100;

namespace VvoCommWrapper
{
	public delegate void __cWrapper_OnScanResponseEventHandler(string resultType, string resultXml);
	public delegate void __cWrapper_OnlineStateReachedEventHandler();
	public delegate void __cWrapper_OfflineStateReachedEventHandler();
	public delegate void __cWrapper_OnPasswordChangedEventHandler(bool savePassword, string newPassword);

	public class cWrapperClass : IFdtCommunicationEvents
	{
		/// <summary>FDT bus category ids and the bus type names the DTM uses for them.</summary>
		private static readonly Dictionary<string, string> busTypes = new Dictionary<string, string>
		{
			{ "036D1498-387B-11D4-86E1-00E0987270B9", "HART" },
			{ "036D1499-387B-11D4-86E1-00E0987270B9", "PB_DPV1" },
			{ "036D1691-387B-11D4-86E1-00E0987270B9", "FF" },
		};

		/// <summary>Results of a scan: "scanlist" (the raw list), then the FDT scan result as
		/// "vvo"/"vvo121" (or "hart"/"hart121" on a HART parent).</summary>
		public event __cWrapper_OnScanResponseEventHandler OnScanResponse;
		/// <summary>The connection to the device is up.</summary>
		public event __cWrapper_OnlineStateReachedEventHandler OnlineStateReached;
		/// <summary>The connection to the device is down (disconnect, abort).</summary>
		public event __cWrapper_OfflineStateReachedEventHandler OfflineStateReached;
		/// <summary>Raised by a password login of the wrapper; this stand-in has no login dialog.</summary>
		public event __cWrapper_OnPasswordChangedEventHandler OnPasswordChanged;

		private readonly object sync = new object();
		private IFdtCommunication communication;
		private string address = "";
		private bool connected;
		private string connectInvokeId, disconnectInvokeId;
		private int invokeCounter;
		private readonly List<CommObjBase> waiting = new List<CommObjBase>();
		private readonly Dictionary<string, CommObjBase> sent = new Dictionary<string, CommObjBase>();
		private readonly Dictionary<string, IFdtCommunicationEvents> childChannels = new Dictionary<string, IFdtCommunicationEvents>();
		private readonly Dictionary<string, IFdtCommunicationEvents> childInvokes = new Dictionary<string, IFdtCommunicationEvents>();
		private readonly Dictionary<string, string> childAddresses = new Dictionary<string, string>();
		private readonly Dictionary<string, string> parameterTypes = new Dictionary<string, string>();
		private short maxDataLenReq = 128, maxDataLenResp = 128;
		private bool oneParamPerTel, i2cAsynchronModeInhibition;
		private string busTypeParent = "", busTypeChild = "", language = "EN", password = "", transactionTable = "";

		#region packets

		/// <summary>A VVO packet for command cmd (75 read, 74 write).</summary>
		public CommObjWrapper CreateComObject(short cmd)
		{
			return new CommObjWrapper(this, cmd, oneParamPerTel);
		}

		public HartCommObjWrapper CreateHartComObject(short cmd)
		{
			return new HartCommObjWrapper(this, cmd);
		}

		public ModbusCommObjWrapper CreateModbusComObject(short functionCode, int startRegister, short numRegisters)
		{
			return new ModbusCommObjWrapper(this, functionCode, startRegister, numRegisters);
		}

		internal void Submit(CommObjBase packet)
		{
			lock (sync)
			{
				if (communication == null)
					packet.Finish(CommObjBase.StatusUnconnected, Text(CommObjBase.StatusUnconnected));
				else if (connected)
					Send(packet);
				else
				{
					waiting.Add(packet);
					if (connectInvokeId == null)
						Connect();
				}
			}
		}

		private void Send(CommObjBase packet)
		{
			string invokeId = NextInvokeId();
			sent[invokeId] = packet;
			packet.Sent(invokeId);
			bool ok;
			try
			{
				ok = communication.TransactionRequest(invokeId, packet.CurrentTelegram());
			}
			catch (Exception)
			{
				ok = false;
			}
			if (!ok && sent.Remove(invokeId))
				packet.Finish(CommObjBase.StatusUnconnected, Text(CommObjBase.StatusUnconnected));
		}

		/// <summary>A telegram got no answer in time: send it again or give up.</summary>
		internal void TimedOut(CommObjBase packet)
		{
			lock (sync)
			{
				if (packet.InvokeId == null || !sent.Remove(packet.InvokeId))
					return;
				if (packet.Retry() && connected)
					Send(packet);
				else
					packet.Finish(CommObjBase.StatusNoResp, Text(CommObjBase.StatusNoResp));
			}
		}

		internal void Withdraw(CommObjBase packet)
		{
			lock (sync)
			{
				waiting.Remove(packet);
				if (packet.InvokeId != null)
					sent.Remove(packet.InvokeId);
			}
		}

		internal void NoteParameterType(bool escape, short number, string type)
		{
			lock (sync)
				parameterTypes[(escape ? "E" : "P") + number] = type;
		}

		#endregion

		#region connection

		public void SetAddress(string address)
		{
			this.address = address ?? "";
		}

		public bool SetCommunicationPtr(IFdtCommunication communication)
		{
			lock (sync)
			{
				FailAll(CommObjBase.StatusUnconnected);
				this.communication = communication;
				connected = false;
				connectInvokeId = null;
				busTypeParent = "VVO";
				string protocols = communication.GetSupportedProtocols() ?? "";
				foreach (KeyValuePair<string, string> busType in busTypes)
					if (protocols.IndexOf(busType.Key, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						busTypeParent = busType.Value;
						break;
					}
				return true;
			}
		}

		/// <summary>Bus the device is reached through: HART, PB_DPV1, FF or VVO.</summary>
		public string GetBusTypeParent()
		{
			return busTypeParent;
		}

		/// <summary>Bus below the connected device, as it reported at connect ("" if none).</summary>
		public string GetBusTypeChild()
		{
			return busTypeChild;
		}

		/// <summary>Connects again at the address set (after an address change).</summary>
		public void reconnect()
		{
			lock (sync)
			{
				if (communication == null)
					return;
				Disconnect();
				if (connectInvokeId == null)
					Connect();
			}
		}

		/// <summary>Ends the connection: waiting packets fail, the device is disconnected.</summary>
		public bool PrepareToReleaseCommunication()
		{
			lock (sync)
			{
				foreach (CommObjBase packet in waiting.ToArray())
					packet.Finish(CommObjBase.StatusUnconnected, Text(CommObjBase.StatusUnconnected));
				waiting.Clear();
				Disconnect();
				return true;
			}
		}

		/// <summary>Drops the IFdtCommunication; packets still open fail.</summary>
		public bool ReleaseCommunication()
		{
			lock (sync)
			{
				FailAll(CommObjBase.StatusUnconnected);
				communication = null;
				connected = false;
				connectInvokeId = null;
				return true;
			}
		}

		private void Connect()
		{
			connectInvokeId = NextInvokeId();
			XElement frame = new XElement("VvoConnect", new XAttribute("address", address), new XAttribute("pw", PasswordValue(password)));
			bool ok;
			try
			{
				ok = communication.ConnectRequest(this, connectInvokeId, "", frame.ToString());
			}
			catch (Exception)
			{
				ok = false;
			}
			if (!ok)
			{
				connectInvokeId = null;
				foreach (CommObjBase packet in waiting.ToArray())
					packet.Finish(CommObjBase.StatusUnconnected, Text(CommObjBase.StatusUnconnected));
				waiting.Clear();
			}
		}

		private void Disconnect()
		{
			if (!connected)
				return;
			connected = false;
			disconnectInvokeId = NextInvokeId();
			try
			{
				communication.DisconnectRequest(disconnectInvokeId, new XElement("VvoDisconnect").ToString());
			}
			catch (Exception)
			{
				disconnectInvokeId = null;
				if (OfflineStateReached != null)
					OfflineStateReached();
			}
		}

		private void FailAll(short status)
		{
			List<CommObjBase> open = new List<CommObjBase>(waiting);
			open.AddRange(sent.Values);
			waiting.Clear();
			sent.Clear();
			foreach (CommObjBase packet in open)
				packet.Finish(status, Text(status));
		}

		private string NextInvokeId()
		{
			return "VvoCommWrapper:" + (++invokeCounter).ToString(CultureInfo.InvariantCulture);
		}

		#endregion

		#region IFdtCommunicationEvents (answers of the parent)

		public void OnConnectResponse(string invokeId, string response)
		{
			if (ForwardToChild(invokeId, child => child.OnConnectResponse(invokeId, response)))
				return;
			lock (sync)
			{
				if (invokeId != connectInvokeId)
					return;
				connectInvokeId = null;
				short status = CommObjBase.StatusRespFormat;
				XElement answer = null;
				try
				{
					answer = XElement.Parse(response);
					status = (short)(int)answer.Attribute("status");
				}
				catch (Exception)
				{
				}
				CommObjBase[] packets = waiting.ToArray();
				waiting.Clear();
				if (status != CommObjBase.StatusOk)
				{
					foreach (CommObjBase packet in packets)
						packet.Finish(status, Text(status));
					return;
				}
				connected = true;
				busTypeChild = (string)answer.Attribute("childBus") ?? "";
				if (OnlineStateReached != null)
					OnlineStateReached();
				foreach (CommObjBase packet in packets)
					Send(packet);
			}
		}

		public void OnTransactionResponse(string invokeId, string response)
		{
			if (ForwardToChild(invokeId, child => child.OnTransactionResponse(invokeId, response)))
				return;
			lock (sync)
			{
				CommObjBase packet;
				if (!sent.TryGetValue(invokeId, out packet))
					return;
				sent.Remove(invokeId);
				if (packet.TakeResponse(response))
				{
					if (connected)
						Send(packet);
					else
						packet.Finish(CommObjBase.StatusUnconnected, Text(CommObjBase.StatusUnconnected));
				}
			}
		}

		public void OnDisconnectResponse(string invokeId, string response)
		{
			if (ForwardToChild(invokeId, child => child.OnDisconnectResponse(invokeId, response)))
				return;
			lock (sync)
			{
				if (invokeId != disconnectInvokeId)
					return;
				disconnectInvokeId = null;
			}
			if (OfflineStateReached != null)
				OfflineStateReached();
		}

		public void OnAbort(string communicationReference)
		{
			IFdtCommunicationEvents[] children;
			lock (sync)
			{
				connected = false;
				connectInvokeId = null;
				FailAll(CommObjBase.StatusUnconnected);
				children = new List<IFdtCommunicationEvents>(childChannels.Values).ToArray();
				childChannels.Clear();
				childInvokes.Clear();
			}
			foreach (IFdtCommunicationEvents child in children)
				child.OnAbort(communicationReference);
			if (OfflineStateReached != null)
				OfflineStateReached();
		}

		private bool ForwardToChild(string invokeId, Action<IFdtCommunicationEvents> answer)
		{
			IFdtCommunicationEvents child;
			lock (sync)
			{
				if (!childInvokes.TryGetValue(invokeId, out child))
					return false;
				childInvokes.Remove(invokeId);
			}
			answer(child);
			return true;
		}

		#endregion

		#region gateway: requests of child DTMs through this DTM's channel

		public bool ConnectRequest(string channel, IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			lock (sync)
			{
				if (communication == null)
					return false;
				childChannels[channel] = callBack;
				childInvokes[invokeId] = callBack;
				childAddresses[channel] = (string)XElement.Parse(fieldbusFrame).Attribute("address") ?? "";
			}
			if (communication.ConnectRequest(this, invokeId, protocolId, ToChild(channel, fieldbusFrame)))
				return true;
			lock (sync)
				childInvokes.Remove(invokeId);
			return false;
		}

		public bool TransactionRequest(string channel, string invokeId, string fieldbusFrame)
		{
			return ChildRequest(channel, invokeId, () => communication.TransactionRequest(invokeId, ToChild(channel, fieldbusFrame)));
		}

		public bool DisconnectRequest(string channel, string invokeId, string fieldbusFrame)
		{
			bool ok = ChildRequest(channel, invokeId, () => communication.DisconnectRequest(invokeId, ToChild(channel, fieldbusFrame)));
			lock (sync)
				childChannels.Remove(channel);
			return ok;
		}

		public void Abort(string channel, string fieldbusFrame)
		{
			lock (sync)
				childChannels.Remove(channel);
			if (communication != null)
				communication.Abort(fieldbusFrame);
		}

		/// <summary>A child's frame addressed to the device at the child's address, below the one this DTM is connected to.</summary>
		private string ToChild(string channel, string fieldbusFrame)
		{
			XElement frame = XElement.Parse(fieldbusFrame);
			string address;
			lock (sync)
				childAddresses.TryGetValue(channel, out address);
			if (frame.Attribute("subAddr") == null)
				frame.SetAttributeValue("subAddr", address ?? "");
			return frame.ToString();
		}

		private bool ChildRequest(string channel, string invokeId, Func<bool> request)
		{
			lock (sync)
			{
				IFdtCommunicationEvents child;
				if (communication == null || !childChannels.TryGetValue(channel, out child))
					return false;
				childInvokes[invokeId] = child;
			}
			if (request())
				return true;
			lock (sync)
				childInvokes.Remove(invokeId);
			return false;
		}

		#endregion

		#region scan

		/// <summary>Scans the addresses in range; results come as OnScanResponse.</summary>
		internal void Scan(string range)
		{
			new ScanObj(this, range).SendAsync();
		}

		/// <summary>The scan telegram; at the end the found devices are reported.</summary>
		private class ScanObj : CommObjBase
		{
			private readonly string range;
			private XElement found = new XElement("VvoScanResponse");

			public ScanObj(cWrapperClass server, string range) : base(server)
			{
				this.range = range;
			}

			protected override List<XElement> BuildTelegrams()
			{
				return new List<XElement> { new XElement("VvoScan", new XAttribute("range", range ?? "")) };
			}

			protected override void ApplyResponse(XElement request, XElement response)
			{
				found = response;
			}

			protected override void Finished()
			{
				XNamespace scanId = "x-schema:DTMScanIdentSchema.xml";
				XElement identifications = new XElement(scanId + "ScanIdentifications");
				foreach (XElement device in found.Elements("Device"))
				{
					XElement identification = new XElement(scanId + "ScanIdentification");
					foreach (XAttribute a in device.Attributes())
						identification.Add(new XAttribute(a.Name.LocalName, a.Value));
					identifications.Add(identification);
				}
				string result = new XElement("FDT", new XAttribute(XNamespace.Xmlns + "DevScanId", scanId.NamespaceName), identifications).ToString();
				string topic = Server.GetBusTypeParent() == "HART" ? "hart" : "vvo";
				Server.RaiseScanResponse("scanlist", found.ToString());
				Server.RaiseScanResponse(topic, result);
				Server.RaiseScanResponse(topic + "121", result);
			}
		}

		private void RaiseScanResponse(string resultType, string resultXml)
		{
			if (OnScanResponse != null)
				OnScanResponse(resultType, resultXml);
		}

		#endregion

		#region settings and functions

		public short GetMaxDataLenReq()
		{
			return maxDataLenReq;
		}

		public void SetMaxDataLenReq(ref short maxDataLen)
		{
			maxDataLenReq = maxDataLen;
		}

		public short GetMaxDataLenResp()
		{
			return maxDataLenResp;
		}

		public void SetMaxDataLenResp(ref short maxDataLen)
		{
			maxDataLenResp = maxDataLen;
		}

		/// <summary>New VVO packets send one telegram per parameter.</summary>
		public bool GetOneParamPerTel()
		{
			return oneParamPerTel;
		}

		public void SetOneParamPerTel(bool oneParamPerTel)
		{
			this.oneParamPerTel = oneParamPerTel;
		}

		public bool GetI2CAsynchronModeInhibition()
		{
			return i2cAsynchronModeInhibition;
		}

		public void SetI2CAsynchronModeInhibition(bool inhibition)
		{
			i2cAsynchronModeInhibition = inhibition;
		}

		/// <summary>Type of a VVO2 parameter as the device last reported it ("" if not read yet).</summary>
		public string GetParameterType(bool escParameter, short parameterNumber)
		{
			string type;
			lock (sync)
				return parameterTypes.TryGetValue((escParameter ? "E" : "P") + parameterNumber, out type) ? type : "";
		}

		/// <summary>Language of the error texts (DE or EN).</summary>
		public void LanguageChanged(string id)
		{
			language = (id ?? "").ToUpperInvariant();
		}

		/// <summary>
		/// Functions by name: set_passwort_vvo(password) sets the password given at connect,
		/// get_vvo_password_value(password) gives the number the device stores for a password,
		/// set_vvo3_transaction_table(xml) keeps the DTM's transaction table.
		/// </summary>
		public object VVOFunction(string function, ref object[] parameters)
		{
			switch (function)
			{
				case "set_passwort_vvo":
					password = Convert.ToString(parameters[0], CultureInfo.InvariantCulture) ?? "";
					return null;
				case "get_vvo_password_value":
					return PasswordValue(Convert.ToString(parameters[0], CultureInfo.InvariantCulture) ?? "").ToString(CultureInfo.InvariantCulture);
				case "set_vvo3_transaction_table":
					transactionTable = Convert.ToString(parameters[0], CultureInfo.InvariantCulture) ?? "";
					return null;
			}
			throw new ArgumentException("Unknown VVO function: " + function);
		}

		/// <summary>A numeric password as its number, any other text folded into a positive number.</summary>
		private static int PasswordValue(string password)
		{
			int value;
			if (int.TryParse(password, NumberStyles.None, CultureInfo.InvariantCulture, out value))
				return value;
			foreach (char c in password)
				value = (value * 31 + c) & 0x7FFFFFFF;
			return value;
		}

		internal string Text(short status)
		{
			bool de = language == "DE";
			switch (status)
			{
				case CommObjBase.StatusOk: return "";
				case CommObjBase.StatusDeviceError: return de ? "Gerät meldet einen Fehler" : "Device reports an error";
				case 2: return de ? "Kommunikation belegt" : "Communication busy";
				case CommObjBase.StatusRespFormat: return de ? "Antwort hat ein falsches Format" : "Response has a wrong format";
				case CommObjBase.StatusNoResp: return de ? "Keine Antwort vom Gerät" : "No response from the device";
				case 5: return de ? "Anfrage hat ein falsches Format" : "Request has a wrong format";
				default: return de ? "Keine Verbindung" : "No connection";
			}
		}

		#endregion
	}
}
