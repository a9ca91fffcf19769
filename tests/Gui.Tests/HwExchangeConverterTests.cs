using System;
using System.Collections;
using System.Xml;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;

public class HwExchangeConverterTests
{
    // A P2 data set with the device name (E9) is copied into the matching P3 parameter (index 2, subIndex 1);
    // an id holding the key at position 0 is no match (FindP2Parameter needs a prefix).
    [Fact]
    public void ConvertParameters_CopiesDirectP2ValueIntoP3()
    {
        XmlDocument p2 = new XmlDocument();
        p2.LoadXml("<Device xmlns='urn:p2'><Parameter id='E9.I()x' value='wrong'/><Parameter id='P.E9.I()' value='TANK1'/></Device>");
        XmlNamespaceManager ns = new XmlNamespaceManager(p2.NameTable);
        ns.AddNamespace("x", "urn:p2");
        FdtXmlElement devP2 = new FdtXmlElement(p2.DocumentElement, ns);

        XmlDocument p3 = new XmlDocument();
        p3.LoadXml("<ServiceDTM3><Devices><Device><Parameter index='2' subIndex='1' value='' hidden='1'/></Device></Devices></ServiceDTM3>");

        Type t = typeof(FdtXmlElement).Assembly.GetType("ZALVAREN.EddDtmSuite.Runtime.HwExchangeP2P3Converter");
        Type bus = t.GetNestedType("BusTypes");
        object conv = Activator.CreateInstance(t, Enum.GetValues(bus).GetValue(0));
        string err = (string)t.GetMethod("ConvertParameters").Invoke(conv, new object[] { p3, devP2, new ArrayList() });

        XmlElement par = (XmlElement)p3.SelectSingleNode("//Parameter");
        Assert.Equal("", err);
        Assert.Equal("TANK1", par.GetAttribute("value"));
        Assert.Equal("0", par.GetAttribute("hidden"));
    }
}
