using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Subclass of transaction for the DD. This subclass supports the VVO Protocol.
	/// </summary>
	public class VvoTransaction : Transaction
	{
		#region Constructor
		/// <summary>
		/// Constructor of this class
		/// </summary>
		public VvoTransaction()
		{
			this.Protocol="vvo";

		    // An empty list keeps the index loops and IndexCount working when no index is
		    // deserialized; a null list would throw there.
		    IndexList=new VvoIndex[] {};
		}
		#endregion

		#region Serialization 
		/// <summary>
		/// The VVO packet contains a command number, which defines the function of the packet. 
		/// </summary>
        [XmlAttribute()]
        public int Number
        {
			get { return number; }
			set { number=value; }
		}
        private int number;
		/// <summary>
		/// This flag shows if the command is an escape command. 
		/// In this case an additional byte (the escape byte) is send before the command number
		/// </summary>
        [XmlAttribute()]
        public int Escape
        {
			get { return escape; }
			set { escape=value; }
		}
        private int escape;
		/// <summary>
		/// List of indizes for element groups. This list can be empty
		/// </summary>
		[XmlArrayItem(typeof(VvoIndexRef))]
        [XmlArrayItem(typeof(VvoIndexEnum))]
        [XmlArrayItem(typeof(VvoIndex))]
        [XmlArrayItem(typeof(VvoIndexConst))]
		public VvoIndex[] IndexList;
		#endregion

		#region EDD-Parser
		/// <summary>
		/// Returns the EDD source for received datas
		/// </summary>
		/// <returns>Returns string with EDD source</returns>
		public override string EddGetResponse()
		{
			// Every Content parameter is written with a var prefix and separated by commas; empty
			// Content gives an empty string.
			string request="";
			
			for(int i=0;i<Content.Length;i++)
			{
				if(i>0) request+=", ";
				request+="var"+Content[i].ParameterName;
			}
			return(request);
		}
		/// <summary>
		/// Returns the EDD source for contruction packet
		/// </summary>
		/// <returns>Returns string with EDD source</returns>
		public override string EddGetRequest()
		{
			string result="";
			// An escape command starts with 0xfe, then the command number, then a 0, which gives
			// two more request bytes than a plain command.
			if(escape==1) result = "0xfe,"+number.ToString()+", 0";
			else result = number.ToString();
			foreach(VvoIndex element in IndexList)
			{
				// A constant index is written as its data value, while a reference index is
				// written as the variable's INFO expression.
				if (element is VvoIndexConst) result+=", "+((VvoIndexConst)element).GetData().ToString(); 
				if (element is VvoIndexRef) 
				{
					VvoIndexRef refElement=element as VvoIndexRef;
					result+=", var"+refElement.VariableReference+"(INFO)";
				}
				if (element is VvoIndexEnum)
				{
					VvoIndexEnum enumElement=element as VvoIndexEnum;
					switch(enumElement.IndexType)
					{
						// Only itemNo emits a placeholder; VvoArrayTransaction.EddGetRequest(int)
						// replaces this exact text with the real index, so both strings must stay
						// the same.
						case VvoIndexEnum.IndexEnumType.itemNo: result+=", tmpIdx(INFO,INDEX)"; break;
					}
				}
			}
			return(result);
		}
		#endregion

		#region Software-Parser

		public string GetIndicesString(string separator)
		{
			// The index values are joined with the separator, with none after the last one; an
			// empty list gives an empty string.
			string result=string.Empty;
			for(int i=0;i<this.IndexList.Length;i++)
			{
				VvoIndexConst constIndex=this.IndexList[i] as VvoIndexConst;
				VvoIndexEnum enumIndex=this.IndexList[i] as VvoIndexEnum;
				VvoIndexRef refIndex=this.IndexList[i] as VvoIndexRef;
				if(constIndex!=null) result+=constIndex.IndexValue.ToString();
				else if(enumIndex!=null) result+=enumIndex.IndexType.ToString();
				else if(refIndex!=null) result+=refIndex.VariableReference.ToString();
				if(i+1!=this.IndexList.Length) result+=separator;
			}
			return result.ToString();
		}
		public string GetIndicesString()
		{
			return(this.GetIndicesString("."));
		}
		/// <summary>
		/// Returns the description string (e.g. P<5>.I<1>.I<2>
		/// </summary>
		public string GetDescriptionString()
		{
			string result=string.Empty;
			// Constant, reference and enum indices each add an .I<...> part; any other index kind
			// adds nothing.
			result="P<"+number.ToString()+">";
			for(int i=0;i<this.IndexList.Length;i++)
			{
				VvoIndexConst constIndex=this.IndexList[i] as VvoIndexConst;
				if(constIndex!=null)
				{
					result+=".I<"+constIndex.IndexValue.ToString()+">";
					continue;
				}
				VvoIndexRef refIndex=this.IndexList[i] as VvoIndexRef;
				if(refIndex!=null)
				{
					result+=".I<"+refIndex.VariableReference+">";
					continue;
				}
				VvoIndexEnum enumIndex=this.IndexList[i] as VvoIndexEnum;
				if(enumIndex != null)
				{
					result+=".I<"+enumIndex.IndexType.ToString()+">";
					continue;
				}
			}
			return(result);
		}
		#endregion
		
		#region comparision 

		/// <summary>
		/// Compares this transaction whith another one.
		/// </summary>
		/// <param name="obj">VvoTransaction object for comparision.</param>
		/// <returns>true:   Both transactions are equal.</returns>
		/// <remarks>The object "obj" is serialied from a different EDD. The value ONLY is an serialized 
		/// index reference.</remarks>
		public bool CompareTo(VvoTransaction obj) 
		{
			if(Name!=obj.Name) return(false);
			if(Protocol!=obj.Protocol) return(false);
			if(UsedByDtm!=obj.UsedByDtm) return(false);
			if(UsedByEdd!=obj.UsedByEdd) return(false);
			if(IsCommand!=obj.IsCommand) return(false);
			if(FFrecordName!=obj.FFrecordName) return(false);
			if(Number!=obj.Number) return(false);
			if(Escape!=obj.Escape) return(false);
			if(Note!=obj.Note) return(false);
			if(CompareContensAndProperties(obj)==false) return(false);
			// Equal IndexCount means equal index list lengths only when Escape also matches, which
			// was checked above; it also keeps obj.IndexList[i] within range below.
			if(IndexCount!=obj.IndexCount) return(false);
			for(int i=0;i<IndexList.Length;i++)
			{
				VvoIndexConst thisIndex=IndexList[i] as VvoIndexConst;
				VvoIndexConst objIndex=obj.IndexList[i] as VvoIndexConst;
				if(thisIndex !=null && objIndex!=null)
				{
					if(thisIndex.IndexValue!=objIndex.IndexValue) return(false);
					continue;
				}
				VvoIndexRef thisIndexRef=IndexList[i] as VvoIndexRef;
				VvoIndexRef objIndexRef=obj.IndexList[i] as VvoIndexRef;
				if(thisIndexRef != null && objIndexRef != null)
				{
					if(thisIndexRef.VariableReference!=objIndexRef.VariableReference) return(false);
					continue;
				}
				VvoIndexEnum thisIndexEnum=IndexList[i] as VvoIndexEnum;
				VvoIndexEnum objIndexEnum=obj.IndexList[i] as VvoIndexEnum;
				if(thisIndexEnum != null && objIndexEnum != null)
				{
					if(thisIndexEnum.IndexType!=objIndexEnum.IndexType) return(false);
					if(thisIndexEnum.Offset!=objIndexEnum.Offset) return(false);
					continue;
				}
				// The two entries at this position have different index kinds, so the transactions
				// differ.
				return(false);
			}
			return(true);
		}
		#endregion
		
		#region useful properties
		/// <summary>
		/// Returns the length, which is neccessary to transmit the content-data
		/// </summary>
		public int DataLength
		{
			get
			{
				// The byte sizes of all Content entries are summed; for example, a WORD, a FLOAT
				// and an ASCII entry with ArrayLength 8 give 2+4+8=14.
				int result=0;
				for(int i=0;i<Content.Length;i++)
				{
					switch(Content[i].DataType)
					{
						case (VVODataTypes.BYTE):
						case (VVODataTypes.UBYTE):
							result=result+1; break;
						case (VVODataTypes.WORD):
						case (VVODataTypes.UWORD):
							result=result+2; break;
						case (VVODataTypes.LONG):
						case (VVODataTypes.ULONG):
						case (VVODataTypes.FLOAT):
							result=result+4; break;
						case (VVODataTypes.ASCII): 
							// An ASCII entry uses its ArrayLength, or 16 bytes when ArrayLength is
							// 0 or less; BYTEARRAY and STRUCT add nothing.
							if(Content[i].ArrayLength>0) 
								result=result+Content[i].ArrayLength;
							else result=result+16;
							break;
					}
				}
				return(result);
			}
		}
		public int IndexCount
		{
			get
			{
				// One slot for the command number, plus two more for the escape byte and trailing
				// 0 when escape is set, then one per index; for example, escape 1 with two indices
				// gives 5.
				if(escape==0) return(IndexList.Length+1);
				else return(IndexList.Length+3);
			}
		}
		#endregion
		#region DataTypes
		public enum VVODataTypes 
			{
			BYTE,
			UBYTE,
			WORD, 
			UWORD,
			LONG,
			ULONG,
			FLOAT,
			ASCII,
			BYTEARRAY,
			STRUCT,
			IpOctet
			};
		#endregion


	}
	
	/// <summary>
	/// SubClass from VvoTransaction for arrayed transactions
	/// </summary>
	public class VvoArrayTransaction : VvoTransaction
	{
		#region Constructor
		public VvoArrayTransaction()
		{
			this.arrayLen=0;
		}
		#endregion

		#region Serialization
		[XmlAttribute()]
		public int ArrayLen
		{
			get { return arrayLen; }
			set { arrayLen=value; }
		}	
        private int arrayLen;
		#endregion

		#region EDD-Parser
		/// <summary>
		/// Returns the EDD source for contruction packet
		/// </summary>
		/// <returns>Returns string with EDD source</returns>
		public override string EddGetRequest(int index)
		{
			// The offsets of all enum indices are added to the caller's index, so an index of 2
			// with one offset of 1 writes 3 into the request.
			int tmpidx=index;
			foreach(VvoIndex element in this.IndexList)
			{
				if (element is VvoIndexEnum)
				{
					VvoIndexEnum enumElement=element as VvoIndexEnum;
					tmpidx+=enumElement.Offset;
				}
			}

			string result=base.EddGetRequest();
			return(result.Replace("tmpIdx(INFO,INDEX)",tmpidx.ToString()));
		}
		/// <summary>
		/// Returns the EDD source for received datas
		/// </summary>
		/// <returns>Returns string with EDD source</returns>
		public override string EddGetResponse()
		{
			string request="";
			
			for(int i=0;i<Content.Length;i++)
			{
				if(i>0) request+=", ";
				// The [tmpIdx] suffix is the placeholder that EddGetResponse(int) replaces, so the
				// two must match.
				request+="var"+Content[i].ParameterName +"[tmpIdx]";
			}
			return(request); 
		}
		public override string EddGetResponse(int index)
		{
			string response=this.EddGetResponse();
			return(response.Replace("[tmpIdx]","["+index.ToString()+"]"));
		}
		#endregion

		#region comparision 

		/// <summary>
		/// Compares this transaction whith another one.
		/// </summary>
		/// <param name="obj">VvoTransaction object for comparision.</param>
		/// <returns>true:   Both transactions are equal.</returns>
		/// <remarks>The object "obj" is serialied from a different EDD. The value ONLY is an serialized 
		/// index reference.</remarks>
		public bool CompareTo(VvoArrayTransaction obj) 
		{
			if(Name!=obj.Name) return(false);
			if(Protocol!=obj.Protocol) return(false);
			if(UsedByDtm!=obj.UsedByDtm) return(false);
			if(UsedByEdd!=obj.UsedByEdd) return(false);
			if(IsCommand!=obj.IsCommand) return(false);
			if(FFrecordName!=obj.FFrecordName) return(false);
			if(Number!=obj.Number) return(false);
			if(Escape!=obj.Escape) return(false);
			if(ArrayLen!=obj.ArrayLen) return(false);
			if(Note!=obj.Note) return(false);
			// This length check keeps obj.Content[i] within range in the loop below.
			if(Content.Length!=obj.Content.Length) return (false); //Array transaction for VVO must have only one content element
			for(int i=0; i<Content.Length;i++)
			{
				if(Content[i].ParameterName!=obj.Content[i].ParameterName) return(false);
				if(Content[i].DataType!=obj.Content[i].DataType) return(false);
				if(Content[i].ItemMask!=obj.Content[i].ItemMask) return(false);
				if(Content[i].StructureElementName!=obj.Content[i].StructureElementName) return(false);
			}
			if(IndexCount!=obj.IndexCount) return(false);
			for(int i=0;i<IndexList.Length;i++)
			{
				VvoIndexConst thisIndex=IndexList[i] as VvoIndexConst;
				VvoIndexConst objIndex=obj.IndexList[i] as VvoIndexConst;
				if(thisIndex !=null && objIndex!=null)
				{
					if(thisIndex.IndexValue!=objIndex.IndexValue) return(false);
					continue;
				}
				VvoIndexRef thisIndexRef=IndexList[i] as VvoIndexRef;
				VvoIndexRef objIndexRef=obj.IndexList[i] as VvoIndexRef;
				if(thisIndexRef != null && objIndexRef != null)
				{
					if(thisIndexRef.VariableReference!=objIndexRef.VariableReference) return(false);
					continue;
				}
				VvoIndexEnum thisIndexEnum=IndexList[i] as VvoIndexEnum;
				VvoIndexEnum objIndexEnum=obj.IndexList[i] as VvoIndexEnum;
				if(thisIndexEnum != null && objIndexEnum != null)
				{
					if(thisIndexEnum.IndexType!=objIndexEnum.IndexType) return(false);
					if(thisIndexEnum.Offset!=objIndexEnum.Offset) return(false);
					continue;
				}
				return(false);
			}
			return(true);
		}
		#endregion
	}
}
