using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class LinearisationAssistantTests
    {
        // The variables the linearisation pages read and write (FMCW names, HART, unit m = 45).
        internal static DtmMethodArgument Arg()
        {
            InstanceVariables data = new InstanceVariables();
            data.Variables.Add(new InstanceVariableArray("LinTabX", InstanceVariables.InstanceDataTypes.Real, 33));
            data.Variables.Add(new InstanceVariableArray("LinTabY", InstanceVariables.InstanceDataTypes.Real, 33));
            foreach (string name in new[] { "Level_AdjustmentData_MinPhysicalValue", "Level_AdjustmentData_MaxPhysicalValue",
                "Level_AdjustmentData_MinPercentValue", "Level_AdjustmentData_MaxPercentValue", "Level_Scaling_MinScaledValue",
                "Level_Scaling_MaxScaledValue", "LinarizationCurve_SensorZeroToVesselTopDistance", "LinarizationCurve_VesselHeight", "LinarizationCurve_IntermediateHeight" })
                data.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Real));
            foreach (string name in new[] { "Level_Scaling_ScalingUnit", "Level_Scaling_DecimalPlacesDisplay", "DeviceUnits_PhysicalValueUnit" })
                data.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int));
            data.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt = 45;
            data.GetVariable("Level_Scaling_ScalingUnit").ValueInt = 43;
            data.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl = 0.5;
            data.GetVariable("LinarizationCurve_VesselHeight").ValueDbl = 2;
            data.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl = 2.5;
            data.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl = 0.5;
            data.GetVariable("Level_AdjustmentData_MaxPercentValue").ValueDbl = 100;
            DtmContext context = new DtmContext { DeviceTypeId = "20063", FunctionNameSpace = "P3FMCW" };
            // An empty text storage: every text shows as its id, so list entries stay distinct.
            TextProvider texts = new TextProvider("");
            texts.LoadTextStorage(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("<TextCollection/>")));
            return new DtmMethodArgument(data, context, texts);
        }

        // Creates the page of the current step and puts it into the shown host as the assistant does.
        internal static AssistentPageBase Page(AssiNavigator nav, DtmMethodArgument arg, Form host)
        {
            AssistentPageBase page = (AssistentPageBase)nav.getPageControl();
            host.Controls.Clear();
            host.Controls.Add(page);
            Assert.True(page.InitPage(arg, new ViewSettings(), nav.CurrentStep, nav));
            return page;
        }

        static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        // Types into the edit box of an sg text box, as the user does (raises ValueChanged).
        static void Type(Control root, string name, string text)
        {
            Find<Control>(root, name).Controls.OfType<TextBox>().Single().Text = text;
        }

        // Goes from the first page through the tank calculation steps to the final page, with a
        // standing cylinder (1 m, 2 m long, dished ends) and a fading out range of 0.2 m at the top.
        static AssistentPageBase CalculateCylinder(AssiNavigator nav, System.Func<TankDefinitionBase> tank, DtmMethodArgument arg, Form host, string modeButton)
        {
            AssistentPageBase page = Page(nav, arg, host);
            Find<RadioButton>(page, modeButton).Checked = true;
            foreach (string step in new[] { "selection", "center", "top", "bottom", "table", "emptyDistance", "fadingOutRangeT", "final" })
            {
                Assert.True(page.ValidatePage());
                nav.NextStep(arg);
                Assert.Equal(step, nav.CurrentStep.Name);
                if (step == "center")
                {
                    TankDefinitionSt st = (TankDefinitionSt)tank();
                    st.Unit = "m";
                    st.InnerDia = 1;
                    st.CentralHeight = 2;
                }
                page = Page(nav, arg, host);
                if (step == "fadingOutRangeT")
                    Find<ZALVAREN.EddDtmSuite.sgControls.sgTextBox>(page, "sgTextBoxDistanzA").CurrentValue = "0.2";
            }
            return page;
        }

        // An offline table navigator standing at the table step for the given tank.
        static LinearizationNavigator AtTableStep(DtmMethodArgument arg, TankDefinitionBase tank)
        {
            LinearizationNavigator nav = new LinearizationNavigator(arg, "StartLinearizationAssistent");
            nav.Initialize(arg);
            nav.LinearizationMode = (int)LinearizationNavigator.LinTableMode.OfflineTable;
            nav.tank = tank;
            while (nav.CurrentStep.Name != "table")
                nav.NextStep(arg);
            return nav;
        }

        // Tank calculation mode: a standing cylinder (1 m, 2 m long, dished ends) is edited, its table
        // calculated, the empty distance and a fading out range of 0.2 m at the top set; the final
        // page writes the table and the adjustment into the data set and the assistant asks for
        // the download.
        [Fact]
        public void TankCalculationWritesTableAndAdjustmentForDownload()
        {
            DtmMethodArgument arg = Arg();
            LinearizationNavigator nav = new LinearizationNavigator(arg, "StartLinearizationAssistent");
            nav.Initialize(arg);
            using (Form host = new Form { Width = 1000, Height = 800 })
            {
            host.Show();
            AssistentPageBase page = CalculateCylinder(nav, () => nav.tank, arg, host, "radioButtonOffline");
            Assert.True(nav.CurrentStep.LastStep);
            Assert.True(page.ValidatePage());

            InstanceVariables data = arg.Variables;
            Assert.Equal(nav.tank.HTotal + 0.5, data.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl, 3);
            Assert.Equal(0.7, data.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl, 3);
            InstanceVariableArray x = (InstanceVariableArray)data.GetVariable("LinTabX"), y = (InstanceVariableArray)data.GetVariable("LinTabY");
            for (int i = 1; i < 33; i++)
            {
                Assert.True(x.Variables[i].ValueDbl > x.Variables[i - 1].ValueDbl);
                Assert.True(y.Variables[i].ValueDbl > y.Variables[i - 1].ValueDbl);
            }
            Assert.Equal(100.0, y.Variables[32].ValueDbl, 3);
            Assert.Equal(InstanceVariables.InstanceDataStatusTypes.validModified, x.Status);
            Assert.StartsWith("<", x.ValueStr);
            Assert.Equal(AssiNavigator.DownloadRequestMode.yes, nav.DownloadRequest);
            }
        }

        // Online table: after the scaling a new table is started from the empty distance (2.5 m);
        // each point taken (here by manual height) goes to the device at once as the
        // "LinearizationAssiDownload" job with the table in percent of height and volume.
        [Fact]
        public void OnlineVolumeTableSendsEachPointAsLinearisationDownload()
        {
            DtmMethodArgument arg = Arg();
            arg.Context.ConnectionState = DtmContext.ConnectionStates.Online;
            LinearizationNavigator nav = new LinearizationNavigator(arg, "StartLinearizationAssistent");
            nav.Initialize(arg);
            using (Form host = new Form { Width = 1000, Height = 800 })
            {
                host.Show();
                AssistentPageBase page = Page(nav, arg, host);
                Find<RadioButton>(page, "radioButtonOnline").Checked = true;
                foreach (string step in new[] { "volSelection", "volScaling", "volAdjustment", "volTable" })
                {
                    Assert.True(page.ValidatePage());
                    nav.NextStep(arg);
                    Assert.Equal(step, nav.CurrentStep.Name);
                    page = Page(nav, arg, host);
                    if (step == "volAdjustment")
                        Find<ZALVAREN.EddDtmSuite.sgControls.sgTextBox>(page, "sgTextBoxDistanzB").CurrentValue = "2.5";
                }
                string job = null;
                page.OnAction += delegate (object sender, string id, string data, ref string result) { if (id == "LinearizationAssiDownload") job = data; };
                Find<RadioButton>(page, "radioButtonManualValue").Checked = true;
                foreach (string[] point in new[] { new[] { "1", "500" }, new[] { "2", "1000" } })
                {
                    Type(page, "sgTextBoxManualHeight", point[0]);
                    Type(page, "sgTextBoxNewVolume", point[1]);
                    Find<Button>(page, "buttonImport").PerformClick();
                }

                InstanceVariables sent = LinearizationAssiDownloadData.DeSerialize(job).Variables;
                InstanceVariableArray x = (InstanceVariableArray)sent.GetVariable("LinTabX"), y = (InstanceVariableArray)sent.GetVariable("LinTabY");
                Assert.Equal(new[] { 0.0, 50.0, 100.0, 100.0 }, x.Variables.Cast<InstanceVariable>().Take(4).Select(v => v.ValueDbl));
                Assert.Equal(new[] { 0.0, 50.0, 100.0, 100.0 }, y.Variables.Cast<InstanceVariable>().Take(4).Select(v => v.ValueDbl));
                // The first point moved the 100 % adjustment to its height (1 m, 1.5 m from the sensor).
                Assert.Equal(1.5, sent.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl, 3);
                Assert.Equal(500.0, sent.GetVariable("Level_Scaling_MaxScaledValue").ValueDbl, 3);
            }
        }

        // The table step calculates the edited tank into the navigator's table: for a standing
        // cylinder with two dished ends, a lying cylinder and a sphere (unit m, volumes in m³) the
        // table rises monotonically and its last point holds the full volume. A negative diameter
        // keeps the centre step from being left.
        [Fact]
        public void TankTableEndsAtTheFullVolumeAndInvalidDiameterIsRefused()
        {
            TankDefinitionSt st = new TankDefinitionSt { Unit = "m", InnerDia = 1, CentralHeight = 2 };
            TankDefinitionLy ly = new TankDefinitionLy { Unit = "m", InnerDia = 2, CentralHeight = 3 };
            TankDefinitionSphere sphere = new TankDefinitionSphere { Unit = "m", InnerDia = 2 };
            using (Form host = new Form { Width = 1000, Height = 800 })
            {
                host.Show();
                foreach (TankDefinitionBase tank in new TankDefinitionBase[] { st, ly, sphere })
                {
                    DtmMethodArgument arg = Arg();
                    LinearizationNavigator nav = AtTableStep(arg, tank);
                    Page(nav, arg, host);
                    var pts = nav.Ltm.ScaledTable.Pts;
                    for (int i = 1; i < pts.Count; i++)
                        Assert.True(pts[i].Y > pts[i - 1].Y && pts[i].X > pts[i - 1].X);
                    Assert.Equal(tank.Vol_100, pts[pts.Count - 1].Y, 1e-4 * tank.Vol_100);
                    Assert.Equal(tank.HTotal, pts[pts.Count - 1].X, 3);
                }

                DtmMethodArgument arg2 = Arg();
                LinearizationNavigator nav2 = new LinearizationNavigator(arg2, "StartLinearizationAssistent");
                nav2.Initialize(arg2);
                nav2.LinearizationMode = (int)LinearizationNavigator.LinTableMode.OfflineTable;
                nav2.NextStep(arg2);
                nav2.NextStep(arg2);
                Assert.Equal("center", nav2.CurrentStep.Name);
                AssistentPageBase page = Page(nav2, arg2, host);
                Type(page, "txtDia", "-1");
                Assert.False(page.ValidatePage());
                Type(page, "txtDia", "1000");
                Assert.True(page.ValidatePage());
            }
        }

        // Percent table: after a row is deleted, an edit of the last row changes the last point of the
        // shrunk table.
        [Fact]
        public void PercentTableEditAfterDeletingARowChangesTheLastPoint()
        {
            DtmMethodArgument arg = Arg();
            LinearizationNavigator nav = new LinearizationNavigator(arg, "StartLinearizationAssistent");
            nav.Initialize(arg);
            nav.LinearizationMode = (int)LinearizationNavigator.LinTableMode.PercentTable;
            nav.NextStep(arg);
            Assert.Equal("percTable", nav.CurrentStep.Name);
            for (int i = 0; i < 4; i++)
                nav.Ltm.AddScaledTablePoint(0.5f * i, i);
            using (Form host = new Form { Width = 1000, Height = 800 })
            {
                host.Show();
                AssistentPageBase page = Page(nav, arg, host);
                Assert.IsType<LinAssiPercentTable>(page);
                System.Data.DataTable table = Find<DataGridWithVertScrollBar>(page, "dataGrid1").DataTableSource;
                var pts = nav.Ltm.ScaledTable.Pts;
                int count = pts.Count;
                Assert.True(count >= 3);
                table.Rows[1].Delete();
                Assert.Equal(count - 1, pts.Count);
                table.Rows[table.Rows.Count - 1][1] = 5.0;
                Assert.Equal(count - 1, pts.Count);
                Assert.Equal(5f, pts[pts.Count - 1].Y);
            }
        }

        // Print on the table step of the tank calculation: the tank document is written and the
        // viewer ViewAndPrint, found in the context's viewer path, is started with it.
        [Fact]
        public void PrintFromTankPageStartsTheViewerWithTheTankDocument()
        {
            string viewer = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "viewer" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(viewer);
            string exe = System.IO.Path.Combine(viewer, "ViewAndPrint.exe"), args = System.IO.Path.Combine(viewer, "args.txt");
            System.IO.File.WriteAllText(exe, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();

            DtmMethodArgument arg = Arg();
            arg.Context.ViewerPath = viewer;
            LinearizationNavigator nav = AtTableStep(arg, new TankDefinitionSphere { Unit = "m", InnerDia = 2 });
            using (Form host = new Form { Width = 1000, Height = 800 })
            {
                host.Show();
                ToolBar tools = Find<ToolBar>(Page(nav, arg, host), "tools");
                ToolBarButton print = tools.Buttons.Cast<ToolBarButton>().Single(b => (string)b.Tag == "print");
                typeof(ToolBar).GetMethod("OnButtonClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(tools, new object[] { new ToolBarButtonClickEventArgs(print) });
            }
            for (int i = 0; i < 100 && !System.IO.File.Exists(args); i++) System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(100);
            ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation.Navigation document;
            using (var reader = new System.IO.StreamReader(System.IO.File.ReadAllText(args).Trim()))
                document = (ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation.Navigation)new System.Xml.Serialization.XmlSerializer(
                    typeof(ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation.Navigation)).Deserialize(reader);
            Assert.NotNull(document.Items.GetItemByName("TankDefinition"));
        }

        // Bar80 (pressure) tank calculation: the same steps with the socket height instead of the
        // empty distance; the final page writes the adjustment as heights above the sensor and the
        // table, and the assistant asks for the download.
        [Fact]
        public void Bar80TankCalculationWritesTableAndAdjustmentHeights()
        {
            DtmMethodArgument arg = Arg();
            arg.Context.FunctionNameSpace = "P3Bar";
            arg.Context.DeviceTypeId = "10061";
            P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace("P3Bar");
            foreach (string name in new[] { f.GetParNameMinPhysicalValue(), f.GetParNameMaxPhysicalValue(), f.GetParNameMinScale(arg), f.GetParNameMaxScale(arg) })
                if (arg.Variables.GetVariable(name) == null)
                    arg.Variables.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Real));
            foreach (string name in new[] { "UserDefinedUnitPressure_UnitName", "UserDefinedUnitFlow_UnitName" })
                arg.Variables.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Ascii));
            foreach (string name in new[] { f.GetParNameScalingUnit(arg), f.GetParNameScalingFormat(arg), f.GetParNameDeviceUnit(), "ApplicationConfigPressure_ActiveApplication", "DeviceUnits_DensityUnit", "Scaling_ScalingUnit", "UnitGroup_ScalingUnitGroup" })
                if (arg.Variables.GetVariable(name) == null)
                    arg.Variables.Variables.Add(new InstanceVariable(name, InstanceVariables.InstanceDataTypes.Int));
            arg.Variables.GetVariable(f.GetParNameDeviceUnit()).ValueInt = 45;
            arg.Variables.GetVariable(f.GetParNameScalingUnit(arg)).ValueInt = 43;
            LinearizationNavigatorBar80 nav = new LinearizationNavigatorBar80(arg, "StartLinearizationBar80Assistent");
            nav.Initialize(arg);
            using (Form host = new Form { Width = 1000, Height = 800 })
            {
                host.Show();
                AssistentPageBase page = CalculateCylinder(nav, () => nav.tank, arg, host, "radioButtonTankCalculation");
                Assert.True(page.ValidatePage());
                // The sensor sits 0.5 m above the bottom: 0 % at the bottom, 100 % 0.2 m below the top.
                Assert.Equal(-0.5, arg.Variables.GetVariable(f.GetParNameMinPhysicalValue()).ValueDbl, 3);
                Assert.Equal(nav.tank.HTotal - 0.7, arg.Variables.GetVariable(f.GetParNameMaxPhysicalValue()).ValueDbl, 3);
                InstanceVariableArray y = (InstanceVariableArray)arg.Variables.GetVariable("LinTabY");
                for (int i = 1; i < 33; i++)
                    Assert.True(y.Variables[i].ValueDbl > y.Variables[i - 1].ValueDbl);
                Assert.Equal(AssiNavigator.DownloadRequestMode.yes, nav.DownloadRequest);
            }
        }
    }
}
