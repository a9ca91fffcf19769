/*
 * Every FDT call the frame makes on this COM object is passed unchanged to one DtmBo that the
 * constructor creates and initializes with the ProgId. The calls that have no matching DtmBo
 * method are turned into named string messages sent through CallbackMessageString. These are the
 * persistence calls, the private messages from user interfaces and the other DTM's VVOFunction
 * calls. The container from Environment or Environment2 is the only other state the object keeps,
 * and GetFdtContainer hands it back to user interfaces. Init always runs in the constructor,
 * before any interface method can reach the DtmBo.
 */
using System;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using Jigfdt.COMInterop;
using ZALVAREN.EddDtmSuite.Runtime;

namespace VVO.EddDtmSuite.Runtime
{
    /// <summary>
    /// The DTM object the FDT frame creates by its ProgId. It owns the business object DtmBo, hands it
    /// its registered ProgId (Init), forwards the FDT interfaces to it, keeps the frame's container for
    /// the user interfaces (IDtmCore) and turns their calls and the frame's persistence (property bag)
    /// into IDtmBo calls and private messages.
    /// </summary>
    [ComVisible(true)]
    [ProgId(DtmCore.RegisteredProgId)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DtmCore : IDtm, IDtm2, IDtmInformation, IDtmInformation2, IFdtEvents, IDtmParameter,
        IDtmActiveXInformation, IDtmOnlineParameter, IDtmChannel, IDtmOnlineDiagnosis, IDtmDiagnosis,
        IDtmDocumentation, IDtmSingleDeviceDataAccess, IDtmSingleInstanceDataAccess, IDtmHardwareIdentification,
        UCOMIPersistPropertyBag, IDtmCore, VVOInterfaceLib.IVVOParent
    {
        /// <summary>
        /// Used both by the ProgId attribute and as the constructor's fallback, so the name the
        /// frame creates the object by and the name given to Init stay the same.
        /// </summary>
        public const string RegisteredProgId = "ZALVAREN.EddDtmSuite.Dtm";

        /// <summary>Property bag slots of the instance data: WriteProperties0..9 / ReadProperties0..9.</summary>
        private const int propertySlots = 10;
        /// <summary>
        /// Bag keys are this name plus the slot index, "DtmData0" to "DtmData9"; renaming it makes
        /// Load throw on bags written under the old name, because slot 0 is then missing.
        /// </summary>
        private const string propertyName = "DtmData";

        private DtmBo bo;
        /// <summary>
        /// Null until the frame calls Environment or Environment2, so GetFdtContainer returns null
        /// before that.
        /// </summary>
        private IFdtContainer container;

        public DtmCore()
        {
            bo = new DtmBo();
            // GetType() gives the runtime type and inherit is false, so a subclass with its own
            // ProgId attribute passes that ProgId to Init, and a subclass without one gets
            // RegisteredProgId through the fallback.
            object[] progIds = GetType().GetCustomAttributes(typeof(ProgIdAttribute), false);
            bo.Init(progIds.Length > 0 ? ((ProgIdAttribute)progIds[0]).Value : RegisteredProgId);
        }

        #region IDtm, IDtm2
        public bool Environment(string systemTag, IFdtContainer container)
        {
            // Stored before forwarding, so the container is kept even when the DtmBo returns
            // false.
            this.container = container;
            return bo.Environment(systemTag, container);
        }

        public bool Environment2(string systemTag, IFdtContainer container, string frameInfo)
        {
            this.container = container;
            return bo.Environment2(systemTag, container, frameInfo);
        }

        public bool Config(string userInfo) { return bo.Config(userInfo); }
        public string GetFunctions(string operationState) { return bo.GetFunctions(operationState); }
        public bool InitNew(string deviceType) { return bo.InitNew(deviceType); }
        public bool InvokeFunctionRequest(string invokeId, string functionCall) { return bo.InvokeFunctionRequest(invokeId, functionCall); }
        public bool PrepareToDelete() { return bo.PrepareToDelete(); }
        public bool PrepareToRelease() { return bo.PrepareToRelease(); }
        public bool PrepareToReleaseCommunication() { return bo.PrepareToReleaseCommunication(); }
        public bool PrivateDialogEnabled(bool enabled) { return bo.PrivateDialogEnabled(enabled); }
        public bool ReleaseCommunication() { return bo.ReleaseCommunication(); }
        public bool SetCommunication(IFdtCommunication communication) { return bo.SetCommunication(communication); }
        public bool SetLanguage(int languageId) { return bo.SetLanguage(languageId); }
        public bool SetSystemGuiLabel(string systemGuiLabel) { return bo.SetSystemGuiLabel(systemGuiLabel); }
        #endregion

        #region information, parameters, events
        public string GetInformation() { return bo.GetInformation(); }
        public string GetDeviceIdentificationInformation(string request, string protocolId) { return bo.GetDeviceIdentificationInformation(request, protocolId); }
        public void OnChildParameterChanged(string systemTag) { bo.OnChildParameterChanged(systemTag); }
        public void OnLockDataSet(string systemTag, string userName) { bo.OnLockDataSet(systemTag, userName); }
        public void OnParameterChanged(string systemTag, string parameter) { bo.OnParameterChanged(systemTag, parameter); }
        public bool OnUnlockDataSet(string systemTag, string userName) { return bo.OnUnlockDataSet(systemTag, userName); }
        public string GetParameters(string parameterPath) { return bo.GetParameters(parameterPath); }
        public bool SetParameters(string parameterPath, string xmlDocument) { return bo.SetParameters(parameterPath, xmlDocument); }
        public string GetActiveXGuid(string functionCall) { return bo.GetActiveXGuid(functionCall); }
        public string GetActiveXProgId(string functionCall) { return bo.GetActiveXProgId(functionCall); }
        public IFdtChannelCollection GetChannels() { return bo.GetChannels(); }
        public string GetDocumentation(string functionCall) { return bo.GetDocumentation(functionCall); }
        #endregion

        #region online, diagnosis, single data access, hardware identification
        /// <summary>
        /// Implemented explicitly because IDtmOnlineParameter and IDtmHardwareIdentification both
        /// declare CancelAction; the cast picks the DtmBo implementation of the same interface.
        /// </summary>
        bool IDtmOnlineParameter.CancelAction(string invokeId) { return ((IDtmOnlineParameter)bo).CancelAction(invokeId); }
        public bool DownloadRequest(string invokeId, string parameterPath) { return bo.DownloadRequest(invokeId, parameterPath); }
        public bool UploadRequest(string invokeId, string parameterPath) { return bo.UploadRequest(invokeId, parameterPath); }
        /// <summary>
        /// Explicit for the same reason: IDtmOnlineDiagnosis.Compare returns a string and
        /// IDtmDiagnosis.Compare returns a bool, so neither can be a plain public method.
        /// </summary>
        string IDtmOnlineDiagnosis.Compare() { return ((IDtmOnlineDiagnosis)bo).Compare(); }
        public string GetDeviceStatus() { return bo.GetDeviceStatus(); }
        bool IDtmDiagnosis.Compare() { return ((IDtmDiagnosis)bo).Compare(); }
        public bool InitCompare(string systemTag) { return bo.InitCompare(systemTag); }
        public bool ReleaseCompare() { return bo.ReleaseCompare(); }
        public bool Verify() { return bo.Verify(); }
        public bool CancelRequest(string invokeId) { return bo.CancelRequest(invokeId); }
        public void ItemListRequest(string invokeId) { bo.ItemListRequest(invokeId); }
        public void ReadRequest(string invokeId, string itemSelectionList) { bo.ReadRequest(invokeId, itemSelectionList); }
        public void WriteRequest(string invokeId, string itemList) { bo.WriteRequest(invokeId, itemList); }
        public string GetItemList() { return bo.GetItemList(); }
        public string Read(string itemSelectionList) { return bo.Read(itemSelectionList); }
        public string Write(string itemList) { return bo.Write(itemList); }
        bool IDtmHardwareIdentification.CancelAction(string invokeId) { return ((IDtmHardwareIdentification)bo).CancelAction(invokeId); }
        bool IDtmHardwareIdentification.ScanHardwareRequest(string invokeId, string request) { return ((IDtmHardwareIdentification)bo).ScanHardwareRequest(invokeId, request); }
        #endregion

        #region persistence
        /// <summary>A new instance gets its data with IDtm.InitNew; nothing to load here.</summary>
        public void InitNew()
        {
        }

        /// <summary>
        /// Hands the stored slots to the business object (ReadProperties0.., ReadPropertiesEnd). Slot 0
        /// (the instance data) must be there; the following slots are read while the bag holds them.
        /// </summary>
        public void Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog)
        {
            // Slots are read in order and the loop stops at the first missing one. A bag holding
            // DtmData0 to DtmData3 gives ReadProperties0 to ReadProperties3, then
            // ReadPropertiesEnd.
            for (int i = 0; i < propertySlots; i++)
            {
                object value;
                try
                {
                    // A missing key is detected only by Read throwing; any exception here is
                    // treated as the end of the stored slots.
                    pPropBag.Read(propertyName + i, out value, pErrorLog);
                }
                catch (Exception)
                {
                    // A failure on slot 0 is rethrown so the frame sees that the load failed; a
                    // failure on a later slot only ends the loop.
                    if (i == 0) throw;
                    break;
                }
                // A stored value that is not a string arrives as null.
                bo.CallbackMessageString("ReadProperties" + i, value as string);
            }
            // Sent after every successful load, however many slots were read; a rethrow on slot 0
            // skips it.
            bo.CallbackMessageString("ReadPropertiesEnd", "");
        }

        /// <summary>Writes the slots the business object gives (WriteProperties0..9), then WritePropertiesEnd.</summary>
        public void Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties)
        {
            // All ten slots are always written, whatever the DtmBo returns for them, so the next
            // Load finds DtmData0 to DtmData9.
            for (int i = 0; i < propertySlots; i++)
            {
                // The reply string is written as the slot's value; a null reply is written as
                // null.
                object value = bo.CallbackMessageString("WriteProperties" + i, "");
                pPropBag.Write(propertyName + i, ref value);
            }
            // Sent only after all ten writes have succeeded; a throwing Write skips it.
            bo.CallbackMessageString("WritePropertiesEnd", "");
        }
        #endregion

