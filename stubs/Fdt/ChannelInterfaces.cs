// Stand-in for the FDT 1.2 channel interfaces of the Jigfdt.Fdt100 interop assembly (IFdtChannel,
// IFdtChannelScan, IFdtChannelCollection) and for FDTFUNCTIONSLib.ChannelDictionaryForFdtClass, the FDT helper
// library's keyed channel collection that a DTM hands to the frame from IDtmChannel.GetChannels.
using System.Collections;
using System.Collections.Generic;

namespace Jigfdt.Fdt100
{
	/// <summary>A process or communication channel of a DTM.</summary>
	public interface IFdtChannel
	{
		string GetChannelParameters(string parameterPath, string protocolId);
		bool SetChannelParameters(string parameterPath, string protocolId, string xmlDocument);
	}

	/// <summary>Bus scan of a communication channel; the result comes as IDtmScanEvents/IDtmEvents.OnScanResponse.</summary>
	public interface IFdtChannelScan
	{
		bool CancelAction(string invokeId);
		/// <param name="request">FDT 1.2.1 scan request (FDTScanRequestSchema), or "" for a scan of all addresses</param>
		bool ScanRequest(string invokeId, string request);
	}

	/// <summary>The channels of a DTM, by key.</summary>
	public interface IFdtChannelCollection : IEnumerable
	{
		int Count { get; }
		IFdtChannel this[object key] { get; }
	}
}

namespace FDTFUNCTIONSLib
{
	using Jigfdt.Fdt100;

	/// <summary>Channel dictionary in the order channels were added.</summary>
	public class ChannelDictionaryForFdtClass : IFdtChannelCollection
	{
		private readonly List<object> keys = new List<object>();
		private readonly Dictionary<object, IFdtChannel> channels = new Dictionary<object, IFdtChannel>();

		public void Add(IFdtChannel channel, ref object key)
		{
			channels.Add(key, channel);
			keys.Add(key);
		}

		public int Count { get { return keys.Count; } }

		public IFdtChannel this[object key] { get { return channels[key]; } }

		public IEnumerator GetEnumerator()
		{
			foreach (object key in keys) yield return channels[key];
		}
	}
}
