using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    /// <summary>
    /// System tags of the child DTMs on one channel of a DTM, as the frame's
    /// IFdtTopology.GetChildNodes lists them (DTMSystemTagListSchema).
    /// </summary>
    public class FdtChildList
    {
        private string[] childList = new string[0];

        /// <param name="systemTag">system tag of the parent DTM</param>
        /// <param name="channelId">channel id; the channel path is "systemTag/channelId"</param>
        public FdtChildList(string systemTag, string channelId, DtmContext context)
        {
            Jigfdt.Fdt100.IFdtTopology topology = context.SpecificFunctionContext.FdtTopology;
            if (topology == null) return;
            FdtXmlDocument doc = new FdtXmlDocument();
            if (!doc.LoadXml(topology.GetChildNodes(systemTag, systemTag + "/" + channelId)) || !XmlSchemaCheck.CheckXmlGetChildNodesSchema(doc))
                return;
            ArrayList tags = new ArrayList();
            foreach (FdtXmlElement tag in doc.SelectSingleElement("x:FDT").SelectElements("x:DtmChildList/x:DtmSystemTagList/x:DtmSystemTag"))
                tags.Add(tag.GetAttribute("systemTag"));
            childList = (string[])tags.ToArray(typeof(string));
        }

        /// <summary>System tags of the children; empty when the channel has none.</summary>
        public string[] ChildList
        {
            get { return childList; }
        }
    }
}
