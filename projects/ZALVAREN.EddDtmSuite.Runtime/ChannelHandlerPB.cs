/*
 * Handles process data channels for ProfibusDP devices. One FDT channel is built per process
 * channel in the device type's PB fieldbus information, and each channel's parameter events are
 * routed to this handler. Get requests either go to VvoChannelHandler or are answered with a
 * Profibus channel parameter document. That document draws on the process channel at the sender's
 * index and on per-channel instance variables. Set requests pass a state check and, on the PB
 * path, a PB schema check before reaching the base SetChannelParameter. The internal topology XML
 * lists each module with its channel references. ReleaseChannels removes the event wiring only
 * under the OptimizedRelease start option.
 */
using System;

using VVO.EddDtmSuite.Runtime;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;


using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// ProfibusDP specific handling of process data channel.
	/// </summary>
	public class ChannelHandlerPB : ChannelHandler
	{
		public ChannelHandlerPB(VvoDeviceTypeInfo typeInfo, DtmContext context, InstanceVariables devData, TextProvider dictionary) :
			base(typeInfo, context, devData, dictionary)
		{
		}


		/// <summary>
		/// No channel references are added to this template; the references appear per module in
		/// the internal topology instead.
		/// </summary>
		public override void AddChannelRefXmlTemplate(SXmlElement el)
		{
			/* nothing to do for PDX devices */
		}


		public override void CreateFdtChannels(ChannelCollection channels, IDtmBo boCallback)
		{
			FieldbusInfoPB info = typeInfo.fieldbusInformation as FieldbusInfoPB;

			for (int i = 0; i < info.channels.Length; i++)
			{
				// The loop index is the channel index that OnGetChannelParameter later uses to
				// pick both the process channel and the instance variable entries.
				FdtChannel channel = new FdtChannel(info.channels[i].ChannelReference, context.DtmSystemTag, i, boCallback);

				// ReleaseChannels removes these handlers with newly built delegates that compare
				// equal by target and method.
				channel.OnGetChannelParameters += new FdtChannel.GetChannelParametersEventsDelegate(this.OnGetChannelParameter);
				channel.OnSetChannelParameters += new FdtChannel.SetChannelParametersEventsDelegate(this.OnSetChannelParameter);

				channels.Add(channel);
			}
		}


		public override string GetInternalTopologyXmlTemplate()
		{
			FieldbusInfoPB info = typeInfo.fieldbusInformation as FieldbusInfoPB;

			// Fieldbus information of another type yields an empty topology.
			if (info == null)
				return "";

			SXmlElement root = new SXmlElement("InternalTopology");

			// Each module yields an InternalChannel that wraps a Module element. For a module with
			// references "A" and "B", the Module holds a VersionInformation element carrying the
			// module name and a ChannelReferences element with two ChannelReference entries, idref
			// "A" and idref "B".
			foreach (PbModule module in info.modules)
			{
				SXmlElement channelEl = new SXmlElement("InternalChannel");
				SXmlElement moduleEl = new SXmlElement("Module");
				moduleEl.AddAttribute("moduleId", module.ModuleId);
				moduleEl.AddAttribute("configurationData", module.ConfigurationData);
				moduleEl.AddAttribute("moduleTypeId", module.ModuleTypeId);
				moduleEl.AddAttribute("slot", module.Slot);

				SXmlElement versionInformationEl = new SXmlElement("fdt:VersionInformation");
				versionInformationEl.AddAttribute("name", module.Name);
				moduleEl.AddElement(versionInformationEl);

				SXmlElement channelRefsEl = new SXmlElement("fdt:ChannelReferences");
				foreach (string chref in module.channelReferences)
				{
					SXmlElement idRefEl = new SXmlElement("fdt:ChannelReference");
					idRefEl.AddAttribute("idref", chref);
					channelRefsEl.AddElement(idRefEl);
				}
				moduleEl.AddElement(channelRefsEl);

				channelEl.AddElement(moduleEl);
				root.AddElement(channelEl);
			}
			return root.XML;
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

			// The VVO path needs both the matching protocol id and the UseVvoChannelInfo start
			// option.
			if (protocolId == FdtInterface.FdtConst.CatId_VVO && context.SpecificFunctionContext.StartOptions.UseVvoChannelInfo)
			{
				VvoChannelHandler.GetChannelParameter(sender, protocolId, ref xmlDocument, deviceData, versionInformation, context);
			}
			else
			{
				FieldbusInfoPB fbInfo = typeInfo.fieldbusInformation as FieldbusInfoPB;
				// The process channel is taken directly by the sender's index, which equals its
				// position in fbInfo.channels because CreateFdtChannels assigned it that way.
				PbProcessChannel procChannel = fbInfo.channels[sender.ChannelIndex];

				// Only the opening root tag is kept as text; the closing tag is appended when the
				// parts are joined.
				string req = "<FDT xmlns=\"x-schema:FDTProfibusChannelParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";

				SXmlElement fdtChannelTypeEl = new SXmlElement("FDTChannelType");
				fdtChannelTypeEl.AddElement(versionInformation);

				SXmlElement fdtChannelEl = new SXmlElement("FDTChannel");
				// Tag and protection flag come from instance variable arrays indexed by the same
				// channel index.
				InstanceVariable channelTag = (deviceData.GetVariable("ChannelTag") as InstanceVariableArray).Variables[sender.ChannelIndex];
				fdtChannelEl.AddAttribute("fdt:tag", channelTag.ValueStr);
				fdtChannelEl.AddAttribute("fdt:id", sender.ChannelId);
				InstanceVariable protectedByChannelAssignement = (deviceData.GetVariable("ProtectedByChannelAssignement") as InstanceVariableArray).Variables[sender.ChannelIndex];
				fdtChannelEl.AddAttribute("protectedByChannelAssignment", protectedByChannelAssignement.ValueStr);
				fdtChannelEl.AddAttribute("number", procChannel.Number);
				fdtChannelEl.AddAttribute("fdt:dataType", procChannel.DataType);
				fdtChannelEl.AddAttribute("fdt:signalType", procChannel.SignalType);

				// The DP address carries the channel's bit position and bit length within the
				// cyclic data.
				SXmlElement dpAddressEl = new SXmlElement("DpAddress");
				dpAddressEl.AddAttribute("bitPosition", procChannel.DpBitPosition);
				dpAddressEl.AddAttribute("bitLength", procChannel.DpBitLength);
				fdtChannelEl.AddElement(dpAddressEl);

				SXmlElement dpv1AddressEl = new SXmlElement("DpV1Address");
				dpv1AddressEl.AddAttribute("api", procChannel.Dpv1Api);
				dpv1AddressEl.AddAttribute("slotNumber", procChannel.Dpv1SlotNumber);
				dpv1AddressEl.AddAttribute("index", procChannel.Dpv1Index);

				// The DPV1 bit fields are written only for an FDT 1.2.1 frame when the channel has
				// a DPV1 bit position. The length is derived from the data type: "float" gives
				// "32", and any other type, for example "byte", gives "8".
				if (context.Fdt121Frame && procChannel.Dpv1BitPosition != null)
				{
					dpv1AddressEl.AddAttribute("bitPosition", procChannel.Dpv1BitPosition);
					dpv1AddressEl.AddAttribute("bitLength", procChannel.DataType == "float" ? "32" : "8");
				}

				fdtChannelEl.AddElement(dpv1AddressEl);

				// The status logic is copied unchanged from the process channel.
				SXmlElement statusInformationEl = new SXmlElement("StatusInformation");
				statusInformationEl.AddAttribute("logic", procChannel.StatusInformationLogic);
				fdtChannelEl.AddElement(statusInformationEl);

				//not defined: contentOffset, applicationConnectionReferences

				FdtXmlDocument xmlDocResult = new FdtXmlDocument(req + fdtChannelTypeEl.XML + fdtChannelEl.XML + "\n</FDT>");
				// The joined text is loaded into FdtXmlDocument, and the caller receives that
				// document's OuterXml.
				xmlDocument = xmlDocResult.Document.OuterXml;
			}
		}


		// This callback function is triggered when the parameters have been assigned to a fieldbus channel.
		// Here you can validate the values and set them to internal variables. Your function has to pass this returns as output
		// parameters back i.e. set the success flag to false if something has been illegal. 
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
				// The PB-specific schema check replaces the generic check that the Modbus handler
				// uses; on failure success is left unchanged.
				bCheck = XmlSchemaCheck.CheckXmlPBChannelParameterSchema(xmlDocument);
				if (bCheck == false)
					return;
				// The base class applies the settings by channel index and sets success.
				SetChannelParameter(sender.ChannelIndex, protocolId, xmlDocument, ref success);
			}
		}
	}
}
