using System;
using System.Windows.Forms;
using FrameStandIn;
using Jigfdt.Fdt100;
using Xunit;
using static Gui.Tests.Views;

namespace Gui.Tests
{
    // MainView, opened by the frame for its functions (Settings.xml names the wrapper, the wrapper the view).
    public class MainViewTests : IDisposable
    {
        private readonly Frame frame = new Frame();

        // ends the DTMs' cyclic jobs and timers, which would otherwise call into this test's closed views
        public void Dispose()
        {
            foreach (IDtm started in frame.Dtms.Values) started.PrepareToRelease();
        }

        private IDtm dtm;

        private Control open(int functionId)
        {
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
            dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10061", "10061", "planningEngineer", 1033);
            return ((GenericControl)UserInterfaceHost.Open(dtm, functionId, frame.NewInvokeId())).InnerControl;
        }

        private DeviceStandIn.DeviceBus bus;

        // The type online in function 12 with its example bus (questions answered OK).
        private Control online(string type, string busFile)
        {
            bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData", busFile));
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
            dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", type, type, "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, bus));
            return ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
        }

        // Offline parameterisation: the tree of the navigation XML and its page with the data set's
        // values. A value the field's format refuses is not applied; a legal one goes back to the DTM.
        // (The tag field of the install data has no Format, so it takes the default, a number.)
        [Fact]
        public void OfflineParameterisationAppliesOnlyLegalValues()
        {
            Control view = open(1);
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal("Identification", Find<TreeView>(view, "treeView1").Nodes[0].Text);
                TextBox tag = First<TextBox>(Find<Panel>(view, "panelPage"), "Sensor");
                Button apply = Find<Button>(view, "cmdApply");

                tag.Text = "LT-9";
                apply.PerformClick();
                Assert.Contains("fdt:tag=\"Sensor\"", ((IDtmParameter)dtm).GetParameters(""));

                tag.Text = "12.5";
                apply.PerformClick();
                Assert.Contains("fdt:tag=\"12.5\"", ((IDtmParameter)dtm).GetParameters(""));
            }
        }

        // Online parameterisation of the P2 types, the P3 and the FMCW type against their example buses: the install data's
        // tree lists the family's online pages and each opens from its node without an error and stays shown while the
        // page's jobs and the cyclic dynamic values run (the comparison curve page loads the device's curve).
        [Theory]
        [InlineData("10061", "plics10061.xml", 17)]
        [InlineData("10062", "plics10062.xml", 17)]
        [InlineData("10162", "p3_10162.xml", 14)]
        [InlineData("10169", "fmcw10169.xml", 23)]
        public void EveryPageOfTheTreeOpens(string type, string busFile, int nodes)
        {
            Control view = online(type, busFile);
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Assert.True(Frame.WaitFor(() => Find<Button>(view, "cmdApply").Enabled, 30000), string.Join("\n", frame.Events));
                TreeView tree = Find<TreeView>(view, "treeView1");
                Panel page = Find<Panel>(view, "panelPage");
                Assert.Equal(nodes, tree.Nodes.Count);
                foreach (TreeNode node in tree.Nodes)
                {
                    tree.SelectedNode = node;
                    Assert.False(Frame.WaitFor(() => page.Controls.Count != 1 || !page.Controls[0].Visible, 500), node.Text);
                }
                Assert.DoesNotContain(frame.Events, e => e.StartsWith("OnErrorMessage"));
            }
        }

        // Device details online read the sensor's detail texts (records 1070/1030, 1071/1031): the example bus holds
        // none (a blank first record), so the job ends with an empty list and frees the load button (10169: also when the
        // answer came during the echo upload after the start-up upload, which the view does not hand to the page).
        [Theory]
        [InlineData("10162", "p3_10162.xml")]
        [InlineData("10169", "fmcw10169.xml")]
        public void DeviceDetailsReadTheBusTexts(string type, string busFile)
        {
            Control view = online(type, busFile);
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Assert.True(Frame.WaitFor(() => Find<Button>(view, "cmdApply").Enabled, 30000), string.Join("\n", frame.Events));
                ShowPage(view, "Device details");
                Assert.True(Frame.WaitFor(() => Find<Control>(view, "sgCmdLoad").Enabled, 30000));
                Assert.Empty(Find<ListView>(view, "listDetails").Items);
            }
        }

        // The error overview (both P3 trees) reads the event memory online from its reload button: the example bus's
        // memory is empty, so the job ends with no rows and frees the button again.
        [Fact]
        public void ErrorOverviewReloadsTheBusEvents()
        {
            Control view = online("10162", "p3_10162.xml");
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                ShowPage(view, "Error overview");
                Assert.True(Frame.WaitFor(() => Find<Button>(view, "btnEvent").CanSelect, 30000));
                Find<Button>(view, "btnEvent").PerformClick();
                Assert.False(Find<Button>(view, "btnEvent").Enabled);
                Assert.True(Frame.WaitFor(() => Find<Button>(view, "btnEvent").Enabled, 30000));
                Assert.Equal(1, Find<C1.Win.C1FlexGrid.C1FlexGrid>(view, "EventTable").Rows.Count);
            }
        }

        // A page upload that failed (a read error or a cancel) hands out no data: the view merges none and stays open.
        [Fact]
        public void FailedPageUploadLeavesTheViewAsItWas()
        {
            Control view = online("10162", "p3_10162.xml");
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Assert.True(Frame.WaitFor(() => Find<Button>(view, "cmdApply").Enabled, 30000), string.Join("\n", frame.Events));
                var result = new ZALVAREN.EddDtmSuite.Runtime.CommServiceResult { JobType = ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.uploadGuiNonSync.ToString(),
                    Finished = "1", Success = 0, ErrInfo = new ZALVAREN.EddDtmSuite.Runtime.CsrErrorInfo("0", "Canceled") };
                ((ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlBase)view).CallbackMessageString("ServiceCallback", result.Serialize());
                Assert.True(Find<Button>(view, "cmdApply").Enabled);
            }
        }

        // Printing needs the DTM licence: unlicensed, the print buttons (image 4) stay hidden.
        [Fact]
        public void PrintIsHiddenWhileUnlicensed()
        {
            ToolBar toolBar = Find<ToolBar>(open(1), "toolBar1");
            foreach (ToolBarButton button in toolBar.Buttons)
                Assert.False(button.Visible && button.ImageIndex == 4);
        }

        // The language menu lists the DTM's languages; picking one hands it to the DTM, which tells the frame
        // that its functions (labels) changed.
        [Fact]
        public void LanguageMenuChangesTheDtmLanguage()
        {
            Control view = open(1);
            ContextMenu languages = null;
            foreach (ToolBarButton button in Find<ToolBar>(view, "toolBar1").Buttons)
                if (button.DropDownMenu != null && button.DropDownMenu.MenuItems.Count > 0 && button.DropDownMenu.MenuItems[0].Checked)
                    languages = (ContextMenu)button.DropDownMenu;
            int changes = frame.Events.FindAll(e => e == "OnFunctionChanged dtm1").Count;
            languages.MenuItems[0].PerformClick();
            Assert.Equal(changes + 1, frame.Events.FindAll(e => e == "OnFunctionChanged dtm1").Count);
        }

        // Import of a data file runs the import assistant: it slides in over the view.
        [Fact]
        public void ImportMenuOpensTheImportAssistant()
        {
            Control view = open(1);
            Menu options = null;
            foreach (ToolBarButton button in Find<ToolBar>(view, "toolBar1").Buttons)
                if (button.DropDownMenu != null && button.DropDownMenu.MenuItems.Count == 10)
                    options = button.DropDownMenu;
            options.MenuItems[3].PerformClick();
            Assert.Equal("GenericAssistent", Find<Panel>(view, "panelAssistent").Controls["Assistent"].GetType().Name);
        }

        // Online parameterisation against the device stand-in: identification, the values uploaded with the
        // device (synchronized mode, the default) or the shown page's (SynchronizedMode 0, written for the P3
        // families), the page editable; Apply downloads a changed value (a number, as above) into the device.
        [Theory]
        [InlineData("10162", "p3_10162.xml", "LT-300", true)]
        [InlineData("10162", "p3_10162.xml", "LT-300", false)]
        [InlineData("10061", "plics10061.xml", "LT-101", true)]
        [InlineData("10062", "plics10062.xml", "LT-102", true)]
        public void OnlineParameterisationUploadsAndDownloadsAChange(string type, string busFile, string deviceTag, bool synchronized)
        {
            DeviceStandIn.DeviceBus bus = DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData", busFile));
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonOk\"/></FDT>";
            dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", type, type, "planningEngineer", 1033);
            SynchronizedMode(dtm, synchronized);
            Assert.True(frame.Connect(dtm, bus));
            Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 12, frame.NewInvokeId())).InnerControl;
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Panel page = Find<Panel>(view, "panelPage");
                Assert.True(Frame.WaitFor(() => First<TextBox>(page, deviceTag) != null, 30000), string.Join("\n", frame.Events));
                TextBox tag = First<TextBox>(page, deviceTag);
                Assert.True(Frame.WaitFor(() => tag.Enabled && page.Controls[0].Enabled && Find<Button>(view, "cmdApply").Enabled, 30000));

                tag.Text = "12.5";
                Find<Button>(view, "cmdApply").PerformClick();
                Assert.True(Frame.WaitFor(() => (type == "10162" ? bus.Devices[0].GetG3(1005) : bus.Devices[0].GetVvo(true, 6, "0,0")).StartsWith("12.5"), 30000), string.Join("\n", frame.Events));
                form.Close();
            }
        }

        // Configuration, diagnosis and measured values open the family's start page (GetStartPageName), without the tree.
        [Theory]
        [InlineData(5, "configurationPage")]
        [InlineData(6, "diagnosePageSensorP3")]
        [InlineData(9, "MesswertPageSensorP3")]
        public void FunctionShowsTheStartPageOfTheP3Family(int functionId, string page)
        {
            dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", "10162", "10162", "planningEngineer", 1033);
            Control view = ((GenericControl)UserInterfaceHost.Open(dtm, functionId, frame.NewInvokeId())).InnerControl;
            Assert.Equal(0, Find<TreeView>(view, "treeView1").Nodes.Count);
            Assert.Equal(page, Find<Panel>(view, "panelPage").Controls[0].GetType().Name);
        }

        // Measured values (function 9) of the P3 pulse and the FMCW type with their buses: the page shows the bus's
        // distance in its row and the lin. percent in the bar graph.
        [Theory]
        [InlineData("10162", "p3_10162.xml", "Distance", "1.43", 30)]
        [InlineData("10169", "fmcw10169.xml", "Level_PhysicalDistanceAndHeightValues_Value1", "0.75", 62.5)]
        public void MeasuredValuesShowTheBusValues(string type, string busFile, string distanceBox, string distance, double linPercent)
        {
            dtm = frame.StartNew("ZALVAREN.EddDtmSuite.Dtm", "dtm1", "98", type, type, "planningEngineer", 1033);
            Assert.True(frame.Connect(dtm, DeviceStandIn.DeviceBus.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Core.Tests/TestData", busFile))));
            frame.DialogAnswer = "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultMessage=\"buttonYes\"/></FDT>";
            Control view = ((GenericControl)UserInterfaceHost.Open(dtm, 9, frame.NewInvokeId())).InnerControl;
            // the page may be built anew after the identification: the value box is looked up each time
            Func<string> shown = () => Find<ZALVAREN.EddDtmSuite.sgControls.sgTextBox>(view, distanceBox).CurrentValue;
            Assert.True(Frame.WaitFor(() => shown() == distance, 30000), string.Join("\n", frame.Events));
            Assert.Equal(linPercent, Find<ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphH>(view, "bargraphPercent").CurrentValue);
            // started alone, the view asked whether to read the device or write the data set
            Assert.Contains(frame.Events, e => e.StartsWith("UserDialog"));
        }

        // A page's device job blocks the view while it runs and frees it when its result comes: a Comtest transfer
        // (device tag, parameter 6) shows the bus's value; DC measurement writes the page's level (the proposal 1, the
        // P2 pulse sensor reports no level and interface) and I2 0 into the bus (parameter 85) without an error box.
        // After each the progress panel is gone, Apply and the page's controls enabled.
        [Fact]
        public void PageJobsFreeTheViewWhenTheyEnd()
        {
            Control view = online("10061", "plics10061.xml");
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Button apply = Find<Button>(view, "cmdApply");
                Control panel = Find<Control>(view, "panelCommunication");
                Assert.True(Frame.WaitFor(() => First<TextBox>(Find<Panel>(view, "panelPage"), "LT-101") != null && apply.Enabled, 30000), string.Join("\n", frame.Events));

                ShowPage(view, "Comtest");
                Find<ComboBox>(view, "lstParameter").SelectedItem = "6 Device tag";
                Button upload = Find<Button>(view, "cmdUpload");
                upload.PerformClick();
                Assert.False(upload.Enabled || apply.Enabled);
                Assert.True(Frame.WaitFor(() => upload.Enabled && apply.Enabled && !panel.Visible, 30000));
                Assert.Equal("LT-101", Find<TextBox>(view, "txtData").Text);

                ShowPage(view, "DC measurement");
                Control start = Find<Control>(view, "sgCmdStart");
                Assert.True(Frame.WaitFor(() => start.Enabled, 30000));
                int events = frame.Events.Count;
                Inner<Button>(start).PerformClick();
                Assert.False(start.Enabled || apply.Enabled);
                Assert.True(Frame.WaitFor(() => start.Enabled && apply.Enabled && !panel.Visible, 30000));
                Assert.DoesNotContain(frame.Events.GetRange(events, frame.Events.Count - events), e => e.StartsWith("UserDialog"));
                Assert.Equal("1", Inner<TextBox>(Find<Control>(view, "sgDcLevel")).Text);
                Assert.Equal("1;0", bus.Devices[0].GetVvo(true, 85, "0") + ";" + bus.Devices[0].GetVvo(true, 85, "1"));
            }
        }

        // The device trend page's load from the device (P2: the trend read, which the example bus does not hold;
        // P3: no action given, the job ends at once) blocks the view until the job's result comes.
        [Theory]
        [InlineData("10061", "plics10061.xml", "LT-101")]
        [InlineData("10162", "p3_10162.xml", "LT-300")]
        public void DeviceTrendLoadFreesTheViewWhenItEnds(string type, string busFile, string deviceTag)
        {
            Control view = online(type, busFile);
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Button apply = Find<Button>(view, "cmdApply");
                Assert.True(Frame.WaitFor(() => First<TextBox>(Find<Panel>(view, "panelPage"), deviceTag) != null && apply.Enabled, 30000), string.Join("\n", frame.Events));
                ShowPage(view, "Device trend");
                Button load = Find<Button>(view, "btLoadFromDevice");
                load.PerformClick();
                Assert.False(apply.Enabled);
                Assert.True(Frame.WaitFor(() => load.Enabled && apply.Enabled && !Find<Control>(view, "panelCommunication").Visible, 30000));
            }
        }

        // Simulation (10169): a second click on activate before the device's reply sends no second request; the
        // simulation runs once the reply came, and the button is free again to end it.
        [Fact]
        public void SimulationActivatedByADoubleClickRuns()
        {
            Control view = online("10169", "fmcw10169.xml");
            using (Form form = UserInterfaceHost.Window(view.Parent, "test"))
            {
                form.Show();
                Assert.True(Frame.WaitFor(() => Find<Button>(view, "cmdApply").Enabled, 30000), string.Join("\n", frame.Events));
                ShowPage(view, "Simulation");
                // the page may be built anew: its button is looked up each time
                Func<ZALVAREN.EddDtmSuite.sgControls.sgButton> activate = () => Find<ZALVAREN.EddDtmSuite.sgControls.sgButton>(view, "sgCmdActivate");
                Assert.True(Frame.WaitFor(() => activate().ButtonText != "aktivieren", 30000));   // the device's values came
                string activateText = activate().ButtonText;
                Inner<Button>(activate()).PerformClick();
                Inner<Button>(activate()).PerformClick();
                Assert.True(Frame.WaitFor(() => activate().Enabled && !Find<Control>(view, "panelAction").Visible, 30000));
                Assert.NotEqual(activateText, activate().ButtonText);
            }
        }

        [Theory]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(9)]
        [InlineData(15)]
        [InlineData(17)]
        public void FunctionOpensMainView(int functionId)
        {
            Assert.Equal("MainView", open(functionId).GetType().Name);
        }

        // The user-value bar graph places its scale like its bar: with the range 0..50 the tick of 50 is at the
        // bar's full length (xPos0 + dx100 = 33 + 256 at the width 324).
        [Fact]
        public void UserValueBarGraphScaleFollowsItsRange()
        {
            using (var graph = new ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphUserValueH { Width = 324, Height = 36 })
            using (var image = new System.Drawing.Bitmap(324, 36))
            {
                graph.MinVal = 0;
                graph.MaxVal = 50;
                graph.DrawToBitmap(image, new System.Drawing.Rectangle(0, 0, 324, 36));
                Assert.Contains(new[] { 288, 289, 290, 291 }, x => image.GetPixel(x, 10).R == 192);
            }
        }
    }
}
