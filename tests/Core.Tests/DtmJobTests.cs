/*
 * Tests the DTM's FDT jobs that need no device by calling them through the test Frame. Start
 * creates a 10061 instance as dtm1. Each test calls one interface: functions, language, parameter
 * documents, storage, the user interface of a function, invoked functions or channels. Results are
 * read back through the same interfaces, the GetContext private message, or the events the Frame
 * records. The last test builds a Modbus channel handler directly with its own data set and
 * context instead of going through a DTM.
 */
using System.IO;
using FrameStandIn;
using Jigfdt.Fdt100;
using VVO.EddDtmSuite.Runtime;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace Core.Tests
{
    // The FDT jobs of the DTM that run without GUI or device, driven by the frame stand-in the way
    // a frame application calls them (new instance: Environment2, InitNew, Config, SetLanguage).
    public class DtmJobTests
    {
        private const string ProgId = "ZALVAREN.EddDtmSuite.Dtm";
        private readonly Frame frame = new Frame();

        /// <summary>
        /// New 10061 instance in English (1033). userLevel lets a test run as observer.
        /// </summary>
        private IDtm Start(string userLevel = "planningEngineer")
        {
            return frame.StartNew(ProgId, "dtm1", "98", "10061", "10061", userLevel, 1033);
        }

        /// <summary>
        /// Snapshot of the context deserialized from the GetContext private message; the tests read
        /// LanguageId and DtmLicence from it.
        /// </summary>
        private static DtmContext Context(IDtm dtm)
        {
            return DtmContext.DeSerialize(((IDtmCore)dtm).SendPrivateMessage("GetContext", ""));
        }

        /// <summary>
        /// A new instance's tag is Sensor. Replacing that attribute gives a parameter document that
        /// differs only in the tag. If the default tag differed, Replace would change nothing and
        /// the write tests would fail.
        /// </summary>
        private static string Tagged(string parameters, string tag)
        {
            return parameters.Replace("fdt:tag=\"Sensor\"", "fdt:tag=\"" + tag + "\"");
        }

        [Fact]
        public void NewInstanceStartsUnlicensedAndOffersItsFunctions()
        {
            IDtm dtm = Start();

            Assert.Contains("functionId=\"1\"", dtm.GetFunctions(Frame.OperationPhaseXml("engineering")));
            Assert.Equal(0, Context(dtm).DtmLicence);   // no licence key on this machine
        }

        [Fact]
        public void LanguageWithoutTextsFallsBackToEnglish()
        {
            IDtm dtm = Start();

            // German (1031) is accepted, but with no texts for it the context stays at 1033.
            Assert.True(dtm.SetLanguage(1031));
            Assert.Equal("1033", Context(dtm).LanguageId);
        }

        [Fact]
        public void ParametersAreWrittenUnderTheDataSetLockAndReadBack()
        {
            IDtmParameter dtm = (IDtmParameter)Start();

            Assert.True(dtm.SetParameters("", Tagged(dtm.GetParameters(""), "LT-7")));
            Assert.Contains("fdt:tag=\"LT-7\"", dtm.GetParameters(""));
            // The frame saw the data set locked and a save requested for dtm1 around the write.
            Assert.Contains("LockDataSet dtm1", frame.Events);
            Assert.Contains("SaveRequest dtm1", frame.Events);
        }

        [Fact]
        public void ObserverMayNotWriteParameters()
        {
            IDtmParameter dtm = (IDtmParameter)Start("observer");

            Assert.False(dtm.SetParameters("", Tagged(dtm.GetParameters(""), "LT-7")));
            // After the refused write, the instance still holds its old tag.
            Assert.DoesNotContain("LT-7", dtm.GetParameters(""));
        }

        [Fact]
        public void StoredInstanceKeepsItsData()
        {
            IDtmParameter dtm = (IDtmParameter)Start();
            dtm.SetParameters("", Tagged(dtm.GetParameters(""), "LT-7"));

            // Save returns the instance's persisted data, and a second instance, dtm2, is loaded
            // from it.
            IDtm stored = frame.StartStored(ProgId, "dtm2", frame.Save((IDtm)dtm), "planningEngineer", 1033);

            Assert.Contains("fdt:tag=\"LT-7\"", ((IDtmParameter)stored).GetParameters(""));
        }

        [Fact]
        public void UserInterfaceOfAFunctionIsTheOneTheSettingsName()
        {
            IDtmActiveXInformation dtm = (IDtmActiveXInformation)Start();

            Assert.Equal("{8F296844-2A01-45aa-B85F-6CB319B373E5}", dtm.GetActiveXGuid(Frame.FunctionCallXml(1)));
            Assert.Equal("DnControlJaldetoPHr.SmallGenericControl", dtm.GetActiveXProgId(Frame.FunctionCallXml(1)));
        }

        [Fact]
        public void ViewParameterAsXmlWritesTheDataSetsAndUnknownFunctionsAreRefused()
        {
            IDtm dtm = Start();
            // The file goes into the DTM's own folder. The finally block deletes it and the
            // online-data file beside it, so a later run starts without them.
            string file = Path.Combine(Context(dtm).DtmPath, "_variablesIns.xml");
            try
            {
                Assert.True(dtm.InvokeFunctionRequest("inv1", Frame.FunctionCallXml(25)));
                Assert.True(File.Exists(file));
                Assert.Contains("OnInvokedFunctionFinished inv1 True", frame.Events);

                // Function 99 is not offered: the request returns false and no finished event is
                // raised for inv2.
                Assert.False(dtm.InvokeFunctionRequest("inv2", Frame.FunctionCallXml(99)));
                Assert.DoesNotContain(frame.Events, e => e.StartsWith("OnInvokedFunctionFinished inv2"));
            }
            finally
            {
                File.Delete(file);
                File.Delete(Path.Combine(Path.GetDirectoryName(file), "_variablesOnl.xml"));
            }
        }

        [Fact]
        public void ProcessChannelIsOfferedWithItsParameters()
        {
            IFdtChannelCollection channels = ((IDtmChannel)Start()).GetChannels();

            // Exactly one channel, whose parameters carry the PV id.
            Assert.Equal(1, channels.Count);
            foreach (IFdtChannel channel in channels)
                Assert.Contains("fdt:id=\"PV\"", channel.GetChannelParameters("", ""));
        }

        [Fact]
        public void ModbusChannelParametersAreApplied()
        {
            // A data set holding only the two one-element arrays the handler writes, plus a
            // context in the configured state.
            ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables data = new ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables();
            data.Variables.Add(new ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray("ChannelTag", ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataTypes.Ascii, 1));
            data.Variables.Add(new ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray("ProtectedByChannelAssignement", ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataTypes.Ascii, 1));
            DtmContext context = new DtmContext { DtmState = ZALVAREN.EddDtmSuite.Runtime.FdtInterface.FdtTypes.FdtStates.configured };
            ChannelHandlerModbus handler = new ChannelHandlerModbus(null, context, data, null);
            // The handler asks for edit permission through OnStartEdit; it is granted here so the
            // handler may write.
            handler.OnStartEdit += (object sender, ref bool ok, ref string message) => ok = true;
            bool success = false;

            // The document gives channel PV the tag LT-7. success reports whether it was applied,
            // and the tag is then found in element 0 of ChannelTag.
            handler.OnSetChannelParameter(new FdtChannel("PV", "dtm1", 0, null), "",
                "<FDT xmlns=\"x-schema:FDTModbusChannelParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">"
                + "<FDTChannelType/><FDTChannel fdt:tag=\"LT-7\" fdt:id=\"PV\" protectedByChannelAssignment=\"0\"/></FDT>", ref success);

            Assert.True(success);
            Assert.Equal("LT-7", ((ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariableArray)data.GetVariable("ChannelTag")).Variables[0].ValueStr);
        }
    }
}
