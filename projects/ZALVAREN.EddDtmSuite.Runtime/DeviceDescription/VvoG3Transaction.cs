/*
 * Adds to the Transaction base the attributes of a device transaction: an index, a
 * separate-communication flag, fieldbus slot, index and type, handling kind and FF record type.
 * From these and the inherited Content array it builds EDD text and computes byte lengths.
 * CompareTo checks the inherited and own attributes and then defers the content check to the
 * inherited CompareContensAndProperties.
 */
using System;
using System.Xml.Serialization;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Beschreibung aller für die Geräteapps relevanten Transaktionen
	/// </summary>
	public class VvoG3Transaction:Transaction
	{
		private int index;
		private bool communicateSeparatly;
		private int fieldbusSlot;
		private int fieldbusIndex;
		private HandlingType handling;
		private BusType fieldbusType;
		private string ffRecordType;

		/// <summary>
		/// CommunicateSeparately is not set here and starts false from the field default.
		/// </summary>
		public VvoG3Transaction()
		{
			index = 0;
			fieldbusSlot = 0;
			fieldbusIndex = 0;
			handling = HandlingType.None;
			fieldbusType = BusType.undefined;
			ffRecordType = string.Empty;
		}

		/// <summary>
		/// Attributwert in den Werten "0" und "1" der Transaktion
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}
		/// <summary>
		/// Attributwert für das SEPARAT-Attribut der Transaktion 
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool CommunicateSeparately
		{
			get
			{
				return communicateSeparatly;
			}
			set
			{
				communicateSeparatly = value;
			}
		}

		/// <summary>
		/// Dient der Feldbuskommunikation
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int FieldbusSlot
		{
			get
			{
				return fieldbusSlot;
			}
			set
			{
				fieldbusSlot = value;
			}
		}
		/// <summary>
		/// Dient der Feldbuskommunikation
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int FieldbusIndex
		{
			get
			{
				return fieldbusIndex;
			}
			set
			{
				fieldbusIndex = value;
			}
		}
		/// <summary>
		/// Gibt den Transaktionstyp im Zusammenhang mit der DTM an (siehe auch Enum im Transaktion-Object)
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public HandlingType Handling
		{
			get
			{
				return handling;
			}
			set
			{
				handling = value;
			}
		}
		/// <summary>
		/// Feldbustyp
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public BusType FieldbusType
		{
			get
			{
				return fieldbusType;
			}
			set
			{
				fieldbusType = value;
			}
		}
		/// <summary>
		/// Name einer FF-Recordtype (WRITE oder READ)
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string FFrecordType
		{
			get
			{
				return ffRecordType;
			}
			set
			{
				ffRecordType = value;
			}
		}

		/// <summary>
		/// Splits the index into a high and a low byte, each masked to 0..255 and written in
		/// decimal after a fixed first token; for example, index 291 (0x0123) gives "0xfc,1, 35".
		/// Bits above 16 are dropped, so 70000 gives high 17 and low 112.
		/// </summary>
		public override string EddGetRequest()
		{
			string eddRequest="";
			int lowbyte;
			int highbyte;
			
			lowbyte = this.index & 0x00ff;
			highbyte = (this.index >>8)& 0x00ff;
			eddRequest = "0xfc," + highbyte.ToString()+ ", " + lowbyte.ToString();
			
			return eddRequest;
		}
		/// <summary>
		/// An out-of-range iElement throws from the Content array access.
		/// </summary>
		public override string EddGetResponse(int iElement)
		{
			string eddResponse="";
			eddResponse = "var"+this.Content[iElement].ParameterName;
			return eddResponse;
		}

		/// <summary>
		/// Joins the per-element names with ", " in Content order; for example, parameters A and B
		/// give "varA, varB". An empty Content gives an empty string.
		/// </summary>
		public override string EddGetResponse()
		{
			string eddResponse="";
			for (int i = 0;i < this.Content.Length;i++)
			{
				if (i > 0) eddResponse += ", ";
				eddResponse += EddGetResponse(i);
			}
			return eddResponse;
		}

		/// <summary>
		/// Fixed sizes come from the data type, while ASCII and BYTEARRAY take the element's
		/// ArrayLength. Any data type not listed leaves the result at 0 and adds nothing to the
		/// total.
		/// </summary>
		public int DataLength(int iElement)
		{
			int dataLength = 0;
			switch (this.Content[iElement].DataType)
			{
				case VvoTransaction.VVODataTypes.BYTE:
				case VvoTransaction.VVODataTypes.UBYTE:
					dataLength = 1;
					break;
				case VvoTransaction.VVODataTypes.WORD:
				case VvoTransaction.VVODataTypes.UWORD:
					dataLength = 2;
					break;
				case VvoTransaction.VVODataTypes.LONG:
				case VvoTransaction.VVODataTypes.ULONG:
				case VvoTransaction.VVODataTypes.FLOAT:
					dataLength = 4;
					break;
				case VvoTransaction.VVODataTypes.ASCII:
				case VvoTransaction.VVODataTypes.BYTEARRAY:
					dataLength = this.Content[iElement].ArrayLength;
					break;
			}
			return dataLength;
		}
		/// <summary>
		/// Sum over all elements; for example, WORD, FLOAT and an ASCII element of length 8 give 2
		/// + 4 + 8 = 14.
		/// </summary>
		public int DataLength()
		{
			int dataLength = 0;
			for (int i=0;i < this.Content.Length;i++)
				dataLength += DataLength(i);
			return dataLength;
		}
		
		/// <summary>
		/// Returns true only if every listed attribute matches, and stops at the first difference;
		/// the content check comes last.
		/// </summary>
		public bool CompareTo(VvoG3Transaction obj )
		{
			if (this.Name != obj.Name)return false;
			if (this.Protocol != obj.Protocol)return false;
			if (this.UsedByDtm != obj.UsedByDtm)return false;
			if (this.UsedByEdd != obj.UsedByEdd)return false;
	
			if (IsCommand != obj.IsCommand)return false;	
			if (FFrecordName != obj.FFrecordName)return false;
			if (this.CommunicateSeparately != obj.CommunicateSeparately)return false;
			if (Index != obj.Index)return false;
			if (this.FieldbusSlot != obj.FieldbusSlot)return false;
			if (this.FieldbusIndex != obj.FieldbusIndex)return false;
			if (this.Handling != obj.Handling)return false;
			if (this.FieldbusType != obj.FieldbusType)return false;
			if (FFrecordType != obj.FFrecordType)return false;
			if (Note != obj.Note)return false;
			if (CompareContensAndProperties(obj) == false) return false;
			return true;
		}

		/// <summary>
		/// Short label built from the index alone; for example, index 5 gives "I&lt;5&gt;".
		/// </summary>
		public string GetDescriptionString()
		{
			string retValue;
			retValue = string.Empty;
			retValue = "I<" + this.index.ToString() + ">";

			return retValue;
		}

		/// <summary>
		/// Returns the position of the first content element with that parameter name, or -1. That
		/// position is the iElement that EddGetResponse(int) and DataLength(int) expect.
		/// </summary>
		public int GetSubIndexForParameter(string parameter)
		{
			for (int i =0;i< Content.Length;i++)
			{
				if (Content[i].ParameterName == parameter)
					return i;
			}
			return -1;
		}
			
	}
}
