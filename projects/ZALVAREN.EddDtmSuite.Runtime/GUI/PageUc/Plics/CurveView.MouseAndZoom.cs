/*
 * Sets up the curve view, adapts its menus, unit labels and Y range to the sensor platform and
 * viewer mode, and turns mouse, wheel, button and scrollbar input into changes of the visible data
 * window. That window is the four Show floats, which move inside the full range held by the Pic
 * floats, while the Back floats keep a wider step-back range. Every zoom or pan handler first
 * changes the Show values, then calls calcBitmapSize and getBitmap, and panelBitmap_Paint draws
 * the resulting imgBitmap. Mouse up, click and double click share dblClk, bContextmenu,
 * bNoDblClick and two timers to choose between a zoom, an info box and the context menu.
 * SetDataFromSensorInfo reads context, which AddInit creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	public partial class CurveView : UserControl, ICurveViewBase, IMessageFilter
	{
		/// <summary>
		/// Resets the control to its start state: a fresh viewer object, default X 0..30 and Y
		/// 0..120 ranges, default curve flags with matching menu checks, display names, cursors and
		/// a new DtmContext. Event handlers are detached before they are attached, so calling it
		/// again does not double them.
		/// </summary>
		public void AddInit()
		{
			this.trackBarSelectShotNr.Visible = true;
			
			// Runs the time-scroll menu handler directly with null event args, so that handler
			// must not rely on its EventArgs.
			this.miTimeScroll_Click(this, null);

			// The previous Graphics object is disposed before a new one replaces it, so repeated
			// calls do not keep old device contexts open.
			if (gr != null) gr.Dispose();
			// Reading Handle creates the panel's window handle if it does not exist yet.
			gr = Graphics.FromHwnd(this.panelBitmap.Handle);

			this.dblClk = false;
			this.clickedButton = 0;
			this.bShiftModus = false;

			this.btZoomModus.BackColor = SystemColors.ControlDark;
			this.btShiftModus.BackColor = Color.Transparent;

			//Mousewheel einbinden
			this.MouseWheel -= new System.Windows.Forms.MouseEventHandler(this.form1_MouseWheel);
			// Removing the handler first is a no-op the first time and prevents a second
			// subscription on later calls.
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.form1_MouseWheel);
			//Anzeige Anschlag im TrackBar
			this.hScrollBar1.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.hScrollBar_MouseMove);
			this.hScrollBar1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.hScrollBar_MouseMove);
			this.vScrollBar1.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.vScrollBar_MouseMove);
			this.vScrollBar1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.vScrollBar_MouseMove);

			//Initialisierung
			this.ecv = new EchoCurveViewer();
			ecv.ShowUnit = iUnitId;
			this.ecv.SensorInfo = new EchoSensorInfo();

			// Show, Pic and Back start equal, so the first view is the full default range until
			// sensor info replaces the Pic values.
			this.fStartXBack = this.fStartXPic = this.fStartXShow = 0;			//X-Anfang: Kurzdarstellung
			this.fEndXBack = this.fEndXPic = this.fEndXShow = (float)30.0;		//X-Ende: Kurzdarstellung
			this.fStartYBack = this.fStartYPic = this.fStartYShow = 0;			//Y-Anfang: Kurzdarstellung
			this.fEndYBack = this.fEndYPic = this.fEndYShow = (float)120.0;		//Y-Ende: Kurzdarstellung

			//Schuss-Nr., Datum, Dateiname
			this.tbShotNr.Text = "0 / 0";
			this.lblDatum.Text = "";
			this.lblFile.Text = "Dateiname: ";

			//Trackbar Einstellung
			this.trackBarSelectShotNr.Value = 1;
			this.trackBarSelectShotNr.Minimum = 1;
			this.trackBarSelectShotNr.Maximum = 1;
			this.iTrackBarMin = 1;

			//Default Einstellungen für Kurvendarstellung
			this.bEchoCurveActive = true;
			this.miEchoCurveAct.Checked = true;

			this.bEchoCurveLogActive = true;
			this.miEchoCurveLog.Checked = true;

			this.bDetectionCurveActive = false;
			this.miDetectionCurveAct.Checked = false;

			this.bErrorCurveActive = true;
			this.miErrorCurveAct.Checked = true;

			this.bRawCurveActive = false;
			this.miRawCurveAct.Checked = false;

			this.bFocusAreaActive = false;
			this.miFocusArea.Checked = false;

			//scale curves
			this.bRawCurveVoltActive = true;
			this.miRawCurveVolt.Checked = true;

			this.bDifferenceBaselineCurveActive = false;
			this.miDifferenceBaselineVolt.Checked = false;

			this.bBaselineCurveActive = true;
			this.miBaselineVolt.Checked = true;

			this.bDetectionCurveVoltActive = false;
			this.miDetectionVolt.Checked = false;

			// This flag is separate from bEchoCurveLogActive: SetDataFromSensorInfo uses it to
			// decide whether the second Y axis (labelY2/panelY2) is shown for flex sensors.
			this.bEchoCurveLogIsActive = true;

			//Namen der Kurven
			this.sEchoCurveName = "Echokurve";
			this.sDetektionCurveName = "Detektionskurve";
			this.sFalseSignalCurveName = "Störsignal";
			this.sLogEchoCurveName = "log. Echokurve";
			this.sRawCurveName = "Rohwertkurve";
			this.sEchoCurveComparisonName = "Echokurve der Inbetriebnahme";
			this.sOverfillName = "Nutzechohistorie";
			this.sBaselineCurve = "Bezugslinie";
			this.sDifferenceBaselineCurve = "Differenzkurve";
			this.sDetectionTresholdCurve = "Detektionsschwelle";

			//on hold
			this.sEchoCurveNameHold = "Echokurve (gehalten)";
			this.sDetektionCurveNameHold = "Detektionskurve (gehalten)";
			this.sFalseSignalCurveNameHold = "Störsignal (gehalten)";
			this.sLogEchoCurveNameHold = "log. Echokurve (gehalten)";
			this.sRawCurveNameHold = "Rohwertkurve (gehalten)";
			this.sOverfillNameHold = "Nutzechohistorie (gehalten)";
			this.sBaselineCurveHold = "Bezugslinie (gehalten)";
			this.sDifferenceBaselineCurveHold = "Differenzkurve (gehalten)";
			this.sDetectionTresholdCurveHold = "Detektionsschwelle (gehalten)";

			this.sFilenameName = "Dateiname";
			this.sHoldCurveName = "Kurven halten";

			//Color
			barCol = Color.Yellow;
			textCol = Color.Black;
			// The same font object is reused for tbShotNr and kept in fnt.
			fnt =  new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.tbShotNr.ForeColor = this.textCol;
			this.tbShotNr.Font = fnt;

			//Cursor
			this.defaultCursor = Cursors.Arrow;
			this.handMove = Cursors.Hand;
			this.handArrow = Cursors.Hand;
			// If a cursor resource is missing, the matching field keeps Cursors.Hand. handArrow
			// becomes the panel cursor in shift mode.
			Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("UserContols.Hand.cur");
			if (s != null) handArrow = new Cursor(s);
			s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("UserContols.Hand_hold.cur");
			if (s != null) handMove = new Cursor(s);

			context = new DtmContext();
			// Starts without the data entries of the context menu; Mode switches them on for
			// MultiViewer.
			ShowContextMenuWithData(false);

			// Focus ends on buttonKeyControls; the panel is focused first, the same order used
			// after each zoom button.
			this.panelBitmap.Focus();
			this.buttonKeyControls.Focus();
		}

		/// <summary>
		/// Applies the sensor's value range and curve options for the platform named by
		/// context.Plattform. Only "P2" and "P3" are handled; for any other value only the Back and
		/// X reset at the end runs. bUseStandardCurves only switches curves on in the P3 branch and
		/// never switches any off. The result also depends on eCurveViewMode, so Mode should
		/// already have been called for the menus to match the mode.
		/// </summary>
		private void SetDataFromSensorInfo(EchoSensorInfo esi, bool bUseStandardCurves)
		{

			if (context.Plattform == "P2")
			{
				//show/hide menu items
				this.miRawCurveAct.Visible = false;
				this.miErrorCurveAct.Visible = true;

				// Flex sensor on P2: the Y axis is in volts over MinVolt..MaxVolt, and the second
				// Y axis shows when the log echo curve is active or bit 2048 is set in
				// iSavedCurvesShows.
				if (esi.IsFlex())
				{
					//Y-Message-
					this.fStartYPic = (float) esi.MinVolt;
					this.fEndYPic = (float) esi.MaxVolt;
					this.labelY.Text = "V";
					this.labelY2.Visible = this.bEchoCurveLogIsActive | ((this.iSavedCurvesShows & 2048) != 0);
					this.panelY2.Visible = this.bEchoCurveLogIsActive | ((this.iSavedCurvesShows & 2048) != 0);

					// The first visible Y window is the fixed band -0.16..0.32 V rather than the
					// sensor's full range, so the first view starts zoomed in.
					this.fStartYShow = (float)-0.16;
					this.fEndYShow = (float)0.32;

					//Only flex sensors
					this.miEchoCurveLog.Visible = true;
					this.miOptionsExtended.Visible = true;
				}
				else
				{
					//Y-Meldung
					if (esi.IsFlex())
					{
						this.fStartYPic = (float) esi.MinVolt;
						this.fEndYPic = (float) esi.MaxVolt;
						this.labelY.Text = "V";
					}
					else
					{
						// Non-flex sensor: a dB axis from 0 to MaxDb, without the second Y axis.
						this.fStartYPic = 0;
						this.fEndYPic = (float) esi.MaxDb;
						this.labelY.Text = "dB";
						this.labelY2.Visible = false;
						this.panelY2.Visible = false;
					}
					// The first view shows the sensor's full Y range.
					this.fStartYShow = this.fStartYPic;
					this.fEndYShow = this.fEndYPic;

					//Main Menu
					this.bEchoCurveLogActive = false;
					this.miEchoCurveLog.Checked = false;
					this.miEchoCurveLog.Visible = false;

					//Separatormenue einstellen
					if (es != null && EchoCurveLogSelectedEv != null) EchoCurveLogSelectedEv(false);

					//Extended menu
					if ((esi.IsPuls()) && (this.eCurveViewMode != CurveViewEvents.CurveViewMode.MultiViewer))
						this.miOptionsExtended.Visible = true;
					else
						this.miOptionsExtended.Visible = false;
				}

				// Checked after both sub-branches, so the multiviewer always hides extended
				// options on P2.
				if (this.eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer)
					this.miOptionsExtended.Visible = false;

				//Menus invisible
				this.miSeparatorInit.Visible = false;
				this.miEchoCurveComparison.Visible = false;
				this.miOverfill.Visible = false;
				this.miFocusArea.Visible = false;
				this.miSplitterFocus.Visible = false;

				//Kurvendarstellung
				this.miRawCurveVolt.Visible = false;
				// The P2 branch never shows the volt-based curves, and their flags are cleared so
				// they are not drawn.
				this.miBaselineVolt.Visible = false;
				this.miDifferenceBaselineVolt.Visible = false;
				this.bRawCurveVoltActive = false;
				this.bBaselineCurveActive = false;
				this.bDifferenceBaselineCurveActive = false;
				//Detektionskurve
				this.bDetectionCurveVoltActive = false;
				this.miDetectionVolt.Visible = false;
			}
				//=====================================================================================================
				//P3
				//=====================================================================================================
			else if (context.Plattform == "P3")
			{
				// Flex sensor on P3: every dB-based curve flag is cleared and its menu item
				// hidden, and only the volt curves (raw, baseline, difference) remain selectable.
				if (esi.IsFlexP3())
				{
					this.fStartYPic = (float)esi.MinVolt;
					this.fEndYPic = (float)esi.MaxVolt;
					this.labelY.Text = "V";
					this.fStartYShow = this.fStartYPic;
					this.fEndYShow = this.fEndYPic;
					this.bEchoCurveActive = false;
					this.bDetectionCurveActive = false;
					this.bErrorCurveActive = false;
					this.bEchoCurveLogActive = false;
					this.bRawCurveActive = false;
					this.bEchoCurveComparisonActive = false;
					this.bOverfillActive = false;
					this.bEchoCurveLogIsActive = false;

					if (bUseStandardCurves)
					{
						this.bBaselineCurveActive = true;
						this.bRawCurveVoltActive = true;
					}

					this.miEchoCurveAct.Visible = false;
					this.miDetectionCurveAct.Visible = false;
					this.miErrorCurveAct.Visible = false;
					this.miEchoCurveLog.Visible = false;
					this.miRawCurveAct.Visible = false;
					this.miEchoCurveComparison.Visible = false;
					this.miOverfill.Visible = false;
					this.miEchoCurveLog.Visible = false;

					this.miRawCurveVolt.Visible = true;
					this.miBaselineVolt.Visible = true;
					this.miDifferenceBaselineVolt.Visible = true;
				}
				else
				{
					// Non-flex sensor on P3: a dB axis from 0 to MaxDb, echo-related menu items
					// shown, volt curves hidden and disabled.
					this.fStartYPic = 0;
					this.fEndYPic = (float)esi.MaxDb;
					this.labelY.Text = "dB";
					this.labelY2.Visible = false;
					this.panelY2.Visible = false;
					this.fStartYShow = this.fStartYPic;
					this.fEndYShow = this.fEndYPic;

					//Main Menu
					this.bEchoCurveLogActive = false;
					this.miEchoCurveLog.Checked = false;
					this.miEchoCurveLog.Visible = false;

					this.miEchoCurveAct.Visible = true;
					this.miDetectionCurveAct.Visible = true;
					this.miErrorCurveAct.Visible = true;
					this.miEchoCurveComparison.Visible = true;

					//Separatormenue einstellen
					if (es != null && EchoCurveLogSelectedEv != null) EchoCurveLogSelectedEv(false);

					//Testmode
					if ((this.context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools) || (this.context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
						|| (this.eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer))
					{
						this.miRawCurveAct.Visible = true;
						this.miOverfill.Visible = true;
						this.miFocusArea.Visible = true;
						this.miSplitterFocus.Visible = true;
					}
						//service
					else
					{
						//unchecke menuitem
						this.miRawCurveAct.Checked = false;
						this.miRawCurveAct.Visible = false;
						this.bRawCurveActive = false;

						this.miOverfill.Visible = false;
						this.bOverfillActive = false;
						this.miFocusArea.Visible = false;
						this.bFocusAreaActive = false;
						this.miSplitterFocus.Visible = false;

						if (es != null && RawCurveSelectedEv != null) RawCurveSelectedEv(false);
					}

					this.miRawCurveVolt.Visible = false;
					this.miBaselineVolt.Visible = false;
					this.miDifferenceBaselineVolt.Visible = false;
					this.bRawCurveVoltActive = false;
					this.bBaselineCurveActive = false;
					this.bDifferenceBaselineCurveActive = false;
					this.bDetectionCurveVoltActive = false;
					this.miDetectionVolt.Visible = false;

					// Echo and error curves are switched on only on request; when
					// bUseStandardCurves is false they keep their current flags.
					if (bUseStandardCurves)
					{
						this.bEchoCurveActive = true;
						this.bErrorCurveActive = true;
					}
				}

				this.miOptionsExtended.Visible = true;
				this.miSeparatorInit.Visible = true;
				this.miEchoCurveComparison.Visible = true;

				// Storage mode overrides the branch results: error, detection, raw and baseline
				// items are hidden and the error and baseline curves switched off.
				if (this.eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Storage)
				{
					this.miRawCurveAct.Visible = false;
					this.miErrorCurveAct.Visible = false;
					this.miDetectionCurveAct.Visible = false;
					this.bErrorCurveActive = false;
					this.miBaselineVolt.Checked = false;

					this.miBaselineVolt.Visible = false;
					this.miDifferenceBaselineVolt.Visible = false;
					this.miDetectionVolt.Visible = false;

					this.bBaselineCurveActive = false;

					this.miSeparatorInit.Visible = false;
					this.miOverfill.Visible = false;
					this.miFocusArea.Visible = false;
					this.miSplitterFocus.Visible = false;
				}
				if (this.eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Comparison)
				{
					this.miOverfill.Visible = false;
					this.miFocusArea.Visible = false;
					this.miSplitterFocus.Visible = false;
				}
			}

			//alten Wert speichern
			this.fStartXShow = this.fStartXPic;			//X-Anfang: Kurzdarstellung
			this.fEndXShow = this.fEndXPic;				//X-Ende: Kurzdarstellung
			this.fStartXBack = this.fStartXShow;		//X-Anfang: Zurueckschalten
			this.fEndXBack = this.fEndXShow;			//X-Ende: Zurueckschalten
			// Back is set to the current Show window, so a later step back returns to this first
			// view.
			this.fStartYBack = this.fStartYShow;		//Y-Anfang: Zurueckschalten
			this.fEndYBack = this.fEndYShow;			//Y-Ende: Zurueckschalten

			// Only done while miCurve is visible, so a menu hidden by DTM_Comparison mode stays
			// hidden.
			if (this.miCurve.Visible)
			{
				this.miCurve.Visible = false;
				this.miCurve.Visible = true;
			}
		}

		/// <summary>
		/// Stores the mode, which SetDataFromSensorInfo reads later, and sets menus, panels and
		/// curve flags for it. A later SetDataFromSensorInfo call can change the same menu items
		/// again.
		/// </summary>
		public void Mode(CurveViewEvents.CurveViewMode eMode)
		{
			this.eCurveViewMode = eMode;

			switch (eMode)
			{
				// DTM im Multiviewer
				case CurveViewEvents.CurveViewMode.MultiViewer:
					this.miEchoCurveAct.Visible = true;
					this.miDetectionCurveAct.Visible = true;
					this.miErrorCurveAct.Visible = true;
					this.miEchoCurveLog.Visible = true;
					this.miRawCurveAct.Visible = true;

					this.miFileNew.Visible = false;
					this.miUnit.Visible = true;
					this.miOptionsEchodata.Visible = true;

					this.miOptionsExtended.Visible = false;
					this.miOptionsHighres.Visible = false;

					this.panelPlayRecordStop.Visible = false;
					this.panelPlayStop.Visible = true;
					// The play/stop panel takes the place of the play/record/stop panel.
					this.panelPlayStop.Location = this.panelPlayRecordStop.Location;

					this.miCurve.Visible = false;
					this.miCurve.Visible = true;

					ShowContextMenuWithData(true);
					break;

				// DTM als Storage
				case CurveViewEvents.CurveViewMode.DTM_Storage:
					this.miFileNew.Visible = false;
					this.miLoadFromDevice.Visible = true;

					this.panelBtLoad.Visible = true;
					this.miEchoCurveAct.Visible = false;
					this.miDetectionCurveAct.Visible = false;
					this.miErrorCurveAct.Visible = false;
					this.miRawCurveAct.Visible = false;
					this.miSeparatorInit.Visible = false;

					this.bEchoCurveActive = true;
					this.bDetectionCurveActive = false;
					this.bErrorCurveActive = false;
					this.bEchoCurveLogActive = false;
					this.bRawCurveActive = false;
					this.bEchoDataActive = true;

					//Menupunkte im Menu anzeigen/verstecken
					this.miOptionsEchodata.Visible = true;
					this.miOptionsHighres.Visible = false;

					this.panelPlayRecordStop.Visible = false;
					this.panelPlayStop.Visible = true;

					this.panelPlayStop.Location = this.panelPlayRecordStop.Location;
					// The load button panel sits 19 pixels right of the play/stop panel, aligned
					// with its top.
					this.panelBtLoad.Location = new Point(this.panelPlayStop.Right + 19, this.panelPlayRecordStop.Top);

					this.miCurve.Visible = false;
					this.miCurve.Visible = true;

					break;

				// DTM als Highres
				case CurveViewEvents.CurveViewMode.DTM_Comparison:
					//nicht notwendige Menueelemente unsichtbar
					this.miFile.Visible = false;
					this.miCurve.Visible = false;
					this.miInfo.Visible = false;
					this.miSpeed.Visible = false;
					this.miTimeScroll.Visible = false;
					this.menuItem2.Visible = false;
					this.menuItem3.Visible = false;

					this.miOptionsEchodata.Visible = false;
					this.miOptionsHighres.Visible = false;

					// Without a GetSensorInfoEv callback a default EchoSensorInfo decides between the volt
					// and the echo curve.
					EchoSensorInfo esi = new EchoSensorInfo();
					if (GetSensorInfoEv != null)
						esi = GetSensorInfoEv();

					// Flex P3 sensors show the raw volt curve; all other sensors show the echo
					// curve.
					if (esi.IsFlexP3())
					{
						this.bEchoCurveActive = false;
						this.bRawCurveVoltActive = true;
					}
					else
					{
						this.bEchoCurveActive = true;
						this.bRawCurveVoltActive = false;
					}

					this.bDetectionCurveActive = false;
					this.bErrorCurveActive = false;

					this.bEchoCurveLogActive = false;
					this.bRawCurveActive = false;
					this.bEchoCurveComparisonActive = false;
					this.bOverfillActive = false;
					this.bFocusAreaActive = false;
					this.bBaselineCurveActive = false;
					this.bDifferenceBaselineCurveActive = false;
					this.bDetectionCurveVoltActive = false;

					// Player controls, hold checkbox and file label are hidden as well as the
					// menus.
					this.panelPlayRecordStop.Visible = false;
					this.panelPlayStop.Visible = false;
					this.panel2.Visible = false;
					this.cbHold.Visible = false;
					this.lblFile.Visible = false;

					break;
			}
		}

		/// <summary>
		/// Ends a mouse gesture on the bitmap. After a drag, a left drag in zoom mode zooms into
		/// the dragged rectangle, and every drag except a right drag in shift mode recomputes the
		/// Back range and suppresses the context menu. Without a drag, a left click shows point
		/// info and a right click arms the context menu timer, unless a double click is in
		/// progress. The view is redrawn in every case.
		/// </summary>
		private void panelBitmap_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//Berechnungen Ei/Ez
			int x = this.pStart.X < e.X ? this.pStart.X : e.X;
			int y = this.pStart.Y < e.Y ? this.pStart.Y : e.Y;
			int width = Math.Abs(this.pStart.X - e.X);
			int height = Math.Abs(this.pStart.Y - e.Y);

			//holdbutton auf "kein button" setzen, damit der debounce timer nicht weiterläuft
			holdButton = 0;

			//Zoommodus (festzulegender Bereich)
			if (this.bMouseMoved)
			{
				//linke Maustaste
				if (e.Button == System.Windows.Forms.MouseButtons.Left && (!bShiftModus))
				{
					float fStartXNew, fEndXNew, fStartYNew, fEndYNew;
					// Pixels map linearly to values; Y is inverted, so the top pixel row is
					// fEndYShow. Example with 300x200 pixels, X 0..30, Y 0..120 and the rectangle
					// above: X becomes 4..10 and Y becomes 72..90.
					fStartXNew = (fEndXShow - fStartXShow) / this.panelBitmap.ClientSize.Width * x + fStartXShow;
					fEndXNew = (fEndXShow - fStartXShow) / this.panelBitmap.ClientSize.Width * (x + width) + fStartXShow;
					fStartYNew = (fStartYShow - fEndYShow) / this.panelBitmap.ClientSize.Height * (y + height) + fEndYShow;
					fEndYNew = (fStartYShow - fEndYShow) / this.panelBitmap.ClientSize.Height * y + fEndYShow;

					this.fStartXShow = fStartXNew;
					this.fEndXShow = fEndXNew;
					this.fStartYShow = fStartYNew;
					this.fEndYShow = fEndYNew;
				}
				//rechte Maustaste
				if ((e.Button == System.Windows.Forms.MouseButtons.Right && (!bShiftModus)) ||
					(e.Button == System.Windows.Forms.MouseButtons.Left && bShiftModus) ||
					(e.Button == System.Windows.Forms.MouseButtons.Left && (!bShiftModus)))
				{
					float fStartXBackNew, fEndXBackNew, fStartYBackNew, fEndYBackNew;
					// Back is the current window widened by its own span on each side, clamped to
					// the full range. Example: X 4..10 gives -2..16, clamped to 0..16.
					fStartXBackNew = this.fStartXShow - (this.fEndXShow - this.fStartXShow);
					fEndXBackNew = this.fEndXShow + (this.fEndXShow - this.fStartXShow);
					fStartYBackNew = this.fStartYShow - (this.fEndYShow - this.fStartYShow);
					fEndYBackNew = this.fEndYShow + (this.fEndYShow - this.fStartYShow);

					//Sicherun dass nur im zulaessigem Bereich verschoben werden kann
					this.fStartXBack = fStartXBackNew < this.fStartXPic ? this.fStartXPic : fStartXBackNew;
					this.fEndXBack = fEndXBackNew > this.fEndXPic ? this.fEndXPic : fEndXBackNew;
					this.fStartYBack = fStartYBackNew < this.fStartYPic ? this.fStartYPic : fStartYBackNew;
					this.fEndYBack = fEndYBackNew > this.fEndYPic ? this.fEndYPic : fEndYBackNew;

					//Shiftmodus ist beendet
					this.bShiftCurveActive = false;
				}

				//ContextmenuStrip in diesem Fall vermeiden
				this.timerShowContextMenu.Stop();
				this.bContextmenu = false;
			}
				//Infobox
			else if (!this.dblClk)
			{
				//linke Maustaste
				if (e.Button == System.Windows.Forms.MouseButtons.Left)
					ShowInfoOfPoint(e.X, e.Y);
				//rechte Maustaste
				if (e.Button == System.Windows.Forms.MouseButtons.Right)
				{
					this.timerShowContextMenu.Start();
					this.bContextmenu = true;
				}
			}
			else
			{
				this.timerShowContextMenu.Stop();
				this.bContextmenu = false;
			}

			//neu zeichnen
			calcBitmapSize();
			getBitmap();
			this.panelBitmap.Cursor = this.defaultCursor;
		}

		/// <summary>
		/// When the preceding right-button release armed the context menu, the next double click is
		/// blocked through bNoDblClick and timerNoDblClick is started.
		/// </summary>
		private void panelBitmap_Click(object sender, System.EventArgs e)
		{
			if (this.bContextmenu)
			{
				this.timerNoDblClick.Start();
				this.bNoDblClick = true;
				this.bContextmenu = false;
			}
		}

		/// <summary>
		/// A double click re-centres the window on pStart and then zooms in (left button) or out
		/// (right button). Example: width 300, pStart.X 225, X 0..30: the shift is (225-150)/300*30
		/// = 7.5, giving 7.5..37.5, and zooming in then gives 15..30.
		/// </summary>
		private void panelBitmap_DoubleClick(object sender, System.EventArgs e)
		{
			if (!this.bNoDblClick)
			{
				this.dblClk = true;
				float fXZuCen, fYZuCen, fXZuCen2, fYZuCen2;

				if (this.clickedButton == System.Windows.Forms.MouseButtons.Left)
				{
					// Width/2 is an integer division before the cast. The Y term uses start minus
					// end because pixel Y grows downward.
					fXZuCen = (float)(this.pStart.X - this.panelBitmap.ClientSize.Width / 2) / (float)this.panelBitmap.ClientSize.Width * (this.fEndXShow - this.fStartXShow);
					fYZuCen = (float)(this.pStart.Y - this.panelBitmap.ClientSize.Height / 2) / (float)this.panelBitmap.ClientSize.Height * (this.fStartYShow - this.fEndYShow);
					this.fStartXShow += fXZuCen;
					this.fEndXShow += fXZuCen;
					this.fStartYShow += fYZuCen;
					this.fEndYShow += fYZuCen;

					btZoomIn_Click(sender, null);
				}
				else if (this.clickedButton == System.Windows.Forms.MouseButtons.Right)
				{
					//ContextmenuStrip in diesem Fall vermeiden
					this.timerShowContextMenu.Stop();
					this.bContextmenu = false;

					fXZuCen2 = (float)(this.pStart.X - this.panelBitmap.ClientSize.Width / 2) / (float)this.panelBitmap.ClientSize.Width * (this.fEndXShow - this.fStartXShow);
					fYZuCen2 = (float)(this.pStart.Y - this.panelBitmap.ClientSize.Height / 2) / (float)this.panelBitmap.ClientSize.Height * (this.fStartYShow - this.fEndYShow);
					this.fStartXShow += fXZuCen2;
					this.fEndXShow += fXZuCen2;
					this.fStartYShow += fYZuCen2;
					this.fEndYShow += fYZuCen2;

					btZoomOut_Click(sender, null);
				}
			}
			// The block lasts for a single double click only.
			this.bNoDblClick = false;
		}

		/// <summary>
		/// Mouse wheel zoom that keeps the value under the cursor in place. e.X and e.Y are in
		/// control coordinates, so the panel's Left and Top are subtracted to get panel pixels, and
		/// events outside the panel are ignored. Each event is one zoom step whatever the size of
		/// Delta; any non-positive Delta zooms out.
		/// </summary>
		private void form1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.X >= this.panelBitmap.Left &&
				e.X < this.panelBitmap.Right &&
				e.Y >= this.panelBitmap.Top &&
				e.Y < this.panelBitmap.Bottom)
			{
				float fXZuCen, fYZuCen, fXZuCen2, fYZuCen2;

				if (e.Delta > 0)
				{
					// The window moves by half the cursor's offset from the centre, and btZoomIn
					// then halves the span, so the cursor keeps its relative position. Example:
					// width 300, cursor at panel x 225, X 0..30: shift 3.75 gives 3.75..33.75, and
					// zooming in gives 11.25..26.25, with value 22.5 still at 75% of the width.
					fXZuCen = (float)(e.X - this.panelBitmap.Left - this.panelBitmap.ClientSize.Width / 2) / (float)this.panelBitmap.ClientSize.Width * (this.fEndXShow - this.fStartXShow) / 2;
					fYZuCen = (float)(e.Y - this.panelBitmap.Top - this.panelBitmap.ClientSize.Height / 2) / (float)this.panelBitmap.ClientSize.Height * (this.fStartYShow - this.fEndYShow) / 2;
					this.fStartXShow += fXZuCen;
					this.fEndXShow += fXZuCen;
					this.fStartYShow += fYZuCen;
					this.fEndYShow += fYZuCen;

					btZoomIn_Click(sender, null);
				}
				else
				{
					// For zooming out, the window moves against the full offset and btZoomOut then
					// doubles the span. Example: X 0..30, cursor at 225: shift -7.5 gives
					// -7.5..22.5, and zooming out gives -22.5..37.5, with 22.5 still at 75%.
					fXZuCen2 = (float)(e.X - this.panelBitmap.Left - this.panelBitmap.ClientSize.Width / 2) / (float)this.panelBitmap.ClientSize.Width * (this.fEndXShow - this.fStartXShow);
					fYZuCen2 = (float)(e.Y - this.panelBitmap.Top - this.panelBitmap.ClientSize.Height / 2) / (float)this.panelBitmap.ClientSize.Height * (this.fStartYShow - this.fEndYShow);
					this.fStartXShow -= fXZuCen2;
					this.fEndXShow -= fXZuCen2;
					this.fStartYShow -= fYZuCen2;
					this.fEndYShow -= fYZuCen2;

					btZoomOut_Click(sender, null);
				}
			}
		}

		/// <summary>
		/// Moves each edge a quarter of the span inwards, halving the window around its centre; X
		/// 0..30 becomes 7.5..22.5. The result is not clamped to the Pic range here.
		/// </summary>
		private void btZoomIn_Click(object sender, System.EventArgs e)
		{
			//X-Dimension und Y-Dimension einzeln verkleinern
			float fXZoom = (this.fEndXShow - this.fStartXShow) * (float)0.25;
			float fYZoom = (this.fEndYShow - this.fStartYShow) * (float)0.25;
			this.fStartXShow += fXZoom;
			this.fEndXShow -= fXZoom;
			this.fStartYShow += fYZoom;
			this.fEndYShow -= fYZoom;

			//Bitmap neu erstellen
			calcBitmapSize();
			getBitmap();

			this.panelBitmap.Focus();
			this.buttonKeyControls.Focus();
		}

		/// <summary>
		/// Moves each edge half the span outwards, doubling the window around its centre; X
		/// 7.5..22.5 becomes 0..30. The window can go beyond the Pic range, since nothing here
		/// clamps it.
		/// </summary>
		private void btZoomOut_Click(object sender, System.EventArgs e)
		{
			//X-Dimension und Y-Dimension einzeln vergrößern
			float fXZoom = (this.fEndXShow - this.fStartXShow) * (float)0.5;
			float fYZoom = (this.fEndYShow - this.fStartYShow) * (float)0.5;
			this.fStartXShow -= fXZoom;
			this.fEndXShow += fXZoom;
			this.fStartYShow -= fYZoom;
			this.fEndYShow += fYZoom;

			//Bitmap neu erstellen
			calcBitmapSize();
			getBitmap();

			this.panelBitmap.Focus();
			this.buttonKeyControls.Focus();
		}

		/// <summary>
		/// Shows the full sensor range again; the Back range is left as it is.
		/// </summary>
		private void bt100Percent_Click(object sender, System.EventArgs e)
		{
			//alten Wert wiederherstellen
			this.fStartXShow = this.fStartXPic;
			this.fEndXShow = this.fEndXPic;
			this.fStartYShow = this.fStartYPic;
			this.fEndYShow = this.fEndYPic;

			//Bitmap neu erstellen
			calcBitmapSize();
			getBitmap();

			this.panelBitmap.Focus();
			this.buttonKeyControls.Focus();
		}

		/// <summary>
		/// Zoom mode makes left drags select a zoom rectangle in panelBitmap_MouseUp; the cursor
		/// becomes Cursors.Default, not the Arrow that AddInit set.
		/// </summary>
		private void btZoomModus_Click(object sender, System.EventArgs e)
		{
			this.bShiftModus = false;

			this.btZoomModus.BackColor = SystemColors.ControlDark;
			this.btShiftModus.BackColor = Color.Transparent;

			this.defaultCursor = Cursors.Default;
			this.panelBitmap.Cursor = this.defaultCursor;

			this.panelBitmap.Focus();
			this.buttonKeyControls.Focus();
		}

		/// <summary>
		/// Shift mode makes panelBitmap_MouseUp skip the rectangle zoom; the panel cursor becomes
		/// handArrow.
		/// </summary>
		private void btShiftModus_Click(object sender, System.EventArgs e)
		{
			this.bShiftModus = true;

			this.btZoomModus.BackColor = Color.Transparent;
			this.btShiftModus.BackColor = SystemColors.ControlDark;

			//Cursor is hand
			this.defaultCursor = this.handArrow;
			this.panelBitmap.Cursor = this.defaultCursor;

			this.panelBitmap.Focus();
			this.buttonKeyControls.Focus();
		}

		/// <summary>
		/// Acts only when scrolling ends. The scroll value is treated as a pixel position over the
		/// panel height, with 0 mapping to the top of the full range, and the window's height is
		/// kept. Example: Y 0..120, height 200, NewValue 50: the new top is 120 - 0.6*50 = 90.
		/// </summary>
		private void vScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.EndScroll)
			{
				float fNewSY = (e.NewValue) * (this.fStartYPic - this.fEndYPic) / this.panelBitmap.Height + this.fEndYPic;

				this.fStartYShow = fNewSY + (this.fStartYShow - this.fEndYShow);
				this.fEndYShow = fNewSY;

				//bitmap neu erstellen
				calcBitmapSize();
				getBitmap();
			}
		}

		/// <summary>
		/// Acts only when scrolling ends. The scroll value is treated as a pixel position over the
		/// panel width and becomes the new left edge, keeping the window's width. Example: X 0..30,
		/// width 300, NewValue 100 gives a new start of 10.
		/// </summary>
		private void hScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.EndScroll)
			{
				float fNewSX = (e.NewValue) * (this.fEndXPic - this.fStartXPic) / this.panelBitmap.Width + this.fStartXPic;

				this.fEndXShow = fNewSX + (this.fEndXShow - this.fStartXShow);
				this.fStartXShow = fNewSX;

				//bitmap neu erstellen
				calcBitmapSize();
				getBitmap();
			}
		}

		/// <summary>
		/// Sets a pan cursor that points from the mouse toward the scroll thumb, using a thumb
		/// position computed with 17-pixel arrow buttons at each end. Example: width 234, range
		/// 0..100, Value 50, LargeChange 21: the track is 200, the thumb starts at 117 and is 40
		/// wide, so x&lt;117 gives PanWest and x&gt;158 gives PanEast. Without the
		/// Maximum&gt;Minimum check both divisions would divide by zero.
		/// </summary>
		private void hScrollBar_MouseMove(object sender, MouseEventArgs e)
		{

			if (this.hScrollBar1.Maximum > this.hScrollBar1.Minimum)
			{
				//x-Koordinate des Scroll-Kästchens holen
				int iBarPos = 17 + (this.hScrollBar1.Width - 2 * 17) * (this.hScrollBar1.Value - this.hScrollBar1.Minimum)
				/ (this.hScrollBar1.Maximum - this.hScrollBar1.Minimum);

				//Breite des Kästchen berechnen
				int iPanLength = (this.hScrollBar1.Width - 2 * 17) * (this.hScrollBar1.LargeChange - 1)
					/ (this.hScrollBar1.Maximum - this.hScrollBar1.Minimum);

				Cursor currentCursor = this.Cursor;	// Save current cursor

				//Cursor an die position des Scroll-Kästchen setzen
				if (e.X < iBarPos)
					this.hScrollBar1.Cursor = Cursors.PanWest;
				else if (e.X > iBarPos + iPanLength + 1)
					this.hScrollBar1.Cursor = Cursors.PanEast;
				else
					this.hScrollBar1.Cursor = Cursors.NoMoveHoriz;

			}
			else
			{
				//nothing to do
			}


		}

		/// <summary>
		/// The vertical counterpart of hScrollBar_MouseMove, using the height and the same 17-pixel
		/// arrow allowance, with north/south pan cursors.
		/// </summary>
		private void vScrollBar_MouseMove(object sender, MouseEventArgs e)
		{

			if (this.vScrollBar1.Maximum > this.vScrollBar1.Minimum)
			{
				//x-Koordinate des Scroll-Kästchens holen
				int iBarPos = 17 + (this.vScrollBar1.Height - 2 * 17) * (this.vScrollBar1.Value - this.vScrollBar1.Minimum)
					/ (this.vScrollBar1.Maximum - this.vScrollBar1.Minimum);

				//Breite des Kästchen berechnen
				int iPanLength = (this.vScrollBar1.Height - 2 * 17) * (this.vScrollBar1.LargeChange - 1)
					/ (this.vScrollBar1.Maximum - this.vScrollBar1.Minimum);

				Cursor currentCursor = this.Cursor;	// Save current cursor

				//Cursor an die position des Scroll-Kästchen setzen
				if (e.Y < iBarPos)
					this.vScrollBar1.Cursor = Cursors.PanNorth;
				else if (e.Y > iBarPos + iPanLength + 1)
					this.vScrollBar1.Cursor = Cursors.PanSouth;
				else
					this.vScrollBar1.Cursor = Cursors.NoMoveVert;

			}
			else
			{
				//nothing to do
			}


		}

		#region not in use
		private void scrollBars_MouseEnter(object sender, System.EventArgs e)
		{
		}

		private void scrollBars_MouseLeave(object sender, System.EventArgs e)
		{
		}
		#endregion

		/// <summary>
		/// Draws the cached imgBitmap unscaled at the panel origin; while it is null nothing is
		/// drawn here.
		/// </summary>
		private void panelBitmap_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			//bitmap zeichnen
			if (this.imgBitmap != null)
				e.Graphics.DrawImage(this.imgBitmap, 0, 0);
		}
	}
}
