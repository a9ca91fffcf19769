using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	/// <summary>
	/// SpecialPage ist die Basisklasse fuer jegliche Seitenarten
    /// </summary>
	public class SpecialPage : System.Windows.Forms.UserControl,IPageInterface
	{
		/// <summary>
		/// One HelpProvider serves the page and, through setHelpId, every child control, so they
		/// all open the same help keyword.
		/// </summary>
		protected System.Windows.Forms.HelpProvider hp;
		private System.ComponentModel.Container components;
		protected Page pg;                      // Pointer auf Beschreibung
		protected String dtmPath;               // Nickname
        protected IHostInterface host = null;   // callback interface
		protected InstanceVariables devData;    // Zugriff auf die Daten
		protected ViewSettings viewSettings;    // Ansichtsarten
        protected DtmContext context;        // DtmAtom
        protected Parameters paramList;
        protected int blockNo;                  // block to be used for parameters
        protected TextProvider dictionary;      // dictionary for texts (GUID)
        protected bool locked;
        protected bool assistantMode=false;      // kind of operation mode
        string helpLink = null;

        public event AssistentPageBase.OnAsyncActionFinishedEvent OnAsyncActionFinished;

        // Spaltenbreiten und Abstaende einer GUI-Seite
        public static int FieldsMarginLeft { get { return 16; } }
        public static int FieldsMarginRight { get { return 16; } }
        public static int FieldsMarginTop { get { return 16; } }
        public static int FieldsSpace { get { return 8; } }              // Abstand zwischen zwei Spalten eines Elements
        public static int FieldsMaxWidth { get { return 1000; } }        // maximal verwendete Breite
        public static int FieldsHeight { get { return 23; } }            // Zeilenhoehe
        protected Size minimalSize;                                         // Minimale Groesse, die die Steuerung braucht
        public static Size minimumSize;                                     // Minimale Groesse, die die Steuerung hat -> reicht für die meisten Zwecke

		public SpecialPage()
		{
			InitializeComponent();
			hp = new System.Windows.Forms.HelpProvider();
		}

		/// <summary>
		/// Destruktor
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			// 
			// SpecialPage
			// 
			this.Name = "SpecialPage";
			this.Size = new System.Drawing.Size(512, 296);
		}

		/// <summary>
		/// Stores every argument before checking Pg, so a null page still leaves host, data and
		/// settings set while the call returns false. Host must not be null, because AssistantMode
		/// is called on it first.
		/// </summary>
		public bool InitPage(DtmContext context, Parameters paramList, Page Pg
            , IHostInterface Host, InstanceVariables DevData, ViewSettings settings
            , int blockNo, TextProvider dictionary)
		{
			host = Host;
			dtmPath = context.DtmPath;
			pg = Pg;
			devData = DevData;
			viewSettings = settings;
            this.paramList = paramList;
            this.context = context;
            this.blockNo = blockNo;
            this.dictionary = dictionary;
            assistantMode = Host.AssistantMode();

			if (Pg == null) 
				return false;

            // The help file follows the current dictionary language, so OnLanguageChanged has to
            // repeat this lookup when the language changes.
            hp.HelpNamespace = context.GetHelpFile(this.dictionary.CurrentLanguage.ToString());
			hp.SetHelpNavigator(this,HelpNavigator.Topic);
            // An explicit HelpLink property on the page wins. Otherwise the keyword is the page
            // name plus ".html", e.g. "Setup" gives "Setup.html", or empty when the page is marked
            // online-only.
            ElementProperty helptag = pg.PropertyList.GetItemByName("HelpLink");
            if (helptag != null)
            {
                // The evaluated value is kept in helpLink, so setHelpId later gives child controls
                // this keyword too.
                helpLink = helptag.GetValue(context, devData, dictionary, "", blockNo, paramList).ToString();
                hp.SetHelpKeyword(this, helpLink);
                hp.SetShowHelp(this, context.PrivateDialogEnabled);
            }
            else
            {
                helpLink = pg.Name + ".html";
                if (pg.OnlineHelpMode == Page.HelpMode.NoHelp)
                    helpLink = "";
                hp.SetHelpKeyword(this, helpLink);
                hp.SetShowHelp(this, context.PrivateDialogEnabled);
            }

            bool ret;
            // AddInitialisation is the hook for derived pages. Any exception it throws is written
            // to the debug output and reported as a false return, so a broken page does not stop
            // the caller.
            try 
            {
                ret = AddInitialisation();
            }
            catch(Exception e)
            {
                Debug.WriteLine("InitPage() failed:" + e.Message, "DTM SpecialPage");
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Clears the links to host, description and data. After this call, helpers that use host
        /// without a check, and OnLanguageChanged, which reads pg, would throw.
        /// </summary>
        public virtual void Release()
		{
            host = null;
            pg = null;
            devData = null;
		}

        #region IPageInterface Members

        public virtual void OnParameterChanged()
        {
        }

        public void OnViewSettingsChanged(ViewSettings newSettings)
        {
            this.viewSettings = newSettings;
            onViewSettingsChanged();
        }

        public virtual string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            // Default reply "1" when a derived page does not handle the service message.
            return "1";
        }

        public bool OnApply()
        {
            return onApply();
        }

        public virtual void OnParameterStatusChanged()
        {
        }

        public virtual void OnCommunicationActive(int commJob)
        {
        }

        public Size MinimalSize { get { return minimalSize; } set { minimalSize = value; } }

        /// <summary>
        /// setLock runs only on a real change of state, so setting the same value twice does not
        /// lock or unlock the controls again.
        /// </summary>
        public bool Lock 
        { 
            get
            { 
                return locked; 
            }

            set
            { 
                if (locked != value)
                {
                    locked = value;
                    setLock(value);
                }
            }
        }

        /// <summary>
        /// Only updates the help keyword when a HelpLink property exists. The fallback keyword from
        /// InitPage stays unchanged, and helpLink itself is not refreshed.
        /// </summary>
        public virtual void OnLanguageChanged(TextProvider dictionary)
        {
            this.dictionary = dictionary;
            hp.HelpNamespace=context.GetHelpFile(this.dictionary.CurrentLanguage.ToString());
            hp.SetHelpNavigator(this, HelpNavigator.Topic);
            ElementProperty helptag = pg.PropertyList.GetItemByName("HelpLink");
            if (helptag != null)
            {
                hp.SetHelpKeyword(this, helptag.GetValue(context, devData, dictionary, "", blockNo, paramList).ToString());
                hp.SetShowHelp(this, context.PrivateDialogEnabled); 
            }
        }

        public virtual void OnOnlineStateChanged()
        {
        }

        public virtual bool StartAsynchronousAction()
        {
            return false;
        }

        public virtual bool StartAsynchronousAction(string info)
        {
            return false;
        }


        #endregion

        protected virtual bool AddInitialisation()
        {
            return true;
        }

        /// <summary>
        /// Walks the whole control tree recursively, so nested panels and their children get the
        /// same help settings as the page.
        /// </summary>
        protected virtual void setHelpId(Control.ControlCollection comp)
        {
            foreach (Control c in comp)
            {
                hp.SetHelpNavigator(c, HelpNavigator.Topic);
                hp.SetHelpKeyword(c, helpLink);
                hp.SetShowHelp(c, context.PrivateDialogEnabled);
                if (c.Controls != null)
                    setHelpId(c.Controls);
            }
        }

        /// <summary>
        /// change interface to the requested lock state
        /// </summary>
        /// <param name="lockState">true = inierface shall be locked, false = operation allowed</param>
        protected virtual void setLock(bool lockState)
        {
        }


        protected virtual void onViewSettingsChanged()
        {
        }

        ///<summary>
        /// check consistency of values and store them to DD variables
        /// the default function is calls, which checks the values and stores them
        /// </summary>
        /// <returns>true = all data stored/applied, false = invalid entries detected</returns>
        protected virtual bool onApply()
        {
            return true;
        }

        /// <summary>
        /// notify connector that a parameter has been changed 
        /// </summary>
        /// <param name="treeUpdateRequired">true if new device tree generation is required</param>
        protected void OnParameterChanged(bool treeUpdateRequired)
        {
            // Unlike DoActions, this does not check host, so it throws after Release.
            host.OnParameterChanged(treeUpdateRequired);
        }

        protected string DoActions(string actionType, string actionData)
        {
            // Returns "0" when no host is attached, for example after Release.
            if (host != null)
                return host.DoActions(actionType,actionData);
            return "0";
        }

        protected string DoActions(string actionType, string actionData, int blockNo)
        {
            return host.DoActions(actionType,actionData, blockNo);
        }

        /// <summary>
        /// notify that minimal size of connector has been changed
        /// </summary>
        protected void OnMinimalSizeChanged()
        {
            host.OnMinimalSizeChanged();
        }

        protected bool StartCommJob(JobRequestData rd)
        {
            return host.StartCommJob(rd);
        }

        protected InstanceVariables GetOnlineDeviceData()
        {
            return host.GetOnlineDeviceData();
        }

        protected void onAsyncActionFinished(object sender, bool success)
        {
            if (OnAsyncActionFinished != null)
                OnAsyncActionFinished(sender, success);
        }
        #region universal handlers

        public virtual bool ShowPictureArea
        {
            set
            {
            }
        }

        /// <summary>
        /// draw a nice subtile help line - one pixel lin with dark and light background
        /// </summary>
        /// <param name="sender">Control - normally a Panel or Value exists</param>
        /// <param name="e">well either it will be used or not...</param>
        /// <param name="iLeft">Left side for line</param>
        /// <param name="iRight">Right side for line</param>
        /// <param name="iBottom">Buttom for line</param>
        protected void DrawHorizontalHelpLine(object sender, System.Windows.Forms.PaintEventArgs e, int iLeft, int iRight, int iBottom)
        {
            // An angle of 0 cast to LinearGradientMode is Horizontal, so the gradient runs left to
            // right.
            double angle = 0;

            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(iLeft, iBottom, 
                (iRight - iLeft + 1), 1);

            // The color fades in over the first 40 pixels and out over the last 40. For a 200
            // pixel line, relPos is 0.2.
            float pos = 40;							// position of color change inside of area
            float relPos = pos / rect.Width;	    // relative position of color change

            int diff = 15;							// Color difference
            Color color = BackColor;		        //The other color

            // The line is 15 units lighter than BackColor in each channel, clamped to 255 so
            // FromArgb does not throw. For example, a G of 250 gives 255.
            int nRed = color.R + diff;
            int nGreen = color.G + diff;
            int nBlue = color.B + diff;

            nRed = (nRed < 256) ? nRed : 255;       // overflow BURNING is better than blue errors 8-|
            nGreen = (nGreen < 256) ? nGreen : 255; // overflow BURNING is better than blue errors 8-|
            nBlue = (nBlue < 256) ? nBlue : 255;    // overflow BURNING is better than blue errors 8-|

            color = System.Drawing.Color.FromArgb(nRed, nGreen, nBlue);

            System.Drawing.Drawing2D.LinearGradientBrush lgBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.Transparent, color, (System.Drawing.Drawing2D.LinearGradientMode)angle);

            // Factor 0 at both ends makes the line fully transparent there, and fully lit between
            // relPos and 1 - relPos. If the line is narrower than 80 pixels, the positions are no
            // longer ascending.
            float[] fac = {0, 0, 1, 1 };
            float[] pos2 = { 0, relPos, 1 - relPos, 1 };
            System.Drawing.Drawing2D.Blend bl = new System.Drawing.Drawing2D.Blend();

            bl.Factors = fac;
            bl.Positions = pos2;
            lgBrush.Blend = bl;

            e.Graphics.FillRectangle(lgBrush, rect);
        }

        #endregion

        #region helpers for GUI

        /// <summary>
        /// handle resize issue based full screen width
        /// </summary>
        /// <param name="sg">instance of a PageUc.exControl.SharedEdFLEX</param>
        /// <param name="parentWidth">width of parent window</param>
        protected void ResizeEmbeddedControl(Control sg, int parentWidth)
        {
            // Clamps the width between the page's own minimalSize and FieldsMaxWidth, then
            // subtracts both margins. For example, parentWidth 1200 gives a width of 1000 - 16 -
            // 16 = 968, with the control placed at left 16.
            int calcWidth = parentWidth;
            if (calcWidth < minimalSize.Width)
                calcWidth = minimalSize.Width;
            if (calcWidth > FieldsMaxWidth)
                calcWidth = FieldsMaxWidth;
            sg.Left = FieldsMarginLeft;
            sg.Width = calcWidth - FieldsMarginLeft - FieldsMarginRight;
        }

        /// <summary>
        /// find an optimized width value for an embedded control
        /// </summary>
        /// <param name="parentWidth">width of parent window</param>
        public static int EmbeddedControlWidth(int parentWidth)
        {
            // Same clamp as ResizeEmbeddedControl, but against the shared static minimumSize and
            // without subtracting margins.
            int width = parentWidth;
            if (width < minimumSize.Width)
                width = minimumSize.Width;
            if (width > FieldsMaxWidth)
                width = FieldsMaxWidth;
            return width;
        }

        #endregion

	}
}
