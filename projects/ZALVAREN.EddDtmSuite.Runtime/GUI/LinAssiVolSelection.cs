/*
 * Lets the user choose between starting a new linearization table and continuing the navigator's
 * current one. initPage presets the radio buttons from the navigator's StartWithNewTable flag and
 * the table size, and ValidatePage writes the choice back to that flag.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LinAssiVolSelection : AssistentPageBase
	{
		private LinTabManager ltm;
		private System.Windows.Forms.Label labelInfo;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
       

		private System.Windows.Forms.PictureBox pictureArea;
		private System.Windows.Forms.RadioButton rbEmpty;
		private System.Windows.Forms.RadioButton rbExisting;


		private System.ComponentModel.Container components = null;

		public LinAssiVolSelection()
		{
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



		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinAssiVolSelection));
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.rbEmpty = new System.Windows.Forms.RadioButton();
			this.rbExisting = new System.Windows.Forms.RadioButton();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.rbExisting);
			this.panelEdit.Controls.Add(this.rbEmpty);
			this.panelEdit.Controls.Add(this.labelInfo);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 152);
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
			// vvoProgressBar1
			// 
			this.vvoProgressBar1.Name = "vvoProgressBar1";
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureArea.Image = ((System.Drawing.Image)(resources.GetObject("pictureArea.Image")));
			this.pictureArea.Location = new System.Drawing.Point(0, 36);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(592, 164);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureArea.TabIndex = 6;
			this.pictureArea.TabStop = false;
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(672, 40);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "label1";
			// 
			// rbEmpty
			// 
			this.rbEmpty.Checked = true;
			this.rbEmpty.Location = new System.Drawing.Point(48, 72);
			this.rbEmpty.Name = "rbEmpty";
			this.rbEmpty.Size = new System.Drawing.Size(424, 18);
			this.rbEmpty.TabIndex = 1;
			this.rbEmpty.TabStop = true;
			this.rbEmpty.Text = "radioButton1";
			// 
			// rbExisting
			// 
			this.rbExisting.Location = new System.Drawing.Point(48, 112);
			this.rbExisting.Name = "rbExisting";
			this.rbExisting.Size = new System.Drawing.Size(424, 18);
			this.rbExisting.TabIndex = 2;
			this.rbExisting.Text = "radioButton1";
			// 
			// LinAssiVolSelection
			// 
			this.Name = "LinAssiVolSelection";
			this.Size = new System.Drawing.Size(744, 568);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Offers to start a new table or to go on with the navigator's one.
		/// </summary>
		protected override bool initPage()
		{
			// The navigator must be a LinearizationNavigator, or the cast throws
			// InvalidCastException.
			ltm = ((LinearizationNavigator) navigator).Ltm;
			// A table with fewer than two points cannot be continued: with one point and
			// StartWithNewTable false, rbEmpty still ends up checked.
			rbEmpty.Checked = ((LinearizationNavigator) navigator).StartWithNewTable || ltm.ScaledTable.Pts.Count < 2;
			rbExisting.Checked = !rbEmpty.Checked;
			return true;
		}

		public override bool ValidatePage()
		{
			((LinearizationNavigator) navigator).StartWithNewTable = rbEmpty.Checked;
			// The page never blocks moving on.
			return true;
		}

	}
}
