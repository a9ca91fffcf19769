/*
 * Restores and saves the curve viewer's display state through a ViewerSettings object.
 * RestoreSettings decodes a selected-curves bit mask into the active flags and their menu checks.
 * It then pulls the current shot and sensor info through optional delegates, rebuilds the bitmap
 * and sets the navigation buttons by recording mode. SaveSettings encodes the flags back into a
 * mask whose layout depends on context.Plattform and passes the result to SetSettingsToManagerEv.
 * The range properties hold distances internally in meters and convert to the user unit, and
 * Release saves the settings before stopping the timers.
 */
using System;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	public partial class CurveView : System.Windows.Forms.UserControl, ICurveViewBase, System.Windows.Forms.IMessageFilter
	{
		public void RestoreSettings(ViewerSettings vs) {
			iIdNrOfDataToShow = vs.SelectedEchoInfoId;
			iYPositionOfInfo = vs.SelectedEchoInfoPosition;
			cbHold.Checked = false;
			if (vs.HoldShot != null) cbHold.Checked = true;
			esSaved = vs.HoldShot;
			iSavedCurvesShows = vs.SelectedHoldCurves;
            int iC = vs.SelectedCurves;
            // Either the P2 bit 0x0400 or the P3 bit 0x4000 turns the curve on, so masks saved on
            // either platform restore it; for example iC = 0x4000 gives 0x4000 & 0x4000 != 0, so
            // echo is active.
            bEchoCurveActive = ((iC & 0x0400)!=0) || ((iC & 0x4000)!=0);     // set bit absolute needs 0x4000
            miEchoCurveAct.Checked = bEchoCurveActive;
            bDetectionCurveActive = ((iC & 0x0100)!=0) || ((iC & 0x2000)!= 0); // set bit absolute needs 0x2000
            miDetectionCurveAct.Checked = bDetectionCurveActive;
            bErrorCurveActive = ((iC & 0x0200) != 0) || ((iC & 0x8000) != 0); //set bit absolute needs 0x8000
            miErrorCurveAct.Checked = bErrorCurveActive;
            bEchoCurveLogActive = (iC & 0x0800) != 0;
            miEchoCurveLog.Checked = bEchoCurveLogActive;

            bRawCurveActive = (iC & 0x1000) != 0;
            miRawCurveAct.Checked = bRawCurveActive;

            bEchoCurveComparisonActive = (iC & 0x10000) != 0;
            miEchoCurveComparison.Checked = bEchoCurveComparisonActive;

            bOverfillActive = (iC & 0x00020000) != 0;
            miOverfill.Checked = bOverfillActive;

            bRawCurveVoltActive = (iC & 0x00100000) != 0;
            miRawCurveVolt.Checked = bRawCurveVoltActive;

			bBaselineCurveActive = (iC & 0x200000) != 0;
			miBaselineVolt.Checked = bBaselineCurveActive;
			
			bDifferenceBaselineCurveActive = (iC & 0x400000) != 0;
			miDifferenceBaselineVolt.Checked = bDifferenceBaselineCurveActive;
			
			bDetectionCurveVoltActive = (iC & 0x0800000) !=0 ;
			miDetectionVolt.Checked = bDetectionCurveVoltActive;

			bEchoDataActive = (iC & 0x2000000) != 0;
			miOptionsEchodata.Checked = bEchoDataActive;

			// vs.ServiceMode records the user type that saved the settings. A service user honours
			// the stored focus bit only for service-saved settings and otherwise forces it on.
			// Other users honour the bit only for non-service settings and otherwise force it off.
			if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools || context.DtmUser == DtmContext.DtmUsers.DtmLoginService) {
				if (vs.ServiceMode) {
					bFocusAreaActive = (iC & 0x00080000) != 0;
					miFocusArea.Checked = bFocusAreaActive;
				} else {
					bFocusAreaActive = true;
					miFocusArea.Checked = true;
				}
			} else {
				if (!vs.ServiceMode) {
					bFocusAreaActive = (iC & 0x00080000) != 0;
					miFocusArea.Checked = bFocusAreaActive;
				} else {
					bFocusAreaActive = false;
					miFocusArea.Checked = false;
				}
			}

			miOptionsHighres.Checked = vs.HiResolution;
			// This overrides the menu check set from the mask bit a few lines above, while
			// bEchoDataActive keeps the mask value.
			miOptionsEchodata.Checked = vs.EchoData;
			miOptionsExtended.Checked = vs.Extended;
			miOptionsLegende.Checked = vs.Legende;


			// A fresh EchoShot is used when no delegate is attached, so SetEchoShot always
			// receives an object; the sensor info below follows the same pattern.
			EchoShot e = new EchoShot();
			if (GetCurrentShotEv != null) e = GetCurrentShotEv();
			SetEchoShot(e);

			EchoSensorInfo s = new EchoSensorInfo();
			if (GetSensorInfoEv != null) s = GetSensorInfoEv();
			SetDataFromSensorInfo(s, false);

			// SaveSettings stores X as start and Width as end minus start, so Right recovers the
			// end; for example start 0.5 and end 10 give Width 9.5 and Right 10.
			fStartYShow = vs.Show.Top;
			fEndYShow = vs.Show.Bottom;
			fStartXShow = vs.Show.Left;
			fEndXShow = vs.Show.Right;
			note = vs.Note;

			timerPlay.Enabled = vs.PlayTimerRuns;

			// Marks the position as changed before the info text, bitmap size and bitmap are
			// rebuilt from the restored ranges.
			bPosChanged = true;
			ShowInfoOfPoint();
			calcBitmapSize();
			getBitmap();

			if (GetModeEv != null) {
			// In record mode playback stops and navigation is disabled, with the progress panel
			// replacing the shot number. Play and uninitialized modes enable the buttons, and any
			// other mode leaves them unchanged.
			switch (GetModeEv()) {
			case ZALVAREN.EddDtmSuite.Runtime.EchoManager.Modes.record:
			timerPlay.Stop();
			btPlay2.Enabled = false;
			btRecord2.Enabled = false;
			btPrev.Enabled = false;
			btFirst.Enabled = false;
			btNext.Enabled = false;
			btLast.Enabled = false;
			bRecordOn = true;
			tbShotNr.Visible = false;
			panelProgress.Visible = true;
			break;
			case ZALVAREN.EddDtmSuite.Runtime.EchoManager.Modes.uninitialized:
			case ZALVAREN.EddDtmSuite.Runtime.EchoManager.Modes.play:
			btPlay2.Enabled = true;
			btRecord2.Enabled = true;
			btPrev.Enabled = true;
			btFirst.Enabled = true;
			btNext.Enabled = true;
			btLast.Enabled = true;
			bRecordOn = false;
			panelProgress.Visible = false;
			tbShotNr.Visible = true;
			break;
			}
			}

			// NewState runs only when all three delegates are attached.
			if ((GetStateEv != null) && (GetServiceRecordStateEv != null) && (GetShotIsFromFileEv != null))
				NewState(GetStateEv(), GetServiceRecordStateEv(), GetShotIsFromFileEv());
		}

		public void SaveSettings(string s) {
			// Returns without saving anything while es is null.
			if (es == null) return;

			ViewerSettings vs = new ViewerSettings();
			
			vs.Show.X = fStartXShow;
			vs.Show.Width = fEndXShow - fStartXShow;
			vs.Show.Y = fStartYShow;
			vs.Show.Height = fEndYShow - fStartYShow;

			vs.Back.X = fStartXBack;
			vs.Back.Width = fEndXBack - fStartXBack;
			vs.Back.Y = fStartYBack;
			vs.Back.Height = fEndYBack - fStartYBack;

			vs.Pic.X = fStartXPic;
			vs.Pic.Width = fEndXPic - fStartXPic;			
			vs.Pic.Y = fStartYPic;
			vs.Show.Height = fEndYShow - fStartYShow;

			vs.SelectedEchoInfoId = iIdNrOfDataToShow;
			vs.SelectedEchoInfoPosition = iYPositionOfInfo;

			vs.HoldShot = esSaved;
			vs.SelectedHoldCurves = iSavedCurvesShows;
            int iC = 0;
            // P3 uses bits 0x1000 to 0x1000000, P2 uses 0x0100 to 0x0800, and any other platform
            // string encodes only the echo data bit. For example, P3 with raw and echo curves
            // active gives 0x1000 + 0x4000 = 0x5000.
            if (context.Plattform == "P3") {
                if (bRawCurveActive) iC += 0x1000;
                if (bEchoCurveActive) iC += 0x4000;
                if (bDetectionCurveActive) iC += 0x2000;
                if (bErrorCurveActive) iC += 0x8000;
                if (bEchoCurveComparisonActive) iC += 0x10000;
                if (bOverfillActive) iC += 0x00020000;
                if (bFocusAreaActive) iC += 0x00080000;
                if (bRawCurveVoltActive) iC += 0x00100000;
				if (bBaselineCurveActive) iC += 0x200000;
				if (bDifferenceBaselineCurveActive) iC += 0x400000;
				if (bDetectionCurveVoltActive) {iC += 0x0800000;iC += 0x1000000;}

            }
            else if (context.Plattform == "P2") {
                if (bEchoCurveActive) iC += 0x0400;
                if (bDetectionCurveActive) iC += 0x0100;
                if (bErrorCurveActive) iC += 0x0200;
                if (bEchoCurveLogActive) iC += 0x0800;
            }
			// Encoded on every platform, matching the unconditional decode in RestoreSettings.
			if (bEchoDataActive) iC += 0x02000000;
            
			vs.SelectedCurves = iC;
			vs.PlayTimerRuns = timerPlay.Enabled;
			
			vs.HiResolution = miOptionsHighres.Checked;
			vs.EchoData = miOptionsEchodata.Checked;
			vs.Extended = miOptionsExtended.Checked;
			vs.Legende = miOptionsLegende.Checked;
			vs.Note = note;

			// RestoreSettings compares this flag with the current user type to decide whether the
			// stored focus-area bit applies.
			if (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools || context.DtmUser == DtmContext.DtmUsers.DtmLoginService) {
				vs.ServiceMode = true;
			} else {
				vs.ServiceMode = false;
			}

			if (SetSettingsToManagerEv != null) SetSettingsToManagerEv(vs);
		}

		public string FileName {
			get {
				// Strips everything up to and including the first colon, which is the label prefix
				// written by the setter; for example "File: a.dat" returns "a.dat".
				string sz = lblFile.Text;
				int a = sz.IndexOf(':');
				if (a >= 0) sz = sz.Remove(0, a + 1);
				return sz.Trim();
			}
			set {
				// Only the file name part of the given path is displayed.
				lblFile.Text = sFilenameName + ": " + System.IO.Path.GetFileName(value);
				if (FileIsTemporaryEv != null) {
				// The marker is added when the FileIsTemporaryEv delegate returns true; the getter keeps it as
				// part of the name.
				if (FileIsTemporaryEv()) {
					lblFile.Text += " (" + dictionary.Text("axel_sId_118") + ")";
				}
				}
			}
		}

		public int Progress {
			set {
				progress = value;
				// A positive value shows the progress panel in place of the shot number, and zero
				// or negative restores the shot number.
				if (progress > 0) {
					panelProgress.Visible = true;
					tbShotNr.Visible = false;
				}
				else {
					panelProgress.Visible = false;
					tbShotNr.Visible = true;
                }
				panelProgress.Refresh();
			}
		} 

		///<summary>display distance range begin in actual user distance unit</summary>
		public double ShowDistanceBegin {
            // Converts from meters, the internal distance unit, to the unit identified by iUnitId.
            get { return ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit(fStartXShow, (int)DtmLibrary.UnitList.GenericHartUnits.Meter, iUnitId); }
			// sets in actual user distance unit and converts to meter, which is the internal distance unit
			set { 
				// calcBitmapSize is rerun so the new range takes effect in the drawing;
				// ShowDistanceEnd below works the same way.
				fStartXShow = (float)DtmLibrary.UnitConversionTable.ConvertUnit(value, iUnitId, (int)DtmLibrary.UnitList.GenericHartUnits.Meter);
				calcBitmapSize();
			}
		}
		///<summary>display distance range end in actual user distance unit</summary>
		public double ShowDistanceEnd {
			get { 
                return ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit(fEndXShow, (int)DtmLibrary.UnitList.GenericHartUnits.Meter, iUnitId);
            }
			set { 
                fEndXShow = (float)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.UnitConversionTable.ConvertUnit(value, iUnitId, (int)DtmLibrary.UnitList.GenericHartUnits.Meter);
				calcBitmapSize();
			}			
		}
		///<summary>display amplitude lower range begin</summary>
		public double ShowAmplitudeBegin {
			get { return fStartYShow;	}
			set { 
				// Amplitude values are stored as given, without unit conversion, narrowed to
				// float.
				fStartYShow = (float)value;
				calcBitmapSize();
			}
		}
		///<summary>display amplitude upper range end</summary>
		public double ShowAmplitudeEnd {
			get { return fEndYShow;	}
			set { 
				fEndYShow = (float)value;
				calcBitmapSize();
			}			
		}

		///<summary>unit of the displayed distance axis</summary>
		public string ShowDistanceUnit {
			get {return labelX.Text;}
		}
		///<summary>unit of the displayed amplitude axis</summary>
		public string ShowAmplitudeUnit {
			get { return labelY.Text;}
		}


		/// <summary>
		/// Speeds 1, 2 and 3 call the slow, medium and fast menu handlers with null event
		/// arguments, and other values are ignored.
		/// </summary>
		public void SetPlaySpeed(int iSpeed) {
			switch (iSpeed) {
			case 1:
				miSpeedSlow_Click(this, null);
				break;
			case 2:
				miSpeedMedium_Click(this, null);
				break;
			case 3:
				miSpeedFast_Click(this, null);
				break;
			}
		}

		public void Release() {
			// auto-save the actual display settings
			SaveSettings("Release");
			timerPlay.Stop();
			timerShowContextMenu.Stop();
			bContextmenu = false;
		}
	}
}
