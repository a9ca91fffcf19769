/*
 * Base WinForms user control for assistant pages. It stacks a header strip, a picture panel
 * holding a step progress bar, and an edit area that fills the rest, plus a communication overlay
 * with a spinner that starts hidden. The host calls the public InitPage, which stores the
 * argument, view settings, step and navigator, sizes the picture panel and colours the progress
 * bar, then runs the overridable initPage hook. Derived pages notify the host through the
 * protected on... helpers and show or hide the overlay around communication.
 * DrawHorizontalHelpLine paints a one-pixel separator whose ends fade out.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;
	using static Assistent2BaseControl;
	using DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;
    using ZALVAREN.EddDtmSuite.Runtime.Text;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

    /// <summary>
	/// Base user control for creation of user fdt page.
	/// </summary>
	public class AssistentPageBase : System.Windows.Forms.UserControl, IPageInterface
	{
		#region Public EventHandler
		public event System.EventHandler OnDataChanged;
		public event Assistent2BaseControl.OnActionEvent OnAction;
		public event Assistent2BaseControl.UpdateOnlineDataActionEvent UpdateOnlineDataAction;
		public event Assistent2BaseControl.OnStartCommJobEvent OnStartCommJob;
		public event OnAsyncActionFinishedEvent OnAsyncActionFinished;
		#endregion

		#region Protected/public member variables
		/// <summary>
		/// Default size returned by both MinimumSize and MinimalSize; it matches the designer size
		/// of 592x384, and derived pages may assign a different value.
		/// </summary>
		protected Size minimumSize = new Size(592, 384);
		protected DtmMethodArgument arg = null;
		protected ViewSettings viewSettings = null;
		protected AssiStep step=null;
		protected AssiNavigator navigator = null;
        #endregion

        #region Private member variables
        protected System.Windows.Forms.Panel panelPicture;
		protected System.Windows.Forms.Panel panelEdit;
		protected System.Windows.Forms.Panel panelHeader;
		protected System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.Panel panelCommunication;
		private System.Windows.Forms.Label labelCommunication;
		private ProgressIndictor.ProgressIndicator progressIndicatorCommunication;
		protected System.Windows.Forms.Label lblHdInfo;
		protected ZALVAREN.VvoProgressBar vvoProgressBar1;

		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor / Destructor
		public AssistentPageBase()
		{
			InitializeComponent();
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
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelPicture = new System.Windows.Forms.Panel();
            vvoProgressBar1 = new ZALVAREN.VvoProgressBar();
            this.panelEdit = new System.Windows.Forms.Panel();
            this.panelHeader = new System.Windows.Forms.Panel();
			this.lblHdInfo = new System.Windows.Forms.Label();
			this.labelHeader = new System.Windows.Forms.Label();
			this.panelCommunication = new System.Windows.Forms.Panel();
			this.labelCommunication = new System.Windows.Forms.Label();
			this.progressIndicatorCommunication = new ProgressIndictor.ProgressIndicator();
			this.panelPicture.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.panelCommunication.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.BackColor = System.Drawing.Color.White;
            this.panelPicture.Controls.Add(this.vvoProgressBar1);            
            this.panelPicture.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelPicture.Location = new System.Drawing.Point(0, 32);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 200);
			this.panelPicture.TabIndex = 0;
			// 
			// vvoProgressBar1
			// 
            vvoProgressBar1.Dock = System.Windows.Forms.DockStyle.Top;
            vvoProgressBar1.Location = new System.Drawing.Point(0, 0);
            vvoProgressBar1.Name = "vvoProgressBar1";
            vvoProgressBar1.Size = new System.Drawing.Size(592, 36);
            vvoProgressBar1.Steps = 8;
            vvoProgressBar1.StepValue = 0;
            vvoProgressBar1.TabIndex = 0;
            vvoProgressBar1.Visible = false;
			// 
			// panelEdit
			// 
			this.panelEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.TabIndex = 1;
			// 
			// panelHeader
			// 
			this.panelHeader.BackColor = System.Drawing.Color.White;
			this.panelHeader.Controls.Add(this.lblHdInfo);
			this.panelHeader.Controls.Add(this.labelHeader);
			this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelHeader.Location = new System.Drawing.Point(0, 0);
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(592, 32);
			this.panelHeader.TabIndex = 2;
			this.panelHeader.Visible = false;
			// 
			// lblHdInfo
			// 
			this.lblHdInfo.AutoSize = true;
			this.lblHdInfo.Location = new System.Drawing.Point(210, 6);
			this.lblHdInfo.Name = "lblHdInfo";
			this.lblHdInfo.Size = new System.Drawing.Size(0, 16);
			this.lblHdInfo.TabIndex = 4;
			this.lblHdInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelHeader
			// 
			this.labelHeader.AutoSize = true;
			this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.labelHeader.Location = new System.Drawing.Point(16, 8);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(49, 18);
			this.labelHeader.TabIndex = 0;
			this.labelHeader.Text = "Header";
			// 
			// panelCommunication
			// 
			this.panelCommunication.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.panelCommunication.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelCommunication.Controls.Add(this.labelCommunication);
			this.panelCommunication.Controls.Add(this.progressIndicatorCommunication);
			this.panelCommunication.Location = new System.Drawing.Point(580, 6);
			this.panelCommunication.Name = "panelCommunication";
			this.panelCommunication.Size = new System.Drawing.Size(288, 96);
			this.panelCommunication.TabIndex = 4;
			this.panelCommunication.Visible = false;
			// 
			// labelCommunication
			// 
			this.labelCommunication.Location = new System.Drawing.Point(104, 16);
			this.labelCommunication.Name = "labelCommunication";
			this.labelCommunication.Size = new System.Drawing.Size(160, 64);
			this.labelCommunication.TabIndex = 1;
			this.labelCommunication.Text = "---";
			this.labelCommunication.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// progressIndicatorCommunication
			// 
			this.progressIndicatorCommunication.CircleColor = System.Drawing.Color.DarkGreen;
			this.progressIndicatorCommunication.Location = new System.Drawing.Point(24, 24);
			this.progressIndicatorCommunication.Name = "progressIndicatorCommunication";
			this.progressIndicatorCommunication.Size = new System.Drawing.Size(48, 48);
			this.progressIndicatorCommunication.TabIndex = 0;
			this.progressIndicatorCommunication.Text = "progressIndicator1";
			// 
			// AssistentPageBase
			// 
			this.Controls.Add(this.panelCommunication);
			this.Controls.Add(this.panelEdit);
			this.Controls.Add(this.panelPicture);
			this.Controls.Add(this.panelHeader);
			this.Name = "AssistentPageBase";
			this.Size = new System.Drawing.Size(592, 384);
			this.panelPicture.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.panelCommunication.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region IPageInterface Members

		/// <summary>
		/// Must run before showCommunication or OnLanguageChanged, because those read viewSettings
		/// and arg. navigator and viewSettings are dereferenced here, so they must not be null. The
		/// result is whatever the derived initPage hook returns.
		/// </summary>
		public bool InitPage(DtmMethodArgument arg, ViewSettings viewSettings, 
			AssiStep step, AssiNavigator navigator)
		{
			this.arg = arg;
			this.viewSettings = viewSettings;
			this.step = step;
			this.navigator = navigator;
			this.panelPicture.Height = navigator.PicturePanelHeight;
			vvoProgressBar1.SetOemColor(viewSettings.QuickSetupProgressBarActiveColor, viewSettings.QuickSetupProgressBarDoneColor);
			return this.initPage();
		}

		public virtual System.Drawing.Size MinimumSize
		{
			get
			{
				return this.minimumSize;
			}
		}

		/// <summary>
		/// OnApply returns this value, so a derived page overrides it to refuse an apply.
		/// </summary>
		public virtual bool ValidatePage()
		{
			return true;
		}

		public virtual bool StartAsynchronousAction()
		{
			return false;
		}

        public virtual bool StartAsynchronousAction(string info)
        {
            return false;
        }

        /// <summary>
        /// Default reply "1" for every message type; derived pages override it to answer host
        /// messages.
        /// </summary>
        public virtual string CallbackMessage(string messageType, object messageData)
		{
			return "1";
		}

		protected virtual bool initPage()
		{
			return true;
		}

		/// <summary>
		/// Each raiser checks for subscribers first, so pages can call it even when no host is
		/// attached. resultData is passed by ref so a handler can write a result back; with no
		/// subscriber it keeps the caller's value.
		/// </summary>
		protected void onAction(string requestId, string requestData, ref string resultData)
		{
			if (this.OnAction != null)
				this.OnAction(this, requestId, requestData, ref resultData);
		}

		protected void  updateOnlineDataAction(string requestId, string requestData, ref string resultData)
		{
			if (this.UpdateOnlineDataAction != null)
				this.UpdateOnlineDataAction(this, requestId, requestData, ref resultData);
		}

		protected void onDataChanged()
		{
			if(this.OnDataChanged != null)
				this.OnDataChanged(this, new EventArgs());
		}

		protected void onStartCommJob(JobRequestData rd, ref string resultData)
		{
			if(this.OnStartCommJob != null)
				this.OnStartCommJob(this, rd, ref resultData);
		}

        protected void onAsyncActionFinished(bool success)
        {
            if (this.OnAsyncActionFinished != null)
                this.OnAsyncActionFinished(this, success);
        }

        /// <summary>
        /// Centres the overlay by integer division: a 592x384 page and a 288x96 panel give Left 152
        /// and Top 144. Refresh paints the panel before the spinner starts.
        /// </summary>
        protected void showCommunication(string label)
		{
			panelCommunication.Left = this.Width/2 - panelCommunication.Width/2;
			panelCommunication.Top = this.Height/2 - panelCommunication.Height/2;
			panelCommunication.Visible = true;
			panelCommunication.BackColor = viewSettings.TreeColor;
			panelCommunication.Refresh();
			progressIndicatorCommunication.CircleColor = Color.Green;
			progressIndicatorCommunication.Start();
			labelCommunication.Text = label;
		}

		protected void setCommunicationLabel(string label)
		{
			labelCommunication.Text = label;
		}

		protected void hideCommunication()
		{
			panelCommunication.Visible = false;
			this.progressIndicatorCommunication.Stop();
		}

		/// <summary>
		/// Shows the step progress bar in place of the header strip; InitProgressInfo fills in its
		/// step count, position and text.
		/// </summary>
		protected void showProgressStep()
		{
			vvoProgressBar1.Visible = true;
			this.panelHeader.Visible = false;
		}

		protected void InitProgressInfo(int maxSteps, int currentStep, string stepInfo)
		{
			this.vvoProgressBar1.Steps = maxSteps;
			this.vvoProgressBar1.StepValue = currentStep;
			this.vvoProgressBar1.Text = stepInfo;
		}

		/// <summary>
		/// The other InitPage overload of the interface stores nothing and returns false, so pages
		/// must be set up through the public InitPage.
		/// </summary>
		bool IPageInterface.InitPage(DtmContext context, Parameters paramList, Page Pg, IHostInterface Host, 
            InstanceVariables DevData, ViewSettings viewSettings, int blockNo, TextProvider dictionary)
		{
			return false;
		}

		public void Release()
		{
		}

		public void OnParameterChanged()
		{
		}

		public void OnViewSettingsChanged(ViewSettings newSettings)
		{
		}

		public bool OnApply()
		{
			return this.ValidatePage();
		}

		public System.Drawing.Size MinimalSize
		{
			get
			{
				return minimumSize;
			}
		}

		public bool Lock
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			return null;
		}

		/// <summary>
		/// arg is set only by the public InitPage, so calling this earlier throws a
		/// NullReferenceException.
		/// </summary>
		public virtual void OnLanguageChanged(TextProvider dictionary)
		{
			this.arg.Dictionary = dictionary;
		}

		public virtual void OnOnlineStateChanged()
		{
		}

		public virtual void OnParameterStatusChanged()
		{
		}

		#endregion

        public virtual void OnCommunicationActive(int commJob)
        {
        }

        public delegate void OnAsyncActionFinishedEvent(object sender, bool success);

        protected void DrawHorizontalHelpLine(object sender, PaintEventArgs e, int iLeft, int iRight, int iBottom)
        {
            const double iLineDirection = 0d; //Linienverlauf von Links nach rechts  = 0°; von oben nach unten = 90°

            // One pixel tall, spanning iLeft to iRight inclusive; hence the +1 on the width.
            Rectangle r = new Rectangle(iLeft, iBottom, iRight-iLeft+1, 1);

            float iDarkness = 40f;

            //Ab welcher Stelle des Rechtecks dunkler eingefärbt werden soll. Code rechnet das auf die Breite des Rechtecks um
            float iFalloff = iDarkness / r.Width;

            // Lightens the control's back colour by 15 per channel, clamped at 255, so a channel
            // of 245 becomes 255 rather than overflowing.
            int iDarkLiter = 15;
            Color c = this.BackColor;
            int iR = c.R + iDarkLiter;
            int iG = c.G + iDarkLiter;
            int iB = c.B + iDarkLiter;
            if (iR > 255) iR = 255;
            if (iG > 255) iG = 255;
            if (iB > 255) iB = 255;
            c = Color.FromArgb(iR, iG, iB);

            LinearGradientBrush br = new LinearGradientBrush(r, Color.Transparent, c, (float)iLineDirection);

            // Factor 0 gives the start colour, which is transparent, and factor 1 gives c. The
            // line therefore fades in over the first 40 pixels, stays solid, and fades out over
            // the last 40. For a width of 400, iFalloff is 0.1, so the solid part runs from 0.1 to
            // 0.9.
            float[] fPositions = { 0.0f, iFalloff, 1 - iFalloff, 1.0f };
            float[] fFactors = { 0.0f, 1.0f, 1.0f, 0.0f };
            Blend blend = new Blend();
            blend.Factors = fFactors;
            blend.Positions = fPositions;
            br.Blend = blend;

            e.Graphics.FillRectangle(br, r);
        }
	}
}
