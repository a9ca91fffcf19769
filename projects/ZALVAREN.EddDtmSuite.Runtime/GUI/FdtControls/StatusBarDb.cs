/*
 * Draws and updates a nine-panel Windows Forms status bar that shows a DTM's connection state,
 * data source and lock, data-set change state, diagnostic status, user role and a progress bar.
 * Callers push state through the Set methods, which pick text from a TextProvider plus an icon and
 * route both through SetPanelInfo. SetPanelInfo is the one place that writes panel text, tooltip
 * and icon and asks for a repaint. Every panel is owner-drawn, so Draw renders each one from that
 * stored state. Initialize must run first to load the icons and start a half-second animation
 * timer, and painting is double-buffered through an off-screen bitmap in DefWndProc.
 */
using System;
using Microsoft.Win32;
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Text;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// Base class for the statusbar in the FDT-DTM -> FDT-DB
	/// </summary>
	public class StatusBarDb : StatusBar
	{
		#region enums

		/// <summary>
		/// Positions of the panels in Panels; the values 0 to 8 must stay in the same order as the
		/// AddRange call in the constructor, or every Set method writes into the wrong panel.
		/// </summary>
		private enum PanelIndex
		{
			Status = 0,
			Online,
			Source,
			Changed,
			ChangedInDev,
			DiMode,
			Diagn,
			User,
			Progress,
		}


		#endregion

		#region members
		/// <summary>Source of gui data.</summary>
		private DataSource dataSource = DataSource.database;
		/// <summary>
		/// Win32 window message identifiers; WM_ERASEBKGND and WM_PAINT are intercepted in
		/// DefWndProc, and WM_PRINTCLIENT is sent from there so the default status bar paints into
		/// the off-screen context.
		/// </summary>
		private const int WM_PAINT = 0xF;
		private const int WM_ERASEBKGND = 0x14;
		private const int WM_PRINTCLIENT = 0x0318;
		private const int WM_VSCROLL = 0x0115;
		private const int WM_HSCROLL = 0x0114;
		private const int WM_NCPAINT = 0x0085;

		/// <summary>Is DTM running communication in the background</summary>
		private bool runningComm;
		/// <summary>Running icon last displayed</summary>
		private System.Drawing.Icon runningCommIcon;

		/// <summary>
		/// Off-screen buffer and the Graphics drawing on it; DefWndProc renders the whole bar here
		/// first and then copies it to the screen in one step.
		/// </summary>
		private System.Drawing.Bitmap offScreenBmp;
		private System.Drawing.Graphics offScreenDC;
		/// <summary>
		/// Fires every 500 ms once Initialize has run and drives the two-frame communication
		/// animation in the Online panel.
		/// </summary>
		private System.Windows.Forms.Timer runningCommTimer;
		private System.Windows.Forms.StatusBarPanel statusBarPanelStatus;
		private System.Windows.Forms.StatusBarPanel statusBarPanelOnline;
		private System.Windows.Forms.StatusBarPanel statusBarPanelSource;
		private System.Windows.Forms.StatusBarPanel statusBarPanelChanged;
		private System.Windows.Forms.StatusBarPanel statusBarPanelChangedInDev;
		private System.Windows.Forms.StatusBarPanel statusBarPanelDiMode;
		private System.Windows.Forms.StatusBarPanel statusBarPanelDiagn;
		private System.Windows.Forms.StatusBarPanel statusBarPanelUser;
		private System.Windows.Forms.StatusBarPanel statusBarPanelProg;

		//Icons
		private System.Drawing.Icon icoChanged;
		/// <summary>
		/// Icons loaded from the DTM directory by Initialize; any of them may be null if loading
		/// failed, and SetPanelInfo and Draw accept a null icon as "no icon".
		/// </summary>
		private System.Drawing.Icon icoInvalid;
		private System.Drawing.Icon icoModified;
		private System.Drawing.Icon icoConnecting;
		private System.Drawing.Icon icoDiconnectedDisturbed;
		private System.Drawing.Icon icoConnected;
		private System.Drawing.Icon icoDisconnecting;
		private System.Drawing.Icon icoDisconnected;
		private System.Drawing.Icon icoDynamicValue;
		private System.Drawing.Icon icoDynamicValue_2;
		private System.Drawing.Icon icoSynchronized;
		private System.Drawing.Icon icoLocked;
		private System.Drawing.Icon icoValuesFromDb;
		private System.Drawing.Icon icoValuesFromDevice;
		/// <summary>
		/// Indexed by the integer value of DtmMethodsBase.StatusIconId; six slots, one per status
		/// id loaded in Initialize and used by SetNamurIcon.
		/// </summary>
		private System.Drawing.Icon[] icoNamurStatus;

		/// <summary>Progress value 0 - 100%</summary>
		private int progress;
		/// <summary>Progress text field</summary>
		private string progressText;
		/// <summary>Color of progress bar</summary>
		private Color barCol;
		/// <summary>Color of progress text</summary>
		private Color textCol;

		/// <summary>Source of gui data.</summary>
		public enum DataSource
		{
			/// <summary>DB / Local.</summary>
			database,
			/// <summary>Device</summary>
			device,
			/// <summary>Synchronized</summary>
			synchronized,
			/// <summary>No data set shown (controls without parameter data)</summary>
			None
		}	
		#endregion

		/// <summary>Initializes new instance.</summary>
		public StatusBarDb()
		{
			// Member init
			progressText = "";
			// Default colors; Draw uses textCol for the progress text and also for the text of
			// every other panel.
			barCol = Color.Yellow;
			textCol = Color.Black;
			runningComm = false;
			runningCommIcon = null;
			// Together with the off-screen bitmap, this reduces flicker by keeping all painting
			// inside WM_PAINT and double-buffering it.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			offScreenBmp = new Bitmap(this.Width, this.Height);
			offScreenDC = Graphics.FromImage(offScreenBmp);
			// Six slots, matching the six StatusIconId values filled in Initialize.
			icoNamurStatus = new System.Drawing.Icon[6];

			// The timer is created here but only enabled in Initialize, so no animation runs
			// before the icons exist.
			runningCommTimer = new Timer();
			runningCommTimer.Tick += new EventHandler(runningCommTimer_Tick);

			this.statusBarPanelStatus = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelOnline = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelSource = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelChanged = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelChangedInDev = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelDiMode = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelDiagn = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelUser = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelProg = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelOnline)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelChanged)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelChangedInDev)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDiMode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDiagn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUser)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProg)).BeginInit();
			// 
			// statusBarPanelStatus
			// 
			this.statusBarPanelStatus.Text = "Getrennt";
			// Widths are in pixels; the icon-only panels are 24 px, which leaves room for the
			// 16x16 icon that Draw places 1 px in from the corner.
			this.statusBarPanelStatus.Width = 98;
			this.statusBarPanelStatus.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelOnline
			// 
			this.statusBarPanelOnline.Width = 24;
			this.statusBarPanelOnline.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelSource
			// 
			this.statusBarPanelSource.Width = 130;
			this.statusBarPanelSource.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelChanged
			// 
			this.statusBarPanelChanged.ToolTipText = "Valid modified";
			this.statusBarPanelChanged.Width = 24;
			this.statusBarPanelChanged.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelChangedInDev
			// 
			this.statusBarPanelChangedInDev.ToolTipText = "Changed in Device";
			this.statusBarPanelChangedInDev.Width = 24;
			this.statusBarPanelChangedInDev.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelDiMode
			// 
			this.statusBarPanelDiMode.ToolTipText = "Direct Mode";
			this.statusBarPanelDiMode.Width = 24;
			this.statusBarPanelDiMode.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelDiagn
			// 
			this.statusBarPanelDiagn.Width = 24;
			this.statusBarPanelDiagn.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelUser
			// 
			this.statusBarPanelUser.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelUser.Text = "User";
			// Every panel is OwnerDraw, so the StatusBar shows nothing by itself and each panel's
			// Text and Icon are rendered by Draw.
			this.statusBarPanelUser.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			// 
			// statusBarPanelProg
			// 
			this.statusBarPanelProg.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanelProg.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusBarPanelProg.Text = "Gerätetyp prüfen";
			this.statusBarPanelProg.Width = 286;
			// 
			// this
			// 
			this.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																			   this.statusBarPanelStatus,
																			   this.statusBarPanelOnline,
																			   this.statusBarPanelSource,
																			   this.statusBarPanelChanged,
																			   this.statusBarPanelChangedInDev,
																			   this.statusBarPanelDiMode,
																			   this.statusBarPanelDiagn,
																			   this.statusBarPanelUser,
																			   this.statusBarPanelProg});
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelOnline)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelChanged)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelChangedInDev)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDiMode)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDiagn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelUser)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProg)).EndInit();

			// Icon-only panels start blank; the Set methods and the timer assign their icons
			// later.
			this.Panels[(int)PanelIndex.Online].Icon = null;
			this.Panels[(int)PanelIndex.Changed].Icon = null;
			this.Panels[(int)PanelIndex.ChangedInDev].Icon = null;
			this.Panels[(int)PanelIndex.DiMode].Icon = null;
			this.Panels[(int)PanelIndex.Diagn].Icon = null;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The off-screen Graphics is disposed before the bitmap it draws on.
				offScreenDC.Dispose();
				offScreenBmp.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>Load icons</summary>
		public void Initialize(DtmContext context)
		{
			// Icon files are read from the icons subfolder of context.DtmPath; the first missing
			// or unreadable file throws and ends the loading at that point.
			try
			{
				icoChanged = new Icon(context.DtmPath + "\\icons\\DataSetUnequalDevice.ico");
				icoInvalid = new Icon(context.DtmPath + "\\icons\\invalide value.ico");
				icoModified = new Icon(context.DtmPath + "\\icons\\value is changed by user.ico");
				icoConnecting = new Icon(context.DtmPath + "\\icons\\Connecting.ico");
				icoDiconnectedDisturbed = new Icon(context.DtmPath + "\\icons\\DisconnectedDisturbed.ico");
				icoConnected = new Icon(context.DtmPath + "\\icons\\connected.ico");
				icoDisconnecting = new Icon(context.DtmPath + "\\icons\\Disconnecting.ico");
				icoDisconnected = new Icon(context.DtmPath + "\\icons\\Disconnected.ico");
				icoDynamicValue = new Icon(context.DtmPath + "\\icons\\dynamic value.ico");
				icoDynamicValue_2 = new Icon(context.DtmPath + "\\icons\\dynamic value 2.ico");
				icoSynchronized = new Icon(context.DtmPath + "\\icons\\Synchronized.ico");
				icoLocked = new Icon(context.DtmPath + "\\icons\\Locked.ico");
				icoValuesFromDb = new Icon(context.DtmPath + "\\icons\\values from database.ico");
				icoValuesFromDevice = new Icon(context.DtmPath + "\\icons\\values from device.ico");
				icoNamurStatus[(int)DtmMethodsBase.StatusIconId.SuccModDev] = new Icon(context.DtmPath + "\\icons\\device ok.ico");
				icoNamurStatus[(int)DtmMethodsBase.StatusIconId.FailModPassiv] = new Icon(context.DtmPath + "\\icons\\device diagnosis passiv.ico");
				icoNamurStatus[(int)DtmMethodsBase.StatusIconId.FuncChkModActiv] = new Icon(context.DtmPath + "\\icons\\device off specification.ico");
				icoNamurStatus[(int)DtmMethodsBase.StatusIconId.OutsideSpecModActiv] = new Icon(context.DtmPath + "\\icons\\device maintenance required.ico");
				icoNamurStatus[(int)DtmMethodsBase.StatusIconId.FailModActive] = new Icon(context.DtmPath + "\\icons\\device failure.ico");
				icoNamurStatus[(int)DtmMethodsBase.StatusIconId.MaintenanceModActive] = new Icon(context.DtmPath + "\\icons\\device under test.ico");
			}
			catch (Exception e)
			{
				// Reports the failure through the context, then resets the single-icon fields so
				// that none keep a partly loaded set; panels that use them show text only.
				context.OnError("Icon not found:" + e.Message);
				icoChanged = null;
				icoInvalid = null;
				icoModified = null;
				icoConnecting = null;
				icoDiconnectedDisturbed = null;
				icoConnected = null;
				icoDisconnecting = null;
				icoDisconnected = null;
				icoDynamicValue = null;
				icoDynamicValue_2 = null;
				icoSynchronized = null;
				icoLocked = null;
				icoValuesFromDb = null;
			}

			// start timer
			runningCommTimer.Interval = 500;
			runningCommTimer.Enabled = true;
		}
		/// <summary>Stop timer</summary>
		public void Release()
		{
			// Stops the animation; SetPanelInfo is no longer called from the timer after this.
			runningCommTimer.Enabled = false;
		}

		/// <summary>Set data set status icon.</summary>
		public void SetDatasetStateIcon(InstanceVariables devData, TextProvider dictionary)
		{
			// The Changed panel reflects the local data set; states not listed here leave the
			// panel as it was.
			switch ((InstanceVariables.InstanceDataStatusTypes)devData.DataSetState)
			{
				case InstanceVariables.InstanceDataStatusTypes.allDataLoaded:
				case InstanceVariables.InstanceDataStatusTypes.defaultData:
					// clear
					SetPanelInfo((int)PanelIndex.Changed, String.Empty, String.Empty, null);
					break;
				case InstanceVariables.InstanceDataStatusTypes.invalidModified:
					SetPanelInfo((int)PanelIndex.Changed, String.Empty, dictionary.Text("editor_sId_148"), icoInvalid);
					break;
				case InstanceVariables.InstanceDataStatusTypes.validModified:
					SetPanelInfo((int)PanelIndex.Changed, String.Empty, dictionary.Text("editor_sId_147"), icoChanged);
					break;
			}

			// The ChangedInDev panel follows ProvDataSetState the same way, but a valid
			// modification uses icoModified and a different tooltip.
			switch (devData.ProvDataSetState)
			{
				case InstanceVariables.InstanceDataStatusTypes.allDataLoaded:
				case InstanceVariables.InstanceDataStatusTypes.defaultData:
					// clear
					SetPanelInfo((int)PanelIndex.ChangedInDev, String.Empty, String.Empty, null);
					break;
				case InstanceVariables.InstanceDataStatusTypes.invalidModified:
					SetPanelInfo((int)PanelIndex.ChangedInDev, String.Empty, dictionary.Text("editor_sId_148"), icoInvalid);
					break;
				case InstanceVariables.InstanceDataStatusTypes.validModified:
					SetPanelInfo((int)PanelIndex.ChangedInDev, String.Empty, dictionary.Text("editor_sId_30"), icoModified);
					break;
			}
		}
		/// <summary>Set user icon.</summary>
		public void SetUserIcon(DtmContext context, TextProvider dictionary)
		{
			// Stays empty for any FdtUser value not handled below, which clears the User panel
			// text.
			String text = "";
			switch (context.FdtUser)
			{
				case FdtTypes.FdtUsers.Operator:
					text = dictionary.Text("editor_sId_6");
					break;
				case FdtTypes.FdtUsers.Maintenance:
					text = dictionary.Text("editor_sId_8");
					break;
				case FdtTypes.FdtUsers.Observer:
					text = dictionary.Text("editor_sId_7");
					break;
				case FdtTypes.FdtUsers.PlanningEngineer:
					// A planning engineer with the administrator flag gets a separate label from
					// one without it.
					if (context.FdtAdminFlag == true)
						text = dictionary.Text("editor_sId_50");
					else
						text = dictionary.Text("editor_sId_9");
					break;
			}
			// Any DtmUser other than Normal overrides the role text chosen above.
			if (context.DtmUser != DtmContext.DtmUsers.Normal)
				text = dictionary.Text("editor_sId_10");

			// Passing String.Empty rather than null gives the User panel an empty tooltip instead
			// of copying the text.
			SetPanelInfo((int)PanelIndex.User, text, String.Empty, null);
		}


		/// <summary>Set NAMUR icon</summary>
		public void SetNamurIcon(DtmMethodsBase.StatusIconId namurStatusId, TextProvider dictionary)
		{
			// Each case looks up the icon by the status id itself, so the icon slot and the
			// tooltip text both follow the id; ids not listed leave the Diagn panel unchanged.
			switch (namurStatusId)
			{
				case DtmMethodsBase.StatusIconId.SuccModDev:
					SetPanelInfo((int)PanelIndex.Diagn, String.Empty, dictionary.Text("editor_sId_25"), icoNamurStatus[(int)namurStatusId]);
					break;
				case DtmMethodsBase.StatusIconId.OutsideSpecModActiv:
					SetPanelInfo((int)PanelIndex.Diagn, String.Empty, dictionary.Text("editor_sId_24"), icoNamurStatus[(int)namurStatusId]);
					break;
				case DtmMethodsBase.StatusIconId.FuncChkModActiv:
					SetPanelInfo((int)PanelIndex.Diagn, String.Empty, dictionary.Text("editor_sId_23"), icoNamurStatus[(int)namurStatusId]);
					break;
				case DtmMethodsBase.StatusIconId.FailModActive:
					SetPanelInfo((int)PanelIndex.Diagn, String.Empty, dictionary.Text("8028"), icoNamurStatus[(int)namurStatusId]);
					break;
				case DtmMethodsBase.StatusIconId.FailModPassiv:
					SetPanelInfo((int)PanelIndex.Diagn, String.Empty, dictionary.Text("editor_sId_26"), icoNamurStatus[(int)namurStatusId]);
					break;
				case DtmMethodsBase.StatusIconId.MaintenanceModActive:
					SetPanelInfo((int)PanelIndex.Diagn, String.Empty, dictionary.Text("editor_sId_27"), icoNamurStatus[(int)namurStatusId]);
					break;
			}
		}

		/// <summary>Set connection state text and icon.</summary>
		public void SetDtmState(DtmContext context, TextProvider dictionary, FdtControlBase.ConnectionStates connectionState)
		{
			// Passing null as tooltip makes SetPanelInfo copy the status text into the tooltip.
			switch (context.DtmState)
			{
				case FdtTypes.FdtStates.going_online:
					SetPanelInfo((int)PanelIndex.Status, dictionary.Text("editor_sId_59"), null, icoConnecting);
					break;
				case FdtTypes.FdtStates.online:
					// A communication error while online shows the disturbed icon instead of the
					// connected one.
					if (connectionState == FdtControlBase.ConnectionStates.commError)
						SetPanelInfo((int)PanelIndex.Status, dictionary.Text("3504"), null, icoDiconnectedDisturbed);
					else
						SetPanelInfo((int)PanelIndex.Status, dictionary.Text("8021"), null, icoConnected);
					break;
				case FdtTypes.FdtStates.going_offline:
					SetPanelInfo((int)PanelIndex.Status, dictionary.Text("editor_sId_59"), null, icoDisconnecting);
					break;
				case FdtTypes.FdtStates.communication_set:
					// The communication_set state shows the same disturbed icon on a communication
					// error, otherwise the disconnected icon.
					if (connectionState == FdtControlBase.ConnectionStates.commError)
						SetPanelInfo((int)PanelIndex.Status, dictionary.Text("3504"), null, icoDiconnectedDisturbed);
					else
						SetPanelInfo((int)PanelIndex.Status, dictionary.Text("editor_sId_59"), null, icoDisconnected);
					break;
				default:
					// Any other FdtState, including offline, falls back to the disconnected text
					// and icon.
					SetPanelInfo((int)PanelIndex.Status, dictionary.Text("editor_sId_58"), null, icoDisconnected);
					break;
			}
		}

		/// <summary>Show data source and domination of another process</summary>
		public void SetDataSource(DtmContext context, TextProvider dictionary, DataSource source, bool fdtLocked, bool deviceLocked)
		{
			// Either lock switches the Source panel to the locked icon.
			bool locked = fdtLocked || deviceLocked;
			// Stored even for DataSource.None, which matches no case below and leaves the panels
			// untouched.
			dataSource = source;
			switch (source)
			{
				case DataSource.synchronized:
					if (locked == false)
						SetPanelInfo((int)PanelIndex.Source, dictionary.Text("editor_sId_57"), null, icoSynchronized);
					else
					{
						// With both locks set, the device lock text wins.
						if (deviceLocked)
							SetPanelInfo((int)PanelIndex.Source, dictionary.Text("editor_sId_212"), null, icoLocked);
						else
							SetPanelInfo((int)PanelIndex.Source, dictionary.Text("editor_sId_213"), null, icoLocked);
					}
					break;
				case DataSource.database:
					// Showing database values also clears the Online panel, removing any animation
					// frame left there.
					SetPanelInfo((int)PanelIndex.Online, string.Empty, null, null);
					if (locked == false)
						SetPanelInfo((int)PanelIndex.Source, dictionary.Text("editor_sId_65"), null, icoValuesFromDb);
					else
						SetPanelInfo((int)PanelIndex.Source, dictionary.Text("editor_sId_213"), null, icoLocked);
					break;
				case DataSource.device:
					// In device mode any lock, from the FDT or the device, shows the device-lock
					// text.
					if (locked == false)
						SetPanelInfo((int)PanelIndex.Source, dictionary.Text("4555"), null, icoValuesFromDevice);
					else
						SetPanelInfo((int)PanelIndex.Source, dictionary.Text("editor_sId_212"), null, icoLocked);
					break;
			}
		}

		/// <summary>Changes the content of a panel.</summary>
		public void SetPanelInfo(int panel, string text, string tooltip, Icon icon)
		{
			// Tracks whether any of text, tooltip or icon actually changed, so repeated calls with
			// the same values cause no repaint.
			bool modified = false;

			// Index range test
			if (panel >= this.Panels.Count)
				return;

			// Text
			if (this.Panels[panel].Text != text)
			{
				// Only indices below Panels.Count reach here; larger indices were ignored above.
				this.Panels[panel].Text = text;
				modified = true;
			}

			// ToolTip
			if (tooltip == null)
				tooltip = text;

			// A null tooltip means "same as text", so the tooltip follows the panel text unless a
			// separate one is given.
			if (this.Panels[panel].ToolTipText != tooltip)
			{
				this.Panels[panel].ToolTipText = tooltip;
				modified = true;
			}

			// Icon
			if (this.Panels[panel].Icon != icon)
			{
				// Icons are compared by reference, so assigning the same Icon object again counts
				// as no change.
				this.Panels[panel].Icon = icon;
				modified = true;
			}

			// Redraw
			if (modified == true)
				this.Invalidate(true);
		}

		/// <summary>Set flag for displaying runningComm animation</summary>
		public void StartCommunication()
		{
			// Only sets the flag; the timer's next tick starts the animation, so the Online panel
			// updates within about 500 ms.
			runningComm = true;
		}
		/// <summary>Set flag for displaying runningComm animation</summary>
		public void StopCommunication()
		{
			// The next timer tick clears the Online panel icon.
			runningComm = false;
		}

		/// <summary>When processing a long-running task, this property is updated</summary>
		public int Progress
		{
			get
			{
				return progress;
			}
			set
			{
				// Clamped to 0..100: for example, 150 is stored as 100 and -5 as 0.
				progress = value;
				if (progress > 100) progress = 100;
				if (progress < 0) progress = 0;
			}
		}

		/// <summary>This text shows the progress fo a long-running task</summary>
		public string ProgressText
		{
			get
			{
				return progressText;
			}
			set
			{
				// An empty string hides the progress text in Draw.
				progressText = value;
			}
		}

		/// <summary>Colors of progress bar</summary>
		public Color ProgressBarColor
		{
			get
			{
				return barCol;
			}
			set
			{
				barCol = value;
			}
		}
		/// <summary>Colors of progress text</summary>
		public Color ProgressTextColor
		{
			get
			{
				return textCol;
			}
			set
			{
				textCol = value;
			}
		}


		/// <summary>Paint progress bar.</summary>
		public void Draw(StatusBarDrawItemEventArgs sbdevent)
		{
			// progress panel
			if (sbdevent.Index == (int)PanelIndex.Progress)
			{
				// Progress text is centered on one line over the whole panel.
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.FormatFlags = StringFormatFlags.NoWrap;

				System.Drawing.Brush brush = new System.Drawing.SolidBrush(SystemColors.Control);
				// The panel background is filled first so a smaller bar or shorter text leaves
				// nothing behind from the last paint.
				sbdevent.Graphics.FillRectangle(brush, sbdevent.Bounds);

				if (progress > 0)
				{
					// Bar width is proportional to progress: a 200 px panel at progress 37 gives a
					// 74 px bar, and progress 0 draws no bar at all.
					System.Drawing.Rectangle rProgress = new System.Drawing.Rectangle(
						sbdevent.Bounds.Location.X,
						sbdevent.Bounds.Location.Y,
						(int)((double)(sbdevent.Bounds.Size.Width)*(double)progress/100.0),
						sbdevent.Bounds.Size.Height
					);
					System.Drawing.Brush brush1 = new System.Drawing.SolidBrush(barCol);
					sbdevent.Graphics.FillRectangle(brush1, rProgress);
				}

				// The text is drawn after the bar so it stays readable on top of it.
				if (progressText != "")
				{
					System.Drawing.Brush brush2 = new System.Drawing.SolidBrush(textCol);
					sbdevent.Graphics.DrawString(progressText, this.Font, brush2, sbdevent.Bounds, sf);
				}
			}
			// Panel it not the progress
			else
			{
				// Draw control background.
				Brush brush = new System.Drawing.SolidBrush(SystemColors.Control);
				// Other panels get the control background, then an optional icon and then the
				// text.
				sbdevent.Graphics.FillRectangle(brush, sbdevent.Bounds);

				// Get icon
				System.Drawing.Icon icon = this.Panels[sbdevent.Index].Icon;

				// Draw optional icon.
				if (icon != null)
					// Draw a maximum sized (16x16) icon
					sbdevent.Graphics.DrawIcon(icon, sbdevent.Bounds.X + 1, sbdevent.Bounds.Y + 1);

				// Get text
				String text = this.Panels[sbdevent.Index].Text;

				// Draw will the panel text
				if (text != "")
				{
					// Text is left-aligned after an icon, otherwise centered in the panel.
					StringFormat sf = new StringFormat();
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					sf.FormatFlags = StringFormatFlags.NoWrap;

					// Calc text position
					System.Drawing.Rectangle layout = sbdevent.Bounds;

					// An 18 px shift clears the 16 px icon drawn at X + 1 plus a small gap.
					if (icon != null)
						layout.Offset(18, 0);
					else
						sf.Alignment = StringAlignment.Center;

					// Print text
					System.Drawing.Brush brushA = new System.Drawing.SolidBrush(textCol);
					sbdevent.Graphics.DrawString(text, this.Font, brushA, layout, sf);
				}
			}
		}

		#region reduce flickering

		/// <summary>
		/// Rebuilds the off-screen bitmap at the new size so the buffer always covers the whole
		/// control.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			// A zero width or height is skipped because a Bitmap cannot have a zero dimension.
			if (this.Width > 0 && this.Height > 0)
			{
				offScreenBmp = new Bitmap(this.Width, this.Height);
				offScreenDC = Graphics.FromImage(offScreenBmp);
			}
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Routes painting through the off-screen bitmap; every other message goes to the default
		/// window procedure unchanged.
		/// </summary>
		protected override void DefWndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_ERASEBKGND:
					// The erase is redirected into the off-screen context, so the default
					// background erase never reaches the screen.
					m.WParam = offScreenDC.GetHdc();
					base.DefWndProc(ref m);
					offScreenDC.ReleaseHdc(m.WParam);
					break;
				case WM_PAINT:
					Win32.RECT rect = new Win32.RECT();
					// GetUpdateRect returns 0 when there is nothing to update, and in that case no
					// painting is done at all.
					if (Win32.GetUpdateRect(m.HWnd, ref rect, false) == 0)
						return;

					Win32.PAINTSTRUCT ps = new Win32.PAINTSTRUCT();

					// BeginPaint and the matching EndPaint below bracket the screen drawing for
					// this update.
					System.IntPtr hdc = Win32.BeginPaint(m.HWnd, ref ps);
					Graphics g = Graphics.FromHdc(hdc);
					try
					{
						// The HDC is taken only for the WM_PRINTCLIENT call and released before
						// OnPaint, because a Graphics cannot be drawn on while its HDC is held.
						System.IntPtr hOffDC = offScreenDC.GetHdc();
						// WM_PRINTCLIENT asks the default status bar to render itself into the
						// off-screen context instead of the screen.
						Message msg = Message.Create( this.Handle, StatusBarDb.WM_PRINTCLIENT, hOffDC, IntPtr.Zero);
						base.DefWndProc(ref msg);
						offScreenDC.ReleaseHdc(hOffDC);

						// OnPaint then draws on the same off-screen Graphics, limited to the
						// update rectangle, before the finished bitmap is copied to the screen at
						// 0,0 in one step.
						this.OnPaint(new PaintEventArgs(offScreenDC,Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom)));
						g.DrawImage(offScreenBmp, 0, 0);
					}
					finally
					{
						if (g != null)
							g.Dispose();
					}
					Win32.EndPaint(m.HWnd, ref ps);
					break;
				default:
					base.DefWndProc(ref m);					
					break;
			}
		}

		#endregion
		#region Private

		/// <summary>
		/// Toggles between the two dynamic-value icons every 500 ms while runningComm is set, so a
		/// full cycle takes one second; the first tick after a null icon shows icoDynamicValue.
		/// </summary>
		private void runningCommTimer_Tick(object sender, EventArgs e)
		{
			if (runningComm)
			{
				if (runningCommIcon == icoDynamicValue)
					runningCommIcon = icoDynamicValue_2;
				else
					runningCommIcon = icoDynamicValue;
				// The tooltip is null, so it follows the empty text, and only the icon change
				// triggers a repaint.
				SetPanelInfo((int)PanelIndex.Online, string.Empty, null, runningCommIcon);
			}
			else
				SetPanelInfo((int)PanelIndex.Online, string.Empty, null, null);
		}
		#endregion

	}
}
