/*
 * Defines a flat set of device capability values that XmlSerializer reads and writes as
 * attributes, plus a CollectionBase-derived list of them that is keyed loosely by Name. Lookups by
 * name scan the list in order and take the first match. The string indexer replaces that match, or
 * appends when there is none.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    public class DeviceCapabilities
    {
        private string name;
        private bool bedienhandle;
        private int vvoProtocolVersion;
        private string deviceClass;
        private string echoLoaderType;
        private string commMethods;

        /// <summary>
        /// Leaves the strings null, Bedienhandle false and VvoProtocolVersion 0. XmlSerializer
        /// needs this parameterless constructor, and these values remain for any attribute absent
        /// from the XML.
        /// </summary>
        public DeviceCapabilities()
        {
        }

        #region Attributes
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute]
        public bool Bedienhandle
        {
            get { return bedienhandle; }
            set { bedienhandle = value; }
        }

        [XmlAttribute]
        public int VvoProtocolVersion
        {
            get { return vvoProtocolVersion; }
            set { vvoProtocolVersion = value; }
        }

        [XmlAttribute]
        public string DeviceClass
        {
            get { return deviceClass; }
            set { deviceClass = value; }
        }

        [XmlAttribute]
        public string EchoLoaderType
        {
            get { return echoLoaderType; }
            set { echoLoaderType = value; }
        }

        [XmlAttribute]
        public string CommMethods
        {
            get { return commMethods; }
            set { commMethods = value; }
        }

        #endregion Attributes

    }

    /// <summary>
    /// Container of device capabilities
    /// </summary>
    public class DeviceCapabilitiesCollection : CollectionBase
    {
        #region items
        public DeviceCapabilities this[int index]
        {
            get { return ((DeviceCapabilities)List[index]); }
            set { List[index] = value; }
        }

        /// <summary>
        /// Gets or sets the capabilities by name; setting an unknown name adds the item.
        /// </summary>
        public DeviceCapabilities this[string name]
        {
            get { return (GetItemByName(name)); }
            // Replaces only the first item named name, so duplicates further down stay untouched.
            // With no match the value is appended even if its own Name differs from name.
            set
            {
                for (int i = 0; i < List.Count; i++)
                    if (((DeviceCapabilities)List[i]).Name == name)
                    {
                        List[i] = value;
                        return;
                    }
                List.Add(value);
            }
        }

        /// <summary>
        /// Returns the index the item landed at. CollectionBase rejects null with
        /// ArgumentNullException.
        /// </summary>
        public int Add(DeviceCapabilities value)
        {
            return (List.Add(value));
        }

        public int IndexOf(DeviceCapabilities value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, DeviceCapabilities value)
        {
            List.Insert(index, value);
        }

        public void Remove(DeviceCapabilities value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// DeviceCapabilities does not override Equals, so Contains, IndexOf and Remove match by
        /// instance, not by Name.
        /// </summary>
        public bool Contains(DeviceCapabilities value)
        {
            return (List.Contains(value));
        }

        /// <summary>
        /// Returns null when nothing matches. A null name finds an item whose Name was never set,
        /// since string == treats two nulls as equal.
        /// </summary>
        public DeviceCapabilities GetItemByName(string name)
        {
            for (int i = 0; i < List.Count; i++)
                if (((DeviceCapabilities)List[i]).Name == name)
                    return ((DeviceCapabilities)List[i]);
            return (null);
        }
        #endregion items
    }
}
