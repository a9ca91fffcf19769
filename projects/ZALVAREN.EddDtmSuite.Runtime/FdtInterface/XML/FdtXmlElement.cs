using System; 
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML
{
	/// <summary>
	/// Wraps access to the XmlElement class within the .NET environment.
	/// </summary>
	public class FdtXmlElement 
	{
		private XmlElement          nd;
		private XmlNamespaceManager nsmgr;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="newNd"></param>
		/// <param name="newnsmgr"></param>
		public FdtXmlElement(XmlNode newNd, XmlNamespaceManager newnsmgr)
		{
			// This cast throws InvalidCastException for non-element nodes such as text or
			// attributes.
			nd = (XmlElement)newNd;
			nsmgr = newnsmgr;
		}


		/// <summary>
		/// Gets the internal xml element object
		/// </summary>
		public XmlElement Element
		{
			get { return nd; }
		}


		/// <summary>
		/// Selects a single element node from the xml document.
		/// </summary>
		/// <param name="xPath"></param>
		/// <returns></returns>
		public FdtXmlElement SelectSingleElement(string xPath)
		{
			try
			{
				XmlNode node = nd.SelectSingleNode(xPath, nsmgr);
				if (node != null)
					return new FdtXmlElement(node, nsmgr);
				else
					return null;
			}
			catch(Exception) 
			{
				return null;
			}
		}

		/// <summary>
		/// Selects xml element nodes for a given xPath expression.
		/// </summary>
		/// <param name="xPath"></param>
		/// <returns></returns>
		public XmlNodeList SelectNodes(string xPath)
		{
			// Unlike SelectSingleElement, an invalid XPath here throws instead of returning null.
			return nd.SelectNodes(xPath, nsmgr);
		}

		
		/// <summary>
		/// Selects xml element nodes for a given xPath expression.
		/// </summary>
		/// <param name="xPath"></param>
		/// <returns></returns>
		public FdtXmlElementList SelectElements(string xPath)
		{
			XmlNodeList nl = nd.SelectNodes(xPath, nsmgr);
			FdtXmlElementList xel = new FdtXmlElementList(nl, nsmgr);
			
			return xel;
		}


		/// <summary>
		/// Gets an attribute value for a given attribute name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetAttribute(string name)
		{
			return nd.GetAttribute(name);
		}

		
		/// <summary>
		/// Sets an attribute value.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="val"></param>
		public void	SetAttribute(string name, string val)
		{
			nd.SetAttribute(name, val);
		}

		
		/// <summary>
		/// Determines wether a given attribute name exists.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool AttributeExists(string name)
		{
			// An attribute that is present with an empty value still counts as existing, whereas
			// GetAttribute cannot tell it from a missing one.
			return (nd.Attributes.GetNamedItem(name) != null);
		}

	}
}
