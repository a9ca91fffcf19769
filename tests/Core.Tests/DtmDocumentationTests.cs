using System.Xml;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;

namespace Core.Tests
{
    // Documentation of the started DTM (IDtmDocumentation), driven by the frame stand-in.
    public class DtmDocumentationTests
    {
        private readonly Frame frame = new Frame();

        private IDtm Start()
        {
            return frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10061", "10061", "planningEngineer", 1033);
        }

        // The Identification page group (Pages_10061.xml) of the documentation for a function id.
        private static string Identification(IDtm dtm, int functionId)
        {
            // Matches element and attribute by local name so the query works whatever namespace
            // prefixes the documentation uses; SelectSingleNode returning null would fail the test
            // on OuterXml.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(((IDtmDocumentation)dtm).GetDocumentation(Frame.FunctionCallXml(functionId)));
            return doc.SelectSingleNode("//*[local-name()='DocumentVariables'][@*[local-name()='name']='Identification']").OuterXml;
        }

        [Fact]
        public void OfflineDocumentationListsTheDataSetAsThePagesGroupIt()
        {
            IDtmParameter dtm = (IDtmParameter)Start();
            // Changes the tag from its default through SetParameters, so the documentation shows a
            // value set by the test.
            Assert.True(dtm.SetParameters("", dtm.GetParameters("").Replace("fdt:tag=\"Sensor\"", "fdt:tag=\"LT-7\"")));

            string identification = Identification((IDtm)dtm, 1);

            // Display values end with a space, so the expected text includes it.
            Assert.Contains("fdt:name=\"Tag\" fdt:display=\"LT-7 \"", identification);
            Assert.Contains("fdt:name=\"Name\" fdt:display=\"Level sensor 61 \"", identification);
        }

        [Fact]
        public void OnlineDocumentationHasItsOwnTitleAndTheOnlineViewOfTheDeviceType()
        {
            IDtm dtm = Start();
            XmlDocument online = new XmlDocument(), offline = new XmlDocument();
            online.LoadXml(((IDtmDocumentation)dtm).GetDocumentation(Frame.FunctionCallXml(12)));
            offline.LoadXml(((IDtmDocumentation)dtm).GetDocumentation(Frame.FunctionCallXml(1)));

            // The online document is told apart from the offline one by the title attribute of its
            // root element.
            Assert.NotEqual(offline.DocumentElement.GetAttribute("title"), online.DocumentElement.GetAttribute("title"));
            Assert.Contains("fdt:display=\"Level sensor 61 \"", Identification(dtm, 12));   // onlineData merged from devData at InitNew
        }
    }
}
