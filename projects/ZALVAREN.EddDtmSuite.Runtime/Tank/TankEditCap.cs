/*
 * Edits one end of a tank, top or bottom as chosen by step.Name, for a TankDefinitionSt or,
 * otherwise, a TankDefinitionLy. AddInitialization fills the type list, takes the matching end
 * object from the tank into cap and shows its values. Picking a new type in lstForm builds a fresh
 * end object, stores it into the same tank slot and redraws the boxes. The three text boxes are
 * shared across end types, so setControls decides which property each box shows and readControls
 * writes them back by the same case mapping. Every change ends with SendOnChanged and then
 * showErrorStatus, which reports the validity of all boxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Edit page for the top or bottom end of a tank.
	/// </summary>
	public class TankEditCap : ZALVAREN.EddDtmSuite.Runtime.Tank.TankEditBase
    {
        /// <summary>
        /// Selects the end type; its CurrentValueId is read as a TankEnd.CapType by setControls,
        /// readControls, GetBitmap and the change handlers.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList lstForm;
        /// <summary>
        /// Shared box: it holds H1 for rounded ends, Height for spherical ends and EndDia for
        /// conical ends, as set by setControls.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtH1;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtThk;
        /// <summary>
        /// Holds Height for conical and slope ends and is hidden for the other types.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox txtL1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The end object being edited; it is the same object as the tank's top or bottom, so
        /// writes through it change the tank directly, and lstForm_ValueChanged replaces it in both
        /// places.
        /// </summary>
        private TankEnd cap;
        public TankEditCap()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal; base.Dispose runs in
			// both cases.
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
            this.lstForm = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.txtH1 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.txtThk = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.txtL1 = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.SuspendLayout();
            // 
            // lstForm
            // 
            this.lstForm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstForm.CurrentValue = null;
            this.lstForm.CurrentValueId = -1;
            this.lstForm.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.lstForm.HelpLink = null;
            this.lstForm.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.lstForm.Label = "Bauform";
            this.lstForm.Location = new System.Drawing.Point(6, 12);
            this.lstForm.Name = "lstForm";
            this.lstForm.Size = new System.Drawing.Size(612, 24);
            this.lstForm.Sorted = false;
            this.lstForm.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.lstForm.TabIndex = 0;
            this.lstForm.ToolTip = null;
            this.lstForm.ToolTipStatus = null;
            this.lstForm.ValueChanged += new System.EventHandler(this.lstForm_ValueChanged);
            // 
            // txtH1
            // 
            this.txtH1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtH1.CurrentUnit = "";
            this.txtH1.CurrentValue = null;
            this.txtH1.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.txtH1.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.txtH1.FormatInfo = 0;
            this.txtH1.HelpLink = null;
            this.txtH1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.txtH1.Label = "h1";
            this.txtH1.Location = new System.Drawing.Point(6, 102);
            this.txtH1.Name = "txtH1";
            this.txtH1.Readonly = false;
            this.txtH1.Size = new System.Drawing.Size(612, 24);
            this.txtH1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.txtH1.TabIndex = 1;
            this.txtH1.ToolTip = null;
            this.txtH1.ToolTipStatus = null;
            this.txtH1.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.txtH1.ValueChanged += new System.EventHandler(this.txtH1_ValueChanged);
            // 
            // txtThk
            // 
            this.txtThk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtThk.CurrentUnit = "";
            this.txtThk.CurrentValue = null;
            this.txtThk.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.txtThk.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.txtThk.FormatInfo = 0;
            this.txtThk.HelpLink = null;
            this.txtThk.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.txtThk.Label = "Wanddicke";
            this.txtThk.Location = new System.Drawing.Point(6, 72);
            this.txtThk.Name = "txtThk";
            this.txtThk.Readonly = false;
            this.txtThk.Size = new System.Drawing.Size(612, 24);
            this.txtThk.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.txtThk.TabIndex = 2;
            this.txtThk.ToolTip = null;
            this.txtThk.ToolTipStatus = null;
            this.txtThk.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.txtThk.ValueChanged += new System.EventHandler(this.txtThk_ValueChanged);
            // 
            // txtL1
            // 
            this.txtL1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtL1.CurrentUnit = "";
            this.txtL1.CurrentValue = null;
            this.txtL1.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.txtL1.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.txtL1.FormatInfo = 0;
            this.txtL1.HelpLink = null;
            this.txtL1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.txtL1.Label = "L";
            this.txtL1.Location = new System.Drawing.Point(6, 42);
            this.txtL1.Name = "txtL1";
            this.txtL1.Readonly = false;
            this.txtL1.Size = new System.Drawing.Size(612, 24);
            this.txtL1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.txtL1.TabIndex = 3;
            this.txtL1.ToolTip = null;
            this.txtL1.ToolTipStatus = null;
            this.txtL1.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.txtL1.ValueChanged += new System.EventHandler(this.txtL1_ValueChanged);
            // 
            // TankEditCap
            // 
            this.Controls.Add(this.txtL1);
            this.Controls.Add(this.txtThk);
            this.Controls.Add(this.txtH1);
            this.Controls.Add(this.lstForm);
            this.Name = "TankEditCap";
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Order matters here: the list must be filled before CurrentValueId is set, and
        /// CurrentValueId must be set before setControls, which switches on it.
        /// </summary>
        protected override void AddInitialization()
        {
            lstForm.Label = this.dictionary.Text("userA_sId_80");
            txtThk.Label = this.dictionary.Text("101250000");
            txtH1.Label = this.dictionary.Text("userA_sId_92") + "(h1)";

            // Any step name other than "top" is treated as the bottom end.
            if (step.Name == "top")
            {
                this.label = this.dictionary.Text("userA_sId_75");
                this.highlight = "top";

                // A tank that is not TankDefinitionSt is cast as TankDefinitionLy.
                if (tank is TankDefinitionSt)
                {
                    // A top end of an St tank gets the St list without the bottom-only entry.
                    listAddStCap(false);
                    this.cap = (tank as TankDefinitionSt).top;
                }
                else
                {
                    listAddLyCap();
                    this.cap = (tank as TankDefinitionLy).top;
                }
            }
            else
            {
                this.label = this.dictionary.Text("userA_sId_76");
                this.highlight = "bottom";

                if (tank is TankDefinitionSt)
                {
                    listAddStCap(true);
                    this.cap = (tank as TankDefinitionSt).bottom;
                }
                else
                {
                    listAddLyCap();
                    this.cap = (tank as TankDefinitionLy).bottom;
                }
            }
            // Selecting the cap's own type makes the page show the stored end rather than a
            // default one.
            this.lstForm.CurrentValueId = (int)this.cap.Bodentyp;
            this.setControls();

            this.showErrorStatus ();

        }

        /// <summary>
        /// The ids are read back as CapType values by the switches; 3 is not offered, and id 6 is
        /// added only for a bottom end.
        /// </summary>
        private void listAddStCap(bool bottom)
        {
            lstForm.Add(0, this.dictionary.Text("userA_sId_70"));
            lstForm.Add(1, this.dictionary.Text("userA_sId_71"));
            lstForm.Add(2, this.dictionary.Text("userA_sId_72"));
            lstForm.Add(4, this.dictionary.Text("102050000"));
            lstForm.Add(5, this.dictionary.Text("106550000"));                       
                        
            lstForm.Add(7, this.dictionary.Text("userA_sId_67"));  

            if (bottom)         
                lstForm.Add(6, this.dictionary.Text("userB_sId_243"));			
        }

        /// <summary>
        /// Offers the same first five entries as the St list, for both ends, without ids 7 and 6.
        /// </summary>
        private void listAddLyCap()
        {
            lstForm.Add(0, this.dictionary.Text("userA_sId_70"));
            lstForm.Add(1, this.dictionary.Text("userA_sId_71"));
            lstForm.Add(2, this.dictionary.Text("userA_sId_72"));
            lstForm.Add(4, this.dictionary.Text("102050000"));                     
            lstForm.Add(5, this.dictionary.Text("106550000"));                     
        }

        #region EditBilder Interface
        
        public override Bitmap GetBitmap()
		{

            string pictname="";

            // Kloepper, korbbogen and DIN6608 share one picture; a type without a case leaves the
            // base name empty, so only the suffix is used.
            switch((TankEnd.CapType) lstForm.CurrentValueId)
			{
                case TankEnd.CapType.kloepper:
                case TankEnd.CapType.korbbogen:
                case TankEnd.CapType.DIN6608:
					pictname = "kloepper";
					break;
                case TankEnd.CapType.flat:
                    pictname = "flat";
					break;
                case TankEnd.CapType.spherical:
					pictname = "sphere";
					break;
                case TankEnd.CapType.conical:
					pictname = "cone";
					break;
                case TankEnd.CapType.slope:
					pictname = "slope";
					break;					
			}
            // The suffix depends on the end and the tank kind; for example, a conical top of an St
            // tank gives "coneTop.png", which is then prefixed with picturePath.
            if ( step.Name == "top" )
                if (tank is TankDefinitionSt)
                    pictname += "Top.png";
                else
                    pictname += "top.png";
            else
                if (tank is TankDefinitionSt)
                    pictname += "Bottom.png";
                else
                    pictname += "Bottom.png";
            pictname = picturePath + pictname;

			Bitmap returnBitmap;
			// If the file is missing or unreadable, a message goes to an attached debugger and a
			// blank 10x10 bitmap is returned, so the caller always gets a bitmap.
			try
			{
                returnBitmap = new Bitmap(pictname);
			}
			catch (Exception ex)
			{
				Debugger.Log(0,"err",pictname + " error" + ex.Message + ex.StackTrace);
				returnBitmap = new Bitmap(10,10);
			}

			return returnBitmap;
		}

        #endregion

        /// <summary>
        /// ValueChanged event handler for the dropdown list
        /// creates a new tank cap of the selected type and puts it into the tank
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstForm_ValueChanged(object sender, System.EventArgs e)
        {
            // The diameter seeds the new end; it stays 0 for a tank that is neither St nor Ly.
            double dia = 0;

            if (this.tank is TankDefinitionSt)
                dia = (this.tank as TankDefinitionSt).InnerDia;
            if (this.tank is TankDefinitionLy)
                dia = (this.tank as TankDefinitionLy).InnerDia;

            // Each case builds a default end. For example, with InnerDia 2000 a spherical end gets
            // Height 1000, a conical end gets EndDia 1000 and Height 1000, and a slope gets Height
            // 1000. A flat end gets no diameter, and an id without a case keeps the previous cap
            // object.
            switch ((TankEnd.CapType)this.lstForm.CurrentValueId)
            {
                case TankEnd.CapType.kloepper:
                    this.cap = new TankEndKloepper();
                    this.cap.InnerDia = dia;
                    break;

                case TankEnd.CapType.korbbogen:
                    this.cap = new TankEndKorbbogen();
                    this.cap.InnerDia = dia;
                    break;

                case TankEnd.CapType.DIN6608:
                    this.cap = new TankEndDin6608();
                    this.cap.InnerDia = dia;
                    break;

                case TankEnd.CapType.flat:
                    this.cap = new TankEndFlat();
                    break;

                case TankEnd.CapType.spherical:
                    this.cap = new TankEndSpheric();
                    this.cap.InnerDia = dia;
                    (this.cap as TankEndSpheric).Height = dia / 2;
                    break;

                case TankEnd.CapType.conical:
                    this.cap = new TankEndCone();
                    this.cap.InnerDia = dia;
                    (this.cap as TankEndCone).EndDia = dia / 2;
                    (this.cap as TankEndCone).Height = dia / 2;
                    break;

                case TankEnd.CapType.slope:
                    this.cap = new TankEndSlope();
                    this.cap.InnerDia = dia;
                    (this.cap as TankEndSlope).Height = dia / 2;
                    break;
            }

            // Stores the object into the same slot AddInitialization read it from, keeping cap and
            // the tank in step.
            if (step.Name == "top")
                if (tank is TankDefinitionSt)
                    (tank as TankDefinitionSt).top = cap;
                else
                    (tank as TankDefinitionLy).top = cap;
            else
                if (tank is TankDefinitionSt)
                    (tank as TankDefinitionSt).bottom = cap;
                else
                    (tank as TankDefinitionLy).bottom = cap;

            // Resyncs the list to the object's own Bodentyp, so an id that built nothing shows the
            // type of the retained cap again.
            this.lstForm.CurrentValueId = (int)this.cap.Bodentyp;
            this.setControls();
            this.SendOnChanged();
            this.showErrorStatus();
        }

        /// <summary>
        /// shows the cap properties
        /// </summary>
        private void setControls()
        {
            // Row positions match the designer layout. Row 0 holds the type list, so the visible
            // boxes are packed from row 1 downward without gaps.
            var ys = new int[] { 12, 42, 72, 102 };

            // Types with no case here leave the boxes' visibility and values as they were.
            switch ((TankEnd.CapType)lstForm.CurrentValueId)
            {
                case TankEnd.CapType.kloepper:
                case TankEnd.CapType.DIN6608:
                case TankEnd.CapType.korbbogen:
                case TankEnd.CapType.dish:
                    this.txtH1.Visible = true;
                    this.txtH1.Label = this.dictionary.Text("userA_sId_92") + "(h1)";
                    // The cast relies on cap having been built for the selected type; all four of
                    // these types are handled as TankEndRounded.
                    this.txtH1.CurrentValue = (this.cap as TankEndRounded).H1.ToString();
                    this.txtH1.CurrentUnit = this.tank.Unit;
                    this.txtH1.Tag = "H1";

                    this.txtL1.Visible = false;

                    this.txtThk.Visible = true;
                    this.txtThk.CurrentValue = (this.cap as TankEndRounded).WallThk.ToString();
                    this.txtThk.CurrentUnit = this.tank.Unit;
                    this.txtThk.Tag = "WallThk";

                    this.txtThk.Top = ys[1];
                    this.txtH1.Top = ys[2];
                    break;

                case TankEnd.CapType.flat:
                    this.txtH1.Visible = false;
                    this.txtThk.Visible = false;
                    this.txtL1.Visible = false;
                    break;

                case TankEnd.CapType.spherical:
                    this.txtH1.Visible = true;
                    // Spherical ends reuse txtH1 for Height and relabel it; the rounded case
                    // restores the label when the type changes back.
                    this.txtH1.Label = "L";
                    this.txtH1.CurrentValue = (this.cap as TankEndSpheric).Height.ToString();
                    this.txtH1.CurrentUnit = this.tank.Unit;
                    this.txtH1.Tag = "Height";

                    this.txtThk.Visible = false;
                    this.txtL1.Visible = false;

                    this.txtH1.Top = ys[1];
                    break;

                case TankEnd.CapType.conical:
                    this.txtH1.Visible = true;
                    this.txtH1.Label = "D";
                    // For cones, txtH1 carries EndDia and txtL1 carries Height.
                    this.txtH1.CurrentValue = (this.cap as TankEndCone).EndDia.ToString();
                    this.txtH1.CurrentUnit = this.tank.Unit;
                    this.txtH1.Tag = "EndDia";

                    this.txtThk.Visible = false;

                    this.txtL1.Visible = true;
                    this.txtL1.CurrentValue = (this.cap as TankEndCone).Height.ToString();
                    this.txtL1.CurrentUnit = this.tank.Unit;
                    this.txtL1.Tag = "Height";

                    this.txtH1.Top = ys[1];
                    this.txtL1.Top = ys[2];
                    break;

                case TankEnd.CapType.slope:
                    this.txtH1.Visible = false;
                    this.txtThk.Visible = false;

                    this.txtL1.Visible = true;
                    this.txtL1.CurrentValue = (this.cap as TankEndSlope).Height.ToString();
                    this.txtL1.CurrentUnit = this.tank.Unit;
                    this.txtL1.Tag = "Height";

                    this.txtL1.Top = ys[1];
                    break;
            }
        }

        /// <summary>
        /// read back the changes from the cap properties into the tank cap object
        /// </summary>
        private void readControls()
        {
            // Mirrors setControls: each box is parsed back into the property its case put there,
            // so the two switches must change together.
            switch ((TankEnd.CapType)lstForm.CurrentValueId)
            {
                case TankEnd.CapType.kloepper:
                case TankEnd.CapType.DIN6608:
                case TankEnd.CapType.korbbogen:
                case TankEnd.CapType.dish:
                    (this.cap as TankEndRounded).H1 = DtmMethodsBase.DoubleParse(this.txtH1.CurrentValue);
                    (this.cap as TankEndRounded).WallThk = DtmMethodsBase.DoubleParse(this.txtThk.CurrentValue);
                    break;

                case TankEnd.CapType.flat:
                    // Flat ends have nothing to parse, but the change and validity are still
                    // reported.
                    break;

                case TankEnd.CapType.spherical:
                    (this.cap as TankEndSpheric).Height = DtmMethodsBase.DoubleParse(this.txtH1.CurrentValue);
                    break;

                case TankEnd.CapType.conical:
                    (this.cap as TankEndCone).EndDia = DtmMethodsBase.DoubleParse(this.txtH1.CurrentValue);
                    (this.cap as TankEndCone).Height = DtmMethodsBase.DoubleParse(this.txtL1.CurrentValue);
                    break;

                case TankEnd.CapType.slope:
                    (this.cap as TankEndSlope).Height = DtmMethodsBase.DoubleParse(this.txtL1.CurrentValue);
                    break;
            }
            
            this.SendOnChanged();
            this.showErrorStatus();
        }

        /// <summary>
        /// shows the error status in every textbox.
        /// if there is no error send the status to the mainwindow.
        /// </summary>
        private void showErrorStatus ()
        {
            // The &= operator (not &&) makes sure every box is checked and marked even after one
            // fails; valid is true only when all three pass.
            bool valid = true;
            valid &= this.setErrorStatus(this.txtH1);
            valid &= this.setErrorStatus(this.txtThk);
            valid &= this.setErrorStatus(this.txtL1);
            this.sendOnValidation(valid);
        }

        private void txtH1_ValueChanged(object sender, System.EventArgs e)
        {
            this.readControls();
        }

        private void txtL1_ValueChanged(object sender, System.EventArgs e)
        {
            this.readControls();
        }

        private void txtThk_ValueChanged(object sender, System.EventArgs e)
        {
            // For rounded types, a new thickness derives h1. First the current h1 text is stored
            // in the cap, then the box is overwritten with 3.5 times the thickness; for example, a
            // thickness of 4 gives 14.
            switch ((TankEnd.CapType)lstForm.CurrentValueId)
            {
                case TankEnd.CapType.kloepper:
                case TankEnd.CapType.DIN6608:
                case TankEnd.CapType.korbbogen:
                case TankEnd.CapType.dish:
                    (this.cap as TankEndRounded).H1 = DtmMethodsBase.DoubleParse(this.txtH1.CurrentValue);
                    double thk = DtmMethodsBase.DoubleParse(this.txtThk.CurrentValue);
                    this.txtH1.CurrentValue = (thk * 3.5).ToString();
                    break;
            }

            // readControls parses both boxes again, so the derived h1 and the new thickness both
            // end up in the cap.
            this.readControls();
        }
    }
}
