/*
 * Thin static wrappers that send DateTime conversion to and from OLE Automation dates, and short
 * date and time formatting, straight to the matching DateTime members.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class OsSpecificMethods
    {
        public static double ToOADate(DateTime t)
        {
            return t.ToOADate();
        }

        public static DateTime FromOADate(double t)
        {
            return DateTime.FromOADate(t);
        }

        public static string ToShortDateString(DateTime t)
        {
            return t.ToShortDateString();
        }

        public static string ToShortTimeString(DateTime t)
        {
            return t.ToShortTimeString();
        }
        
     }
}
