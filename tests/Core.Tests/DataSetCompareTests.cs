using System;
using System.IO;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Core.Tests
{
    public class DataSetCompareTests
    {
        // Another DTM instance of the vendor in the frame's project: its data set comes by the private
        // IVVOParent function get_instance_data_xml.
        class OtherDtm : ChildDtmTests.SensorDtm, VVOInterfaceLib.IVVOParent
        {
            public InstanceVariables Data;
            public object VVOFunction(string functionName, ref object[] args)
            {
                return functionName == "get_instance_data_xml" ? Data.Serialize() : null;
            }
        }

        static InstanceVariables dataSet(string tag)
        {
            InstanceVariables data = new InstanceVariables(true);
            foreach (string[] v in new[] { new[] { "SubDeviceType", "10061" }, new[] { "DeviceTag", tag }, new[] { "NotAParameter", tag } })
            {
                InstanceVariable variable = new InstanceVariable(v[0], InstanceVariables.InstanceDataTypes.Ascii);
                variable.ValueStr = v[1];
                data.Variables.Add(variable);
            }
            return data;
        }

        // IDtmDiagnosis offline compare: the data set of another instance is read through the frame
        // and compared over the parameters of the device type (Parameter_<id>.xml); values outside
        // them do not count.
        [Fact]
        public void DataSetsAreComparedOverTheParametersOfTheType()
        {
            Parameters parameters = (Parameters)GenericSerialization.ReadObjectFromXml(
                Path.Combine(new VendorSpecifics.Installation("").InstallPath, "xml", "Parameter_10061.xml"), typeof(Parameters));
            Frame frame = new Frame();
            OtherDtm other = new OtherDtm { Data = dataSet("LT-1") };
            frame.Dtms["dtm2"] = other;
            DtmContext context = new DtmContext();
            context.FdtContainer = frame;

            FdtDtmCompare compare = new FdtDtmCompare(context, parameters);
            Assert.True(compare.InitCompare("dtm2"));
            InstanceVariables own = dataSet("LT-1");
            own.GetVariable("NotAParameter").ValueStr = "other";
            Assert.True(compare.Compare(own));
            own.GetVariable("DeviceTag").ValueStr = "LT-2";
            Assert.False(compare.Compare(own));
            compare.ReleaseCompare();
            Assert.False(compare.Compare(own));

            Assert.False(new FdtDtmCompare(context, parameters).InitCompare("dtm9"));
        }
    }
}
