using System.Xml;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    /// <summary>
    /// A child DTM below one of this DTM's channels, read through the frame's IFdtTopology and the
    /// child's IDtmParameter (DTMParameterSchema): address, tag, type ids, name and serial number.
    /// Address changes are written back with ChangeAddress + SetParameters.
    /// </summary>
    public class ChildDtm
    {
        private DtmContext context;
        private string systemTag;
        private bool dataValid = false;
        private FdtXmlDocument parameters = new FdtXmlDocument();
        private XmlDocument subChildList = null;

        /// <param name="isHart">HART children may carry children of their own; their list is read into SubChildDtmList</param>
        /// <param name="isSubChild">the child is itself below a child; its own children are not read</param>
        public ChildDtm(string systemTag, DtmContext context, bool isHart, bool isSubChild)
        {
            this.context = context;
            this.systemTag = systemTag;
            string xml = callChild(delegate (IDtmParameter dtm) { return dtm.GetParameters(""); });
            if (xml == null || !parameters.LoadXml(xml) || parameters.Document.DocumentElement == null)
                return;
            dataValid = true;
            if (isHart && !isSubChild)
                readSubChildren();
        }

        public bool DataValid { get { return dataValid; } }
        public string SystemTag { get { return systemTag; } }
        /// <summary>The child's parameter document (DTMParameterSchema).</summary>
        public FdtXmlDocument ChildDtmParameter { get { return parameters; } }
        /// <summary>Children of a HART child as "Sensors/offline/sensor" list; null when there are none.</summary>
        public XmlDocument SubChildDtmList { get { return subChildList; } }

        /// <summary>The child's bus address; a HART child reports it as slaveAddress.</summary>
        public string Address { get { string address = attribute("busAddress"); return address != "" ? address : attribute("slaveAddress"); } }
        public string DeviceTag { get { return attribute("tag"); } }
        public string ManuId { get { return attribute("manufacturerId"); } }
        public string BusDevId { get { return attribute("deviceTypeId"); } }
        public string SubDevId { get { return attribute("subDeviceType"); } }
        /// <summary>Device type id of the child as a number (0 when not numeric).</summary>
        public int DevId { get { return DtmUtil.ToInt(BusDevId); } }
        public string Name
        {
            get
            {
                XmlElement version = first(parameters.Document, "VersionInformation", "name");
                return version == null ? "" : localAttribute(version, "name");
            }
        }
        public string SerialNumber
        {
            get
            {
                foreach (XmlElement variable in all("DtmVariable"))
                    if (localAttribute(variable, "name") == "SerialNumber")
                    {
                        XmlElement value = first(variable, "Value", null);
                        return value == null ? variable.InnerText : (localAttribute(value, "value") != "" ? localAttribute(value, "value") : value.InnerText);
                    }
                return "";
            }
        }

        /// <summary>Puts the new bus address into the parameter document; SetParameters sends it to the child.</summary>
        public bool ChangeAddress(string newAddress, out string message)
        {
            XmlElement element = first(parameters.Document, null, "busAddress");
            if (element == null)
            {
                message = "No bus address in the parameters of " + systemTag;
                return false;
            }
            foreach (XmlAttribute a in element.Attributes)
                if (a.LocalName == "busAddress")
                    a.Value = newAddress;
            message = newAddress;
            return true;
        }

        /// <summary>Writes the parameter document to the child DTM while its data set is locked.</summary>
        public bool SetParameters(out string message)
        {
            message = "";
            IFdtContainer container = context.SpecificFunctionContext.FdtContainer;
            if (container == null || !container.LockDataSet(systemTag))
            {
                message = "Data set of " + systemTag + " is locked";
                return false;
            }
            try
            {
                string xml = parameters.Document.OuterXml;
                string result = callChild(delegate (IDtmParameter dtm) { return dtm.SetParameters("", xml) ? "1" : "0"; });
                if (result != "1")
                    message = "SetParameters of " + systemTag + " failed";
                return result == "1";
            }
            finally
            {
                container.UnlockDataSet(systemTag);
            }
        }

        private delegate string ChildCall(IDtmParameter dtm);

        /// <summary>Calls the child through the frame; null when the frame or the child cannot be reached.</summary>
        private string callChild(ChildCall call)
        {
            IFdtTopology topology = context.SpecificFunctionContext.FdtTopology;
            if (topology == null) return null;
            IDtm dtm;
            try { dtm = topology.GetDtmForSystemTag(systemTag); }
            catch { return null; }
            try
            {
                IDtmParameter parameterAccess = dtm as IDtmParameter;
                return parameterAccess == null ? null : call(parameterAccess);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine("ChildDtm " + systemTag + ": " + e.Message);
                return null;
            }
            finally
            {
                topology.ReleaseDtmForSystemTag(systemTag);
            }
        }

        private void readSubChildren()
        {
            XmlDocument list = new XmlDocument();
            list.LoadXml("<Sensors><offline/></Sensors>");
            foreach (XmlElement channel in all("ChannelReference"))
            {
                string channelId = localAttribute(channel, "idref");
                if (channelId == "") continue;
                foreach (string tag in new FdtChildList(systemTag, channelId, context).ChildList)
                {
                    ChildDtm sub = new ChildDtm(tag, context, false, true);
                    if (!sub.DataValid) continue;
                    XmlElement sensor = list.CreateElement("sensor");
                    list.SelectSingleNode("Sensors/offline").AppendChild(sensor);
                    sensor.SetAttribute("systemtag", tag);
                    sensor.SetAttribute("address", sub.Address);
                    sensor.SetAttribute("tag", sub.DeviceTag);
                    sensor.SetAttribute("manufacturerId", sub.ManuId);
                    sensor.SetAttribute("deviceTypeId", sub.BusDevId);
                    sensor.SetAttribute("subDeviceType", sub.SubDevId);
                    sensor.SetAttribute("name", sub.Name);
                    sensor.SetAttribute("snr", sub.SerialNumber);
                }
            }
            if (list.SelectSingleNode("Sensors/offline").HasChildNodes)
                subChildList = list;
        }

        /// <summary>Value of the first attribute with this local name anywhere in the parameters (any prefix).</summary>
        private string attribute(string localName)
        {
            if (!dataValid) return "";
            XmlElement element = first(parameters.Document, null, localName);
            return element == null ? "" : localAttribute(element, localName);
        }

        private System.Collections.Generic.List<XmlElement> all(string localName)
        {
            System.Collections.Generic.List<XmlElement> found = new System.Collections.Generic.List<XmlElement>();
            if (dataValid)
                foreach (XmlElement e in parameters.Document.GetElementsByTagName("*"))
                    if (e.LocalName == localName) found.Add(e);
            return found;
        }

        /// <summary>First element (document order) with the local name (null = any) that carries the attribute (null = any).</summary>
        private static XmlElement first(XmlNode root, string localName, string attributeName)
        {
            XmlNodeList nodes = root is XmlDocument ? ((XmlDocument)root).GetElementsByTagName("*") : ((XmlElement)root).GetElementsByTagName("*");
            foreach (XmlElement e in nodes)
                if ((localName == null || e.LocalName == localName) && (attributeName == null || localAttribute(e, attributeName) != ""))
                    return e;
            return null;
        }

        private static string localAttribute(XmlElement e, string localName)
        {
            foreach (XmlAttribute a in e.Attributes)
                if (a.LocalName == localName) return a.Value;
            return "";
        }
    }
}
