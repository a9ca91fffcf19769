/*
 * Defines a serializable patch record, PatchValue, and two list types built on CollectionBase:
 * ElementProperties, keyed by property Name, and PatchValues, which can be searched by Name or by
 * Attribute. Each PatchValue stores its fields as XML attributes. CheckVersion tests an integer
 * version against the half-open range [FromVersion, ToVersion), where "*" leaves that end open.
 * Name lookups scan the list in order and return the first match or null. The string indexer
 * setters replace the first item with that name in place, or append the value if none matches.
 * ElementProperties.Add rejects a duplicate name, while PatchValues.Add accepts duplicates, so
 * name lookups there only reach the earliest one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	public class PatchValue
	{
    public enum enPatchTypes
    {
      None,
      Parameter,
      Page,
      PageElement
    }
		private string      name;
    private string      attribute;
		private string      fromVersion;
		private string      toVersion;
    private string      type;
    private enPatchTypes patchType;
    private string      subPatchName;
    private string      constValue;
    private string      note;
    /// <summary>
    /// Parameterless constructor used by XmlSerializer. Every string starts as "" rather than null.
    /// CheckVersion cannot use these defaults: int.Parse("") throws FormatException, so both
    /// version bounds must be set to a number or "*" before calling it.
    /// </summary>
    public PatchValue()
    { 
      name = "";
      attribute = "";
      fromVersion = "";
      toVersion = "";
      type = "";
      constValue = "";
      subPatchName = "";
      patchType = enPatchTypes.None;
      note = "";
    }

    /// <summary>
    /// Uses the same empty defaults as the parameterless constructor; only the patch category comes
    /// from the argument.
    /// </summary>
    public PatchValue(enPatchTypes PatchType)
    {
      name = "";
      attribute = "";
      fromVersion = "";
      toVersion = "";
      type = "";
      constValue = "";
      patchType = PatchType;
      subPatchName = "";
      note = "";
    }

		[XmlAttributeAttribute()]
		public string Name 
		{
			get { return name; }
			set { name = value; }
		}
		[XmlAttributeAttribute()]
		public string FromVersion 
		{
			get { return fromVersion; }
			set { fromVersion = value; }
		}
		[XmlAttributeAttribute()]
		public string ToVersion 
		{
			get { return toVersion; }
			set { toVersion = value; }
		}
    [XmlAttributeAttribute()]
    public string Type
    {
      get { return type; }
      set { type = value; }
    }
    [XmlAttributeAttribute()]
    public enPatchTypes PatchType
    {
      get { return patchType; }
      set { patchType = value; }
    }
    [XmlAttributeAttribute()]
    public string SubPatchName
    {
      get { return subPatchName; }
      set { subPatchName = value; }
    }
    [XmlAttributeAttribute()]
    public string ConstValue
    {
      get { return constValue; }
      set { constValue = value; }
    }
    [XmlAttributeAttribute()]
    public string Attribute
    {
      get { return attribute; }
      set { attribute = value; }
    }
    [XmlAttributeAttribute()]
    public string Note
    {
      get { return note; }
      set { note = value; }
    }

    /// <summary>
    /// Compares all nine fields and returns at the first difference. Strings are compared by value
    /// with ==, so two separately built records with the same content are equal. The method returns
    /// a bool, not an ordering, and throws NullReferenceException if obj is null.
    /// </summary>
    public bool CompareTo(PatchValue obj)
    {
      if (name != obj.name) return false;
      if (attribute != obj.attribute) return false;
      if (fromVersion != obj.fromVersion) return false;
      if (toVersion != obj.toVersion) return false;
      if (type != obj.type) return false;
      if (patchType != obj.patchType) return false;
      if (subPatchName != obj.subPatchName) return false;
      if (constValue != obj.constValue) return false;
      if (note != obj.note) return false;
      return true;
    }

    /// <summary>
    /// The version matches when it is at least FromVersion and below ToVersion; "*" switches off
    /// that bound. Example: with From "3" and To "5", versions 3 and 4 match, 5 fails at the upper
    /// test and 2 fails at the lower one. With both bounds "*", every version matches. Any bound
    /// other than "*" that is not an integer makes int.Parse throw.
    /// </summary>
    public bool CheckVersion(int version)
    {
      bool match = true;
      if(fromVersion != "*" && version < int.Parse(fromVersion)) match = false;
      if(toVersion != "*" && version >= int.Parse(toVersion)) match = false;

      return match;
    }

	}

	/// <summary>
	/// Typed list of ElementProperty. Lookups by property name, such as "Alias" or
	/// "TransactionGroup", go through GetItemByName.
	/// </summary>
	public class ElementProperties : CollectionBase
	{
		//
		// Implementation
		//

		/// <summary>
		/// Index-Zugriff auf die Collection
		/// </summary>
		public ElementProperty this[int index]
		{
			get { return ((ElementProperty)List[index]); }
			set { List[index] = value; }
		}
		/// <summary>
		/// Item-Name-Zugriff auf die Collection
		/// </summary>
		public ElementProperty this[string name]
		{
			get 
			{
				return(GetItemByName(name)); 
			}
			// Replaces the first item whose Name equals the key and keeps its position. If no item
			// matches, the value is appended, even when its own Name differs from the key.
			set 
			{
				for (int i = 0; i < List.Count; i++)
				{
					if (((ElementProperty)List[i]).Name == name)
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
		public int Add(ElementProperty value) 
		{
			// Duplicate guard: an item whose Name already exists is not stored. Debug.Assert
			// reports it in debug builds, and the method returns 0, which cannot be told apart
			// from a real insertion at index 0.
			if (GetItemByName(value.Name) == null)
				return(List.Add(value)); 
			else
			{
				Debug.Assert(false, "Item already in Collection", "Class:" + GetType().Name + 
					" Item:" + value.Name);
				return 0;
			}
		}

		/// <summary>
		/// Bestimmen des Items in der Collection
		/// </summary>
		public int IndexOf(ElementProperty value) 
		{ 
			return(List.IndexOf(value)); 
		}

		/// <summary>
		/// Einfügen eines Items in die Collection
		/// </summary>
		public void Insert(int index, ElementProperty value) 
		{ 
			List.Insert(index, value); 
		}

		/// <summary>
		/// Entfernen eines Items der Collection
		/// </summary>
		public void Remove(ElementProperty value) 
		{ 
			List.Remove(value); 
		}

		public bool Contains(ElementProperty value) 
		{
			return(List.Contains(value));
		}

		/// <summary>
		/// Linear, case-sensitive scan that returns the first item with that Name, or null if there
		/// is none.
		/// </summary>
		public ElementProperty GetItemByName(string name)
		{
			for (int i = 0; i < List.Count; i++)
			{
				if (((ElementProperty)List[i]).Name == name)
					return (ElementProperty)List[i];
			}
			return null; 
		}
	}

  /// <summary>
  /// Follows the same indexer and lookup pattern as ElementProperties, but Add does not check for
  /// duplicate names.
  /// </summary>
  public class PatchValues : CollectionBase
  {
    //
    // Implementation
    //

    /// <summary>
    /// Index-Zugriff auf die Collection
    /// </summary>
    public PatchValue this[int index]
    {
      get { return ((PatchValue)List[index]); }
      set { List[index] = value; }
    }
    /// <summary>
    /// Item-Name-Zugriff auf die Collection
    /// </summary>
    public PatchValue this[string name]
    {
      get
      {
        return (GetItemByName(name));
      }
      set
      {
        for (int i = 0; i < List.Count; i++)
        {
          if (((PatchValue)List[i]).Name == name)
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
    public int Add(PatchValue value)
    {
      // No duplicate check, so several patches may share a Name. GetItemByName and the string
      // indexer then return only the first of them.
      return (List.Add(value));
    }

    /// <summary>
    /// Bestimmen des Items in der Collection
    /// </summary>
    public int IndexOf(PatchValue value)
    {
      return (List.IndexOf(value));
    }

    /// <summary>
    /// Einfügen eines Items in die Collection
    /// </summary>
    public void Insert(int index, PatchValue value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Entfernen eines Items der Collection
    /// </summary>
    public void Remove(PatchValue value)
    {
      List.Remove(value);
    }

    public bool Contains(PatchValue value)
    {
      return (List.Contains(value));
    }

    public PatchValue GetItemByName(string name)
    {
      for (int i = 0; i < List.Count; i++)
      {
        if (((PatchValue)List[i]).Name == name)
          return (PatchValue)List[i];
      }
      return null;
    }

    /// <summary>
    /// Returns the first patch whose Attribute equals the argument exactly (case-sensitive), or
    /// null.
    /// </summary>
    public PatchValue GetItemByAttribute(string attribute)
    {
      for (int i = 0; i < List.Count; i++)
      {
        if (((PatchValue)List[i]).Attribute == attribute)
          return (PatchValue)List[i];
      }
      return null;
    }
  }
}
