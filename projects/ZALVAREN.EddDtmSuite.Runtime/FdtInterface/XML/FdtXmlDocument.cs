using System;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML
{
	/// <summary>
	/// Wraps access to the XmlDocument class within the .NET environment with
	/// handling FDT specific namespaces. 
	/// </summary>
	public class FdtXmlDocument
    {
		private XmlNamespaceManager nsmgr;
		private XmlDocument         doc;
		private string              parseError;


		/// <summary>
		/// Constructor
		/// </summary>
		public FdtXmlDocument()
		{
			parseError = "";
			doc = new XmlDocument();
			// A null resolver keeps external DTDs and entities from being fetched during loading.
			doc.XmlResolver = null;
			nsmgr = new XmlNamespaceManager(doc.NameTable);
		}


		/// <summary>
		/// Initializer
		/// </summary>
		/// <param name="xml"></param>
		public FdtXmlDocument(string xml)
		{
			doc = new XmlDocument();
			doc.XmlResolver = null;
			nsmgr = new XmlNamespaceManager(doc.NameTable);
			LoadXml(xml);
		}


		/// <summary>
		/// loads some xml text into internal xml document
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		public bool LoadXml(string xml)
		{
			parseError = "";
			try
			{
				doc.LoadXml(xml);
			}
			catch(Exception e)
			{
        // On failure the previous namespace manager and document state remain in place. The caller
        // tells success apart only by the return value or ParseError.
        parseError = e.Message;

				return false;
			}
			// The namespace manager is rebuilt for each load so that prefixes from an earlier
			// document do not remain. Only declarations on the root element are registered, and
			// the default namespace is registered under "x".
			nsmgr = new XmlNamespaceManager(doc.NameTable);

			string nsTo;
			foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
				if (attr.Name == "xmlns")
					nsmgr.AddNamespace("x", attr.Value);
				else
				{
					nsTo = attr.Name.Replace("xmlns:", "");
					if (nsTo != attr.Name)
						nsmgr.AddNamespace(nsTo, attr.Value);
				}
	      
			return true;
		}

		
		/// <summary>
		/// loads a file into the internal xml document object
		/// </summary>
		/// <param name="xmlFile"></param>
		/// <returns></returns>
		public bool Load(string xmlFile)
		{
			// Unlike LoadXml, ParseError is not cleared here, so an old message can remain after a
			// successful load.
			try
			{
				doc.Load(xmlFile);
			}
			catch(Exception e)
			{
                parseError = e.Message;
				
				return false;
			}
			nsmgr = new XmlNamespaceManager(doc.NameTable);

			string nsTo;
			foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
				if (attr.Name == "xmlns")
					nsmgr.AddNamespace("x", attr.Value);
				else
				{
					nsTo = attr.Name.Replace("xmlns:", "");
					if (nsTo != attr.Name)
						nsmgr.AddNamespace(nsTo, attr.Value);
				}

			return true;
		}

		
		/// <summary>
		/// gets the namespace manager, setup with document informations.
		/// </summary>
		public XmlNamespaceManager NamespaceManager
		{
			get { return nsmgr; }
		}
		
		
		/// <summary>
		/// gets the internal .NET xml document object
		/// </summary>
		public XmlDocument Document
		{
			get { return doc; }
		}


		/// <summary>
		/// Gets the parse error.
		/// </summary>
		public string ParseError
		{
			get { return parseError; }
		}

 
		/// <summary>
		/// Selects single element from internal xml document.
		/// </summary>
		/// <param name="xPath"></param>
		/// <returns></returns>
		public FdtXmlElement SelectSingleElement(string xPath)
		{
			// Invalid XPath or an unknown prefix gives null instead of an exception.
			XmlNode nd = null;
			FdtXmlElement xele = null;
			try
			{
				nd = doc.SelectSingleNode(xPath, nsmgr);
			}
			catch{}
			if (nd != null)
				xele = new FdtXmlElement(nd, nsmgr);
			return xele;
		}


		/// <summary>
		/// Adds the default namespace of a node under a new name to the namespace manager.
		/// The other namespaces declared at the node are added with their own prefixes.
		/// </summary>
		/// <param name="nd"></param>
		/// <param name="nsmgr"></param>
		/// <param name="newDefaultNamespace"></param>
		public static void	RenameDefaultNamespace(XmlNode nd, XmlNamespaceManager nsmgr, string newDefaultNamespace)
		{
			string nsTo;
			// Only declarations on this node are registered; the manager passed in is changed in
			// place.
			foreach (XmlAttribute attr in nd.Attributes)
				if (attr.Name == "xmlns")
					nsmgr.AddNamespace(newDefaultNamespace, attr.Value);
				else
				{
					nsTo = attr.Name.Replace("xmlns:", "");
					if (nsTo != attr.Name)
						nsmgr.AddNamespace(nsTo, attr.Value);
				}
		}
	}
}
