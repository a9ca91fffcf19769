/*
 * Base model of a bus transaction: name, protocol, usage flags, note, a list of element properties
 * and an array of content entries, laid out for XML serialization. The public CompareTo checks
 * only the scalar attributes, while derived classes call the protected CompareContensAndProperties
 * to also compare content and properties. The request and response methods are virtual and return
 * empty text in this class.
 */
using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
   /// <summary>
   /// base class for transaction
   /// </summary>
   public class Transaction
 {
     #region enums
    public enum BusType 
		{
			undefined, HART, PB, FF
		}
		

		public enum HandlingType 
		{
			None, Read, Write, ReadWrite
		}
    #endregion

    #region private
    private string name;
    private string protocol;
    private bool usedByDtm;
    private bool usedByEdd;
    private bool isCommand;
		private string ffRecordName;
		private string note;
		#endregion

		#region public
        [XmlAttribute] public string Name { get { return name; } set { name = value; } }
        [XmlAttribute] public string Protocol { get { return protocol; } set { protocol = value; } }
        [XmlAttribute] public bool UsedByDtm { get { return usedByDtm; } set { usedByDtm = value; } }
        [XmlAttribute] public bool UsedByEdd { get { return usedByEdd; } set { usedByEdd = value; } }
        [XmlAttribute] public bool IsCommand { get { return isCommand; } set { isCommand = value; } }
        [XmlAttribute] public string FFrecordName { 
			get {return ffRecordName;} 
			set {ffRecordName = value;} 
		}

		[XmlAttribute] public string Note 
		{ 
			get {return note;} 
			set {note = value;} 
		}
		
		/// <summary>
		/// Listing every ElementProperty subclass lets XmlSerializer round-trip each property with
		/// its concrete type.
		/// </summary>
		[XmlArrayItem( typeof(ElementProperty)),XmlArrayItem( typeof(ElementPropertyConst)), XmlArrayItem( typeof(ElementPropertyReference)), XmlArrayItem( typeof(ElementPropertyMethod))] public ElementProperties PropertyList;
		
		[XmlArrayItem( typeof(TransactionContent))] public TransactionContent[] Content;
	#endregion
	
		#region ctor/dtor
		public Transaction()
		{
			name = "";
			protocol = "";
			// A new transaction counts as used by both DTM and EDD until changed.
			usedByDtm = true;
			usedByEdd = true;
			// Content starts as an empty array rather than null, so the length comparison in
			// CompareContensAndProperties works on a fresh transaction.
			Content = new TransactionContent[0];
			PropertyList = new ElementProperties();
			isCommand = false;
			ffRecordName = "";
			note = "";
		}
			#endregion


		#region methods
		/// <summary>
		/// Compares only the scalar attributes; two transactions with different content or
		/// properties can still be equal here, and obj must not be null.
		/// </summary>
		public bool CompareTo(Transaction obj)
		{
			if (this.name!=obj.Name) return false;
			if (this.protocol!=obj.Protocol) return false;
			if (this.usedByDtm!=obj.UsedByDtm) return false;
			if (this.usedByEdd!=obj.usedByEdd) return false;
			if (this.isCommand!=obj.isCommand) return false;
			if (this.ffRecordName!=obj.ffRecordName) return false;
			if (this.note!=obj.note) return false;
			return true;
		}

		protected bool CompareContensAndProperties(Transaction obj)
		{
			
			if (this.Content.Length!=obj.Content.Length) return false;

			// Content entries are paired by index and ArrayLength is compared as text; a null
			// entry on either side throws NullReferenceException.
			for(int i=0;i<this.Content.Length;i++)
			{
				if (this.Content[i].ParameterName!=obj.Content[i].ParameterName) return false;
				if (this.Content[i].DataType!=obj.Content[i].DataType) return false;
				if (this.Content[i].ItemMask!=obj.Content[i].ItemMask) return false;
				if (this.Content[i].StructureElementName!=obj.Content[i].StructureElementName) return false;
				if (this.Content[i].ArrayLength.ToString()!=obj.Content[i].ArrayLength.ToString()) return false;
			}

			if (this.PropertyList.Count != obj.PropertyList.Count) return false;
			// Properties must match in kind at each index, tested as constant, then reference,
			// then method, with Name, ReturnType and the kind's own value compared; any other
			// pairing returns false.
			for(int num_i = 0;num_i < this.PropertyList.Count;num_i++)
			{
				ElementPropertyConst objConst1, objConst2;
				ElementPropertyReference objRef1, objRef2;
				ElementPropertyMethod objMet1, objMet2;
				objConst1  = this.PropertyList [num_i] as ElementPropertyConst;
				objConst2 = obj.PropertyList[num_i]  as ElementPropertyConst;
				if (objConst1 != null && objConst2 != null)
				{
					if(objConst1.Name != objConst2.Name) return false;
					if(objConst1.ReturnType.ToString() != objConst2.ReturnType.ToString()) return false;
					if(objConst1.ConstValue != objConst2.ConstValue) return false;
				}
				else
				{
					objRef1  = this.PropertyList [num_i] as ElementPropertyReference;
					objRef2 = obj.PropertyList[num_i]  as ElementPropertyReference;
					if (objRef1!= null && objRef2 != null)
					{
						if(objRef1.Name != objRef2.Name) return false;
						if(objRef1.ReturnType.ToString() != objRef2.ReturnType.ToString()) return false;
						if(objRef1.VariableReference != objRef2.VariableReference) return false;
					}
					else
					{
						objMet1  = this.PropertyList [num_i] as ElementPropertyMethod;
						objMet2 = obj.PropertyList[num_i]  as ElementPropertyMethod;
						if (objMet1!= null && objMet2 != null)
						{
							if(objMet1.Name != objMet2.Name) return false;
							if(objMet1.ReturnType.ToString() != objMet2.ReturnType.ToString()) return false;
							if(objMet1.Function != objMet2.Function) return false;
						}
						else
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The base versions return an empty string, and the indexed overloads ignore their
		/// argument.
		/// </summary>
		public virtual string EddGetRequest() 
		{
			return string.Empty;
        }

		public virtual string EddGetRequest(int idx) 
		{
			return string.Empty;
		}

		public virtual string EddGetResponse() 
		{
			return string.Empty;

		}

		public virtual string EddGetResponse(int index) 
		{
			return string.Empty;
		}

		#endregion
	}
}
