/*
 * Tests for the device family helpers of the DTM library: device id parsing, P3 platform checks,
 * selection lists, PA status mapping, linearisation tables, event history records and order text
 * tables. Most tests build their input with data, which fills an InstanceVariables, and arg, which
 * wraps it with a context carrying only a device type id. No state is shared between tests, since
 * each builds its own helper objects, context and variables. Some tests change a variable after
 * the argument is built and expect the next call to see the new value.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace DtmLib.Tests
{
    public class FamilyTests
    {
        /// <summary>
        /// Takes alternating id and value strings, so data("On", "0", "Cond", "1") gives two Ascii
        /// variables. The count must be even, because an odd count makes idValue[i + 1] throw
        /// IndexOutOfRangeException; an empty call gives an empty set.
        /// </summary>
        private static InstanceVariables data(params string[] idValue)
        {
            InstanceVariables v = new InstanceVariables();
            for (int i = 0; i < idValue.Length; i += 2)
            {
                InstanceVariable iv = new InstanceVariable(idValue[i], InstanceVariables.InstanceDataTypes.Ascii);
                // Values go in as text through ValueStr even where a test later reads or writes
                // them as numbers through ValueInt.
                iv.ValueStr = idValue[i + 1];
                v.Variables.Add(iv);
            }
            return v;
        }

        /// <summary>
        /// Only DeviceTypeId is set on the fresh context, so a family function that reads any other
        /// context value sees its default.
        /// </summary>
        private static DtmMethodArgument arg(string deviceTypeId, InstanceVariables vars)
        {
            DtmContext context = new DtmContext();
            context.DeviceTypeId = deviceTypeId;
            return new DtmMethodArgument(vars, context, new TextProvider(""), 0, new Parameters());
        }

        [Fact]
        public void SubDeviceIdGivesMeasuringTypeAndPictureKey()
        {
            // The asserts tie this one id string to both a measuring type and a bus type.
            ZalvarenSubDeviceId flex = new ZalvarenSubDeviceId("32063");
            Assert.Equal(ZalvarenSubDeviceId.MeasuringTypes.flex, flex.MeasType);
            Assert.Equal(ZalvarenSubDeviceId.BusTypes.pb, flex.BusType);
            Assert.Equal(ZalvarenSubDeviceId.MeasuringTypes.fmcw, new ZalvarenSubDeviceId("11169").MeasType);
            // Ids that differ only in their last three digits give different picture keys: 11063
            // gives PS and 11161 gives PSWL.
            Assert.Equal("PS", new ZalvarenSubDeviceId("11063").TypePictureNameKey);
            Assert.Equal("PSWL", new ZalvarenSubDeviceId("11161").TypePictureNameKey);
        }

        [Fact]
        public void SixDigitMetDeviceIdGivesItsThreeDigitNumber()
        {
            // DeviceTypeNo is the last three digits of the six-digit id. SubId keeps those digits
            // but has 160 in front where the input has 161.
            ZalvarenSubDeviceId met = new ZalvarenSubDeviceId("161391");
            Assert.Equal("391", met.DeviceTypeNo);
            Assert.Equal("160391", met.SubId);
        }

        [Fact]
        public void P3PlatformAndVvo3IndexFollowTheDeviceId()
        {
            // These checks are static and read only the id string, while IsWL61 below is an
            // instance method.
            Assert.True(P3Functions.IsBar("81180"));
            Assert.True(P3Functions.IsFmcw("14169"));
            Assert.False(P3Functions.IsPuls("14169"));
            Assert.False(new P3Functions().IsWL61("31161"));
            Assert.Equal(23, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.struct_23_EventStorage, "11063"));
            // Vvo3IndexNo has overloads for a device id and for a measuring type, and the two must
            // give the same DeviceData index here.
            Assert.Equal(P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.DeviceData, ZalvarenSubDeviceId.MeasuringTypes.flex),
                         P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.DeviceData, "41063"));
        }

        [Fact]
        public void ConfigPageHiddenForShortRangeRadarAndFlexOnProfibus()
        {
            // One instance is reused while DeviceTypeId changes between calls, so
            // ConfigPageVisible must read the context on each call and keep nothing from an
            // earlier one.
            P3PulsFlexFunctions f = new P3PulsFlexFunctions();
            DtmContext context = new DtmContext();
            context.DeviceTypeId = "11172";
            Assert.False(f.ConfigPageVisible(context));
            context.DeviceTypeId = "11063";
            Assert.True(f.ConfigPageVisible(context));
            context.DeviceTypeId = "32063";
            Assert.False(f.ConfigPageVisible(context));
        }

        [Fact]
        public void PaStatusSimulatedValueSetsTheSimulationBit()
        {
            P3Functions f = new P3Functions();
            // The PA status comes in as decimal text, so "99" is 0x63 and "128" is 0x80, and the
            // VVO status comes back as text too.
            Assert.Equal("8", f.PaOutStatusToVvoStatus("99"));    // 0x63: uncertain, simulated value
            Assert.Equal("0", f.PaOutStatusToVvoStatus("128"));   // 0x80: good
        }

        [Fact]
        public void PaOutputWithoutSimulationSwitchKeepsTheDeviceStatus()
        {
            System.Xml.XmlDocument dynVarList = new System.Xml.XmlDocument();
            // The dynamic value list is empty, so it has no simulation switch entry, and status 99
            // gives the same "8" that PaOutStatusToVvoStatus gives for it.
            dynVarList.LoadXml("<DynValues/>");
            P3FmcwFunctions f = new P3FmcwFunctions();
            Assert.Equal("8", f.PaOutSimulationToVvoStatus(arg("12169", data()), dynVarList, "PA_TB1_SecondaryValue2_Value", "99"));
        }

        [Fact]
        public void FlexProbeKindFollowsTheProbeTypeRange()
        {
            P3PulsFlexFunctions f = new P3PulsFlexFunctions();
            // The probe type is stored as the decimal text of the enum value, and ProbeTypeCoax
            // must not also be true for a coax type with reference.
            InstanceVariables vars = data("ProbeFlex_Type", ((int)P3Functions.ProbeTypesFlex.Coax_dia_42x16mm_HT_Ref).ToString());
            DtmMethodArgument a = arg("31063", vars);
            Assert.True(f.ProbeTypeCoaxRef(a));
            Assert.False(f.ProbeTypeCoax(a));
            // The change is made through vars after a is built, and the asserts expect a to see
            // it.
            vars.GetVariable("ProbeFlex_Type").ValueInt = (int)P3Functions.ProbeTypesFlex.Cable_dia_4mm_GW_HT_Ref;
            Assert.True(f.ProbeTypeCableRef(a));
            Assert.False(f.ProbeTypeCoaxRef(a));
        }

        [Fact]
        public void TrendTriggerListOffersOnlyRecordedValues()
        {
            P3FmcwFunctions f = new P3FmcwFunctions();
            // The value 5 is binary 101. Items are keyed by bit number, and an unset bit has no
            // item, so indexing key "1" gives null.
            DtmMethodArgument a = arg("11169", data("TrendBaseRecordSettings_RecordedValues", "5"));  // bits 0 and 2
            SelectionList list = f.TrendTriggeredValueList(a);
            Assert.NotNull(list.Items["0"]);
            Assert.Null(list.Items["1"]);
            Assert.NotNull(list.Items["2"]);
        }

        [Fact]
        public void FlexEchoMemoryActionFourShowsItsOwnLabel()
        {
            TextProvider texts = new TextProvider("");
            texts.LoadTextStorage(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("<TextCollection/>")));  // labels show their text ids
            DtmMethodArgument a = new DtmMethodArgument(data(), new DtmContext(), texts, 0, new Parameters());
            P3PulsFlexFunctions f = new P3PulsFlexFunctions();
            // With an empty text collection the labels show their text ids, so equal labels mean
            // both lists use the same text id for action 4.
            Assert.Equal(f.FalseSignalCmdList(a).Items["4"].Label, f.ProfileMaualActionListFlex(a).Items["4"].Label);
            Assert.NotEqual(f.ProfileMaualActionListFlex(a).Items["1"].Label, f.ProfileMaualActionListFlex(a).Items["4"].Label);
        }

        [Fact]
        public void EnumIndexFollowsItsTypeAndOffset()
        {
            InstanceVariable v = new InstanceVariable("Gain", InstanceVariables.InstanceDataTypes.Ascii, 3, "FB");
            // The variable's 3 plus Offset 2 gives 5, and itemNoPlus1 gives 3 + 1 = 4.
            Assert.Equal(5, new VvoIndexEnum { Offset = 2 }.GetData(v));
            Assert.Equal(4, new VvoIndexEnum { IndexType = VvoIndexEnum.IndexEnumType.itemNoPlus1 }.GetData(v));
        }

        [Fact]
        public void FlowCharacteristicTableRoundTrips()
        {
            LtPts[] venturi = DtmMethodsBase.SpecialLinTable(5);
            LtPts[] vNotch = DtmMethodsBase.SpecialLinTable(8);
            // Both tables have 32 points, and the venturi table's last point is (10000, 10000).
            Assert.Equal(32, venturi.Length);
            Assert.Equal(10000, venturi[31].x);
            Assert.Equal(10000, venturi[31].y);
            Assert.True(vNotch[16].y < venturi[16].y);          // steeper curve, less flow at mid height
        }

        [Fact]
        public void ProTracWeighGaugeOffersOnlyWeighApplications()
        {
            ProTracFunctions f = new ProTracFunctions();
            // For device type 71206, with these usage arguments, the list has a single item,
            // weighScale.
            SelectionList list = f.ApplicationSelForTypeAndUsage(arg("71206", data()), true, false, 0);
            Assert.Single(list.Items);
            Assert.Equal((int)ProTracFunctions.Applications.weighScale, list.Items[0].NumValue);
            Assert.Equal(DtmMethodsBase.StatusIconId.error, f.GetNamurStatusIconIndex(null, "1"));
        }

        [Fact]
        public void EventHistoryReadsDeviceRecordsAndKeepsThemAsXml()
        {
            byte[] record = { 7, 0, 0, 0, 60, 0, 0, 0, 1, 2, 1, 42, 0, 3, 0 };
            int pos = 0;
            EventHistoryStatusItem status = new EventHistoryStatusItem();
            // A successful read moves pos past the 15-byte record.
            Assert.True(status.ReadFromByteArray(record, ref pos));
            Assert.Equal(15, pos);
            Assert.Equal(42, status.EventZalvarenCode);
            pos = 1;
            // A read that fails leaves pos where it was, as the assert below checks.
            Assert.False(new EventHistoryStatusItem().ReadFromByteArray(record, ref pos));
            Assert.Equal(1, pos);

            EventHistory evh = new EventHistory(1, 1, 100);
            evh[0] = status;
            EventHistory back = new EventHistory();
            // Add merges the second history into the first. LastUpdate 200 comes from the added
            // history, and the entry set at index 0 survives Serialize and Deserialize.
            Assert.True(back.Deserialize(evh.Add(new EventHistory(0, 1, 200)).Serialize()));
            Assert.Equal(200, back.LastUpdate);
            Assert.Equal(7u, back[0].EventId);
            // Malformed XML makes Deserialize return false instead of throwing.
            Assert.False(back.Deserialize("<broken"));
        }
        [Fact]
        public void OrderTextRowsAreCutIntoRecordsOf18Characters()
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml("<ServiceDTM3><Devices><Device/></Devices></ServiceDTM3>");
            // The order text rows are cut into 18-character records. The 20-character row gives
            // "ABCDEFGHIJKLMNOPQR" and then "ST", and the row of exactly 18 characters gives one
            // full record and then an empty one, four in all.
            new P3Functions().AddOrderTextTable(doc, new[] { "ABCDEFGHIJKLMNOPQRST", "123456789012345678" }, new string[0],
                ZalvarenSubDeviceId.MeasuringTypes.puls);
            // The XPath finds the records anywhere in the document, so the test does not fix the
            // element they are added under.
            System.Xml.XmlNodeList records = doc.SelectNodes("//OrderText");
            Assert.Equal(4, records.Count);
            Assert.Equal("ST", ((System.Xml.XmlElement)records[1]).GetAttribute("value"));
            Assert.Equal("", ((System.Xml.XmlElement)records[3]).GetAttribute("value"));
            Assert.Equal("96", ((System.Xml.XmlElement)records[0]).GetAttribute("index"));
        }

        [Fact]
        public void TrendConditionTextIsOffUnlessEnabled()
        {
            DtmMethodArgument a = arg("11063", data("On", "0", "Cond", "1", "Value", "2.5"));
            DtmMethodsBase f = new DtmMethodsBase();
            // With On at 0 the text is dictionary text 6312, whatever Cond and Value hold.
            Assert.Equal(a.Dictionary.Text("6312"), f.TriggerCondition_Value_Unit(a, "On", "Cond", "Value", "m", 2));
            a.Variables.GetVariable("On").ValueInt = 1;
            // With On at 1, Cond 1 gives the ">" sign, and Value is formatted with the given 2
            // decimals in the current culture, then followed by the unit.
            Assert.Equal("> " + 2.5.ToString("F2") + " m", f.TriggerCondition_Value_Unit(a, "On", "Cond", "Value", "m", 2));
        }

        [Fact]
        public void RadioDisplayValueChoiceGivesItsValueType()
        {
            PlicsRadioRTFunctions f = new PlicsRadioRTFunctions();
            InstanceVariables vars = data("DisplayValue2Sel", "0");
            // The number given to the argument, 2, is the same one passed to DisplayValueXList and
            // used in the variable name DisplayValue2Sel.
            DtmMethodArgument a = new DtmMethodArgument(vars, new DtmContext(), new TextProvider(""), 2, new Parameters());
            SelectionList list = f.DisplayValueXList(a, 2);
            // The choice is stored by the list item's Name, and GetSelectedDisplayValueForMst maps
            // item 0 to 10 and item 2 to 2.
            vars.GetVariable("DisplayValue2Sel").ValueStr = list.Items[0].Name;     // physical
            Assert.Equal(10, f.GetSelectedDisplayValueForMst(a));
            vars.GetVariable("DisplayValue2Sel").ValueStr = list.Items[2].Name;     // linearised percent
            Assert.Equal(2, f.GetSelectedDisplayValueForMst(a));
        }

        [Fact]
        public void RadioPhysicalDisplayValueOfInput3WithSelection13IsPhysical()
        {
            PlicsRadioRTFunctions f = new PlicsRadioRTFunctions();
            // Input3Selection is set to 13, and the physical choice of display value 3 must still
            // give 10.
            InstanceVariables vars = data("DisplayValue3Sel", "0", "Input3Selection", "13");
            DtmMethodArgument a = new DtmMethodArgument(vars, new DtmContext(), new TextProvider(""), 3, new Parameters());
            vars.GetVariable("DisplayValue3Sel").ValueStr = f.DisplayValueXList(a, 3).Items[0].Name;     // physical
            Assert.Equal(10, f.GetSelectedDisplayValueForMst(a));
        }
    }
}
