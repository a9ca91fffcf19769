/*
 * Edits the central part of a tank: the inner diameter, and for tanks other than a sphere also the
 * cylinder length, plus the inclination angle for tanks that are neither sphere nor St.
 * AddInitialization shows only the boxes that fit the tank kind and sets their units. Any box
 * change calls readControls, which parses the boxes into the tank and then reports the change and
 * validity. GetBitmap picks the picture by tank kind.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Edit page for the central part of a tank.
	/// </summary>
    public class TankEditCenter : ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase
    {
        /// <summary>
        /// Cylinder length, stored as CentralHeight; hidden for sphere tanks.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtH;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtDia;
        /// <summary>
        /// Angle in degrees, shown only for tanks that are neither sphere nor St.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtAl;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TankEditCenter()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtH = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.txtDia = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.txtAl = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.SuspendLayout();
            // 
            // txtH
            // 
            this.txtH.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtH.CurrentUnit = "";
            this.txtH.CurrentValue = null;
            this.txtH.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.txtH.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.txtH.FormatInfo = 0;
            this.txtH.HelpLink = null;
            this.txtH.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.txtH.Label = "Länge zylindrischer Teil (L)";
            this.txtH.Location = new System.Drawing.Point(6, 42);
            this.txtH.Name = "txtH";
            this.txtH.Readonly = false;
            this.txtH.Size = new System.Drawing.Size(612, 24);
            this.txtH.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.txtH.TabIndex = 0;
            this.txtH.ToolTip = null;
            this.txtH.ValueChanged += new System.EventHandler(this.txtH_ValueChanged);
            // 
            // txtDia
            // 
            this.txtDia.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDia.CurrentUnit = "";
            this.txtDia.CurrentValue = null;
            this.txtDia.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.txtDia.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.txtDia.FormatInfo = 0;
            this.txtDia.HelpLink = null;
            this.txtDia.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.txtDia.Label = "Innendurchmesser (D)";
            this.txtDia.Location = new System.Drawing.Point(6, 12);
            this.txtDia.Name = "txtDia";
            this.txtDia.Readonly = false;
            this.txtDia.Size = new System.Drawing.Size(612, 24);
            this.txtDia.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.txtDia.TabIndex = 1;
            this.txtDia.ToolTip = null;
            this.txtDia.ValueChanged += new System.EventHandler(this.txtDia_ValueChanged);
            // 
            // txtAl
            // 
            this.txtAl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAl.CurrentUnit = "";
            this.txtAl.CurrentValue = null;
            this.txtAl.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.txtAl.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.txtAl.FormatInfo = 0;
            this.txtAl.HelpLink = null;
            this.txtAl.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.txtAl.Label = "Neigungswinkel (a)";
            this.txtAl.Location = new System.Drawing.Point(6, 72);
            this.txtAl.Name = "txtAl";
            this.txtAl.Readonly = false;
            this.txtAl.Size = new System.Drawing.Size(612, 24);
            this.txtAl.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.txtAl.TabIndex = 2;
            this.txtAl.ToolTip = null;
            this.txtAl.ValueChanged += new System.EventHandler(this.txtAl_ValueChanged);
            // 
            // TankEditCenter
            // 
            this.Controls.Add(this.txtAl);
            this.Controls.Add(this.txtDia);
            this.Controls.Add(this.txtH);
            this.Name = "TankEditCenter";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The sphere check comes first; a tank that is neither sphere nor St is cast as
        /// TankDefinitionLy.
        /// </summary>
        protected override void AddInitialization()
        {
            this.txtDia.Label = this.dictionary.Text("userA_sId_81") + " (D)";
            this.txtH.Label = this.dictionary.Text("userA_sId_83") + " (L)";
            this.txtAl.Label = this.dictionary.Text("101350000") + " (a)";

            if (this.tank is TankDefinitionSphere)
            {
                this.label = this.dictionary.Text("userA_sId_74");
                this.highlight = "";

                // Sphere tanks expose only the diameter; the other two boxes are hidden but are
                // still passed to showErrorStatus.
                this.txtDia.CurrentValue = (this.tank as TankDefinitionSphere).InnerDia.ToString();
                this.txtDia.Tag = "InnerDia";

                this.txtH.Visible = false;
                this.txtAl.Visible = false;
            }
            else
            {
                this.label = this.dictionary.Text("userA_sId_73");
                this.highlight = "center";

                if (this.tank is TankDefinitionSt)
                {
                    this.txtH.CurrentValue = (this.tank as TankDefinitionSt).CentralHeight.ToString();
                    this.txtH.Tag = "CentralHeight";

                    this.txtDia.CurrentValue = (this.tank as TankDefinitionSt).InnerDia.ToString();
                    this.txtDia.Tag = "InnerDia";

                    // St tanks have no angle, so its box stays hidden and empty.
                    this.txtAl.Visible = false;
                }
                else
                {
                    this.txtH.CurrentValue = (this.tank as TankDefinitionLy).CentralHeight.ToString();
                    this.txtH.Tag = "CentralHeight";

                    this.txtDia.CurrentValue = (this.tank as TankDefinitionLy).InnerDia.ToString();
                    this.txtDia.Tag = "InnerDia";

                    this.txtAl.CurrentValue = (this.tank as TankDefinitionLy).Angle.ToString();
                    this.txtAl.Tag = "Angle";
                }
            }
            // Units are set on all boxes, hidden or not; the angle always uses degrees.
            this.txtDia.CurrentUnit = this.tank.Unit;
            this.txtH.CurrentUnit = this.tank.Unit;
            this.txtAl.CurrentUnit = "°";

            // Validity is reported once at load, so the host knows the state before any edit.
            this.showErrorStatus();

        }

        #region EditBilder Interface

        public override Bitmap GetBitmap()
        {
            String pictname = String.Empty;

            // The sphere test runs afterwards, so it overrides the St picture a sphere tank would
            // otherwise get.
            if (this.tank is TankDefinitionLy)
                pictname = picturePath + "tankCLy.png";
            else
                pictname = picturePath + "tankCSt.png";

            if (this.tank is TankDefinitionSphere)
                pictname = picturePath + "spherical.png";

            Bitmap returnBitmap;

            // A load failure yields a debugger log entry and a blank 10x10 bitmap instead of an
            // exception.
            try
            {
                returnBitmap = new Bitmap(pictname);
            }
            catch (Exception ex)
            {
                Debugger.Log(0, "err", pictname + " error" + ex.Message + ex.StackTrace);
                returnBitmap = new Bitmap(10, 10);
            }

            return returnBitmap;
        }

        #endregion

        /// <summary>
        /// shows the error status in every textbox.
        /// if there is no error send the status to the mainwindow.
        /// </summary>
        private void showErrorStatus()
        {
            bool valid = true;

            // The &= operator (not &&) gives each box its status; valid is true only when all
            // three pass.
            valid &= this.setErrorStatus(this.txtDia);
            valid &= this.setErrorStatus(this.txtH);
            valid &= this.setErrorStatus(this.txtAl);
            this.sendOnValidation(valid);
        }

        /// <summary>
        /// reads the text of the boxes and puts it into the tank
        /// </summary>
        private void readControls()
        {
            // Writes every box the tank kind uses, not just the one that changed; for example,
            // editing the diameter of a Ly tank also re-parses the length and the angle.
            if (this.tank is TankDefinitionSphere)
                (this.tank as TankDefinitionSphere).InnerDia = DtmMethodsBase.DoubleParse(this.txtDia.CurrentValue);
            else
                if (this.tank is TankDefinitionSt)
                {
                    (this.tank as TankDefinitionSt).CentralHeight = DtmMethodsBase.DoubleParse(this.txtH.CurrentValue);
                    (this.tank as TankDefinitionSt).InnerDia = DtmMethodsBase.DoubleParse(this.txtDia.CurrentValue);
                }
                else
                {
                    (this.tank as TankDefinitionLy).CentralHeight = DtmMethodsBase.DoubleParse(this.txtH.CurrentValue);
                    (this.tank as TankDefinitionLy).InnerDia = DtmMethodsBase.DoubleParse(this.txtDia.CurrentValue);
                    (this.tank as TankDefinitionLy).Angle = DtmMethodsBase.DoubleParse(this.txtAl.CurrentValue);
                }

            // The change notice is sent before the validity report, in the same order as on the
            // cap page.
            this.SendOnChanged();
            this.showErrorStatus();
        }

        /// <summary>
        /// ValueChanged event handler for the first parameter textbox
        /// put the new value from the clicked textbox into the tank
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtH_ValueChanged(object sender, System.EventArgs e)
        {
            // All three handlers share readControls, since it rewrites every field for the tank
            // kind.
            this.readControls();
        }

        /// <summary>
        /// ValueChanged event handler for the second parameter textbox
        /// put the new value from the clicked textbox into the tank
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDia_ValueChanged(object sender, System.EventArgs e)
        {
            this.readControls();
        }

        /// <summary>
        /// ValueChanged event handler for the third parameter textbox
        /// put the new value from the clicked textbox into the tank
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtAl_ValueChanged(object sender, System.EventArgs e)
        {
            this.readControls();
        }
	}
}
