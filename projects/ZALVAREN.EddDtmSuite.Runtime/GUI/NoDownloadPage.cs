using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Wizard page shown when restoring device data was skipped; it only shows a notice and always
	/// lets the wizard continue.
	/// </summary>
	public class NoDownloadPage : AssistentPageBase
	{

		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		public NoDownloadPage()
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
			this.panelPicture.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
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
			this.label1.Size = new System.Drawing.Size(512, 312);
			this.label1.TabIndex = 4;
			this.label1.Text = "Sie haben sich entschlossen, die Wiederherstellung der DTM-Daten zu überspringen." +
				"";
			// 
			// NoDownloadPage
			// 
			this.Name = "NoDownloadPage";
			this.Size = new System.Drawing.Size(592, 408);
			this.panelPicture.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		internal static int marginLeft=30;


		#region ******INIT BLOCK*******

		public override bool ValidatePage()
		{
			return true;
		}
		
		/// <summary>
		/// Hides the edit panel and lets the picture panel fill the page, so the notice label gets
		/// the whole area.
		/// </summary>
		protected override bool initPage()
		{	
			this.labelHeader.Text = arg.Dictionary.Text("dev_a_sId_426");
			this.panelHeader.Visible = true;
			
			this.panelEdit.Visible = false;
			this.panelPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			
			//Panelgröße anpassen
			this.panelEdit.Height=0;
			
			// Replaces the designer text with the localized dictionary text.
			this.label1.Text = arg.Dictionary.Text("dev_a_sId_421");


			return true;			
		}


		#endregion

	}
}
