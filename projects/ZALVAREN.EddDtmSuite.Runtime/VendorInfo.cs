using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Vendor data of the DTM, read from &lt;DtmPath&gt;\xml\VendorInfo.xml (XmlSerializer, one
    /// element with attributes) and kept in the context.
    /// </summary>
    public class VendorInfo
    {
        public VendorInfo()
        {
            Id = "";
            ShortName = "";
            FullName = "";
            CollectionName = "";
            Address = "";
            Homepage = "";
            MailAddress = "";
            Copyright = "";
            Bitmap = "";
            MenuWebLinkDe = "";
            MenuWebLinkLabelId = "";
        }

        /// <summary>Vendor key of the registry paths (Software\Id\IdDTM2).</summary>
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>Short name: licence check, registry, ProgramData folder.</summary>
        [XmlAttribute]
        public string ShortName { get; set; }

        [XmlAttribute]
        public string FullName { get; set; }

        [XmlAttribute]
        public string CollectionName { get; set; }

        [XmlAttribute]
        public string Address { get; set; }

        [XmlAttribute]
        public string Homepage { get; set; }

        [XmlAttribute]
        public string MailAddress { get; set; }

        [XmlAttribute]
        public string Copyright { get; set; }

        /// <summary>Vendor logo, a file in &lt;DtmPath&gt;\bitmaps.</summary>
        [XmlAttribute]
        public string Bitmap { get; set; }

        /// <summary>Web link of the software service menu; empty hides the menu item.</summary>
        [XmlAttribute]
        public string MenuWebLinkDe { get; set; }

        /// <summary>Text id of the software service menu item.</summary>
        [XmlAttribute]
        public string MenuWebLinkLabelId { get; set; }

        [XmlAttribute]
        public bool WebDeviceDoku { get; set; }

        [XmlAttribute]
        public bool ShowServiceLogin { get; set; }

        /// <summary>Whether the hardware exchange function is offered.</summary>
        [XmlAttribute]
        public bool HardwareExchangeFunction { get; set; }
    }
}
