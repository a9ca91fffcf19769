/*
 * Walks the device trend assistant of a ProTrac device through its three pages, using real
 * WinForms pages and texts from the installation. It checks each page type, page validation, and
 * the job the final page raises. The dictionary is read from the language folder of the install
 * path and loaded for language 1033 in the constructor. A private checkbox array is reached by
 * reflection so the test can tick a value as a user would.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace EchoTrend.Tests
{
    /// <summary>The device trend assistant.</summary>
    public class DeviceTrendAssistantTests
    {
        private readonly TextProvider dictionary = new TextProvider(Path.Combine(new VendorSpecifics.Installation("").InstallPath, "language"));

        public DeviceTrendAssistantTests()
        {
            dictionary.LoadTextStorage(1033);
        }

        private static T field<T>(object o, string name)
        {
            // If the name matches no private instance field, GetField returns null and this line
            // throws NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static void add(InstanceVariables data, string name, int value)
        {
            // Creates the variable as Int only if it is missing, otherwise overwrites its value,
            // so a name never appears twice.
            InstanceVariable v = data.GetVariable(name);
            if (v == null)
                data.Variables.Add(v = new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int));
            v.ValueInt = value;
        }

        // The device trend assistant of a ProTrac device steps through its pages;
        // the final page sends the trend settings to the device with the DeviceTrend job.
        [Fact]
        public void DeviceTrendAssistantStepsToItsJob()
        {
            DtmContext context = new DtmContext { Plattform = "P2", FunctionNameSpace = "protrac", DeviceTypeId = "71206" };
            InstanceVariables data = new InstanceVariables();
            // Every trend setting starts at 0, so the first page opens with no value selected and
            // its validation fails.
            foreach (string name in new string[] { "ApplicationTypeSel", "TrendBaseRecordSettings_RecordedValues", "TrendBaseRecordSettings_SampleTime_ms",
                "TrendBaseRecordSettings_ValueDifference", "TrendBaseRecordSettings_RecordMode", "TrendBaseRecordSettings_TriggeredValue",
                "TrendBaseRecordSettings_StopMemoryFull", "TrendExtendedRecordSettings_StartTrigger", "TrendExtendedRecordSettings_StopTrigger",
                "TrendExtendedRecordSettings_StartTriggerCondition", "TrendExtendedRecordSettings_StopTriggerCondition",
                "TrendExtendedRecordSettings_StartTriggerValue", "TrendExtendedRecordSettings_StopTriggerValue", "TrendTriggerUnit" })
                add(data, name, 0);
            DtmMethodArgument arg = new DtmMethodArgument(data, context, dictionary, 0, new Parameters());
            DeviceTrendNavigator nav = new DeviceTrendNavigator(arg, "StartDeviceTrendAssistent");
            nav.Initialize(arg);

            AssistentPageBase first = (AssistentPageBase)nav.getPageControl();
            Assert.IsType<DeviceTrendProTracPage1>(first);
            Assert.True(first.InitPage(arg, new ViewSettings(), nav.CurrentStep, nav));
            Assert.False(first.ValidatePage());     // nothing chosen yet
            // Ticking a box is expected to make ValidatePage write that box's Tag into
            // TrendBaseRecordSettings_RecordedValues.
            CheckBox value = field<CheckBox[]>(first, "cbMwSelect")[0];
            value.Checked = true;
            Assert.True(first.ValidatePage());
            Assert.Equal((int)value.Tag, data.GetVariable("TrendBaseRecordSettings_RecordedValues").ValueInt);

            // After each NextStep, the new page must get InitPage with the current step before it
            // can be validated.
            nav.NextStep(arg);
            AssistentPageBase second = (AssistentPageBase)nav.getPageControl();
            Assert.IsType<DeviceTrendProTracPage2>(second);
            Assert.True(second.InitPage(arg, new ViewSettings(), nav.CurrentStep, nav));
            Assert.True(second.ValidatePage());     // sampled by time raster
            nav.NextStep(arg);
            Assert.True(nav.CurrentStep.LastStep);
            AssistentPageBase final = (AssistentPageBase)nav.getPageControl();
            Assert.IsType<DeviceTrendPageFinal>(final);
            Assert.True(final.InitPage(arg, new ViewSettings(), nav.CurrentStep, nav));
            string job = null, jobData = null;
            // The handler records the job id and request and reports success by setting result to
            // "1".
            final.OnAction += (object s, string id, string request, ref string result) => { job = id; jobData = request; result = "1"; };

            Assert.True(final.StartAsynchronousAction());
            Assert.Equal("DeviceTrend", job);
            XmlDocument sent = new XmlDocument();
            sent.LoadXml(jobData);
            // The request is XML. The Download element under TBAction/TB_000 carries the settings
            // as attributes, including the tag of the ticked value.
            XmlElement download = (XmlElement)sent.SelectSingleNode("TBAction/TB_000/Download");
            Assert.Equal(value.Tag.ToString(), download.GetAttribute("TrendBaseRecordSettings_RecordedValues"));
        }
    }
}
