/*
 * Marks an assembly with a vendor id string, and the static Id reads that id back from the
 * assembly containing this code, using a fixed default when no attribute is applied.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Flags an assembly to be part of the Edd Dtm application.
    /// </summary>
    public class DtmVendor : Attribute
    {
        string id;

        public DtmVendor(string id)
        {
            this.id = id;
        }

        public string GetId()
        {
            return id;
        }

        public static string Id
        {
            get
            {
                // Returned unchanged when no DtmVendor attribute is found.
                string dtmId = "ZALVAREN";
                System.Reflection.Assembly runningAssembly;
                runningAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                // If several attributes are present, only the first one returned is used.
                object[] ca = runningAssembly.GetCustomAttributes(typeof(DtmVendor), false);
                if (ca.Length > 0)
                {
                    DtmVendor d = ca[0] as DtmVendor;
                    if (d != null)
                    {
                        dtmId = d.GetId();
                    }
                }
                return dtmId;
            }
        }
    }
}
