/*
 * A setup-assistant page that offers four import choices as radio buttons beside a picture area,
 * placed on panels inherited from AssistentPageBase. The constructor builds the controls through
 * InitializeComponent. When the page is validated, ValidatePage turns the checked button into an
 * ImportMode and stores it in the navigator's ImportSelection, which is the page's only output.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Import de.zalvaren Datensatz, wird von der setup Assistant Bar verwendet
	/// </summary>
	public class ImportControlSelections : AssistentPageBase
	{
		private PictureBox pictureArea;
		/// <summary>
		/// All four buttons share panelEdit, so Windows Forms lets only one of them be checked at a
		/// time.
		/// </summary>
		private RadioButton radioButtonSel1;
		private RadioButton radioButtonSel2;
		private RadioButton radioButtonSel3;
		private RadioButton radioButtonSel4;
		private Label labelhdr;
		private Label labelInfoDevice;
		private Label labelInfoOpt;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public ImportControlSelections()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so it stays null here and the check
			// keeps Dispose from failing.
			if( disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureArea = new PictureBox();
			this.radioButtonSel1 = new RadioButton();
			this.radioButtonSel2 = new RadioButton();
			this.radioButtonSel3 = new RadioButton();
			this.radioButtonSel4 = new RadioButton();
			this.labelhdr = new Label();
			this.labelInfoDevice = new Label();
			this.labelInfoOpt = new Label();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.labelInfoOpt);
			this.panelEdit.Controls.Add(this.labelInfoDevice);
			this.panelEdit.Controls.Add(this.labelhdr);
			this.panelEdit.Controls.Add(this.radioButtonSel4);
			this.panelEdit.Controls.Add(this.radioButtonSel3);
			this.panelEdit.Controls.Add(this.radioButtonSel2);
			this.panelEdit.Controls.Add(this.radioButtonSel1);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 218);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			//
			// lblHdInfo
			//
			this.lblHdInfo.Name = "lblHdInfo";
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = DockStyle.Fill;
			this.pictureArea.Location = new System.Drawing.Point(0, 0);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(592, 200);
			this.pictureArea.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 3;
			this.pictureArea.TabStop = false;
			//
			//radioButtonSel1
			//
			this.radioButtonSel1.Location = new System.Drawing.Point(54, 72);
			this.radioButtonSel1.Name = "radioButtonSel1";
			this.radioButtonSel1.Size = new System.Drawing.Size(342, 24);
			this.radioButtonSel1.TabIndex = 0;
			this.radioButtonSel1.Text = "Daten des Geräts wiederherstellen";
			//
			//radioButtonSel2
			//
			this.radioButtonSel2.Location = new System.Drawing.Point(54, 138);
			this.radioButtonSel2.Name = "radioButtonSel2";
			this.radioButtonSel2.Size = new System.Drawing.Size(342, 24);
			this.radioButtonSel2.TabIndex = 1;
			this.radioButtonSel2.Text = "Daten eines anderen Geräts übernehmen";
			//
			//radioButtonSel3
			//
			this.radioButtonSel3.Location = new System.Drawing.Point(54, 162);
			this.radioButtonSel3.Name = "radioButtonSel3";
			this.radioButtonSel3.Size = new System.Drawing.Size(342, 24);
			this.radioButtonSel3.TabIndex = 2;
			this.radioButtonSel3.Text = "Benutzerdefinierte Übernahme von Daten";
			//
			//radioButtonSel4
			//
			this.radioButtonSel4.Location = new System.Drawing.Point(54, 186);
			this.radioButtonSel4.Name = "radioButtonSel4";
			this.radioButtonSel4.Size = new System.Drawing.Size(342, 24);
			this.radioButtonSel4.TabIndex = 3;
			this.radioButtonSel4.Text = "Nur geänderte Daten übernehmen";

            this.labelhdr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelhdr.Location = new System.Drawing.Point(24, 12);
            this.labelhdr.Name = "labelhdr";
            this.labelhdr.Size = new System.Drawing.Size(486, 18);
            this.labelhdr.TabIndex = 4;
            this.labelhdr.Text = "labelhdr";
            // 
            // labelInfoDevice
            // 
            this.labelInfoDevice.Location = new System.Drawing.Point(24, 36);
            this.labelInfoDevice.Name = "labelInfoDevice";
            this.labelInfoDevice.Size = new System.Drawing.Size(486, 30);
            this.labelInfoDevice.TabIndex = 5;
            this.labelInfoDevice.Text = "label2";
            // 
            // labelInfoOpt
            // 
            this.labelInfoOpt.Location = new System.Drawing.Point(24, 102);
            this.labelInfoOpt.Name = "labelInfoOpt";
            this.labelInfoOpt.Size = new System.Drawing.Size(486, 30);
            this.labelInfoOpt.TabIndex = 6;
            this.labelInfoOpt.Text = "label3";
            // 
            // ImportControlSelections
            // 
            this.Name = "ImportControlSelections";
            this.Size = new System.Drawing.Size(592, 450);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private enum ParameterSelect
		{
			Nothing = -1,
			Kunden = 1,
			Spezial = 2,
			Labor = 3
		};

        /// <summary>
        /// Ok-Button
        /// </summary>
        public override bool ValidatePage()
        {
            // Restore is the fallback, so a page with no button checked still hands Restore to the
            // navigator.
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.ImportMode mode = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.ImportMode.Restore;
            if (this.radioButtonSel1.Checked)
            {
                mode = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.ImportMode.Restore;
            }
            if (this.radioButtonSel2.Checked)
            {
                mode = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.ImportMode.CloneToSlave;
            }
            if (this.radioButtonSel3.Checked)
            {
                mode = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.ImportMode.UserSelection;
            }
            if (this.radioButtonSel4.Checked)
            {
                mode = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.ImportMode.OnlyChanged;
            }         
            (navigator as ZALVAREN.EddDtmSuite.Runtime.GUI.ImportAssiNavigator).ImportSelection = mode;
            // The page always reports itself valid once the mode is stored.
            return true;
        }

	}
}
