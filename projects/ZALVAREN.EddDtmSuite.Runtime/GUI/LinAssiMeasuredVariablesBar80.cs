/*
 * A wizard page binds the physical unit, density unit and medium density to device parameters, and
 * blocks the step forward unless the chosen unit is a distance unit. initPage and every
 * ValueChanged handler end in UpdateControls, which refreshes the controls, sets the navigator's
 * block flag, reports the data change and rebuilds the physical unit list. ValidatePage then reads
 * the adjustment, scaling, vessel and table variables from arg and fills a fresh LinTabManagerBar.
 * The navigator receives this manager, and it is shaped with CalculateToScaledTank.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Wizard page for the physical unit, density unit and medium density. On confirmation it fills
	/// the linearization table model.
	/// </summary>
	public class LinAssiMeasuredVariablesBar80 : AssistentPageBase
	{
		private System.Windows.Forms.PictureBox pictureArea;
		private sgNote sgNotePicArea;
        /// <summary>
        /// Replaced on each ValidatePage call, and the same instance is set on the navigator.
        /// </summary>
        private LinTabManagerBar ltm;
		private sgDropdownListAssistent sgDropdownListPhysicalUnit;
		private sgDropdownListAssistent sgDropdownListDensityUnit;
		private sgTextBoxAssistent sgTextBoxDensityMedium;

        /// <summary>
        /// Supplies the parameter names, the unit list and the distance-unit check used throughout
        /// the page.
        /// </summary>
        private P3BarFunctions func = new P3BarFunctions();

		private Container components = null;

		public LinAssiMeasuredVariablesBar80()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Places the note and picture in panelPicture and the three edit controls in panelEdit,
		/// then wires each edit control's ValueChanged to its handler. The last SetChildIndex(…, 0)
		/// call puts sgNotePicArea at the top of the z-order, above pictureArea and the progress
		/// bar.
		/// </summary>
		private void InitializeComponent()
		{
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.sgNotePicArea = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.sgDropdownListPhysicalUnit = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
            this.sgDropdownListDensityUnit = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
            this.sgTextBoxDensityMedium = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.sgNotePicArea);
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(696, 200);
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNotePicArea, 0);
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.sgTextBoxDensityMedium);
            this.panelEdit.Controls.Add(this.sgDropdownListDensityUnit);
            this.panelEdit.Controls.Add(this.sgDropdownListPhysicalUnit);
            this.panelEdit.Location = new System.Drawing.Point(0, 232);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(696, 368);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(696, 32);
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // vvoProgressBar1
            // 
            this.vvoProgressBar1.Name = "vvoProgressBar1";
            this.vvoProgressBar1.Size = new System.Drawing.Size(696, 36);
            // 
            // pictureArea
            // 
            this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureArea.Location = new System.Drawing.Point(0, 36);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(696, 164);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 2;
            this.pictureArea.TabStop = false;
            // 
            // sgNotePicArea
            // 
            this.sgNotePicArea.ErrorTypes = default(ZALVAREN.EddDtmSuite.sgControls.ErrorType);
            this.sgNotePicArea.HelpLink = null;
            this.sgNotePicArea.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgNotePicArea.Label = "Derzeit ist unter...";
            this.sgNotePicArea.Location = new System.Drawing.Point(8, 80);
            this.sgNotePicArea.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNotePicArea.MeasValueStatusSymbolInfo = "";
            this.sgNotePicArea.Name = "sgNotePicArea";
            this.sgNotePicArea.Size = new System.Drawing.Size(624, 80);
            this.sgNotePicArea.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNotePicArea.TabIndex = 3;
            this.sgNotePicArea.ToolTip = null;
            this.sgNotePicArea.ToolTipStatus = null;
            // 
            // sgDropdownListPhysicalUnit
            // 
            this.sgDropdownListPhysicalUnit.CurrentValue = null;
            this.sgDropdownListPhysicalUnit.CurrentValueId = -1;
            this.sgDropdownListPhysicalUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgDropdownListPhysicalUnit.HelpLink = null;
            this.sgDropdownListPhysicalUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgDropdownListPhysicalUnit.Label = "Abgleicheinheit des Gerätes...";
            this.sgDropdownListPhysicalUnit.Location = new System.Drawing.Point(8, 32);
            this.sgDropdownListPhysicalUnit.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListPhysicalUnit.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListPhysicalUnit.Name = "sgDropdownListPhysicalUnit";
            this.sgDropdownListPhysicalUnit.Size = new System.Drawing.Size(624, 24);
            this.sgDropdownListPhysicalUnit.Sorted = false;
            this.sgDropdownListPhysicalUnit.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgDropdownListPhysicalUnit.TabIndex = 38;
            this.sgDropdownListPhysicalUnit.ToolTip = null;
            this.sgDropdownListPhysicalUnit.ToolTipStatus = null;
            this.sgDropdownListPhysicalUnit.ValueChanged += new System.EventHandler(this.sgDropdownListPhysicalUnit_ValueChanged);
            // 
            // sgDropdownListDensityUnit
            // 
            this.sgDropdownListDensityUnit.CurrentValue = null;
            this.sgDropdownListDensityUnit.CurrentValueId = -1;
            this.sgDropdownListDensityUnit.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgDropdownListDensityUnit.HelpLink = null;
            this.sgDropdownListDensityUnit.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgDropdownListDensityUnit.Label = "Dichteeinheit...";
            this.sgDropdownListDensityUnit.Location = new System.Drawing.Point(8, 64);
            this.sgDropdownListDensityUnit.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListDensityUnit.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListDensityUnit.Name = "sgDropdownListDensityUnit";
            this.sgDropdownListDensityUnit.Size = new System.Drawing.Size(624, 24);
            this.sgDropdownListDensityUnit.Sorted = false;
            this.sgDropdownListDensityUnit.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgDropdownListDensityUnit.TabIndex = 39;
            this.sgDropdownListDensityUnit.ToolTip = null;
            this.sgDropdownListDensityUnit.ToolTipStatus = null;
            this.sgDropdownListDensityUnit.ValueChanged += new System.EventHandler(this.sgDropdownListDensityUnit_ValueChanged);
            // 
            // sgTextBoxDensityMedium
            // 
            this.sgTextBoxDensityMedium.CurrentUnit = "";
            this.sgTextBoxDensityMedium.CurrentValue = null;
            this.sgTextBoxDensityMedium.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgTextBoxDensityMedium.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
            this.sgTextBoxDensityMedium.FormatInfo = 0;
            this.sgTextBoxDensityMedium.HelpLink = "ch03s11.html";
            this.sgTextBoxDensityMedium.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgTextBoxDensityMedium.Label = "Dichte Medium...";
            this.sgTextBoxDensityMedium.Location = new System.Drawing.Point(8, 96);
            this.sgTextBoxDensityMedium.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxDensityMedium.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxDensityMedium.Name = "sgTextBoxDensityMedium";
            this.sgTextBoxDensityMedium.Readonly = false;
            this.sgTextBoxDensityMedium.Size = new System.Drawing.Size(624, 24);
            this.sgTextBoxDensityMedium.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxDensityMedium.TabIndex = 40;
            this.sgTextBoxDensityMedium.ToolTip = null;
            this.sgTextBoxDensityMedium.ToolTipStatus = null;
            this.sgTextBoxDensityMedium.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgTextBoxDensityMedium.ValueChanged += new System.EventHandler(this.sgTextBoxDensityMedium_ValueChanged);
            // 
            // LinAssiMeasuredVariablesBar80
            // 
            this.Name = "LinAssiMeasuredVariablesBar80";
            this.Size = new System.Drawing.Size(696, 600);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Binds the physical unit, density unit and medium density to their device parameters.
        /// </summary>
        protected override bool initPage()
        {
        	// Each control is given a parameter name and the shared arg. UpdateControls then runs
        	// once, so the block flag and unit list are set before any edit.
        	sgDropdownListPhysicalUnit.Initialize("DeviceUnits_PhysicalValueUnit", arg);
        	sgDropdownListDensityUnit.Initialize("DeviceUnits_DensityUnit", arg);
        	sgTextBoxDensityMedium.Initialize("ConfigLevelMeasuring_DensityConfigValue", arg);
        	UpdateControls();
        	return true;
        }

        /// <summary>
        /// Always returns true. The cast of navigator requires a LinearizationNavigatorBar80; any
        /// other type throws InvalidCastException.
        /// </summary>
        public override bool ValidatePage()
		{
            // Every confirmation builds a new table manager and hands it to the navigator, so
            // nothing from an earlier pass carries over.
            ltm = new LinTabManagerBar();
            ((LinearizationNavigatorBar80)(navigator)).Ltm = ltm;

			// adjustment points
			double minLevel = 0.0,
				   maxLevel = 100.0;
			MetScanPrMethods mspm = new MetScanPrMethods();
			// The physical adjustment is normalized to a 0-100 % range; minLevel and maxLevel keep
			// 0 and 100 as their start values.
			mspm.NormalizePhysAdjTo100Percent(
				arg.Variables.GetVariable(func.GetParNameMinPhysicalValue()).ValueDbl,
				arg.Variables.GetVariable(func.GetParNameMaxPhysicalValue()).ValueDbl,
				arg.Variables.GetVariable(func.GetParNameMinPercentValue()).ValueDbl,
				arg.Variables.GetVariable(func.GetParNameMaxPercentValue()).ValueDbl,
				ref minLevel, ref maxLevel);
			// The normalized heights are narrowed from double to float, as are the scale and
			// vessel values below.
			ltm.AdjHeight0 = (float)minLevel;
			ltm.AdjHeight100 = (float)maxLevel;

			// scaling unit
			ltm.ScalingUnit = arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)).ValueInt;
			// The scaling parameter names depend on arg, so format and scale limits follow the
			// device's current configuration.
			ltm.ScalingFormat = arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)).ValueInt;
			ltm.Scale0 = (float)arg.Variables.GetVariable(func.GetParNameMinScale(arg)).ValueDbl;
			ltm.Scale100 = (float)arg.Variables.GetVariable(func.GetParNameMaxScale(arg)).ValueDbl;

			// tank
            ltm.SocketH = (float)arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl;
            ltm.VesselH = (float)arg.Variables.GetVariable("LinarizationCurve_VesselHeight").ValueDbl;

			// Beschreibung des Behälters
			if (ltm.AdjHeight100 == ltm.AdjHeight0)
				ltm.AdjHeight100 = ltm.AdjHeight0 + 1;
			// A vessel height of zero or below falls back to the adjusted span, e.g. heights 0.5
			// and 2.5 give a vessel height of 2.0.
			if (ltm.VesselH <= 0)
				ltm.VesselH = ltm.AdjHeight100 - ltm.AdjHeight0;

			// linearisation table
			InstanceVariableArray iaX = 
				(InstanceVariableArray)arg.Variables.GetVariable("LinTabX");
			// LinTabY is indexed with LinTabX's count, so it needs at least as many entries as
			// LinTabX.
			InstanceVariableArray iaY = 
				(InstanceVariableArray)arg.Variables.GetVariable("LinTabY");
			// Table points are copied by index, so LinTabY is read at the same positions as
			// LinTabX. The first X of 100 or more ends the table, and later entries are not passed
			// on.
			for (int indX = 0; indX < iaX.Variables.Count; ++indX)
			{
				float X = (float) iaX.Variables[indX].ValueDbl;
				float Y = (float) iaY.Variables[indX].ValueDbl;
				// For X values 0, 50, 100 and 20, the points at indices 0, 1 and 2 are passed. The
				// point with X = 100 is still included because the break comes after it, and index
				// 3 is never read.
				ltm.InitPercentTablePoint(X, Y, indX);
				if (X >= 100)
				{
					break;
				}
			}

			// calculate tank shape
			ltm.CalculateToScaledTank();

			return true;
		}

		public override string CallbackMessage(string messageType, object messageData)
		{
			// Every callback message is answered with "1".
			return("1");
		}

		/// <summary>
		/// The three controls are refreshed first, so the distance-unit check and the data-changed
		/// notification that follow run after the refresh.
		/// </summary>
		private void UpdateControls()
		{
            sgDropdownListPhysicalUnit.UpdateValue();
            sgDropdownListDensityUnit.UpdateValue();
            sgTextBoxDensityMedium.UpdateValue();
		
            // Stepping forward is blocked unless the chosen unit is a distance unit.
            if (func.IsDistanceUnit(arg))
                this.navigator.BlockStepForward = false;
            else
                this.navigator.BlockStepForward = true;

			base.onDataChanged();

            // The unit list is rebuilt after every value change, so the current device unit stays
            // selectable.
            InitPhysicalUnitList();
		}

        private void InitPhysicalUnitList()
        {
            // These HART unit codes are mapped to the active unit table before the device list is
            // filtered against them.
            int[] unitArr = {44, 45, 47, 48, 49};
            // Each code is overwritten in place with its code in the active unit table.
            for (int i = 0; i < unitArr.Length; i++)
                unitArr[i] = UnitList.GetUnitCodeFromHart(unitArr[i], arg.Context.TypeData.UnitTableSelection);

            SelectionList DeviceSettingUnSelectList = new SelectionList();
            DeviceSettingUnSelectList = func.PhysicalUnitList(arg);

            // The list is cleared first because this method runs on every update and Add would
            // otherwise repeat entries.
            sgDropdownListPhysicalUnit.Clear();

            for (int iDevSet = 0; iDevSet < DeviceSettingUnSelectList.Items.Count; ++iDevSet)
            {
                int iUnit = 0;
                for (; iUnit < unitArr.Length; iUnit++)
                {
                    // A device item is added when its NumValue matches a mapped code. Its Name
                    // becomes the entry id through Int32.Parse, which throws FormatException for a
                    // non-numeric name.
                    if (DeviceSettingUnSelectList.Items[iDevSet].NumValue == unitArr[iUnit])
                        sgDropdownListPhysicalUnit.Add(Int32.Parse(DeviceSettingUnSelectList.Items[iDevSet].Name), DeviceSettingUnSelectList.Items[iDevSet].Label);
                }
            }

            // Selecting by id leaves CurrentValueId at -1 when no entry carries that id, which the
            // check below relies on.
            int currUnit = arg.Variables.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt;
            sgDropdownListPhysicalUnit.CurrentValueId = currUnit;
            // If the device unit is not among the offered units, it is added as an extra entry so
            // the dropdown still shows it. The codes 243 and 32771 get a dictionary text rather
            // than a unit name.
            if (sgDropdownListPhysicalUnit.CurrentValueId == -1)
            {
                if (currUnit == 243 ||
                    currUnit == 32771)
                    sgDropdownListPhysicalUnit.Add(currUnit, arg.Dictionary.Text("6359"));
                else
                {
                    // Uses the same unit table selection as the HART mapping above, so the added
                    // label matches the code's table.
                    UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);
                    sgDropdownListPhysicalUnit.Add(currUnit, ul.Unit(currUnit));
                }
                // Selected again after the Add, so the new entry is shown as current.
                sgDropdownListPhysicalUnit.CurrentValueId = currUnit;
            }
        }

        /// <summary>
        /// The control handles its own change before UpdateControls, so the refresh and the
        /// distance-unit check run after it. The other two handlers follow the same order.
        /// </summary>
        private void sgDropdownListPhysicalUnit_ValueChanged(object sender, System.EventArgs e)
        {
            sgDropdownListPhysicalUnit.OnValueChanged();
            UpdateControls();
        }

        private void sgDropdownListDensityUnit_ValueChanged(object sender, System.EventArgs e)
        {
            sgDropdownListDensityUnit.OnValueChanged();
            UpdateControls();
        }

        private void sgTextBoxDensityMedium_ValueChanged(object sender, System.EventArgs e)
        {
            sgTextBoxDensityMedium.OnValueChanged();
            UpdateControls();
        }
    }
}
