/*
 * Edit page for a spherical tank with a single inner-diameter field. AddInitialization casts the
 * inherited tank to TankDefinitionSphere, so the page must only be used with a sphere definition,
 * and shows the diameter with the tank's unit; each edit parses the text back into InnerDia.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Summary description for TankEditSphere.
	/// </summary>
	public class TankEditSphere : TankEditBase
	{
		private sgTextBox txtDia;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TankEditSphere()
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

		#region Vom Komponenten-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.txtDia = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.SuspendLayout();
            this.txtDia.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.txtDia.CurrentUnit = "";
            this.txtDia.CurrentValue = null;
            this.txtDia.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.txtDia.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.txtDia.FormatInfo = 0;
            this.txtDia.HelpLink = null;
            this.txtDia.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.txtDia.Label = "Innendurchmesser";
            this.txtDia.Location = new System.Drawing.Point(6, 12);
            this.txtDia.Name = "txtDia";
            this.txtDia.Readonly = false;
            this.txtDia.Size = new System.Drawing.Size(612, 24);
            this.txtDia.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.txtDia.TabIndex = 0;
            this.txtDia.ToolTip = null;
            this.txtDia.ValueChanged += new System.EventHandler(this.txtDia_ValueChanged);
            this.Controls.Add(this.txtDia);
            this.Name = "TankEditSphere";
            this.ResumeLayout(false);
		}
		#endregion


		protected override void AddInitialization()
		{
			txtDia.Label = dictionary.Text("alex_sId_81");

			txtDia.CurrentValue = ((TankDefinitionSphere)tank).InnerDia.ToString();
			txtDia.CurrentUnit = tank.Unit;
		}

		/// <summary>
		/// The parsed number is stored as is, in the unit shown by CurrentUnit, with no conversion.
		/// </summary>
		private void txtDia_ValueChanged(object sender, EventArgs e)
		{
			((TankDefinitionSphere)tank).InnerDia = DtmMethodsBase.DoubleParse(txtDia.CurrentValue);
		}

	}
}
