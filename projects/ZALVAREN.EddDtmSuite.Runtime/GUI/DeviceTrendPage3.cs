/*
 * Edits the start and stop conditions of trend recording on a page driven by the `arg` variables,
 * dictionary and context. `initPage` fills the controls from the stored variables. The two
 * checkbox handlers then keep each condition's comparison combo, threshold box and unit label
 * usable only while that condition is checked. `ValidatePage` writes the checkbox states, the
 * selected comparisons and the threshold texts back. Only after every threshold is accepted does
 * it mark the threshold variables as loaded and unmodified.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Summary description for DeviceTrendPage3.
	/// </summary>
	public class DeviceTrendPage3 : AssistentPageBase
	{
		private System.Windows.Forms.CheckBox checkStart;
		private System.Windows.Forms.CheckBox checkStop;
		private System.Windows.Forms.CheckBox checkStopFull;
		private ComboBoxEx comboStart;
		private ComboBoxEx comboStop;
		private System.Windows.Forms.TextBox textStart;
		private System.Windows.Forms.TextBox textStop;
		private System.Windows.Forms.Label unitStart;
		private System.Windows.Forms.Label unitStop;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.PictureBox pictureArea;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DeviceTrendPage3()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkStart = new System.Windows.Forms.CheckBox();
			this.checkStop = new System.Windows.Forms.CheckBox();
			this.checkStopFull = new System.Windows.Forms.CheckBox();
			this.comboStart = new ZALVAREN.EddDtmSuite.Runtime.GUI.ComboBoxEx();
			this.comboStop = new ZALVAREN.EddDtmSuite.Runtime.GUI.ComboBoxEx();
			this.textStart = new System.Windows.Forms.TextBox();
			this.textStop = new System.Windows.Forms.TextBox();
			this.unitStart = new System.Windows.Forms.Label();
			this.unitStop = new System.Windows.Forms.Label();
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
			this.panelEdit.Controls.Add(this.unitStop);
			this.panelEdit.Controls.Add(this.unitStart);
			this.panelEdit.Controls.Add(this.textStop);
			this.panelEdit.Controls.Add(this.textStart);
			this.panelEdit.Controls.Add(this.comboStop);
			this.panelEdit.Controls.Add(this.comboStart);
			this.panelEdit.Controls.Add(this.checkStopFull);
			this.panelEdit.Controls.Add(this.checkStop);
			this.panelEdit.Controls.Add(this.checkStart);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 182);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// checkStart
			// 
			this.checkStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkStart.Location = new System.Drawing.Point(24, 18);
			this.checkStart.Name = "checkStart";
			this.checkStart.Size = new System.Drawing.Size(234, 18);
			this.checkStart.TabIndex = 0;
			this.checkStart.Text = "Start";
			this.checkStart.CheckedChanged += new System.EventHandler(this.checkStart_CheckedChanged);
			// 
			// checkStop
			// 
			this.checkStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkStop.Location = new System.Drawing.Point(24, 48);
			this.checkStop.Name = "checkStop";
			this.checkStop.Size = new System.Drawing.Size(234, 18);
			this.checkStop.TabIndex = 1;
			this.checkStop.Text = "Stop";
			this.checkStop.CheckedChanged += new System.EventHandler(this.checkStop_CheckedChanged);
			// 
			// checkStopFull
			// 
			this.checkStopFull.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkStopFull.Location = new System.Drawing.Point(24, 78);
			this.checkStopFull.Name = "checkStopFull";
			this.checkStopFull.Size = new System.Drawing.Size(522, 18);
			this.checkStopFull.TabIndex = 2;
			this.checkStopFull.Text = "Aufzeichnung stoppen wenn Speicher voll";
			// 
			// comboStart
			// 
			this.comboStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboStart.Location = new System.Drawing.Point(258, 18);
			this.comboStart.Name = "comboStart";
			this.comboStart.Size = new System.Drawing.Size(72, 21);
			this.comboStart.TabIndex = 3;
			// 
			// comboStop
			// 
			this.comboStop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboStop.Location = new System.Drawing.Point(258, 48);
			this.comboStop.Name = "comboStop";
			this.comboStop.Size = new System.Drawing.Size(72, 21);
			this.comboStop.TabIndex = 4;
			// 
			// textStart
			// 
			this.textStart.Location = new System.Drawing.Point(354, 18);
			this.textStart.Name = "textStart";
			this.textStart.Size = new System.Drawing.Size(78, 20);
			this.textStart.TabIndex = 5;
			this.textStart.Text = "textBox1";
			// 
			// textStop
			// 
			this.textStop.Location = new System.Drawing.Point(354, 48);
			this.textStop.Name = "textStop";
			this.textStop.Size = new System.Drawing.Size(78, 20);
			this.textStop.TabIndex = 6;
			this.textStop.Text = "textBox1";
			// 
			// unitStart
			// 
			this.unitStart.Location = new System.Drawing.Point(444, 18);
			this.unitStart.Name = "unitStart";
			this.unitStart.Size = new System.Drawing.Size(84, 18);
			this.unitStart.TabIndex = 7;
			this.unitStart.Text = "m";
			this.unitStart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// unitStop
			// 
			this.unitStop.Location = new System.Drawing.Point(444, 48);
			this.unitStop.Name = "unitStop";
			this.unitStop.Size = new System.Drawing.Size(84, 18);
			this.unitStop.TabIndex = 8;
			this.unitStop.Text = "m";
			this.unitStop.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(24, 6);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(558, 42);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "label1";
			// 
			// pictureArea
			// 
			this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.pictureArea.Location = new System.Drawing.Point(12, 30);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(576, 168);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 2;
			this.pictureArea.TabStop = false;
			// 
			// DeviceTrendPage3
			// 
			this.Name = "DeviceTrendPage3";
			this.Size = new System.Drawing.Size(592, 414);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		public override bool ValidatePage()
		{
			bool success = true;
			// The three flags are stored as 1 or 0 before any threshold is checked, so they stay
			// written even when the method later returns false.
			arg.Variables.GetVariable("TrendStopIfFull").ValueInt = checkStopFull.Checked ? 1 : 0;
			arg.Variables.GetVariable("TrendStopConditionEnabled").ValueInt = checkStop.Checked ? 1 : 0;
			arg.Variables.GetVariable("TrendStartConditionEnabled").ValueInt = checkStart.Checked ? 1 : 0;

			// The function set is looked up by the context's function namespace and used as
			// `PlicsMethods` for the threshold conversion below.
			PlicsMethods fct = (PlicsMethods) DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
			// One argument object, marked with the OFFLINE cause, is shared by both
			// `ChangeVariable` calls.
			DtmMethodArgument act_arg = new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, 0, arg.ParameterList);
			act_arg.Cause = DtmMethodArgument.MethodCause.OFFLINE;
			if (checkStart.Checked)
			{
				arg.Variables.GetVariable("TrendStartConditionSel").ValueInt = comboStart.ListEx();
				success = fct.ChangeVariable("TrendStartConditionThresholdShow", textStart.Text, act_arg, arg.ParameterList);
			}
			if (checkStop.Checked)
			{
				arg.Variables.GetVariable("TrendStopConditionSel").ValueInt = comboStop.ListEx();
				// `&=` keeps an earlier start failure: start false and stop true still gives
				// false. With only stop checked, `success` is still true from its initial value,
				// so the stop result alone decides.
				success &= fct.ChangeVariable("TrendStopConditionThresholdShow", textStop.Text, act_arg, arg.ParameterList);
			}
			// On failure nothing more is reset, so the threshold status and `Modified` flags keep
			// whatever `ChangeVariable` left.
			if (!success)
				return false;
			// Both threshold variables are reset here, even one whose condition is unchecked.
			arg.Variables.GetVariable("TrendStartConditionThresholdShow").Status = InstanceDataStatusTypes.allDataLoaded;
			arg.Variables.GetVariable("TrendStartConditionThresholdShow").Modified = 0;
			arg.Variables.GetVariable("TrendStopConditionThresholdShow").Status = InstanceDataStatusTypes.allDataLoaded;
			arg.Variables.GetVariable("TrendStopConditionThresholdShow").Modified = 0;
			return true;
		}

		protected override bool initPage()
		{
			labelInfo.Text = arg.Dictionary.Text("jdoe_sId_79");

			pictureArea.Image = Util.PictureGenerator.LoadPictureFile(arg.Context.DtmPicturePath, @"Pages\PgXX_TrendStartStop.png");

			checkStart.Text = arg.Dictionary.Text("3858");
			checkStop.Text = arg.Dictionary.Text("3859");
			checkStopFull.Text = arg.Dictionary.Text("3860");

			// The item values 0 and 1 are what `SetListEx` and `ListEx` map the stored selection
			// variables to and from.
			comboStart.AddItemEx(">", 0);
			comboStart.AddItemEx("<", 1);

			comboStop.AddItemEx(">", 0);
			comboStop.AddItemEx("<", 1);

			PlicsMethods fct = (PlicsMethods) DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);

			// One format is used for both thresholds, so start and stop show the same precision.
			int format = fct.TrendValueFormat(arg);
			string sa = fct.GetFormatedValue(arg.Variables.GetVariable("TrendStartConditionThresholdShow").ValueDbl, format);
			string so = fct.GetFormatedValue(arg.Variables.GetVariable("TrendStopConditionThresholdShow").ValueDbl, format);

			textStart.Text = sa;
			textStop.Text = so;

			int unitCode = arg.Variables.GetVariable("TrendValueUnit").ValueInt;
			unitStart.Text = DtmMethodsBase.UnitString(unitCode, "VVO2");
			unitStop.Text = DtmMethodsBase.UnitString(unitCode, "VVO2");

			// The selections are applied after the items above exist, so there is an entry to
			// select.
			comboStart.SetListEx(arg.Variables.GetVariable("TrendStartConditionSel").ValueInt);
			comboStop.SetListEx(arg.Variables.GetVariable("TrendStopConditionSel").ValueInt);

			// Setting `Checked` fires `CheckedChanged` only when the value actually changes. The
			// explicit `setEnabled` call below covers the case where the stored state equals the
			// current one.
			checkStopFull.Checked = arg.Variables.GetVariable("TrendStopIfFull").ValueInt == 1;
			checkStop.Checked = arg.Variables.GetVariable("TrendStopConditionEnabled").ValueInt == 1;
			checkStart.Checked= arg.Variables.GetVariable("TrendStartConditionEnabled").ValueInt == 1;

			setEnabled();
			return true;
		}

		/// <summary>
		/// Each condition's three editing controls follow their own checkbox. The stop-if-full box
		/// has no dependent controls.
		/// </summary>
		private void setEnabled()
		{
			comboStart.Enabled = checkStart.Checked;
			textStart.Enabled = checkStart.Checked;
			unitStart.Enabled = checkStart.Checked;
			comboStop.Enabled = checkStop.Checked;
			textStop.Enabled = checkStop.Checked;
			unitStop.Enabled = checkStop.Checked;
		}

		private void checkStart_CheckedChanged(object sender, System.EventArgs e)
		{
							setEnabled();
		}

		private void checkStop_CheckedChanged(object sender, System.EventArgs e)
		{
							setEnabled();
		}
	}
}
