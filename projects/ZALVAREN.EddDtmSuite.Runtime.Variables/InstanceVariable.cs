using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Variables
{
	using InstanceDataTypes = InstanceVariables.InstanceDataTypes;
	using InstanceDataStatusTypes = InstanceVariables.InstanceDataStatusTypes;

	/// <summary>
	/// One device parameter. Every value is held as a string; typed accessors parse it and give 0
	/// when parsing fails.
	/// </summary>
	public class InstanceVariable
	{
		//these variables are used to store the InstanceVariable
		private string id;
		private string valueStr;
		private InstanceDataTypes dataType;
		private InstanceDataStatusTypes status;
		private int modified;
		private int blockNo;
		private string blockType;
		private int parameterStatus;

		public static string PositiveInfinite = "Infinity";
		public static string NegativeInfinite = "-Infinity";

		/// <summary>
		/// initial
		/// </summary>
		public InstanceVariable()
		{
			id = "";
			valueStr = "";
			status = InstanceDataStatusTypes.defaultData;
			dataType = InstanceDataTypes.Ascii;
			modified = 0;
			blockNo = 0;
			blockType = "";
			parameterStatus = 0;
		}


		/// <summary>
		/// initial
		/// </summary>
		public InstanceVariable(string Id, InstanceDataTypes dataType)
		{
			this.id = Id;
			this.valueStr = "";
			this.dataType = dataType;
			this.status = InstanceDataStatusTypes.defaultData;
			this.blockNo = 0;
			this.blockType = "";
		}
		/// <summary>
		/// Modified and ParameterStatus are not set here, so they keep their int default of 0.
		/// </summary>
		public InstanceVariable(string Id, InstanceDataTypes dataType, int blockNo, string blockType)
		{
			this.id = Id;
			this.valueStr = "";
			this.dataType = dataType;
			this.status = InstanceDataStatusTypes.defaultData;
			this.blockNo = blockNo;
			this.blockType = blockType;
		}

		/// <summary>
		/// Copies every field one by one, so a field added to the class must be added here too or
		/// clones will lose it.
		/// </summary>
		public InstanceVariable Clone()
		{
			InstanceVariable c = new InstanceVariable();
			c.BlockNo = this.BlockNo;
			c.BlockType = this.BlockType;
			c.DataType = this.DataType;
			c.ID = this.ID;
			c.Modified = this.Modified;
			c.ParameterStatus = this.ParameterStatus;
			c.Status = this.Status;
			c.ValueStr = this.ValueStr;

			return c;
		}

		/// <summary>
		/// Serialization version of Modified
		/// </summary>		
		[XmlAttribute("Mo")]
		public int SerializedModified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		[XmlIgnore]
		public int Modified
		{
			set
			{
				modified = value;
			}
			get
			{
				return modified;
			}
		}

		/// <summary>
		/// Serialization version of ID
		/// </summary>
		[XmlAttribute("ID")]
		public string ID
		{
			set
			{
				id = value;
			}
			get
			{
				return id;
			}
		}


		/// <summary>
		/// Serialization version of Status
		/// </summary>
		[XmlAttribute("St")]
		public InstanceDataStatusTypes SerializedStatus
		{
			set
			{
				status = value;
			}
			get
			{
				return status;
			}
		}

		/// <summary>
		/// Status, ValueStr, DataType, BlockNo and BlockType are marked XmlIgnore so that each
		/// value is written once, under its short Serialized* name.
		/// </summary>
		[XmlIgnore]
		public InstanceDataStatusTypes Status
		{
			set
			{
				status = value;
			}
			get
			{
				return status;
			}
		}

		/// <summary>
		/// Here the User should add Parameterstatus from Instancevariables in KSG
		/// </summary>
		[XmlIgnore]
		public int ParameterStatus
		{
			set
			{
				parameterStatus = value;
			}
			get
			{
				return parameterStatus;
			}
		}

		/// <summary>
		/// Serialization version of ValueStr
		/// </summary>
		[XmlAttribute("VS")]
		public string SerializedValueStr
		{
			set
			{
				valueStr = value;
			}
			get
			{
				return valueStr;
			}
		}

		[XmlIgnore]
		public string ValueStr
		{
			set
			{
				valueStr = value;
			}
			get
			{
				return valueStr;
			}
		}

		/// <summary>
		/// not serializable
		/// </summary>
		[XmlIgnore]
		public int ValueInt
		{
			get
			{
				int var = 0;

				// An empty or unparsable string, including one with a fraction such as "1.5",
				// reads as 0, so 0 cannot be told apart from invalid.
				if (valueStr == "")
					return 0;

				try
				{
					var = int.Parse(valueStr);
				}
				catch
				{
					var = 0;
				}

				return var;
			}
			set
			{
				valueStr = value.ToString();
			}
		}

		/// <summary>
		/// not serializable
		/// </summary>
		[XmlIgnore]
		public long ValueLong
		{
			get
			{
				long var = 0;

				if (valueStr == "")
					return 0;

				try
				{
					var = long.Parse(valueStr);
				}
				catch
				{
					var = 0;
				}

				return var;
			}
			set
			{
				valueStr = value.ToString();
			}
		}

		/// <summary>
		/// not serializable
		/// </summary>
		[XmlIgnore]
		public double ValueDbl
		{
			get
			{
				double var = 0;

				if (valueStr == "")
					return 0;

				try
				{
					// Unlike ValueInt and ValueLong, this goes through DoubleParse, which accepts
					// either '.' or ',' as the decimal mark and the infinity words.
					var = DoubleParse(valueStr);
				}
				catch
				{
					var = 0;
				}

				return var;
			}
			set
			{
				// Infinities are written as fixed words that DoubleParse can match again when the
				// value is read back.
				if (double.IsNegativeInfinity(value))
					valueStr = NegativeInfinite;
				else if (double.IsPositiveInfinity(value))
					valueStr = PositiveInfinite;
				else
					valueStr = value.ToString();
			}
		}

		/// <summary>
		/// Serialization version of DataType (DT to save space in file)
		/// </summary>
		[XmlAttribute("DT")]
		public InstanceDataTypes SerializedDataType
		{
			set
			{
				dataType = value;
			}
			get
			{
				return dataType;
			}
		}

		[XmlIgnore]
		public InstanceDataTypes DataType
		{
			set
			{
				dataType = value;
			}
			get
			{
				return dataType;
			}
		}

		/// <summary>
		/// Serialization version of BlockNo (BN to save space in file)
		/// </summary>
		[XmlAttribute("BN")]
		public int SerializedBlockNo
		{
			set
			{
				blockNo = value;
			}
			get
			{
				return blockNo;
			}
		}

		[XmlIgnore]
		public int BlockNo
		{
			set
			{
				blockNo = value;
			}
			get
			{
				return blockNo;
			}
		}

		/// <summary>
		/// Serialization version of BlockType (BT to save space in file)
		/// </summary>
		[XmlAttribute("BT")]
		public string SerializedBlockType
		{
			set
			{
				blockType = value;
			}
			get
			{
				return blockType;
			}
		}

		[XmlIgnore]
		public string BlockType
		{
			set
			{
				blockType = value;
			}
			get
			{
				return blockType;
			}
		}

		public virtual void ResetModified()
		{
			modified = 0;
		}

		/// <summary>
		/// Marks the value as changed offline; ResetModified clears only the flag and leaves Status
		/// as it is.
		/// </summary>
		public void SetOfflineChanged()
		{
			modified = 1;
			status = InstanceDataStatusTypes.validModified;
		}

		private static double DoubleParse(string stringNum)
		{
			stringNum = stringNum.Trim();

			// The infinity words are checked before the separators are replaced, so "-Infinity" is
			// never altered by the replacement.
			if (stringNum == "")
				return 0;
			else if (stringNum == PositiveInfinite)
				return double.PositiveInfinity;
			else if (stringNum == NegativeInfinite)
				return double.NegativeInfinity;

			//Get Decimal Seperator from Control Panel (Currently used) - (Microsoft.NET)
			string separator = SystemProperties.NumberDecimalSeparator();

			/* Replace the default Decimal Seperator "." with the Control Panel Decimal Separator
			 * (,.)- Mostly . is the primary option, but some time we may get , - since some PROFIBUS DPV0 devices send
			 * the floating data as , 
			 */
			stringNum = stringNum.Replace(".", separator);
			// Both marks become the local separator, so "1.5" and "1,5" both read as 1.5. Digit
			// grouping is lost: "1,000.5" has two separators and fails, giving 0.
			stringNum = stringNum.Replace(",", separator);

			try
			{
				return double.Parse(stringNum);
			}
			catch
			{
				return 0;
			}
		}


	}

	/// <summary>
	/// Implements the Collection of Instance Variables
	/// </summary>
	public class InstanceVariableCollection : System.Collections.CollectionBase
	{

		public InstanceVariable this[int index]
		{
			get { return (InstanceVariable)List[index]; }
			set { List[index] = value; }
		}
		public int Add(InstanceVariable value) { return List.Add(value); }
		public int IndexOf(InstanceVariable value) { return List.IndexOf(value); }
		public void Insert(int index, InstanceVariable value) { List.Insert(index, value); }
		public void Remove(InstanceVariable value) { List.Remove(value); }
		public bool Contains(InstanceVariable value) { return List.Contains(value); }

		/// <summary>
		/// Setting by ID replaces the first entry with that ID or appends a new one, so this setter
		/// adds no duplicates.
		/// </summary>
		public InstanceVariable this[string id]
		{
			get { return this.GetItemByID(id); }
			set
			{
				//Check if the item is already available
				for (int loop = 0; loop < List.Count; loop++)
				{
					if (((InstanceVariable)List[loop]).ID == id)
					{
						//Overwrite the older one
						List[loop] = value;
						return;
					}
				}
				//Add new
				List.Add(value);
			}
		}

		/// <summary>
		/// Get an item in Instance Variable based on ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public InstanceVariable GetItemByID(string id)
		{
			for (int loop = 0; loop < List.Count; loop++)
			{
				if (((InstanceVariable)List[loop]).ID == id)
					return (InstanceVariable)List[loop];
			}

			// Returns null when no entry has the ID, so the string indexer also gives null for an
			// unknown ID.
			return null;
		}
	}

}
