/*
 * Shows the configured parameter refresh mode, how long ago the last data update came and a status
 * icon. Init must run first: it stores the text provider, builds the mode text from the refresh
 * time and starts a half-second timer. Update records the update time and restarts a countdown.
 * Communication sets the flag that makes each tick swap between two icon images, and every tick
 * also redraws the age text. PrepareToRelease stops the timer, and the refresh button raises
 * ManualActualize to any subscriber.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.UserContols
{
	/// <summary>
	/// Status bar showing the refresh mode and the time of the last update.
	/// </summary>
	public class DynValuesStatusInfo : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Raised with the button as sender when the refresh button is clicked.
        /// </summary>
        public event EventHandler ManualActualize = null;

        /// <summary>
        /// Counted down by one on every half-second tick and set to 150 on each update, which is 75
        /// seconds.
        /// </summary>
        private int dataTimeOut = 0;
        /// <summary>
        /// Set by Communication and read on every tick to choose a steady or blinking icon.
        /// </summary>
        private bool runningCommunication = false;
        /// <summary>
        /// Starts at the zero date, which lastUpdateText shows as no update yet.
        /// </summary>
        private DateTime lastUpdate = new DateTime(0);
        /// <summary>
        /// Refresh time in seconds, taken from the start options in Init.
        /// </summary>
        private int raster;

        private ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary;

		private System.Windows.Forms.Label labelMode;
		private System.Windows.Forms.Label labelLastUpdate;
		private System.Windows.Forms.PictureBox pictureBoxOnline;
		private System.Windows.Forms.PictureBox pictureBoxStatus;
		private System.Windows.Forms.PictureBox pictureBoxUnknown;
		private System.Windows.Forms.PictureBox pictureBoxOnline_2;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.PictureBox pictureBoxOnline_25;
		private System.Windows.Forms.PictureBox pictureBoxOnline_50;
		private System.Windows.Forms.PictureBox pictureBoxOnline_75;
		private System.Windows.Forms.PictureBox pictureBoxOnline_90;
		private System.Windows.Forms.Button buttonActualize;
		private System.ComponentModel.IContainer components;

		public DynValuesStatusInfo()
		{
			// This call is required by the Windows.Forms Designer.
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
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DynValuesStatusInfo));
			this.pictureBoxOnline = new System.Windows.Forms.PictureBox();
			this.labelMode = new System.Windows.Forms.Label();
			this.labelLastUpdate = new System.Windows.Forms.Label();
			this.pictureBoxStatus = new System.Windows.Forms.PictureBox();
			this.pictureBoxOnline_2 = new System.Windows.Forms.PictureBox();
			this.pictureBoxUnknown = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.pictureBoxOnline_25 = new System.Windows.Forms.PictureBox();
			this.pictureBoxOnline_50 = new System.Windows.Forms.PictureBox();
			this.pictureBoxOnline_75 = new System.Windows.Forms.PictureBox();
			this.pictureBoxOnline_90 = new System.Windows.Forms.PictureBox();
			this.buttonActualize = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBoxOnline
			// 
			this.pictureBoxOnline.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOnline.Image")));
			this.pictureBoxOnline.Location = new System.Drawing.Point(32, 80);
			this.pictureBoxOnline.Name = "pictureBoxOnline";
			this.pictureBoxOnline.Size = new System.Drawing.Size(24, 32);
			this.pictureBoxOnline.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxOnline.TabIndex = 0;
			this.pictureBoxOnline.TabStop = false;
			this.pictureBoxOnline.Visible = false;
			// 
			// labelMode
			// 
			this.labelMode.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelMode.Location = new System.Drawing.Point(128, 0);
			this.labelMode.Name = "labelMode";
			this.labelMode.Size = new System.Drawing.Size(280, 24);
			this.labelMode.TabIndex = 1;
			this.labelMode.Text = "---";
			this.labelMode.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// labelLastUpdate
			// 
			this.labelLastUpdate.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelLastUpdate.Location = new System.Drawing.Point(408, 0);
			this.labelLastUpdate.Name = "labelLastUpdate";
			this.labelLastUpdate.Size = new System.Drawing.Size(424, 24);
			this.labelLastUpdate.TabIndex = 2;
			this.labelLastUpdate.Text = "---";
			this.labelLastUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBoxStatus
			// 
			this.pictureBoxStatus.Dock = System.Windows.Forms.DockStyle.Left;
			this.pictureBoxStatus.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxStatus.Image")));
			this.pictureBoxStatus.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxStatus.Name = "pictureBoxStatus";
			this.pictureBoxStatus.Size = new System.Drawing.Size(24, 24);
			this.pictureBoxStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxStatus.TabIndex = 3;
			this.pictureBoxStatus.TabStop = false;
			this.pictureBoxStatus.Visible = false;
			// 
			// pictureBoxOnline_2
			// 
			this.pictureBoxOnline_2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOnline_2.Image")));
			this.pictureBoxOnline_2.Location = new System.Drawing.Point(136, 84);
			this.pictureBoxOnline_2.Name = "pictureBoxOnline_2";
			this.pictureBoxOnline_2.Size = new System.Drawing.Size(24, 32);
			this.pictureBoxOnline_2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxOnline_2.TabIndex = 4;
			this.pictureBoxOnline_2.TabStop = false;
			this.pictureBoxOnline_2.Visible = false;
			// 
			// pictureBoxUnknown
			// 
			this.pictureBoxUnknown.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxUnknown.Image")));
			this.pictureBoxUnknown.Location = new System.Drawing.Point(192, 80);
			this.pictureBoxUnknown.Name = "pictureBoxUnknown";
			this.pictureBoxUnknown.Size = new System.Drawing.Size(24, 32);
			this.pictureBoxUnknown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxUnknown.TabIndex = 5;
			this.pictureBoxUnknown.TabStop = false;
			this.pictureBoxUnknown.Visible = false;
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// pictureBoxOnline_25
			// 
			this.pictureBoxOnline_25.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOnline_25.Image")));
			this.pictureBoxOnline_25.Location = new System.Drawing.Point(80, 120);
			this.pictureBoxOnline_25.Name = "pictureBoxOnline_25";
			this.pictureBoxOnline_25.Size = new System.Drawing.Size(24, 32);
			this.pictureBoxOnline_25.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxOnline_25.TabIndex = 0;
			this.pictureBoxOnline_25.TabStop = false;
			this.pictureBoxOnline_25.Visible = false;
			// 
			// pictureBoxOnline_50
			// 
			this.pictureBoxOnline_50.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOnline_50.Image")));
			this.pictureBoxOnline_50.Location = new System.Drawing.Point(120, 136);
			this.pictureBoxOnline_50.Name = "pictureBoxOnline_50";
			this.pictureBoxOnline_50.Size = new System.Drawing.Size(24, 32);
			this.pictureBoxOnline_50.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxOnline_50.TabIndex = 0;
			this.pictureBoxOnline_50.TabStop = false;
			this.pictureBoxOnline_50.Visible = false;
			// 
			// pictureBoxOnline_75
			// 
			this.pictureBoxOnline_75.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOnline_75.Image")));
			this.pictureBoxOnline_75.Location = new System.Drawing.Point(168, 136);
			this.pictureBoxOnline_75.Name = "pictureBoxOnline_75";
			this.pictureBoxOnline_75.Size = new System.Drawing.Size(24, 32);
			this.pictureBoxOnline_75.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxOnline_75.TabIndex = 0;
			this.pictureBoxOnline_75.TabStop = false;
			this.pictureBoxOnline_75.Visible = false;
			// 
			// pictureBoxOnline_90
			// 
			this.pictureBoxOnline_90.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOnline_90.Image")));
			this.pictureBoxOnline_90.Location = new System.Drawing.Point(216, 136);
			this.pictureBoxOnline_90.Name = "pictureBoxOnline_90";
			this.pictureBoxOnline_90.Size = new System.Drawing.Size(24, 32);
			this.pictureBoxOnline_90.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxOnline_90.TabIndex = 0;
			this.pictureBoxOnline_90.TabStop = false;
			this.pictureBoxOnline_90.Visible = false;
			// 
			// buttonActualize
			// 
			this.buttonActualize.Dock = System.Windows.Forms.DockStyle.Left;
			this.buttonActualize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonActualize.Location = new System.Drawing.Point(24, 0);
			this.buttonActualize.Name = "buttonActualize";
			this.buttonActualize.Size = new System.Drawing.Size(104, 24);
			this.buttonActualize.TabIndex = 6;
			this.buttonActualize.Text = "Aktualisieren";
			this.buttonActualize.Click += new System.EventHandler(this.buttonActualize_Click);
			// 
			// DynValuesStatusInfo
			// 
			this.Controls.Add(this.labelLastUpdate);
			this.Controls.Add(this.labelMode);
			this.Controls.Add(this.pictureBoxUnknown);
			this.Controls.Add(this.pictureBoxOnline_2);
			this.Controls.Add(this.pictureBoxOnline);
			this.Controls.Add(this.pictureBoxOnline_25);
			this.Controls.Add(this.pictureBoxOnline_50);
			this.Controls.Add(this.pictureBoxOnline_75);
			this.Controls.Add(this.pictureBoxOnline_90);
			this.Controls.Add(this.buttonActualize);
			this.Controls.Add(this.pictureBoxStatus);
			this.Name = "DynValuesStatusInfo";
			this.Size = new System.Drawing.Size(760, 24);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Resets the countdown and shows the status icon. Init must come before Update, because
        /// the age text is built with the text provider stored here.
        /// </summary>
        public void Init(ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary, ZALVAREN.EddDtmSuite.Runtime.DtmContext context)
        {
            dataTimeOut = 0;
            pictureBoxStatus.Visible = true;
            pictureBoxUnknown.Visible = false;
            pictureBoxOnline.Visible = false;

            this.dictionary = dictionary;
            
            // The raster is in seconds: 0 and Int32.MaxValue are special modes, and 60 and 600
            // have their own texts.
            raster = context.SpecificFunctionContext.StartOptions.CyclicParameterRefreshTime;
            string rasterString = "";

            // For any other raster, for example 30, the mode text ends in "30 s".
            if(raster == 60)
                rasterString = dictionary.Text("userA_sId_120321_113631");
            else if(raster == 600)
                rasterString = dictionary.Text("userA_sId_120321_113656");
            else if(raster == 0)
                rasterString = dictionary.Text("userA_sId_120321_113616");
            else if(raster == Int32.MaxValue)
                rasterString = dictionary.Text("userA_sId_120321_113713");
            else
                rasterString = raster.ToString() + " s";
            
            labelMode.Text = dictionary.Text("userB_sId_120402_101933") + " " + rasterString;
            labelLastUpdate.Text = "---";

            // From here the timer ticks every 500 ms until PrepareToRelease stops it.
            timer1.Enabled = true;
            // The manual refresh button is hidden when the raster is zero or negative.
            buttonActualize.Visible = raster > 0;

        }

        /// <summary>
        /// Redraws the age text from the given time and shows the steady image at once, without
        /// waiting for the next tick.
        /// </summary>
        public void Update(DateTime lastUpdate)
        {
            this.lastUpdate = lastUpdate;
            lastUpdateText();
            pictureBoxStatus.Image = pictureBoxOnline.Image;

            dataTimeOut = 150;
        }

        /// <summary>
        /// Only job 13 counts as running communication; any other value stops the blinking.
        /// </summary>
        public void Communication(int commJob)
        {
            if(commJob == 13)
            {
                runningCommunication = true;
            }
            else
            {
                runningCommunication = false;
            }
        }

        public void PrepareToRelease()
        {
            // Stops the ticks before release so no handler updates labels afterwards.
            timer1.Enabled = false;
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // With no further updates the counter runs below zero. Since -3 % 2 is -1 in C#, odd
            // negative values still pick the second image, so the blinking keeps alternating.
            dataTimeOut--;
            if(runningCommunication)
            {
                // Switching images with the parity of the counter makes the icon blink once per
                // second while communication runs.
                if(dataTimeOut % 2 == 0)
                    pictureBoxStatus.Image = pictureBoxOnline.Image;
                else 
                    pictureBoxStatus.Image = pictureBoxOnline_2.Image;
            }
            else
            {
                pictureBoxStatus.Image = pictureBoxOnline.Image;
            }
            // Redrawn on every tick so the shown age keeps growing between updates.
            lastUpdateText();
        }

		private void buttonActualize_Click(object sender, EventArgs e)
		{
			// The event is raised only when someone has subscribed.
			if(ManualActualize != null)
				ManualActualize(sender, e);

		}

        private void lastUpdateText()
        {
            // The gap is computed through OLE Automation dates, which count days, then turned back
            // into a TimeSpan.
            TimeSpan diff = TimeSpan.FromDays(DateTime.Now.ToOADate() - lastUpdate.ToOADate());
            // The cast truncates toward zero. A gap of 2.9 minutes gives 2 and the minutes text. A
            // gap of 119 seconds gives 1, which is not above 1, so the seconds text shows 119.
            int totalMinutes = (int)diff.TotalMinutes;
            
            // The default zero date means no update has come yet, so no age is shown.
            if(lastUpdate < new DateTime(1970, 1, 1))
                labelLastUpdate.Text = "---";
            else if(totalMinutes > 1)
                labelLastUpdate.Text = dictionary.Text("userB_sId_120515_091305", totalMinutes.ToString());
            else
                labelLastUpdate.Text = dictionary.Text("userB_sId_120402_105203", ((int)diff.TotalSeconds).ToString());
        }

    }
}
