/*
 * Wizard page that lets the user pick which measured value a device trend records, plus optional
 * temperature recording. initPage builds one radio button per entry of the PlicsMethods selection
 * list and checks the one matching the stored TrendMeasValNr/TrendMeasValSelect/TrendValueSel
 * triple. It then places the temperature checkbox under the last button. ValidatePage maps the
 * checked button's value back to that triple and writes it, the unit and the temperature flag into
 * the instance variables.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	using System.Drawing;
	using System.Windows.Forms;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
	using ZALVAREN.EddDtmSuite.Runtime.Variables;

	/// <summary>
	/// Summary description for DeviceTrendPage1.
	/// </summary>
	public class DeviceTrendPage1 : AssistentPageBase
	{
		/// <summary>
		/// Left edge of the radio buttons and the temperature checkbox; DeviceTrendPage2 reuses it
		/// so its checkboxes line up with this page.
		/// </summary>
		internal static int marginLeft = 30;

        /// <summary>
        /// Set in initPage and kept so ValidatePage ignores the checkbox's checked state when the
        /// checkbox was hidden.
        /// </summary>
        private bool tempVisible;

		private System.Windows.Forms.RadioButton[] rbMwSelect;
        private System.Windows.Forms.CheckBox temperatureSelection;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.PictureBox pictureArea;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DeviceTrendPage1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Empty until initPage runs, so ValidatePage on a page never initialised loops zero
			// times and uses selection 0.
			rbMwSelect = new RadioButton[0];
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
            this.temperatureSelection = new System.Windows.Forms.CheckBox();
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
            this.panelEdit.Controls.Add(this.temperatureSelection);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(592, 190);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // temperatureSelection
            // 
            this.temperatureSelection.Location = new System.Drawing.Point(30, 102);
            this.temperatureSelection.Name = "temperatureSelection";
            this.temperatureSelection.Size = new System.Drawing.Size(372, 18);
            this.temperatureSelection.TabIndex = 1;
            this.temperatureSelection.Text = "Temperatur";
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(24, 6);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(552, 36);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "Bitte wählen Sie...";
            // 
            // pictureArea
            // 
            this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureArea.Location = new System.Drawing.Point(12, 30);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(570, 174);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureArea.TabIndex = 1;
            this.pictureArea.TabStop = false;
            // 
            // DeviceTrendPage1
            // 
            this.Name = "DeviceTrendPage1";
            this.Size = new System.Drawing.Size(592, 408);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

		}


		#endregion

		public override bool ValidatePage()
		{
			PlicsMethods dmPlic = (PlicsMethods)(DtmMethodsBase.GetFunctionsByNamespace (this.arg.Context.FunctionNameSpace) );

			int sel = 0;
			// Each button's Tag holds the selection list value set in initPage; if no button is
			// checked, sel stays 0.
			for (int i = 0; i<this.rbMwSelect.Length; i++)
			{
				if (this.rbMwSelect[i].Checked)
					sel = (int)this.rbMwSelect[i].Tag;
			}

			int measValNr=0;
			int selectOption=0;
			int valueSel=0;

			// Turns the single selection value into the three trend parameters, returned through
			// the ref arguments.
			dmPlic.GetDeviceTrendModeParameterForSelection (sel, ref measValNr, ref selectOption, ref valueSel, this.arg.Context);
			
			this.arg.Variables.GetVariable ("TrendValueSel").ValueInt = valueSel;
			this.arg.Variables.GetVariable ("TrendMeasValNr").ValueInt = measValNr;
			this.arg.Variables.GetVariable ("TrendMeasValSelect").ValueInt = selectOption;

			int u = dmPlic.GetUnitForMeasValueType(this.arg, sel);
			this.arg.Variables.GetVariable ("TrendValueUnit").ValueInt = u;

			// Reuses sel for the 0/1 temperature flag, which is 1 only when the checkbox was shown
			// and checked.
			if(tempVisible && this.temperatureSelection.Checked)
				sel = 1 ;
			else
				sel = 0 ;
			// The variable may be absent, hence the null check before writing.
			InstanceVariable iv = this.arg.Variables.GetVariable ("TrendTemperatureRecording");
			if(iv != null)
			    iv.ValueInt = sel;

			return true;
		}


		protected override bool initPage()
		{
			PlicsMethods dmPlic = (PlicsMethods)(DtmMethodsBase.GetFunctionsByNamespace (this.arg.Context.FunctionNameSpace) );

			this.pictureArea.Image = Util.PictureGenerator.LoadPictureFile(this.arg.Context.DtmPicturePath, @"Pages\PgXX_TrendUnit.png");
			
			DtmLibrary.SelectionList sl = dmPlic.GTrendMesswertAuswahl(this.arg);


			this.labelInfo.Text = this.arg.Dictionary.Text("6378");

			// Inverse of the mapping in ValidatePage: the stored triple becomes one selection
			// value so the matching button can be checked.
			int curSel = dmPlic.GetDeviceTrendModeSelectionForParameter (this.arg.Variables.GetVariable ("TrendMeasValNr").ValueInt, this.arg.Variables.GetVariable ("TrendMeasValSelect").ValueInt, this.arg.Variables.GetVariable ("TrendValueSel").ValueInt, this.arg.Context);
			
			int rbHeight = 20;
			int i=-1;
			bool selectionFound = false;
			this.rbMwSelect = new RadioButton[sl.Items.Count];
			foreach (SelctionListItem item in sl.Items)
			{
				i++;
				
				RadioButton button = new RadioButton();
				// Buttons stack 20 px apart from y=18, so the third item (i=2) sits at 18+2*20=58.
				button.Location = new Point(marginLeft, 18 + i * rbHeight);
				button.Name = "rbMwSelect" + i.ToString();
				button.Size = new Size(408, 18);
				button.TabIndex = i;
				button.Text = item.Label;
				button.Tag = item.NumValue;
				this.rbMwSelect[i] = button;
				this.panelEdit.Controls.Add(button);

				if (item.NumValue == curSel)
				{
					this.rbMwSelect[i].Checked = true;
					selectionFound = true;
				}
			}

            // Without a match the first entry is preselected, so one button is checked either way.
            if (!selectionFound)
                this.rbMwSelect[0].Checked = true;

                
            // add temperature selection
            tempVisible = PlicsMethods.TempValueVisible(this.arg.Variables);
            this.temperatureSelection.Visible = tempVisible;
            this.temperatureSelection.Left = marginLeft;
            // i is the last button's index here; with three items its Top is 58 and its Height 18,
            // so the checkbox lands at 58+18+20=96.
            this.temperatureSelection.Top = this.rbMwSelect[i].Top + this.rbMwSelect[i].Height + 20;
            this.temperatureSelection.Text = this.arg.Dictionary.Text("3857");
            // Restores an earlier choice only when the variable exists and holds 1.
            if (this.arg.Variables.GetVariable("TrendTemperatureRecording") != null && this.arg.Variables.GetVariable("TrendTemperatureRecording").ValueInt == 1)
                this.temperatureSelection.Checked = true;

			return true;
		}
	}
}
