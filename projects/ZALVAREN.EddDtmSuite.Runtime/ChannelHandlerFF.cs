using System;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using VVO.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// FF specific handling of process data channel.
	/// </summary>
	public class ChannelHandlerFF : ChannelHandler
	{
		public ChannelHandlerFF(VvoDeviceTypeInfo typeInfo, DtmContext context, InstanceVariables devData, TextProvider dictionary) :
			base(typeInfo, context, devData, dictionary)
		{
		}


		/// <summary>
		/// FF devices get no process-data channel objects from this handler.
		/// </summary>
		public override void CreateFdtChannels(ChannelCollection channels, IDtmBo boCallback)
		{
		}


			public override void AddChannelRefXmlTemplate(SXmlElement el)
			{
				/* nothing to do for PDX devices */
			}


		// get the internal topology xml
		public override String GetInternalTopologyXmlTemplate()
		{
			// FF exposes no internal module topology, so an empty template is returned.
			return "";
		}
	}
}
