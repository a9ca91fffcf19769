/*
 * Converts tank volumes computed in a cubed length unit into a chosen volume unit and picks a
 * display format for the converted value.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
   
    internal class unit
    {
        /// <summary>
        /// fakt1 turns the cubed length unit into cubic metres by dividing by (units per metre)³,
        /// and fakt2 gives volume units per cubic metre; for cm and l that is 100⁻³·1000 = 0.001,
        /// so 1000 cm³ becomes 1 l. Unrecognised unit strings leave their factor at 1.
        /// </summary>
        public static double VolumeFakt(string lenghtUnit, string volUnit)
        {
            double fakt1 = 1;
            switch (lenghtUnit)
            {
                case "m":
                    fakt1 = (Math.Pow(1, -3));
                    break;
                case "cm":
                    fakt1 = (Math.Pow(100, -3));
                    break;
                case "mm":
                    fakt1 = (Math.Pow(1000, -3));
                    break;
                case "ft":
                    fakt1 = (Math.Pow(3.28084, -3));
                    break;
                case "in":
                    fakt1 = (Math.Pow(39.37008, -3));
                    break;
                case "yd":
                    fakt1 = (Math.Pow(1.09361, -3));
                    break;
            }

            double fakt2 = 1;
            switch (volUnit)
            {
                case "m³":
                    fakt2 = Math.Pow(1, 3);
                    break;
                case "l":
                    fakt2 = Math.Pow(10, 3);
                    break;
                case "hl":
                    fakt2 = Math.Pow(10, 1);
                    break;
                case "ft³":
                    fakt2 = Math.Pow(3.28084, 3);
                    break;
                case "in³":
                    fakt2 = Math.Pow(39.37008, 3);
                    break;
                case "gal":
                    fakt2 = Math.Pow(264.173, 1);
                    break;
                case "yd³":
                    fakt2 = Math.Pow(1.09361, 3);
                    break;
                case "barrel":
                    fakt2 = Math.Pow(6.28982, 1);
                    break;
            }

            return fakt1 * fakt2;

        }

        /// <summary>
        /// Returns a format string, not the formatted value: the larger the converted value, the
        /// fewer decimals, e.g. 50 gives "0.00" and 0.05 gives "0.00000". Bounds are strict, so
        /// exactly 100 falls into the "0.00" band, and zero or negative values get five decimals.
        /// </summary>
        public static string format(double volume, string lenghtUnit, string volUnit)
        {
            double value = VolumeFakt(lenghtUnit, volUnit) * volume;

            string format = "0";
            if (value > 1000) format = "0";
            else
                if (value > 100) format = "0.0";
            else
                if (value > 10) format = "0.00";
            else
                if (value > 1) format = "0.000";
            else
                if (value > 0.1) format = "0.0000";
            else
                format = "0.00000";


            return format;
        }

    }
}
