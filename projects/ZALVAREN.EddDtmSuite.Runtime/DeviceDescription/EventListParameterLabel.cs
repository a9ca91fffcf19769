/*
 * One event-list label that carries both VVO2 addressing (string index and dot-separated
 * subindices) and VVO3 addressing (integer index and subindex), plus label texts, selection lists,
 * bus type and note, all as XML attributes. EventListLabels and its collection compare these
 * fields exactly.
 */
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for EventListParameterLabel.
	/// </summary>
	public class EventListParameterLabel
	{
		private string  vvo2Index;
		private string  vvo2SubIndices;
		private int		vvo3Index;
		private int		vvo3SubIndex;
		private string	context;
		private string	labelId;
		private string 	label;
		private string 	labelReplaceText;
		private string 	selectionList;
		private string 	selectionListVVO3;
		private string	busType;
		private string	note;

		public EventListParameterLabel()
		{
			// Every string starts empty rather than null, so the exact comparisons and the Split
			// on subindices in EventListLabels still work for labels whose XML omits an attribute.
			vvo2Index = string.Empty;
			vvo2SubIndices = string.Empty;
			vvo3Index = 0;
			vvo3SubIndex = 0;
			context = "";
			labelId = "";
			label = "";
			selectionList = "";
			selectionListVVO3 = "";
			labelReplaceText = "";
			busType = "";
			note = "";
		}

		[XmlAttribute]
		public string Vvo2Index
		{
			get { return vvo2Index; }
			set { vvo2Index = value; }
		}

		[XmlAttribute]
		public string Vvo2SubIndices
		{
			get { return vvo2SubIndices; }
			set { vvo2SubIndices = value; }
		}

		[XmlAttribute]
		public int Vvo3Index
		{
			get { return vvo3Index; }
			set { vvo3Index = value; }
		}

		[XmlAttribute]
		public int Vvo3SubIndex
		{
			get { return vvo3SubIndex; }
			set { vvo3SubIndex = value; }
		}

		[XmlAttribute]
		public string Context
		{
			get { return context; }
			set { context = value; }
		}

		[XmlAttribute]
		public string LabelId
		{
			get { return labelId; }
			set { labelId = value; }
		}

		[XmlAttribute]
		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		[XmlAttribute]
		public string LabelReplaceText
		{
			get { return labelReplaceText; }
			set { labelReplaceText = value; }
		}

		[XmlAttribute]
		public string SelectionList
		{
			get { return selectionList; }
			set { selectionList = value; }
		}

		[XmlAttribute]
		public string SelectionListVVO3
		{
			get { return selectionListVVO3; }
			set { selectionListVVO3 = value; }
		}

		[XmlAttribute]
		public string Note
		{
			get { return note; }
			set { note = value; }
		}

		[XmlAttribute]
		public string BusType
		{
			get { return busType; }
			set { busType = value; }
		}

		[XmlIgnore]
		public string Name
		{
			// Builds the key used by the collection's name lookup from the VVO3 index, subindex
			// and bus type: 5, 2 and "PB" give "5.2.PB". Because it is derived, XmlIgnore keeps it
			// out of the XML.
			get { return (Vvo3Index.ToString() + "." + Vvo3SubIndex.ToString() + "." + busType); }
		}
	}
}
