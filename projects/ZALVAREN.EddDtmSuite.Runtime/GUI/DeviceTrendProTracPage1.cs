/*
 * Wizard page that maps one checkbox per recorded-values list entry to a bit mask variable.
 * initPage reads the stored mask, creates each checkbox with its item's bit in Tag, and checks
 * those whose bit is set. ValidatePage ORs the checked bits back and writes them. initPage fills
 * cbMwSelect, which ValidatePage reads.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	using System.Drawing;
	using System.Windows.Forms;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

	using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

	/// <summary>
	/// First ProTrac trend page: the user chooses which measured values are recorded
	/// (bit mask TrendBaseRecordSettings_RecordedValues).
	/// </summary>
	public class DeviceTrendProTracPage1 : AssistentPageBase
	{
		/// <summary>
		/// Left edge, in pixels, of every generated checkbox.
		/// </summary>
		internal static int marginLeft = 30;

		private const string recordedValues = "TrendBaseRecordSettings_RecordedValues";

		private System.Windows.Forms.CheckBox[] cbMwSelect;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.PictureBox pictureArea;

		private System.ComponentModel.Container components = null;

		public DeviceTrendProTracPage1()
		{
			InitializeComponent();

			// Empty until initPage fills it.
			cbMwSelect = new CheckBox[0];
		}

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

		#region Form-Designer generated code

		private void InitializeComponent()
		{
			this.labelInfo = new System.Windows.Forms.Label();
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.panelPicture.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Controls.Add(this.labelInfo);
			this.panelPicture.Name = "panelPicture";
			// 
			// panelEdit
			// 
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 190);
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(24, 6);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(552, 36);
			this.labelInfo.TabIndex = 0;
			// 
			// pictureArea
			// 
			this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureArea.Location = new System.Drawing.Point(12, 30);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(570, 174);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 1;
			this.pictureArea.TabStop = false;
			// 
			// DeviceTrendProTracPage1
			// 
			this.Name = "DeviceTrendProTracPage1";
			this.Size = new System.Drawing.Size(592, 408);
			this.panelPicture.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// ORs the checked values into the bit mask and writes it; valid only with at least one value.
		/// </summary>
		public override bool ValidatePage()
		{
			int sel = 0;
			// Example: checked items with values 1 and 4 give mask 5; with no checkbox created the
			// loop does nothing and the mask is 0.
			for (int i = 0; i < cbMwSelect.Length; i++)
				if (cbMwSelect[i].Checked)
					sel |= (int)cbMwSelect[i].Tag;

			arg.Variables.GetVariable(recordedValues).ValueInt = sel;
			// An empty selection still writes 0 to the variable before the page is rejected.
			return sel > 0;
		}

		protected override bool initPage()
		{
			ProTracFunctions ptFu = new ProTracFunctions();

			pictureArea.Image = PictureGenerator.LoadPictureFile(arg.Context.DtmPicturePath, @"Pages\PgXX_TrendUnit.png");
			labelInfo.Text = arg.Dictionary.Text("6378");

			int current = arg.Variables.GetVariable(recordedValues).ValueInt;
			SelectionList sl = ptFu.TrendRecordedValuesList(arg);
			cbMwSelect = new CheckBox[sl.Items.Count];
			int i = -1;
			foreach (SelctionListItem item in sl.Items)
			{
				i++;
				CheckBox box = new CheckBox();
				// Rows start at y = 18 and are 20 px apart, so the third item (i = 2) sits at y =
				// 58.
				box.Location = new Point(marginLeft, 18 + i * 20);
				box.Name = "cbMwSelect" + i.ToString();
				box.Size = new Size(408, 18);
				box.TabIndex = i;
				box.Text = item.Label;
				box.Tag = item.NumValue;
				// An item is checked when any of its bits is set in the stored mask.
				box.Checked = (current & item.NumValue) != 0;
				cbMwSelect[i] = box;
				panelEdit.Controls.Add(box);
			}
			return true;
		}
	}
}
