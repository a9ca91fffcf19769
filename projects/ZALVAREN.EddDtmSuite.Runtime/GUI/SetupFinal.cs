/*
 * Final assistant page: places two German info labels in the inherited picture panel and an RTBox
 * in the edit panel.
 */
using ZALVAREN.EddDtmSuite.Runtime.Controls;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class SetupFinal : AssistentPageBase
	{
		private System.Windows.Forms.Label labelInfo1;
		private RTBox rtBox1;
		private System.Windows.Forms.Label labelInfo2;
		private System.ComponentModel.Container components = null;
		public SetupFinal()
		{
			InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.labelInfo1 = new System.Windows.Forms.Label();
			this.rtBox1 = new RTBox();
			this.labelInfo2 = new System.Windows.Forms.Label();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			this.panelPicture.Controls.Add(this.labelInfo2);
			this.panelPicture.Controls.Add(this.labelInfo1);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 48);
			this.panelEdit.BackColor = System.Drawing.Color.White;
			this.panelEdit.Controls.Add(this.rtBox1);
			this.panelEdit.Location = new System.Drawing.Point(0, 80);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 392);
			this.panelHeader.Name = "panelHeader";
			this.labelHeader.Name = "labelHeader";
			this.labelInfo1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.labelInfo1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelInfo1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelInfo1.Location = new System.Drawing.Point(16, 8);
			this.labelInfo1.Name = "labelInfo1";
			this.labelInfo1.Size = new System.Drawing.Size(560, 16);
			this.labelInfo1.TabIndex = 0;
			this.labelInfo1.Text = "Der Assistent hat nun alle erforderlichen Daten für das Einrichten Ihrer Anwendun" +
	"g gesammelt:";
			this.rtBox1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.rtBox1.Location = new System.Drawing.Point(16, 8);
			this.rtBox1.Name = "rtBox1";
			this.rtBox1.Size = new System.Drawing.Size(560, 368);
			this.rtBox1.TabIndex = 1;
			this.labelInfo2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.labelInfo2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelInfo2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelInfo2.Location = new System.Drawing.Point(16, 32);
			this.labelInfo2.Name = "labelInfo2";
			this.labelInfo2.Size = new System.Drawing.Size(560, 16);
			this.labelInfo2.TabIndex = 1;
			this.labelInfo2.Text = "Mit Fertigstellen werden alle im DTM geänderten Daten ins Gerät übernommen";
			this.Name = "MetFinal";
			this.Size = new System.Drawing.Size(592, 472);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Always reports the page as valid, since it holds no input to check.
		/// </summary>
		public override bool ValidatePage()
		{
		  return true;
		}
	}
}
