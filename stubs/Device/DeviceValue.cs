// Stands in for the memory of one parameter of a field device: a list of typed items kept as raw
// bytes, VVO2 parameters little-endian, VVO3 (G3) records big-endian. Types: BYTE, UBYTE, WORD,
// UWORD, LONG, ULONG, FLOAT, ASCII[n] and BYTEARRAY[n] (VVO3 names VS8, VU8, VS16, VU16, VS32,
// VU32, VFLT32 and VCHAR[n] are taken as well). Texts are culture-invariant, items joined by ';'.
using System;
using System.Globalization;
using System.Text;

namespace DeviceStandIn
{
	public class DeviceValue
	{
		private readonly string[] types;
		private readonly byte[][] items;
		private readonly bool bigEndian;

		/// <param name="type">item types separated by ';', e.g. "UBYTE;FLOAT;ASCII[8]"</param>
		/// <param name="value">item texts separated by ';'</param>
		/// <param name="bigEndian">byte order of the numbers (true for VVO3 records)</param>
		public DeviceValue(string type, string value, bool bigEndian)
		{
			this.bigEndian = bigEndian;
			types = type.Split(';');
			items = new byte[types.Length][];
			for (int i = 0; i < types.Length; i++)
				items[i] = new byte[Size(types[i])];
			if (!SetText(value))
				throw new FormatException("Value '" + value + "' does not fit type '" + type + "'");
		}

		public string Type { get { return string.Join(";", types); } }

		public int ItemCount { get { return items.Length; } }

		/// <summary>All items as text, joined by ';'.</summary>
		public string Text
		{
			get
			{
				string[] texts = new string[items.Length];
				for (int i = 0; i < items.Length; i++) texts[i] = ItemText(i);
				return string.Join(";", texts);
			}
		}

		/// <summary>The bytes of all items in a row.</summary>
		public byte[] Bytes
		{
			get
			{
				int len = 0;
				foreach (byte[] item in items) len += item.Length;
				byte[] bytes = new byte[len];
				len = 0;
				foreach (byte[] item in items) { item.CopyTo(bytes, len); len += item.Length; }
				return bytes;
			}
		}

		public byte[] ItemBytes(int item)
		{
			return (byte[])items[item].Clone();
		}

		public string ItemText(int item)
		{
			byte[] b = items[item];
			switch (BaseType(types[item]))
			{
				case "BYTE": return ((sbyte)b[0]).ToString(CultureInfo.InvariantCulture);
				case "UBYTE": return b[0].ToString(CultureInfo.InvariantCulture);
				case "WORD": return BitConverter.ToInt16(Native(b), 0).ToString(CultureInfo.InvariantCulture);
				case "UWORD": return BitConverter.ToUInt16(Native(b), 0).ToString(CultureInfo.InvariantCulture);
				case "LONG": return BitConverter.ToInt32(Native(b), 0).ToString(CultureInfo.InvariantCulture);
				case "ULONG": return BitConverter.ToUInt32(Native(b), 0).ToString(CultureInfo.InvariantCulture);
				case "FLOAT": return BitConverter.ToSingle(Native(b), 0).ToString("R", CultureInfo.InvariantCulture);
				case "ASCII":
					int end = Array.IndexOf(b, (byte)0);
					return Encoding.GetEncoding(28591).GetString(b, 0, end < 0 ? b.Length : end);
				default:
					return BitConverter.ToString(b).Replace("-", "");
			}
		}

		/// <summary>Sets all items from texts joined by ';'; false (nothing changed) if one does not fit.</summary>
		public bool SetText(string text)
		{
			string[] texts = items.Length == 1 ? new string[] { text } : text.Split(';');
			if (texts.Length != items.Length)
				return false;
			byte[][] encoded = new byte[items.Length][];
			for (int i = 0; i < items.Length; i++)
				if ((encoded[i] = Encode(types[i], texts[i])) == null)
					return false;
			encoded.CopyTo(items, 0);
			return true;
		}

