/*
 * Weight page of the calibration assistant: initPage fills both text boxes from the
 * CalibrationNavigator's stored strings, and ValidatePage writes them back only when they parse as
 * doubles, though an empty weight also passes. Both methods cast navigator with as and use it
 * directly, so it must be a CalibrationNavigator.
 */
using System;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Weight page: takes the test weight and the belt length it was spread over, for the final
	/// page to turn into a calibration point.
	/// </summary>
	public class CalibrationWeight : AssistentPageBase
	{
		protected System.Windows.Forms.Label labelWeight;
		protected System.Windows.Forms.TextBox textBoxWeight;
		protected System.Windows.Forms.Label labelLength;
		protected System.Windows.Forms.TextBox textBoxLength;

		public CalibrationWeight()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			labelWeight = new System.Windows.Forms.Label();
			textBoxWeight = new System.Windows.Forms.TextBox();
			labelLength = new System.Windows.Forms.Label();
			textBoxLength = new System.Windows.Forms.TextBox();
			panelEdit.SuspendLayout();
			this.SuspendLayout();
			this.labelWeight.Location = new System.Drawing.Point(32, 16);
			this.labelWeight.Size = new System.Drawing.Size(200, 20);
			this.labelWeight.Text = "Weight";
			this.textBoxWeight.Location = new System.Drawing.Point(240, 16);
			this.textBoxWeight.Size = new System.Drawing.Size(120, 20);
			this.textBoxWeight.TabIndex = 1;
			this.labelLength.Location = new System.Drawing.Point(32, 48);
			this.labelLength.Size = new System.Drawing.Size(200, 20);
			this.labelLength.Text = "Length";
			this.textBoxLength.Location = new System.Drawing.Point(240, 48);
			this.textBoxLength.Size = new System.Drawing.Size(120, 20);
			this.textBoxLength.TabIndex = 2;
			this.panelEdit.BackColor = System.Drawing.Color.White;
			this.panelEdit.Controls.Add(this.labelWeight);
			this.panelEdit.Controls.Add(this.textBoxWeight);
			this.panelEdit.Controls.Add(this.labelLength);
			this.panelEdit.Controls.Add(this.textBoxLength);
			this.Name = "CalibrationWeight";
			this.Size = new System.Drawing.Size(592, 472);
			panelEdit.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override bool initPage()
		{
			textBoxWeight.Text = (navigator as CalibrationNavigator).CalibrationWeight;
			textBoxLength.Text = (navigator as CalibrationNavigator).CalibrationLength;
			return true;
		}

		/// <summary>
		/// Refuses text that the final page could not parse; an empty weight is kept and stores
		/// the point as inactive.
		/// </summary>
		public override bool ValidatePage()
		{
			double d;
			// Example: weight "" with length "2.5" passes, while weight "abc" or an empty length
			// fails and leaves the navigator's strings unchanged.
			if((textBoxWeight.Text != "" && !double.TryParse(textBoxWeight.Text, out d)) || !double.TryParse(textBoxLength.Text, out d))
				return false;
			(navigator as CalibrationNavigator).CalibrationWeight = textBoxWeight.Text;
			(navigator as CalibrationNavigator).CalibrationLength = textBoxLength.Text;
			return true;
		}
	}
}
