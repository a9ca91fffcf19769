/*
 * A clickable list entry with an expand icon near its right edge. Clicks on the icon and clicks on
 * the entry body both go through OnClick and come out as the ShowPageClick event. Setting Expanded
 * swaps the background and icon images, loaded from embedded resources. Which images are used
 * depends on the icon type field, so ExpandIconType has to be set before Expanded for the images
 * to follow it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List
{
	public class ExListItemBase : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		public ExListItemBase()
		{
			InitializeComponent();
			// Type 1 is the default. A collapsed entry shows the icon image, and an expanded one
			// clears it; see Expanded.
			expandIconType = 1;
			id = "";
			showExpandIcon = true;
			expanded = false;
		}

		public string ID
		{
			get
			{	return id;	}
			set
			{	id = value;	}
		}

		public bool ShowExpandIcon
		{
			get
			{	return showExpandIcon;	}
			set
			{
				showExpandIcon = value;
				expandIcon.Visible = value; 
			}
		}

		/// <summary>
		/// Only stores the value. The images change at the next Expanded assignment.
		/// </summary>
		public int ExpandIconType
		{
			get
			{	return expandIconType;	}
			set
			{	expandIconType = value;	}
		}

		public int StandardWith
		{
			get
			{	return standardWith; }
			set
			{
				standardWith = value;
				// Right-aligns the icon to the given width. With the 16-pixel icon, a value of 360
				// puts its left edge at 344.
				expandIcon.Left = standardWith - expandIcon.Width;
			}
		}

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

		#region Vom Komponenten-Designer generierter Code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExListItemBase));
			this.expandIcon = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// expandIcon
			// 
			this.expandIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.expandIcon.BackColor = System.Drawing.Color.Transparent;
			this.expandIcon.Image = ((System.Drawing.Image)(resources.GetObject("expandIcon.Image")));
			this.expandIcon.Location = new System.Drawing.Point(342, 6);
			this.expandIcon.Name = "expandIcon";
			this.expandIcon.Size = new System.Drawing.Size(16, 18);
			this.expandIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.expandIcon.TabIndex = 0;
			this.expandIcon.TabStop = false;
			this.expandIcon.Click += new System.EventHandler(this.expandIcon_Click);
			// 
			// ExListItemBase
			// 
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.expandIcon);
			this.Name = "ExListItemBase";
			this.Size = new System.Drawing.Size(360, 30);
			this.Click += new System.EventHandler(this.ExListItemBase_Click);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Raises ShowPageClick for both click sources wired in InitializeComponent. With no
		/// subscribers the click goes nowhere.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if(ShowPageClick!=null)
				ShowPageClick(this,e);
		}

		private void expandIcon_Click(object sender, System.EventArgs e)
		{
			this.OnClick(e);
		}

		private void ExListItemBase_Click(object sender, System.EventArgs e)
		{
			this.OnClick(e);		
		}

		public bool Expanded
		{
			get { return expanded; }
			set 
			{
				expanded = value;
				// Type 2 picks the background by state and sets the same icon image in both
				// states.
				if(expandIconType == 2)
				{
					if(expanded == true)
						this.BackgroundImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.h1.bmp"));
					else
						this.BackgroundImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.h2.bmp"));
					expandIcon.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.file.png"));
				}
				else
				{
					// For any type other than 2, expanding clears the icon. Collapsing loads the
					// icon image only for type 1, so other types keep whatever icon image is
					// already present.
					if(expanded == true)
					{
						expandIcon.Image = null;
						this.BackgroundImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.h1.bmp"));
					}
					else
					{
						this.BackgroundImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.h2.bmp"));
						if(expandIconType == 1)
							expandIcon.Image = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.more.gif"));
					}
				}
			}
		}

		/// <summary>
		/// Raised from OnClick with the original EventArgs.
		/// </summary>
		public event System.EventHandler ShowPageClick;
		protected string id;
		protected bool expanded;
		private bool showExpandIcon;
		private int standardWith;
		private int expandIconType;
		private System.Windows.Forms.PictureBox expandIcon;
	}
}
