/*
 * Emulates a BLE fieldbus communication channel for FDT. The channel_On... callbacks only record
 * requests (connect, abort, disconnect, transaction, scan) in fields. DoCyclicJobs later acts on
 * them and sends each response through the caller's IFdtCommunicationEvents callback. A state
 * field moves between notInitialized, communicationSet, scanning and connected, and at most one
 * Connection object is held at a time. Connection.DoConnectionJobs answers a pending request with
 * a fixed FDT XML document and handles one item per call. DoCyclicJobs must therefore be called
 * repeatedly for any response to reach the frame application.
 */
using System;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using Jigfdt.Fdt100;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// ChannelHandlerBleComunication
    /// </summary>
    public class ChannelHandlerBleCommunication : ChannelHandlerCommunication
    {
        #region Constructor

        /// <summary>
        /// Creates the BLE communication channel handler.
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="context"></param>
        /// <param name="devData"></param>
        /// <param name="dictionary"></param>
        public ChannelHandlerBleCommunication(VvoDeviceTypeInfo typeInfo,
                                            DtmContext context, 
                                            InstanceVariables devData,
                                            TextProvider dictionary)
                        : base(typeInfo, context, devData, dictionary)
        {
            // Initialize attributes
            s = null;
            activeScanRequest = null;
        }

        #endregion

        #region Channel methods

        /// <summary>
        /// Only moves the state to communicationSet, so that DoCyclicJobs begins serving a stored
        /// connection or a pending scan; it always reports success.
        /// </summary>
        public bool SetCommunication()
        {
            state = CommChannelStates.communicationSet;
            return true;
        }

        /// <summary>
        /// Only sets a flag; aborting the active connection and raising
        /// OnPreparedToReleaseCommunication happen on the next DoCyclicJobs call.
        /// </summary>
        public bool PrepareToReleaseCommunication()
        {
            prepareToReleaseRequestPending = true;
            return true;
        }

        /// <summary>
        /// Returns to notInitialized without touching activeConnection or the pending flags; in
        /// that state DoCyclicJobs does nothing apart from handling a pending prepare-to-release.
        /// </summary>
        public bool ReleaseCommunication()
        {
            state = CommChannelStates.notInitialized;
            return true;
        }

        #endregion

        #region Cyclic jobs

        /// <summary>
        /// Meant to be called periodically; each call handles a pending release first and then
        /// advances the state machine by at most one step.
        /// </summary>
        public void DoCyclicJobs()
        {
            // In case the channel device was told to prepare to release the communication
            // we have to do it with higher priority
            if (prepareToReleaseRequestPending)
            {
                // Abort only sends OnAbort to the callback; it does not mark the connection
                // released.
                if (activeConnection != null)
                    activeConnection.Abort();
                if (scanRequestPending)
                    scanRequestPending = false;
                prepareToReleaseRequestPending = false;
                // SendPreparedToReleaseCommunication also sets the state to notInitialized, so the
                // switch below does nothing on this call.
                SendPreparedToReleaseCommunication();
            }

            switch (state)
            {
                case CommChannelStates.notInitialized:
                    break;

                case CommChannelStates.communicationSet:
                    // A connection stored by channel_OnConnectRequest takes priority over a
                    // pending scan, and the first DoConnectionJobs call normally sends the
                    // ConnectResponse.
                    if (activeConnection != null)
                    {
                        state = CommChannelStates.connected;
                        activeConnection.DoConnectionJobs();
                    }
                    else if (scanRequestPending)
                    {
                        // The scan flag is consumed on entering scanning, and DoScanJob runs from
                        // the following cycles on.
                        scanRequestPending = false;
                        state = CommChannelStates.scanning;
                    }
                    break;

                case CommChannelStates.scanning:
                    DoScanJob();
                    break;

                case CommChannelStates.connected:
                    activeConnection.DoConnectionJobs();
                    // Once the connection is released by an abort or a disconnect response, it is
                    // dropped and the channel can accept a new connect request.
                    if (activeConnection.IsReleased)
                    {
                        activeConnection = null;
                        state = CommChannelStates.communicationSet;
                    }
                    break;
            }
        }

        /// <summary>
        /// Exceptions from the event call are caught and only written to the debug output, so the
        /// state still falls back to notInitialized.
        /// </summary>
        private void SendPreparedToReleaseCommunication()
        {
            //send OnPreparedToReleaseCommunication
            try
            {
                context.SpecificFunctionContext.DtmEvents.OnPreparedToReleaseCommunication(context.DtmSystemTag);
            }
            catch(Exception e)
            {
                Debug.WriteLine("+MainView ->DtmEvents.OnPreparedToReleaseCommunication Error:" + e.Message);
            }
            state = CommChannelStates.notInitialized;
        }

        #endregion

        #region IFdtCommunicationChannelDevice methods
        
        /// <summary>
        /// A connection is established.
        /// Each connection provides an individual interface/callback resp. ConnectRequestId
        /// to receive and send data defined by the fieldbus frame.
        /// </summary>
        protected override void channel_OnConnectRequest(string id, IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame, ref bool success)
        {
            // Each FDT entry point first checks through FdtMethodCallCheck that the call is
            // allowed in the current DTM state; if it is not, the method returns and success stays
            // as the caller passed it.
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.ConnectRequest, context.DtmState))
                return;

            // only one port (ConnectRequestId) can be accepted
            // ChannelHandlerBleCommunication creates a connection if not already realized
            if (activeConnection != null)
                return;
            // A second connect request returns above with success unchanged. Here the request is
            // only stored, and the ConnectResponse is sent later from DoConnectionJobs. A fresh
            // GUID string becomes the communicationReference in every response for this
            // connection.
            activeConnection = new Connection();
            activeConnection.ConnectRequestId = invokeId;
            activeConnection.ConnectionReference = Guid.NewGuid().ToString();
            activeConnection.CallBack = callBack;
            success = true;
        }

        protected override void channel_OnAbort(string id, string fieldbusFrame)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.Abort, context.DtmState))
                return;

            // The abort is only flagged; the next DoConnectionJobs marks the connection released
            // without sending any response.
            if (activeConnection != null) 
                activeConnection.AbortRequestPending = true;
        }

        /// <summary>
        /// Only one connection is allowed.
        /// A response will be send by calling OnDisconnectResponse.
        /// </summary>
        protected override void channel_OnDisconnectRequest(string id, string invokeId, string fieldbusFrame, ref bool success)
        { 
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.DisconnectRequest, context.DtmState))
                return;

            // The disconnect invoke id is stored so the later OnDisconnectResponse can answer with it;
            // success is reported even without an active connection.
            if (activeConnection != null) 
                activeConnection.DisconnectRequestPending = invokeId;
            success = true;
        }

        protected override void channel_OnTransactionRequest(string id, string invokeId, string fieldbusFrame, ref bool success)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIFdtCommunication.TransactionRequest, context.DtmState))
                return;

            // A transaction is rejected, with success unchanged, while a disconnect is pending,
            // after release, or before the ConnectResponse has set IsConnected; with no active
            // connection it is accepted but discarded.
            if (activeConnection != null) 
            {
                // We have it here, see if device is disconnected
                if ((activeConnection.DisconnectRequestPending != null) ||
                    activeConnection.IsReleased ||
                    !activeConnection.IsConnected)
                    return;

                // We have it here, but don't kown what to do with it. Store it.
                activeConnection.TransactionRequest = fieldbusFrame;
                // Only one transaction is buffered, so a newer request arriving before the next
                // cycle overwrites the stored frame and invoke id.
                activeConnection.TransactionRequestInvokeId = invokeId;
            }
            success = true;
        }

        /// <summary>
        /// Multiple scan request can't be handled
        /// </summary>
        protected override void channel_OnScanRequest(string channelId, string invokeId, string request, ref bool success)
        {
            // A scan is accepted only when the state is not notInitialized, no release is pending
            // and no earlier scan flag is still set; for example, a second request before the next
            // DoCyclicJobs call gets false.
            success = false;
            if (state == CommChannelStates.notInitialized)
                success = false;
            else if (prepareToReleaseRequestPending)
                success = false;
            else if (scanRequestPending)
                success = false;
            else
                success = true;
            if (success)
            {
                scanRequestPending = true;
            }
        }

        /// <summary>
        /// Every scan cancel request is answered with failure.
        /// </summary>
        protected override void channel_OnScanCancel(string id, string invokeId, ref bool success)
        { 
            success = false;
        }

        #endregion

        #region Scan

        private void DoScanJob()
        {    
        }

        #endregion

        #region Attributes/Connection

        /// <summary>
        /// Holds everything for the single FDT connection: the invoke ids to answer, the markers
        /// for pending requests and the callback used for all responses.
        /// </summary>
        private class Connection
        {
            // Associated data
            public string ConnectRequestId;
            /// <summary>
            /// Set by channel_OnAbort; when it is true, DoConnectionJobs only marks the connection
            /// released.
            /// </summary>
            public bool AbortRequestPending;
            /// <summary>
            /// Holds the invoke id of the disconnect request; null means no disconnect is pending.
            /// </summary>
            public string DisconnectRequestPending;
            /// <summary>
            /// The raw fieldbus frame of the pending transaction; its content is never read, and
            /// only its presence triggers a response.
            /// </summary>
            public string TransactionRequest;
            public string TransactionRequestInvokeId;
            public string ConnectionReference;
            public IFdtCommunicationEvents CallBack;
            /// <summary>
            /// Becomes true once the ConnectResponse is sent; transactions are rejected before
            /// that.
            /// </summary>
            public bool IsConnected = false;
            /// <summary>
            /// Tells DoCyclicJobs to drop this connection.
            /// </summary>
            public bool IsReleased = false;

            /// <summary>
            /// Sends OnAbort with the connection reference, and is skipped when no callback was
            /// stored.
            /// </summary>
            public void Abort()
            {
                if (CallBack != null) CallBack.OnAbort(ConnectionReference);
            }

            /// <summary>
            /// Handles at most one item per call, in the order abort, transaction, disconnect,
            /// connect; the others wait for later cycles.
            /// </summary>
            public void DoConnectionJobs()
            {
                if (AbortRequestPending)
                {
                    IsReleased = true;
                    return;
                }
                // Every transaction gets the same DataExchangeResponse with fixed attribute
                // values, whatever the request frame contained.
                if (TransactionRequest != null)
                {
                    string xml;
                    xml = "<?xml version=\"1.0\"?>";
                    xml += "<FDT xmlns=\"x-schema:FDTVVOCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
                    xml += "  <DataExchangeResponse/> ";
                    xml += "</FDT>";
                    FdtXmlDocument doc = new FdtXmlDocument(xml);

                    FdtXmlElement resp;
                    resp = doc.SelectSingleElement("x:FDT/x:DataExchangeResponse");
                    resp.SetAttribute("communicationReference", ConnectionReference);
                    // From here comes data taken from FDT specification, chapter 9.4.2.2.2.4
                    resp.SetAttribute("commandNumber", "0");
                    resp.SetAttribute("communicationStatus", "0");
                    resp.SetAttribute("transactionId", "0");
                    resp.SetAttribute("address", "0");
                    // Here is the end of the specification taken part

                    CallBack.OnTransactionResponse(TransactionRequestInvokeId, doc.Document.OuterXml);
                    // Clearing both fields lets a later stored transaction be answered on a
                    // following cycle.
                    TransactionRequest = null;
                    TransactionRequestInvokeId = null;
                }
                else if (DisconnectRequestPending != null)
                {
                    string xml;
                    xml = "<?xml version=\"1.0\"?>";
                    xml += "<FDT xmlns=\"x-schema:FDTVVOCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
                    xml += "  <DisconnectResponse/> ";
                    xml += "</FDT>";
                    FdtXmlDocument doc = new FdtXmlDocument(xml);

                    FdtXmlElement resp;
                    resp = doc.SelectSingleElement("x:FDT/x:DisconnectResponse");
                    resp.SetAttribute("communicationReference", ConnectionReference);

                    // The response echoes the disconnect's invoke id, and the connection is then
                    // marked released so that DoCyclicJobs drops it.
                    CallBack.OnDisconnectResponse(DisconnectRequestPending, doc.Document.OuterXml);
                    DisconnectRequestPending = null;
                    IsReleased = true;
                }
                else
                {
                    // With nothing else pending, this branch runs on every cycle; the IsConnected
                    // check makes the ConnectResponse go out only once.
                    if (IsConnected == true)
                        return;
                    IsConnected = true;

                    string xml;
                    xml = "<?xml version=\"1.0\"?>";
                    xml += "<FDT xmlns=\"x-schema:FDTVVOCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
                    xml += "  <ConnectResponse/> ";
                    xml += "</FDT>";
                    FdtXmlDocument doc = new FdtXmlDocument(xml);

                    FdtXmlElement resp;
                    resp = doc.SelectSingleElement("x:FDT/x:ConnectResponse");
                    resp.SetAttribute("communicationReference", ConnectionReference);
                    // From here comes data taken from FDT specification, chapter 9.4.2.1.2.4
                    resp.SetAttribute("DataRequestLen", "255");
                    // Advertises fixed request and response data lengths of 255 and the bus type
                    // BLE.
                    resp.SetAttribute("DataResponseLen", "255");
                    resp.SetAttribute("WorkAddress", "0");
                    resp.SetAttribute("busType", "BLE");
                    // Here is the end of the specification taken part

                    CallBack.OnConnectResponse(ConnectRequestId, doc.Document.OuterXml);
                }
            }
        }
        #endregion

        #region Internals/Functions
    
        /// <summary>
        /// In notInitialized only a prepare-to-release is handled; communicationSet waits for a
        /// connection or a scan; connected forwards each cycle to the connection.
        /// </summary>
        private enum CommChannelStates
        {
            notInitialized = 0,
            communicationSet = 1,
            scanning = 2,
            connected = 3
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Both flags are set by FDT callbacks and are acted on and cleared by DoCyclicJobs on a
        /// later cycle.
        /// </summary>
        private bool prepareToReleaseRequestPending = false;
        private bool scanRequestPending = false;
        /// <summary>
        /// <code>state</code> describes the current state of the communication channel
        /// </summary>
        private CommChannelStates state = CommChannelStates.notInitialized;
        /// <summary>
        /// <code>activeConnection</code> contains a reference to the active connection
        /// </summary>
        private Connection activeConnection;

        #endregion
    }
}
