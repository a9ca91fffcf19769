#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using static ZALVAREN.EddDtmSuite.Runtime.FdtInterface.DtmFunctions;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.IO;
using System.Reflection;

using Jigfdt.COMInterop;
using Jigfdt.Fdt100;

using IDtmBo = VVO.EddDtmSuite.Runtime.IDtmBo;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Business object of the DTM
    /// </summary>

    public partial class DtmBo :
        IDtm, IDtmInformation,
        IFdtEvents, IDtmParameter, IDtmActiveXInformation,
        IDtmOnlineParameter, IDtmChannel, UCOMIPersistPropertyBag, UCOMIPersistStreamInit, UCOMIPersist, IDtmBo,
        IDtmOnlineDiagnosis, IDtmDocumentation, IDtmSingleDeviceDataAccess, IDtmSingleInstanceDataAccess,
        IDtm2, IDtmInformation2, IDtmDiagnosis, IDtmHardwareIdentification
    {
        #region Private Member


        #endregion

        #region Device Data Access

        /// <summary>
        /// Get documentation xml data
        /// </summary>
        /// <param name="functionCall">function call as xml</param>
        /// <returns>xml documentation</returns>
        public string GetDocumentation(string functionCall)
        {
            string result = "";

            try
            {
                FdtXmlDocument doc = new FdtXmlDocument(functionCall);
                FdtXmlElement fdt = doc.SelectSingleElement("x:FDT/x:FDTFunctionCall");
                FunctionID id = (FunctionID)DtmMethodsBase.IntParse(fdt.GetAttribute("func:functionId"));

                Documentation doumentation = null;
                // Parameterization, online and the default case use the full constructor. Measured
                // values, diagnostics and exchange overview set up an empty Documentation first
                // and then generate their own section from xeDynamicValues. Online and measured
                // values use onlineData; the others use devData.
                switch (id)
                {
                    case FunctionID.fdtOfflineParameterize:
                        doumentation = new Documentation(thisDeviceInfo, devData, parList, transactionsList, context, dictionary);
                        break;
                    case FunctionID.fdtOnlineParameterize:
                        doumentation = new Documentation(thisDeviceInfo, onlineData, parList, transactionsList, context, dictionary);
                        break;
                    case FunctionID.fdtObserve:
                        doumentation = new Documentation();
                        doumentation.SetEnv(onlineData, parList, context, dictionary);
                        doumentation.GenerateMeasValuesDocumentation(xeDynamicValues, thisDeviceInfo);
                        break;
                    case FunctionID.fdtDiagnosis:
                        doumentation = new Documentation();
                        doumentation.SetEnv(devData, parList, context, dictionary);
                        // Diagnostics takes its environment from devData but also passes
                        // onlineData to the generator.
                        doumentation.GenerateDiagnosisDocumentation(xeDynamicValues, thisDeviceInfo, onlineData);
                        break;
                    case FunctionID.zalvarenHwExchange:
                        doumentation = new Documentation();
                        doumentation.SetEnv(devData, parList, context, dictionary);
                        doumentation.GenerateConfigurationDocumentation(xeDynamicValues, thisDeviceInfo);
                        break;
                    default: // Documentation
                        doumentation = new Documentation(thisDeviceInfo, devData, parList, transactionsList, context, dictionary);
                        break;
                }
                // The original function call is passed through so the documentation can respond to
                // it.
                result = doumentation.GetDocumentation(functionCall);

            }
            catch
            {
                result = "";
            }
            return result;

        }

        #endregion

        #region IDtmSingleDeviceDataAccess

        /// <summary>
        /// Cancel an ongoing SingleDeviceDataAccess request
        /// </summary>
        /// <param name="invokeId">The invokeId of the request to cancel</param>
        /// <returns>true if the request could be canceled</returns>
        public bool CancelRequest(String invokeId)
        {
            Trace.WriteLine("DtmBo IDtmSingleDeviceDataAccess::CancelRequest " + invokeId);
            // Always reports success. Whether the job was actually aborted is not checked.
            jobs.FdtAbort(invokeId);
            return true;
        }

        /// <summary>
        /// Indication of an item list request
        /// </summary>
        /// <param name="invokeId">The identification of the operation</param>
        public void ItemListRequest(string invokeId)
        {
            IDtmSingleDeviceDataAccessEvents cbk = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
            // The response is sent synchronously, and only if the container implements the single
            // device data access events. Otherwise nothing is sent.
            if (cbk != null) cbk.OnItemListResponse(invokeId, singleDeviceParameterHandler.GetItemList());
        }

        /// <summary>
        /// Indication of a single device parameter read request
        /// </summary>
        /// <param name="invokeId">The identification of the operation</param>
        /// <param name="itemSelectionList">Selected single device parameter to be read</param>
        public void ReadRequest(String invokeId, String itemSelectionList)
        {
            Trace.WriteLine("DtmBo IDtmSingleDeviceDataAccess::ReadRequest " + invokeId);
            JobRequestData jd = new JobRequestData();
            // Any platform value other than "P3" selects the P350 job type.
            if (context.Plattform == "P3") jd.JobType = CommJob.JobTypes.singleDeviceDataFdtP3; else jd.JobType = CommJob.JobTypes.singleDeviceDataFdt;
            jd.FdtInvokeId = invokeId;
            jd.SpecificData = itemSelectionList;
            // If the job cannot be queued, the container is answered at once with a "noConnection"
            // error for the requested items, using the device tag from devData. Otherwise the
            // response comes later from the job.
            if (!newCommJob(jd))
            {
                IDtmSingleDeviceDataAccessEvents cbk = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
                cbk.OnReadResponse(invokeId, singleDeviceParameterHandler.ErrorResponse(itemSelectionList, devData.GetVariable("DeviceTag").ValueStr, "noConnection"));
            }
        }

        /// <summary>
        /// Indication of a single device parameter write request
        /// </summary>
        /// <param name="invokeId">The identification of the operation</param>
        /// <param name="itemList">Single device parameter to be written</param>
        public void WriteRequest(string invokeId, string itemList)
        {
            JobRequestData jd = new JobRequestData();
            if (context.Plattform == "P3") jd.JobType = CommJob.JobTypes.singleDeviceDataFdtP3; else jd.JobType = CommJob.JobTypes.singleDeviceDataFdt;
            jd.FdtInvokeId = invokeId;
            jd.SpecificData = itemList;
            // Observers are refused before any lock is taken. They get the same "noLock" error
            // that a failed lock produces.
            if (context.FdtUser == FdtTypes.FdtUsers.Observer)
            {
                IDtmSingleDeviceDataAccessEvents cbk = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
                cbk.OnWriteResponse(invokeId, singleDeviceParameterHandler.ErrorResponse(itemList, devData.GetVariable("DeviceTag").ValueStr, "noLock"));
            }
            else if (!fdtLock.GetLock(FdtLock.LockSrc.Fdt))
            {
                IDtmSingleDeviceDataAccessEvents cbk = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
                cbk.OnWriteResponse(invokeId, singleDeviceParameterHandler.ErrorResponse(itemList, devData.GetVariable("DeviceTag").ValueStr, "noLock"));
            }
            else if (!newCommJob(jd))
            {
                IDtmSingleDeviceDataAccessEvents cbk = context.SpecificFunctionContext.FdtContainer as IDtmSingleDeviceDataAccessEvents;
                cbk.OnWriteResponse(invokeId, singleDeviceParameterHandler.ErrorResponse(itemList, devData.GetVariable("DeviceTag").ValueStr, "noConnection"));
            }

        }

        #endregion

        #region IDtmSingleInstanceDataAccess
        /// <summary>
        /// Indicates that a list of all single device parameter is requested.
        /// </summary>
        /// <returns>List of all single device parameter (in xml format)</returns>
        public string GetItemList()
        {
            Debug.WriteLine("ItemList", "GetItemList");
            string result = fdtDtmParameters.GetItemList();
            Debug.WriteLine(result, "GetItemList");
            return result;
        }

        /// <summary>
        /// Indication of a single device parameter read request. 
        /// </summary>
        /// <param name="itemSelectionList">Selected single device parameter to be read (in xml format)</param>
        /// <returns>Value of the selected single device parameters (in xml format)</returns>
        public string Read(string itemSelectionList)
        {
            return fdtDtmParameters.Read(itemSelectionList);
        }

        /// <summary>
        /// Indication of a single device parameter write request
        /// </summary>
        /// <param name="itemList">Values of the single device parameters to be written (in xml format)</param>
        /// <returns>Error message, if an error occured</returns>
        public string Write(string itemList)
        {
            return fdtDtmParameters.Write(itemList);
        }

        #endregion

        #region IDtm2

        /// <summary>
        /// Called by fdt to Set environmental data like DtmPath, Language, Catalog path, temporary path.
        /// </summary>
        /// <param name="systemTag">Device name. Also the folder where FDT stores this devices data</param>
        /// <param name="container">Pointer to the container (FDT)</param>
        /// <param name="frameInfo">Pointer to the container (FDT)</param> 
        public bool Environment2(string systemTag, IFdtContainer container, string frameInfo)
        {
            Trace.WriteLine("DtmBo IDtm2::Environment2 " + systemTag);
            // Starts as true and is only ever cleared by the checks that follow, so the final
            // value is true only if every check passes.
            context.Fdt121Frame = true;


            try
            {
                FdtXmlDocument xd = new FdtXmlDocument(frameInfo);
                FdtXmlElement version = xd.SelectSingleElement("x:FDT/x:FrameVersion/fdtvers:FDTVersion");
                // The frame counts as FDT 1.21 only when major > 0, minor >= 2 and release > 0.
                // For example 1.2.1 keeps the flag set, while 1.2.0, 1.1.5 and 0.x clear it. A
                // missing element or a non-numeric attribute throws and is caught below, which
                // also clears the flag.
                if (int.Parse(version.GetAttribute("major")) <= 0) context.Fdt121Frame = false;
                else if (int.Parse(version.GetAttribute("minor")) < 2) context.Fdt121Frame = false;
                else if (int.Parse(version.GetAttribute("release")) <= 0) context.Fdt121Frame = false;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message + frameInfo, "IDtm:Environment2");
                context.Fdt121Frame = false;
            }
            // Runs after the version check, so a frame listed here always ends up treated as
            // non-1.21, whatever version it reports. A missing or unreadable Settings.xml is
            // ignored and leaves the version result unchanged.
            try
            {
                FdtXmlDocument xd = new FdtXmlDocument();
                xd.Load(context.DtmPath + "\\xml\\Settings.xml");
                FdtXmlElement root = xd.SelectSingleElement("Settings/FdtVersion");
                FdtXmlElementList frames = root.SelectElements("Fdt120/Frame");
                foreach (FdtXmlElement frame in frames)
                {
                    // Compares against context.FrameName, so that value must already be set before
                    // this point. If the list has no match, the flag stays as it is.
                    if (frame.GetAttribute("name") == context.FrameName)
                    {
                        context.Fdt121Frame = false;
                        break;
                    }
                }
            }
            catch { }

            // Environment runs last, so it sees the final Fdt121Frame value decided above.
            return Environment(systemTag, container);
        }

        /// <summary>
        /// Set the name of the system GUI which was read from the container via SystemGuiLabel function if
        /// the container is compliant to FDT 1.21
        /// </summary>
        /// <param name="systemGuiLabel">Name of the system GUI</param>
        public bool SetSystemGuiLabel(string systemGuiLabel)
        {
            // A label that fails the schema check is rejected with false before it is parsed.
            if (!XmlSchemaCheck.CheckXmlDTMSystemGuiLabelSchema(systemGuiLabel))
            {
                Debug.WriteLine("Error in SetSystemGuiLabel");
                return false;
            }
            FdtXmlDocument doc = new FdtXmlDocument(systemGuiLabel);
            FdtXmlElement fdt = doc.SelectSingleElement("x:FDT/x:SystemGuiLabel");
            string guiLabel = fdt.GetAttribute("fdt:systemGuiLabel");
            // An empty label is accepted but leaves the current SystemGuiLabel unchanged.
            if (guiLabel != "") context.SystemGuiLabel = guiLabel;
            return true;
        }

        #endregion

        #region deprecatedFdt100

        /// <summary>
        /// Deprecated with fdt 1.21, part of IDtmInformation2
        /// Get the device type specific parameters like manufacturer ID and hardware version.
        /// The device type is identified by a request which comes from an X-DTM
        /// </summary>
        /// <param name="request">Request to identify the DTMs for a spescific device (in xml format)</param>
        /// <param name="protocolId">ID of the underlining communication technology</param>
        /// <returns>Device type specific parameters (in xml format)</returns>

        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            Debug.WriteLine("GetDeviceIdentificationInformation:" + request + " protocolId:" + protocolId, "IDtmInformation2");
            FdtXmlDocument doc = new FdtXmlDocument(request);
            // Every rejection path returns an empty string, which the frame receives as "no
            // identification".
            if (doc.ParseError != "")
            {
                Debug.WriteLine("GetDeviceIdentificationInformation parse error:" + doc.ParseError + " Req:" + request + " protocolId:" + protocolId, "IDtmInformation2");
                return "";
            }
            FdtXmlElement deviceTypeNode = doc.SelectSingleElement("x:FDT/fdt:DtmDeviceType");
            if (deviceTypeNode == null)
            {
                Debug.WriteLine("GetDeviceIdentificationInformation no DtmDeviceType Req:" + request + " protocolId:" + protocolId, "IDtmInformation2");
                return "";
            }
            string schemaFile = schemaPath;
            try
            {
                // The request is processed only if TypeRequestSchema.xml exists in schemaPath. A
                // missing file or an I/O error ends the call with an empty string.
                if (!System.IO.File.Exists(System.IO.Path.Combine(schemaFile, @"TypeRequestSchema.xml")))
                {
                    Debug.WriteLine("TypeRequestSchema.xml does not exists", "IDtmInformation2");
                    return "";
                }
            }
            catch
            {
                Debug.WriteLine("TypeRequestSchema.xml failed", "IDtmInformation2");
                return "";
            }
            string subDeviceType = deviceTypeNode.GetAttribute("subDeviceType");
            string devType = deviceTypeNode.GetAttribute("deviceTypeId");
            FdtXmlElement versionNode = doc.SelectSingleElement("x:FDT/fdt:DtmDeviceType/fdt:VersionInformation");
            if (versionNode == null)
            {
                Debug.WriteLine("GetDeviceIdentificationInformation no DtmDeviceType Req:" + request + " protocolId:" + protocolId, "IDtmInformation2");
                return "";
            }
            string name = versionNode.GetAttribute("name");
            // The device type id, sub device type and version name are taken from the request
            // attributes. An empty response is only traced and is still returned.
            string response = VvoDeviceTypeInfoFunctions.GetDeviceIdentificationInformation(deviceInfos, devType, subDeviceType, name, protocolId, context);
            if (response == "") Debug.WriteLine("GetDeviceIdentificationInformation Req:" + request + " protocolId:" + protocolId + "\n", "IDtmInformation2");
            return response;
        }
        bool IDtmDiagnosis.Compare()
        {
            // Without a prior InitCompare there is nothing to compare against, so the result is
            // false.
            if (fdtComparer == null) return false;
            return fdtComparer.Compare(devData);
        }
        public bool InitCompare(string systemTag)
        {
            // Each call creates a new comparer that replaces any previous one, built from the
            // current context and parameter list.
            fdtComparer = new FdtDtmCompare(context,parList);
            return fdtComparer.InitCompare(systemTag);
        }
        public bool ReleaseCompare()
        {
            fdtComparer.ReleaseCompare();
            // Clearing the comparer makes later Compare calls return false until InitCompare runs
            // again.
            fdtComparer = null;
            return true;
        }

        public bool Verify() 
        {
            // Always reports success.
            return true;
        }
        #endregion
        #region IDtmHardwareIdentification
        bool IDtmHardwareIdentification.CancelAction(string invokeId)
        {
            // Cancelling a hardware scan is never accepted.
            return false;
        }
        bool IDtmHardwareIdentification.ScanHardwareRequest(string invokeId, string request)
        {
            Trace.WriteLine("DtmBo IDtmHardwareIdentification::ScanHardwareRequest " + invokeId);
            // A scan is started only when none is active and communication is possible. In every
            // other case the call returns false without queuing a job.
            if (hwScanAction == null && context.CommunicationPossible)
            {
                JobRequestData jd = new JobRequestData();
                jd.FdtInvokeId = invokeId;
                jd.JobType = CommJob.JobTypes.scanFdt;
                // The hardware scan runs without a progress display.
                jd.HideProgress = true;
                if (newCommJob(jd))
                {
                    // Set only after the job has been queued, so hwScanAction non-null marks a
                    // scan in progress and blocks a second request.
                    hwScanAction = new HardwareScan(invokeId, context);
                    return true;
                }
                else return false;
            }
            else return false;
        }
        #endregion
        
        #region Init

        /// <summary>
        /// First call of the DTM. Set the version and environment data
        /// </summary>
        /// <param name="fdtRegisteredProgId">RegisteredProgId of the DTM</param>
        public void Init(string fdtRegisteredProgId)
        {
            // Install paths come from the registered ProgId, so DtmPath is known before the
            // version file is read from below it.
            compatibleProgId = new VendorSpecifics.ProgId(fdtRegisteredProgId);
            VendorSpecifics.Installation installation = new VendorSpecifics.Installation(fdtRegisteredProgId);
            context.DtmPath = installation.InstallPath;
            context.SilPrinterPath = installation.SilPrinterPath;
            context.ViewerPath = installation.ViewerPath;
            context.AssemblyPath = installation.AssemblyPath;
            try
            {
                DtmVersionInfo dtmInfo = DtmVersionInfo.Deserialize(System.IO.Path.Combine(context.DtmPath, @"xml\DtmVersionInfo.xml"));
                context.DtmVersion = dtmInfo.DtmVersion;
                context.DtmDate = dtmInfo.DtmDate;
                context.DtmCollection = dtmInfo.DtmCollection;
            }
            catch (Exception e)
            {
                // If the version file is missing or invalid, placeholder values are used so that
                // Init still completes.
                Debug.WriteLine("DtmVersionInfo not found:", e.Message);
                context.DtmVersion = "0.0.0";
                context.DtmDate = "2000-01-01";
                context.DtmCollection = "?";
            }
            // Set on both paths, so the DTM always reaches this state after Init.
            context.DtmState = FdtTypes.FdtStates.new_created;
        }

        #endregion

        #region Communication

        // Called by the BackCommunication class. The class is called by the commWrapper for indication etc. 
        // It builds messages which are structured different to the previous commWrapper and sends it to the function below.
        // messageType: depending on the scanner used see description in class BackCommunication.
        // messageData: device spec. data       

        public void CallbackMessageVoid(string messageType, string messageData)
        {
            // Any returned string is discarded.
            CallbackMessageString(messageType, messageData);
        }

        public string CallbackMessageString(string messageType, string messageData)
        {
            // Exceptions must not reach the communication callback caller. They assert in debug
            // builds and return an empty string.
            try
            {
                return callbackMessageString(messageType, messageData);
            }
            catch (Exception e)
            {
                Debug.Assert(false, "DTMBO CallbackMessageString " + e.Message, e.StackTrace);
                return "";
            }
        }
        #endregion Communication
    }
}
