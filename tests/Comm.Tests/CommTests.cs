/*
 * Runs the communication layer against an in-memory device bus. Each test gets a fresh DeviceBus
 * holding one Device at address "5" and connects a NetCommWrapper to it through Connect. Single
 * requests (CommPacket, HartCommunication, ModbusCommunication) are started with SendAsync and
 * finished with PollAsync. Special communication jobs are instead stepped with DoJob until their
 * state is done. The assertions then read packet or job results and the values stored in the
 * device. The cases cover VVO, HART and Modbus access, statuses for a missing device or parameter,
 * and jobs that must end with Success false when the device refuses a read or write.
 */
using System.Collections.Generic;
using DeviceStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Comm.Tests
{
    /// <summary>
    /// xUnit creates a new instance of the class for every test, so each test starts with its own
    /// bus, device and event list, and nothing carries over between tests.
    /// </summary>
    public class CommTests
    {
        private readonly DeviceBus bus = new DeviceBus();
        /// <summary>
        /// Only this address answers, and Connect("9") in the no-response test depends on no device
        /// sitting at that address.
        /// </summary>
        private readonly Device device = new Device { Address = "5" };
        /// <summary>
        /// Collects the topics raised by OnCommEvent; the tests expect one "online" after the first
        /// answered request and none when the device never answers.
        /// </summary>
        private readonly List<string> commEvents = new List<string>();

        public CommTests()
        {
            // Every test sees parameter 93, index "0", as a UBYTE holding 20; the false here
            // matches the false the tests pass to AddParameter for 93.
            device.SetVvo(false, 93, "0", "UBYTE", "20");
            bus.Devices.Add(device);
        }

        // As DtmBo.Config and SetCommunication set it up.
        private NetCommWrapper Connect(string targetAddress)
        {
            // The wrapper takes its target from the TargetAddress instance variable, so the text
            // passed in selects which Device on the bus answers.
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TargetAddress", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = targetAddress });
            NetCommWrapper server = new NetCommWrapper(new DtmContext(), "EN", devData, "", new TextProvider(""));
            server.OnCommEvent += (sender, topic) => commEvents.Add(topic);
            // SetCommunication with the bus has to succeed before any packet or job is created on
            // this wrapper.
            Assert.True(server.SetCommunication(bus));
            return server;
        }

        /// <summary>
        /// Sends once, then polls up to 100 times with 10 ms pauses, roughly one second; it never
        /// fails on timeout, so callers check GetCommStatus afterwards.
        /// </summary>
        private static void Run(CommPacket comm)
        {
            comm.SendAsync();
            for (int i = 0; i < 100 && !comm.PollAsync(); i++)
                System.Threading.Thread.Sleep(10);
        }

        [Fact]
        public void VvoParameterIsReadAndWritten()
        {
            NetCommWrapper server = Connect("5");

            CommPacket read = server.NewCommPacket(NetCommWrapper.Command.upload);
            // The index text "0" is turned into index bytes, addressing the same slot of parameter
            // 93 that the constructor filled.
            read.AddParameter(0, 93, false, CommJob.IndexBytes("0"));
            Run(read);
            Assert.Equal(0, read.GetCommStatus());
            // Status 0 means success, and 20 is the value stored in the constructor.
            Assert.Equal(20, read.GetDataInt(0));
            // Exactly one "online" event after the first answered request.
            Assert.Equal(new List<string> { "online" }, commEvents);

            CommPacket write = server.NewCommPacket(NetCommWrapper.Command.download);
            write.AddParameter(0, 93, false, CommJob.IndexBytes("0"));
            // Data is handed over as text and must arrive in the device as "33".
            write.SetData(0, "33");
            Run(write);
            Assert.Equal(0, write.GetCommStatus());
            Assert.Equal("33", device.GetVvo(false, 93, "0"));
        }

        [Fact]
        public void HartCommandDataIsDecoded()
        {
            bus.Protocol = "HART";
            // Command 1 answers with five bytes: a unit byte, then four bytes that the FLOAT
            // element below is expected to read as 10.0f.
            device.SetHart(1, new byte[] { 0x2D, 0x41, 0x20, 0x00, 0x00 });
            NetCommWrapper server = Connect("5");
            // Setting bus.Protocol to "HART" before connecting is what makes ConnectedViaHart
            // return true.
            Assert.True(server.ConnectedViaHart());

            HartCommunication hart = server.NewHartCommunication(1);
            hart.SendAsync();
            // The assertion expects the very first poll to complete, so no Run loop is used.
            Assert.True(hart.PollAsync());
            Assert.Equal(0, hart.GetCommStatus());
            Assert.Equal(0, hart.GetResponseCode());
            // Elements are decoded in array order: the UBYTE takes the first byte and the FLOAT
            // the next four, so the layout must match the device's bytes.
            CommPacket.VvoStructElement[] data = { new CommPacket.VvoStructElement("unit", "UBYTE"), new CommPacket.VvoStructElement("pv", "FLOAT") };
            Assert.True(hart.GetCommandData(ref data));
            Assert.Equal((byte)0x2D, data[0].Data);
            Assert.Equal(10.0f, data[1].Data);
        }

        [Fact]
        public void HartSignedByteIsWrittenAndReadBack()
        {
            // A write as the download builds it (values as text), echoed by the device, then read.
            bus.Protocol = "HART";
            // Two zero bytes for command 130, one for each element written below.
            device.SetHart(130, new byte[] { 0x00, 0x00 });
            NetCommWrapper server = Connect("5");

            HartCommunication write = server.NewHartCommunication(130);
            // The signed BYTE comes as the text "-2", as a download builds it, and the UBYTE as a
            // byte value; both forms have to encode.
            CommPacket.VvoStructElement[] values = { new CommPacket.VvoStructElement("offset", "BYTE", "-2"), new CommPacket.VvoStructElement("unit", "UBYTE", (byte)45) };
            write.SetCommandData(ref values);
            write.SendAsync();
            Assert.True(write.PollAsync());
            Assert.Equal(0, write.GetResponseCode());

            CommPacket.VvoStructElement[] data = { new CommPacket.VvoStructElement("offset", "BYTE"), new CommPacket.VvoStructElement("unit", "UBYTE") };
            // The same packet is read back after the echo; the BYTE element must return as -2, not
            // as its unsigned form 254.
            Assert.True(write.GetCommandData(ref data));
            Assert.Equal("-2", data[0].Data.ToString());
            Assert.Equal((byte)45, data[1].Data);
        }

        [Fact]
        public void ModbusRegistersAreReadAndWritten()
        {
            // Registers 100 and 101 hold 0x1234 and 0xFFFE; this test leaves bus.Protocol unset.
            device.SetRegister(100, 0x1234);
            device.SetRegister(101, 0xFFFE);
            NetCommWrapper server = Connect("5");

            ModbusCommunication read = server.NewModbusCommunication(ModbusCommunication.FunctionCodes.ReadHoldingRegisters, 100, 2);
            read.SendAsync();
            Assert.True(read.PollAsync());
            Assert.Equal(0, read.GetCommStatus());
            // With word order "ABCD", register 100 gives the high word: 0x1234 << 16 | 0xFFFE =
            // 0x1234FFFE.
            Assert.Equal(0x1234FFFEu, read.GetRespDataUInt32(0, "ABCD"));
            // Response register 1 is register 101, read alone as 0xFFFE.
            Assert.Equal((ushort)0xFFFE, read.GetRespDataUInt16(1));

            ModbusCommunication write = server.NewModbusCommunication(ModbusCommunication.FunctionCodes.WriteMultipleRegisters, 100, 2);
            write.SetReqDataUInt16(0, 0xABCD, "AB");
            // Only the first of the two registers has been filled, so the request is not yet
            // complete.
            Assert.False(write.CheckReqDataOK());
            // -1 as a signed 16-bit value is sent as 0xFFFF, which is what register 101 holds
            // afterwards.
            write.SetReqDataInt16(1, -1, "AB");
            Assert.True(write.CheckReqDataOK());
            write.SendAsync();
            Assert.True(write.PollAsync());
            Assert.Equal(0, write.GetCommStatus());
            Assert.Equal(0xABCD, device.GetRegister(100));
            Assert.Equal(0xFFFF, device.GetRegister(101));
        }

        [Fact]
        public void NoDeviceAtTheAddressGivesNoResponseAndOneHartRetry()
        {
            bus.Protocol = "HART";
            // Nothing is at address 9, so every request goes unanswered.
            NetCommWrapper server = Connect("9");

            CommPacket comm = server.NewCommPacket(NetCommWrapper.Command.upload);
            comm.AddParameter(0, 93, false, CommJob.IndexBytes("0"));
            Run(comm);
            // An unanswered packet gets status NoResp together with a non-empty error text.
            Assert.Equal((int)NetCommWrapper.VVOCommState.NoResp, comm.GetCommStatus());
            Assert.NotEqual("", comm.GetErrorText());
            // No "online" event, since no request was answered.
            Assert.Empty(commEvents);

            // The manager grants one retry for this failed packet: the first check says retry, the
            // second says no.
            RetryManager retry = new RetryManager(server);
            Assert.True(retry.RetryCheck(comm));
            Assert.False(retry.RetryCheck(comm));
        }

        [Fact]
        public void ParameterTheDeviceLacksGetsItsOwnStatus()
        {
            NetCommWrapper server = Connect("5");

            CommPacket comm = server.NewCommPacket(NetCommWrapper.Command.upload);
            comm.AddParameter(0, 93, false, CommJob.IndexBytes("0"));
            // Parameter 94 at index "1,2" was never stored in the device, so only this entry of
            // the packet fails.
            comm.AddParameter(1, 94, true, CommJob.IndexBytes("1,2"));
            Run(comm);
            // One failed entry sets the packet status to VVOErrorCode, while entry 0 keeps status
            // 0 and its value 20.
            Assert.Equal((int)NetCommWrapper.VVOCommState.VVOErrorCode, comm.GetCommStatus());
            Assert.Equal(0, comm.GetParameterStatus(0));
            Assert.Equal(20, comm.GetDataInt(0));
            Assert.Equal(Device.StatusNotPresent, comm.GetParameterStatus(1));
            // The missing entry reads as 0.
            Assert.Equal(0, comm.GetDataInt(1));
        }
        [Fact]
        public void ModificationDateIsReadFromTheDevice()
        {
            // Six date parts, year to second, each stored as a UWORD at parameter 7 with index
            // "i,0,0".
            int[] date = { 2024, 5, 17, 10, 30, 5 };
            for (int i = 0; i < date.Length; i++)
                device.SetVvo(true, 7, i + ",0,0", "UWORD", date[i].ToString());
            NetCommWrapper server = Connect("5");
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("LastModificationDate", InstanceVariables.InstanceDataTypes.Real));

            // Upload mode; the two nulls stand for parameter and transaction lists that this job
            // is run without.
            SpecialCommFunctionModificationDate job = new SpecialCommFunctionModificationDate(server, new DtmContext(), SpecialCommFunctions.CommFunctionOperations.upload, devData, null, null);
            // Steps the job at most ten times; if it is not done by then, the Success assertion
            // fails the test.
            for (int i = 0; i < 10 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            Assert.True(job.Success);
            // The result lands in LastModificationDate as an OLE Automation date and is compared
            // to nine decimal places.
            Assert.Equal(new System.DateTime(2024, 5, 17, 10, 30, 5).ToOADate(), devData.GetVariable("LastModificationDate").ValueDbl, 9);
        }
            [Fact]
        public void P3ModificationDateIsReadFromItsG3Record()
        {
            // One G3 record at index 0x1234 with a 16-bit field followed by five 8-bit fields,
            // holding the six date parts in that order.
            device.SetG3(0x1234, "VU16;VU8;VU8;VU8;VU8;VU8", "2024;5;17;10;30;5");
            NetCommWrapper server = Connect("5");
            P3Functions p3 = new P3Functions();
            // The names come from P3Functions so they match the names the P3 job looks up.
            string[] names = { p3.GetParNameGlobalChangeYear(), p3.GetParNameGlobalChangeMonth(), p3.GetParNameGlobalChangeDay(), p3.GetParNameGlobalChangeHour(), p3.GetParNameGlobalChangeMinute(), p3.GetParNameGlobalChangeSecond() };
            Parameters parList = new Parameters();
            Transactions transactions = new Transactions();
            VvoG3Transaction record = new VvoG3Transaction { Name = "ParameterModificationInfo", Index = 0x1234, Content = new TransactionContent[names.Length] };
            for (int i = 0; i < names.Length; i++)
            {
                Parameter par = new Parameter { Name = names[i] };
                // The TransactionName property ties each parameter to the record built below.
                par.PropertyList.Add(new ElementPropertyConst { Name = "TransactionName", ConstValue = record.Name });
                parList.Items.Add(par);
                // The first entry, the year, is UWORD to fit the VU16 field; the rest are UBYTE.
                record.Content[i] = new TransactionContent { ParameterName = names[i], DataType = i == 0 ? VvoTransaction.VVODataTypes.UWORD : VvoTransaction.VVODataTypes.UBYTE };
            }
            transactions.Items.Add(record);
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("LastModificationDate", InstanceVariables.InstanceDataTypes.Real));
            foreach (string name in names)
                devData.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int));

            SpecialCommFunctionModificationDateP3 job = new SpecialCommFunctionModificationDateP3(server, new DtmContext { FunctionNameSpace = "P3" }, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactions);
            for (int i = 0; i < 10 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();
            // LastModificationDate is checked only after SetModificationDate has been called with
            // the uploaded variables.
            job.SetModificationDate(devData);

            Assert.True(job.Success);
            Assert.Equal(2024, devData.GetVariable(names[0]).ValueInt);
            Assert.Equal(5, devData.GetVariable(names[5]).ValueInt);
            Assert.Equal(new System.DateTime(2024, 5, 17, 10, 30, 5).ToOADate(), devData.GetVariable("LastModificationDate").ValueDbl, 9);
        }
            [Fact]
        public void LinearisationTableIsUploadedRowByRow()
        {
            float[][] rows = { new float[] { 0, 0 }, new float[] { 40, 20 }, new float[] { 100, 80 } };
            // Parameter 70 is indexed "128,row,col"; values are written with the invariant culture
            // so "40" and "100" keep a '.' decimal point.
            for (int row = 0; row < rows.Length; row++)
                for (int col = 0; col < 2; col++)
                    device.SetVvo(true, 70, "128," + row + "," + col, "FLOAT", rows[row][col].ToString(System.Globalization.CultureInfo.InvariantCulture));
            NetCommWrapper server = Connect("5");
            InstanceVariableArray x = new InstanceVariableArray("LinX", InstanceVariables.InstanceDataTypes.Real, 3);
            InstanceVariableArray y = new InstanceVariableArray("LinY", InstanceVariables.InstanceDataTypes.Real, 3);

            // 128 is both the table number given to the job and the first index number above; x
            // collects column 0 and y column 1.
            SpecialCommFunctionLintable job = new SpecialCommFunctionLintable(server, new DtmContext(), SpecialCommFunctions.CommFunctionOperations.upload, 128, x, y);
            for (int i = 0; i < 20 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            Assert.True(job.Success);
            // LinX1 is row 1, column 0 (40); LinX2 is row 2, column 0 (100); LinY2 is row 2,
            // column 1 (80).
            Assert.Equal(40, DtmMethodsBase.DoubleParse(x.Variables.GetItemByID("LinX1").ValueStr));
            Assert.Equal(100, DtmMethodsBase.DoubleParse(x.Variables.GetItemByID("LinX2").ValueStr));
            Assert.Equal(80, DtmMethodsBase.DoubleParse(y.Variables.GetItemByID("LinY2").ValueStr));
            // An uploaded element is marked allDataLoaded.
            Assert.Equal(InstanceVariables.InstanceDataStatusTypes.allDataLoaded, y.Variables.GetItemByID("LinY2").Status);
        }
        [Fact]
        public void FileLoaderEndsWithAnErrorWhenTheDeviceGivesNoFileHandle()
        {
            // the device lacks parameter 166, so the handle request fails
            NetCommWrapper server = Connect("5");
            // Upload of file 1 with empty variables, parameters and transactions.
            SpecialCommFunctionFileLoader job = new SpecialCommFunctionFileLoader(server, new DtmContext(), SpecialCommFunctions.CommFunctionOperations.upload,
                new InstanceVariables(true), new Parameters(), new Transactions(), 1);
            for (int i = 0; i < 20 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            // The job has to reach done instead of stalling, and report Success false.
            Assert.Equal(CommJob.JobStates.done, job.CommFunctionState);
            Assert.False(job.Success);
        }

        [Fact]
        public void FileLoaderTextWriteTheDeviceRefusesIsNotReportedAsDone()
        {
            // the device's PIN protection refuses the text write of file 1
            device.Password = 1234;
            // The handle request, parameter 166 at index "1,255,1", answers with a first byte of
            // 7, and both text entries of parameter 167 below use 7 as their first index number.
            device.SetVvo(true, 166, "1,255,1", "UBYTE;UBYTE;UBYTE;UBYTE", "7;0;0;0");
            device.SetVvo(true, 167, "7,32,1,0,0", "ASCII[32]", "");
            device.SetVvo(true, 167, "7,33,1,0,0", "ASCII[32]", "");
            NetCommWrapper server = Connect("5");
            Parameters parList = new Parameters();
            Parameter text = new Parameter { Name = "TagText" };
            // FileNo 1 assigns TagText to the file the job is given.
            text.PropertyList.Add(new ElementPropertyConst { Name = "FileNo", ConstValue = "1", ReturnType = ZALVAREN.EddDtmSuite.Editor.KnownProperty.AttributeReturnTypes.tInt });
            parList.Items.Add(text);
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TagText", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "Tank 1" });

            // Download mode, so the job writes TagText "Tank 1", which the PIN-protected device
            // refuses.
            SpecialCommFunctionFileLoader job = new SpecialCommFunctionFileLoader(server, new DtmContext(), SpecialCommFunctions.CommFunctionOperations.download, devData, parList, new Transactions(), 1);
            for (int i = 0; i < 20 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            Assert.Equal(CommJob.JobStates.done, job.CommFunctionState);
            Assert.False(job.Success);
        }

        [Fact]
        public void ProTracListWriteTheDeviceRefusesIsNotReportedAsDone()
        {
            // the device lacks parameter 0xBB, so the temperature list is not stored
            NetCommWrapper server = Connect("5");
            InstanceVariables devData = new InstanceVariables(true);
            // One compensation point with unit 32, plus a one-element temperature array whose
            // element 0 holds 20.
            devData.Variables.Add(new InstanceVariable("TempCompPoints", InstanceVariables.InstanceDataTypes.Int) { ValueStr = "1" });
            devData.Variables.Add(new InstanceVariable("TempCompUnit", InstanceVariables.InstanceDataTypes.Int) { ValueStr = "32" });
            InstanceVariableArray temps = new InstanceVariableArray("TempCompTemp", InstanceVariables.InstanceDataTypes.Real, 1);
            temps.Variables.GetItemByID("TempCompTemp0").ValueStr = "20";
            devData.Variables.Add(temps);

            // "TempCompTemp" names the array in devData that the job writes; the ArrayList
            // argument is empty.
            SpecialCommFunctionArrayListProTrac job = new SpecialCommFunctionArrayListProTrac(server, new DtmContext(), SpecialCommFunctions.CommFunctionOperations.download,
                "TempCompTemp", new System.Collections.ArrayList(), devData, new Parameters(), new Transactions());
            for (int i = 0; i < 20 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            Assert.Equal(CommJob.JobStates.done, job.CommFunctionState);
            Assert.False(job.Success);
        }

        [Fact]
        public void SimulationWritesTheValueOfEachEnabledElement()
        {
            // Simulation flags at parameter 75 for four indexes, all off at the start.
            foreach (string index in new[] { "0,1,2", "1,1,2", "2,1,2", "0,2,3" })
                device.SetVvo(true, 75, index, "UBYTE", "0");
            // Value targets at parameter 27 for the two entries the request enables.
            device.SetVvo(true, 27, "0,45,1,2", "FLOAT", "0");
            device.SetVvo(true, 27, "1,57,1,2", "FLOAT", "0");
            NetCommWrapper server = Connect("5");
            SpecialCommFunctionSimulation job = new SpecialCommFunctionSimulation(server, new DtmContext { DeviceTypeId = "10061" },
                SpecialCommFunctions.CommFunctionOperations.download, new InstanceVariables(true), null, null);
            // Entries 0 and 1 are enabled with values 2 and 40; the assertions expect them at
            // "0,45,1,2" and "1,57,1,2".
            job.SetJobParameter("<Simulation><Simu id=\"0\" enabled=\"1\" value=\"2\"/><Simu id=\"1\" enabled=\"1\" value=\"40\"/></Simulation>");
            for (int i = 0; i < 20 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            Assert.Equal(CommJob.JobStates.done, job.CommFunctionState);
            Assert.True(job.Success);
            Assert.Equal("2", device.GetVvo(true, 27, "0,45,1,2"));
            Assert.Equal("40", device.GetVvo(true, 27, "1,57,1,2"));
        }

        [Fact]
        public void ChangeCounterJobFailsWhenTheBlockCountersCannotBeRead()
        {
            // the device holds the MB change counter (parameter 9) but not the MB blocks' counters (parameter 8)
            device.SetVvo(true, 9, "0", "UWORD", "4");
            NetCommWrapper server = Connect("5");
            Parameters parList = new Parameters();
            Parameter counter = new Parameter { Name = "ChangeCounterMb" };
            counter.PropertyList.Add(new ElementPropertyConst { Name = "TransactionName", ConstValue = "ChangeCounterMbRead" });
            parList.Items.Add(counter);
            Transactions transactions = new Transactions();
            // The transaction reads parameter 9, escape 1, constant index 0, which matches the
            // counter stored above.
            transactions.Items.Add(new VvoTransaction { Name = "ChangeCounterMbRead", Number = 9, Escape = 1, IndexList = new VvoIndex[] { new VvoIndexConst { IndexValue = 0 } } });
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("ChangeCounterMb", InstanceVariables.InstanceDataTypes.Int) { ValueStr = "4" });
            // One MB block, matching the single block added to the MB group below.
            devData.Variables.Add(new InstanceVariable("MaxMbCount", InstanceVariables.InstanceDataTypes.Int) { ValueStr = "1" });
            Block mb = new Block(1);
            mb.Variables.Add(new InstanceVariable("MbType", InstanceVariables.InstanceDataTypes.Int));
            devData.Groups.GetItemByType("MB").Blocks.Add(mb);
            DtmContext c = new DtmContext { FunctionNameSpace = "met", DeviceTypeId = "160624" };
            c.OnlineInfo.FirmwareVersion = 1030000;      // "C": the MB block counters are read

            SpecialCommFunctionChangeCounterMet job = new SpecialCommFunctionChangeCounterMet(server, c, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactions);
            for (int i = 0; i < 20 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            Assert.Equal(CommJob.JobStates.done, job.CommFunctionState);
            Assert.False(job.Success);
            // The MB change counter 4 is still read and kept as CounterDevice of the first list
            // entry, even though the job fails afterwards.
            Assert.Equal(4, ((ChangeCounter)job.ChangeCounterList[0]).CounterDevice);
        }

        [Fact]
        public void UnfreezeCurvesWriteTheDeviceRefusesIsNotReportedAsDone()
        {
            // the device lacks the curve parameters 0x33-0x35, so the writes are refused
            NetCommWrapper server = Connect("5");
            InstanceVariables devData = new InstanceVariables(true);
            // Range limits 0 to 10 give the job the values to write.
            devData.Variables.Add(new InstanceVariable("EchoCurveRangeLimitStart", InstanceVariables.InstanceDataTypes.Real) { ValueStr = "0" });
            devData.Variables.Add(new InstanceVariable("EchoCurveRangeLimitEnd", InstanceVariables.InstanceDataTypes.Real) { ValueStr = "10" });

            SpecialCommFunctionUnfreezeCurves job = new SpecialCommFunctionUnfreezeCurves(server, new DtmContext(), SpecialCommFunctions.CommFunctionOperations.download, devData, new Parameters(), new Transactions());
            for (int i = 0; i < 20 && job.CommFunctionState != CommJob.JobStates.done; i++)
                job.DoJob();

            Assert.Equal(CommJob.JobStates.done, job.CommFunctionState);
            Assert.False(job.Success);
        }
    }
}
