/*
 * Models serializable selection lists (enumerations) used by the UI. SelectionLists wraps a
 * collection of SelectionList, and each list holds SelctionListItem entries whose Name stores the
 * numeric value as a decimal string. A plain list resolves a label by exact value lookup. A bit
 * enumeration joins the labels of every item whose mask shares a bit with the requested value.
 * When a TextProvider is given, an item with a LabelId is translated through it; otherwise its
 * stored Label is used. Visibility is worked out once when an item is added with a BoolFunction
 * and is not serialized. FilterVisibleItems builds a new list from the visible items.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using Microsoft.Win32;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public class SelectionLists
	{
		private string    version;
		[XmlArrayItemAttribute(typeof(SelectionList))]		
		public SelectionListCollection Items;
		public SelectionLists()
		{
			Items = new  SelectionListCollection();
			version = "0.0.0";
		}
		[XmlAttributeAttribute()]
		public string Version
		{
			get { return version; }
			set { version = value; }
		}
	}

	public class SelectionList
	{
		private string name;
		private string description;
		private bool bitEnum;
    private bool isUnitList;
    /// <summary>
    /// Size is kept as a string and not set by the constructor, so it stays null until assigned.
    /// </summary>
    private string size;

		[XmlArrayItemAttribute(typeof(SelctionListItem))]		
		public SelectionListItemCollection Items;
		public SelectionList()
		{
			name = "";
			description = "";
			Items = new SelectionListItemCollection();
			bitEnum = false;
      isUnitList = false;

		}

		[XmlAttributeAttribute()]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[XmlAttributeAttribute()]
		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		[XmlAttributeAttribute()]
		public bool BitEnum
		{
			get { return bitEnum; }
			set { bitEnum = value; }
		}

    [XmlAttributeAttribute()]
    public bool IsUnitList
    {
      get { return isUnitList; }
      set { isUnitList = value; }
    }

    [XmlAttributeAttribute()]
    public string Size
    {
      get { return size; }
      set { size = value; }
    }
    /// <summary>
    /// liefert alle dazugehörigen Labelbezeichnungen zu einen Status
    /// </summary>
    /// <param name="iId">gewählter Status</param>
    /// <returns>Labelbezeichnungen</returns>
		public string GetBitEnumLabelsById(int iId)
		{
			// Every item whose NumValue shares at least one bit with iId adds its Label, joined by
			// "; " in list order. Example: items 1 "A", 2 "B", 4 "C" with iId 5 (binary 101) give
			// "A; C". An item with value 0 is never picked, and iId 0 gives "". A list that is not
			// a bit enumeration always returns "". A non-numeric Name makes NumValue throw
			// FormatException.
			string retStr = "";
			if(bitEnum)
			{
				for(int i = 0; i < Items.Count; i++)
				{
					if((Items[i].NumValue & iId) != 0)
					{
						if(retStr != "")
							retStr += "; ";
                        retStr += Items[i].Label;							
					}
				}
			}
			return(retStr);
		}

    /// <summary>
    /// liefert alle dazugehörigen übersetzen Labelbezeichnungen zu einen Status
    /// </summary>
    /// <param name="iId">gewählter Status</param>
    /// <param name="texte">Listencontainer für die übersetzen Texte</param>
    /// <returns>Labelbezeichnungen</returns>
    public string GetBitEnumLabelsById(int iId, TextProvider texte)
    {
      // Same bit selection as the overload without texts. An item with a non-empty LabelId is
      // translated through texte, which must then be non-null; otherwise the raw Label is used.
      string retStr = "";
      if (bitEnum)
      {
        for (int i = 0; i < Items.Count; i++)
        {
          if ((Items[i].NumValue & iId) != 0)
          {
            if (retStr != "")
              retStr += "; ";
            if (Items[i].LabelId != "")
              retStr += texte.Text(Items[i].LabelId);
            else
              retStr += Items[i].Label;
          }
        }
      }
      return (retStr);
    }

    public string GetLabelById(int iId, TextProvider texte)
		{
			string ret = "";
			// A bit enumeration uses the translating overload only when texte is given.
			if(this.BitEnum) 
			{
        if(texte != null)
          ret = GetBitEnumLabelsById(iId, texte); 
        else
				  ret = GetBitEnumLabelsById(iId);
			}
			else
			{
				// Items are keyed by the decimal string of the value, so iId 7 looks up Name "7";
				// an item stored as "07" would not match. The result is "" if nothing is found. A
				// translation is used only when both a LabelId and texte are present; otherwise
				// the Label is used.
				SelctionListItem item = Items.GetItemByName(iId.ToString());
				if(item != null)
        {
          if (item.LabelId != "" && texte != null)
            ret = texte.Text(item.LabelId);
          else if (item.Label != "")
					  ret = item.Label;
        }
			}
			return(ret);
		}

    /// <summary>
    /// filtert die selecteteIndex-Liste nach den im GUI sichtbaren Status
    /// </summary>
    /// <param name="generateMaxList">optionale Parameter, alle Status (sichbar und unsichtbar) sollen mit übergeben werden</param> 
    /// <returns>persönliche Selectliste nach Sicht und nach optionales Parameter</returns>
    public SelectionList FilterVisibleItems(bool generateMaxList)
    {
      // The new list shares the same item instances; they are not copies. Name and Description are
      // not carried over, so the result keeps the empty defaults. Hidden items are included only
      // when generateMaxList is true.
      SelectionList sList = new SelectionList();
      sList.Size = this.size;
      sList.BitEnum = this.bitEnum;
      foreach (SelctionListItem item in this.Items)
      {
        if (item.Visible || generateMaxList) sList.Items.Add(item);
      }
      return (sList);
    }

    #region Comparing
    /// <summary>
    /// Items are compared pairwise by position, so the same items in a different order make the
    /// lists unequal. A pair is skipped when either side is null. The item counts must match first.
    /// </summary>
    public bool CompareTo(SelectionList obj)
    {
      if (name != obj.Name) return false; 
      if (description != obj.Description) return false;
      if (bitEnum.ToString() != obj.BitEnum.ToString()) return false;
      if (isUnitList.ToString() != obj.IsUnitList.ToString()) return false;
      if (size != obj.Size) return false;
      if (Items.Count != obj.Items.Count) return false;

      for (int i = 0; i < Items.Count; i++)
        if (Items[i] != null && obj.Items[i] != null && !Items[i].CompareTo(obj.Items[i]))  return false;

      return true;
    }
    #endregion
  }

	public class SelctionListItem
	{
		#region definition
		private string name;
		private string label;
    private string labelId;
    private string pictureId;
    private int groupId;
    private CountryUnit countryUnit;
    private bool enabled;
    private bool visible;
    private string visibleFunction;
		
    #endregion
    /// <summary>
    /// Every constructor sets the same defaults: visible and enabled true, groupId 0, no
    /// CountryUnit, and empty picture, label-id and visible-function strings. They differ only in
    /// which of name, label, pictureId, labelId, groupId and enabled come from the arguments. The
    /// int overloads store the value as a decimal string.
    /// </summary>
    public SelctionListItem()
		{
			name = "";
			label = "";
      pictureId = "";
      labelId = "";
      groupId = 0;
      visible = true;
      countryUnit = null;
      enabled = true;
      this.visibleFunction = ""; 
		}

		public SelctionListItem(string name, string label)
		{
			this.name = name;
			this.label = label;
      pictureId = "";
      labelId = "";
      groupId = 0;
      visible = true;
      countryUnit = null;
      enabled = true;
      this.visibleFunction = ""; 
		}
		public SelctionListItem(string name, string label, bool enabled)
		{
			this.name = name;
			this.label = label;
      pictureId = "";
      labelId = "";
      groupId = 0;
      visible = true;
      this.enabled = enabled;
      countryUnit = null;
      this.visibleFunction = ""; 
		}

    public SelctionListItem(int name, string label)
    {
      this.name = name.ToString();
      this.label = label;
      pictureId = "";
      labelId = "";
      groupId = 0;
      visible = true;
      countryUnit = null;
      enabled = true;
      this.visibleFunction = ""; 
    }

    public SelctionListItem(int name, string label, bool enabled)
    {
      this.name = name.ToString();
      this.label = label;
      pictureId = "";
      labelId = "";
      groupId = 0;
      visible = true;
      countryUnit = null;
      this.enabled = enabled;
      this.visibleFunction = ""; 
    }

    public SelctionListItem(string name, string label, string pictureId)
		{
			this.name = name;
			this.label = label;
      this.pictureId = pictureId;
      labelId = "";
      groupId = 0;
      visible = true;
      countryUnit = null;
      enabled = true;
      this.visibleFunction = ""; 
		}
    /// <summary>
    /// Konstruktor der bei mehrsprachigen Auswahllisten verwendet wird z.B.: Plus/Minus wird in die jeweilige Sprache umgesetzt 
    /// </summary>
    /// <param name="name">Wert des Listenelements</param>
    /// <param name="labelId">Bezeichnung als Identifikator</param>
    /// <param name="dictionary">Textquelle für die Übersetzung der Bezeichnung</param>
    public SelctionListItem(string name, string labelId, TextProvider dictionary)
    {
      this.name = name;
      // The label is translated once, here. LabelId is kept so that GetLabelById and
      // GetBitEnumLabelsById can translate again with whatever TextProvider they are given.
      this.label = dictionary.Text(labelId);
      this.labelId = labelId;
      pictureId = "";
      groupId = 0;
      visible = true;
      countryUnit = null;
      enabled = true;
      this.visibleFunction = ""; 
    }
    /// <summary>
    /// Konstruktor der bei Bitenumerationen verwendet wird, wenn die Soft-Komponente Bitenumeratoren erlaubt
    /// und die Bit Informationen gruppiert werden müssen
    /// </summary>
    /// <param name="name">Wert des Listenelements</param> 
    /// <param name="label">Bezeichnung des Listenelements</param>
    /// <param name="groupId">Gruppierung des Bit</param>
    public SelctionListItem(int name, string label, int groupId)
    {
      this.name = name.ToString();
      this.label = label;
      labelId = "";
      pictureId = "";
      this.groupId = groupId;
      countryUnit = null;
      visible = true;
      enabled = true;
      this.visibleFunction = ""; 
    }

		#region Properties
		[XmlAttributeAttribute()]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
    /// <summary>
    /// A view of Name, not serialized separately. The getter parses Name and throws if it is not an
    /// integer; the setter writes the decimal string.
    /// </summary>
    [XmlIgnore()]
		public int NumValue
		{
			get { return int.Parse(name); }
			set { name = value.ToString(); }
		}
		[XmlAttributeAttribute()]
		public string Label
		{
			get { return label; }
			set { label = value; }
		}
    [XmlAttributeAttribute()]
    public string LabelId
    {
      get { return labelId; }
      set { labelId = value; }
    }
		[XmlAttributeAttribute()]
		public string PictureId
		{
			get { return pictureId; }
			set { pictureId = value; }
		}
    /// <summary>
    /// Has no XmlAttribute, so as a public read/write property it is serialized as a child element,
    /// not an attribute.
    /// </summary>
    public CountryUnit CountryUnit
    {
      get { return countryUnit; }
      set { countryUnit = value; }
    }

    [XmlAttributeAttribute()]
    public int GroupId
    {
      get { return groupId; }
      set { groupId = value; }
    }
    /// <summary>
    /// Enabled and Visible are ignored by the serializer, so a deserialized item keeps the
    /// constructor default true for both.
    /// </summary>
    [XmlIgnore()]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }
    [XmlIgnore()]
    public bool Visible
    {
      get { return visible; }
      set { visible = value; }
    }
    [XmlAttributeAttribute]
    public string VisibleFunctionName
    {
      get { return visibleFunction; }
      set { visibleFunction = value;}
    }
		#endregion

		/// <summary>
		/// Returns the display label, not the value held in Name.
		/// </summary>
		public override string ToString()
		{
			return label;
		}    

    #region Comparing
    /// <summary>
    /// CountryUnit is compared only when both sides have one, so an item with a CountryUnit and one
    /// without can still be equal. All other fields must match exactly.
    /// </summary>
    public bool CompareTo(SelctionListItem obj)
    {
      if (name != obj.Name) return false; 
      if (label != obj.Label) return false;
      if (labelId != obj.LabelId) return false;
      if (pictureId != obj.PictureId) return false;
      if (groupId != obj.GroupId) return false;
      if (countryUnit != null && obj.CountryUnit != null)
        if (countryUnit.BitCoding.ToString() != obj.CountryUnit.BitCoding.ToString()) return false;
      if (enabled != obj.Enabled) return false;
      if (visible != obj.Visible) return false;
      if (VisibleFunctionName != obj.VisibleFunctionName) return false;

      return true;
    }
    #endregion
  }
  public class CountryUnit
  {
    public enum CountryBitCodings { NotSpecific = 1, Japan = 2 }

    private int bitCoding;  // decimal für Bitcode setzen
    public CountryUnit()
    {
      // 1 is the value of CountryBitCodings.NotSpecific.
      bitCoding = 1;
    }
    [XmlAttributeAttribute()]
    public int BitCoding
    {
      get { return bitCoding; }
      set { bitCoding = value; }
    }
  }

	public class SelectionListItemCollection : CollectionBase
	{
		//
		// Implementation
		//

		/// <summary>
		/// Index-Zugriff auf die Collection
		/// </summary>
		public SelctionListItem this[int index]
		{
			get { return ((SelctionListItem)List[index]); }
			set { List[index] = value; }
		}
		/// <summary>
		/// Item-Name-Zugriff auf die Collection
		/// </summary>
		public SelctionListItem this[string name]
		{
			get { return GetItemByName(name); }
			set
			{
				for (int i = 0; i < List.Count; i++)
				{
					if (((SelctionListItem)List[i]).Name == name)
					{
						List[i] = value;
						return;
					}
				}
				List.Add(value);
			}
		}
		/// <summary>
		/// Hinzufügen eines Items in die Collection
		/// </summary>
		public int Add(SelctionListItem value) 
		{ 
			return(List.Add(value)); 
		}

		/// <summary>
		/// Bestimmen des Items in der Collection
		/// </summary>
		public int IndexOf(SelctionListItem value) 
		{ 
			return(List.IndexOf(value)); 
		}

		/// <summary>
		/// Einfügen eines Items in die Collection
		/// </summary>
		public void Insert(int index, SelctionListItem value) 
		{ 
			List.Insert(index, value); 
		}

		/// <summary>
		/// Entfernen eines Items der Collection
		/// </summary>
		public void Remove(SelctionListItem value) 
		{ 
			List.Remove(value); 
		}

		public bool Contains(SelctionListItem value) 
		{
			return(List.Contains(value));
		}

    /// <summary>
    /// Appends the item, then evaluates the visibility function once with arg. Only the delegate's
    /// method name is kept, and it is serialized; Visible itself is not evaluated again later. If
    /// the delegate throws, the item is already in the list and still has the default Visible true.
    /// There is no duplicate check.
    /// </summary>
    public void Add(SelctionListItem value, BoolFunction visible, DtmMethodArgument arg)
    {
      List.Add(value);
      value.Visible = visible(arg);
      value.VisibleFunctionName = visible.Method.Name;
    }
    /// <summary>
    /// entfernt eine Selectlisteneintrag nach seinen Namen
    /// </summary>
    /// <param name="name">Name des Selectlisteneintrags</param>
    public void Remove(string name)
    {
      // Removes only the first item with this Name; later items with the same name remain. Nothing
      // happens if no item matches.
      for (int i = 0; i < List.Count; i++)
      {
        if (((SelctionListItem)List[i]).Name == name)
        {
          List.Remove(((SelctionListItem)List[i]));
          break;
        }
      }
    }

		public SelctionListItem GetItemByName(string name)
		{
			for (int i = 0; i < List.Count; i++)
			{
				if (((SelctionListItem)List[i]).Name == name)
					return (SelctionListItem)List[i];
			}
			return null; 
		}

    /// <summary>
    /// Two passes: the first counts the matches so the array has exactly that size, and the second
    /// fills it in list order. Returns an empty array if no item matches.
    /// </summary>
    public SelctionListItem[] GetItemsByName(string name)
    {
      int nrOfItems = 0; 
      int count= 0;
      for (int i = 0; i < List.Count; i++)
      {
        if (((SelctionListItem)List[i]).Name == name)
          nrOfItems++;
      }
      SelctionListItem[] itemList = new SelctionListItem[nrOfItems];
      count = 0;
      for (int i = 0; i < List.Count; i++)
      {
        if (((SelctionListItem)List[i]).Name == name)
        {
          itemList[count] = ((SelctionListItem)List[i]);
          count++;
        }
      }

      return itemList;
    }
  }

	/// <summary>
	/// Liste der Listen
	/// </summary>
	public class SelectionListCollection : CollectionBase
	{
		/// <summary>
		/// Index-Zugriff auf die Collection
		/// </summary>
		public SelectionList this[int index]
		{
			get { return ((SelectionList)List[index]); }
			set { List[index] = value; }
		}
		/// <summary>
		/// Hinzufügen eines Items in die Collection
		/// </summary>
		public int Add(SelectionList value) 
		{ 
			return(List.Add(value)); 
		}

		/// <summary>
		/// Bestimmen des Items in der Collection
		/// </summary>
		public int IndexOf(SelectionList value) { return(List.IndexOf(value)); }

		/// <summary>
		/// Einfügen eines Items in die Collection
		/// </summary>
		public void Insert(int index, SelectionList value) { List.Insert(index, value); }

		/// <summary>
		/// Entfernen eines Items der Collection
		/// </summary>
		public void Remove(SelectionList value) { List.Remove(value); }

		public bool Contains(SelectionList value) 
		{
			return(List.Contains(value));
		}

		/// <summary>
		/// Case-sensitive linear scan that returns the first list with this Name, or null.
		/// </summary>
		public SelectionList GetItemByName(string name)
		{
			for (int i = 0; i < List.Count; i++)
			{
				if (((SelectionList)List[i]).Name == name)
					return (SelectionList)List[i];
			}
			return null; 
		}

		/// <summary>
		/// Item-Name-Zugriff auf die Collection
		/// </summary>
		public SelectionList this[string name]
		{
			get { return GetItemByName(name); }
			// Replaces the first list with this Name in place; if there is none, the value is
			// appended.
			set 
			{ 
				for (int i = 0; i < List.Count; i++)
				{
					if (((SelectionList)List[i]).Name == name)
					{
						List[i] = value;
						return;
					}
				}
				List.Add(value);
			}
		}
	}
}
