using System;
using System.Windows.Forms;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	public class About : ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlSimpleSg
	{
		private System.Windows.Forms.Label lblHeader1;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.Label lblWWW;
		private System.Windows.Forms.Label lblMail;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgCollection;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgVersion;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgCopyright;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgFdt;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgDate;
		private System.Windows.Forms.Label lblHeader2;
		private System.Windows.Forms.Label lblCertification;
		private System.Windows.Forms.Label lblCertificationLink;
		/// <summary>
		/// The only box left editable after setup, and it is hidden for other vendors.
		/// </summary>
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgLicence;
		protected System.Windows.Forms.Button btLicence;
		private System.ComponentModel.Container components = null;

		public About()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Components are released only on an explicit dispose. The base class is called in both
		/// cases so the inherited controls are also cleaned up.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent never assigns this container, so the null check is what lets
				// Dispose run without error.
				if(components != null)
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
            this.lblHeader1 = new System.Windows.Forms.Label();
            this.lblAddress = new System.Windows.Forms.Label();
            this.lblWWW = new System.Windows.Forms.Label();
            this.lblMail = new System.Windows.Forms.Label();
            this.sgCollection = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgVersion = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgCopyright = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgFdt = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgDate = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.lblHeader2 = new System.Windows.Forms.Label();
            this.lblCertification = new System.Windows.Forms.Label();
            this.lblCertificationLink = new System.Windows.Forms.Label();
            this.sgLicence = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.btLicence = new System.Windows.Forms.Button();
            this.panelAction.SuspendLayout();
            this.panelParameter.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelAction
            // 
            this.panelAction.Location = new System.Drawing.Point(0, 592);
            this.panelAction.Name = "panelAction";
            this.panelAction.Size = new System.Drawing.Size(672, 40);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(554, 8);
            this.buttonClose.Name = "buttonClose";
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.sgLicence);
            this.panelParameter.Controls.Add(this.lblCertificationLink);
            this.panelParameter.Controls.Add(this.lblCertification);
            this.panelParameter.Controls.Add(this.lblHeader2);
            this.panelParameter.Controls.Add(this.sgDate);
            this.panelParameter.Controls.Add(this.sgFdt);
            this.panelParameter.Controls.Add(this.sgCopyright);
            this.panelParameter.Controls.Add(this.sgVersion);
            this.panelParameter.Controls.Add(this.sgCollection);
            this.panelParameter.Controls.Add(this.lblMail);
            this.panelParameter.Controls.Add(this.lblWWW);
            this.panelParameter.Controls.Add(this.lblAddress);
            this.panelParameter.Controls.Add(this.lblHeader1);
            this.panelParameter.Controls.Add(this.btLicence);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Size = new System.Drawing.Size(664, 528);
            this.panelParameter.Paint += new System.Windows.Forms.PaintEventHandler(this.panelParameter_Paint);
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 632);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(672, 24);
            // 
            // lblHeader1
            // 
            this.lblHeader1.Location = new System.Drawing.Point(40, 24);
            this.lblHeader1.Name = "lblHeader1";
            this.lblHeader1.Size = new System.Drawing.Size(112, 16);
            this.lblHeader1.TabIndex = 0;
            this.lblHeader1.Text = "Hersteller";
            // 
            // lblAddress
            // 
            this.lblAddress.Location = new System.Drawing.Point(248, 24);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(464, 64);
            this.lblAddress.TabIndex = 1;
            this.lblAddress.Text = "ZALVAREN  ....";
            // 
            // lblWWW
            // 
            this.lblWWW.Location = new System.Drawing.Point(248, 96);
            this.lblWWW.Name = "lblWWW";
            this.lblWWW.Size = new System.Drawing.Size(440, 16);
            this.lblWWW.TabIndex = 2;
            this.lblWWW.Text = "http:...";
            // 
            // lblMail
            // 
            this.lblMail.Location = new System.Drawing.Point(248, 120);
            this.lblMail.Name = "lblMail";
            this.lblMail.Size = new System.Drawing.Size(424, 16);
            this.lblMail.TabIndex = 3;
            this.lblMail.Text = "E-Mail...";
            // 
            // sgCollection
            // 
            this.sgCollection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.sgCollection.CurrentUnit = "";
            this.sgCollection.CurrentValue = null;
            this.sgCollection.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgCollection.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgCollection.FormatInfo = 0;
            this.sgCollection.HelpLink = null;
            this.sgCollection.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgCollection.Label = "Lizenz";
            this.sgCollection.Location = new System.Drawing.Point(16, 152);
            this.sgCollection.Name = "sgCollection";
            this.sgCollection.Readonly = false;
            this.sgCollection.Size = new System.Drawing.Size(464, 24);
            this.sgCollection.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgCollection.TabIndex = 5;
            this.sgCollection.ToolTip = null;
            this.sgCollection.ToolTipStatus = null;
            // 
            // sgVersion
            // 
            this.sgVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.sgVersion.CurrentUnit = "";
            this.sgVersion.CurrentValue = null;
            this.sgVersion.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgVersion.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgVersion.FormatInfo = 0;
            this.sgVersion.HelpLink = null;
            this.sgVersion.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgVersion.Label = "Lizenz";
            this.sgVersion.Location = new System.Drawing.Point(16, 184);
            this.sgVersion.Name = "sgVersion";
            this.sgVersion.Readonly = false;
            this.sgVersion.Size = new System.Drawing.Size(464, 24);
            this.sgVersion.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgVersion.TabIndex = 6;
            this.sgVersion.ToolTip = null;
            this.sgVersion.ToolTipStatus = null;
            // 
            // sgCopyright
            // 
            this.sgCopyright.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.sgCopyright.CurrentUnit = "";
            this.sgCopyright.CurrentValue = "© 2008-2009 Example Instruments KG";
            this.sgCopyright.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgCopyright.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgCopyright.FormatInfo = 0;
            this.sgCopyright.HelpLink = null;
            this.sgCopyright.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgCopyright.Label = "Lizenz";
            this.sgCopyright.Location = new System.Drawing.Point(16, 280);
            this.sgCopyright.Name = "sgCopyright";
            this.sgCopyright.Readonly = false;
            this.sgCopyright.Size = new System.Drawing.Size(464, 24);
            this.sgCopyright.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgCopyright.TabIndex = 7;
            this.sgCopyright.ToolTip = null;
            this.sgCopyright.ToolTipStatus = null;
            // 
            // sgFdt
            // 
            this.sgFdt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.sgFdt.CurrentUnit = "";
            this.sgFdt.CurrentValue = null;
            this.sgFdt.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgFdt.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgFdt.FormatInfo = 0;
            this.sgFdt.HelpLink = null;
            this.sgFdt.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgFdt.Label = "Lizenz";
            this.sgFdt.Location = new System.Drawing.Point(16, 248);
            this.sgFdt.Name = "sgFdt";
            this.sgFdt.Readonly = false;
            this.sgFdt.Size = new System.Drawing.Size(464, 24);
            this.sgFdt.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgFdt.TabIndex = 8;
            this.sgFdt.ToolTip = null;
            this.sgFdt.ToolTipStatus = null;
            // 
            // sgDate
            // 
            this.sgDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.sgDate.CurrentUnit = "";
            this.sgDate.CurrentValue = null;
            this.sgDate.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgDate.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgDate.FormatInfo = 0;
            this.sgDate.HelpLink = null;
            this.sgDate.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgDate.Label = "Lizenz";
            this.sgDate.Location = new System.Drawing.Point(16, 216);
            this.sgDate.Name = "sgDate";
            this.sgDate.Readonly = false;
            this.sgDate.Size = new System.Drawing.Size(464, 24);
            this.sgDate.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgDate.TabIndex = 9;
            this.sgDate.ToolTip = null;
            this.sgDate.ToolTipStatus = null;
            // 
            // lblHeader2
            // 
            this.lblHeader2.Location = new System.Drawing.Point(40, 328);
            this.lblHeader2.Name = "lblHeader2";
            this.lblHeader2.Size = new System.Drawing.Size(112, 16);
            this.lblHeader2.TabIndex = 10;
            this.lblHeader2.Text = "Hinweis";
            // 
            // lblCertification
            // 
            this.lblCertification.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lblCertification.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblCertification.Location = new System.Drawing.Point(40, 352);
            this.lblCertification.Name = "lblCertification";
            this.lblCertification.Size = new System.Drawing.Size(600, 48);
            this.lblCertification.TabIndex = 11;
            this.lblCertification.Text = "ZALVAREN ....";
            // 
            // lblCertificationLink
            // 
            this.lblCertificationLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lblCertificationLink.Location = new System.Drawing.Point(40, 400);
            this.lblCertificationLink.Name = "lblCertificationLink";
            this.lblCertificationLink.Size = new System.Drawing.Size(640, 24);
            this.lblCertificationLink.TabIndex = 12;
            this.lblCertificationLink.Text = "label1";
            // 
            // sgLicence
            // 
            this.sgLicence.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.sgLicence.CurrentUnit = "";
            this.sgLicence.CurrentValue = null;
            this.sgLicence.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgLicence.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgLicence.FormatInfo = 0;
            this.sgLicence.HelpLink = null;
            this.sgLicence.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLicence.Label = "Lizenz";
            this.sgLicence.Location = new System.Drawing.Point(16, 440);
            this.sgLicence.Name = "sgLicence";
            this.sgLicence.Readonly = false;
            this.sgLicence.Size = new System.Drawing.Size(464, 24);
            this.sgLicence.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLicence.TabIndex = 13;
            this.sgLicence.ToolTip = null;
            this.sgLicence.ToolTipStatus = null;
            this.sgLicence.ValueChanged += new System.EventHandler(this.sgLicence_ValueChanged);
            // 
            // btLicence
            // 
            this.btLicence.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btLicence.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btLicence.Location = new System.Drawing.Point(488, 440);
            this.btLicence.Name = "btLicence";
            this.btLicence.Size = new System.Drawing.Size(120, 24);
            this.btLicence.TabIndex = 1;
            this.btLicence.Text = "Lizenz Übernehmen";
            this.btLicence.Click += new System.EventHandler(this.btLicence_Click);
            // 
            // About
            // 
            this.Name = "About";
            this.Size = new System.Drawing.Size(672, 656);
            this.panelAction.ResumeLayout(false);
            this.panelParameter.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// This fills every label and value from the context and the dictionary, sets the status
		/// bar, and shows licence entry only for the vendor's own devices.
		/// </summary>
		protected override bool addFdtAxInit()
		{
			try
			{
				// devData is filled before anything else because SetDatasetStateIcon reads it a
				// few lines below.
				initDevData();

				setInfo();
				initStatusBar();

				// The connection state is reported as ok and the data source as none, because this
				// page shows no device parameters.
				statusBar1.SetDtmState(context, dictionary, FdtControlBase.ConnectionStates.ok);
				statusBar1.SetNamurIcon(DtmMethodsBase.StatusIconId.Default, dictionary);
        statusBar1.SetUserIcon(context, dictionary);
				statusBar1.SetDatasetStateIcon(devData, dictionary);

        statusBar1.SetDataSource(context, dictionary, StatusBarDb.DataSource.None, false, false);

				buttonClose.Text = this.dictionary.Text("13");

        this.lblHeader1.Text = this.dictionary.Text("devA_sId_64");

				// Labels treat a single ampersand as a mnemonic prefix, so each one is doubled to
				// show the address text literally.
				this.lblAddress.Text = this.context.DtmVendor.Address.Replace("&", "&&");
				this.lblWWW.Text = this.context.DtmVendor.Homepage;
				this.lblMail.Text = this.context.DtmVendor.MailAddress;

        this.sgCollection.Label = this.context.DtmVendor.CollectionName;
        this.sgVersion.Label = this.dictionary.Text("devA_sId_60");
        this.sgDate.Label = this.dictionary.Text("devA_sId_61");
        this.sgFdt.Label = this.dictionary.Text("devA_sId_62");
        this.sgCopyright.Label = this.dictionary.Text("devA_sId_63");

				// The designer leaves these boxes editable, so setup turns each one into read-only
				// string output.
				this.sgCollection.Format = Format.String;
				this.sgCollection.Readonly = true;

				this.sgVersion.Format = Format.String;
				this.sgVersion.Readonly = true;

				this.sgDate.Format = Format.String;
				this.sgDate.Readonly = true;

				this.sgFdt.Format = Format.String;
				this.sgFdt.Readonly = true;

        this.sgCopyright.Format = Format.String;
        this.sgCopyright.Readonly = true;

				// With a collection of "Base" and a DtmLicence of 1, for example, the box shows
				// "Base (" plus the dictionary text for key devA_sId_179 plus ")".
				if (this.context.DtmVendor.ShortName == "ZALVAREN")
				{
					// Only the vendor's own devices get a licence status suffix. A DtmLicence of 1
					// selects one text and any other value selects the other.
					if (this.context.DtmLicence == 1)
					{
						this.sgCollection.CurrentValue = this.context.DtmCollection + " (" + this.dictionary.Text("devA_sId_179") + ")";
					}
					else
					{
						this.sgCollection.CurrentValue = this.context.DtmCollection + " (" + this.dictionary.Text("devA_sId_180") + ")";
					}

				}
				else
				{
					this.sgCollection.CurrentValue = this.context.DtmCollection;
				}	
	
				this.sgVersion.CurrentValue = this.context.DtmVersion;
				this.sgDate.CurrentValue = this.context.DtmDate;
				// The framework level is a fixed string and is not taken from the context.
				this.sgFdt.CurrentValue = "1.2.1";
				this.sgCopyright.CurrentValue = this.context.DtmVendor.Copyright;

				this.lblHeader2.Text = this.dictionary.Text("27");
				this.lblCertification.Text = this.dictionary.Text("29065");
        // This clears the designer placeholder text, so the link label stays empty.
        this.lblCertificationLink.Text = "";
                
				this.sgLicence.Label = this.dictionary.Text("devB_sId_328");
        this.sgLicence.Format = Format.String;
        // The first stored licence for this vendor is prefilled. The button still starts disabled.
        this.sgLicence.CurrentValue = ZALVAREN.EddDtmSuite.Runtime.Licence.ReadFirstLicence(this.context.DtmVendor.ShortName);

        // Enabled is cleared after the prefill, so even if that assignment raises ValueChanged,
        // the button still ends up disabled.
        this.btLicence.Text = this.dictionary.Text("devB_sId_330");
				// The button stays disabled until sgLicence_ValueChanged sees a non-empty entry.
				this.btLicence.Enabled = false;

				// Both controls follow the same comparison that panelParameter_Paint uses for its
				// third separator.
				this.sgLicence.Visible = (this.context.DtmVendor.ShortName == "ZALVAREN");
				this.btLicence.Visible = (this.context.DtmVendor.ShortName == "ZALVAREN");

			}
			catch ( Exception e )
			{
				// Any control not yet reached when the exception happens keeps its designer text.
				Debug.WriteLine("addFdtAxInit error: " + e.Message, "About"); 
			}

			// This method always reports success. An exception only ends setup early and is traced
			// to debug output.
			return true;
		}


		private void panelParameter_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				int xStart = 10;
				// With the designer width of 664, each line runs from x = 10 to x = 644.
				int xEnd = this.panelParameter.Width - 20;

				// The separator sits midway between the bottom of the mail label and the top of
				// the collection box, e.g. (152 + 120 + 16) / 2 = 144 with the designer layout.
				int yCurrent = (this.sgCollection.Top + this.lblMail.Top + this.lblMail.Height)/2;
				System.Drawing.Point ptFrom = new System.Drawing.Point(xStart, yCurrent);
				System.Drawing.Point ptTo = new System.Drawing.Point(xEnd, yCurrent);

				e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Black), ptFrom, ptTo);

				yCurrent = (this.lblHeader2.Top + this.sgCopyright.Top + this.sgCopyright.Height)/2;
				ptFrom = new System.Drawing.Point(xStart, yCurrent);
				ptTo = new System.Drawing.Point(xEnd, yCurrent);

				e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Black), ptFrom, ptTo);

				// The licence separator is drawn only for the vendor whose licence box and button
				// are made visible in addFdtAxInit, e.g. 440 - 10 = 430.
				if (this.context.DtmVendor.ShortName == "ZALVAREN")
				{

				yCurrent = this.sgLicence.Top - 10;
				ptFrom = new System.Drawing.Point(xStart, yCurrent);
				ptTo = new System.Drawing.Point(xEnd, yCurrent);

				e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Black), ptFrom, ptTo);
				}

			}
			catch ( Exception ex )
			{
				Debug.WriteLine("panelParameter_Paint error: " + ex.Message, "About"); 
			}		
		}

		private void sgLicence_ValueChanged(object sender, System.EventArgs e)
		{
			try
			{
				// The check only compares against the empty string, so whitespace alone is enough
				// to enable the button.
				string strEntry = this.sgLicence.CurrentValue;
				// The button is enabled whenever the entry differs from the empty string.
				this.btLicence.Enabled = (strEntry != "");
			}
			catch ( Exception ex )
			{
				Debug.WriteLine("sgLicence_ValueChanged error: " + ex.Message, "About"); 
			}
		}

		private void btLicence_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Upper-casing with a fixed culture keeps the key independent of the user's
				// locale, for example the Turkish dotted i. The same upper-cased string is both
				// checked and written.
				string code = this.sgLicence.CurrentValue.ToUpper(new System.Globalization.CultureInfo("en"));

				// A key that passes the check is written under the vendor short name and then
				// confirmed to the user. A failing key writes nothing and shows the other message.
				if (ZALVAREN.EddDtmSuite.Runtime.Licence.CheckLicenceKey(code) == true)
				{
          ZALVAREN.EddDtmSuite.Runtime.Licence.WriteLicence(code, this.context.DtmVendor.ShortName);
					this.context.SpecificFunctionContext.FdtExclamationBox(this.dictionary.Text("devB_sId_329"));
				}
				else
				{
					this.context.SpecificFunctionContext.FdtExclamationBox(this.dictionary.Text("devB_sId_327"));
				}

			}
			catch ( Exception ex )
			{
				// If reading the entry, checking the key or writing it fails, the user sees no
				// message box and the error only reaches debug output.
				Debug.WriteLine("btLicence_Click error: " + ex.Message, "About"); 
			}	
		}
	}
}
