/*
 * Holds the declarations and shared state for a WinForms user control that also acts as an
 * application message filter, with the Windows key-down and key-up message codes kept for that
 * filtering. Each public event keeps its handlers in its own private delegate field, and every add
 * and remove accessor is synchronized on the control instance, so subscriptions from several
 * threads cannot overwrite each other. The control's methods share the remaining fields: drawing
 * surfaces and images, float ranges for the X and Y axes, mouse and mode state, on/off flags per
 * curve kind, curve name strings, layout offsets and the designer-created child controls. Nothing
 * here runs logic beyond field initializers, so behaviour depends on how those methods read and
 * change this state.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// UC zur Anzeige der Echokurven
    /// </summary>
    public partial class CurveViewP3 : System.Windows.Forms.UserControl, ICurveViewBase, IMessageFilter
    {
        #region IMessageFilter Member

        /// <summary>
        /// Windows-Message, die beim Drücken einer Taste gesendet wird
        /// </summary>
        private const int WM_KEYDOWN = 0x100;

        /// <summary>
        /// Windows-Message, die beim Loslassen einer Taste gesendet wird
        /// </summary>
        private const int WM_KEYUP = 0x101;

        #endregion

        #region Events

        /// <summary>
        /// Event, um den Devicerecord zu starten
        /// </summary>
        public event CurveViewEvents.StartRecordEvent StartRecord
        {
            // On an instance accessor, MethodImplOptions.Synchronized takes a lock on this control
            // object for the whole call. The += rebuilds the delegate and writes it back, and
            // without the lock two threads subscribing at once could each read the old value, so
            // one handler would be lost. Every accessor below takes the same lock, so they all run
            // one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { startRecord += value; }
            // Removing a handler that was never added leaves startRecord unchanged. Removing the
            // last one sets the field back to null, so any code that raises the event must test
            // for null before invoking it.
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { startRecord -= value; }
        }

        /// <summary>
        /// Event, um den Devicerecord zu stoppen
        /// </summary>
        public event CurveViewEvents.StopRecordEvent StopRecord
        {
            // StopRecord is kept apart from StartRecord: handlers for one are never called when
            // the other is raised, and a host that wants both must subscribe to each.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { stopRecord += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { stopRecord -= value; }
        }

        /// <summary>
        /// Event um den ersten Schuss anzuzeigen
        /// </summary>
        public event CurveViewEvents.FirstShotEvent FirstShot
        {
            // Subscribing the same handler twice adds it twice, so it runs twice per raise until
            // it is removed twice. That holds for every shot-navigation event here.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { firstShot += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { firstShot -= value; }
        }

        /// <summary>
        /// Event, um den vorherigen Schuss anzuzeigen
        /// </summary>
        public event CurveViewEvents.PreviousShotEvent PreviousShot
        {
            // Same locking pattern as the other accessors. previousShot is only replaced as a
            // whole, so a raise that has already copied the field keeps calling the handlers it
            // saw.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { previousShot += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { previousShot -= value; }
        }

        /// <summary>
        /// Event, um den nächsten Schuss anzuzeigen
        /// </summary>
        public event CurveViewEvents.NextShotEvent NextShot
        {
            // nextShot is written only inside this locked accessor, and removal takes the same
            // lock, so add and remove cannot interleave.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { nextShot += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { nextShot -= value; }
        }

        /// <summary>
        /// Event, um den letzten Schuss anzuzeigen
        /// </summary>
        public event CurveViewEvents.LastShotEvent LastShot
        {
            // lastShot starts as null, like every backing delegate here, until the first handler
            // is added.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { lastShot += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { lastShot -= value; }
        }

        /// <summary>
        /// Event, um den Shotindex zu setzen
        /// </summary>
        public event CurveViewEvents.SetCurrentIndexEvent SetCurrentIndex
        {
            // SetCurrentIndex and GetCurrentIndex use separate delegate types and separate fields,
            // so handlers on the setter are never reached through the getter.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { setCurrentIndex += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { setCurrentIndex -= value; }
        }

        /// <summary>
        /// Event, um den Shotindex zu holen
        /// </summary>
        public event CurveViewEvents.GetCurrentIndexEvent GetCurrentIndex
        {
            // The lock on the instance also orders this accessor against the GetNumberOfShots
            // accessors, since all of them lock the same object.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getCurrentIndex += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getCurrentIndex -= value; }
        }

        /// <summary>
        /// Event, um die Anzahl der Schüsse zu holen
        /// </summary>
        public event CurveViewEvents.GetNumberOfShotsEvent GetNumberOfShots
        {
            // As with the other events, a handler's return value, if its delegate type has one, is
            // not handled by these accessors; they only store and drop subscriptions.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getNumberOfShots += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getNumberOfShots -= value; }
        }

        /// <summary>
        /// Event, um die Echokurve anzuzeigen
        /// </summary>
        public event CurveViewEvents.EchoCurveSelectedEvent EchoCurveSelected
        {
            // The curve-selection events from here to DetectionVoltCurveSelected each have their
            // own delegate type and field, so subscribing to one curve kind gives no notice for
            // another.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { echoCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { echoCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um die Detektionskurve anzuzeigen
        /// </summary>
        public event CurveViewEvents.DetectionCurveSelectedEvent DetectionCurveSelected
        {
            // detectionCurveSelected follows the same synchronized add/remove pattern as
            // echoCurveSelected.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { detectionCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { detectionCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um die Differenzkurve anzuzeigen
        /// </summary>
        public event CurveViewEvents.ErrorCurveSelectedEvent ErrorCurveSelected
        {
            // The summary speaks of a difference curve, but the event and its field carry the
            // Error name; errorCurveSelected is the field that holds these handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { errorCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { errorCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um die logarithmierte Echokurve anzuzeigen
        /// </summary>
        public event CurveViewEvents.EchoCurveLogSelectedEvent EchoCurveLogSelected
        {
            // Synchronized subscription; echoCurveLogSelected is replaced by a new combined
            // delegate on each add.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { echoCurveLogSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { echoCurveLogSelected -= value; }
        }

        /// <summary>
        /// Event, um die Raw-Kurve anzuzeigen
        /// </summary>
        public event CurveViewEvents.RawCurveSelectedEvent RawCurveSelected
        {
            // rawCurveSelected and the volt variant further down are different fields, so a
            // raw-curve subscriber does not get volt-curve selections.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { rawCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { rawCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um die Baseline anzuzeigen
        /// </summary>
        public event CurveViewEvents.BaselineCurveSelectedEvent BaselineCurveSelected
        {
            // Same locked add/remove pattern; baselineCurveSelected is null until subscribed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { baselineCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { baselineCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um die Differenzbaseline-Kurve anzuzeigen
        /// </summary>
        public event CurveViewEvents.DifferenceBaselineCurveSelectedEvent DifferenceBaselineCurveSelected
        {
            // differenceBaselineCurveSelected is separate from baselineCurveSelected, despite the
            // similar purpose in the summaries.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { differenceBaselineCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { differenceBaselineCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um die Raw-Kurve in Volt anzuzeigen
        /// </summary>
        public event CurveViewEvents.RawCurveVoltCurveSelectedEvent RawCurveVoltCurveSelected
        {
            // The event name repeats Curve twice; the backing field rawCurveVoltCurveSelected
            // follows that name exactly.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { rawCurveVoltCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { rawCurveVoltCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um die ursprüngliche Echokurve anzuzeigen
        /// </summary>
        public event CurveViewEvents.EchoCurveComparisonSelectedEvent EchoCurveComparisonSelected
        {
            // echoCurveComparisonSelected is the one curve event whose curve name string has no
            // matching Hold string among the name fields below.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { echoCurveComparisonSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { echoCurveComparisonSelected -= value; }
        }

        /// <summary>
        /// Event, um die Detektionskurve in Volt anzuzeigen
        /// </summary>
        public event CurveViewEvents.DetectionVoltCurveSelectedEvent DetectionVoltCurveSelected
        {
            // detectionVoltCurveSelected is a single event, while the flag fields keep separate
            // positive and negative volt detection flags.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { detectionVoltCurveSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { detectionVoltCurveSelected -= value; }
        }

        /// <summary>
        /// Event, um den Plics-Dialog für Überfüllung anzuzeigen
        /// </summary>
        public event CurveViewEvents.OverfillSelectedEvent OverfillSelected
        {
            // OverfillSelected follows the same locked pattern; overfillSelected holds its
            // handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { overfillSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { overfillSelected -= value; }
        }

        /// <summary>
        /// Event, um den Plics-Dialog für Echowerte anzuzeigen
        /// </summary>
        public event CurveViewEvents.ShowEchoEvent ShowEcho
        {
            // ShowEcho and ShowEchoP3 share the same summary but are separate events with separate
            // delegate types and fields, so a handler on one is never called for the other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { showEcho += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { showEcho -= value; }
        }

        /// <summary>
        /// Event, um den Plics-Dialog für Echowerte anzuzeigen
        /// </summary>
        public event CurveViewEvents.ShowEchoP3Event ShowEchoP3
        {
            // showEchoP3 is the field for the P3 variant; subscribe here for handlers that should
            // run when the P3 dialog is requested.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { showEchoP3 += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { showEchoP3 -= value; }
        }

        /// <summary>
        /// Event, um eine Datei zu laden
        /// </summary>
        public event CurveViewEvents.OpenFileEvent OpenFile
        {
            // The three file events OpenFile, SaveFile and NewFile each lock the control instance
            // while changing their own field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { openFile += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { openFile -= value; }
        }

        /// <summary>
        /// Event, um eine Datei zu speichern
        /// </summary>
        public event CurveViewEvents.SaveFileEvent SaveFile
        {
            // saveFile is replaced, never changed in place, when handlers are added or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { saveFile += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { saveFile -= value; }
        }

        /// <summary>
        /// Event, Variablen für neue Datei zurücksetzen
        /// </summary>
        public event CurveViewEvents.NewFileEvent NewFile
        {
            // newFile starts as null like the other backing delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { newFile += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { newFile -= value; }
        }

        /// <summary>
        /// Event, um Sensorinformation zu holen
        /// </summary>
        public event CurveViewEvents.GetSensorInfoEvent GetSensorInfo
        {
            // Query-style events such as GetSensorInfo use the same accessor pattern as
            // notifications; the accessors put no limit on how many handlers attach.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getSensorInfo += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getSensorInfo -= value; }
        }

        /// <summary>
        /// Event, um Anzeigeeinstellungen ins Dtm-Manager zu übergeben
        /// </summary>
        public event CurveViewEvents.SetSettingsToManagerEvent SetSettingsToManager
        {
            // setSettingsToManager holds the handlers that receive display settings; its locking
            // matches the rest.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { setSettingsToManager += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { setSettingsToManager -= value; }
        }

        /// <summary>
        /// Event, um aktuelles Shotobjekt zu holen
        /// </summary>
        public event CurveViewEvents.GetCurrentShotEvent GetCurrentShot
        {
            // getCurrentShot is kept apart from the es and esSaved fields below; those fields are
            // separate references on the control.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getCurrentShot += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getCurrentShot -= value; }
        }

        /// <summary>
        /// Event, um den Mode des Dtm-Managers zu holen
        /// </summary>
        public event CurveViewEvents.GetModeEvent GetMode
        {
            // GetMode, GetState and GetServiceRecordState each have their own field; the
            // managerState and managerServiceState fields near the end are separate storage.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getMode += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getMode -= value; }
        }

        /// <summary>
        /// Event, um den Status des Dtm-Managers zu holen
        /// </summary>
        public event CurveViewEvents.GetStateEvent GetState
        {
            // Synchronized add for getState, same lock object as every other accessor.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getState += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getState -= value; }
        }

        /// <summary>
        /// Event, um den Service-Recordstatus des Dtm-Managers zu holen
        /// </summary>
        public event CurveViewEvents.GetServiceRecordStateEvent GetServiceRecordState
        {
            // Synchronized add for getServiceRecordState.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getServiceRecordState += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getServiceRecordState -= value; }
        }

        /// <summary>
        /// Event, um Information zu bekommen, ob aktuelle Schuss von eine Datei geladen wurde
        /// </summary>
        public event CurveViewEvents.GetShotIsFromFileEvent GetShotIsFromFile
        {
            // getShotIsFromFile is separate from the bShotFromFile flag near the end of the
            // fields; this accessor only manages subscriptions and never writes that flag.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getShotIsFromFile += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getShotIsFromFile -= value; }
        }

        /// <summary>
        /// Event, um den Dateinamen zu holen
        /// </summary>
        public event CurveViewEvents.GetFileNameEvent GetFileName
        {
            // getFileName holds its handlers; the accessors never touch the sFilenameName or
            // lblFileText strings.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getFileName += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getFileName -= value; }
        }

        /// <summary>
        /// Event, um eine neue Geschwindigkeit zu setzen
        /// </summary>
        public event CurveViewEvents.NewSpeedEvent NewSpeed
        {
            // newSpeed follows the same pattern; with several handlers attached, each one is
            // called on a raise.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { newSpeed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { newSpeed -= value; }
        }

        /// <summary>
        /// Event, um das Dokument zu drucken
        /// </summary>
        public event CurveViewEvents.PrintDocumentEvent PrintDocument
        {
            // Last of the public events; printDocument is null until a handler is added.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { printDocument += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { printDocument -= value; }
        }
        #endregion

        #region private messages

        /// <summary>
        /// Backing fields for the events above, one each, declared in the same order. Each holds an
        /// immutable multicast delegate that the accessors swap out as a whole.
        /// </summary>
        private CurveViewEvents.StartRecordEvent startRecord;
        private CurveViewEvents.StopRecordEvent stopRecord;
        private CurveViewEvents.FirstShotEvent firstShot;
        private CurveViewEvents.PreviousShotEvent previousShot;
        private CurveViewEvents.NextShotEvent nextShot;
        private CurveViewEvents.LastShotEvent lastShot;
        private CurveViewEvents.SetCurrentIndexEvent setCurrentIndex;
        private CurveViewEvents.GetCurrentIndexEvent getCurrentIndex;
        private CurveViewEvents.GetNumberOfShotsEvent getNumberOfShots;
        private CurveViewEvents.EchoCurveSelectedEvent echoCurveSelected;
        private CurveViewEvents.DetectionCurveSelectedEvent detectionCurveSelected;
        private CurveViewEvents.ErrorCurveSelectedEvent errorCurveSelected;
        private CurveViewEvents.EchoCurveLogSelectedEvent echoCurveLogSelected;
        private CurveViewEvents.RawCurveSelectedEvent rawCurveSelected;
        private CurveViewEvents.BaselineCurveSelectedEvent baselineCurveSelected;
        private CurveViewEvents.DifferenceBaselineCurveSelectedEvent differenceBaselineCurveSelected;
        private CurveViewEvents.RawCurveVoltCurveSelectedEvent rawCurveVoltCurveSelected;
        private CurveViewEvents.EchoCurveComparisonSelectedEvent echoCurveComparisonSelected;
        private CurveViewEvents.DetectionVoltCurveSelectedEvent detectionVoltCurveSelected;
        private CurveViewEvents.OverfillSelectedEvent overfillSelected;
        private CurveViewEvents.ShowEchoEvent showEcho;
        private CurveViewEvents.ShowEchoP3Event showEchoP3;
        private CurveViewEvents.OpenFileEvent openFile;
        private CurveViewEvents.SaveFileEvent saveFile;
        private CurveViewEvents.NewFileEvent newFile;
        private CurveViewEvents.GetSensorInfoEvent getSensorInfo;
        private CurveViewEvents.SetSettingsToManagerEvent setSettingsToManager;
        private CurveViewEvents.GetCurrentShotEvent getCurrentShot;
        private CurveViewEvents.GetModeEvent getMode;
        private CurveViewEvents.GetStateEvent getState;
        private CurveViewEvents.GetServiceRecordStateEvent getServiceRecordState;
        private CurveViewEvents.GetShotIsFromFileEvent getShotIsFromFile;
        private CurveViewEvents.GetFileNameEvent getFileName;
        private CurveViewEvents.NewSpeedEvent newSpeed;
        private CurveViewEvents.PrintDocumentEvent printDocument;
        /// <summary>
        /// From here down the delegate fields keep the same pattern but none of the public events
        /// above wrap them. They are null until control code assigns them.
        /// </summary>
        private CurveViewEvents.ResolutionChangedEvent resolutionChanged;
        private CurveViewEvents.EchodataActiveEvent echodataActive;
        private CurveViewEvents.ExtendedRangeActiveEvent extendedRangeActive;
        private CurveViewEvents.SetCommentEvent setComment;
        private CurveViewEvents.GetCommentEvent getComment;
        private CurveViewEvents.NewFileLoadedEvent newFileLoaded;
        private CurveViewEvents.FileIsTemporaryEvent fileIsTemporary;
        private CurveViewEvents.SelectedEchoDataIdNoEvent selectedEchoDataIdNo;
        private CurveViewEvents.UnitChangedEvent unitChanged;
        /// <summary>
        /// The field name says Sensor while its delegate type says Device; use the field name as it
        /// stands when referring to it.
        /// </summary>
        private CurveViewEvents.GetSavedCurvesFromDeviceEvent getSavedCurvesFromSensor;
        private CurveViewEvents.GetIsEchocurveLoadedFromDeviceEvent isEchocurveLoadedFromSensor;
        private CurveViewEvents.ShowEchoTableEvent showEchoTable;
        private CurveViewEvents.GetViewerSettingsEvent getViewerSettings;

        #endregion

        VisibleControlsHelper helper;

        // Grafikobjekt für die Ausgabe (doublebuffering)
        private System.Drawing.Graphics gr = null;

        // Aktuellen Startpunkt der gedrückten Mousetaste
        private System.Drawing.Point pStart = Point.Empty;
        /// <summary>
        /// Starts at Point.Empty, the (0,0) point, the same as pStart, so a comparison with
        /// Point.Empty shows whether either has been set since.
        /// </summary>
        private System.Drawing.Point pShifted = Point.Empty;

        /// <summary>
        /// Unlike gr, img is not given an explicit initializer, but as a reference field it is null
        /// until assigned.
        /// </summary>
        private Image img;

        /// <summary>
        /// MouseButtons.None is the "no button" value of the flags enum, so a check against None
        /// shows whether a press has been recorded.
        /// </summary>
        private System.Windows.Forms.MouseButtons clickedButton = System.Windows.Forms.MouseButtons.None;
        /// <summary>
        /// Kept separate from clickedButton, so two button states can be tracked at once.
        /// </summary>
        private System.Windows.Forms.MouseButtons holdButton = System.Windows.Forms.MouseButtons.None;

        /// <summary>
        /// Starts false, so the control begins with no double click recorded.
        /// </summary>
        private bool dblClk = false;
        /// <summary>
        /// The control starts outside shift mode; this flag is separate from bShiftCurveActive
        /// further down.
        /// </summary>
        private bool bShiftModus = false;

        /// <summary>
        /// The three cursors have no initializer, so they are null until assigned and must be set
        /// before being given to a control.
        /// </summary>
        private System.Windows.Forms.Cursor defaultCursor;
        private System.Windows.Forms.Cursor handMove;
        private System.Windows.Forms.Cursor handArrow;

        /// <summary>
        /// The images from imgBitmap to imgSaved, like imgGrid and imgMinMax, are null until
        /// assigned. Image implements IDisposable, so a replaced image should be disposed.
        /// </summary>
        private Image imgBitmap;
        private Image imgX;
        private Image imgY;
        private Image imgDist;
        private Image imgSaved;

        /// <summary>
        /// Starts false, as bool fields do by default.
        /// </summary>
        private bool bPosChanged;

        /// <summary>
        /// Separate image fields let the grid and the min/max drawing be kept apart from imgBitmap.
        /// </summary>
        private Image imgGrid;
        private Image imgMinMax;

        // liefern die Startkoordinaten der geladenen Kurve zurück - mit Unzoomborder
        private float fStartXPic;
        /// <summary>
        /// Pairs with fStartXPic to give the X range; all four Pic values start at 0, so an empty
        /// range is possible before a curve is loaded.
        /// </summary>
        private float fEndXPic;
        /// <summary>
        /// Y counterparts of the X Pic pair, both 0 until set.
        /// </summary>
        private float fStartYPic;
        private float fEndYPic;

        // liefert die aktuellen Startkoordinaten der geladenen Kurve
        private float fStartYUnzoom;
        /// <summary>
        /// Pairs with fStartYUnzoom; both start at 0.
        /// </summary>
        private float fEndYUnzoom;

        /// <summary>
        /// The Show pairs for X and Y are stored apart from the Pic and Unzoom pairs, so the
        /// visible range can differ from the loaded range.
        /// </summary>
        private float fStartXShow;
        private float fEndXShow;

        /// <summary>
        /// Float Y bounds of the Show range; being float, values after repeated zoom steps may
        /// carry rounding error, so compare them with a tolerance rather than exact equality.
        /// </summary>
        private float fStartYShow;
        private float fEndYShow;

        // merken sich die Werte der ersten Kurve
        private float fStartXBack;
        /// <summary>
        /// Back pair for X; with fStartXBack it keeps the first curve's X range.
        /// </summary>
        private float fEndXBack;

        /// <summary>
        /// Back pair for Y, stored apart from every other range set, so later Show changes do not
        /// overwrite it.
        /// </summary>
        private float fStartYBack;
        private float fEndYBack;

        // Flag bei erster kurve gesetzt
        private bool bUnzoomToFirstCurve;
        #region members

        /// <summary>
        /// Viewer
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.EchoCurveViewer ecv;

        /// <summary>
        /// Info
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.EchoPictureInfo epi;

        /// <summary>
        /// Echoshot
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.EchoShot es = null;

        /// <summary>
        /// Echoshot
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.EchoShot esSaved = null;

        /// <summary>
        /// Gespeicherte Kurven wurden angefordert
        /// </summary>
        private int iSavedCurvesShows;

        /// <summary>
        /// Identifikationsnummer des Datensatzes, der angezeigt werden soll
        /// </summary>
        private int iIdNrOfDataToShow = 0;

        /// <summary>
        /// Y-Position des letzten gezeichneten Infotextes auf Infodiagramm
        /// </summary>
        private int iYPositionOfInfo = 0;

        /// <summary>
        /// X-Position der letzten gezeichneten Echo Kurve
        /// </summary>
        private int iXPositionOfLastEcho = 0;

        /// <summary>
        /// Echos Daten Plics-Peak3
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.EchosDataP3 edtP3 = null;

        /// <summary>
        /// Falschsignalausblendung Daten Plics-Peak3
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.FalseSignalsDataP3 edtFalseSigP3 = null;

        /// <summary>
        /// Flag, kommt das Device aus dem Recordmodus
        /// </summary>
        private bool bRecordOn;

        // Kennzeichen, ob die entsprechende Kurve angezeigt werden soll
        private bool bEchoCurveActive = false;
        /// <summary>
        /// Every curve flag from here on starts false, so no curve kind is shown until one is
        /// switched on.
        /// </summary>
        private bool bDetectionCurveActive = false;
        private bool bErrorCurveActive = false;
        private bool bEchoCurveLogActive = false;
        private bool bRawCurveActive = false;
        private bool bEchoCurveComparisonActive = false;
        private bool bOverfillActive = false;
        private bool bFocusAreaActive = false;
        private bool bBaselineCurveActive = false;
        private bool bDifferenceBaselineCurveActive = false;
        private bool bRawCurveVoltActive = false;
        /// <summary>
        /// Positive and negative volt detection curves have separate flags, so both, one or neither
        /// can be on.
        /// </summary>
        private bool bDetectionCurveVoltPosActive = false;
        private bool bDetectionCurveVoltNegActive = false;
        /// <summary>
        /// Two separate flags, one for active and one for enable, so the high-resolution option can
        /// be enabled but off.
        /// </summary>
        private bool bOptionsHighresActive = false;
        private bool bOptionsHighresEnable = false;
        /// <summary>
        /// Readonly and true: it can only be set here or in a constructor, so this option stays on
        /// for the control's whole life.
        /// </summary>
        private readonly bool bOptionsEchodataActive = true;
        private bool bOptionsExtendedActive = false;
        private bool bOptionsLegendeActive = false;
        private bool bEchoDataTableVisible = false;
        /// <summary>
        /// Starts false, so painting is not held back at startup.
        /// </summary>
        private bool bNoPaintNow = false;
        private bool bNewFile = false;
        private bool bInfoOfPointIsVisible = false;
        /// <summary>
        /// Starts false, so the control begins in its offline state.
        /// </summary>
        private bool bOnline = false;
        private bool bMouseMoved = false;
        private bool bShiftCurveActive = false;
        private bool bContextmenu = false;
        /// <summary>
        /// Starts false, so double clicks are not blocked at first; timerNoDblClick below is a
        /// separate timer field.
        /// </summary>
        private bool bNoDblClick = false;

        /// <summary>
        /// Initialized to an empty string rather than left null, like all the string fields here,
        /// so string methods can be called before any assignment.
        /// </summary>
        private string note = "";

        /// <summary>
        /// Integer progress value, 0 at start.
        /// </summary>
        private int progress = 0;

        #region Namen der Kurven

        // Namen der Kurven
        private string sEchoCurveName = "";
        /// <summary>
        /// Curve name fields in declaration order; sEchoCurveName has no doc comment but goes with
        /// them.
        /// </summary>
        private string sDetektionCurveName = "";
        private string sFalseSignalCurveName = "";
        private string sLogEchoCurveName = "";
        private string sRawCurveName = "";
        private string sEchoCurveComparisonName = "";
        private string sOverfillName = "";
        private string sBaselineCurve = "";
        private string sDifferenceBaselineCurve = "";
        /// <summary>
        /// The positive and negative detection threshold names are separate, matching the two volt
        /// detection flags above.
        /// </summary>
        private string sDetectionTresholdCurvePos = "";
        private string sDetectionTresholdCurveNeg = "";

        /// <summary>
        /// The Hold names mirror the names above one for one, except that sEchoCurveComparisonName
        /// has no Hold counterpart.
        /// </summary>
        private string sEchoCurveNameHold = "";
        private string sDetektionCurveNameHold = "";
        private string sFalseSignalCurveNameHold = "";
        private string sLogEchoCurveNameHold = "";
        private string sRawCurveNameHold = "";
        private string sOverfillNameHold = "";
        private string sBaselineCurveHold = "";
        private string sDifferenceBaselineCurveHold = "";
        private string sDetectionTresholdCurvePosHold = "";
        private string sDetectionTresholdCurveNegHold = "";

        /// <summary>
        /// File name string, kept apart from lblFileText, so the two can differ.
        /// </summary>
        private string sFilenameName = "";
        /// <summary>
        /// A single Hold curve name, in addition to the per-curve Hold names above.
        /// </summary>
        private string sHoldCurveName = "";
        /// <summary>
        /// Font implements IDisposable, so a font that is replaced should be disposed.
        /// </summary>
        private Font fnt;
        /// <summary>
        /// Color is a struct, so barCol and textCol are Color.Empty until assigned; drawing with
        /// Color.Empty gives a fully transparent color.
        /// </summary>
        private Color barCol;
        private Color textCol;
        #endregion

        /// <summary>
        /// Enumuration der verschiedenen Anzeigemodis
        /// </summary>
        private CurveViewEvents.CurveViewMode eCurveViewMode;

        /// <summary>
        /// Dictionary
        /// </summary>
        private TextProvider dictionary = null;

        /// <summary>
        /// Devicecontext
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.DtmContext context = null;

        #region Max, Min, Skalierungswerrte

        /// <summary>
        /// Public and writable, so outside code can change the unit id directly, with no event
        /// raised and no redraw started.
        /// </summary>
        public int iUnitId = 6018;

        // Trackbar-Minimumwert zur Anzeige vergrößerter Grafiken
        private int iTrackBarMin = 0;

        /// <summary>
        /// The grid start and end are doubles while the axis ranges above are floats, so moving
        /// values between them needs explicit casts.
        /// </summary>
        private double dGridStart = 0.0;
        private double dGridEnd = 0.0;
        #endregion

        /// <summary>
        /// Holder bzw Mittelwertkurve
        /// </summary>
        private CurveHold cbHold;

        /// <summary>
        /// Filelabel
        /// </summary>
        private string lblFileText = "";

        /// <summary>
        /// Textdarstellungsart
        /// </summary>
        private TextRenderingHint textRenderingHint = TextRenderingHint.AntiAlias;

        /// <summary>
        /// Sichtbarkeit von checkBoxCurveSel1
        /// </summary>
        private bool bCheckBoxCurveSel1Visible = false;

        /// <summary>
        /// Sichtbarkeit von checkBoxCurveSel2
        /// </summary>
        private bool bCheckBoxCurveSel2Visible = false;

        /// <summary>
        /// Sichtbarkeit von checkBoxCurveSel3
        /// </summary>
        private bool bCheckBoxCurveSel3Visible = false;

        /// <summary>
        /// Sichtbarkeit von checkBoxCurveSel4
        /// </summary>
        private bool bCheckBoxCurveSel4Visible = false;

        /// <summary>
        /// Sichtbarkeit von checkBoxCurveSel5
        /// </summary>
        private bool bCheckBoxCurveSel5Visible = false;

        /// <summary>
        /// Sichtbarkeit von checkBoxCurveSelComp
        /// </summary>
        private bool bCheckBoxCurveSelCompVisible = false;

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool bOpenWithStoersignalausblendung = false;
        #endregion

        #region consts

        /// <summary>
        /// These layout values are readonly instance fields rather than const, so a constructor may
        /// still assign them. They are offsets, as the designer lays the controls out: the bitmap's
        /// left and top in the view and its width and height against the view's, the others against
        /// the bitmap's edges. panelX is 10 px wider on either side, hScrollBar1 15 px. Change a
        /// left value and its width together, or those right ends drift apart.
        /// </summary>
        private readonly int iOffTrackBarSeletShotNrLeft        = -10;
        /// <summary>
        /// The track bar starts at the same left value (-10) as panelX and is as wide.
        /// </summary>
        private readonly int iOffTrackBarSeletShotNrWidth       = 20;
        /// <summary>
        /// Label Y sits 40 px left of and 30 px above the bitmap, further out than panelY at -45/-5
        /// and VScrollBar1 at -60/-15.
        /// </summary>
        private readonly int iOffLabelYLeft                     = -40; 
        /// <summary>
        /// With -30, labelY starts above panelDist's top (-35 + 5) and below panelDist's own top.
        /// </summary>
        private readonly int iOffLabelYTop                      = -30; 
        /// <summary>
        /// panelDist starts 5 px left of the bitmap; imgDist is shifted by the same amount.
        /// </summary>
        private readonly int iOffPanelDistLeft                  = -5; 
        /// <summary>
        /// panelDist sits 35 px above the bitmap, above the label Y row (-30).
        /// </summary>
        private readonly int iOffPanelDistTop                   = -35; 
        /// <summary>
        /// With a left offset of -5, a width offset of 10 gives 5 px extra on each side, so
        /// panelDist stays centered over the bitmap.
        /// </summary>
        private readonly int iOffPanelDistWidth                 = 10;
        /// <summary>
        /// VScrollBar1 starts 15 px above the bitmap, left of panelY.
        /// </summary>
        private readonly int iOffVScrollBar1Left                = -60; 
        /// <summary>
        /// VScrollBar1 starts 15 px above the bitmap.
        /// </summary>
        private readonly int iOffVScrollBar1Top                 = -15; 
        /// <summary>
        /// The height offset equals the top shift of 15, so the scrollbar's bottom edge lines up
        /// with the bitmap's bottom edge.
        /// </summary>
        private readonly int iOffVScrollBar1Height              = 15;
        /// <summary>
        /// At -45 panelY starts 15 px right of VScrollBar1 (-60) and 45 px left of the bitmap.
        /// </summary>
        private readonly int iOffPanelYLeft                     = -45; 
        /// <summary>
        /// panelY starts 5 px above the bitmap, so its scale lines up with imgY (drawn 5 px down).
        /// </summary>
        private readonly int iOffPanelYTop                      = -5; 
        /// <summary>
        /// With a top of -5, a height offset of 25 makes panelY end 20 px below the bitmap's bottom
        /// edge.
        /// </summary>
        private readonly int iOffPanelYHeight                   = 25;
        /// <summary>
        /// Bitmap left of 70 px inside the view.
        /// </summary>
        private readonly int iOffPanelBitmapLeft                = 70; 
        /// <summary>
        /// Bitmap top of 90 px inside the view.
        /// </summary>
        private readonly int iOffPanelBitmapTop                 = 90; 
        /// <summary>
        /// panelBitmap is placed at 70/90 and is 100 px narrower and 130 px shorter than the view.
        /// </summary>
        private readonly int iOffPanelBitmapWidth               = -100; 
        /// <summary>
        /// With a top of 90, a height offset of -130 leaves 40 px below the bitmap, e.g. a 500 px
        /// view gives a 370 px bitmap ending at 460.
        /// </summary>
        private readonly int iOffPanelBitmapHeight              = -130;
        /// <summary>
        /// panelX starts at the bitmap's bottom edge, HScrollBar1 25 px below it, labelX 9 px.
        /// </summary>
        private readonly int iOffPanelXLeft                     = -10; 
        /// <summary>
        /// Zero top offset, so panelX begins at the bitmap's bottom edge.
        /// </summary>
        private readonly int iOffPanelXTop                      = 0; 
        /// <summary>
        /// Width offset 20 with left -10: 10 px extra on each side, so panelX is centered under the
        /// bitmap.
        /// </summary>
        private readonly int iOffPanelXWidth                    = 20;
        /// <summary>
        /// labelX is offset 10 px right of the bitmap's left edge, where panelX starts 10 px left
        /// of it.
        /// </summary>
        private readonly int iOffLabelXLeft                     = 10; 
        private readonly int iOffLabelXTop                      = 9;
        /// <summary>
        /// HScrollBar1 starts 15 px left of the bitmap.
        /// </summary>
        private readonly int iOffHScrollBar1Left                = -15; 
        /// <summary>
        /// 25 px below the bitmap's bottom, where panelY ends 20 px below it.
        /// </summary>
        private readonly int iOffHScrollBar1Top                 = 25; 
        /// <summary>
        /// Width offset 30 with left -15 gives 15 px on each side.
        /// </summary>
        private readonly int iOffHScrollBar1Width               = 30;

        #endregion

        #region Control-Variable
        /// <summary>
        /// Designer-created child controls; they stay null until component setup runs, so no method
        /// may use them before then.
        /// </summary>
        private System.Windows.Forms.Label labelX;
        private System.Windows.Forms.Label labelY;
        /// <summary>
        /// panelX, panelDist, panelBitmap and panelY use the PanelDb type instead of Panel, while
        /// panel1, panel2 and the other plain panels use Panel.
        /// </summary>
        private PanelDb panelX;
        private System.Windows.Forms.Button btStop;
        private System.Windows.Forms.Button btPlay;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btLast;
        private System.Windows.Forms.Button btNext;
        private System.Windows.Forms.Button btPrev;
        private System.Windows.Forms.Button btFirst;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bt100Percent;
        private System.Windows.Forms.Button btZoomModus;
        private System.Windows.Forms.Button btShiftModus;
        private PanelDb panelDist;
        private PanelDb panelBitmap;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.Label lblDatum;
        /// <summary>
        /// System.Windows.Forms.Timer raises Tick on the UI thread, so handlers of this and the
        /// other timers can touch controls without Invoke.
        /// </summary>
        private System.Windows.Forms.Timer timerShowContextMenu;
        /// <summary>
        /// Uses the older System.Windows.Forms.ContextMenu and MenuItem types rather than
        /// ContextMenuStrip, so its items are MenuItem objects.
        /// </summary>
        private System.Windows.Forms.ContextMenu cmPanelBitmap;
        private System.Windows.Forms.MenuItem menuItemUnZoom;
        /// <summary>
        /// Tick events of a Windows Forms timer are not raised while the UI thread is busy, so a
        /// long handler delays the next tick.
        /// </summary>
        private System.Windows.Forms.Timer timerPlay;
        private System.Windows.Forms.Panel panelPlayStop;
        private System.Windows.Forms.MenuItem miTimeScroll;
        private System.Windows.Forms.MenuItem miFile;
        private System.Windows.Forms.MenuItem miFileOpen;
        private System.Windows.Forms.Panel panelProgress;
        private System.Windows.Forms.MenuItem miFilePrint;
        private System.Windows.Forms.MenuItem miUnitM;
        private System.Windows.Forms.MenuItem miUnitFt;
        private System.Windows.Forms.MenuItem miUnit;
        private System.Windows.Forms.TrackBar trackBarSelectShotNr;
        private System.Windows.Forms.TextBox tbShotNr;
        /// <summary>
        /// Like the other WinForms timers here, it fires only after Enabled is set or Start is
        /// called.
        /// </summary>
        private System.Windows.Forms.Timer timerNoDblClick;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Panel panelNote;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.RichTextBox richTextBoxNote;
        private HelpProvider hp;
        private PanelDb panelY;
        private System.Windows.Forms.Label lblInfoDevTag;
        private System.Windows.Forms.Label lblInfoDevTagVal;
        private System.Windows.Forms.Label lblInfoDevName;
        private System.Windows.Forms.Label lblInfoDevNameVal;
        private System.Windows.Forms.Label lblInfoDevSnVal;
        private System.Windows.Forms.Label lblInfoDevSn;
        private System.Windows.Forms.Button btInfoOK;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Panel panelZoomsettings;
        private System.Windows.Forms.Label lblZoomsettings;
        private System.Windows.Forms.Button btZoomsettingsCancel;
        private System.Windows.Forms.Button btZoomsettingsOK;
        private System.Windows.Forms.GroupBox gbZoomsettingsDistance;
        private System.Windows.Forms.GroupBox gbZoomsettingsAmplitude;
        private System.Windows.Forms.TextBox tbZoomsettingsDistanceFrom;
        private System.Windows.Forms.TextBox tbZoomsettingsDistanceTo;
        private System.Windows.Forms.TextBox tbZoomsettingsAmplitudeFrom;
        private System.Windows.Forms.TextBox tbZoomsettingsAmplitudeTo;
        private System.Windows.Forms.Label lblZoomsettingsDistanceFrom;
        private System.Windows.Forms.Label lblZoomsettingsDistanceTo;
        private System.Windows.Forms.Label lblZoomsettingsAmplitudeFrom;
        private System.Windows.Forms.Label lblZoomsettingsAmplitudeTo;
        private System.Windows.Forms.MenuItem menuItemZoomSettings;
        private System.Windows.Forms.Label lblZoomsettingsDistanceToUnit;
        private System.Windows.Forms.Label lblZoomsettingsDistanceFromUnit;
        private System.Windows.Forms.Label lblZoomsettingsAmplitudeToUnit;
        private System.Windows.Forms.Label lblZoomsettingsAmplitudeFromUnit;
        private System.Windows.Forms.Label lblToolTip;
        private System.Windows.Forms.Timer timerToolTip;
        private System.Windows.Forms.Button buttonKeyControls;
        private System.Windows.Forms.MenuItem miLoadFromDevice;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label lblHerkunft;
        private System.Windows.Forms.MenuItem miSplitterFocus;
        private System.Windows.Forms.Panel panelBtLoad;
        private System.Windows.Forms.Button btLoadFromDevice;
        /// <summary>
        /// Container for non-visual components such as timers; disposing the container disposes
        /// every component added to it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox checkBoxCurveSel4;
        private System.Windows.Forms.CheckBox checkBoxCurveSel3;
        private System.Windows.Forms.CheckBox checkBoxCurveSel2;
        private System.Windows.Forms.CheckBox checkBoxCurveSel1;
        private System.Windows.Forms.Panel panelCurveOptions;
        private System.Windows.Forms.CheckBox checkBoxCurveOpt1;
        private System.Windows.Forms.CheckBox checkBoxCurveOpt2;
        private System.Windows.Forms.CheckBox checkBoxCurveOpt3;
        private System.Windows.Forms.CheckBox checkBoxCurveOpt4;
        private System.Windows.Forms.CheckBox checkBoxCurveOpt5;
        private System.Windows.Forms.Button btCurveHold;
        private System.Windows.Forms.Panel panelProgress2;
        /// <summary>
        /// The two DockedDialog fields are typed by their own class rather than a WinForms control
        /// type.
        /// </summary>
        private DockedDialog dockedDialogCurveSelectAnchor;
        /// <summary>
        /// Radio buttons in the same parent container are mutually exclusive, so only one view
        /// radio button per panel can be checked.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonViewPos;
        private System.Windows.Forms.RadioButton radioButtonViewNeg;
        private System.Windows.Forms.RadioButton radioButtonViewError;
        private System.Windows.Forms.CheckBox checkBoxCurveSel5;
        private System.Windows.Forms.CheckBox checkBoxCurveSelComp;
        private System.Windows.Forms.Panel panelCurveSelectCurve;
        private System.Windows.Forms.Panel panelCurveSelectView;
        private System.Windows.Forms.Panel panelCurveSelectComp;
        private System.Windows.Forms.RadioButton radioButtonViewBasic;
        private System.Windows.Forms.RadioButton radioButtonViewFree;
        private System.Windows.Forms.Button btnNotizen;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.MenuItem miInfo;
        private System.Windows.Forms.MenuItem miFileSaveAs;
        private System.Windows.Forms.Label labelInfo;
        private DockedDialog dockedDialogCurveOptionsAnchor;
        #endregion

        #region neue Variablen
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool bMBDownOnTB1 = false;
        /// <summary>
        /// As an enum field without an initializer it holds the enum's zero value until assigned,
        /// and that value need not be a named member.
        /// </summary>
        private EchoManager.States managerState;
        private EchoManager.ServiceRecordStates managerServiceState;
        /// <summary>
        /// Starts false, so a shot is not treated as file-loaded until this is set.
        /// </summary>
        private bool bShotFromFile = false;

        /// <summary>
        /// Starts as Point.Empty; the field name is kept as spelled.
        /// </summary>
        private Point pMosuePosition = Point.Empty;
        /// <summary>
        /// Rectangle is a struct, so rectFrame starts as Rectangle.Empty, with zero position and
        /// size.
        /// </summary>
        private Rectangle rectFrame;
        /// <summary>
        /// Panel field with no initializer, null until a panel is created and assigned.
        /// </summary>
        private Panel pFrame;

        #endregion
    }
}
