/*
 * A versioned container for a GenericSelectionListCollection; a new instance starts with an empty
 * collection and version "0.0.0".
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for GenericSelectionLists.
	/// </summary>
	public class GenericSelectionLists
	{
		private string								version;
		[XmlArrayItem(typeof(GenericSelectionList))]
		private GenericSelectionListCollection		items;

		[XmlAttribute()]
		public string Version
		{
			get { return (version); }
			set { version = value; }
		}

		public GenericSelectionListCollection Items
		{
			get { return (items); }
			set { items = value; }
		}

		public GenericSelectionLists()
		{
			Items = new GenericSelectionListCollection();
			this.version = "0.0.0";
		}
	}

	
}
