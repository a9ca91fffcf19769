/*
 * Holds the state of a Windows Forms user control that displays trend curves. It declares four
 * events: loading a trend from the device, printing, loading a file, and changing the manual
 * update mode. Each event's add and remove accessors combine handlers into a private delegate
 * field under a lock. The fields reference the curve viewer, the trend manager, device data and
 * the parameter list. They also hold off-screen bitmaps with matching rectangles, three groups of
 * start and end values for the X, Y and Y2 axes, mouse and mode flags, and the child controls.
 * Dispose releases the component container and all seven bitmap fields before handing over to the
 * base control.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;

	public partial class TrendView : System.Windows.Forms.UserControl
	{
		public delegate void GetTrendFromDeviceEvent();			// Eventauslöser , wenn Trend vom Geraet geladen werden soll
		/// <summary>
		/// Backing delegate for the GetTrendFromDevice event. It stays null until a handler is
		/// added and becomes null again when the last one is removed, so any invocation of it has
		/// to test for null first.
		/// </summary>
		private GetTrendFromDeviceEvent onGetTrendFromDevice;

		public delegate void PrintDocumentEvent();			// Eventauslöser , wenn Drucken der Trendkurve ausgewaehlt wird
		/// <summary>
		/// Backing delegate for PrintDocument. As with the other backing fields, it is null when no
		/// handler is attached.
		/// </summary>
		private PrintDocumentEvent onPrintDocument;

		public delegate void NewFileLoadedEvent();			// Eventauslöser , wenn Datei geladen wird
		/// <summary>
		/// Backing delegate for NewFileLoaded. It is null while nobody has subscribed.
		/// </summary>
		private NewFileLoadedEvent onNewFileLoaded;

		public delegate void ManualActualizeEvent(object sender, System.String manualActuMode); // Eventauslöser , wenn manuelle Aktualisierung geandert wird
		/// <summary>
		/// Backing delegate for ManualActualize. Handlers receive the sender and a mode string
		/// exactly as they are passed when the delegate is invoked.
		/// </summary>
		private ManualActualizeEvent onManualActualize;

		private System.Drawing.Text.TextRenderingHint textRenderingHint;

		protected TrendViewMode			mode;

		/// <summary>
		/// Reference kept alongside the trend manager, device data and context below. The shown
		/// code neither creates nor disposes any of these objects, so their lifetime is not tied to
		/// this control's Dispose.
		/// </summary>
		protected ZALVAREN.EddDtmSuite.Runtime.GUI.Util.TrendCurveViewer		curveViewer;
		protected ZALVAREN.EddDtmSuite.Runtime.TrendManagerBase	trendManager;
		private ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables	devData;
		private ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters	parList;
		private ZALVAREN.EddDtmSuite.Runtime.DtmContext			context;
		private ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider	dictionary;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.DockedDialog dockedDialogCurve1SelectAnchor;
		private System.Windows.Forms.Panel panelCurve1Select;
		private System.Windows.Forms.Panel panelCurve2Select;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.DockedDialog dockedDialogCurve2SelectAnchor;

		/// <summary>
		/// Off-screen bitmaps that Dispose releases when it is called with disposing true. Dispose
		/// only reaches the instance a field holds at that moment. Code that assigns a new bitmap
		/// to one of these fields must therefore dispose the previous bitmap itself, or its GDI
		/// resources stay allocated until finalization.
		/// </summary>
		protected Bitmap			bmpCurves;
		protected Bitmap			bmpX;
		protected Bitmap			bmpY;
		protected Bitmap			bmpY2;
		protected Bitmap			bmpXConst;
		protected Bitmap			bmpYConst;
		/// <summary>
		/// Private bitmap that Dispose releases along with the protected ones above.
		/// </summary>
		private Bitmap			bmp;

		/// <summary>
		/// Rectangles named like the curve, X, Y and Y2 bitmap fields. They are value types, so
		/// assigning one copies it and no cleanup is needed.
		/// </summary>
		protected Rectangle		rectCurve;
		protected Rectangle		rectX;
		protected Rectangle		rectY;
		protected Rectangle		rectY2;

		/// <summary>
		/// Two mouse positions; Point is a value type and both start as (0,0).
		/// </summary>
		private Point			pStart;
		private Point			pShifted;

		/// <summary>
		/// Two separate MouseButtons values, so the button reported by a click can be kept apart
		/// from the button currently held down.
		/// </summary>
		private System.Windows.Forms.MouseButtons clickedButton;
		private System.Windows.Forms.MouseButtons holdButton;

		/// <summary>
		/// Interaction flags. All of them start as false until code sets them.
		/// </summary>
		private bool			dblClk;
		private bool			bShiftModus;
		private bool			bMouseMoved;
		private bool			bShiftCurveActive;
		private bool			bContextmenu;
		private bool			bNoDblClick;

		/// <summary>
		/// First of three groups of axis values. Each group holds a start and an end for X, for Y
		/// and for Y2, and the three groups are told apart only by the suffixes Back, Show and Pic.
		/// </summary>
		private double			dStartXBack;
		private double			dEndXBack;
		private double			dStartYBack;
		private double			dEndYBack;
		private double			dStartY2Back;
		private double			dEndY2Back;

		/// <summary>
		/// Second group of start and end values for X, Y and Y2, with the Show suffix.
		/// </summary>
		private double			dStartXShow;
		private double			dEndXShow;
		private double			dStartYShow;
		private double			dEndYShow;
		private double			dStartY2Show;
		private double			dEndY2Show;

		/// <summary>
		/// Third group of start and end values for X, Y and Y2, with the Pic suffix.
		/// </summary>
		private double			dStartXPic;
		private double			dEndXPic;
		private double			dStartYPic;
		private double			dEndYPic;
		private double			dStartY2Pic;
		private double			dEndY2Pic;

		private double			dSecondsPerPercent;
		private double			d10Seconds;

		/// <summary>
		/// Pixel offsets kept as int, separate from the double-valued axis ranges above.
		/// </summary>
		private int			iXPxOffset;
		private int			iYPxOffset;

		/// <summary>
		/// Three cursor references. None of them is disposed in Dispose.
		/// </summary>
		private System.Windows.Forms.Cursor	defaultCursor;
		private System.Windows.Forms.Cursor	handMove;
		private System.Windows.Forms.Cursor	handArrow;

		private double			dDateOfShowPoint;
		private bool			bShowValuesOfPoint;

		/// <summary>
		/// Curve numbers for the first and second curve, matching the Curve1 and Curve2 menu items,
		/// panels and radio buttons declared further down.
		/// </summary>
		private int			iCurve1Nr;
		private int			iCurve2Nr;
		private bool			bInitCurveMenu;
		private int			progress;
		private bool			bNewData;
		private bool			bDisableContextMenu;
		private bool			bFirst;
		private bool			bStartRecord;
		/// <summary>
		/// Untyped ArrayList collections, so elements come back as object and need a cast when they
		/// are read.
		/// </summary>
		private System.Collections.ArrayList	alMstStelleNr;
		private System.Collections.ArrayList	alTbBlockNr;
		private System.Collections.ArrayList	alMenu1Items;
		private System.Collections.ArrayList	alMenu2Items;
		private System.Collections.ArrayList	alRadioButtons1;
		private System.Collections.ArrayList	alRadioButtons2;
		private bool			bKeyDown;
		private bool			bCurveOnY2;
		private bool			bTrenWithData;
		/// <summary>
		/// Timing values kept together with the int progress fields. DateTime and TimeSpan are
		/// value types and default to DateTime.MinValue and TimeSpan.Zero.
		/// </summary>
		private System.DateTime	dtFirstProgressStepTime;
		private System.TimeSpan	tsRestTime;
		private System.DateTime dtProgressTime;
		private int			iLastProgress;
		private System.Drawing.Font		fnt;
		private System.Drawing.Color	barCol;
		private System.Drawing.Color	textCol;
		private System.Drawing.Point pMosuePosition;

		private System.Windows.Forms.Panel panelStd;

		/// <summary>
		/// Zoom-settings flags, one for each of the time-from, time-to, Curve1 and Curve2 inputs of
		/// the zoom-settings panel, plus one named for the no-change case.
		/// </summary>
		private bool	bZoomSettingsSetNoChange;
		private bool	bZoomSettingsTimeFromChanged;
		private bool	bZoomSettingsTimeToChanged;
		private bool	bZoomSettingsCurve1Changed;
		private bool	bZoomSettingsCurve2Changed;
		private bool	bNamurStatusVisible;
		private bool paintEventActive;
		/// <summary>
		/// DtmMethodArgument and DtmMethodsBase references held by the control. They are not
		/// released in Dispose.
		/// </summary>
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg;
		private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase	func;

		private System.Windows.Forms.HScrollBar hScrollBar1;
		private System.Windows.Forms.Label labelY2;
		private System.Windows.Forms.Label labelY;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb panelX;
		private System.Windows.Forms.Button bt100Percent;
		private System.Windows.Forms.Button btZoomIn;
		private System.Windows.Forms.Button btZoomOut;
		private System.Windows.Forms.Button btStop;
		private System.Windows.Forms.Button btZoomModus;
		private System.Windows.Forms.Button btShiftModus;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb panelY2;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb panelY;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.PanelDb panelBitmap;
		private System.Windows.Forms.Label lblDatum;
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.VScrollBar vScrollBar2;
		private System.Windows.Forms.Button btRecord;
		private System.Windows.Forms.Panel panelRecordStop;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem miUnzoom;
		private System.Windows.Forms.MenuItem miFileNew;
		private System.Windows.Forms.MenuItem miFileLoad;
		private System.Windows.Forms.MenuItem miFileSave;
		private System.Windows.Forms.MenuItem miPrint;
		private System.Windows.Forms.MenuItem miInfo;
		private System.Windows.Forms.MenuItem miCurve1;
		private System.Windows.Forms.MenuItem miCurve2;
		private System.Windows.Forms.MenuItem miCenterCurve1;
		private System.Windows.Forms.MenuItem miCenterCurve2;
		private System.Windows.Forms.Timer timerShowContextMenu;
		private System.Windows.Forms.MenuItem miLoadFromDevice;
		private System.Windows.Forms.Panel panelNote;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.Label lblInfoName1;
		private System.Windows.Forms.Label lblInfoValue1;
		private System.Windows.Forms.Label lblInfoName2;
		private System.Windows.Forms.Label lblInfoValue2;
		private System.Windows.Forms.Label lblInfoValue3;
		private System.Windows.Forms.Label lblInfoName3;
		private System.Windows.Forms.Label lblInfoName4;
		private System.Windows.Forms.Label lblInfoValue4;
		private System.Windows.Forms.Label lblInfoValue5;
		private System.Windows.Forms.Label lblInfoName5;
		private System.Windows.Forms.Label lblSelDate;
		private System.Windows.Forms.Label lblSelYVal;
		private System.Windows.Forms.Label lblSelY2Val;
		private System.Windows.Forms.Label lblSelTime;
		private System.Windows.Forms.Timer timerNoDblClick;
		private System.Windows.Forms.Panel panelProgress;
		private System.Windows.Forms.MenuItem miSeparatorFile;
		private System.Windows.Forms.MenuItem miSeparatorCurve;
		private System.Windows.Forms.MenuItem miSeparatorCenter;
		private System.Windows.Forms.Label lblLoadDatum1;
		private System.Windows.Forms.Label lblLoadStart1;
		private System.Windows.Forms.Label lblLoadEnd1;
		private System.Windows.Forms.Label lblLoadDatum2;
		private System.Windows.Forms.Label lblLoadTime1;
		private System.Windows.Forms.Label lblLoadTime2;
		private System.Windows.Forms.Panel panelLoadFromDevice;
		private System.Windows.Forms.GroupBox gbLoadBereich;
		private System.Windows.Forms.DateTimePicker dtpLoadTimeStart;
		private System.Windows.Forms.DateTimePicker dtpLoadTimeEnd;
		private System.Windows.Forms.DateTimePicker dtpLoadDateStart;
		private System.Windows.Forms.DateTimePicker dtpLoadDateEnd;
		private System.Windows.Forms.Label lblLoadCurveSelect;
		private System.Windows.Forms.Label lblLoadHeadline;
		private System.Windows.Forms.Label lblLoadTimeStart;
		private System.Windows.Forms.Label lblLoadDateStart;
		private System.Windows.Forms.Label lblLoadDateEnd;
		private System.Windows.Forms.Label lblLoadTimeEnd;
		private System.Windows.Forms.Label lblLoadVerfBereich;
		private System.Windows.Forms.ComboBox cbLoadCurveSelect;
		private System.Windows.Forms.Button btLoadOK;
		private System.Windows.Forms.Button btLoadCancel;
		private System.Windows.Forms.Timer timerScrollWoData;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label labelYMst;
		private System.Windows.Forms.Label labelY2Mst;
		private System.Windows.Forms.Label lblInfoName7;
		private System.Windows.Forms.Label lblInfoValue7;
		private System.Windows.Forms.Label lblInfoName6;
		private System.Windows.Forms.Label lblInfoValue6;
		private System.Windows.Forms.Label lblInfoValue8;
		private System.Windows.Forms.Label lblInfoName8;
		private System.Windows.Forms.Label lblInfoName9;
		private System.Windows.Forms.Label lblInfoValue9;
		private System.Windows.Forms.Label lblInfoValue10;
		private System.Windows.Forms.Label lblInfoName10;
		private System.Windows.Forms.Button btInfoOK;
		private System.Windows.Forms.Label lblInfoDevTag;
		private System.Windows.Forms.Label lblInfoDevTagVal;
		private System.Windows.Forms.Label lblInfoDevName;
		private System.Windows.Forms.Label lblInfoDevNameVal;
		private System.Windows.Forms.Label lblInfoDevSnVal;
		private System.Windows.Forms.Label lblInfoDevSn;
		private System.Windows.Forms.HelpProvider hp;
		private System.Windows.Forms.Label lblToolTip;
		private System.Windows.Forms.Timer timerToolTip;
		private System.Windows.Forms.Label lblRecordEnd;
		private System.Windows.Forms.Label lblRecordEndVal;
		private System.Windows.Forms.Label lblRecordBegin;
		private System.Windows.Forms.Label lblRecordBeginVal;
		private System.Windows.Forms.MenuItem miZoomSettings;
		private System.Windows.Forms.MenuItem miZoomIn;
		private System.Windows.Forms.MenuItem miZoomOut;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miSeparatorZoom;
		private System.Windows.Forms.PictureBox pictureNamurStatus;
		private System.Windows.Forms.Label lblNamurStatus;
		private System.Windows.Forms.Panel panelZoomsettings;
		private System.Windows.Forms.Button btZoomsettingsCancel;
		private System.Windows.Forms.Button btZoomsettingsOK;
		private System.Windows.Forms.Label lblZoomsettings;
		private System.Windows.Forms.Label lblZoomsettingsAmplitudeTo;
		private System.Windows.Forms.Label lblZoomsettingsAmplitudeFrom;
		private System.Windows.Forms.GroupBox gbZoomsettingsTime;
		private System.Windows.Forms.GroupBox gbZoomsettingsCurve1;
		private System.Windows.Forms.TextBox tbZoomsettingsCurve1From;
		private System.Windows.Forms.GroupBox gbZoomsettingsCurve2;
		private System.Windows.Forms.TextBox tbZoomsettingsCurve2From;
		private System.Windows.Forms.Label lblZoomsettingsAmplitudeFrom2;
		private System.Windows.Forms.Label lblZoomsettingsAmplitudeTo2;
		private System.Windows.Forms.Label lblZoomsettingsCurve1ToUnit;
		private System.Windows.Forms.Label lblZoomsettingsCurve1FromUnit;
		private System.Windows.Forms.TextBox tbZoomsettingsCurve1To;
		private System.Windows.Forms.Label lblZoomsettingsCurve2ToUnit;
		private System.Windows.Forms.Label lblZoomsettingsCurve2FromUnit;
		private System.Windows.Forms.TextBox tbZoomsettingsCurve2To;
		private System.Windows.Forms.DateTimePicker dtpZoomsettingsTimeFrom;
		private System.Windows.Forms.DateTimePicker dtpZoomsettingsTimeTo;
		private System.Windows.Forms.DateTimePicker dtpZoomsettingsDateFrom;
		private System.Windows.Forms.DateTimePicker dtpZoomsettingsDateTo;
		private System.Windows.Forms.Label lblZoomsettingsTime;
		private System.Windows.Forms.Label lblZoomsettingsDate;
		private System.Windows.Forms.Button buttonKeyControls;
		private System.Windows.Forms.Label lblInfoNameAll;
		private System.Windows.Forms.Label lblInfoValueAll;
		private System.Windows.Forms.Panel panelBtLoad;
		private System.Windows.Forms.Button btLoadFromDevice;
		private System.Windows.Forms.Label lblLoadNoData;
		private System.Windows.Forms.Label lblLoadNoData2;
		private System.Windows.Forms.Panel panelLoadFromDeviceNoData;
		private System.Windows.Forms.Button btLoadOKNoData;
		private System.Windows.Forms.Label lblLoadHeadlineNoData;
		private System.Windows.Forms.Button btLoadCancelNoData;
		private System.Windows.Forms.Label lblLoadNoDataNoData;
		private System.Windows.Forms.Label labelHideCurveVal;
		private System.Windows.Forms.Label lblFile;
		private UserContols.DynValuesStatusInfo dynValuesStatusInfo1;

		/// <summary>
		/// Designer component container. Dispose checks it for null, so a control that never
		/// created one can still be disposed without an exception.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pFrame;
		private System.Windows.Forms.Panel panelCenterCurves;
		private System.Windows.Forms.Button bt100Percent2;
		private System.Windows.Forms.Panel panelUnZoom;
		private System.Windows.Forms.Button buttonCenterCurve1;
		private System.Windows.Forms.Button buttonCenterCurve2;
		private System.Windows.Forms.RadioButton rb2HideCurve;
		private Rectangle rectFrame;


		/// <summary>
		/// Custom add and remove accessors let the class keep its own named delegate field instead
		/// of relying on a compiler-generated one. The same pattern is used for all four events.
		/// </summary>
		public event GetTrendFromDeviceEvent GetTrendFromDevice
		{
			// Synchronized locks the TrendView instance for the whole accessor. Without it, two
			// threads subscribing at once could each read the old delegate, and one of the new
			// handlers would be lost in the combine-and-store step.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onGetTrendFromDevice += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onGetTrendFromDevice -= value; }
		}

		/// <summary>
		/// Same locked accessor pattern, storing handlers in onPrintDocument.
		/// </summary>
		public event PrintDocumentEvent PrintDocument
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onPrintDocument += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onPrintDocument -= value; }
		}

		/// <summary>
		/// Same locked accessor pattern, storing handlers in onNewFileLoaded.
		/// </summary>
		public event NewFileLoadedEvent NewFileLoaded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onNewFileLoaded += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onNewFileLoaded -= value; }
		}

		/// <summary>
		/// Same locked accessor pattern, storing handlers in onManualActualize.
		/// </summary>
		public event ManualActualizeEvent ManualActualize
		{
			// Removing a handler that was never added leaves the delegate unchanged, and removing
			// the last handler sets the field back to null.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onManualActualize += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onManualActualize -= value; }
		}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed objects are only touched when disposing is true, which is the path taken
			// from an explicit Dispose call. On the finalizer path, where disposing is false,
			// other managed objects may already be finalized, so only the base class runs.
			if( disposing )
			{
				// The container is disposed first, before the bitmaps below.
				if(components != null)
					components.Dispose();

				// Bitmaps
				if(bmp != null)
					bmp.Dispose();
				// Each bitmap is tested for null on its own, so a bitmap that was never created
				// does not stop the rest from being released. The fields are not cleared
				// afterwards and keep pointing at the disposed images.
				if(bmpCurves != null)
					bmpCurves.Dispose();
				if(bmpX != null)
					bmpX.Dispose();
				if(bmpXConst != null)
					bmpXConst.Dispose();
				if(bmpY != null)
					bmpY.Dispose();
				if(bmpY2 != null)
					bmpY2.Dispose();
				if(bmpYConst != null)
					bmpYConst.Dispose();
			}
			// Runs whether disposing is true or false. It comes after this class's own cleanup, so
			// the UserControl base releases its window handle and child controls last.
			base.Dispose( disposing );
		}

	}
}
