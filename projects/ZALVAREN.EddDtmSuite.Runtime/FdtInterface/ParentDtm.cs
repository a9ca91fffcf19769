using System.Xml;
using Jigfdt.Fdt100;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    /// <summary>
    /// Questions about the parent DTM (the communication DTM above this one in the frame's
    /// topology), asked through IFdtTopology of the frame.
    /// </summary>
    public static class ParentDtm
    {
        /// <summary>System tag of the parent DTM; empty when the frame names none.</summary>
        public static string GetParentDtmSystemTag(DtmContext context)
        {
            IFdtTopology topology = context.SpecificFunctionContext.FdtTopology;
            if (topology == null) return "";
            XmlElement node = firstWithAttribute(topology.GetParentNodes(context.DtmSystemTag), "systemTag");
            return node == null ? "" : attribute(node, "systemTag");
        }

        /// <summary>
        /// Device type of the DTM with the given system tag, from the first DtmDeviceType of its
        /// IDtmInformation.GetInformation(). Throws when the DTM or its information is missing.
        /// </summary>
        public static void GetParentDtmDeviceTypeId(DtmContext context, string systemTag, out uint manufacturerId, out uint deviceTypeId, out string subDeviceType)
        {
            XmlElement type = deviceType(context, systemTag);
            if (type == null) throw new System.InvalidOperationException("No device type of DTM " + systemTag);
            manufacturerId = uint.Parse(attribute(type, "manufacturerId"));
            deviceTypeId = uint.Parse(attribute(type, "deviceTypeId"));
            subDeviceType = attribute(type, "subDeviceType");
        }

        /// <summary>The parent's DtmDeviceType element as XML; empty when there is no parent or no information.</summary>
        public static string GetInfoXml(DtmContext context)
        {
            try
            {
                XmlElement type = deviceType(context, GetParentDtmSystemTag(context));
                return type == null ? "" : type.OuterXml;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ParentDtm.GetInfoXml: " + e.Message);
                return "";
            }
        }

        private static XmlElement deviceType(DtmContext context, string systemTag)
        {
            IFdtTopology topology = context.SpecificFunctionContext.FdtTopology;
            if (topology == null || systemTag == "") return null;
            IDtm dtm = topology.GetDtmForSystemTag(systemTag);
            if (dtm == null) return null;
            try
            {
                IDtmInformation info = dtm as IDtmInformation;
                return info == null ? null : firstWithAttribute(info.GetInformation(), "deviceTypeId");
            }
            finally
            {
                topology.ReleaseDtmForSystemTag(systemTag);
            }
        }

        /// <summary>First element (document order) carrying the attribute, any prefix.</summary>
        private static XmlElement firstWithAttribute(string xml, string localName)
        {
            if (string.IsNullOrEmpty(xml)) return null;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlElement e in doc.GetElementsByTagName("*"))
                if (attribute(e, localName) != "") return e;
            return null;
        }

        private static string attribute(XmlElement e, string localName)
        {
            foreach (XmlAttribute a in e.Attributes)
                if (a.LocalName == localName) return a.Value;
            return "";
        }
    }
}