        #region IDtmCore (user interfaces)
        public IFdtContainer GetFdtContainer()
        {
            return container;
        }

        public bool RegisterGui(string invokeId, string applicationId, IDtmGui gui, bool sendFunctionChanged)
        {
            // Registration is handed to the DtmBo callback with the invoke id, application id and
            // GUI.
            return bo.CallbackRegisterGui(invokeId, applicationId, gui);
        }

        public bool UnRegisterGui(string invokeId, bool sendFunctionChanged)
        {
            return bo.CallbackUnRegisterGui(invokeId);
        }

        /// <summary>
        /// Same message channel as persistence, so the message type and data reach
        /// CallbackMessageString exactly as the user interface sends them.
        /// </summary>
        public string SendPrivateMessage(string messageType, string messageData)
        {
            return bo.CallbackMessageString(messageType, messageData);
        }
        #endregion

        /// <summary>
        /// Private function of another DTM of the vendor (e.g. "get_instance_data_xml"); the first
        /// argument is the message data.
        /// </summary>
        public object VVOFunction(string functionName, ref object[] args)
        {
            // Only args[0] is used. A null or empty array, or a null first element, gives "". An
            // int 5 gives "5".
            string data = args != null && args.Length > 0 && args[0] != null ? args[0].ToString() : "";
            // The function name is appended to a fixed prefix: "get_instance_data_xml" becomes the
            // message "IVVOParent_VVOFunction_get_instance_data_xml".
            return bo.CallbackMessageString("IVVOParent_VVOFunction_" + functionName, data);
        }
    }
}
