// Stands in for a level/pressure sensor on the bus: a parameter store (VVO2 parameters by escape,
// number and index; VVO3 records by index) with HART command data and Modbus registers, answering
// the request frames of the communication wrapper stand-in (stubs/VvoCommWrapper). The frames are
// that stand-in's own XML, not the maker's telegrams:
//   <VvoRequest cmd="75|74" pw=".."><P key="1" nr="93" esc="0" idx="0" [value=".." | hex=".."]><I n="2" value=".."/></P></VvoRequest>
//     -> <VvoResponse status="0|1"><P key="1" status="0" type="UBYTE" text="20" hex="14"/></VvoResponse>
//     (nr 252 addresses a VVO3 record: idx = index high, index low [, subindex])
//   <HartRequest cmd="0" hex=".."/> -> <HartResponse status="0|1" responseCode="0" deviceStatus="0" hex=".."/>
//   <ModbusRequest fc="3" start="100" count="2" hex=".."/> -> <ModbusResponse status="0|1" exception="0" hex=".."/>
// Command 75 ('K') reads, 74 ('J') writes.
// A <Vvo>/<G3> element with action="n" is an action record: item n (1 = first) holds the action,
// which a write starts and which the device sets to 0 when done. The stand-in carries out nothing;
// a read of the record finds the action done (item n set to 0 first).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace DeviceStandIn
{
	public class Device
	{
		/// <summary>Parameter status: parameter or index not present.</summary>
		public const int StatusNotPresent = 0x84;
		/// <summary>Parameter status: written data does not fit the parameter.</summary>
		public const int StatusInvalidData = 0x85;
		/// <summary>Parameter status: write refused, the device password was not given.</summary>
		public const int StatusAccessDenied = 0x8B;
		/// <summary>HART response code of a command the device does not know.</summary>
		public const int HartCommandNotImplemented = 64;
		/// <summary>Modbus exception code of a register that is not present.</summary>
		public const int ModbusIllegalDataAddress = 2;

		private const int ReadCommand = 75, WriteCommand = 74, G3Number = 252, WritePollingAddress = 6;

		/// <summary>Parameters whose write moves the device to the written bus address, with the parameter
		/// that holds it: VVO2 44 index 1,0 (HART polling address); VVO3 HART command 6 (write polling
		/// address and loop current mode), which command 7 reads back.</summary>
		private static readonly Dictionary<string, string> addressParameters = new Dictionary<string, string>
		{
			{ VvoKey(true, 44, "1,0"), VvoKey(true, 44, "1,0") },
			{ G3Key(6), G3Key(7) },
		};

		/// <summary>Bus address the device answers to.</summary>
		public string Address = "";
		/// <summary>Identification reported by a scan and at connect (e.g. productCode, serialNumber,
		/// longAddress = HART long frame address, childBus = bus below the device).</summary>
		public readonly Dictionary<string, string> Ident = new Dictionary<string, string>();
		/// <summary>Password value writes need (0 = no password).</summary>
		public int Password;
		public byte HartDeviceStatus;

		private readonly Dictionary<string, DeviceValue> values = new Dictionary<string, DeviceValue>();
		/// <summary>Action records: key -> item (0 = first) that holds the action.</summary>
		private readonly Dictionary<string, int> actions = new Dictionary<string, int>();
		private readonly Dictionary<int, byte[]> hartData = new Dictionary<int, byte[]>();
		private readonly Dictionary<int, ushort> registers = new Dictionary<int, ushort>();

		/// <summary>
		/// Reads a device from XML: &lt;Device address=".." password=".." [ident attributes]&gt; with
		/// &lt;Vvo esc="1" nr="12" idx="0,0" type="ASCII[16]" value=".."/&gt;, &lt;G3 index="300" type="VU8;VFLT32" value="1;2.5"/&gt;,
		/// &lt;Hart cmd="0" hex=".."/&gt; and &lt;Register no="100" value="123"/&gt; children.
		/// </summary>
		public static Device FromXml(XElement device)
		{
			Device d = new Device();
			foreach (XAttribute a in device.Attributes())
			{
				if (a.Name == "address") d.Address = a.Value;
				else if (a.Name == "password") d.Password = int.Parse(a.Value, CultureInfo.InvariantCulture);
				else if (a.Name == "hartDeviceStatus") d.HartDeviceStatus = byte.Parse(a.Value, CultureInfo.InvariantCulture);
				else d.Ident[a.Name.LocalName] = a.Value;
			}
			foreach (XElement e in device.Elements())
			{
				switch (e.Name.LocalName)
				{
					case "Vvo":
						d.SetVvo((string)e.Attribute("esc") == "1", (int)e.Attribute("nr"), (string)e.Attribute("idx") ?? "", (string)e.Attribute("type"), (string)e.Attribute("value"));
						break;
					case "G3":
						d.SetG3((int)e.Attribute("index"), (string)e.Attribute("type"), (string)e.Attribute("value"));
						break;
					case "Hart":
						d.SetHart((int)e.Attribute("cmd"), Hex((string)e.Attribute("hex")));
						break;
					case "Register":
						d.SetRegister((int)e.Attribute("no"), (ushort)(int)e.Attribute("value"));
						break;
				}
				if (e.Attribute("action") != null)
					d.actions[e.Name == "G3" ? G3Key((int)e.Attribute("index")) : VvoKey((string)e.Attribute("esc") == "1", (int)e.Attribute("nr"), (string)e.Attribute("idx") ?? "")] = (int)e.Attribute("action") - 1;
			}
			return d;
		}

		/// <param name="index">indexes separated by ',', e.g. "0,0" (empty: none)</param>
		public void SetVvo(bool escape, int number, string index, string type, string value)
		{
			values[VvoKey(escape, number, index)] = new DeviceValue(type, value, false);
		}

		/// <summary>The parameter's items as text joined by ';', or null if not present.</summary>
		public string GetVvo(bool escape, int number, string index)
		{
			DeviceValue v;
			return values.TryGetValue(VvoKey(escape, number, index), out v) ? v.Text : null;
		}

		public void SetG3(int index, string type, string value)
		{
			values[G3Key(index)] = new DeviceValue(type, value, true);
		}

		public string GetG3(int index)
		{
			DeviceValue v;
			return values.TryGetValue(G3Key(index), out v) ? v.Text : null;
		}

		/// <summary>Sets the data bytes HART command <paramref name="command"/> answers with.</summary>
		public void SetHart(int command, byte[] data)
		{
			hartData[command] = data;
		}

		public void SetRegister(int register, ushort value)
		{
			registers[register] = value;
		}

		public ushort GetRegister(int register)
		{
			return registers[register];
		}

		/// <summary>Answers one request frame; <paramref name="password"/> is the value given at connect.</summary>
		public XElement Answer(XElement request, int password)
		{
			switch (request.Name.LocalName)
			{
				case "VvoRequest": return AnswerVvo(request, password);
				case "HartRequest": return AnswerHart(request);
				case "ModbusRequest": return AnswerModbus(request);
			}
			throw new ArgumentException("Unknown request: " + request.Name);
		}

		private XElement AnswerVvo(XElement request, int password)
		{
			bool write = (int)request.Attribute("cmd") == WriteCommand;
			XElement response = new XElement("VvoResponse");
			int commStatus = 0;
			foreach (XElement p in request.Elements("P"))
			{
				XElement answer = new XElement("P", new XAttribute("key", (string)p.Attribute("key")));
				int nr = (int)p.Attribute("nr");
				string[] idx = ((string)p.Attribute("idx") ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				int item = -1;
				string key;
				if (nr == G3Number && idx.Length >= 2)
				{
					key = G3Key(int.Parse(idx[0]) * 256 + int.Parse(idx[1]));
					if (idx.Length > 2 && int.Parse(idx[2]) > 0)
						item = int.Parse(idx[2]) - 1;
				}
				else
					key = VvoKey((string)p.Attribute("esc") == "1", nr, string.Join(",", idx));

				string addressKey = null;
				if (write && addressParameters.TryGetValue(key, out addressKey))
					key = addressKey;

				DeviceValue v;
				int status = 0, action;
				if (!values.TryGetValue(key, out v) || item >= v.ItemCount)
					status = StatusNotPresent;
				else if (write && Password != 0 && password != Password)
					status = StatusAccessDenied;
				else if (write && !Write(v, item, p))
					status = StatusInvalidData;
				else
				{
					if (addressKey != null)
						Address = v.ItemText(0);
					if (!write && actions.TryGetValue(key, out action))
						v.SetItemText(action, "0");   // the action is done
					answer.Add(new XAttribute("type", item < 0 ? v.Type : v.Type.Split(';')[item]));
					answer.Add(new XAttribute("text", item < 0 ? v.Text : v.ItemText(item)));
					answer.Add(new XAttribute("hex", Hex(item < 0 ? v.Bytes : v.ItemBytes(item))));
				}
				answer.Add(new XAttribute("status", status));
				if (status != 0)
					commStatus = 1;
				response.Add(answer);
			}
			response.Add(new XAttribute("status", commStatus));
			return response;
		}

		/// <summary>Writes the data of request element p (hex, value or items) into v.</summary>
		private static bool Write(DeviceValue v, int item, XElement p)
		{
			string hex = (string)p.Attribute("hex"), value = (string)p.Attribute("value");
			if (hex != null)
				return item < 0 ? v.SetBytes(Hex(hex)) : v.SetItemBytes(item, Hex(hex));
			if (value != null)
				return item < 0 ? v.SetText(value) : v.SetItemText(item, value);
			bool ok = false;
			foreach (XElement i in p.Elements("I"))
			{
				int n = (int)i.Attribute("n") - 1;
				if (n < 0 || n >= v.ItemCount || !v.SetItemText(n, (string)i.Attribute("value")))
					return false;
				ok = true;
			}
			return ok;
		}

		private XElement AnswerHart(XElement request)
		{
			int cmd = (int)request.Attribute("cmd");
			byte[] data = Hex((string)request.Attribute("hex") ?? "");
			int responseCode = 0;
			// A command with request data stores it and echoes it, as HART write commands do.
			if (data.Length > 0 && hartData.ContainsKey(cmd))
				hartData[cmd] = data;
			// Command 6 (write polling address) moves the device to the written address.
			if (cmd == WritePollingAddress && data.Length > 0)
			{
				hartData[cmd] = data;
				Address = data[0].ToString(CultureInfo.InvariantCulture);
			}
			if (!hartData.TryGetValue(cmd, out data))
			{
				responseCode = HartCommandNotImplemented;
				data = new byte[0];
			}
			return new XElement("HartResponse", new XAttribute("status", responseCode == 0 ? 0 : 1),
				new XAttribute("responseCode", responseCode), new XAttribute("deviceStatus", HartDeviceStatus),
				new XAttribute("hex", Hex(data)));
		}

		private XElement AnswerModbus(XElement request)
		{
			int fc = (int)request.Attribute("fc"), start = (int)request.Attribute("start"), count = (int)request.Attribute("count");
			byte[] data = Hex((string)request.Attribute("hex") ?? "");
			byte[] answer = new byte[0];
			int exception = 0;
			for (int r = start; r < start + count; r++)
				if (!registers.ContainsKey(r))
					exception = ModbusIllegalDataAddress;
			if (exception == 0)
			{
				switch (fc)
				{
					case 3:
					case 4:
						answer = new byte[2 * count];
						for (int i = 0; i < count; i++)
						{
							answer[2 * i] = (byte)(registers[start + i] >> 8);
							answer[2 * i + 1] = (byte)registers[start + i];
						}
						break;
					case 6:
					case 16:
						if (data.Length != 2 * count)
							exception = 3; // illegal data value
						else
							for (int i = 0; i < count; i++)
								registers[start + i] = (ushort)(data[2 * i] << 8 | data[2 * i + 1]);
						break;
					default:
						exception = 1; // illegal function
						break;
				}
			}
			return new XElement("ModbusResponse", new XAttribute("status", exception == 0 ? 0 : 1),
				new XAttribute("exception", exception), new XAttribute("hex", Hex(answer)));
		}

		private static string VvoKey(bool escape, int number, string index)
		{
			return (escape ? "E" : "P") + number + ":" + index.Replace(" ", "");
		}

		private static string G3Key(int index)
		{
			return "G3:" + index;
		}

		internal static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "");
		}

		internal static byte[] Hex(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return bytes;
		}
	}
}
