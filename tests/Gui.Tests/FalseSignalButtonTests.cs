using System;
using System.IO;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
    // The false signal suppression page of the P2 type online, against its example bus.
    public class FalseSignalButtonTests : IDisposable
    {
        private readonly Frame frame = new Frame();

        // ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
        public void Dispose()
        {
            foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
        }

        // The page's button, answered Yes, sends the false signal action with the page's values (action 1:
        // up to the distance) to the device.
        [Fact]
        public void ButtonSendsTheFalseSignalActionToTheDevice()
        {
            DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData/plics10061.xml"));
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonYes\"/></FDT>";
            IDtm dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10061", "10061", "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, bus));
            Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Assert.True(Frame.WaitFor(() => Find<Button>(view, "cmdApply").Enabled, 30000), string.Join("\n", frame.Events));
                TreeView tree = Find<TreeView>(view, "treeView1");
                foreach (TreeNode node in tree.Nodes)
                    if (node.Text == "False signal suppression") tree.SelectedNode = node;
                Panel page = Find<Panel>(view, "panelPage");
                Assert.True(Frame.WaitFor(() => page.Controls[0].Enabled, 30000), string.Join("\n", frame.Events));
                // the page's second field is the distance
                Inner<TextBox>(Find<Control>(page, "editField2")).Text = "2.5";

                First<Button>(page, "Execute").PerformClick();
                Assert.True(Frame.WaitFor(() => bus.Devices[0].GetVvo(true, 84, "2") == "2.5", 30000), string.Join("\n", frame.Events));
                Assert.Equal("1", bus.Devices[0].GetVvo(true, 84, "0"));
                form.Close();
            }
        }
    }
}
