/*
 * Holds one named parameter with a string default and a device-type filter string, all three
 * readable and writable after construction. The two-argument constructor sets the filter to "*".
 * Every BlockDef class here uses that form, so each entry they create carries "*" unless it is
 * changed later through DeviceTypes.
 */
using System;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BlockParameter
    {
        private String name;
        private String defaultValue;
        private String deviceTypes;

        public BlockParameter(String name, String defaultValue)
        {
            this.name = name;
            this.defaultValue = defaultValue;
            this.deviceTypes = "*";
        }

        /// <summary>
        /// Stores all three arguments as given, with no check on any of them, so a null is kept
        /// as-is.
        /// </summary>
        public BlockParameter(String name, String defaultValue, String deviceTypes)
        {
            this.name = name;
            this.defaultValue = defaultValue;
            this.deviceTypes = deviceTypes;
        }

        public String Name
        { 
 		    get{return name;}
		    set{name = value;}
        }

        public String DefaultValue
        {
            get{return defaultValue;}
            set{defaultValue = value;}
        }
        public String DeviceTypes
        {
            get { return deviceTypes; }
            set { deviceTypes = value; }
        }

    }
}
