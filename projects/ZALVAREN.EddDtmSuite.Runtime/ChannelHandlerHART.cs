/*
 * Exposes the channels of a HART device type as FDT channel objects and answers the frame's
 * channel-parameter requests for them. CreateFdtChannels builds one FdtChannel per entry of the
 * HART fieldbus information and passes the array position as the channel index. That index later
 * selects the channel's entries in the instance-variable arrays. ReleaseChannels undoes the event
 * subscriptions made there. Both handlers first check the DTM state, then either defer to
 * VvoChannelHandler or build or validate HART channel XML themselves.
 */
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Channel interface handler for the HART model
    /// </summary>
    public class ChannelHandlerHART : ChannelHandler
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="typeInfo">device type info</param>
        /// <param name="context">DTM context</param>
        /// <param name="devData">Device data</param>
        /// <param name="dictionary">language dictionary</param>
        public
        ChannelHandlerHART(VvoDeviceTypeInfo typeInfo, 
                           DtmContext context, 
                           InstanceVariables devData,
                           TextProvider dictionary) :
            base(typeInfo, context, devData, dictionary)
        {
        }

        /// <summary>
        /// create FDT channels
        /// (add to collection)
        /// </summary>
        /// <param name="channels"></param>
        /// <param name="boCallback"></param>
        public override
        void CreateFdtChannels(ChannelCollection channels, VVO.EddDtmSuite.Runtime.IDtmBo boCallback)
        {
            // Relies on the fieldbus information being a FieldbusInfoHART.
            // AddChannelRefXmlTemplate uses the same cast and loop bounds, so both methods
            // describe the same channels in the same order.
            FieldbusInfoHART fh = typeInfo.fieldbusInformation as FieldbusInfoHART;

            for (int i = 0; i < fh.channels.Length; i++) {
                // The loop counter i becomes the channel index. OnGetChannelParameter and
                // OnSetChannelParameter use it to pick this channel's entries from the
                // instance-variable arrays, so channel order must match those arrays.
                FdtChannel f = new FdtChannel(fh.channels[i].ChannelReference, context.DtmSystemTag, i, boCallback);
                f.OnGetChannelParameters += new FdtChannel.GetChannelParametersEventsDelegate(OnGetChannelParameter);
                f.OnSetChannelParameters += new FdtChannel.SetChannelParametersEventsDelegate(OnSetChannelParameter);
                channels.Add(f);
            }
        }

        /// <summary>
        /// add channel references to prepared
        /// xml subnode
        /// </summary>
        /// <param name="el"></param>
        public override
        void AddChannelRefXmlTemplate(SXmlElement el)
        {
            FieldbusInfoHART fh = typeInfo.fieldbusInformation as FieldbusInfoHART;

            // Emits one idref element per channel, in the order CreateFdtChannels creates them;
            // for example, two channels give two ChannelReference elements.
            for (int i = 0; i < fh.channels.Length; i++)
                el.AddElement("<fdt:ChannelReference idref=\"" + fh.channels[i].ChannelReference + "\"/>");
        }

        /// <summary>
        /// create xml description of the internal topology
        /// </summary>
        /// <returns></returns>
        public override
        string GetInternalTopologyXmlTemplate()
        {
            // No internal topology is described for HART channels, so an empty template is
            // returned.
            return "";
        }

        /// <summary>
        /// release FDT channels (list)
        /// whenn optimized release enabled
        /// </summary>
        /// <param name="channels"></param>
        public override
        void ReleaseChannels(ChannelCollection channels)
        {
            // Without optimized release, the channels stay subscribed and are not released here.
            if (context.SpecificFunctionContext.StartOptions.OptimizedRelease) {
                foreach (FdtChannel f in channels) {
                    // Removing with a freshly created delegate works because delegate equality
                    // compares target and method, which matches the instances added in
                    // CreateFdtChannels.
                    f.OnGetChannelParameters -= new FdtChannel.GetChannelParametersEventsDelegate(OnGetChannelParameter);
                    f.OnSetChannelParameters -= new FdtChannel.SetChannelParametersEventsDelegate(OnSetChannelParameter);
                    f.Release();
                }
            }
        }

        /// <summary>
        /// return parameters of a specific
        /// channel for the process data model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="protocolId"></param>
        /// <param name="xmlDocument">xml schema validated string using FDTChannelParameterSchema.xml</param>
        public
        void OnGetChannelParameter(FdtChannel sender, string protocolId, ref string xmlDocument)
        {
            bool bRes;
            string te;

            // If the call is not allowed in the current DTM state, xmlDocument is returned
            // unchanged.
            bRes = FdtMethodCallCheck.CheckFdtState((int)eIFdtChannel.GetChannelParameters, context.DtmState);
            if (!bRes)
                return;

            // Vendor protocol requests go to VvoChannelHandler only when the start options enable
            // it. Every other case, including the vendor id with the option off, gets the HART
            // schema document built below.
            if (protocolId == FdtConst.CatId_VVO && context.SpecificFunctionContext.StartOptions.UseVvoChannelInfo)
                VvoChannelHandler.GetChannelParameter(sender, protocolId, ref xmlDocument, deviceData, versionInformation, context);
            else {
                te = "<FDT xmlns=\"x-schema:FDTHARTChannelParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";

                // fdt version element
                SXmlElement vi = new SXmlElement("FDTChannelType");
                vi.AddElement(versionInformation);

                // process data
                SXmlElement cp = new SXmlElement("FDTChannel");
                // Assumes ChannelTag is an array variable with at least ChannelIndex + 1 elements;
                // channel 0 reads element 0. ProtectedByChannelAssignement below is indexed the
                // same way.
                InstanceVariable v = (deviceData.GetVariable("ChannelTag") as InstanceVariableArray).Variables[sender.ChannelIndex];
                cp.AddAttribute("fdt:tag", v.ValueStr);

                cp.AddAttribute("fdt:id", sender.ChannelId);

                v = (deviceData.GetVariable("ProtectedByChannelAssignement") as InstanceVariableArray).Variables[sender.ChannelIndex];
                cp.AddAttribute("protectedByChannelAssignment", v.ValueStr);

                // Every HART channel is described as a 4-byte float input whose value is read by
                // command 1 and referenced through the PV idref.
                cp.AddAttribute("fdt:dataType", "float");
                cp.AddAttribute("byteLength", "4");
                cp.AddAttribute("fdt:signalType", "input");

                // create read command info
                SXmlElement xc = new SXmlElement("ReadCommand");
                xc.AddAttribute("commandNumber", "1");
                SXmlElement xr = new SXmlElement("Reply");
                // The CommandParameters child is added only for an FDT 1.2.1 frame. Other frames
                // get a Reply that holds just the ChannelReference.
                if (context.Fdt121Frame) {
                    // FDT 1.2.1 frame only
                    SXmlElement xp = new SXmlElement("CommandParameters");
                    xp.AddAttribute("byteLength", "1");
                    xr.AddElement(xp);
                }
                SXmlElement xrf = new SXmlElement("fdt:ChannelReference");
                xrf.AddAttribute("idref", "PV");
                xr.AddElement(xrf);
                xc.AddElement(xr);
                cp.AddElement(xc);

                // The concatenated header, version element and channel element are loaded into an
                // FdtXmlDocument, and its OuterXml is what the caller receives.
                FdtXmlDocument d = new FdtXmlDocument(te + vi.XML + cp.XML + "\n</FDT>");

                xmlDocument = d.Document.OuterXml;
            }
        }

        /// <summary>
        /// sets parameters of a specific channel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="protocolId"></param>
        /// <param name="xmlDocument">xml schema validated string using FDTChannelParameterSchema.xml</param>
        /// <param name="success">return value</param>
        public
        void OnSetChannelParameter(FdtChannel sender, string protocolId, string xmlDocument, ref bool success)
        {
            bool bRes;

            // On a disallowed DTM state the method returns without touching success, so the
            // caller's initial value stands.
            bRes = FdtMethodCallCheck.CheckFdtState((int)eIFdtChannel.SetChannelParameters, context.DtmState);
            if (!bRes)
                return;

            // Routes the same way as OnGetChannelParameter: the vendor protocol with the option on
            // goes to VvoChannelHandler, and anything else is checked against the HART schema.
            if (protocolId == FdtConst.CatId_VVO && context.SpecificFunctionContext.StartOptions.UseVvoChannelInfo)
                VvoChannelHandler.SetChannelParameter(sender, protocolId, xmlDocument, ref success, deviceData, versionInformation, context, s, this);

            else {
                // read process data
                bRes = XmlSchemaCheck.CheckXmlHARTChannelParameterSchema(xmlDocument);
                // A document that fails the HART channel parameter schema also leaves success
                // untouched. Only a valid one reaches the inherited SetChannelParameter with this
                // channel's index.
                if (!bRes)
                    return;
                else
                    SetChannelParameter(sender.ChannelIndex, protocolId, xmlDocument, ref success);
            }
        }

    }
}
