/*
 * Builds the TrendView user control, a panel that shows measurement curves over time, and declares
 * the callback types its host form supplies. The constructor runs InitializeComponent to create,
 * lay out and wire every child control. It then copies three environment strings from the static
 * EnvironmentSpecificHolder into TrendHolder, hides the progress panel and loads five toolbar
 * bitmaps. Several overlay panels sit at the same spot over the plot and start hidden, so only the
 * one made visible is seen. The host injects behaviour through delegate properties. Dispose
 * releases the child controls field by field before the base class finishes.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	#region Imports

	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing.Text;
	using CommFunctionLibraryJaldeto;
	using DeviceFunctionsJaldeto;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
	using TextStorageJaldeto;
	using EchoFileJaldeto;
	using TrendFileJaldeto;
	using DemandDataJaldeto;
	using UserContols;
	using ZalvarenToTank;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.MainForm;	
	#endregion Imports

	/// <summary>
	/// Predefined delegate to Show ContextMenu
	/// </summary>
	public delegate void DelegateShowContextMenu();
	/// <summary>
	/// Predefined delegate to Record. This function is implemented in the Form (not in this class).
	/// </summary>
	public delegate void DelegateRecord(bool bRecord);
	/// <summary>
	/// Predefined delegate to DemandLoad. This function is implemented in the Form (not in this class).
	/// </summary>
	public delegate void DelegateDemandLoad(int iCurveIndex, DateTime dtStart, DateTime dtEnd, bool bShowProgress);
	/// <summary>
	/// Predefined delegate to LoadTrend. This function is implemented in the Form (not in this class).
	/// </summary>
	public delegate void DelegateLoadTrend();
	/// <summary>
	/// Predefined delegate to SaveTrend. This function is implemented in the Form (not in this class).
	/// </summary>
	public delegate void DelegateSaveTrend();
	/// <summary>
	/// Predefined delegate to Print Trend & Echo
	/// </summary>
    public delegate void DelegatePrint(TrendFile localTrendFile);
	/// <summary>
	/// Predefined delegate to Ok-Button in LoadFromDevice. This function is implemented in the Form (not in this class).
	/// </summary>
	public delegate void DelegateLoadFromDevice();
	/// <summary>
	/// Predefined delegate to Info-Button in LoadFromDevice. This function is implemented in the Form (not in this class).
	/// </summary>
	public delegate void DelegateInfoLoadFromDevice();

	/// <summary>
	/// Predefined delegate to Show Devices in Form
	/// </summary>
	public delegate void DelegateShowDevice();

	/// <summary>
	/// Extends the <see cref="UserControl"/> class to create a box to show
	/// the trend of sensor measurement values in a bitmap.
	/// </summary>
	public partial class TrendView : UserControl
	{
		#region Variables
		/// <summary>
		/// Container handed to the four Timer constructors in InitializeComponent, so the timers
		/// are registered with it rather than only referenced by their fields.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Starts false; records whether the pointer is over the control, as set by the mouse-enter
		/// handler wired in InitializeComponent.
		/// </summary>
		private bool bMouseEntered = false;
		/// <summary>
		/// HelpProvider created in InitializeComponent; no control is bound to it there.
		/// </summary>
		private System.Windows.Forms.HelpProvider hp;

		#region ScrollBars
		/// <summary>
		/// Time-axis scroll bar, anchored to the bottom edge. Its range is 1 to 50 with a start
		/// Value of 41. A SmallChange of 0 means the arrow buttons do not move Value, so scrolling
		/// comes from dragging or paging. Key events go to the same
		/// controlsPanelBitmap_KeyDown/KeyUp handlers as the plot.
		/// </summary>
		private HScrollBar hScrollBar1;
		/// <summary>
		/// Left vertical scroll bar, beside the left axis panel; it keeps the default range and
		/// reports through vScrollBar1_Scroll.
		/// </summary>
		private VScrollBar vScrollBar1;
		/// <summary>
		/// Right vertical scroll bar, anchored right next to panelY2; it reports through
		/// vScrollBar2_Scroll and shares the key and mouse enter/leave handlers with the other two
		/// bars.
		/// </summary>
		private VScrollBar vScrollBar2;
		#endregion ScrollBars

		#region Labels
		/// <summary>
		/// Right-hand axis caption, anchored top-right, text "dB" until set. A mouse-down on it
		/// goes to panels_MouseDown, like most of the passive labels.
		/// </summary>
		private System.Windows.Forms.Label labelY2;
		/// <summary>
		/// Left-hand axis caption, text "dB" until set, aligned left to mirror labelY2.
		/// </summary>
		private System.Windows.Forms.Label labelY;
		/// <summary>
		/// White label in the top-left corner holding placeholder text until filled.
		/// </summary>
		private System.Windows.Forms.Label lblDatum;
		/// <summary>
		/// Full-width label anchored to the bottom edge, so it stretches with the control; it
		/// starts with placeholder text.
		/// </summary>
		private System.Windows.Forms.Label lblFile;
		/// <summary>
		/// Upper-left of a 2x2 block of read-out labels (date, time, curve 1, curve 2) above the
		/// plot, at x 220 and 315, y 35 and 50.
		/// </summary>
		private System.Windows.Forms.Label lblSelDate;
		/// <summary>
		/// Read-out for the first curve, placed right of the date/time column; starts as "Wert
		/// Kurve 1".
		/// </summary>
		private System.Windows.Forms.Label lblSelYVal;
		/// <summary>
		/// Read-out for the second curve, one row below lblSelYVal; starts as "Wert Kurve 2".
		/// </summary>
		private System.Windows.Forms.Label lblSelY2Val;
		private System.Windows.Forms.Label lblSelTime;
		/// <summary>
		/// Left label one row above labelY at y 35, left aligned; starts empty.
		/// </summary>
		private System.Windows.Forms.Label labelYMst;
		/// <summary>
		/// Right-hand counterpart of labelYMst, anchored top-right and right aligned; starts empty.
		/// </summary>
		private System.Windows.Forms.Label labelY2Mst;
		/// <summary>
		/// Hand-drawn tooltip: an AutoSize, bordered label that starts hidden near the top-right
		/// corner and is driven by timerToolTip and the bt_Mouse* handlers.
		/// </summary>
		private Label lblToolTip;
		/// <summary>
		/// Hidden status label at (181, 40), placed right of the 16x16 pictureNamurStatus icon;
		/// holds placeholder text until shown.
		/// </summary>
		private System.Windows.Forms.Label lblNamurStatus;
		/// <summary>
		/// Transparent label anchored top-right at x 695, 40x30, starting empty.
		/// </summary>
		private System.Windows.Forms.Label labelHideCurveVal;
		#endregion Labels

		#region Panels, PictureBox
		/// <summary>
		/// Main plot surface (a PanelDb). It carries the click, double-click, mouse down/move/up,
		/// paint and resize handlers, and is anchored on all four sides so it grows with the
		/// control.
		/// </summary>
		private FdtControls.PanelDb panelBitmap;
		/// <summary>
		/// Time-axis strip under the plot, anchored bottom/left/right, with its own paint and
		/// resize handlers.
		/// </summary>
		private PanelDb panelX;
        /// <summary>
        /// Toolbar strip at (104, 10) holding five 18-pixel icon buttons 20 pixels apart: zoom in,
        /// zoom out, 100 percent, zoom mode and shift mode.
        /// </summary>
        private Panel panelStd;
        /// <summary>
        /// Holds the record and stop buttons at (224, 10). panelBtLoad sits at the same location
        /// and size height and starts hidden, so the two occupy one slot.
        /// </summary>
        private Panel panelRecordStop;
        /// <summary>
        /// Right value axis, 50 pixels wide, anchored top/bottom/right so it follows the right
        /// edge.
        /// </summary>
        private PanelDb panelY2;
        /// <summary>
        /// Left value axis, 50 pixels wide, anchored top/bottom/left.
        /// </summary>
        private PanelDb panelY;
        private FdtControls.PanelDb panelRecorded;
		/// <summary>
		/// Progress strip at (264, 10) with its own paint handler. InitializeComponent leaves it
		/// visible; the constructor hides it straight away.
		/// </summary>
		private System.Windows.Forms.Panel panelProgress;
        /// <summary>
        /// Info overlay at (70, 65) over the plot, 385x312, starting hidden. It holds the device
        /// rows, the record begin/end rows, ten name/value rows and an OK button.
        /// </summary>
        private Panel panelNote;
        /// <summary>
        /// Load-from-device overlay at (70, 65), the same origin as panelNote and
        /// panelZoomsettings. It holds the curve choice, the start/end range pickers, the available
        /// range and OK/Cancel.
        /// </summary>
        private Panel panelLoadFromDevice;
        /// <summary>
        /// Smaller 440x72 variant of the load overlay at the same origin, holding a message, OK and
        /// Cancel; starts hidden.
        /// </summary>
        private Panel panelLoadFromDeviceNoData;
        /// <summary>
        /// 16x16 status icon at (165, 40), hidden until used.
        /// </summary>
        private PictureBox pictureNamurStatus;
        /// <summary>
        /// Single-button holder at (224, 10), the same slot as panelRecordStop; starts hidden.
        /// </summary>
        private Panel panelBtLoad;
        /// <summary>
        /// Zoom settings overlay at (70, 65), 300x230. It holds the date/time range pickers and the
        /// from/to text boxes for both curves; starts hidden.
        /// </summary>
        private Panel panelZoomsettings;
        /// <summary>
        /// Small bordered panel anchored top-right at (490, 35), starting hidden and empty in
        /// InitializeComponent.
        /// </summary>
        private Panel panelCurve1Select;
        /// <summary>
        /// Bordered panel anchored top-right at (520, 35), starting hidden; rb2HideCurve is its
        /// only child from InitializeComponent.
        /// </summary>
        private Panel panelCurve2Select;
        /// <summary>
        /// Single-button holder at (104, 10), the same origin as panelStd; it holds bt100Percent2
        /// and starts hidden.
        /// </summary>
        private Panel panelUnZoom;
        /// <summary>
        /// Two-button holder at (144, 10), inside the area panelStd covers; it holds the two centre
        /// buttons and starts hidden.
        /// </summary>
        private Panel panelCenterCurves;
		#endregion Panels, PictureBox

		#region Timer
		/// <summary>
		/// Interval 250, ticking into timerShowContextMenu_Tick; it is not started in
		/// InitializeComponent.
		/// </summary>
		private System.Windows.Forms.Timer timerShowContextMenu;
		/// <summary>
		/// Interval 250, ticking into timerNoDblClick_Tick; its name and interval match a wait that
		/// separates single from double clicks on the plot.
		/// </summary>
		private System.Windows.Forms.Timer timerNoDblClick;
		/// <summary>
		/// Interval 5000, the longest of the four timers, ticking into timerScrollWoData_Tick.
		/// </summary>
		private System.Windows.Forms.Timer timerScrollWoData;
		/// <summary>
		/// No Interval is set, so it keeps the Windows Forms default; each tick goes to
		/// timerToolTip_Tick.
		/// </summary>
		private System.Windows.Forms.Timer timerToolTip;
		#endregion Timer

		#region Context Menu
		/// <summary>
		/// Holds 16 entries with Index 0 to 15, in this order: zoom settings, zoom in, zoom out,
		/// unzoom, separator, file submenu, load from device, separator, curve 1, curve 2,
		/// separator, centre 1, centre 2, separator, print and info.
		/// </summary>
		private System.Windows.Forms.ContextMenu contextMenu1;
		/// <summary>
		/// Submenu with six modes (menuItem14 to 18 and menuItem1); menuItem14 starts checked. None
		/// of the six has its own Click handler; the parent's miCurve1_Click is wired instead.
		/// </summary>
		private System.Windows.Forms.MenuItem miCurve1;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem18;
		/// <summary>
		/// Same six-mode submenu for the second curve, starting hidden, with menuItem10 rather than
		/// the first entry checked.
		/// </summary>
		private System.Windows.Forms.MenuItem miCurve2;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem miSeparatorCurve;
		/// <summary>
		/// Shares btZoomIn_Click with the toolbar button, so menu and button run identical code.
		/// </summary>
		private System.Windows.Forms.MenuItem miZoomIn;
		/// <summary>
		/// Shares btZoomOut_Click with btZoomOut.
		/// </summary>
		private System.Windows.Forms.MenuItem miZoomOut;
		/// <summary>
		/// Shares bt100Percent_Click with both bt100Percent and bt100Percent2.
		/// </summary>
		private System.Windows.Forms.MenuItem miUnzoom;
		private System.Windows.Forms.MenuItem miSeparatorZoom;
		private System.Windows.Forms.MenuItem miPrint;
		private System.Windows.Forms.MenuItem miInfo;
		/// <summary>
		/// Shares miCenterCurve1_Click with buttonCenterCurve1.
		/// </summary>
		private System.Windows.Forms.MenuItem miCenterCurve1;
		/// <summary>
		/// Starts hidden, like miCurve2; shares miCenterCurve2_Click with buttonCenterCurve2.
		/// </summary>
		private System.Windows.Forms.MenuItem miCenterCurve2;
		private System.Windows.Forms.MenuItem miSeparatorCenter;
		/// <summary>
		/// Parent of New, Load and Save-as, each with its own Click handler.
		/// </summary>
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miFileSave;
		private System.Windows.Forms.MenuItem miSeparatorFile;
		private System.Windows.Forms.MenuItem miFileNew;
		private System.Windows.Forms.MenuItem miFileLoad;
		/// <summary>
		/// Starts disabled. Its handler is also wired to btLoadFromDevice, so the button and the
		/// menu entry open the same path.
		/// </summary>
		private MenuItem miLoadFromDevice;
		/// <summary>
		/// First entry (Index 0) of the context menu, handled by miZoomSettings_Click.
		/// </summary>
		private MenuItem miZoomSettings;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		#endregion Context Menu

		#region Records, States
		/// <summary>
		/// Tracks whether Ctrl is held; ptCtrlKey goes with it.
		/// </summary>
		private bool bCtrlKeyPressed = false;
		/// <summary>
		/// Press-state flags for the right and left mouse buttons, updated by the mouse handlers.
		/// </summary>
		private bool bRButtonPressed = false;
        private bool bLButtonPressed = false;
        /// <summary>
        /// Starts false; set once a counted left-button hold has begun.
        /// </summary>
        private bool bLButtonDownCountStarted = false;
        /// <summary>
        /// Declared as double although its name marks it as a counter.
        /// </summary>
        private double iContextMenuCounter;
		/// <summary>
		/// Visibility flags for the load-from-device and info overlays, both starting false to
		/// match the panels hidden in InitializeComponent.
		/// </summary>
		private bool bLoadFromDeviceVisible = false;
        private bool bNoteVisible = false;
        /// <summary>
        /// Starts at the origin (0, 0).
        /// </summary>
        private Point ptCtrlKey = new Point(0, 0);
        /// <summary>
        /// One PaintOrder instance per control, created with the field.
        /// </summary>
        private PaintOrder paintOrderEvent = new PaintOrder();
        #endregion

        #region Buttons
        /// <summary>
        /// Record button in panelRecordStop. Like every 18-pixel icon button, it shares
        /// bt_MouseHover, bt_MouseMove and bt_MouseLeave, which drive the hand-drawn tooltip.
        /// </summary>
        private System.Windows.Forms.Button btRecord;
        private System.Windows.Forms.Button btZoomOut;
        private System.Windows.Forms.Button btZoomIn;
        /// <summary>
        /// Stop button at x 21 beside btRecord, handled by btStop_Click.
        /// </summary>
        private System.Windows.Forms.Button btStop;
        /// <summary>
        /// 100 percent button in panelStd; bt100Percent2 in panelUnZoom runs the same
        /// bt100Percent_Click.
        /// </summary>
        private System.Windows.Forms.Button bt100Percent;
        private System.Windows.Forms.Button bt100Percent2;
        /// <summary>
        /// Mode toggles at x 61 and 81 in panelStd, handled by btZoomModus_Click and
        /// btShiftModus_Click.
        /// </summary>
        private System.Windows.Forms.Button btZoomModus;
        private Button btShiftModus;
        private Button btInfoOK;
        private Button btLoadOK;
        /// <summary>
        /// Only child of panelBtLoad; its Click goes to miLoadFromDevice_Click.
        /// </summary>
        private Button btLoadFromDevice;
        private Button btLoadOKNoData;
        private Button btLoadCancelNoData;
        private Button btLoadCancel;
        private Button btZoomsettingsOK;
        private Button btZoomsettingsCancel;
        /// <summary>
        /// 35x10 highlighted button placed over the plot at (75, 75). Its KeyDown/KeyUp go to the
        /// same controlsPanelBitmap handlers as the scroll bars.
        /// </summary>
        private Button buttonKeyControls;
        private Button buttonCenterCurve1;
        private Button buttonCenterCurve2;
		#endregion Buttons

		#region Zoom
		/// <summary>
		/// Start and end of a zoomed time range; both start as DateTime default values until
		/// assigned.
		/// </summary>
		private DateTime dtZoomFrom;
		private DateTime dtZoomTo;
		#endregion

		#region CheckBoxes
		private System.Windows.Forms.CheckBox cBoxCurve1;
		private System.Windows.Forms.CheckBox cBoxCurve2;
		#endregion CheckBoxes

		#region Labels, TextBoxes
		/// <summary>
		/// The ten lblInfoName/lblInfoValue pairs form rows in panelNote. Names sit at x 8 (184
		/// wide) and values at x 192 (192 wide). Row n sits at y = 120 + 16 × (n − 1), so row 1 is
		/// at 120 and row 10 at 264.
		/// </summary>
		private System.Windows.Forms.Label lblInfoValue5;
		private System.Windows.Forms.Label lblInfoName5;
		private System.Windows.Forms.Label lblInfoValue4;
		private System.Windows.Forms.Label lblInfoValue3;
		private System.Windows.Forms.Label lblInfoName3;
		private System.Windows.Forms.Label lblInfoName4;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.Label lblInfoValue9;
		private System.Windows.Forms.Label lblInfoValue1;
		private System.Windows.Forms.Label lblInfoValue8;
		private System.Windows.Forms.Label lblInfoName8;
		private System.Windows.Forms.Label lblInfoName9;
		private System.Windows.Forms.Label lblInfoValue10;
		private System.Windows.Forms.Label lblInfoName10;
		private System.Windows.Forms.Label lblInfoValue2;
		private System.Windows.Forms.Label lblInfoName1;
		private System.Windows.Forms.Label lblInfoName2;
		private System.Windows.Forms.Label lblInfoName6;
		private System.Windows.Forms.Label lblInfoValue6;
		private System.Windows.Forms.Label lblInfoName7;
		private System.Windows.Forms.Label lblInfoValue7;
		/// <summary>
		/// Device rows above the numbered ones: serial at y 24, name at y 40 and tag at y 56, each
		/// a name label at x 8 with a value label at x 192.
		/// </summary>
		private Label lblInfoDevTag;
		private Label lblInfoDevTagVal;
		private Label lblInfoDevName;
		private Label lblInfoDevNameVal;
		private Label lblInfoDevSnVal;
		private Label lblInfoDevSn;
		/// <summary>
		/// Four curve range boxes, two per curve group. All four share
		/// tbZoomsettingsCurveLength_KeyPress, each has its own TextChanged handler, and they start
		/// with the literal texts "From" and "To".
		/// </summary>
		private TextBox tbZoomsettingsCurve2To;
		private TextBox tbZoomsettingsCurve2From;
		private TextBox tbZoomsettingsCurve1To;
		private TextBox tbZoomsettingsCurve1From;
		/// <summary>
		/// "No data" message placed right of the curve combo in panelLoadFromDevice; starts hidden.
		/// </summary>
		private Label lblLoadNoData;
		/// <summary>
		/// Second "no data" message at the top of gbLoadBereich; also starts hidden.
		/// </summary>
		private Label lblLoadNoData2;

		private Label lblLoadStart1;
		private Label lblLoadEnd1;
		/// <summary>
		/// Caption bar docked to the top of panelLoadFromDevice; lblLoadHeadlineNoData does the
		/// same in the smaller panel.
		/// </summary>
		private Label lblLoadHeadline;
		private Label lblLoadHeadlineNoData;
		private Label lblLoadNoDataNoData;

		private Label lblLoadVerfBereich;
		private TabControl tabControlDemandData;
		private Label lblLoadTime1;

		private Label lblLoadDatum1;
		private Label lblLoadTime2;
		private Label lblLoadDatum2;
		/// <summary>
		/// Read-only range display in gbLoadBereich. The start date and time sit at y 64 and the
		/// end date and time at y 88, right of the editable pickers, and start with sample texts
		/// until filled.
		/// </summary>
		private Label lblLoadTimeStart;
		private Label lblLoadDateStart;
		private Label lblLoadDateEnd;
		private Label lblLoadTimeEnd;

		private Label lblLoadCurveSelect;
		private Label lblZoomsettingsAmplitudeFrom;
		private Label lblZoomsettingsAmplitudeTo;
		private Label lblZoomsettingsAmplitudeFrom2;
		private Label lblZoomsettingsAmplitudeTo2;
		private Label lblZoomsettings;
		private Label lblZoomsettingsDate;
		private Label lblZoomsettingsTime;
		private Label lblZoomsettingsCurve1FromUnit;
		private Label lblZoomsettingsCurve1ToUnit;
		private Label lblZoomsettingsCurve2FromUnit;
		private Label lblZoomsettingsCurve2ToUnit;
		private Label lblRecordEnd;
		private Label lblRecordEndVal;
		private Label lblRecordBegin;
		private Label lblRecordBeginVal;
		/// <summary>
		/// Multi-line alternative to the row labels. Each is 184 pixels high from y 24, so it
		/// covers the device, record and first numbered rows; it starts hidden.
		/// </summary>
		private Label lblInfoValueAll;
		private Label lblInfoNameAll;
		#endregion

		#region GroupBoxes
		/// <summary>
		/// Range group inside panelLoadFromDevice holding the four load pickers, their captions and
		/// the available-range read-out.
		/// </summary>
		private GroupBox gbLoadBereich;
		private GroupBox gbZoomsettingsCurve1;
		private GroupBox gbZoomsettingsCurve2;
		private GroupBox gbZoomsettingsTime;
		#endregion GroupBoxes

		#region ComboBoxes
		/// <summary>
		/// Curve choice for device loading, starting with text "Kurve 1"; changes go to
		/// cbLoadCurveSelect_SelectedIndexChanged.
		/// </summary>
		private ComboBox cbLoadCurveSelect;
		#endregion ComboBoxes

		#region DateTimePickers
		/// <summary>
		/// Date and time are split across two pickers per bound: Short format for the date and Time
		/// format with up/down buttons for the time. The four load pickers have no ValueChanged
		/// handlers, so their values are only read when needed.
		/// </summary>
		private DateTimePicker dtpLoadDateStart;
		private DateTimePicker dtpLoadTimeStart;
		private DateTimePicker dtpLoadDateEnd;
		private DateTimePicker dtpLoadTimeEnd;
		/// <summary>
		/// Zoom settings pickers use the same date/time split as the load pickers, but each raises
		/// its own ValueChanged handler.
		/// </summary>
		private DateTimePicker dtpZoomsettingsDateFrom;
		private DateTimePicker dtpZoomsettingsTimeFrom;
		private DateTimePicker dtpZoomsettingsDateTo;
		private DateTimePicker dtpZoomsettingsTimeTo;
		#endregion

		#region Mouse
		/// <summary>
		/// Whether a cursor is currently selected; bSelectCursor1 starts true, so the first cursor
		/// is the default target.
		/// </summary>
		private bool bCursorSelected = false;
		private bool bSelectCursor1 = true;
		/// <summary>
		/// Scroll positions for the time axis and both value axes, all starting at 0.
		/// iOldScrollXIndex keeps the previous time position for comparison.
		/// </summary>
		private int iScrollXIndex = 0;
		private int iOldScrollXIndex = 0;
		private int iScrollYIndex = 0;
		private int iScrollY2Index = 0;
		/// <summary>
		/// Bounds in pixels, left at 0 until assigned.
		/// </summary>
		private int minX;
		private int minY;
		private int maxX;
		private int maxY;
		/// <summary>
		/// Position and time of the last click on the plot.
		/// </summary>
		private int clickX;
		private int clickY;
		private DateTime clickTime;
		/// <summary>
		/// Start point of a mouse-down drag, both starting at 0.
		/// </summary>
		private int MouseDownRectX = 0;
		private int MouseDownRectY = 0;
        /// <summary>
        /// Previous pointer position, starting at -1 rather than 0 so it differs from a real first
        /// position at the top-left corner.
        /// </summary>
        private int oldMouseXPosition = -1;
        private int oldMouseYPosition = -1;
        private int mouseCounter = 0;
        /// <summary>
        /// Wheel detents and mouseCounter both start at 0.
        /// </summary>
        private int mouseWheelDetents = 0;
        #endregion Mouse

        #region Shortkeys
        /// <summary>
        /// Shortcut state: whether a key is down, when it was pressed, which key was seen last
        /// (Keys.None at start) and whether the press has already been acted on.
        /// </summary>
        private bool bKeyPressed = false;
        private DateTime _dtKeyPressed;
        private Keys _oldKey = Keys.None;
        private bool bKeyUsed = false;
        #endregion Shortkeys

        #region Toolbar (ToolTip)
        /// <summary>
        /// Timing value of 6000 for the tooltip shown for temporarily stored data.
        /// </summary>
        private const int TEMPORARYSTOREDATATOOLTIPDISPLAYTIME = 6000;
        /// <summary>
        /// Timing value of 2000 for ordinary toolbar tooltips.
        /// </summary>
        private const int TOOLTIP_DISPLAYTIME = 2000;
        /// <summary>
        /// Five toolbar images, null until the constructor creates them from UserContolsResources.
        /// </summary>
        private Bitmap bmpNoTrendNoEcho = null;
        private Bitmap bmpNew = null;
        private Bitmap bmpTrend = null;
        private Bitmap bmpEcho = null;
        private Bitmap bmpTrendEcho = null;
        /// <summary>
        /// Starts at -1 while _iCurrentToolTipCounter starts at 0, so the two differ before the
        /// first tick.
        /// </summary>
        private int _iOldCurrentCounter = -1;
        private int _iCurrentToolTipCounter = 0;
        /// <summary>
        /// Tooltip anchor point, starting at the origin.
        /// </summary>
        private Point _ptToolTip = new Point(0, 0);
        #endregion Toolbar (ToolTip)

        #region DockingDialog
        /// <summary>
        /// Hidden 20x150 anchors on the right edge at x 705, one at y 65 and one at y 225. Click
        /// and MouseHover on each are wired to the same MouseHover handler, so a click acts like a
        /// hover.
        /// </summary>
        private DockedDialog dockedDialogCurve1SelectAnchor;
        private DockedDialog dockedDialogCurve2SelectAnchor;
        #endregion DockingDialog

        #region RadioButtons
        private RadioButton cbCurve1Sens;
        private RadioButton cbCurve1Percent;
        private RadioButton cbCurve1LinPercent;
        private RadioButton cbCurve1Scaled;
        private RadioButton cbCurve1Current;
        private RadioButton cbCurve1Relais;
        /// <summary>
        /// Only radio button created in InitializeComponent; it sits inside panelCurve2Select and
        /// reports through rb2HideCurve_CheckedChanged.
        /// </summary>
        private RadioButton rb2HideCurve;
        private RadioButton cbCurve2Sens;
        private RadioButton cbCurve2Percent;
        private RadioButton cbCurve2LinPercent;
        private RadioButton cbCurve2Scaled;
        private RadioButton cbCurve2Current;
        private RadioButton cbCurve2Relais;
        #endregion RadioButtons

        #region DynValues (Rem: Faster implementation with DynValue instead of defining controls) 
        /// <summary>
        /// Slot numbers for dynamic value labels. VAL_1 to VAL_9 take 0 to 8 by auto-increment. The
        /// named extras jump to 90, 99 and 100 to 104, so adding an entry after VAL_9 takes 9
        /// without touching the fixed ones.
        /// </summary>
        public enum DYNVALUES
        {
            VAL_1 = 0,
            VAL_2,
            VAL_3,
            VAL_4,
            VAL_5,
            VAL_6,
            VAL_7,
            VAL_8,
            VAL_9,
            VAL_ALL = 90,
            VAL_NAME_ALL = 99,
            VAL_REC_BEGIN = 100,
            VAL_REC_END = 101,
            VAL_DEV_TAG = 102,
            VAL_DEV_NAME = 103,
            VAL_DEV_SN = 104,
        }
        /// <summary>
        /// Both arrays hold slots 0 to 99 and start with every element null. Of the DYNVALUES
        /// members, VAL_1 to VAL_9, VAL_ALL (90) and VAL_NAME_ALL (99) fall inside that range;
        /// VAL_REC_BEGIN and above do not.
        /// </summary>
        private Label[] lblInfoName = new Label[100];
        private Label[] lblInfoVal = new Label[100];
        /// <summary>
        /// Status strip anchored along the bottom at y 507; its ManualActualize event goes to
        /// dynValuesStatusInfo1_ManualActualize.
        /// </summary>
        private UserContols.DynValuesStatusInfo dynValuesStatusInfo1;
        #endregion DynValues
        #endregion Variables

        /// <summary>
        /// Initializes a new instance of the <see cref="TrendView"/> class.
        /// </summary>
        public TrendView() : base()
        {
            // Every construction step runs inside one try. An exception is caught and dropped, so
            // the constructor never throws, and any steps after the failing one are skipped.
            try
            {
                // Must come first: every later line uses controls that only exist once this has
                // run.
                InitializeComponent();

                // These three read through this control's own properties, which return the static
                // EnvironmentSpecificHolder values. TrendHolder therefore gets whatever the holder
                // held at construction time, and later property sets do not reach it from here.
                TrendHolder.MainAssemblyPath = MainAssemblyPath;
                TrendHolder.MainAssemblyPathReadOnly = MainAssemblyPathReadOnly;
                TrendHolder.ApplicationTitle = MainApplicationTypeName;

                // InitializeComponent leaves panelProgress visible, so it is hidden here before
                // the first paint.
                panelProgress.Hide();

                #region ToolTip
                // Each Bitmap is built as a new image from the resource, so the control owns five
                // images of its own.
                bmpNoTrendNoEcho = new Bitmap(UserContolsResources.TrendNoTrendNoEcho);
                bmpNew = new Bitmap(UserContolsResources.TrendNew);
                bmpTrend = new Bitmap(UserContolsResources.TrendTrend);
                bmpEcho = new Bitmap(UserContolsResources.TrendEcho);
                bmpTrendEcho = new Bitmap(UserContolsResources.TrendTrendEcho);
                #endregion ToolTip
            }
            catch (Exception)
            { }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // The try only guards the release list. If one Dispose throws, the remaining fields
            // are skipped, but finally still calls base.Dispose.
            try
            {
                // Managed children are only touched when disposing is true. With false, only the
                // base call in finally runs.
                if (disposing)
                {
                    #region ScrollBars
                    // Each field follows the same pattern: dispose it if set, then null it. A
                    // second Dispose call skips fields already released, and later code that tests
                    // the field for null sees it gone.
                    if (hScrollBar1 != null)
                    {
                        hScrollBar1.Dispose();
                        hScrollBar1 = null;
                    }
                    if (vScrollBar1 != null)
                    {
                        vScrollBar1.Dispose();
                        vScrollBar1 = null;
                    }
                    if (vScrollBar2 != null)
                    {
                        vScrollBar2.Dispose();
                        vScrollBar2 = null;
                    }
                    #endregion ScrollBars

                    #region Labels
                    // Labels are released one by one, including those that live inside overlay
                    // panels rather than directly on this control.
                    if (labelY2 != null)
                    {
                        labelY2.Dispose();
                        labelY2 = null;
                    }
                    if (labelY != null)
                    {
                        labelY.Dispose();
                        labelY = null;
                    }
                    if (lblDatum != null)
                    {
                        lblDatum.Dispose();
                        lblDatum = null;
                    }
                    if (lblFile != null)
                    {
                        lblFile.Dispose();
                        lblFile = null;
                    }
                    if (lblSelDate != null)
                    {
                        lblSelDate.Dispose();
                        lblSelDate = null;
                    }
                    if (lblSelYVal != null)
                    {
                        lblSelYVal.Dispose();
                        lblSelYVal = null;
                    }
                    if (lblSelY2Val != null)
                    {
                        lblSelY2Val.Dispose();
                        lblSelY2Val = null;
                    }
                    if (lblSelTime != null)
                    {
                        lblSelTime.Dispose();
                        lblSelTime = null;
                    }
                    if (labelYMst != null)
                    {
                        labelYMst.Dispose();
                        labelYMst = null;
                    }
                    if (labelY2Mst != null)
                    {
                        labelY2Mst.Dispose();
                        labelY2Mst = null;
                    }
                    if (lblToolTip != null)
                    {
                        lblToolTip.Dispose();
                        lblToolTip = null;
                    }
                    if (lblNamurStatus != null)
                    {
                        lblNamurStatus.Dispose();
                        lblNamurStatus = null;
                    }
                    if (labelHideCurveVal != null)
                    {
                        labelHideCurveVal.Dispose();
                        labelHideCurveVal = null;
                    }
                    #endregion Labels

                    #region Panels, PictureBox
                    // The plot, axis panels, toolbar holders and all overlay panels are released
                    // here, before their child buttons and labels further down; the null checks
                    // keep the later calls harmless.
                    if (panelBitmap != null)
                    {
                        panelBitmap.Dispose();
                        panelBitmap = null;
                    }
                    if (panelX != null)
                    {
                        panelX.Dispose();
                        panelX = null;
                    }
                    if (panelStd != null)
                    {
                        panelStd.Dispose();
                        panelStd = null;
                    }
                    if (panelRecordStop != null)
                    {
                        panelRecordStop.Dispose();
                        panelRecordStop = null;
                    }
                    if (panelY2 != null)
                    {
                        panelY2.Dispose();
                        panelY2 = null;
                    }
                    if (panelY != null)
                    {
                        panelY.Dispose();
                        panelY = null;
                    }
                    if (panelRecorded != null)
                    {
                        panelRecorded.Dispose();
                        panelRecorded = null;
                    }
                    if (panelProgress != null)
                    {
                        panelProgress.Dispose();
                        panelProgress = null;
                    }
                    if (panelNote != null)
                    {
                        panelNote.Dispose();
                        panelNote = null;
                    }
                    if (panelLoadFromDevice != null)
                    {
                        panelLoadFromDevice.Dispose();
                        panelLoadFromDevice = null;
                    }
                    if (panelLoadFromDeviceNoData != null)
                    {
                        panelLoadFromDeviceNoData.Dispose();
                        panelLoadFromDeviceNoData = null;
                    }
                    if (pictureNamurStatus != null)
                    {
                        pictureNamurStatus.Dispose();
                        pictureNamurStatus = null;
                    }
                    if (panelBtLoad != null)
                    {
                        panelBtLoad.Dispose();
                        panelBtLoad = null;
                    }
                    if (panelZoomsettings != null)
                    {
                        panelZoomsettings.Dispose();
                        panelZoomsettings = null;
                    }
                    if (panelCurve1Select != null)
                    {
                        panelCurve1Select.Dispose();
                        panelCurve1Select = null;
                    }
                    if (panelCurve2Select != null)
                    {
                        panelCurve2Select.Dispose();
                        panelCurve2Select = null;
                    }
                    if (panelUnZoom != null)
                    {
                        panelUnZoom.Dispose();
                        panelUnZoom = null;
                    }
                    if (panelCenterCurves != null)
                    {
                        panelCenterCurves.Dispose();
                        panelCenterCurves = null;
                    }
                    #endregion Panels, PictureBox

                    #region Timer
                    // Timers go before the menus and buttons. Disposing a Windows Forms timer
                    // stops it, so no Tick handler runs after this point.
                    if (timerShowContextMenu != null)
                    {
                        timerShowContextMenu.Dispose();
                        timerShowContextMenu = null;
                    }
                    if (timerNoDblClick != null)
                    {
                        timerNoDblClick.Dispose();
                        timerNoDblClick = null;
                    }
                    if (timerScrollWoData != null)
                    {
                        timerScrollWoData.Dispose();
                        timerScrollWoData = null;
                    }
                    if (timerToolTip != null)
                    {
                        timerToolTip.Dispose();
                        timerToolTip = null;
                    }
                    #endregion Timer

                    #region Context Menu
                    // The context menu is disposed before its items, then each item, including
                    // submenu entries, is released through its own field.
                    if (contextMenu1 != null)
                    {
                        contextMenu1.Dispose();
                        contextMenu1 = null;
                    }
                    if (miCurve1 != null)
                    {
                        miCurve1.Dispose();
                        miCurve1 = null;
                    }
                    if (menuItem14 != null)
                    {
                        menuItem14.Dispose();
                        menuItem14 = null;
                    }
                    if (menuItem15 != null)
                    {
                        menuItem15.Dispose();
                        menuItem15 = null;
                    }
                    if (menuItem16 != null)
                    {
                        menuItem16.Dispose();
                        menuItem16 = null;
                    }
                    if (menuItem17 != null)
                    {
                        menuItem17.Dispose();
                        menuItem17 = null;
                    }
                    if (menuItem18 != null)
                    {
                        menuItem18.Dispose();
                        menuItem18 = null;
                    }
                    if (miCurve2 != null)
                    {
                        miCurve2.Dispose();
                        miCurve2 = null;
                    }
                    if (menuItem9 != null)
                    {
                        menuItem9.Dispose();
                        menuItem9 = null;
                    }
                    if (menuItem10 != null)
                    {
                        menuItem10.Dispose();
                        menuItem10 = null;
                    }
                    if (menuItem11 != null)
                    {
                        menuItem11.Dispose();
                        menuItem11 = null;
                    }
                    if (menuItem12 != null)
                    {
                        menuItem12.Dispose();
                        menuItem12 = null;
                    }
                    if (menuItem13 != null)
                    {
                        menuItem13.Dispose();
                        menuItem13 = null;
                    }
                    if (miSeparatorCurve != null)
                    {
                        miSeparatorCurve.Dispose();
                        miSeparatorCurve = null;
                    }
                    if (miZoomIn != null)
                    {
                        miZoomIn.Dispose();
                        miZoomIn = null;
                    }
                    if (miZoomOut != null)
                    {
                        miZoomOut.Dispose();
                        miZoomOut = null;
                    }
                    if (miUnzoom != null)
                    {
                        miUnzoom.Dispose();
                        miUnzoom = null;
                    }
                    if (miSeparatorZoom != null)
                    {
                        miSeparatorZoom.Dispose();
                        miSeparatorZoom = null;
                    }
                    if (miPrint != null)
                    {
                        miPrint.Dispose();
                        miPrint = null;
                    }
                    if (miInfo != null)
                    {
                        miInfo.Dispose();
                        miInfo = null;
                    }
                    if (miCenterCurve1 != null)
                    {
                        miCenterCurve1.Dispose();
                        miCenterCurve1 = null;
                    }
                    if (miCenterCurve2 != null)
                    {
                        miCenterCurve2.Dispose();
                        miCenterCurve2 = null;
                    }
                    if (miSeparatorCenter != null)
                    {
                        miSeparatorCenter.Dispose();
                        miSeparatorCenter = null;
                    }
                    if (miFile != null)
                    {
                        miFile.Dispose();
                        miFile = null;
                    }
                    if (miFileSave != null)
                    {
                        miFileSave.Dispose();
                        miFileSave = null;
                    }
                    if (miSeparatorFile != null)
                    {
                        miSeparatorFile.Dispose();
                        miSeparatorFile = null;
                    }
                    if (miFileNew != null)
                    {
                        miFileNew.Dispose();
                        miFileNew = null;
                    }
                    if (miFileLoad != null)
                    {
                        miFileLoad.Dispose();
                        miFileLoad = null;
                    }
                    if (miLoadFromDevice != null)
                    {
                        miLoadFromDevice.Dispose();
                        miLoadFromDevice = null;
                    }
                    if (miZoomSettings != null)
                    {
                        miZoomSettings.Dispose();
                        miZoomSettings = null;
                    }
                    if (menuItem1 != null)
                    {
                        menuItem1.Dispose();
                        menuItem1 = null;
                    }
                    if (menuItem2 != null)
                    {
                        menuItem2.Dispose();
                        menuItem2 = null;
                    }
                    #endregion Context Menu

                    #region Buttons
                    // Toolbar icons, dialog buttons and the key-capture button are released here.
                    if (btRecord != null)
                    {
                        btRecord.Dispose();
                        btRecord = null;
                    }
                    if (btZoomOut != null)
                    {
                        btZoomOut.Dispose();
                        btZoomOut = null;
                    }
                    if (btZoomIn != null)
                    {
                        btZoomIn.Dispose();
                        btZoomIn = null;
                    }
                    if (btStop != null)
                    {
                        btStop.Dispose();
                        btStop = null;
                    }
                    if (bt100Percent != null)
                    {
                        bt100Percent.Dispose();
                        bt100Percent = null;
                    }
                    if (btZoomModus != null)
                    {
                        btZoomModus.Dispose();
                        btZoomModus = null;
                    }
                    if (btShiftModus != null)
                    {
                        btShiftModus.Dispose();
                        btShiftModus = null;
                    }
                    if (btInfoOK != null)
                    {
                        btInfoOK.Dispose();
                        btInfoOK = null;
                    }
                    if (btLoadOK != null)
                    {
                        btLoadOK.Dispose();
                        btLoadOK = null;
                    }
                    if (btLoadFromDevice != null)
                    {
                        btLoadFromDevice.Dispose();
                        btLoadFromDevice = null;
                    }
                    if (btLoadOKNoData != null)
                    {
                        btLoadOKNoData.Dispose();
                        btLoadOKNoData = null;
                    }
                    if (btLoadCancelNoData != null)
                    {
                        btLoadCancelNoData.Dispose();
                        btLoadCancelNoData = null;
                    }
                    if (btLoadCancel != null)
                    {
                        btLoadCancel.Dispose();
                        btLoadCancel = null;
                    }
                    if (btZoomsettingsOK != null)
                    {
                        btZoomsettingsOK.Dispose();
                        btZoomsettingsOK = null;
                    }
                    if (btZoomsettingsCancel != null)
                    {
                        btZoomsettingsCancel.Dispose();
                        btZoomsettingsCancel = null;
                    }
                    if (buttonKeyControls != null)
                    {
                        buttonKeyControls.Dispose();
                        buttonKeyControls = null;
                    }
                    #endregion Buttons

                    #region CheckBoxes
                    // Both checkbox fields are null-checked like the rest, so nothing happens when
                    // they were never assigned.
                    if (cBoxCurve1 != null)
                    {
                        cBoxCurve1.Dispose();
                        cBoxCurve1 = null;
                    }
                    if (cBoxCurve2 != null)
                    {
                        cBoxCurve2.Dispose();
                        cBoxCurve2 = null;
                    }
                    #endregion CheckBoxes

                    #region Labels, TextBoxes
                    // Row labels of the info overlay, followed by the zoom text boxes and the load
                    // dialog labels, picker captions and tab control.
                    if (lblInfoValue5 != null)
                    {
                        lblInfoValue5.Dispose();
                        lblInfoValue5 = null;
                    }
                    if (lblInfoName5 != null)
                    {
                        lblInfoName5.Dispose();
                        lblInfoName5 = null;
                    }
                    if (lblInfoValue4 != null)
                    {
                        lblInfoValue4.Dispose();
                        lblInfoValue4 = null;
                    }
                    if (lblInfoValue3 != null)
                    {
                        lblInfoValue3.Dispose();
                        lblInfoValue3 = null;
                    }
                    if (lblInfoName3 != null)
                    {
                        lblInfoName3.Dispose();
                        lblInfoName3 = null;
                    }
                    if (lblInfoName4 != null)
                    {
                        lblInfoName4.Dispose();
                        lblInfoName4 = null;
                    }
                    if (lblNote != null)
                    {
                        lblNote.Dispose();
                        lblNote = null;
                    }
                    if (lblInfoValue9 != null)
                    {
                        lblInfoValue9.Dispose();
                        lblInfoValue9 = null;
                    }
                    if (lblInfoValue1 != null)
                    {
                        lblInfoValue1.Dispose();
                        lblInfoValue1 = null;
                    }
                    if (lblInfoValue8 != null)
                    {
                        lblInfoValue8.Dispose();
                        lblInfoValue8 = null;
                    }
                    if (lblInfoName8 != null)
                    {
                        lblInfoName8.Dispose();
                        lblInfoName8 = null;
                    }
                    if (lblInfoName9 != null)
                    {
                        lblInfoName9.Dispose();
                        lblInfoName9 = null;
                    }
                    if (lblInfoValue10 != null)
                    {
                        lblInfoValue10.Dispose();
                        lblInfoValue10 = null;
                    }
                    if (lblInfoName10 != null)
                    {
                        lblInfoName10.Dispose();
                        lblInfoName10 = null;
                    }
                    if (lblInfoValue2 != null)
                    {
                        lblInfoValue2.Dispose();
                        lblInfoValue2 = null;
                    }
                    if (lblInfoName1 != null)
                    {
                        lblInfoName1.Dispose();
                        lblInfoName1 = null;
                    }
                    if (lblInfoName2 != null)
                    {
                        lblInfoName2.Dispose();
                        lblInfoName2 = null;
                    }
                    if (lblInfoDevTag != null)
                    {
                        lblInfoDevTag.Dispose();
                        lblInfoDevTag = null;
                    }
                    if (lblInfoDevTagVal != null)
                    {
                        lblInfoDevTagVal.Dispose();
                        lblInfoDevTagVal = null;
                    }
                    if (lblInfoDevName != null)
                    {
                        lblInfoDevName.Dispose();
                        lblInfoDevName = null;
                    }
                    if (lblInfoDevNameVal != null)
                    {
                        lblInfoDevNameVal.Dispose();
                        lblInfoDevNameVal = null;
                    }
                    if (lblInfoDevSnVal != null)
                    {
                        lblInfoDevSnVal.Dispose();
                        lblInfoDevSnVal = null;
                    }
                    if (lblInfoDevSn != null)
                    {
                        lblInfoDevSn.Dispose();
                        lblInfoDevSn = null;
                    }
                    if (tbZoomsettingsCurve2To != null)
                    {
                        tbZoomsettingsCurve2To.Dispose();
                        tbZoomsettingsCurve2To = null;
                    }
                    if (tbZoomsettingsCurve2From != null)
                    {
                        tbZoomsettingsCurve2From.Dispose();
                        tbZoomsettingsCurve2From = null;
                    }
                    if (tbZoomsettingsCurve1To != null)
                    {
                        tbZoomsettingsCurve1To.Dispose();
                        tbZoomsettingsCurve1To = null;
                    }
                    if (tbZoomsettingsCurve1From != null)
                    {
                        tbZoomsettingsCurve1From.Dispose();
                        tbZoomsettingsCurve1From = null;
                    }
                    if (lblLoadNoData != null)
                    {
                        lblLoadNoData.Dispose();
                        lblLoadNoData = null;
                    }
                    if (lblLoadNoData2 != null)
                    {
                        lblLoadNoData2.Dispose();
                        lblLoadNoData2 = null;
                    }
                    if (lblLoadStart1 != null)
                    {
                        lblLoadStart1.Dispose();
                        lblLoadStart1 = null;
                    }
                    if (lblLoadEnd1 != null)
                    {
                        lblLoadEnd1.Dispose();
                        lblLoadEnd1 = null;
                    }
                    if (lblLoadHeadline != null)
                    {
                        lblLoadHeadline.Dispose();
                        lblLoadHeadline = null;
                    }
                    if (lblLoadHeadlineNoData != null)
                    {
                        lblLoadHeadlineNoData.Dispose();
                        lblLoadHeadlineNoData = null;
                    }
                    if (lblLoadNoDataNoData != null)
                    {
                        lblLoadNoDataNoData.Dispose();
                        lblLoadNoDataNoData = null;
                    }
                    if (lblLoadVerfBereich != null)
                    {
                        lblLoadVerfBereich.Dispose();
                        lblLoadVerfBereich = null;
                    }
                    if (tabControlDemandData != null)
                    {
                        tabControlDemandData.Dispose();
                        tabControlDemandData = null;
                    }
                    if (lblLoadTime1 != null)
                    {
                        lblLoadTime1.Dispose();
                        lblLoadTime1 = null;
                    }
                    if (lblLoadDatum1 != null)
                    {
                        lblLoadDatum1.Dispose();
                        lblLoadDatum1 = null;
                    }
                    if (lblLoadTime2 != null)
                    {
                        lblLoadTime2.Dispose();
                        lblLoadTime2 = null;
                    }
                    if (lblLoadDatum2 != null)
                    {
                        lblLoadDatum2.Dispose();
                        lblLoadDatum2 = null;
                    }
                    if (lblLoadTimeStart != null)
                    {
                        lblLoadTimeStart.Dispose();
                        lblLoadTimeStart = null;
                    }
                    if (lblLoadDateStart != null)
                    {
                        lblLoadDateStart.Dispose();
                        lblLoadDateStart = null;
                    }
                    if (lblLoadDateEnd != null)
                    {
                        lblLoadDateEnd.Dispose();
                        lblLoadDateEnd = null;
                    }
                    if (lblLoadTimeEnd != null)
                    {
                        lblLoadTimeEnd.Dispose();
                        lblLoadTimeEnd = null;
                    }
                    if (lblLoadCurveSelect != null)
                    {
                        lblLoadCurveSelect.Dispose();
                        lblLoadCurveSelect = null;
                    }
                    if (lblZoomsettingsAmplitudeFrom != null)
                    {
                        lblZoomsettingsAmplitudeFrom.Dispose();
                        lblZoomsettingsAmplitudeFrom = null;
                    }
                    if (lblZoomsettingsAmplitudeTo != null)
                    {
                        lblZoomsettingsAmplitudeTo.Dispose();
                        lblZoomsettingsAmplitudeTo = null;
                    }
                    if (lblZoomsettingsAmplitudeFrom2 != null)
                    {
                        lblZoomsettingsAmplitudeFrom2.Dispose();
                        lblZoomsettingsAmplitudeFrom2 = null;
                    }
                    if (lblZoomsettingsAmplitudeTo2 != null)
                    {
                        lblZoomsettingsAmplitudeTo2.Dispose();
                        lblZoomsettingsAmplitudeTo2 = null;
                    }
                    if (lblZoomsettings != null)
                    {
                        lblZoomsettings.Dispose();
                        lblZoomsettings = null;
                    }
                    if (lblZoomsettingsDate != null)
                    {
                        lblZoomsettingsDate.Dispose();
                        lblZoomsettingsDate = null;
                    }
                    if (lblZoomsettingsTime != null)
                    {
                        lblZoomsettingsTime.Dispose();
                        lblZoomsettingsTime = null;
                    }
                    if (lblZoomsettingsCurve1FromUnit != null)
                    {
                        lblZoomsettingsCurve1FromUnit.Dispose();
                        lblZoomsettingsCurve1FromUnit = null;
                    }
                    if (lblZoomsettingsCurve1ToUnit != null)
                    {
                        lblZoomsettingsCurve1ToUnit.Dispose();
                        lblZoomsettingsCurve1ToUnit = null;
                    }
                    if (lblZoomsettingsCurve2FromUnit != null)
                    {
                        lblZoomsettingsCurve2FromUnit.Dispose();
                        lblZoomsettingsCurve2FromUnit = null;
                    }
                    if (lblZoomsettingsCurve2ToUnit != null)
                    {
                        lblZoomsettingsCurve2ToUnit.Dispose();
                        lblZoomsettingsCurve2ToUnit = null;
                    }
                    if (lblRecordEnd != null)
                    {
                        lblRecordEnd.Dispose();
                        lblRecordEnd = null;
                    }
                    if (lblRecordEndVal != null)
                    {
                        lblRecordEndVal.Dispose();
                        lblRecordEndVal = null;
                    }
                    if (lblRecordBegin != null)
                    {
                        lblRecordBegin.Dispose();
                        lblRecordBegin = null;
                    }
                    if (lblRecordBeginVal != null)
                    {
                        lblRecordBeginVal.Dispose();
                        lblRecordBeginVal = null;
                    }
                    if (lblInfoValueAll != null)
                    {
                        lblInfoValueAll.Dispose();
                        lblInfoValueAll = null;
                    }
                    if (lblInfoNameAll != null)
                    {
                        lblInfoNameAll.Dispose();
                        lblInfoNameAll = null;
                    }
                    #endregion Labels, TextBoxes

                    #region GroupBoxes
                    // The remaining group boxes are released here.
                    if (gbLoadBereich != null)
                    {
                        gbLoadBereich.Dispose();
                        gbLoadBereich = null;
                    }
                    if (gbZoomsettingsCurve1 != null)
                    {
                        gbZoomsettingsCurve1.Dispose();
                        gbZoomsettingsCurve1 = null;
                    }
                    if (gbZoomsettingsCurve2 != null)
                    {
                        gbZoomsettingsCurve2.Dispose();
                        gbZoomsettingsCurve2 = null;
                    }
                    #endregion GroupBoxes

                    #region ComboBoxes
                    // The load curve combo box is released here.
                    if (cbLoadCurveSelect != null)
                    {
                        cbLoadCurveSelect.Dispose();
                        cbLoadCurveSelect = null;
                    }

                    #endregion ComboBoxes

                    #region DateTimePickers
                    // All eight date and time pickers, four for loading and four for zoom
                    // settings.
                    if (dtpLoadDateStart != null)
                    {
                        dtpLoadDateStart.Dispose();
                        dtpLoadDateStart = null;
                    }
                    if (dtpLoadTimeStart != null)
                    {
                        dtpLoadTimeStart.Dispose();
                        dtpLoadTimeStart = null;
                    }
                    if (dtpLoadDateEnd != null)
                    {
                        dtpLoadDateEnd.Dispose();
                        dtpLoadDateEnd = null;
                    }
                    if (dtpLoadTimeEnd != null)
                    {
                        dtpLoadTimeEnd.Dispose();
                        dtpLoadTimeEnd = null;
                    }
                    if (dtpZoomsettingsDateFrom != null)
                    {
                        dtpZoomsettingsDateFrom.Dispose();
                        dtpZoomsettingsDateFrom = null;
                    }
                    if (dtpZoomsettingsTimeFrom != null)
                    {
                        dtpZoomsettingsTimeFrom.Dispose();
                        dtpZoomsettingsTimeFrom = null;
                    }
                    if (dtpZoomsettingsDateTo != null)
                    {
                        dtpZoomsettingsDateTo.Dispose();
                        dtpZoomsettingsDateTo = null;
                    }
                    if (dtpZoomsettingsTimeTo != null)
                    {
                        dtpZoomsettingsTimeTo.Dispose();
                        dtpZoomsettingsTimeTo = null;
                    }
                    #endregion DateTimePickers

                    #region DockedDialog
                    // Both docking anchors are disposed like any control.
                    if (dockedDialogCurve1SelectAnchor != null)
                    {
                        dockedDialogCurve1SelectAnchor.Dispose();
                        dockedDialogCurve1SelectAnchor = null;
                    }
                    if (dockedDialogCurve2SelectAnchor != null)
                    {
                        dockedDialogCurve2SelectAnchor.Dispose();
                        dockedDialogCurve2SelectAnchor = null;
                    }
                    #endregion DockedDialog

                    #region RadioButtons
                    // Each radio button field is checked before disposing, so fields never
                    // assigned are skipped.
                    if (cbCurve1Sens != null)
                    {
                        cbCurve1Sens.Dispose();
                        cbCurve1Sens = null;
                    }
                    if (cbCurve1Percent != null)
                    {
                        cbCurve1Percent.Dispose();
                        cbCurve1Percent = null;
                    }
                    if (cbCurve1LinPercent != null)
                    {
                        cbCurve1LinPercent.Dispose();
                        cbCurve1LinPercent = null;
                    }
                    if (cbCurve1Scaled != null)
                    {
                        cbCurve1Scaled.Dispose();
                        cbCurve1Scaled = null;
                    }
                    if (cbCurve1Current != null)
                    {
                        cbCurve1Current.Dispose();
                        cbCurve1Current = null;
                    }
                    if (cbCurve1Relais != null)
                    {
                        cbCurve1Relais.Dispose();
                        cbCurve1Relais = null;
                    }
                    if (rb2HideCurve != null)
                    {
                        rb2HideCurve.Dispose();
                        rb2HideCurve = null;
                    }
                    if (cbCurve2Sens != null)
                    {
                        cbCurve2Sens.Dispose();
                        cbCurve2Sens = null;
                    }
                    if (cbCurve2Percent != null)
                    {
                        cbCurve2Percent.Dispose();
                        cbCurve2Percent = null;
                    }
                    if (cbCurve2LinPercent != null)
                    {
                        cbCurve2LinPercent.Dispose();
                        cbCurve2LinPercent = null;
                    }
                    if (cbCurve2Scaled != null)
                    {
                        cbCurve2Scaled.Dispose();
                        cbCurve2Scaled = null;
                    }
                    if (cbCurve2Current != null)
                    {
                        cbCurve2Current.Dispose();
                        cbCurve2Current = null;
                    }
                    if (cbCurve2Relais != null)
                    {
                        cbCurve2Relais.Dispose();
                        cbCurve2Relais = null;
                    }
                    #endregion RadioButtons

                    #region DynValues
                    // The bottom status strip is the last explicit release.
                    if (dynValuesStatusInfo1 != null)
                    {
                        dynValuesStatusInfo1.Dispose();
                        dynValuesStatusInfo1 = null;
                    }
                    #endregion DynValues
                }
            }
            catch (Exception)
            {}
            finally 
            {
                // Runs whether the list finished or threw, so the UserControl base always
                // completes its own disposal.
                base.Dispose(disposing);
            }
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TrendView));
			hScrollBar1 = new System.Windows.Forms.HScrollBar();
			labelY2 = new System.Windows.Forms.Label();
			labelY = new System.Windows.Forms.Label();
			panelX = new PanelDb();
			panelRecordStop = new System.Windows.Forms.Panel();
			btRecord = new System.Windows.Forms.Button();
			btStop = new System.Windows.Forms.Button();
			panelStd = new System.Windows.Forms.Panel();
			btZoomIn = new System.Windows.Forms.Button();
			btZoomOut = new System.Windows.Forms.Button();
			bt100Percent = new System.Windows.Forms.Button();
			btZoomModus = new System.Windows.Forms.Button();
			btShiftModus = new System.Windows.Forms.Button();
			panelY2 = new PanelDb();
			panelY = new PanelDb();
			panelBitmap = new PanelDb();
			panelZoomsettings = new System.Windows.Forms.Panel();
			lblZoomsettingsAmplitudeTo = new System.Windows.Forms.Label();
			lblZoomsettingsAmplitudeFrom = new System.Windows.Forms.Label();
			gbZoomsettingsCurve2 = new System.Windows.Forms.GroupBox();
			lblZoomsettingsCurve2ToUnit = new System.Windows.Forms.Label();
			lblZoomsettingsCurve2FromUnit = new System.Windows.Forms.Label();
			tbZoomsettingsCurve2From = new System.Windows.Forms.TextBox();
			tbZoomsettingsCurve2To = new System.Windows.Forms.TextBox();
			gbZoomsettingsTime = new System.Windows.Forms.GroupBox();
			dtpZoomsettingsTimeFrom = new System.Windows.Forms.DateTimePicker();
			dtpZoomsettingsTimeTo = new System.Windows.Forms.DateTimePicker();
			dtpZoomsettingsDateFrom = new System.Windows.Forms.DateTimePicker();
			lblZoomsettingsTime = new System.Windows.Forms.Label();
			lblZoomsettingsDate = new System.Windows.Forms.Label();
			dtpZoomsettingsDateTo = new System.Windows.Forms.DateTimePicker();
			gbZoomsettingsCurve1 = new System.Windows.Forms.GroupBox();
			lblZoomsettingsCurve1ToUnit = new System.Windows.Forms.Label();
			lblZoomsettingsCurve1FromUnit = new System.Windows.Forms.Label();
			tbZoomsettingsCurve1From = new System.Windows.Forms.TextBox();
			tbZoomsettingsCurve1To = new System.Windows.Forms.TextBox();
			btZoomsettingsCancel = new System.Windows.Forms.Button();
			btZoomsettingsOK = new System.Windows.Forms.Button();
			lblZoomsettings = new System.Windows.Forms.Label();
			lblZoomsettingsAmplitudeFrom2 = new System.Windows.Forms.Label();
			lblZoomsettingsAmplitudeTo2 = new System.Windows.Forms.Label();
			panelLoadFromDevice = new System.Windows.Forms.Panel();
			cbLoadCurveSelect = new System.Windows.Forms.ComboBox();
			gbLoadBereich = new System.Windows.Forms.GroupBox();
			lblLoadTimeStart = new System.Windows.Forms.Label();
			lblLoadDateStart = new System.Windows.Forms.Label();
			dtpLoadTimeStart = new System.Windows.Forms.DateTimePicker();
			dtpLoadTimeEnd = new System.Windows.Forms.DateTimePicker();
			dtpLoadDateStart = new System.Windows.Forms.DateTimePicker();
			lblLoadTime2 = new System.Windows.Forms.Label();
			lblLoadTime1 = new System.Windows.Forms.Label();
			lblLoadDatum2 = new System.Windows.Forms.Label();
			lblLoadEnd1 = new System.Windows.Forms.Label();
			lblLoadDatum1 = new System.Windows.Forms.Label();
			lblLoadStart1 = new System.Windows.Forms.Label();
			dtpLoadDateEnd = new System.Windows.Forms.DateTimePicker();
			lblLoadDateEnd = new System.Windows.Forms.Label();
			lblLoadTimeEnd = new System.Windows.Forms.Label();
			lblLoadVerfBereich = new System.Windows.Forms.Label();
			lblLoadNoData2 = new System.Windows.Forms.Label();
			lblLoadCurveSelect = new System.Windows.Forms.Label();
			btLoadOK = new System.Windows.Forms.Button();
			lblLoadHeadline = new System.Windows.Forms.Label();
			btLoadCancel = new System.Windows.Forms.Button();
			lblLoadNoData = new System.Windows.Forms.Label();
			panelNote = new System.Windows.Forms.Panel();
			lblInfoDevTag = new System.Windows.Forms.Label();
			lblInfoDevTagVal = new System.Windows.Forms.Label();
			lblInfoDevName = new System.Windows.Forms.Label();
			lblInfoDevNameVal = new System.Windows.Forms.Label();
			lblInfoDevSnVal = new System.Windows.Forms.Label();
			lblInfoDevSn = new System.Windows.Forms.Label();
			btInfoOK = new System.Windows.Forms.Button();
			lblInfoName7 = new System.Windows.Forms.Label();
			lblInfoValue7 = new System.Windows.Forms.Label();
			lblInfoName6 = new System.Windows.Forms.Label();
			lblInfoValue6 = new System.Windows.Forms.Label();
			lblInfoValue8 = new System.Windows.Forms.Label();
			lblInfoName8 = new System.Windows.Forms.Label();
			lblInfoName9 = new System.Windows.Forms.Label();
			lblInfoValue9 = new System.Windows.Forms.Label();
			lblInfoValue10 = new System.Windows.Forms.Label();
			lblInfoName10 = new System.Windows.Forms.Label();
			lblInfoName2 = new System.Windows.Forms.Label();
			lblInfoValue2 = new System.Windows.Forms.Label();
			lblInfoName1 = new System.Windows.Forms.Label();
			lblNote = new System.Windows.Forms.Label();
			lblInfoValue1 = new System.Windows.Forms.Label();
			lblInfoValue3 = new System.Windows.Forms.Label();
			lblInfoName3 = new System.Windows.Forms.Label();
			lblInfoName4 = new System.Windows.Forms.Label();
			lblInfoValue4 = new System.Windows.Forms.Label();
			lblInfoValue5 = new System.Windows.Forms.Label();
			lblInfoName5 = new System.Windows.Forms.Label();
			lblRecordEnd = new System.Windows.Forms.Label();
			lblRecordEndVal = new System.Windows.Forms.Label();
			lblRecordBegin = new System.Windows.Forms.Label();
			lblRecordBeginVal = new System.Windows.Forms.Label();
			lblInfoValueAll = new System.Windows.Forms.Label();
			lblInfoNameAll = new System.Windows.Forms.Label();
			lblDatum = new System.Windows.Forms.Label();
			lblFile = new System.Windows.Forms.Label();
			vScrollBar1 = new System.Windows.Forms.VScrollBar();
			vScrollBar2 = new System.Windows.Forms.VScrollBar();
			contextMenu1 = new System.Windows.Forms.ContextMenu();
			miZoomSettings = new System.Windows.Forms.MenuItem();
			miZoomIn = new System.Windows.Forms.MenuItem();
			miZoomOut = new System.Windows.Forms.MenuItem();
			miUnzoom = new System.Windows.Forms.MenuItem();
			miSeparatorZoom = new System.Windows.Forms.MenuItem();
			miFile = new System.Windows.Forms.MenuItem();
			miFileNew = new System.Windows.Forms.MenuItem();
			miFileLoad = new System.Windows.Forms.MenuItem();
			miFileSave = new System.Windows.Forms.MenuItem();
			miLoadFromDevice = new System.Windows.Forms.MenuItem();
			miSeparatorFile = new System.Windows.Forms.MenuItem();
			miCurve1 = new System.Windows.Forms.MenuItem();
			menuItem14 = new System.Windows.Forms.MenuItem();
			menuItem15 = new System.Windows.Forms.MenuItem();
			menuItem16 = new System.Windows.Forms.MenuItem();
			menuItem17 = new System.Windows.Forms.MenuItem();
			menuItem18 = new System.Windows.Forms.MenuItem();
			menuItem1 = new System.Windows.Forms.MenuItem();
			miCurve2 = new System.Windows.Forms.MenuItem();
			menuItem9 = new System.Windows.Forms.MenuItem();
			menuItem10 = new System.Windows.Forms.MenuItem();
			menuItem11 = new System.Windows.Forms.MenuItem();
			menuItem12 = new System.Windows.Forms.MenuItem();
			menuItem13 = new System.Windows.Forms.MenuItem();
			menuItem2 = new System.Windows.Forms.MenuItem();
			miSeparatorCurve = new System.Windows.Forms.MenuItem();
			miCenterCurve1 = new System.Windows.Forms.MenuItem();
			miCenterCurve2 = new System.Windows.Forms.MenuItem();
			miSeparatorCenter = new System.Windows.Forms.MenuItem();
			miPrint = new System.Windows.Forms.MenuItem();
			miInfo = new System.Windows.Forms.MenuItem();
			timerShowContextMenu = new System.Windows.Forms.Timer(components);
			lblSelDate = new System.Windows.Forms.Label();
			lblSelYVal = new System.Windows.Forms.Label();
			lblSelY2Val = new System.Windows.Forms.Label();
			lblSelTime = new System.Windows.Forms.Label();
			timerNoDblClick = new System.Windows.Forms.Timer(components);
			panelProgress = new System.Windows.Forms.Panel();
			timerScrollWoData = new System.Windows.Forms.Timer(components);
			labelYMst = new System.Windows.Forms.Label();
			labelY2Mst = new System.Windows.Forms.Label();
			hp = new System.Windows.Forms.HelpProvider();
			lblToolTip = new System.Windows.Forms.Label();
			timerToolTip = new System.Windows.Forms.Timer(components);
			pictureNamurStatus = new System.Windows.Forms.PictureBox();
			lblNamurStatus = new System.Windows.Forms.Label();
			buttonKeyControls = new System.Windows.Forms.Button();
			panelBtLoad = new System.Windows.Forms.Panel();
			btLoadFromDevice = new System.Windows.Forms.Button();
			panelLoadFromDeviceNoData = new System.Windows.Forms.Panel();
			lblLoadNoDataNoData = new System.Windows.Forms.Label();
			btLoadOKNoData = new System.Windows.Forms.Button();
			lblLoadHeadlineNoData = new System.Windows.Forms.Label();
			btLoadCancelNoData = new System.Windows.Forms.Button();
			labelHideCurveVal = new System.Windows.Forms.Label();
			dynValuesStatusInfo1 = new UserContols.DynValuesStatusInfo();
			dockedDialogCurve1SelectAnchor = new DockedDialog();
			panelCurve1Select = new System.Windows.Forms.Panel();
			panelCurve2Select = new System.Windows.Forms.Panel();
			rb2HideCurve = new System.Windows.Forms.RadioButton();
			dockedDialogCurve2SelectAnchor = new DockedDialog();
			panelUnZoom = new System.Windows.Forms.Panel();
			bt100Percent2 = new System.Windows.Forms.Button();
			panelCenterCurves = new System.Windows.Forms.Panel();
			buttonCenterCurve2 = new System.Windows.Forms.Button();
			buttonCenterCurve1 = new System.Windows.Forms.Button();
			panelRecordStop.SuspendLayout();
			panelStd.SuspendLayout();
			panelZoomsettings.SuspendLayout();
			gbZoomsettingsCurve2.SuspendLayout();
			gbZoomsettingsTime.SuspendLayout();
			gbZoomsettingsCurve1.SuspendLayout();
			panelLoadFromDevice.SuspendLayout();
			gbLoadBereich.SuspendLayout();
			panelNote.SuspendLayout();
			panelBtLoad.SuspendLayout();
			panelLoadFromDeviceNoData.SuspendLayout();
			panelCurve2Select.SuspendLayout();
			panelUnZoom.SuspendLayout();
			panelCenterCurves.SuspendLayout();
			SuspendLayout();
			// 
			// hScrollBar1
			// 
			hScrollBar1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			hScrollBar1.Cursor = System.Windows.Forms.Cursors.NoMoveHoriz;
			hScrollBar1.Location = new System.Drawing.Point(55, 490);
			hScrollBar1.Maximum = 50;
			hScrollBar1.Minimum = 1;
			hScrollBar1.Name = "hScrollBar1";
			hScrollBar1.Size = new System.Drawing.Size(620, 15);
			hScrollBar1.SmallChange = 0;
			hScrollBar1.TabIndex = 54;
			hScrollBar1.Value = 41;
			hScrollBar1.MouseEnter += new System.EventHandler(scrollBars_MouseEnter);
			hScrollBar1.KeyUp += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyUp);
			hScrollBar1.KeyDown += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyDown);
			hScrollBar1.MouseLeave += new System.EventHandler(scrollBars_MouseLeave);
			hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(hScrollBar1_Scroll);
			// 
			// labelY2
			// 
			labelY2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			labelY2.BackColor = System.Drawing.Color.Transparent;
			labelY2.Location = new System.Drawing.Point(560, 50);
			labelY2.Name = "labelY2";
			labelY2.Size = new System.Drawing.Size(140, 15);
			labelY2.TabIndex = 61;
			labelY2.Text = "dB";
			labelY2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			labelY2.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// labelY
			// 
			labelY.BackColor = System.Drawing.Color.Transparent;
			labelY.Location = new System.Drawing.Point(25, 50);
			labelY.Name = "labelY";
			labelY.Size = new System.Drawing.Size(140, 15);
			labelY.TabIndex = 60;
			labelY.Text = "dB";
			labelY.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labelY.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// panelX
			// 
			panelX.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			panelX.BackColor = System.Drawing.Color.White;
			panelX.Location = new System.Drawing.Point(25, 470);
			panelX.Name = "panelX";
			panelX.Size = new System.Drawing.Size(675, 20);
			panelX.TabIndex = 55;
			panelX.Resize += new System.EventHandler(panelX_Resize);
			panelX.Paint += new System.Windows.Forms.PaintEventHandler(panelX_Paint);
			panelX.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// panelRecordStop
			// 
			panelRecordStop.BackgroundImage = (System.Drawing.Image)resources.GetObject("panelRecordStop.BackgroundImage");
			panelRecordStop.Controls.Add(btRecord);
			panelRecordStop.Controls.Add(btStop);
			panelRecordStop.Location = new System.Drawing.Point(224, 10);
			panelRecordStop.Name = "panelRecordStop";
			panelRecordStop.Size = new System.Drawing.Size(41, 21);
			panelRecordStop.TabIndex = 59;
			panelRecordStop.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// btRecord
			// 
			btRecord.BackColor = System.Drawing.Color.Transparent;
			btRecord.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btRecord.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			btRecord.ForeColor = System.Drawing.Color.Transparent;
			btRecord.Image = (System.Drawing.Image)resources.GetObject("btRecord.Image");
			btRecord.Location = new System.Drawing.Point(1, 1);
			btRecord.Name = "btRecord";
			btRecord.Size = new System.Drawing.Size(18, 18);
			btRecord.TabIndex = 15;
			btRecord.Click += new System.EventHandler(btRecord_Click);
			btRecord.MouseHover += new System.EventHandler(bt_MouseHover);
			btRecord.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			btRecord.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// btStop
			// 
			btStop.BackColor = System.Drawing.Color.Transparent;
			btStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			btStop.ForeColor = System.Drawing.Color.Transparent;
			btStop.Image = (System.Drawing.Image)resources.GetObject("btStop.Image");
			btStop.Location = new System.Drawing.Point(21, 1);
			btStop.Name = "btStop";
			btStop.Size = new System.Drawing.Size(18, 18);
			btStop.TabIndex = 13;
			btStop.Click += new System.EventHandler(btStop_Click);
			btStop.MouseHover += new System.EventHandler(bt_MouseHover);
			btStop.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			btStop.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// panelStd
			// 
			panelStd.BackgroundImage = (System.Drawing.Image)resources.GetObject("panelStd.BackgroundImage");
			panelStd.Controls.Add(btZoomIn);
			panelStd.Controls.Add(btZoomOut);
			panelStd.Controls.Add(bt100Percent);
			panelStd.Controls.Add(btZoomModus);
			panelStd.Controls.Add(btShiftModus);
			panelStd.Location = new System.Drawing.Point(104, 10);
			panelStd.Name = "panelStd";
			panelStd.Size = new System.Drawing.Size(101, 21);
			panelStd.TabIndex = 58;
			panelStd.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// btZoomIn
			// 
			btZoomIn.BackColor = System.Drawing.Color.Transparent;
			btZoomIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btZoomIn.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			btZoomIn.ForeColor = System.Drawing.Color.Transparent;
			btZoomIn.Image = (System.Drawing.Image)resources.GetObject("btZoomIn.Image");
			btZoomIn.Location = new System.Drawing.Point(1, 1);
			btZoomIn.Name = "btZoomIn";
			btZoomIn.Size = new System.Drawing.Size(18, 18);
			btZoomIn.TabIndex = 1;
			btZoomIn.Click += new System.EventHandler(btZoomIn_Click);
			btZoomIn.MouseHover += new System.EventHandler(bt_MouseHover);
			btZoomIn.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			btZoomIn.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// btZoomOut
			// 
			btZoomOut.BackColor = System.Drawing.Color.Transparent;
			btZoomOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btZoomOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			btZoomOut.ForeColor = System.Drawing.Color.Transparent;
			btZoomOut.Image = (System.Drawing.Image)resources.GetObject("btZoomOut.Image");
			btZoomOut.Location = new System.Drawing.Point(21, 1);
			btZoomOut.Name = "btZoomOut";
			btZoomOut.Size = new System.Drawing.Size(18, 18);
			btZoomOut.TabIndex = 2;
			btZoomOut.Click += new System.EventHandler(btZoomOut_Click);
			btZoomOut.MouseHover += new System.EventHandler(bt_MouseHover);
			btZoomOut.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			btZoomOut.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// bt100Percent
			// 
			bt100Percent.BackColor = System.Drawing.Color.Transparent;
			bt100Percent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			bt100Percent.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			bt100Percent.ForeColor = System.Drawing.Color.Transparent;
			bt100Percent.Image = (System.Drawing.Image)resources.GetObject("bt100Percent.Image");
			bt100Percent.Location = new System.Drawing.Point(41, 1);
			bt100Percent.Name = "bt100Percent";
			bt100Percent.Size = new System.Drawing.Size(18, 18);
			bt100Percent.TabIndex = 3;
			bt100Percent.Click += new System.EventHandler(bt100Percent_Click);
			bt100Percent.MouseHover += new System.EventHandler(bt_MouseHover);
			bt100Percent.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			bt100Percent.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// btZoomModus
			// 
			btZoomModus.BackColor = System.Drawing.Color.Transparent;
			btZoomModus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btZoomModus.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			btZoomModus.ForeColor = System.Drawing.Color.Transparent;
			btZoomModus.Image = (System.Drawing.Image)resources.GetObject("btZoomModus.Image");
			btZoomModus.Location = new System.Drawing.Point(61, 1);
			btZoomModus.Name = "btZoomModus";
			btZoomModus.Size = new System.Drawing.Size(18, 18);
			btZoomModus.TabIndex = 4;
			btZoomModus.Click += new System.EventHandler(btZoomModus_Click);
			btZoomModus.MouseHover += new System.EventHandler(bt_MouseHover);
			btZoomModus.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			btZoomModus.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// btShiftModus
			// 
			btShiftModus.BackColor = System.Drawing.Color.Transparent;
			btShiftModus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btShiftModus.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			btShiftModus.ForeColor = System.Drawing.Color.Transparent;
			btShiftModus.Image = (System.Drawing.Image)resources.GetObject("btShiftModus.Image");
			btShiftModus.Location = new System.Drawing.Point(81, 1);
			btShiftModus.Name = "btShiftModus";
			btShiftModus.Size = new System.Drawing.Size(18, 18);
			btShiftModus.TabIndex = 14;
			btShiftModus.Click += new System.EventHandler(btShiftModus_Click);
			btShiftModus.MouseHover += new System.EventHandler(bt_MouseHover);
			btShiftModus.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			btShiftModus.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// panelY2
			// 
			panelY2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			panelY2.BackColor = System.Drawing.Color.White;
			panelY2.Location = new System.Drawing.Point(655, 65);
			panelY2.Name = "panelY2";
			panelY2.Size = new System.Drawing.Size(50, 405);
			panelY2.TabIndex = 57;
			panelY2.Resize += new System.EventHandler(panelY2_Resize);
			panelY2.Paint += new System.Windows.Forms.PaintEventHandler(panelY2_Paint);
			panelY2.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// panelY
			// 
			panelY.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			panelY.BackColor = System.Drawing.Color.White;
			panelY.Location = new System.Drawing.Point(20, 65);
			panelY.Name = "panelY";
			panelY.Size = new System.Drawing.Size(50, 405);
			panelY.TabIndex = 56;
			panelY.Resize += new System.EventHandler(panelY_Resize);
			panelY.Paint += new System.Windows.Forms.PaintEventHandler(panelY_Paint);
			panelY.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// panelBitmap
			// 
			panelBitmap.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			panelBitmap.BackColor = System.Drawing.Color.White;
			panelBitmap.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			panelBitmap.Location = new System.Drawing.Point(70, 70);
			panelBitmap.Name = "panelBitmap";
			panelBitmap.Size = new System.Drawing.Size(585, 395);
			panelBitmap.TabIndex = 52;
			panelBitmap.Click += new System.EventHandler(panelBitmap_Click);
			panelBitmap.Resize += new System.EventHandler(panelBitmap_Resize);
			panelBitmap.MouseUp += new System.Windows.Forms.MouseEventHandler(panelBitmap_MouseUp);
			panelBitmap.Paint += new System.Windows.Forms.PaintEventHandler(panelBitmap_Paint);
			panelBitmap.DoubleClick += new System.EventHandler(panelBitmap_DoubleClick);
			panelBitmap.MouseMove += new System.Windows.Forms.MouseEventHandler(panelBitmap_MouseMove);
			panelBitmap.MouseDown += new System.Windows.Forms.MouseEventHandler(panelBitmap_MouseDown);
			// 
			// panelZoomsettings
			// 
			panelZoomsettings.BackColor = System.Drawing.SystemColors.Control;
			panelZoomsettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panelZoomsettings.Controls.Add(lblZoomsettingsAmplitudeTo);
			panelZoomsettings.Controls.Add(lblZoomsettingsAmplitudeFrom);
			panelZoomsettings.Controls.Add(gbZoomsettingsCurve2);
			panelZoomsettings.Controls.Add(gbZoomsettingsTime);
			panelZoomsettings.Controls.Add(gbZoomsettingsCurve1);
			panelZoomsettings.Controls.Add(btZoomsettingsCancel);
			panelZoomsettings.Controls.Add(btZoomsettingsOK);
			panelZoomsettings.Controls.Add(lblZoomsettings);
			panelZoomsettings.Controls.Add(lblZoomsettingsAmplitudeFrom2);
			panelZoomsettings.Controls.Add(lblZoomsettingsAmplitudeTo2);
			panelZoomsettings.Location = new System.Drawing.Point(70, 65);
			panelZoomsettings.Name = "panelZoomsettings";
			panelZoomsettings.Size = new System.Drawing.Size(300, 230);
			panelZoomsettings.TabIndex = 77;
			panelZoomsettings.Visible = false;
			// 
			// lblZoomsettingsAmplitudeTo
			// 
			lblZoomsettingsAmplitudeTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsAmplitudeTo.Location = new System.Drawing.Point(8, 88);
			lblZoomsettingsAmplitudeTo.Name = "lblZoomsettingsAmplitudeTo";
			lblZoomsettingsAmplitudeTo.Size = new System.Drawing.Size(48, 24);
			lblZoomsettingsAmplitudeTo.TabIndex = 8;
			lblZoomsettingsAmplitudeTo.Text = "To";
			lblZoomsettingsAmplitudeTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblZoomsettingsAmplitudeFrom
			// 
			lblZoomsettingsAmplitudeFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsAmplitudeFrom.Location = new System.Drawing.Point(8, 64);
			lblZoomsettingsAmplitudeFrom.Name = "lblZoomsettingsAmplitudeFrom";
			lblZoomsettingsAmplitudeFrom.Size = new System.Drawing.Size(48, 24);
			lblZoomsettingsAmplitudeFrom.TabIndex = 7;
			lblZoomsettingsAmplitudeFrom.Text = "From";
			lblZoomsettingsAmplitudeFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gbZoomsettingsCurve2
			// 
			gbZoomsettingsCurve2.Controls.Add(lblZoomsettingsCurve2ToUnit);
			gbZoomsettingsCurve2.Controls.Add(lblZoomsettingsCurve2FromUnit);
			gbZoomsettingsCurve2.Controls.Add(tbZoomsettingsCurve2From);
			gbZoomsettingsCurve2.Controls.Add(tbZoomsettingsCurve2To);
			gbZoomsettingsCurve2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			gbZoomsettingsCurve2.Location = new System.Drawing.Point(178, 120);
			gbZoomsettingsCurve2.Name = "gbZoomsettingsCurve2";
			gbZoomsettingsCurve2.Size = new System.Drawing.Size(114, 72);
			gbZoomsettingsCurve2.TabIndex = 2;
			gbZoomsettingsCurve2.TabStop = false;
			gbZoomsettingsCurve2.Text = "Kurve 2";
			// 
			// lblZoomsettingsCurve2ToUnit
			// 
			lblZoomsettingsCurve2ToUnit.BackColor = System.Drawing.SystemColors.Control;
			lblZoomsettingsCurve2ToUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsCurve2ToUnit.Location = new System.Drawing.Point(64, 38);
			lblZoomsettingsCurve2ToUnit.Name = "lblZoomsettingsCurve2ToUnit";
			lblZoomsettingsCurve2ToUnit.Size = new System.Drawing.Size(47, 24);
			lblZoomsettingsCurve2ToUnit.TabIndex = 6;
			lblZoomsettingsCurve2ToUnit.Text = "m";
			lblZoomsettingsCurve2ToUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblZoomsettingsCurve2FromUnit
			// 
			lblZoomsettingsCurve2FromUnit.BackColor = System.Drawing.SystemColors.Control;
			lblZoomsettingsCurve2FromUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsCurve2FromUnit.Location = new System.Drawing.Point(64, 14);
			lblZoomsettingsCurve2FromUnit.Name = "lblZoomsettingsCurve2FromUnit";
			lblZoomsettingsCurve2FromUnit.Size = new System.Drawing.Size(47, 24);
			lblZoomsettingsCurve2FromUnit.TabIndex = 5;
			lblZoomsettingsCurve2FromUnit.Text = "m";
			lblZoomsettingsCurve2FromUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tbZoomsettingsCurve2From
			// 
			tbZoomsettingsCurve2From.Location = new System.Drawing.Point(8, 16);
			tbZoomsettingsCurve2From.Name = "tbZoomsettingsCurve2From";
			tbZoomsettingsCurve2From.Size = new System.Drawing.Size(56, 20);
			tbZoomsettingsCurve2From.TabIndex = 0;
			tbZoomsettingsCurve2From.Text = "From";
			tbZoomsettingsCurve2From.KeyPress += new System.Windows.Forms.KeyPressEventHandler(tbZoomsettingsCurveLength_KeyPress);
			tbZoomsettingsCurve2From.TextChanged += new System.EventHandler(tbZoomsettingsCurve2From_TextChanged);
			// 
			// tbZoomsettingsCurve2To
			// 
			tbZoomsettingsCurve2To.Location = new System.Drawing.Point(8, 40);
			tbZoomsettingsCurve2To.Name = "tbZoomsettingsCurve2To";
			tbZoomsettingsCurve2To.Size = new System.Drawing.Size(56, 20);
			tbZoomsettingsCurve2To.TabIndex = 1;
			tbZoomsettingsCurve2To.Text = "To";
			tbZoomsettingsCurve2To.KeyPress += new System.Windows.Forms.KeyPressEventHandler(tbZoomsettingsCurveLength_KeyPress);
			tbZoomsettingsCurve2To.TextChanged += new System.EventHandler(tbZoomsettingsCurve2To_TextChanged);
			// 
			// gbZoomsettingsTime
			// 
			gbZoomsettingsTime.Controls.Add(dtpZoomsettingsTimeFrom);
			gbZoomsettingsTime.Controls.Add(dtpZoomsettingsTimeTo);
			gbZoomsettingsTime.Controls.Add(dtpZoomsettingsDateFrom);
			gbZoomsettingsTime.Controls.Add(lblZoomsettingsTime);
			gbZoomsettingsTime.Controls.Add(lblZoomsettingsDate);
			gbZoomsettingsTime.Controls.Add(dtpZoomsettingsDateTo);
			gbZoomsettingsTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			gbZoomsettingsTime.Location = new System.Drawing.Point(56, 24);
			gbZoomsettingsTime.Name = "gbZoomsettingsTime";
			gbZoomsettingsTime.Size = new System.Drawing.Size(236, 96);
			gbZoomsettingsTime.TabIndex = 0;
			gbZoomsettingsTime.TabStop = false;
			gbZoomsettingsTime.Text = "Datum/Zeit";
			// 
			// dtpZoomsettingsTimeFrom
			// 
			dtpZoomsettingsTimeFrom.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			dtpZoomsettingsTimeFrom.Location = new System.Drawing.Point(119, 40);
			dtpZoomsettingsTimeFrom.Name = "dtpZoomsettingsTimeFrom";
			dtpZoomsettingsTimeFrom.ShowUpDown = true;
			dtpZoomsettingsTimeFrom.Size = new System.Drawing.Size(106, 20);
			dtpZoomsettingsTimeFrom.TabIndex = 1;
			dtpZoomsettingsTimeFrom.ValueChanged += new System.EventHandler(dtpZoomsettingsTimeFrom_ValueChanged);
			// 
			// dtpZoomsettingsTimeTo
			// 
			dtpZoomsettingsTimeTo.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			dtpZoomsettingsTimeTo.Location = new System.Drawing.Point(119, 64);
			dtpZoomsettingsTimeTo.Name = "dtpZoomsettingsTimeTo";
			dtpZoomsettingsTimeTo.ShowUpDown = true;
			dtpZoomsettingsTimeTo.Size = new System.Drawing.Size(106, 20);
			dtpZoomsettingsTimeTo.TabIndex = 3;
			dtpZoomsettingsTimeTo.ValueChanged += new System.EventHandler(dtpZoomsettingsTimeTo_ValueChanged);
			// 
			// dtpZoomsettingsDateFrom
			// 
			dtpZoomsettingsDateFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			dtpZoomsettingsDateFrom.Location = new System.Drawing.Point(8, 40);
			dtpZoomsettingsDateFrom.Name = "dtpZoomsettingsDateFrom";
			dtpZoomsettingsDateFrom.Size = new System.Drawing.Size(103, 20);
			dtpZoomsettingsDateFrom.TabIndex = 0;
			dtpZoomsettingsDateFrom.ValueChanged += new System.EventHandler(dtpZoomsettingsDateFrom_ValueChanged);
			// 
			// lblZoomsettingsTime
			// 
			lblZoomsettingsTime.BackColor = System.Drawing.SystemColors.Control;
			lblZoomsettingsTime.Location = new System.Drawing.Point(119, 16);
			lblZoomsettingsTime.Name = "lblZoomsettingsTime";
			lblZoomsettingsTime.Size = new System.Drawing.Size(106, 16);
			lblZoomsettingsTime.TabIndex = 17;
			lblZoomsettingsTime.Text = "Uhrzeit";
			lblZoomsettingsTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblZoomsettingsDate
			// 
			lblZoomsettingsDate.BackColor = System.Drawing.SystemColors.Control;
			lblZoomsettingsDate.Location = new System.Drawing.Point(8, 16);
			lblZoomsettingsDate.Name = "lblZoomsettingsDate";
			lblZoomsettingsDate.Size = new System.Drawing.Size(103, 16);
			lblZoomsettingsDate.TabIndex = 16;
			lblZoomsettingsDate.Text = "Datum";
			lblZoomsettingsDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dtpZoomsettingsDateTo
			// 
			dtpZoomsettingsDateTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			dtpZoomsettingsDateTo.Location = new System.Drawing.Point(8, 64);
			dtpZoomsettingsDateTo.Name = "dtpZoomsettingsDateTo";
			dtpZoomsettingsDateTo.Size = new System.Drawing.Size(103, 20);
			dtpZoomsettingsDateTo.TabIndex = 2;
			dtpZoomsettingsDateTo.ValueChanged += new System.EventHandler(dtpZoomsettingsDateTo_ValueChanged);
			// 
			// gbZoomsettingsCurve1
			// 
			gbZoomsettingsCurve1.Controls.Add(lblZoomsettingsCurve1ToUnit);
			gbZoomsettingsCurve1.Controls.Add(lblZoomsettingsCurve1FromUnit);
			gbZoomsettingsCurve1.Controls.Add(tbZoomsettingsCurve1From);
			gbZoomsettingsCurve1.Controls.Add(tbZoomsettingsCurve1To);
			gbZoomsettingsCurve1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			gbZoomsettingsCurve1.Location = new System.Drawing.Point(56, 120);
			gbZoomsettingsCurve1.Name = "gbZoomsettingsCurve1";
			gbZoomsettingsCurve1.Size = new System.Drawing.Size(114, 72);
			gbZoomsettingsCurve1.TabIndex = 1;
			gbZoomsettingsCurve1.TabStop = false;
			gbZoomsettingsCurve1.Text = "Kurve 1";
			// 
			// lblZoomsettingsCurve1ToUnit
			// 
			lblZoomsettingsCurve1ToUnit.BackColor = System.Drawing.SystemColors.Control;
			lblZoomsettingsCurve1ToUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsCurve1ToUnit.Location = new System.Drawing.Point(64, 38);
			lblZoomsettingsCurve1ToUnit.Name = "lblZoomsettingsCurve1ToUnit";
			lblZoomsettingsCurve1ToUnit.Size = new System.Drawing.Size(47, 24);
			lblZoomsettingsCurve1ToUnit.TabIndex = 6;
			lblZoomsettingsCurve1ToUnit.Text = "m";
			lblZoomsettingsCurve1ToUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblZoomsettingsCurve1FromUnit
			// 
			lblZoomsettingsCurve1FromUnit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsCurve1FromUnit.Location = new System.Drawing.Point(64, 14);
			lblZoomsettingsCurve1FromUnit.Name = "lblZoomsettingsCurve1FromUnit";
			lblZoomsettingsCurve1FromUnit.Size = new System.Drawing.Size(47, 24);
			lblZoomsettingsCurve1FromUnit.TabIndex = 5;
			lblZoomsettingsCurve1FromUnit.Text = "m";
			lblZoomsettingsCurve1FromUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tbZoomsettingsCurve1From
			// 
			tbZoomsettingsCurve1From.Location = new System.Drawing.Point(8, 16);
			tbZoomsettingsCurve1From.Name = "tbZoomsettingsCurve1From";
			tbZoomsettingsCurve1From.Size = new System.Drawing.Size(56, 20);
			tbZoomsettingsCurve1From.TabIndex = 0;
			tbZoomsettingsCurve1From.Text = "From";
			tbZoomsettingsCurve1From.KeyPress += new System.Windows.Forms.KeyPressEventHandler(tbZoomsettingsCurveLength_KeyPress);
			tbZoomsettingsCurve1From.TextChanged += new System.EventHandler(tbZoomsettingsCurve1From_TextChanged);
			// 
			// tbZoomsettingsCurve1To
			// 
			tbZoomsettingsCurve1To.Location = new System.Drawing.Point(8, 40);
			tbZoomsettingsCurve1To.Name = "tbZoomsettingsCurve1To";
			tbZoomsettingsCurve1To.Size = new System.Drawing.Size(56, 20);
			tbZoomsettingsCurve1To.TabIndex = 1;
			tbZoomsettingsCurve1To.Text = "To";
			tbZoomsettingsCurve1To.KeyPress += new System.Windows.Forms.KeyPressEventHandler(tbZoomsettingsCurveLength_KeyPress);
			tbZoomsettingsCurve1To.TextChanged += new System.EventHandler(tbZoomsettingsCurve1To_TextChanged);
			// 
			// btZoomsettingsCancel
			// 
			btZoomsettingsCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btZoomsettingsCancel.Location = new System.Drawing.Point(192, 200);
			btZoomsettingsCancel.Name = "btZoomsettingsCancel";
			btZoomsettingsCancel.Size = new System.Drawing.Size(75, 20);
			btZoomsettingsCancel.TabIndex = 4;
			btZoomsettingsCancel.Text = "Abbruch";
			btZoomsettingsCancel.Click += new System.EventHandler(btZoomsettingsCancel_Click);
			// 
			// btZoomsettingsOK
			// 
			btZoomsettingsOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btZoomsettingsOK.Location = new System.Drawing.Point(104, 200);
			btZoomsettingsOK.Name = "btZoomsettingsOK";
			btZoomsettingsOK.Size = new System.Drawing.Size(75, 20);
			btZoomsettingsOK.TabIndex = 3;
			btZoomsettingsOK.Text = "OK";
			btZoomsettingsOK.Click += new System.EventHandler(btZoomsettingsOK_Click);
			// 
			// lblZoomsettings
			// 
			lblZoomsettings.BackColor = System.Drawing.SystemColors.ActiveCaption;
			lblZoomsettings.Dock = System.Windows.Forms.DockStyle.Top;
			lblZoomsettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettings.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			lblZoomsettings.Location = new System.Drawing.Point(0, 0);
			lblZoomsettings.Name = "lblZoomsettings";
			lblZoomsettings.Size = new System.Drawing.Size(298, 16);
			lblZoomsettings.TabIndex = 5;
			lblZoomsettings.Text = "ZoomSettings";
			// 
			// lblZoomsettingsAmplitudeFrom2
			// 
			lblZoomsettingsAmplitudeFrom2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsAmplitudeFrom2.Location = new System.Drawing.Point(8, 136);
			lblZoomsettingsAmplitudeFrom2.Name = "lblZoomsettingsAmplitudeFrom2";
			lblZoomsettingsAmplitudeFrom2.Size = new System.Drawing.Size(48, 24);
			lblZoomsettingsAmplitudeFrom2.TabIndex = 7;
			lblZoomsettingsAmplitudeFrom2.Text = "From";
			lblZoomsettingsAmplitudeFrom2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblZoomsettingsAmplitudeTo2
			// 
			lblZoomsettingsAmplitudeTo2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblZoomsettingsAmplitudeTo2.Location = new System.Drawing.Point(8, 160);
			lblZoomsettingsAmplitudeTo2.Name = "lblZoomsettingsAmplitudeTo2";
			lblZoomsettingsAmplitudeTo2.Size = new System.Drawing.Size(48, 24);
			lblZoomsettingsAmplitudeTo2.TabIndex = 8;
			lblZoomsettingsAmplitudeTo2.Text = "To";
			lblZoomsettingsAmplitudeTo2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panelLoadFromDevice
			// 
			panelLoadFromDevice.BackColor = System.Drawing.SystemColors.Control;
			panelLoadFromDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panelLoadFromDevice.Controls.Add(cbLoadCurveSelect);
			panelLoadFromDevice.Controls.Add(gbLoadBereich);
			panelLoadFromDevice.Controls.Add(lblLoadCurveSelect);
			panelLoadFromDevice.Controls.Add(btLoadOK);
			panelLoadFromDevice.Controls.Add(lblLoadHeadline);
			panelLoadFromDevice.Controls.Add(btLoadCancel);
			panelLoadFromDevice.Controls.Add(lblLoadNoData);
			panelLoadFromDevice.Location = new System.Drawing.Point(70, 65);
			panelLoadFromDevice.Name = "panelLoadFromDevice";
			panelLoadFromDevice.Size = new System.Drawing.Size(440, 224);
			panelLoadFromDevice.TabIndex = 67;
			panelLoadFromDevice.Visible = false;
			// 
			// cbLoadCurveSelect
			// 
			cbLoadCurveSelect.Location = new System.Drawing.Point(16, 48);
			cbLoadCurveSelect.Name = "cbLoadCurveSelect";
			cbLoadCurveSelect.Size = new System.Drawing.Size(144, 21);
			cbLoadCurveSelect.TabIndex = 0;
			cbLoadCurveSelect.Text = "Kurve 1";
			cbLoadCurveSelect.SelectedIndexChanged += new System.EventHandler(cbLoadCurveSelect_SelectedIndexChanged);
			// 
			// gbLoadBereich
			// 
			gbLoadBereich.Controls.Add(lblLoadTimeStart);
			gbLoadBereich.Controls.Add(lblLoadDateStart);
			gbLoadBereich.Controls.Add(dtpLoadTimeStart);
			gbLoadBereich.Controls.Add(dtpLoadTimeEnd);
			gbLoadBereich.Controls.Add(dtpLoadDateStart);
			gbLoadBereich.Controls.Add(lblLoadTime2);
			gbLoadBereich.Controls.Add(lblLoadTime1);
			gbLoadBereich.Controls.Add(lblLoadDatum2);
			gbLoadBereich.Controls.Add(lblLoadEnd1);
			gbLoadBereich.Controls.Add(lblLoadDatum1);
			gbLoadBereich.Controls.Add(lblLoadStart1);
			gbLoadBereich.Controls.Add(dtpLoadDateEnd);
			gbLoadBereich.Controls.Add(lblLoadDateEnd);
			gbLoadBereich.Controls.Add(lblLoadTimeEnd);
			gbLoadBereich.Controls.Add(lblLoadVerfBereich);
			gbLoadBereich.Controls.Add(lblLoadNoData2);
			gbLoadBereich.Location = new System.Drawing.Point(8, 80);
			gbLoadBereich.Name = "gbLoadBereich";
			gbLoadBereich.Size = new System.Drawing.Size(424, 112);
			gbLoadBereich.TabIndex = 1;
			gbLoadBereich.TabStop = false;
			gbLoadBereich.Text = "Bereich";
			// 
			// lblLoadTimeStart
			// 
			lblLoadTimeStart.BackColor = System.Drawing.SystemColors.Control;
			lblLoadTimeStart.Location = new System.Drawing.Point(344, 64);
			lblLoadTimeStart.Name = "lblLoadTimeStart";
			lblLoadTimeStart.Size = new System.Drawing.Size(72, 16);
			lblLoadTimeStart.TabIndex = 17;
			lblLoadTimeStart.Text = "10:00:00";
			lblLoadTimeStart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadDateStart
			// 
			lblLoadDateStart.BackColor = System.Drawing.SystemColors.Control;
			lblLoadDateStart.Location = new System.Drawing.Point(272, 64);
			lblLoadDateStart.Name = "lblLoadDateStart";
			lblLoadDateStart.Size = new System.Drawing.Size(64, 16);
			lblLoadDateStart.TabIndex = 16;
			lblLoadDateStart.Text = "19.12.2008";
			lblLoadDateStart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dtpLoadTimeStart
			// 
			dtpLoadTimeStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			dtpLoadTimeStart.Location = new System.Drawing.Point(160, 64);
			dtpLoadTimeStart.Name = "dtpLoadTimeStart";
			dtpLoadTimeStart.ShowUpDown = true;
			dtpLoadTimeStart.Size = new System.Drawing.Size(96, 20);
			dtpLoadTimeStart.TabIndex = 1;
			// 
			// dtpLoadTimeEnd
			// 
			dtpLoadTimeEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			dtpLoadTimeEnd.Location = new System.Drawing.Point(160, 88);
			dtpLoadTimeEnd.Name = "dtpLoadTimeEnd";
			dtpLoadTimeEnd.ShowUpDown = true;
			dtpLoadTimeEnd.Size = new System.Drawing.Size(96, 20);
			dtpLoadTimeEnd.TabIndex = 3;
			// 
			// dtpLoadDateStart
			// 
			dtpLoadDateStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			dtpLoadDateStart.Location = new System.Drawing.Point(64, 64);
			dtpLoadDateStart.Name = "dtpLoadDateStart";
			dtpLoadDateStart.Size = new System.Drawing.Size(88, 20);
			dtpLoadDateStart.TabIndex = 0;
			// 
			// lblLoadTime2
			// 
			lblLoadTime2.BackColor = System.Drawing.SystemColors.Control;
			lblLoadTime2.Location = new System.Drawing.Point(344, 40);
			lblLoadTime2.Name = "lblLoadTime2";
			lblLoadTime2.Size = new System.Drawing.Size(56, 16);
			lblLoadTime2.TabIndex = 10;
			lblLoadTime2.Text = "Uhrzeit";
			lblLoadTime2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadTime1
			// 
			lblLoadTime1.BackColor = System.Drawing.SystemColors.Control;
			lblLoadTime1.Location = new System.Drawing.Point(160, 40);
			lblLoadTime1.Name = "lblLoadTime1";
			lblLoadTime1.Size = new System.Drawing.Size(96, 16);
			lblLoadTime1.TabIndex = 9;
			lblLoadTime1.Text = "Uhrzeit";
			lblLoadTime1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadDatum2
			// 
			lblLoadDatum2.BackColor = System.Drawing.SystemColors.Control;
			lblLoadDatum2.Location = new System.Drawing.Point(272, 40);
			lblLoadDatum2.Name = "lblLoadDatum2";
			lblLoadDatum2.Size = new System.Drawing.Size(64, 16);
			lblLoadDatum2.TabIndex = 8;
			lblLoadDatum2.Text = "Datum";
			lblLoadDatum2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadEnd1
			// 
			lblLoadEnd1.BackColor = System.Drawing.SystemColors.Control;
			lblLoadEnd1.Location = new System.Drawing.Point(8, 88);
			lblLoadEnd1.Name = "lblLoadEnd1";
			lblLoadEnd1.Size = new System.Drawing.Size(48, 16);
			lblLoadEnd1.TabIndex = 7;
			lblLoadEnd1.Text = "Ende";
			lblLoadEnd1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadDatum1
			// 
			lblLoadDatum1.BackColor = System.Drawing.SystemColors.Control;
			lblLoadDatum1.Location = new System.Drawing.Point(64, 40);
			lblLoadDatum1.Name = "lblLoadDatum1";
			lblLoadDatum1.Size = new System.Drawing.Size(88, 16);
			lblLoadDatum1.TabIndex = 8;
			lblLoadDatum1.Text = "Datum";
			lblLoadDatum1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadStart1
			// 
			lblLoadStart1.BackColor = System.Drawing.SystemColors.Control;
			lblLoadStart1.Location = new System.Drawing.Point(8, 64);
			lblLoadStart1.Name = "lblLoadStart1";
			lblLoadStart1.Size = new System.Drawing.Size(48, 16);
			lblLoadStart1.TabIndex = 7;
			lblLoadStart1.Text = "Anfang";
			lblLoadStart1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dtpLoadDateEnd
			// 
			dtpLoadDateEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			dtpLoadDateEnd.Location = new System.Drawing.Point(64, 88);
			dtpLoadDateEnd.Name = "dtpLoadDateEnd";
			dtpLoadDateEnd.Size = new System.Drawing.Size(88, 20);
			dtpLoadDateEnd.TabIndex = 2;
			// 
			// lblLoadDateEnd
			// 
			lblLoadDateEnd.BackColor = System.Drawing.SystemColors.Control;
			lblLoadDateEnd.Location = new System.Drawing.Point(272, 88);
			lblLoadDateEnd.Name = "lblLoadDateEnd";
			lblLoadDateEnd.Size = new System.Drawing.Size(64, 16);
			lblLoadDateEnd.TabIndex = 16;
			lblLoadDateEnd.Text = "19.12.2008";
			lblLoadDateEnd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadTimeEnd
			// 
			lblLoadTimeEnd.BackColor = System.Drawing.SystemColors.Control;
			lblLoadTimeEnd.Location = new System.Drawing.Point(344, 88);
			lblLoadTimeEnd.Name = "lblLoadTimeEnd";
			lblLoadTimeEnd.Size = new System.Drawing.Size(72, 16);
			lblLoadTimeEnd.TabIndex = 17;
			lblLoadTimeEnd.Text = "11:59:59 AM";
			lblLoadTimeEnd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadVerfBereich
			// 
			lblLoadVerfBereich.BackColor = System.Drawing.SystemColors.Control;
			lblLoadVerfBereich.Location = new System.Drawing.Point(272, 16);
			lblLoadVerfBereich.Name = "lblLoadVerfBereich";
			lblLoadVerfBereich.Size = new System.Drawing.Size(128, 16);
			lblLoadVerfBereich.TabIndex = 7;
			lblLoadVerfBereich.Text = "Verfügbarer Bereich";
			lblLoadVerfBereich.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLoadNoData2
			// 
			lblLoadNoData2.Location = new System.Drawing.Point(8, 16);
			lblLoadNoData2.Name = "lblLoadNoData2";
			lblLoadNoData2.Size = new System.Drawing.Size(256, 21);
			lblLoadNoData2.TabIndex = 18;
			lblLoadNoData2.Text = "keine Daten vorhanden";
			lblLoadNoData2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblLoadNoData2.Visible = false;
			// 
			// lblLoadCurveSelect
			// 
			lblLoadCurveSelect.BackColor = System.Drawing.SystemColors.Control;
			lblLoadCurveSelect.Location = new System.Drawing.Point(16, 24);
			lblLoadCurveSelect.Name = "lblLoadCurveSelect";
			lblLoadCurveSelect.Size = new System.Drawing.Size(144, 16);
			lblLoadCurveSelect.TabIndex = 6;
			lblLoadCurveSelect.Text = "Kurvenauswahl";
			lblLoadCurveSelect.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btLoadOK
			// 
			btLoadOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btLoadOK.Location = new System.Drawing.Point(264, 200);
			btLoadOK.Name = "btLoadOK";
			btLoadOK.Size = new System.Drawing.Size(75, 20);
			btLoadOK.TabIndex = 2;
			btLoadOK.Text = "OK";
			btLoadOK.Click += new System.EventHandler(btLoadOK_Click);
			// 
			// lblLoadHeadline
			// 
			lblLoadHeadline.BackColor = System.Drawing.SystemColors.ActiveCaption;
			lblLoadHeadline.Dock = System.Windows.Forms.DockStyle.Top;
			lblLoadHeadline.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			lblLoadHeadline.Location = new System.Drawing.Point(0, 0);
			lblLoadHeadline.Name = "lblLoadHeadline";
			lblLoadHeadline.Size = new System.Drawing.Size(438, 16);
			lblLoadHeadline.TabIndex = 3;
			lblLoadHeadline.Text = "Aufzeichnung aus dem Gerät laden";
			// 
			// btLoadCancel
			// 
			btLoadCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btLoadCancel.Location = new System.Drawing.Point(352, 200);
			btLoadCancel.Name = "btLoadCancel";
			btLoadCancel.Size = new System.Drawing.Size(75, 20);
			btLoadCancel.TabIndex = 3;
			btLoadCancel.Text = "Abbruch";
			btLoadCancel.Click += new System.EventHandler(btLoadCancel_Click);
			// 
			// lblLoadNoData
			// 
			lblLoadNoData.Location = new System.Drawing.Point(168, 48);
			lblLoadNoData.Name = "lblLoadNoData";
			lblLoadNoData.Size = new System.Drawing.Size(256, 21);
			lblLoadNoData.TabIndex = 18;
			lblLoadNoData.Text = "keine Daten vorhanden";
			lblLoadNoData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblLoadNoData.Visible = false;
			// 
			// panelNote
			// 
			panelNote.BackColor = System.Drawing.SystemColors.Control;
			panelNote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panelNote.Controls.Add(lblInfoDevTag);
			panelNote.Controls.Add(lblInfoDevTagVal);
			panelNote.Controls.Add(lblInfoDevName);
			panelNote.Controls.Add(lblInfoDevNameVal);
			panelNote.Controls.Add(lblInfoDevSnVal);
			panelNote.Controls.Add(lblInfoDevSn);
			panelNote.Controls.Add(btInfoOK);
			panelNote.Controls.Add(lblInfoName7);
			panelNote.Controls.Add(lblInfoValue7);
			panelNote.Controls.Add(lblInfoName6);
			panelNote.Controls.Add(lblInfoValue6);
			panelNote.Controls.Add(lblInfoValue8);
			panelNote.Controls.Add(lblInfoName8);
			panelNote.Controls.Add(lblInfoName9);
			panelNote.Controls.Add(lblInfoValue9);
			panelNote.Controls.Add(lblInfoValue10);
			panelNote.Controls.Add(lblInfoName10);
			panelNote.Controls.Add(lblInfoName2);
			panelNote.Controls.Add(lblInfoValue2);
			panelNote.Controls.Add(lblInfoName1);
			panelNote.Controls.Add(lblNote);
			panelNote.Controls.Add(lblInfoValue1);
			panelNote.Controls.Add(lblInfoValue3);
			panelNote.Controls.Add(lblInfoName3);
			panelNote.Controls.Add(lblInfoName4);
			panelNote.Controls.Add(lblInfoValue4);
			panelNote.Controls.Add(lblInfoValue5);
			panelNote.Controls.Add(lblInfoName5);
			panelNote.Controls.Add(lblRecordEnd);
			panelNote.Controls.Add(lblRecordEndVal);
			panelNote.Controls.Add(lblRecordBegin);
			panelNote.Controls.Add(lblRecordBeginVal);
			panelNote.Controls.Add(lblInfoValueAll);
			panelNote.Controls.Add(lblInfoNameAll);
			panelNote.Location = new System.Drawing.Point(70, 65);
			panelNote.Name = "panelNote";
			panelNote.Size = new System.Drawing.Size(385, 312);
			panelNote.TabIndex = 66;
			panelNote.Visible = false;
			// 
			// lblInfoDevTag
			// 
			lblInfoDevTag.BackColor = System.Drawing.SystemColors.Control;
			lblInfoDevTag.Location = new System.Drawing.Point(8, 56);
			lblInfoDevTag.Name = "lblInfoDevTag";
			lblInfoDevTag.Size = new System.Drawing.Size(184, 16);
			lblInfoDevTag.TabIndex = 24;
			// 
			// lblInfoDevTagVal
			// 
			lblInfoDevTagVal.BackColor = System.Drawing.SystemColors.Control;
			lblInfoDevTagVal.Location = new System.Drawing.Point(192, 56);
			lblInfoDevTagVal.Name = "lblInfoDevTagVal";
			lblInfoDevTagVal.Size = new System.Drawing.Size(192, 16);
			lblInfoDevTagVal.TabIndex = 22;
			// 
			// lblInfoDevName
			// 
			lblInfoDevName.BackColor = System.Drawing.SystemColors.Control;
			lblInfoDevName.Location = new System.Drawing.Point(8, 40);
			lblInfoDevName.Name = "lblInfoDevName";
			lblInfoDevName.Size = new System.Drawing.Size(184, 16);
			lblInfoDevName.TabIndex = 19;
			// 
			// lblInfoDevNameVal
			// 
			lblInfoDevNameVal.BackColor = System.Drawing.SystemColors.Control;
			lblInfoDevNameVal.Location = new System.Drawing.Point(192, 40);
			lblInfoDevNameVal.Name = "lblInfoDevNameVal";
			lblInfoDevNameVal.Size = new System.Drawing.Size(192, 16);
			lblInfoDevNameVal.TabIndex = 20;
			// 
			// lblInfoDevSnVal
			// 
			lblInfoDevSnVal.BackColor = System.Drawing.SystemColors.Control;
			lblInfoDevSnVal.Location = new System.Drawing.Point(192, 24);
			lblInfoDevSnVal.Name = "lblInfoDevSnVal";
			lblInfoDevSnVal.Size = new System.Drawing.Size(192, 16);
			lblInfoDevSnVal.TabIndex = 21;
			// 
			// lblInfoDevSn
			// 
			lblInfoDevSn.BackColor = System.Drawing.SystemColors.Control;
			lblInfoDevSn.Location = new System.Drawing.Point(8, 24);
			lblInfoDevSn.Name = "lblInfoDevSn";
			lblInfoDevSn.Size = new System.Drawing.Size(184, 16);
			lblInfoDevSn.TabIndex = 23;
			// 
			// btInfoOK
			// 
			btInfoOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btInfoOK.Location = new System.Drawing.Point(296, 288);
			btInfoOK.Name = "btInfoOK";
			btInfoOK.Size = new System.Drawing.Size(75, 20);
			btInfoOK.TabIndex = 4;
			btInfoOK.Text = "OK";
			btInfoOK.Click += new System.EventHandler(btInfoOK_Click);
			// 
			// lblInfoName7
			// 
			lblInfoName7.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName7.Location = new System.Drawing.Point(8, 216);
			lblInfoName7.Name = "lblInfoName7";
			lblInfoName7.Size = new System.Drawing.Size(184, 16);
			lblInfoName7.TabIndex = 15;
			// 
			// lblInfoValue7
			// 
			lblInfoValue7.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue7.Location = new System.Drawing.Point(192, 216);
			lblInfoValue7.Name = "lblInfoValue7";
			lblInfoValue7.Size = new System.Drawing.Size(192, 16);
			lblInfoValue7.TabIndex = 14;
			// 
			// lblInfoName6
			// 
			lblInfoName6.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName6.Location = new System.Drawing.Point(8, 200);
			lblInfoName6.Name = "lblInfoName6";
			lblInfoName6.Size = new System.Drawing.Size(184, 16);
			lblInfoName6.TabIndex = 9;
			// 
			// lblInfoValue6
			// 
			lblInfoValue6.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue6.Location = new System.Drawing.Point(192, 200);
			lblInfoValue6.Name = "lblInfoValue6";
			lblInfoValue6.Size = new System.Drawing.Size(192, 16);
			lblInfoValue6.TabIndex = 10;
			// 
			// lblInfoValue8
			// 
			lblInfoValue8.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue8.Location = new System.Drawing.Point(192, 232);
			lblInfoValue8.Name = "lblInfoValue8";
			lblInfoValue8.Size = new System.Drawing.Size(192, 16);
			lblInfoValue8.TabIndex = 13;
			// 
			// lblInfoName8
			// 
			lblInfoName8.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName8.Location = new System.Drawing.Point(8, 232);
			lblInfoName8.Name = "lblInfoName8";
			lblInfoName8.Size = new System.Drawing.Size(184, 16);
			lblInfoName8.TabIndex = 18;
			// 
			// lblInfoName9
			// 
			lblInfoName9.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName9.Location = new System.Drawing.Point(8, 248);
			lblInfoName9.Name = "lblInfoName9";
			lblInfoName9.Size = new System.Drawing.Size(184, 16);
			lblInfoName9.TabIndex = 17;
			// 
			// lblInfoValue9
			// 
			lblInfoValue9.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue9.Location = new System.Drawing.Point(192, 248);
			lblInfoValue9.Name = "lblInfoValue9";
			lblInfoValue9.Size = new System.Drawing.Size(192, 16);
			lblInfoValue9.TabIndex = 12;
			// 
			// lblInfoValue10
			// 
			lblInfoValue10.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue10.Location = new System.Drawing.Point(192, 264);
			lblInfoValue10.Name = "lblInfoValue10";
			lblInfoValue10.Size = new System.Drawing.Size(192, 16);
			lblInfoValue10.TabIndex = 11;
			// 
			// lblInfoName10
			// 
			lblInfoName10.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName10.Location = new System.Drawing.Point(8, 264);
			lblInfoName10.Name = "lblInfoName10";
			lblInfoName10.Size = new System.Drawing.Size(184, 16);
			lblInfoName10.TabIndex = 16;
			// 
			// lblInfoName2
			// 
			lblInfoName2.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName2.Location = new System.Drawing.Point(8, 136);
			lblInfoName2.Name = "lblInfoName2";
			lblInfoName2.Size = new System.Drawing.Size(184, 16);
			lblInfoName2.TabIndex = 8;
			// 
			// lblInfoValue2
			// 
			lblInfoValue2.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue2.Location = new System.Drawing.Point(192, 136);
			lblInfoValue2.Name = "lblInfoValue2";
			lblInfoValue2.Size = new System.Drawing.Size(192, 16);
			lblInfoValue2.TabIndex = 7;
			// 
			// lblInfoName1
			// 
			lblInfoName1.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName1.Location = new System.Drawing.Point(8, 120);
			lblInfoName1.Name = "lblInfoName1";
			lblInfoName1.Size = new System.Drawing.Size(184, 16);
			lblInfoName1.TabIndex = 6;
			// 
			// lblNote
			// 
			lblNote.BackColor = System.Drawing.SystemColors.ActiveCaption;
			lblNote.Dock = System.Windows.Forms.DockStyle.Top;
			lblNote.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			lblNote.Location = new System.Drawing.Point(0, 0);
			lblNote.Name = "lblNote";
			lblNote.Size = new System.Drawing.Size(383, 16);
			lblNote.TabIndex = 3;
			lblNote.Text = "Info";
			// 
			// lblInfoValue1
			// 
			lblInfoValue1.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue1.Location = new System.Drawing.Point(192, 120);
			lblInfoValue1.Name = "lblInfoValue1";
			lblInfoValue1.Size = new System.Drawing.Size(192, 16);
			lblInfoValue1.TabIndex = 6;
			// 
			// lblInfoValue3
			// 
			lblInfoValue3.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue3.Location = new System.Drawing.Point(192, 152);
			lblInfoValue3.Name = "lblInfoValue3";
			lblInfoValue3.Size = new System.Drawing.Size(192, 16);
			lblInfoValue3.TabIndex = 7;
			// 
			// lblInfoName3
			// 
			lblInfoName3.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName3.Location = new System.Drawing.Point(8, 152);
			lblInfoName3.Name = "lblInfoName3";
			lblInfoName3.Size = new System.Drawing.Size(184, 16);
			lblInfoName3.TabIndex = 8;
			// 
			// lblInfoName4
			// 
			lblInfoName4.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName4.Location = new System.Drawing.Point(8, 168);
			lblInfoName4.Name = "lblInfoName4";
			lblInfoName4.Size = new System.Drawing.Size(184, 16);
			lblInfoName4.TabIndex = 8;
			// 
			// lblInfoValue4
			// 
			lblInfoValue4.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue4.Location = new System.Drawing.Point(192, 168);
			lblInfoValue4.Name = "lblInfoValue4";
			lblInfoValue4.Size = new System.Drawing.Size(192, 16);
			lblInfoValue4.TabIndex = 7;
			// 
			// lblInfoValue5
			// 
			lblInfoValue5.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValue5.Location = new System.Drawing.Point(192, 184);
			lblInfoValue5.Name = "lblInfoValue5";
			lblInfoValue5.Size = new System.Drawing.Size(192, 16);
			lblInfoValue5.TabIndex = 7;
			// 
			// lblInfoName5
			// 
			lblInfoName5.BackColor = System.Drawing.SystemColors.Control;
			lblInfoName5.Location = new System.Drawing.Point(8, 184);
			lblInfoName5.Name = "lblInfoName5";
			lblInfoName5.Size = new System.Drawing.Size(184, 16);
			lblInfoName5.TabIndex = 8;
			// 
			// lblRecordEnd
			// 
			lblRecordEnd.BackColor = System.Drawing.SystemColors.Control;
			lblRecordEnd.Location = new System.Drawing.Point(8, 88);
			lblRecordEnd.Name = "lblRecordEnd";
			lblRecordEnd.Size = new System.Drawing.Size(184, 16);
			lblRecordEnd.TabIndex = 24;
			// 
			// lblRecordEndVal
			// 
			lblRecordEndVal.BackColor = System.Drawing.SystemColors.Control;
			lblRecordEndVal.Location = new System.Drawing.Point(192, 88);
			lblRecordEndVal.Name = "lblRecordEndVal";
			lblRecordEndVal.Size = new System.Drawing.Size(192, 16);
			lblRecordEndVal.TabIndex = 22;
			// 
			// lblRecordBegin
			// 
			lblRecordBegin.BackColor = System.Drawing.SystemColors.Control;
			lblRecordBegin.Location = new System.Drawing.Point(8, 72);
			lblRecordBegin.Name = "lblRecordBegin";
			lblRecordBegin.Size = new System.Drawing.Size(184, 16);
			lblRecordBegin.TabIndex = 19;
			// 
			// lblRecordBeginVal
			// 
			lblRecordBeginVal.BackColor = System.Drawing.SystemColors.Control;
			lblRecordBeginVal.Location = new System.Drawing.Point(192, 72);
			lblRecordBeginVal.Name = "lblRecordBeginVal";
			lblRecordBeginVal.Size = new System.Drawing.Size(192, 16);
			lblRecordBeginVal.TabIndex = 20;
			// 
			// lblInfoValueAll
			// 
			lblInfoValueAll.BackColor = System.Drawing.SystemColors.Control;
			lblInfoValueAll.Location = new System.Drawing.Point(192, 24);
			lblInfoValueAll.Name = "lblInfoValueAll";
			lblInfoValueAll.Size = new System.Drawing.Size(192, 184);
			lblInfoValueAll.TabIndex = 26;
			lblInfoValueAll.Visible = false;
			// 
			// lblInfoNameAll
			// 
			lblInfoNameAll.BackColor = System.Drawing.SystemColors.Control;
			lblInfoNameAll.Location = new System.Drawing.Point(8, 24);
			lblInfoNameAll.Name = "lblInfoNameAll";
			lblInfoNameAll.Size = new System.Drawing.Size(184, 184);
			lblInfoNameAll.TabIndex = 25;
			lblInfoNameAll.Visible = false;
			// 
			// lblDatum
			// 
			lblDatum.BackColor = System.Drawing.Color.White;
			lblDatum.Location = new System.Drawing.Point(8, 10);
			lblDatum.Name = "lblDatum";
			lblDatum.Size = new System.Drawing.Size(85, 25);
			lblDatum.TabIndex = 62;
			lblDatum.Text = "lblDatum";
			lblDatum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lblDatum.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// lblFile
			// 
			lblFile.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			lblFile.BackColor = System.Drawing.Color.White;
			lblFile.Location = new System.Drawing.Point(5, 535);
			lblFile.Name = "lblFile";
			lblFile.Size = new System.Drawing.Size(705, 15);
			lblFile.TabIndex = 63;
			lblFile.Text = "lblFile";
			lblFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblFile.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// vScrollBar1
			// 
			vScrollBar1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			vScrollBar1.Cursor = System.Windows.Forms.Cursors.NoMoveVert;
			vScrollBar1.Location = new System.Drawing.Point(5, 55);
			vScrollBar1.Name = "vScrollBar1";
			vScrollBar1.Size = new System.Drawing.Size(15, 425);
			vScrollBar1.TabIndex = 53;
			vScrollBar1.MouseEnter += new System.EventHandler(scrollBars_MouseEnter);
			vScrollBar1.KeyUp += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyUp);
			vScrollBar1.KeyDown += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyDown);
			vScrollBar1.MouseLeave += new System.EventHandler(scrollBars_MouseLeave);
			vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(vScrollBar1_Scroll);
			// 
			// vScrollBar2
			// 
			vScrollBar2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			vScrollBar2.Cursor = System.Windows.Forms.Cursors.NoMoveVert;
			vScrollBar2.Location = new System.Drawing.Point(705, 55);
			vScrollBar2.Name = "vScrollBar2";
			vScrollBar2.Size = new System.Drawing.Size(15, 425);
			vScrollBar2.TabIndex = 65;
			vScrollBar2.MouseEnter += new System.EventHandler(scrollBars_MouseEnter);
			vScrollBar2.KeyUp += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyUp);
			vScrollBar2.KeyDown += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyDown);
			vScrollBar2.MouseLeave += new System.EventHandler(scrollBars_MouseLeave);
			vScrollBar2.Scroll += new System.Windows.Forms.ScrollEventHandler(vScrollBar2_Scroll);
			// 
			// contextMenu1
			// 
			contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				miZoomSettings,
				miZoomIn,
				miZoomOut,
				miUnzoom,
				miSeparatorZoom,
				miFile,
				miLoadFromDevice,
				miSeparatorFile,
				miCurve1,
				miCurve2,
				miSeparatorCurve,
				miCenterCurve1,
				miCenterCurve2,
				miSeparatorCenter,
				miPrint,
				miInfo});
			// 
			// miZoomSettings
			// 
			miZoomSettings.Index = 0;
			miZoomSettings.Text = "Zoomeinstellungen";
			miZoomSettings.Click += new System.EventHandler(miZoomSettings_Click);
			// 
			// miZoomIn
			// 
			miZoomIn.Index = 1;
			miZoomIn.Text = "Zoom +";
			miZoomIn.Click += new System.EventHandler(btZoomIn_Click);
			// 
			// miZoomOut
			// 
			miZoomOut.Index = 2;
			miZoomOut.Text = "Zoom -";
			miZoomOut.Click += new System.EventHandler(btZoomOut_Click);
			// 
			// miUnzoom
			// 
			miUnzoom.Index = 3;
			miUnzoom.Text = "Unzoom";
			miUnzoom.Click += new System.EventHandler(bt100Percent_Click);
			// 
			// miSeparatorZoom
			// 
			miSeparatorZoom.Index = 4;
			miSeparatorZoom.Text = "-";
			// 
			// miFile
			// 
			miFile.Index = 5;
			miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				miFileNew,
				miFileLoad,
				miFileSave});
			miFile.Text = "Datei";
			// 
			// miFileNew
			// 
			miFileNew.Index = 0;
			miFileNew.Text = "Neu";
			miFileNew.Click += new System.EventHandler(miFileNew_Click);
			// 
			// miFileLoad
			// 
			miFileLoad.Index = 1;
			miFileLoad.Text = "Laden";
			miFileLoad.Click += new System.EventHandler(miFileLoad_Click);
			// 
			// miFileSave
			// 
			miFileSave.Index = 2;
			miFileSave.Text = "Speichern unter";
			miFileSave.Click += new System.EventHandler(miFileSave_Click);
			// 
			// miLoadFromDevice
			// 
			miLoadFromDevice.Enabled = false;
			miLoadFromDevice.Index = 6;
			miLoadFromDevice.Text = "Aus dem Gerät laden";
			miLoadFromDevice.Click += new System.EventHandler(miLoadFromDevice_Click);
			// 
			// miSeparatorFile
			// 
			miSeparatorFile.Index = 7;
			miSeparatorFile.Text = "-";
			// 
			// miCurve1
			// 
			miCurve1.Index = 8;
			miCurve1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				menuItem14,
				menuItem15,
				menuItem16,
				menuItem17,
				menuItem18,
				menuItem1});
			miCurve1.Text = "1. Kurve";
			miCurve1.Click += new System.EventHandler(miCurve1_Click);
			// 
			// menuItem14
			// 
			menuItem14.Checked = true;
			menuItem14.Index = 0;
			menuItem14.Text = "Sensorwert";
			// 
			// menuItem15
			// 
			menuItem15.Index = 1;
			menuItem15.Text = "Prozent";
			// 
			// menuItem16
			// 
			menuItem16.Index = 2;
			menuItem16.Text = "Lin-Prozent";
			// 
			// menuItem17
			// 
			menuItem17.Index = 3;
			menuItem17.Text = "Skaliert";
			// 
			// menuItem18
			// 
			menuItem18.Index = 4;
			menuItem18.Text = "Stromausgang";
			// 
			// menuItem1
			// 
			menuItem1.Index = 5;
			menuItem1.Text = "Relais 99";
			// 
			// miCurve2
			// 
			miCurve2.Index = 9;
			miCurve2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				menuItem9,
				menuItem10,
				menuItem11,
				menuItem12,
				menuItem13,
				menuItem2});
			miCurve2.Text = "2. Kurve";
			miCurve2.Visible = false;
			miCurve2.Click += new System.EventHandler(miCurve2_Click);
			// 
			// menuItem9
			// 
			menuItem9.Index = 0;
			menuItem9.Text = "Sensorwert";
			// 
			// menuItem10
			// 
			menuItem10.Checked = true;
			menuItem10.Index = 1;
			menuItem10.Text = "Prozent";
			// 
			// menuItem11
			// 
			menuItem11.Index = 2;
			menuItem11.Text = "Lin-Prozent";
			// 
			// menuItem12
			// 
			menuItem12.Index = 3;
			menuItem12.Text = "Skaliert";
			// 
			// menuItem13
			// 
			menuItem13.Index = 4;
			menuItem13.Text = "Stromausgang";
			// 
			// menuItem2
			// 
			menuItem2.Index = 5;
			menuItem2.Text = "Relais 80";
			// 
			// miSeparatorCurve
			// 
			miSeparatorCurve.Index = 10;
			miSeparatorCurve.Text = "-";
			// 
			// miCenterCurve1
			// 
			miCenterCurve1.Index = 11;
			miCenterCurve1.Text = "Zentrieren 1. Kurve";
			miCenterCurve1.Click += new System.EventHandler(miCenterCurve1_Click);
			// 
			// miCenterCurve2
			// 
			miCenterCurve2.Index = 12;
			miCenterCurve2.Text = "Zentrieren 2. Kurve";
			miCenterCurve2.Visible = false;
			miCenterCurve2.Click += new System.EventHandler(miCenterCurve2_Click);
			// 
			// miSeparatorCenter
			// 
			miSeparatorCenter.Index = 13;
			miSeparatorCenter.Text = "-";
			// 
			// miPrint
			// 
			miPrint.Index = 14;
			miPrint.Text = "Ansicht drucken";
			miPrint.Click += new System.EventHandler(miPrint_Click);
			// 
			// miInfo
			// 
			miInfo.Index = 15;
			miInfo.Text = "Info";
			miInfo.Click += new System.EventHandler(miInfo_Click);
			// 
			// timerShowContextMenu
			// 
			timerShowContextMenu.Interval = 250;
			timerShowContextMenu.Tick += new System.EventHandler(timerShowContextMenu_Tick);
			// 
			// lblSelDate
			// 
			lblSelDate.BackColor = System.Drawing.Color.Transparent;
			lblSelDate.Location = new System.Drawing.Point(220, 35);
			lblSelDate.Name = "lblSelDate";
			lblSelDate.Size = new System.Drawing.Size(95, 15);
			lblSelDate.TabIndex = 66;
			lblSelDate.Text = "Datum";
			lblSelDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lblSelDate.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// lblSelYVal
			// 
			lblSelYVal.BackColor = System.Drawing.Color.Transparent;
			lblSelYVal.Location = new System.Drawing.Point(315, 35);
			lblSelYVal.Name = "lblSelYVal";
			lblSelYVal.Size = new System.Drawing.Size(165, 15);
			lblSelYVal.TabIndex = 66;
			lblSelYVal.Text = "Wert Kurve 1";
			lblSelYVal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblSelYVal.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// lblSelY2Val
			// 
			lblSelY2Val.BackColor = System.Drawing.Color.Transparent;
			lblSelY2Val.Location = new System.Drawing.Point(315, 50);
			lblSelY2Val.Name = "lblSelY2Val";
			lblSelY2Val.Size = new System.Drawing.Size(165, 15);
			lblSelY2Val.TabIndex = 66;
			lblSelY2Val.Text = "Wert Kurve 2";
			lblSelY2Val.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblSelY2Val.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// lblSelTime
			// 
			lblSelTime.BackColor = System.Drawing.Color.Transparent;
			lblSelTime.Location = new System.Drawing.Point(220, 50);
			lblSelTime.Name = "lblSelTime";
			lblSelTime.Size = new System.Drawing.Size(95, 15);
			lblSelTime.TabIndex = 67;
			lblSelTime.Text = "Uhrzeit";
			lblSelTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lblSelTime.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// timerNoDblClick
			// 
			timerNoDblClick.Interval = 250;
			timerNoDblClick.Tick += new System.EventHandler(timerNoDblClick_Tick);
			// 
			// panelProgress
			// 
			panelProgress.BackColor = System.Drawing.Color.White;
			panelProgress.BackgroundImage = (System.Drawing.Image)resources.GetObject("panelProgress.BackgroundImage");
			panelProgress.Location = new System.Drawing.Point(264, 10);
			panelProgress.Name = "panelProgress";
			panelProgress.Size = new System.Drawing.Size(221, 21);
			panelProgress.TabIndex = 68;
			panelProgress.Paint += new System.Windows.Forms.PaintEventHandler(panelProgress_Paint);
			panelProgress.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// timerScrollWoData
			// 
			timerScrollWoData.Interval = 5000;
			timerScrollWoData.Tick += new System.EventHandler(timerScrollWoData_Tick);
			// 
			// labelYMst
			// 
			labelYMst.BackColor = System.Drawing.Color.Transparent;
			labelYMst.Location = new System.Drawing.Point(25, 35);
			labelYMst.Name = "labelYMst";
			labelYMst.Size = new System.Drawing.Size(140, 15);
			labelYMst.TabIndex = 70;
			labelYMst.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labelYMst.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// labelY2Mst
			// 
			labelY2Mst.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			labelY2Mst.BackColor = System.Drawing.Color.Transparent;
			labelY2Mst.Location = new System.Drawing.Point(560, 35);
			labelY2Mst.Name = "labelY2Mst";
			labelY2Mst.Size = new System.Drawing.Size(140, 15);
			labelY2Mst.TabIndex = 71;
			labelY2Mst.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			labelY2Mst.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// lblToolTip
			// 
			lblToolTip.AutoSize = true;
			lblToolTip.BackColor = System.Drawing.SystemColors.Control;
			lblToolTip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			lblToolTip.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			lblToolTip.Location = new System.Drawing.Point(665, 5);
			lblToolTip.Name = "lblToolTip";
			lblToolTip.Size = new System.Drawing.Size(56, 19);
			lblToolTip.TabIndex = 74;
			lblToolTip.Text = "lblToolTip";
			lblToolTip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lblToolTip.Visible = false;
			// 
			// timerToolTip
			// 
			timerToolTip.Tick += new System.EventHandler(timerToolTip_Tick);
			// 
			// pictureNamurStatus
			// 
			pictureNamurStatus.BackColor = System.Drawing.Color.Transparent;
			pictureNamurStatus.Location = new System.Drawing.Point(165, 40);
			pictureNamurStatus.Name = "pictureNamurStatus";
			pictureNamurStatus.Size = new System.Drawing.Size(16, 16);
			pictureNamurStatus.TabIndex = 75;
			pictureNamurStatus.TabStop = false;
			pictureNamurStatus.Visible = false;
			pictureNamurStatus.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// lblNamurStatus
			// 
			lblNamurStatus.BackColor = System.Drawing.Color.Transparent;
			lblNamurStatus.Location = new System.Drawing.Point(181, 40);
			lblNamurStatus.Name = "lblNamurStatus";
			lblNamurStatus.Size = new System.Drawing.Size(39, 16);
			lblNamurStatus.TabIndex = 76;
			lblNamurStatus.Text = "W 999";
			lblNamurStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblNamurStatus.Visible = false;
			lblNamurStatus.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// buttonKeyControls
			// 
			buttonKeyControls.BackColor = System.Drawing.SystemColors.Highlight;
			buttonKeyControls.Location = new System.Drawing.Point(75, 75);
			buttonKeyControls.Name = "buttonKeyControls";
			buttonKeyControls.Size = new System.Drawing.Size(35, 10);
			buttonKeyControls.TabIndex = 78;
			buttonKeyControls.Text = "button1";
			buttonKeyControls.KeyUp += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyUp);
			buttonKeyControls.KeyDown += new System.Windows.Forms.KeyEventHandler(controlsPanelBitmap_KeyDown);
			// 
			// panelBtLoad
			// 
			panelBtLoad.BackgroundImage = (System.Drawing.Image)resources.GetObject("panelBtLoad.BackgroundImage");
			panelBtLoad.Controls.Add(btLoadFromDevice);
			panelBtLoad.Location = new System.Drawing.Point(224, 10);
			panelBtLoad.Name = "panelBtLoad";
			panelBtLoad.Size = new System.Drawing.Size(21, 21);
			panelBtLoad.TabIndex = 79;
			panelBtLoad.Visible = false;
			panelBtLoad.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// btLoadFromDevice
			// 
			btLoadFromDevice.BackColor = System.Drawing.Color.Transparent;
			btLoadFromDevice.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			btLoadFromDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			btLoadFromDevice.ForeColor = System.Drawing.Color.Transparent;
			btLoadFromDevice.Image = (System.Drawing.Image)resources.GetObject("btLoadFromDevice.Image");
			btLoadFromDevice.Location = new System.Drawing.Point(1, 1);
			btLoadFromDevice.Name = "btLoadFromDevice";
			btLoadFromDevice.Size = new System.Drawing.Size(18, 18);
			btLoadFromDevice.TabIndex = 80;
			btLoadFromDevice.Click += new System.EventHandler(miLoadFromDevice_Click);
			btLoadFromDevice.MouseHover += new System.EventHandler(bt_MouseHover);
			btLoadFromDevice.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			btLoadFromDevice.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// panelLoadFromDeviceNoData
			// 
			panelLoadFromDeviceNoData.BackColor = System.Drawing.SystemColors.Control;
			panelLoadFromDeviceNoData.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panelLoadFromDeviceNoData.Controls.Add(lblLoadNoDataNoData);
			panelLoadFromDeviceNoData.Controls.Add(btLoadOKNoData);
			panelLoadFromDeviceNoData.Controls.Add(lblLoadHeadlineNoData);
			panelLoadFromDeviceNoData.Controls.Add(btLoadCancelNoData);
			panelLoadFromDeviceNoData.Location = new System.Drawing.Point(70, 65);
			panelLoadFromDeviceNoData.Name = "panelLoadFromDeviceNoData";
			panelLoadFromDeviceNoData.Size = new System.Drawing.Size(440, 72);
			panelLoadFromDeviceNoData.TabIndex = 68;
			panelLoadFromDeviceNoData.Visible = false;
			// 
			// lblLoadNoDataNoData
			// 
			lblLoadNoDataNoData.Location = new System.Drawing.Point(16, 24);
			lblLoadNoDataNoData.Name = "lblLoadNoDataNoData";
			lblLoadNoDataNoData.Size = new System.Drawing.Size(408, 21);
			lblLoadNoDataNoData.TabIndex = 19;
			lblLoadNoDataNoData.Text = "keine Daten vorhanden";
			lblLoadNoDataNoData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblLoadNoDataNoData.Visible = false;
			// 
			// btLoadOKNoData
			// 
			btLoadOKNoData.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			btLoadOKNoData.Enabled = false;
			btLoadOKNoData.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btLoadOKNoData.Location = new System.Drawing.Point(264, 48);
			btLoadOKNoData.Name = "btLoadOKNoData";
			btLoadOKNoData.Size = new System.Drawing.Size(75, 20);
			btLoadOKNoData.TabIndex = 2;
			btLoadOKNoData.Text = "OK";
			// 
			// lblLoadHeadlineNoData
			// 
			lblLoadHeadlineNoData.BackColor = System.Drawing.SystemColors.ActiveCaption;
			lblLoadHeadlineNoData.Dock = System.Windows.Forms.DockStyle.Top;
			lblLoadHeadlineNoData.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			lblLoadHeadlineNoData.Location = new System.Drawing.Point(0, 0);
			lblLoadHeadlineNoData.Name = "lblLoadHeadlineNoData";
			lblLoadHeadlineNoData.Size = new System.Drawing.Size(438, 16);
			lblLoadHeadlineNoData.TabIndex = 3;
			lblLoadHeadlineNoData.Text = "Aufzeichnung aus dem Gerät laden";
			// 
			// btLoadCancelNoData
			// 
			btLoadCancelNoData.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			btLoadCancelNoData.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btLoadCancelNoData.Location = new System.Drawing.Point(352, 48);
			btLoadCancelNoData.Name = "btLoadCancelNoData";
			btLoadCancelNoData.Size = new System.Drawing.Size(75, 20);
			btLoadCancelNoData.TabIndex = 3;
			btLoadCancelNoData.Text = "Abbruch";
			btLoadCancelNoData.Click += new System.EventHandler(btLoadCancelNoData_Click);
			// 
			// labelHideCurveVal
			// 
			labelHideCurveVal.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			labelHideCurveVal.BackColor = System.Drawing.Color.Transparent;
			labelHideCurveVal.Location = new System.Drawing.Point(695, 35);
			labelHideCurveVal.Name = "labelHideCurveVal";
			labelHideCurveVal.Size = new System.Drawing.Size(40, 30);
			labelHideCurveVal.TabIndex = 81;
			labelHideCurveVal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			labelHideCurveVal.MouseDown += new System.Windows.Forms.MouseEventHandler(panels_MouseDown);
			// 
			// dynValuesStatusInfo1
			// 
			dynValuesStatusInfo1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			dynValuesStatusInfo1.Location = new System.Drawing.Point(20, 507);
			dynValuesStatusInfo1.Name = "dynValuesStatusInfo1";
			dynValuesStatusInfo1.Size = new System.Drawing.Size(680, 24);
			dynValuesStatusInfo1.TabIndex = 82;
			dynValuesStatusInfo1.ManualActualize += new System.EventHandler(dynValuesStatusInfo1_ManualActualize);
			// 
			// dockedDialogCurve1SelectAnchor
			// 
			dockedDialogCurve1SelectAnchor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			dockedDialogCurve1SelectAnchor.Location = new System.Drawing.Point(705, 65);
			dockedDialogCurve1SelectAnchor.Name = "dockedDialogCurve1SelectAnchor";
			dockedDialogCurve1SelectAnchor.Size = new System.Drawing.Size(20, 150);
			dockedDialogCurve1SelectAnchor.TabIndex = 86;
			dockedDialogCurve1SelectAnchor.Visible = false;
			dockedDialogCurve1SelectAnchor.Click += new System.EventHandler(dockedDialogCurve1SelectAnchor_MouseHover);
			dockedDialogCurve1SelectAnchor.MouseHover += new System.EventHandler(dockedDialogCurve1SelectAnchor_MouseHover);
			// 
			// panelCurve1Select
			// 
			panelCurve1Select.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			panelCurve1Select.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panelCurve1Select.Location = new System.Drawing.Point(490, 35);
			panelCurve1Select.Name = "panelCurve1Select";
			panelCurve1Select.Size = new System.Drawing.Size(25, 50);
			panelCurve1Select.TabIndex = 89;
			panelCurve1Select.Visible = false;
			// 
			// panelCurve2Select
			// 
			panelCurve2Select.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			panelCurve2Select.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panelCurve2Select.Controls.Add(rb2HideCurve);
			panelCurve2Select.Location = new System.Drawing.Point(520, 35);
			panelCurve2Select.Name = "panelCurve2Select";
			panelCurve2Select.Size = new System.Drawing.Size(115, 50);
			panelCurve2Select.TabIndex = 90;
			panelCurve2Select.Visible = false;
			// 
			// rb2HideCurve
			// 
			rb2HideCurve.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			rb2HideCurve.Location = new System.Drawing.Point(6, 20);
			rb2HideCurve.Name = "rb2HideCurve";
			rb2HideCurve.TabIndex = 0;
			rb2HideCurve.Text = "rb2HideCurve";
			rb2HideCurve.CheckedChanged += new System.EventHandler(rb2HideCurve_CheckedChanged);
			// 
			// dockedDialogCurve2SelectAnchor
			// 
			dockedDialogCurve2SelectAnchor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			dockedDialogCurve2SelectAnchor.Location = new System.Drawing.Point(705, 225);
			dockedDialogCurve2SelectAnchor.Name = "dockedDialogCurve2SelectAnchor";
			dockedDialogCurve2SelectAnchor.Size = new System.Drawing.Size(20, 150);
			dockedDialogCurve2SelectAnchor.TabIndex = 91;
			dockedDialogCurve2SelectAnchor.Visible = false;
			dockedDialogCurve2SelectAnchor.Click += new System.EventHandler(dockedDialogCurve2SelectAnchor_MouseHover);
			dockedDialogCurve2SelectAnchor.MouseHover += new System.EventHandler(dockedDialogCurve2SelectAnchor_MouseHover);
			// 
			// panelUnZoom
			// 
			panelUnZoom.BackgroundImage = (System.Drawing.Image)resources.GetObject("panelUnZoom.BackgroundImage");
			panelUnZoom.Controls.Add(bt100Percent2);
			panelUnZoom.Location = new System.Drawing.Point(104, 10);
			panelUnZoom.Name = "panelUnZoom";
			panelUnZoom.Size = new System.Drawing.Size(21, 21);
			panelUnZoom.TabIndex = 92;
			panelUnZoom.Visible = false;
			// 
			// bt100Percent2
			// 
			bt100Percent2.BackColor = System.Drawing.Color.Transparent;
			bt100Percent2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			bt100Percent2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			bt100Percent2.ForeColor = System.Drawing.Color.Transparent;
			bt100Percent2.Image = (System.Drawing.Image)resources.GetObject("bt100Percent2.Image");
			bt100Percent2.Location = new System.Drawing.Point(1, 1);
			bt100Percent2.Name = "bt100Percent2";
			bt100Percent2.Size = new System.Drawing.Size(18, 18);
			bt100Percent2.TabIndex = 93;
			bt100Percent2.Click += new System.EventHandler(bt100Percent_Click);
			bt100Percent2.MouseHover += new System.EventHandler(bt_MouseHover);
			bt100Percent2.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			bt100Percent2.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// panelCenterCurves
			// 
			panelCenterCurves.BackgroundImage = (System.Drawing.Image)resources.GetObject("panelCenterCurves.BackgroundImage");
			panelCenterCurves.Controls.Add(buttonCenterCurve2);
			panelCenterCurves.Controls.Add(buttonCenterCurve1);
			panelCenterCurves.Location = new System.Drawing.Point(144, 10);
			panelCenterCurves.Name = "panelCenterCurves";
			panelCenterCurves.Size = new System.Drawing.Size(41, 21);
			panelCenterCurves.TabIndex = 93;
			panelCenterCurves.Visible = false;
			// 
			// buttonCenterCurve2
			// 
			buttonCenterCurve2.BackColor = System.Drawing.Color.Transparent;
			buttonCenterCurve2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			buttonCenterCurve2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			buttonCenterCurve2.ForeColor = System.Drawing.Color.Transparent;
			buttonCenterCurve2.Image = (System.Drawing.Image)resources.GetObject("buttonCenterCurve2.Image");
			buttonCenterCurve2.Location = new System.Drawing.Point(21, 1);
			buttonCenterCurve2.Name = "buttonCenterCurve2";
			buttonCenterCurve2.Size = new System.Drawing.Size(18, 18);
			buttonCenterCurve2.TabIndex = 95;
			buttonCenterCurve2.Click += new System.EventHandler(miCenterCurve2_Click);
			buttonCenterCurve2.MouseHover += new System.EventHandler(bt_MouseHover);
			buttonCenterCurve2.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			buttonCenterCurve2.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// buttonCenterCurve1
			// 
			buttonCenterCurve1.BackColor = System.Drawing.Color.Transparent;
			buttonCenterCurve1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			buttonCenterCurve1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			buttonCenterCurve1.ForeColor = System.Drawing.Color.Transparent;
			buttonCenterCurve1.Image = (System.Drawing.Image)resources.GetObject("buttonCenterCurve1.Image");
			buttonCenterCurve1.Location = new System.Drawing.Point(1, 1);
			buttonCenterCurve1.Name = "buttonCenterCurve1";
			buttonCenterCurve1.Size = new System.Drawing.Size(18, 18);
			buttonCenterCurve1.TabIndex = 94;
			buttonCenterCurve1.Click += new System.EventHandler(miCenterCurve1_Click);
			buttonCenterCurve1.MouseHover += new System.EventHandler(bt_MouseHover);
			buttonCenterCurve1.MouseMove += new System.Windows.Forms.MouseEventHandler(bt_MouseMove);
			buttonCenterCurve1.MouseLeave += new System.EventHandler(bt_MouseLeave);
			// 
			// TrendView
			// 
			BackColor = System.Drawing.Color.White;
			Controls.Add(panelCenterCurves);
			Controls.Add(panelUnZoom);
			Controls.Add(dockedDialogCurve2SelectAnchor);
			Controls.Add(panelCurve2Select);
			Controls.Add(panelCurve1Select);
			Controls.Add(dynValuesStatusInfo1);
			Controls.Add(dockedDialogCurve1SelectAnchor);
			Controls.Add(panelZoomsettings);
			Controls.Add(panelLoadFromDeviceNoData);
			Controls.Add(panelLoadFromDevice);
			Controls.Add(panelBtLoad);
			Controls.Add(panelNote);
			Controls.Add(lblToolTip);
			Controls.Add(lblSelTime);
			Controls.Add(lblSelDate);
			Controls.Add(labelYMst);
			Controls.Add(vScrollBar2);
			Controls.Add(hScrollBar1);
			Controls.Add(labelY);
			Controls.Add(panelRecordStop);
			Controls.Add(panelStd);
			Controls.Add(panelY2);
			Controls.Add(panelY);
			Controls.Add(panelBitmap);
			Controls.Add(vScrollBar1);
			Controls.Add(lblDatum);
			Controls.Add(lblFile);
			Controls.Add(panelX);
			Controls.Add(panelProgress);
			Controls.Add(labelY2Mst);
			Controls.Add(labelY2);
			Controls.Add(labelHideCurveVal);
			Controls.Add(lblSelYVal);
			Controls.Add(lblSelY2Val);
			Controls.Add(lblNamurStatus);
			Controls.Add(pictureNamurStatus);
			Controls.Add(buttonKeyControls);
			Name = "TrendView";
			Size = new System.Drawing.Size(725, 550);
			Click += new System.EventHandler(TrendView_Click);
			Resize += new System.EventHandler(TrendView_Resize);
			Paint += new System.Windows.Forms.PaintEventHandler(TrendView_Paint);
			MouseEnter += new System.EventHandler(TrendView_MouseEnter);
			panelRecordStop.ResumeLayout(false);
			panelStd.ResumeLayout(false);
			panelZoomsettings.ResumeLayout(false);
			gbZoomsettingsCurve2.ResumeLayout(false);
			gbZoomsettingsTime.ResumeLayout(false);
			gbZoomsettingsCurve1.ResumeLayout(false);
			panelLoadFromDevice.ResumeLayout(false);
			gbLoadBereich.ResumeLayout(false);
			panelNote.ResumeLayout(false);
			panelBtLoad.ResumeLayout(false);
			panelLoadFromDeviceNoData.ResumeLayout(false);
			panelCurve2Select.ResumeLayout(false);
			panelUnZoom.ResumeLayout(false);
			panelCenterCurves.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion Component Designer generated code

		/// <summary>
		/// Occurs if the user selects the context menu.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs if the user selects the context menu.")]
		public event System.EventHandler ContextMenuSelected;

		/// <summary>
		/// Occurs if the user checks the Record Checkbox.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs if the user checks the Record Checkbox.")]
		public event System.EventHandler RecordChecked;

		/// <summary>
		/// Occurs if the user unchecks the Record Checkbox.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs if the user unchecks the Record Checkbox.")]
		public event System.EventHandler RecordUnchecked;

		/// <summary>
		/// Sets the MainAssemblyPath
		/// </summary>
		public string MainAssemblyPath
		{
			// Reads straight from the static EnvironmentSpecificHolder, so all instances and any
			// other users of that holder see one shared value.
			get 
			{
				return EnvironmentSpecificFunctionsJaldeto.EnvironmentSpecificHolder.MainAssemblyPath;
			}
			// Writes only to the static holder and therefore affects every reader of it;
			// TrendHolder got its copy in the constructor.
			set 
			{
				EnvironmentSpecificFunctionsJaldeto.EnvironmentSpecificHolder.MainAssemblyPath = value; 
			}
		}

		/// <summary>
		/// Sets the MainAssemblyPathReadOnly
		/// </summary>
		public string MainAssemblyPathReadOnly
		{
			// Same shared static storage as MainAssemblyPath, for the read-only path.
			get 
			{
				return EnvironmentSpecificFunctionsJaldeto.EnvironmentSpecificHolder.MainAssemblyPathReadOnly;
			}
			// Overwrites the shared read-only path for every user of the holder.
			set 
			{
				EnvironmentSpecificFunctionsJaldeto.EnvironmentSpecificHolder.MainAssemblyPathReadOnly = value;
			}
		}

		/// <summary>
		/// Sets the MainApplicationTypeName
		/// </summary>
		public string MainApplicationTypeName
		{
			// Exposed as MainApplicationTypeName but backed by the holder's MainApplicationType.
			// The constructor copies it to TrendHolder.ApplicationTitle.
			get 
			{
				return EnvironmentSpecificFunctionsJaldeto.EnvironmentSpecificHolder.MainApplicationType;
			}
			// Replaces the shared application type for every reader of the holder.
			set 
			{
				EnvironmentSpecificFunctionsJaldeto.EnvironmentSpecificHolder.MainApplicationType = value;
			}
		}

		/// <summary>
		/// Implementation of the show ContextMenue delegate. This function is implemented
		/// in the Form (not in this class).
		/// </summary>
		public DelegateShowContextMenu DelegateShowContextMenu
		{
			// Returns the stored callback as set, or null if the host never set one.
			get { return delegateShowContextMenu; }
			// Plain assignment: a new value replaces any earlier callback instead of combining
			// with it, and null clears it.
			set { delegateShowContextMenu = value; }
		}

		/// <summary>
		/// Implementation of the record delegate. This function is implemented
		/// in the Form (not in this class).
		/// </summary>
		public DelegateRecord DelegateRecord
		{
			// The host's recording callback, taking true to start and false to stop.
			get { return delegateRecord; }
			// Replaces any previous recording callback; no null check.
			set { delegateRecord = value; }
		}

		/// <summary>
		/// Implementation of the loadTrend delegate. This function is implemented
		/// in the Form (not in this class).
		/// </summary>
		public DelegateLoadTrend DelegateLoadTrend
		{
			// Returns the host's load callback unchanged.
			get { return delegateLoadTrend; }
			// Replaces the load callback; null leaves none in place.
			set { delegateLoadTrend = value; }
		}

		/// <summary>
		/// Implementation of the saveTrend delegate. This function is implemented
		/// in the Form (not in this class).
		/// </summary>
		public DelegateSaveTrend DelegateSaveTrend
		{
			// Returns the host's save callback unchanged.
			get { return delegateSaveTrend; }
			// Replaces the save callback; null leaves none in place.
			set { delegateSaveTrend = value; }
		}

		/// <summary>
		/// Implementation of the Print Trend & Echo 
		/// </summary>
		public DelegatePrint DelegatePrint
		{
			// The print callback receives a TrendFile chosen by the caller.
			get { return delegatePrint; }
			// Replaces the print callback; no null check.
			set { delegatePrint = value; }
		}

		/// <summary>
		/// Implementation of the demand load delegate. This function is implemented
		/// in the Form (not in this class).
		/// </summary>
		public DelegateDemandLoad DelegateDemandLoad
		{
			// The demand-load callback takes a curve index, a start and end time, and a flag for
			// showing progress.
			get
			{
				return delegateDemandLoad;
			}
			// Replaces the demand-load callback; null leaves none in place.
			set
			{
				delegateDemandLoad = value;
			}
		}

		/// <summary>
		/// Implementation of the Ok-Button in LoadFromDevice delegate. This function is implemented
		/// in the Form (not in this class).
		/// </summary>
		public DelegateLoadFromDevice DelegateLoadFromDevice
		{
			// The callback run when the load-from-device dialog is confirmed.
			get { return delegateLoadFromDevice; }
			// Replaces that callback; no null check.
			set { delegateLoadFromDevice = value; }
		}

		/// <summary>
		/// Implementation of the Info-Button in LoadFromDevice delegate. This function is implemented
		/// in the Form (not in this class).
		/// </summary>
		public DelegateInfoLoadFromDevice DelegateInfoLoadFromDevice
		{
			// The info callback of the load-from-device flow.
			get { return delegateInfoLoadFromDevice; }
			// Replaces the info callback; no null check.
			set { delegateInfoLoadFromDevice = value; }
		}

		/// <summary>
		/// Implementation of the show Devices within Form interface delegate.
		/// </summary>
		public DelegateShowDevice DelegateShowDevice
		{
			// The host's callback for showing devices.
			get { return delegateShowDevice; }
			// Replaces the device callback; no null check.
			set { delegateShowDevice = value; }
		}
	}
}
