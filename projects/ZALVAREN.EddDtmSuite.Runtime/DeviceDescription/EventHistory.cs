using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// One entry of a device's event memory: a status event or a parameter change, with its
    /// running number and time (seconds since 1970, UTC). ReadFromByteArray reads the device
    /// record (numbers little-endian, as the record count before them); Write/Read keep it in the event history XML.
    /// </summary>
    public abstract class EventHistoryItem
    {
        public uint EventId;
        public uint EventDate;

        public DateTime EventDateTime
        {
            get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(EventDate).ToLocalTime(); }
        }

        public string EventDateTimeString
        {
            get { return EventDateTime.ToString("G", CultureInfo.CurrentCulture); }
        }

        /// <summary>Reads the record at pos and moves pos behind it; false when the data end first.</summary>
        public bool ReadFromByteArray(byte[] data, ref int pos)
        {
            int p = pos;
            if (!readNumber(data, ref p, 4, out EventId) || !readNumber(data, ref p, 4, out EventDate) || !readBody(data, ref p))
                return false;
            pos = p;
            return true;
        }

        protected abstract bool readBody(byte[] data, ref int pos);

        protected static bool readNumber(byte[] data, ref int pos, int len, out uint value)
        {
            value = 0;
            if (data == null || pos + len > data.Length) return false;
            for (int i = len - 1; i >= 0; i--) value = (value << 8) | data[pos + i];
            pos += len;
            return true;
        }

        internal virtual void Write(XmlElement xe)
        {
            xe.SetAttribute("id", EventId.ToString(CultureInfo.InvariantCulture));
            xe.SetAttribute("date", EventDate.ToString(CultureInfo.InvariantCulture));
        }

        internal virtual void Read(XmlElement xe)
        {
            EventId = uint.Parse(xe.GetAttribute("id"), CultureInfo.InvariantCulture);
            EventDate = uint.Parse(xe.GetAttribute("date"), CultureInfo.InvariantCulture);
        }

        protected static uint attr(XmlElement xe, string name)
        {
            uint v;
            return uint.TryParse(xe.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }

    /// <summary>
    /// Status event: NAMUR state of the event and of the device, whether the state came (1) or
    /// went (0), the device's status code and its service code. Record after id and time:
    /// EventNamur, DeviceNamur, EventType (1 byte each), EventZalvarenCode, EventZalvarenService (2 bytes each).
    /// </summary>
    public class EventHistoryStatusItem : EventHistoryItem
    {
        public byte EventNamur;
        public byte DeviceNamur;
        public byte EventType;
        public ushort EventZalvarenCode;
        public ushort EventZalvarenService;

        /// <summary>"+" when the state came, "-" when it went.</summary>
        public string EventTypeString(DtmMethodArgument arg)
        {
            return EventType == 1 ? "+" : "-";
        }

        protected override bool readBody(byte[] data, ref int pos)
        {
            uint namur, device, type, code, service;
            if (!readNumber(data, ref pos, 1, out namur) || !readNumber(data, ref pos, 1, out device) || !readNumber(data, ref pos, 1, out type)
                || !readNumber(data, ref pos, 2, out code) || !readNumber(data, ref pos, 2, out service))
                return false;
            EventNamur = (byte)namur; DeviceNamur = (byte)device; EventType = (byte)type;
            EventZalvarenCode = (ushort)code; EventZalvarenService = (ushort)service;
            return true;
        }

        internal override void Write(XmlElement xe)
        {
            base.Write(xe);
            xe.SetAttribute("namur", EventNamur.ToString());
            xe.SetAttribute("deviceNamur", DeviceNamur.ToString());
            xe.SetAttribute("type", EventType.ToString());
            xe.SetAttribute("code", EventZalvarenCode.ToString());
            xe.SetAttribute("service", EventZalvarenService.ToString());
        }

        internal override void Read(XmlElement xe)
        {
            base.Read(xe);
            EventNamur = (byte)attr(xe, "namur"); DeviceNamur = (byte)attr(xe, "deviceNamur"); EventType = (byte)attr(xe, "type");
            EventZalvarenCode = (ushort)attr(xe, "code"); EventZalvarenService = (ushort)attr(xe, "service");
        }
    }

    /// <summary>
    /// Parameter change: the interface it came through (BusId), the VVO3 index and subindex,
    /// the VVO2 number, data type, unit and the new value as text. Record after id and time:
    /// BusId (1), Index (2), SubIndex (1), VVO2 number (2), TypeId (1), UnitCode (2), value length (1), value (ASCII).
    /// </summary>
    public class EventHistoryParameterItem : EventHistoryItem
    {
        public byte BusId;
        public ushort Index;
        public byte SubIndex;
        /// <summary>"V" and the VVO2 number of the parameter.</summary>
        public string Vvo2Index = "V0";
        public byte TypeId;
        public int UnitCode;
        public string Value = "";

        protected override bool readBody(byte[] data, ref int pos)
        {
            uint bus, index, sub, vvo2, type, unit, len;
            if (!readNumber(data, ref pos, 1, out bus) || !readNumber(data, ref pos, 2, out index) || !readNumber(data, ref pos, 1, out sub)
                || !readNumber(data, ref pos, 2, out vvo2) || !readNumber(data, ref pos, 1, out type) || !readNumber(data, ref pos, 2, out unit)
                || !readNumber(data, ref pos, 1, out len) || pos + len > data.Length)
                return false;
            BusId = (byte)bus; Index = (ushort)index; SubIndex = (byte)sub; Vvo2Index = "V" + vvo2;
            TypeId = (byte)type; UnitCode = (int)unit;
            Value = System.Text.Encoding.ASCII.GetString(data, pos, (int)len).TrimEnd('\0');
            pos += (int)len;
            return true;
        }

        internal override void Write(XmlElement xe)
        {
            base.Write(xe);
            xe.SetAttribute("bus", BusId.ToString());
            xe.SetAttribute("index", Index.ToString());
            xe.SetAttribute("subIndex", SubIndex.ToString());
            xe.SetAttribute("vvo2", Vvo2Index);
            xe.SetAttribute("typeId", TypeId.ToString());
            xe.SetAttribute("unit", UnitCode.ToString());
            xe.SetAttribute("value", Value);
        }

        internal override void Read(XmlElement xe)
        {
            base.Read(xe);
            BusId = (byte)attr(xe, "bus"); Index = (ushort)attr(xe, "index"); SubIndex = (byte)attr(xe, "subIndex");
            Vvo2Index = xe.GetAttribute("vvo2"); TypeId = (byte)attr(xe, "typeId"); UnitCode = (int)attr(xe, "unit");
            Value = xe.GetAttribute("value");
        }
    }

    /// <summary>
    /// The event memory of a device as read by the DTM: the entries in device order and the
    /// device it came from. It is kept as XML text in the instance variable "EventHistory".
    /// </summary>
    public class EventHistory
    {
        private EventHistoryItem[] items = new EventHistoryItem[0];

        public int Version = 1;
        /// <summary>Time of the last upload, seconds since 1970 (0: never read).</summary>
        public long LastUpdate;
        public string DtmVersion = "";
        public string SerialNumber = "";
        public string DeviceTag = "";
        public string DeviceName = "";
        public string DeviceTypeNo = "";
        public string LastError = "";

        public EventHistory()
        {
        }

        public EventHistory(int count, int version, long lastUpdate)
        {
            items = new EventHistoryItem[Math.Max(0, count)];
            Version = version;
            LastUpdate = lastUpdate;
        }

        /// <summary>Number of slots; slots a reading did not fill stay null.</summary>
        public int Count
        {
            get { return items.Length; }
        }

        public EventHistoryItem this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public string LastUpdateString
        {
            get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(LastUpdate).ToLocalTime().ToString("G", CultureInfo.CurrentCulture); }
        }

        /// <summary>A new history with this one's entries followed by the other's; device data and time from the other.</summary>
        public EventHistory Add(EventHistory other)
        {
            List<EventHistoryItem> all = new List<EventHistoryItem>();
            foreach (EventHistoryItem i in items) if (i != null) all.Add(i);
            foreach (EventHistoryItem i in other.items) if (i != null) all.Add(i);
            EventHistory result = new EventHistory(0, other.Version, other.LastUpdate);
            result.items = all.ToArray();
            result.DtmVersion = other.DtmVersion != "" ? other.DtmVersion : DtmVersion;
            result.SerialNumber = other.SerialNumber != "" ? other.SerialNumber : SerialNumber;
            result.DeviceTag = other.DeviceTag != "" ? other.DeviceTag : DeviceTag;
            result.DeviceName = other.DeviceName != "" ? other.DeviceName : DeviceName;
            result.DeviceTypeNo = other.DeviceTypeNo != "" ? other.DeviceTypeNo : DeviceTypeNo;
            return result;
        }

        public string Serialize()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("EventHistory");
            doc.AppendChild(root);
            root.SetAttribute("version", Version.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("lastUpdate", LastUpdate.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("dtmVersion", DtmVersion);
            root.SetAttribute("serialNumber", SerialNumber);
            root.SetAttribute("deviceTag", DeviceTag);
            root.SetAttribute("deviceName", DeviceName);
            root.SetAttribute("deviceTypeNo", DeviceTypeNo);
            foreach (EventHistoryItem item in items)
            {
                if (item == null) continue;
                XmlElement xe = doc.CreateElement(item is EventHistoryStatusItem ? "Status" : "Parameter");
                item.Write(xe);
                root.AppendChild(xe);
            }
            return root.OuterXml;
        }

        /// <summary>Writes the XML form to a file; false (with LastError) when it cannot be written.</summary>
        public bool Serialize(string fileName)
        {
            try
            {
                File.WriteAllText(fileName, Serialize());
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
        }

        /// <summary>Reads the XML form; false (with LastError) for empty or unreadable text.</summary>
        public bool Deserialize(string xml)
        {
            items = new EventHistoryItem[0];
            LastError = "";
            if (string.IsNullOrEmpty(xml))
            {
                LastError = "no event history";
                return false;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlElement root = doc.DocumentElement;
                Version = (int)EventHistoryItem_attr(root, "version");
                LastUpdate = EventHistoryItem_attr(root, "lastUpdate");
                DtmVersion = root.GetAttribute("dtmVersion");
                SerialNumber = root.GetAttribute("serialNumber");
                DeviceTag = root.GetAttribute("deviceTag");
                DeviceName = root.GetAttribute("deviceName");
                DeviceTypeNo = root.GetAttribute("deviceTypeNo");
                List<EventHistoryItem> list = new List<EventHistoryItem>();
                foreach (XmlNode n in root.ChildNodes)
                {
                    XmlElement xe = n as XmlElement;
                    if (xe == null) continue;
                    EventHistoryItem item;
                    if (xe.Name == "Status") item = new EventHistoryStatusItem();
                    else if (xe.Name == "Parameter") item = new EventHistoryParameterItem();
                    else continue;
                    item.Read(xe);
                    list.Add(item);
                }
                items = list.ToArray();
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                items = new EventHistoryItem[0];
                return false;
            }
        }

        private static long EventHistoryItem_attr(XmlElement xe, string name)
        {
            long v;
            return long.TryParse(xe.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }
}
