/*
 * Lets the user choose how replacement electronics are initialized: from the internet, from a
 * file, manually, or in expert mode. initPage picks one of two localized text sets depending on
 * IsDeviceLabelVisible and selects internet by default. For capacitive devices it hides the manual
 * and expert options, and it blocks stepping back. ValidatePage first asks, through
 * onAction("GetRunningGuiList"), which GUIs are running and refuses to continue while any id other
 * than 23 or 15 is listed. Only when communication is possible does it store the chosen mode on
 * the HwExNavigator and allow stepping back again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

//*******************************************************************

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Wizard page choosing how the replacement electronics are initialized.
	/// </summary>
	public class SelectionPage : AssistentPageBase
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rbInet;
		private System.Windows.Forms.RadioButton rbFile;
		private System.Windows.Forms.RadioButton rbManual;
		/// <summary>
		/// label2 sits above rbManual and label3 above rbExpert; initPage hides each label together
		/// with its option.
		/// </summary>
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rbExpert;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets the base page
		/// release its own panels.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		public SelectionPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.rbInet = new System.Windows.Forms.RadioButton();
			this.rbFile = new System.Windows.Forms.RadioButton();
			this.rbManual = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.rbExpert = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.panelPicture.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.label3);
			this.panelPicture.Controls.Add(this.rbExpert);
			this.panelPicture.Controls.Add(this.label2);
			this.panelPicture.Controls.Add(this.rbManual);
			this.panelPicture.Controls.Add(this.rbFile);
			this.panelPicture.Controls.Add(this.rbInet);
			this.panelPicture.Controls.Add(this.label1);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 344);
			// 
			// panelEdit
			// 
			this.panelEdit.Location = new System.Drawing.Point(0, 376);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 32);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(520, 80);
			this.label1.TabIndex = 4;
			this.label1.Text = "Für die korrekte Funktion des Gerätes muss eine Initialisierung der Ersatzelektron" +
				"ik durchgeführt werden.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rbInet
			// 
			this.rbInet.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbInet.Location = new System.Drawing.Point(64, 96);
			this.rbInet.Name = "rbInet";
			this.rbInet.Size = new System.Drawing.Size(456, 16);
			this.rbInet.TabIndex = 5;
			this.rbInet.Text = "radioButton1";
			// 
			// rbFile
			// 
			this.rbFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbFile.Location = new System.Drawing.Point(64, 120);
			this.rbFile.Name = "rbFile";
			this.rbFile.Size = new System.Drawing.Size(456, 16);
			this.rbFile.TabIndex = 6;
			this.rbFile.Text = "radioButton1";
			// 
			// rbManual
			// 
			this.rbManual.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbManual.Location = new System.Drawing.Point(64, 216);
			this.rbManual.Name = "rbManual";
			this.rbManual.Size = new System.Drawing.Size(456, 16);
			this.rbManual.TabIndex = 7;
			this.rbManual.Text = "radioButton1";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(32, 160);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(520, 56);
			this.label2.TabIndex = 8;
			this.label2.Text = "Für die korrekte Funktion des Gerätes muss eine Initialisierung der Ersatzelektron" +
				"ik durchgeführt werden.";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rbExpert
			// 
			this.rbExpert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbExpert.Location = new System.Drawing.Point(64, 304);
			this.rbExpert.Name = "rbExpert";
			this.rbExpert.Size = new System.Drawing.Size(456, 16);
			this.rbExpert.TabIndex = 9;
			this.rbExpert.Text = "expertenmodus";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(32, 264);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(520, 40);
			this.label3.TabIndex = 10;
			this.label3.Text = "label3";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SelectionPage
			// 
			this.Name = "SelectionPage";
			this.Size = new System.Drawing.Size(592, 408);
			this.panelPicture.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		internal static int marginLeft=30;


		#region ******INIT BLOCK*******

		/// <summary>
		/// Blocks leaving the page while other GUIs are running, then stores the chosen mode, but
		/// only when communication is possible.
		/// </summary>
		public override bool ValidatePage()
		{
			// Filled through the ref parameter of onAction; if nothing is written it stays empty
			// and splits into a single entry, which the loop skips.
			string dttnamen="";
			this.onAction("GetRunningGuiList","",ref dttnamen);
			// The list is comma separated and the loop skips the last element, so a trailing comma
			// yields no empty entry; ids 23 and 15 are the only ones tolerated.
			string[] sa=dttnamen.Split(new char[]{','});
			for(int i=0;i<sa.Length-1;i++)
			{
				// For example, "23,15," splits into "23", "15" and "", and both checked ids pass;
				// "23,7," stops at "7".
				if(sa[i]!="23")
				{
					if(sa[i]!="15")
					{
						// Returning false keeps the user on this page until the other GUIs are
						// closed.
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("dev_a_sId_348"));
						return false;
					}
				}
			}

			if(arg.Context.CommunicationPossible==true)
			{
				//Mode-Definition
				if(rbInet.Checked==true)
					(navigator as HwExNavigator).Mode=HwExNavigator.Modes.internet;
				// Separate ifs are used, but at most one button is checked, so Mode is assigned at
				// most once; with none checked it keeps its earlier value.
				if(rbFile.Checked==true)
					(navigator as HwExNavigator).Mode=HwExNavigator.Modes.file;
				if(rbManual.Checked==true)
					(navigator as HwExNavigator).Mode=HwExNavigator.Modes.manual;
				if(rbExpert.Checked==true)
					(navigator as HwExNavigator).Mode=HwExNavigator.Modes.expert;

				// Reenables stepping back, which initPage blocked while this page is shown.
				this.navigator.BlockStepBack=false;

				return true;
			}
			else
			{
				// The mode stays unchanged and the page remains open.
				this.arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("8031"));
				return false;
			}
		}
		
		protected override bool initPage()
		{	
			this.panelHeader.Visible = true;
			this.panelHeader.BackColor = SystemColors.Control;

			this.panelEdit.Visible = false;
			this.panelPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPicture.BackColor = SystemColors.Control;
			
			//Panelgröße anpassen
			this.panelEdit.Height=0;

			// Two localized text sets are used, chosen by whether the device label is visible.
			if((navigator as HwExNavigator).IsDeviceLabelVisible()==true)
			{
				this.labelHeader.Text = arg.Dictionary.Text("dev_b_sId_140428_093210");
				this.label1.Text = arg.Dictionary.Text("dev_b_sId_140428_093316");
				this.label2.Text = arg.Dictionary.Text("dev_b_sId_140428_093510");
				this.label3.Text = arg.Dictionary.Text("dev_b_sId_140428_093609");
				this.rbInet.Text = arg.Dictionary.Text("dev_b_sId_140428_093759");
				this.rbFile.Text = arg.Dictionary.Text("dev_b_sId_140428_093850");
				this.rbManual.Text = arg.Dictionary.Text("dev_b_sId_140428_093929");
				this.rbExpert.Text = arg.Dictionary.Text("dev_b_sId_140428_094031");
			}
			else
			{
				this.labelHeader.Text = arg.Dictionary.Text("dev_a_sId_364");
				this.label1.Text = arg.Dictionary.Text("dev_a_sId_365");
				this.label2.Text = arg.Dictionary.Text("dev_a_sId_366");
				this.label3.Text = arg.Dictionary.Text("dev_a_sId_368");
				this.rbInet.Text = arg.Dictionary.Text("dev_a_sId_301");
				this.rbFile.Text = arg.Dictionary.Text("dev_a_sId_303");
				this.rbManual.Text = arg.Dictionary.Text("dev_a_sId_302");
				this.rbExpert.Text = arg.Dictionary.Text("dev_a_sId_367");
			}
			// Internet initialization is the default choice.
			this.rbInet.Checked=true;


			//ggf. keine Direkt-Restore-Möglichkeit
			ZalvarenSubDeviceId dssid=new ZalvarenSubDeviceId((navigator as HwExNavigator).DeviceSubDevTypeId);
			// Capacitive devices offer only internet or file initialization, so the manual and
			// expert options and their labels are hidden.
			if(dssid.MeasType==ZalvarenSubDeviceId.MeasuringTypes.cap)
			{
				// rbInet stays checked, so a hidden option can never be the active choice.
				this.rbManual.Visible=false;
				this.rbExpert.Visible=false;
				this.label2.Visible=false;
				this.label3.Visible=false;
			}

			// Stays blocked until ValidatePage succeeds and clears it.
			this.navigator.BlockStepBack=true;
			return true;			
		}

		#endregion
   
	}
}
