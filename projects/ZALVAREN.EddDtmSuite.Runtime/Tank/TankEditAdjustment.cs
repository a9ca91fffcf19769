/*
 * Edit page that loads the tank's two adjustment heights into unit-aware boxes. On any edit it
 * writes both values back to the tank, reports the change and revalidates. AddInitialization fills
 * the boxes, tags them with the tank property names, and shows the initial error state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Edit page for the adjustment of a tank: the height of the 0 % point above the bottom
	/// (AbglHe_0) and the distance of the 100 % point below the top (AbglHe_100).
	/// </summary>
	public class TankEditAdjustment : ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase
	{
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtAbgl100;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtAbgl0;

		public TankEditAdjustment()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.txtAbgl100 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.txtAbgl0 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.SuspendLayout();
			// 
			// txtAbgl100
			// 
			this.txtAbgl100.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtAbgl100.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.txtAbgl100.Label = "Abgleich 100 % (Abstand vom Behälterdeckel)";
			this.txtAbgl100.Location = new System.Drawing.Point(6, 12);
			this.txtAbgl100.Name = "txtAbgl100";
			this.txtAbgl100.Size = new System.Drawing.Size(612, 24);
			this.txtAbgl100.TabIndex = 0;
			this.txtAbgl100.ValueChanged += new System.EventHandler(this.txt_ValueChanged);
			// 
			// txtAbgl0
			// 
			this.txtAbgl0.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtAbgl0.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.txtAbgl0.Label = "Abgleich 0 % (Höhe über Behälterboden)";
			this.txtAbgl0.Location = new System.Drawing.Point(6, 42);
			this.txtAbgl0.Name = "txtAbgl0";
			this.txtAbgl0.Size = new System.Drawing.Size(612, 24);
			this.txtAbgl0.TabIndex = 1;
			this.txtAbgl0.ValueChanged += new System.EventHandler(this.txt_ValueChanged);
			// 
			// TankEditAdjustment
			// 
			this.Controls.Add(this.txtAbgl0);
			this.Controls.Add(this.txtAbgl100);
			this.Name = "TankEditAdjustment";
			this.ResumeLayout(false);
		}

		protected override void AddInitialization()
		{
			this.label = this.dictionary.Text("3501");
			this.highlight = "adjustment";

			this.txtAbgl100.CurrentValue = this.tank.AbglHe_100.ToString();
			this.txtAbgl100.Tag = "AbglHe_100";
			this.txtAbgl0.CurrentValue = this.tank.AbglHe_0.ToString();
			this.txtAbgl0.Tag = "AbglHe_0";
			this.txtAbgl100.CurrentUnit = this.tank.Unit;
			this.txtAbgl0.CurrentUnit = this.tank.Unit;

			this.showErrorStatus();
		}

		/// <summary>Marks both boxes and reports whether the tank with this adjustment validates.</summary>
		private void showErrorStatus()
		{
			// Refreshes the tank's validation result before the boxes are marked.
			this.tank.Validate();
			bool valid = this.setErrorStatus(this.txtAbgl100);
			// Uses &= rather than && so the second box is still marked when the first has failed.
			valid &= this.setErrorStatus(this.txtAbgl0);
			this.sendOnValidation(valid);
		}

		private void txt_ValueChanged(object sender, System.EventArgs e)
		{
			// Both boxes are re-read on a change to either, so the tank always holds the pair
			// shown.
			this.tank.AbglHe_100 = DtmMethodsBase.DoubleParse(this.txtAbgl100.CurrentValue);
			this.tank.AbglHe_0 = DtmMethodsBase.DoubleParse(this.txtAbgl0.CurrentValue);
			this.SendOnChanged();
			// Runs after SendOnChanged, so listeners see the new values before the page reports
			// whether they are valid.
			this.showErrorStatus();
		}
	}
}
