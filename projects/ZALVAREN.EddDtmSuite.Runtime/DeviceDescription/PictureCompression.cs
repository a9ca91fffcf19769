using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// Container for picture compression
    /// </summary>
    public class PictureCompression
    {
		/// <summary>
		/// Both values come from XML attributes; no range is enforced, so any int read from the
		/// file is kept as is.
		/// </summary>
		private int compression_Thumbnails;
		private int compression_PagePictures;

		/// <summary>
		/// constructor
		/// </summary>
		public PictureCompression()
		{
			// These defaults stay in effect when the XML omits the attributes, because the
			// serializer only overwrites what it finds.
			compression_Thumbnails = 60;
			compression_PagePictures = 100;
		}

		/// <summary>
		/// Compression of the thumbnails, defaults to 60
		/// </summary>
		[XmlAttribute]
		public int Compression_Thumbnails
		{
			get {return compression_Thumbnails; }
			set {compression_Thumbnails=value; }
		}

		/// <summary>
		/// Compression of the page pictures, defaults to 100
		/// </summary>
		[XmlAttribute]
		public int Compression_PagePictures
		{
			get {return compression_PagePictures; }
			set {compression_PagePictures=value; }
		}
    }
}
