// Stands in for HartCommObjWrapper of the native COM communication wrapper VvoCommWrapper: one HART
// command with its request data bytes; the answer gives the data bytes, the response code and the
// device status byte. Also converts text to and from HART packed ASCII (4 characters in 3 bytes).
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

namespace VvoCommWrapper
{
	public class HartCommObjWrapper : CommObjBase
	{
		private readonly short command;
		private byte[] request = new byte[0];
		private byte[] response;
		private short responseCode, deviceStatus;

		internal HartCommObjWrapper(cWrapperClass server, short command) : base(server)
		{
			this.command = command;
		}

		public void SetDataArray(ref Array dataArray)
		{
			request = Bytes(dataArray);
		}

		/// <summary>The data bytes of the answer (dataId 1), null before an answer.</summary>
		public Array GetDataArray(short dataId)
		{
			return response;
		}

		public short GetResponseCode()
		{
			return responseCode;
		}

		public short GetDeviceStatus()
		{
			return deviceStatus;
		}

		/// <summary>Packs text (padded with spaces or cut to len characters) into packed ASCII as hex.</summary>
		public string CvtASCIItoPackedASCIIhex(string ascii, ref short len)
		{
			string text = (ascii ?? "").ToUpperInvariant().PadRight(len).Substring(0, len);
			byte[] packed = new byte[len * 3 / 4];
			for (int c = 0; c < len; c++)
			{
				int bit = c * 6;
				for (int b = 5; b >= 0; b--, bit++)
					if (bit / 8 < packed.Length && ((text[c] & 0x3F) >> b & 1) != 0)
						packed[bit / 8] |= (byte)(0x80 >> (bit % 8));
			}
			return Hex(packed);
		}

		/// <summary>Unpacks len characters of packed ASCII given as hex.</summary>
		public string CvtPackedASCIIhexToASCII(string packedHex, ref short len)
		{
			byte[] packed = Bytes(packedHex);
			StringBuilder text = new StringBuilder();
			for (int c = 0; c < len && (c * 6 + 5) / 8 < packed.Length; c++)
			{
				int v = 0;
				for (int bit = c * 6; bit < c * 6 + 6; bit++)
					v = v << 1 | (packed[bit / 8] >> (7 - bit % 8) & 1);
				text.Append((char)(v < 0x20 ? v + 0x40 : v));
			}
			return text.ToString();
		}

		protected override List<XElement> BuildTelegrams()
		{
			return new List<XElement> { new XElement("HartRequest", new XAttribute("cmd", command), new XAttribute("hex", Hex(request))) };
		}

		protected override void ApplyResponse(XElement request, XElement answer)
		{
			responseCode = (short)(int)answer.Attribute("responseCode");
			deviceStatus = (short)(int)answer.Attribute("deviceStatus");
			response = Bytes((string)answer.Attribute("hex"));
		}
	}
}
