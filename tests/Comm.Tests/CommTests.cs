using System.Collections.Generic;
using DeviceStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Comm.Tests
{
    public class CommTests
    {
        private readonly DeviceBus bus = new DeviceBus();
        private readonly Device device = new Device { Address = "5" };
        private readonly List<string> commEvents = new List<string>();

        public CommTests()
        {
            device.SetVvo(false, 93, "0", "UBYTE", "20");
            bus.Devices.Add(device);
        }

        // As DtmBo.Config and SetCommunication set it up.
        private NetCommWrapper Connect(string targetAddress)
        {
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TargetAddress", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = targetAddress });
            NetCommWrapper server = new NetCommWrapper(new DtmContext(), "EN", devData, "", new TextProvider(""));
            server.OnCommEvent += (sender, topic) => commEvents.Add(topic);
            Assert.True(server.SetCommunication(bus));
            return server;
        }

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
            read.AddParameter(0, 93, false, CommJob.IndexBytes("0"));
            Run(read);
            Assert.Equal(0, read.GetCommStatus());
            Assert.Equal(20, read.GetDataInt(0));
            Assert.Equal(new List<string> { "online" }, commEvents);

            CommPacket write = server.NewCommPacket(NetCommWrapper.Command.download);
            write.AddParameter(0, 93, false, CommJob.IndexBytes("0"));
            write.SetData(0, "33");
            Run(write);
            Assert.Equal(0, write.GetCommStatus());
            Assert.Equal("33", device.GetVvo(false, 93, "0"));
        }

        [Fact]
        public void HartCommandDataIsDecoded()
        {
            bus.Protocol = "HART";
            device.SetHart(1, new byte[] { 0x2D, 0x41, 0x20, 0x00, 0x00 });
            NetCommWrapper server = Connect("5");
            Assert.True(server.ConnectedViaHart());

            HartCommunication hart = server.NewHartCommunication(1);
            hart.SendAsync();
            Assert.True(hart.PollAsync());
            Assert.Equal(0, hart.GetCommStatus());
            Assert.Equal(0, hart.GetResponseCode());
            CommPacket.VvoStructElement[] data = { new CommPacket.VvoStructElement("unit", "UBYTE"), new CommPacket.VvoStructElement("pv", "FLOAT") };
            Assert.True(hart.GetCommandData(ref data));
            Assert.Equal((byte)0x2D, data[0].Data);
            Assert.Equal(10.0f, data[1].Data);
        }

        [Fact]
        public void ModbusRegistersAreReadAndWritten()
        {
            device.SetRegister(100, 0x1234);
            device.SetRegister(101, 0xFFFE);
            NetCommWrapper server = Connect("5");

            ModbusCommunication read = server.NewModbusCommunication(ModbusCommunication.FunctionCodes.ReadHoldingRegisters, 100, 2);
            read.SendAsync();
            Assert.True(read.PollAsync());
            Assert.Equal(0, read.GetCommStatus());
            Assert.Equal(0x1234FFFEu, read.GetRespDataUInt32(0, "ABCD"));
            Assert.Equal((ushort)0xFFFE, read.GetRespDataUInt16(1));

            ModbusCommunication write = server.NewModbusCommunication(ModbusCommunication.FunctionCodes.WriteMultipleRegisters, 100, 2);
            write.SetReqDataUInt16(0, 0xABCD, "AB");
            Assert.False(write.CheckReqDataOK());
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
            NetCommWrapper server = Connect("9");

            CommPacket comm = server.NewCommPacket(NetCommWrapper.Command.upload);
            comm.AddParameter(0, 93, false, CommJob.IndexBytes("0"));
            Run(comm);
            Assert.Equal((int)NetCommWrapper.VVOCommState.NoResp, comm.GetCommStatus());
            Assert.NotEqual("", comm.GetErrorText());
            Assert.Empty(commEvents);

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
            comm.AddParameter(1, 94, true, CommJob.IndexBytes("1,2"));
            Run(comm);
            Assert.Equal((int)NetCommWrapper.VVOCommState.VVOErrorCode, comm.GetCommStatus());
            Assert.Equal(0, comm.GetParameterStatus(0));
            Assert.Equal(20, comm.GetDataInt(0));
            Assert.Equal(Device.StatusNotPresent, comm.GetParameterStatus(1));
            Assert.Equal(0, comm.GetDataInt(1));
        }
    }
}
