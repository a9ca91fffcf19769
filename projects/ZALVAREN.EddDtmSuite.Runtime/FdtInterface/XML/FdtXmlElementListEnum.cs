using System.Collections;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML
{
	/// <summary>
	/// Required by FdtXmlElementList. Just used for loops over XML element lists.
	/// </summary>
	public class FdtXmlElementListEnum : System.Collections.IEnumerator 
	{
		private XmlNodeList list;
		private XmlNamespaceManager nsmgr;
		/// <summary>
		/// The enumerator starts before the first element, as IEnumerator requires; MoveNext must
		/// be called before Current.
		/// </summary>
		int position = -1;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="newList"></param>
		/// <param name="newnsmgr"></param>
		public FdtXmlElementListEnum(XmlNodeList newList, XmlNamespaceManager newnsmgr)
		{
			list = newList;
			nsmgr = newnsmgr;
		}
		

		/// <summary>
		/// IEnumerator::Reset implementation.
		/// </summary>
		public void Reset()
		{
			position = -1;
		}

		
		/// <summary>
		/// IEnumerator::Current implementation.
		/// </summary>
		public object Current
		{
			get 
			{
				// Each read of Current wraps the node in a new element object. The cast throws
				// when the node is not an element.
				return new FdtXmlElement(list.Item(position), nsmgr);
			}
		}

		
		/// <summary>
		/// IEnumerator::MoveNext implementation.
		/// </summary>
		/// <returns></returns>
		public bool MoveNext()
		{
			position++;
			return position<list.Count;
		}
	}
}
