/*
 * Keeps an XML-serializable list of device-function records. DdFunctions wraps one
 * DdFunctionCollection, and each DdFunction carries an integer ID plus string attributes for
 * names, file, hashes, a hash date and two function texts. The collection adds typed access on top
 * of CollectionBase. It finds entries by linear scans that return the first match in list order,
 * or null when nothing matches. Lookups by name ignore the case of the function name but compare
 * file names exactly.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// List of all Function-Nodes
    /// </summary> 
    public class DdFunctions
    {
        /// <summary>
        /// Created by the constructor, so Items is non-null until a caller assigns a different
        /// collection through the setter.
        /// </summary>
        private DdFunctionCollection items;

        public DdFunctionCollection Items
        {
            get { return this.items; }
            set { this.items = value; }
        }

        public DdFunctions()
        {
            items = new DdFunctionCollection();
        }
    }

    /// <summary>
    /// Function-Node
    /// </summary> 
    public class DdFunction
    {
        private int id;
        private string dtmDeviceFunctionName;
        private string dtmDeviceFunctionFilename;
        private string dtmHashOfMetaDataOfDeviceFunction;
        private string dtmHashOfCodeOfDeviceFunction;
        private string dtmDateOfHash;
        private string dtmDeviceFunction;
        private string ddDeviceFunction;

        [XmlAttribute]
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        [XmlAttribute]
        public string DtmDeviceFunctionName
        {
            get { return this.dtmDeviceFunctionName; }
            set { this.dtmDeviceFunctionName = value; }
        }
        [XmlAttribute]
        public string DtmDeviceFunctionFilename
        {
            get { return this.dtmDeviceFunctionFilename; }
            set { this.dtmDeviceFunctionFilename = value; }
        }
        [XmlAttribute]
        public string DtmHashOfMetaDataOfDeviceFunction
        {
            get { return this.dtmHashOfMetaDataOfDeviceFunction; }
            set { this.dtmHashOfMetaDataOfDeviceFunction = value; }
        }
        [XmlAttribute]
        public string DtmHashOfCodeOfDeviceFunction
        {
            get { return this.dtmHashOfCodeOfDeviceFunction; }
            set { this.dtmHashOfCodeOfDeviceFunction = value; }
        }
        [XmlAttribute]
        public string DtmDateOfHash
        {
            get { return this.dtmDateOfHash; }
            set { this.dtmDateOfHash = value; }
        }
        [XmlAttribute]
        public string DtmDeviceFunction
        {
            get { return this.dtmDeviceFunction; }
            set { this.dtmDeviceFunction = value; }
        }
        [XmlAttribute]
        public string DdDeviceFunction
        {
            get { return this.ddDeviceFunction; }
            set { this.ddDeviceFunction = value; }
        }
        /// <summary>
        /// Sets ID to -1 and every string to empty, so lookups that call ToUpper on a stored name
        /// never meet null for entries built here. GetItemByID("-1") therefore finds the first
        /// entry whose ID was never set.
        /// </summary>
        public DdFunction()
        {
            this.id = -1;
            this.dtmDeviceFunctionName = String.Empty;
            this.dtmDeviceFunctionFilename = String.Empty;
            this.dtmHashOfMetaDataOfDeviceFunction = String.Empty;
            this.dtmHashOfCodeOfDeviceFunction = String.Empty;
            this.dtmDateOfHash = String.Empty;
            this.dtmDeviceFunction = String.Empty;
            this.ddDeviceFunction = String.Empty;
        }
    }

    /// <summary>
    /// List of Function-Nodes
    /// </summary> 
    public class DdFunctionCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Allow access by integer index
        /// </summary>
        public DdFunction this[int index]
        {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the underlying
            // list.
            get { return ((DdFunction)List[index]); }
            set { List[index] = value; }
        }
        /// <summary>
        /// Allow access by FunctionName and FileName key
        /// </summary>
        public DdFunction this[string functionName, string fileName]
        {
            get { return (this.GetItemByFunctionNameAndFile(functionName, fileName)); }
            // Replaces the first entry whose name and file both match exactly, or appends value
            // when none does. This comparison is case-sensitive while the getter's is not, so a
            // name that differs only in case is appended as a new entry.
            set
            {
                for (int i = 0; i < List.Count; i++)
                {
                    if (((DdFunction)List[i]).DtmDeviceFunctionName == functionName &&
                        ((DdFunction)List[i]).DtmDeviceFunctionFilename == fileName)
                    {
                        List[i] = value;
                        return;
                    }
                }
                List.Add(value);
            }
        }

        public int Add(DdFunction value)
        { return (List.Add(value)); }

        public int IndexOf(DdFunction value)
        { return (List.IndexOf(value)); }

        public void Insert(int index, DdFunction value)
        { List.Insert(index, value); }

        public void Remove(DdFunction value)
        { List.Remove(value); }

        public bool Contains(DdFunction value)
        { return (List.Contains(value)); }

        public DdFunction GetItemByFunctionNameAndFile(string functionName, string fileName)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Function names are compared after ToUpper and file names as written: "Setup"
                // matches "SETUP" with file "a.xml", but "a.xml" does not match "A.xml". A null
                // functionName throws once the list holds an entry.
                if (((DdFunction)List[i]).DtmDeviceFunctionName.ToUpper() == functionName.ToUpper() &&
                    ((DdFunction)List[i]).DtmDeviceFunctionFilename == fileName)
                {
                    return (DdFunction)List[i];
                }
            }
            return null;
        }

        public DdFunction GetItemByFunctionName(string functionName)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // File names are ignored, so when one function name appears with several files,
                // the entry earliest in the list wins.
                if (((DdFunction)List[i]).DtmDeviceFunctionName.ToUpper() == functionName.ToUpper())
                {
                    return (DdFunction)List[i];
                }
            }
            return null;
        }

        public DdFunction GetItemByID(string ID)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // The stored ID is turned into text and compared exactly: ID 7 matches "7" but not
                // "07" or " 7".
                if (((DdFunction)List[i]).ID.ToString() == ID)
                {
                    return (DdFunction)List[i];
                }
            }
            return null;
        }
    }
}
