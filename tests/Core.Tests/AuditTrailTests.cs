/*
 * Records one edit session on an AuditTrail that is wired to the FrameStandIn frame through the
 * DtmContext, then checks the XML entries the frame collects. StartSession has to come before the
 * values change and EndSession after, because the trail compares the two states of the same
 * InstanceVariables.
 */
using System.IO;
using FrameStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Core.Tests
{
    public class AuditTrailTests
    {
        static Parameter parameter(string name, string labelId)
        {
            Parameter p = new Parameter();
            p.Name = name;
            ElementPropertyConst label = new ElementPropertyConst();
            label.Name = "LabelId";
            label.ConstValue = labelId;
            p.PropertyList.Add(label);
            return p;
        }

        // A frame with an audit trail gets, when the DTM's data is saved, one entry per changed
        // labelled parameter (label text, old and new value); unlabelled values are left out.
        // Up/download and reset are reported as function events.
        [Fact]
        public void SavedChangesAndFunctionsGoToTheFramesAuditTrail()
        {
            Frame frame = new Frame();
            DtmContext context = new DtmContext();
            context.FdtContainer = frame;
            context.DtmSystemTag = "dtm1";
            // The entry's name is the dictionary's text for the parameter's label id, loaded from
            // the installed language folder.
            TextProvider dictionary = new TextProvider(Path.Combine(new VendorSpecifics.Installation("").InstallPath, "language"));
            dictionary.LoadTextStorage(1033);
            InstanceVariables data = new InstanceVariables(true);
            foreach (string name in new[] { "DeviceTag", "Internal" })
                data.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "A" });
            Parameters parameters = new Parameters();
            parameters.Items.Add(parameter("DeviceTag", "6052"));
            // An empty label id leaves this parameter unlabelled, so its change gets no entry.
            parameters.Items.Add(parameter("Internal", ""));

            // ParameterList has to be set so the trail can find each variable's label.
            AuditTrail trail = new AuditTrail(context, dictionary, true) { ParameterList = parameters };
            trail.StartSession(data);
            data.GetVariable("DeviceTag").ValueStr = "LT-2";
            data.GetVariable("Internal").ValueStr = "B";
            trail.EndSession(data);
            trail.AuditTrailFunctionEvent(AuditTrail.AuditTrailFunctions.download);

            Assert.Equal(2, frame.AuditTrail.Count);
            Assert.Contains("fdt:name=\"Tag\"", frame.AuditTrail[0]);
            // The Replace keeps the check independent of whether the serializer writes a space
            // before "/>".
            Assert.Contains("<ChangedFrom><AuditTrailVariable fdt:display=\"A\" /></ChangedFrom><ChangedTo><AuditTrailVariable fdt:display=\"LT-2\" />", frame.AuditTrail[0].Replace("\"/>", "\" />"));
            Assert.DoesNotContain("Internal", frame.AuditTrail[0]);
            // The download event is appended as a second entry after the session's change entry.
            Assert.Contains("AuditTrailFunctionEvent fdt:display=\"Download\"", frame.AuditTrail[1]);
        }
    }
}