		public bool SetItemText(int item, string text)
		{
			byte[] encoded = Encode(types[item], text);
			if (encoded == null)
				return false;
			items[item] = encoded;
			return true;
		}

		/// <summary>Sets all items from their bytes in a row; false if the length does not match.</summary>
		public bool SetBytes(byte[] bytes)
		{
			if (bytes.Length != Bytes.Length)
				return false;
			int pos = 0;
			foreach (byte[] item in items) { Array.Copy(bytes, pos, item, 0, item.Length); pos += item.Length; }
			return true;
		}

		public bool SetItemBytes(int item, byte[] bytes)
		{
			if (bytes.Length != items[item].Length)
				return false;
			items[item] = (byte[])bytes.Clone();
			return true;
		}

		private byte[] Encode(string type, string text)
		{
			NumberStyles ns = NumberStyles.Integer;
			CultureInfo ci = CultureInfo.InvariantCulture;
			text = text.Trim();
			switch (BaseType(type))
			{
				case "BYTE": sbyte sb; return sbyte.TryParse(text, ns, ci, out sb) ? new byte[] { (byte)sb } : null;
				case "UBYTE": byte ub; return byte.TryParse(text, ns, ci, out ub) ? new byte[] { ub } : null;
				case "WORD": short sw; return short.TryParse(text, ns, ci, out sw) ? Native(BitConverter.GetBytes(sw)) : null;
				case "UWORD": ushort uw; return ushort.TryParse(text, ns, ci, out uw) ? Native(BitConverter.GetBytes(uw)) : null;
				case "LONG": int sl; return int.TryParse(text, ns, ci, out sl) ? Native(BitConverter.GetBytes(sl)) : null;
				case "ULONG": uint ul; return uint.TryParse(text, ns, ci, out ul) ? Native(BitConverter.GetBytes(ul)) : null;
				case "FLOAT":
					float f;
					return float.TryParse(text.Replace(',', '.'), NumberStyles.Float, ci, out f) ? Native(BitConverter.GetBytes(f)) : null;
				case "ASCII":
					byte[] chars = Encoding.GetEncoding(28591).GetBytes(text);
					byte[] field = new byte[Size(type)];
					if (chars.Length > field.Length)
						return null;
					chars.CopyTo(field, 0);
					return field;
				default:
					if (text.Length != 2 * Size(type))
						return null;
					byte[] raw = new byte[text.Length / 2];
					for (int i = 0; i < raw.Length; i++)
						if (!byte.TryParse(text.Substring(2 * i, 2), NumberStyles.HexNumber, ci, out raw[i]))
							return null;
					return raw;
			}
		}

		/// <summary>Turns device byte order into the machine's and back (the same swap both ways).</summary>
		private byte[] Native(byte[] b)
		{
			if (bigEndian == BitConverter.IsLittleEndian)
				Array.Reverse(b = (byte[])b.Clone());
			return b;
		}

		private static string BaseType(string type)
		{
			string name = type.Split('[')[0].Trim().ToUpperInvariant();
			switch (name)
			{
				case "VS8": return "BYTE";
				case "VU8": return "UBYTE";
				case "VS16": return "WORD";
				case "VU16": return "UWORD";
				case "VS32": return "LONG";
				case "VU32": return "ULONG";
				case "VFLT32": return "FLOAT";
				case "VCHAR": return "ASCII";
				case "BYTE": case "UBYTE": case "WORD": case "UWORD": case "LONG": case "ULONG": case "FLOAT": case "ASCII": case "BYTEARRAY":
					return name;
			}
			throw new ArgumentException("Unknown parameter type: " + type);
		}

		private static int Size(string type)
		{
			switch (BaseType(type))
			{
				case "BYTE": case "UBYTE": return 1;
				case "WORD": case "UWORD": return 2;
				case "LONG": case "ULONG": case "FLOAT": return 4;
				default:
					int open = type.IndexOf('[');
					if (open < 0)
						throw new ArgumentException("Length missing in type: " + type);
					return int.Parse(type.Substring(open + 1, type.IndexOf(']') - open - 1), CultureInfo.InvariantCulture);
			}
		}
	}
}
