/*
 * Implements the FDT device type manager business object that a frame application drives through
 * the FDT interfaces: each public entry point first checks the call against context.DtmState and
 * then changes that state. The constructor builds a context in the up state with empty data
 * containers. Environment binds the frame container and loads vendor, language, type and (for
 * existing_created) stored instance data. InitNew builds fresh data for a chosen device type, and
 * Config applies the user role and builds the communication server. Everything shares context,
 * devData, onlineData, parList, transactionsList and thisDeviceInfo. The release methods tear down
 * channels, UI controls and the timer, or hand communication back.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using Jigfdt.Fdt100;
using Jigfdt.COMInterop;
using static ZALVAREN.EddDtmSuite.Runtime.VendorSpecifics;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using System.IO;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public partial class DtmBo : IDtm, IDtmInformation, IFdtEvents, IDtmParameter, IDtmActiveXInformation, IDtmOnlineParameter, IDtmChannel, UCOMIPersistPropertyBag, UCOMIPersistStreamInit, UCOMIPersist, VVO.EddDtmSuite.Runtime.IDtmBo, IDtmOnlineDiagnosis, IDtmDocumentation, IDtmSingleDeviceDataAccess, IDtmSingleInstanceDataAccess, IDtm2, IDtmInformation2, IDtmDiagnosis, IDtmHardwareIdentification
    {
        /// <summary>
        /// Class identifier held as a brace-wrapped GUID string.
        /// </summary>
        private String classId = "{EBC7C9CD-96F4-3367-B2AC-E947368FD962}";

        private const int fastTimer = 50;

        private bool pollingFast = false;

        /// <summary>
        /// Working instance data of the device. InitNew fills it with defaults, and Environment
        /// fills it from stored data.
        /// </summary>
        private InstanceVariables devData = null;
        /// <summary>
        /// Filled by merging devData at the end of InitNew and of Environment's loading branch, so
        /// it starts as a copy of the offline data.
        /// </summary>
        private InstanceVariables onlineData = null;
        /// <summary>
        /// Parameter definitions for the current device type. UpdateTransactionContentLen reads
        /// them to size the transactions.
        /// </summary>
        private Parameters parList = null;
        private Transactions transactionsList = null;
        /// <summary>
        /// Type descriptions of the whole device family, read in Environment from
        /// TypeInfo_&lt;family&gt;.xml.
        /// </summary>
        private VvoDeviceTypeInfos deviceInfos = null;
        /// <summary>
        /// The single entry of deviceInfos in use. InitNew picks it by manufacturer, type and
        /// subtype. Environment picks it by the stored SubDeviceType.
        /// </summary>
        private VvoDeviceTypeInfo thisDeviceInfo = null;
        private UiClients uiClientList = null;
        private DtmContext context = null;
        private DtmFunctions functions = null;
        private ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary = null;
        /// <summary>
        /// Built in Config only when the device type declares required protocols, so it can stay
        /// null.
        /// </summary>
        private NetCommWrapper commServer = null;
        private JobManager jobs = null;
        private ProgressManager progress = null;
        /// <summary>
        /// Environment attaches the Tick handler. PrepareToRelease disposes the timer and sets it
        /// to null only when no UI clients were open.
        /// </summary>
        private System.Windows.Forms.Timer timerCyclicJobs = null;
        private DtmParametersHandler fdtDtmParameters = null;
        private FdtSingleDeviceParameter singleDeviceParameterHandler = null;
        private AssiData assiData = null;
        private FdtLock fdtLock = null;
        private ChannelCollection channels = null;
        /// <summary>
        /// ProgId this object answers to. Its FamilyName chooses the type info file, and
        /// Environment may replace it with a ProgId derived from the stored SubDeviceType.
        /// </summary>
        private ProgId compatibleProgId;
        private ChildDtmList childList = null;
        private String parentDtmInfoXml = "";
        /// <summary>
        /// When set, Environment loads devData and then imports this older-format data over it.
        /// </summary>
        private ImportInstanceDataV1 oldDeviceData = null;
        private AuditTrail auditTrailManager = null;
        private string changedMetPassword = null;
        private ComtestApplication comtest = null;
        private HardwareScan hwScanAction = null;
        /// <summary>
        /// A detached element named dummy from the constructor, so the field is never null before
        /// real values arrive.
        /// </summary>
        private System.Xml.XmlElement xeDynamicValues;
        private string schemaPath;
        /// <summary>
        /// When set, communication release goes through this channel instead of commServer and the
        /// job checks.
        /// </summary>
        private ChannelHandlerBleCommunication communicationDtmChannel;
        private OpenApplicationRequest openApplicationRequest;
        private FdtDtmCompare fdtComparer = null;

        /// <summary>
        /// Prepares a context in the up state and empty data containers. Nothing device specific is
        /// loaded until Environment runs.
        /// </summary>
        public DtmBo()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Diagnostics.Debug.WriteLine("+DtmBo Init");
            System.Diagnostics.Debug.WriteLine("Assembly: " + assembly.FullName);
            System.Diagnostics.Debug.WriteLine("Path: " + assembly.Location);
            context = new DtmContext();
            context.DtmState = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtTypes.FdtStates.up;
            // A base method set is installed so FunctionCall is never null before a device
            // namespace is known. Environment and InitNew replace it.
            context.FunctionCall = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase();
            // A failed process lookup only leaves FrameName unset and writes a trace line.
            // Construction still goes on.
            try
            {
                System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
                if (process != null)
                {
                    String frame = process.ProcessName;
                    context.FrameName = frame;
                }
                else
                    System.Diagnostics.Trace.WriteLine("Error: Frame Name proc==null");
            }
            catch (System.Exception exp)
            {
                System.Diagnostics.Trace.WriteLine("Error: Frame Name " + exp.Message);
            }
            System.Diagnostics.Trace.WriteLine("Frame Name: " + context.FrameName);

            devData = new InstanceVariables(true);
            onlineData = new InstanceVariables(true);
            uiClientList = new UiClients();
            timerCyclicJobs = new System.Windows.Forms.Timer();
            jobs = new JobManager();
            // The release handshake starts in the waiting state. PrepareToReleaseCommunication
            // moves it to requestRecieved.
            releaseCommState = PrepareToReleaseCommunicationStates.waitingForRequest;
            childList = null;
            oldDeviceData = null;
            auditTrailManager = null;
            changedMetPassword = null;
            channels = new ChannelCollection();
            parentDtmInfoXml = "";
            xeDynamicValues = new System.Xml.XmlDocument().CreateElement("dummy");
            comtest = null;
            hwScanAction = null;

            System.Diagnostics.Debug.WriteLine("-DtmBo Init");
            openApplicationRequest = new OpenApplicationRequest();
        }

        #region IDtm Members
        bool bCompareRuns = false;
        int iCompareResult;
        bool bDevStatusRuns = false;
        int iDevStatusResult;
        private bool timerFunctionActive = false;

        /// <summary>
        /// Applies the frame's user information and moves the state to configured. It reads
        /// thisDeviceInfo, dictionary, fdtDtmParameters, devData and functions, so Environment must
        /// run first, followed by InitNew or Environment's loading branch. It returns false,
        /// changing nothing, when the state check or the user information schema fails.
        /// </summary>
        public bool Config(string userInfo)
        {
            System.Diagnostics.Debug.WriteLine("+DtmBo IDtm::Config " + userInfo);
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtm.Config, context.DtmState))
                return false;

            if (!XmlSchemaCheck.CheckXmlUserInformationSchema(userInfo))
                return false;

            // On the P3 platform a PB fieldbus device always gets the PB unit table, and the same
            // table is copied into the context type data.
            if (context.Plattform == "P3")
            {
                if (thisDeviceInfo.FieldbusInterface == "PB")
                {
                    thisDeviceInfo.UnitTable = "PB";     // always use PB units
                    context.TypeData.UnitTableSelection = thisDeviceInfo.UnitTable;
                }
            }

            // The comm server is built only when the type declares required protocols. The P3
            // branch below calls commServer only when it was built.
            if (thisDeviceInfo.ReqProtocolsReference != "")
            {
                // The server gets the current language, devData and the type's channel info
                // reference. Its events are wired before it is handed on, so the first callbacks
                // are already caught.
                commServer = new NetCommWrapper(context, dictionary.CurrentLanguage.ToString(), devData, thisDeviceInfo.CommChannelInfoReference, dictionary);
                commServer.OnCommEvent += new NetCommWrapper.CommEventsDelegate(commServer_OnCommEvent);
                commServer.OnPasswordChanged += new NetCommWrapper.OnPasswordChangedEventsDelegate(commServer_OnPasswordChanged);
                // The server is passed on only when the parameters handler has a communication
                // channel.
                if (ReferenceEquals(fdtDtmParameters.CommChannel, null) == false)
                    fdtDtmParameters.CommChannel.SetCommServer(commServer);
            }
            if (context.Plattform == "P3" && ReferenceEquals(commServer, null) == false)
            {
                // The P3 transaction table reaches the server as a serialized string of
                // transactionsList.
                commServer.SetVvo3TransactionTable(GenericSerialization.SerializeObjectToString(transactionsList));
            }
            context.DtmState = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtTypes.FdtStates.configured;
            // Observer is the default role. It stays in force when the FDTUserInformation element
            // or its userLevel attribute is missing, or when userLevel has any other value.
            context.FdtUser = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtTypes.FdtUsers.Observer;
            ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML.FdtXmlDocument doc = new ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML.FdtXmlDocument(userInfo);
            ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML.FdtXmlElement userLevelElement = doc.SelectSingleElement("x:FDT/x:FDTUserInformation");
            if (userLevelElement != null)
            {
                System.Xml.XmlAttribute userLevel = userLevelElement.Element.Attributes.GetNamedItem("userLevel") as System.Xml.XmlAttribute;
                if (userLevel != null)
                {
                    // Maps the userLevel text to a role. For example, userLevel="operator" with
                    // administrator="1" gives Operator with FdtAdminFlag set.
                    switch (userLevel.Value)
                    {
                        case "maintenance":
                            this.context.FdtUser = FdtTypes.FdtUsers.Maintenance;
                            break;
                        case "operator":
                            this.context.FdtUser = FdtTypes.FdtUsers.Operator;
                            break;
                        case "planningEngineer":
                            this.context.FdtUser = FdtTypes.FdtUsers.PlanningEngineer;
                            break;
                    }
                }
                System.Xml.XmlAttribute adminFlag = userLevelElement.Element.Attributes.GetNamedItem("administrator") as System.Xml.XmlAttribute;
                // Only the exact text "1" sets the admin flag. Any other value leaves the flag as
                // it was, and this code never resets it to false.
                if (ReferenceEquals(adminFlag, null) == false && adminFlag.Value == "1")
                    this.context.FdtAdminFlag = true;
            }
            // The ServiceLogin start option overrides whatever role the user information gave, and
            // it also marks the login-service DTM user.
            if (context.SpecificFunctionContext.StartOptions.ServiceLogin)
            {
                context.FdtUser = FdtTypes.FdtUsers.PlanningEngineer;
                context.DtmUser = DtmContext.DtmUsers.DtmLoginService;
            }

            // The label is rebuilt as "name - tag". For example, DeviceName "Sensor" and DeviceTag
            // "T1" give "Sensor - T1", replacing the label set by Environment or InitNew.
            context.SystemGuiLabel = devData.GetVariable("DeviceName").ValueStr + " - " +
                devData.GetVariable("DeviceTag").ValueStr;

            // The notification goes out last, after state, role and label are set.
            functions.SendOnFunctionsChanged();

            System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::Config ");
            return true;
        }


        /// <summary>
        /// Binds the frame container and loads everything the later calls rely on: ProgId family,
        /// texts, vendor, licence, start options, progress, audit trail and type info. For
        /// existing_created it also loads the stored data and ends in running. Any other state ends
        /// in new_enabled. It returns false on an unknown family, missing type info or a missing
        /// parameter file. Those early returns happen before functions is created and before the
        /// timer handler is attached.
        /// </summary>
        public bool Environment(string systemTag, IFdtContainer container)
        {
            System.Diagnostics.Debug.WriteLine("DtmBo IDtm::Environment " + systemTag);
            System.Diagnostics.Debug.WriteLine("DtmBo ProgId " + compatibleProgId.Id);
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtm.Environment, context.DtmState))
                return false;

            context.DtmSystemTag = systemTag;
            context.SystemGuiLabel = systemTag;
            context.SpecificFunctionContext.FdtContainer = container;
            context.SpecificFunctionContext.FdtContainer = container;
            // Schema path as reported by the container, kept for later XML checks.
            schemaPath = container.GetXmlSchemaPath();

            // A placeholder ProgId is replaced by the one getProgIdForSubDevId gives for the
            // stored SubDeviceType. Three listed subtype values keep the placeholder, and so does
            // a missing variable.
            if (compatibleProgId.Id.ToUpper() == "VEGADTMPLACEHOLDER.DTMMAIN")
                if (ReferenceEquals(devData, null) == false)
                {
                    InstanceVariable subDeviceType = devData.GetVariable("SubDeviceType");
                    if (ReferenceEquals(subDeviceType, null) == false)
                        if (subDeviceType.ValueStr != "91000" && subDeviceType.ValueStr != "92000" && subDeviceType.ValueStr != "94000")
                            compatibleProgId = new ProgId(getProgIdForSubDevId(subDeviceType.ValueStr));
                }

            // The lock object follows the container's lock state for this system tag and reports
            // changes to onLockChanged.
            fdtLock = new FdtLock(container, systemTag);
            fdtLock.OnChanged += new FdtLock.OnChangedEvent(onLockChanged);

            context.DtmProgId = compatibleProgId.Id;
            String deviceFamily = compatibleProgId.FamilyName;

            // An empty family name means the ProgId is not known. The error is reported and setup
            // stops.
            if (deviceFamily == "")
            {
                context.OnError("Unknown ProgId:" + compatibleProgId);
                return false;
            }

            context.DtmFamily = deviceFamily;

            // Texts come from the language folder under the DTM path, and one language storage is
            // loaded at once.
            dictionary = new ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider(context.DtmPath + @"\language");
            dictionary.LoadTextStorage(1033);
            // Vendor info is read as UTF-8 XML. The licence check and the start options use its
            // ShortName, so this read must come first.
            VendorInfo vendorInfo = (VendorInfo)GenericSerialization.ReadObjectFromXml(System.IO.Path.Combine(context.DtmPath, @"xml\VendorInfo.xml"), System.Text.Encoding.UTF8, typeof(VendorInfo));
            context.DtmVendor = vendorInfo;
            context.DtmLicence = Licence.CheckLicence(vendorInfo.ShortName);
            context.SpecificFunctionContext.StartOptions.Read(context.DtmPath, context.DtmVendor.ShortName);

            progress = new ProgressManager(container, systemTag);
            // The audit trail takes the AuditTrail start option, so it is created only after the
            // start options are read.
            auditTrailManager = new AuditTrail(context, dictionary,
                context.SpecificFunctionContext.StartOptions.AuditTrail);
            deviceInfos = readTypeInfoXmlFile(deviceFamily);
            if (deviceInfos == null)
            {
                context.OnError("File not found or invalid:" + context.DtmPath + "\\xml\\TypeInfo_" + deviceFamily + ".xml");
                return false;
            }
            // The supported languages in the type info are brought in line with the languages the
            // text provider found.
            VvoDeviceTypeInfoFunctions.UpdateSupportedLanguages(deviceInfos, dictionary.GetLanguageList());
            ViewSettings viewSettings = ViewSettings.LoadFromFile(context.DtmPath +
                @"\xml\ViewSettings.xml");

            // Only the existing_created state loads stored data. Every other state is treated as a DTM
            // with no device.
            if (context.DtmState == FdtTypes.FdtStates.existing_created)
            {
                // With no known DeviceTypeId an empty Parameters list is used, so loading
                // continues with no definitions instead of failing.
                if(context.DeviceTypeId != null && context.DeviceTypeId != "")
                    parList = VariableHandling.LoadParameterData(context.DeviceTypeId, context);
                else 
                    parList = new Parameters();
                if (parList == null)
                {
                    System.Diagnostics.Debug.WriteLine("DtmBo IDtm::Environment Parameterdatei nicht gefunden");
                    return false;
                }
                

                // With older-format data present, the variables are loaded first and the old data
                // is then imported over them.
                if (oldDeviceData != null)
                {
                    VariableHandling.LoadDevData(parList, true, context, ref devData, dictionary);
                    oldDeviceData.ImportXmlV1(ref devData, context);
                }
                else
                {
                    VariableHandling.LoadDevData(parList, false, context, ref devData, dictionary);
                }

                // The stored SubDeviceType becomes the DeviceTypeId, and that value chooses
                // thisDeviceInfo, the function namespace and the method set.
                context.DtmState = FdtTypes.FdtStates.running;
                context.DeviceTypeId = devData.GetVariable("SubDeviceType").ValueStr;
                thisDeviceInfo = deviceInfos.GetDeviceType(context.DeviceTypeId);
                context.FunctionNameSpace = thisDeviceInfo.FunctionNamespace;
                context.FunctionCall = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                // A second instance for the same namespace, used for the calls below.
                ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase invokeFunctions = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                context.DeviceTypeDescriptionTextId = thisDeviceInfo.TypeDescriptorTextId;
                context.HelpFile = thisDeviceInfo.Helpfile;
                devData.GetVariable("DeviceBmp").ValueStr = invokeFunctions.DeviceBitmapFile(thisDeviceInfo,
                    new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(devData, context, dictionary, 0, parList));
                setContextTypeData(thisDeviceInfo, deviceInfos);

                // Spare electronics is flagged only when the variable exists and holds 1. Any
                // other value sets false.
                InstanceVariable isspare = devData.GetVariable("IsSpareElectronics");
                if (isspare != null)
                    context.OnlineInfo.IsSpareElectronics = (isspare.ValueInt == 1);

                // In synchronized mode a partly uploaded data set gets every variable whose ID
                // starts with ChangeCounter set to -1 with default status, for example
                // ChangeCounter1. The set is then marked as modified in the device and fully
                // loaded.
                if (context.SpecificFunctionContext.StartOptions.SynchronizedMode && devData.UploadState == (int)InstanceVariables.UploadStateInfo.partialUpload)
                {
                    foreach (InstanceVariable instvar in devData.Variables)
                        if (instvar.ID.StartsWith("ChangeCounter"))
                        {
                            instvar.ValueInt = -1;
                            instvar.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                        }
                    devData.ModifiedInDevice = 1;
                    devData.DataSetState = (int)InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                }
                // The merge comes after the counter reset, so onlineData sees the reset values.
                onlineData.Merge(devData);
                // A non-empty label is replaced by the type name. An empty label stays empty.
                if (context.SystemGuiLabel != "")
                    context.SystemGuiLabel = thisDeviceInfo.Name;


                // The platform comes from FirmwareVersionConfig, where InitNew stores it. It is
                // set before UpdateBlockConfig and ParameterInitCustomization, which both receive
                // the context.
                InstanceVariable plattformGeneration = devData.GetVariable("FirmwareVersionConfig");
                if (ReferenceEquals(plattformGeneration, null) == false)
                    context.Plattform = plattformGeneration.ValueStr;
                invokeFunctions.UpdateBlockConfig(context, devData, parList);
                invokeFunctions.ParameterInitCustomization(context, devData, parList);

                // Transactions are loaded for the stored subtype, and their content lengths are
                // then taken from the loaded parameters.
                transactionsList = VariableHandling.LoadTransactionData(devData.GetVariable("SubDeviceType").ValueStr, context);
                VariableHandling.UpdateTransactionContentLen(transactionsList, parList);

                // Runs only after parameters and transactions are loaded.
                initParametersHandler();

                comtest = new ComtestApplication(context, thisDeviceInfo);
            }
            else
                context.DtmState = FdtTypes.FdtStates.new_enabled;

            // Created in both branches from the context and devData. The timer stays disabled with
            // its handler attached.
            functions = new  ZALVAREN.EddDtmSuite.Runtime.FdtInterface.DtmFunctions(context, devData);
            timerCyclicJobs.Enabled = false;
            timerCyclicJobs.Tick += new EventHandler(timerCyclicJobs_Tick);

            System.Diagnostics.Debug.WriteLine("DtmBo IDtm::Environment =>True");
            return true;
        }

        /// <summary>
        /// Returns an empty string when the state or the operation phase schema check fails.
        /// Otherwise it returns the function list XML built from the texts and the open UI clients.
        /// </summary>
        public String GetFunctions(String operationState)
        {
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtm.GetFunction, context.DtmState))
                return "";
            if (!XmlSchemaCheck.CheckXmlOperationPhaseSchema(operationState))
                return "";
            System.Diagnostics.Debug.WriteLine("DtmBo IDtm::GetFunctions");
            return functions.GetFunctionsXML(dictionary, uiClientList);
        }

        /// <summary>
        /// Builds a fresh data set for the device type named in the XML and ends in running. It
        /// returns false when the state, schema or parse checks fail, the type is unknown, or no
        /// parameter file exists. In every such case the state is left unchanged.
        /// </summary>
        public bool InitNew(String deviceType)
        {
            System.Diagnostics.Debug.WriteLine("+DtmBo IDtm::InitNew " + deviceType);
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtm.InitNew, context.DtmState))
                return false;

            ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML.FdtXmlDocument xmlDoc = new ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML.FdtXmlDocument(deviceType);
            if (!XmlSchemaCheck.CheckXmlInitSchema(xmlDoc))
                return false;
            // A non-empty parse error fails the call even after the schema check passed.
            if (xmlDoc.ParseError != "")
                return false;

            ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML.FdtXmlElement elemDeviceType = xmlDoc.SelectSingleElement("x:FDT/fdt:DtmDeviceType");
            String deviceTypeId = elemDeviceType.GetAttribute("deviceTypeId");
            String subDeviceType = elemDeviceType.GetAttribute("subDeviceType");
            String manufacturerId = elemDeviceType.GetAttribute("manufacturerId");
            // The type is looked up by the manufacturerId, deviceTypeId and subDeviceType
            // attributes together.
            thisDeviceInfo = deviceInfos.GetDeviceType(manufacturerId, deviceTypeId, subDeviceType);
            if (thisDeviceInfo == null)
            {
                context.OnError("Device Type not supported:" + manufacturerId + "," + deviceTypeId + "," + subDeviceType);
                return false;
            }

            if (thisDeviceInfo.Generation != "")    // handle older old and new old DTMs
            {
                // A preference of "?" keeps the type's own generation. Otherwise the same-named
                // type for the preferred generation is used when it exists. For example, a type of
                // generation A with preference B gives platform B if a B entry is found, and
                // platform A if not.
                String preferedType = GetPreferenceType(thisDeviceInfo.ProgId);
                if (preferedType == "?")
                    context.Plattform = thisDeviceInfo.Generation;
                else
                {
                    if (preferedType != thisDeviceInfo.Generation)
                    {
                        VvoDeviceTypeInfo thisDeviceInfoUpdated = deviceInfos.GetDeviceTypeForGeneration(thisDeviceInfo.Name, preferedType);
                        if (thisDeviceInfoUpdated != null)
                            thisDeviceInfo = thisDeviceInfoUpdated;
                        if (thisDeviceInfo == null)
                        {
                            context.OnError("Device Type not supported:" + manufacturerId + "," + deviceTypeId + "," + subDeviceType + preferedType);
                            return false;
                        }
                    }
                    context.Plattform = thisDeviceInfo.Generation;
                }

            }
            else
                context.Plattform = "";

            // The description postfix becomes the DeviceTypeId. The parameter file is loaded under
            // it, and it is also written into the SubDeviceType variable.
            context.DeviceTypeId = thisDeviceInfo.DeviceDescriptionPostfix;
            context.FunctionNameSpace = thisDeviceInfo.FunctionNamespace;
            context.DeviceTypeDescriptionTextId = thisDeviceInfo.TypeDescriptorTextId;
            context.HelpFile = thisDeviceInfo.Helpfile;
            context.FunctionCall = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            setContextTypeData(thisDeviceInfo, deviceInfos);
            if (context.SystemGuiLabel != "")
                context.SystemGuiLabel = thisDeviceInfo.Name;
            parList = VariableHandling.LoadParameterData(context.DeviceTypeId, context);
            if (parList == null)
                return false;
            // Load Parameter for Device
            VariableHandling.LoadDevData(parList, true, context, ref devData, dictionary);
            // Marks the data as not uploaded from a device.
            devData.UploadState = (int)InstanceVariables.UploadStateInfo.noUpload;
            devData.GetVariable("SubDeviceType").ValueStr = context.DeviceTypeId;
            devData.GetVariable("DeviceBmp").ValueStr = ((ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase)context.FunctionCall).DeviceBitmapFile(thisDeviceInfo,
                new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(devData, context, dictionary, 0, parList));
            devData.GetVariable("DtmVersionCreation").ValueStr = context.DtmVersion;
            // The device name is set to the type name only for one vendor short name.
            if (context.DtmVendor.ShortName == "ZALVAREN")
                devData.GetVariable("DeviceName").ValueStr = thisDeviceInfo.Name;

            // The platform is stored in FirmwareVersionConfig so Environment can read it back when
            // a saved instance is reloaded.
            InstanceVariable plattformGeneration = devData.GetVariable("FirmwareVersionConfig");
            if (ReferenceEquals(plattformGeneration, null) == false)
                plattformGeneration.ValueStr = context.Plattform;

            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase invokeFunctions = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            // Default configuration runs after the identity variables are written, so it can read
            // them.
            invokeFunctions.SetDefaultConfiguration(context, devData, parList);

            transactionsList = VariableHandling.LoadTransactionData(devData.GetVariable("SubDeviceType").ValueStr, context);
            VariableHandling.UpdateTransactionContentLen(transactionsList, parList);

            initParametersHandler();
            // For PB devices with fieldbus info, the bus master configuration is copied from the
            // type. When that copy is empty, it is built from the device type ID and generation.
            if (thisDeviceInfo.FieldbusInterface == "PB" && ReferenceEquals(thisDeviceInfo.fieldbusInformation, null) == false)
            {
                devData.GetVariable("PbBusmasterConfiguration").ValueStr = (thisDeviceInfo.fieldbusInformation as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.FieldbusInfoPB).BusMasterConfigurationPart;
                if (devData.GetVariable("PbBusmasterConfiguration").ValueStr == "")
                    devData.GetVariable("PbBusmasterConfiguration").ValueStr = (thisDeviceInfo.fieldbusInformation as ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.FieldbusInfoPB).BuildInitialBusMasterConfigurationPart(thisDeviceInfo.DeviceTypeId, thisDeviceInfo.Generation);
            }
            DtmMethodArgument mDtmMethodArgument = new DtmMethodArgument(devData, context, dictionary);
            invokeFunctions.SetSpecialDefaultValues(mDtmMethodArgument, thisDeviceInfo);
            // Online data is merged only after all defaults are set.
            onlineData.Merge(devData);
            comtest = new ComtestApplication(context, thisDeviceInfo);
            // Running is set last, so a failed step above leaves the earlier state.
            context.DtmState = FdtTypes.FdtStates.running;

            System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::InitNew ");
            return true;
        }

        /// <summary>
        /// Dispatches on the function ID in the call XML. Unknown IDs return false without a
        /// finished event. Known functions return true, and success or failure travels in
        /// OnInvokedFunctionFinished. An accepted scan request suppresses that event here. A
        /// refused one reports false.
        /// </summary>
        public bool InvokeFunctionRequest(string invokeId, string functionCall)
        {
            bool doCallback = true, actionResult= true;
            if (!FdtMethodCallCheck.CheckFdtState((int)eIDtm.InvokeFunctionRequest, context.DtmState))
                return false;
            if (!XmlSchemaCheck.CheckXmlFunctionCallSchema(functionCall))
                return false;

            switch (functions.GetFunctionIdFromXML(functionCall)) 
            {
                case (int)DtmFunctions.FunctionID.zalvarenParameterDump:
                    viewParameterAsXml();
                    break;
                case (int)DtmFunctions.FunctionID.zalvarenScanAndAdd:
                    // Uses the first communication channel of the type. The request is tagged with
                    // the invoke ID, for example "ScanAddByInvokedFunction:7" for invokeId "7".
                    string commChannel = thisDeviceInfo.CommChannels[0].ChannelReference;
                    if (fdtDtmParameters.CommChannel.StartDtmScanAddRequest(commChannel, "ScanAddByInvokedFunction:" + invokeId, "", false))
                        doCallback = false;
                    else
                        actionResult = false;
                    break;
                case (int)DtmFunctions.FunctionID.zalvarenComtest:
                    // The test application is started, and the timer is started alongside it.
                    comtest.StartApplication();
                    startTimer();
                    break;
                case (int)DtmFunctions.FunctionID.fdtConfiguration:
                    DtmMethodArgument methodArgument = new DtmMethodArgument(devData, context, dictionary);
                    System.GC.Collect();
                    break;
                default:
                    return false;
            }
            if (doCallback)
            {
                try
                {
                    // Exceptions from the frame's event sink are logged and do not change the
                    // return value.
                    context.SpecificFunctionContext.DtmEvents.OnInvokedFunctionFinished(invokeId, actionResult);
                }
                catch (System.Exception exp)
                {
                    System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnInvokedFunctionFinished Error:" + exp.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Only moves the state to destroyed. Resources are freed in PrepareToRelease.
        /// </summary>
        public bool PrepareToDelete()
        {
            if (FdtMethodCallCheck.CheckFdtState((int)eIDtm.PrepareToDelete, context.DtmState) == false)
                return false;
            context.DtmState = FdtTypes.FdtStates.destroyed;
            return true;
        }

        /// <summary>
        /// Tears down in a fixed order: test application, channel objects, commServer, BLE channel,
        /// a save of transient data, the UI controls, the timer, and finally the
        /// OnPreparedToRelease event. After the state check passes it returns true even when steps
        /// fail.
        /// </summary>
        public bool PrepareToRelease()
        {
            if (FdtMethodCallCheck.CheckFdtState((int)eIDtm.PrepareToRelease, context.DtmState) == false)
                return false;
            System.Diagnostics.Debug.WriteLine("+DtmBo IDtm::PrepareToRelease");

            if (context != null)
                if (context.DtmSystemTag != null)
                    System.Diagnostics.Debug.WriteLine(context.DtmSystemTag);

            if (ReferenceEquals(comtest, null) == false)
                comtest.Release();
            if (ReferenceEquals(fdtDtmParameters, null) == false)
            {
                if (ReferenceEquals(fdtDtmParameters.CommChannel, null) == false)
                    fdtDtmParameters.CommChannel.Release();
                if (ReferenceEquals(fdtDtmParameters.ChannelInfo, null) == false)
                    fdtDtmParameters.ChannelInfo.ReleaseChannels(channels);
                if (ReferenceEquals(channels, null) == false)
                {
                    // Each channel is released before the collection is cleared.
                    foreach (FdtChannel channel in channels)
                        channel.Release();
                    channels.Clear();
                }
            }
            if (ReferenceEquals(commServer, null) == false)
                commServer.Release();
            if (ReferenceEquals(communicationDtmChannel, null) == false)
                communicationDtmChannel.Release();

            if (ReferenceEquals(context, null) == false)
            {
                // Only transient data triggers a save. Any exception is swallowed so the release
                // goes on.
                if (devData.Persistent == (int)InstanceVariables.StorageState.transient)
                {
                    try
                    {
                        FdtSaveRequest();       // maybe persistent data needs to be written
                    }
                    catch
                    {
                    }
                }

                bool allRemoved = true;
                // A clone is iterated, so changes to uiClientList while controls close do not
                // affect the loop.
                UiClients uiCloneList = uiClientList.Clone();
                try
                {               
                    for (int i = 0; i < uiCloneList.Count; i++)
                    {
                        string actId = uiCloneList[i].ID;
                        // Any false result marks the run as incomplete, which is only logged. If
                        // the container does not support IFdtActiveX, the null cast throws, and
                        // the catch below handles it.
                        allRemoved &= (context.SpecificFunctionContext.FdtContainer as IFdtActiveX).CloseActiveXControlRequest(actId);
                    }
                    if (!allRemoved)
                    {
                        System.Diagnostics.Debug.WriteLine("+(context.SpecificFunctionContext.FdtContainer as IFdtActiveX).CloseActiveXControlRequest: one or more frames are not closed");
                    }
                }
                catch (System.Exception exp)
                {
                    System.Diagnostics.Debug.WriteLine("+DtmBo ->IFdtActiveX.CloseActiveXControlRequest Error:" + exp.Message);
                }

                System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnPreparedToRelease");
                try
                {
                    // The timer is disposed only when no UI clients were open at the start.
                    // Otherwise it stays alive.
                    if(uiCloneList.Count == 0)
                    {
                        this.timerCyclicJobs.Tick -= new EventHandler(timerCyclicJobs_Tick);
                        this.timerCyclicJobs.Dispose();
                        this.timerCyclicJobs = null;
                    }
                }
                catch (System.Exception exp)
                {
                    System.Diagnostics.Debug.WriteLine("+DtmBo ->timerCyclicJobs.Dispose Error:" + exp.Message);
                }
                try
                {
                    // The frame is told last, after all the teardown above.
                    context.SpecificFunctionContext.DtmEvents.OnPreparedToRelease(context.DtmSystemTag);
                }
                catch (System.Exception exp)
                {
                    System.Diagnostics.Debug.WriteLine("+DtmBo ->DtmEvents.OnPreparedToRelease Error:" + exp.Message);
                }
                System.Diagnostics.Debug.WriteLine("-DtmBo ->DtmEvents.OnPreparedToRelease");
            }
            System.Diagnostics.Debug.WriteLine("-DtmBo IDtm::PrepareToRelease");
            return true;
        }




        /// <summary>
        /// Release handshake state. The constructor also resets it to waitingForRequest.
        /// </summary>
        private PrepareToReleaseCommunicationStates releaseCommState 
            = PrepareToReleaseCommunicationStates.waitingForRequest;

        /// <summary>
        /// Without a BLE channel, each queued job must allow the release, and one refusal returns
        /// false with nothing changed. With a channel, the channel is told instead. Both paths then
        /// record the request and start the timer.
        /// </summary>
        public bool PrepareToReleaseCommunication()
        {
            if (FdtMethodCallCheck.CheckFdtState((int)eIDtm.PrepareToReleaseCommunication,
                context.DtmState) == false)
                return false;

            if (communicationDtmChannel == null)
                foreach (CommJob job in jobs.Items)
                    if (!job.CheckPrepareToReleaseAllowed())
                        return false;
            if (ReferenceEquals(communicationDtmChannel, null) == false)
                communicationDtmChannel.PrepareToReleaseCommunication();
            releaseCommState = PrepareToReleaseCommunicationStates.requestRecieved;
            startTimer();
            return true;
        }

        /// <summary>
        /// Stores the flag and broadcasts the changed context.
        /// </summary>
        public bool PrivateDialogEnabled(bool enabled)
        {
            if (FdtMethodCallCheck.CheckFdtState((int)eIDtm.PrivateDialogEnabled,
                context.DtmState) == false)
                return false;

            context.PrivateDialogEnabled = enabled;
            sendContextChanged();
            return true;
        }

        public bool ReleaseCommunication()
        {
            if (FdtMethodCallCheck.CheckFdtState((int)eIDtm.ReleaseCommunication, context.DtmState) == false)
                return false;
            // Release goes through the BLE channel when it exists, otherwise through commServer.
            // Either way, success drops the state back to configured and offline.
            if (ReferenceEquals(communicationDtmChannel, null))
            {
                // Relies on commServer, which Config builds only when the type declares required
                // protocols. A false result leaves state and connection unchanged.
                if (commServer.ReleaseCommunication())
                {
                    context.DtmState = FdtTypes.FdtStates.configured;
                    context.ConnectionState = DtmContext.ConnectionStates.DTMOffline;
                    context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.none;
                    functions.SendOnFunctionsChanged();
                    sendContextChanged();
                    return true;
                }
                else
                    return false;
            }
            else
                if (communicationDtmChannel.ReleaseCommunication())
                {
                    context.DtmState = FdtTypes.FdtStates.configured;
                    context.ConnectionState = DtmContext.ConnectionStates.DTMOffline;
                    context.ConnectedViaFieldbus = DtmContext.FieldbusProtocols.none;
                    // Only the BLE path also sends a ConnectionStateChanged general message before
                    // the usual notifications.
                    sendGeneralMessage("ConnectionStateChanged", "");
                    functions.SendOnFunctionsChanged();
                    sendContextChanged();
                    return true;
                }
                else
                    return false;
        }
        #endregion
    }
}
