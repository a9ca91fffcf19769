/*
 * Final page of a linearization wizard. initPage takes the table manager from the navigator and
 * the function set for the context's namespace, then fills a rich-text box with a summary of
 * units, vessel dimensions, adjustment and scaling. ValidatePage writes those values into device
 * variables, copies the percent table into the LinTabX and LinTabY arrays, and stores a
 * mode-dependent content string in LinTabX. Both methods use ltm and func, which are assigned only
 * in initPage, so initPage has to run first.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

    using ZALVAREN.EddDtmSuite.Runtime.Controls;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;

    /// <summary>
    /// Summary for Final Page
    /// </summary>
    public class LinAssiFinalBar80 : AssistentPageBase
    {
        /// <summary>
        /// Table manager taken from the navigator in initPage. It supplies the heights, scale ends,
        /// format, unit and percent table that this page shows and writes.
        /// </summary>
        private LinTabManagerBar ltm;

        /// <summary>
        /// Device function set for the context's namespace, assigned in initPage and used for
        /// parameter names, formatting and unit lists.
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3BarFunctions func;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Builds the labels and the rich-text box; nothing is shown until initPage runs.
        /// </summary>
        public LinAssiFinalBar80()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label labelInfo1;
        private ZALVAREN.EddDtmSuite.Runtime.Controls.RTBox rtBox1;
        private System.Windows.Forms.Label labelInfo2;

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelInfo1 = new System.Windows.Forms.Label();
            this.rtBox1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.RTBox();
            this.labelInfo2 = new System.Windows.Forms.Label();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.labelInfo2);
            this.panelPicture.Controls.Add(this.labelInfo1);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(592, 48);
            // 
            // panelEdit
            // 
            this.panelEdit.BackColor = System.Drawing.Color.White;
            this.panelEdit.Controls.Add(this.rtBox1);
            this.panelEdit.Location = new System.Drawing.Point(0, 80);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 392);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // labelInfo1
            // 
            this.labelInfo1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelInfo1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelInfo1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labelInfo1.Location = new System.Drawing.Point(16, 8);
            this.labelInfo1.Name = "labelInfo1";
            this.labelInfo1.Size = new System.Drawing.Size(560, 16);
            this.labelInfo1.TabIndex = 0;
            this.labelInfo1.Text = "Der Assistent hat nun alle erforderlichen Daten für das Einrichten Ihrer Anwendun" +
    "g gesammelt:";
            // 
            // rtBox1
            // 
            this.rtBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtBox1.Location = new System.Drawing.Point(16, 8);
            this.rtBox1.Name = "rtBox1";
            this.rtBox1.Size = new System.Drawing.Size(560, 368);
            this.rtBox1.TabIndex = 1;
            // 
            // labelInfo2
            // 
            this.labelInfo2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelInfo2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelInfo2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labelInfo2.Location = new System.Drawing.Point(16, 32);
            this.labelInfo2.Name = "labelInfo2";
            this.labelInfo2.Size = new System.Drawing.Size(560, 16);
            this.labelInfo2.TabIndex = 1;
            this.labelInfo2.Text = "Mit Fertigstellen werden alle im DTM geänderten Daten ins Gerät übernommen";
            // 
            // MetFinal
            // 
            this.Name = "MetFinal";
            this.Size = new System.Drawing.Size(592, 472);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Shows the summary of the navigator's table.
        /// </summary>
        protected override bool initPage()
        {
        	// Casting to LinearizationNavigatorBar80 throws if the page is hosted by any other
        	// navigator type.
        	ltm = ((LinearizationNavigatorBar80)navigator).Ltm;
        	// Casting to P3BarFunctions throws if the namespace resolves to a different function
        	// class.
        	func = (ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3BarFunctions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
        	showLinSettings();
        	return true;
        }

        public override bool ValidatePage()
        {
            // showLinSettings uses the same format code, so the written heights match the
            // displayed ones.
            int Fmt = func.FormatInfoDeviceUnit(arg);

            // Each height is formatted and then parsed back to float, so the device receives the
            // rounded value the user saw, not the raw double.
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameMinPhysicalValue()), float.Parse(func.GetFormatedValue(ltm.AdjHeight0, Fmt)));
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameMaxPhysicalValue()), float.Parse(func.GetFormatedValue(ltm.AdjHeight100, Fmt)));
            // The percent range is always written as the fixed range 0 to 100.
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameMinPercentValue()), 0.0f);
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameMaxPercentValue()), 100.0f);
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameMinScale(arg)), ltm.Scale0);
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameMaxScale(arg)), ltm.Scale100);
            ChangeVariable(arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance"), ltm.SocketH);
            ChangeVariable(arg.Variables.GetVariable("LinarizationCurve_VesselHeight"), ltm.VesselH);
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)), ltm.ScalingFormat);
            ChangeVariable(arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)), ltm.ScalingUnit);

            // Only HART devices get the scaling unit group selection.
            if (func.IsHart(arg))
                func.SetScalingUnitGroupSel(arg);

            InstanceVariableArray IaLinTableX = (InstanceVariableArray)arg.Variables.GetVariable("LinTabX");
            InstanceVariableArray IaLinTableY = (InstanceVariableArray)arg.Variables.GetVariable("LinTabY");

            // Iterates over LinTabX's element count and looks up LinTabY by the same index, so
            // LinTabY needs an element for every LinTabX index.
            for (int k = 0; k < IaLinTableX.Variables.Count; k++)
            {
                InstanceVariable Iv = IaLinTableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(IaLinTableX.ID, k));
                // With a percent table of 5 points, entries k=1..3 take points 1..3, k=0 is forced
                // to 0, and k=4 onward is filled with 100. The last table point is therefore never
                // copied, and unused elements are padded with 100.
                if (k < ltm.PercentTable.Pts.Count - 1)
                    Iv.ValueDbl = k == 0 ? 0 : ltm.PercentTable.Pts[k].X;
                else
                    Iv.ValueDbl = 100.0;
                // Each element gets vma_TagID, the status that showLinSettings checks on the
                // device unit variable.
                Iv.Status = DtmLibrary.DtmMethodsBase.vma_TagID;

                Iv = IaLinTableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(IaLinTableY.ID, k));
                if (k < ltm.PercentTable.Pts.Count - 1)
                    Iv.ValueDbl = k == 0 ? 0 : ltm.PercentTable.Pts[k].Y;
                else
                    Iv.ValueDbl = 100.0;
                Iv.Status = DtmLibrary.DtmMethodsBase.vma_TagID;
            }
            // The arrays themselves are tagged as well, not only their elements.
            IaLinTableX.Status = DtmLibrary.DtmMethodsBase.vma_TagID;
            IaLinTableY.Status = DtmLibrary.DtmMethodsBase.vma_TagID;

            // For TankCalculation, the serialized tank is stored as LinTabX's string value. The
            // other modes replace it with an empty element naming the mode, and if no mode
            // matches, the value stays unchanged.
            if ((navigator as LinearizationNavigatorBar80).LinearizationMode == LinearizationNavigatorBar80.LinTableMode.TankCalculation)
            {
                // Tabelle von Behälter generieren
                string TableContentString = (navigator as LinearizationNavigatorBar80).tank.Serialize();
                IaLinTableX.ValueStr = TableContentString;
            }
            if ((navigator as LinearizationNavigatorBar80).LinearizationMode == LinearizationNavigatorBar80.LinTableMode.OfflineTable)
            {
                // Behälter leeren
                string TableContentString = @"<OfflineCurve/>";
                // Tabelle Behälterberechnung löschen
                IaLinTableX.ValueStr = TableContentString;
            }
            if ((navigator as LinearizationNavigatorBar80).LinearizationMode == LinearizationNavigatorBar80.LinTableMode.PercentTable)
            {
                string TableContentString = @"<PercentCurve/>";
                // Tabelle Behälterberechnung löschen
                IaLinTableX.ValueStr = TableContentString;
            }
            if ((navigator as LinearizationNavigatorBar80).LinearizationMode == LinearizationNavigatorBar80.LinTableMode.OnlineTable)
            {
                string TableContentString = @"<OnlineCurve/>";
                // Tabelle Behälterberechnung löschen
                IaLinTableX.ValueStr = TableContentString;
            }

            // Always returns true; an exception from a parse or a cast escapes instead of
            // returning false.
            return true;
        }

        /// <summary>
        /// Compares after casting to float, so double differences below float precision do not
        /// count. Only a value that actually changes is marked through SetOfflineChanged.
        /// </summary>
        private void ChangeVariable(InstanceVariable var, float val)
        {
            if ((float)var.ValueDbl != val)
            {
                var.ValueDbl = val;
                var.SetOfflineChanged();
            }
        }

        /// <summary>
        /// Rebuilds the summary from scratch. Heading lines pass "300" and value lines "600;4000"
        /// as the second argument to Add.
        /// </summary>
        private void showLinSettings()
        {
            RtSection sec;

            UnitList ul = func.GetUnitList(arg);
            string Unit = ul.Unit(arg.Variables.GetVariable(func.GetParNameDeviceUnit()).ValueInt);
            string DensityUnit = ul.Unit(arg.Variables.GetVariable("DeviceUnits_DensityUnit").ValueInt);
            string ext = "\t";
            string next = "\n";
            int fmt = func.FormatInfoDeviceUnit(arg);

            rtBox1.Clear();

            // The unit and density block appears only when the device unit variable carries the
            // vma_TagID status.
            if (arg.Variables.GetVariable(func.GetParNameDeviceUnit()).Status == DtmMethodsBase.vma_TagID)
            {
                sec = rtBox1.Add(next, "");
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2906") + next, "300");
                sec.Bold = true;
                sec = rtBox1.Add(ext + arg.Dictionary.Text("hugo_sId_130523_074459") + ext + Unit + next, "600;4000");
                sec = rtBox1.Add(ext + arg.Dictionary.Text("1104") + ext + DensityUnit + next, "600;4000");
                // The density value is formatted with 3 instead of the device unit's format code.
                sec = rtBox1.Add(ext + arg.Dictionary.Text("hugo_sId_130529_130904") + ext + func.GetFormatedValue(arg.Variables.GetVariable("ConfigLevelMeasuring_DensityConfigValue").ValueDbl, 3) + " " + DensityUnit + next, "600;4000");
            }

            sec = rtBox1.Add(next, "");

            // Vessel section: the socket height and vessel height from ltm, in the device unit.
            sec = rtBox1.Add(ext + arg.Dictionary.Text("kurt_sId_121114_160359") + next, "300");
            sec.Bold = true;

            sec = rtBox1.Add(ext + arg.Dictionary.Text("hugo_sId_130319_112538") + ext + func.GetFormatedValue(ltm.SocketH, fmt) + " " + Unit + next, "600;4000");
            sec = rtBox1.Add(ext + arg.Dictionary.Text("hugo_sId_130319_114939") + ext + func.GetFormatedValue(ltm.VesselH, fmt) + " " + Unit + next, "600;4000");

            sec = rtBox1.Add(next, "");

            sec = rtBox1.Add(ext + arg.Dictionary.Text("3501") + next, "300");
            sec.Bold = true;

            // The 100 % line comes before the 0 % line. The physical-value labels are chosen by
            // func for the current device.
            sec = rtBox1.Add(ext + arg.Dictionary.Text("e24") + ext + "100 %" + next, "600;4000");
            sec = rtBox1.Add(ext + arg.Dictionary.Text(func.SetAdjustLabelIdMaxPhys(arg)) + ext + func.GetFormatedValue(ltm.AdjHeight100, fmt) + " " + Unit + next, "600;4000");
            sec = rtBox1.Add(ext + arg.Dictionary.Text("e23") + ext + "0 %" + next, "600;4000");
            sec = rtBox1.Add(ext + arg.Dictionary.Text(func.SetAdjustLabelIdMinPhys(arg)) + ext + func.GetFormatedValue(ltm.AdjHeight0, fmt) + " " + Unit + next, "600;4000");

            sec = rtBox1.Add(next, "");
            sec = rtBox1.Add(ext + arg.Dictionary.Text("3904") + next, "300");
            sec.Bold = true;

            // HART devices show the scaling from ltm. All other devices also show channel,
            // linearization type and the scale range read from the PA_FB1 variables.
            if (func.IsHart(arg))
            {
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2607") + ext + ul.Unit(ltm.ScalingUnit) + next, "600;4000");
                // With ScalingFormat 2, "#.##" is shown as the format, and "0.00" prints Scale0 =
                // 5 as "5.00".
                string f = @"#." + new string('#', ltm.ScalingFormat);
                sec = rtBox1.Add(ext + arg.Dictionary.Text("4616") + ext + f + next, "600;4000");
                f = @"0." + new string('0', ltm.ScalingFormat);
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2623") + ext + ltm.Scale0.ToString(f) + " " + ul.Unit(ltm.ScalingUnit) + next, "600;4000");
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2624") + ext + ltm.Scale100.ToString(f) + " " + ul.Unit(ltm.ScalingUnit) + next, "600;4000");
            }
            else
            {
                sec = rtBox1.Add(ext + arg.Dictionary.Text("3903") + ext + DocumentationUtil.FormattedVariableValue("PA_FB1_Channel_Channel", arg) + next, "600;4000");
                // The low and high scale lines use the stored variable strings and
                // PA_FB1_PvScaleUnit, while the lines further down use ltm's values and
                // ScalingUnit.
                int ScaleUnit = func.PA_FB1_PvScaleUnit(arg);
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2227") + ext + arg.Variables.GetVariable("PA_FB1_PVScale_LoScale").ValueStr + " " + ul.Unit(ScaleUnit) + next, "600;4000");
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2228") + ext + arg.Variables.GetVariable("PA_FB1_PVScale_HiScale").ValueStr + " " + ul.Unit(ScaleUnit) + next, "600;4000");

                sec = rtBox1.Add(ext + arg.Dictionary.Text("hugo_sId_320") + ext + DocumentationUtil.FormattedVariableValue("PA_FB1_LinType_LinType", arg) + next, "600;4000");
                sec = rtBox1.Add(ext + arg.Dictionary.Text("hugo_sId_319") + ext + ul.Unit(ltm.ScalingUnit) + next, "600;4000");
                string f = @"#." + new string('#', ltm.ScalingFormat);
                sec = rtBox1.Add(ext + arg.Dictionary.Text("otto_sId_490") + ext + f + next, "600;4000");
                f = @"0." + new string('0', ltm.ScalingFormat);
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2229") + ext + ltm.Scale0.ToString(f) + " " + ul.Unit(ltm.ScalingUnit) + next, "600;4000");
                sec = rtBox1.Add(ext + arg.Dictionary.Text("2230") + ext + ltm.Scale100.ToString(f) + " " + ul.Unit(ltm.ScalingUnit) + next, "600;4000");
            }

            // Called once after all sections are added, so the box shows the complete text.
            rtBox1.RefreshText();
        }
    }
}
