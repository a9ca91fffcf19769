/*
 * Builds the function menu that an FDT frame requests from this DTM and opens function windows
 * through the frame. The constructor fills one shared DtmFunction entry per FunctionID, reading
 * wrapper ProgIds and ClassIds from xml\Settings.xml under the DTM path, then setting names,
 * labels and flags in code. GetFunctionsXML picks a builder by device type id, and each builder
 * sets Enabled flags on those shared entries from the user role, communication state and open UI
 * clients before serializing them. Label ids are written as "$key" and then replaced with
 * dictionary text in one pass over the finished document.
 */
using System;
using System.Xml;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using VVO.EddDtmSuite.Runtime;
using Jigfdt.Fdt100;
using static ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtTypes;


namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface 
{
	public class DtmFunctions 
	{
		/// <summary>
		/// Numeric function ids used as indexes into funcs, as functionId attributes in the menu
		/// XML and in FDTFunctionCall requests; none (30) is the exclusive upper bound for ids read
		/// from settings.
		/// </summary>
		public enum FunctionID : int
		{
			fdtOfflineParameterize = 1,
			fdtAdjustSetValue = 2,
			fdtAssetManagement = 3,
			fdtAuditTrail = 4,
			fdtConfiguration = 5,
			fdtDiagnosis = 6,
			fdtForce = 7,
			fdtManagement = 8,
			fdtObserve = 9,
			fdtOfflineCompare = 10,
			fdtOnlineCompare = 11,
			fdtOnlineParameterize = 12,
			fdtIdentify = 13,
			fdtCalibration = 14,
			fdtMainOperation = 15,
			fdtNetworkManagement = 16,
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
			none = 30
		};

		/// <summary>
		/// Indexed by FunctionID value, so slot 0 is never configured. Builders change Enabled on
		/// these entries, and the values persist between calls.
		/// </summary>
		private DtmFunction[] funcs;
		private DtmContext context;
		private InstanceVariables devData;

		public DtmFunctions(DtmContext context, InstanceVariables devData)
		{
			this.context = context;
			this.devData = devData;
			if(context!=null)
				Debug.WriteLine("Frame = " + context.FrameName, "DtmFunctions");
			else
				Debug.WriteLine("Frame = context=NULL", "DtmFunctions");
			string fdtProgId = "";
			string fdtClassId = "";
			string fdtSProgId = "";
			string fdtSClassId = "";
			bool useCpp = false;
			XmlDocument doc = null;

			// Size is 29+1 = 30, giving indexes 0..29, so every id from fdtOfflineParameterize (1)
			// to zalvarenCommissioningAssistant (29) has a slot.
			funcs = new DtmFunction[(int)DtmFunctions.FunctionID.zalvarenCommissioningAssistant+1];
			for(int i=0;i<funcs.Length;++i)
				funcs[i]=new DtmFunction();

			fdtClassId = "";
			fdtProgId = "";
			// Any failure here is swallowed and the defaults above stay in place. If Load fails,
			// doc is still an empty XmlDocument, so the FunctionIds query below finds no nodes
			// rather than throwing.
			try
			{
				doc = new XmlDocument();
				doc.Load(context.DtmPath+@"\xml\Settings.xml");
				XmlElement settings = doc.SelectSingleNode("Settings/GuiWrapper") as XmlElement;
				XmlNodeList cppFrames = settings.SelectNodes("CPP/Frame");
				XmlNodeList netFrames = settings.SelectNodes("DotNet/Frame");

				// The GuiWrapper "default" attribute selects the C++ wrappers globally; the frame
				// lists below can still override it for the current frame.
				if(settings.GetAttribute("default")=="CPP")
					useCpp = true;
				else
					useCpp = false;

				XmlElement fdt = settings.SelectSingleNode("DotNet") as XmlElement;
				fdtClassId = fdt.GetAttribute("WrapperClassId");
				fdtProgId = fdt.GetAttribute("WrapperProgId");
				fdtSClassId = fdt.GetAttribute("SmallWrapperClassId");
				fdtSProgId = fdt.GetAttribute("SmallWrapperProgId");

				// A frame listed under CPP forces the C++ wrappers.
				foreach(XmlElement f in cppFrames)
				{
					if(((f.Attributes).GetNamedItem("name").Value)
						== context.FrameName)
					{
						useCpp = true;
						break;
					}
				}

				// Runs after the CPP loop, so a frame listed in both sections ends up with useCpp
				// false. It re-reads the same DotNet wrapper ids that were read above.
				foreach(XmlElement f in netFrames)
				{
					if(((f.Attributes).GetNamedItem("name").Value)
						== context.FrameName)
					{
						XmlElement fdt2 = settings.SelectSingleNode("DotNet") as XmlElement;
						fdtClassId = fdt2.GetAttribute("WrapperClassId");
						fdtProgId = fdt2.GetAttribute("WrapperProgId");
						useCpp = false;
						break;
					}
				}
			}
			catch
			{
			}


			// This loop is outside the try, so a non-numeric Id attribute throws out of the
			// constructor.
			XmlNodeList functions = doc.SelectNodes("Settings/FunctionIds/FunctionId");
			foreach(XmlElement func in functions)
			{

				int id = int.Parse(func.GetAttribute("Id"));
				// GetAttribute returns "" for a missing attribute, so entries without an Assembly
				// use their own ProgId/ClassId. Entries with an Assembly use the shared .NET
				// wrapper, unless C++ is selected.
				if(useCpp || func.GetAttribute("Assembly")=="")
				{
					// Only ids 1..29 are stored. For example, Id="29" fills the commissioning
					// assistant slot, while Id="30" or Id="0" is ignored.
					if(id>0 && id < (int) DtmFunctions.FunctionID.none)
					{
						funcs[id].ProgId = func.GetAttribute("ProgId");
						funcs[id].ClassId = func.GetAttribute("ClassId");
					}
				}
				else if(id>0 && id < (int) DtmFunctions.FunctionID.none)
				{
					funcs[id].ProgId = fdtProgId;
					funcs[id].ClassId = fdtClassId;
				}
			}

			
			// Names, label ids and flags are set in code after the settings pass, so settings only
			// supply ProgId and ClassId. LabelId values are dictionary keys that functionXml
			// prefixes with "$".
			DtmFunction  f2 = funcs[(int) DtmFunctions.FunctionID.fdtOfflineParameterize];
			f2.Id = DtmFunctions.FunctionID.fdtOfflineParameterize;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = true;
			f2.Name = "OfflineParameterize";
			f2.LabelId = "editor1_sId_209";

			f2 = funcs[(int) DtmFunctions.FunctionID.fdtOnlineParameterize];
			f2.Id = DtmFunctions.FunctionID.fdtOnlineParameterize;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = true;
			f2.Name = "OnlineParameterize";
			f2.LabelId = "11061";

			f2 = funcs[(int) DtmFunctions.FunctionID.fdtObserve];
			f2.Id = DtmFunctions.FunctionID.fdtObserve;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = true;
			f2.Name  = "Observe";
			f2.LabelId  = "2001";

			f2 = funcs[(int) DtmFunctions.FunctionID.fdtDiagnosis];
			f2.Id = DtmFunctions.FunctionID.fdtDiagnosis;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = true;
			f2.Name = "Diagnosis";
			f2.LabelId = "100";

			f2 = funcs[(int) DtmFunctions.FunctionID.fdtConfiguration];
			f2.Id = DtmFunctions.FunctionID.fdtConfiguration;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.Name = "Configuration";
			f2.LabelId = "5000";

			f2 = funcs[(int) DtmFunctions.FunctionID.zalvarenDeviceUpdate];
			f2.Id = DtmFunctions.FunctionID.zalvarenDeviceUpdate;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.Name = "FirmwareUpdate";
			f2.LabelId = "2180";

			f2 = funcs[(int) DtmFunctions.FunctionID.fdtMainOperation];
			f2.Id = DtmFunctions.FunctionID.fdtMainOperation;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.Name = "MainOperation";
			f2.LabelId = "editor2_sId_120217_150458";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenChildAddress];
			f2.Id = DtmFunctions.FunctionID.zalvarenChildAddress;
			f2.Visible = true;
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.Name = "ChildAddress";
			f2.LabelId = "editor1_sId_210";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenChangeSlaveAddress];
			f2.Id = DtmFunctions.FunctionID.zalvarenChangeSlaveAddress;
			f2.Name = "ChangeAddress";
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.LabelId = "10113";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenChangeDeviceAddress];
			f2.Id = DtmFunctions.FunctionID.zalvarenChangeDeviceAddress;
			f2.Name = "ChangeDeviceAddress";
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.LabelId = "";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenAbout];
			f2.Id = DtmFunctions.FunctionID.zalvarenAbout;
			f2.Name = "About";
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.LabelId = "191";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenVvoPassword];
			f2.Id = DtmFunctions.FunctionID.zalvarenVvoPassword;
			f2.Name = "AccessProtection";
			f2.Resizable   = true;
			f2.LabelId = "30091";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenHwExchange];
			f2.Id = DtmFunctions.FunctionID.zalvarenHwExchange;
			f2.Name = "HardwareExchange";
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.LabelId = "editor1_sId_297";

			// Set after the FunctionIds loop, so the small wrapper ids from Settings.xml replace
			// whatever the loop assigned to this slot.
			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenServiceLogin];
			f2.Id = DtmFunctions.FunctionID.zalvarenServiceLogin;
			f2.ProgId = fdtSProgId;
			f2.ClassId = fdtSClassId;
			
			
			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenCommissioningAssistant];
			f2.Id = DtmFunctions.FunctionID.zalvarenCommissioningAssistant;
			f2.Name = "SetupAssistant";
			f2.Resizable   = true;
			f2.Printable   = false;
			f2.LabelId = "editor1_sId_214";

			
			
			// These entries set a literal Label; functionXml uses Label only when LabelId is
			// empty.
			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenComtest];
			f2.Id = DtmFunctions.FunctionID.zalvarenComtest;
			f2.Name = "Laborparameter";
			f2.Label = "Laborparameter";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenParameterDump];
			f2.Id = DtmFunctions.FunctionID.zalvarenParameterDump;
			f2.Name = "Debug Parameteranzeige";
			f2.Label = "Debug Parameteranzeige";

			f2 = funcs[(int)DtmFunctions.FunctionID.zalvarenScanAndAdd];
			f2.Id = DtmFunctions.FunctionID.zalvarenScanAndAdd;
			f2.Name = "ScanAndAdd";
			f2.Label = "Gerätesuche";
			f2.LabelId = "editor1_sId_211";

			f2 = funcs[(int)DtmFunctions.FunctionID.vetaTestFunc];
			f2.Id = DtmFunctions.FunctionID.vetaTestFunc;
			f2.Name = "Debug Test";
			f2.Label = "Debug Test";
		}

		/// <summary>
		/// Returns an entry only for ids 1..29 whose Id is not none. Id 0, which
		/// GetFunctionIdFromXML returns on failure, yields null.
		/// </summary>
		public DtmFunction GetFunctionForId(int id)
		{
			if(id>0 && id<=(int)FunctionID.zalvarenCommissioningAssistant)
			{
				if(funcs[id].Id != DtmFunctions.FunctionID.none)
				{
					return funcs[id];
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Returns 0 when the schema check fails, the document has no root, or parsing throws;
		/// otherwise it returns the numeric functionId of the FDTFunctionCall element. For example,
		/// functionId="12" gives 12.
		/// </summary>
		public int GetFunctionIdFromXML(string xmlDoc)
		{
			int id = 0;
			try
			{
				if (XmlSchemaCheck.CheckXmlFunctionCallSchema(xmlDoc) == false)
				{
					Debug.WriteLine("GetFunctionIdFromXML: falsches XML Schema", "DtmFunctions");
					return 0;
				}
				FdtXmlDocument doc = new FdtXmlDocument(xmlDoc);
				if (doc.Document.DocumentElement != null)
				{
					id = int.Parse(doc.SelectSingleElement("x:FDT/x:FDTFunctionCall").GetAttribute("func:functionId"));
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine("GetFunctionIdFromXML Error: " + e.Message, "DtmFunction");
			}
			return id;
		}

		/// <summary>
		/// Returns null when FdtContainer does not implement IFdtActiveX2, because the invalid cast
		/// is caught; a null container also casts to null.
		/// </summary>
		private IFdtActiveX2 getIFdtActiveX2()
		{
			try
			{
				return (IFdtActiveX2)context.FdtContainer;
			}
			catch
			{
				return null;
			}
		}


		//static
		public static bool ShowFdtUi(FunctionID func, DtmContext context)
		{
			string funcRequest = "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" xmlns:ops=\"x-schema:FDTOperationPhaseSchema.xml\">";
			funcRequest += "\t<FDTFunctionCall func:functionId=\"" + ((int)func).ToString() + "\">    </FDTFunctionCall>";
			funcRequest += "</FDT>";
			try
			{
				IFdtActiveX ui = (IFdtActiveX)context.FdtContainer;
				return ui.OpenActiveXControlRequest(context.DtmSystemTag, funcRequest); 
			}
			catch(Exception e)
			{
				System.Diagnostics.Debugger.Log(0,"err","error"+e.Message+e.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Builds the same request as ShowFdtUi. The frame name is compared case-insensitively
		/// through ToUpper.
		/// </summary>
		public bool ShowFdtDialog(FunctionID func, string frameName)
		{

			string funcRequest = "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" xmlns:ops=\"x-schema:FDTOperationPhaseSchema.xml\">";
			funcRequest += "\t<FDTFunctionCall func:functionId=\"" + ((int)func).ToString() + "\">    </FDTFunctionCall>";
			funcRequest += "</FDT>";
			if(frameName.ToUpper()=="PACTWARE")
			{
				// For the PACTWARE frame, a dialog is requested if the container supports
				// IFdtActiveX2; otherwise it falls back to the plain ActiveX request.
				IFdtActiveX2 ui2 = getIFdtActiveX2();
				if(ui2!=null)
				{
					try
					{
						return ui2.OpenDialogActiveXControlRequest(context.DtmSystemTag, funcRequest);
					}
					catch(Exception e)
					{
						System.Diagnostics.Debugger.Log(0,"err","error"+e.Message+e.StackTrace);
						return false;
					}
				}
				else
				{
					IFdtActiveX ui = (IFdtActiveX) context.FdtContainer;
					return ui.OpenActiveXControlRequest(context.DtmSystemTag, funcRequest); 			
				}
			}
			else
			{
				// Unlike the dialog branch, exceptions from this cast or call are not caught here
				// and reach the caller.
				IFdtActiveX ui = (IFdtActiveX) context.FdtContainer;
				return ui.OpenActiveXControlRequest(context.DtmSystemTag, funcRequest); 			
			}
		}

	

		/// <summary>
		/// Notifies the host only while the DTM is not in the running state. Host errors are
		/// logged and swallowed.
		/// </summary>
		public void SendOnFunctionsChanged()
		{
			if(context.DtmState!=FdtStates.running)
			{
				try
				{
					context.DtmEvents.OnFunctionChanged(context.DtmSystemTag);
				}
				catch(Exception e)
				{
					Debug.WriteLine("+MainView ->DtmEvents.OnFunctionChanged Error:" + e.Message);
				}
			}
		}

		/// <summary>
		/// Assembles the whole FDT functions document: the optional defaultFunctionId on the root,
		/// one device-type-specific function list, and then the translation of "$" labels through
		/// the dictionary.
		/// </summary>
		public string GetFunctionsXML(TextProvider dictionary, UiClients uiClientList)
		{
			bool spareELtype = context.OnlineInfo.IsSpareElectronics;
			DtmMethodsBase dtmclass = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			DtmMethodArgument arg = new DtmMethodArgument(devData, context,dictionary);
			string result;

			result = "<?xml version=\"1.0\"?>";
			result += "<FDT xmlns=\"x-schema:DTMFunctionsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\""; 
			// The default function is only announced to frames flagged as Fdt121Frame.
			if(context.Fdt121Frame)
			{
				if(dtmclass.MainOperationVisible(arg))
				{
					//default funktion ermitteln
					bool foundWindow = false;
					// int.Parse throws if a client's AppId is not numeric.
					foreach(uiClient t in uiClientList)
					{
						if(int.Parse(t.AppId)==(int)FunctionID.fdtMainOperation)
						{
							foundWindow = true;
							break;
						}
					}
					// Main operation becomes the default when no UI is open or when its own window
					// is already among the open clients. With one open client whose AppId is "17",
					// no default is written.
					if(uiClientList.Count==0 || foundWindow)
					{
						result += String.Format(" defaultFunctionId=\"{0}\"",((int)FunctionID.fdtMainOperation));
					}
				}
				else
				{
					// When main operation is hidden, hardware exchange can become the default:
					// always for the 91000/92000/94000 types if communication is possible, and for
					// other types only for spare electronics whose class supports hardware
					// exchange.
					switch(context.DeviceTypeId)
					{
						case "240000":
							break;
						case "91000":
						case "92000":
						case "94000":
							if(context.CommunicationPossible)
								result += String.Format(" defaultFunctionId=\"{0}\"",((int)FunctionID.zalvarenHwExchange));
							break;
						default:
							if(spareELtype && context.CommunicationPossible && dtmclass.HardwareExchangeSupported(context))
								result += String.Format(" defaultFunctionId=\"{0}\"",((int)FunctionID.zalvarenHwExchange));
							break;
					}
				}
			}
			// Closes the root start tag that the attributes above were appended to.
			result += ">";

			result += "<Functions label=\"Functions\" fdt:name=\"functions\" help=\"\">";
			// Device type 240000 gets the communication list, the 91000/92000/94000 types get the
			// reduced list, and every other id gets the full device list.
			switch(context.DeviceTypeId)
			{
				case "240000":
					result += getCommFunctionsXML();
					break;
				case "91000":
				case "92000":
				case "94000":
					result += getPlaceholderDtmFunctionsXML(uiClientList);
					break;
				default:
					result += getDeviceFunctionsXML(uiClientList);
					break;
			}

			result += "</Functions>";


			
			result += "</FDT>";
			FdtXmlDocument doc = new FdtXmlDocument(result);

			// Only Function elements carry labels; StandardFunction elements have none and are not
			// matched by this query.
			foreach (FdtXmlElement node in doc.SelectSingleElement("x:FDT").SelectElements("//x:Function"))
			{
				string label = node.GetAttribute("label");
				// The "$" prefix marks a dictionary key. For example, "$2180" becomes
				// dictionary.Text("2180").
				if (label.StartsWith("$"))
					node.SetAttribute("label", dictionary.Text(label.Substring(1)));
			}
			// This also translates the nested debug group labelled "$30090". The outer "Functions"
			// label has no "$" and is left as it is.
			foreach (FdtXmlElement node in doc.SelectSingleElement("x:FDT").SelectElements("//x:Functions"))
			{
				string label = node.GetAttribute("label");
				if (label.StartsWith("$"))
					node.SetAttribute("label", dictionary.Text(label.Substring(1)));
			}


			return doc.Document.OuterXml;
		}
		
		/// <summary>
		/// Computes Enabled for each entry first and only then serializes it, because functionXml
		/// and standardFunctionXml read the flags at the moment they are called.
		/// </summary>
		private string getDeviceFunctionsXML(UiClients uiClientList)
		{
			string result = "";
			DtmMethodsBase dtmclass = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

			bool spareELtype = context.OnlineInfo.IsSpareElectronics;

			bool isDTMUserMaint = context.FdtUser == FdtUsers.Maintenance;
			// True for Maintenance as well as PlanningEngineer, so it includes isDTMUserMaint.
			bool isDTMUserSvcZalvaren = (context.FdtUser == FdtUsers.Maintenance) ||
				(context.FdtUser == FdtUsers.PlanningEngineer);
			bool isDTMUserOperator = context.FdtUser == FdtUsers.Operator;

			// True as soon as any UI client is open, including the window of the function being
			// evaluated.
			bool moreUIs = uiClientList.Count==0?false:true;
			bool isUpdOpen = false;
			bool isHwExcOpen = false;
			bool isScanOpen = false;
			bool isMainOpen = false;

			// Marks which blocking windows are open. The commissioning assistant id (29) sets
			// isScanOpen.
			foreach(uiClient t in uiClientList)
			{
				if(int.Parse(t.AppId)==(int)FunctionID.zalvarenDeviceUpdate)
				{
					isUpdOpen = true;
					continue;
				}
				if(int.Parse(t.AppId)==(int)FunctionID.zalvarenHwExchange)
				{
					isHwExcOpen = true;
					continue;
				}
				if(int.Parse(t.AppId)==(int)FunctionID.zalvarenCommissioningAssistant  ) 
				{
					isScanOpen = true;
					continue;
				}
				if(int.Parse(t.AppId)==(int)FunctionID.fdtMainOperation)
				{
					isMainOpen = true;
					continue;
				}
			}

			// A platform of "?" disables the four standard functions, whatever the other state.
			if(context.Plattform=="?")
			{
				funcs[(int) DtmFunctions.FunctionID.fdtOfflineParameterize].Enabled	= false;
				funcs[(int) DtmFunctions.FunctionID.fdtOnlineParameterize].Enabled	= false;
				funcs[(int) DtmFunctions.FunctionID.fdtObserve].Enabled				= false;
				funcs[(int) DtmFunctions.FunctionID.fdtDiagnosis].Enabled			= false;
			}

			else
			{

				// Offline parameterization is disabled while communicating in synchronized mode,
				// or while update, hardware exchange or the assistant is open, or for the
				// Maintenance user.
				funcs[(int) DtmFunctions.FunctionID.fdtOfflineParameterize].Enabled	= (context.CommunicationPossible && context.SynchronizedModeActive)?false:true;
				if (isUpdOpen || isHwExcOpen || isDTMUserMaint || isScanOpen)
					funcs[(int) DtmFunctions.FunctionID.fdtOfflineParameterize].Enabled = false;

				funcs[(int) DtmFunctions.FunctionID.fdtOnlineParameterize].Enabled	= (context.CommunicationPossible==true && !isUpdOpen && !isHwExcOpen && !isDTMUserMaint && !isScanOpen)?true:false;

				funcs[(int) DtmFunctions.FunctionID.fdtObserve].Enabled				= (context.CommunicationPossible==true && !isUpdOpen && !isHwExcOpen)?true:false;
				funcs[(int) DtmFunctions.FunctionID.fdtDiagnosis].Enabled			= (context.CommunicationPossible==true && !isUpdOpen && !isHwExcOpen)?true:false;
			}

			// Offline parameterization is always listed; the online standard functions are listed
			// only in the four online-related states below.
			result += standardFunctionXml(funcs[(int) DtmFunctions.FunctionID.fdtOfflineParameterize]);
			
			switch(context.DtmState)
			{
				case FdtTypes.FdtStates.going_online:
				case FdtTypes.FdtStates.communication_set:
				case FdtTypes.FdtStates.online: 
				case FdtTypes.FdtStates.going_offline:
					result += standardFunctionXml(funcs[(int) DtmFunctions.FunctionID.fdtOnlineParameterize]);
					result += standardFunctionXml(funcs[(int) DtmFunctions.FunctionID.fdtDiagnosis]);

					// These device types get no Observe entry.
					switch(context.DeviceTypeId)
					{
						case "170621":
						case "160761":
						case "160762":
							break;
						default:
							result += standardFunctionXml(funcs[(int) DtmFunctions.FunctionID.fdtObserve]);
							break;
					}
					break;
			}

			funcs[(int) DtmFunctions.FunctionID.fdtConfiguration].Enabled	= (!isUpdOpen && !isHwExcOpen && !isDTMUserSvcZalvaren && !isScanOpen)?true:false;
			// Scan-and-add is enabled only for the Operator role with communication possible and
			// neither update nor hardware exchange open.
			funcs[(int)DtmFunctions.FunctionID.zalvarenScanAndAdd].Enabled = !isUpdOpen && !isHwExcOpen && isDTMUserOperator && (context.CommunicationPossible != false);
			funcs[(int) DtmFunctions.FunctionID.zalvarenVvoPassword].Enabled	= (!isUpdOpen && !isHwExcOpen && !isDTMUserSvcZalvaren && context.CommunicationPossible==true)?true:false;
			funcs[(int) DtmFunctions.FunctionID.zalvarenChangeSlaveAddress].Enabled = (!isUpdOpen && !isHwExcOpen && !isDTMUserSvcZalvaren && context.CommunicationPossible==true)?true:false;
			funcs[(int) DtmFunctions.FunctionID.zalvarenAbout].Enabled			= !isUpdOpen;

			if(dtmclass.ConfigPageVisible(context))
				result += standardFunctionXml(funcs[(int) DtmFunctions.FunctionID.fdtConfiguration]);

			// Device update needs communication, a role other than Maintenance or
			// PlanningEngineer, and no UI open at all.
			funcs[(int) DtmFunctions.FunctionID.zalvarenDeviceUpdate].Enabled =  (context.CommunicationPossible==true && !isDTMUserSvcZalvaren && !moreUIs);
			// For these types, an Operator is also blocked when the ApprovalSil variable equals 1.
			if(context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391")	//MetSCANpr PAC and NON PAC
				if(context.DtmUser == ZALVAREN.EddDtmSuite.Runtime.UserGroups.FdtUserOperator && devData.GetVariable("ApprovalSil").ValueInt == 1)
					funcs[(int) DtmFunctions.FunctionID.zalvarenDeviceUpdate].Enabled = false;
			result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenDeviceUpdate]);

			DtmMethodArgument arg = new DtmMethodArgument(devData, context,null);
			if(dtmclass.MainOperationVisible(arg))
			{
				// Main operation stays enabled when no UI is open, or when its own window is the
				// one that is open.
				funcs[(int) DtmFunctions.FunctionID.fdtMainOperation].Enabled = !moreUIs || isMainOpen;
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.fdtMainOperation]);
			}
			funcs[(int) DtmFunctions.FunctionID.zalvarenChildAddress].Enabled = (!isDTMUserSvcZalvaren && !isUpdOpen && !isHwExcOpen);
			ZalvarenSubDeviceId subdevice = new ZalvarenSubDeviceId(context.DeviceTypeId);
			// Child address is listed for proTrac measuring types and for the explicitly listed
			// device ids.
			if(subdevice.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenChildAddress]);
			else
			{
				switch(context.DeviceTypeId)
				{
					case "160624":
					case "160625":
					case "160693":
					case "160391":
					case "170611":
					case "170621":
					case "170620":
					case "170610":
						result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenChildAddress]);
						break;
				}
			}

			switch(context.DeviceTypeId)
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

					result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenChangeSlaveAddress]);
					break;
				
			}

			// The same rule as for child address, with a longer id list.
			if(subdevice.MeasType==ZalvarenSubDeviceId.MeasuringTypes.proTrac)
				result += functionXml(funcs[(int)DtmFunctions.FunctionID.zalvarenScanAndAdd]);
			else
			{
				switch(context.DeviceTypeId)
				{
					case "160624":
					case "160625":
					case "160693":
					case "160391":	//MetSCANpr PAC
					case "160662":
					case "170611":
					case "170621":
					case "170620":
					case "170610":
					case "160761":
					case "160762":
					case "160770":
						result += functionXml(funcs[(int)DtmFunctions.FunctionID.zalvarenScanAndAdd]);
						break;
				}
			}

			switch(context.DeviceTypeId)
			{
				// For these types, the password function is listed only with communication
				// possible and when IsSIL reports false.
				case "160391":
				case "161391":
					if(context.CommunicationPossible)
					{
						MetScanPrMethods dtmscan = new MetScanPrMethods();
						if(dtmscan.IsSIL(new DtmMethodArgument(devData, context,null)) == false)
							result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenVvoPassword]);
					}
					break;

				case "160693":
				case "160624":
				case "160625":
				case "160662":
				case "160761":
				case "160762":
					if(context.CommunicationPossible)
						result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenVvoPassword]);
					break;
			}

			// About is always listed; its Enabled flag, set earlier, is false while an update is
			// open.
			result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenAbout]);

			if(dtmclass.HardwareExchangeSupported(context))
			{
				// The no-UI-open condition also covers an already open hardware exchange window.
				// The &= below additionally requires the device to be unlocked.
				funcs[(int) DtmFunctions.FunctionID.zalvarenHwExchange].Enabled   = 
					context.CommunicationPossible==true && !isUpdOpen && 
					!moreUIs && !isDTMUserSvcZalvaren;
				funcs[(int) DtmFunctions.FunctionID.zalvarenHwExchange].Enabled &= context.DeviceUnLocked;
				// Relative and absolute pressure types with DeviceTypeNo "150" do not list
				// hardware exchange, although its Enabled flag is still computed.
				switch(subdevice.MeasType)
				{
					case ZalvarenSubDeviceId.MeasuringTypes.barRel:
					case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
						if(subdevice.DeviceTypeNo!="150")
							result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenHwExchange]);
						break;
					default:
						result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenHwExchange]);
						break;
				}
			}

			// Debug starts add a nested group with the dump, test and lab parameter entries. The
			// test label shows the current platform.
			if(context.StartOptions.Debug > 0)
			{
				DtmFunction separatorTest = funcs[(int) DtmFunctions.FunctionID.vetaTestFunc];
				separatorTest.Label = "Debug Test " + context.Plattform;
				result +=  "<Functions label=\"$30090\" fdt:name=\"Functions\" help=\"\">";
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenParameterDump]);
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.vetaTestFunc]);
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenComtest]);
				result +=  "</Functions>";
			}

			return result;
		}
	
		/// <summary>
		/// Sets no Enabled flags, so each entry is emitted with whatever value the shared array
		/// currently holds.
		/// </summary>
		private string getCommFunctionsXML()
		{
			string result = "";

			result += standardFunctionXml(funcs[(int) DtmFunctions.FunctionID.fdtOfflineParameterize]);
			result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenChildAddress]);
			result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenScanAndAdd]);
			result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenAbout]);
			result += functionXml(funcs[(int) DtmFunctions.FunctionID.fdtMainOperation]);

			return result;
		}

		/// <summary>
		/// Offers only About, device update and, where supported, hardware exchange. Hardware
		/// exchange here ignores the open-update check because no UI at all may be open.
		/// </summary>
		private string getPlaceholderDtmFunctionsXML(UiClients uiClientList)
		{
			string result = "";
			DtmMethodsBase dtmclass = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

			bool spareELtype = context.OnlineInfo.IsSpareElectronics;

			bool isDTMUserMaint = context.FdtUser == FdtUsers.Maintenance;
			bool isDTMUserSvcZalvaren = (context.FdtUser == FdtUsers.Maintenance) ||
				(context.FdtUser == FdtUsers.PlanningEngineer);
			bool isDTMUserOperator = context.FdtUser == FdtUsers.Operator;

			bool moreUIs = uiClientList.Count==0?false:true;

			result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenAbout]);
			funcs[(int) DtmFunctions.FunctionID.zalvarenDeviceUpdate].Enabled =  (context.CommunicationPossible==true && !isDTMUserSvcZalvaren && !moreUIs);
			result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenDeviceUpdate]);

			if(dtmclass.HardwareExchangeSupported(context))
			{
				funcs[(int) DtmFunctions.FunctionID.zalvarenHwExchange].Enabled   = context.CommunicationPossible==true  && !moreUIs  && !isDTMUserSvcZalvaren; 
				funcs[(int) DtmFunctions.FunctionID.zalvarenHwExchange].Enabled &= context.DeviceUnLocked;
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenHwExchange]);
			}

			if(context.StartOptions.Debug > 0)
			{
				DtmFunction separatorTest = funcs[(int) DtmFunctions.FunctionID.vetaTestFunc];
				separatorTest.Label = "Debug Test " + context.Plattform;
				result +=  "<Functions label=\"$30090\" fdt:name=\"Functions\" help=\"\">";
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenParameterDump]);
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.vetaTestFunc]);
				result += functionXml(funcs[(int) DtmFunctions.FunctionID.zalvarenComtest]);
				result +=  "</Functions>";
			}
		
			return result;
		}
		
		/// <summary>
		/// Emits an FDT standard function with its numeric functionId, and an ApplicationId holding
		/// the enum name, for example "fdtOfflineParameterize". It writes no label, printable or
		/// hasGUI attributes.
		/// </summary>
		private string standardFunctionXml(DtmFunction func)
		{
			string reSizable = "0";
			string enabled = "0";
			if(func.Resizable)
				reSizable="1";
			if(func.Enabled)
				enabled = "1";
				
			string result = "<StandardFunction fdt:name=\"" + func.Name + "\" help=\"\" resizableStandardFunction=\"" + reSizable + "\" functionId=\"" + ((int)func.Id).ToString() + "\">";
			result += "<Status toggle=\"0\" checked=\"0\" enabled=\"" + enabled + "\" hidden=\"0\" separator=\"0\"/>";
			result += "<appId:ApplicationId applicationId=\"" + func.Id.ToString() + "\"/>";
			result += "</StandardFunction>";
			return result;
		}
			
		/// <summary>
		/// hasGUI is "1" whenever a ProgId was configured. The label is "$" plus LabelId, which
		/// GetFunctionsXML later translates, or the literal Label when LabelId is empty.
		/// </summary>
		private string functionXml(DtmFunction func)
		{
			string resizable = "0";
			string hasGUI = "0";
			string printable = "0";
			string enabled = "0";
			string label="";
			if(func.Resizable)
				resizable="1";
			if(func.Printable)
				printable="1";
			if(func.ProgId!="")
				hasGUI="1";
			if(func.Enabled)
				enabled = "1";

			if(func.LabelId!="")
				label = "$"+func.LabelId;
			else
				label = func.Label;

			string result = "<Function label=\"" + label + "\" fdt:name=\"" + func.Name + "\" help=\"\" resizable=\"" + resizable + "\" functionId=\"" + ((int)func.Id).ToString() + "\" hasGUI=\"" + hasGUI + "\" printable=\"" + printable + "\">";
			result += "<Status toggle=\"0\" checked=\"0\" enabled=\""+enabled+"\" hidden=\"0\" separator=\"0\"/>";
			result += "</Function>";
			return result;
		}
	}
}
