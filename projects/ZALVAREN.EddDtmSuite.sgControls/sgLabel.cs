using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	/// <summary>
	/// Summary description for sgLabel.
	/// </summary>
	public class sgLabel : ZALVAREN.EddDtmSuite.sgControls.sgBaseControl
	{
		#region Construction and destruction

		public	sgLabel() 
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			this.SetStyle(ControlStyles.Selectable, false);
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
		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Name = "sgLabel";
			this.Size = new System.Drawing.Size(192, 24);
		}

		protected override void CreateAdditionalControls()
		{
			base.CreateAdditionalControls();
			
			statePicture = new PictureBox();
			statePicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			Controls.Add(statePicture);

			Name = "sgLabel";
		}

		#endregion

		public override void RecalcLayout()
		{
			base.RecalcLayout();
			
			switch(this.Indent)
			{
				case Indent.Left :
					SetControlPosition(label, 0, 13);
					break;
				case Indent.Normal :
					SetControlPosition(label, 1, 13);
					break;
				case Indent.Right :
					SetControlPosition(label, 2, 13);
					break;
			}
			
			// Place the state picture just to the right of the label text
			Font fo = label.Font;
			Graphics gr = this.CreateGraphics();
			// The state icon sits one row height to the right of the full, untruncated label text.
			this.statePicture.Left = (int) gr.MeasureString(this.Label, fo).Width + this.Height + this.label.Left;

			if(statePicture.Image != null)
				statePicture.BringToFront();

			TruncateLabel(label, slabel);
			this.Refresh();
		}
	}
}
