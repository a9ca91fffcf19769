/*
 * Builds an XML element as plain text: attributes are appended to the opening tag, child XML
 * strings are appended to a body, and XML joins the two, counting each added child in Length.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public class SXmlElement
	{
		public SXmlElement(string name)
		{
			this.name=name;
			xmlHdr="<"+name;
			xmlElm="";
			this.length=0;
		}
		public void AddAttribute(string name, string content)
		{
			xmlHdr+=" "+name+"=\""+content+"\"";
		}
		public void AddElement(string xml)
		{
			xmlElm+=xml+"\n";
			this.length++;
		}
		public void AddElement(SXmlElement xml)
		{
			xmlElm+=xml.XML+"\n";
			this.length++;
		}
		public int Length
		{
			get{return(length);}
		}
		public string XML
		{
			get
			{
				// With no children, the tag closes itself, e.g. "<a x="1"/>"; otherwise each child
				// sits on its own line between the opening and closing tags.
				if (xmlElm=="") return(xmlHdr+"/>");
				else 
					return(xmlHdr+">\n"+xmlElm+"</"+name+">");
			}
		}
		private string	xmlHdr;
		private string	xmlElm;
		private string	name;
		private int length;
	}
}
