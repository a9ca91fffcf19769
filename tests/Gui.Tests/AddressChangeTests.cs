using System;
using System.IO;
using System.Windows.Forms;
using DeviceStandIn;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
    // The address dialogs opened by the frame stand-in, changing an address on the device stand-in.
    public class AddressChangeTests : IDisposable
    {
        private readonly Frame frame = new Frame();

        // ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
        public void Dispose()
        {
            foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
        }

        private static DeviceBus bus(string file)
        {
            return DeviceBus.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData", file));
        }

        private IDtm dtm;

        private Control open(DeviceBus devices, string deviceType, int functionId)
        {
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
            dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", deviceType, deviceType, "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, devices));
            return ((GenericControl)UserInterfaceHost.Open(dtm, functionId, frame.NewInvokeId())).InnerControl;
        }

        private string events { get { return string.Join("\n", frame.Events); } }

        private bool dialogShown(string textId)
        {
            return Frame.WaitFor(() => frame.Events.Exists(e => e.StartsWith("UserDialog") && e.Contains(textId)), 30000);
        }

        // Function 28 shown: waits for the address read from the device (0), picks another and takes it over.
        private Form changeDeviceAddress(Control view, string address)
        {
            Form form = UserInterfaceHost.Window(view.Parent, "test");
            form.Show();
            ComboBox list = Inner<ComboBox>(Find<Control>(view, "sgAddr"));
            Assert.True(Frame.WaitFor(() => list.Items.Count > 0 && list.Enabled, 30000), events);
            Assert.Equal("0", list.SelectedItem);
            list.SelectedItem = address;
            Inner<Button>(Find<Control>(view, "sgButtonChangeAddress")).PerformClick();
            return form;
        }

        // The new address is written, the DTM reconnects at it, reads it back there and keeps it as its bus address.
        private void changeDeviceAddress(DeviceBus devices, string deviceType)
        {
            Control view = open(devices, deviceType, 28);
            using (Form form = changeDeviceAddress(view, "5"))
            {
                Panel panel = Find<Panel>(view, "panelParameter");
                Assert.True(Frame.WaitFor(() => devices.Devices[0].Address == "5" && panel.Enabled, 30000), events);
                Assert.DoesNotContain(frame.Events, e => e.StartsWith("UserDialog"));
                Assert.Contains("slaveAddress=\"5\"", ((IDtmParameter)dtm).GetParameters(""));
            }
        }

        // P2 HART sensor (CommJobChangeDeviceAddress): the polling address is VVO parameter 44, checked against its limits.
        [Fact]
        public void ChangeDeviceAddressMovesTheP2Device()
        {
            changeDeviceAddress(bus("plics10061.xml"), "10061");
        }

        // The device's own limits win over the offered list: an address beyond them is refused with a message
        // before anything is written; the device and the DTM keep the old address.
        [Fact]
        public void ChangeDeviceAddressRefusesAnAddressBeyondTheDeviceLimits()
        {
            DeviceBus devices = bus("plics10061.xml");
            devices.Devices[0].SetVvo(false, 35, "254,44,0,1,0", "UBYTE;UBYTE", "0;3");
            using (Form form = changeDeviceAddress(open(devices, "10061", 28), "5"))
            {
                Assert.True(dialogShown("author_sId_241"), events);
                Assert.Equal("0", devices.Devices[0].Address);
                Assert.Contains("slaveAddress=\"0\"", ((IDtmParameter)dtm).GetParameters(""));
            }
        }

        // P3 HART sensor (CommJobChangeDeviceAddressP3) below a HART gateway, whose type sets the offered range:
        // HART command 7 reads the polling address, command 6 writes it; the device must not be in parameterisation.
        [Fact]
        public void ChangeDeviceAddressMovesTheP3Device()
        {
            frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "gateway", "98", "170610", "170610", "planningEngineer", 1033);
            frame.Children["gateway/HART"] = new System.Collections.Generic.List<string> { "dtm1" };
            changeDeviceAddress(bus("p3_10162.xml"), "10162");
        }

        // A P3 device in parameterisation (record 195 item 2 is 1) fails the address read: the dialog shows its error
        // state image and tells the user.
        [Fact]
        public void ChangeDeviceAddressShowsTheErrorWhenTheP3DeviceIsInParameterisation()
        {
            DeviceBus devices = bus("p3_10162.xml");
            devices.Devices[0].SetG3(195, "VU8;VU8", "0;1");
            Control view = open(devices, "10162", 28);
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Assert.True(dialogShown("anna_sId_212"), events);
                Assert.Equal(16, Find<PictureBox>(view, "pictureBoxState").Image.Width);
            }
        }

        // Function 22 on a gateway with HART slaves at 1 and 2 (HART 5 identities): the old address 1 picked, the
        // gateway reads the identity of the slave there; then a new address is picked.
        private Control changeSlaveAddress(DeviceBus devices, string address)
        {
            for (int i = 1; i <= 2; i++)
            {
                devices.Devices[i].SetHart(0, new byte[] { 0xFE, 0x62, 0x3D, 5, 5, 1, 3, 8, 0, 0, 0x30, (byte)i });
                devices.Devices[i].Ident["longAddress"] = "(34,61," + (0x3000 + i) + ")";
            }
            Control view = open(devices, "170610", 22);
            Form form = UserInterfaceHost.Window(view.Parent, "test");
            form.Show();
            Panel panel = Find<Panel>(view, "panelParameter");
            ComboBox old = Inner<ComboBox>(Find<Control>(view, "sgOld")), list = Inner<ComboBox>(Find<Control>(view, "sgNew"));
            Assert.True(Frame.WaitFor(() => old.Items.Count > 0 && panel.Enabled, 30000), events);
            old.SelectedItem = "1";
            Assert.True(Frame.WaitFor(() => list.Items.Count > 0 && panel.Enabled, 30000), events);
            list.SelectedItem = address;
            Assert.True(Frame.WaitFor(() => panel.Enabled, 30000), events);   // the new address checked
            return view;
        }

        // Taken over, the slave's polling address is written (HART command 6 by long frame address), the slave
        // answers at the new address, the child DTM below the channel follows and the user is told to note it.
        [Fact]
        public void ChangeSlaveAddressMovesTheGatewaysHartSlave()
        {
            DeviceBus devices = bus("gateway170610.xml");
            IDtm sensor = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "sensor", "98", "10061", "10061", "planningEngineer", 1033);
            Assert.True(((IDtmParameter)sensor).SetParameters("FDT", ((IDtmParameter)sensor).GetParameters("FDT").Replace("slaveAddress=\"0\"", "slaveAddress=\"1\"")));
            frame.AddChild("dtm1/VVOCommunication", "sensor", sensor);
            Control view = changeSlaveAddress(devices, "5");
            using (Form form = view.FindForm())
            {
                Inner<Button>(Find<Control>(view, "sgButtonChangeAddress")).PerformClick();
                Assert.True(dialogShown("author2_sId_120425_135009"), events);
                Assert.Equal("5", devices.Devices[1].Address);
                Assert.Contains("slaveAddress=\"5\"", ((IDtmParameter)sensor).GetParameters("FDT"));
            }
        }

        // A new address another slave answers at is taken as occupied: a message, and the change is not offered.
        [Fact]
        public void ChangeSlaveAddressRefusesAnOccupiedAddress()
        {
            DeviceBus devices = bus("gateway170610.xml");
            Control view = changeSlaveAddress(devices, "2");
            using (Form form = view.FindForm())
            {
                Assert.True(dialogShown("6003"), events);
                Assert.False(Find<Control>(view, "sgButtonChangeAddress").Enabled);
                Assert.Equal("1", devices.Devices[1].Address);
            }
        }
    }
}
