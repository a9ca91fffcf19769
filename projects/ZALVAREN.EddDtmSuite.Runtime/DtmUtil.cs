using System;
using System.Globalization;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Small conversions used where XML is built as text and where device data strings
    /// (InstanceVariable.ValueStr) are read as typed values.
    /// </summary>
    public class DtmUtil
    {
        /// <summary>Escapes text for use inside an XML attribute value or element written as a string.</summary>
        public string FormatTextForXML(string text)
        {
            if (text == null) return "";
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>Integer value of a text; 0 when it is no integer.</summary>
        public static int ToInt(string value)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>Number of a text written with a decimal point or comma; 0 when it is no number.</summary>
        public static double ToDouble(string value)
        {
            double result;
            if (value == null) return 0;
            return double.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>True for "true" (any case) and for non-zero numbers.</summary>
        public static bool ToBool(string value)
        {
            bool result;
            if (bool.TryParse(value, out result)) return result;
            return ToDouble(value) != 0;
        }
    }
}
