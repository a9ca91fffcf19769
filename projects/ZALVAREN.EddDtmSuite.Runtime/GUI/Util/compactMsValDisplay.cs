/*
 * Compact display that shows either an online panel or an offline panel, depending on Online.
 * Refresh picks the visible panel. While online it shows an info line for a communication error or
 * simulation, and it calls refreshOnline so subclasses can update the online content first. The
 * CommError and Online setters refresh at once, while Simulation, SelectedIndex and SetTexte only
 * take effect at the next Refresh. The online panel gets a one-pixel border in borderColor when
 * painted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Summary description for compactMsValDisplay.
	/// </summary>
	public class compactMsValDisplay : System.Windows.Forms.UserControl
	{
        /// <summary> 
		/// Required designer variable.
		/// </summary>
        public MvItemInfoList MvList;
        /// <summary>
        /// Index into MvList.Items, read by SelectedItem. It is not checked when set.
        /// </summary>
        protected int selectedIndex;
        protected bool commError;
        protected bool online;
        protected bool simulation;
        private string simuText;
        private string commErrorText;
        /// <summary>
        /// Read by panelOnline_Paint. SetColors replaces it.
        /// </summary>
        private Color borderColor;
        protected FdtControls.PanelDb panelOnline;
        private FdtControls.PanelDb panelOffline;
        private System.Windows.Forms.Label labelOffline;
        protected System.Windows.Forms.Label labelInfo;
        private System.ComponentModel.Container components = null;

		public compactMsValDisplay()
		{
			InitializeComponent();
            MvList = new MvItemInfoList();
            selectedIndex = 0;
            online = true;
            simulation = false;
            commError = false;
            // Defaults for the info label until SetTexte replaces them.
            simuText = "Simulation";
            commErrorText = "Kommunikationsstörung";
            borderColor = Color.FromArgb(236, 233, 216);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.panelOnline = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb();
            this.labelInfo = new System.Windows.Forms.Label();
            this.panelOffline = new ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb();
            this.labelOffline = new System.Windows.Forms.Label();
            this.panelOnline.SuspendLayout();
            this.panelOffline.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOnline
            // 
            this.panelOnline.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(102)));
            this.panelOnline.Controls.Add(this.labelInfo);
            this.panelOnline.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOnline.Location = new System.Drawing.Point(0, 0);
            this.panelOnline.Name = "panelOnline";
            this.panelOnline.Size = new System.Drawing.Size(160, 72);
            this.panelOnline.TabIndex = 0;
            this.panelOnline.Paint += new System.Windows.Forms.PaintEventHandler(this.panelOnline_Paint);
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.Location = new System.Drawing.Point(8, 52);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(144, 16);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "Simulation";
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelOffline
            // 
            this.panelOffline.BackColor = System.Drawing.SystemColors.Control;
            this.panelOffline.Controls.Add(this.labelOffline);
            this.panelOffline.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelOffline.Location = new System.Drawing.Point(0, 0);
            this.panelOffline.Name = "panelOffline";
            this.panelOffline.Size = new System.Drawing.Size(160, 72);
            this.panelOffline.TabIndex = 1;
            // 
            // labelOffline
            // 
            this.labelOffline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labelOffline.Location = new System.Drawing.Point(24, 24);
            this.labelOffline.Name = "labelOffline";
            this.labelOffline.Size = new System.Drawing.Size(96, 24);
            this.labelOffline.TabIndex = 0;
            this.labelOffline.Text = "OFFLINE";
            this.labelOffline.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // compactMsValDisplay
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.Controls.Add(this.panelOnline);
            this.Controls.Add(this.panelOffline);
            this.Name = "compactMsValDisplay";
            this.Size = new System.Drawing.Size(160, 72);
            this.panelOnline.ResumeLayout(false);
            this.panelOffline.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Only stores the texts. labelInfo shows them on the next Refresh.
        /// </summary>
        public void SetTexte(string simuText, string commErrorText)
        {
            this.simuText = simuText;
            this.commErrorText = commErrorText;
        }

        public bool CommError
        {
            get { return commError; }
            set
            {
                commError = value;
                Refresh();
            }
        }
        public bool Online
        {
            get { return online; }
            set
            {
                online = value;
                Refresh();
            }
        }
        /// <summary>
        /// No Refresh here, so a change shows only after Refresh or after setting CommError or
        /// Online.
        /// </summary>
        public bool Simulation
        {
            get { return simulation; }
            set { simulation = value; }
        }
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }
        /// <summary>
        /// Returns null when the index is at or past the end, for example index 0 on an empty list.
        /// A negative index reaches the Items indexer unchecked.
        /// </summary>
        public MvItemInfo SelectedItem
        {
            get
            {
                if (selectedIndex < MvList.Items.Count)
                    return MvList.Items[selectedIndex];
                else
                    return null;
            }
        }
        /// <summary>
        /// The offline color also becomes the control's own background. The border color is used
        /// from the next paint on.
        /// </summary>
        public virtual void SetColors(System.Drawing.Color backColorOnline, System.Drawing.Color borderColor, System.Drawing.Color backColorOffline)
        {
            this.BackColor = backColorOffline;
            this.borderColor = borderColor;
            panelOnline.BackColor = backColorOnline;
            panelOffline.BackColor = backColorOffline;
        }

        public override void Refresh()
        {
            if (online)
            {
                // Runs before the online panel is made visible, so subclass content is updated
                // first.
                refreshOnline();
                panelOnline.Visible = true;
                panelOffline.Visible = false;
                // A communication error takes precedence over simulation when both are set.
                if (simulation || commError)
                {
                    labelInfo.Visible = true;
                    if (commError)
                        labelInfo.Text = commErrorText;
                    else
                        labelInfo.Text = simuText;
                }
                else
                    labelInfo.Visible = false;
            }
            else
            {
                panelOnline.Visible = false;
                panelOffline.Visible = true;
            }
            base.Refresh();
        }

        /// <summary>
        /// Corners use Width-1 and Height-1 so the line falls on the last visible pixel. On the
        /// 160x72 panel that gives (0,0), (159,0), (159,71), (0,71), and back to (0,0).
        /// </summary>
        private void panelOnline_Paint(object sender, PaintEventArgs e)
        {
            Pen pen = new Pen(borderColor);
            Point[] pointsToDraw = 
	        {
		        new Point(0, 0),                                            // nach rechts
		        new Point(this.panelOnline.Width-1, 0),
                new Point(this.panelOnline.Width-1, panelOnline.Height-1),  // nach unten
                new Point(0, panelOnline.Height-1),                           // links
                new Point(0, 0)                                             // nach oben
	        };
            e.Graphics.DrawLines(pen, pointsToDraw);
        }
        protected virtual void refreshOnline()
        {
        }
	}
}
