// Stand-in for an FDT 1.2.1 frame application: it creates a DTM by its ProgId (no COM: the class whose
// ProgId attribute or full name fits), is the DTM's container (schema path, data set locks, save
// requests, events, dialogs, user interface requests, topology, audit trail) and drives the start sequence:
// persistence InitNew/Load, Environment2, InitNew, Config, SetLanguage. It hands a DTM the communication
// of its parent channel (SetCommunication: a device bus, or the channel of a parent DTM such as a
// gateway) and runs online requests, pumping the DTM's job timer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;

namespace FrameStandIn
{
	public class Frame : IFdtContainer, IDtmEvents, IFdtDialog, IFdtActiveX, IFdtTopology, IDtmAuditTrailEvents, IDtmScanEvents, IDtmSingleDeviceDataAccessEvents
	{
		public const string FrameInfo = "<FDT xmlns=\"x-schema:FDTFrameInfoSchema.xml\" xmlns:fdtvers=\"x-schema:FDTVersionSchema.xml\"><FrameVersion><fdtvers:FDTVersion major=\"1\" minor=\"2\" release=\"1\"/></FrameVersion></FDT>";

		/// <summary>Folder of the FDT schemas handed to the DTM.</summary>
		public string SchemaPath = "";
		/// <summary>Answer of the user to DTM dialogs (IFdtDialog).</summary>
		public string DialogAnswer = "";
		/// <summary>Calls of the DTMs on the frame, in order ("OnFunctionChanged dtm1", ...).</summary>
		public readonly List<string> Events = new List<string>();
		/// <summary>System tags whose data set is locked.</summary>
		public readonly HashSet<string> Locked = new HashSet<string>();
		/// <summary>Function calls of the user interfaces the DTMs asked the frame to open, by invoke id.</summary>
		public readonly Dictionary<string, string> OpenUserInterfaces = new Dictionary<string, string>();
		/// <summary>The DTMs of the project by system tag, and the children below each channel path ("systemTag/channelId").</summary>
		public readonly Dictionary<string, IDtm> Dtms = new Dictionary<string, IDtm>();
		public readonly Dictionary<string, List<string>> Children = new Dictionary<string, List<string>>();

		private int nextInvokeId = 1;

