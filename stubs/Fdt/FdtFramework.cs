// Stand-in for the vendor's FDT framework assembly that the frame setup installs: GenericControl (base of
// the COM-visible GUI shells, creates the control of a function), FdtChannel (a process channel handed to the frame as IFdtChannel, whose
// parameter calls are raised as events) and ChannelCollection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using Jigfdt.Fdt100;

/// <summary>
/// Base user control of the COM-visible DTM GUI shells: the wrapper a .NET frame creates for a function.
/// Init looks the function id up in the DTM's xml\Settings.xml (FunctionId Id, ProgId = class, Assembly),
/// creates that control inside itself and hands Init on to it.
/// </summary>
public class GenericControl : UserControl, IDtmActiveXControl
{
	private IDtmActiveXControl inner;

	/// <summary>The control created for the function, or null before Init.</summary>
	public Control InnerControl { get { return inner as Control; } }

	public bool Init(string invokeId, string functionCall, IDtm dtm)
	{
		XmlDocument call = new XmlDocument();
		call.LoadXml(functionCall);
		XmlElement function = (XmlElement)call.GetElementsByTagName("FDTFunctionCall")[0];
		string id = function.GetAttribute("functionId", "x-schema:DTMFunctionsSchema.xml");
		// The wrapper is installed beside the DTM assembly; the settings lie in its xml folder.
		string folder = Path.GetDirectoryName(new Uri(dtm.GetType().Assembly.CodeBase).LocalPath);
		XmlDocument settings = new XmlDocument();
		settings.Load(Path.Combine(Path.Combine(folder, "xml"), "Settings.xml"));
		XmlElement entry = settings.SelectSingleNode("Settings/FunctionIds/FunctionId[@Id='" + id + "']") as XmlElement;
		if (entry == null || entry.GetAttribute("ProgId") == "")
			return false;
		Type type = Assembly.Load(entry.GetAttribute("Assembly")).GetType(entry.GetAttribute("ProgId"), true);
		inner = (IDtmActiveXControl)Activator.CreateInstance(type);
		Control control = (Control)inner;
		Size = control.Size;
		control.Dock = DockStyle.Fill;
		Controls.Add(control);
		return inner.Init(invokeId, functionCall, dtm);
	}

	public bool PrepareToRelease()
	{
		return inner == null || inner.PrepareToRelease();
	}
}

/// <summary>A DTM channel; the frame talks to it through <see cref="vbChannel"/>.</summary>
public class FdtChannel
{
	public delegate void GetChannelParametersEventsDelegate(FdtChannel sender, string protocolId, ref string xmlDocument);
	public delegate void SetChannelParametersEventsDelegate(FdtChannel sender, string protocolId, string xmlDocument, ref bool success);

	public event GetChannelParametersEventsDelegate OnGetChannelParameters;
	public event SetChannelParametersEventsDelegate OnSetChannelParameters;

	private ChannelObject channelObject;

	/// <param name="channelId">channel reference, the channel's id in the topology</param>
	/// <param name="systemTag">system tag of the DTM owning the channel (not needed here)</param>
	/// <param name="channelIndex">index of the channel within the DTM</param>
	/// <param name="boCallback">business object of the owning DTM (not needed here)</param>
	public FdtChannel(string channelId, string systemTag, int channelIndex, object boCallback)
	{
		ChannelId = channelId;
		ChannelIndex = channelIndex;
		channelObject = new ChannelObject(this);
	}

	public string ChannelId { get; }

	public int ChannelIndex { get; }

	/// <summary>The IFdtChannel object given to the frame; null after Release.</summary>
	public object vbChannel { get { return channelObject; } }

	/// <summary>Detaches the channel object from this channel.</summary>
	public void Release()
	{
		if (channelObject != null) channelObject.Owner = null;
		channelObject = null;
	}

	private class ChannelObject : IFdtChannel
	{
		public FdtChannel Owner;

		public ChannelObject(FdtChannel owner) { Owner = owner; }

		public string GetChannelParameters(string parameterPath, string protocolId)
		{
			string xml = "";
			if (Owner != null && Owner.OnGetChannelParameters != null) Owner.OnGetChannelParameters(Owner, protocolId, ref xml);
			return xml;
		}

		public bool SetChannelParameters(string parameterPath, string protocolId, string xmlDocument)
		{
			bool success = false;
			if (Owner != null && Owner.OnSetChannelParameters != null) Owner.OnSetChannelParameters(Owner, protocolId, xmlDocument, ref success);
			return success;
		}
	}
}

/// <summary>The channels of a DTM.</summary>
public class ChannelCollection : List<FdtChannel>
{
	/// <summary>The channel with the given id, or null.</summary>
	public FdtChannel GetItemByName(string channelId)
	{
		return Find(c => c.ChannelId == channelId);
	}
}
