/*
 * Builds the list of functions a DTM offers to an FDT frame, and opens those functions through the
 * frame. The constructor fills one DtmFunction entry per FunctionID slot. It takes ActiveX ProgId
 * and ClassId values from xml/Settings.xml under the DTM path, and fixed names, labels and flags
 * from code. GetFunctionsXML chooses one of three builders by device type id, and the device and
 * placeholder builders rewrite Enabled flags on the shared entries before serialising them, so
 * every call changes that state. GetFunctionIdFromXML reads the id back out of the frame's
 * function-call XML, and ShowFdtUi or ShowFdtDialog send the same kind of XML to open a view; a
 * separate pair of static methods launches the data viewer import tool.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using Jigfdt.Fdt100;
using FdtTypes = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtTypes;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;



namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    public class DtmFunctions
    {

        public enum FunctionID
        {
            // Functions
            fdtOfflineParameterize = 1,									// A function to set up the parameters for a device.
            fdtAdjustSetValue = 2,										// A function for the calibration of device parameters based on two reference values.
            fdtAssetManagement = 3,
            fdtAuditTrail = 4,
            fdtConfiguration = 5,
            fdtDiagnosis = 6,
            fdtForce = 7,
            fdtManagement = 8,                                          // deprecated ab FDT 1.2
            fdtObserve = 9,                                             // deprecated ab FDT 1.2
            fdtOfflineCompare = 10,
            fdtOnlineCompare = 11,
            fdtOnlineParameterize = 12,									// A function to change parameter values on the device directly. 
            fdtIdentify = 13,											// A function for the identification of the device. 
            fdtCalibration = 14,										// A function for the calibration of the device parameters.
            fdtMainOperation = 15,
            fdtNetworkManagement = 16,

            /// <summary>
            /// Values 17 to 30 are DTM-specific functions that follow the standard FDT ids 1 to 16.
            /// </summary>
            zalvarenDeviceUpdate = 17,
            zalvarenVvoPassword = 18,
            zalvarenAbout = 19,
            zalvarenServiceLogin = 20,
            zalvarenChildAddress = 21,
            zalvarenChangeSlaveAddress = 22,
            zalvarenHwExchange = 23,
            zalvarenComtest = 24,
            zalvarenParameterDump = 25,
            zalvarenScanAndAdd = 26,
            vetaTestFunc = 27,
            zalvarenChangeDeviceAddress = 28,
            zalvarenCommissioningAssistant = 29,
            zalvarenChildAddressNet = 30,
            /// <summary>
            /// none equals 31 and sets the length of funcs, so array slots run from 0 to 30; upload
            /// and trend lie beyond the array and have no entry there.
            /// </summary>
            none = 31,
            // MainView views of their own that no frame function opens (upload only, trend only)
            upload = 32,
            trend = 33
        }


        /// <summary>
        /// Entries are indexed by their FunctionID value; no fixed settings in the constructor
        /// target slot 0.
        /// </summary>
        DtmFunction[] funcs;
        DtmContext context;
        /// <summary>
        /// Device variables: read for ApprovalSil and passed to the device method checks.
        /// </summary>
        InstanceVariables devData;

        public DtmFunctions(DtmContext context, InstanceVariables devData)
        {
            this.context = context;
            this.devData = devData;
            if (context != null)
                Debug.WriteLine("Frame = " + context.FrameName, "DtmFunctions");
            else
                Debug.WriteLine("Frame = context=NULL", "DtmFunctions");

            String ProgId = "";
            String ClassId = "";
            String ProgIdSmall = "";
            String ClassIdSmall = "";
            bool isPracticeFrame = false;
            XmlDocument settingsXmlDoc = null;


            // Every slot gets an object, so later lookups by enum value never meet a null entry,
            // even for functions the code below leaves unconfigured.
            funcs = new DtmFunction[(int)FunctionID.none];
            for (int i = 0; i < funcs.Length; ++i)
                funcs[i] = new DtmFunction();

            ClassId = "";
            ProgId = "";

            // Any failure in here is swallowed, for example a missing GuiWrapper element or a
            // Frame element without a name attribute, and the values read so far are kept.
            try
            {
                // The document is created before Load, so when the file cannot be read it stays
                // empty instead of null.
                settingsXmlDoc = new XmlDocument();
                settingsXmlDoc.Load(Path.Combine(context.DtmPath, Path.Combine("xml", "Settings.xml")));
                XmlElement gui = settingsXmlDoc.SelectSingleNode("Settings/GuiWrapper") as XmlElement;

                XmlNodeList cppFrameList = gui.SelectNodes("CPP/Frame");
                XmlNodeList dotNetFrameList = gui.SelectNodes("DotNet/Frame");
                // With default="CPP" every frame counts as a C++ frame unless its name is found in
                // the DotNet list below.
                if (gui.GetAttribute("default") == "CPP")
                    isPracticeFrame = true;
                else
                    isPracticeFrame = false;

                // These wrapper ids are handed below to every FunctionId entry that names an
                // Assembly when the frame is not a C++ one; the Small pair goes only to
                // ServiceLogin.
                XmlElement gui2 = gui.SelectSingleNode("DotNet") as XmlElement;
                ClassId = gui2.GetAttribute("WrapperClassId");
                ProgId = gui2.GetAttribute("WrapperProgId");
                ClassIdSmall = gui2.GetAttribute("SmallWrapperClassId");
                ProgIdSmall = gui2.GetAttribute("SmallWrapperProgId");
                
 

                // The CPP list is checked first and the DotNet list second, so a frame name found
                // in both lists ends up as a .NET frame.
                foreach (XmlElement e in cppFrameList)
                {

                    if (e.Attributes.GetNamedItem("name").Value == context.FrameName)
                    {
                        isPracticeFrame = true;
                        break;
                    }

                }

                foreach (XmlElement e in dotNetFrameList)
                {

                    if (e.Attributes.GetNamedItem("name").Value == context.FrameName)
                    {
                        XmlElement gui3 = gui.SelectSingleNode("DotNet") as XmlElement;
                        ClassId = gui3.GetAttribute("WrapperClassId");
                        ProgId = gui3.GetAttribute("WrapperProgId");
                        isPracticeFrame = false;
                        break;
                    }

                }

            }
            catch (Exception)
            {
            }






            // When Settings.xml could not be read, this loop finds no FunctionId nodes and leaves
            // every entry with its default ids.
            foreach (XmlElement e in settingsXmlDoc.SelectNodes("Settings/FunctionIds/FunctionId"))
            {
                // Id is parsed outside the try block, so a non-numeric Id attribute throws out of
                // the constructor.
                int func_id = int.Parse(e.GetAttribute("Id"));

                // C++ frames, and entries without an Assembly attribute, use the entry's own
                // ProgId and ClassId; otherwise the entry gets the .NET wrapper ids. Example: on a
                // .NET frame, an entry with Id 17 and an Assembly gets WrapperProgId and
                // WrapperClassId.
                if (isPracticeFrame || e.GetAttribute("Assembly") == "")
                {
                    // In this branch, ids outside 1..30 are skipped.
                    if (func_id > 0 && func_id < funcs.Length)
                    {
                        funcs[func_id].ProgId = e.GetAttribute("ProgId");
                        funcs[func_id].ClassId = e.GetAttribute("ClassId");
                    }
                }
                else
                {
                    funcs[func_id].ProgId = ProgId;
                    funcs[func_id].ClassId = ClassId;
                }


            }

            // The fixed settings below set Id, names, labels and flags. They leave the ProgId and
            // ClassId from Settings.xml alone, except for ServiceLogin.
            DtmFunction func;
            func = funcs[(int)FunctionID.fdtOfflineParameterize];
            func.Id = FunctionID.fdtOfflineParameterize;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = true;
            func.Name = "OfflineParameterize";
            func.LabelId = "userA_sId_209";

            func = funcs[(int)FunctionID.fdtOnlineParameterize];
            func.Id = FunctionID.fdtOnlineParameterize;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = true;
            func.Name = "OnlineParameterize";
            func.LabelId = "11061";

            func = funcs[(int)FunctionID.fdtObserve];
            func.Id = FunctionID.fdtObserve;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = true;
            func.Name = "Observe";
            func.LabelId = "2001";

            func = funcs[(int)FunctionID.fdtDiagnosis];
            func.Id = FunctionID.fdtDiagnosis;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = true;
            func.Name = "Diagnosis";
            func.LabelId = "100";

            func = funcs[(int)FunctionID.fdtConfiguration];
            func.Id = FunctionID.fdtConfiguration;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = false;
            func.Name = "Configuration";
            func.LabelId = "5000";

            func = funcs[(int)FunctionID.zalvarenDeviceUpdate];
            func.Id = FunctionID.zalvarenDeviceUpdate;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = false;
            func.Name = "FirmwareUpdate";
            func.LabelId = "2180";

            func = funcs[(int)FunctionID.fdtMainOperation];
            func.Id = FunctionID.fdtMainOperation;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = false;
            func.Name = "MainOperation";
            func.LabelId = "userB_sId_120217_150458";

            func = funcs[(int)FunctionID.zalvarenChildAddress];
            func.Id = FunctionID.zalvarenChildAddress;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = false;
            func.Name = "ChildAddress";
            func.LabelId = "userA_sId_210";

            func = funcs[(int)FunctionID.zalvarenChildAddressNet];
            func.Id = FunctionID.zalvarenChildAddressNet;
            func.Visible = true;
            func.Resizable = true;
            func.Printable = false;
            func.Name = "ChildAddressNet";
            // ChildAddressNet shares its label id with ChildAddress and is listed only by
            // getCommFunctionsXML.
            func.LabelId = "userA_sId_210";
            

            // From here on Visible is not set, so these entries keep whatever DtmFunction holds
            // for it.
            func = funcs[(int)FunctionID.zalvarenChangeSlaveAddress];
            func.Id = FunctionID.zalvarenChangeSlaveAddress;
            func.Name = "ChangeAddress";
            func.Resizable = true;
            func.Printable = false;
            func.LabelId = "10113";

            func = funcs[(int)FunctionID.zalvarenChangeDeviceAddress];
            func.Id = FunctionID.zalvarenChangeDeviceAddress;
            func.Name = "ChangeDeviceAddress";
            func.Resizable = true;
            func.Printable = false;
            func.LabelId = "";

            func = funcs[(int)FunctionID.zalvarenAbout];
            func.Id = FunctionID.zalvarenAbout;
            func.Name = "About";
            func.Resizable = true;
            func.Printable = false;
            func.LabelId = "191";

            // Printable is not set for AccessProtection, so functionXml writes whatever
            // DtmFunction holds for it.
            func = funcs[(int)FunctionID.zalvarenVvoPassword];
            func.Id = FunctionID.zalvarenVvoPassword;
            func.Name = "AccessProtection";
            func.Resizable = true;
            func.LabelId = "30091";



            func = funcs[(int)FunctionID.zalvarenHwExchange];
            func.Id = FunctionID.zalvarenHwExchange;
            func.Name = "HardwareExchange";
            func.Resizable = true;
            func.Printable = false;
            func.LabelId = "userA_sId_297";

            // ServiceLogin gets only an Id and the Small wrapper ids; none of the XML builders
            // below lists it.
            func = funcs[(int)FunctionID.zalvarenServiceLogin];
            func.Id = FunctionID.zalvarenServiceLogin;
            func.ProgId = ProgIdSmall;
            func.ClassId = ClassIdSmall;

            func = funcs[(int)FunctionID.zalvarenCommissioningAssistant];
            func.Id = FunctionID.zalvarenCommissioningAssistant;
            func.Name = "SetupAssistant";
            func.Resizable = true;
            func.Printable = false;
            func.LabelId = "userA_sId_214";

            // The debug entries carry a literal Label; functionXml uses Label only when LabelId is
            // empty.
            func = funcs[(int)FunctionID.zalvarenComtest];
            func.Id = FunctionID.zalvarenComtest;
            func.Name = "Laborparameter";
            func.Label = "Laborparameter";

            func = funcs[(int)FunctionID.zalvarenParameterDump];
            func.Id = FunctionID.zalvarenParameterDump;
            func.Name = "Debug Parameteranzeige";
            func.Label = "Debug Parameteranzeige";

            func = funcs[(int)FunctionID.zalvarenScanAndAdd];
            func.Id = FunctionID.zalvarenScanAndAdd;
            func.Name = "ScanAndAdd";
            func.Label = "Gerätesuche";
            func.LabelId = "userA_sId_211";


            // The debug blocks overwrite this Label with "Debug Test " plus the platform each time
            // they run.
            func = funcs[(int)FunctionID.vetaTestFunc];
            func.Id = FunctionID.vetaTestFunc;
            func.Name = "Debug Test";
            func.Label = "Debug Test";


        }


        /// <summary>
        /// Returns the configured entry for a numeric function id, or null. The upper bound is the
        /// last array slot (30), so none (31), upload (32) and trend (33) give null instead of
        /// indexing past the array. Example: 12 returns the OnlineParameterize entry, 0 returns
        /// null, and so does any entry whose Id is none.
        /// </summary>
        public DtmFunction GetFunctionForId(int id)
        {
            if (
                id > 0 && 
                id <= (int)FunctionID.zalvarenChildAddressNet			&&
                funcs[id].Id != FunctionID.none
               )
                return funcs[id];
            else
                return null;
        }
        

        /// <summary>
        /// Returns the functionId attribute of an FDTFunctionCall document. It returns 0, which
        /// matches no FunctionID member, when the schema check fails, the document has no root
        /// element, or anything throws. Example: the XML that ShowFdtDialog builds for fdtDiagnosis
        /// yields 6.
        /// </summary>
        public int GetFunctionIdFromXML(string xmlDoc)
        {
            int functionId = 0;

            try
            {
				if( !XmlSchemaCheck.CheckXmlFunctionCallSchema(xmlDoc) )
				{
					Debug.WriteLine ("GetFunctionIdFromXML: falsches XML Schema", "DtmFunctions");
					return 0;
				}

                FdtXmlDocument doc = new FdtXmlDocument(xmlDoc);

                // A missing or non-numeric attribute throws inside the try, is logged, and leaves
                // functionId at 0.
                if (doc.Document.DocumentElement != null)
                    functionId = int.Parse(doc.SelectSingleElement("x:FDT/x:FDTFunctionCall").GetAttribute("func:functionId")); 
                    
            }
            catch (Exception e)
            {
                Debug.WriteLine("GetFunctionIdFromXML Error: " + e.Message, "DtmFunction");
            }
            return functionId;
        }


        /// <summary>
        /// Returns the frame container as IFdtActiveX2, or null when reading the context or the
        /// cast throws. A container that does not implement IFdtActiveX2 therefore gives null,
        /// which sends ShowFdtDialog to its fallback.
        /// </summary>
        private IFdtActiveX2 getIFdtActiveX2()
        {
            try
            {
                return (IFdtActiveX2)context.SpecificFunctionContext.FdtContainer;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Asks the frame to open the view of the given function for this DTM, identified by its
        /// system tag. The request is the same FDTFunctionCall XML that GetFunctionIdFromXML
        /// parses, for example functionId="24" for zalvarenComtest. Returns the frame's answer, or
        /// false when the container is not an IFdtActiveX or the call throws.
        /// </summary>
        public static bool ShowFdtUi(FunctionID func, DtmContext context )
        {
            // Of the declared prefixes, only func is used, on the functionId attribute.
            String xmlDoc = "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" xmlns:ops=\"x-schema:FDTOperationPhaseSchema.xml\">";
            xmlDoc += "\t<FDTFunctionCall func:functionId=\"" + ((int)func).ToString() + "\">    </FDTFunctionCall>";
            xmlDoc += "</FDT>";

            try
            {
                IFdtActiveX idtx = (IFdtActiveX)context.SpecificFunctionContext.FdtContainer;
                return idtx.OpenActiveXControlRequest(context.DtmSystemTag, xmlDoc );
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Log(0, "err", "error" + ex.Message + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Opens the function through the dialog request of IFdtActiveX2 when the frame's container
        /// offers that interface, and through the plain IFdtActiveX request otherwise. The XML is
        /// the same as in ShowFdtUi.
        /// </summary>
        public bool ShowFdtDialog(FunctionID func, String frameName )
        {
            String xmlDoc = "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" xmlns:ops=\"x-schema:FDTOperationPhaseSchema.xml\">";
            xmlDoc += "\t<FDTFunctionCall func:functionId=\"" + ((int)func).ToString() + "\">    </FDTFunctionCall>";
            xmlDoc += "</FDT>";

            IFdtActiveX2 idtx2;
            if( ( idtx2 = getIFdtActiveX2() )!= null)
            {
                try
                {
                    return idtx2.OpenDialogActiveXControlRequest(context.DtmSystemTag, xmlDoc);
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Error in OpenDialogActiveXControlRequest:" + e.Message + "\n" + e.StackTrace);
            		return false;
                }
            }
            else
            {
                // Exceptions on this fallback path are not caught here; they reach the caller.
                IFdtActiveX idtx = (IFdtActiveX)context.SpecificFunctionContext.FdtContainer;
                return idtx.OpenActiveXControlRequest(context.DtmSystemTag, xmlDoc);
            } 
        }

		/// <summary>
		/// Notifies the frame through DtmEvents.OnFunctionChanged, passing this DTM's system tag.
		/// An exception from the notification is only logged.
		/// </summary>
		public void SendOnFunctionsChanged()
		{
			// Nothing is sent while DtmState is running.
			if( context.DtmState == FdtTypes.FdtStates.running ) return; // nicht im offline model
			try
			{
				context.SpecificFunctionContext.DtmEvents.OnFunctionChanged(context.DtmSystemTag);
			}
			catch (Exception ex)
			{
				Debug.WriteLine("+MainView ->DtmEvents.OnFunctionChanged Error:" + ex.Message);
			}
		}

        /// <summary>
        /// Builds the FDT functions document for the frame. It holds a root FDT element with an
        /// optional defaultFunctionId and one Functions group filled by a builder chosen by device
        /// type id. Every '$'-prefixed label is then replaced by dictionary text. The builders
        /// rewrite Enabled flags on the shared entries as a side effect.
        /// </summary>
        public string GetFunctionsXML(TextProvider dictionary, UiClients uiClientList)
        {
            // True for spare electronics; it feeds only the hardware exchange default below.
            bool findDevice = context.OnlineInfo.IsSpareElectronics;
            DtmMethodsBase meths = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary);

            string xmlStr = @"<?xml version=""1.0""?>";
            xmlStr += @"<FDT xmlns=""x-schema:DTMFunctionsSchema.xml"" xmlns:fdt=""x-schema:FDTDataTypesSchema.xml"" xmlns:appId=""x-schema:FDTApplicationIdSchema.xml""";

            // defaultFunctionId is written only when Fdt121Frame is set, and the first matching
            // branch wins. Example: main operation hidden, type 170610, no spare electronics and
            // communication possible gives 12 (OnlineParameterize); without communication it gives
            // 1 (OfflineParameterize).
            if (context.Fdt121Frame)
            {
                // A visible main operation ends the chain: the default is 15 only when no client
                // is open or a client with AppId 15 is among them, and otherwise no default is
                // written at all.
                if (meths.MainOperationVisible(arg))
                {
                    bool isP = false;
                    // Each AppId must parse as an integer, otherwise int.Parse throws out of this
                    // method.
                    foreach (uiClient ui in uiClientList)
                        if (int.Parse(ui.AppId) == 15)
                        {
                            isP = true;
                            break;
                        }

                    if (uiClientList.Count == 0 || isP)
                        xmlStr += String.Format(" defaultFunctionId=\"{0}\"", 15);
                }
                else if (context.DeviceTypeId == "240000" || context.DeviceTypeId == "260000")
                {
                    // defaultFunctionId=No Function
                }
                else if (context.DeviceTypeId == "91000" ||
                    context.DeviceTypeId == "92000" ||
                    context.DeviceTypeId == "94000")
                {
                    // 23 is zalvarenHwExchange. For these three device types it is the default
                    // only while communication is possible; otherwise no default is written.
                    if (context.CommunicationPossible)
                    {
                        // defaultFunctionId=HardwareExchange
                        xmlStr += String.Format(" defaultFunctionId=\"{0}\"", 23);
                    }
                }
                else if (findDevice && context.CommunicationPossible && meths.HardwareExchangeSupported(context))
                    xmlStr += String.Format(" defaultFunctionId=\"{0}\"", 23);
                else if (context.CommunicationPossible)
                    xmlStr += String.Format(" defaultFunctionId=\"{0}\"", 12);
                else
                    xmlStr += String.Format(" defaultFunctionId=\"{0}\"", 1);

            }

            // Closes the root start tag, whether or not a default was appended.
            xmlStr += ">";

            xmlStr += "<Functions label=\"Functions\" fdt:name=\"functions\" help=\"\">";

            // Types 240000 and 260000 get the fixed communication list, 91000, 92000 and 94000 get
            // the placeholder list, and every other type gets the full device list.
            if (context.DeviceTypeId == "240000"
                || context.DeviceTypeId == "260000")
                xmlStr += getCommFunctionsXML();
            else if (context.DeviceTypeId == "91000" ||
                context.DeviceTypeId == "92000" ||
                context.DeviceTypeId == "94000")
            {
                // placeholder for generic functions
                xmlStr += getPlaceholderDtmFunctionsXML(uiClientList);
            }
            else
                xmlStr += getDeviceFunctionsXML(uiClientList);


            xmlStr += "</Functions>";
            xmlStr += "</FDT>";

            // The string is parsed back so that labels can be rewritten element by element before
            // the final XML is returned.
            FdtXmlDocument doc = new FdtXmlDocument(xmlStr);
            // Example: functionXml writes label="$2180" for firmware update, which becomes
            // dictionary.Text("2180"). StandardFunction elements have no label and are not matched
            // by this selection.
            foreach (FdtXmlElement f in doc.SelectSingleElement("x:FDT").SelectElements("//x:Function"))
            {
                string label = f.GetAttribute("label");
                if (label.StartsWith("$"))
                    f.SetAttribute("label", dictionary.Text(label.Substring(1)));
            }

            // Functions groups get the same replacement, for example the debug group's "$30090";
            // the outer group's literal label "Functions" has no '$' and stays as it is.
            foreach (FdtXmlElement f in doc.SelectSingleElement("x:FDT").SelectElements("//x:Functions"))
            {
                string label = f.GetAttribute("label");
                if (label.StartsWith("$"))
                    f.SetAttribute("label", dictionary.Text(label.Substring(1)));
            }

            return doc.Document.OuterXml;
        }

        /// <summary>
        /// Sets Enabled on the device entries and appends their XML in a fixed order: offline
        /// parameterize, the online set, configuration, firmware update, main operation, child
        /// address, change address, scan, access protection, about, hardware exchange, debug group.
        /// Which entries appear depends on device type id, measuring type and device method checks.
        /// Enabled depends on user role, communication and the open UI clients.
        /// </summary>
        private string getDeviceFunctionsXML(UiClients uiClientList)
        {
            DtmMethodsBase meths = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            bool findDevice = context.OnlineInfo.IsSpareElectronics;
            bool noDevice = context.FdtUser == FdtTypes.FdtUsers.Maintenance;
            bool online = context.FdtUser == FdtTypes.FdtUsers.Maintenance || context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer;
            bool expertMode = context.FdtUser == FdtTypes.FdtUsers.Operator;
            // blocked is true as soon as any UI client is open, whatever its AppId.
            bool blocked = !(uiClientList.Count == 0);
            bool uiClientConfig = false;
            bool uiClientExchange = false;
            bool uiClientCommAssistent = false;
            bool uiClientOperator = false;

            // The loop stops at the first client whose AppId matches one of these four functions,
            // so at most one flag is set. For example, with clients 23 and then 17 open, only
            // uiClientExchange becomes true. Clients with other AppIds are passed over.
            foreach (uiClient ui in uiClientList)
            {
                if (int.Parse(ui.AppId) == (int)FunctionID.zalvarenDeviceUpdate)
                {
                    uiClientConfig = true;
                    break;
                }
                else if (int.Parse(ui.AppId) == (int)FunctionID.zalvarenHwExchange)
                {
                    uiClientExchange = true;
                    break;
                }
                else if (int.Parse(ui.AppId) == (int)FunctionID.zalvarenCommissioningAssistant)
                {
                    uiClientCommAssistent = true;
                    break;
                }
                else if (int.Parse(ui.AppId) == (int)FunctionID.fdtMainOperation)
                {
                    uiClientOperator = true;
                    break;
                }
            }

            // A platform of "?" disables the parameterize, observe and diagnosis functions
            // outright.
            if (context.Plattform == "?")
            {
                funcs[(int)FunctionID.fdtOfflineParameterize].Enabled = false;
                funcs[(int)FunctionID.fdtOnlineParameterize].Enabled = false;
                funcs[(int)FunctionID.fdtObserve].Enabled = false;
                funcs[(int)FunctionID.fdtDiagnosis].Enabled = false;
            }
            else
            {
                // Offline parameterize is disabled while communication and synchronized mode are
                // both active, while a firmware update, hardware exchange or commissioning
                // assistant client is matched, and for the Maintenance user.
                funcs[(int)FunctionID.fdtOfflineParameterize].Enabled =
                    !(context.CommunicationPossible && context.SynchronizedModeActive) &&
                    !(uiClientConfig|| uiClientExchange || noDevice) &&
                    !(uiClientCommAssistent);


                // Online parameterize follows the same client and role rules but also needs
                // communication.
                funcs[(int)FunctionID.fdtOnlineParameterize].Enabled =
                    context.CommunicationPossible &&
                    !(uiClientConfig || uiClientExchange || noDevice) &&
                    !(uiClientCommAssistent);

                // Observe and diagnosis need communication and ignore the user role and the
                // commissioning assistant client.
                funcs[(int)FunctionID.fdtObserve].Enabled =
                    context.CommunicationPossible && !(uiClientConfig || uiClientExchange);

                funcs[(int)FunctionID.fdtDiagnosis].Enabled =
                    context.CommunicationPossible && !(uiClientConfig || uiClientExchange);
            }

            // Offline parameterize is always listed, enabled or not.
            string res = standardFunctionXml(funcs[(int)FunctionID.fdtOfflineParameterize]);

            // The online set is listed only in the online, going_online, communication_set and
            // going_offline states; in any other state, running included, offline parameterize
            // stands alone.
            switch (context.DtmState)
            {
                case FdtTypes.FdtStates.online:
                case FdtTypes.FdtStates.going_online:
                case FdtTypes.FdtStates.communication_set:
                case FdtTypes.FdtStates.going_offline:
                    {
                        res += standardFunctionXml(funcs[(int)FunctionID.fdtOnlineParameterize]);
                        res += standardFunctionXml(funcs[(int)FunctionID.fdtDiagnosis]);

                        // Observe is left out for device types 170621, 160761 and 160762.
                        switch (context.DeviceTypeId)
                        {
                            case "170621":
                            case "160761":
                            case "160762":
                                break;
                            default:
                                res += standardFunctionXml(funcs[(int)FunctionID.fdtObserve]);
                                break;
                        }
                        break;
                    }

            }

            // These flags are set even for entries this device does not list, and they stay on the
            // shared entries until the next call rewrites them.
            funcs[(int)FunctionID.fdtConfiguration].Enabled = !(uiClientConfig || uiClientExchange || online || uiClientCommAssistent);
            funcs[(int)FunctionID.zalvarenScanAndAdd].Enabled = !(uiClientConfig || uiClientExchange) && expertMode && context.CommunicationPossible;
            funcs[(int)FunctionID.zalvarenVvoPassword].Enabled = !(uiClientConfig || uiClientExchange) && !online && context.CommunicationPossible;
            funcs[(int)FunctionID.zalvarenChangeSlaveAddress].Enabled = !(uiClientConfig || uiClientExchange) && !online && context.CommunicationPossible;
            funcs[(int)FunctionID.zalvarenAbout].Enabled = !(uiClientConfig);

            // Configuration is listed only when the device methods report a configuration page.
            if (meths.ConfigPageVisible(context))
                res += standardFunctionXml(funcs[(int)FunctionID.fdtConfiguration]);

            // Firmware update needs communication, a role other than Maintenance or
            // PlanningEngineer, and no open UI client of any kind.
            funcs[(int)FunctionID.zalvarenDeviceUpdate].Enabled = context.CommunicationPossible && !online && !blocked;
			if ((context.DeviceTypeId == "160391") || (context.DeviceTypeId == "161391")) {
				var user = context.DtmUser;

				// For types 160391 and 161391, a DtmUser value below 1 together with ApprovalSil
				// equal to 1 turns the update off again; a DtmUser of 1 or more keeps the value
				// computed above.
				if ((int)user < 1) {
					var flashLocked = devData.GetVariable ("ApprovalSil").ValueInt;
					if (flashLocked == 1)
						funcs [(int)FunctionID.zalvarenDeviceUpdate].Enabled = false;
				}
            }

            // Firmware update is always listed, enabled or not.
            res += functionXml(funcs[(int)FunctionID.zalvarenDeviceUpdate]);

            DtmMethodArgument arg = new DtmMethodArgument(devData, context, null);

            if (meths.MainOperationVisible(arg))
            {
                // With no client open, main operation is enabled; with clients open, it is enabled
                // only when a main operation client was the match in the loop above.
                funcs[(int)FunctionID.fdtMainOperation].Enabled =
                    (blocked) ? uiClientOperator : true;
                res += functionXml(funcs[(int)FunctionID.fdtMainOperation]);
            }


            // This flag does not depend on communication, unlike most of the address functions.
            funcs[(int)FunctionID.zalvarenChildAddress].Enabled = 
                !online && !uiClientConfig && !uiClientExchange;

            // The sub-device id supplies the measuring type. Met6xx devices list child address and
            // scan whatever their type id.
            ZalvarenSubDeviceId zalvarenSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);

			if (zalvarenSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx) {
				res += functionXml (funcs [(int)FunctionID.zalvarenChildAddress]);
			} else {
				switch (context.DeviceTypeId) {
				case "160624":
				case "160625":
				case "160693":
				case "160391":
				case "170611":
				case "170621":
				case "170620":
				case "170610":
					res += functionXml (funcs [(int)FunctionID.zalvarenChildAddress]);
					break;
				// For type 160820, the entry is listed only when DisFunctions reports HART
				// communication for the device; the same check recurs in the next two switches.
				case "160820":
					{
						var comMeths = new DisFunctions ();
						if (comMeths.IsDeviceWithHartCommunication (arg))
							res += functionXml (funcs [(int)FunctionID.zalvarenChildAddress]);
						break;
					}
				default:
					break;
				}
			}

			// Change address is listed by type id alone, and its Enabled value was set above from
			// role and communication.
			switch (context.DeviceTypeId)
			{
				case "160624":
				case "160625":
				case "160693":
				case "160391":
				case "170620":
				case "170610":
				case "160761":
				case "160762":
				case "160770":
					res += functionXml(funcs[(int)FunctionID.zalvarenChangeSlaveAddress]);
					break;
				case "160820":
					{
						var comMeths = new DisFunctions();
						if (comMeths.IsDeviceWithHartCommunication(arg))
							res += functionXml(funcs[(int)FunctionID.zalvarenChangeSlaveAddress]);
						break;
					}
				default:
					break;
			}

			if (zalvarenSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx) {
				res += functionXml (funcs [(int)FunctionID.zalvarenScanAndAdd]);
			} else {
				switch (context.DeviceTypeId) {
				case "160624":
				case "160625":
				case "160693":
				case "160391":
				case "160662":
				case "170611":
				case "170621":
				case "170620":
				case "170610":
				case "160761":
				case "160762":
				case "160770":
					res += functionXml (funcs [(int)FunctionID.zalvarenScanAndAdd]);
					break;
				case "160820":
					{
						var comMeths = new DisFunctions ();
						if (comMeths.IsDeviceWithHartCommunication (arg))
							res += functionXml (funcs [(int)FunctionID.zalvarenScanAndAdd]);
						break;
					}
				default:
					break;
				}
			}

            // Access protection needs communication. For 160391 and 161391 it is also hidden when
            // MetScanPrMethods reports a SIL device.
            switch (context.DeviceTypeId)
            {
				case "160391":
				case "161391":
                    if (context.CommunicationPossible)
                    {
                        MetScanPrMethods met = new MetScanPrMethods();
                        if (!met.IsSIL(new DtmMethodArgument(devData, context, null)))
                            res += functionXml(funcs[(int)FunctionID.zalvarenVvoPassword]);
                    }

                    break;
                case "160693":
                case "160624":
                case "160625":
                case "160662":
                case "160761":
                case "160762":
                    if (context.CommunicationPossible)
                        res += functionXml(funcs[(int)FunctionID.zalvarenVvoPassword]);
                    break;
                default:
                    break;
            }

            // About is always listed; it is disabled only while a firmware update client was
            // matched.
            res += functionXml(funcs[(int)FunctionID.zalvarenAbout]);

			// Hardware exchange is enabled only with communication, no open client, a role other
			// than Maintenance or PlanningEngineer, and an unlocked device.
			if (meths.HardwareExchangeSupported (context)) {
				funcs [(int)FunctionID.zalvarenHwExchange].Enabled = context.CommunicationPossible && !uiClientConfig && !blocked && !online;
				funcs [(int)FunctionID.zalvarenHwExchange].Enabled = funcs [(int)FunctionID.zalvarenHwExchange].Enabled && context.DeviceUnLocked;

				// Measuring types puls and son list it unless their device type number is "150";
				// every other measuring type lists it whenever it is supported.
				switch (zalvarenSubDeviceId.MeasType) {
				case ZalvarenSubDeviceId.MeasuringTypes.puls:
				case ZalvarenSubDeviceId.MeasuringTypes.son:
					if (zalvarenSubDeviceId.DeviceTypeNo != "150")
						res += functionXml (funcs [(int)FunctionID.zalvarenHwExchange]);
					break;
				default:
					res += functionXml (funcs [(int)FunctionID.zalvarenHwExchange]);
					break;
				}

			}
			// When the start options' Debug value is above 0, a nested Functions group is
			// appended. GetFunctionsXML translates its "$30090" label, and the test entry's label
			// gets the platform appended.
			if (context.SpecificFunctionContext.StartOptions.Debug > 0)
			{
				DtmFunction func;
				func = funcs[(int)FunctionID.vetaTestFunc];
				func.Label = "Debug Test " + context.Plattform;
				res += "<Functions label=\"$30090\" fdt:name=\"Functions\" help=\"\">";
				res += functionXml(funcs[(int)FunctionID.zalvarenParameterDump]);
				res += functionXml(funcs[(int)FunctionID.vetaTestFunc]);
				res += functionXml(funcs[(int)FunctionID.zalvarenComtest]);
				res += "</Functions>";
			}

            return res;
        }

        /// <summary>
        /// Fixed list for types 240000 and 260000. It sets no Enabled flags, so each entry carries
        /// whatever an earlier builder call or DtmFunction left on it.
        /// </summary>
        private string getCommFunctionsXML()
        {
            string res = "";

            // Offline parameterize is the only standard function in this list.
            res += standardFunctionXml(funcs[(int)FunctionID.fdtOfflineParameterize]);
            res += functionXml(funcs[(int)FunctionID.zalvarenChildAddressNet]);

            res += functionXml(funcs[(int)FunctionID.zalvarenScanAndAdd]);
            res += functionXml(funcs[(int)FunctionID.zalvarenAbout]);

            return res;
        }

        /// <summary>
        /// Short list for types 91000, 92000 and 94000: about, firmware update, hardware exchange
        /// when supported, and the debug group under the same Debug start option.
        /// </summary>
        private string getPlaceholderDtmFunctionsXML(UiClients uiClientList)
        {
            DtmMethodsBase meths = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            bool findDevice = context.OnlineInfo.IsSpareElectronics;
            bool noDevice = context.FdtUser == FdtTypes.FdtUsers.Maintenance;
            bool online = context.FdtUser == FdtTypes.FdtUsers.Maintenance || context.FdtUser == FdtTypes.FdtUsers.PlanningEngineer;
            bool expertMode = context.FdtUser == FdtTypes.FdtUsers.Operator;
            bool blocked = !(uiClientList.Count == 0);
            string res = "";

            res += functionXml(funcs[(int)FunctionID.zalvarenAbout]);

            // Same rule as in the device list: communication, a role other than Maintenance or
            // PlanningEngineer, and no open client.
            funcs[(int)FunctionID.zalvarenDeviceUpdate].Enabled = context.CommunicationPossible && !online && !blocked;
            res += functionXml(funcs[(int)FunctionID.zalvarenDeviceUpdate]);

            if (meths.HardwareExchangeSupported(context))
            {
                // No separate firmware update client check is needed, since blocked already covers
                // every open client.
                funcs[(int)FunctionID.zalvarenHwExchange].Enabled = context.CommunicationPossible && !blocked && !online;
                funcs[(int)FunctionID.zalvarenHwExchange].Enabled = funcs[(int)FunctionID.zalvarenHwExchange].Enabled && context.DeviceUnLocked;
                res += functionXml(funcs[(int)FunctionID.zalvarenHwExchange]);
            }

            if (context.SpecificFunctionContext.StartOptions.Debug > 0)
            {
                DtmFunction func;
                func = funcs[(int)FunctionID.vetaTestFunc];
                func.Label = "Debug Test " + context.Plattform;
                res += "<Functions label=\"$30090\" fdt:name=\"Functions\" help=\"\">";
                res += functionXml(funcs[(int)FunctionID.zalvarenParameterDump]);
                res += functionXml(funcs[(int)FunctionID.vetaTestFunc]);
                res += functionXml(funcs[(int)FunctionID.zalvarenComtest]);
                res += "</Functions>";
            }
            return res;
        }

        /// <summary>
        /// Serialises a standard FDT function with its numeric functionId, resizable and enabled
        /// written as 0 or 1, and an ApplicationId. Example: an enabled, resizable
        /// OfflineParameterize gives functionId="1", resizableStandardFunction="1" and enabled="1".
        /// </summary>
        private string standardFunctionXml(DtmFunction func)
        {
            string resizable = "0";
            string enabled = "0";
            if (func.Resizable)
                resizable = "1";
            if (func.Enabled)
                enabled = "1";


            string res = @"<StandardFunction fdt:name=""" + func.Name + @""" help="""" resizableStandardFunction=""" + resizable + @""" functionId=""" + ((int)func.Id).ToString() + @""">";
            res += @"<Status toggle=""0"" checked=""0"" enabled=""" + enabled + @""" hidden=""0"" separator=""0""/>";
            // Concatenating the enum writes its member name, for example
            // applicationId="fdtOnlineParameterize", not its number.
            res += @"<appId:ApplicationId applicationId=""" + func.Id + @"""/>";
            res += @"</StandardFunction>";

            return res;
        }

        /// <summary>
        /// Serialises a DTM-specific function with label, flags and a hasGUI marker;
        /// GetFunctionsXML later resolves any '$' label.
        /// </summary>
        private string functionXml(DtmFunction func)
        {
            string resizable = "0";
            string printable = "0";
            string progId = "0";
            string enabled = "0";
            string label = "";

            if (func.Resizable)
                resizable = "1";
            if (func.Printable)
                printable = "1";
            // hasGUI is 1 only for a non-empty ProgId, which the constructor takes from
            // Settings.xml.
            if (func.ProgId != "")
                progId = "1";
            if (func.Enabled)
                enabled = "1";

            // A LabelId wins over Label and is marked with '$' for later translation. Example:
            // About's LabelId "191" becomes label="$191".
            if (func.LabelId != "")
                label = "$" + func.LabelId;
            else
                label = func.Label;

            string res = @"<Function label=""" + label + @""" fdt:name=""" + func.Name + @""" help="""" resizable=""" + resizable +
                          @""" functionId=""" + ((int)func.Id).ToString() + @""" hasGUI=""" + progId + @""" printable=""" + printable + @""">";
            res += @"<Status toggle=""0"" checked=""0"" enabled=""" + enabled + @""" hidden=""0"" separator=""0""/>";
            res += @"</Function>";

            return res;
        }

        /// <summary>
        /// Exports a single record file through the multi-file version.
        /// </summary>
        public static bool ExportRecordToDataViewer(DtmContext context, TextProvider dictionary, string recordFile, bool deleteFile)
        {
            // Path is absolute
            return ExportRecordsToDataViewer(context, dictionary, new string[] { recordFile }, deleteFile);
        }

        /// <summary>
        /// Starts the DataViewerImport tool on the given record files and returns true once the
        /// process has started, without waiting for the import. It returns false when the start
        /// option is off, private dialogs are disabled, the licence value is not 1, or the
        /// executable is missing from DataViewerImport under the DTM path.
        /// </summary>
        public static bool ExportRecordsToDataViewer(DtmContext context, TextProvider dictionary, string[] recordFiles, bool deleteFiles)
            {
            System.Diagnostics.Process pr = new System.Diagnostics.Process();
            if (!context.SpecificFunctionContext.StartOptions.ExportRecordsToDataViewer)
                return false;

            if (context.PrivateDialogEnabled == false) // Internal Device?
                return false;

            bool success = false;

            if (context.DtmLicence == 1)
            {
                string dataViewerDir = Path.Combine(context.DtmPath, "DataViewerImport");
                string dataViewerFile = "DataViewerImport.exe";

                if (File.Exists(Path.Combine(dataViewerDir, dataViewerFile)))
                {
                    // Example: deleteFiles true with files a.rec and b.rec gives /D "a.rec"
                    // "b.rec". Each path is quoted so spaces inside it survive, and Trim drops the
                    // trailing separator.
                    string args = deleteFiles ? "/D " : "";
                    foreach (string file in recordFiles)
                        args += "\"" + file + "\" ";

                    args = args.Trim();

                    pr.StartInfo.Arguments = args;
                    pr.StartInfo.FileName = dataViewerFile;
                    pr.StartInfo.WorkingDirectory = dataViewerDir;
                    try
                    {
                        pr.Start();
                        success = true;
                    }
                    catch
                    {
                        // A failed start shows an error box with dictionary text and reports
                        // false.
                        context.VvoFdtMessageBox(dictionary.Text("userC_sId_69", "DataImport.exe"),
                                        "Error", VvoMessageBoxButtons.OK, VvoMessageBoxIcon.Error, VvoMessageBoxDefaultButton.Button1);
                        success = false;
                    }

                }
            }

            return success;
        }

    }

}
