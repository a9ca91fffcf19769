// Stands in for ModbusCommObjWrapper of the native COM communication wrapper VvoCommWrapper: one
// Modbus function (3/4 read, 6/16 write) over numRegisters registers from startRegister. Values are
// put into and taken from the register bytes at a register offset in a byte order given as letters,
// A the most significant byte: "AB"/"BA" for 16 bits, "ABCD", "CDAB", "BADC", "DCBA" for 32 bits.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace VvoCommWrapper
{
	public class ModbusCommObjWrapper : CommObjBase
	{
		private readonly short functionCode;
		private readonly int startRegister;
		private readonly short numRegisters;
		private byte[] request;
		private readonly bool[] registerSet;
		private byte[] response;
		private short exceptionCode;

		internal ModbusCommObjWrapper(cWrapperClass server, short functionCode, int startRegister, short numRegisters) : base(server)
		{
			this.functionCode = functionCode;
			this.startRegister = startRegister;
			this.numRegisters = numRegisters;
			request = new byte[2 * numRegisters];
			registerSet = new bool[numRegisters];
		}

		public void SetReqDataInt16SpecialByteOrder(short registerOffset, short data, string byteOrder)
		{
			Put(registerOffset, BigEndian(BitConverter.GetBytes(data)), byteOrder);
		}

		public void SetReqDataInt32SpecialByteOrder(short registerOffset, int data, string byteOrder)
		{
			Put(registerOffset, BigEndian(BitConverter.GetBytes(data)), byteOrder);
		}

		public void SetReqDataFloatSpecialByteOrder(short registerOffset, float data, string byteOrder)
		{
			Put(registerOffset, BigEndian(BitConverter.GetBytes(data)), byteOrder);
		}

		/// <summary>Sets all request register bytes as they go on the wire.</summary>
		public void SetReqDataArray(ref Array dataArray)
		{
			request = Bytes(dataArray);
			for (int i = 0; i < registerSet.Length; i++)
				registerSet[i] = 2 * i + 1 < request.Length;
		}

		/// <summary>True if a write has data for every register (reads need none).</summary>
		public bool CheckReqDataOK()
		{
			if (functionCode != 6 && functionCode != 16)
				return true;
			return request.Length == 2 * numRegisters && Array.TrueForAll(registerSet, set => set);
		}

		public short GetRespDataInt16SpecialByteOrder(short registerOffset, string byteOrder)
		{
			return BitConverter.ToInt16(BigEndian(Take(registerOffset, 2, byteOrder)), 0);
		}

		public int GetRespDataInt32SpecialByteOrder(short registerOffset, string byteOrder)
		{
			return BitConverter.ToInt32(BigEndian(Take(registerOffset, 4, byteOrder)), 0);
		}

		public float GetRespDataFloatSpecialByteOrder(short registerOffset, string byteOrder)
		{
			return BitConverter.ToSingle(BigEndian(Take(registerOffset, 4, byteOrder)), 0);
		}

		/// <summary>The register bytes of the answer as they came, null before an answer.</summary>
		public Array GetRespDataArray()
		{
			return response;
		}

		public short GetRespExceptionCode()
		{
			return exceptionCode;
		}

		/// <summary>Short name of the error of the last transfer ("" if none).</summary>
		public string GetErrTag()
		{
			switch (GetCommStatus())
			{
				case StatusOk: return "";
				case StatusDeviceError: return "MODBUS_EXCEPTION_" + exceptionCode;
				case StatusNoResp: return "NO_RESPONSE";
				case StatusUnconnected: return "UNCONNECTED";
				default: return "COMM_ERROR_" + GetCommStatus();
			}
		}

		protected override List<XElement> BuildTelegrams()
		{
			XElement telegram = new XElement("ModbusRequest", new XAttribute("fc", functionCode),
				new XAttribute("start", startRegister), new XAttribute("count", numRegisters));
			if (functionCode == 6 || functionCode == 16)
				telegram.Add(new XAttribute("hex", Hex(request)));
			return new List<XElement> { telegram };
		}

		protected override void ApplyResponse(XElement request, XElement answer)
		{
			exceptionCode = (short)(int)answer.Attribute("exception");
			response = Bytes((string)answer.Attribute("hex"));
		}

		/// <summary>Puts a value (bytes most significant first) at a register offset in byte order.</summary>
		private void Put(short registerOffset, byte[] value, string byteOrder)
		{
			int[] order = Order(byteOrder, value.Length);
			for (int i = 0; i < value.Length; i++)
				request[2 * registerOffset + i] = value[order[i]];
			for (int r = 0; r < value.Length / 2; r++)
				registerSet[registerOffset + r] = true;
		}

		/// <summary>Takes a value (bytes most significant first) from a register offset of the answer.</summary>
		private byte[] Take(short registerOffset, int length, string byteOrder)
		{
			int[] order = Order(byteOrder, length);
			byte[] value = new byte[length];
			for (int i = 0; i < length; i++)
				value[order[i]] = response[2 * registerOffset + i];
			return value;
		}

		/// <summary>For each wire byte the value byte it holds; letters beyond the length are skipped.</summary>
		private static int[] Order(string byteOrder, int length)
		{
			List<int> order = new List<int>();
			foreach (char c in (byteOrder ?? "").ToUpperInvariant())
				if (c - 'A' >= 0 && c - 'A' < length && !order.Contains(c - 'A'))
					order.Add(c - 'A');
			for (int i = 0; order.Count < length; i++)
				if (!order.Contains(i))
					order.Add(i);
			return order.ToArray();
		}

		private static byte[] BigEndian(byte[] bytes)
		{
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes);
			return bytes;
		}
	}
}
