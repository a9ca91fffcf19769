using System.Globalization;
using System.Xml;
using DeviceStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Comm.Tests
{
    /// <summary>Communication jobs written for the factory of DtmBo, run against the device stand-in.</summary>
    public class NewJobsTests
    {
        /// <summary>
        /// A fresh bus and device per test; unlike CommTests nothing is preset, so each test stores
        /// only what its job touches.
        /// </summary>
        private readonly DeviceBus bus = new DeviceBus();
        private readonly Device device = new Device { Address = "5" };

        public NewJobsTests()
        {
            bus.Devices.Add(device);
        }

        /// <summary>
        /// Every call builds a new wrapper with its own devData, so each job gets a separate
        /// connection to address "5".
        /// </summary>
        private NetCommWrapper Connect()
        {
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TargetAddress", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "5" });
            NetCommWrapper server = new NetCommWrapper(new DtmContext(), "EN", devData, "", new TextProvider(""));
            Assert.True(server.SetCommunication(bus));
            return server;
        }

        /// <summary>
        /// Steps the job up to 200 times and fails the test if it is still not done; for a cyclic
        /// job one call covers one cycle. The result is then taken from GetSpecificData into a new
        /// CommServiceResult.
        /// </summary>
        private static CommServiceResult Run(CommJob job)
        {
            for (int i = 0; i < 200 && job.JobState != CommJob.JobStates.done; i++)
                job.DoJob();
            Assert.Equal(CommJob.JobStates.done, job.JobState);
            CommServiceResult res = new CommServiceResult();
            job.GetSpecificData(ref res);
            return res;
        }

        private static JobRequestData Request(CommJob.JobTypes type, string specificData)
        {
            return new JobRequestData { JobType = type, SpecificData = specificData };
        }

        /// <summary>
        /// Device values come back as invariant-culture text, so they are parsed with a '.' decimal
        /// point.
        /// </summary>
        private static float Float(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores the G3 records the offset job reads: 156 with the old offset 0.1, 157 with the
        /// given electronics offset, 130 with the measured 4.8 and two more fields, and 137 with
        /// the user offset 0.05. The request starts a correction towards a new offset of 5.
        /// </summary>
        private CommJobOffsetP3 OffsetP3(float electronicOffset)
        {
            device.SetG3(156, "VFLT32", "0.1");
            device.SetG3(157, "VFLT32", electronicOffset.ToString(CultureInfo.InvariantCulture));
            device.SetG3(130, "VFLT32;VU16;VU8", "4.8;45;0");
            device.SetG3(137, "VFLT32", "0.05");
            return new CommJobOffsetP3(Request(CommJob.JobTypes.offsetCorrection, "<OffsetCorrection mode=\"start\" newOffset=\"5\"/>"),
                Connect(), new InstanceVariables(true), new DtmContext(), new TextProvider(""));
        }

        [Fact]
        public void OffsetP3MakesTheMeasuredDistanceTheEnteredOne()
        {
            CommJobOffsetP3 job = OffsetP3(-1f);
            CommServiceResult res = Run(job);

            Assert.True(job.Success);
            // entered 5 - measured 4.8 + old offset 0.1 + user offset 0.05
            Assert.Equal(0.35f, Float(device.GetG3(156)), 4);
            // The user offset in record 137 is reset to 0 once it has gone into the new offset.
            Assert.Equal(0f, Float(device.GetG3(137)));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((string)res.SpecificData);
            // The result XML reports the offsets as they were before the correction.
            Assert.Equal(0.1f, Float(doc.DocumentElement.GetAttribute("oldOffset")), 4);
            Assert.Equal(0.05f, Float(doc.DocumentElement.GetAttribute("userOffset")), 4);
        }

        [Fact]
        public void OffsetP3KeepsTheSumWithTheElectronicsOffsetAtZero()
        {
            // Only the electronics offset differs from the previous test: -0.2 instead of -1.
            CommJobOffsetP3 job = OffsetP3(-0.2f);
            Run(job);

            Assert.True(job.Success);
            // Record 156 ends at 0.2 here, not at the 0.35 that the same inputs give with an
            // electronics offset of -1.
            Assert.Equal(0.2f, Float(device.GetG3(156)), 4);
        }

        [Fact]
        public void DeviceDetailsJoinTheTextPiecesOfEachRow()
        {
            // Row 0 of column A is stored in 16-character pieces at indexes "0,0,k".
            device.SetVvo(true, 116, "0,0,0", "ASCII[16]", "Process connecti");
            device.SetVvo(true, 116, "0,0,1", "ASCII[16]", "on");
            // The empty third piece ends the row, so the "ignored" piece after it never reaches
            // ColA0.
            device.SetVvo(true, 116, "0,0,2", "ASCII[16]", "");
            device.SetVvo(true, 116, "0,0,3", "ASCII[16]", "ignored");
            // Second index number 1 is column B, row 0.
            device.SetVvo(true, 116, "0,1,0", "ASCII[16]", "G1 1/2");
            CommJobDeviceDetails job = new CommJobDeviceDetails(Request(CommJob.JobTypes.deviceDetails, ""), Connect(), new TextProvider(""), "1", new DtmContext());
            CommServiceResult res = Run(job);

            Assert.True(job.Success);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((string)res.SpecificData);
            // The two pieces before the empty one are joined without a separator: 16 + 2
            // characters give "Process connection".
            Assert.Equal("Process connection", doc.DocumentElement.GetAttribute("ColA0"));
            Assert.Equal("G1 1/2", doc.DocumentElement.GetAttribute("ColB0"));
        }

        [Fact]
        public void ErrorListReadsTheEventMemoryPacketByPacket()
        {
            device.SetG3(21, "VU32;VU16;VU16;VU8", "0;0;0;0");
            device.SetG3(22, "VU16;VU8", "0;1");
            // Record 18 holds 1.
            device.SetG3(18, "VU32", "1");
            // count 1, entries follow, event 5 at 1000 s: NAMUR 2, device 1, came, code 258, service 7
            device.SetG3(20, "VU32;BYTEARRAY[18]", "0;010001" + "05000000" + "E8030000" + "020101" + "0201" + "0700");
            device.SetG3(24, "VU16", "0");
            CommJobErrorListProTrac job = new CommJobErrorListProTrac(Request(CommJob.JobTypes.errorList, ""), Connect(),
                new InstanceVariables(true), new Parameters(), new Transactions(), new DtmContext(), new TextProvider(""));
            CommServiceResult res = Run(job);

            Assert.True(job.Success);
            EventHistory evh = new EventHistory();
            // The result is a serialized EventHistory, and Deserialize has to succeed before its
            // items are checked.
            Assert.True(evh.Deserialize((string)res.SpecificData));
            Assert.Equal(1, evh.Count);
            // The single entry must come back as an EventHistoryStatusItem carrying the ID, code
            // and service packed into record 20.
            EventHistoryStatusItem item = Assert.IsType<EventHistoryStatusItem>(evh[0]);
            Assert.Equal(5u, item.EventId);
            Assert.Equal((ushort)258, item.EventZalvarenCode);
            Assert.Equal((ushort)7, item.EventZalvarenService);
        }
        [Fact]
        public void DcMeasurementWritesTheRequestValuesAndReadsThemBack()
        {
            // Parameter 200, index 3, is where the DcLevel transaction below points.
            device.SetVvo(true, 200, "3", "FLOAT", "0");
            Parameters parList = new Parameters();
            Parameter par = new Parameter { Name = "DcLevel" };
            par.PropertyList.Add(new ElementPropertyConst { Name = "TransactionName", ConstValue = "DcLevel" });
            parList.Items.Add(par);
            Transactions transactions = new Transactions();
            // The transaction binds DcLevel to parameter 200, escape 1, constant index 3, as a
            // FLOAT.
            transactions.Items.Add(new VvoTransaction
            {
                Name = "DcLevel", Number = 200, Escape = 1, IndexList = new VvoIndex[] { new VvoIndexConst { IndexValue = 3 } },
                Content = new TransactionContent[] { new TransactionContent { ParameterName = "DcLevel", DataType = VvoTransaction.VVODataTypes.FLOAT } }
            });
            InstanceVariables onlineData = new InstanceVariables(true);
            onlineData.Variables.Add(new InstanceVariable("DcLevel", InstanceVariables.InstanceDataTypes.Real));
            // The request asks for DcLevel 2.5, with DcI2 0.
            CommJobDcMeasPlics job = new CommJobDcMeasPlics(Request(CommJob.JobTypes.dcMeasurement, "<DcMeasurement DcLevel=\"2.5\" DcI2=\"0\"/>"),
                Connect(), onlineData, parList, transactions, new DtmContext { FunctionNameSpace = "plics" }, new TextProvider(""));
            Run(job);

            Assert.True(job.Success);
            // The value is written to the device as 2.5.
            Assert.Equal(2.5f, Float(device.GetVvo(true, 200, "3")));
            // The value is read back into the job's own variables, compared to four places.
            Assert.Equal(2.5, job.GetVariables().GetVariable("DcLevel").ValueDbl, 4);
        }
        [Fact]
        public void EchoP3CreatesTheFalseSignalSuppressionUpToTheDistance()
        {
            // Record 131 holds the device's units; its first field 44 is the length unit named in
            // the comment below.
            device.SetG3(131, "VU16;VU16", "44;32");
            // Record 1019 starts with command 0 and distance 0; record 1018 has its middle field
            // at 1.
            device.SetG3(1019, "VU8;VFLT32", "0;0");
            device.SetG3(1018, "VU8;VU8;VU8", "0;1;0");
            // Create action 1 with a distance of 3.048, given with unit code 45.
            RequestEchoCurvesP3 request = new RequestEchoCurvesP3 { FalseSignal = true, FalseSignalAction = 1, FalseSignalFunctionDistance = 3.048, UnitCode = 45 };
            CommJobEchoP3 job = new CommJobEchoP3(Request(CommJob.JobTypes.falseSignal, request.SerializeXml()), Connect(),
                new InstanceVariables(true), new DtmContext(), new Parameters(), new Transactions(), new TextProvider(""));
            Run(job);

            Assert.True(job.Success);
            // command 1, 3.048 m in the device's length unit (44 = ft)
            Assert.Equal("1", device.GetG3(1019).Split(';')[0]);
            // 3.048 m / 0.3048 m per ft = 10 ft, checked to three places.
            Assert.Equal(10f, Float(device.GetG3(1019).Split(';')[1]), 3);
        }
        [Fact]
        public void EqualCheckReadsTheDeviceAndComparesItWithTheData()
        {
            // The device holds "Tank 2" and the data holds "Tank 1", so the check must find a
            // difference.
            device.SetVvo(true, 300, "1", "ASCII[8]", "Tank 2");
            Parameters parList = new Parameters();
            Parameter par = new Parameter { Name = "DeviceTag" };
            par.PropertyList.Add(new ElementPropertyConst { Name = "TransactionName", ConstValue = "DeviceTag" });
            parList.Items.Add(par);
            Transactions transactions = new Transactions();
            transactions.Items.Add(new VvoTransaction
            {
                Name = "DeviceTag", Number = 300, Escape = 1, IndexList = new VvoIndex[] { new VvoIndexConst { IndexValue = 1 } },
                Content = new TransactionContent[] { new TransactionContent { ParameterName = "DeviceTag", DataType = VvoTransaction.VVODataTypes.ASCII } }
            });
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("DeviceTag", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "Tank 1" });
            CommJobEqualCheck job = new CommJobEqualCheck(Request(CommJob.JobTypes.equalCheck, ""), Connect(), devData, parList, transactions,
                new DtmContext { FunctionNameSpace = "Modbus" }, new TextProvider(""));
            CommServiceResult res = Run(job);

            Assert.True(job.Success);
            Assert.Equal("Tank 2", job.GetVariables().GetVariable("DeviceTag").ValueStr);
            // The check reads into the job's own variables and leaves devData as it was.
            Assert.Equal("Tank 1", devData.GetVariable("DeviceTag").ValueStr);
            // EqualData is "0" here, where device and data differ.
            Assert.Equal("0", ((CsrEqualCheck)res.SpecificData).EqualData);
        }
        [Fact]
        public void DynamicDataCollectRunsFromStartToStop()
        {
            // Parameter 180 "7,32" is the start flag and "4,32" the stop flag that the test
            // watches; 176 "11,16,240" holds the counts 1234.5 returned at the end.
            device.SetVvo(true, 180, "7,32", "UBYTE", "0");
            device.SetVvo(true, 180, "4,32", "UBYTE", "0");
            device.SetVvo(true, 179, "20,0", "UWORD", "0");
            device.SetVvo(true, 178, "34,16", "UWORD", "0");
            device.SetVvo(true, 176, "11,16,240", "FLOAT", "1234.5");
            CommJobDataCollect job = new CommJobDataCollect(Request(CommJob.JobTypes.dataCollect, "<DataCollect PageName=\"CalibrationGetCountsDynamic\"/>"),
                Connect(), new InstanceVariables(true), new Parameters(), new Transactions(), new TextProvider(""), "", new DtmContext());
            // Five steps without a start request must leave the start flag at 0.
            for (int i = 0; i < 5; i++)
                job.DoJob();
            Assert.Equal("0", device.GetVvo(true, 180, "7,32"));

            // Attribute names keep the spelling the job reads, "StartMeasurenment" and
            // "StopMeasurenment".
            job.SetJobParameter("<DataCollect StartMeasurenment=\"1\"/>");
            for (int i = 0; i < 10; i++)
                job.DoJob();
            Assert.Equal("1", device.GetVvo(true, 180, "7,32"));
            // After the start the job keeps running until a stop request arrives.
            Assert.NotEqual(CommJob.JobStates.done, job.JobState);

            job.SetJobParameter("<DataCollect StopMeasurenment=\"1\"/>");
            CommServiceResult res = Run(job);

            Assert.True(job.Success);
            Assert.Equal("1", device.GetVvo(true, 180, "4,32"));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((string)res.SpecificData);
            // CollectedCounts comes from parameter 176, and PageName is echoed from the first
            // request.
            Assert.Equal(1234.5f, Float(doc.DocumentElement.GetAttribute("CollectedCounts")));
            Assert.Equal("CalibrationGetCountsDynamic", doc.DocumentElement.GetAttribute("PageName"));
        }
        [Fact]
        public void DynamicValuesMetSendANewRequestAfterACycleThatFailed()
        {
            InstanceVariables devData = new InstanceVariables(true);
            // All block counts are 0, so no per-block values are read.
            foreach (string name in new[] { "MaxEbCount", "MaxMstCount", "MaxAbCount", "MaxPbCount", "MaxTbCount" })
                devData.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int) { ValueInt = 0 });
            device.SetVvo(true, 72, "1,0,0,0,0", "FLOAT", "0");
            CommJobDynValuesMetV1 job = new CommJobDynValuesMetV1(Request(CommJob.JobTypes.dynamicValues, ""), Connect(), devData,
                new Parameters(), new Transactions(), new DtmContext { FunctionNameSpace = "met" }, new TextProvider(""));
            // Cyclic mode: each Run covers one cycle, and Suspend(0) has to return true before the
            // next one starts.
            job.JobMode = CommJob.JobModes.cyclic;
            Run(job);
            Assert.True(job.Success);

            // the device is gone for one cycle
            bus.Devices.Clear();
            // Abort follows the removal, so the next cycle runs against an empty bus.
            bus.Abort("");
            Assert.True(job.Suspend(0));
            Run(job);
            // The cycle without the device ends with Success false.
            Assert.False(job.Success);

            bus.Devices.Add(device);
            Assert.True(job.Suspend(0));
            CommServiceResult res = Run(job);
            Assert.True(job.Success);
            // With the device back, the next cycle succeeds with status "0"; the failed cycle left
            // nothing that blocks later ones.
            Assert.Equal("0", ((CsrDynValues)res.SpecificData).Status);
        }
        [Fact]
        public void EventTestMetWaitsUntilTheDeviceClearsTheActionItem()
        {
            // The action item for test 12, block 3, selection 1 starts at 0.
            device.SetVvo(true, (int)ParListAddresses.ActionItem, "12,3,1", "UBYTE", "0");
            CommJobEventTestMet job = new CommJobEventTestMet(Request(CommJob.JobTypes.eventTestMet, "<EventTest id=\"12\" blockNr=\"3\" blockSel=\"1\"/>"),
                Connect(), new DtmContext(), new InstanceVariables(true), new Parameters(), new Transactions(), new TextProvider(""));
            // Ten steps set the item to 1, and the job stays busy while the item remains 1.
            for (int i = 0; i < 10; i++)
                job.DoJob();
            Assert.Equal("1", device.GetVvo(true, (int)ParListAddresses.ActionItem, "12,3,1"));
            Assert.NotEqual(CommJob.JobStates.done, job.JobState);

            // the device has run the test
            device.SetVvo(true, (int)ParListAddresses.ActionItem, "12,3,1", "UBYTE", "0");
            // With the item back at 0, the job finishes successfully.
            Run(job);
            Assert.True(job.Success);
        }

        [Fact]
        public void PlicsSimulationWritesTheValueOfEachEnabledEntry()
        {
            CommJobDynValuesPlics job = PlicsJob("<Simulation><Simu id=\"0\" name=\"Distance\" enabled=\"1\" value=\"2\"/><Simu id=\"1\" name=\"Percent\" enabled=\"1\" value=\"40\"/></Simulation>");
            // The Percent target is stored only here; PlicsJob stores just the Distance one.
            device.SetVvo(true, 27, "1,57,1,2", "FLOAT", "0");
            Run(job);           // the first cycle reads the simulation flags
            // Suspend(0) starts the next cycle; its return value is not checked here.
            job.Suspend(0);
            Run(job);           // the next one writes the simulation

            // Both enabled entries land at parameter 27 under their own indexes.
            Assert.Equal("2", device.GetVvo(true, 27, "0,45,1,2"));
            Assert.Equal("40", device.GetVvo(true, 27, "1,57,1,2"));
        }

        /// <summary>A cyclic P2 dynamic values job of a pulse radar (HART), with the simulation request given.</summary>
        private CommJobDynValuesPlics PlicsJob(string simulation)
        {
            // Simulation flags and the Distance target, all 0.
            foreach (string index in new[] { "0,1,2", "1,1,2", "2,1,2", "0,2,3" })
                device.SetVvo(true, 75, index, "UBYTE", "0");
            device.SetVvo(true, 27, "0,45,1,2", "FLOAT", "0");
            // The parameter and transaction lists are read from Parameter_10061.xml and
            // Transaction_10061.xml in the installation's xml folder, so these tests need that
            // folder to exist.
            string xml = System.IO.Path.Combine(new VendorSpecifics.Installation("").InstallPath, "xml");
            Parameters parList = (Parameters)ZALVAREN.EddDtmSuite.GenericSerialization.ReadObjectFromXml(System.IO.Path.Combine(xml, "Parameter_10061.xml"), typeof(Parameters));
            Transactions transactions = (Transactions)ZALVAREN.EddDtmSuite.GenericSerialization.ReadObjectFromXml(System.IO.Path.Combine(xml, "Transaction_10061.xml"), typeof(Transactions));
            InstanceVariables devData = new InstanceVariables(true);
            // Values the job reads from devData: power supply 3, sub device type 10061, unit 45,
            // HART address 0.
            foreach (string[] v in new[] { new[] { "PowerSupply", "3" }, new[] { "SubDeviceType", "10061" }, new[] { "DeviceUnit", "45" }, new[] { "HartAddress", "0" } })
                devData.Variables.Add(new InstanceVariable(v[0], InstanceVariables.InstanceDataTypes.Int) { ValueStr = v[1] });
            CommJobDynValuesPlics job = new CommJobDynValuesPlics(JobRequestData.CreateJobRequestDataDynValues(), Connect(), devData, parList, transactions,
                new DtmContext { DeviceTypeId = "10061", FunctionNameSpace = "plics" }, new TextProvider(""));
            job.JobMode = CommJob.JobModes.cyclic;
            // The simulation request is queued before any cycle runs.
            job.SetJobParameter(simulation);
            return job;
        }

        [Fact]
        public void PlicsSimulationWriteThatFailedIsSentAgainOnTheNextCycle()
        {
            CommJobDynValuesPlics job = PlicsJob("<Simulation><Simu id=\"0\" name=\"Distance\" enabled=\"1\" value=\"2\"/></Simulation>");
            Run(job);           // the first cycle reads the simulation flags
            // The first cycle has read the flags; the device now disappears for the second cycle.
            bus.Devices.Clear();
            bus.Abort("");
            job.Suspend(0);
            Run(job);           // the flag write fails
            Assert.False(job.Success);

            bus.Devices.Add(device);
            job.Suspend(0);
            Run(job);
            Assert.True(job.Success);
            // The next cycle with the device back sends the flag write again, setting the Distance
            // flag to 1.
            Assert.Equal("1", device.GetVvo(true, 75, "0,1,2"));
        }

        [Fact]
        public void PlicsCycleAfterAFailedFlagReadStartsAgainWithThePendingSimulation()
        {
            CommJobDynValuesPlics job = PlicsJob("<Simulation><Simu id=\"0\" name=\"Distance\" enabled=\"1\" value=\"2\"/></Simulation>");
            // The device is gone before the first cycle, so the flag read fails.
            bus.Devices.Clear();
            bus.Abort("");
            Run(job);           // the first cycle's flag read fails
            Assert.False(job.Success);

            bus.Devices.Add(device);
            job.Suspend(0);
            Run(job);
            // The pending Distance simulation is still applied once the device returns.
            Assert.Equal("1", device.GetVvo(true, 75, "0,1,2"));
        }

        [Fact]
        public void PlicsCycleAfterAFailedValueWriteStartsAgainWithTheNewSimulation()
        {
            CommJobDynValuesPlics job = PlicsJob("<Simulation><Simu id=\"0\" name=\"Distance\" enabled=\"1\" value=\"2\"/></Simulation>");
            Run(job);           // the first cycle reads the simulation flags
            job.Suspend(0);
            // Steps until the Distance flag leaves "0", at most 200 times, so the device
            // disappears after the flag write but before the value write.
            for (int i = 0; i < 200 && device.GetVvo(true, 75, "0,1,2") == "0"; i++)
                job.DoJob();    // up to the flag write
            bus.Devices.Clear();
            bus.Abort("");
            Run(job);           // the value write fails
            Assert.False(job.Success);

            bus.Devices.Add(device);
            // A new request replaces the old one before the next cycle; the Percent flag at
            // "1,1,2" must then be set.
            job.SetJobParameter("<Simulation><Simu id=\"1\" name=\"Percent\" enabled=\"1\" value=\"40\"/></Simulation>");
            job.Suspend(0);
            Run(job);
            Assert.Equal("1", device.GetVvo(true, 75, "1,1,2"));
        }

        // Runs three cycles of a dynamic values job and checks its one HartDeviceState variable.
        private static void AssertThreeCyclesKeepOneHartDeviceState(CommJob job, string deviceStatus)
        {
            // Three cycles in all: one Run, then two Suspend(0) and Run pairs.
            Run(job);
            for (int i = 0; i < 2; i++)
            {
                job.Suspend(0);
                Run(job);
            }

            Assert.True(job.Success);
            // Reads the private field dynVars by reflection, so renaming that field breaks this
            // helper.
            InstanceVariables dynVars = (InstanceVariables)job.GetType().GetField("dynVars", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(job);
            int count = 0;
            // Counts matching IDs, so a duplicate added on a later cycle fails the check.
            foreach (InstanceVariable v in dynVars.Variables)
                if (v.ID == "HartDeviceState")
                    count++;
            Assert.Equal(1, count);
            // The value must equal the HartDeviceStatus given to the device, as text.
            Assert.Equal(deviceStatus, dynVars.GetVariable("HartDeviceState").ValueStr);
        }

        [Fact]
        public void PlicsCyclesOnAHartBusKeepOneHartDeviceState()
        {
            bus.Protocol = "HART";
            // On this HART bus the device reports status 16.
            device.HartDeviceStatus = 16;
            // An empty simulation request, so only the dynamic values run.
            CommJobDynValuesPlics job = PlicsJob("<Simulation/>");
            AssertThreeCyclesKeepOneHartDeviceState(job, "16");
        }

        [Fact]
        public void PlicsSimulationOfAPaSensorWithoutTemperatureLeavesTheSecondOutputAlone()
        {
            foreach (string index in new[] { "0,1,2", "1,1,2", "2,1,2", "0,2,3" })
                device.SetVvo(true, 75, index, "UBYTE", "0");
            // Parameter 113 holds two outputs as UBYTE;FLOAT;UBYTE, both zero.
            device.SetVvo(true, 113, "1", "UBYTE;FLOAT;UBYTE", "0;0;0");
            device.SetVvo(true, 113, "2", "UBYTE;FLOAT;UBYTE", "0;0;0");
            Parameters parList = new Parameters();
            foreach (string name in new[] { "SensorValue", "Percent", "LinPercent", "Current", "PaFbChannelVal", "PaOut2" })
            {
                // Each name is marked Dynamic, so it belongs to the cyclic values.
                Parameter par = new Parameter { Name = name, DtmDataType = InstanceVariables.InstanceDataTypes.Real };
                par.PropertyList.Add(new ElementPropertyConst { Name = "Dynamic", ConstValue = "true", ReturnType = ZALVAREN.EddDtmSuite.Editor.KnownProperty.AttributeReturnTypes.tBool });
                parList.Items.Add(par);
            }
            InstanceVariables devData = new InstanceVariables(true);
            // Power supply 7 and sub device type 22061 instead of the 3 and 10061 of PlicsJob; no
            // XML lists are loaded.
            foreach (string[] v in new[] { new[] { "PowerSupply", "7" }, new[] { "SubDeviceType", "22061" }, new[] { "DeviceUnit", "45" }, new[] { "HartAddress", "0" } })
                devData.Variables.Add(new InstanceVariable(v[0], InstanceVariables.InstanceDataTypes.Int) { ValueStr = v[1] });
            CommJobDynValuesPlics job = new CommJobDynValuesPlics(JobRequestData.CreateJobRequestDataDynValues(), Connect(), devData, parList, new Transactions(),
                new DtmContext { DeviceTypeId = "22061", FunctionNameSpace = "plics" }, new TextProvider(""));
            job.JobMode = CommJob.JobModes.cyclic;
            // Only entry 2, PaFbChannelVal, is simulated, with value 5.
            job.SetJobParameter("<Simulation><Simu id=\"2\" name=\"PaFbChannelVal\" enabled=\"1\" value=\"5\"/></Simulation>");
            Run(job);           // the first cycle reads the simulation flags
            job.Suspend(0);
            Run(job);           // the next one writes the simulation

            // Output 1 takes the value 5 between its two byte fields, with the last set to 1;
            // output 2 keeps its zeros.
            Assert.Equal("72;5;1", device.GetVvo(true, 113, "1"));
            Assert.Equal("0;0;0", device.GetVvo(true, 113, "2"));
        }

        [Fact]
        public void DynamicValuesPradEndWithAnErrorWhenTheStatisticsReadFails()
        {
            device.SetVvo(true, 8, "7,1,0", "UBYTE", "0");
            device.SetVvo(true, 72, "1,0", "UBYTE", "0");
            device.SetVvo(true, 151, "11,0", "UBYTE", "80");
            device.SetVvo(true, 183, "0,1,15", "BYTEARRAY[5]", "0000000000");
            device.SetVvo(true, 79, "0,15,0,0,0,1,2", "UBYTE", "0");     // no statistics of input 1 (48 8,0,1,1)
            InstanceVariables devData = new InstanceVariables(true);
            // Sub device type 170610, firmware 1000000 and one MST block.
            foreach (string[] v in new[] { new[] { "SubDeviceType", "170610" }, new[] { "FirmwareVersion", "1000000" }, new[] { "MaxMstCount", "1" } })
                devData.Variables.Add(new InstanceVariable(v[0], InstanceVariables.InstanceDataTypes.Int) { ValueStr = v[1] });
            Block eb = new Block(1);
            eb.Variables.Add(new InstanceVariable("EbType", InstanceVariables.InstanceDataTypes.Int));
            devData.Groups.GetItemByType("EB").Blocks.Add(eb);
            CommJobDynValuesPradJob job = new CommJobDynValuesPradJob(Request(CommJob.JobTypes.dynamicValues, ""), Connect(), devData, new Parameters(), new Transactions(),
                new DtmContext { DeviceTypeId = "170610", FunctionNameSpace = "PlicsRadioRTFunctions" }, new TextProvider(""));
            // Asks for the additional diagnosis info, whose statistics read is the one that fails.
            job.SetJobParameter("<AdditionalDiagnosisInfo enabled=\"1\"/>");
            CommServiceResult res = Run(job);

            Assert.Equal("0", ((CsrDynValues)res.SpecificData).Status);     // the values themselves were read
            Assert.False(job.Success);
        }

        [Fact]
        public void ProTracSimulationWritesTheValueOfEachEnabledEntry()
        {
            // Targets for CountRate at "0,240,1,2" and AnalogIn at "0,39,2,1".
            device.SetVvo(true, 27, "0,240,1,2", "FLOAT", "0");
            device.SetVvo(true, 27, "0,39,2,1", "FLOAT", "0");
            Parameters parList = new Parameters();
            foreach (string name in new[] { "CountRate", "ProcessValue", "AnalogIn", "DigitalIn", "DigitalInBool", "RelayOut", "Current" })
            {
                Parameter par = new Parameter { Name = name, DtmDataType = InstanceVariables.InstanceDataTypes.Real };
                par.PropertyList.Add(new ElementPropertyConst { Name = "Dynamic", ConstValue = "true", ReturnType = ZALVAREN.EddDtmSuite.Editor.KnownProperty.AttributeReturnTypes.tBool });
                parList.Items.Add(par);
            }
            InstanceVariables devData = new InstanceVariables(true);
            foreach (string[] v in new[] { new[] { "PowerSupply", "3" }, new[] { "SubDeviceType", "70061" }, new[] { "DeviceUnit", "45" } })
                devData.Variables.Add(new InstanceVariable(v[0], InstanceVariables.InstanceDataTypes.Int) { ValueStr = v[1] });
            CommJobDynValuesProTrac job = new CommJobDynValuesProTrac(JobRequestData.CreateJobRequestDataDynValues(), Connect(), devData, parList, new Transactions(),
                new DtmContext { DeviceTypeId = "70061", FunctionNameSpace = "protrac" }, new TextProvider(""));
            job.JobMode = CommJob.JobModes.cyclic;
            // ProTrac entries are matched by name; no id attribute is given.
            job.SetJobParameter("<Simulation><Simu name=\"CountRate\" enabled=\"1\" value=\"100\"/><Simu name=\"AnalogIn\" enabled=\"1\" value=\"12\"/></Simulation>");
            Run(job);           // the first cycle reads the simulation flags
            job.Suspend(0);
            Run(job);           // the next one writes the simulation

            Assert.Equal("100", device.GetVvo(true, 27, "0,240,1,2"));
            Assert.Equal("12", device.GetVvo(true, 27, "0,39,2,1"));
        }

        [Fact]
        public void ProTracCyclesOnAHartBusKeepOneHartDeviceState()
        {
            bus.Protocol = "HART";
            device.HartDeviceStatus = 16;
            foreach (string index in new[] { "0,0", "0,1", "0,2", "0,3", "0,4", "0,5" })
                device.SetVvo(true, 68, index, "UWORD", "1");     // the device clock
            device.SetVvo(true, 34, "3", "UBYTE", "0");
            Parameters parList = new Parameters();
            foreach (string name in new[] { "CountRate", "ProcessValue", "AnalogIn", "DigitalIn", "DigitalInBool", "RelayOut", "Current" })
            {
                Parameter par = new Parameter { Name = name, DtmDataType = InstanceVariables.InstanceDataTypes.Real };
                par.PropertyList.Add(new ElementPropertyConst { Name = "Dynamic", ConstValue = "true", ReturnType = ZALVAREN.EddDtmSuite.Editor.KnownProperty.AttributeReturnTypes.tBool });
                parList.Items.Add(par);
            }
            InstanceVariables devData = new InstanceVariables(true);
            // TimeFormat 0 is added here beside the values used by the simulation test.
            foreach (string[] v in new[] { new[] { "PowerSupply", "3" }, new[] { "SubDeviceType", "70061" }, new[] { "DeviceUnit", "45" }, new[] { "TimeFormat", "0" } })
                devData.Variables.Add(new InstanceVariable(v[0], InstanceVariables.InstanceDataTypes.Int) { ValueStr = v[1] });
            CommJobDynValuesProTrac job = new CommJobDynValuesProTrac(JobRequestData.CreateJobRequestDataDynValues(), Connect(), devData, parList, new Transactions(),
                new DtmContext { DeviceTypeId = "70061", FunctionNameSpace = "protrac" }, new TextProvider(""));
            job.JobMode = CommJob.JobModes.cyclic;
            AssertThreeCyclesKeepOneHartDeviceState(job, "16");
        }

        [Fact]
        public void StandardizationEndsWithAnErrorWhenTheModeWriteFails()
        {
            device.SetVvo(true, 177, "210,0,0", "FLOAT", "0");   // no standardization mode (180 61,32): its write fails
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("DataCollectTime", InstanceVariables.InstanceDataTypes.Int));
            devData.Variables.Add(new InstanceVariable("ApplicationTypeSel", InstanceVariables.InstanceDataTypes.Int));
            devData.Variables.Add(new InstanceVariable("LevelAdjustUnit", InstanceVariables.InstanceDataTypes.Int));
            // Asks to set a total zero value of 2.5 with pulse rate 1234.
            CommJobStandardization job = new CommJobStandardization(Request(CommJob.JobTypes.standardization, "<TotalZero Value=\"2.5\" PulseRate=\"1234\"/>"),
                Connect(), devData, new TextProvider(""), "", new DtmContext { FunctionNameSpace = "protrac" });
            Run(job);

            Assert.False(job.Success);
            // The 2.5 still reaches parameter 177, although the job fails at the mode write.
            Assert.Equal(2.5f, Float(device.GetVvo(true, 177, "210,0,0")));
        }
        [Fact]
        public void SilDocumentP3IsBuiltWhenTheDeviceListsNoSilParameters()
        {
            // Record 1078 of the SIL list request starts at zero.
            device.SetG3(1078, "VU8;VU8", "0;0");
            device.SetG3(1079, "VU8", "1");   // request ready
            device.SetG3(1077, "VU16", "0");  // no entries, SIL and non-SIL
            InstanceVariables devData = new InstanceVariables(true);
            foreach (string name in new[] { "DeviceName", "DeviceTag", "Serialnumber", "SafeParameterization" })
                devData.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii));
            // DeviceTag becomes the Tag attribute of the document.
            devData.GetVariable("DeviceTag").ValueStr = "LT-300";
            // Loads the text storage for locale 1033, US English, and requires it to load.
            TextProvider english = new TextProvider("language");
            Assert.True(english.LoadTextStorage(1033));
            // This test passes a VendorInfo; the NotAvailable test does not.
            CommJobSilDocP3 job = new CommJobSilDocP3(Request(CommJob.JobTypes.silDocument, ""), Connect(),
                new DtmContext { FunctionNameSpace = "P3", DeviceTypeId = "10162", DtmVendor = new VendorInfo() }, devData, new Parameters(), new Transactions(), english);
            CommServiceResult res = Run(job);

            Assert.True(job.Success);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((string)res.SpecificData);
            Assert.Equal("LT-300", doc.DocumentElement.GetAttribute("Tag"));
            // With no entries the safe parameter count is "0", and a NonSilParams node still
            // exists under Verification.
            Assert.Equal("0", doc.DocumentElement.GetAttribute("TextCountSafeParams"));
            Assert.NotNull(doc.SelectSingleNode("Verification/NonSilParams"));
        }
        [Fact]
        public void SilDocumentP3ReportsAnErrorWhenTheDeviceHasNoListAvailable()
        {
            device.SetG3(1078, "VU8;VU8", "0;0");
            device.SetG3(1079, "VU8", "2");   // request state NotAvailable
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("SafeParameterization", InstanceVariables.InstanceDataTypes.Ascii));
            TextProvider english = new TextProvider("language");
            Assert.True(english.LoadTextStorage(1033));
            CommJobSilDocP3 job = new CommJobSilDocP3(Request(CommJob.JobTypes.silDocument, ""), Connect(),
                new DtmContext { FunctionNameSpace = "P3", DeviceTypeId = "10162" }, devData, new Parameters(), new Transactions(), english);
            CommServiceResult res = Run(job);

            Assert.False(job.Success);
            // The job reports Error in the result's Success field and fills ErrInfo.
            Assert.Equal((int)CommServiceResult.Results.Error, res.Success);
            Assert.NotNull(res.ErrInfo);
        }
        [Fact]
        public void UploadFmcwP3ReportsTheErrorOfACanceledUpload()
        {
            CommJobUploadFmcwP3 job = new CommJobUploadFmcwP3(Request(CommJob.JobTypes.uploadGui, ""), Connect(), new InstanceVariables(true),
                new Parameters(), new Transactions(), new DtmContext { FunctionNameSpace = "P3FMCW", DeviceTypeId = "10169" }, new TextProvider(""));
            // PrepareToRelease before the first step cancels the upload; the job must still reach
            // done.
            job.PrepareToRelease();
            CommServiceResult res = Run(job);

            Assert.False(job.Success);
            Assert.Null(res.SpecificData);
            // No data comes back, and the error message reads exactly "Canceled".
            Assert.Equal("Canceled", res.ErrInfo.Message);
        }
        [Fact]
        public void PageUploadP3ReportsTheErrorOfACanceledUpload()
        {
            // The request's specific data "DeviceTag" names what the page upload asks for.
            CommJobUploadP3swl job = new CommJobUploadP3swl(Request(CommJob.JobTypes.uploadGuiNonSync, "DeviceTag"), Connect(), new InstanceVariables(true),
                new Parameters(), new Transactions(), new DtmContext { FunctionNameSpace = "P3", DeviceTypeId = "10162" }, new TextProvider(""));
            job.PrepareToRelease();
            CommServiceResult res = Run(job);

            Assert.False(job.Success);
            Assert.Null(res.SpecificData);
            Assert.Equal("Canceled", res.ErrInfo.Message);
        }
        [Fact]
        public void UnlockingMetUnderVerificationSwitchesSimulationOffAlsoOnANonSilDevice()
        {
            device.SetVvo(true, 75, "0,1,2", "UBYTE", "1");        // measured value 1 simulated
            device.SetVvo(true, 4308, "0", "ULONG", "0");
            device.SetVvo(true, 4307, "0", "UBYTE", "1");          // measuring after the PIN
            InstanceVariables devData = new InstanceVariables(true);
            foreach (string name in new[] { "MaxEbCount", "MaxMstCount", "MaxAbCount", "MaxPbCount", "MaxTbCount", "ApprovalSil" })
                devData.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int));
            devData.GetVariable("MaxMstCount").ValueInt = 1;
            DtmContext context = new DtmContext { FunctionNameSpace = "MetScanPr", DeviceTypeId = "160662" };
            // Under verification, with SilDevice 0; ApprovalSil exists in devData but is left
            // unset.
            context.OnlineInfo.LockState = DtmContext.DeviceLockStates.UnderVerification;
            context.OnlineInfo.SilDevice = 0;
            // Action 4 with PIN 1234.
            CommJobLockingMET job = new CommJobLockingMET(Request(CommJob.JobTypes.lockingMET, "<Locking action=\"4\" pin=\"1234\"/>"),
                Connect(), context, devData, new Parameters(), new Transactions(), new TextProvider(""));
            Run(job);

            // The simulation flag is cleared and the PIN written to parameter 4308, although the
            // device is not a SIL device.
            Assert.Equal("0", device.GetVvo(true, 75, "0,1,2"));
            Assert.Equal("1234", device.GetVvo(true, 4308, "0"));
        }
        [Fact]
        public void LockingDis82EndsWithAnErrorWhenTheDeviceIsNeitherLockedNorUnlocked()
        {
            // Parameter 137, index "0,0", reads 0.
            device.SetVvo(true, 137, "0,0", "UBYTE", "0");
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("Pin", InstanceVariables.InstanceDataTypes.Int));
            DtmContext context = new DtmContext { FunctionNameSpace = "Dis", DeviceTypeId = "160820" };
            // The lock state is Undefined, so the job finds the device neither locked nor
            // unlocked.
            context.OnlineInfo.LockState = DtmContext.DeviceLockStates.Undefined;
            CommJobLockingDis82 job = new CommJobLockingDis82(Request(CommJob.JobTypes.lockingDis82, "<Locking action=\"3\" pin=\"1234\"/>"),
                Connect(), context, devData, new Parameters(), new Transactions(), new TextProvider(""));
            Run(job);

            Assert.False(job.Success);
        }
    }
}
