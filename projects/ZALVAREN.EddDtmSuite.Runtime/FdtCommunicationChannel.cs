using System;
using Jigfdt.Fdt100;
using VvoCommWrapper;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// A communication (gateway) channel of the DTM: the FdtChannel that owns the native channel
    /// object used for bus scans, and passes the frame's communication calls on to its channel
    /// handler through the events below.
    /// </summary>
    public class FdtCommunicationChannel : FdtChannel, IFdtCommunication
    {
        public delegate void AbortDelegate(String id, String fieldbusFrame);
        public delegate void ConnectRequestDelegate(String id, IFdtCommunicationEvents callBack, String invokeId, String protocolId, String fieldbusFrame, ref Boolean success);
        public delegate void RequestDelegate(String id, String invokeId, String fieldbusFrame, ref Boolean success);
        public delegate void GetSupportedProtocolsDelegate(String id, ref String xml);

        public event AbortDelegate OnAbort;
        public event ConnectRequestDelegate OnConnectRequest;
        public event RequestDelegate OnDisconnectRequest;
        public event RequestDelegate OnTransactionRequest;
        public event GetSupportedProtocolsDelegate OnGetSupportedProtocols;

        /// <summary>Native channel object; the comm server runs the scans of this channel on it.</summary>
        public CommChannelClass channel;

        public FdtCommunicationChannel(string channelId, string systemTag, int channelIndex, object boCallback)
            : base(channelId, systemTag, channelIndex, boCallback)
        {
            channel = new CommChannelClass();
            // The frame hands the channel object (GetChannels) to the child DTMs below; their calls come on here.
            channel.OnConnectRequest += delegate(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame, ref bool success) { success = ConnectRequest(callBack, invokeId, protocolId, fieldbusFrame); };
            channel.OnTransactionRequest += delegate(string invokeId, string fieldbusFrame, ref bool success) { success = TransactionRequest(invokeId, fieldbusFrame); };
            channel.OnDisconnectRequest += delegate(string invokeId, string fieldbusFrame, ref bool success) { success = DisconnectRequest(invokeId, fieldbusFrame); };
            channel.OnAbort += Abort;
            channel.OnGetSupportedProtocols += delegate(ref string xml) { xml = GetSupportedProtocols(); };
        }

        public void Abort(string communicationReference)
        {
            if (OnAbort != null) OnAbort(ChannelId, communicationReference);
        }

        public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            bool success = false;
            if (OnConnectRequest != null) OnConnectRequest(ChannelId, callBack, invokeId, protocolId, fieldbusFrame, ref success);
            return success;
        }

        public bool DisconnectRequest(string invokeId, string fieldbusFrame)
        {
            bool success = false;
            if (OnDisconnectRequest != null) OnDisconnectRequest(ChannelId, invokeId, fieldbusFrame, ref success);
            return success;
        }

        public bool TransactionRequest(string invokeId, string fieldbusFrame)
        {
            bool success = false;
            if (OnTransactionRequest != null) OnTransactionRequest(ChannelId, invokeId, fieldbusFrame, ref success);
            return success;
        }

        public string GetSupportedProtocols()
        {
            string xml = "";
            if (OnGetSupportedProtocols != null) OnGetSupportedProtocols(ChannelId, ref xml);
            return xml;
        }
    }
}
