/*
 * Defines an assembly attribute that holds a vendor id, and a static property that reads the id
 * from the executing assembly or falls back to a built-in default.
 */
namespace SilPrinter
{
    using System;
    using System.Reflection;

    public class DtmVendor : Attribute
    {
        private readonly string id;

        public DtmVendor(string id)
        {
            this.id = id;
        }

        public string GetId()
        {
            return this.id;
        }

        public static string Id
        {
            get
            {
                // Returned unchanged when the assembly carries no such attribute.
                string strId = "ZALVAREN";

                // Only attributes applied to the assembly itself are found, and only the first one
                // is used.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(DtmVendor), false);

                if (attributes.Length > 0)
                {
                    DtmVendor dtmVendor = attributes[0] as DtmVendor;
                    if (dtmVendor != null)
                    {
                        strId = dtmVendor.GetId();
                    }                    
                }

                return strId;
            }
        }
    }
}
