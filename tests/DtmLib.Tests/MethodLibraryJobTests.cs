/*
 * Drives the device method library the way the runtime does. Each test builds a context with a
 * function namespace and device type id, gets the family class from GetFunctionsByNamespace and
 * calls one job on it: value validation, unit conversion of limits, the measured value list,
 * import of an old data set, and default configuration. Helpers build instance data, device
 * description parameters with property lists, a text provider loaded from an in-memory text
 * collection, and contexts. Only the import test touches disk; it writes conversion and parameter
 * files into a temp folder.
 */
using System.IO;
using System.Text;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace DtmLib.Tests
{
    /// <summary>The jobs of the device method library, each through the family class of its context.</summary>
    public class MethodLibraryJobTests
    {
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

        /// <summary>Device description parameter with the given properties (name, value pairs).</summary>
        private static Parameter par(string name, InstanceVariables.InstanceDataTypes type, params string[] props)
        {
            Parameter p = new Parameter();
            p.Name = name;
            p.DtmDataType = type;
            for (int i = 0; i < props.Length; i += 2)
            {
                ElementPropertyConst c = new ElementPropertyConst();
                c.Name = props[i];
                c.ConstValue = props[i + 1];
                p.PropertyList.Add(c);
            }
            return p;
        }

        private static TextProvider texts(string id, string text)
        {
            TextProvider t = new TextProvider("");
            // The collection is built by string concatenation, so the id and text must not contain
            // XML markup characters. The text may hold a {0} placeholder, which the range message
            // fills.
            t.LoadTextStorage(new MemoryStream(Encoding.UTF8.GetBytes("<TextCollection><Text Id=\"" + id + "\">" + text + "</Text></TextCollection>")));
            return t;
        }

        private static DtmContext context(string nameSpace, string deviceTypeId)
        {
            DtmContext c = new DtmContext();
            c.FunctionNameSpace = nameSpace;
            c.DeviceTypeId = deviceTypeId;
            return c;
        }

        [Fact]
        public void EditedValueOutOfRangeIsRefusedWithItsMessage()
        {
            InstanceVariables vars = data("AdjustMinPercent", "0", "AdjustMaxPercent", "100", "ApprovalWhg", "0");
            Parameters pars = new Parameters();
            pars.Items.Add(par("AdjustMinPercent", InstanceVariables.InstanceDataTypes.Real,
                "ValidationFunction", "ValidationCheckAdjustMinPercent", "RangeMin", "-10", "RangeMax", "110"));
            DtmContext c = context("plics", "10061");
            DtmMethodArgument arg = new DtmMethodArgument(vars, c, texts("dev1_sId_31", "Range {0}"), 0, pars);
            DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace(c.FunctionNameSpace);

            // 120 is above RangeMax 110, so the change is refused. The message fills {0} with
            // "-10...110", and the variable keeps "0". The value 5 is within range and accepted.
            Assert.False(f.ChangeVariable("AdjustMinPercent", "120", arg, pars));     // RangeChecker: above RangeMax
            Assert.Equal("Range -10...110", arg.OutParameter);
            Assert.Equal("0", vars.GetVariable("AdjustMinPercent").ValueStr);
            Assert.True(f.ChangeVariable("AdjustMinPercent", "5", arg, pars));
        }

        [Fact]
        public void LengthLimitsConvertIntoTheProfibusUnitOfTheDevice()
        {
            InstanceVariables vars = data("PipeDiameter", "0", "DeviceUnit", "1013");   // PA code of mm
            Parameters pars = new Parameters();
            pars.Items.Add(par("PipeDiameter", InstanceVariables.InstanceDataTypes.Real,
                "ValidationFunction", "ValidationCheckPipeDiameter", "RangeMin", "0", "RangeMax", "1"));   // in m
            DtmContext c = context("P3", "32063");
            c.TypeData.UnitTableSelection = "PB";          // as DtmBo.Config sets it for a P3 device on Profibus
            DtmMethodArgument arg = new DtmMethodArgument(vars, c, texts("stefan_sId_31", "Range {0}"), 0, pars);
            DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace(c.FunctionNameSpace);

            // The range 0 to 1 in metres is expressed in the device unit mm as 0...1000, so 1500
            // is refused and 999 accepted.
            Assert.False(f.ChangeVariable("PipeDiameter", "1500", arg, pars));
            Assert.Equal("Range 0...1000", arg.OutParameter);
            Assert.True(f.ChangeVariable("PipeDiameter", "999", arg, pars));
        }

        [Fact]
        public void FlexOnProfibusListsInterfaceValuesFirstWithoutTheHartOnes()
        {
            DtmContext c = context("P3", "32063");
            TextProvider t = texts("anton_sId_120312_175433", "Interface percent");
            // Only one text is loaded, and the first item's label is asserted to come from it.
            DtmMethodArgument arg = new DtmMethodArgument(data("MediumType", "0", "ApplicationTypeLiquids", "2"), c, t, 0, new Parameters());

            // For id 32063 with these two variables, 12 items are expected: interface values
            // first, PA secondary value 2 at position 6, and neither of the two excluded names.
            MvItemInfoList list = DtmMethodsBase.GetFunctionsByNamespace(c.FunctionNameSpace).MeasValueList(arg);

            Assert.Equal(12, list.Items.Count);
            Assert.Equal("Interface_ProportionalValueAndLinValues_Value1", list.Items[0].Name);
            Assert.Equal("Interface percent", list.Items[0].Label);
            Assert.Equal("PA_TB1_SecondaryValue2_Value", list.Items[6].Name);
            Assert.DoesNotContain(list.Items, i => i.Name == "Interface_ScaledValue_Value" || i.Name == "MainCurrentValue_Value");
        }

        [Fact]
        public void OldDataSetIsConvertedCheckedAndImported()
        {
            // The folder name is fixed, so reruns reuse it. CreateDirectory accepts an existing
            // folder, and WriteAllText overwrites. The conversion file maps the old names
            // device_type_id, tag and messbereich to the new ones, and the parameter file declares
            // those new parameters.
            string dir = Path.Combine(Path.GetTempPath(), "MethodLibraryJobTests_import");
            Directory.CreateDirectory(Path.Combine(dir, "xml"));
            File.WriteAllText(Path.Combine(dir, "xml", "Conversion_plics.xml"), "<VVOMSTE><DeviceData>" +
                "<parameter name=\"device_type_id\" newName=\"SubDeviceType\"/><parameter name=\"tag\" newName=\"DeviceTag\"/>" +
                "<parameter name=\"messbereich\" newName=\"Range\"/></DeviceData></VVOMSTE>");
            File.WriteAllText(Path.Combine(dir, "xml", "Parameter_10061.xml"), "<Parameters><Items><Parameter Name=\"SubDeviceType\"/>" +
                "<Parameter Name=\"DeviceTag\"/><Parameter Name=\"Range\"/></Items></Parameters>");
            ImportInstanceDataV1 old = new ImportInstanceDataV1();
            // The old data set holds val and stat attributes for each parameter. After parsing,
            // DeviceTypeId picks the parameter file and the context.
            Assert.True(old.SetXmlData("<VVODeviceParameter><device_type_id val=\"10061\" stat=\"4\"/>" +
                "<tag val=\"OLD\" stat=\"3\"/><messbereich val=\"5\" stat=\"3\"/></VVODeviceParameter>"));
            DtmContext oldContext = context("plics", old.DeviceTypeId);
            oldContext.DtmPath = dir;
            oldContext.DtmFamily = "plics";
            InstanceVariables imported = null;
            // imported starts null and is set through ref by LoadDevData. Only then does
            // ImportXmlV1 fill it with the converted old values.
            VariableHandling.LoadDevData(VariableHandling.LoadParameterData(old.DeviceTypeId, oldContext), true, oldContext, ref imported, new TextProvider(""));
            Assert.True(old.ImportXmlV1(ref imported, oldContext));

            DtmContext c = context("plics", "10061");
            InstanceVariables device = data("SubDeviceType", "10061", "DeviceTag", "NEW", "Range", "1");
            DtmMethodArgument arg = new DtmMethodArgument(device, c, new TextProvider(""));
            DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace(c.FunctionNameSpace);
            DtmMethodsBase.ImportCheckItem[] rows = null;
            // The sub-device types match, so the check passes. Import is then expected to take
            // Range 5 from the old set, while DeviceTag keeps NEW.
            Assert.True(f.CheckImportData(arg, DtmMethodsBase.ImportMode.preferDeviceData, imported, ref rows));
            Assert.True(f.ImportData(imported, arg, new DtmMethodsBase.ImportDataOptions()));
            Assert.Equal("5", device.GetVariable("Range").ValueStr);
            Assert.Equal("NEW", device.GetVariable("DeviceTag").ValueStr);

            // With SubDeviceType 10062 the check fails, and rows, replaced through ref, must
            // contain a relevant row marked not compatible.
            device.GetVariable("SubDeviceType").ValueStr = "10062";
            Assert.False(f.CheckImportData(arg, DtmMethodsBase.ImportMode.preferDeviceData, imported, ref rows));
            Assert.Contains(rows, r => r.IsRelevant && r.Compatibility == DtmMethodsBase.ImportCheckItem.CompatibilityState.NotCompatible);
        }

        [Fact]
        public void ControllerGetsItsDefaultBlocks()
        {
            Parameters pars = new Parameters();
            // Four function block parameters and two linearization table parameters with Array 3,
            // all with default 0.
            foreach (string fb in new[] { "FbSensorType", "FbUnitSel", "FbAdjustMinPhysical", "FbAdjustMaxPhysical" })
                pars.Items.Add(par(fb, InstanceVariables.InstanceDataTypes.Ascii, "BlockType", "FB", "Default", "0"));
            foreach (string lt in new[] { "LinTabX", "LinTabY" })
                pars.Items.Add(par(lt, InstanceVariables.InstanceDataTypes.Ascii, "BlockType", "LT", "Default", "0", "Array", "3"));
            InstanceVariables vars = new InstanceVariables(true);
            DtmContext c = context("met", "160624");

            // The asserts expect SetDefaultConfiguration to build far more than the given
            // parameters: values in FB block 1, an EB block named 16, 15 MB blocks, and point 1 of
            // LT table 130 with Y = 100.
            DtmMethodsBase.GetFunctionsByNamespace(c.FunctionNameSpace).SetDefaultConfiguration(c, vars, pars);

            Assert.Equal(39, vars.GetVariable("FbUnitSel", "FB", 1).ValueInt);
            Assert.Equal(16, vars.GetVariable("FbSourceBlock", "FB", 1).ValueInt);
            Assert.NotNull(vars.Groups.GetItemByType("EB").Blocks.GetItemByName("16"));
            Assert.Equal(15, vars.Groups.GetItemByType("MB").Blocks.Count);
            Assert.Equal(100.0, vars.GetVariable("LinTabY", "LT", 130, 1).ValueDbl);
        }
    }
}
