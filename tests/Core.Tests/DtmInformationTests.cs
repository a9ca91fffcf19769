using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZALVAREN.EddDtmSuite;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;

namespace Core.Tests
{
    public class DtmInformationTests
    {
        // The DTM catalog for the frame (IDtmInformation.GetInformation) lists the enabled device types
        // of the registered ProgId from TypeInfo_<family>.xml; an FDT 1.2.1 frame also gets the schema
        // paths of the DTM's own bus categories.
        [Fact]
        public void CatalogListsTheEnabledTypesOfTheProgId()
        {
            VvoDeviceTypeInfos infos = (VvoDeviceTypeInfos)GenericSerialization.ReadObjectFromXml(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", "TypeInfo_test.xml"), Encoding.UTF8, typeof(VvoDeviceTypeInfos));

            FdtXmlDocument doc = new FdtXmlDocument(VvoDeviceTypeInfoFunctions.GetXmlStructure(infos, "dtm", "1.2.3", "2020-01-01", true, "zalvaren.dtm.plics"));

            Assert.True(XmlSchemaCheck.CheckXmlInformationSchema(doc));
            Assert.Equal(new[] { "160001" }, doc.Document.GetElementsByTagName("fdt:DtmDeviceType").Cast<System.Xml.XmlElement>().Select(e => e.GetAttribute("deviceTypeId")));
            Assert.Equal(new[] { FdtConst.CatId_VVO, FdtConst.CatId_Wireless },
                doc.Document.GetElementsByTagName("DtmSchemaPath").Cast<System.Xml.XmlElement>().Select(e => e.GetAttribute("fdt:busCategory")));
        }
    }
}
