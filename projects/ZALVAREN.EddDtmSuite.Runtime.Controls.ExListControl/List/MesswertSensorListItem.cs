/*
 * A list-item row that shows a name, a value and a unit in three labels, with an optional status
 * icon between the name and the value. Clicks on any of the three labels are passed on as the
 * item's own Click, so a caller handles a single event for the whole row. Symbol chooses the icon
 * image from an embedded GIF resource for codes 1 to 5 and hides the icon for 0 or any other code.
 * SymbolTooltip keeps the hover text on the icon, and the remaining properties read and write the
 * label texts directly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List
{
	/// <summary>Summary description for MesswertSensorListItem.</summary>
	public class MesswertSensorListItem : ExListItemBase
	{
		#region Members

		private int symbol;

		#endregion

		#region Components

		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.Label lblUnit;
		private System.Windows.Forms.PictureBox statusIcon;
		private System.Windows.Forms.ToolTip toolTipForIcon;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Constructor and Destructor

		/// <summary>Constructor</summary>
		public MesswertSensorListItem()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Starting at 0 matches the designer, which leaves the status icon hidden.
			symbol = 0;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Designer generated code
		
		/// <summary>
		/// Layout: name at x 8 (160 wide), icon at x 168 (18 square), value at x 192 right-aligned
		/// (72 wide), unit at x 264, on a 340 by 32 item; moving each child to index 0 in turn
		/// leaves the status icon in front.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MesswertSensorListItem));
			this.lblName = new System.Windows.Forms.Label();
			this.lblValue = new System.Windows.Forms.Label();
			this.lblUnit = new System.Windows.Forms.Label();
			this.statusIcon = new System.Windows.Forms.PictureBox();
			this.toolTipForIcon = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.BackColor = System.Drawing.Color.Transparent;
			this.lblName.Location = new System.Drawing.Point(8, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(160, 16);
			this.lblName.TabIndex = 1;
			this.lblName.Text = "Name";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblName.Click += new System.EventHandler(this.lblName_Click);
			// 
			// lblValue
			// 
			this.lblValue.BackColor = System.Drawing.Color.Transparent;
			this.lblValue.Location = new System.Drawing.Point(192, 8);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(72, 16);
			this.lblValue.TabIndex = 2;
			this.lblValue.Text = "0.0";
			this.lblValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblValue.Click += new System.EventHandler(this.lblValue_Click);
			// 
			// lblUnit
			// 
			this.lblUnit.BackColor = System.Drawing.Color.Transparent;
			this.lblUnit.Location = new System.Drawing.Point(264, 8);
			this.lblUnit.Name = "lblUnit";
			this.lblUnit.Size = new System.Drawing.Size(56, 16);
			this.lblUnit.TabIndex = 3;
			this.lblUnit.Text = "unit";
			this.lblUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblUnit.Click += new System.EventHandler(this.lblUnit_Click);
			// 
			// statusIcon
			// 
			this.statusIcon.BackColor = System.Drawing.Color.Transparent;
			this.statusIcon.Image = ((System.Drawing.Image)(resources.GetObject("statusIcon.Image")));
			this.statusIcon.Location = new System.Drawing.Point(168, 6);
			this.statusIcon.Name = "statusIcon";
			this.statusIcon.Size = new System.Drawing.Size(18, 18);
			this.statusIcon.TabIndex = 4;
			this.statusIcon.TabStop = false;
			this.statusIcon.Visible = false;
			// 
			// MesswertSensorListItem
			// 
			this.Controls.Add(this.statusIcon);
			this.Controls.Add(this.lblUnit);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.lblName);
			this.Name = "MesswertSensorListItem";
			this.Size = new System.Drawing.Size(340, 32);
			this.Controls.SetChildIndex(this.lblName, 0);
			this.Controls.SetChildIndex(this.lblValue, 0);
			this.Controls.SetChildIndex(this.lblUnit, 0);
			this.Controls.SetChildIndex(this.statusIcon, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region TEST

		private void lblName_Click(object sender, EventArgs e)
		{
			// Without this forwarding, a click on a label would stay with the label and the item's
			// Click would not fire.
			this.OnClick(e);
		}

		private void lblValue_Click(object sender, EventArgs e)
		{
			this.OnClick(e);
		}

		private void lblUnit_Click(object sender, EventArgs e)
		{
			this.OnClick(e);
		}

		#endregion

		#region Properties

		/// <summary>The text to display in the label</summary>
		public string LabelText
		{
			get { return lblName.Text; }
			set { lblName.Text = value; }
		}

		/// <summary>The text to display in the text box</summary>
		public string CurrentValue
		{
			get { return lblValue.Text; }
			set { lblValue.Text = value; }
		}

		/// <summary>The text to display in the editbox</summary>
		public string Unit
		{
			get { return lblUnit.Text; }
			set { lblUnit.Text = value; }
		}

		public int Symbol
		{
			get { return symbol; }
			set
			{
				// The value is stored even outside 0 to 5, so the getter returns it as set while
				// the icon is hidden.
				symbol = value;

				// NONE
				if (symbol == 0)
				{
					statusIcon.Visible = false;
				}
				// CHECK 
				else if (symbol == 1)
				{
					// Each assignment builds a new Image from the manifest resource stream, using
					// the same resource names as NamurIcons.
					statusIcon.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_1.gif"));
					statusIcon.Visible = true;
				}
				// OUT OF SPEC 
				else if (symbol == 2)
				{
					statusIcon.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_2.gif"));
					statusIcon.Visible = true;
				}
				// MAINTENANCE 
				else if (symbol == 3)
				{
					statusIcon.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_3.gif"));
					statusIcon.Visible = true;
				}
				// FAILURE 
				else if (symbol == 4)
				{
					statusIcon.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_4.gif"));
					statusIcon.Visible = true;
				}
				// WARNING 
				else if (symbol == 5)
				{
					statusIcon.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_5.gif"));
					statusIcon.Visible = true;
				}
				else
					statusIcon.Visible = false;

			}
		}

		/// <summary>Text of the symbol tooltip</summary>
		public string SymbolTooltip
		{
			// The tooltip is attached to the icon, so it can only appear while Symbol keeps the
			// icon visible.
			set { toolTipForIcon.SetToolTip(statusIcon, value); }
			get { return toolTipForIcon.GetToolTip(statusIcon); }
		}
		#endregion
	}
}
