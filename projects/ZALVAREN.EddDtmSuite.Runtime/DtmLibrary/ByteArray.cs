using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Zusammenfassung für ByteArray.
	/// </summary>
	public class ByteArray
	{
		private byte[] bytes;		
		/// <summary>
		/// Constructor
		/// </summary>
		public ByteArray()
		{
			this.bytes = new byte[0];
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bytes">array of byte</param>
		public ByteArray(byte[] bytes)
		{
			// Keeps the caller's array without copying, so later changes on either side are
			// shared.
			this.bytes = bytes;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bytes">array of byte</param>
		public ByteArray(byte[] bytes,int startIndex, int length)
		{
			// The result always has exactly length bytes; positions past the end of the source
			// stay zero. Example: source of 3 bytes, startIndex 2, length 4 gives source[2]
			// followed by three zeros.
			this.bytes = new byte[length];
			for(int loop=0; loop < length; loop++)
			{
				if(loop+startIndex<bytes.Length)
					this.bytes[loop] = bytes[loop+startIndex];
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="hex">bytes as string in hex</param>
		public ByteArray(string hex)
		{
			this.StringValue = hex;
		}

		/// <summary>
		/// returns a logical bit
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public bool GetBit(int idx)
		{
			// Bit 0 is the least significant bit of the first byte. Example: idx 10 reads byte 1,
			// bit 2. Indexes past the end read as false.
			int loop = idx/8;
			int bit = idx%8;
			if(loop<this.bytes.Length)
				return((this.bytes[loop]>>bit & 1) == 1); 
			else
			{
				return false;
			}
		}

		/// <summary>
		/// sets a logical bit (same numbering as GetBit; indexes past the end are ignored)
		/// </summary>
		public void SetBit(int idx, bool value)
		{
			int loop = idx/8;
			int bit = idx%8;
			if(loop<this.bytes.Length)
			{
				if(value)
					this.bytes[loop] |= (byte)(1<<bit);
				else
					this.bytes[loop] &= (byte)~(1<<bit);
			}
		}

		/// <summary>
		/// getter/setter bytes as string in hex 
		/// </summary>
		public string StringValue
		{ 
			get
			{
				return(BytesToHex(this.bytes));
			}
			set
			{
				this.bytes = HexToBytes(value);
			}      
		}

		/// <summary>
		/// converts a byte[] into a hex-string
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static string BytesToHex(byte[] bytes)
		{
			// A null array gives an empty string; each byte becomes two uppercase hex digits.
			string ret = string.Empty;
			if(bytes != null)
			{
				for(int i=0;i < bytes.Length;i++)
				{
					ret += string.Format("{0:X2}", bytes[i]);
				}
			}
			return ret;
		}


		/// <summary>
		/// converts a byte[] into a hex-string
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static string BytesToHex(byte[] bytes, int len)
		{
			string ret = string.Empty;
			if(bytes != null)
			{
				// Stops at whichever comes first, len or the end of the array.
				for(int i=0;i < bytes.Length && i<len;i++)
				{
					ret += string.Format("{0:X2}", bytes[i]);
				}
			}
			return ret;
		}
		/// <summary>
		/// converts a hex-string into a byte[] 
		/// </summary>
		/// <param name="hex"></param>
		/// <returns></returns>
		public static byte[] HexToBytes(string hex)
		{
			// An odd trailing character is ignored; non-hex characters make int.Parse throw, and a
			// null string throws.
			int len = hex.Length/2;
			byte[] data = new byte[len];
			for(int i=0;i < len;i++)
			{
				data[i] = (byte)int.Parse(hex.Substring(i*2,2), System.Globalization.NumberStyles.HexNumber);
			}
			return data;
		}


		/// <summary>
		/// convert a string into an Ascii-byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static string ByteArrayToAscii(byte[] bytes)
		{
			string retStr = "";

			Debug.Assert(bytes != null, "ByteArrayToAscii bytes==null");	


			// This method changes the caller's array in place: everything after the first zero
			// byte becomes zero and control bytes below 32 before it become spaces.
			bool nullFound = false;
			for(int i=0;i < bytes.Length;i++)
			{
				if(nullFound)
				{
					bytes[i] = 0;
				}
				else
				{
					if(bytes[i] == 0)
					{
						nullFound = true;
					}
					else
					{
						if(bytes[i] < 32)
							bytes[i] = 32;
					}
				}
			}
			char[] chars = new char[bytes.Length];
			// Each byte is widened to one char, so bytes of 128 and above become the Latin-1 code
			// points of the same value.
			bytes.CopyTo(chars, 0);

			string retVal = new string(chars);
				
			// Trailing zeros come from the terminator and the cleared tail; trimming them ends the
			// string at the first zero byte.
			retStr = retVal.TrimEnd(new char[] {'\0'});

			return retStr;
		}


		/// <summary>
		/// convert Ascii-string (without number detect) to bytes.
		/// </summary>
		/// <param name="ascStr"></param>
		/// <returns></returns>
		public static byte[] AsciiToByteArray(string ascStr)
		{
			byte[] data = new byte[ascStr.Length];
			for(int i=0;i < ascStr.Length;i++)
			{
				// Characters above 255 are truncated to their low byte by the cast.
				data[i] = (byte)Convert.ToChar(ascStr.Substring(i, 1));
			}
			return data;
		}


		/// <summary>
		/// getter/setter byte as IP-Address in string format
		/// IPv4 "192.168.1.1"
		/// IPv6 "2001:0db8:85a3:08d3:1319:8a2e:0370:7347"
		/// </summary>
		public string IpAddressString
		{ 
			get
			{
				return(HexToIpString(this.StringValue));
			}
			set
			{
				this.StringValue = IpStringToHex(value);
			}      
		}

		/// <summary>
		/// conver a hex-string into a string-representation of an IP-address
		/// </summary>
		/// <param name="hex"></param>
		/// <returns></returns>
		public static string HexToIpString(string hex)
		{
			int iLen = hex.Length/2;
			string ret = "";
			for(int i=0;i < iLen;i++)
			{
				if(iLen <= 4) // IPv4 = 4 bytes
				{
					ret += int.Parse(hex.Substring(i*2,2), System.Globalization.NumberStyles.HexNumber);			
					ret += ".";
				}
				else          // IPv6
				{
					ret += hex.Substring(i*2,2);			
					ret += ":";
				}
			}
			if(ret.Length > 0)
				ret = ret.Substring(0, ret.Length-1);
			return ret;
		}

		/// <summary>
		/// coverts an string rep. of an IP-address into a hex.string
		/// </summary>
		/// <param name="ipString"></param>
		/// <returns></returns>
		public static string IpStringToHex(string ipString)
		{
			string data = "";

			byte[] arr = new byte[4];
			string [] seg = ipString.Split(new char[] {'.'});
			// Input without any dot or colon yields an empty hex string, which sets the array to
			// zero bytes. Input with colons is read as fully written IPv6 hex digits.
			if(seg.Length == 1) // unvollständig
			{
				if(ipString.IndexOf(':') >= 0)
					data = ipString.Replace(":", "");
			}
			else // istvollständig
			{
				// Only IPv4 is parsed: at most four segments are used, missing ones stay 0,
				// unparsable ones become 0, and values above 255 keep only their low byte.
				for(int i=0; i < seg.Length && i < 4;i++)
				{
					try
					{
						int val = int.Parse(seg[i]);
						arr[i] = (byte)val;
					}
					catch
					{
						arr[i] = 0;
					}
				}
				data = BytesToHex(arr);
			}
			return data;
		}

		/// <summary>
		/// convert a string into a 4-Bytee Little Endian array
		/// </summary>
		/// <param name="longValue"></param>
		/// <returns></returns>
		public static byte[] LongToBytesVVO2(string longValue)
		{
			ConvertUnion ret = new ConvertUnion();
			// long.Parse throws on invalid text. Only the low four bytes are kept, in the
			// machine's byte order.
			ret.CompositeLong = long.Parse(longValue);

			byte[] data = new byte[4];
			data[0] = ret.Byte0;
			data[1] = ret.Byte1;
			data[2] = ret.Byte2;
			data[3] = ret.Byte3;

			return data;
		}

		/// <summary>
		/// converts a byte array (like a 4-byte float) into an uint32
		/// </summary>
		public static long BytesToLongVVO2(byte[] b)
		{
			return(BytesToLongVVO2(b, 0, b.Length, false));
		}
		
		/// <summary>
		/// convert a 4-Byte Litle Endian array into a int32
		/// </summary>
		/// <param name="b"></param>
		/// <param name="startOffset"></param>
		/// <param name="len"></param>
		/// <param name="signed"></param>
		/// <returns></returns>
		public static long BytesToLongVVO2(byte[] b, int startOffset, int len, bool signed)
		{
			ConvertUnion ret = new ConvertUnion();
			switch (len)
			{
				case 4:
					ret.Byte0 = b[0 + startOffset];
					ret.Byte1 = b[1 + startOffset];
					ret.Byte2 = b[2 + startOffset];
					ret.Byte3 = b[3 + startOffset];
					if(signed)
						return ret.CompositeInt;
					else
						return ret.CompositeUint;
				case 2:
					ret.Byte0 = b[0 + startOffset];
					ret.Byte1 = b[1 + startOffset];
					if(signed)
						return ret.CompositeShort;
					else
						return ret.CompositeUShort;
				// Lengths other than 2 and 4 return 0 without reading the array.
				default:
					return ret.CompositeUint;
			}
		}

		/// <summary>
		/// converts single bytes into uint32
		/// </summary>
		public static long MergeBytesToLongVVO2(byte b0, byte b1, byte b2, byte b3)
		{
			ConvertUnion ret = new ConvertUnion();
			ret.Byte0 = b0;
			ret.Byte1 = b1;
			ret.Byte2 = b2;
			ret.Byte3 = b3;
			
			return ret.CompositeUint;
		}


		public static float BytesToFloatVVO2(byte[] b)
		{
			return(BytesToFloatVVO2(b, 0));
		}

		/// <summary>
		/// convert a 4-Byte-Litle Endiand Array into a float
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float BytesToFloatVVO2(byte[] b, int startOffset)
		{
			if ( startOffset + 4 > b.Length )
			{
				System.Diagnostics.Debug.WriteLine("too few bytes in data at " + startOffset.ToString());
				return 0;
			}

			ConvertUnion ret = new ConvertUnion();
			ret.Byte0 = b[0 + startOffset];
			ret.Byte1 = b[1 + startOffset];
			ret.Byte2 = b[2 + startOffset];
			ret.Byte3 = b[3 + startOffset];
			
			return ret.FloatValue;
		}

		/// <summary>
		///  convert a float into a 4-byte-Little-Endin array and add it to an ArrayList
		/// </summary>
		/// <param name="fValue"></param>
		/// <param name="bytes"></param>
		public static void FloatToBytesVVO3(float fValue, ArrayList bytes)
		{
			ConvertUnion ret = new ConvertUnion();
			ret.FloatValue = fValue;
			// Bytes are appended in reverse union order, producing big-endian output on a
			// little-endian machine.
			bytes.Add(ret.Byte3);
			bytes.Add(ret.Byte2);
			bytes.Add(ret.Byte1);
			bytes.Add(ret.Byte0);
		}
		/// <summary>
		/// convert a int32 into a 4-byte-Big-Endin array and add it to an ArrayList
		/// </summary>
		/// <param name="iValue"></param>
		/// <param name="bytes"></param>
		public static void Int32ToBytesVVO3(long iValue, ArrayList bytes)
		{
			ConvertUnion ret = new ConvertUnion();
			ret.CompositeLong = iValue;
			bytes.Add(ret.Byte3);
			bytes.Add(ret.Byte2);
			bytes.Add(ret.Byte1);
			bytes.Add(ret.Byte0);
		}
		/// <summary>
		/// convert a int32 into a 2-byte-Big-Endin array and addit to an ArrayList
		/// </summary>
		/// <param name="iValue"></param>
		/// <param name="bytes"></param>
		public static void Int16ToBytesVVO3(long iValue, ArrayList bytes)
		{
			ConvertUnion ret = new ConvertUnion();
			ret.CompositeLong = iValue;
			bytes.Add(ret.Byte1);
			bytes.Add(ret.Byte0);
		}

		public static byte SByteToByte(sbyte sb)
		{
			ConvertUnion ret = new ConvertUnion();
			ret.CompositeSByte = sb;

			return ret.Byte0;
		}

		public static sbyte ByteToSByte(byte b)
		{
			ConvertUnion ret = new ConvertUnion();
			ret.Byte0 = b;

			return ret.CompositeSByte;
		}

		/// <summary>
		/// All composite fields overlap at offset 0, so writing bytes and reading a wider field
		/// reinterprets them in the machine's byte order.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		struct ConvertUnion
		{
			[FieldOffset(0)]
			public byte Byte0;
			[FieldOffset(1)]
			public byte Byte1;
			[FieldOffset(2)]
			public byte Byte2;
			[FieldOffset(3)]
			public byte Byte3;
			[FieldOffset(4)]
			public byte Byte4;
			[FieldOffset(5)]
			public byte Byte5;
			
			[FieldOffset(0)]
			public ulong CompositeULong;

			[FieldOffset(0)]
			public long CompositeLong;
			[FieldOffset(0)]
			public int CompositeInt;
			[FieldOffset(0)]
			public uint CompositeUint;
			[FieldOffset(0)]
			public short CompositeShort;
			[FieldOffset(0)]
			public ushort CompositeUShort;
			
			[FieldOffset(0)]
			public float FloatValue;

			[FieldOffset(0)]
			public sbyte CompositeSByte;

		}

		/// <summary>
		/// convert a 4-Byte Big Endian array into a int32
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static long BytesToLongVVO3(byte[] b)
		{
			return(BytesToLongVVO3(b, 0, b.Length, false));
		}

		public static ulong BytesToULong48VVO3(byte[] b, int startOffset) 
		{
			ConvertUnion ret = new ConvertUnion();
			// Needs six bytes from startOffset; a shorter array returns 0 rather than throwing.
			// The upper two bytes of the ulong stay zero.
			if(5+startOffset >=b.Length)
				return 0;

			ret.Byte5 = b[0 + startOffset];
			ret.Byte4 = b[1 + startOffset];
			ret.Byte3 = b[2 + startOffset];
			ret.Byte2 = b[3 + startOffset];
			ret.Byte1 = b[4 + startOffset];
			ret.Byte0 = b[5 + startOffset];
			return ret.CompositeULong;
		}

		public static ushort BytesToUInt16VVO3(byte[] b, int startOffset) 
		{
			return((ushort)BytesToLongVVO3(b, startOffset, 2, false));
		}

		/// <summary>
		/// convert a 4-Byte Big Endian array into a int32
		/// </summary>
		/// <param name="b"></param>
		/// <param name="startOffset"></param>
		/// <param name="len"></param>
		/// <param name="signed"></param>
		/// <returns></returns>
		public static long BytesToLongVVO3(byte[] b, int startOffset, int len, bool signed)
		{
			ConvertUnion ret = new ConvertUnion();
			switch (len)
			{
				case 4:
					// Too few bytes return 0 instead of throwing, unlike the VVO2 variant.
					if(3+startOffset >= b.Length)
						return 0;
					ret.Byte3 = b[0 + startOffset];
					ret.Byte2 = b[1 + startOffset];
					ret.Byte1 = b[2 + startOffset];
					ret.Byte0 = b[3 + startOffset];
					if(signed)
						return ret.CompositeInt;
					else
						return ret.CompositeUint;
				case 2:
					if(1+startOffset >= b.Length)
						return 0;
					ret.Byte1 = b[0 + startOffset];
					ret.Byte0 = b[1 + startOffset];
					if(signed)
						return ret.CompositeShort;
					else
						return ret.CompositeUShort;
				default:
					return ret.CompositeUint;
			}
		}

		public static ulong BytesToULong48VVO2(byte[] b, int startOffset) 
		{
			ConvertUnion ret = new ConvertUnion();
			if(5+startOffset >=b.Length)
				return 0;

			ret.Byte0 = b[0 + startOffset];
			ret.Byte1 = b[1 + startOffset];
			ret.Byte2 = b[2 + startOffset];
			ret.Byte3 = b[3 + startOffset];
			ret.Byte4 = b[4 + startOffset];
			ret.Byte5 = b[5 + startOffset];
			return ret.CompositeULong;
		}

		/// <summary>
		/// convert single bytes into a 4-Byte Big Endian int32
		/// </summary>
		/// <param name="b0"></param>
		/// <param name="b1"></param>
		/// <param name="b2"></param>
		/// <param name="b3"></param>
		/// <returns></returns>
		public static long MergeBytesToLongVVO3(byte b0, byte b1, byte b2, byte b3)
		{
			ConvertUnion ret = new ConvertUnion();
			ret.Byte3 = b0;
			ret.Byte2 = b1;
			ret.Byte1 = b2;
			ret.Byte0 = b3;
			
			return ret.CompositeUint;
		}

		public static float BytesToFloatVVO3(byte[] b)
		{
			return(BytesToFloatVVO3(b, 0));
		}

		/// <summary>
		/// convert a 4-Byte Big Endian array into a float
		/// </summary>
		/// <param name="b"></param>
		/// <param name="startOffset"></param>
		/// <returns></returns>
		public static float BytesToFloatVVO3(byte[] b, int startOffset)
		{
			ConvertUnion ret = new ConvertUnion();
			if(3+startOffset >= b.Length)
				return 0;
			ret.Byte3 = b[0 + startOffset];
			ret.Byte2 = b[1 + startOffset];
			ret.Byte1 = b[2 + startOffset];
			ret.Byte0 = b[3 + startOffset];
			
			return ret.FloatValue;
		}




		/// <summary>
		/// invert a string
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		public static string ReverseString(string state)
		{
			string ret = "";
			for(int i=state.Length-1;i>=0;i--)
			{
				ret += state.Substring(i,1);
			}
			return ret;
		}
	}
}
