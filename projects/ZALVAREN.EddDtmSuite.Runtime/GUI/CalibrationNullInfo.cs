/*
 * Calibration wizard page that, when initialized, fills one label with the count average and tara
 * difference taken from the calibration navigator.
 */
using System;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Last page of the zero calibration: shows the count average and tara difference measured
	/// on the null page.
	/// </summary>
	public class CalibrationNullInfo : AssistentPageBase
	{
		private System.Windows.Forms.Label lblNote;

		public CalibrationNullInfo()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			lblNote = new System.Windows.Forms.Label();
			panelEdit.SuspendLayout();
			this.SuspendLayout();
			this.lblNote.Location = new System.Drawing.Point(32, 48);
			this.lblNote.Size = new System.Drawing.Size(496, 112);
			this.lblNote.TabIndex = 1;
			this.panelEdit.BackColor = System.Drawing.Color.White;
			this.panelEdit.Controls.Add(this.lblNote);
			this.Name = "CalibrationNullInfo";
			this.Size = new System.Drawing.Size(592, 472);
			panelEdit.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override bool initPage()
		{
			// The page's navigator must be a CalibrationNavigator; otherwise nav is null.
			CalibrationNavigator nav = navigator as CalibrationNavigator;
			lblNote.Text = "Counts: " + nav.CountAverage + Environment.NewLine + "Tara difference: " + nav.TaraDifference;
			return true;
		}
	}
}
