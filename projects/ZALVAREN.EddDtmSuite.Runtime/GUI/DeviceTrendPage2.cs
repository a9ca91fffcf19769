/*
 * Wizard page that chooses how a device trend is triggered: on a time raster, on a value
 * difference, or both. initPage fills the raster combo and difference text from the instance
 * variables and sets the two checkboxes from TrendModeSel (0 raster only, 1 difference only, 2
 * both). setEnabled runs on init and on each checkbox change; it keeps at least one checkbox
 * ticked and enables only the inputs that belong to ticked boxes. ValidatePage writes the choices
 * back, encoding the mode the same way.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
	using ZALVAREN.EddDtmSuite.Runtime.Variables;

	/// <summary>
	/// Summary description for DeviceTrendPage2.
	/// </summary>
	public class DeviceTrendPage2 : AssistentPageBase
	{
		private System.Windows.Forms.CheckBox checkRaster;
		private System.Windows.Forms.CheckBox checkDifference;
		private ComboBoxEx comboRaster;
		private System.Windows.Forms.TextBox textDifference;
		private System.Windows.Forms.Label unit;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.PictureBox pictureArea;
		/// <summary>
		/// True from construction until the end of initPage, so the CheckedChanged handlers skip
		/// setEnabled while initPage sets the checkboxes.
		/// </summary>
		private bool initFlag;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DeviceTrendPage2()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.initFlag = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Form-Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.checkRaster = new System.Windows.Forms.CheckBox();
            this.checkDifference = new System.Windows.Forms.CheckBox();
            this.comboRaster = new ZALVAREN.EddDtmSuite.Runtime.GUI.ComboBoxEx();
            this.textDifference = new System.Windows.Forms.TextBox();
            this.unit = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Controls.Add(this.labelInfo);
            this.panelPicture.Name = "panelPicture";
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.unit);
            this.panelEdit.Controls.Add(this.textDifference);
            this.panelEdit.Controls.Add(this.comboRaster);
            this.panelEdit.Controls.Add(this.checkDifference);
            this.panelEdit.Controls.Add(this.checkRaster);
            this.panelEdit.Name = "panelEdit";
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // checkRaster
            // 
            this.checkRaster.Location = new System.Drawing.Point(30, 18);
            this.checkRaster.Name = "checkRaster";
            this.checkRaster.Size = new System.Drawing.Size(210, 18);
            this.checkRaster.TabIndex = 0;
            this.checkRaster.Text = "Raster";
            this.checkRaster.CheckedChanged += new System.EventHandler(this.checkRaster_CheckedChanged);
            // 
            // checkDifference
            // 
            this.checkDifference.Location = new System.Drawing.Point(30, 54);
            this.checkDifference.Name = "checkDifference";
            this.checkDifference.Size = new System.Drawing.Size(210, 18);
            this.checkDifference.TabIndex = 1;
            this.checkDifference.Text = "Differenz";
            this.checkDifference.CheckedChanged += new System.EventHandler(this.checkDifference_CheckedChanged);
            // 
            // comboRaster
            // 
            this.comboRaster.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboRaster.Location = new System.Drawing.Point(246, 18);
            this.comboRaster.Name = "comboRaster";
            this.comboRaster.Size = new System.Drawing.Size(180, 21);
            this.comboRaster.TabIndex = 2;
            this.comboRaster.SelectedIndexChanged += new System.EventHandler(this.comboRaster_SelectedIndexChanged);
            // 
            // textDifference
            // 
            this.textDifference.Location = new System.Drawing.Point(246, 54);
            this.textDifference.Name = "textDifference";
            this.textDifference.Size = new System.Drawing.Size(114, 20);
            this.textDifference.TabIndex = 3;
            this.textDifference.Text = "textBox1";
            // 
            // unit
            // 
            this.unit.Location = new System.Drawing.Point(366, 54);
            this.unit.Name = "unit";
            this.unit.Size = new System.Drawing.Size(120, 18);
            this.unit.TabIndex = 4;
            this.unit.Text = "m";
            this.unit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(24, 6);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(558, 54);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "label1";
            // 
            // pictureArea
            // 
            this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureArea.Location = new System.Drawing.Point(12, 30);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(576, 168);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureArea.TabIndex = 1;
            this.pictureArea.TabStop = false;
            // 
            // DeviceTrendPage2
            // 
            this.Name = "DeviceTrendPage2";
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

		}


		#endregion

		public override bool ValidatePage()
		{
			bool result=true;

			int modeSel = 0;
			if( this.checkDifference.Checked)
			{
				// The difference text goes through ChangeVariable with a separate argument marked
				// postEdit instead of being assigned directly; its return value becomes the page
				// result.
				DtmMethodsBase B = new DtmMethodsBase ();
				DtmMethodArgument newArg = new DtmMethodArgument (this.arg.Variables,  this.arg.Context, this.arg.Dictionary, 0, this.arg.ParameterList);
				newArg.Cause = DtmMethodArgument.MethodCause.postEdit;
				result = B.ChangeVariable("TrendTriggerDifferenceShow", this.textDifference.Text, newArg, this.arg.ParameterList);			
				// After the write, the variable is marked as loaded and unmodified.
				this.arg.Variables.GetVariable("TrendTriggerDifferenceShow").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				this.arg.Variables.GetVariable("TrendTriggerDifferenceShow").Modified = 0;
				modeSel = 1;
			}
			
			// modeSel stays 0 for raster only, stays 1 for difference only, and becomes 2 when
			// both are ticked.
			if(this.checkRaster.Checked)
			{
				this.arg.Variables.GetVariable ("TrendSamplerateSel").ValueInt = this.comboRaster.ListEx();
				// bei aktivem Raster gibt es nur Raster oder Raster+Differenz
				if(modeSel == 1) 
					modeSel = 2;
			}
			// setEnabled keeps at least one box ticked, so 0 here means raster alone.
			this.arg.Variables.GetVariable ("TrendModeSel").ValueInt = modeSel;

			return result;
		}

		protected override bool initPage()
		{
			// die Page ist auch für den zusammengesetzten Fall geeignet, wenn nur Raster verfügbar ist.
			// also kein Check auf "devTrendModeParameter() & DM_BIT(1)" notwendig
			this.labelInfo.Text = this.arg.Dictionary.Text("editor_sId_78");

			this.pictureArea.Image = Util.PictureGenerator.LoadPictureFile(this.arg.Context.DtmPicturePath, @"Pages\PgXX_TrendStartStop.png");

			this.checkRaster.Left = DeviceTrendPage1.marginLeft;
			this.checkDifference.Left = DeviceTrendPage1.marginLeft;

			this.checkRaster.Text=this.arg.Dictionary.Text("3855");
			this.checkDifference.Text=this.arg.Dictionary.Text("3856");

			this.comboRaster.Items.Clear();
			
			PlicsMethods dmPlic = (PlicsMethods)(DtmMethodsBase.GetFunctionsByNamespace (this.arg.Context.FunctionNameSpace) );
			DtmLibrary.SelectionList sl = dmPlic.GTrendZeitrasterAuswahl(this.arg.Variables);

			foreach (SelctionListItem item in sl.Items)
				this.comboRaster.AddItemEx (item.Label, item.NumValue);

			// Selects the combo entry for the stored rate; ValidatePage reads it back with ListEx
			// into the same variable.
			this.comboRaster.SetListEx(this.arg.Variables.GetVariable("TrendSamplerateSel").ValueInt);

			int format = dmPlic.TrendValueFormat(this.arg);
			// The stored difference is shown in the trend's value format, and ValidatePage later
			// passes this text unchanged to ChangeVariable.
			string dis = dmPlic.GetFormatedValue (this.arg.Variables.GetVariable("TrendTriggerDifferenceShow").ValueDbl, format);
			this.textDifference.Text = dis;
		
			// TrendValueUnit is the unit that DeviceTrendPage1's ValidatePage stored for the
			// chosen measured value.
			this.unit.Text = DtmMethodsBase.UnitString(this.arg.Variables.GetVariable("TrendValueUnit").ValueInt, "VVO2");
			
			int modeSel = this.arg.Variables.GetVariable("TrendModeSel").ValueInt;
			this.checkRaster.Checked = (modeSel == 0) || (modeSel == 2);
			this.checkDifference.Checked = (modeSel == 1) || (modeSel == 2);

			// Runs while initFlag is still true, so any checkbox it forces on does not re-enter it
			// through the handlers.
			setEnabled();

			this.initFlag=false;

			return true;
		}

		private void setEnabled()
		{
			this.comboRaster.Enabled=this.checkRaster.Checked;
			this.textDifference.Enabled=this.checkDifference.Checked;
			this.unit.Enabled=this.checkDifference.Checked;

			// If both boxes end up unchecked, raster is forced on; the second test then finds
			// raster checked and leaves difference alone. Once initFlag is false, forcing a box
			// raises its CheckedChanged, which runs setEnabled again and refreshes the Enabled
			// states.
			if (! checkDifference.Checked)
				this.checkRaster.Checked=true;
			
			if (! checkRaster.Checked)
				this.checkDifference.Checked=true;
		}

		private void comboRaster_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void checkRaster_CheckedChanged(object sender, System.EventArgs e)
		{
			// Skipped during initPage, which calls setEnabled once itself after setting both
			// checkboxes.
			if(this.initFlag)
				return;
			setEnabled();
		}

		private void checkDifference_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.initFlag)
				return;
			setEnabled();
		}
	}
}
