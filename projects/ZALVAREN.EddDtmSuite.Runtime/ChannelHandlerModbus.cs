/*
 * Builds one FDT channel per Modbus process channel in the device type's fieldbus information and
 * routes each channel's get and set parameter events to this handler. A get request either goes to
 * VvoChannelHandler (VVO protocol id with UseVvoChannelInfo set) or is answered with a Modbus
 * channel parameter document. That document combines the matching process channel with per-channel
 * instance variables picked by channel index. A set request must pass the DTM state check and, on
 * the Modbus path, a schema check before it reaches the base SetChannelParameter. ReleaseChannels
 * removes the event wiring only under the OptimizedRelease start option.
 */
using System;

using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

using VVO.EddDtmSuite.Runtime;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Manage the Modbus ChannelHandler
	/// </summary>
	public class ChannelHandlerModbus : ChannelHandler
	{
		public ChannelHandlerModbus(VvoDeviceTypeInfo typeInfo, DtmContext context, InstanceVariables devData, TextProvider dictionary) :
			base(typeInfo, context, devData, dictionary)
		{
		}


		public override void CreateFdtChannels(ChannelCollection channels, IDtmBo boCallback)
		{
			// The cast yields null when the device type carries fieldbus information for another
			// bus; then no channels are created.
			FieldbusInfoModbus info = typeInfo.fieldbusInformation as FieldbusInfoModbus;
			if (info == null)
				return;

			for (int i = 0; i < info.channels.Length; i++)
			{
				// The loop index becomes the channel index, which later selects entries in the
				// ChannelTag and ProtectedByChannelAssignement arrays, so those arrays must follow
				// the order of info.channels.
				FdtChannel channel = new FdtChannel(info.channels[i].ChannelReference, context.DtmSystemTag, i, boCallback);

				// ReleaseChannels removes these handlers with newly built delegates; that works
				// because delegates compare equal by target and method.
				channel.OnGetChannelParameters += new FdtChannel.GetChannelParametersEventsDelegate(this.OnGetChannelParameter);
				channel.OnSetChannelParameters += new FdtChannel.SetChannelParametersEventsDelegate(this.OnSetChannelParameter);

				channels.Add(channel);
			}
		}


		// Add the specific XML Template that refers to the internal channels

		public override void AddChannelRefXmlTemplate(SXmlElement el)
		{
			FieldbusInfoModbus info = typeInfo.fieldbusInformation as FieldbusInfoModbus;
			if (info == null)
				return;
			for (int i = 0; i < info.channels.Length; i++)
			{
				// Writes one ChannelReference per process channel, in the same order that
				// CreateFdtChannels uses.
				el.AddElement("<fdt:ChannelReference idref=\"" + info.channels[i].ChannelReference + "\"/>");
			}
		}


		public override String GetInternalTopologyXmlTemplate()
		{
			// Modbus devices have no internal topology, so an empty template is returned.
			return "";
		}

		public override void ReleaseChannels(ChannelCollection channels)
		{
			// Without OptimizedRelease the channels keep their handlers and are not released here.
			if (context.SpecificFunctionContext.StartOptions.OptimizedRelease)
			{
				foreach (FdtChannel channel in channels)
				{
					channel.OnGetChannelParameters -= new FdtChannel.GetChannelParametersEventsDelegate(this.OnGetChannelParameter);
					channel.OnSetChannelParameters -= new FdtChannel.SetChannelParametersEventsDelegate(this.OnSetChannelParameter);
					channel.Release();
				}

			}
		}

		public void OnGetChannelParameter(
			FdtChannel sender,
			string protocolId,
			ref string xmlDocument)
		{
			// If the current DTM state does not allow this call, xmlDocument is returned
			// unchanged.
			if (FdtMethodCallCheck.CheckFdtState((int)eIFdtChannel.GetChannelParameters, context.DtmState) == false)
				return;

			// The VVO path is taken only when both the protocol id matches and the start option is
			// set; any other combination builds the Modbus document.
			if (protocolId == FdtInterface.FdtConst.CatId_VVO && context.SpecificFunctionContext.StartOptions.UseVvoChannelInfo)
			{
				VvoChannelHandler.GetChannelParameter(sender, protocolId, ref xmlDocument, deviceData, versionInformation, context);
			}
			else
			{
				FieldbusInfoModbus info = typeInfo.fieldbusInformation as FieldbusInfoModbus;
				ModbusProcessChannel procChannel = null;
				// The process channel is found by matching its ChannelReference to the sender's
				// id; the first match wins.
				foreach (ModbusProcessChannel ch in info.channels)
				{
					if (ch.ChannelReference == sender.ChannelId)
					{
						procChannel = ch;
						break;
					}
				}
				// For an unknown id, only a debug line is written and xmlDocument stays as the
				// caller passed it.
				if (procChannel == null)
				{
					Debug.WriteLine("Unknown Channel ID in GetChannelParameter: " + sender.ChannelId);
					return;
				}


				// Only the opening root tag is kept as text; the channel type and channel elements
				// and the closing tag are concatenated after it.
				string req = "<FDT xmlns=\"x-schema:FDTModbusChannelParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";

				SXmlElement fdtChannelTypeEl = new SXmlElement("FDTChannelType");
				fdtChannelTypeEl.AddElement(versionInformation);

				SXmlElement fdtChannelEl = new SXmlElement("FDTChannel");
				// Tag and protection flag come from instance variable arrays indexed by the
				// channel position assigned in CreateFdtChannels.
				InstanceVariable channelTag = (deviceData.GetVariable("ChannelTag") as InstanceVariableArray).Variables[sender.ChannelIndex];
				fdtChannelEl.AddAttribute("fdt:tag", channelTag.ValueStr);
				fdtChannelEl.AddAttribute("fdt:id", sender.ChannelId);
				InstanceVariable protectedByChannelAssignement = (deviceData.GetVariable("ProtectedByChannelAssignement") as InstanceVariableArray).Variables[sender.ChannelIndex];
				fdtChannelEl.AddAttribute("protectedByChannelAssignment", protectedByChannelAssignement.ValueStr);
				fdtChannelEl.AddAttribute("fdt:dataType", procChannel.DataType);
				fdtChannelEl.AddAttribute("iecDataType", procChannel.IecDataType);

				SXmlElement modbusAccessDataEl = new SXmlElement("ModbusAccessData");
				modbusAccessDataEl.AddAttribute("modbusDataTypes", procChannel.ModbusDataTypes);
				modbusAccessDataEl.AddAttribute("address", procChannel.Address);
				modbusAccessDataEl.AddAttribute("quantity", procChannel.Quantity);

				fdtChannelEl.AddElement(modbusAccessDataEl);

				// Not supported:
				// isLittleEndian
				// interPollTime
				// pollMinimumTime
				// pollMaximumTime

				FdtXmlDocument xmlDocResult = new FdtXmlDocument(req + fdtChannelTypeEl.XML + fdtChannelEl.XML + "\n</FDT>");
				// The text is loaded into FdtXmlDocument and serialized again, so the caller
				// receives that document's OuterXml rather than the raw concatenation.
				xmlDocument = xmlDocResult.Document.OuterXml;
			}
		}


// This callback function is triggered when the parameters have been assigned to a fieldbus channel. Here you can validate 
// the values and set them to internal variables. Your function has to pass this returns as output parameters back i.e. set 
// the success flag to false if something has been illegal. 
// \param[in]  sender            Pointer to the Channel Object
// \param[in]  protocolID        Fieldbus type
// \param[in]  xmlDocument       Fieldbus-specific set of channel settings.
// \param[out] success           Was the setting successfully applied?
		public void OnSetChannelParameter(
			FdtChannel sender,
			string protocolId,
			string xmlDocument,
			ref bool success)
		{
			bool bCheck;
			// When the state check fails, the method returns and success keeps the value the
			// caller passed in.
			bCheck = FdtMethodCallCheck.CheckFdtState((int)eIFdtChannel.SetChannelParameters, context.DtmState);
			if (bCheck == false)
				return;

			if (protocolId == FdtInterface.FdtConst.CatId_VVO && context.SpecificFunctionContext.StartOptions.UseVvoChannelInfo)
			{
				VvoChannelHandler.SetChannelParameter(sender, protocolId, xmlDocument, ref success, deviceData, versionInformation, context, s, this);
			}
			else
			{
				// An XML document that fails the Modbus schema check leaves success unchanged and
				// is not applied.
				bCheck = XmlSchemaCheck.CheckXmlChannelParameterSchema(xmlDocument, "Modbus");
				if (bCheck == false)
					return;

				// The base class applies the settings by channel index and sets success.
				SetChannelParameter(sender.ChannelIndex, protocolId, xmlDocument, ref success);
			}
		}
	}
}
