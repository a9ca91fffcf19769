/*
 * List header that shows a sensor's name, a status icon, an error code and a message label. The
 * Symbol setter picks the icon image from embedded resources and the colour of the error code.
 * ErrorText hides the code when it is empty. Each label passes its click on to the item, so the
 * whole row reacts as one. The message label starts hidden, and nothing here makes it visible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List
{
	/// <summary>
	/// List header for one sensor: name, status icon, error code and a hidden message label. Clicks
	/// on the labels act as clicks on the item.
	/// </summary>
	public class DiagListItemSensorStatus : ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.ExListItemBase
	{
		/// <summary>Symbol values; without communication the icon is hidden (0).</summary>
		public enum SymbolTypes { NOCOMM = 0 }

		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel labelName;
		private System.Windows.Forms.PictureBox statusIcon;
		private System.Windows.Forms.Label labelError;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.ToolTip toolTipForIcon;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Last number given to Symbol, including numbers the setter does not act on.
		/// </summary>
		private int symbol;

		public DiagListItemSensorStatus()
		{
			InitializeComponent();
			// The field is set directly, without running the Symbol setter. The icon from the
			// designer resources therefore stays visible until Symbol is set.
			symbol = 0;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components holds the tooltip, which is disposed with it.
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DiagListItemSensorStatus));
			this.labelName = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel();
			this.statusIcon = new System.Windows.Forms.PictureBox();
			this.labelError = new System.Windows.Forms.Label();
			this.labelMessage = new System.Windows.Forms.Label();
			this.toolTipForIcon = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelName.BackColor = System.Drawing.Color.Transparent;
			this.labelName.Location = new System.Drawing.Point(12, 7);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(330, 16);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "name";
			this.labelName.Click += new System.EventHandler(this.labelName_Click);
			// 
			// statusIcon
			// 
			this.statusIcon.BackColor = System.Drawing.Color.Transparent;
			this.statusIcon.Image = ((System.Drawing.Image)(resources.GetObject("statusIcon.Image")));
			this.statusIcon.Location = new System.Drawing.Point(144, 6);
			this.statusIcon.Name = "statusIcon";
			this.statusIcon.Size = new System.Drawing.Size(18, 18);
			this.statusIcon.TabIndex = 1;
			this.statusIcon.TabStop = false;
			// 
			// labelError
			// 
			this.labelError.AutoSize = true;
			this.labelError.BackColor = System.Drawing.Color.Transparent;
			this.labelError.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelError.Location = new System.Drawing.Point(168, 7);
			this.labelError.Name = "labelError";
			this.labelError.Size = new System.Drawing.Size(37, 16);
			this.labelError.TabIndex = 2;
			this.labelError.Text = "E1398";
			this.labelError.Click += new System.EventHandler(this.labelError_Click);
			// 
			// labelMessage
			// 
			this.labelMessage.AutoSize = true;
			this.labelMessage.BackColor = System.Drawing.Color.Transparent;
			this.labelMessage.Location = new System.Drawing.Point(264, 6);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(71, 16);
			this.labelMessage.TabIndex = 3;
			this.labelMessage.Text = "message text";
			this.labelMessage.Visible = false;
			this.labelMessage.Click += new System.EventHandler(this.labelMessage_Click);
			// 
			// DiagListItemSensorStatus
			// 
			this.Controls.Add(this.statusIcon);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.labelError);
			this.Controls.Add(this.labelName);
			this.Name = "DiagListItemSensorStatus";
			this.Controls.SetChildIndex(this.labelName, 0);
			this.Controls.SetChildIndex(this.labelError, 0);
			this.Controls.SetChildIndex(this.labelMessage, 0);
			this.Controls.SetChildIndex(this.statusIcon, 0);
			this.ResumeLayout(false);
		}
		#endregion

		private void labelName_Click(object sender, System.EventArgs e)
		{
			// Raises the item's own Click, so handlers on the item fire whichever label is
			// clicked. The icon has no such handler.
			this.OnClick(e);
		}

		private void labelError_Click(object sender, System.EventArgs e)
		{
			this.OnClick(e);
		}

		private void labelMessage_Click(object sender, System.EventArgs e)
		{
			this.OnClick(e);		
		}

		public string LabelText
		{
			get { return labelName.Text; }
			set	{	labelName.Text = value;	}
		}

		public string ErrorText
		{
			get { return labelError.Text; }
			set				
			{
				labelError.Text = value;
				// Only the empty string hides the code; null shows an empty label.
				if(value=="")
					labelError.Visible = false;
				else
					labelError.Visible = true;
			}
		}

		public int Symbol
		{
			get {	return symbol;	}
			set				
			{
				symbol = value;
				// 0 hides the icon; 1 and 2 show it with black text; 3 to 5 show it with red text.
				// Other values change nothing but the stored number.
				switch(symbol)
				{
					case 0:		labelError.ForeColor = Color.Black;
								statusIcon.Visible = false;
								break;
					case 1:		labelError.ForeColor = Color.Black;
								// The resource name must match exactly. For an unknown name
								// GetManifestResourceStream returns null, and Image.FromStream
								// then throws.
								statusIcon.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_1.gif"));
								statusIcon.Visible = true;
								break;
					case 2:		labelError.ForeColor = Color.Black;
								statusIcon.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_2.gif"));
								statusIcon.Visible = true;
								break;
					case 3:		labelError.ForeColor = Color.Red;
								statusIcon.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_3.gif"));
								statusIcon.Visible = true;
								break;
					case 4:		labelError.ForeColor = Color.Red;
								statusIcon.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_4.gif"));
								statusIcon.Visible = true;
								break;
					case 5:		labelError.ForeColor = Color.Red;
								statusIcon.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_5.gif"));
								statusIcon.Visible = true;
								break;
				}
			}
		}

		public string MessageText
		{
			get { return labelMessage.Text; }
			// Setting the text does not make the label visible.
			set	{	labelMessage.Text = value;	}
		}

		public string SymbolTooltip
		{
			get { return toolTipForIcon.GetToolTip(statusIcon); }
			// The tooltip belongs to the icon, so it shows only while the icon is visible.
			set	{	toolTipForIcon.SetToolTip(statusIcon, value);	}
		}
	}
}
