/*
 * Defines the XML-serializable model of a device description's menu tree and pages: Treenode trees
 * nested through their Items, Page objects that hold PageElement entries, and the Pages and
 * Treenodes containers that carry a version string and the root collection. Every persisted value
 * is a public field or a property marked for XmlSerializer, and the constructors give most fields
 * an empty or default value. Treenode, Page and PageElement each keep an ElementProperties list,
 * which GetPropertyValue reads by name. Each also has a CompareTo that returns a field-by-field
 * equality result, not an ordering. Name lookups scan lists in order, and tree searches are
 * depth-first and return the first match.
 */
using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Help class to define a tree node for the menu
	/// </summary>
	public class Treenode
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Treenode() 
		{
			// Most text fields start as empty strings, but name and pageName are not set here and
			// stay null until they are assigned or deserialized.
			label = "";
            labelId = "";
			Items = new TreenodeCollection();
			PropertyList = new ElementProperties();
			dtmUser = "";
			fdtUser = "";
			// Both device type filters default to "*" and keep that value unless a caller or the
			// XML file sets them.
			deviceTypes = "*";
			deviceTypesForOnlinehelp = "*";
			// ArrayDef starts null, and XmlSerializer writes no ArrayDef element for a null field.
			// CompareTo counts null on one side and non-null on the other as a difference.
			ArrayDef = null;
			note = "";
			partOfEddTable = false;
		}

		/// <summary>
		/// Properties marked XmlAttribute become attributes of the node's XML element. Of the five
		/// bool flags only partOfEddTable is set in the constructor; the others keep the default
		/// false.
		/// </summary>
		[XmlAttribute]
		public string Label { get { return label; } set { label = value; } }
		[XmlAttribute]
		public string LabelId { get { return labelId; } set { labelId = value; } }

		[XmlAttribute]
		public string DtmUser { get { return dtmUser; } set { dtmUser = value; } }

		[XmlAttribute]
		public string FdtUser { get { return fdtUser; } set { fdtUser = value; } }
		[XmlAttribute]
		public string Name { get { return name; } set { name = value; } }

		[XmlAttribute]
		public bool UsedByEdd { get { return usedByEdd; } set { usedByEdd = value; } }

		[XmlAttribute]
		public bool PartOfEddTable { get { return partOfEddTable; } set { partOfEddTable = value; } }

		[XmlAttribute]
		public bool UsedByDtm { get { return usedByDtm; } set { usedByDtm = value; } }

		[XmlAttribute]
		public bool UsedOnline { get { return usedOnline; } set { usedOnline = value; } }
		[XmlAttribute]
		public bool UsedOffline { get { return usedOffline; } set { usedOffline = value; } }

		[XmlAttribute]
		public string PageName { get { return pageName; } set { pageName = value; } }

		[XmlAttribute]
		public string DeviceTypes { get { return deviceTypes; } set { deviceTypes = value; } }
		[XmlAttribute]
		public string DeviceTypesForOnlineHelp { get { return deviceTypesForOnlinehelp; } set { deviceTypesForOnlinehelp = value; } }
		[XmlAttribute]
		public string Note { get { return note; } set { note = value; } }

		
		//private members
		[XmlAttribute]
		private string name;
		/// <summary>
		/// Child nodes of this node. Because XmlArrayItemAttribute maps each item to Treenode, the
		/// XML nests one level per level of the menu tree.
		/// </summary>
		[XmlArrayItemAttribute(typeof(Treenode))]
		public TreenodeCollection Items;
		private string label;
		private string labelId;
		private string pageName;
		private string deviceTypes;
		private string deviceTypesForOnlinehelp;
		private bool usedByEdd;
		private bool partOfEddTable;
		private bool usedByDtm;
		private bool usedOnline;
		private bool usedOffline;
		private string dtmUser;
		private string fdtUser;
		private string note;
		/// <summary>
		/// Naming the three derived property types and the base type lets XmlSerializer write and
		/// read each entry with its concrete type.
		/// </summary>
		[XmlArrayItemAttribute(typeof(ElementPropertyConst))]
		[XmlArrayItemAttribute(typeof(ElementPropertyReference))]
		[XmlArrayItemAttribute(typeof(ElementPropertyMethod))]
		[XmlArrayItemAttribute(typeof(ElementProperty))]
		public ElementProperties PropertyList;
		/// <summary>
		/// Optional block array definition; it is serialized as a child element only when it is
		/// set.
		/// </summary>
		[XmlElement(typeof(BlockArrayDef))]
		public BlockArrayDef ArrayDef;
		

		/// <summary>
		/// Find an treenode entry for a given page
		/// This function searches for a subnode with the submitted page name
		/// </summary>
		/// <param name="subPage">Name of page</param> 
		/// <returns>Treenode node or null if not found</returns>
		public Treenode FindSubPage(string subPage)
		{
			// Depth-first search over descendants only; this node's own Name is never tested. For
			// children A (which has child C) and B, a search for "C" tests A, recurses into A and
			// returns C before B is looked at. Null entries in Items are skipped, and the result
			// is null when nothing matches.
			Treenode result = null;
			for(int i=0;i<Items.Count;i++)
			{
				if(Items[i] != null)
				{
					if(Items[i].Name == subPage)
					{						
						result = Items[i];
						break;
					}
					// Recursion happens only into children that have children of their own. A null
					// result from the recursion leaves result null, so the loop goes on with the
					// next sibling.
					if(Items[i].Items.Count > 0)
					{
						result = Items[i].FindSubPage(subPage);	
						if(result != null)
						{
							break;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Get the value of an property, add the dtm context is used for the calculation
		/// of the result
		/// </summary>
		/// <param name="name">Name of the property</param>
		/// <param name="context">Dtm context</param>
		/// <param name="deviceData">Device Data</param>
		/// <param name="dictionary">Dictionary</param>
		/// <param name="blockType">Current Block Type or empty string if no block available</param>
		/// <param name="blockNo">Current block number, if no block available pass 0</param>
		/// <param name="defaultReturn">Default return value</param>
		/// <returns>
		/// Value of the property
		/// </returns>
        public object GetPropertyValue(string name, ZALVAREN.EddDtmSuite.Runtime.DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables deviceData, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary, string blockType, int blockNo, object defaultReturn)
		{
			// The property is found by name. A missing property yields defaultReturn; otherwise
			// evaluation goes to the property's own GetValue with the caller's context and block
			// data and null as the last argument.
			ElementProperty prop = this.PropertyList.GetItemByName(name);
			if(prop == null) return defaultReturn;
			return prop.GetValue(context, deviceData, dictionary, blockType, blockNo, null);
		}

		/// <summary>
		/// Returns true only when every checked field matches obj, and obj must not be null. Label
		/// and the child Items are not part of the check, so nodes with different children can
		/// still compare equal.
		/// </summary>
		public bool CompareTo(Treenode obj)
		{
			if(this.name != obj.Name) return false;
			if(this.labelId != obj.LabelId) return false;
			if(this.dtmUser != obj.DtmUser) return false;
			if(this.fdtUser != obj.FdtUser) return false;
			if(this.pageName != obj.PageName) return false;
			if(this.deviceTypes != obj.DeviceTypes) return false;
			if(this.deviceTypesForOnlinehelp != obj.deviceTypesForOnlinehelp) return false;
			// The flags are compared through their "True"/"False" text, which gives the same
			// result as comparing the bools directly.
			if(usedByEdd.ToString() != obj.usedByEdd.ToString()) return false;
			if(usedByDtm.ToString() != obj.usedByDtm.ToString()) return false;
			if(usedOnline.ToString() != obj.usedOnline.ToString()) return false;
			if(usedOffline.ToString() != obj.usedOffline.ToString()) return false;
			if(partOfEddTable.ToString() != obj.partOfEddTable.ToString()) return false;
			// Null on both sides counts as equal. When both sides are set, the four string
			// attributes of the array definition must all match.
			if(this.ArrayDef == null && obj.ArrayDef != null)  return false;
			if(this.ArrayDef != null && obj.ArrayDef == null) return false;
			if(this.ArrayDef != null && obj.ArrayDef != null)
			{
				if(this.ArrayDef.BlockType != obj.ArrayDef.BlockType) return false;
				if(this.ArrayDef.MaxBlockCountRefVariable != obj.ArrayDef.MaxBlockCountRefVariable) return false;
				if(this.ArrayDef.MaxCountFunction != obj.ArrayDef.MaxCountFunction) return false;
				if(this.ArrayDef.BlockPhys != obj.ArrayDef.BlockPhys) return false;
			}
			if(this.note != obj.note) return false;
			// Properties are compared position by position, so the same properties in a different
			// order make the nodes unequal.
			if(this.PropertyList.Count != obj.PropertyList.Count) return false;
			for(int i=0;i<this.PropertyList.Count;i++)
			{
				// Each pair is first tried as two constants, then as two methods, then as two
				// references. For a constant on one side and a method on the other, each of the
				// three pair checks finds a null and the result is false. The same happens when an
				// entry is none of the three types.
				ElementPropertyConst objConst = obj.PropertyList[i] as ElementPropertyConst;
				ElementPropertyConst thisConst = this.PropertyList[i] as ElementPropertyConst;
				if(thisConst==null || objConst == null)
				{
					ElementPropertyMethod objMethod = obj.PropertyList[i] as ElementPropertyMethod;
					ElementPropertyMethod thisMethod = this.PropertyList[i] as ElementPropertyMethod;
					if(thisMethod==null || objMethod==null)
					{
						ElementPropertyReference objRef= obj.PropertyList[i] as ElementPropertyReference;
						ElementPropertyReference thisRef= this.PropertyList[i] as ElementPropertyReference;
						if(thisRef==null || objRef == null)
						{
							return false;
						}
						else
						{
							if(thisRef.Name != objRef.Name) return false;
							if(thisRef.ReturnType != objRef.ReturnType) return false;
							if(thisRef.VariableReference != objRef.VariableReference) return false;
						}
					}
					else
					{
						if(thisMethod.Name != objMethod.Name) return false;
						if(thisMethod.ReturnType != objMethod.ReturnType) return false;
						if(thisMethod.Function != objMethod.Function) return false;
					}
				}
				else
				{						
					if(thisConst.Name != objConst.Name)return false;
					if(thisConst.ReturnType != objConst.ReturnType) return false;
					if(thisConst.ConstValue != objConst.ConstValue) return false;
				}
			}
			return true;
		}
	}
	/// <summary>
	/// Class describes a page with elements.
	/// </summary>
	public class Page
	{
		/// <summary>
		/// Construtor
		/// </summary>
		public Page()
		{
			// A new page is generic, uses HelpMode.Standard and does not use global help. Its
			// element, property and used-variable collections start empty rather than null.
			this.name = "";
			PageElements= new PageElementCollection();
			header = "";
			headerInfo = "";
			pictureGenerator = "";
			pictureId = "";
		    this.headerId = "";
			this.headerInfoId = "";
			this.genericPage = true;
			this.useGlobalHelp = false;
			this.onlineHelpMode = HelpMode.Standard;
			this.note = "";
			this.PropertyList = new ElementProperties();
			this.UsedVariables = new UsedVariableCollection(); 
		}

		/// <summary>
		/// Return field by Name
		/// </summary>
		/// <param name="Name"></param>
		/// <returns></returns>
		public PageElement getFieldByName(string Name)
		{
			// Matches on the element's Label, not its ID, and returns the first match or null.
			for(int i=0;i<this.PageElements.Count;i++)
				if(this.PageElements[i].Label == Name)
					return this.PageElements[i];
			return null;
		}

		/// <summary>
		/// Return field by Id
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		public PageElement getFieldById(string Id)
		{
			// Tests only ID. PageElementCollection.GetItemByName, by contrast, also accepts a
			// match on SubID.
			for(int i=0;i<this.PageElements.Count;i++)
				if(this.PageElements[i].ID == Id)
					return this.PageElements[i];
			return null;
		}

		[XmlAttribute]
		public string Name{ get { return name;} set {name = value;} }
		[XmlAttribute]
		public string PictureId{ get { return pictureId;} set {pictureId = value;} }
		[XmlAttribute]
		public string PictureGenerator { get { return pictureGenerator;} set {pictureGenerator = value;} }
		[XmlAttribute]
		public string Header { get { return header;} set {header = value;} }
		[XmlAttribute]
		public string HeaderInfo { get{ return headerInfo;} set {headerInfo = value;} }
		[XmlAttribute]
		public bool GenericPage { get{ return genericPage;} set {genericPage = value;} }
		[XmlAttribute]
		public string HeaderId { get { return headerId; } set { headerId = value; } }
		[XmlAttribute]
		public string HeaderInfoId { get { return headerInfoId; } set { headerInfoId = value; } }
		[XmlAttribute]
		public bool UseGlobalHelp { get { return useGlobalHelp;} set {useGlobalHelp = value;} }		
		/// <summary>
		/// XmlSerializer writes the enum member name, for example "AdditionalHelp", as the
		/// attribute value.
		/// </summary>
		[XmlAttribute]
		public HelpMode OnlineHelpMode { get { return onlineHelpMode;} set {onlineHelpMode = value;} }		
		[XmlAttribute]
		public string Note { get{ return note;} set {note = value;} }

		/// <summary>
		/// Get the value of an property, add the dtm context is used for the calculation
		/// of the result
		/// </summary>
		/// <param name="name">Name of the property</param>
		/// <param name="context">Dtm context</param>
		/// <param name="deviceData">Device Data</param>
		/// <param name="dictionary">Dictionary</param>
		/// <param name="blockType">Current Block Type or empty string if no block available</param>
		/// <param name="blockNo">Current block number, if no block available pass 0</param>
		/// <param name="defaultReturn">Default return value</param>
		/// <returns>
		/// Value of the property
		/// </returns>
        public object GetPropertyValue(string name, ZALVAREN.EddDtmSuite.Runtime.DtmContext context, ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables deviceData, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary, string blockType, int blockNo, object defaultReturn)
		{
			// Same lookup and fallback as Treenode.GetPropertyValue, applied to this page's own
			// property list.
			ElementProperty prop = this.PropertyList.GetItemByName(name);
			if(prop == null) return defaultReturn;
			return prop.GetValue(context, deviceData, dictionary, blockType, blockNo, null);
		}
        /// <summary>
        /// Overload for use without device context. A constant is evaluated with null context, an
        /// empty block type and block 0. A method returns its Function text and a reference returns
        /// its VariableReference string, neither of them evaluated. A missing property or any other
        /// kind gives defaultReturn.
        /// </summary>
        public object GetPropertyValue(string name, object defaultReturn)
        {
            ElementProperty prop = this.PropertyList.GetItemByName(name);
            if (prop == null) return defaultReturn;
            if(prop is ElementPropertyConst)
                return prop.GetValue(null, null, null, "", 0, null);
            if (prop is ElementPropertyMethod)
                return (prop as ElementPropertyMethod).Function;
            if (prop is ElementPropertyReference)
                return (prop as ElementPropertyReference).VariableReference;
            return defaultReturn;
        }

		/// <summary>
		/// Equality check over name, header ids, the generic flag, help mode, note, properties,
		/// elements and used variables. Header, HeaderInfo, picture fields and UseGlobalHelp are
		/// not compared.
		/// </summary>
		public bool CompareTo(Page obj)
		{
			if(this.name != obj.Name) return false;
			if(this.headerId != obj.HeaderId) return false;
			if(this.genericPage.ToString() != obj.GenericPage.ToString()) return false;
			if(this.onlineHelpMode.ToString() != obj.onlineHelpMode.ToString()) return false;
			if(this.headerInfoId != obj.HeaderInfoId) return false;
			if(this.note != obj.note) return false;
			if(this.PropertyList.Count != obj.PropertyList.Count) return false;
			// Properties are matched by position and kind in the same way as in
			// Treenode.CompareTo.
			for(int i=0;i<this.PropertyList.Count;i++)
			{
				ElementPropertyConst objConst = obj.PropertyList[i] as ElementPropertyConst;
				ElementPropertyConst thisConst = this.PropertyList[i] as ElementPropertyConst;
				if(thisConst==null || objConst == null)
				{
					ElementPropertyMethod objMethod = obj.PropertyList[i] as ElementPropertyMethod;
					ElementPropertyMethod thisMethod = this.PropertyList[i] as ElementPropertyMethod;
					if(thisMethod==null || objMethod==null)
					{
						ElementPropertyReference objRef= obj.PropertyList[i] as ElementPropertyReference;
						ElementPropertyReference thisRef= this.PropertyList[i] as ElementPropertyReference;
						if(thisRef==null || objRef == null)
						{
							return false;
						}
						else
						{
							if(thisRef.Name != objRef.Name) return false;
							if(thisRef.ReturnType != objRef.ReturnType) return false;
							if(thisRef.VariableReference != objRef.VariableReference) return false;
						}
					}
					else
					{
						if(thisMethod.Name != objMethod.Name) return false;
						if(thisMethod.ReturnType != objMethod.ReturnType) return false;
						if(thisMethod.Function != objMethod.Function) return false;
					}
				}
				else
				{						
					if(thisConst.Name != objConst.Name)return false;
					if(thisConst.ReturnType != objConst.ReturnType) return false;
					if(thisConst.ConstValue != objConst.ConstValue) return false;
				}
			}

			// Elements must match in count and order; each pair is checked with
			// PageElement.CompareTo.
			if(this.PageElements.Count != obj.PageElements.Count) return false;
			for(int i=0;i<this.PageElements.Count;i++)
			{
				if(!this.PageElements[i].CompareTo(obj.PageElements[i])) return false;
			}
			// Used variables are compared only when both pages have a collection, so a null
			// collection on either side does not make the pages differ.
			if(!(this.UsedVariables==null)&&!(obj.UsedVariables==null))
			{
				if(!this.UsedVariables.CompareTo(obj.UsedVariables)) return false;
			}
			return true;
		}

		/// <summary>
		/// HelpMode enumeration
		/// </summary>
		public enum HelpMode
		{
			/// <summary>
			/// curent page has it's own text in the csv table
			/// </summary>
			Standard = 0,
			/// <summary>
			/// current page sohuld use the global help text, no entry in csv table needed
			/// </summary>
			GlobalHelp = 1,
			/// <summary>
			/// NoHelp should be displayed
			/// </summary>
			NoHelp = 2,
			/// <summary>
			/// Page should use the additional text of the edd/dtm csv table
			/// </summary>
			AdditionalHelp = 3
		}
        
		//private members
		private string name;
		/// <summary>
		/// Elements shown on the page, kept in display order; this order is also what CompareTo
		/// relies on.
		/// </summary>
		[XmlArrayItemAttribute(typeof(PageElement))]
		public PageElementCollection PageElements;
		private string pictureId;
		private string pictureGenerator;
		private string header;
		private string headerInfo;
		private string headerId;
		private string headerInfoId;
		private bool genericPage;
		private bool useGlobalHelp;
		private HelpMode onlineHelpMode;
		private string note;
		/// <summary>
		/// The same four property types as in Treenode, so pages and nodes can hold the same kinds
		/// of properties.
		/// </summary>
		[XmlArrayItemAttribute(typeof(ElementPropertyMethod))]
		[XmlArrayItemAttribute(typeof(ElementPropertyConst))]
		[XmlArrayItemAttribute(typeof(ElementPropertyReference))]
		[XmlArrayItemAttribute(typeof(ElementProperty))]
		public ElementProperties PropertyList;
		/// <summary>
		/// Variables listed for this page, serialized as UsedVariable items. The field may become
		/// null after deserialization, which is why CompareTo checks for null.
		/// </summary>
		[XmlArrayItemAttribute(typeof(UsedVariable))]
		public UsedVariableCollection UsedVariables;
	}

	/// <summary>
	/// Class describes a page element.
	/// </summary>
	public class PageElement
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public PageElement()
		{
			// Defaults for a new element: a TextBox that can be edited, indent 1, edit size 1,
			// zero lines, format 4, format info 3 and error type -1. All text fields are empty
			// strings.
			label = "";
			labelId = "";
			tooltipId = "";
			function = "";
			helpLink = "";
			errorType = -1;
			id = "";
			subId = "";
			this.editable=true;
			this.type = PageElement.InputFieldType.TextBox;
			this.indent = 1;
			this.editSize = 1;
			this.numLines = 0;
			this.format=4;
			this.formatInfo=3;
			this.PropertyList = new ElementProperties();
			this.sorted = false;
			this.note = "";
		}

		/// <summary>
		/// PageElementCollection's string indexer and GetItemByName match on ID or SubID, while
		/// GetItemsByName and NumberOfItemsWithSameId count ID only. Several elements may therefore
		/// share an ID.
		/// </summary>
		[XmlAttribute]
		public string ID 
		{
			get{return id;}
			set{id=value;}
		}
		[XmlAttribute]
		public string SubID 
		{
			get{return subId;}
			set{subId=value;}
		}
		[XmlAttribute]
		public int Indent 
		{
			get{return this.indent;}
			set{this.indent=value;}
		}
		[XmlAttribute]
		public int EditSize 
		{
			get{return this.editSize;}
			set{this.editSize=value;}
		}
		[XmlAttribute]
		public int Format 
		{
			get{return this.format;}
			set{this.format=value;}
		}
		[XmlAttribute]
		public int FormatInfo 
		{
			get{return this.formatInfo;}
			set{this.formatInfo=value;}
		}
		[XmlAttribute]
		public string Label 
		{
			get{return this.label;}
			set{this.label=value;}
		}
		[XmlAttribute]
		public string LabelId
		{
			get{return this.labelId;}
			set{this.labelId=value;}
		}
		[XmlAttribute]
		public string TooltipId
		{
			get{return this.tooltipId;}
			set{this.tooltipId=value;}
		}
		[XmlAttribute]
		public string Function
		{
			get{return this.function;}
			set{this.function=value;}
		}
		/// <summary>
		/// Serialized as the InputFieldType member name, such as "TextBox".
		/// </summary>
		[XmlAttribute]
		public InputFieldType Type
		{
			get{return this.type;}
			set{this.type=value;}
		}
		[XmlAttribute]
		public string HelpLink
		{
			get{return this.helpLink;}
			set{this.helpLink=value;}
		}
		[XmlAttribute]
		public bool Editable
		{
			get{return this.editable;}
			set{this.editable=value;}
		}
		[XmlAttribute]
		public int ErrorType
		{
			get{return this.errorType;}
			set{this.errorType=value;}
		}
		[XmlAttribute]
		public int NumberOfLines
		{
			get{return this.numLines;}
			set{this.numLines=value;}
		}
		[XmlAttribute]
		public bool Sorted 
		{
			get{return sorted;}
			set{sorted=value;}
		}
		[XmlAttribute]
		public string Note
		{
			get{return note;}
			set{note=value;}
		}


		//private members
		private string label;
		private string labelId;
		private string tooltipId;
		private string function;
		private InputFieldType type;
		private string helpLink;
		private bool editable;
		private string id;
		private string subId;
		private int indent;
		private int editSize;
		private int format;
		private int formatInfo;
		private int errorType;
		private int numLines;
		private bool sorted;
		private string note;
		/// <summary>
		/// Unlike Page and Treenode, this list names the base ElementProperty first. Each listed
		/// type can be written and read as an item.
		/// </summary>
		[XmlArrayItemAttribute(typeof(ElementProperty))]
		[XmlArrayItemAttribute(typeof(ElementPropertyReference))]
		[XmlArrayItemAttribute(typeof(ElementPropertyMethod))]
		[XmlArrayItemAttribute(typeof(ElementPropertyConst))]
		public ElementProperties PropertyList;

		/// <summary>
		/// Equality check over every attribute field and the property list; obj must not be null.
		/// Properties are matched by position and kind as in Treenode.CompareTo.
		/// </summary>
		public bool CompareTo(PageElement obj)
		{
			if(this.id != obj.ID) return false;
			if(this.subId != obj.subId) return false;
			if(this.indent != obj.Indent) return false;
			if(this.editSize != obj.EditSize) return false;
			if(this.format != obj.Format) return false;
			if(this.formatInfo != obj.FormatInfo) return false;
			if(this.label != obj.Label) return false;
			if(this.labelId != obj.LabelId) return false;
			if(this.function != obj.function) return false;
			if(this.type != obj.Type) return false;
			if(this.helpLink != obj.HelpLink) return false;
			if(this.editable.ToString() != obj.Editable.ToString()) return false;
			if(this.errorType != obj.errorType) return false;
			if(this.numLines != obj.numLines) return false;
			if(this.sorted != obj.sorted) return false;
			if(this.note != obj.note) return false;
			if(this.PropertyList.Count != obj.PropertyList.Count) return false;

			for(int i=0;i<this.PropertyList.Count;i++)
			{
				ElementPropertyConst objConst = obj.PropertyList[i] as ElementPropertyConst;
				ElementPropertyConst thisConst = this.PropertyList[i] as ElementPropertyConst;
				if(thisConst==null || objConst == null)
				{
					ElementPropertyMethod objMethod = obj.PropertyList[i] as ElementPropertyMethod;
					ElementPropertyMethod thisMethod = this.PropertyList[i] as ElementPropertyMethod;
					if(thisMethod==null || objMethod==null)
					{
						ElementPropertyReference objRef= obj.PropertyList[i] as ElementPropertyReference;
						ElementPropertyReference thisRef= this.PropertyList[i] as ElementPropertyReference;
						if(thisRef==null || objRef == null)
						{
							return false;
						}
						else
						{
							if(thisRef.Name != objRef.Name) return false;
							if(thisRef.ReturnType != objRef.ReturnType) return false;
							if(thisRef.VariableReference != objRef.VariableReference) return false;
						}
					}
					else
					{
						if(thisMethod.Name != objMethod.Name) return false;
						if(thisMethod.ReturnType != objMethod.ReturnType) return false;
						if(thisMethod.Function != objMethod.Function) return false;
					}
				}
				else
				{						
					if(thisConst.Name != objConst.Name)return false;
					if(thisConst.ReturnType != objConst.ReturnType) return false;
					if(thisConst.ConstValue != objConst.ConstValue) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Defines the control type of the screen
		/// </summary>
		public enum InputFieldType
		{
			/// <summary>
			/// TextBox with button
			/// </summary>
			TextBox,
			/// <summary>
			/// Simple listbox
			/// </summary>
			ListBox,
			/// <summary>
			/// Checkbox type
			/// </summary>
			CheckBox,
			/// <summary>
			/// Simple button
			/// </summary>
			Button,
			/// <summary>
			/// A label
			/// </summary>
			Label,
			/// <summary>
			/// A note (EDD less mode)
			/// </summary>
			Note,
			/// <summary>
			/// A bargraph e.g. for measured value
			/// </summary>
			Bargraph,
			/// <summary>
			/// A grouping element
			/// </summary>
			Gruppe,
			/// <summary>
			/// A measured value
			/// </summary>
			Messwertanzeige,
			/// <summary>
			/// Starts a new sub-page (documentation)
			/// </summary>
			NextPage
		}


	}

	/// <summary>
	/// Class describes a collection of pages.
	/// </summary>
	public class Pages
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Pages()
		{
			// A new container has an empty page list and version "0.0.0" until deserialization
			// replaces them.
			this.Items = new PageCollection();
			this.version = "0.0.0";
		}

		/// <summary>
		/// Version of the xml 
		/// </summary>
		[XmlAttribute]
		public string Version 
		{
			get { return version; }
			set { version = value; }
		}

		/// <summary>
		/// Return page by Name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Page getPageByName(string name)
		{
			// Returns the first page whose Name matches exactly, or null.
			return this.Items.GetItemByName(name);
		
		}
		public string[] GetPageNames()
		{
			// Names come out in collection order, one entry per page, so duplicate names repeat
			// and an empty collection gives an empty array.
			string[] ret = new string[this.Items.Count];
			for(int i=0; i < this.Items.Count; i++)
			{
				ret[i] = this.Items[i].Name;
			}
			return ret;
		}
		/// <summary>
		/// Returns a PageCollection with all pages using the additional help mode
		/// </summary>
		/// <returns></returns>
		public PageCollection GetPagesWithAdditionalHelpProperty()
		{
			// Builds a new collection that holds the same Page objects, not copies. Changes made
			// through the result therefore affect the pages held in Items.
			PageCollection ret = new PageCollection();
			for(int i=0; i<this.Items.Count; i++)
			{
				if(this.Items[i].OnlineHelpMode == Page.HelpMode.AdditionalHelp)
				{
					ret.Add(this.Items[i]);
				}
			}
			return ret;
		}
		[XmlArrayItemAttribute(typeof(Page))]
		public PageCollection Items;
		private string version;
	}
	

	/// <summary>
	/// Class describesa tree node collection, including version and the page link method.
	/// </summary>
	public class Treenodes
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Treenodes()
		{
			// PageLink starts as an empty string and the version as "0.0.0".
			version = "0.0.0";
			pageLink = string.Empty;
			Items = new TreenodeCollection();
		}

		[XmlAttribute]
		public string Version 
		{
			get { return version; }
			set { version = value; }
		}
		[XmlAttribute]
		public string PageLink
		{
			get { return pageLink; }
			set { pageLink = value;}
		}

		/// <summary>
		/// Unlike Treenode.FindSubPage, this search tests each root node itself before its
		/// descendants, in depth-first preorder. For roots R1 (child X) and R2 named X, it returns
		/// R1's child.
		/// </summary>
		public Treenode FindNode(string name)
		{
			foreach(Treenode element in this.Items)
			{							
				Treenode found = findNode(element, name);
				if(found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns tn itself when its Name matches, otherwise the first match in its subtree. The
		/// parameter tn is reused to hold each recursive result.
		/// </summary>
		private Treenode findNode(Treenode tn, string name)
		{
			if(tn.Name==name)
			{
				return tn;
			}
			foreach(Treenode item in tn.Items)
			{							
				tn = findNode(item, name);
				if(tn!=null)
				{
					return tn;
				}
			}
			return null;
		}
		
		private string version;
		/// <summary>
		/// Root nodes of the menu tree; deeper levels sit in each node's own Items.
		/// </summary>
		[XmlArrayItemAttribute(typeof(Treenode))]
		public TreenodeCollection Items;
		private string pageLink;
	}
}
