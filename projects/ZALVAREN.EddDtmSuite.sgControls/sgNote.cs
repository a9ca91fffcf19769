/*
 * Shows a message with a note, warning or error icon in front of it, filling the width of the row.
 * The label keeps the full text because TruncateLabel is overridden to skip measuring and the
 * ellipsis. The icon is set by ErrorTypes, which reloads the picture and lays the control out
 * again.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	/// <summary>
	/// Summary description for sgNote.
	/// </summary>
	public class sgNote : ZALVAREN.EddDtmSuite.sgControls.sgBaseControl
	{
		private ErrorType errortype;

		protected PictureBox notePicture = null;
		
		#region Construction and destruction

		public	sgNote() 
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

		protected override void TruncateLabel(Control ctrl, string label)
		{
			// Unlike the base version this sets no tooltip, and it is also what the base
			// RecalcLayout calls here.
			ctrl.Text = label;
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Name = "sgNote";
			this.Size = new System.Drawing.Size(192, 24);
		}

		protected override void CreateAdditionalControls()
		{
			base.CreateAdditionalControls();

			notePicture = new PictureBox();
			notePicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			Controls.Add(notePicture);
			// With AutoSize off the label keeps the width given by SetControlPosition instead of
			// sizing itself to its text.
			label.AutoSize = false;
	
			Name = "sgLabel";
		}

		#endregion
		
		public override void RecalcLayout()
		{
			base.RecalcLayout();

			// This replaces the base placement of the label. Left and Normal share a layout: at
			// 192 pixels wide the icon takes tabs 0 to 1 (0 to 9) and the label 9 to 192, while
			// Right moves the icon to 9 to 19 and the label to 19 to 192.
			switch(this.Indent)
			{
				case Indent.Left:
				case Indent.Normal :
					SetControlPosition(label, 1, 14);
					SetControlPosition(notePicture, 0, 1);
					break;
				case Indent.Right :
					SetControlPosition(label, 2, 14);
					SetControlPosition(notePicture, 1, 2);
					break;
			}

			notePicture.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left; 
			
			if(notePicture.Image != null)
				notePicture.BringToFront();
			TruncateLabel(label, slabel);
			this.Refresh();
		}

		/// <summary>
		/// type of the sgNote: note, warning or error
		/// </summary>
		public ErrorType ErrorTypes
		{
			get
			{
				return errortype;
			}
			set
			{
				errortype = value;

				if (notePicture != null)
				{
					switch(errortype)
					{
						case ErrorType.Note:
							notePicture.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.info.ico"));
							break;
						case ErrorType.Warning:
							notePicture.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.warning.ico"));
							break;
						case ErrorType.Error:
							notePicture.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( "sgControls.error.ico"));
							break;
						default:
							notePicture.Image = null;
							break;
					}
					notePicture.Visible = true;
					// Laying out again after the image changes brings the icon in front of the
					// label whenever one is set.
					this.RecalcLayout();
					notePicture.Refresh();
				}
			}
		}
	}
}
