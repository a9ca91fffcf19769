/*
 * Reads 16- and 32-bit numbers from a byte buffer at an offset, and writes them into new arrays,
 * most significant byte first. Floats pass through their 32-bit pattern. The signed and unsigned
 * forms share one routine by casting.
 */
using System;

namespace UnsafeOperations
{
	/// <summary>
	/// Converts values to and from the bus byte order (big endian, most significant byte first),
	/// as used by HART, PROFIBUS and FF.
	/// </summary>
	public static class CopyOperations
	{
		public static float BusBytesToFloat(byte[] data, int idx)
		{
			// The integer is reread as a float, so the bit pattern is kept rather than the number:
			// 0x3F800000 gives 1.0.
			return BitConverter.ToSingle(BitConverter.GetBytes(BusBytesToLong(data, idx)), 0);
		}

		public static int BusBytesToLong(byte[] data, int idx)
		{
			// Needs four bytes from idx. For example, 12 34 56 78 gives 0x12345678.
			return (data[idx] << 24) | (data[idx + 1] << 16) | (data[idx + 2] << 8) | data[idx + 3];
		}

		public static uint BusBytesToULong(byte[] data, int idx)
		{
			return (uint)BusBytesToLong(data, idx);
		}

		public static ushort BusBytesToUWord(byte[] data, int idx)
		{
			// Needs two bytes from idx.
			return (ushort)((data[idx] << 8) | data[idx + 1]);
		}

		public static short BusBytesToWord(byte[] data, int idx)
		{
			return (short)BusBytesToUWord(data, idx);
		}

		public static byte[] SByteToBusBytes(sbyte value)
		{
			return new byte[] { (byte)value };
		}

		public static byte[] FloatToBusBytes(float value)
		{
			return LongToBusBytes(BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
		}

		public static byte[] LongToBusBytes(int value)
		{
			// Each cast keeps only the low byte of its shift, so 0x12345678 gives 12 34 56 78.
			return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		public static byte[] ULongToBusBytes(uint value)
		{
			return LongToBusBytes((int)value);
		}

		public static byte[] UWordToBusBytes(ushort value)
		{
			return new byte[] { (byte)(value >> 8), (byte)value };
		}

		public static byte[] WordToBusBytes(short value)
		{
			return UWordToBusBytes((ushort)value);
		}
	}
}
