// Stands in for CommChannelClass of the native COM communication wrapper VvoCommWrapper: the
// communication channel of a gateway DTM, which scans the bus below through the DTM's cWrapperClass
// and keeps the devices a scan result names as the channel's children. It is the channel object the
// frame gets (IFdtChannel, IFdtChannelScan, and IFdtCommunication for the child DTMs below) and raises
// the frame's and the children's calls as events to the DTM.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Jigfdt.Fdt100;

namespace VvoCommWrapper
{
	public delegate void __CommChannel_OnGetChannelParametersEventHandler(string parameterPath, string protocolId, ref string xml);
	public delegate void __CommChannel_OnSetChannelParametersEventHandler(string parameterPath, string protocolId, string xml, ref bool success);
	public delegate void __CommChannel_OnScanRequestEventHandler(string invokeId, string request, ref bool success);
	public delegate void __CommChannel_OnScanCancelEventHandler(string invokeId, ref bool success);
	public delegate void __CommChannel_OnConnectRequestEventHandler(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame, ref bool success);
	public delegate void __CommChannel_OnRequestEventHandler(string invokeId, string fieldbusFrame, ref bool success);
	public delegate void __CommChannel_OnAbortEventHandler(string communicationReference);
	public delegate void __CommChannel_OnGetSupportedProtocolsEventHandler(ref string xml);

	public class CommChannelClass : IFdtChannel, IFdtChannelScan, IFdtCommunication
	{
		private cWrapperClass server;

		public event __CommChannel_OnGetChannelParametersEventHandler OnGetChannelParameters;
		public event __CommChannel_OnSetChannelParametersEventHandler OnSetChannelParameters;
		public event __CommChannel_OnScanRequestEventHandler OnScanRequest;
		public event __CommChannel_OnScanCancelEventHandler OnScanCancel;
		public event __CommChannel_OnConnectRequestEventHandler OnConnectRequest;
		public event __CommChannel_OnRequestEventHandler OnTransactionRequest;
		public event __CommChannel_OnRequestEventHandler OnDisconnectRequest;
		public event __CommChannel_OnAbortEventHandler OnAbort;
		public event __CommChannel_OnGetSupportedProtocolsEventHandler OnGetSupportedProtocols;

		public string GetChannelParameters(string parameterPath, string protocolId)
		{
			string xml = "";
			if (OnGetChannelParameters != null) OnGetChannelParameters(parameterPath, protocolId, ref xml);
			return xml;
		}

		public bool SetChannelParameters(string parameterPath, string protocolId, string xmlDocument)
		{
			bool success = false;
			if (OnSetChannelParameters != null) OnSetChannelParameters(parameterPath, protocolId, xmlDocument, ref success);
			return success;
		}

		public bool ScanRequest(string invokeId, string request)
		{
			bool success = false;
			if (OnScanRequest != null) OnScanRequest(invokeId, request, ref success);
			return success;
		}

		public bool CancelAction(string invokeId)
		{
			bool success = false;
			if (OnScanCancel != null) OnScanCancel(invokeId, ref success);
			return success;
		}

		public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			bool success = false;
			if (OnConnectRequest != null) OnConnectRequest(callBack, invokeId, protocolId, fieldbusFrame, ref success);
			return success;
		}

		public bool TransactionRequest(string invokeId, string fieldbusFrame)
		{
			bool success = false;
			if (OnTransactionRequest != null) OnTransactionRequest(invokeId, fieldbusFrame, ref success);
			return success;
		}

		public bool DisconnectRequest(string invokeId, string fieldbusFrame)
		{
			bool success = false;
			if (OnDisconnectRequest != null) OnDisconnectRequest(invokeId, fieldbusFrame, ref success);
			return success;
		}

		public void Abort(string communicationReference)
		{
			if (OnAbort != null) OnAbort(communicationReference);
		}

		public string GetSupportedProtocols()
		{
			string xml = "";
			if (OnGetSupportedProtocols != null) OnGetSupportedProtocols(ref xml);
			return xml;
		}

		/// <summary>The devices found by scans, one ScanIdentification element each.</summary>
		public readonly List<XElement> Children = new List<XElement>();

		/// <summary>Binds the channel to the communication server that runs its scans.</summary>
		public void initScan(cWrapperClass server)
		{
			this.server = server;
		}

		/// <summary>Scans the addresses in range ("0;15", "1;5,10;10"); the result comes as the server's OnScanResponse.</summary>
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
