namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Zusammenfassung für ShortArray.
	/// </summary>
	public class ShortArray
	{
		private short[] data;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ShortArray()
		{
			this.data = new short[0];
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="data">array of byte</param>
		public ShortArray(short[] data)
		{
			this.data = data;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="hex">bytes as string in hex</param>
		public ShortArray(string hex)
		{
			this.StringValue = hex;
		}
	
		/// <summary>
		/// getter/setter bytes as string in hex 
		/// </summary>
		public string StringValue
		{ 
			get
			{
				return(ShortToHex(this.data));
			}
			set
			{
				this.data = HexToShort(value);
			}      
		}

		public static string ShortToHex(short[] data)
		{
			string ret = string.Empty;
			
			for(int i=0;i < data.Length;i++)
			{
				// A negative short is formatted as four hex digits of its two's complement, so
				// HexToShort reads it back to the same value.
				ret += string.Format("{0:X4}", data[i]);
			}
			return ret;
		}

		public static short[] HexToShort(string hex)
		{
			// Every four hex digits form one short; leftover characters are ignored. Values above
			// 7FFF wrap to negative through the cast.
			int len = hex.Length/4;
			short[] data = new short[len];
			for(int i=0;i < len;i++)
			{
				data[i] = (short)int.Parse(hex.Substring(i*4,4), System.Globalization.NumberStyles.HexNumber);
			}
			return data;
		}
	}
}
