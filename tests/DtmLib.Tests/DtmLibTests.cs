/*
 * Covers the DtmMethodsBase library: choosing the family class by function namespace, unit
 * conversion through UnitConversionTable and UnitList, number parsing, importing and checking data
 * sets, and telling the bus kind from the device type id. ChangeVariableTests checks that
 * ChangeVariable calls the validation and post-edit methods the description names, on the family
 * class passed in.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace DtmLib.Tests
{
    public class DtmLibTests
    {
        /// <summary>
        /// Pairs of id and value become Ascii variables. Their status is left as constructed,
        /// unlike the Documentation helpers.
        /// </summary>
        private static InstanceVariables data(params string[] idValue)
        {
            InstanceVariables v = new InstanceVariables();
            for (int i = 0; i < idValue.Length; i += 2)
            {
                InstanceVariable iv = new InstanceVariable(idValue[i], InstanceVariables.InstanceDataTypes.Ascii);
                iv.ValueStr = idValue[i + 1];
                v.Variables.Add(iv);
            }
            return v;
        }

        [Fact]
        public void NamespacePicksTheFamilyClass()
        {
            DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace("Ble");
            Assert.IsType<BleFunctions>(f);
            Assert.IsType<P3PulsFlexFunctions>(DtmMethodsBase.GetFunctionsByNamespace("P3"));      // namespaces of the type table
            Assert.IsType<PlicsMethods>(DtmMethodsBase.GetFunctionsByNamespace("plics"));
            Assert.IsType<MetScanPrMethods>(DtmMethodsBase.GetFunctionsByNamespace("met"));
            Assert.Equal("compactMsValDisplayOnline", f.GetCompactMvDisplayName(new DtmContext()));
            // The lookup ignores case and returns the same instance for a namespace.
            Assert.Same(f, DtmMethodsBase.GetFunctionsByNamespace("ble"));
            // An unknown namespace falls back to a plain DtmMethodsBase instead of failing.
            Assert.Equal(typeof(DtmMethodsBase), DtmMethodsBase.GetFunctionsByNamespace("NoSuchFamily").GetType());
        }

        [Fact]
        public void UnitsConvertThroughTheirClassBase()
        {
            Assert.Equal(212.0, UnitConversionTable.ConvertUnit(100.0, 32, 33), 6);      // degC -> degF (linear)
            // 1 bar is 1000 mbar, and dividing by 100 compares 10.0 to six decimals.
            Assert.Equal(10.0, UnitConversionTable.ConvertUnit(1.0, 7, 8) / 100.0, 6);     // bar -> mbar (ratio)
            Assert.Equal(10.0, UnitConversionTable.ConvertUnit(1.0, 91, 104), 6);         // SG 1 -> 10 degAPI (assoc)
            Assert.Equal(5.0, UnitConversionTable.ConvertUnit(5.0, 45, 9999), 6);         // unknown code keeps the value
        }

        [Fact]
        public void UnitListNumbersByTableAndConverts()
        {
            // A table can be chosen by its name or by the Table enum. Both give the same text for
            // a unit, with codes specific to each table.
            UnitList hart = new UnitList("HART");
            UnitList pb = new UnitList(UnitList.Table.PB_FF);
            Assert.Equal("bar", hart.Unit(7));
            Assert.Equal("bar", pb.Unit(1137));
            Assert.Equal(7, pb.GetHartUnit(1137));
            Assert.Equal(1137, UnitList.GetUnitCodeFromHart(7, "PB_FF"));
            // In the VVO2 table the HART code carries over unchanged.
            Assert.Equal(7, UnitList.GetUnitCodeFromHart(7, "VVO2"));
            Assert.Equal(153, hart.UnitNo("pF"));
            Assert.Equal(1000.0, pb.ConvertUnit(1.0, 1010, 1013), 6);                     // m -> mm in PA codes
        }

        [Fact]
        public void NumbersParseWithEitherDecimalMark()
        {
            // Either decimal mark is accepted and whitespace is trimmed. Unparsable text gives 0
            // rather than an exception.
            Assert.Equal(1.5, DtmMethodsBase.DoubleParse("1,5"));
            Assert.Equal(1.5, DtmMethodsBase.DoubleParse(" 1.5 "));
            Assert.Equal(0.0, DtmMethodsBase.DoubleParse("abc"));
            Assert.Equal(double.NegativeInfinity, DtmMethodsBase.DoubleParse("-Infinity"));
            // The WithException variant throws FormatException for empty input instead of
            // returning 0.
            Assert.Throws<System.FormatException>(() => DtmMethodsBase.DoubleParseWithException(""));
            // IntParse rounds, so "2,6" gives 3 rather than 2.
            Assert.Equal(3, DtmMethodsBase.IntParse("2,6"));
        }

        [Fact]
        public void ImportTakesValuesButKeepsTagUnlessWanted()
        {
            InstanceVariables device = data("DeviceTag", "A", "Range", "1");
            InstanceVariables import = data("DeviceTag", "B", "Range", "2", "Unknown", "x");
            DtmMethodArgument arg = new DtmMethodArgument(device, new DtmContext(), null);
            DtmMethodsBase.ImportDataOptions options = new DtmMethodsBase.ImportDataOptions();

            // With default options the import keeps the device's DeviceTag "A". It takes Range "2"
            // and marks it with vma_TagID, and the extra "Unknown" variable does not make it fail.
            Assert.True(new DtmMethodsBase().ImportData(import, arg, options));
            Assert.Equal("A", device.GetVariable("DeviceTag").ValueStr);
            Assert.Equal("2", device.GetVariable("Range").ValueStr);
            Assert.Equal(DtmMethodsBase.vma_TagID, device.GetVariable("Range").Status);
        }

        [Fact]
        public void ImportCheckFailsForAnotherDeviceType()
        {
            DtmMethodArgument arg = new DtmMethodArgument(data("SubDeviceType", "31063"), new DtmContext(), null);
            DtmMethodsBase.ImportCheckItem[] rows = null;
            // rows is filled through ref. A different SubDeviceType fails the check and produces a
            // NotCompatible row, while the same type passes.
            Assert.False(new DtmMethodsBase().CheckImportData(arg, DtmMethodsBase.ImportMode.Restore, data("SubDeviceType", "11063"), ref rows));
            Assert.Contains(rows, r => r.Compatibility == DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible);
            Assert.True(new DtmMethodsBase().CheckImportData(arg, DtmMethodsBase.ImportMode.Restore, data("SubDeviceType", "31063"), ref rows));
        }

        [Fact]
        public void BusKindComesFromTheDeviceTypeId()
        {
            DtmContext context = new DtmContext();
            DtmMethodArgument arg = new DtmMethodArgument(data(), context, null);
            DtmMethodsBase f = new DtmMethodsBase();
            // The test reads the context's DeviceTypeId at call time, so changing it between calls
            // changes the answer on the same argument.
            context.DeviceTypeId = "31063";
            Assert.True(f.IsHart(arg));
            context.DeviceTypeId = "32063";
            Assert.True(f.IsPa(arg));
            Assert.False(f.IsHart(arg));
            context.DeviceTypeId = "160770";
            Assert.True(f.IsModbus(arg));
            Assert.False(f.IsHart(arg));
        }
    }
}

namespace DtmLib.Tests
{
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;

    public class ChangeVariableTests
    {
        /// <summary>Device functions as a family class names them in the device description.</summary>
        private class Family : DtmMethodsBase
        {
            public string OldValueSeen;

            public bool RangeOk(DtmMethodArgument arg)
            {
                // ValueToCheck carries the candidate text before it is stored. DoubleParse accepts
                // "7,5" as 7.5, which passes the limit of 10.
                return DoubleParse(arg.ValueToCheck) <= 10;
            }

            public void RangeChanged(DtmMethodArgument arg)
            {
                OldValueSeen = arg.PostEditOldValue;
            }
        }

        private static ElementPropertyConst prop(string name, string value)
        {
            ElementPropertyConst p = new ElementPropertyConst();
            p.Name = name;
            p.ConstValue = value;
            return p;
        }

        [Fact]
        public void ValidationRefusesAndPostEditSeesTheOldValue()
        {
            InstanceVariables data = new InstanceVariables();
            InstanceVariable range = new InstanceVariable("Range", InstanceVariables.InstanceDataTypes.Real);
            range.ValueStr = "1";
            data.Variables.Add(range);
            Parameters pars = new Parameters();
            Parameter p = new Parameter();
            p.Name = "Range";
            p.PropertyList.Add(prop("ValidationFunction", "RangeOk"));
            p.PropertyList.Add(prop("PostEditAction", "RangeChanged"));
            pars.Items.Add(p);
            Family f = new Family();
            DtmMethodArgument arg = new DtmMethodArgument(data, new DtmContext(), null, 0, pars);

            // "11" fails validation, so the stored value stays "1" and the post-edit method is
            // never called.
            Assert.False(f.ChangeVariable("Range", "11", arg, pars));
            Assert.Equal("1", range.ValueStr);
            Assert.Null(f.OldValueSeen);

            // The accepted text is stored as given, not normalised, and is marked vma_TagID. The
            // post-edit method sees the previous value "1".
            Assert.True(f.ChangeVariable("Range", "7,5", arg, pars));
            Assert.Equal("7,5", range.ValueStr);
            Assert.Equal(DtmMethodsBase.vma_TagID, range.Status);
            Assert.Equal("1", f.OldValueSeen);
            // A name with no variable in the data is refused.
            Assert.False(f.ChangeVariable("Unknown", "1", arg, pars));
        }
    }
}
