/*
 * Builds an XML list of child sensors for a channel, shaped as Sensors/offline/sensor, from the
 * child DTMs that FdtChildList reports for this DTM's system tag. Each child with valid data
 * becomes a sensor element carrying its address, tag, IDs, name and serial number. Depending on
 * the function namespace it also gets a sensor type, and for HART device types it gets its own
 * nested sub-children. The root's valid attribute is 0 after construction, absent when an update
 * finds no children, and 1 after an update that processes the list. GetXmlList returns the current
 * document as a string.
 */
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class ChildDtmList
    {
        private XmlDocument childList; 
        private DtmContext context;
        private string channelId;

        public ChildDtmList(DtmContext context, string channelId)
        {
            this.context = context;
            this.channelId = channelId;
            childList = new XmlDocument();
            childList.LoadXml("<Sensors><offline/></Sensors>");
            childList.DocumentElement.SetAttribute("valid", "0");
        }
        public string GetXmlList()
        {
            return childList.InnerXml;
        }
        /// <summary>
        /// Replaces the list on each call. The old document is discarded before the children are
        /// read, so a call that finds none leaves Sensors/offline empty and without a valid
        /// attribute.
        /// </summary>
        public void UpdateOfflineChildlist()
        {
            //create childList
            childList = new XmlDocument();
            childList.LoadXml("<Sensors><offline/></Sensors>");
            //get the childlist
            FdtChildList fcl = new FdtChildList(context.DtmSystemTag, channelId, context);
            if(fcl.ChildList.Length == 0)
                return;
                        
            foreach (string cSysTag in fcl.ChildList)
            {
                FdtXmlDocument xmlData = new FdtXmlDocument();
                XmlDocument subChildList=null;
                //get the data/submethod by this childDtm
                bool isHart = false;
                // The parent's device type id decides for all children whether they are treated as
                // HART; this controls how ChildDtm is created and whether its sub-child list is
                // copied.
                switch (context.DeviceTypeId)
                {
                    case "170611":
                    case "170621":
                    case "160662":
                        isHart = true;
                        break;
                }
                ChildDtm newChildDtmSensor = new ChildDtm(cSysTag, context, isHart, false);

                // Children whose data is not valid are skipped and get no sensor element.
                if (newChildDtmSensor.DataValid == true)
                {
                    xmlData = newChildDtmSensor.ChildDtmParameter;
                    if(isHart == true)
                        subChildList = newChildDtmSensor.SubChildDtmList;
                    //append to ChildDtmList.xml
                    XmlElement sensorNode = childList.CreateElement("sensor");
                    sensorNode.SetAttribute("systemtag", cSysTag);
                    childList.SelectSingleNode("Sensors/offline").AppendChild(sensorNode);
                    sensorNode.SetAttribute("address", newChildDtmSensor.Address);
                    sensorNode.SetAttribute("tag", newChildDtmSensor.DeviceTag);
                    sensorNode.SetAttribute("manufacturerId", newChildDtmSensor.ManuId);
                    sensorNode.SetAttribute("deviceTypeId", newChildDtmSensor.BusDevId);
                    sensorNode.SetAttribute("subDeviceType", newChildDtmSensor.SubDevId);
                    sensorNode.SetAttribute("name", newChildDtmSensor.Name);
                    //MetScanPr add sensortyp
                    DtmMethodsBase dtmMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    MetScanPrMethods metScanPrMethod = dtmMethods as MetScanPrMethods;
                    if(metScanPrMethod != null)
                    {
                        int sensorTyp = FdtChildFunctions.GetSensortypeForDeviceTypeIdMet(
                            newChildDtmSensor.ManuId, newChildDtmSensor.DevId, newChildDtmSensor.Name);
                        sensorNode.SetAttribute("sensortyp", sensorTyp.ToString());
                    }
                    sensorNode.SetAttribute("snr", newChildDtmSensor.SerialNumber);
                    //append subchildlist
                    if(subChildList != null)
                    {
                        // Each node under the child's own Sensors/offline is copied, with its
                        // subtree, below this sensor element.
                        foreach(XmlNode cNode in subChildList.SelectNodes("Sensors/offline/*"))
                            sensorNode.AppendChild(cNode.CloneNode(true));
                    }
                }                
            }
            // valid is set only after every child has been processed; an empty child list returns
            // earlier and leaves it unset.
            childList.DocumentElement.SetAttribute("valid", "1");
        }
    }
}
