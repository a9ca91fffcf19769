/*
 * Lays out, labels and drives the overlay panels of the curve view control. ResizeCurveView places
 * the plot panel, axis panels, labels, scrollbars and the shot trackbar by adding fixed offsets to
 * the control's display rectangle. SetLocalizedText and SetCurveNames fill menus, labels and
 * buttons from the dictionary field, and they read context.Plattform, so Dictionary and Context
 * must both be set first. The note, info and zoom-settings panels open through ShowFullFrame and
 * close by hiding the panel and calling ResetFrameSize. Unit, zoom, start-option and size changes
 * end in getBitmap, sometimes followed by panelBitmapPaint, to rebuild and redraw the plot.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
  /// <summary>
  /// Summary description for CurveView.
  /// </summary>
  public partial class CurveView : System.Windows.Forms.UserControl, ICurveViewBase, IMessageFilter
  {
    #region resize bitmap

    /// <summary>
    /// Vergrößert das Bitmap um iAddWidth und iAddHeight
    /// </summary>
    /// <param name="bmp"></param>
    /// <param name="gr"></param>
    /// <param name="iAddWidth"></param>
    /// <param name="iAddHeight"></param>
    private void ResizePicture(ref Bitmap bmp, ref Graphics gr, int iAddWidth, int iAddHeight)
    {
      // Pending drawing on the old Graphics is flushed so it is included in the image copied
      // below. Both ref arguments are replaced, so the caller's bmp and gr end up on the enlarged
      // bitmap. For example, 400x300 with iAddWidth 100 and iAddHeight 0 gives 500x300, and the
      // added right strip stays empty.
      gr.Flush();
      Bitmap bmpNew = new Bitmap(bmp.Width + iAddWidth, bmp.Height + iAddHeight);
      // The old Graphics is disposed before gr is reassigned, so no other reference to it may
      // still be used by the caller.
      if (gr!=null)
        gr.Dispose();
      gr = Graphics.FromImage(bmpNew);
      // The old image is copied to the top-left corner, so growth is always to the right and
      // downward.
      gr.DrawImage(bmp, 0, 0);
      bmp = bmpNew;
    }

    #endregion

    #region note

    private void panelPrintPreview_Click(object sender, System.EventArgs e)
    {
    }

    void lblNote_MouseDown(object sender, MouseEventArgs e)
    {

    }

    void lblNote_MouseMove(object sender, MouseEventArgs e)
    {

    }

    void lblNote_MouseLeave(object sender, EventArgs e)
    {

    }

    void lblNote_MouseUp(object sender, MouseEventArgs e)
    {

    }


    private void btOK_Click(object sender, EventArgs e)
    {
      // The panel is hidden before the frame is reset, and the note is stored before SetCommentEv is
      // invoked, so the callback receives the new text.
      panelNote.Visible = false;
      ResetFrameSize();
      note = richTextBoxNote.Text;
      // SetCommentEv is optional. With no subscriber, the text is only kept in the note field.
      if (SetCommentEv != null)
        SetCommentEv.Invoke(note);
    }

    /// <summary>
    /// Closes the note panel without reading richTextBoxNote, so note keeps its previous value.
    /// </summary>
    private void btCancel_Click(object sender, EventArgs e)
    {
      panelNote.Visible = false;
      ResetFrameSize();
    }

    #endregion

    #region Localiziation stuff

    /// <summary>
    /// Write-only. The distance captions are pushed into ecv only if it already exists; if ecv is
    /// assigned later, these captions are not set by this setter. Menu and label texts are not
    /// refreshed here, which needs SetLocalizedText.
    /// </summary>
    public Text.TextProvider Dictionary
    {
      set
      {
        dictionary = value;
        if (ecv!=null)
        {
          ecv.DistanzString = dictionary.Text("8");
          ecv.DistanzTrennschicht = dictionary.Text("130");
          ecv.DistanzFuellstand = dictionary.Text("editorA_sId_825");
          ecv.DistanzProzentString = dictionary.Text("9");
        }
      }
    }

    #endregion

    #region Context

    /// <summary>
    /// Write-only. Storing the context also rebuilds the context menu, passing whether es is
    /// currently non-null.
    /// </summary>
    public DtmContext Context
    {
      set
      {
        context = value;
        ShowContextMenuWithData(es != null);
      }
    }

    #endregion

    #region Anzeigenamen der Kurven

    /// <summary>
    /// Selects curve captions by view mode, then platform, then sensor. Comparison mode blanks
    /// every name except the echo curve. P3 sets the full set, including the baseline names. P2
    /// picks one of two sets by IsFlex. Any other platform outside comparison mode changes no name.
    /// </summary>
    private void SetCurveNames()
    {
      // A field not assigned by the chosen branch keeps its earlier value. For example, the log
      // echo names are not touched in the P3 branch.
      if (eCurveViewMode == CurveViewEvents.CurveViewMode.DTM_Comparison)
      {
        sEchoCurveName = dictionary.Text("editorB_sId_134"); // Vergleichs View
        sDetektionCurveName = "";
        sFalseSignalCurveName = "";
        sRawCurveName = "";
        sEchoCurveComparisonName = "";
        sOverfillName = "";
        sEchoCurveNameHold = "";
        sDetektionCurveNameHold = "";
        sFalseSignalCurveNameHold = "";
        sRawCurveNameHold = "";
        sOverfillNameHold = "";
      }
      else
        if (context.Plattform == "P3")
        {
          sEchoCurveName = dictionary.Text("2807"); // Nutzeechokurve
          sDetektionCurveName = dictionary.Text("2806"); // Komplette Echokurve
          sFalseSignalCurveName = dictionary.Text("178"); // Störechokurve
          sRawCurveName = dictionary.Text("editorB_sId_89"); // Rohkurve
          sEchoCurveComparisonName = dictionary.Text("editorB_sId_134"); // Vergleichs View
          sOverfillName = dictionary.Text("editorB_sId_384"); // Overfill
          sBaselineCurve = dictionary.Text("2797"); // Schwingkolben Kurve
          sDifferenceBaselineCurve = dictionary.Text("editorA_sId_120410_133314"); // Dif. Schwingkolbenkurve
          sDetectionTresholdCurve = dictionary.Text("1529"); // Schwingkolben Schwelle
          sEchoCurveNameHold = dictionary.Text("2863"); // Nutzeechokurve Hold
          sDetektionCurveNameHold = dictionary.Text("2864"); // Komplette Echokurve Hold
          sFalseSignalCurveNameHold = dictionary.Text("2793"); // Störechokurve Hold
          sRawCurveNameHold = dictionary.Text("editorB_sId_90"); // Rohkurve Hold
          sOverfillNameHold = dictionary.Text("editorB_sId_386"); // Overfill Hold
          sBaselineCurveHold = dictionary.Text("2796"); // Schwingkolben Kurve Hold
          sDifferenceBaselineCurveHold = dictionary.Text("editorA_sId_120410_133805"); // Dif. Schwingkolben Kurve Hold
          sDetectionTresholdCurveHold = dictionary.Text("editorA_sId_120410_135032"); // Schwingkolben Schwelle Hold

        }
        else
          if (context.Plattform == "P2")
            if (ecv.SensorInfo.IsFlex())
            {
              // The flex set differs from the else branch only in the two detection curve
              // captions. The echo, false-signal and log names are the same.
              sEchoCurveName = dictionary.Text("2807"); // Nutzeechokurve
              sDetektionCurveName = dictionary.Text("2797");
              sFalseSignalCurveName = dictionary.Text("178"); // Störechokurve
              sLogEchoCurveName = dictionary.Text("2799"); // Echolog Kurve
              sEchoCurveNameHold = dictionary.Text("2863"); // Nutzeechokurve Hold
              sDetektionCurveNameHold = dictionary.Text("2796");
              sFalseSignalCurveNameHold = dictionary.Text("2793"); // Störechokurve Hold
              sLogEchoCurveNameHold = dictionary.Text("2795"); // Echolog Kurve Hold
            }
            else
            {              
              sEchoCurveName = dictionary.Text("2807"); // Nutzeechokurve
              sDetektionCurveName = dictionary.Text("2806"); // Komplette Echokurve
              sFalseSignalCurveName = dictionary.Text("178"); // Störechokurve
              sLogEchoCurveName = dictionary.Text("2799"); // Echolog Kurve
              sEchoCurveNameHold = dictionary.Text("2863"); // Nutzeechokurve Hold
              sDetektionCurveNameHold = dictionary.Text("2864"); // Komplette Echokurve Hold
              sFalseSignalCurveNameHold = dictionary.Text("2793"); // Störechokurve Hold
              sLogEchoCurveNameHold = dictionary.Text("2795"); // Echolog Kurve Hold
            }

      // The menu items are filled from the fields after any branch, so they show whatever each
      // field holds, including values left from an earlier call.
      miEchoCurveAct.Text=sEchoCurveName;
      miDetectionCurveAct.Text=sDetektionCurveName;
      miErrorCurveAct.Text=sFalseSignalCurveName;
      miEchoCurveLog.Text=sLogEchoCurveName;
      miRawCurveAct.Text=sRawCurveName;
      miEchoCurveComparison.Text=sEchoCurveComparisonName;
      miOverfill.Text = sOverfillName;

      // The voltage raw-curve entry reuses the echo curve caption, not sRawCurveName.
      miRawCurveVolt.Text = sEchoCurveName;
      miBaselineVolt.Text = sBaselineCurve;
      miDifferenceBaselineVolt.Text = sDifferenceBaselineCurve;
      miDetectionVolt.Text = sDetectionTresholdCurve;

      // The open curve menu is hidden and shown again so it is redisplayed with the new captions.
      if (miCurve.Visible)
      {
        miCurve.Visible = false; 
        miCurve.Visible = true;
      }
    }

    #endregion

    /// <summary>
    /// Does nothing while no dictionary is set. Curve names are refreshed first, then every other
    /// menu, label and button text.
    /// </summary>
    public void SetLocalizedText()
    {
      if (dictionary != null)
      {
        SetCurveNames();

        sFilenameName = dictionary.Text("29953"); // Name
        // Assigning FileName to itself re-runs its setter after sFilenameName has changed, so the
        // setter works with the new caption.
        FileName = FileName;
        sHoldCurveName = dictionary.Text("2809"); // Einfrierkurve
        cbHold.Text = dictionary.Text("2809");

        // Zoom in and zoom out share one dictionary text and differ only by the appended sign.
        menuItemZoomIn.Text = dictionary.Text("2830") + " +"; // Zoom (100% - 100%)
        menuItemZoomOut.Text = dictionary.Text("2830") + " -"; // Zoom (100% - 100%)
        menuItemUnZoom.Text = dictionary.Text("2831"); // unzoom

        miFile.Text = dictionary.Text("6344"); // Datei
        miCurve.Text = dictionary.Text("6412"); // Kurve
        miSpeed.Text = dictionary.Text("2855"); // Geschwindigkeit
        miOptions.Text = dictionary.Text("3419"); // Optionen
        miTimeScroll.Text = dictionary.Text("2862"); // Zeitlinie einblenden

        miFilePrint.Text = dictionary.Text("3368"); // Drucken
        miFileNew.Text = dictionary.Text("112"); // Neu
        miFileOpen.Text = dictionary.Text("3331"); // Einlesen
        miFileSaveAs.Text = dictionary.Text("editorC_sId_91"); // Speichern
        miFileNote.Text = dictionary.Text("2880"); // Notiz

        miSpeedSlow.Text = dictionary.Text("2858"); // Langsam
        miSpeedMedium.Text = dictionary.Text("1559"); // Mittel
        miSpeedFast.Text = dictionary.Text("2856"); // Schnell

        miOptionsHighres.Text = dictionary.Text("3420"); // Hohe Auflösung
        miOptionsEchodata.Text = dictionary.Text("3421"); // Echodaten anzeigen
        miOptionsExtended.Text = dictionary.Text("3422"); // Erweiterter Maßstab

        miLoadFromDevice.Text = dictionary.Text("2147");

        miUnit.Text = dictionary.Text("editorB_sId_381"); // Einheit

        miOptionsLegende.Text = dictionary.Text("editorB_sId_14"); // Legende anzeigen

        menuItemZoomSettings.Text = dictionary.Text("29521"); // Zoomeinstellungen
        miFocusArea.Text = dictionary.Text("editorB_sId_376"); // Fokus Bereich

        miInfo.Text = dictionary.Text("3398");//Info
        labelInfo.Text = dictionary.Text("3398"); //Info

        lblNote.Text = dictionary.Text("2880"); 
        btOK.Text = dictionary.Text("5");
        btCancel.Text = dictionary.Text("12");

        lblInfoDevName.Text = dictionary.Text("28") + ":"; //Gerätename              
        lblInfoDevSn.Text = dictionary.Text("1099") + ":"; //Serien-Nr        
        // On P3 the device tag label uses a different text key than on every other platform.
        if (context.Plattform == "P3")
          lblInfoDevTag.Text = dictionary.Text("editorC_sId_235") + ":"; //Gerätekennzeichnung               
        else
          lblInfoDevTag.Text = dictionary.Text("6052") + ":"; //Qualifier          

        lblZoomsettings.Text = dictionary.Text("29521"); //Beschriftung
        lblZoomsettingsAmplitudeFrom.Text = dictionary.Text("6302"); //Von
        lblZoomsettingsAmplitudeTo.Text = dictionary.Text("2073"); //Bis
        lblZoomsettingsDistanceFrom.Text = dictionary.Text("6302"); //Von
        lblZoomsettingsDistanceTo.Text = dictionary.Text("2073"); //Bis
        gbZoomsettingsAmplitude.Text = dictionary.Text("2706"); //Amplitude
        gbZoomsettingsDistance.Text = dictionary.Text("8"); //Distanz
        btZoomsettingsOK.Text = dictionary.Text("5");
        btZoomsettingsCancel.Text = dictionary.Text("12");
      }
    }



    #region Paint Image

    /// <summary>
    /// Nothing is drawn until imgY has been built. The panel then shows a plain copy of it at the
    /// origin.
    /// </summary>
    private void panelY_Paint(object sender, PaintEventArgs e)
    {
      if (imgY != null)
        e.Graphics.DrawImage(imgY, 0, 0);
    }

    private void panelX_Paint(object sender, PaintEventArgs e)
    {
      // imgX is drawn 6 pixels down. imgMinMax is drawn afterwards at the origin, so it lies on
      // top wherever the two overlap.
      if (imgX != null)
        e.Graphics.DrawImage(imgX, 0, 6);
      if (imgMinMax != null)
        e.Graphics.DrawImage(imgMinMax, 0, 0);
    }

    private void panelY2_Paint(object sender, PaintEventArgs e)
    {
      if (imgY2 != null)
        e.Graphics.DrawImage(imgY2, 0, 0);
    }

    private void panelDist_Paint(object sender, PaintEventArgs e)
    {
      // The image is drawn 20 pixels up, so its top 20 rows fall outside the panel.
      if(imgDist!=null)
        e.Graphics.DrawImage(imgDist, 0, -20);
    }

    #endregion

    #region Verhalten als Dockable

    private void CurveView_VisibleChanged(object sender, EventArgs e)
    {
      // The plot is repainted when the control becomes visible, but not while panelBitmap itself
      // has focus.
      if (Visible)
      {
        if(!panelBitmap.Focused)
          panelBitmapPaint();
      }
    }

    #endregion

    #region Info

    private void miInfo_Click(object sender, EventArgs e)
    {
      // The frame is resized before the panel is shown and raised; btInfoOK_Click reverses this
      // with ResetFrameSize.
      ShowFullFrame(panelInfo);
      panelInfo.Visible = true;
      panelInfo.BringToFront();
      panelInfo.Focus();
    }

    private void btInfoOK_Click(object sender, EventArgs e)
    {
      panelInfo.Visible = false;
      ResetFrameSize();
    }

    #endregion

    #region Check Mark Clicks

    private void miOptionsLegende_Click(object sender, System.EventArgs e)
    {
      bool fCheck = true; // check value
      // XOR with true flips the check mark on every click. The plot is then repainted so the
      // legend follows the new state.
      this.miOptionsLegende.Checked ^= fCheck;

      panelBitmapPaint();
    }

    #endregion

    #region keyUp - keyDown for panelBitmap

    private void controlsPanelBitmap_KeyUp(object sender, KeyEventArgs e)
    {
    }
    private void controlsPanelBitmap_KeyDown(object sender, KeyEventArgs e)
    {
    }

    #endregion

    #region Properties for PromotingToForm - Devicetree Dialoge starten

    public Font Fnt
    {
      get { return fnt; }
      // Besides storing the font, the setter applies it to tbShotNr. The getter returns only the
      // stored value.
      set
      {
        fnt = value;
        tbShotNr.Font = value;
      }
    }

    public Color BarColor
    {
      get { return barCol; }
      set { barCol = value; }
    }

    public Color TextColor
    {
      get { return textCol; }
      // The colour is also applied to tbShotNr's text.
      set
      {
        textCol = value;
        tbShotNr.ForeColor = value;
      }
    }

    #endregion

    #region UnitId

    public int UnitId
    {
      get { return iUnitId; }
      set
      {
        int iIdTemp = value;
        UnitList UnitP;
        // The unit table comes from the context's type data when available, otherwise from table
        // 2. GetHartUnit maps the incoming id through that table before any comparison.
        if (context != null && context.TypeData != null)
          UnitP = new UnitList(context.TypeData.UnitTableSelection);
        else
          UnitP = new UnitList(2);

        iIdTemp = UnitP.GetHartUnit(iIdTemp);

        // Only a real change rebuilds the plot, so setting the same unit twice just refreshes the
        // two check marks below.
        if (iUnitId != iIdTemp)
        {
          UnitP = new UnitList("HART");
          iUnitId = iIdTemp;
          if (ecv!=null)
            ecv.ShowUnit = iUnitId;
          int iTempUnitX = iUnitId;
          // In millimetre mode the X-axis label still shows the meter unit name.
          if (iUnitId == (int)UnitList.GenericHartUnits.Mm)
            iTempUnitX = (int)UnitList.GenericHartUnits.Meter;
          labelX.Text = UnitP.Unit(iTempUnitX);
          // bPosChanged is set before ShowInfoOfPoint and getBitmap, so both work with the new
          // unit.
          bPosChanged = true;
          ShowInfoOfPoint();
          getBitmap();
        }
        // The check marks are updated on every call. A unit other than meter or feet leaves both
        // unchecked.
        miUnitM.Checked = (iUnitId == (int)UnitList.GenericHartUnits.Meter);
        miUnitFt.Checked = (iUnitId == (int)UnitList.GenericHartUnits.Feet);
      }
  }

    public bool BNewFile { set { bNewFile = value; } }

    #endregion

    #region For Preview
    /// <summary>
    /// Only repaints through panelBitmapPaint; getBitmap is not called here.
    /// </summary>
    public void RefreshPicture()
    {
      panelBitmapPaint();
    }

    #endregion

    #region context menu Zoomsettings
    private void menuItemZoomSettings_Click(object sender, EventArgs e)
    {
      lblZoomsettingsAmplitudeFromUnit.Text = ShowAmplitudeUnit;
      lblZoomsettingsAmplitudeToUnit.Text = ShowAmplitudeUnit;
      lblZoomsettingsDistanceFromUnit.Text = ShowDistanceUnit;
      lblZoomsettingsDistanceToUnit.Text = ShowDistanceUnit;

      // Values are formatted with up to three decimals, so 1.23456 is shown as 1.235 and 2.0 as 2.
      tbZoomsettingsAmplitudeFrom.Text = fStartYShow.ToString("0.###");
      tbZoomsettingsAmplitudeTo.Text = fEndYShow.ToString("0.###");
      // Distance bounds are shown unconverted in millimetre mode and converted from meter to the
      // selected unit otherwise. btZoomsettingsOK_Click applies the reverse rule.
      if (iUnitId == (int)UnitList.GenericHartUnits.Mm)
      {
        tbZoomsettingsDistanceFrom.Text = fStartXShow.ToString("0.###");
        tbZoomsettingsDistanceTo.Text = fEndXShow.ToString("0.###");
      }
      else
      {
        tbZoomsettingsDistanceFrom.Text = UnitConversionTable.ConvertUnit(fStartXShow, (int)UnitList.GenericHartUnits.Meter, iUnitId).ToString("0.###");
        tbZoomsettingsDistanceTo.Text = UnitConversionTable.ConvertUnit(fEndXShow, (int)UnitList.GenericHartUnits.Meter, iUnitId).ToString("0.###");
      }

      ShowFullFrame(panelZoomsettings);
      panelZoomsettings.Visible = true;
      panelZoomsettings.BringToFront();
      panelZoomsettings.Focus();
      // The amplitude start field takes focus last, so typing begins there.
      tbZoomsettingsAmplitudeFrom.Focus();
    }

    /// <summary>
    /// Parses the four fields and converts the distance bounds back to meter unless in millimetre
    /// mode. It orders each pair, widens the Back and Pic ranges, then rebuilds and repaints. For
    /// example, entering From 5 and To 2 for the amplitude gives fStartYShow 2 and fEndYShow 5.
    /// </summary>
    private void btZoomsettingsOK_Click(object sender, EventArgs e)
    {
      panelZoomsettings.Visible = false;
      ResetFrameSize();

      fStartYShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsAmplitudeFrom.Text);
      fEndYShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsAmplitudeTo.Text);

      if (iUnitId == (int)UnitList.GenericHartUnits.Mm)
      {
        fStartXShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceFrom.Text);
        fEndXShow = (float)DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceTo.Text);
      }
      else
      {
        fStartXShow = (float)UnitConversionTable.ConvertUnit(DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceFrom.Text), iUnitId, (int)UnitList.GenericHartUnits.Meter);
        fEndXShow = (float)UnitConversionTable.ConvertUnit(DtmMethodsBase.DoubleParse(tbZoomsettingsDistanceTo.Text), iUnitId, (int)UnitList.GenericHartUnits.Meter);
      }

      if (fStartYShow > fEndYShow) // den Wert für start und ende vertauschen, falls start größer als ende
      {
        float fTemp;
        fTemp = this.fStartYShow;
        fStartYShow = fEndYShow;
        fEndYShow = fTemp;
      }
      if (fStartXShow > fEndXShow) // den Wert für start und ende vertauschen, falls start größer als ende
      {
        float fTemp;
        fTemp = fStartXShow;
        fStartXShow = fEndXShow;
        fEndXShow = fTemp;
      }

      // The Back and Pic ranges are only widened, never narrowed, so afterwards they enclose the
      // shown range. For example, fStartXBack 1 with a new fStartXShow of 0.5 becomes 0.5.
      if (fStartXShow < fStartXBack)
        fStartXBack = fStartXShow;
      if (fEndXShow > fEndXBack)
        fEndXBack = fEndXShow;
      if (fStartYShow < fStartYBack)
        fStartYBack = fStartYShow;
      if (fEndYShow > fEndYBack)
        fEndYBack = fEndYShow;
      if (fStartXShow < fStartXPic)
        fStartXPic = fStartXShow;
      if (fEndXShow > fEndXPic)
        fEndXPic = fEndXShow;
      if (fStartYShow < fStartYPic)
        fStartYPic = fStartYShow;
      if (fEndYShow > fEndYPic)
        fEndYPic = fEndYShow;

      getBitmap();
      panelBitmapPaint();
    }

    /// <summary>
    /// Closes the panel without parsing, so the typed values are discarded and the zoom range is
    /// unchanged.
    /// </summary>
    private void btZoomsettingsCancel_Click(object sender, EventArgs e)
    {
      panelZoomsettings.Visible = false;
      ResetFrameSize();
    }
    #endregion

    #region Tooltip
    /// <summary>
    /// Leaving a button cancels a pending tooltip and hides a shown one.
    /// </summary>
    private void bt_MouseLeave(object sender, EventArgs e)
    {
      if (timerToolTip.Enabled) timerToolTip.Stop();
      if (lblToolTip.Visible) lblToolTip.Visible = false;
    }

    private void bt_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // The tooltip is dropped only when both X and Y differ from the position stored on hover.
      if (e.X != pMosuePosition.X && e.Y != pMosuePosition.Y)
      {
        if (timerToolTip.Enabled) timerToolTip.Stop();
        if (lblToolTip.Visible) lblToolTip.Visible = false;
      }
    }

    /// <summary>
    /// Stores the hover position, then maps the sender button to its tooltip text. A sender not
    /// listed leaves the text empty, which stops the timer instead of starting it.
    /// </summary>
    private void bt_MouseHover(object sender, EventArgs e)
    {
      pMosuePosition = (sender as Control).PointToClient(Control.MousePosition);
      lblToolTip.Text = "";

      if (sender == btZoomIn)
        lblToolTip.Text = dictionary.Text("181");
      else
        if (sender == btZoomOut)
          lblToolTip.Text = dictionary.Text("182");

        else
          if (sender == bt100Percent)
            lblToolTip.Text = dictionary.Text("editorB_sId_29");

          else
            if (sender == btZoomModus)
              lblToolTip.Text = dictionary.Text("editorB_sId_30");

            else
              if (sender == btShiftModus)
                lblToolTip.Text = dictionary.Text("editorB_sId_21");

              else
                if (sender == btFirst)
                  lblToolTip.Text = dictionary.Text("2834");
                else
                  if (sender == btPrev)
                    lblToolTip.Text = dictionary.Text("2835");
                  else
                    if (sender == btNext)
                      lblToolTip.Text = dictionary.Text("2840");
                    else
                      if (sender == btLast)
                        lblToolTip.Text = dictionary.Text("2841");
                      else
                        if (sender == btPlay || sender == btPlay2)
                          lblToolTip.Text = dictionary.Text("editorB_sId_28");
                        else
                          if (sender == btRecord2)
                            lblToolTip.Text = dictionary.Text("2131");
                          else
                            if (sender == btStop || sender == btStop2)
                              lblToolTip.Text = dictionary.Text("6380");
                            else
                              if (sender == btLoadFromDevice)
                                lblToolTip.Text = dictionary.Text("2147");
      if (lblToolTip.Text != "")
      {
        // The label is placed in control coordinates, centred on the pointer horizontally and 20
        // pixels below it.
        Point pt = PointToClient(Control.MousePosition);
        lblToolTip.Location = new Point(pt.X - lblToolTip.Width / 2, pt.Y + 20);
        timerToolTip.Start();
      }
      else
        timerToolTip.Stop();
    }

    /// <summary>
    /// Shows the tooltip after one timer interval, then stops the timer so it fires only once per
    /// hover.
    /// </summary>
    private void timerToolTip_Tick(object sender, System.EventArgs e)
    {
      lblToolTip.Visible = true;
      lblToolTip.BringToFront();
      timerToolTip.Stop();
    }

    #endregion

    #region HelpProvider

    public HelpProvider helpProvider
    {
      get { return hp; }
      set { hp = value; }
    }
    #endregion

    public void ShowFalseSignal()
    {
      // Flex P3 sensors get the baseline curve instead of the false-signal curve. Only the else
      // branch rebuilds the bitmap here.
      if (ecv.SensorInfo.IsFlexP3()) // flex p3
      {
        bBaselineCurveActive = true;
        miBaselineVolt.Checked = true;
      }
      else
      {
        bErrorCurveActive = true;
        miErrorCurveAct.Checked = true;
        getBitmap();
      }
    }

    public void SetStartOptions()
    {
      SetStartOptions(false);
    }
    public void SetStartOptions(bool bStoersignal)
    {
      // Each enabled option is first set to its opposite check state, and then its click handler
      // runs with null EventArgs, as if the user had clicked it.
      if (context.SpecificFunctionContext.StartOptions.HighResolution)
      {
        miOptionsHighres.Checked = false;
        this.miOptionsHighres_Click(this, null);
      }

      if (context.SpecificFunctionContext.StartOptions.ExtendedDisplayRange)
      {
        miOptionsExtended.Checked = false;
        this.miOptionsExtended_Click(this, null);
      }

      // Echodata is always processed: its check mark is set to the inverse of the start option
      // before the handler runs.
      this.miOptionsEchodata.Checked = !context.SpecificFunctionContext.StartOptions.Echodata;
      this.miOptionsEchodata_Click(this, null);

      // Only curves whose menu entries are visible are switched on. Each active flag is cleared
      // before its click handler runs.
      if (context.SpecificFunctionContext.StartOptions.LoadallCurves)
      {
        if (miEchoCurveAct.Visible)
        {
          this.bEchoCurveActive = false;
          this.miEchoCurveAct_Click(this, null);
        }
        if (this.miDetectionCurveAct.Visible)
        {
          this.bDetectionCurveActive = false;
          this.miDetectionCurveAct_Click(this, null);
        }
        if (this.miErrorCurveAct.Visible)
        {
          this.bErrorCurveActive = false;
          this.miErrorCurveAct_Click(this, null);
        }
        if (this.miEchoCurveLog.Visible)
        {
          this.bEchoCurveLogActive = false;
          this.miEchoCurveLog_Click(this, null);
        }
        if (this.miRawCurveAct.Visible)
        {
          this.bRawCurveActive = false;
          this.miRawCurveAct_Click(this, null);
        }
        if (this.miDetectionVolt.Visible)
        {
          this.bDetectionCurveVoltActive = false;
          this.miDetectionVolt_Click(this, null);
        }
        if (this.miDifferenceBaselineVolt.Visible)
        {
          this.bDifferenceBaselineCurveActive = false;
          this.miDifferenceBaseline_Click(this, null);
        }
        if (miCurve.Visible)
        {
          miCurve.Visible = false;
          miCurve.Visible = true;
        }
        // The focus area is switched on only for these two user kinds, and only when all curves
        // are loaded.
        if ((context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools) || (context.DtmUser == DtmContext.DtmUsers.DtmLoginService))
        {
          bFocusAreaActive = true;
          miFocusArea.Checked = true;
        }
      }
      // The bitmap size is recomputed before getBitmap, so the rebuilt plot uses the current panel
      // size.
      this.calcBitmapSize();

      getBitmap();
    }

    private void CurveView_Resize(object sender, EventArgs e)
    {
      ResizeCurveView();
    }

    /// <summary>
    /// Skipped while hidden. iX and iY are the plot's top-left corner; iXxx and iYxx are its right
    /// and bottom edges, where the right and bottom elements are anchored. For example, iX 50 and
    /// iWidth 500 give iXxx 550.
    /// </summary>
    private void ResizeCurveView()
    {
      if (Visible)
      {
        int iX = iOffPanelBitmapLeft;
        int iWidth = DisplayRectangle.Width + iOffPanelBitmapWidth;
        int iXxx = iX + iWidth;
        int iY = iOffPanelBitmapTop;
        int iHeight = DisplayRectangle.Height + iOffPanelBitmapHeight;
        int iYxx = iY + iHeight;

        int iVScrollbarWidth = vScrollBar1.Width;

        // Without the shot trackbar, the plot moves up and grows by the vertical scrollbar's
        // width, taking the freed space.
        if (!trackBarSelectShotNr.Visible)
        {
          iY -= iVScrollbarWidth;
          iHeight += iVScrollbarWidth;
        }

        trackBarSelectShotNr.Left = iX + iOffTrackBarSeletShotNrLeft;
        trackBarSelectShotNr.Width = iWidth + iOffTrackBarSeletShotNrWidth;
        
        labelY.Left = iX + iOffLabelYLeft;
        labelY.Top = iY + iOffLabelYTop;

        panelDist.Left = iX + iOffPanelDistLeft;
        panelDist.Top = iY + iOffPanelDistTop;
        panelDist.Width = iWidth + iOffPanelDistWidth;

        labelY2.Left = iXxx + iOffLabelY2Left;
        labelY2.Top = iY + iOffLabelY2Top;

        vScrollBar1.Left = iX + iOffVScrollBar1Left;
        vScrollBar1.Top = iY + iOffVScrollBar1Top;
        vScrollBar1.Height = iHeight + iOffVScrollBar1Height;

        panelY.Left = iX + iOffPanelYLeft;
        panelY.Top = iY + iOffPanelYTop;
        panelY.Height = iHeight + iOffPanelYHeight;

        panelBitmap.Left = iX;
        panelBitmap.Top = iY;
        panelBitmap.Width = iWidth;
        panelBitmap.Height = iHeight;

        panelY2.Left = iXxx + iOffPanelY2Left;
        panelY2.Top = iY + iOffPanelY2Top;
        panelY2.Height = iHeight + iOffPanelY2Height;

        panelX.Left = iX + iOffPanelXLeft;
        panelX.Top = iYxx + iOffPanelXTop;
        panelX.Width = iWidth + iOffPanelXWidth;

        labelX.Left = iXxx + iOffLabelXLeft;
        labelX.Top = iYxx + iOffLabelXTop;

        hScrollBar1.Left = iX + iOffHScrollBar1Left;
        hScrollBar1.Top = iYxx + iOffHScrollBar1Top;
        hScrollBar1.Width = iWidth + iOffHScrollBar1Width;

        // Ticks are removed when the shot range exceeds half the trackbar width minus 10. For
        // example, a width of 300 gives a threshold of 140, so a range of 199 turns ticks off.
        if (trackBarSelectShotNr.Maximum - trackBarSelectShotNr.Minimum > (trackBarSelectShotNr.Width / 2 - 10))
        {
          if (trackBarSelectShotNr.TickStyle != System.Windows.Forms.TickStyle.None)
            trackBarSelectShotNr.TickStyle = System.Windows.Forms.TickStyle.None;
        }
        else
        {
          if (trackBarSelectShotNr.TickStyle == System.Windows.Forms.TickStyle.None)
            trackBarSelectShotNr.TickStyle = System.Windows.Forms.TickStyle.BottomRight;
        }

        // The bitmap is rebuilt only once ecv and its sensor info exist; before that only the
        // controls are moved.
        if (ecv != null && ecv.SensorInfo != null)
        {
          calcBitmapSize();
          getBitmap();
        }
      }
    }

    /// <summary>
    /// Showing or hiding a scrollbar triggers a full relayout, as a resize does.
    /// </summary>
    private void scrollBars_VisibleChanged(object sender, System.EventArgs e)
    {
      ResizeCurveView();
    }
  }
}
