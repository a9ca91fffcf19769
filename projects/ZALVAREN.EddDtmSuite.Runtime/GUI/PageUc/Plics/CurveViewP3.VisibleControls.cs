/*
 * Lays out and switches the curve viewer's pop-up panels, menus and side buttons.
 * setVisibleControls passes the current state, mode and file flag to helper, then copies helper's
 * texts, tags, colours and enabled flags onto the option and selection checkboxes. A checkbox
 * counts as present only when its tag is non-empty, and that rule drives the panel sizes. The view
 * radio buttons pick which curve flags are active, then sync the checkboxes and redraw. CurveHold
 * turns a plain Button into a toggle that shows its checked state by back colour and raises
 * CheckedChanged after each click.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using CurveViewEvents = ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics.CurveViewEvents;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public partial class CurveViewP3 : UserControl, ICurveViewBase, IMessageFilter
    {
        /// <summary>
        /// Rebuilds the labels, visibility and geometry of every overlay panel from helper. It must
        /// run again whenever state, service state, mode or the from-file flag changes.
        /// </summary>
        private void setVisibleControls()
        {
            // All five inputs are assigned between Initializing true and false, and only then are
            // helper's derived properties read, so every value below reflects the full new state.
            this.helper.Initializing = true;
            this.helper.State = this.managerState;
            this.helper.ServiceRecordState = this.managerServiceState;
            this.helper.Mode = this.eCurveViewMode;
            this.helper.ShotIsLoadedFromFile = this.bShotFromFile;
            this.helper.Initializing = false;

            this.checkBoxCurveOpt1.Text = this.helper.checkBoxCurveOpt1Text;
            this.checkBoxCurveOpt2.Text = this.helper.checkBoxCurveOpt2Text;
            this.checkBoxCurveOpt3.Text = this.helper.checkBoxCurveOpt3Text;
            this.checkBoxCurveOpt4.Text = this.helper.checkBoxCurveOpt4Text;
            this.checkBoxCurveOpt5.Text = this.helper.checkBoxCurveOpt5Text;

            this.checkBoxCurveOpt1.Tag = this.helper.checkBoxCurveOpt1Tag;
            this.checkBoxCurveOpt2.Tag = this.helper.checkBoxCurveOpt2Tag;
            this.checkBoxCurveOpt3.Tag = this.helper.checkBoxCurveOpt3Tag;
            this.checkBoxCurveOpt4.Tag = this.helper.checkBoxCurveOpt4Tag;
            this.checkBoxCurveOpt5.Tag = this.helper.checkBoxCurveOpt5Tag;

            // An option checkbox is shown only when helper gives it a non-empty tag. An empty tag
            // hides it.
            this.checkBoxCurveOpt1.Visible = this.helper.checkBoxCurveOpt1Tag != string.Empty;
            this.checkBoxCurveOpt2.Visible = this.helper.checkBoxCurveOpt2Tag != string.Empty;
            this.checkBoxCurveOpt3.Visible = this.helper.checkBoxCurveOpt3Tag != string.Empty;
            this.checkBoxCurveOpt4.Visible = this.helper.checkBoxCurveOpt4Tag != string.Empty;
            this.checkBoxCurveOpt5.Visible = this.helper.checkBoxCurveOpt5Tag != string.Empty;

            this.checkBoxCurveOpt1.Enabled = this.helper.checkBoxCurveOpt1Enabled;
            this.checkBoxCurveOpt2.Enabled = this.helper.checkBoxCurveOpt2Enabled;
            this.checkBoxCurveOpt3.Enabled = this.helper.checkBoxCurveOpt3Enabled;
            this.checkBoxCurveOpt4.Enabled = this.helper.checkBoxCurveOpt4Enabled;
            this.checkBoxCurveOpt5.Enabled = this.helper.checkBoxCurveOpt5Enabled;
            // The panel ends one 24-pixel row below the lowest visible option. For example, if
            // Opt3 is the last visible one with Top 56, the height becomes 80. If no option is
            // visible, the height stays as it was.
            if (this.checkBoxCurveOpt5.Visible) this.panelCurveOptions.Height = this.checkBoxCurveOpt5.Top + 24;
            else if (this.checkBoxCurveOpt4.Visible) this.panelCurveOptions.Height = this.checkBoxCurveOpt4.Top + 24;
            else if (this.checkBoxCurveOpt3.Visible) this.panelCurveOptions.Height = this.checkBoxCurveOpt3.Top + 24;
            else if (this.checkBoxCurveOpt2.Visible) this.panelCurveOptions.Height = this.checkBoxCurveOpt2.Top + 24;
            else if (this.checkBoxCurveOpt1.Visible) this.panelCurveOptions.Height = this.checkBoxCurveOpt1.Top + 24;
            // The docking anchor is kept the same height as the options panel it hosts.
            this.dockedDialogCurveOptionsAnchor.Height = this.panelCurveOptions.Height;
    
            this.checkBoxCurveSel1.Text = this.helper.checkBoxCurveSel1Text;
            this.checkBoxCurveSel2.Text = this.helper.checkBoxCurveSel2Text;
            this.checkBoxCurveSel3.Text = this.helper.checkBoxCurveSel3Text;
            this.checkBoxCurveSel4.Text = this.helper.checkBoxCurveSel4Text;
            this.checkBoxCurveSel5.Text = this.helper.checkBoxCurveSel5Text;
            this.checkBoxCurveSelComp.Text = this.helper.checkBoxCurveSelCompText;

            this.checkBoxCurveSel1.Tag = this.helper.checkBoxCurveSel1Tag;
            this.checkBoxCurveSel2.Tag = this.helper.checkBoxCurveSel2Tag;
            this.checkBoxCurveSel3.Tag = this.helper.checkBoxCurveSel3Tag;
            this.checkBoxCurveSel4.Tag = this.helper.checkBoxCurveSel4Tag;
            this.checkBoxCurveSel5.Tag = this.helper.checkBoxCurveSel5Tag;
            this.checkBoxCurveSelComp.Tag = this.helper.checkBoxCurveSelCompTag;

            this.checkBoxCurveSel1.ForeColor = this.helper.checkBoxCurveSel1Color;
            this.checkBoxCurveSel2.ForeColor = this.helper.checkBoxCurveSel2Color;
            this.checkBoxCurveSel3.ForeColor = this.helper.checkBoxCurveSel3Color;
            this.checkBoxCurveSel4.ForeColor = this.helper.checkBoxCurveSel4Color;
            this.checkBoxCurveSel5.ForeColor = this.helper.checkBoxCurveSel5Color;
            this.checkBoxCurveSelComp.ForeColor = this.helper.checkBoxCurveSelCompColor;

            // Selection visibility is only stored here, not applied. The "Free" case in
            // radioButtonView_CheckedChanged copies these flags onto the checkboxes when that view
            // is chosen.
            this.bCheckBoxCurveSel1Visible = this.helper.checkBoxCurveSel1Tag != string.Empty;
            this.bCheckBoxCurveSel2Visible = this.helper.checkBoxCurveSel2Tag != string.Empty;
            this.bCheckBoxCurveSel3Visible = this.helper.checkBoxCurveSel3Tag != string.Empty;
            this.bCheckBoxCurveSel4Visible = this.helper.checkBoxCurveSel4Tag != string.Empty;
            this.bCheckBoxCurveSel5Visible = this.helper.checkBoxCurveSel5Tag != string.Empty;
            this.bCheckBoxCurveSelCompVisible = this.helper.checkBoxCurveSelCompTag != string.Empty;

            // Finds the widest text among the six selection checkboxes and five view radio
            // buttons, measured in labelY's font plus 26 pixels each. For example, a widest text
            // of 100.4 gives (int)126.4 = 126.
            int iMax = 0;
            int iTest = 0;
            iTest = (int)(this.gr.MeasureString(this.checkBoxCurveSel1.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.checkBoxCurveSel2.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.checkBoxCurveSel3.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.checkBoxCurveSel4.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.checkBoxCurveSel5.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.checkBoxCurveSelComp.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.radioButtonViewBasic.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.radioButtonViewError.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.radioButtonViewFree.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.radioButtonViewNeg.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            iTest = (int)(this.gr.MeasureString(this.radioButtonViewPos.Text, this.labelY.Font).Width + 26);
            if (iMax < iTest) iMax = iTest;
            // All three selection panels get the same width, iMax plus 12 (138 in the example
            // above), so they line up when stacked under each other.
            this.panelCurveSelectView.Width = iMax + 12;
            this.panelCurveSelectCurve.Width = iMax + 12;
            this.panelCurveSelectComp.Width = iMax + 12;
  
            // The curve panel ends 24 pixels below the lowest selection checkbox that has a tag.
            // It falls back to 32 pixels when none has a tag.
            if (this.bCheckBoxCurveSel5Visible) this.panelCurveSelectCurve.Height = this.checkBoxCurveSel5.Top + 24;
            else if (this.bCheckBoxCurveSel4Visible) this.panelCurveSelectCurve.Height = this.checkBoxCurveSel4.Top + 24;
            else if (this.bCheckBoxCurveSel3Visible) this.panelCurveSelectCurve.Height = this.checkBoxCurveSel3.Top + 24;
            else if (this.bCheckBoxCurveSel2Visible) this.panelCurveSelectCurve.Height = this.checkBoxCurveSel2.Top + 24;
            else if (this.bCheckBoxCurveSel1Visible) this.panelCurveSelectCurve.Height = this.checkBoxCurveSel1.Top + 24;
            else this.panelCurveSelectCurve.Height = 32;
            // The comparison panel is either one 32-pixel row or collapsed to 0. The radio handler
            // treats a height above 1 as present.
            if (this.bCheckBoxCurveSelCompVisible) this.panelCurveSelectComp.Height = 32;
            else this.panelCurveSelectComp.Height = 0;
      
            // Restacks the option checkboxes from y = 8 in 24-pixel steps, skipping empty tags.
            // Opt1 is never moved but reserves the first row. For example, with tags only on Opt1
            // and Opt3, Opt3 gets Top 32.
            int iTop = 8;
            if (this.helper.checkBoxCurveOpt1Tag != string.Empty) iTop += 24;
            if (this.helper.checkBoxCurveOpt2Tag != string.Empty) {this.checkBoxCurveOpt2.Top = iTop; iTop += 24;}
            if (this.helper.checkBoxCurveOpt3Tag != string.Empty) {this.checkBoxCurveOpt3.Top = iTop; iTop += 24;}
            if (this.helper.checkBoxCurveOpt4Tag != string.Empty) {this.checkBoxCurveOpt4.Top = iTop; iTop += 24;}
            if (this.helper.checkBoxCurveOpt5Tag != string.Empty) {this.checkBoxCurveOpt5.Top = iTop; iTop += 24;}

            this.panel2.Visible = this.helper.panel2Visible;
            this.panelBtLoad.Visible = this.helper.panelBtLoadVisible;
            this.panelPlayStop.Visible = this.helper.panelPlayStopVisible;
            this.panelProgress2.Visible = this.helper.panelProgress2Visible;
            this.btnNotizen.Visible = this.helper.buttonNotizVisible;
            // The File menu is shown only if at least one of its items is visible. The loop stops
            // at the first visible item.
            this.miFile.Visible = false;
            foreach (MenuItem mi in this.miFile.MenuItems) if (mi.Visible)
            {
                this.miFile.Visible = true;
                break;
            }
            this.miTimeScroll.Visible = this.helper.miTimeScrollVisible;
            // Hiding the time-scroll menu also unchecks it and hides the shot track bar, so no
            // scroll control stays active without its menu.
            if (!this.miTimeScroll.Visible)
            {
                this.miTimeScroll.Checked = false;
                this.trackBarSelectShotNr.Visible = false;
            }
            // These three menu items mirror the visibility of the File, time-scroll and print
            // entries.
            this.menuItem1.Visible = this.miFile.Visible;
            this.menuItem2.Visible = this.helper.miTimeScrollVisible;
            this.menuItem3.Visible = this.miFilePrint.Visible;

            // In DTM comparison mode the curve-selection anchor is hidden completely.
            if (helper.Mode == CurveViewEvents.CurveViewMode.DTM_Comparison) this.dockedDialogCurveSelectAnchor.Visible = false;
        }

        /// <summary>
        /// Each change fires for both the radio button being unchecked and the one being checked.
        /// Only the newly checked one does anything.
        /// </summary>
        private void radioButtonView_CheckedChanged(object sender, EventArgs e)
        {
            if (sender is RadioButton)
            {
                RadioButton rb = sender as RadioButton;
                if (rb.Checked)
                {
                    // The curve-selection panel is hidden first. Only the "Free" view shows it
                    // again.
                    this.panelCurveSelectCurve.Visible = false;
                    // When the comparison panel has a row, it is placed directly under the view
                    // panel, overlapping it by one pixel.
                    if (this.panelCurveSelectComp.Height > 1)
                    {
                        this.panelCurveSelectComp.Left = this.panelCurveSelectView.Left;
                        this.panelCurveSelectComp.Top = this.panelCurveSelectView.Bottom - 1;
                    }
                    // The view is chosen by the button's Tag string. An unknown tag changes no
                    // flags but still resyncs and redraws below.
                    switch ((string)rb.Tag)
                    {
                        case "Basic":
                            this.bRawCurveVoltActive = true;
                            this.bDifferenceBaselineCurveActive = false;
                            this.bBaselineCurveActive = false;
                            this.bDetectionCurveVoltPosActive = false;
                            this.bDetectionCurveVoltNegActive = false;
                            bOpenWithStoersignalausblendung = false;
                            break;
                        case "Pos":
                            this.bRawCurveVoltActive = false;
                            this.bDifferenceBaselineCurveActive = true;
                            this.bBaselineCurveActive = false;
                            this.bDetectionCurveVoltPosActive = true;
                            this.bDetectionCurveVoltNegActive = false;
                            bOpenWithStoersignalausblendung = false;
                            break;
                        case "Neg":
                            this.bRawCurveVoltActive = true;
                            this.bDifferenceBaselineCurveActive = false;
                            this.bBaselineCurveActive = false;
                            this.bDetectionCurveVoltPosActive = false;
                            this.bDetectionCurveVoltNegActive = true;
                            bOpenWithStoersignalausblendung = false;
                            break;
                        // Unlike the other views, "Error" turns on the baseline curve and leaves
                        // bOpenWithStoersignalausblendung unchanged.
                        case "Error":
                            this.bRawCurveVoltActive = true;
                            this.bDifferenceBaselineCurveActive = false;
                            this.bBaselineCurveActive = true;
                            this.bDetectionCurveVoltPosActive = false;
                            this.bDetectionCurveVoltNegActive = false;
                            break;
                        case "Free":
                            // "Free" stacks the curve panel under the view panel, and the
                            // comparison panel under the curve panel, each overlapping by one
                            // pixel.
                            this.panelCurveSelectCurve.Left = this.panelCurveSelectView.Left;
                            this.panelCurveSelectCurve.Top = this.panelCurveSelectView.Bottom - 1;
                            if (this.panelCurveSelectComp.Height > 1)
                            {
                                this.panelCurveSelectComp.Left = this.panelCurveSelectCurve.Left;
                                this.panelCurveSelectComp.Top = this.panelCurveSelectCurve.Bottom - 1;
                            }
                            // The curve panel is shown only if the view panel is currently open.
                            // Each checkbox then follows the flag stored by setVisibleControls.
                            this.panelCurveSelectCurve.Visible = this.panelCurveSelectView.Visible;
                            this.checkBoxCurveSel1.Visible = this.bCheckBoxCurveSel1Visible;
                            this.checkBoxCurveSel2.Visible = this.bCheckBoxCurveSel2Visible;
                            this.checkBoxCurveSel3.Visible = this.bCheckBoxCurveSel3Visible;
                            this.checkBoxCurveSel4.Visible = this.bCheckBoxCurveSel4Visible;
                            this.checkBoxCurveSel5.Visible = this.bCheckBoxCurveSel5Visible;
                            this.checkBoxCurveSelComp.Visible = this.bCheckBoxCurveSelCompVisible;
                            bOpenWithStoersignalausblendung = false;
                            break;
                    }
                    // The order matters: the flags are set first, then the checkboxes are synced,
                    // then the bitmap size is recalculated before the bitmap is redrawn.
                    SetCheckBoxesChecked();
                    this.calcBitmapSize();
                    getBitmap();
                }
            }
        }

        /// <summary>
        /// Opens the note panel over the whole frame. It loads the note text from the getComment
        /// delegate when one is set, and otherwise keeps the previous note.
        /// </summary>
        private void btnNotizen_Click(object sender, EventArgs e)
        {
            ShowFullFrame(panelNote);
            panelNote.Visible = true;
            panelNote.BringToFront();
            panelNote.Focus();

            if (getComment != null) note = getComment.Invoke();

            int iShot = 0;
            // The shot box holds text like "12/40". The part before the slash gives iShot = 12.
            // Text that does not parse leaves iShot at 0.
            string[] stringVar = this.tbShotNr.Text.Split('/');
            if (stringVar.Length > 0)
            {
                try
                {
                    iShot = Int32.Parse(stringVar[0]);
                }
                catch { }
            }
            // With a valid shot and a non-zero service record state, a "#12: " prefix is added on
            // a new line, or at the start if the note is empty.
            if (iShot > 0 && helper.ServiceRecordState != 0)
            {
                if (note != "") note += "\n";
                note += "#" + iShot.ToString() + ": ";
            }

            richTextBoxNote.Text = note;
            // The note is editable by default but becomes read-only and greyed out when the shot
            // was loaded from a file.
            this.richTextBoxNote.ReadOnly = false;
            richTextBoxNote.BackColor = SystemColors.Window;
            if (helper.ShotIsLoadedFromFile)
            {
                this.richTextBoxNote.ReadOnly = true;
                richTextBoxNote.BackColor = SystemColors.Control;
            }
        }


        /// <summary>
        /// A click on the distance panel closes all four pop-up selection panels. The Y-axis,
        /// X-axis and control handlers below do the same for clicks in their areas.
        /// </summary>
        private void panelDist_MouseDown(object sender, MouseEventArgs e)
        {
            panelCurveSelectView.Visible = false;
            panelCurveSelectComp.Visible = false;
            panelCurveSelectCurve.Visible = false;
            panelCurveOptions.Visible = false;
        }

        private void panelY_MouseDown(object sender, MouseEventArgs e)
        {
            panelCurveSelectView.Visible = false;
            panelCurveSelectComp.Visible = false;
            panelCurveSelectCurve.Visible = false;
            panelCurveOptions.Visible = false;
        }

        private void CurveViewP3_MouseDown(object sender, MouseEventArgs e)
        {
            panelCurveSelectView.Visible = false;
            panelCurveSelectComp.Visible = false;
            panelCurveSelectCurve.Visible = false;
            panelCurveOptions.Visible = false;
        }

        private void panelX_MouseDown(object sender, MouseEventArgs e)
        {
            panelCurveSelectView.Visible = false;
            panelCurveSelectComp.Visible = false;
            panelCurveSelectCurve.Visible = false;
            panelCurveOptions.Visible = false;
        }

        /// <summary>
        /// Shows the info panel over the whole frame and gives it focus.
        /// </summary>
        private void miInfo_Click(object sender, EventArgs e)
        {
            ShowFullFrame(panelInfo);
            panelInfo.Visible = true;
            panelInfo.BringToFront();
            panelInfo.Focus();
        }

        /// <summary>
        /// saveFile returns the chosen path, and an empty string skips the update. Only the file
        /// name without its directory is kept and passed to newFileLoaded.
        /// </summary>
        private void miFileSaveAs_Click(object sender, EventArgs e)
        {
            if (this.saveFile != null)
            {
                string curveFileName = this.saveFile();
                if (curveFileName != "")
                {
                    this.FileName = Path.GetFileName(curveFileName);
                    if (this.newFileLoaded != null) this.newFileLoaded(this.FileName);
                }
            }
        }

        /// <summary>
        /// This property can only be set. It shows or hides the second progress panel.
        /// </summary>
        public bool ShowProgressBar
        {
            set { this.panelProgress2.Visible = value; }
        }

    }

    /// <summary>
    /// Wraps a Button as an on/off toggle. The checked state is kept in a field and shown by the
    /// button's back colour, and subscribers are notified after each click.
    /// </summary>
    internal class CurveHold
    {
        Button holdButton;
        /// <summary>
        /// This is the backing delegate for the custom CheckedChanged event accessors.
        /// </summary>
        EventHandler dh;
        bool visible;
        bool isChecked;
        string text;

        /// <summary>
        /// Subscribers receive the wrapped button as sender, not the CurveHold instance.
        /// </summary>
        public event EventHandler CheckedChanged
        {
            add { this.dh += value; }
            remove { this.dh -= value; }
        }

        /// <summary>
        /// Subscribes to the button's Click event at construction, so the toggle works for as long
        /// as the button exists.
        /// </summary>
        public CurveHold(Button bt)
        {
            this.holdButton = bt;
            this.holdButton.Click += new EventHandler(this.holdButton_Click);
        }

        /// <summary>
        /// Visible does not hide the button. It only enables or disables it and stores the flag.
        /// </summary>
        public bool Visible
        {
            set { this.visible = value; this.holdButton.Enabled = value; }
            get { return this.visible; }
        }

        public bool Checked
        {
            // Setting true darkens the button. Setting false only stores the flag and leaves the
            // colour as it is. Only a click sets it back to Transparent.
            set { this.isChecked = value; if (this.isChecked) this.holdButton.BackColor = Color.FromKnownColor(KnownColor.ControlDark); }
            get { return this.isChecked; }
        }

        public string Text
        {
            set { this.text = value; }
            get { return this.text; }
        }

        /// <summary>
        /// Each click flips the state and colour, then raises CheckedChanged with the new state
        /// already in place.
        /// </summary>
        private void holdButton_Click(object sender, EventArgs e)
        {
            if (this.isChecked)
            {
                this.isChecked = false;
                this.holdButton.BackColor = Color.Transparent;
            }
            else
            {
                this.isChecked = true;
                this.holdButton.BackColor = Color.FromKnownColor(KnownColor.ControlDark);
            }
            if (this.dh != null) this.dh(this.holdButton, e);
        }
    }

}