		#region creating and starting a DTM
		/// <summary>The public DTM class registered under this ProgId (attribute, without case) or with this full name; null when none.</summary>
		public static Type FindDtmClass(string progId)
		{
			List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				try { assemblies.Add(Assembly.LoadFrom(file)); }
				catch (BadImageFormatException) { }
			}
			foreach (Assembly assembly in assemblies)
			{
				Type[] types;
				try { types = assembly.GetExportedTypes(); }
				catch (Exception) { continue; }
				foreach (Type type in types)
				{
					if (!type.IsClass || type.IsAbstract || !typeof(IDtm).IsAssignableFrom(type)) continue;
					ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute), false);
					if ((attribute != null && string.Equals(attribute.Value, progId, StringComparison.OrdinalIgnoreCase)) || type.FullName == progId)
						return type;
				}
			}
			return null;
		}

		/// <summary>Creates the DTM registered under the ProgId and adds it to the project; refuses unknown ProgIds.</summary>
		public IDtm Create(string progId, string systemTag)
		{
			Type type = FindDtmClass(progId);
			if (type == null)
				throw new ArgumentException("No DTM is registered under the ProgId " + progId);
			IDtm dtm = (IDtm)Activator.CreateInstance(type);
			Dtms[systemTag] = dtm;
			return dtm;
		}

		/// <summary>New DTM instance: InitNew (persistence), Environment2, InitNew(device type), Config, SetLanguage.</summary>
		public IDtm StartNew(string progId, string systemTag, string manufacturerId, string deviceTypeId, string subDeviceType, string userLevel, int languageId)
		{
			IDtm dtm = Create(progId, systemTag);
			UCOMIPersistPropertyBag persist = dtm as UCOMIPersistPropertyBag;
			if (persist != null) persist.InitNew();
			step("Environment", environment(dtm, systemTag));
			step("InitNew", dtm.InitNew(DeviceTypeXml(manufacturerId, deviceTypeId, subDeviceType)));
			step("Config", dtm.Config(UserInformationXml(userLevel)));
			step("SetLanguage", dtm.SetLanguage(languageId));
			return dtm;
		}

		/// <summary>Stored DTM instance: Load (persistence), Environment2, Config, SetLanguage.</summary>
		public IDtm StartStored(string progId, string systemTag, PropertyBag bag, string userLevel, int languageId)
		{
			IDtm dtm = Create(progId, systemTag);
			((UCOMIPersistPropertyBag)dtm).Load(bag, null);
			step("Environment", environment(dtm, systemTag));
			step("Config", dtm.Config(UserInformationXml(userLevel)));
			step("SetLanguage", dtm.SetLanguage(languageId));
			return dtm;
		}

		/// <summary>The DTM's data as the frame stores it in its project.</summary>
		public PropertyBag Save(IDtm dtm)
		{
			PropertyBag bag = new PropertyBag();
			((UCOMIPersistPropertyBag)dtm).Save(bag, true, true);
			return bag;
		}

		/// <summary>Puts a DTM below the channel of a parent DTM (channel path "parentTag/channelId").</summary>
		public void AddChild(string channelPath, string systemTag, IDtm dtm)
		{
			if (!Children.ContainsKey(channelPath)) Children[channelPath] = new List<string>();
			Children[channelPath].Add(systemTag);
			Dtms[systemTag] = dtm;
		}

		/// <summary>Hands the DTM the communication of the parent channel it sits below, as the frame does
		/// once the DTM is placed below a communication channel (here: a device stand-in's bus).</summary>
		public bool Connect(IDtm dtm, IFdtCommunication communication)
		{
			Events.Add("SetCommunication");
			return dtm.SetCommunication(communication);
		}

		/// <summary>Places the DTM at the bus address below the channel of a parent DTM (channel path
		/// "parentTag/channelId") and connects it to that channel: the IFdtCommunication of the channel
		/// object the parent gives in GetChannels.</summary>
		public bool ConnectBelow(string channelPath, string systemTag, IDtm dtm, string address)
		{
			AddChild(channelPath, systemTag, dtm);
			string[] path = channelPath.Split('/');
			return setAddress(systemTag, address) && Connect(dtm, (IFdtCommunication)((IDtmChannel)Dtms[path[0]]).GetChannels()[path[1]]);
		}

		/// <summary>Writes the DTM's bus address (BusInformation) through SetParameters (the DTM locks its data set itself).</summary>
		private bool setAddress(string systemTag, string address)
		{
			IDtmParameter dtm = (IDtmParameter)Dtms[systemTag];
			XDocument parameters = XDocument.Parse(dtm.GetParameters(""));
			foreach (XElement e in parameters.Descendants())
				foreach (XAttribute a in e.Attributes())
					if (a.Name.LocalName == "slaveAddress" || a.Name.LocalName == "busAddress")
						a.Value = address;
			return dtm.SetParameters("", parameters.ToString());
		}

		/// <summary>Uploads the whole device into the DTM's instance data and waits for OnUploadFinished.</summary>
		public bool Upload(IDtm dtm, int timeoutMs = 120000)
		{
			string invokeId = NewInvokeId();
			return ((IDtmOnlineParameter)dtm).UploadRequest(invokeId, "") && Finished("OnUploadFinished " + invokeId, timeoutMs);
		}

		/// <summary>Downloads the DTM's instance data into the device and waits for OnDownloadFinished.</summary>
		public bool Download(IDtm dtm, int timeoutMs = 120000)
		{
			string invokeId = NewInvokeId();
			return ((IDtmOnlineParameter)dtm).DownloadRequest(invokeId, "") && Finished("OnDownloadFinished " + invokeId, timeoutMs);
		}

		/// <summary>Runs the message loop (the DTM's job timer) until the event "prefix True|False" comes
		/// or the time is up; true when it came with True.</summary>
		public bool Finished(string prefix, int timeoutMs)
		{
			return WaitFor(() => Events.Exists(e => e.StartsWith(prefix + " ")), timeoutMs) && Events.Contains(prefix + " True");
		}

		/// <summary>Runs the message loop until the condition holds or the time is up.</summary>
		public static bool WaitFor(Func<bool> condition, int timeoutMs)
		{
			DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			return true;
		}

		public string NewInvokeId()
		{
			return "frame" + nextInvokeId++;
		}

		public static string DeviceTypeXml(string manufacturerId, string deviceTypeId, string subDeviceType)
		{
			return "<FDT xmlns=\"x-schema:DTMInitSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:DtmDeviceType manufacturerId=\"" + manufacturerId
				+ "\" deviceTypeId=\"" + deviceTypeId + "\" subDeviceType=\"" + subDeviceType + "\"/></FDT>";
		}

		public static string UserInformationXml(string userLevel)
		{
			return "<FDT xmlns=\"x-schema:FDTUserInformationSchema.xml\"><FDTUserInformation userLevel=\"" + userLevel + "\" administrator=\"1\"/></FDT>";
		}

		public static string OperationPhaseXml(string phase)
		{
			return "<FDT xmlns=\"x-schema:FDTOperationPhaseSchema.xml\" operationPhase=\"" + phase + "\"/>";
		}

		public static string FunctionCallXml(int functionId)
		{
			return "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"" + functionId + "\"/></FDT>";
		}

		private bool environment(IDtm dtm, string systemTag)
		{
			IDtm2 dtm2 = dtm as IDtm2;
			return dtm2 != null ? dtm2.Environment2(systemTag, this, FrameInfo) : dtm.Environment(systemTag, this);
		}

		private static void step(string method, bool success)
		{
			if (!success)
				throw new InvalidOperationException("The DTM refused " + method);
		}
		#endregion

		#region IFdtContainer, IFdtDialog
		public string GetXmlSchemaPath() { return SchemaPath; }

		public bool LockDataSet(string systemTag)
		{
			Events.Add("LockDataSet " + systemTag);
			return Locked.Add(systemTag);
		}

		public bool UnlockDataSet(string systemTag)
		{
			Events.Add("UnlockDataSet " + systemTag);
			return Locked.Remove(systemTag);
		}

		public bool SaveRequest(string systemTag)
		{
			Events.Add("SaveRequest " + systemTag);
			return true;
		}

		public string UserDialog(string systemTag, string userMessage)
		{
			Events.Add("UserDialog " + systemTag + " " + userMessage);
			return DialogAnswer;
		}
		#endregion

		#region IDtmEvents
		public void OnApplicationClosed(string invokeId) { Events.Add("OnApplicationClosed " + invokeId); OpenUserInterfaces.Remove(invokeId); }
		public void OnChannelFunctionChanged(string systemTag, string channelPath) { Events.Add("OnChannelFunctionChanged " + systemTag + " " + channelPath); }
		public void OnDownloadFinished(string invokeId, bool success) { Events.Add("OnDownloadFinished " + invokeId + " " + success); }
		public void OnErrorMessage(string systemTag, string errorMessage) { Events.Add("OnErrorMessage " + systemTag + " " + errorMessage); }
		public void OnFunctionChanged(string systemTag) { Events.Add("OnFunctionChanged " + systemTag); }
		public void OnInvokedFunctionFinished(string invokeId, bool success) { Events.Add("OnInvokedFunctionFinished " + invokeId + " " + success); }
		public void OnNavigation(string systemTag) { Events.Add("OnNavigation " + systemTag); }
		public void OnOnlineStateChanged(string systemTag, bool onlineState) { Events.Add("OnOnlineStateChanged " + systemTag + " " + onlineState); }
		public void OnParameterChanged(string systemTag, string parameter) { Events.Add("OnParameterChanged " + systemTag); }
		public void OnPreparedToRelease(string systemTag) { Events.Add("OnPreparedToRelease " + systemTag); }
		public void OnPreparedToReleaseCommunication(string systemTag) { Events.Add("OnPreparedToReleaseCommunication " + systemTag); }
		public void OnPrint(string systemTag, string functionCall) { Events.Add("OnPrint " + systemTag); }
		public void OnProgress(string systemTag, string title, short percent, bool show) { Events.Add("OnProgress " + systemTag + " " + title + " " + percent + " " + show); }
		public void OnScanResponse(string invokeId, string response) { Events.Add("OnScanResponse " + invokeId + " " + response); }
		public void OnScanHardwareResponse(string invokeId, string response) { Events.Add("OnScanHardwareResponse " + invokeId + " " + response); }
		public void OnDeviceItemListChanged(string systemTag) { Events.Add("OnDeviceItemListChanged " + systemTag); }
		public void OnItemListResponse(string invokeId, string response) { Events.Add("OnItemListResponse " + invokeId + " " + response); }
		public void OnReadResponse(string invokeId, string response) { Events.Add("OnReadResponse " + invokeId + " " + response); }
		public void OnWriteResponse(string invokeId, string response) { Events.Add("OnWriteResponse " + invokeId + " " + response); }
		public void OnUploadFinished(string invokeId, bool success) { Events.Add("OnUploadFinished " + invokeId + " " + success); }
		#endregion

		#region IFdtActiveX
		/// <summary>Notes the user interface the DTM asks for; the frame stand-in has no window to show it in.</summary>
		public bool OpenActiveXControlRequest(string systemTag, string functionCall)
		{
			string invokeId = NewInvokeId();
			OpenUserInterfaces[invokeId] = functionCall;
			Events.Add("OpenActiveXControlRequest " + systemTag + " " + invokeId);
			return true;
		}

		public bool CloseActiveXControlRequest(string invokeId)
		{
			Events.Add("CloseActiveXControlRequest " + invokeId);
			return OpenUserInterfaces.Remove(invokeId);
		}
		#endregion

		#region IDtmAuditTrailEvents
		/// <summary>Audit trail entries the DTMs reported, as the DTMAuditTrailSchema XML.</summary>
		public readonly List<string> AuditTrail = new List<string>();

		public bool OnStartTransaction(string systemTag) { Events.Add("OnStartTransaction " + systemTag); return true; }
		public void OnAuditTrailEvent(string systemTag, string details) { AuditTrail.Add(details); }
		public void OnEndTransaction(string systemTag) { Events.Add("OnEndTransaction " + systemTag); }
		#endregion

		#region IFdtTopology
		public string GetChildNodes(string systemTag, string channelPath)
		{
			StringBuilder xml = new StringBuilder("<FDT xmlns=\"x-schema:DTMSystemTagListSchema.xml\"><DtmChildList><DtmSystemTagList>");
			List<string> tags;
			if (Children.TryGetValue(channelPath, out tags))
				foreach (string tag in tags)
					xml.Append("<DtmSystemTag systemTag=\"" + tag + "\"/>");
			return xml.Append("</DtmSystemTagList></DtmChildList></FDT>").ToString();
		}

		public string GetParentNodes(string systemTag)
		{
			StringBuilder xml = new StringBuilder("<FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmNodes>");
			foreach (KeyValuePair<string, List<string>> channel in Children)
				if (channel.Value.Contains(systemTag))
					xml.Append("<DtmNode fdt:systemTag=\"" + channel.Key.Split('/')[0] + "\"/>");
			return xml.Append("</DtmNodes></FDT>").ToString();
		}

		public IDtm GetDtmForSystemTag(string systemTag)
		{
			IDtm dtm;
			return Dtms.TryGetValue(systemTag, out dtm) ? dtm : null;
		}

		public bool ReleaseDtmForSystemTag(string systemTag)
		{
			return Dtms.ContainsKey(systemTag);
		}

		// Child creation, deletion and moves are the user's work in the frame; the DTM does not ask for them.
		public string CreateChild(string deviceType, string channelPath) { throw new NotSupportedException(); }
		public bool DeleteChild(string systemTag, string channelPath) { throw new NotSupportedException(); }
		public bool MoveChild(string systemTag, string destinationchannelPath) { throw new NotSupportedException(); }
		public string GetDtmInfoList() { throw new NotSupportedException(); }
		#endregion
	}
}
