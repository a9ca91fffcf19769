/*
 * Handles picking an echo at a pixel position on the curve panel, drawing that echo's info box,
 * and running the shot playback and record controls. ShowInfoOfPoint maps the x pixel into the
 * visible range, sorts the echo list from es by position and stores the chosen IdNr in
 * iIdNrOfDataToShow. It then reports that id through selectedEchoDataIdNo. DrawInfoOfPoint later
 * reads that id and edtP3 to paint a marker and label box, and sets bInfoOfPointIsVisible, which
 * the next pick uses to toggle the box off. calcBitmapSize clamps the shown range, copies it to
 * the Back fields and sets bPosChanged, which getBitmap checks before re-rendering grid and held
 * images through ecv. Buttons, timers, the track bar and the shot text box drive playback through
 * delegate fields that are null-checked before each call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Zusammenfassung für CurveView.
	/// </summary>
	public partial class CurveViewP3 : System.Windows.Forms.UserControl, ICurveViewBase, IMessageFilter
	{
		/// <summary>
		/// Direction 0 makes the picker choose whichever neighbouring echo is nearer to the x
		/// position.
		/// </summary>
		private void ShowInfoOfPoint(int iX, int iY) { ShowInfoOfPoint(iX, iY, 0); }
		private void ShowInfoOfPoint(int iX, int iY, int iDirection)
		{
			// The previous selection is kept so that picking the same echo again while its box is
			// shown hides it; resetting to -1 means nothing is selected unless an echo qualifies
			// below.
			int iTmpId = iIdNrOfDataToShow;
			iIdNrOfDataToShow = -1;

			iYPositionOfInfo = iY;

			// Fresh empty objects are used when es is null; GetItemData results can still be null,
			// which the checks below guard against.
			edtP3 = new EchosDataP3();
			edtFalseSigP3 = new FalseSignalsDataP3();
			if (es != null)
			{
				edtP3 = (EchosDataP3)es.GetItemData((int)EDTConstsP3.EdtIDecho);
				edtFalseSigP3 = (FalseSignalsDataP3)es.GetItemData((int)EDTConstsP3.ifalseSignals);

				// Linear map from pixel to data x, e.g. shown range 0..10 on a 500 px panel with
				// iX 250 gives fSelX 5.
				float fSelX = fStartXShow + (float)iX / (float)panelBitmap.ClientSize.Width * (fEndXShow - fStartXShow);

				float fEchoPos;
				float fEchoPosAfter = 0f;

				int iIdNrOfLastEcho = 0;
				int iEchoListCounter;

				if (edtP3 != null && edtP3.EchoDatenP3 != null)
				{
					fEchoPos = 0f;
					fEchoPosAfter = 0f;
					iIdNrOfLastEcho = 0;
					// iEchoListCounter stays 0 for an empty list, so the selection loop below does
					// nothing and the id stays -1.
					iEchoListCounter = 0;

					//ggf. Echoliste neu sortieren wenn nicht aufsteigend sortiert
					if (edtP3 != null && edtP3.EchoDatenP3 != null && edtP3.EchoDatenP3.Length > 0)
					{
						//serialize to list and sort
						iEchoListCounter = edtP3.EchoDatenP3.Length;
						// Stable insertion sort by Ort: each element goes before the first listed
						// element with a larger Ort, else it is appended at j == al.Count, which
						// is always reached at j == i. Setting j = i ends the inner loop after the
						// insert. Example: Ort 3,1,2 gives [3], then [1,3], then [1,2,3].
						ArrayList al = new ArrayList(iEchoListCounter);
						for (int i = 0; i < iEchoListCounter; i++)
						{
							EchoDataElementP3 xee = edtP3.EchoDatenP3[i];
							for (int j = 0; j <= i; j++)
							{
								if (j == al.Count)
								{
									al.Add(xee);
									j = i;
								}
								else
								{
									EchoDataElementP3 xeeInList = (EchoDataElementP3)al[j];
									if (xee.Ort < xeeInList.Ort)
									{
										al.Insert(j, xee);
										j = i;
									}
								}
							}
						}
						// The sorted array replaces the one in edtP3, so DrawInfoOfPoint and
						// ShowEchos also see echoes in ascending position.
						edtP3.EchoDatenP3 = (EchoDataElementP3[])al.ToArray(typeof(EchoDataElementP3));
					}


					for (int i = 0; i < iEchoListCounter; i++)
					{
						fEchoPos = (float)Convert.ToDouble(edtP3.EchoDatenP3[i].Ort);
						// fEchoPosAfter is left stale on the last echo, but the last-echo branch
						// below is reached before it is used.
						if ((i + 1) < iEchoListCounter) fEchoPosAfter = (float)Convert.ToDouble(edtP3.EchoDatenP3[i + 1].Ort);
						iIdNrOfLastEcho = edtP3.EchoDatenP3[i].IdNr;

						// Echoes outside the shown x-range are skipped, so only visible echoes can
						// be selected.
						if (fEchoPos >= fStartXShow && fEchoPos <= fEndXShow)
						{
							// A position left of the first visible echo selects that echo.
							if (fSelX < fEchoPos)
							{
								iIdNrOfDataToShow = iIdNrOfLastEcho;
								break;
							}
							else if ((i + 1) == iEchoListCounter)
							{
								iIdNrOfDataToShow = iIdNrOfLastEcho;
								break;
							}
							else if (fEchoPosAfter > fEndXShow)
							{
								iIdNrOfDataToShow = iIdNrOfLastEcho;
								break;
							}
							else if (fSelX < fEchoPosAfter)
							{
								// Between two echoes, a positive direction skips ahead; the next
								// iteration then picks the right echo because fSelX is below its
								// position.
								if (iDirection > 0) continue;
								if (iDirection < 0)
								{
									iIdNrOfDataToShow = iIdNrOfLastEcho;
									break;
								}
								// Direction 0 picks the nearer echo; e.g. echoes at 4 and 7 with
								// fSelX 5 give 1 < 2, so the echo at 4 wins. Otherwise the loop
								// moves on and the next echo is chosen.
								if (fSelX - fEchoPos < fEchoPosAfter - fSelX)
								{
									iIdNrOfDataToShow = iIdNrOfLastEcho;
									break;
								}
							}
						}
					}
				}
			}
			// Picking the echo whose box is already shown clears the selection, so a second pick
			// toggles the box off.
			if (bInfoOfPointIsVisible && iIdNrOfDataToShow == iTmpId)
			{
				bInfoOfPointIsVisible = false;
				iIdNrOfDataToShow = -1;
			}

			// The listener gets -1 when nothing was selected or the selection was toggled off.
			if (selectedEchoDataIdNo != null) selectedEchoDataIdNo.Invoke(iIdNrOfDataToShow);
		}
		/// <summary>
		/// Reloads echo and false-signal data and re-sorts the echo list, then re-reports the
		/// current selection without changing it.
		/// </summary>
		private void ShowInfoOfPoint()
		{
			edtP3 = new EchosDataP3();
			edtFalseSigP3 = new FalseSignalsDataP3();
			if (es != null)
			{
				edtP3 = (EchosDataP3)es.GetItemData((int)EDTConstsP3.EdtIDecho);
				edtFalseSigP3 = (FalseSignalsDataP3)es.GetItemData((int)EDTConstsP3.ifalseSignals);

				if (edtP3 != null && edtP3.EchoDatenP3 != null && edtP3.EchoDatenP3.Length > 0)
				{
					//serialize to list and sort
					int iEchoListCounter = edtP3.EchoDatenP3.Length;
					ArrayList al = new ArrayList(iEchoListCounter);
					for (int i = 0; i < iEchoListCounter; i++)
					{
						EchoDataElementP3 xee = edtP3.EchoDatenP3[i];
						for (int j = 0; j <= i; j++)
						{
							if (j == al.Count)
							{
								al.Add(xee);
								j = i;
							}
							else
							{
								EchoDataElementP3 xeeInList = (EchoDataElementP3)al[j];
								if (xee.Ort < xeeInList.Ort)
								{
									al.Insert(j, xee);
									j = i;
								}
							}
						}
					}
					edtP3.EchoDatenP3 = (EchoDataElementP3[])al.ToArray(typeof(EchoDataElementP3));
				}
			}
			if (selectedEchoDataIdNo != null) selectedEchoDataIdNo.Invoke(iIdNrOfDataToShow);
		}
		private Bitmap DrawInfoOfPoint()
		{
			// A new bitmap the size of the panel is returned on every call; it stays empty unless
			// a visible selected echo is found.
			Bitmap bmp = new Bitmap(panelBitmap.ClientSize.Width, panelBitmap.ClientSize.Height);
			// Cleared first so the flag is true only when a box was actually drawn;
			// ShowInfoOfPoint relies on it for toggling.
			bInfoOfPointIsVisible = false;

			Font fnt = new Font("Arial", 8);

			// The info box is drawn only when one of the echo, raw volt or difference baseline
			// curves is active.
			if (bEchoCurveActive || bRawCurveVoltActive || bDifferenceBaselineCurveActive)
			{
				EchoDataElementP3 ede = null;
				if (edtP3 != null)
				{
					for (int i = 0; i < edtP3.EchoDatenP3.Length; i++)
					{
						if (edtP3.EchoDatenP3[i].IdNr == iIdNrOfDataToShow)
						{
							ede = edtP3.EchoDatenP3[i]; break;
						}
					}
				}
				if (ede != null)
				{
					float fPos = 0;
					if (ede != null) fPos = (float)ede.Ort;
					// Inverse of the pick mapping: data x back to a pixel column on the panel.
					float xFlipSellect = (fPos - fStartXShow) / (fEndXShow - fStartXShow) * panelBitmap.ClientSize.Width;
					if (fPos >= fStartXShow && fPos <= fEndXShow)
					{
						Graphics g = Graphics.FromImage(bmp);
						g.TextRenderingHint = textRenderingHint;
						Pen penFlipTrend = new Pen(Color.DarkBlue);
						penFlipTrend.DashStyle = DashStyle.Dash;
						g.DrawLine(penFlipTrend, xFlipSellect, 0, xFlipSellect, panelBitmap.ClientSize.Height);

						UnitList lstClear = new UnitList("HART");
						string strClear = lstClear.Unit(iUnitId);

						// Label column; together with the sensor-dependent rows below, labels and
						// values end up with the same number of lines, so they pair up row by row.
						string t = "";
						t += dictionary.Text("2801") + ":\r\n";
						t += dictionary.Text("2802") + ":\r\n";
						t += dictionary.Text("2804") + ":\r\n";
						t += dictionary.Text("2706") + ":\r\n";
						if (ede != null)
						{
							if (ecv.SensorInfo.IsFlex())
								t += dictionary.Text("staffa_sId_120426_144043") + ":\r\n";
							else
							{
								t += dictionary.Text("staffa_sId_368") + ":\r\n";
								t += dictionary.Text("4654") + ":\r\n";
							}
							if (!ecv.SensorInfo.IsFmcw())
								t += dictionary.Text("staffa_sId_94") + ":\r\n";
							t += dictionary.Text("staffb_sId_598") + ":";
						}

						string tn = "";
						if (ede != null)
						{
							// Two unit ids get their own number formats; every other unit shows
							// three decimals.
							string format = "0.000";
							if (iUnitId == 49) format = "0";
							if (iUnitId == 47) format = "0.00";

							tn += ede.IdNr.ToString() + "\r\n";
							// Position and length are converted from UnitValues.enDevDescr_m to
							// the selected iUnitId before formatting.
							tn += UnitConversionTable.ConvertUnit(ede.Ort, (int)UnitValues.enDevDescr_m, iUnitId).ToString(format) + " " + strClear + "\r\n";
							tn += UnitConversionTable.ConvertUnit(ede.Laenge, (int)UnitValues.enDevDescr_m, iUnitId).ToString(format)
							+ " " + strClear + "\r\n";
							if (ecv.SensorInfo.IsFlex())
							{
								tn += ede.Amplitude.ToString("0") + " mV\r\n";
								tn += ede.Messsicherheit.ToString("0.0") + " mV\r\n";
							}
							else
							{
								tn += ede.Amplitude.ToString("0.0") + " dB\r\n";
								tn += ede.Stoerechow.ToString("0.0") + " %\r\n";
								tn += ede.Messsicherheit.ToString("0.0") + " dB\r\n";
							}
							if (!ecv.SensorInfo.IsFmcw())
								tn += ede.Mobilitaet.ToString("0.0") + " %\r\n";
							tn += ede.Fuellstandsw.ToString("0.0") + " %";
						}

						// Label and value columns are measured separately so the values can be
						// placed just right of the widest label.
						SizeF ssz = g.MeasureString(t, fnt);
						SizeF nsz = g.MeasureString(tn, fnt);

						// Flips the box to the left of the marker when it would run past the right
						// edge; e.g. panel 500, total box width 200, marker at 400: 400 > 275, so
						// x becomes 170.
						if (xFlipSellect > panelBitmap.ClientSize.Width - (ssz.Width + nsz.Width + 25))
							xFlipSellect = xFlipSellect - ssz.Width - nsz.Width - 30;

						// Moves the box up by its height plus 5 when it would run past the bottom,
						// then clamps the top at 0.
						if (iYPositionOfInfo > panelBitmap.ClientSize.Height - (ssz.Height + 5))
							iYPositionOfInfo = iYPositionOfInfo - (int)ssz.Height - 5;

						if (iYPositionOfInfo < 0)
							iYPositionOfInfo = 0;

						g.FillRectangle(Brushes.Beige, xFlipSellect + 5f, iYPositionOfInfo, ssz.Width + nsz.Width + 20f, ssz.Height + 4f);
						g.DrawString(t, fnt, Brushes.Black, (float)(xFlipSellect + 7f), (float)(iYPositionOfInfo + 2));
						g.DrawString(tn, fnt, Brushes.Black, (float)(xFlipSellect + 7f + ssz.Width + 5), (float)(iYPositionOfInfo + 2));

						bInfoOfPointIsVisible = true;
						// The drawn x is stored, so after a flip it is the shifted position rather
						// than the marker position.
						iXPositionOfLastEcho = (int)xFlipSellect;
						if (g != null) g.Dispose();
					}
				}
			}

			return bmp;
		}
		private void panelBitmap_Resize(object sender, System.EventArgs e)
		{
			// The old Graphics is disposed before a new one is taken from the panel handle, so
			// only one is held at a time.
			if (gr != null) gr.Dispose();
			gr = Graphics.FromHwnd(panelBitmap.Handle);
		}
		private void panelProgress_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			string str = tbShotNr.Text;

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			if (progress > 0)
			{
				// The bar width is the clip width scaled by progress percent; e.g. 200 px at 25
				// gives 50 px.
				Rectangle rec = new Rectangle(0, 0, (int)((double)e.ClipRectangle.Size.Width * (double)progress / 100.0), e.ClipRectangle.Size.Height);
				Brush myBrush = new SolidBrush(barCol);
				e.Graphics.FillRectangle(myBrush, rec);
			}
			if (str != "")
			{
				Brush t = new SolidBrush(textCol);
				// The shot number text is centred over the bar.
				e.Graphics.DrawString(str, fnt, t, new Rectangle(e.ClipRectangle.Location, e.ClipRectangle.Size), sf);
			}
		}
		private void panelProgress2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (progress > 0) //Färben
			{
				Rectangle rec = new Rectangle(0, 0, (int)((double)e.ClipRectangle.Size.Width * (double)progress / 100.0), e.ClipRectangle.Size.Height);
				Brush myBrush = new SolidBrush(barCol);
				e.Graphics.FillRectangle(myBrush, rec);

				// While recording, only the current shot number is shown, taken from the part of
				// the "current / total" text before the slash.
				if (helper.ServiceRecordState == EchoManager.ServiceRecordStates.record) //Shotzahl beim LiveSchreiben anzeigen
				{
					//angezeigten Text ermitteln
					int iCur = 0;
					string sCur = tbShotNr.Text;
					string[] sTmps = sCur.Split(new char[] { '/' });
					if (sTmps.Length > 0)
					{
						try
						{
							// Int32.Parse accepts the trailing space in text like "12 ", giving
							// 12; a parse failure leaves 0, and 0 suppresses the text.
							iCur = Int32.Parse(sTmps[0]);
						}
						catch
						{
						}
					}

					//anzeigen
					if (iCur > 0)
					{
						StringFormat sf = new StringFormat();
						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Center;
						Brush t = new SolidBrush(textCol);
						e.Graphics.DrawString(iCur.ToString(), fnt, t, new Rectangle(e.ClipRectangle.Location, e.ClipRectangle.Size), sf);
					}
				}
			}
		}
		private void timerShowContextMenu_Tick(object myObject, EventArgs e)
		{
			// Single-shot timer: stopped before the menu opens at pStart.
			timerShowContextMenu.Stop();
			cmPanelBitmap.Show(panelBitmap, pStart);
		}
		private void timerPlay_Tick(object sender, System.EventArgs e)
		{
			// The timer is stopped while nextShot runs and restarted only when it returns true, so
			// playback ends when the delegate is absent or reports false.
			timerPlay.Stop();
			bool bTmp = false;
			if (nextShot != null) bTmp = nextShot.Invoke();
			if (bTmp) timerPlay.Start();
		}
		private void timerNoDblClick_Tick(object sender, System.EventArgs e)
		{
			// Single-shot timer that clears bNoDblClick once its interval has passed.
			timerNoDblClick.Stop();
			bNoDblClick = false;
		}

		private void btFirst_Click(object sender, System.EventArgs e)
		{
			if (firstShot != null) firstShot.Invoke();
			// Each navigation handler ends by moving focus via panelBitmap to buttonKeyControls,
			// leaving the clicked button unfocused.
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void btPrev_Click(object sender, System.EventArgs e)
		{
			if (previousShot != null) previousShot.Invoke();
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void btNext_Click(object sender, System.EventArgs e)
		{
			if (nextShot != null) nextShot.Invoke();
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void btLast_Click(object sender, System.EventArgs e)
		{
			if (lastShot != null) lastShot.Invoke();
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void btPlay_Click(object sender, System.EventArgs e)
		{
			timerPlay.Start();
			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void btStop_Click(object sender, System.EventArgs e)
		{
			timerPlay.Stop();
			// The extra handling runs only when a recording was active: navigation is re-enabled,
			// the progress bar is replaced by the shot text, and stopRecord is called.
			if (bRecordOn) //Wenn REc ausgeschaltet wird
			{
				btPrev.Enabled = true;
				btFirst.Enabled = true;
				btNext.Enabled = true;
				btLast.Enabled = true;
				trackBarSelectShotNr.Enabled = true;
				miTimeScroll.Enabled = true;
				miFileOpen.Enabled = true;
				panelProgress.Visible = false;
				tbShotNr.Visible = true;
				bRecordOn = false;

				if (stopRecord != null) stopRecord.Invoke();

				//Shotnr wieder auf letztsen setzen
				int iNmb = 0;
				// The index is set to the last shot, count - 1; it is 0 without getNumberOfShots
				// and -1 when the count is 0.
				if (getNumberOfShots != null) iNmb = getNumberOfShots.Invoke() - 1; //MaxNumberOfElements-1
				if (setCurrentIndex != null) setCurrentIndex.Invoke(iNmb);
			}

			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void btRecord2_Click(object sender, System.EventArgs e)
		{
			// NewState gets the current state before bOnline is read, and only when all three
			// state getters are set.
			if (getState != null && getServiceRecordState != null && getShotIsFromFile != null) NewState(getState.Invoke(), getServiceRecordState.Invoke(), getShotIsFromFile.Invoke());
			if (bOnline)
			{
				timerPlay.Stop();
				btPrev.Enabled = false;
				btFirst.Enabled = false;
				btNext.Enabled = false;
				btLast.Enabled = false;
				trackBarSelectShotNr.Enabled = false;
				miTimeScroll.Enabled = false;
				miFileOpen.Enabled = false;
				tbShotNr.Visible = false;
				panelProgress.Visible = true;
				bRecordOn = true;

				// Every current curve and option selection is pushed to its listener before
				// startRecord.
				if (echoCurveLogSelected != null) echoCurveLogSelected.Invoke(bEchoCurveLogActive);
				if (echoCurveSelected != null) echoCurveSelected.Invoke(bEchoCurveActive);
				if (detectionCurveSelected != null) detectionCurveSelected.Invoke(bDetectionCurveActive);
				if (errorCurveSelected != null) errorCurveSelected.Invoke(bErrorCurveActive);
				if (rawCurveSelected != null) rawCurveSelected.Invoke(bRawCurveActive);
				if (echodataActive != null) echodataActive.Invoke(bOptionsEchodataActive);
				if (extendedRangeActive != null) extendedRangeActive.Invoke(bOptionsExtendedActive);
				// Resolution is sent only on the P3 platform: 0 when high resolution is on, 1
				// otherwise.
				if ((resolutionChanged != null) && (context.Plattform == "P3")) resolutionChanged.Invoke(bOptionsHighresActive ? 0 : 1);
				if (baselineCurveSelected != null) baselineCurveSelected.Invoke(bBaselineCurveActive);
				if (differenceBaselineCurveSelected != null) differenceBaselineCurveSelected.Invoke(bDifferenceBaselineCurveActive);
				if (rawCurveVoltCurveSelected != null) rawCurveVoltCurveSelected.Invoke(bRawCurveVoltActive);
				if (detectionCurveSelected != null) detectionCurveSelected.Invoke(bDetectionCurveActive);

				if (startRecord != null) startRecord.Invoke();

				int iShNmbActual = 0;
				int iShNmb = 0;
				// The index is 0-based but shown 1-based; e.g. index 11 of 40 shots gives "12 /
				// 40".
				if (getCurrentIndex != null) iShNmbActual = getCurrentIndex.Invoke() + 1; //ShotNumber
				if (getNumberOfShots != null) iShNmb = getNumberOfShots.Invoke(); //MaxNumberOfElements
				tbShotNr.Text = iShNmbActual.ToString() + " / " + iShNmb.ToString();

				if (iShNmb > 0) //upper > 0 da echoliste mit daten gefüllt ist
				{
					trackBarSelectShotNr.Minimum = iTrackBarMin;
					// The maximum is never set below the minimum, and the value falls back to the
					// minimum when the current shot is out of range.
					if (iShNmb >= trackBarSelectShotNr.Minimum) trackBarSelectShotNr.Maximum = iShNmb;
					else trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
					if (iShNmbActual >= trackBarSelectShotNr.Minimum && iShNmbActual <= trackBarSelectShotNr.Maximum) trackBarSelectShotNr.Value = iShNmbActual;
					else trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;
				}
				else
				{
					trackBarSelectShotNr.Minimum = iTrackBarMin;
					trackBarSelectShotNr.Maximum = trackBarSelectShotNr.Minimum;
					trackBarSelectShotNr.Value = trackBarSelectShotNr.Minimum;
				}
				if (getFileName != null) FileName = getFileName.Invoke(); //Shots in file or details

				// With no shots, an empty shot is shown and the date label cleared.
				if (iShNmb == 0) //wenn message count null
				{
					SetEchoShot(new EchoShot());
					lblDatum.Text = "";
				}
			}

			panelBitmap.Focus();
			buttonKeyControls.Focus();
		}
		private void getBitmap()
		{
			// Nothing renders without ecv or with a zero-size panel.
			if (ecv != null && panelBitmap.Width > 0 && panelBitmap.Height > 0)
			{
				ecv.Zoom(fStartXBack, fEndXBack, fStartYBack, fEndYBack);

				int iShowOnlyCurves = 0;
				// The flags are summed from the active toggles, each added at most once, and
				// passed to ecv.GetBitmap.
				if (bRawCurveActive) iShowOnlyCurves += (int)VWCFlags.CurveModelRawCurveP05;
				if (bEchoCurveActive) iShowOnlyCurves += (int)VWCFlags.CurveModelEchoCurveP05;
				if (bDetectionCurveActive) iShowOnlyCurves += (int)VWCFlags.CurveModelDetectionCurveP05;
				if (bErrorCurveActive) iShowOnlyCurves += (int)VWCFlags.CurveModelErrorCurveP05;
				if (bEchoCurveComparisonActive) iShowOnlyCurves += (int)VWCFlags.CurveModelEchoCurveComparison;
				if (bOverfillActive) iShowOnlyCurves += (int)VWCFlags.CurveModelOverfillDetection;
				if (bRawCurveVoltActive) iShowOnlyCurves += (int)VWCFlags.CurveModelRawCurveV;
				if (bBaselineCurveActive) iShowOnlyCurves += (int)VWCFlags.CurveModelBaselineCurve;
				if (bDifferenceBaselineCurveActive) iShowOnlyCurves += (int)VWCFlags.CurveModelDiffBaselineCurveV;
				if (bDetectionCurveVoltPosActive) iShowOnlyCurves += (int)VWCFlags.CurveModelDetectionCurveVPos;
				if (bDetectionCurveVoltNegActive) iShowOnlyCurves += (int)VWCFlags.CurveModelDetectionCurveVNeg;
				if (bOptionsEchodataActive) iShowOnlyCurves += 0x02000000;

				// Ratio of the rendered range to the shown range per axis; e.g. render 0..20 and
				// show 5..10 give 4, so a 500 px panel yields a 2000 px image.
				double xs = (fStartXBack - fEndXBack) / (fStartXShow - fEndXShow);
				double ys = (fStartYBack - fEndYBack) / (fStartYShow - fEndYShow);

				// Rendering is skipped when either ratio exceeds 10, which bounds the image at ten
				// times the panel size.
				if (xs <= 10 && ys <= 10)
				{
					if (img != null) img.Dispose();
					img = ecv.GetBitmap(new Size((int)(panelBitmap.ClientSize.Width * xs), (int)(panelBitmap.ClientSize.Height * ys)), ref epi, 2 + iShowOnlyCurves, xs, ys);
					// The grid range is compared truncated to thousandths, so 1.2345 and 1.2349
					// both give 1234 and count as unchanged.
					bPosChanged |= ((int)(dGridStart * 1000) != (int)(ecv.actualRange.Xstart * 1000) || (int)(dGridEnd * 1000) != (int)(ecv.actualRange.Xend * 1000));
					if (bPosChanged)
					{
						dGridStart = ecv.actualRange.Xstart;
						dGridEnd = ecv.actualRange.Xend;
						if (imgGrid != null) imgGrid.Dispose();
						if (bOverfillActive) imgGrid = ecv.GetBitmap(new Size((int)(panelBitmap.ClientSize.Width * xs), (int)(panelBitmap.ClientSize.Height * ys)), ref epi, 0x000600E2, xs, ys);
						else imgGrid = ecv.GetBitmap(new Size((int)(panelBitmap.ClientSize.Width * xs), (int)(panelBitmap.ClientSize.Height * ys)), ref epi, 0x22, xs, ys);
						if (esSaved != null && es != null)
						{
							// ecv is switched to the held data only to render imgSaved and is
							// switched back to es afterwards, so later renders show live data.
							ecv.SetData(esSaved);

							// The logarithmic echo curve flag is removed from the held flags
							// before rendering.
							int iSavedCurvesShowsTmp = iSavedCurvesShows & ~(int)VWCFlags.CurveModelLogarithmicEchoCurve;//Remove Warning Echo-Curve

							if (imgSaved != null) imgSaved.Dispose();
							imgSaved = ecv.GetBitmap(new Size((int)(panelBitmap.ClientSize.Width * xs), (int)(panelBitmap.ClientSize.Height * ys)), ref epi, 2 + iSavedCurvesShowsTmp, xs, ys);

							ecv.SetData(es);
						}
						// The flag is cleared only after grid and held images are rebuilt, so the
						// next render skips them unless the range changes.
						bPosChanged = false;
					}

					panelBitmapPaint();
				}
			}
		}
		private void calcBitmapSize()
		{
			//Intervalle 100mm
			if (fEndXShow - fStartXShow < 0.1)
			{
				// Widens an x-span under 0.1 around its centre to 0.11; e.g. 2.0..2.05 becomes
				// 1.965..2.075.
				float fEchoMessLaenge = fEndXShow - fStartXShow;
				fEndXShow += (0.1f - fEchoMessLaenge) / 2f;
				fStartXShow = fEndXShow - 0.11f;
			}

			//Intervall 1mm 10mm
			float fMinYShowWurstY = 1.0F;
			// The minimum y-span is 1.0, or 0.1 for flex sensors, and a span below it is widened
			// to 1.1 times that minimum; e.g. 10..10.4 with minimum 1 becomes 9.6..10.7.
			if (ecv.SensorInfo.IsFlex()) fMinYShowWurstY = 0.1F;
			if (fEndYShow - fStartYShow < fMinYShowWurstY)
			{
				float fActualY = fEndYShow - fStartYShow;
				fEndYShow = fEndYShow + ((fMinYShowWurstY - fActualY) / 2.0F);
				fStartYShow = fEndYShow - fMinYShowWurstY * 1.1F;
			}

			//Zoom beschränken auf max Viewport
			if (fEndXShow - fStartXShow > fEndXPic - fStartXPic)
			{
				// A span wider than the picture is replaced by the whole picture; otherwise the
				// window is shifted inside the picture keeping its span, e.g. picture 0..20 and
				// shown -2..3 give 0..5.
				fStartXShow = fStartXPic;
				fEndXShow = fEndXPic;
			}
			else if (fStartXShow < fStartXPic)
			{
				fEndXShow = fStartXPic + fEndXShow - fStartXShow;
				fStartXShow = fStartXPic;
			}
			else if (fEndXShow > fEndXPic)
			{
				fStartXShow = fEndXPic - fEndXShow + fStartXShow;
				fEndXShow = fEndXPic;
			}
			if (fEndYShow - fStartYShow > fEndYPic - fStartYPic)
			{
				fStartYShow = fStartYPic;
				fEndYShow = fEndYPic;
			}
			else if (fStartYShow < fStartYPic)
			{
				fEndYShow = fStartYPic + fEndYShow - fStartYShow;
				fStartYShow = fStartYPic;
			}
			else if (fEndYShow > fEndYPic)
			{
				fStartYShow = fEndYPic - fEndYShow + fStartYShow;
				fEndYShow = fEndYPic;
			}
			float xs = fStartXShow;
			float xe = fEndXShow;
			float ys = fStartYShow;
			float ye = fEndYShow;

			//Start und Endkoordinate für Grafikgenerierung merken
			fStartXBack = xs;
			fEndXBack = xe;
			fStartYBack = ys;
			fEndYBack = ye;

			//Neue Grafik rendern
			bPosChanged = true;
			SaveSettings("calcBitmapSize");
		}
		private void cbHold_CheckedChanged(object sender, System.EventArgs e)
		{
			if (cbHold.Checked)
			{
				// Holding keeps a reference to the current shot data together with the curve flags
				// active at that moment.
				esSaved = es;

				iSavedCurvesShows = (int)VWCFlags.CurveModelToPictureZeroBackground;

				// P3 uses its own curve flag set; other platforms use the plain flags, including
				// the logarithmic echo curve.
				if (context.Plattform == "P3")
				{
					if (bRawCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelRawCurveP05;
					if (bEchoCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelEchoCurveP05;
					if (bDetectionCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelDetectionCurveP05;
					if (bErrorCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelErrorCurveP05;
					if (bOverfillActive) iSavedCurvesShows += (int)VWCFlags.CurveModelOverfillDetection;
					if (bRawCurveVoltActive) iSavedCurvesShows += (int)VWCFlags.CurveModelRawCurveV;
					if (bBaselineCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelBaselineCurve;
					if (bDifferenceBaselineCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelDiffBaselineCurveV;
					if (bDetectionCurveVoltPosActive) iSavedCurvesShows += (int)VWCFlags.CurveModelDetectionCurveVPos;
					if (bDetectionCurveVoltNegActive) iSavedCurvesShows += (int)VWCFlags.CurveModelDetectionCurveVNeg;
				}
				else
				{
					if (bEchoCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelEchoCurve;
					if (bDetectionCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelDetectionCurve;
					if (bErrorCurveActive) iSavedCurvesShows += (int)VWCFlags.CurveModelErrorCurve;
					if (bEchoCurveLogActive) iSavedCurvesShows += (int)VWCFlags.CurveModelLogarithmicEchoCurve;
				}
				if (bOptionsEchodataActive) iSavedCurvesShows += 0x02000000;

				// bPosChanged is set so getBitmap renders the held image now rather than waiting
				// for a range change.
				bPosChanged = true;
				getBitmap();
			}
			else
			{
				iSavedCurvesShows = 0;
				// With esSaved null, getBitmap no longer renders a held image.
				esSaved = null;
				getBitmap();
			}

			SaveSettings("cbHold_CheckedChanged");
		}
		private void tbShotNr_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-click makes the shot number editable and clears it for typing.
			tbShotNr.ReadOnly = false;
			tbShotNr.Text = "";
		}
		private void tbShotNr_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r') //Wenn eine Zahl eingegeben wird
			{
				string xy = tbShotNr.Text;
				string[] sTmps = xy.Split(new char[] { '/' });
				if (sTmps.Length > 0)
				{
					try
					{
						// Only the part before any '/' is parsed; the typed 1-based number becomes
						// a 0-based index, and a parse failure is only traced.
						int iNmb = Int32.Parse(sTmps[0]);
						if (setCurrentIndex != null) setCurrentIndex.Invoke(iNmb - 1);
					}
					catch (Exception Ex)
					{
						Trace.WriteLine("tbShotNr_KeyPress error: " + Ex.Message, "CurveViewP3");
					}
				}

				panelBitmap.Focus();
				buttonKeyControls.Focus();
			}
		}
		private void trackBarSelectShotNr_Scroll(object sender, System.EventArgs e)
		{
			// The track bar value is 1-based, so it is converted to a 0-based index.
			if (setCurrentIndex != null) setCurrentIndex.Invoke(trackBarSelectShotNr.Value - 1);

			tbShotNr.Refresh();
			lblDatum.Refresh();
		}
		private void trackBarSelectShotNr_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bMBDownOnTB1 = true;

			//ShotNumber neu setzen aufgrund MouseClicks auf die trackbar
			if (e.X >= 0 && e.X < trackBarSelectShotNr.Width)
			{
				// Maps the click column to a value by integer division; e.g. width 200 and range
				// 1..40: x 100 gives 21, x 199 gives 40, so the result never exceeds the maximum.
				trackBarSelectShotNr.Value =
					e.X * (trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum + 1) / trackBarSelectShotNr.Width
					+ trackBarSelectShotNr.Minimum;

				if (setCurrentIndex != null) setCurrentIndex.Invoke(trackBarSelectShotNr.Value - 1);
			}
		}
		private void trackBarSelectShotNr_MouseMove(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Dragging only acts between MouseDown and MouseUp, which set and clear bMBDownOnTB1.
			if (bMBDownOnTB1)
			{
				if (e.X >= 0 && e.X < trackBarSelectShotNr.Width)
				{
					int iTmp =
						e.X * (trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum + 1) / trackBarSelectShotNr.Width
						+ trackBarSelectShotNr.Minimum;
					// The index listener is called only when the pointer maps to a value different
					// from the current one.
					if (iTmp != trackBarSelectShotNr.Value)
					{
						if (setCurrentIndex != null) setCurrentIndex.Invoke(trackBarSelectShotNr.Value - 1);
					}
				}
			}
		}
		private void trackBarSelectShotNr_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bMBDownOnTB1 = false;
		}
		private void ShowEchos()
		{
			// Hands the echo list on as last loaded and sorted by ShowInfoOfPoint.
			if (showEchoP3 != null)
				showEchoP3.Invoke(edtP3);
		}
	}
}
