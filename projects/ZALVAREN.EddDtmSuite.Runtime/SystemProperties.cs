using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class SystemProperties
    {

        /// <summary>
        /// Gets the decimal separator of the current culture.
        /// </summary>
        public static string NumberDecimalSeparator()
        {
            // This reflects the culture of the current thread at call time, for example "," under
            // German and "." under English.
            return Application.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

    }
}
