/*
 * Converts numeric values between unit codes by looking each code up in one of two static tables:
 * ItemsHART for codes 0..255, and ItemsExtension for codes starting at UnitList.unitExtOffsetHart.
 * Each conversion runs in two steps. The source entry first turns the value into its class's base
 * unit, the entry with Factor 1. The target entry then turns that base value into the target unit,
 * using a ratio, linear or reciprocal (Assoc) formula. The density overload adds a hydrostatic
 * step between length and pressure codes, and the Is* checks compare the class numbers of
 * looked-up entries; nothing shown writes to the tables, so the static methods need no call order.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// All members are static, so instances carry no state and every call works only on the two
    /// tables and its arguments.
    /// </summary>
    public class UnitConversionTable
    {
        /// <summary>
        /// Class numbers are only compared for equality, by the Is* checks and by the density
        /// overload, so their values carry no order or meaning beyond telling classes apart.
        /// </summary>
        private const int classDensity = 1;
        private const int classLength = 2;
        private const int classConcentration = 3;
        private const int classVelocity = 4;
        private const int classMass = 5;
        private const int classPercent = 6;
        private const int classTime = 7;
        private const int classTemperature = 8;
        private const int classVolumeFlow = 9;
        private const int classMassFlow = 10;
        private const int classSugarContent = 11;
        private const int classViscosity = 12;
        private const int classPressure = 13;
        private const int classVolume = 14;

        /// <summary>
        /// Codes the density overload routes through. ItemsHART[45] is a length entry with Factor
        /// 1, and ItemsHART[11] is a pressure entry with Factor 100000, so the hydrostatic product
        /// is always computed in these two codes before the final conversion.
        /// </summary>
        private const int unitMeter = 45;
        private const int unitPascal = 11;

        /// <summary>Base units (factor 1) that stand for their class: l/s, m³ and g/cm³.</summary>
        public const int FLOWCLASS = 24;
        public const int VOLCLASS = 43;
        public const int DENSCLASS = 91;

        /// <summary>Units the level trend converts through: kg/m³ and metres of water column (an extension code).</summary>
        public enum UnitVals { kgPm3 = 92, mHWs = UnitList.unitExtOffsetHart + 1 }

        /// <summary>
        /// Maps a code to its entry. Codes 0..ItemsHART.Length-1 index ItemsHART directly, and
        /// codes from UnitList.unitExtOffsetHart up to that offset plus ItemsExtension.Length-1
        /// index ItemsExtension after subtracting the offset. Every other code, negatives included,
        /// yields null. Blank placeholder entries are returned as they stand, so callers see null
        /// only for codes outside both ranges.
        /// </summary>
        private static UnitConversionItem getItem(int unitNo)
        {
            if (unitNo >= 0 && unitNo < ItemsHART.Length) return ItemsHART[unitNo];
            // UnitVals.mHWs is the offset plus 1, so it reads ItemsExtension[1], a pressure entry.
            if (unitNo >= UnitList.unitExtOffsetHart && unitNo < UnitList.unitExtOffsetHart + ItemsExtension.Length) return ItemsExtension[unitNo - UnitList.unitExtOffsetHart];
            return null;
        }

        /// <summary>
        /// Converts a temperature difference rather than a reading, so offsets are left out and
        /// only the scale matters. Only code 33 is scaled, by the same 1.8 its Linear table entry
        /// uses as Factor; every other code, known or not, counts as factor 1 and no class check is
        /// made. From 33 to 32, 18 becomes 18 / 1.8 = 10; from 32 to 33, 10 becomes 18.
        /// </summary>
        public static double ConvertTemperatureDifferenceUnit(double valIn, int unitFrom, int unitTo)
        {
            double result = valIn;
            // When both codes are 33 the second step scales the result of the first back, so the
            // result is valIn.
            if (unitFrom == 33) result = result / 1.8;
            if (unitTo == 33) result = result * 1.8;
            return result;
        }

        /// <summary>
        /// Converts by way of the base unit: the first switch undoes the source entry's formula and
        /// the second applies the target's. The classes of the two codes are not compared here;
        /// IsSameClass answers that separately. Example with Ratio entries: from code 8 (Factor
        /// 1000) to code 7 (Factor 1), 2500 becomes 2500 / 1000 = 2.5 in base, then 2.5 * 1 = 2.5.
        /// </summary>
        public static double ConvertUnit(double valIn, int unitFrom, int unitTo)
        {
            UnitConversionItem from = getItem(unitFrom);
            UnitConversionItem to = getItem(unitTo);
            
            // A code outside both tables on either side returns the input unchanged instead of
            // failing, so the result alone cannot tell a failed lookup from an identity
            // conversion.
            if (from == null || to == null) return valIn;

            double result = valIn;

            // result starts as valIn, so a case that skips its division, or a Conversion value
            // with no case here, passes the input on as the base value.
            switch (from.Conversion)
            {
                case UnitConversionType.Ratio:
                    // A Ratio entry holds value = base * Factor, so dividing recovers the base; a
                    // zero Factor skips the division.
                    if (from.Factor != 0) result = valIn / from.Factor;
                    break;
                case UnitConversionType.Linear:
                    // A Linear entry holds value = base * Factor + Offset, so this is the inverse:
                    // with Factor 1.8 and Offset 32, 212 gives (212 - 32) / 1.8 = 100.
                    if (from.Factor != 0) result = (valIn - from.Offset) / from.Factor;
                    break;
                case UnitConversionType.Assoc:
                    // An Assoc entry holds value = Offset + Numerator / base, so base = Numerator
                    // / (value - Offset). With Offset 10 and Numerator 20, a value of 14 gives 20
                    // / 4 = 5. When the value equals Offset, the division is skipped and valIn
                    // stays as the base.
                    if ((valIn - from.Offset) != 0) result = from.Numerator / (valIn - from.Offset);
                    break;
            }

            // Applies the target entry's forward formula to the base value computed above.
            switch (to.Conversion)
            {
                case UnitConversionType.Ratio:
                    result *= to.Factor;
                    break;
                case UnitConversionType.Linear:
                    // With the same Factor 1.8 and Offset 32, a base of 100 gives 100 * 1.8 + 32 =
                    // 212, the inverse of the step in the first switch.
                    result = result * to.Factor + to.Offset;
                    break;
                case UnitConversionType.Assoc:    
                     // A zero base would divide by zero, so it yields 0 instead. Otherwise, with
                     // Offset 10 and Numerator 20, a base of 5 gives 10 + 20 / 5 = 14.
                     if (result != 0) result = to.Offset + to.Numerator / result; else result = 0;
                    break;
            }
            return result;

        }

        /// <summary>
        /// Like ConvertUnit, but when one side is a length code and the other a pressure code it
        /// converts through a liquid column of the given density. For all other class pairs,
        /// density is ignored and the plain overload decides.
        /// </summary>
        public static double ConvertUnit(double valIn, int unitFrom, int unitTo, double density)
        {
            UnitConversionItem from = getItem(unitFrom);
            UnitConversionItem to = getItem(unitTo);
            
            if (from == null || to == null) return valIn;

            // Clamps density so a zero or negative value cannot divide by zero or flip the sign in
            // the pressure-to-length branch; both 0 and -5 become 0.001.
            if (density < 0.001) density = 0.001;

            // Only the class of the source decides the branch, and within it only the target's
            // class; any unknown class pair falls through to the plain conversion.
            if (from.Class == classLength)
            {
                if (to.Class == classPressure)
                {
                    // The height is first expressed in unitMeter, then multiplied by density ×
                    // 1000 × 9.80665 (standard gravity), and the product is read as unitPascal
                    // before converting to unitTo. With 2 in unitMeter and density 1: 2 × 1 × 1000
                    // × 9.80665 = 19613.3 in unitPascal.
                    return ConvertUnit(ConvertUnit(valIn, unitFrom, unitMeter) * density * 1000 * 9.80665, unitPascal, unitTo);
                }
                else
                {
                    return ConvertUnit(valIn, unitFrom, unitTo);
                }
            }
            else if (from.Class == classPressure)
            {
                if (to.Class == classLength)
                {                  
                     // Inverse of the length-to-pressure branch: 19613.3 in unitPascal at density
                     // 1 gives 19613.3 / 1 / 1000 / 9.80665 = 2 in unitMeter, which is then
                     // converted to unitTo.
                     return ConvertUnit(ConvertUnit(valIn, unitFrom, unitPascal) / density / 1000 / 9.80665, unitMeter, unitTo);
                }
                else
                {
                    return ConvertUnit(valIn, unitFrom, unitTo);
                }
            }
            
            // Neither side is length-to-pressure or pressure-to-length, so density plays no part.
            return ConvertUnit(valIn, unitFrom, unitTo);
        }

        /// <summary>
        /// Codes outside both tables give false. UnitVals.mHWs counts as pressure here, because its
        /// extension entry is in the pressure class.
        /// </summary>
        public static bool IsPressureUnit(int unitCodeHART)
        {
            UnitConversionItem item = getItem(unitCodeHART);
            if (item == null) return false;
            return item.Class == classPressure;
        }

        /// <summary>
        /// Codes outside both tables give false, like the pressure check.
        /// </summary>
        public static bool IsTemperatureUnit(int unitCodeHART)
        {
            UnitConversionItem item = getItem(unitCodeHART);
            if (item == null) return false;
            return item.Class == classTemperature;
        }

        /// <summary>
        /// Gives false when either code is outside both tables, even when both codes are equal.
        /// Codes 101 and 160 use the sugar-content class, so they never match density codes here,
        /// although ConvertUnit will still convert between them.
        /// </summary>
        public static bool IsSameClass(int unitCodeHART1, int unitCodeHART2)
        {
            UnitConversionItem item1 = getItem(unitCodeHART1);
            UnitConversionItem item2 = getItem(unitCodeHART2);
            
            if (item1 == null || item2 == null) return false;
            return item1.Class == item2.Class;
        }

        #region Unit tables

        /// <summary>
        /// Indexed directly by code, 256 entries for codes 0..255, with blank entries keeping every
        /// index aligned with its code. In each class one Ratio entry with Factor 1 is the base
        /// that ConvertUnit passes through, for example code 7 for pressure, 45 for length and 24
        /// for volume flow. Other Ratio factors give how many target units make one base unit.
        /// Density has several Factor-1 entries, which convert among themselves unchanged.
        /// </summary>
        private static UnitConversionItem[] ItemsHART = {
            // 0..9
            new UnitConversionItem(),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 402.18, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 29.53, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 33.515, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 10197, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 750.1, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 14.504, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 1000, 0, 0),
            new UnitConversionItem(),

            // 10..19
            new UnitConversionItem(),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 100000, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 100, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 2.118880002, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 15.85032306, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 60, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 13.1981549, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 3.6, 0, 0),

            // 20..29
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 3.2808399, 0, 0),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.264172051, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.02282446532, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.0864, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.035314667, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 3051.187205, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.001, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 86.4, 0, 0),

            // 30..39
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 791.8892939, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 19005.34305, 0, 0),
            new UnitConversionItem(classTemperature, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classTemperature, UnitConversionType.Linear, 1.8, 32, 0),
            new UnitConversionItem(),
            new UnitConversionItem(classTemperature, UnitConversionType.Linear, 1, 273.16, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 40..49
            new UnitConversionItem(classVolume, UnitConversionType.Ratio, 264.172107, 0, 0),
            new UnitConversionItem(classVolume, UnitConversionType.Ratio, 1000, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(classVolume, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classLength, UnitConversionType.Ratio, 3.2808399, 0, 0),
            new UnitConversionItem(classLength, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classVolume, UnitConversionType.Ratio, 6.28981077, 0, 0),
            new UnitConversionItem(classLength, UnitConversionType.Ratio, 39.3700787, 0, 0),
            new UnitConversionItem(classLength, UnitConversionType.Ratio, 100, 0, 0),
            new UnitConversionItem(classLength, UnitConversionType.Ratio, 1000, 0, 0),

            // 50..59
            new UnitConversionItem(classTime, UnitConversionType.Ratio, 0.016666667, 0, 0),
            new UnitConversionItem(classTime, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classTime, UnitConversionType.Ratio, 0.000277778, 0, 0),
            new UnitConversionItem(classTime, UnitConversionType.Ratio, 1.15741e-5, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(classPercent, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 60..69
            new UnitConversionItem(classMass, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classMass, UnitConversionType.Ratio, 0.001, 0, 0),
            new UnitConversionItem(classMass, UnitConversionType.Ratio, 1e-06, 0, 0),
            new UnitConversionItem(classMass, UnitConversionType.Ratio, 0.002204623, 0, 0),
            new UnitConversionItem(classMass, UnitConversionType.Ratio, 1.10231e-06, 0, 0),
            new UnitConversionItem(classMass, UnitConversionType.Ratio, 9.84207e-07, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 70..79
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 60, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 3600, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.001, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.06, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 3.6, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 86.4, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 6e-05, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.0036, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.0864, 0, 0),

            // 80..89
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.002204623, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.132277357, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 7.936641432, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 190.4793944, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 6.61387e-05, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.003968321, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.095239697, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.003543144, 0, 0),
            new UnitConversionItem(classMassFlow, UnitConversionType.Ratio, 0.085035444, 0, 0),
            new UnitConversionItem(),

            // 90..99
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 1000, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 8.345404488, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 62.42796056, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 1000, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 0.036127292, 0, 0),
            new UnitConversionItem(classDensity, UnitConversionType.Ratio, 0.842777467, 0, 0),

            // 100..109
            new UnitConversionItem(classDensity, UnitConversionType.Linear, 200, -200, 0),
            new UnitConversionItem(classSugarContent, UnitConversionType.Assoc, 0, 261.3, -261.3),
            new UnitConversionItem(classDensity, UnitConversionType.Assoc, 0, 145, -145),
            new UnitConversionItem(classDensity, UnitConversionType.Assoc, 0, -130, 140),
            new UnitConversionItem(classDensity, UnitConversionType.Assoc, 0, -131.5, 141.5),
            new UnitConversionItem(classConcentration, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classConcentration, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 110..119
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(classVolume, UnitConversionType.Ratio, 35.31466688, 0, 0),
            new UnitConversionItem(classVolume, UnitConversionType.Ratio, 61023.7439, 0, 0),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 39.3700787, 0, 0),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 2362.204722, 0, 0),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 196.850394, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 120..129
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 3600, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(classMass, UnitConversionType.Ratio, 0.035273962, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 130..139
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 127.1328001, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.06, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.006289, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.377388, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 22.643319, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 543.4396506, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 951.0193885, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 0.2199692483, 0, 0),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 3600, 0, 0),
            new UnitConversionItem(),

            // 140..149
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 150..159
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 160..169
            new UnitConversionItem(classSugarContent, UnitConversionType.Assoc, 0, 260, -260),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 170..179
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 180..189
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 190..199
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 200..209
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 210..219
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 220..229
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 230..239
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(classVolumeFlow, UnitConversionType.Ratio, 22824.46532, 0, 0),
            new UnitConversionItem(classVolume, UnitConversionType.Ratio, 10, 0, 0),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 0.1, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(),

            // 240..249
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(classViscosity, UnitConversionType.Ratio, 0.671962, 0, 0),
            new UnitConversionItem(classViscosity, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(),

            // 250..255
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem(),
            new UnitConversionItem()
        };

        /// <summary>
        /// Indexed by code minus UnitList.unitExtOffsetHart, with nine entries. Index 1 is
        /// UnitVals.mHWs, a pressure entry with Factor 10.19716 against the same pressure base as
        /// ItemsHART, so it converts with any HART pressure code. Index 7 is a velocity entry with
        /// Factor 1, so velocity values convert through the same base as ItemsHART code 21.
        /// </summary>
        private static UnitConversionItem[] ItemsExtension = {
            new UnitConversionItem(),
            new UnitConversionItem(classPressure, UnitConversionType.Ratio, 10.19716, 0, 0),
            new UnitConversionItem(),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 3600, 0, 0),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 11811.023640000001, 0, 0),
            new UnitConversionItem(),

            new UnitConversionItem(),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 1, 0, 0),
            new UnitConversionItem(classVelocity, UnitConversionType.Ratio, 0.304799999536704, 0, 0)
        };

        #endregion  
    }
}
