// Stands in for CommObjWrapper of the native COM communication wrapper VvoCommWrapper: a VVO packet
// of parameters (VVO2 by escape, number and up to seven indexes; VVO3 as number 252 with index high,
// index low and subindex), read with command 75 ('K') or written with 74 ('J'), one telegram for
// all parameters or one per parameter. Keys (slots) are 1-based; struct items are 1-based.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace VvoCommWrapper
{
	public class CommObjWrapper : CommObjBase
	{
		private class Parameter
		{
			public short Number;
			public bool Escape;
			public string Index;
			public string Value;
			public byte[] Bytes;
			public SortedDictionary<short, string> Items = new SortedDictionary<short, string>();
			public short Status;
			public string[] Types;
			public string[] Texts;
			public byte[] Answer;
		}

		private readonly short command;
		private bool oneParamPerTel;
		private readonly SortedDictionary<short, Parameter> parameters = new SortedDictionary<short, Parameter>();

		internal CommObjWrapper(cWrapperClass server, short command, bool oneParamPerTel) : base(server)
		{
			this.command = command;
			this.oneParamPerTel = oneParamPerTel;
		}

		/// <summary>Adds parameter number/escape at slot key; indexes end at the first -1.</summary>
		public void AddParameter(short key, short number, bool escape, short index0, short index1, short index2, short index3, short index4, short index5, short index6)
		{
			List<string> index = new List<string>();
			foreach (short i in new short[] { index0, index1, index2, index3, index4, index5, index6 })
			{
				if (i < 0)
					break;
				index.Add(i.ToString(CultureInfo.InvariantCulture));
			}
			parameters[key] = new Parameter { Number = number, Escape = escape, Index = string.Join(",", index) };
		}

		public void SetOneParamPerTel(bool oneParamPerTel)
		{
			this.oneParamPerTel = oneParamPerTel;
		}

		/// <summary>Value to write at slot key, as text (numbers in the current culture).</summary>
		public void SetData(string data, short key)
		{
			Slot(key).Value = data;
		}

		/// <summary>Value to write into item (1-based) of the struct parameter at slot key.</summary>
		public void SetStructData(string data, short key, short item)
		{
			Slot(key).Items[item] = data;
		}

		/// <summary>Bytes to write at slot key (VVO3 records, raw parameter data).</summary>
		public void SetDataArray(ref Array dataArray, short key)
		{
			Slot(key).Bytes = Bytes(dataArray);
		}

		/// <summary>The device's status of the parameter at slot key (0 = OK).</summary>
		public short GetParameterStatus(short key)
		{
			return Slot(key).Status;
		}

		/// <summary>The value read at slot key as text ("" if none); struct items joined by ';'.</summary>
		public string GetData(short key)
		{
			Parameter p = Slot(key);
			if (p.Texts == null)
				return "";
			string[] texts = new string[p.Texts.Length];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = Render(p.Types[i], p.Texts[i]);
			return string.Join(";", texts);
		}

		/// <summary>Item (1-based) of the struct value read at slot key as text ("" if none).</summary>
		public string GetStructData(short key, short item)
		{
			Parameter p = Slot(key);
			if (p.Texts == null || item < 1 || item > p.Texts.Length)
				return "";
			return Render(p.Types[item - 1], p.Texts[item - 1]);
		}

		/// <summary>The bytes read at slot key, null if none.</summary>
		public Array GetDataArray(short key)
		{
			return Slot(key).Answer;
		}

		protected override List<XElement> BuildTelegrams()
		{
			List<XElement> telegrams = new List<XElement>();
			XElement telegram = null;
			foreach (KeyValuePair<short, Parameter> slot in parameters)
			{
				if (telegram == null || oneParamPerTel)
				{
					telegram = new XElement("VvoRequest", new XAttribute("cmd", command));
					telegrams.Add(telegram);
				}
				Parameter p = slot.Value;
				XElement e = new XElement("P", new XAttribute("key", slot.Key), new XAttribute("nr", p.Number),
					new XAttribute("esc", p.Escape ? 1 : 0), new XAttribute("idx", p.Index));
				if (p.Bytes != null)
					e.Add(new XAttribute("hex", Hex(p.Bytes)));
				else if (p.Value != null)
					e.Add(new XAttribute("value", p.Value));
				foreach (KeyValuePair<short, string> item in p.Items)
					e.Add(new XElement("I", new XAttribute("n", item.Key), new XAttribute("value", item.Value)));
				telegram.Add(e);
			}
			return telegrams;
		}

		protected override void ApplyResponse(XElement request, XElement response)
		{
			foreach (XElement e in response.Elements("P"))
			{
				Parameter p = Slot((short)(int)e.Attribute("key"));
				p.Status = (short)(int)e.Attribute("status");
				string type = (string)e.Attribute("type");
				if (p.Status != 0 || type == null)
					continue;
				p.Types = type.Split(';');
				p.Texts = p.Types.Length == 1 ? new string[] { (string)e.Attribute("text") } : ((string)e.Attribute("text")).Split(';');
				p.Answer = Bytes((string)e.Attribute("hex"));
				Server.NoteParameterType(p.Escape, p.Number, type);
			}
		}

		private Parameter Slot(short key)
		{
			Parameter p;
			if (!parameters.TryGetValue(key, out p))
				throw new ArgumentException("No parameter at key " + key);
			return p;
		}

		/// <summary>Device text of a FLOAT in the current culture, other texts as they are.</summary>
		private static string Render(string type, string text)
		{
			float f;
			if ((type == "FLOAT" || type == "VFLT32") && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f.ToString(CultureInfo.CurrentCulture);
			return text;
		}
	}
}
