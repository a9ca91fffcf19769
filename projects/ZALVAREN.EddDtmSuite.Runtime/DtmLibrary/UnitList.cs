using System;
using System.Collections.Generic;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Unit catalogue of one unit table. The HART and VVO2 tables number their units by HART
    /// unit code (extension codes from unitExtOffsetHart on); the PB_FF table numbers them by
    /// the PROFIBUS PA / FOUNDATION Fieldbus unit code. Labels and conversions go through the
    /// HART code.
    /// </summary>
    public class UnitList
    {
        /// <summary>Unit tables; the number is the one callers pass as int.</summary>
        public enum Table { HART = 0, PB_FF = 1, VVO2 = 2, Units = 3, System = 4, Speed = 5, Count = 6 }

        public enum UnitSystem { UNITSYSTEM_METRIC = 2 }

        public enum UnitType { PressureKind = 2 }

        public enum UnitTypeInfos { Pressure = 2 }

        /// <summary>SI unit of a quantity as HART code.</summary>
        public enum HartInSIConstants { Length = 45 }

        public enum GenericHartUnits { Feet = 44, Meter = 45, Mm = 49 }

        public const int HART_M = 45;

        /// <summary>Codes from here on are the DTM's own extension of the HART table.</summary>
        public const int unitExtOffsetHart = 1000;

        private Table table;
        private Dictionary<int, string> userDefined = new Dictionary<int, string>();

        public UnitList(Table table)
        {
            this.table = table;
        }

        public UnitList(int table) : this((Table)table)
        {
        }

        public UnitList(UnitTypeInfos info) : this((int)info)
        {
        }

        /// <summary>The device type does not change the numbering of a table.</summary>
        public UnitList(int table, string deviceTypeId) : this(table)
        {
        }

        public UnitList(int table, int deviceTypeId) : this(table)
        {
        }

        /// <summary>Table by name as in DeviceTypeRelatedData.UnitTableSelection; unknown names give HART.</summary>
        public UnitList(string tableName) : this(ParseTable(tableName))
        {
        }

        public UnitList(string tableName, string deviceTypeId) : this(tableName)
        {
        }

        private static Table ParseTable(string tableName)
        {
            Table t;
            // DtmBo.Config selects the PROFIBUS table as "PB".
            if (tableName != null && tableName.Trim().Equals("PB", StringComparison.OrdinalIgnoreCase)) return Table.PB_FF;
            if (tableName != null && Enum.TryParse(tableName.Trim(), true, out t)) return t;
            return Table.HART;
        }

        /// <summary>Label of the unit with the given number of this table; "" for an unknown number (callers then use the Unit text).</summary>
        public string Unit(int unitNo)
        {
            string label;
            if (userDefined.TryGetValue(unitNo, out label)) return label;
            if (hartLabels.TryGetValue(GetHartUnit(unitNo), out label)) return label;
            return "";
        }

        /// <summary>Number of the unit with the given label in this table, -1 if there is none.</summary>
        public int UnitNo(string label)
        {
            foreach (KeyValuePair<int, string> entry in userDefined)
                if (entry.Value == label) return entry.Key;
            foreach (KeyValuePair<int, string> entry in hartLabels)
                if (entry.Value == label) return table == Table.PB_FF ? fromHart(entry.Key, table) : entry.Key;
            return -1;
        }

        /// <summary>Gives unit unitNo the user's own label.</summary>
        public void SetUserDefinedUnit(int unitNo, string label)
        {
            userDefined[unitNo] = label;
        }

        /// <summary>HART code of a unit number of this table (unknown PB/FF codes stay as they are).</summary>
        public int GetHartUnit(int unitNo)
        {
            if (table != Table.PB_FF) return unitNo;
            foreach (KeyValuePair<int, int> pair in hartToPbFf)
                if (pair.Value == unitNo) return pair.Key;
            return unitNo;
        }

        /// <summary>Converts between two units of this table.</summary>
        public double ConvertUnit(double value, int unitFrom, int unitTo)
        {
            return UnitConversionTable.ConvertUnit(value, GetHartUnit(unitFrom), GetHartUnit(unitTo));
        }

        /// <summary>Number of the HART unit in the unit table the device type uses.</summary>
        public static int GetUnitCodeFromHart(int hartCode, DtmContext context)
        {
            return GetUnitCodeFromHart(hartCode, context.TypeData.UnitTableSelection);
        }

        public static int GetUnitCodeFromHart(int hartCode, string unitTableSelection)
        {
            return fromHart(hartCode, ParseTable(unitTableSelection));
        }

        /// <summary>Renames the items of a list named by HART code to the device type's codes.</summary>
        public static SelectionList GetUnitCodeFromHartList(SelectionList list, DtmContext context)
        {
            foreach (SelctionListItem item in list.Items)
            {
                int hartCode;
                if (int.TryParse(item.Name, out hartCode))
                    item.Name = GetUnitCodeFromHart(hartCode, context).ToString();
            }
            return list;
        }

        private static int fromHart(int hartCode, Table table)
        {
            int code;
            if (table == Table.PB_FF && hartToPbFf.TryGetValue(hartCode, out code)) return code;
            return hartCode;
        }

        /// <summary>HART unit code -> PROFIBUS PA / FF unit code.</summary>
        private static readonly Dictionary<int, int> hartToPbFf = new Dictionary<int, int>
        {
            { 1, 1148 }, { 2, 1156 }, { 3, 1154 }, { 4, 1151 }, { 5, 1158 }, { 6, 1141 }, { 7, 1137 }, { 8, 1138 },
            { 9, 1144 }, { 10, 1145 }, { 11, 1130 }, { 12, 1133 }, { 13, 1139 }, { 14, 1140 }, { 237, 1132 },
            { 32, 1001 }, { 33, 1002 }, { 34, 1003 }, { 35, 1000 },
            { 44, 1018 }, { 45, 1010 }, { 47, 1019 }, { 48, 1012 }, { 49, 1013 },
            { 40, 1048 }, { 41, 1038 }, { 42, 1049 }, { 43, 1034 }, { 46, 1051 }, { 112, 1043 }, { 236, 1041 },
            { 60, 1089 }, { 61, 1088 }, { 62, 1092 }, { 63, 1094 },
            { 91, 1100 }, { 92, 1097 }, { 93, 1108 }, { 94, 1107 }, { 95, 1104 }, { 96, 1103 }, { 97, 1105 },
            { 15, 1357 }, { 16, 1363 }, { 17, 1352 }, { 18, 1368 }, { 19, 1349 }, { 24, 1351 }, { 28, 1347 },
            { 130, 1358 }, { 131, 1348 }, { 136, 1364 }, { 138, 1353 },
            { 36, 1243 }, { 39, 1211 }, { 57, 1342 }, { 58, 1240 }
        };

        /// <summary>Labels by HART unit code (HART common table 2) and the DTM's extension codes.</summary>
        private static readonly Dictionary<int, string> hartLabels = new Dictionary<int, string>
        {
            { 1, "inH2O" }, { 2, "inHg" }, { 3, "ftH2O" }, { 4, "mmH2O" }, { 5, "mmHg" }, { 6, "psi" }, { 7, "bar" },
            { 8, "mbar" }, { 9, "g/cm²" }, { 10, "kg/cm²" }, { 11, "Pa" }, { 12, "kPa" }, { 13, "torr" }, { 14, "atm" },
            { 15, "ft³/min" }, { 16, "gal/min" }, { 17, "l/min" }, { 18, "ImpGal/min" }, { 19, "m³/h" },
            { 20, "ft/s" }, { 21, "m/s" }, { 22, "gal/s" }, { 23, "MGal/d" }, { 24, "l/s" }, { 25, "Ml/d" },
            { 26, "ft³/s" }, { 27, "ft³/d" }, { 28, "m³/s" }, { 29, "m³/d" }, { 30, "ImpGal/h" }, { 31, "ImpGal/d" },
            { 32, "°C" }, { 33, "°F" }, { 34, "°R" }, { 35, "K" }, { 36, "mV" }, { 37, "Ohm" }, { 38, "Hz" },
            { 39, "mA" }, { 40, "gal" }, { 41, "l" }, { 42, "ImpGal" }, { 43, "m³" }, { 44, "ft" }, { 45, "m" },
            { 46, "bbl" }, { 47, "in" }, { 48, "cm" }, { 49, "mm" }, { 50, "min" }, { 51, "s" }, { 52, "h" },
            { 53, "d" }, { 54, "cSt" }, { 55, "cP" }, { 56, "µmho" }, { 57, "%" }, { 58, "V" }, { 59, "pH" },
            { 60, "g" }, { 61, "kg" }, { 62, "t" }, { 63, "lb" }, { 64, "STon" }, { 65, "LTon" },
            { 66, "mS/cm" }, { 67, "µS/cm" }, { 68, "N" }, { 69, "Nm" },
            { 70, "g/s" }, { 71, "g/min" }, { 72, "g/h" }, { 73, "kg/s" }, { 74, "kg/min" }, { 75, "kg/h" },
            { 76, "kg/d" }, { 77, "t/min" }, { 78, "t/h" }, { 79, "t/d" }, { 80, "lb/s" }, { 81, "lb/min" },
            { 82, "lb/h" }, { 83, "lb/d" }, { 84, "STon/min" }, { 85, "STon/h" }, { 86, "STon/d" },
            { 87, "LTon/h" }, { 88, "LTon/d" }, { 90, "SGU" }, { 91, "g/cm³" }, { 92, "kg/m³" },
            { 93, "lb/gal" }, { 94, "lb/ft³" }, { 95, "g/ml" }, { 96, "kg/l" }, { 97, "g/l" }, { 98, "lb/in³" },
            { 99, "STon/yd³" }, { 100, "°Tw" }, { 101, "°Brix" }, { 102, "°Bé heavy" }, { 103, "°Bé light" },
            { 104, "°API" }, { 105, "% sol/wt" }, { 106, "% sol/vol" }, { 107, "°Balling" }, { 108, "proof/vol" },
            { 109, "proof/mass" }, { 110, "bushel" }, { 111, "yd³" }, { 112, "ft³" }, { 113, "in³" },
            { 114, "in/s" }, { 115, "in/min" }, { 116, "ft/min" }, { 117, "°/s" }, { 118, "rev/s" },
            { 119, "rpm" }, { 120, "m/h" }, { 121, "Nm³/h" }, { 122, "Nl/h" }, { 125, "oz" }, { 127, "kW" },
            { 128, "kWh" }, { 129, "hp" }, { 130, "ft³/h" }, { 131, "m³/min" }, { 132, "bbl/s" },
            { 133, "bbl/min" }, { 134, "bbl/h" }, { 135, "bbl/d" }, { 136, "gal/h" }, { 137, "ImpGal/s" },
            { 138, "l/h" }, { 139, "ppm" }, { 143, "°" }, { 144, "rad" }, { 148, "% consistency" },
            { 149, "vol%" }, { 153, "pF" }, { 154, "ml/l" }, { 155, "µl/l" }, { 156, "dB" }, { 160, "°Plato" },
            { 163, "kOhm" }, { 166, "Nm³" }, { 167, "Nl" }, { 169, "ppb" }, { 235, "gal/d" }, { 236, "hl" },
            { 237, "MPa" }, { 238, "inH2O (4°C)" }, { 239, "mmH2O (4°C)" }, { 251, "" },
            { unitExtOffsetHart + 1, "mWS" }, { unitExtOffsetHart + 3, "m/h" }, { unitExtOffsetHart + 4, "ft/h" }
        };
    }

    /// <summary>HART unit codes named by the GUI.</summary>
    public static class HARTUnits
    {
        public const int HART_Meter = 45;
    }

    /// <summary>Unit codes (HART numbering) of the conversion-related selections.</summary>
    public enum ConversionUnit { DensityApi = 104 }
}
