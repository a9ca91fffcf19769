/*
 * The closing page of the linearization wizard. initPage takes the LinTabManager from the
 * navigator and the P3Functions set from the context, then fills the rich text box with a summary
 * of vessel dimensions, adjustment and scaling. ValidatePage writes the same values into the
 * device instance variables. It also copies the percent table into the LinTabX and LinTabY arrays
 * and stores a marker for the linearization mode in LinTabX's string value. initPage must run
 * before ValidatePage, because both use ltm and func, which are only set there.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Controls;
using ZALVAREN.EddDtmSuite.Runtime.Tank;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Schlußfolgerung.
	/// </summary>
	public class LinAssiFinal : AssistentPageBase
	{
		/// <summary>
		/// Source of every wizard value shown and written here; null until initPage has run.
		/// </summary>
		private LinTabManager ltm;
		/// <summary>
		/// Function set resolved from the context's namespace; the cast in initPage throws if it is
		/// another type.
		/// </summary>
		private P3Functions func;	


		private System.Windows.Forms.Label labelInfo1;
		private Runtime.Controls.RTBox rtBox1;
        private Label labelInfo2;
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public LinAssiFinal()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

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
            this.labelInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelInfo1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            this.labelInfo2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelInfo2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
			ltm = ((LinearizationNavigator)navigator).Ltm;
			// An explicit cast, so a function set that is not P3Functions fails here with
			// InvalidCastException rather than later.
			func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			showLinSettings();
			return true;
		}

		/// <summary>
		/// Übernimmt die im Assistenten gesammelten Daten in die Gerätevariablen.
		/// </summary>
		public override bool ValidatePage()
		{
			// Distances are formatted with this decimal setting and parsed back with float.Parse
			// (current culture), so the device receives the same rounded value the summary showed.
			int decUnit = func.FormatInfoDeviceUnit(arg);
            
			ChangeVariable(arg.Variables.GetVariable("Level_AdjustmentData_MinPhysicalValue"  ), float.Parse(func.GetFormatedValue(ltm.AdjDist0, decUnit)));
			ChangeVariable(arg.Variables.GetVariable("Level_AdjustmentData_MaxPhysicalValue"  ), float.Parse(func.GetFormatedValue(ltm.AdjDist100, decUnit)));
			// The percent range is fixed at 0 to 100; the integers convert implicitly to the float
			// parameter.
			ChangeVariable(arg.Variables.GetVariable("Level_AdjustmentData_MinPercentValue"   ),   0  );
			ChangeVariable(arg.Variables.GetVariable("Level_AdjustmentData_MaxPercentValue"   ),   100);

            // The null check is evaluated first, so IsInterfaceApp is not consulted when the
            // interface variable does not exist.
            if (arg.Variables.GetVariable("Interface_AdjustmentData_MaxPhysicalValue") != null && func.IsInterfaceApp(arg))
            {
                ChangeVariable(arg.Variables.GetVariable("Interface_AdjustmentData_MinPhysicalValue"  ), float.Parse(func.GetFormatedValue(ltm.AdjDist0, decUnit)));
                ChangeVariable(arg.Variables.GetVariable("Interface_AdjustmentData_MaxPhysicalValue"  ), float.Parse(func.GetFormatedValue(ltm.AdjDist100, decUnit)));
                ChangeVariable(arg.Variables.GetVariable("Interface_AdjustmentData_MinPercentValue"   ), 0);
                ChangeVariable(arg.Variables.GetVariable("Interface_AdjustmentData_MaxPercentValue"   ), 100);
            }
			
			// Scale parameter names come from func, so the target variables depend on the device.
			ChangeVariable(arg.Variables.GetVariable(func.GetParNameMinScale(arg)),ltm.Scale0);
			ChangeVariable(arg.Variables.GetVariable(func.GetParNameMaxScale(arg)),ltm.Scale100);
			ChangeVariable(arg.Variables.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance"),ltm.SocketH);
			ChangeVariable(arg.Variables.GetVariable("LinarizationCurve_VesselHeight"),ltm.VesselH);
			ChangeVariable(arg.Variables.GetVariable(func.GetParNameScalingFormat(arg)),
				ltm.ScalingFormat);
			ChangeVariable(arg.Variables.GetVariable(func.GetParNameScalingUnit(arg)),
				ltm.ScalingUnit);

			// The loop runs over LinTabX's item count, and LinTabY is indexed with the same i.
			InstanceVariableArray linTabX   = (InstanceVariableArray) arg.Variables.GetVariable("LinTabX");
			InstanceVariableArray linTabY   = (InstanceVariableArray) arg.Variables.GetVariable("LinTabY");

			for (int i=0;i<linTabX.Variables.Count;i++)
			{
				InstanceVariable var = linTabX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(linTabX.ID,i));
				// The first entry is forced to 0, and entries from Pts.Count-1 onward are set to
				// 100. For example, with 4 points and 32 items, i=0 gives 0, i=1 and 2 copy the
				// points, and i=3 to 31 give 100, so the last table point is replaced by 100.
				if (i<ltm.PercentTable.Pts.Count-1) 
					var.ValueDbl = (i==0)?0:ltm.PercentTable.Pts[i].X; 
				else
					var.ValueDbl = 100; 

				// Each item is marked modified unconditionally, unlike ChangeVariable, which marks
				// only real changes.
				var.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
				
				var = linTabY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(linTabY.ID,i));
				if (i<ltm.PercentTable.Pts.Count-1) 
					var.ValueDbl = (i==0)?0:ltm.PercentTable.Pts[i].Y; 
				else
					var.ValueDbl = 100; 

				var.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
			}
			linTabX.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
			linTabY.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
			
			// Modes 0 to 3 each store a marker in LinTabX.ValueStr; mode 0 stores the serialized
			// tank. Any other mode leaves ValueStr as it was.
			if (((LinearizationNavigator)this.navigator).LinearizationMode == 0)
			{
				string value = ((LinearizationNavigator) this.navigator).tank.Serialize();
				linTabX.ValueStr = value;
			}
			if (((LinearizationNavigator)this.navigator).LinearizationMode == 1)
			{
				string value = "<OfflineCurve/>";
				linTabX.ValueStr = value;
			}
			if (((LinearizationNavigator)this.navigator).LinearizationMode == 2)
			{
				string value = "<PercentCurve/>";
				linTabX.ValueStr = value;
			}
			if (((LinearizationNavigator)this.navigator).LinearizationMode == 3)
			{
				string value = "<OnlineCurve/>";
				linTabX.ValueStr = value;
			}
			return true;
		}

		/// <summary>
		/// Compares at float precision and, only when the value differs, writes it and flags it as
		/// changed offline. Equal values leave the variable's status untouched.
		/// </summary>
		private void ChangeVariable(InstanceVariable var, float val)
		{
			if ((float)(var.ValueDbl) != val)
			{
				var.ValueDbl = val;
				var.SetOfflineChanged();
			}
		}

		#region kompletten Info-Text erzeugen
		/// <summary>
		/// Builds the summary shown by initPage. Section headings use the "300" argument and are
		/// made bold through the returned item; data lines use "600;4000".
		/// </summary>
		void showLinSettings()
		{
			UnitList ul1 = new UnitList(arg.Context.TypeData.UnitTableSelection);
			// The distance unit text is looked up from the device unit variable's integer value in
			// the context's unit table.
			string distUnit    = ul1.Unit(arg.Variables.GetVariable(func.GetParNameDeviceUnit()).ValueInt);
			string tab         = "\t";
			string nl          = "\n";
			string dispText;
			int decUnit = func.FormatInfoDeviceUnit(arg);
			
			// Cleared first so that running initPage again rebuilds the text instead of appending
			// to it.
			rtBox1.Clear();

			//Behälterabmessungen
			rtBox1.Add(nl, "");
			rtBox1.Add(tab + arg.Dictionary.Text("editor1_sId_121114_160359") + nl, "300").Bold = true;
			rtBox1.Add(tab + arg.Dictionary.Text("editor2_sId_130319_112538") + tab 
				+ func.GetFormatedValue(ltm.SocketH, decUnit) + " " + distUnit + nl, "600;4000");
			rtBox1.Add(tab + arg.Dictionary.Text("editor2_sId_130319_114939") + tab 
				+ func.GetFormatedValue(ltm.VesselH, decUnit) + " " + distUnit + nl, "600;4000");
			
			//Abgleich
			rtBox1.Add(nl, "");
			rtBox1.Add(tab + arg.Dictionary.Text("3501") + nl, "300").Bold = true;
			rtBox1.Add(tab + arg.Dictionary.Text("e24") + tab + "100 %" + nl, "600;4000");
			rtBox1.Add(tab + arg.Dictionary.Text("e3") + tab + func.GetFormatedValue(ltm.AdjDist100, decUnit) + " " + distUnit + nl, "600;4000");
			rtBox1.Add(tab + arg.Dictionary.Text("e23") + tab + "0 %" + nl, "600;4000");
			rtBox1.Add(tab + arg.Dictionary.Text("e4") + tab + func.GetFormatedValue(ltm.AdjDist0, decUnit) + " " + distUnit + nl, "600;4000");

			// Scaling
			rtBox1.Add(nl, "");
			rtBox1.Add(tab + arg.Dictionary.Text("3904") + nl, "300").Bold = true;

			// HART devices show the scaling from ltm only; otherwise the PA FB1 channel, PV scale
			// limits and linearization type are read directly from device variables before the ltm
			// scaling.
			if (func.IsHart(arg))
			{
				rtBox1.Add(tab + arg.Dictionary.Text("2607") + tab + ul1.Unit(ltm.ScalingUnit) + nl, "600;4000");
                // ScalingFormat is a digit count. With 2, the format is shown as "#.##", and
                // "0.00" formats Scale0, so 12.5 appears as "12.50".
                dispText = "#." + new string('#', ltm.ScalingFormat);
                rtBox1.Add(tab + arg.Dictionary.Text("4616") + tab + dispText + nl, "600;4000");
                dispText = "0." + new string('0', ltm.ScalingFormat);
                rtBox1.Add(tab + arg.Dictionary.Text("2623") + tab + ltm.Scale0.ToString(dispText) + " " + ul1.Unit(ltm.ScalingUnit) + nl, "600;4000");
                rtBox1.Add(tab + arg.Dictionary.Text("2624") + tab + ltm.Scale100.ToString(dispText) + " " + ul1.Unit(ltm.ScalingUnit) + nl, "600;4000");
			}
			else
			{
				rtBox1.Add(tab + arg.Dictionary.Text("3903") + tab + 
					DocumentationUtil.FormattedVariableValue(func.GetParNamePAFB1ChannelData(), arg) + nl, "600;4000");
			
				// The PV scale limits use the unit func returns for FB1, not ltm.ScalingUnit.
				int unit = func.PA_FB1_PvScaleUnit(arg);

				rtBox1.Add(tab + arg.Dictionary.Text("2227") + tab + 
					arg.Variables.GetVariable(func.GetParNamePAFB1PVscaleLoScale()).ValueStr + " " + ul1.Unit(unit) + nl, "600;4000");
				rtBox1.Add(tab + arg.Dictionary.Text("2228") + tab + 
					arg.Variables.GetVariable(func.GetParNamePAFB1PVScaleHiScale()).ValueStr + " " + ul1.Unit(unit) + nl, "600;4000");
				rtBox1.Add(tab + arg.Dictionary.Text("editor2_sId_320") + tab + DocumentationUtil.FormattedVariableValue(func.GetParNamePAFB1LinType(), arg) + nl, "600;4000");
				rtBox1.Add(tab + arg.Dictionary.Text("editor2_sId_319") + tab + ul1.Unit(ltm.ScalingUnit) + nl, "600;4000");
                // Same digit-count formatting as in the HART branch.
                dispText = "#." + new string('#', ltm.ScalingFormat);
                rtBox1.Add(tab + arg.Dictionary.Text("editor3_sId_490") + tab + dispText + nl, "600;4000");
                dispText = "0." + new string('0', ltm.ScalingFormat);
                rtBox1.Add(tab + arg.Dictionary.Text("2229") + tab + ltm.Scale0.ToString(dispText) + " " + ul1.Unit(ltm.ScalingUnit) + nl, "600;4000");
                rtBox1.Add(tab + arg.Dictionary.Text("2230") + tab + ltm.Scale100.ToString(dispText) + " " + ul1.Unit(ltm.ScalingUnit) + nl, "600;4000");
			}
			
			// Called once after all Add calls.
			rtBox1.RefreshText();
		}
		#endregion
	}
}
