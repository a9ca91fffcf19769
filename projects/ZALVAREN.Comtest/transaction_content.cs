/*
 * Converts typed transaction parameters between three forms: semicolon-separated text typed by a
 * user, raw bus bytes of a request or response, and display strings. The array content keeps its
 * values in a DataArray, which boxes each element as the CLR type that matches its data type so
 * that GetValue can unbox it again. ParseContent builds such an array and stores it in Data,
 * AddRequestData appends its bytes to a request buffer through ArrayFunctions, and
 * ReadResponseData rebuilds one from a response while advancing a caller-owned index.
 * GenericSerialization saves objects to XML files and loads them back.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using UnsafeOperations;

namespace ZALVAREN.Comtest
{
	public class GenericSerialization
	{
		public GenericSerialization()
		{
		}

		/// <summary>
		/// Serializes obj with an XmlSerializer built for its runtime type. It returns false
		/// instead of throwing when writing or serializing fails, and writes the reason to the
		/// debug output.
		/// </summary>
		public static bool SaveObjectAsXml(Object obj, string path)
		{
			// This line is outside the try block, so a null obj or an unserializable type throws
			// to the caller instead of returning false.
			XmlSerializer serializer = new XmlSerializer(obj.GetType());

			try
			{
				TextWriter w = new StreamWriter(path);
				serializer.Serialize(w, obj);
				w.Close();
				return true;
			}
			catch(Exception e)
			{
				System.Diagnostics.Debug.Write( "Serialization error:"+e.Message+"\nPath:"+path+"\n Type:" + obj.GetType().ToString());
				return false;
			}
		}

		/// <summary>
		/// Returns the deserialized object, which the caller must cast to t, or null if the file
		/// can't be read or parsed.
		/// </summary>
		public static Object ReadObjectFromXml(string path,Type t)
		{
			XmlSerializer serializer = new XmlSerializer(t);
			try
			{
				TextReader r = new StreamReader(path);
				Object O = serializer.Deserialize(r);
				r.Close();
				return O;
			}
			catch(Exception e)
			{
				System.Diagnostics.Debug.Write( "Deserialization error:"+e.Message + "\nPath:" + path + "\n Type:" + t.ToString());
				return null;
			}
		}


	}

	[Serializable()]
	public class TransactionContentArray : TransactionContent
	{
		/// <summary>
		/// A value of 0 means the count is taken from the input each time it is parsed or read.
		/// </summary>
		private int numberOfElements;//size of array, 0 for variable size
		/// <summary>
		/// The setter also recomputes the variable-size flag, so the two fields stay consistent
		/// when the value comes from XML.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public int NumberOfElements
		{
			get
			{
				return numberOfElements;
			}
			set
			{
				numberOfElements = value;
				variable = (numberOfElements == 0);
			}
		}

		private bool variable;//is array size variable?
		[System.Xml.Serialization.XmlAttribute]
		public bool IsVariableSizeArray
		{
			get
			{
				return variable;
			}
		}

		/// <summary>
		/// Standard Constructor for Serialization
		/// </summary>
		public TransactionContentArray()
		{
			numberOfElements = 0;
		}
		public TransactionContentArray(int numberOfElements)
		{
			this.numberOfElements = numberOfElements;
			variable = (numberOfElements == 0);
		}

		/// <summary>
		/// Decodes numberOfElements values of vvoDataType from data starting at idx. Because idx is
		/// passed by ref, it is left just past the consumed bytes so the next content can continue
		/// reading from there.
		/// </summary>
		public override object ReadResponseData(byte[] data, ref int idx)
		{
			if(variable)
			{
				// For a variable-size array, the count is the number of whole elements left in the
				// buffer. For example, 10 bytes, idx 2 and an element size of 4 give (10-2)/4 = 2
				// elements.
				numberOfElements = (data.Length-idx)/sizeOfType;
			}
			DataArray array = new DataArray(vvoDataType,numberOfElements);
			for(int i=0;i<numberOfElements;i++)
			{
				// A short response ends decoding early, and the remaining elements keep the zero
				// that the DataArray constructor put there.
				if(idx >= data.Length)
					return array;

				switch (vvoDataType)
				{
						case Transaction.VVODataTypes.VS8:
						array.SetValue(i,(sbyte)data[idx++]);
						break;
						case Transaction.VVODataTypes.VU8:
						array.SetValue(i,data[idx++]);
						break;
						case Transaction.VVODataTypes.VFLT32:
						array.SetValue(i,CopyOperations.BusBytesToFloat(data,idx));
						idx+=4;
						break;
						case Transaction.VVODataTypes.VS32:
						array.SetValue(i,CopyOperations.BusBytesToLong(data,idx));
						idx+=4;
						break;
						case Transaction.VVODataTypes.VU32:
						array.SetValue(i,CopyOperations.BusBytesToULong(data,idx));
						idx+=4;
						break;
						case Transaction.VVODataTypes.VU16:
						array.SetValue(i,CopyOperations.BusBytesToUWord(data,idx));
						idx+=2;
						break;
						case Transaction.VVODataTypes.VS16:
						array.SetValue(i,CopyOperations.BusBytesToWord(data,idx));
						idx+=2;
						break;
						case Transaction.VVODataTypes.VCHAR:
						break;		
				}
			}
			return array;
		}

		/// <summary>
		/// Appends the bus bytes of each element to data and returns the grown array. Each append
		/// allocates a new buffer, so the caller must use the return value rather than the array it
		/// passed in.
		/// </summary>
		public override byte[] AddRequestData(byte[] data, object requestDataObj)
		{
			if(!(requestDataObj is DataArray))
			{
				throw new Exception("wrong data type in <"+parameterName+">");
			}
			DataArray array = requestDataObj as DataArray;
			// The number of elements written comes from numberOfElements, not from the array
			// passed in. For variable-size content, that count is whatever the last ParseContent
			// or ReadResponseData call set.
			for(int i=0;i<numberOfElements;i++)
			{
				switch (vvoDataType)
				{
						case Transaction.VVODataTypes.VS8:
						data=ArrayFunctions.AddArray(data,(CopyOperations.SByteToBusBytes((sbyte)array.GetValue(i))));
						break;
						case Transaction.VVODataTypes.VU8:
						data = ArrayFunctions.AddArray(data,(byte)array.GetValue(i));
						break;
						case Transaction.VVODataTypes.VFLT32:
						data=ArrayFunctions.AddArray(data,(CopyOperations.FloatToBusBytes((float)array.GetValue(i))));
						break;
						case Transaction.VVODataTypes.VS32:
						data=ArrayFunctions.AddArray(data,(CopyOperations.LongToBusBytes((int)array.GetValue(i))));
						break;
						case Transaction.VVODataTypes.VU32:
						data=ArrayFunctions.AddArray(data,(CopyOperations.ULongToBusBytes((uint)array.GetValue(i))));
						break;
						case Transaction.VVODataTypes.VU16:
						data=ArrayFunctions.AddArray(data,(CopyOperations.UWordToBusBytes((ushort)array.GetValue(i))));
						break;
						case Transaction.VVODataTypes.VS16:
						data=ArrayFunctions.AddArray(data,(CopyOperations.WordToBusBytes((short)array.GetValue(i))));
						break;
						case Transaction.VVODataTypes.VCHAR:
						break;		
				}
			}
			return data;
		}

		/// <summary>
		/// Parses text such as "1;2;3" into a DataArray. The result is also stored in Data, so
		/// FormattedData and later request building see it.
		/// </summary>
		public override object ParseContent(string input)
		{
			// Split always returns at least one element, so an empty input becomes one empty
			// string. That string then fails parsing as "[1]".
			string[] values = input.Split(';');
			if(variable)
			{
				numberOfElements = values.Length;
				if(numberOfElements == 0)
				{
					throw new Exception("Not enough input data in <"+ParameterName+">");
				}
			}
			else
			{
				if(numberOfElements > values.Length)
				{
					throw new Exception("Not enough input data in <"+ParameterName+">");
				}
				else if(numberOfElements < values.Length)
				{
					throw new Exception("Too many input data in <"+ParameterName+">");
				}
			}
			DataArray array = new DataArray(vvoDataType,numberOfElements);
			for(int i=0 ; i<numberOfElements;i++)
			{
				try
				{
					switch (vvoDataType)
					{
						case Transaction.VVODataTypes.VS8:
							array.SetValue(i,sbyte.Parse(values[i]));
							break;
						case Transaction.VVODataTypes.VU8:
						case Transaction.VVODataTypes.VCHAR:
							array.SetValue(i,byte.Parse(values[i]));
							break;
						case Transaction.VVODataTypes.VFLT32:
							// current application decimal character
							string s = Application.CurrentCulture.NumberFormat.NumberDecimalSeparator;
							// replace decimal character with current application character
							string val = values[i];
							// Both '.' and ',' are turned into the current culture's decimal
							// separator, so "1.5" and "1,5" both parse as one and a half.
							val = val.Replace(".",s);
							val = val.Replace(",",s);
							array.SetValue(i,float.Parse(val));
							break;
						case Transaction.VVODataTypes.VS32:
							array.SetValue(i,int.Parse(values[i]));
							break;
						case Transaction.VVODataTypes.VU32:
							array.SetValue(i,uint.Parse(values[i]));
							break;
						case Transaction.VVODataTypes.VU16:
							array.SetValue(i,ushort.Parse(values[i]));
							break;
						case Transaction.VVODataTypes.VS16:
							array.SetValue(i,short.Parse(values[i]));
							break;
					}
				}
				catch
				{
					// Any parse failure, including overflow such as 300 for an unsigned 8-bit
					// value, is reported with a one-based element position.
					throw new Exception("Invalid value in <"+parameterName+"["+(i+1)+"]>");
				}
			}
			Data = array;
			return array;
		}

		/// <summary>
		/// Produces the same semicolon-separated layout that ParseContent reads.
		/// </summary>
		public string FormatContent(object data)
		{
			if(!(data is DataArray))
			{
				throw new Exception("wrong data type in <"+parameterName+">");
			}
			DataArray array = data as DataArray;
			return array.GetValueString();
		}

		public override string FormattedData
		{
			get
			{
				string str = "";
				if(Data == null)
				{
					str = "";
				}
				else
					str = FormatContent(Data);
				return str;
			}
		}


	}


	[Serializable()]
	public class TransactionContentEnum : TransactionContent
	{
		[System.Xml.Serialization.XmlArrayItem(typeof(TransactionContentEnumItem))]
		public TransactionContentEnumItem[] Items;//values of enum items
		public bool IsBitEnum;

		public TransactionContentEnum()
		{
			Items = new TransactionContentEnumItem[0];
		}
	
		public override string FormattedData
		{
			get
			{
				string str = "";
				if(Data == null)
				{
					str = "";
					return str;
				}
				else
				{
					string val = Data.ToString();
					// Bit enums show the raw number followed by the names of all items whose bits
					// are set. For example, with A=1 and B=4, the value 5 shows as "5 (A | B)".
					if(IsBitEnum)
					{
						str = val;
						uint value = uint.Parse(val);
						uint mask = 0;
						string text = "(";	
						foreach(TransactionContentEnumItem eItem in Items)
						{
							if((eItem.Value & value) != 0)
							{
								if(text != "(") text += " | ";
								text += eItem.Name;
								mask |= (uint)eItem.Value;
							}
						}
						// Bits not covered by any item add "...". For example, 6 with the items
						// above shows as "6 (B | ...)".
						if(mask != value)
						{
							if(text != "(") text += " | ";
							text += "...";
						}
						text +=")";
						// A value that matches no item, such as 0, shows an all-zero hexadecimal
						// placeholder whose width depends on the data type instead of "()".
						if(text != "()")
						{
							str = str + " " + text;
						}
						else
						{
							switch(DataType)
							{
								case Transaction.VVODataTypes.VS8:
								case Transaction.VVODataTypes.VU8:
									str+=" (0x00)";
									break;
									
								case Transaction.VVODataTypes.VS16:
								case Transaction.VVODataTypes.VU16:
									str+=" (0x0000)";
									break;
									
								case Transaction.VVODataTypes.VS32:
								case Transaction.VVODataTypes.VU32:
									str+=" (0x00000000)";
									break;
							}
						}
					}
					else
					{
						str = val;
						// Non-bit enums compare the item values with the data as strings, and fall
						// back to the raw value when nothing matches.
						foreach(TransactionContentEnumItem eItem in Items)
						{
							if(eItem.Value.ToString() ==val)
							{
								str = eItem.ToString();
								break;
							}
						}
					}
					return str;
				}
			}
		}


	}

	[Serializable()]
	public class DataArray
	{
		private Transaction.VVODataTypes vvoDataType;
		private object[] data;
	
		public DataArray(Transaction.VVODataTypes vvoDataType, int length)
		{
			this.vvoDataType = vvoDataType;
			// Each slot is filled with a zero of the exact type that GetValue will unbox to. Data
			// types not listed in the switch get a long zero.
			data=new object [length];
			object o;
			switch (vvoDataType)	
			{  
				case Transaction.VVODataTypes.VS8:
					o= (sbyte)0;
					break;
				case Transaction.VVODataTypes.VU8:
				case Transaction.VVODataTypes.VCHAR:
					o= (byte)0;
					break;
				case Transaction.VVODataTypes.VS32:
					o= 0;
					break;
				case Transaction.VVODataTypes.VU32:
					o= 0u;
					break;
				case Transaction.VVODataTypes.VU16:
					o= (ushort)0;
					break;
				case Transaction.VVODataTypes.VS16:
					o= (short)0;
					break;
				case Transaction.VVODataTypes.VFLT32:
					o= 0f;
					break;
				default:
					o= 0L;
					break;
			}
			for(int i=0;i< length;i++)
				data[i]= o;
		}

		/// <summary>
		/// Unboxing succeeds only if the stored value has exactly the type matching vvoDataType,
		/// for example an int for VS32. For data types not in the switch, it returns null.
		/// </summary>
		public object GetValue(int index)
		{
			object v=null;

			switch (vvoDataType)
			{  
				case Transaction.VVODataTypes.VS8:
					v = (sbyte)data[index];
					break;
				case Transaction.VVODataTypes.VU8:
				case Transaction.VVODataTypes.VCHAR:
					v = (byte)data[index];
					break;
				case Transaction.VVODataTypes.VS32:
					v=(int)data[index];
					break;
				case Transaction.VVODataTypes.VU32:
					v=(uint)data[index];
					break;
				case Transaction.VVODataTypes.VFLT32:
					v=(float)(data[index]);
					break;
				case Transaction.VVODataTypes.VS16:
					v = (short)data[index];
					break;
				case Transaction.VVODataTypes.VU16:
					v=(ushort)data[index];
					break;
			}

			return v;
		}

		/// <summary>
		/// The overload is chosen by the compile-time type of v, so callers must pass the type that
		/// matches the array's data type.
		/// </summary>
		public void SetValue(int index, sbyte v)
		{
			data[index] = v;
		}
		public void SetValue(int index, byte v)
		{
			data[index] = v;
		}
		public void SetValue(int index, float v)
		{
			data[index] = v;
		}
		public void SetValue(int index, int v)
		{
			data[index] = v;
		}
		public void SetValue(int index, uint v)
		{
			data[index] = v;
		}
		public void SetValue(int index, short v)
		{
			data[index] = v;
		}
		public void SetValue(int index, ushort v)
		{
			data[index] = v;
		}
		/// <summary>
		/// Joins the values with ';' and no separator after the last one. For example, 1, 2 and 3
		/// give "1;2;3".
		/// </summary>
		public string GetValueString()
		{
			string s=string.Empty;
			for (int i=0;i<data.Length;i++)
			{
				if(i>0)s+=";";
				s+=data[i].ToString();
			}
			return s;
		}
	}

	public class ArrayFunctions
	{
		//combine two byte-arrays to one, keeping order
		public static byte[] AddArray (byte[] a, byte[] b)
		{
			// The elements of a come first, followed by those of b. Neither input array is
			// changed.
			byte[] result = new byte[a.Length+b.Length];
			a.CopyTo(result,0);
			b.CopyTo(result,a.Length);
			return result;
		}

		//add one byte at the end of byte-array
		public static byte[] AddArray (byte[] a, byte b)
		{
			// Allocates a new array one byte longer, so repeated appends copy the whole buffer
			// each time.
			byte[] result = new byte[a.Length+1];
			a.CopyTo(result,0);
			result[a.Length] = b;
			return result;
		}

	}
}
