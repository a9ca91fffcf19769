#region

using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.Controls
{
	/// <summary>
	/// Summary description for RTBox.
	/// </summary>
	public class RTBox : System.Windows.Forms.UserControl
	{
		#region fields

		ArrayList sections;
		private System.Windows.Forms.RichTextBox rtb;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region constructor

		public RTBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			sections = new ArrayList();
		}

		#endregion

		#region destructor

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.rtb = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// rtb
			// 
			this.rtb.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtb.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtb.Location = new System.Drawing.Point(0, 0);
			this.rtb.Name = "rtb";
			this.rtb.Size = new System.Drawing.Size(288, 198);
			this.rtb.TabIndex = 0;
			this.rtb.Text = "richTextBox1";
			this.rtb.EnabledChanged += new System.EventHandler(this.rtb_EnabledChanged);
			// 
			// RTBox
			// 
			this.Controls.Add(this.rtb);
			this.Name = "RTBox";
			this.Size = new System.Drawing.Size(288, 198);
			this.ResumeLayout(false);

		}

		#endregion

		#region properties
		/// <summary>
		/// The colour lives on the inner box, which fills the whole control.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return this.rtb.BackColor;
			}
			set
			{
				this.rtb.BackColor = value;
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Formatting is rebuilt only by RefreshText.
		/// </summary>
		public void Clear()
		{
			this.sections.Clear();
			this.rtb.Text = "";
		}
		/// <param name="text">pass null to get the link as a return value and assign it's properties</param>
		public RtSection Add(string text, string tabs)
		{
			RtSection s = new RtSection();

			s.Text = text;

			// An empty string keeps the default single tab stop of 100. Tabs must not be null.
			if (tabs != "")
			{
				string[] sa = tabs.Split(';');
				s.Tabs = new int[sa.Length];
				// Each entry is integer-divided by 15, so "300;450" gives tabs {20, 30}. A
				// non-numeric entry throws FormatException.
				for(int i = 0; i < sa.Length; i++)
					s.Tabs[i] = int.Parse(sa[i])/15; // why the 15 ??
			}

			this.sections.Add(s);
			
			return s;
		}

		public void RefreshText()
		{
			// Each section is appended at the end with its own tabs and font (Mono's RichTextBox
			// fails on range selections over several lines of an already set text).
			this.rtb.Text = "";

			for (int j = 0; j < this.sections.Count; j++)
			{
				RtSection rts = this.sections[j] as RtSection;
				this.rtb.Select(this.rtb.TextLength, 0);
				this.rtb.SelectionTabs = rts.Tabs;
				// Every section keeps the box's font family; only size and bold vary.
				string fname = rtb.Font.Name;
				if (rts.Bold)
					this.rtb.SelectionFont = new Font(fname, rts.FontSize, FontStyle.Bold);
				else
					this.rtb.SelectionFont = new Font(fname, rts.FontSize, FontStyle.Regular);
				this.rtb.SelectedText = rts.Text;
			}
			this.rtb.Refresh();
		}

		#endregion

		private void rtb_EnabledChanged(object sender, System.EventArgs e)
		{
			// Text is hidden whenever the control is disabled.
			this.rtb.Visible = this.Enabled;
		}
	}

	public class RtSection
	{
		public float FontSize;
		public bool Bold;
		public string Text;
		public int[] Tabs;
		public RtSection()
		{
			this.FontSize = 8;
			this.Bold = false;
			this.Text = "";
			this.Tabs = new int[]{100};
		}

		public override string ToString()
		{
			return this.Text;
		}
	}
}
