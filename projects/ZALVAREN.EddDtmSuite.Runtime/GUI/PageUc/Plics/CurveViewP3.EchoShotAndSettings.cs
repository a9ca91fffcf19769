/*
 * Pushes echo shots and sensor info into the curve view, stores and restores its viewer settings,
 * handles the file, print, unit and time-scroll menu items, and exposes the visible distance and
 * amplitude range. Data comes in through delegates (getCurrentShot, getCurrentIndex,
 * getNumberOfShots, getSensorInfo). SetEchoShot hands each shot to the EchoCurveViewer in ecv,
 * updates the shot counter and trackbar, then calls SaveSettings, which packs the view state into
 * a ViewerSettings and passes it out through setSettingsToManager. RestoreSettings reverses this
 * and calls SetEchoShot itself. The methods share es, esSaved, bNewFile, iUnitId and the
 * Show/Back/Pic start and end ranges. miFileOpen_Click must set bNewFile before the next
 * SetEchoShot so that the file's first shot gets a fresh viewer.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Stellt den Kurvenverlauf, Turm- und Meldungsliste grafisch dar.
	/// </summary>
	public partial class CurveViewP3 : UserControl, ICurveViewBase, System.Windows.Forms.IMessageFilter
	{
		
		/// <summary>
		/// Die Zoomfaktor wird berechnet und damit die Kurve(falls nötig) skaliert
		/// </summary>
		/// <param name="esNew">neues EchoShot entgegen nehmen
		/// </param>
		public void SetEchoShot (EchoShot esNew)
		{
			// Save-as is enabled for any non-null shot, including one flagged Error, because this
			// runs before the error check.
			miFileSaveAs.Enabled = (esNew != null);

			// True when SetPictureSize applied a new size; that forces the visible and back ranges
			// back to the full picture range further down.
			bool bIsNewSizeApplied = false;
				
			// Any exception here is only traced, so the view keeps whatever partial state it had
			// reached.
			try
			{
				// Both panels are enabled first; the null branch below disables them again.
				panelPlayStop.Enabled = true;
				panel2.Enabled = true;

                if (esNew != null)
                {
                    // A shot flagged Error clears es and returns early, leaving the viewer,
                    // labels, trackbar and tick style untouched.
                    if (esNew.Error)
                    {
                        es = null;
                        return;
                    }
					   
                    es = esNew;

                    bIsNewSizeApplied = SetPictureSize(false);

                    // bNewFile is set in miFileOpen_Click, so the first shot after opening a file
                    // builds a new EchoCurveViewer and nothing from the previous file's viewer
                    // carries over.
                    if (bNewFile)
                    {
                        this.bNewFile = false;
                        this.ecv = new EchoCurveViewer ();
                        this.ecv.ShowUnit = iUnitId;

                        // The held comparison shot belongs to the previous data, so it is dropped.
                        if (esSaved != null)
                            esSaved = null;

                        // Only when the delegate is wired does the new viewer get sensor info;
                        // otherwise it keeps its own default.
                        if (this.getSensorInfo != null)
                        {
                            EchoSensorInfo _esi = this.getSensorInfo ();
                            this.ecv.SetSensorInfo (_esi);
                            this.SetDataFromSensorInfo (_esi, true);
                        }

						// bPosChanged is set here, as in the unit handlers and RestoreSettings,
						// ahead of a redraw.
						this.bPosChanged = true;
                        this.ecv.Plattform = this.context.Plattform;
						this.ecv.Extended = bOptionsExtendedActive;
						this.ecv.DistanzString = this.dictionary.Text("8");										// "Distanz"
						this.ecv.DistanzTrennschicht = this.dictionary.Text("130");								// "Tennschicht"
						this.ecv.DistanzFuellstand = this.dictionary.Text("peter_sId_825");					// "Filling level"
						this.ecv.DistanzProzentString = this.dictionary.Text("9");								// "Prozent"

						// For a new file the back range starts out equal to the full picture
						// range.
						fEndXBack = fEndXPic;
						fStartXBack = fStartXPic;
					}

					// Every valid shot reaches the viewer, whether or not the file is new.
					ecv.SetData(es);

					lblDatum.Text = es.DateStr;
					

					//* calculate shots
					int iShotNr = 0;
					int iShotMax = 0;

					// The index delegate is zero-based and the display is one-based; without the
					// delegate iShotNr stays 0.
					if (getCurrentIndex != null)
						iShotNr = getCurrentIndex() + 1;

					if (getNumberOfShots != null)
						iShotMax = getNumberOfShots (); 

					// Zoom resets to the full picture on shot 1 when the text box still starts
					// with "0" from the empty state, or after a resize. Example: the null branch
					// wrote "0 / 0", the next shot arrives with index 0, so iShotNr is 1 and the
					// ranges reset.
					if ((iShotNr == 1 && tbShotNr.Text.StartsWith("0")) || bIsNewSizeApplied)
					{
						fEndXShow = fEndXBack = fEndXPic;
						fStartXShow = fStartXBack = fStartXPic;
					}


					// Example: index 4 of 10 shots shows "5 / 10".
					tbShotNr.Text = iShotNr.ToString() + " / " + iShotMax.ToString();

					// When the visible end lies past the picture end, the bitmap size is
					// recalculated before drawing.
					if (fEndXShow > fEndXPic)
					{
						calcBitmapSize ();
					}

					ShowInfoOfPoint();

					getBitmap ();

                    // A TrackBar throws when Value is set outside Minimum..Maximum, hence the
                    // checks. Example: minimum 1, 10 shots, iShotNr 0 because there is no index
                    // delegate, so Value becomes 1. With fewer shots than the minimum the range
                    // collapses to that single value.
                    trackBarSelectShotNr.Minimum = iTrackBarMin;
                    if (iShotMax >= trackBarSelectShotNr.Minimum)
                    {
                        trackBarSelectShotNr.Maximum = iShotMax;
                        if (iShotNr >= trackBarSelectShotNr.Minimum && iShotNr <= trackBarSelectShotNr.Maximum)
                            trackBarSelectShotNr.Value = iShotNr;
                        else
                            trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;
                    }
                    else
                    {
                        trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
                        trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;
                    }

                    ShowEchos();

                    // The progress panels are repainted right away by calling their Paint handlers
                    // with a Graphics made from the panel handle, which is disposed straight
                    // after.
                    if (panelProgress.Visible)
                    {
                        Graphics g = Graphics.FromHwnd(panelProgress.Handle);
                        this.panelProgress_Paint(this, new PaintEventArgs(g, new Rectangle(new Point(0, 0), panelProgress.Size)));
                        g.Dispose();
                    }

                    if (panelProgress2.Visible)
                    {
                        Graphics g = Graphics.FromHwnd(panelProgress2.Handle);
                        this.panelProgress2_Paint(this, new PaintEventArgs(g, new Rectangle(new Point(0, 0), panelProgress2.Size)));
                        g.Dispose();
                    }

                    // Every accepted shot pushes the current view state to the manager.
                    SaveSettings("SetEchoShot");

                    // Only a DateValue above 1 enables the data-dependent context menu entries.
                    if (es.DateValue > 1)
                        ShowContextMenuWithData(true);
                    else
                        ShowContextMenuWithData(false);

                    // The comparison check box is enabled only when item 28 yields a CurveDataP3.
                    // The explicit cast throws for any other non-null type, and the catch below
                    // traces that.
                    CurveDataP3 cd = (CurveDataP3)es.GetItemData(28);
                    checkBoxCurveSelComp.Enabled = (cd != null);
                }
                else
                {
                    // A null shot resets everything to the empty state; the "0 / 0" text is what
                    // the first-shot zoom reset above checks for.
                    es = null;
                    ecv.ClearData();
                    this.getBitmap();

                    lblDatum.Text = "";
                    tbShotNr.Text = "0 / 0";
                    trackBarSelectShotNr.Minimum = iTrackBarMin;
                    trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
                    trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;
                    ShowContextMenuWithData(false);

                    panelPlayStop.Enabled = false;
                    panel2.Enabled = false;
                }

                // Ticks are hidden once the shot range exceeds half the trackbar width minus 10
                // pixels. Example: width 300 gives a threshold of 140, so a 0..200 range shows no
                // ticks. Below the threshold, ticks come back at BottomRight.
                if ((trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum) > ((trackBarSelectShotNr.Width / 2) - 10))
                {
                    if (trackBarSelectShotNr.TickStyle != TickStyle.None)
                        trackBarSelectShotNr.TickStyle = TickStyle.None;
                }
                else
                {
                    if (trackBarSelectShotNr.TickStyle == TickStyle.None)
                        trackBarSelectShotNr.TickStyle = TickStyle.BottomRight;
                }
            }
			catch (Exception ex)
			{
				Trace.WriteLine("SetEchoShot error: " + ex.Message, "CurveViewP3");
			}
		}
		
		
		/// <summary>
		/// Übernimmt die für diesen Versionsstand relevanten DeviceDaten 
		/// </summary>
		/// <param name="esiNew"></param>
		public void SetSensorInfo (EchoSensorInfo esiNew)
		{
			// The one-argument form always treats the data as new, so scales and picture size are
			// always recomputed.
			SetSensorInfo (esiNew, true);
		}
		
		/// <summary>
		/// Übernimmt die für diesen Versionsstand relevanten DeviceDaten 
		/// </summary>
		/// <param name="esiNew"></param>
		/// <param name="bNewEchodata"></param>
		public void SetSensorInfo(EchoSensorInfo esiNew, bool bNewEchodata)
		{
			/// die Darstellung kurzfristig darf nur in seltenen Fällen angehalten werden
			/// 0000003334 Scrollfunktion in der Überlauf-Anzeige
			bool bNewScales = bNewEchodata || (esiNew.DeviceTypeNo != ecv.SensorInfo.DeviceTypeNo);

			// bNewScales was computed from ecv.SensorInfo before it is replaced here, so this
			// assignment must stay after that comparison. Passing false with the same device type
			// number keeps the current zoom.
			ecv.SensorInfo = esiNew;

			if (bNewScales)
			{
				this.SetDataFromSensorInfo(esiNew, true);

				// New scales request an unzoom and a picture resize before the redraw, which runs
				// in every case.
				this.bUnzoomToFirstCurve = true;
				this.SetPictureSize (true);
			}
			this.getBitmap ();


			/// Deviceinfo
			this.lblInfoDevNameVal.Text = esiNew.DeviceName.ToString().Trim();
			this.lblInfoDevSnVal.Text = esiNew.SerialNumber.ToString().Trim();
			this.lblInfoDevTagVal.Text = esiNew.Tag.ToString().Trim();

			/// Erhöhung der Panelbreite:
            int iDiffForPanelinfokorrekt = 0;
			/// $$ Die Panelbreite um die Breite des zu langen Devicenamen erhöhen.
			int _iDiffPanelWidth   = 10; // Panelrand
			// Usable text width is the label width minus a 10-pixel margin; for example, a
			// 150-pixel label allows 140.
			int _Width = this.lblInfoDevNameVal.Width - _iDiffPanelWidth;
			// Measuring uses the control's text rendering hint so the sizes match how the labels
			// are drawn.
			Graphics _myGrahicsdata = Graphics.FromHwnd(this.lblInfoDevNameVal.Handle);
			_myGrahicsdata.TextRenderingHint = this.textRenderingHint;
			SizeF _StringSizeTemp = _myGrahicsdata.MeasureString(this.lblInfoDevNameVal.Text, this.lblInfoDevNameVal.Font);
			// Each check assigns rather than adds, so when several strings overflow, the one
			// measured last sets the widening. Example: the name overflows by 30 and the tag by
			// 12, giving 12.
			if (_StringSizeTemp.Width > _Width ) 
				iDiffForPanelinfokorrekt = (int)(_StringSizeTemp.Width - _Width);
			
			/// - zusätzliche Erhöhung um den zu langen Seriennummernstring
			_StringSizeTemp = _myGrahicsdata.MeasureString(this.lblInfoDevSnVal.Text, this.lblInfoDevSnVal.Font);
			if (_StringSizeTemp.Width > _Width ) 
				iDiffForPanelinfokorrekt = (int)(_StringSizeTemp.Width - _Width);
			
			/// - zusätzliche Erhöhung um den zu langen ...-String
			_StringSizeTemp = _myGrahicsdata.MeasureString(this.lblInfoDevTagVal.Text, this.lblInfoDevTagVal.Font);
			if (_StringSizeTemp.Width > _Width ) 
				iDiffForPanelinfokorrekt = (int)(_StringSizeTemp.Width - _Width);


			/// - zusätzliche Erhöhung um den zu langen Herkunftsbestimmungsstring
			/// im Feld (.DTMDataFileExtention == herkunft.3rg) steht
			if (this.isEchocurveLoadedFromSensor != null)
			{
				// The origin line is shown only for curves loaded from the sensor. The Visible
				// checks make the panel grow or shrink by one label height only on a real change,
				// so repeated calls don't drift the height. This label is compared against its own
				// width, without the margin.
				if (this.isEchocurveLoadedFromSensor() == true )
				{
					this.lblHerkunft.Text = this.dictionary.Text("jonas_sId_311") ;	// "Source Dataset_3rg: "
					if ( this.lblHerkunft.Visible == false )
					{
						this.lblHerkunft.Visible = true;
						this.panelInfo.Height += this.lblHerkunft.Height;			// die Zusatzzeile einblenden
					}
					_StringSizeTemp = _myGrahicsdata.MeasureString(this.lblHerkunft.Text, this.lblHerkunft.Font);
					if (_StringSizeTemp.Width > this.lblHerkunft.Width ) 
						iDiffForPanelinfokorrekt = (int)(_StringSizeTemp.Width - this.lblHerkunft.Width);
				}
				else
				{
					this.lblHerkunft.Text = "";
					if (this.lblHerkunft.Visible == true )
					{
						this.lblHerkunft.Visible = false;
						this.panelInfo.Height -= this.lblHerkunft.Height;			// die Zusatzzeile ausblenden
					}
				}
			}

			// The measuring Graphics is released before any control is resized.
			_myGrahicsdata.Dispose();

			if (iDiffForPanelinfokorrekt > 0) 
			{
				// The panel and all four value labels widen by the same amount; widths only ever
				// grow here, never shrink back.
				this.panelInfo.Width += iDiffForPanelinfokorrekt;
				lblInfoDevNameVal.Width += iDiffForPanelinfokorrekt;
				lblInfoDevSnVal.Width += iDiffForPanelinfokorrekt;
				lblInfoDevTagVal.Width += iDiffForPanelinfokorrekt;
				this.lblHerkunft.Width += iDiffForPanelinfokorrekt;
			}

		}
		

		/// <summary>
		/// Empfängt ggf. neue Daten vom Kurvenmanager
		/// wenn es denn welche gibt
		/// </summary>
		/// <param name="state"></param>
		/// <param name="serviceState"></param>
		/// <param name="bShotLoadedFromFile"></param>
		public void NewState (EchoManager.States state
			, EchoManager.ServiceRecordStates serviceState
			, bool bShotLoadedFromFile)
		{
			// The manager state is cached in fields for setVisibleControls; miFileOpen_Click and
			// RestoreSettings also call this method.
			managerState = state;
			managerServiceState = serviceState;
			bShotFromFile = bShotLoadedFromFile;

			setVisibleControls();
		}


		/// <summary>
		/// Korrigiert die Position aller Darstellungselemente 
		/// in Y-Richtung nachdem das Fenster vergrößert wurde 
		/// </summary>
		/// <param name="iDeltaTop">Vergrößerung</param>
		private void resizeCurveDrawZoneTop (int iDeltaTop)
		{
			// Elements move down by the delta while the bitmap panel loses the same height, so its
			// bottom edge stays put. Example: delta 20 gives Top +20 and Height -20.
			this.labelY.Top += iDeltaTop;
			this.panelDist.Top += iDeltaTop;
			this.vScrollBar1.Top += iDeltaTop;

			this.panelY.Top += iDeltaTop;
            this.panelBitmap.Top += iDeltaTop;
            this.panelBitmap.Height -= iDeltaTop;
        }

        /// <summary>
        /// Korrigiert die Größe der Darstellungselemente 
        /// in Y-Richtung nachdem das Fenster vergrößert wurde 
        /// </summary>
        /// <param name="iDeltaBottom">Vergrößerung</param>
        private void resizeCurveDrawZoneBottom (int iDeltaBottom)
		{
            // Only the bitmap panel grows; nothing below it is moved here.
            this.panelBitmap.Height	+= iDeltaBottom;
		}


		/// <summary>
		/// Korrigiert die Position aller Darstellungselemente 
		/// in X-Richtung nachdem das Fenster vergrößert wurde 
		/// </summary>
		/// <param name="iDeltaLeft">Vergrößerung</param>
		private void resizeCurveDrawZoneLeft(int iDeltaLeft)
		{ 
			// Axis labels, panels, scrollbar and trackbar shift right, and the bitmap panel
			// narrows by the same delta so its right edge stays fixed.
			this.labelY.Left += iDeltaLeft;

			this.panelDist.Left += iDeltaLeft;
			this.panelY.Left += iDeltaLeft;
			this.panelX.Left += iDeltaLeft;

			this.hScrollBar1.Left += iDeltaLeft;
			this.trackBarSelectShotNr.Left += iDeltaLeft;
			this.panelBitmap.Left += iDeltaLeft;
			this.panelBitmap.Width -= iDeltaLeft;
		}

		/// <summary>
		/// Korrigiert die Size aller Darstellungselemente 
		/// in X-Richtung nachdem das Fenster vergrößert wurde 
		/// </summary>
		/// <param name="iDeltaRight">Vergrößerung</param>
		private void resizeCurveDrawZoneRight(int iDeltaRight)
		{ 
			this.panelBitmap.Width += iDeltaRight;
		}

		/// <summary>
		/// Neuen Kurvenspeicher anlegen.
		/// Neue Kurvenanzeige-Instanz wird im [Zeit]-Event durchgeführt 
		/// </summary>
		private void miFileOpen_Click(object sender, System.EventArgs e)
		{
			// The handler does nothing without the openFile delegate; hold mode is switched off
			// before the dialog.
			if (openFile != null)
			{
				cbHold.Checked = false;

				// The flag is set before the dialog and stays set even when no file is chosen, so
				// the next SetEchoShot starts a fresh viewer either way.
				bNewFile = true;
				string sFilename = openFile();
				// An empty string means no file was selected; the label, the notification and the
				// state update are then skipped.
				if (sFilename != "")
				{
					// The FileName setter prefixes the label text. newFileLoaded then receives the
					// getter's value, which is the text after the first colon.
					this.FileName = Path.GetFileName(sFilename);
					if (newFileLoaded != null)
						newFileLoaded (FileName);
					if (getState != null && getServiceRecordState != null && getShotIsFromFile != null)
						NewState (getState(), getServiceRecordState(), getShotIsFromFile());
				}
			}
		}

		/// <summary>
		/// Druckt die Kurvendarstellung mit Echo- und Störsignaldaten
		/// </summary>
		private void miFilePrint_Click(object sender, System.EventArgs e)
		{
			// Printing needs both a current shot and the print delegate.
			if (es != null &&
				printDocument != null)
			{
				Bitmap bitmap4Print = BuildCurvesForPrinting ();

				// Distances print with three decimals by default; unit id 49 prints whole numbers
				// and 47 prints two decimals.
				string sFormatOfUnit = "0.000";
				if (iUnitId == 49)
					sFormatOfUnit = "0";
				else if (iUnitId == 47)
					sFormatOfUnit = "0.00";
				// Empty 0x0 tables are passed on when no echo or false-signal data exists.
				string[,] sEchos = new string[0, 0];
				if (edtP3 != null && edtP3.EchoDatenP3 != null)
				{
					// 2005.11.09: Umrechnung von m oder ft in die der gerade angezeigten Einheit
					sEchos = new string[edtP3.EchoDatenP3.Length, 7];
					int j = 0;
					foreach (EchoDataElementP3 dtP3 in edtP3.EchoDatenP3)
					{
						sEchos[j, 0] = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)dtP3.Ort, (int)UnitValues.enDevDescr_m, iUnitId).ToString(sFormatOfUnit);
						sEchos[j, 1] = dtP3.Amplitude.ToString("0.0");
						sEchos[j, 2] = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)dtP3.Laenge, (int)UnitValues.enDevDescr_m, iUnitId).ToString(sFormatOfUnit);
						sEchos[j, 3] = dtP3.Stoerechow.ToString("0.0");
						sEchos[j, 4] = dtP3.Messsicherheit.ToString("0.0");
						sEchos[j, 5] = dtP3.Mobilitaet.ToString("0.0");
						sEchos[j, 6] = dtP3.Fuellstandsw.ToString("0.0");
						j++;
					}
				}

				string[,] sFalseSignal = new string[0, 0];
				if (edtFalseSigP3 != null && edtFalseSigP3.FalseSignalDataP3 != null)
				{
					// Four columns per false signal: id, begin and end converted like the echo
					// positions, and the amplitude in default format.
					sFalseSignal = new string[edtFalseSigP3.FalseSignalDataP3.Length, 4];
					int j = 0;
					foreach (FalseSignalDataElementP3 fsP3 in edtFalseSigP3.FalseSignalDataP3)
					{
						sFalseSignal[j, 0] = fsP3.IdNr.ToString();
						sFalseSignal[j, 1] = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)fsP3.Begin, (int)UnitValues.enDevDescr_m, iUnitId).ToString(sFormatOfUnit);
						sFalseSignal[j, 2] = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit((double)fsP3.End, (int)UnitValues.enDevDescr_m, iUnitId).ToString(sFormatOfUnit);
						sFalseSignal[j, 3] = fsP3.Amplitude.ToString();
						j++;
					}
				}

				// Without a sensor info delegate or result, pdtls keeps its defaults. Otherwise
				// the headline follows the view mode, and an empty DTM version prints as "---".
				EchoSensorInfo esi;
				PrintDetails pdtls = new PrintDetails();
				if (getSensorInfo != null)
				{
					esi = getSensorInfo();
					if (esi != null)
					{
						pdtls.SerialNr = esi.SerialNumber;
						pdtls.DeviceName = esi.DeviceName;
						pdtls.DeviceTag = esi.Tag;
						if (esi.DtmVersion != "")
							pdtls.RecordDtmVersion = esi.DtmVersion;
						else
							pdtls.RecordDtmVersion = "---";
						pdtls.RecordStartAt = "";
						pdtls.RecordEndAt = "";
						switch (this.eCurveViewMode)
						{
							case CurveViewEvents.CurveViewMode.DTM_Comparison:
								pdtls.Headline = dictionary.Text("jonas_sId_134"); //	"PlicsDTM: Kurvenvergleich";
								break;
							case CurveViewEvents.CurveViewMode.DTM_Storage:
								pdtls.Headline = dictionary.Text("lukas_sId_447");	// "Kurvenspeicher";
								break;
							default:
								pdtls.Headline = dictionary.Text("2807");		// "PlicsDTM: Messkurven";
								break;
						}
					}
				}

				// The file name and shot counter are printed only when the helper reports the shot
				// came from a file; otherwise both are empty.
				string FN = "";
				string NS = "";
				if (helper.ShotIsLoadedFromFile)
				{
					FN = this.FileName;
					NS = this.tbShotNr.Text;
				}
					
				printDocument (bitmap4Print, es.DateStr, FN, NS, sEchos, sFalseSignal, this.note, pdtls);
			}
		}

		/// <summary>
		/// Einheiten auf Meter umkonvertieren.
		/// </summary>
		private void miUnitM_Click(object sender, System.EventArgs e)
		{
			// Stored X ranges stay in unit 45 (see ShowDistanceBegin). Only the display unit
			// changes, then the view redraws and listeners are told the new id.
			miUnitM.Checked = true;
			miUnitFt.Checked = false;
			labelX.Text = "m";
			this.iUnitId = 45;		// meter
			if (this.ecv != null)
				this.ecv.ShowUnit = this.iUnitId;

			bPosChanged = true;
			this.getBitmap ();

			if (this.unitChanged != null )
				this.unitChanged(this.iUnitId);
		}

		/// <summary>
		/// Einheiten auf Feet umkonvertieren.
		/// </summary>		
		private void miUnitFt_Click(object sender, System.EventArgs e)
		{
			// Same as the meter handler, but with unit id 44.
			miUnitM.Checked = false;
			miUnitFt.Checked = true;
			labelX.Text = "ft";
			this.iUnitId = 44;		// feet
			if (this.ecv != null)
				this.ecv.ShowUnit = this.iUnitId;

			bPosChanged = true;
			this.getBitmap ();

			if (this.unitChanged != null )
				this.unitChanged(this.iUnitId);
		}

		/// <summary>
		/// das TimeScroll wird Aus- bzw. eingeschaltet
		/// </summary>
		private void miTimeScroll_Click(object sender, System.EventArgs e)
		{
			// The trackbar's visibility and the menu check mark are toggled together so they stay
			// in step.
			if (trackBarSelectShotNr.Visible)
			{
				this.trackBarSelectShotNr.Visible = false;
				this.miTimeScroll.Checked = false;
			}
			else
			{
				this.trackBarSelectShotNr.Visible = true;
				this.miTimeScroll.Checked = true;
			}
		}
		
		/// <summary>
		/// stellt die letzten Viewersettings wieder her
		/// </summary>
		/// <param name="vs"></param>
		public void RestoreSettings (ViewerSettings vs)
		{
			// Restore runs in a fixed order: scalar fields and hold shot, curve bits, focus area,
			// options and check boxes, radio buttons and current shot, zoom coordinates, redraw,
			// mode-dependent buttons, then manager state.
			this.iIdNrOfDataToShow = vs.SelectedEchoInfoId;
			this.iYPositionOfInfo = vs.SelectedEchoInfoPosition;
			// gespeicherte Kurven anzeigen?
			this.cbHold.Checked = false;
			// Hold mode is checked exactly when a hold shot was saved.
			if (vs.HoldShot != null)
				this.cbHold.Checked = true;

			this.esSaved = vs.HoldShot;
			this.iSavedCurvesShows = vs.SelectedHoldCurves;

			int iSelCurves = vs.SelectedCurves;
			// Echo, detection and error curves each accept either of two bits (0x400/0x4000,
			// 0x100/0x2000, 0x200/0x8000). SaveSettings writes only the higher one, so a save and
			// restore normalizes to it.
			this.bEchoCurveActive = (((iSelCurves & 0x00000400) != 0) || ((iSelCurves & 0x00004000) != 0));
			SetCurveSelCheckBox ("bEchoCurveActive", this.bEchoCurveActive);

			this.bDetectionCurveActive = ((iSelCurves & 0x00000100) != 0) || ((iSelCurves & 0x00002000) != 0);
			SetCurveSelCheckBox ("bDetectionCurveActive", this.bDetectionCurveActive);

			this.bErrorCurveActive = ((iSelCurves & 0x00008000) != 0) || ((iSelCurves & 0x00000200) != 0);
			SetCurveSelCheckBox ("bErrorCurveActive", this.bErrorCurveActive);

			this.bEchoCurveLogActive = ((iSelCurves & 0x00000800) != 0);
			SetCurveSelCheckBox ("bEchoCurveLogActive", this.bEchoCurveLogActive);

			this.bRawCurveActive = ((iSelCurves & 0x00001000) != 0);
			SetCurveSelCheckBox ("bRawCurveActive", this.bRawCurveActive);

			this.bEchoCurveComparisonActive = ((iSelCurves & 0x00010000) != 0);
			SetCurveSelCheckBox ("bEchoCurveComparisonActive", this.bEchoCurveComparisonActive);

			this.bOverfillActive = ((iSelCurves & 0x00020000) != 0);
			SetCurveSelCheckBox ("bOverfillActive", this.bOverfillActive);



			this.bRawCurveVoltActive = ((iSelCurves & 0x00100000) != 0);
			SetCurveSelCheckBox ("bRawCurveVoltActive", this.bRawCurveVoltActive);

			this.bBaselineCurveActive = ((iSelCurves & 0x00200000) != 0);
			SetCurveSelCheckBox ("bBaselineCurveActive", this.bBaselineCurveActive);

			this.bDifferenceBaselineCurveActive = ((iSelCurves & 0x00400000) != 0);
			SetCurveSelCheckBox ("bDifferenceBaselineCurveActive", this.bDifferenceBaselineCurveActive);

			this.bDetectionCurveVoltPosActive = ((iSelCurves & 0x00800000) != 0);
			SetCurveSelCheckBox ("bDetectionCurveVoltPosActive", this.bDetectionCurveVoltPosActive);

			this.bDetectionCurveVoltNegActive = ((iSelCurves & 0x01000000) != 0);
			SetCurveSelCheckBox ("bDetectionCurveVoltNegActive", this.bDetectionCurveVoltNegActive);

			/// FA wird nur dem User Service zugestanden 
			///															bzw. muß im Stand.-User zugestanden werden.
			if (this.context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools 
				|| this.context.DtmUser == DtmContext.DtmUsers.DtmLoginService)
			{
				if (vs.ServiceMode == true)
					this.bFocusAreaActive		= ((iSelCurves & 0x00080000) != 0);
				else
					this.bFocusAreaActive		= true;
			}
			else
			{
				if (vs.ServiceMode == false)
					this.bFocusAreaActive = ((iSelCurves & 0x00080000) != 0);
				else
					this.bFocusAreaActive		= false;
			}

			this.bOptionsHighresActive	= vs.HiResolution;
			this.bOptionsExtendedActive	= vs.Extended;
			this.bOptionsLegendeActive	= vs.Legende;
			this.bEchoDataTableVisible	= vs.EchoData;

			/// Dialog-Setzungen vornehmen,
			SetCheckBoxesChecked ();
			/// RadioButtons,
			/// 
			if (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Comparison)
			{
				// keinerlei Radiobuttons
			}
			else
			{
				/// 0000003559 Wird eine Signaldatei mit Laborauswertung 
				/// aus dem Archiv aufgerufen, sollen automatisch am DTM einer 
				/// Vegafingersens die Echos durch den Stoersignalausblender 
				/// unterdrückt angezeigt werden
				if (P3Functions.IsFlex(this.context.DeviceTypeId)
					&& this.eCurveViewMode == CurveViewEvents.CurveViewMode.DTM)
				{
					int iRVICFingi = vs.RadioButtonViewIndexChecked;
					if (iRVICFingi == -1)
						iRVICFingi = vs.RadioButtonViewIndexLastChecked;

					if (vs.OpenWithStoersignalausblendung)
					{
						bOpenWithStoersignalausblendung = true;
						radioButtonViewError.Checked = true;
						vs.OpenWithStoersignalausblendung = false;
					}
					else if (iRVICFingi == radioButtonViewBasic.TabIndex)
					{
						// Checked is set false and then true so CheckedChanged fires even if the
						// button was already checked; WinForms raises no event for an unchanged
						// value.
						radioButtonViewBasic.Checked = false;
						radioButtonViewBasic.Checked = true;
					}
					else if (iRVICFingi == radioButtonViewError.TabIndex)
						radioButtonViewError.Checked = true;
					else if (iRVICFingi == radioButtonViewFree.TabIndex)
						radioButtonViewFree.Checked = true;
					else if (iRVICFingi == radioButtonViewNeg.TabIndex)
						radioButtonViewNeg.Checked = true;
					else if (iRVICFingi == radioButtonViewPos.TabIndex)
						radioButtonViewPos.Checked = true;	
				}

				// A new EchoShot is the fallback when no current-shot delegate is set.
				EchoShot esAct = new EchoShot ();
				if (this.getCurrentShot != null)
					esAct = this.getCurrentShot();
				this.SetEchoShot (esAct);
				
				EchoSensorInfo isiAct = new EchoSensorInfo ();
				if (this.getSensorInfo != null)
					isiAct = this.getSensorInfo ();
				this.SetDataFromSensorInfo (isiAct, false);
			}
			/// die Kurvenkoordinaten
			this.fStartYShow		= vs.Show.Top;
			this.fEndYShow			= vs.Show.Bottom;
			this.fStartXShow		= vs.Show.Left;
			this.fEndXShow			= vs.Show.Right;

			this.note				= vs.Note;
			this.timerPlay.Enabled	= vs.PlayTimerRuns;

			// The flag is set before the info, bitmap-size and bitmap steps so the redraw uses the
			// restored ranges.
			this.bPosChanged		= true;

			this.ShowInfoOfPoint ();
			this.calcBitmapSize ();
			this.getBitmap ();

			// Record mode stops playback, disables navigation and shows progress instead of the
			// counter; play and uninitialized reverse that. Any other mode leaves the buttons
			// unchanged.
			if (this.getMode != null)
				switch (this.getMode ())
				{
					case EchoManager.Modes.record:
						this.timerPlay.Stop ();
						this.btPrev.Enabled	= false;
						this.btFirst.Enabled = false;
						this.btNext.Enabled	= false;
						this.btLast.Enabled	= false;

						this.bRecordOn		= true;
						this.tbShotNr.Visible = false;
						this.panelProgress.Visible = true;
						break;
					case EchoManager.Modes.play:
					case EchoManager.Modes.uninitialized:
						this.btPrev.Enabled	= true;
						this.btFirst.Enabled= true;
						this.btNext.Enabled	= true;
						this.btLast.Enabled	= true;
						this.bRecordOn		= false;
						this.panelProgress.Visible = false;
						this.tbShotNr.Visible = true;
						break;
				}

				// This statement follows the switch rather than belonging to the getMode check, so
				// it runs even without a mode delegate.
				if (this.getState != null && 
					this.getServiceRecordState != null && 
					this.getShotIsFromFile != null)
					NewState (this.getState(), this.getServiceRecordState(), this.getShotIsFromFile());
		}

		
		/// <summary>
		/// speichert die Darstellungsparameter
		/// </summary>
		/// <param name="s"></param>
		public void SaveSettings (string s)
		{
			// Without a current shot nothing is saved; this also covers calls from Release.
			if (this.es == null)
				return;

			ViewerSettings vs = new ViewerSettings ();
			
			// Each rectangle is stored as a start plus a size taken from start and end. Example:
			// start 0.5, end 3.0 gives X 0.5 and Width 2.5.
			vs.Show.X			= this.fStartXShow;
			vs.Show.Width		= fEndXShow - fStartXShow;
			vs.Show.Y			= this.fStartYShow;
			vs.Show.Height		= fEndYShow - fStartYShow;

			vs.Back.X			= this.fStartXBack;
			vs.Back.Width		= fEndXBack - fStartXBack;
			vs.Back.Y			= this.fStartYBack;
			vs.Back.Height		= fEndYBack - fStartYBack;

			vs.Pic.X			= this.fStartXPic;
			vs.Pic.Width		= fEndXPic - fStartXPic;
			vs.Pic.Y			= this.fStartYPic;
			vs.Show.Height		= fEndYShow - fStartYShow;

			vs.SelectedEchoInfoId			= iIdNrOfDataToShow;
			vs.SelectedEchoInfoPosition		= iYPositionOfInfo;
			vs.HoldShot			= esSaved;
			vs.SelectedHoldCurves = iSavedCurvesShows;
			// Each constant is a distinct single bit, so adding equals OR-ing. Example: raw plus
			// error curve gives 0x1000 + 0x8000 = 0x9000.
			int iDet = 0;
			if (this.bRawCurveActive) iDet += 0x00001000;
			if (this.bEchoCurveActive) iDet += 0x00004000;
			if (this.bDetectionCurveActive) iDet += 0x00002000;
			if (this.bErrorCurveActive) iDet += 0x00008000;
			if (this.bEchoCurveComparisonActive) iDet += 0x00010000;
			if (this.bOverfillActive) iDet += 0x00020000;
			if (this.bFocusAreaActive) iDet += 0x00080000;
			if (this.bRawCurveVoltActive) iDet += 0x00100000;
			if (this.bBaselineCurveActive) iDet += 0x00200000;
			if (this.bDifferenceBaselineCurveActive) iDet += 0x00400000;
			if (this.bDetectionCurveVoltPosActive) iDet += 0x00800000;
			if (this.bDetectionCurveVoltNegActive) iDet += 0x01000000;
			if (this.bOptionsEchodataActive) iDet += 0x02000000;
			vs.SelectedCurves= iDet;
			vs.PlayTimerRuns = this.timerPlay.Enabled;
			vs.HiResolution	=	this.bOptionsHighresActive;
			vs.EchoData	=	this.bEchoDataTableVisible;
			vs.Extended		= this.bOptionsExtendedActive;
			vs.Legende = this.bOptionsLegendeActive;
			vs.Note = this.note;

			// ServiceMode records the user role at save time; RestoreSettings reads it to decide
			// the focus area.
			vs.ServiceMode	= 
				(this.context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools 
				|| this.context.DtmUser == DtmContext.DtmUsers.DtmLoginService);

			// When several buttons are checked, the last test wins. With a forced error view,
			// RadioButtonViewIndexChecked is left unset here and the last-checked index is copied
			// from the manager's current settings, so the forced view is not remembered as the
			// user's choice.
			if (!this.bOpenWithStoersignalausblendung)
			{
				if (radioButtonViewBasic.Checked)
					vs.RadioButtonViewIndexChecked = radioButtonViewBasic.TabIndex;
				if (radioButtonViewError.Checked)
					vs.RadioButtonViewIndexChecked = radioButtonViewError.TabIndex;
				if (radioButtonViewFree.Checked)
					vs.RadioButtonViewIndexChecked = radioButtonViewFree.TabIndex;
				if (radioButtonViewNeg.Checked)
					vs.RadioButtonViewIndexChecked = radioButtonViewNeg.TabIndex;
				if (radioButtonViewPos.Checked)
					vs.RadioButtonViewIndexChecked = radioButtonViewPos.TabIndex;

				vs.RadioButtonViewIndexLastChecked = vs.RadioButtonViewIndexChecked;
			}
			else if (this.getViewerSettings != null)
			{
				ViewerSettings ptr = getViewerSettings();
				if (ptr != null)
					vs.RadioButtonViewIndexLastChecked = ptr.RadioButtonViewIndexLastChecked;
			}

			// Without setSettingsToManager the built settings are discarded.
			if (setSettingsToManager != null)
				setSettingsToManager (vs);
		}
		
		
		
		/// <summary>
		/// FileName
		/// </summary>
		public string FileName
		{
			get 
			{ 
				// The getter returns the trimmed text after the first colon, e.g. "Name: a.csv"
				// gives "a.csv"; text without a colon is returned whole, trimmed.
				string s = this.lblFileText;

				int i = s.IndexOf ( ':' );
				if (i >= 0)
					s = s.Remove (0, i+1);

				return s.Trim();
			}
			set 
			{
				// Any temporary-file suffix is part of the label text, so the getter returns it
				// too.
				this.lblFileText = this.sFilenameName + ": " + Path.GetFileName(value);
				if (this.fileIsTemporary != null)
					if (this.fileIsTemporary() == true)
						this.lblFileText = this.lblFileText + " (" + this.dictionary.Text("jonas_sId_118") + ")";
			}
		}

		/// <summary>
		/// Für die Kurvenanzeige ist neu und kann gleich auch 
		/// an die im manager gebildete Balkendarstellung durchgereicht werden
		/// 0000003380 Play-Balken für die Bearbeitung im OfflineDTM
		/// </summary>
		public int Progress
		{
			set 
			{ 
				// The value is always stored, but panelProgress2 is repainted only while it is
				// visible.
				this.progress = value; 
				if( this.panelProgress2.Visible )
					this.panelProgress2.Refresh();
			}
		}


		/// <summary> ICurveViewBase getter/setter Eigenschaft </summary>
		public double ShowDistanceBegin
		{
			get 
			{
				// fStartXShow is kept in unit 45; the getter converts to the display unit and the
				// setter converts back before recalculating the bitmap size, e.g. with unit 44 a
				// value in feet is stored in meters.
				return ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit(
					(double)(this.fStartXShow), 45, this.iUnitId);
			}
			set 
			{ 
				fStartXShow = (float)UnitConversionTable.ConvertUnit(
					value, this.iUnitId, 45);

				calcBitmapSize ();
			}
		}
		/// <summary> ICurveViewBase getter/setter Eigenschaft </summary>
		public double ShowDistanceEnd
		{
			get 
			{
				return ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit(
					(double)(this.fEndXShow), 45, this.iUnitId);
			}
			set 
			{ 
				this.fEndXShow		= (float)UnitConversionTable.ConvertUnit(
					value, this.iUnitId, 45);

				this.calcBitmapSize ();
			}
		}
		/// <summary> ICurveViewBase getter/setter Eigenschaft </summary>
		public double ShowAmplitudeBegin
		{
			// Amplitude values are stored and returned without unit conversion.
			get {return (double)fStartYShow;}
			set 
			{ 
				fStartYShow = (float)value;
				this.calcBitmapSize ();
			}
		}

		/// <summary> ICurveViewBase getter/setter Eigenschaft </summary>
		public double ShowAmplitudeEnd
		{
			get {return (double)fEndYShow;}
			set 
			{ 
				this.fEndYShow		= (float)value;
				this.calcBitmapSize ();
			}
		}
		/// <summary> ICurveViewBase getter/setter Eigenschaft </summary>
		public string ShowDistanceUnit
		{
			get {return this.labelX.Text;}
		}
		/// <summary> ICurveViewBase getter/setter Eigenschaft </summary>
		public string ShowAmplitudeUnit
		{
			get { return this.labelY.Text; }
		}


		/// <summary> ICurveViewBase Methode </summary>
		public void SetPlaySpeed(int iSpeed)
        {
        }

#region IDisposable-Implementierung

		/// <summary>
		/// Speichert die Darstellungsparameter und hält die Timer an.
		/// </summary>
		public void Release ()
		{
			// Settings are saved before timerPlay stops, so PlayTimerRuns keeps the running state.
			// Nothing is saved when no shot is loaded.
			SaveSettings ("Release");

			timerPlay.Stop ();
			timerShowContextMenu.Stop();	// 0000003727
			bContextmenu = false;			// 0000003727
		}
#endregion
	}
}
