/*
 * Keeps the visible window of a curve plot and changes it in response to mouse drags, clicks, the
 * wheel, the zoom buttons and the scrollbars. The shared state is four float ranges. The Show
 * range is the window on screen. The Pic range is the full data range. The Back range is the Show
 * range widened by one span on each side and clamped to Pic. The Unzoom range is the Y range that
 * 100% restores. AddInit sets defaults and SetDataFromSensorInfo derives the Pic, Show, Unzoom and
 * Back ranges from sensor data. The zoom and scroll handlers move the Show range and then call
 * calcBitmapSize and getBitmap, and the Paint handler draws the resulting imgBitmap.
 */
#region ------------------------------ using directives -------------------------

using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Text;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	public partial class CurveViewP3 : UserControl, ICurveViewBase, IMessageFilter
	{
		#region public AddInit()
		/// <summary>
		/// Resets the control to defaults (X window 0..30, Y window 0..120, a single track bar
		/// position, German curve captions, zoom mode) and wires the wheel and scrollbar mouse
		/// handlers.
		/// </summary>
		public void AddInit()
		{
			bOpenWithStoersignalausblendung = false;
			trackBarSelectShotNr.Visible = true; //DFED-T3837 auch bei nur einer Kurve den TrackBar einblenden
			miTimeScroll_Click(this, null);
			// The previous Graphics is disposed before a new one is taken from panelBitmap, so
			// repeated AddInit calls do not pile up undisposed Graphics objects.
			if (gr != null) gr.Dispose();
			gr = panelBitmap.CreateGraphics();
			dblClk = false;
			clickedButton = 0;
			bShiftModus = false; //DFED-T3837 Zoom immer aktiv

			btZoomModus.BackColor = SystemColors.ControlDark;
			btShiftModus.BackColor = Color.Transparent;
			// Each handler is removed before it is added, so calling AddInit several times leaves
			// exactly one subscription; removing a handler that is not attached does nothing.
			this.MouseWheel -= new MouseEventHandler(form1_MouseWheel);
			hScrollBar1.MouseMove -= new MouseEventHandler(this.hScrollBar_MouseMove);
			vScrollBar1.MouseMove -= new MouseEventHandler(this.vScrollBar_MouseMove);
			this.MouseWheel += new MouseEventHandler(form1_MouseWheel);
			hScrollBar1.MouseMove += new MouseEventHandler(this.hScrollBar_MouseMove);
			vScrollBar1.MouseMove += new MouseEventHandler(this.vScrollBar_MouseMove);
			ecv = new EchoCurveViewer();
			ecv.ShowUnit = iUnitId;

			ecv.SensorInfo = new EchoSensorInfo();
			// Chained assignment gives the Back, Pic and Show windows the same start values;
			// SetDataFromSensorInfo later replaces the Y values with sensor-specific ones.
			fStartXBack = fStartXPic = fStartXShow = 0.0F;
			fEndXBack = fEndXPic = fEndXShow = 30.0F;
			fStartYUnzoom = fStartYBack = fStartYPic = fStartYShow = 0.0F;
			fEndYUnzoom = fEndYBack = fEndYPic = fEndYShow = 120.0F;
			tbShotNr.Text = "0 / 0";
			lblDatum.Text = "";
			lblFileText = "Dateiname: ";

			// Minimum and Maximum are both 1, so the track bar offers a single position until they
			// are widened.
			trackBarSelectShotNr.Value = 1;
			trackBarSelectShotNr.Minimum = 1;
			trackBarSelectShotNr.Maximum = 1;
			iTrackBarMin = 1;
			bEchoCurveActive = true;
			bEchoCurveLogActive = true;
			bDetectionCurveActive = false;
			bErrorCurveActive = true;
			bRawCurveActive = false;
			bFocusAreaActive = true;
			bRawCurveVoltActive = true;
			bDifferenceBaselineCurveActive = false;
			bBaselineCurveActive = true;
			bDetectionCurveVoltPosActive = false;
			bDetectionCurveVoltNegActive = false;
			sEchoCurveName = "Echokurve";
			sDetektionCurveName = "Detektionskurve";
			sFalseSignalCurveName = "Störsignal";
			sLogEchoCurveName = "log. Echokurve";
			sRawCurveName = "Rohwertkurve";
			sEchoCurveComparisonName = "Echokurve der Inbetriebnahme";
			sOverfillName = "Nutzechohistorie";
			sBaselineCurve = "Bezugslinie";
			sDifferenceBaselineCurve = "Differenzkurve";
			sDetectionTresholdCurvePos = "positive Detektionsschwelle";
			sDetectionTresholdCurveNeg = "negative Detektionsschwelle";
			sEchoCurveNameHold = "Echokurve (gehalten)";
			sDetektionCurveNameHold = "Detektionskurve (gehalten)";
			sFalseSignalCurveNameHold = "Störsignal (gehalten)";
			sLogEchoCurveNameHold = "log. Echokurve (gehalten)";
			sRawCurveNameHold = "Rohwertkurve (gehalten)";
			sOverfillNameHold = "Nutzechohistorie (gehalten)";
			sBaselineCurveHold = "Bezugslinie (gehalten)";
			sDifferenceBaselineCurveHold = "Differenzkurve (gehalten)";
			sDetectionTresholdCurvePosHold = "positive Detektionsschwelle (gehalten)";
			sDetectionTresholdCurveNegHold = "negative Detektionsschwelle (gehalten)";
			sFilenameName = "Dateiname";
			sHoldCurveName = "Kurven halten";
			barCol = Color.Yellow;
			textCol = Color.Black;
			fnt = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			tbShotNr.ForeColor = textCol;
			tbShotNr.Font = fnt;

			defaultCursor = Cursors.Arrow;
			handMove = Cursors.Hand;
			handArrow=Cursors.Hand;
			// Both custom cursors start as Cursors.Hand; when an embedded resource stream is not
			// found it stays null and that fallback remains.
			Stream cursorStream = null;
			cursorStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("UserContols.Hand.cur");
			if(cursorStream != null)
				handArrow = new Cursor(cursorStream);
			cursorStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("UserContols.Hand_hold.cur");
			if(cursorStream != null)
				handMove = new Cursor(cursorStream);

			ShowContextMenuWithData(false);

			// Focus is set to panelBitmap and then to buttonKeyControls, so the keyboard focus
			// ends on buttonKeyControls; the zoom buttons repeat this same order.
			panelBitmap.Focus();
			buttonKeyControls.Focus();

			#region Create and Show docked windows for realtime facility
			// The docked dialogs are only initialised when a context exists, because the icon
			// paths are built from context.DtmPath; captions fall back to the German literals when
			// no dictionary is set.
			if(context != null)
			{
				string sdockCaption1 = "Kurvenauswahl";
				string sdockCaption2 = "Darstellungsoptionen";

				if(dictionary != null)
				{
					sdockCaption1 = dictionary.Text("6412");	//Auswählen Kurven
					sdockCaption2 = dictionary.Text("3419");	//Darstellungsoptionen
				}

				this.dockedDialogCurveSelectAnchor.Init(sdockCaption1, Path.Combine(context.DtmPath, "icons", "performance.ico"));
				this.dockedDialogCurveOptionsAnchor.Init(sdockCaption2, Path.Combine(context.DtmPath, "icons", "otheroptions.ico"));
			}
			#endregion

			// Gives panelProgress2 the same vertical position and height as panel1.
			panelProgress2.Top = panel1.Top;		
			panelProgress2.Height = panel1.Height;		

		}

		#endregion

		#region private void SetDataFromSensorInfo(EchoSensorInfo esi)
		/// <summary>
		/// Setzen der Bereichsgrenzen anhand der Ableitung aus EchoSensorInfo
		/// </summary>
		private void SetDataFromSensorInfo(EchoSensorInfo esi, bool bUseStandardCurves)
		{
			// A null esi leaves all ranges and curve flags unchanged.
			if(esi != null)
			{
				helper.IsFlex80 = (esi.IsFlexP3());
				helper.IsPulsP3 = esi.IsPuls() ;
				helper.IsFmcwP3 = esi.IsFmcw() ;

				// For Flex P3 the Y axis is in volts; Pic, Show and Unzoom all get
				// MinVolt..MaxVolt, so the 100% button restores the full voltage range.
				if (esi.IsFlexP3()) 
				{
					fStartYPic = (float)esi.MinVolt;
					fEndYPic = (float)esi.MaxVolt;
					labelY.Text = "V";

					fStartYShow = fStartYPic;
					fEndYShow = fEndYPic;


					fStartYUnzoom = fStartYPic;
					fEndYUnzoom = fEndYPic;

					// am Anfang bei Flex80 nur Rohwertkurve darstellen aufgrund besserer Übersichtlichkeit
					bEchoCurveActive = false;
					bDetectionCurveActive = false;
					bErrorCurveActive = false;
					bEchoCurveLogActive = false;
					bRawCurveActive = false;
					bOverfillActive = false;
					// Only with bUseStandardCurves are the baseline and raw voltage flags forced;
					// otherwise they keep their previous values.
					if (bUseStandardCurves)
					{
						bBaselineCurveActive = false;
						bRawCurveVoltActive = true;
					}
				} 
				else
				{
					// Pulse and FMCW sensors use a dB axis from 0 to MaxDb for every Y window, so
					// 100% again shows the full range.
					fStartYPic = 0.0F;
					fEndYPic = (float)esi.MaxDb;
					
					// dB als Einheit auch im "Echobildaufzeichnung" für FMCW
					labelY.Text = "dB";

					fStartYUnzoom = fStartYPic;
					fEndYUnzoom = fEndYPic;
					fStartYShow = fStartYPic;
					fEndYShow = fEndYPic;
					bEchoCurveLogActive = false;
					// Listeners are told about the deselected log curve only when es is set and
					// someone has subscribed to echoCurveLogSelected.
					if(es != null)
						if (echoCurveLogSelected != null)
							echoCurveLogSelected(false);

					// Rohwertkurve ggf. ausblenden gemäß FW-Änderungsantrag:  Rohwertkurve und Nutzechohistorie
					// bei Puls/FMCW für Endanwender und Instandhalter nicht anzeigen lassen

					if (context.DtmUser  == DtmContext.DtmUsers.ServiceAndEngineeringTools ||  context.DtmUser == DtmContext.DtmUsers.DtmLoginService  || eCurveViewMode == CurveViewEvents.CurveViewMode.MultiViewer)
					{
					}
					else
					{
						// This branch runs for every user other than the two listed service users,
						// and only outside MultiViewer mode; it hides raw curve, overfill and
						// focus area and notifies rawCurveSelected.
						bRawCurveActive = false;
						bOverfillActive = false;
						bFocusAreaActive = false;
						if (es != null)
							if (rawCurveSelected != null)
								rawCurveSelected(false);
					}

					// The voltage-based curves are switched off for every non-Flex sensor,
					// whatever bUseStandardCurves is.
					bRawCurveVoltActive = false;
					bBaselineCurveActive = false;
					bDifferenceBaselineCurveActive = false;
					bDetectionCurveVoltPosActive = false;
					bDetectionCurveVoltNegActive = false;
					if (bUseStandardCurves)
					{
						// DFED-T3837 "Nur Echokurve und störsignalmarkierte Echokurve anzeigen"
						bEchoCurveActive = true;
						bErrorCurveActive = true;
					}
				}
				// The mode overrides come after both sensor branches, so in Comparison and Storage
				// mode they win even over bUseStandardCurves; Mode must be called beforehand for
				// them to apply.
				if (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Comparison)
					bErrorCurveActive = false;
				if (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Storage)
				{
					bErrorCurveActive = false;
					bBaselineCurveActive = false;
				}

				// The X window is reset to the full Pic range, and the Back window starts equal to
				// the Show window.
				fStartXShow = fStartXPic;
				fEndXShow = fEndXPic;

				fStartXBack = fStartXShow;
				fEndXBack = fEndXShow;

				fStartYBack = fStartYShow;
				fEndYBack = fEndYShow;

				// Runs last so the check boxes see the final flag values, including the mode
				// overrides.
				SetCheckBoxesChecked();
			}
		}

		#endregion

		#region public void Mode(CurveViewEvents.CurveViewMode eMode)
		/// <summary>
		/// Stores the mode read later by SetDataFromSensorInfo and then updates which controls are
		/// visible.
		/// </summary>
		public void Mode(CurveViewEvents.CurveViewMode eMode)
		{
			eCurveViewMode = eMode;
			setVisibleControls();
		}

		#endregion

		#region --- Event handler from here on ------

		#region Paint


		/// <summary>
		/// Builds a normalised rectangle from the press point pStart and the release point, so a
		/// drag in any direction gives a positive width and height.
		/// </summary>
		private void panelBitmap_MouseUp(object sender, MouseEventArgs e)
		{
			int leftRec = pStart.X < e.X? pStart.X : e.X;
			int topRec = pStart.Y < e.Y? pStart.Y : e.Y;
			
			int widthRec = Math.Abs(pStart.X - e.X);
			int heightRec = Math.Abs(pStart.Y - e.Y);
			holdButton = 0;
			if (bMouseMoved)
			{
				if (e.Button == MouseButtons.Left && bShiftModus == false)
				{
					// Maps pixels linearly into the Show window. Example: Show X 0..30, panel 300
					// px wide, leftRec 100, widthRec 50 gives newStartX = 0.1*100 = 10 and newEndX
					// = 0.1*150 = 15.
					float newStartX=(fEndXShow-fStartXShow)/panelBitmap.ClientSize.Width*leftRec+fStartXShow;
					float newEndX=(fEndXShow-fStartXShow)/panelBitmap.ClientSize.Width*(leftRec+widthRec)+fStartXShow;
					// Pixel Y grows downwards while the value axis grows upwards, so the bottom
					// edge of the rectangle (topRec + heightRec) becomes the new start and the
					// top edge becomes the new end.
					float newStartY=(fStartYShow-fEndYShow)/panelBitmap.ClientSize.Height*(topRec+heightRec)+fEndYShow;
					// Example: Show Y 0..120, panel 240 px high, topRec 60, heightRec 60 gives
					// newStartY = -0.5*120+120 = 60 and newEndY = -0.5*60+120 = 90. The new window
					// is not clamped to the Pic range.
					float newEndY=(fStartYShow-fEndYShow)/panelBitmap.ClientSize.Height*(topRec)+fEndYShow;
					fStartXShow=newStartX;
					fEndXShow=newEndX;
					fStartYShow=newStartY;
					fEndYShow=newEndY;
				}
				// Every drag qualifies here except a right drag in shift mode. The Back window is
				// the Show window extended by one span on each side, clamped to Pic. Show 10..15
				// gives Back 5..20; Show 0..30 gives -30..60, which is clamped to 0..30.
				if((e.Button == MouseButtons.Right && bShiftModus == false) || (e.Button == MouseButtons.Left && bShiftModus == true) || (e.Button == MouseButtons.Left && bShiftModus == false))
				{
					float diffXShow = fStartXShow - (fEndXShow-fStartXShow);
					float diffEndXShow = fEndXShow + (fEndXShow -fStartXShow);
					float diffYShow = fStartYShow - (fEndYShow-fStartYShow);
					float diffEndYShow = fEndYShow + (fEndYShow -fStartYShow);
					fStartXBack = diffXShow < fStartXPic ? fStartXPic : diffXShow;
					fEndXBack = diffEndXShow > fEndXPic? fEndXPic : diffEndXShow;
					fStartYBack = diffYShow < fStartYPic ? fStartYPic : diffYShow;
					fEndYBack = diffEndYShow > fEndYPic? fEndYPic : diffEndYShow;
					bShiftCurveActive = false;
				}

				// A drag cancels any context menu that an earlier right click has scheduled.
				timerShowContextMenu.Stop();
				bContextmenu = false;
			}
			else
			{
				// Without a drag, a left click shows point info and a right click starts the
				// context-menu timer. After a double click (dblClk) both are skipped and any
				// pending menu is cancelled.
				if(!dblClk)
				{
					if(e.Button == MouseButtons.Left)
						ShowInfoOfPoint(e.X, e.Y);
					//Infofenster anzeigen, bei einfachem Linksklick in die Fläche. Mit DClick kollidiert es!

					if(e.Button == MouseButtons.Right)
					{
						timerShowContextMenu.Start();
						bContextmenu = true;
					}
				}
				else
				{
					timerShowContextMenu.Stop();
					bContextmenu = false;
				}
			}
		
			// The bitmap is recalculated on every mouse up, whether or not the view changed.
			calcBitmapSize();
			getBitmap();
			panelBitmap.Cursor = defaultCursor;
		}

        private void panelBitmap_Click(object sender, System.EventArgs e)
        {
            /*
              das Click-Event wird NACH dem MouseUp-Event über die PictureBox hinaus ausgelöst.
              Dadurch Kollision mit dem Contextmenue (erscheint für kurze Zeit)
              Abhilfe: Beim showen des Contextmenues, wird der Timer gesetzt (siehe panelbitmap_mouseUp)
               das ClickEvent des Contexmenues wird ausgeblendet, falls der Timer aktiv ist (s.u.)
          */
			
            if (bContextmenu)
            {
                // When a right click has just scheduled the context menu, bNoDblClick makes the
                // next DoubleClick event a no-op, so the click that opens the menu does not also
                // zoom.
                timerNoDblClick.Start();
                bNoDblClick=true;
                bContextmenu=false;
            }

        }

        private void panelBitmap_DoubleClick(object sender, System.EventArgs e)
        {
            // Moves the window so the press point pStart becomes the centre, then zooms in (left
            // button) or out (right button). Example: Show X 0..30, width 300, pStart.X 225 gives
            // shiftX = 75/300*30 = 7.5, so 7.5..37.5, and zooming in gives 15..30.
            if (!bNoDblClick)
            {
                dblClk = true; //Kurve wird an der Stelle zentriert,wo geklickt wird.
                float shiftY=0,shiftX=0;
                if((int)clickedButton == ((int)MouseButtons.Left))
                {
                    shiftX=(float)(pStart.X - panelBitmap.ClientSize.Width /2)/panelBitmap.ClientSize.Width * (fEndXShow - fStartXShow);    
                    // Y uses (Start - End) because pixel Y grows downwards; a click below the
                    // centre gives a negative shift and moves the window down.
                    shiftY=(float)(pStart.Y - panelBitmap.ClientSize.Height /2) / panelBitmap.ClientSize.Height * (fStartYShow - fEndYShow);
                    fStartXShow+=shiftX;
                    fEndXShow+=shiftX;
                    fStartYShow+=shiftY;
                    fEndYShow+=shiftY;
                    btZoomIn_Click(sender, null); //Vergrößern 
                }
                else if((int)clickedButton == ((int)MouseButtons.Right))
                {
                    timerShowContextMenu.Stop();
                    bContextmenu = false;
                    shiftX=(float)(pStart.X - panelBitmap.ClientSize.Width /2)/panelBitmap.ClientSize.Width * (fEndXShow - fStartXShow);
                    shiftY=(float)(pStart.Y - panelBitmap.ClientSize.Height /2) / panelBitmap.ClientSize.Height * (fStartYShow - fEndYShow);
                    fStartXShow+=shiftX;
                    fEndXShow+=shiftX;
                    fStartYShow+=shiftY;
                    fEndYShow+=shiftY;
                    btZoomOut_Click(sender, null); //Verkleinern
                }
            }
			
            // The suppression lasts for a single DoubleClick event; the flag is cleared whether or
            // not the zoom ran.
            bNoDblClick=false;
        }

		#endregion


		#region MouseWheel
		/// <summary>
		/// The event coordinates are relative to this control, so they are tested against
		/// panelBitmap's bounds, and panelBitmap.Left and Top are subtracted to get panel
		/// coordinates.
		/// </summary>
		private void form1_MouseWheel(object sender, MouseEventArgs e)
		{
			if(e.X >= panelBitmap.Left && e.X < panelBitmap.Right && e.Y >= panelBitmap.Top && e.Y < panelBitmap.Bottom)
			{
				// Moving the centre by half the cursor offset d and then halving the span keeps
				// the value under the cursor fixed: it was d from the old centre and is d/2 from
				// the new one, the same fraction of the span. A Delta of 0 falls into the zoom-out
				// branch.
				if(e.Delta > 0)
				{  //Vergrößern um den Faktor 2 einmal aufs Rad (Aufwärts) drehen
                    float shiftX=(float)(e.X - panelBitmap.Left - panelBitmap.ClientSize.Width /2)/panelBitmap.ClientSize.Width * (fEndXShow - fStartXShow)/2;
                    float shiftY=(float)(e.Y - panelBitmap.Top - panelBitmap.ClientSize.Height /2) / panelBitmap.ClientSize.Height * (fStartYShow - fEndYShow)/2;
                    fStartXShow+=shiftX;
                    fEndXShow+=shiftX;
                    fStartYShow+=shiftY;
                    fEndYShow+=shiftY;
                    btZoomIn_Click(sender, null); //Vergrößern 
                }

                else
                {
                    //Verkleinern
                    float shiftX=(float)(e.X - panelBitmap.Left - panelBitmap.ClientSize.Width /2)/panelBitmap.ClientSize.Width * (fEndXShow - fStartXShow);
                    // For zoom out the centre moves away from the cursor by the full offset and
                    // then the span doubles, which again keeps the value under the cursor in
                    // place.
                    float shiftY=(float)(e.Y - panelBitmap.Top - panelBitmap.ClientSize.Height /2) / panelBitmap.ClientSize.Height * (fStartYShow - fEndYShow);        
                    fStartXShow-=shiftX;
                    fEndXShow-=shiftX;
                    fStartYShow-=shiftY;
                    fEndYShow-=shiftY;
                    btZoomOut_Click(sender, null); //Verkleinern
				} 
			}
		}


		#endregion

		#region buttons

		/// <summary>
		/// Trims 25% of the span from each side, halving it around the same centre. Example: 0..30
		/// becomes 7.5..22.5.
		/// </summary>
		private void btZoomIn_Click(object sender, System.EventArgs e)
		{
			float xShift = (fEndXShow - fStartXShow) * 0.25F;
			float yShift = (fEndYShow - fStartYShow) * 0.25F;
			fStartXShow += xShift;
			fEndXShow -= xShift;
			fStartYShow += yShift;
			fEndYShow -= yShift;
            calcBitmapSize();
			getBitmap();
			
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}

        private void btZoomOut_Click(object sender, System.EventArgs e)
        {
            // Widens by 50% of the span on each side, doubling it, which exactly undoes
            // btZoomIn_Click (7.5..22.5 back to 0..30). The result is not clamped, so it can
            // extend past the Pic range.
            float xShift = (fEndXShow - fStartXShow) * 0.5F;
            float yShift = (fEndYShow - fStartYShow) * 0.5F;

            fStartXShow -= xShift;
            fEndXShow += xShift;

            fStartYShow -= yShift;
            fEndYShow += yShift;

            calcBitmapSize();
            getBitmap();

            panelBitmap.Focus();
            buttonKeyControls.Focus();
        }

		private void bt100Percent_Click(object sender, System.EventArgs e)
		{
			// X returns to the full Pic range and Y to the Unzoom range.
			fStartXShow = fStartXPic;
			fEndXShow = fEndXPic;
			fStartYShow = fStartYUnzoom;
			fEndYShow = fEndYUnzoom;
			calcBitmapSize();
			getBitmap();
			
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}

		private void btZoomModus_Click(object sender, System.EventArgs e)
		{
			bShiftModus = false;
			btZoomModus.BackColor = System.Drawing.SystemColors.ControlDark;
			btShiftModus.BackColor = Color.Transparent;
			// Zoom mode uses Cursors.Default, while AddInit starts with Cursors.Arrow.
			defaultCursor = Cursors.Default;
			panelBitmap.Cursor = defaultCursor;
			
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void btShiftModus_Click(object sender, System.EventArgs e)
		{
			bShiftModus = true;
			btZoomModus.BackColor = Color.Transparent;
			btShiftModus.BackColor = System.Drawing.SystemColors.ControlDark;
			// Shift mode uses the hand cursor, either the embedded one loaded in AddInit or the
			// fallback Cursors.Hand.
			defaultCursor = handArrow;
			panelBitmap.Cursor = defaultCursor;

			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}

		#endregion buttons

		#region scrollbars

		/// <summary>
		/// Änderung der aktuell einzustellenden Werte (X/Y) aufgrund von Scrollbar-Change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void vScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Only EndScroll is handled, so the plot is redrawn once when the scroll ends rather
			// than on every intermediate value.
			if(e.Type == ScrollEventType.EndScroll)
			{
				// NewValue is treated as a pixel offset from the top of panelBitmap and mapped
				// onto the inverted Pic Y range to give the new top edge. Example: Pic 0..120,
				// height 240, NewValue 60 gives sY = 60*(-120)/240+120 = 90.
				float sY = e.NewValue *
					(fStartYPic - fEndYPic) /
					panelBitmap.Height +
					fEndYPic;
				// The start is computed from the old span before fEndYShow is overwritten, so the
				// visible span is preserved.
				fStartYShow = sY + (fStartYShow - fEndYShow);
				fEndYShow = sY;
				calcBitmapSize();
				getBitmap();
			}
		}

		/// <summary>
		/// Änderung der aktuell einzustellenden Werte (X/Y) aufgrund von Scrollbar-Change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void hScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if(e.Type == ScrollEventType.EndScroll)
			{
				// NewValue is treated as a pixel offset across panelBitmap's width. Example: Pic
				// 0..30, width 300, NewValue 100 gives sX = 100*30/300 = 10.
				float sX = e.NewValue *
					(fEndXPic - fStartXPic) /
					panelBitmap.Width +
					fStartXPic;
				// The end is computed from the old span before fStartXShow is overwritten;
				// swapping these two lines would lose the span.
				fEndXShow = sX + (fEndXShow - fStartXShow) ;
                fStartXShow = sX ;

				calcBitmapSize();
				getBitmap();
			}
		}

		#endregion

		#region additional events
		private void hScrollBar_MouseMove(object sender, MouseEventArgs e)
		{

			// The guard skips the estimate when Maximum equals Minimum, which would otherwise
			// divide by zero.
			if (this.hScrollBar1.Maximum > this.hScrollBar1.Minimum)
			{
				// Estimates the thumb position with 17 px reserved at each end. Example: width
				// 334, range 0..100, Value 50, LargeChange 11 gives position 167 and thumb width
				// 30, so the cursor is PanWest left of 167, PanEast right of 198, and NoMoveHoriz
				// in between.
				int horizBarPos = 17 + (this.hScrollBar1.Width - 34) * (this.hScrollBar1.Value - this.hScrollBar1.Minimum) / (this.hScrollBar1.Maximum - this.hScrollBar1.Minimum);
				int vertBarBreite = (int) ((float) ((this.hScrollBar1.Width - 34) * (this.hScrollBar1.LargeChange - 1)) / (this.hScrollBar1.Maximum - this.hScrollBar1.Minimum));
				Cursor oCursor = this.Cursor;
				//... von Scrollbar-Pfeil nach links
				if (e.X < horizBarPos)
					this.hScrollBar1.Cursor = Cursors.PanWest;
					//... von Scrollbar-Pfeil nach rechts
				else if (e.X > (horizBarPos + vertBarBreite + 1))
					this.hScrollBar1.Cursor = Cursors.PanEast;
					//..im Scrollbar-Schieber
				else
					this.hScrollBar1.Cursor = Cursors.NoMoveHoriz;
			}
		}
		private void vScrollBar_MouseMove(object sender, MouseEventArgs e)
		{
			// Same estimate as the horizontal handler, using the height and Y coordinate and
			// choosing the north, south or vertical cursors.
			if(this.vScrollBar1.Maximum > this.vScrollBar1.Minimum)
			{
				int vertBarPos = 17 + (this.vScrollBar1.Height - 34) * (this.vScrollBar1.Value - this.vScrollBar1.Minimum) / (this.vScrollBar1.Maximum - this.vScrollBar1.Minimum);
				int vertBarBreite = (int)((float)((this.vScrollBar1.Height - 34) * (this.vScrollBar1.LargeChange - 1)) / (this.vScrollBar1.Maximum - this.vScrollBar1.Minimum));
				Cursor oCursor = this.Cursor;
				//... von Scrollbar-Pfeil nach oben
				if(e.Y < vertBarPos)
					this.vScrollBar1.Cursor = Cursors.PanNorth;
				//... von Scrollbar-Pfeil nach unten
				else if(e.Y > (vertBarPos+vertBarBreite+1))
					this.vScrollBar1.Cursor = Cursors.PanSouth;
				//..im Scrollbar-Schieber
				else
					this.vScrollBar1.Cursor = Cursors.NoMoveVert;
			}
		}

		private void scrollBars_MouseEnter(object sender, EventArgs e)
		{
		}

		private void scrollBars_MouseLeave(object sender, EventArgs e)
		{
        }
        #endregion

        #endregion

        #region Paint-Methode
        private void panelBitmap_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Nothing is drawn until getBitmap has produced imgBitmap; the cached image is drawn
			// at the panel origin.
			if(imgBitmap != null)
				e.Graphics.DrawImage(imgBitmap, 0, 0);
		}
		#endregion

	}
}
