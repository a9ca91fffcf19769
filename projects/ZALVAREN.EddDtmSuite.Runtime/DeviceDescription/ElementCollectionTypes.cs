using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Collection to hold a list of pages
	/// </summary>
	public class PageCollection : CollectionBase
	{
		public PageCollection()
		{
		}

		/// <summary>
		/// Get a page by index
		/// </summary>
		public Page this[int index] 
		{
			get
			{
				return (Page)List[index];
			}set
			 {
				 List[index] = value;
			 }			
		}

		/// <summary>
		/// Get a page by name
		/// </summary>
		public Page this[string name] 
		{
			get
			{
				return GetItemByName(name);
			}set
			 {
                 // Replaces the first page with that name or appends; duplicate names beyond the
                 // first are left untouched.
                 for (int i = 0; i < List.Count; i++)
                 {
                     if (((Page)base.List[i]).Name == name)
                     {
                         List[i] = value;
                         return;
                     }
                 }
                 base.List.Add(value);
			 }
			
		}

		/// <summary>
		/// Add a page
		/// </summary>
		public int Add (Page value)
		{
			return (List.Add(value));
		}
		/// <summary>
		/// Get index of a page
		/// </summary>
		public int IndexOf(Page value)
		{
			return (List.IndexOf(value));
		}
		/// <summary>
		/// Insert a page at a given position
		/// </summary>
		public void Insert(int index, Page value)
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// Remove a page
		/// </summary>
		public void Remove(Page value) 
		{
			List.Remove(value);
		}
		/// <summary>
		/// Check existence of a page
		/// </summary>
		public bool Contains(Page value) 
		{
			return List.Contains(value);
		}
		/// <summary>
		/// Get a page by name
		/// </summary>
		public Page GetItemByName(string name) 
		{
            for (int i = 0; i < List.Count; i++)
            {
                if (((Page)List[i]).Name == name)
                {
                    return (Page)List[i];
                }
            }
			return null;
		}
		

	}

	/// <summary>
	/// Collection for page elements
	/// </summary>
	public class PageElementCollection : CollectionBase
	{
		public PageElementCollection()
		{
		}

		/// <summary>
		/// Get an element by index
		/// </summary>
		public PageElement this[int index] 
		{
			get
			{
				return (PageElement)List[index];
			}set
			 {
				 List[index] = value;
			 }
			
		}
		/// <summary>
		/// Get an element by Id
		/// </summary>
		public PageElement this[string id] 
		{
			get
			{
				return GetItemByName(id);
			}set
			 {
                 for (int i = 0; i < List.Count; i++)
                 {
                     // The non-short-circuit | evaluates both sides; a match on either ID or SubID
                     // counts.
                     if (((PageElement)List[i]).ID == id | ((PageElement)List[i]).SubID == id)
                     {
                         List[i] = value;
                         return;
                     }
                 }
                 base.List.Add(value);
			 }			
		}

		/// <summary>
		/// Add a page element
		/// </summary>
		public int Add (PageElement value)
		{
			return (List.Add(value));
		}
		/// <summary>
		/// Get the index of a given element
		/// </summary>
		public int IndexOf(PageElement value)
		{
			return (List.IndexOf(value));
		}
		/// <summary>
		/// Insert an element at a given position
		/// </summary>
		public void Insert(int index, PageElement value)
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// Remove an element
		/// </summary>
		public void Remove(PageElement value) 
		{
			List.Remove(value);
		}
		/// <summary>
		/// Check for existence of an element
		/// </summary>
		public bool Contains(PageElement value) 
		{
			return List.Contains(value);
		}
		/// <summary>
		/// Get element by name
		/// </summary>
		public PageElement GetItemByName(string id) 
		{
            // Despite the name, this matches ID or SubID and returns the first element in list
            // order.
            for (int i = 0; i < List.Count; i++)
            {
                if (((PageElement)List[i]).ID == id | ((PageElement)List[i]).SubID == id)
                {
                    return (PageElement)List[i];
                }
            }
			return null;
		}

		/// <summary>
		/// Get List of objects with a given ID
		/// </summary>
		/// <param name="id">Name to search for</param>
		/// <returns></returns>
		public PageElementCollection GetItemsByName(string id)
		{
			PageElementCollection ItemsToReturn = new PageElementCollection();
            for (int i = 0; i < List.Count; i++)
            {
                // Matches ID only, unlike GetItemByName, which also accepts SubID.
                if (((PageElement)List[i]).ID == id)
                {
                    ItemsToReturn.Add((PageElement)List[i]);
                }
            }
			return ItemsToReturn;
		}

		/// <summary>
		/// How many elements with the same id are there?
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public int NumberOfItemsWithSameId(string id)
		{
			int ret = 0;
            for (int i = 0; i < List.Count; i++)
            {
                if (((PageElement)List[i]).ID == id)
                {
                    ret++;
                }
            }
			return ret;
		}
	}


	/// <summary>
	/// This class provides a treenode collection
	/// </summary>
	public class TreenodeCollection : CollectionBase
	{
		public TreenodeCollection()
		{
		}

		/// <summary>
		/// Get the node by an index
		/// </summary>
		public Treenode this[int index] 
		{
			get
			{
				return (Treenode)List[index];
			}set
			 {
				 List[index] = value;
			 }
			
		}
		/// <summary>
		/// Get a node by name
		/// </summary>
		public Treenode this[string name] 
		{
			get
			{
				return GetItemByName(name);
			}
			set
			 {
                 for (int i = 0; i < List.Count; i++)
                 {
                     if (((Treenode)base.List[i]).Name == name)
                     {
                         List[i] = value;
                         return;
                     }
                 }
                 base.List.Add(value);
			 }			
		}

		/// <summary>
		/// Add a node to the collection
		/// </summary>
		public int Add (Treenode value)
		{
			return (List.Add(value));
		}
		/// <summary>
		/// Get an index of a named node
		/// </summary>
		public int IndexOf(Treenode value)
		{
			return (List.IndexOf(value));
		}
		
		/// <summary>
		/// Insert a node at given position
		/// </summary>
		public void Insert(int index, Treenode value)
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// Remove a node
		/// </summary>
		public void Remove(Treenode value) 
		{
			List.Remove(value);
		}
		/// <summary>
		/// Checks for a given node in collection
		/// </summary>
		public bool Contains(Treenode value) 
		{
			return List.Contains(value);
		}
		/// <summary>
		/// Get node with a given name
		/// </summary>
		public Treenode GetItemByName(string name) 
		{
            for (int i = 0; i < List.Count; i++)
            {
                if (((Treenode)List[i]).Name == name)
                {
                    return (Treenode)List[i];
                }
            }
			return null;
		}
		/// <summary>
		/// get Item by page name
		/// </summary>
		/// <param name="page">Page to search for</param>
		/// <returns>LabelId</returns>
		public string GetItemByPage(string page) 
		{
            // Returns the LabelId of the first direct child whose PageName matches, not the node;
            // the search does not descend. Returns null if none matches.
            for (int i = 0; i < List.Count; i++)
            {
                if (((Treenode)List[i]).PageName == page)
                {
                    return ((Treenode)List[i]).LabelId;
                }
            }
			return null;
		}

	}

	/// <summary>
	/// Class holds data of block DD array definition
	/// </summary>
	public class BlockArrayDef
	{
		public BlockArrayDef()
		{
			// Empty strings let Treenode.CompareTo compare all four attributes with != without
			// null checks.
			blockType="";
			maxBlockCountRefVariable="";
			blockPhys="";
			maxCountFunction="";
		}

		[XmlAttribute]
		public string BlockType { get { return blockType;} set { blockType=value; } }
		[XmlAttribute]
		public string MaxBlockCountRefVariable { get { return maxBlockCountRefVariable; } set { maxBlockCountRefVariable = value; } }
		[XmlAttribute]
		public string MaxCountFunction { get { return maxCountFunction;} set { maxCountFunction = value; } }
		[XmlAttribute]
		public string BlockPhys { get { return blockPhys;} set { blockPhys = value; } }

		private string blockType;
		private string maxBlockCountRefVariable;
		private string maxCountFunction;
		private string blockPhys;
	}
}
