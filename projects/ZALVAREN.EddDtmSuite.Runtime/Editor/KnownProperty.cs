using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Editor
{
	/// <summary>
	/// Enthälte die Definition aller Attribute, die 
	/// in Bibliotheken und Devicebeschreibungen vorkommen können.
	/// </summary>
	public class KnownProperties
	{
		/// <summary>
		/// CollectionArray with all Properties
		/// </summary> 
		[XmlArrayItem(typeof(KnownProperty))]
		public KnownPropertyCollection Items;
		
		/// <summary>
		/// The parameterless constructor lets XmlSerializer create the object; Items is never null
		/// after construction.
		/// </summary>
		public KnownProperties()
		{
			// Items starts empty, so every GetPropertiesFor method returns an empty collection
			// until items are added or loaded.
			this.Items = new KnownPropertyCollection();
		}

		/// <summary>
		/// return a collection of properties, wich can be use for Parameter   
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForParameter()
		{
			// Each GetPropertiesFor method builds a new collection that holds the same
			// KnownProperty instances, so editing an item in the result edits the master list.
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableInParameter ) selectedItems.Add(k);
			}
			return selectedItems;
		}

		/// <summary>
		/// return a collection of properties, wich can be use for Transaction  
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForTransaction()
		{
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableInTransaction ) selectedItems.Add(k);
			}
			return selectedItems;
		}

		/// <summary>
		/// return a collection of properties, wich can be use for Pages  
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForPages()
		{
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableInPage ) selectedItems.Add(k);
			}
			return selectedItems;
		}
		/// <summary>
		/// return a collection of properties, wich can be use for Page Elements  
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForPageElements()
		{
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableInEditField ) selectedItems.Add(k);
			}
			return selectedItems;
		}

		/// <summary>
		/// return a collection of properties, wich can be use for Tree Node
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForTreeNode()
		{
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableInTreeNode ) selectedItems.Add(k);
			}
			return selectedItems;
		}
		/// <summary>
		/// return a collection of properties, wich can be use for Enumeration
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForEnumeration()
		{
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableInEnumeration) selectedItems.Add(k);
			}
			return selectedItems;
		}

		/// <summary>
		/// return a collection of properties, wich can be use for Exceptions
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForDeviceExceptions()
		{
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableForParameterExceptions) selectedItems.Add(k);
			}
			return selectedItems;
		}

		/// <summary>
		/// return a collection of properties, wich can be use for Enumeration Conditions
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForEnumerationConditions()
		{
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.UsableInEnumerationCondition) selectedItems.Add(k);
			}
			return selectedItems;
		}


		/// <summary>
		/// return a collection of properties, wich can be use for DeviceSupport
		/// </summary>
		/// <returns></returns> 
		public KnownPropertyCollection GetPropertiesForDeviceSupport()
		{
			// Selects names ending in "devicesupport" but not starting with it, case-insensitive,
			// so "XDeviceSupport" is kept and "DeviceSupport" itself is excluded. A null Name
			// throws here.
			KnownPropertyCollection selectedItems = new KnownPropertyCollection();

			foreach (KnownProperty k in this.Items)
			{
				if( k.Name.ToLower().EndsWith("devicesupport")) 
					if(!k.Name.ToLower().StartsWith("devicesupport") ) 
							selectedItems.Add(k);
			}
			return selectedItems;
		}
	}

	/// <summary>
	/// This class defines a single property of a device description 
	/// a list of this properties is used by an editor and the assistant
	/// </summary>
	public class KnownProperty 
	{
		private string name;
		private string description;
		private bool mustBeFunction;
		private bool usableInParameter;
		private bool usableInTransaction;
		private bool usableInPage;
		private bool usableInEditField;
		private bool usableInTreeNode;
		private bool usableForParameterExceptions;
		private bool usableInEnumeration;
		private bool usableInEnumerationCondition;
		private bool mandatory;
		private string defaultValue;
		private AttributeReturnTypes returnType;

		public enum AttributeReturnTypes
		{
			tUndefined,
			tInt,
			tDouble,
			tString,
			tBool
		}


		/// <summary>
		/// Defaults: usable in parameters, pages, edit fields and tree nodes; not in transactions,
		/// exceptions, enumerations or enumeration conditions; string return type. XML without an
		/// attribute keeps these values.
		/// </summary>
		public KnownProperty ()
		{
			this.name = "";
			this.description = "";
			this.mustBeFunction = false;
			this.usableInParameter = true;
			this.usableInTransaction = false;
			this.usableInPage = true;
			this.usableInEditField = true;
			this.usableInTreeNode = true;
			this.usableForParameterExceptions = false;
			this.usableInEnumeration = false;
			this.usableInEnumerationCondition =  false;
			this.mandatory = false;
			this.defaultValue = "";
			this.returnType = AttributeReturnTypes.tString;
		}


		/// <summary>
		/// return the propertie name 
		/// </summary> 
		[XmlAttribute]
		public string Name
		{
			get {return this.name;}
			set {this.name = value;}
		}

		/// <summary>
		/// return the propertie description
		/// </summary> 
		[XmlAttribute]
		public string Description
		{
			get {return this.description;}
			set {this.description = value;}
		}

		/// <summary>
		/// return true if this propertie must be a function
		/// </summary> 
		[XmlAttribute]
		public bool MustBeFunction
		{
			get {return this.mustBeFunction;}
			set {this.mustBeFunction = value;}
		}

		/// <summary>
		/// can this propertie used in a parameter 
		/// </summary> 
		[XmlAttribute]
		public bool UsableInParameter
		{
			get {return this.usableInParameter;}
			set {this.usableInParameter = value;}
		}

		/// <summary>
		/// can this propertie used in a transaction
		/// </summary> 
		[XmlAttribute]
		public bool UsableInTransaction
		{
			get {return this.usableInTransaction;}
			set {this.usableInTransaction = value;}
		}

		/// <summary>
		/// can this propertie used in a exception-handling
		/// </summary> 
		[XmlAttribute]
		public bool UsableForParameterExceptions
		{
			get {return this.usableForParameterExceptions;}
			set {this.usableForParameterExceptions = value;}
		}

		/// <summary>
		/// can this propertie used in a page
		/// </summary> 
		[XmlAttribute]
		public bool UsableInPage
		{
			get {return this.usableInPage;}
			set {this.usableInPage = value;}
		}

		/// <summary>
		/// can this propertie used in a page-element (EditField)
		/// </summary> 
		[XmlAttribute]
		public bool UsableInEditField
		{
			get {return this.usableInEditField;}
			set {this.usableInEditField = value;}
		}

		/// <summary>
		/// can this propertie used in a menu-tree
		/// </summary> 
		[XmlAttribute]
		public bool UsableInTreeNode
		{
			get {return this.usableInTreeNode;}
			set {this.usableInTreeNode = value;}
		}

		/// <summary>
		/// can this propertie used in a Enumeration
		/// </summary> 
		[XmlAttribute]
		public bool UsableInEnumeration
		{
			get {return this.usableInEnumeration;}
			set {this.usableInEnumeration = value;}
		}

		/// <summary>
		/// can this propertie used in a Enumeration condition
		/// </summary> 
		[XmlAttribute]
		public bool UsableInEnumerationCondition
		{
			get {return this.usableInEnumerationCondition;}
			set {this.usableInEnumerationCondition = value;}
		}

		/// <summary>
		/// return the propertie returntype
		/// </summary> 
		[XmlAttribute]
		public AttributeReturnTypes ReturnType
		{
			get {return this.returnType;}
			set {this.returnType = value;}
		}

		/// <summary>
		/// return the default value
		/// </summary> 
		[XmlAttribute]
		public string DefaultValue
		{
			get {return this.defaultValue;}
			set {this.defaultValue = value;}
		}

		/// <summary>
		/// is this attribute mandatory 
		/// </summary> 
		[XmlAttribute]
		public bool Mandatory
		{
			get {return this.mandatory;}
			set {this.mandatory = value;}
		}
	}

	/// <summary>
	/// List of KnownProperties (Attributes defined in the EDD)
	/// </summary>
	public class KnownPropertyCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Allow access by integer index
		/// </summary>
		public KnownProperty this[int index]  
		{
			get  { return( (KnownProperty) List[index] ); }
			set  { List[index] = value; }
		}
		/// <summary>
		/// Allow access by String index
		/// </summary>
		public KnownProperty this[string name]  
		{
			get  { return (this.GetItemByName(name)); }
			// Replaces the first item whose Name matches exactly (case-sensitive); if none
			// matches, the value is appended, so the setter never throws for an unknown name.
			set  { 
				for (int i=0; i < List.Count; i++)
				{
					if (((KnownProperty) List[i]).Name == name) 
					{
						List[i] = value; 
						return;
					}
				}
				List.Add( value );
			}
		}

		public int Add( KnownProperty value )  
		{ return( List.Add( value ) ); }

		public int IndexOf( KnownProperty value )  
		{ return( List.IndexOf( value ) ); }
		
		public void Insert( int index, KnownProperty value )  
		{ List.Insert( index, value ); }

		public void Remove(  KnownProperty value )  
		{ List.Remove( value ); }

		/// <summary>
		/// Check whether the given KnownProperty is in the collection
		/// </summary>
		/// <param name="value">a KnownProperty</param>
		/// <returns>True, if exist</returns>
		public bool Contains( KnownProperty value )  
		{ return( List.Contains( value ) ); }

		/// <summary>
		/// Case-sensitive linear search returning the first match, or null when the name is absent.
		/// Duplicate names are allowed, and later ones are never found.
		/// </summary>
		public KnownProperty GetItemByName(string name)
		{
			for (int i=0; i < List.Count; i++)
				if (((KnownProperty) List[i]).Name == name) return ((KnownProperty) List[i]);

			return(null);
		}
	} // end class KnownPropertyCollection
} // end namespace
