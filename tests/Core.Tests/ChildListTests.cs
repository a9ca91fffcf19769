/*
 * Builds a controller's child list from two sensor DTMs registered in a FrameStandIn frame under
 * the controller's HART channel, then parses the XML list and checks each sensor's type by bus
 * address.
 */
using System.Xml;
using FrameStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace Core.Tests
{
    public class ChildListTests
    {
        // The child list a controller (MetScanPr family) keeps of the sensors below its channel
        // (private message GetChildList): own sensors are typed by family, others count as HART.
        [Fact]
        public void ControllerListsItsSensorsWithTheirSensorType()
        {
            Frame frame = new Frame();
            ChildDtmTests.SensorDtm own = new ChildDtmTests.SensorDtm();
            // The new device-type name puts this sensor into the controller's own family.
            own.Parameters = own.Parameters.Replace("Level sensor 61", "PULS 61");
            ChildDtmTests.SensorDtm other = new ChildDtmTests.SensorDtm();
            // A different manufacturer id makes the second sensor a foreign device, and bus
            // address 4 lets the assertions find it by its own address.
            other.Parameters = other.Parameters.Replace("manufacturerId=\"98\"", "manufacturerId=\"17\"").Replace("busAddress=\"3\"", "busAddress=\"4\"");
            frame.AddChild("met/HART", "s1", own);
            frame.AddChild("met/HART", "s2", other);
            DtmContext context = new DtmContext();
            context.FdtContainer = frame;
            context.DtmSystemTag = "met";
            // FunctionNameSpace MetScanPr selects the controller behaviour that builds this list.
            context.FunctionNameSpace = "MetScanPr";

            ChildDtmList list = new ChildDtmList(context, "HART");
            // Only the offline list is filled, and the assertions query Sensors/offline.
            list.UpdateOfflineChildlist();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(list.GetXmlList());
            Assert.Equal("1", doc.SelectSingleNode("Sensors/offline/sensor[@address='3']/@sensortyp").Value);
            Assert.Equal("8", doc.SelectSingleNode("Sensors/offline/sensor[@address='4']/@sensortyp").Value);
            // valid="1" marks the list as filled.
            Assert.Equal("1", doc.DocumentElement.GetAttribute("valid"));
        }
    }
}
