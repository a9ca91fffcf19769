using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	/// <summary>
	/// Page showing a picture loaded from a file.
	/// </summary>
	
	public class MesswertPagePicture : ExListPageBase
	{
		private System.Windows.Forms.PictureBox pictureInfo;
		private System.ComponentModel.Container components = null;

		public MesswertPagePicture()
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

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureInfo = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureInfo
			// 
			this.pictureInfo.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
			this.pictureInfo.Location = new System.Drawing.Point(16, 16);
			this.pictureInfo.Name = "pictureInfo";
			this.pictureInfo.Size = new System.Drawing.Size(160, 104);
			this.pictureInfo.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureInfo.TabIndex = 0;
			this.pictureInfo.TabStop = false;
			// 
			// MesswertPagePicture
			// 
			this.Controls.Add(this.pictureInfo);
			this.Name = "MesswertPagePicture";
			this.Size = new System.Drawing.Size(200, 224);
			this.ResumeLayout(false);

		}

		public void ShowPicture(string pictureFile)
		{
			// An empty path leaves the current picture unchanged.
			if(pictureFile=="")
				return;
			// A missing or unreadable file also leaves the current picture unchanged, because any
			// exception is swallowed.
			try
			{
				pictureInfo.Image=new Bitmap(pictureFile);
			}
			catch
			{
			}
		}
	}
}
