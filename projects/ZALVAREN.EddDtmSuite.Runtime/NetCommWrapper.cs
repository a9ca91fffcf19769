using System;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using VvoCommWrapper;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using Jigfdt.Fdt100;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	#region NetCommWrapper

	/// <summary>
	/// COMWrapper implementation
	/// </summary>
	public class NetCommWrapper
	{
		#region Definitions
		/// <summary>
		/// Message enumeration for processStart command from decice description
		/// </summary>
		public enum Command 
		{
			/// <summary>
			/// The values are character codes: 75 is 'K' and 74 is 'J', cast to short for
			/// CreateComObject.
			/// </summary>
			upload = 75, //K
			download = 74 //J
		}

		/// <summary>
		/// Return codes of the VVO communication
		/// </summary>
		public enum VVOCommState
		{
			/// <summary>
			/// Transaction has been processed sucessfully
			/// </summary>
			OK = 0,
			/// <summary>
			/// VVOError Code
			/// </summary>
			VVOErrorCode = 1,
			/// <summary>
			/// Communicator not ready (busy)
			/// </summary>
			Busy = 2,
			/// <summary>
			/// Format of response telegram wrong
			/// </summary>
			RespFormat = 3,
			/// <summary>
			/// No response from connected instrument
			/// </summary>
			NoResp = 4,
			/// <summary>
			/// Format of request telegram wrong
			/// </summary>
			ReqFormat = 5,
			/// <summary>
			/// Communicator unconnected
			/// </summary>
			Unconnected = 6

		}

		/// <summary>
		/// Job error codes reported beyond the communication states
		/// </summary>
		public enum vvoErrCodes
		{
			P3_DEVICE_DATA_INVALID = 7
		}

		/// <summary>
		/// Parameter status codes of a VVO device (GetParameterStatus)
		/// </summary>
		public static class Status
		{
			/// <summary>parameter or index not present</summary>
			public const int ps_Er_InvIndex = 0x84;
		}

		/// <summary>
		/// HART response codes
		/// </summary>
		public enum HartComStatus
		{
			/// <summary>device is in write protect mode</summary>
			ProgLock = 7
		}

		#endregion

		#region Members
		/// <summary>
		/// COM object for the communication port
		/// </summary>
		private VvoCommWrapper.cWrapperClass commServer = null;

		/// <summary>
		/// Release forces a garbage collection when set.
		/// </summary>
		private bool bGarbageCollectorOnRelease = false;
		private bool bOptimizedRelease = false;

		/// <summary>
		/// Stays null until a password change arrives; after that it holds either the saved
		/// password or an empty string, which SetCommunication sends on again.
		/// </summary>
		private string passwordVvo;
		#endregion


		#region Events

		public delegate void CommEventsDelegate(object sender, string topic);
		public event CommEventsDelegate OnCommEvent;

		public delegate void OnScanEventsDelegate(object sender, string topic, string responseData);
		public event OnScanEventsDelegate OnScanEvent;

		public delegate void OnPasswordChangedEventsDelegate(object sender, string pwId, string newPassword, bool savePassword);
		public event OnPasswordChangedEventsDelegate OnPasswordChanged;
		#endregion
		#region Methods

		/// <summary>
		/// Creates the communication server, routes its events and sets language and bus address.
		/// </summary>
		public NetCommWrapper(DtmContext context, string language, InstanceVariables devData, string commChannelInfoReference, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
		{
			commServer = new VvoCommWrapper.cWrapperClass();
			commServer.OnScanResponse += new __cWrapper_OnScanResponseEventHandler(commServer_OnScanResponse);
			commServer.OnlineStateReached += new __cWrapper_OnlineStateReachedEventHandler(commServer_OnlineStateReached);
			commServer.OfflineStateReached += new __cWrapper_OfflineStateReachedEventHandler(commServer_OfflineStateReached);
			commServer.OnPasswordChanged += new __cWrapper_OnPasswordChangedEventHandler(commServer_OnPasswordChanged);
			SetLanguage(language);
			SetAddress(devData);
		}
	
		/// <summary>
		/// Shows if the instrument uses the HART-Protocol to connect
		/// </summary>
		/// <returns>True, if HART-Protocol used</returns>
		public bool ConnectedViaHart()
		{
			// Compared in upper case, so a bus type reported in any case still matches. commServer
			// must be set, or the call throws.
			return (commServer.GetBusTypeParent().ToUpper() == "HART");
		}
		/// <summary>
		/// Shows if the instrument uses the Profibus/DP-Protocol to connect
		/// </summary>
		/// <returns>True, if Profibus-Protocol used</returns>
		public bool ConnectedViaPB()
		{
			return (commServer.GetBusTypeParent().ToUpper() == "PB_DPV1");
		}

		public bool ConnectedViaFF()
		{
			return (commServer.GetBusTypeParent().ToUpper() == "FF");
		}
		public string GetBusTypeParent()
		{
			return commServer.GetBusTypeParent();
		}

		/// <summary>
		/// Indicates how the instrument at the bus is connected with COM-Adapter
		/// For example HART, HART PointToPoint, ...
		/// </summary>
		/// <returns>Type of bus connection</returns>
		public string GetBusTypeChild()
		{
			return commServer.GetBusTypeChild();
		}


		/// <summary>
		/// Sets the bus address
		/// </summary>
		/// <param name="devData">Instance data holding the bus address</param>
		public void SetAddress(InstanceVariables devData)
		{
			commServer.SetAddress(devData.GetVariable("TargetAddress").ValueStr);
		}

		/// <summary>
		/// Sets the communication pointer of <see cref="IFdtCommunication"/> or <see cref="IFdtCommunication"/>.
		/// </summary>
		/// <param name="communication">Communication pointer</param>
		/// <returns>True, if pointer transfer successful</returns>
		public bool SetCommunication(IFdtCommunication communication)
		{
			// Throws if communication is null, before anything else is done.
			Debug.Write("DtmBo IDtm::SetCommunication IFdtCommunication:"+communication.GetType().ToString());
			object[] pwobjectArray;
			// An empty string is not null, so even a password that was not saved is sent again as
			// an empty value.
			if (passwordVvo!=null)
			{
				pwobjectArray = new object[] {passwordVvo};
				commServer.VVOFunction("set_passwort_vvo", ref pwobjectArray);
			}
			CommPtrWrapper commPtrW = null;
			try{
				commPtrW = new CommPtrWrapper(communication);
			}catch(Exception ex){
				Debug.Write("DtmBo IDtm::SetCommunication DummyComm: " + ex.Message);
			}
			// Only null if the constructor threw; the wrapper is then never passed to the server.
			if(commPtrW==null)
				return false;
			bool ret = false;
			try{
				// The server receives the wrapper, not the raw pointer, so Release on the wrapper
				// can cut the link without going through the server.
				ret = commServer.SetCommunicationPtr(commPtrW);
			}catch(Exception ex){
				Debug.Write("DtmBo IDtm::SetCommunication error: " + ex.Message + "\nIFdtCommunication:" + communication.GetType().ToString());
			}
			return ret;
		}


		/// <summary>
		/// Prepares the release of the communication
		/// </summary>
		public bool PrepareToReleaseCommunication()
		{
			return commServer.PrepareToReleaseCommunication();
		}
		/// <summary>
		/// Release the COM-Adpater
		/// </summary>
		/// <returns>Result of the release</returns>
		public bool ReleaseCommunication()
		{
			return commServer.ReleaseCommunication();
		}

		/// <summary>
		/// Gives up the communication server: its events are detached and the object dropped, so
		/// no late event reaches a released DTM.
		/// </summary>
		public void Release()
		{
			if (commServer == null)
				return;
			commServer.OnScanResponse -= new __cWrapper_OnScanResponseEventHandler(commServer_OnScanResponse);
			commServer.OnlineStateReached -= new __cWrapper_OnlineStateReachedEventHandler(commServer_OnlineStateReached);
			commServer.OfflineStateReached -= new __cWrapper_OfflineStateReachedEventHandler(commServer_OfflineStateReached);
			commServer.OnPasswordChanged -= new __cWrapper_OnPasswordChangedEventHandler(commServer_OnPasswordChanged);
			commServer = null;
			if (bGarbageCollectorOnRelease)
				GC.Collect();
		}

		/// <summary>
		/// Initiates the reconnection
		/// </summary>
		public void Reconnect()
		{
			commServer.reconnect();
		}

		/// <summary>
		/// Creates new communication packet
		/// </summary>
		/// <param name="cmd">Command id </param>
		/// <returns>pointer to the <see cref="CommPacket"/>, null on error</returns>
		public CommPacket NewCommPacket(Command cmd)
		{
			// Only this factory checks for a missing server; the Hart and Modbus factories throw
			// instead.
			if (commServer == null){
				Debug.WriteLine("CommWrapper:NewCommPacket -> commServer==null");
				return null;
			}
			try{
				// Command values go through the short cast unchanged, for example upload becomes
				// 75.
				return new CommPacket(this.commServer.CreateComObject((short)cmd));
			}catch(Exception ex){
				Debug.WriteLine("CommWrapper:NewCommPacket -> commServer==null " + ex.Message);
				return null;
			}
	
		}

		/// <summary>
		/// Creates new HARTCommunication object
		/// </summary>
		/// <param name="cmd">Command id </param>
		/// <returns>pointer to the <see cref="HartCommunication"/></returns>
		public HartCommunication NewHartCommunication(Int32 cmd)
		{
			// cmd is cast to short without a check, so values outside the Int16 range wrap.
			return new HartCommunication(this.commServer.CreateHartComObject((short)cmd));
		}

		/// <summary>
		/// Creates new Modbus object to communicate with ModbusDevices.
		/// </summary>
		/// <param name="functionCode">function code of the transaction</param>
		/// <param name="startRegister">start register</param>
		/// <param name="numRegisters">number of registers</param>
		/// <returns></returns>
		public ModbusCommunication NewModbusCommunication(ModbusCommunication.FunctionCodes functionCode, int startRegister, short numRegisters)
		{
			return new ModbusCommunication(this.commServer.CreateModbusComObject((short)functionCode, startRegister, numRegisters));
		}

		/// <summary>
		/// Init scan event for the communication channel
		/// </summary>
		/// <param name="channel">Communication channel</param>
		public void InitScan(CommChannelClass channel)
		{
			channel.initScan(commServer);
		}

		/// <summary>
		/// Gets the maximum bytes that can be transmittedper request
		/// </summary>
		public Int16 MaxDataLenReq
		{
			get
			{
				return commServer.GetMaxDataLenReq();
			}
			set
			{
				// Passed by ref because the COM method takes a reference; the server may change
				// the local copy, but the change is discarded.
				commServer.SetMaxDataLenReq(ref value);
			}
		}

		/// <summary>
		/// Gets the maximum bytes that can be transmittedper response
		/// </summary>
		public Int16 MaxDataLenResp
		{
			get
			{
				return commServer.GetMaxDataLenResp();
			}
			set
			{
				commServer.SetMaxDataLenResp(ref value);
			}
		}

        /// <summary>
        /// designate the transactions, vvoService message and vvoParameterService messages
        /// and their stx flag for the blendingmodui
        /// </summary>
        /// <param name="transactionsXml"></param>
        public void SetVvo3TransactionTable(String transactionsXml)
        {
            object[] vvoobjectArray;
            object retObject;
            vvoobjectArray = new object[] { transactionsXml };
            retObject = commServer.VVOFunction("set_vvo3_transaction_table", ref vvoobjectArray);

        }
		/// <summary>
		/// Returns the value of the given VVO password
		/// </summary>
		/// <param name="newVvoPw"></param>
		/// <returns></returns>
		public int VvoPasswordValue(String newVvoPw)
		{
			object[] vvoobjectArray;
			object retObject;
			vvoobjectArray = new object[] { newVvoPw };
			retObject = commServer.VVOFunction("get_vvo_password_value", ref vvoobjectArray);
			// Throws if the server returns null or text that is not an integer.
			return int.Parse(retObject.ToString());
		}



		private void commServer_OnPasswordChanged(bool savePassword, string newPassword)
		{
			// With no subscriber, passwordVvo is not updated either, so SetCommunication does not
			// send the changed password again.
			if (OnPasswordChanged != null)
			{
				// A password that is not saved is stored as an empty string, not null, so it is
				// still sent on the next SetCommunication.
				if (savePassword)
					passwordVvo = newPassword;
				else
					passwordVvo = "";
				// The id is empty here, while SetNewVvoPassword passes the caller's id.
				OnPasswordChanged(this, "", newPassword, savePassword); 
			}
		}

		public void SetNewVvoPassword(String newVvoPw, String id, bool savePw)
		{
			// Only this id reaches the server and the stored password; for any other id,
			// subscribers are just notified.
			if (id == "PasswordVVO")
			{
				object[] vvoobjectArray;
				vvoobjectArray = new object[] { newVvoPw };
				commServer.VVOFunction("set_passwort_vvo", ref vvoobjectArray);
				if (savePw)
					passwordVvo = newVvoPw;
				else
					passwordVvo = "";
			}
			if (OnPasswordChanged != null)
				OnPasswordChanged(this, id, newVvoPw, savePw);
		}
        /// <summary>
        /// Reads the id out of the oem.xml -> 
        /// </summary>
        /// <returns></returns>
        private string ReadInstallationIdFromOemXml(DtmContext context)
        {
            string installationId = context.DtmVendor.ShortName;
            // Relative to the DTM path, for example <DtmPath>\XML\OEM.xml.
            string installationPath = Path.Combine(context.DtmPath, "XML\\OEM.xml");
            if (File.Exists(installationPath))
            {
                XmlDocument oemDocument = new XmlDocument();
                try
                {
                    oemDocument.Load(installationPath);
                    if (oemDocument.DocumentElement != null)
                    {
                        // A missing or empty installationId attribute leaves the vendor short name
                        // in place.
                        XmlElement xmlElem = oemDocument.SelectSingleNode("oem") as XmlElement;
                        if (xmlElem != null && (xmlElem.GetAttribute("installationId") != ""))
                            installationId = xmlElem.GetAttribute("installationId");
                    }
                }
                catch
                {
                }
            }
            return installationId;
        }



		#endregion

		#region Properties

		public bool OneParamPerTel
		{
			get
			{
				return commServer.GetOneParamPerTel();
			}
			set
			{
				commServer.SetOneParamPerTel(value);
			}
		}


		public bool I2CAsynchronModeInhibition
		{
			get
			{
				return commServer.GetI2CAsynchronModeInhibition();
			}
			set
			{
				commServer.SetI2CAsynchronModeInhibition(value);
			}
		}

		public String GetParameterType(bool bEscParameter, int parameterNumber)
		{
			// parameterNumber is cast to short, so numbers above 32767 wrap.
			return commServer.GetParameterType(bEscParameter, (short)parameterNumber);
		}



		#endregion

		#region FDT 


		public void Abort(string channel, string fieldbusFrame)
		{
			commServer.Abort(channel, fieldbusFrame);
		}

		public bool ConnectRequest(string channel, IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			// The callback is cast to the server's own interface type; an object that does not
			// implement it throws InvalidCastException.
			return commServer.ConnectRequest(channel, callBack, invokeId, protocolId, fieldbusFrame);
		}

		public bool DisconnectRequest(string channel, string invokeId, string fieldbusFrame)
		{
			return commServer.DisconnectRequest(channel, invokeId, fieldbusFrame);
		}

		public bool TransactionRequest(string channel, string invokeId, string fieldbusFrame)
		{
			return commServer.TransactionRequest(channel, invokeId, fieldbusFrame);
		}




		#endregion

		/// <summary>
		/// Scan results go to subscribers as they are; with no subscriber they are dropped.
		/// </summary>
		private void commServer_OnScanResponse(string resultType, string resultXml)
		{
			if (OnScanEvent != null)
				OnScanEvent(this, resultType, resultXml);
		}

		private void commServer_OnlineStateReached()
		{
			// Online/offline changes reach subscribers as the topics "online" and "offline".
			if (OnCommEvent != null)
				OnCommEvent(this, "online");
		}

		private void commServer_OfflineStateReached()
		{
			if (OnCommEvent != null)
				OnCommEvent(this, "offline");
		}

		public void SetLanguage(string id)
        {
            // The library can't be called with ZH and PT, English is used instead
            if (id == "ZH")
                id = "EN";
            // Only ZH and PT are mapped to EN; any other id is passed to the server unchanged.
            if (id == "PT")
                id = "EN";

            commServer.LanguageChanged(id);
		}
	}
	#endregion
	/// <summary>
	/// Parameter status codes of a device that is busy or did not answer in time; a request
	/// with one of them may be repeated.
	/// </summary>
	public enum NetCommCodes
	{
		DEVICE_BUSY = 0x89,
		SERVER_TIMEOUT = 0x8A
	}
}
