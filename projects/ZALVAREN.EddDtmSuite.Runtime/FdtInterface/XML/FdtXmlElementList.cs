using System.Collections;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML
{
	/// <summary>
	/// Wraps access to a list of XML element nodes within the XmlNodeList.
	/// </summary>
	public class FdtXmlElementList: IEnumerable
	{
		private XmlNodeList         ndlist;
		private XmlNamespaceManager nsmgr;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="newList"></param>
		/// <param name="newnsmgr"></param>
		public FdtXmlElementList(XmlNodeList newList, XmlNamespaceManager newnsmgr)
		{
			ndlist = newList;
			nsmgr = newnsmgr;
		}


		/// <summary>
		/// Gets the internal .NET XmlNodeList object.
		/// </summary>
		public XmlNodeList List
		{
			get { return ndlist; }
		}

	
		/// <summary>Returns an enumerator that can iterate through the collection</summary>
        /// <returns>A System.Collections.IEnumerator for the xml elements in the collection.</returns>
		public IEnumerator GetEnumerator() 
		{
			// Each call returns a new enumerator over the same node list, so separate loops do not
			// share a position.
			return new FdtXmlElementListEnum(ndlist, nsmgr);
		}
	}
}
