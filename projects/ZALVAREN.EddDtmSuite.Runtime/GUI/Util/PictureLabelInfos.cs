/*
 * Serializable description of text labels placed on a picture. PictureLabelInfos names one set and
 * holds a PictureLabelInfoCollection of PictureLabelInfo entries. Each entry has an ID, a literal
 * Text or a TextId, a Left/Top position and an alignment. The collection is searched by ID with a
 * case-sensitive scan that returns the first match or null. The string indexer replaces the first
 * entry with that ID or appends the value. Add does not check for duplicate IDs.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	public class PictureLabelInfos
	{
		[XmlArrayItemAttribute(typeof(PictureLabelInfo))]
		public PictureLabelInfoCollection Items;
		public PictureLabelInfos()
		{
			Items = new PictureLabelInfoCollection();
		}
		/// <summary>
		/// Not set by the constructor, so it is null until assigned.
		/// </summary>
		private string name;
		[XmlAttributeAttribute()]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
	}

	public class PictureLabelInfo
	{
    /// <summary>
    /// XmlSerializer writes enum members by name, so renaming a member breaks the reading of
    /// existing XML; the numbers only matter to code that casts.
    /// </summary>
    public enum LabelAlignment { TopLeft = 0, TopCenter = 1, TopRight = 2, CenterBottom = 3, RightBottom = 4 }; 

    private LabelAlignment textAlign;
		private string id;
		private string text;
    private string textId;
		/// <summary>
		/// Left and Top are not set by the constructor and start at 0.
		/// </summary>
		private int left;
		private int top;
    public PictureLabelInfo()
    {
      textAlign = LabelAlignment.TopLeft;
      text = "";
      textId = "";
      id = "";
    }
		[XmlAttributeAttribute()]
		public string ID
		{
			get { return id; }
			set { id = value; }
		}
    [XmlAttributeAttribute()]
    public string TextId
    {
      get { return textId; }
      set { textId = value; }
    }
    [XmlAttributeAttribute()]
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		[XmlAttributeAttribute()]
		public int Left
		{
			get { return left; }
			set { left = value; }
		}
		[XmlAttributeAttribute()]
		public int Top
		{
			get { return top; }
			set { top = value; }
		}
    [XmlAttributeAttribute()]
    public LabelAlignment TextAlign
    {
      get { return textAlign; }
      set { textAlign = value; }
    }
	}

	public class PictureLabelInfoCollection : CollectionBase
	{
		//
		// Implementation
		//

		/// <summary>
		/// Index-Zugriff auf die Collection
		/// </summary>
		public PictureLabelInfo this[int index]
		{
			get { return ((PictureLabelInfo)List[index]); }
			set { List[index] = value; }
		}
		/// <summary>
		/// Item-ID-Zugriff auf die Collection
		/// </summary>
		public PictureLabelInfo this[string id]
		{
			get 
			{
				return(GetItemByID(id)); 
			}
			// Replaces the first entry with this ID and keeps its position; if there is none, the
			// value is appended even when its own ID differs from the key.
			set 
			{
				for (int i = 0; i < List.Count; i++)
				{
					if (((PictureLabelInfo)List[i]).ID == id)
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
		public int Add(PictureLabelInfo value) 
		{
			return(List.Add(value)); 
		}

		/// <summary>
		/// Bestimmen des Items in der Collection
		/// </summary>
		public int IndexOf(PictureLabelInfo value) 
		{ 
			return(List.IndexOf(value)); 
		}

		/// <summary>
		/// Einfügen eines Items in die Collection
		/// </summary>
		public void Insert(int index, PictureLabelInfo value) 
		{ 
			List.Insert(index, value); 
		}

		/// <summary>
		/// Entfernen eines Items der Collection
		/// </summary>
		public void Remove(PictureLabelInfo value) 
		{ 
			List.Remove(value); 
		}

		public bool Contains(PictureLabelInfo value) 
		{
			return(List.Contains(value));
		}

    /// <summary>
    /// Bestimmt ein gesuchtes Item über seine ID
    /// </summary>
    /// <param name="id">zu suchende ID</param>
    /// <returns>gesuchtes Item</returns>
    public PictureLabelInfo GetItemByID(string id)
		{
			// Exact, case-sensitive match on ID. Returns the first hit, so when duplicate IDs were
			// added only the earliest is reachable. Returns null if none match.
			for (int i = 0; i < List.Count; i++)
			{
				if (((PictureLabelInfo)List[i]).ID == id)
					return (PictureLabelInfo)List[i];
			}
			return null; 
		}
	}
}
