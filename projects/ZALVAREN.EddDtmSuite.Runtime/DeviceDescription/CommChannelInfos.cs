/*
 * Holds the communication channels for XML serialization, each with a name and channel reference
 * as attributes and a list of supported protocol strings.
 */
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for CommChannelInfos.
	/// </summary>
	public class CommChannelInfos
	{
		[XmlArrayItem(typeof(CommChannelInfo))]
		public CommChannelInfo[] Items;

		public CommChannelInfos()
		{
			// Starts empty rather than null, so a fresh instance can be looped over without a null
			// check.
			Items = new CommChannelInfo[0];
		}
	}
	
	public class CommChannelInfo
	{
		private string		name;
		private string		channelReference;
		public string[]		supportedProtocols;

		public CommChannelInfo()
		{ 
			supportedProtocols = new string[0];
		}

		[XmlAttribute()]
		public string Name 
		{
			get { return(name); }
			set { name = value; }
		}

		[XmlAttribute()]
		public string ChannelReference 
		{
			get { return(channelReference); }
			set { channelReference = value; }
		}
	}
}
