/*
 * A page that shows one message in a grey label filling most of its area, and reports a fixed
 * minimal height.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	public class DiagPageInfo : ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.ExListPageBase
	{
		private System.Windows.Forms.Label labelMessage;
		private System.ComponentModel.IContainer components = null;

		public DiagPageInfo()
		{
			// Dieser Aufruf ist für den Windows.Forms-Formular-Designer erforderlich.
			InitializeComponent();

			// Exposed through MinimalHeight. Nothing in this class changes it afterwards.
			minimalHeight = 100;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Vom Komponenten-Designer generierter Code
		private void InitializeComponent()
		{
			this.labelMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelMessage.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(230)), ((System.Byte)(230)));
			this.labelMessage.Location = new System.Drawing.Point(12, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(264, 102);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = "---";
			// 
			// DiagPageInfo
			// 
			this.Controls.Add(this.labelMessage);
			this.Name = "DiagPageInfo";
			this.ResumeLayout(false);
		}
		#endregion

		public string MessageText
		{
			set	{	labelMessage.Text = value;	}
			get {	return labelMessage.Text;	}
		}
	}
}
