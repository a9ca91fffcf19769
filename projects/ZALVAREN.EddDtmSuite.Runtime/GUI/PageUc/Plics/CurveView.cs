/*
 * Declares the state of a Windows Forms control that displays curves: the private delegate fields
 * behind its public events, cached images, float display ranges, on/off flags, curve-name strings,
 * fixed layout offsets and the child controls. Each public event has explicit add and remove
 * accessors that combine into or remove from its private delegate field while holding a lock on
 * the instance, so handlers attached from different threads cannot overwrite one another. The
 * class also implements IMessageFilter and keeps the Win32 key-down and key-up message numbers, so
 * it can inspect keyboard messages before they reach a focused control. The readonly offsets
 * position the child controls around the bitmap panel and only work as a consistent set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Beschreibung für CurveView.
	/// </summary>
	public partial class CurveView : UserControl, ICurveViewBase, IMessageFilter
	{
		/// <summary>
		/// 256 is the standard Win32 value of WM_KEYDOWN (0x0100). A message filter can compare
		/// Message.Msg against it. Holding a key down makes Windows send this message repeatedly
		/// through auto-repeat.
		/// </summary>
		private const int WM_KEYDOWN = 256;
		/// <summary>
		/// 257 is WM_KEYUP (0x0101). Windows sends it once when the key is released, so code that
		/// sets state on key-down needs this message to reset it.
		/// </summary>
		private const int WM_KEYUP = 257;

		/// <summary>
		/// Backing delegate fields for the public events declared further down. Each field is null
		/// until a handler is added. It becomes null again once its last handler is removed,
		/// because delegate removal yields null for an empty list. Code that raises one of these
		/// must therefore test for null first, since invoking a null delegate throws
		/// NullReferenceException.
		/// </summary>
		private CurveViewEvents.StartRecordEvent StartRecordEv;
		private CurveViewEvents.StopRecordEvent StopRecordEv;
		private CurveViewEvents.FirstShotEvent FirstShotEv;
		private CurveViewEvents.PreviousShotEvent PreviousShotEv;
		private CurveViewEvents.NextShotEvent NextShotEv;
		private CurveViewEvents.LastShotEvent LastShotEv;
		private CurveViewEvents.SetCurrentIndexEvent SetCurrentIndexEv;
		/// <summary>
		/// GetCurrentIndexEv and the other Get... delegates are raised by the view to ask its
		/// subscribers for a value. If such a delegate type returns a value and several handlers
		/// are attached, a multicast invocation returns only the last handler's result.
		/// </summary>
		private CurveViewEvents.GetCurrentIndexEvent GetCurrentIndexEv;
		private CurveViewEvents.GetNumberOfShotsEvent GetNumberOfShotsEv;
		private CurveViewEvents.EchoCurveSelectedEvent EchoCurveSelectedEv;
		private CurveViewEvents.DetectionCurveSelectedEvent DetectionCurveSelectedEv;
		private CurveViewEvents.ErrorCurveSelectedEvent ErrorCurveSelectedEv;
		private CurveViewEvents.EchoCurveLogSelectedEvent EchoCurveLogSelectedEv;
		private CurveViewEvents.RawCurveSelectedEvent RawCurveSelectedEv;
		private CurveViewEvents.BaselineCurveSelectedEvent BaselineCurveSelectedEv;
		private CurveViewEvents.DifferenceBaselineCurveSelectedEvent DifferenceBaselineCurveSelectedEv;
		private CurveViewEvents.RawCurveVoltCurveSelectedEvent RawCurveVoltCurveSelectedEv;
		private CurveViewEvents.EchoCurveComparisonSelectedEvent EchoCurveComparisonSelectedEv;
		private CurveViewEvents.DetectionVoltCurveSelectedEvent DetectionVoltCurveSelectedEv;
		private CurveViewEvents.OverfillSelectedEvent OverfillSelectedEv;
		private CurveViewEvents.ShowEchoEvent ShowEchoEv;
		private CurveViewEvents.ShowEchoP3Event ShowEchoP3Ev;
		private CurveViewEvents.OpenFileEvent OpenFileEv;
		private CurveViewEvents.SaveFileEvent SaveFileEv;
		private CurveViewEvents.NewFileEvent NewFileEv;
		private CurveViewEvents.GetSensorInfoEvent GetSensorInfoEv;
		private CurveViewEvents.SetSettingsToManagerEvent SetSettingsToManagerEv;
		private CurveViewEvents.GetCurrentShotEvent GetCurrentShotEv;
		private CurveViewEvents.GetModeEvent GetModeEv;
		private CurveViewEvents.GetStateEvent GetStateEv;
		private CurveViewEvents.GetServiceRecordStateEvent GetServiceRecordStateEv;
		private CurveViewEvents.GetShotIsFromFileEvent GetShotIsFromFileEv;
		private CurveViewEvents.GetFileNameEvent GetFileNameEv;
		private CurveViewEvents.NewSpeedEvent NewSpeedEv;
		private CurveViewEvents.PrintDocumentEvent PrintDocumentEv;
		private CurveViewEvents.ResolutionChangedEvent ResolutionChangedEv;
		private CurveViewEvents.EchodataActiveEvent EchodataActiveEv;
		private CurveViewEvents.ExtendedRangeActiveEvent ExtendedRangeActiveEv;
		private CurveViewEvents.SetCommentEvent SetCommentEv;
		private CurveViewEvents.GetCommentEvent GetCommentEv;
		private CurveViewEvents.NewFileLoadedEvent NewFileLoadedEv;
		private CurveViewEvents.FileIsTemporaryEvent FileIsTemporaryEv;
		private CurveViewEvents.SelectedEchoDataIdNoEvent SelectedEchoDataIdNoEv;
		private CurveViewEvents.UnitChangedEvent UnitChangedEv;
		private CurveViewEvents.GetSavedCurvesFromDeviceEvent GetSavedCurvesFromDeviceEv;
		private CurveViewEvents.GetIsEchocurveLoadedFromDeviceEvent GetIsEchocurveLoadedFromDeviceEv;
		private CurveViewEvents.ShowEchoTableEvent ShowEchoTableEv;
		private CurveViewEvents.GetViewerSettingsEvent GetViewerSettingsEv;
		private System.Drawing.Graphics gr;
		private Point pStart;
		private Point pShifted;
		private Image img = null; // zum zeichnen der Zoomrahmens wird das aktuelle Bild in img abgelegt
		/// <summary>
		/// clickedButton and holdButton are two separate MouseButtons values. Both start as
		/// MouseButtons.None, the enum's zero value, until assigned.
		/// </summary>
		private MouseButtons clickedButton;
		private MouseButtons holdButton;		
		private bool dblClk;
		private bool bShiftModus;
		private Cursor defaultCursor;
		private Cursor handMove; // Handcursor 
		private Cursor handArrow; // greift das Bild am Kopf
		private Image imgBitmap = null; // hier liegt die aktuelle HiRes-Grafik
		private Image imgX = null; // hier liegt die Anzeige des X-Bereichs
		private Image imgY = null; // hier liegt die Anzeige des Y-Bereichs
		private Image imgDist = null; // hier liegt die Anzeige der X-Position der Infos
		private Image imgY2 = null; // hier liegt die Anzeige des Y2-Bereichs		
		private Image imgSaved = null; // hier liegen die gespeicherten Grafiken der Kurve
		private Image imgSaved2 = null; // hier liegen die gespeicherten Grafiken der Messpunkteliste
		private bool bPosChanged; // Ist das Shiften auf den Endpositionen aufgetreten?
		
		private Image img2 = null; // optimization of shifting
		private Image imgGrid = null; // optimization of shifting
		private Image imgMinMax = null; // optimization of shifting

		/// <summary>
		/// There are three sets of four floats, named Pic, Show and Back, and each set holds a
		/// start and an end for X and for Y. All twelve start at 0, so every range is empty until
		/// assigned. A division by end minus start on an unset range gives infinity or NaN rather
		/// than an exception, because float division by zero does not throw.
		/// </summary>
		private float fStartXPic;
		private float fEndXPic;
		private float fStartYPic;
		private float fEndYPic;

		private float fStartXShow;
		private float fEndXShow;
		private float fStartYShow;
		private float fEndYShow;

		private float fStartXBack;
		private float fEndXBack;
		private float fStartYBack;
		private float fEndYBack;
		
		/// <summary>
		/// ecv, edt, edtStoer, edtP3 and edtFalseSigP3 are set to null explicitly. This is the same
		/// as their default, so any use before assignment needs a null test.
		/// </summary>
		private EchoCurveViewer ecv=null;
		private EchoPictureInfo epi;
		private EchoShot es;
		private EchoShot esSaved;
		/// <summary>
		/// iSavedCurvesShows starts at 0. iIdNrOfDataToShow, iYPositionOfInfo and
		/// iXPositionOfLastEcho have no initializer and also start at 0.
		/// </summary>
		private int iSavedCurvesShows = 0;
		
		private int iIdNrOfDataToShow;
		
		private EchodatenType edt=null;
		private EchodatenType edtStoer=null;
		
		private int iYPositionOfInfo;
		private int iXPositionOfLastEcho;
		
		private EchosDataP3 edtP3=null;
		private FalseSignalsDataP3 edtFalseSigP3=null;
		
		/// <summary>
		/// Every bool flag in this block defaults to false, so recording and all curve, overlay and
		/// mode flags start switched off until code sets them.
		/// </summary>
		private bool bRecordOn;
		private bool bEchoCurveActive;
		private bool bDetectionCurveActive;
		private bool bErrorCurveActive;
		private bool bEchoCurveLogActive;
		private bool bRawCurveActive;
		private bool bEchoCurveComparisonActive;
		private bool bOverfillActive;
		/// <summary>
		/// bEchoCurveLogIsActive and bEchoCurveLogActive (declared above) are two distinct fields
		/// with almost the same name. When editing, make sure to read or write the intended one.
		/// </summary>
		private bool bEchoCurveLogIsActive;
		private bool bFocusAreaActive;
		private bool bEchoDataActive;
		private bool bBaselineCurveActive;
		private bool bDifferenceBaselineCurveActive;
		private bool bRawCurveVoltActive;
		private bool bDetectionCurveVoltActive;
		private bool bNoPaintNow;
		private bool bNewFile;
		private bool bInfoOfPointIsVisible;
		private bool bOnline;
		private bool bMouseMoved;
		private bool bShiftCurveActive;
		private bool bContextmenu;
		private bool bNoDblClick;
		/// <summary>
		/// note has no initializer and is null until assigned, unlike the curve-name strings below.
		/// progress starts at 0.
		/// </summary>
		private string note;
		private int progress;
		
		/// <summary>
		/// The ten curve-name strings start as empty strings rather than null, so comparisons,
		/// Length and concatenation work on them before any name is assigned.
		/// </summary>
		private String sEchoCurveName="";
		private String sDetektionCurveName="";
		private String sFalseSignalCurveName="";
		private String sLogEchoCurveName="";
		private String sRawCurveName="";
		private String sEchoCurveComparisonName="";
		private String sOverfillName="";
		private String sBaselineCurve="";
		private String sDifferenceBaselineCurve="";
		private String sDetectionTresholdCurve="";

		/// <summary>
		/// There are nine "Hold" counterparts, one for each curve-name field above except
		/// sEchoCurveComparisonName, which has none. Like those fields, they start as empty
		/// strings.
		/// </summary>
		private String sEchoCurveNameHold="";
		private String sDetektionCurveNameHold="";
		private String sFalseSignalCurveNameHold="";
		private String sLogEchoCurveNameHold="";
		private String sRawCurveNameHold="";
		private String sOverfillNameHold="";
		private String sBaselineCurveHold="";
		private String sDifferenceBaselineCurveHold="";
		private String sDetectionTresholdCurveHold="";

		/// <summary>
		/// sFilenameName and sHoldCurveName have no initializer, so they are null, not empty, until
		/// assigned.
		/// </summary>
		private String sFilenameName;
		private String sHoldCurveName;
		
		private Font fnt;
		private Color barCol;
		private Color textCol;

		/// <summary>
		/// Until it is assigned, this enum field holds whichever CurveViewMode member has the value
		/// 0.
		/// </summary>
		private CurveViewEvents.CurveViewMode eCurveViewMode;

		private TextProvider dictionary;		
	    private DtmContext context;
		
		/// <summary>
		/// iUnitId is the only public field of the class. It starts at 45, and any outside code can
		/// overwrite it without an event or a check.
		/// </summary>
		public int iUnitId = 45;

		/// <summary>
		/// iTrackBarMin, dGridStart and dGridEnd all start at 0, so the grid range is empty until
		/// assigned.
		/// </summary>
		private int iTrackBarMin;
		private double dGridStart;
		private double dGridEnd;

		#region offsets für Child-Controls (max. Breite=1185)
		/// <summary>
		/// Until it is assigned, this holds TextRenderingHint.SystemDefault, the enum's zero value.
		/// </summary>
		private System.Drawing.Text.TextRenderingHint textRenderingHint;	// how to plot (higher render method for Windows 2000/XP/NT)

		/// <summary>
		/// These are offsets for the child controls, as the designer lays them out: the bitmap's
		/// left and top in the view and its width and height against the view's, the others against
		/// the bitmap's edges. They fit together and must be changed as a set. For example, panelX
		/// begins at the bitmap's bottom edge (offset 0).
		/// </summary>
		private readonly int iOffTrackBarSeletShotNrLeft = 	-10;
		/// <summary>
		/// A left offset of -10 with an extra width of 20 makes the shot trackbar overhang the
		/// bitmap by exactly 10 px on both sides. Change both values together to keep it centred.
		/// </summary>
		private readonly int iOffTrackBarSeletShotNrWidth =	20;
			
		/// <summary>
		/// labelY and labelY2 share the top offset -30. With the bitmap top at 90 px, both Y labels
		/// sit at y = 60.
		/// </summary>
		private readonly int iOffLabelYLeft =				-40;
		private readonly int iOffLabelYTop =				-30;
			
		/// <summary>
		/// panelDist, panelX and hScrollBar1 start 5, 10 and 15 px left of the bitmap; the images
		/// drawn into panelDist and panelX are shifted by the same amounts, so the distance strip,
		/// the curve and the X axis line up. If you move one of them, move the others too.
		/// </summary>
		private readonly int iOffPanelDistLeft =			-5;
		/// <summary>
		/// A left offset of -5 with an extra width of 10 gives panelDist a 5 px overhang on each
		/// side of the bitmap.
		/// </summary>
		private readonly int iOffPanelDistTop =				-35;
		private readonly int iOffPanelDistWidth =			10;
			
		private readonly int iOffLabelY2Left =				10;
		private readonly int iOffLabelY2Top =				-30;
			
		/// <summary>
		/// panelY and panelY2 start 5 px above the bitmap and are 10 px taller, so both Y scales
		/// cover the bitmap's vertical span; vScrollBar1 reaches 15 px beyond it at either end.
		/// </summary>
		private readonly int iOffVScrollBar1Left =			-60;
		/// <summary>
		/// Worked example for a view 600 px high: the bitmap spans y = 90 to 525 (height 435).
		/// vScrollBar1 then starts at 75 and is 465 px high, ending at 540.
		/// </summary>
		private readonly int iOffVScrollBar1Top =			-15;
		private readonly int iOffVScrollBar1Height =		30;
			
		/// <summary>
		/// panelY starts 45 px left of the bitmap, which leaves it 5 px from the bitmap's edge.
		/// vScrollBar1 sits 60 px left of the bitmap, to the left of the scale.
		/// </summary>
		private readonly int iOffPanelYLeft =				-45;
		/// <summary>
		/// With the bitmap at x = 70 and y = 90 and 435 px high, panelY gets left 25, top 85 and
		/// height 445.
		/// </summary>
		private readonly int iOffPanelYTop =				-5;
		private readonly int iOffPanelYHeight =				10;
			
		/// <summary>
		/// The bitmap panel takes a 70 px left margin and a 90 px top margin. Its width leaves 50
		/// px on the right (120 − 70), and its height leaves 75 px at the bottom (165 − 90).
		/// Example: a view 1185 px wide gives a bitmap 1065 px wide, spanning x = 70 to 1135. A
		/// view narrower than 120 px or lower than 165 px makes these sums zero or negative.
		/// </summary>
		private readonly int iOffPanelBitmapLeft =			70;
		private readonly int iOffPanelBitmapTop =			90;
		private readonly int iOffPanelBitmapWidth =			-120;
		private readonly int iOffPanelBitmapHeight =		-165;
			
		/// <summary>
		/// The Y2 scale starts 5 px right of the bitmap's right edge.
		/// </summary>
		private readonly int iOffPanelY2Left =				5;
		/// <summary>
		/// panelY2 uses the same top and height offsets as panelY, so both scales share one
		/// vertical span. In the 1185 px example its left edge is at 1135 + 5 = 1140.
		/// </summary>
		private readonly int iOffPanelY2Top =				-5;
		private readonly int iOffPanelY2Height =			10;
			
		/// <summary>
		/// In the 1185 × 600 example, panelX gets left 60, top 525 (the bitmap's bottom edge) and
		/// width 1085.
		/// </summary>
		private readonly int iOffPanelXLeft =				-10;
		private readonly int iOffPanelXTop =				0;
		/// <summary>
		/// panelX is 20 px wider than the bitmap, 10 px on either side.
		/// </summary>
		private readonly int iOffPanelXWidth =				20;
			
		/// <summary>
		/// labelX is placed 15 px right and 9 px down from its reference edges. It moves whenever
		/// the bitmap panel moves.
		/// </summary>
		private readonly int iOffLabelXLeft =				15;
		private readonly int iOffLabelXTop =				9;
			
		/// <summary>
		/// A left offset of -15 with an extra width of 30 overhangs the bitmap by 15 px per side.
		/// Its top offset of 25 is measured like panelX's, so the scrollbar starts 25 px below
		/// panelX's top. In the example it spans x = 55 to 1150.
		/// </summary>
		private readonly int iOffHScrollBar1Left =			-15;
		private readonly int iOffHScrollBar1Top =			25;
		private readonly int iOffHScrollBar1Width =			30;
		#endregion

		/// <summary>
		/// Child controls of the view. The five PanelDb fields (panelX, panelDist, panelY2,
		/// panelBitmap, panelY) are the ones the offset table above positions.
		/// </summary>
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.Label labelY2;
		private System.Windows.Forms.Label labelX;
		private System.Windows.Forms.Label labelY;
		private PanelDb panelX;
		private System.Windows.Forms.Button btStop;
		private System.Windows.Forms.Button btPlay;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btLast;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Button btPrev;
		private System.Windows.Forms.Button btFirst;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btZoomIn;
		private System.Windows.Forms.Button btZoomOut;
		private System.Windows.Forms.Button bt100Percent;
		private System.Windows.Forms.Button btZoomModus;
		private System.Windows.Forms.Button btShiftModus;
		
		private PanelDb panelDist;
		private PanelDb panelY2;
		private PanelDb panelBitmap;

		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.HScrollBar hScrollBar1;

		private System.Windows.Forms.CheckBox cbHold;
		private System.Windows.Forms.Label lblDatum;

		/// <summary>
		/// These are System.Windows.Forms timers, so their Tick handlers run on the UI thread
		/// through the message loop. They never overlap a running UI event handler, and they stop
		/// firing while that thread is blocked.
		/// </summary>
		private System.Windows.Forms.Timer timerShowContextMenu;
		/// <summary>
		/// ContextMenu and MenuItem are the classic Windows Forms menu classes. Each MenuItem here
		/// is a separate field that code can enable, check or hide on its own.
		/// </summary>
		private ContextMenu cmPanelBitmap;
		private MenuItem menuItemZoomIn;
		private MenuItem menuItemZoomOut;
		private MenuItem menuItemUnZoom;

		private System.Windows.Forms.Timer timerPlay;
		private Panel panelPlayStop;
		private Panel panelPlayRecordStop;
		private Button btStop2;
		private Button btPlay2;
		private Button btRecord2;
		private MenuItem miEchoCurveAct;
		private MenuItem miTimeScroll;
		private MenuItem miCurve;
		private MenuItem miFileOpen;
		private MenuItem miFileSaveAs;
		private MenuItem miDetectionCurveAct;
		private MenuItem miErrorCurveAct;
		private MenuItem miEchoCurveLog;
		private MenuItem miSpeed;
		private MenuItem miSpeedSlow;
		private MenuItem miSpeedMedium;
		private MenuItem miSpeedFast;
		private Panel panelProgress;
		private MenuItem miFileNew;
		private MenuItem miFilePrint;
		private MenuItem miUnitM;
		private MenuItem miUnitFt;
		private MenuItem miUnit;
		/// <summary>
		/// trackBarSelectShotNr and tbShotNr are a trackbar and a text box. iTrackBarMin above is
		/// declared next to them as a plain int.
		/// </summary>
		private System.Windows.Forms.TrackBar trackBarSelectShotNr;
		private System.Windows.Forms.TextBox tbShotNr;
		private MenuItem menuItem5;
		private MenuItem miOptions;
		private MenuItem miOptionsHighres;
		private MenuItem miOptionsEchodata;
		private MenuItem miOptionsExtended;
		private MenuItem miFileNote;
		private System.Windows.Forms.Timer timerNoDblClick;
		private Button btOK;
		private Button btCancel;
		private Panel panelNote;
		private RichTextBox richTextBoxNote;
		private System.Windows.Forms.HelpProvider hp;
		private PanelDb panelY;
		private Label lblInfoDevTag;
		private Label lblInfoDevTagVal;
		private Label lblInfoDevName;
		private Label lblInfoDevNameVal;
		private Label lblInfoDevSnVal;
		private Label lblInfoDevSn;
		private Button btInfoOK;
		private MenuItem miInfo;
		private Panel panelInfo;
		private MenuItem miFile;
		private MenuItem miRawCurveAct;
		private MenuItem miOptionsLegende;
		private Label lblNote;
		/// <summary>
		/// The zoom-settings controls come in from/to pairs for distance and amplitude, each with
		/// its own value box, caption label and unit label.
		/// </summary>
		private Panel panelZoomsettings;
		private Label lblZoomsettings;
		private Button btZoomsettingsCancel;
		private Button btZoomsettingsOK;
		private GroupBox gbZoomsettingsDistance;
		private GroupBox gbZoomsettingsAmplitude;
		private TextBox tbZoomsettingsDistanceFrom;
		private TextBox tbZoomsettingsDistanceTo;
		private TextBox tbZoomsettingsAmplitudeFrom;
		private TextBox tbZoomsettingsAmplitudeTo;
		private Label lblZoomsettingsDistanceFrom;
		private Label lblZoomsettingsDistanceTo;
		private Label lblZoomsettingsAmplitudeFrom;
		private Label lblZoomsettingsAmplitudeTo;
		private MenuItem menuItemZoomSettings;
		private Label lblZoomsettingsDistanceToUnit;
		private Label lblZoomsettingsDistanceFromUnit;
		private Label lblZoomsettingsAmplitudeToUnit;
		private Label lblZoomsettingsAmplitudeFromUnit;
		private Label lblToolTip;
		private System.Windows.Forms.Timer timerToolTip;
		private System.Windows.Forms.Button buttonKeyControls;
		private MenuItem miSeparatorInit;
		private MenuItem miEchoCurveComparison;
		private MenuItem miLoadFromDevice;
		private MenuItem menuItem1;
		private Label lblHerkunft;
		private MenuItem miOverfill;
		private MenuItem miFocusArea;
		private MenuItem miSplitterFocus;
		private Panel panelBtLoad;
		private Button btLoadFromDevice;
		private MenuItem miBaselineVolt;
		private MenuItem miDifferenceBaselineVolt;
		private MenuItem miRawCurveVolt;
		private MenuItem miDetectionVolt;
		private Label labelInfo;
		private MenuItem menuItem3;
		private MenuItem menuItem2;

					
		#region variables for draging
		/// <summary>
		/// State used for dragging. bMBDownOnTB1 starts false, pMosuePosition and rectFrame start
		/// as empty structs at (0,0), and pFrame is null until assigned.
		/// </summary>
		private bool bMBDownOnTB1;
		private Point pMosuePosition ;
		private Rectangle rectFrame;
		private Panel pFrame;
		#endregion
		/// <summary>
		/// The IContainer into which Windows Forms designer code places components such as timers
		/// and help providers, so they can be disposed as a group.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Events
    		/// <summary>
    		/// There are 36 events in this region, and all follow the same pattern.
    		/// MethodImplOptions.Synchronized on an instance accessor locks the instance itself. As
    		/// a result, every add and remove here shares one lock, and that lock is also shared
    		/// with any lock(this) in the class.
    		/// </summary>
    		public event CurveViewEvents.StartRecordEvent StartRecord
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				// Using += on a delegate builds a new combined delegate and writes it back. This
				// read-modify-write would lose a handler if two threads ran it at once, and the
				// lock prevents that.
				this.StartRecordEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				// Using -= removes the last occurrence of an equal handler. If the handler was
				// added twice, it still runs once afterwards. Removing a handler that was never
				// added leaves the field unchanged.
				this.StartRecordEv -= value;
			}
		}
		public event CurveViewEvents.StopRecordEvent StopRecord
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.StopRecordEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.StopRecordEv -= value;
			}
		}
		public event CurveViewEvents.FirstShotEvent FirstShot
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.FirstShotEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.FirstShotEv -= value;
			}
		}
		public event CurveViewEvents.PreviousShotEvent PreviousShot
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.PreviousShotEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.PreviousShotEv -= value;
			}
		}
		public event CurveViewEvents.NextShotEvent NextShot
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.NextShotEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.NextShotEv -= value;
			}
		}
		public event CurveViewEvents.LastShotEvent LastShot
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.LastShotEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.LastShotEv -= value;
			}
		}
		/// <summary>
		/// SetCurrentIndex and GetCurrentIndex are separate events, so a subscriber that handles
		/// only one of them will not see requests made through the other.
		/// </summary>
		public event CurveViewEvents.SetCurrentIndexEvent SetCurrentIndex
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.SetCurrentIndexEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.SetCurrentIndexEv -= value;
			}
		}
		public event CurveViewEvents.GetCurrentIndexEvent GetCurrentIndex
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetCurrentIndexEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetCurrentIndexEv -= value;
			}
		}
		public event CurveViewEvents.GetNumberOfShotsEvent GetNumberOfShots
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetNumberOfShotsEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetNumberOfShotsEv -= value;
			}
		}
		public event CurveViewEvents.EchoCurveSelectedEvent EchoCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.EchoCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.EchoCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.DetectionCurveSelectedEvent DetectionCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.DetectionCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.DetectionCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.ErrorCurveSelectedEvent ErrorCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.ErrorCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.ErrorCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.EchoCurveLogSelectedEvent EchoCurveLogSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.EchoCurveLogSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.EchoCurveLogSelectedEv -= value;
			}
		}
		public event CurveViewEvents.RawCurveSelectedEvent RawCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.RawCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.RawCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.BaselineCurveSelectedEvent BaselineCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.BaselineCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.BaselineCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.DifferenceBaselineCurveSelectedEvent DifferenceBaselineCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.DifferenceBaselineCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.DifferenceBaselineCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.RawCurveVoltCurveSelectedEvent RawCurveVoltCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.RawCurveVoltCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.RawCurveVoltCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.EchoCurveComparisonSelectedEvent EchoCurveComparisonSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.EchoCurveComparisonSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.EchoCurveComparisonSelectedEv -= value;
			}
		}
		public event CurveViewEvents.DetectionVoltCurveSelectedEvent DetectionVoltCurveSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.DetectionVoltCurveSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.DetectionVoltCurveSelectedEv -= value;
			}
		}
		public event CurveViewEvents.OverfillSelectedEvent OverfillSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.OverfillSelectedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.OverfillSelectedEv -= value;
			}
		}
		/// <summary>
		/// ShowEcho and ShowEchoP3 have separate backing fields. A subscriber must attach to the
		/// event that the view raises for the data type in use.
		/// </summary>
		public event CurveViewEvents.ShowEchoEvent ShowEcho
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.ShowEchoEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.ShowEchoEv -= value;
			}
		}
		public event CurveViewEvents.ShowEchoP3Event ShowEchoP3
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.ShowEchoP3Ev += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.ShowEchoP3Ev -= value;
			}
		}
		public event CurveViewEvents.OpenFileEvent OpenFile
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.OpenFileEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.OpenFileEv -= value;
			}
		}
		/// <summary>
		/// SaveFile, OpenFile and NewFile each have their own backing field and lock-protected
		/// accessors. Attaching to one of them has no effect on the others.
		/// </summary>
		public event CurveViewEvents.SaveFileEvent SaveFile
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.SaveFileEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.SaveFileEv -= value;
			}
		}
		public event CurveViewEvents.NewFileEvent NewFile
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.NewFileEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.NewFileEv -= value;
			}
		}
		public event CurveViewEvents.GetSensorInfoEvent GetSensorInfo
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetSensorInfoEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetSensorInfoEv -= value;
			}
		}
		public event CurveViewEvents.SetSettingsToManagerEvent SetSettingsToManager
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.SetSettingsToManagerEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.SetSettingsToManagerEv -= value;
			}
		}
		public event CurveViewEvents.GetCurrentShotEvent GetCurrentShot
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetCurrentShotEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetCurrentShotEv -= value;
			}
		}
		public event CurveViewEvents.GetModeEvent GetMode
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetModeEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetModeEv -= value;
			}
		}
		public event CurveViewEvents.GetStateEvent GetState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetStateEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetStateEv -= value;
			}
		}
		public event CurveViewEvents.GetServiceRecordStateEvent GetServiceRecordState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetServiceRecordStateEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetServiceRecordStateEv -= value;
			}
		}
		public event CurveViewEvents.GetShotIsFromFileEvent GetShotIsFromFile
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetShotIsFromFileEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetShotIsFromFileEv -= value;
			}
		}
		public event CurveViewEvents.GetFileNameEvent GetFileName
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.GetFileNameEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.GetFileNameEv -= value;
			}
		}
		public event CurveViewEvents.NewSpeedEvent NewSpeed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.NewSpeedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.NewSpeedEv -= value;
			}
		}
		public event CurveViewEvents.PrintDocumentEvent PrintDocument
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.PrintDocumentEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.PrintDocumentEv -= value;
			}
		}
		/// <summary>
		/// ResolutionChanged is the last event in this region. Its accessors follow the same
		/// locking pattern as all the others.
		/// </summary>
		public event CurveViewEvents.ResolutionChangedEvent ResolutionChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{
				this.ResolutionChangedEv += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{
				this.ResolutionChangedEv -= value;
			}
		}
		#endregion

		
	}
}
