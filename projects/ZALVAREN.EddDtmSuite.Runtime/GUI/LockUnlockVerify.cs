/*
 * Wizard page that shows two parameter tables with change counts and the device serial number,
 * asks a yes/no question, and reports how a locking job ended. StartAsynchronousAction() reads the
 * radio choice and may switch the LockUnlockNavigator's SilAction to unlockSil. CallbackMessage
 * then receives results of the three locking job types and reports them through
 * onAsyncActionFinished, showing a warning box on any failure. The "cancel" overload warns the
 * user and sends an unlock request through onAction. The Resize handler places the controls using
 * the shared SpecialPage metrics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Verwenden, loeschen, aussperren Uebersichtsseite im Assistenten<br/>
	///  und weiter Einstellungen Seiten
	/// </summary>
    public class LockUnlockVerify : AssistentPageBase
    {
        private ColumnHeader columnValue;
        /// <summary>
        /// Only this button is read by StartAsynchronousAction(); radioYes has no effect of its own
        /// beyond unchecking it.
        /// </summary>
        private RadioButton radioNo;
        private RadioButton radioYes;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxSnr;
        private ColumnHeader columnName;
        /// <summary>
        /// The two tables use separate column sets with the same headers: columnNr, columnName and
        /// columnValue belong to listSilParameter, while columnHeader1 to columnHeader3 belong to
        /// listNoneSilParameter.
        /// </summary>
        private ColumnHeader columnNr;
        private PictureBox pictureArea;
        private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote1;
        private Label lblRadio;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ListView listSilParameter;
        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelSilTable;
        private ListView listNoneSilParameter;
        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelNoneSilTable;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxParSilCounts;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxParCounts;

        /// <summary>
        /// InitializeComponent never assigns this, so Dispose finds it null unless other code sets
        /// it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The designer sets radioNo as checked, so unlocking is the default until the user picks
        /// "Ja".
        /// </summary>
        public LockUnlockVerify()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Runs for both disposing values, so the base page releases its own resources even
            // when managed cleanup is skipped.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer coordinates are only the starting layout; the Resize handler wired at the end
        /// repositions most controls. Layout is suspended on the base page's three panels and on
        /// the page while children are added, then resumed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.listSilParameter = new System.Windows.Forms.ListView();
            this.columnNr = new System.Windows.Forms.ColumnHeader();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnValue = new System.Windows.Forms.ColumnHeader();
            this.radioNo = new System.Windows.Forms.RadioButton();
            this.radioYes = new System.Windows.Forms.RadioButton();
            this.sgTextBoxSnr = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.sgTextBoxParSilCounts = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.pictureArea = new System.Windows.Forms.PictureBox();
            this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.sgLabelSilTable = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.lblRadio = new System.Windows.Forms.Label();
            this.listNoneSilParameter = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.sgLabelNoneSilTable = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgTextBoxParCounts = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.panelPicture.SuspendLayout();
            this.panelEdit.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPicture
            // 
            this.panelPicture.Controls.Add(this.pictureArea);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(798, 200);
            this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            // 
            // panelEdit
            // 
            this.panelEdit.Controls.Add(this.sgTextBoxParCounts);
            this.panelEdit.Controls.Add(this.sgLabelNoneSilTable);
            this.panelEdit.Controls.Add(this.listNoneSilParameter);
            this.panelEdit.Controls.Add(this.lblRadio);
            this.panelEdit.Controls.Add(this.sgLabelSilTable);
            this.panelEdit.Controls.Add(this.sgNote1);
            this.panelEdit.Controls.Add(this.sgTextBoxParSilCounts);
            this.panelEdit.Controls.Add(this.sgTextBoxSnr);
            this.panelEdit.Controls.Add(this.radioNo);
            this.panelEdit.Controls.Add(this.radioYes);
            this.panelEdit.Controls.Add(this.listSilParameter);
            this.panelEdit.Location = new System.Drawing.Point(0, 232);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(798, 332);
            // 
            // panelHeader
            // 
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(798, 32);
            // 
            // labelHeader
            // 
            this.labelHeader.Name = "labelHeader";
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // vvoProgressBar1
            // 
            this.vvoProgressBar1.Name = "vvoProgressBar1";
            this.vvoProgressBar1.Size = new System.Drawing.Size(798, 36);
            // 
            // listSilParameter
            // 
            this.listSilParameter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listSilParameter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnNr,
            this.columnName,
            this.columnValue});
            this.listSilParameter.GridLines = true;
            this.listSilParameter.Location = new System.Drawing.Point(48, 36);
            this.listSilParameter.MultiSelect = false;
            this.listSilParameter.Name = "listSilParameter";
            this.listSilParameter.Size = new System.Drawing.Size(360, 78);
            this.listSilParameter.TabIndex = 0;
            this.listSilParameter.View = System.Windows.Forms.View.Details;
            // 
            // columnNr
            // 
            this.columnNr.Text = "Nr.";
            this.columnNr.Width = 30;
            // 
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 150;
            // 
            // columnValue
            // 
            this.columnValue.Text = "Wert";
            this.columnValue.Width = 150;
            // 
            // radioNo
            // 
            this.radioNo.Anchor = ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Bottom);
            this.radioNo.Checked = true;
            this.radioNo.Location = new System.Drawing.Point(66, 312);
            this.radioNo.Name = "radioNo";
            this.radioNo.Size = new System.Drawing.Size(830, 18);
            this.radioNo.TabIndex = 14;
            this.radioNo.TabStop = true;
            this.radioNo.Text = "Nein";
            // 
            // radioYes
            // 
            this.radioYes.Anchor = ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Bottom);
            this.radioYes.Location = new System.Drawing.Point(66, 288);
            this.radioYes.Name = "radioYes";
            this.radioYes.Size = new System.Drawing.Size(866, 18);
            this.radioYes.TabIndex = 13;
            this.radioYes.Text = "Ja";
            // 
            // sgTextBoxSnr
            // 
            this.sgTextBoxSnr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sgTextBoxSnr.CurrentUnit = "";
            this.sgTextBoxSnr.CurrentValue = null;
            this.sgTextBoxSnr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxSnr.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxSnr.FormatInfo = 0;
            this.sgTextBoxSnr.HelpLink = null;
            this.sgTextBoxSnr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxSnr.Label = "Seriennummer des Gerätes";
            this.sgTextBoxSnr.Location = new System.Drawing.Point(6, 222);
            this.sgTextBoxSnr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxSnr.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxSnr.Name = "sgTextBoxSnr";
            this.sgTextBoxSnr.Readonly = true;
            this.sgTextBoxSnr.Size = new System.Drawing.Size(780, 24);
            this.sgTextBoxSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxSnr.TabIndex = 15;
            this.sgTextBoxSnr.ToolTip = null;
            this.sgTextBoxSnr.ToolTipStatus = null;
            this.sgTextBoxSnr.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // sgTextBoxParSilCounts
            // 
            this.sgTextBoxParSilCounts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sgTextBoxParSilCounts.CurrentUnit = "";
            this.sgTextBoxParSilCounts.CurrentValue = null;
            this.sgTextBoxParSilCounts.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxParSilCounts.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxParSilCounts.FormatInfo = 0;
            this.sgTextBoxParSilCounts.HelpLink = null;
            this.sgTextBoxParSilCounts.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxParSilCounts.Label = "Anzahl der geänderten sicherheitsrelevanten Parameter";
            this.sgTextBoxParSilCounts.Location = new System.Drawing.Point(6, 162);
            this.sgTextBoxParSilCounts.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxParSilCounts.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxParSilCounts.Name = "sgTextBoxParSilCounts";
            this.sgTextBoxParSilCounts.Readonly = true;
            this.sgTextBoxParSilCounts.Size = new System.Drawing.Size(780, 24);
            this.sgTextBoxParSilCounts.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxParSilCounts.TabIndex = 16;
            this.sgTextBoxParSilCounts.ToolTip = null;
            this.sgTextBoxParSilCounts.ToolTipStatus = null;
            this.sgTextBoxParSilCounts.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // pictureArea
            // 
            this.pictureArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureArea.Location = new System.Drawing.Point(11, 13);
            this.pictureArea.Name = "pictureArea";
            this.pictureArea.Size = new System.Drawing.Size(776, 174);
            this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureArea.TabIndex = 3;
            this.pictureArea.TabStop = false;
            // 
            // sgNote1
            // 
            this.sgNote1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sgNote1.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.Note;
            this.sgNote1.HelpLink = null;
            this.sgNote1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgNote1.Label = "Text";
            this.sgNote1.Location = new System.Drawing.Point(6, 126);
            this.sgNote1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNote1.MeasValueStatusSymbolInfo = "";
            this.sgNote1.Name = "sgNote1";
            this.sgNote1.Size = new System.Drawing.Size(780, 24);
            this.sgNote1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNote1.TabIndex = 20;
            this.sgNote1.ToolTip = null;
            this.sgNote1.ToolTipStatus = null;
            // 
            // sgLabelSilTable
            // 
            this.sgLabelSilTable.HelpLink = null;
            this.sgLabelSilTable.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelSilTable.Label = "label";
            this.sgLabelSilTable.Location = new System.Drawing.Point(54, 6);
            this.sgLabelSilTable.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelSilTable.MeasValueStatusSymbolInfo = "";
            this.sgLabelSilTable.Name = "sgLabelSilTable";
            this.sgLabelSilTable.Size = new System.Drawing.Size(354, 24);
            this.sgLabelSilTable.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelSilTable.TabIndex = 22;
            this.sgLabelSilTable.ToolTip = null;
            this.sgLabelSilTable.ToolTipStatus = null;
            // 
            // lblRadio
            // 
            this.lblRadio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRadio.Location = new System.Drawing.Point(48, 252);
            this.lblRadio.Name = "lblRadio";
            this.lblRadio.Size = new System.Drawing.Size(780, 30);
            this.lblRadio.TabIndex = 23;
            this.lblRadio.Text = "Label";
            // 
            // listNoneSilParameter
            // 
            this.listNoneSilParameter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listNoneSilParameter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listNoneSilParameter.GridLines = true;
            this.listNoneSilParameter.Location = new System.Drawing.Point(432, 36);
            this.listNoneSilParameter.MultiSelect = false;
            this.listNoneSilParameter.Name = "listNoneSilParameter";
            this.listNoneSilParameter.Size = new System.Drawing.Size(360, 78);
            this.listNoneSilParameter.TabIndex = 24;
            this.listNoneSilParameter.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Nr.";
            this.columnHeader1.Width = 30;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Name";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Wert";
            this.columnHeader3.Width = 150;
            // 
            // sgLabelNoneSilTable
            // 
            this.sgLabelNoneSilTable.HelpLink = null;
            this.sgLabelNoneSilTable.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelNoneSilTable.Label = "label";
            this.sgLabelNoneSilTable.Location = new System.Drawing.Point(432, 6);
            this.sgLabelNoneSilTable.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelNoneSilTable.MeasValueStatusSymbolInfo = "";
            this.sgLabelNoneSilTable.Name = "sgLabelNoneSilTable";
            this.sgLabelNoneSilTable.Size = new System.Drawing.Size(384, 24);
            this.sgLabelNoneSilTable.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelNoneSilTable.TabIndex = 25;
            this.sgLabelNoneSilTable.ToolTip = null;
            this.sgLabelNoneSilTable.ToolTipStatus = null;
            // 
            // sgTextBoxParCounts
            // 
            this.sgTextBoxParCounts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sgTextBoxParCounts.CurrentUnit = "";
            this.sgTextBoxParCounts.CurrentValue = null;
            this.sgTextBoxParCounts.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxParCounts.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxParCounts.FormatInfo = 0;
            this.sgTextBoxParCounts.HelpLink = null;
            this.sgTextBoxParCounts.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxParCounts.Label = "Anzahl der geänderten sicherheitsrelevanten Parameter";
            this.sgTextBoxParCounts.Location = new System.Drawing.Point(6, 192);
            this.sgTextBoxParCounts.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxParCounts.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxParCounts.Name = "sgTextBoxParCounts";
            this.sgTextBoxParCounts.Readonly = true;
            this.sgTextBoxParCounts.Size = new System.Drawing.Size(780, 24);
            this.sgTextBoxParCounts.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxParCounts.TabIndex = 26;
            this.sgTextBoxParCounts.ToolTip = null;
            this.sgTextBoxParCounts.ToolTipStatus = null;
            this.sgTextBoxParCounts.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // LockUnlockVerify
            // 
            this.Name = "LockUnlockVerify";
            this.Size = new System.Drawing.Size(798, 564);
            this.Resize += new System.EventHandler(this.LockUnlockVerify_Resize);
            this.panelPicture.ResumeLayout(false);
            this.panelEdit.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		/// <summary>
		/// EDD UAP Seite ist immer gueltig
		/// </summary>
		/// <returns></returns>
		public override bool ValidatePage()
		{
			// This page has no input to check, so it never blocks navigation.
			return true;
		}

		/// <summary>
		/// Callbackeinsprung "Nachricht"
		/// </summary>
		/// <param name="messageType"></param>
		/// <param name="messageData"></param>
		/// <returns></returns>
		public override string CallbackMessage( string messageType, object messageData )
		{
            // Only results of the three locking jobs are handled; any other message is ignored and
            // still answered with "1".
            if (messageData is ZALVAREN.EddDtmSuite.Runtime.CommServiceResult)
            {
                ZALVAREN.EddDtmSuite.Runtime.CommServiceResult csr = messageData as ZALVAREN.EddDtmSuite.Runtime.CommServiceResult;
                // JobType is a string, so it is matched against the enum member names; a job whose
                // JobType text differs in any character is ignored.
                if (csr.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.lockingP3.ToString() 
                    || csr.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.lockingProTrac.ToString() 
                    || csr.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.lockingMET.ToString())
                {
                    // Success == 1 only means the job ran; whether the device accepted the locking
                    // is read from the CsrLocking payload below.
                    if (csr.Success == 1)
                    {
                        // The as-cast yields null if the payload is not a CsrLocking; the next
                        // line assumes it always is for these job types.
                        ZALVAREN.EddDtmSuite.Runtime.CsrLocking csrLocking
                        = csr.SpecificData as ZALVAREN.EddDtmSuite.Runtime.CsrLocking;
                        if (csrLocking.Success)
                        {
                            onAsyncActionFinished(true);
                        }
                        else
                        {
                            // The message is fetched from the dictionary by key, and the box is
                            // shown before the failure is reported, so the user sees it first.
                            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_270"));
                            onAsyncActionFinished(false);
                        }
                    }
                    else
                    {
                        // On a communication failure the user is warned and the action is reported
                        // as finished without success.
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("104"));
                        onAsyncActionFinished(false);
                    }
                }
			}
			// The reply does not depend on the message or its outcome.
			return "1";
		}

		/// <summary>
		/// wenn Benutzer Warnung weggecklickt hat wird hier die jeweilige Aktion gesetzt
		/// </summary>
		/// <returns></returns>
        public override bool StartAsynchronousAction()
        {
            // Leaving "Nein" checked switches the navigator's action to unlocking; "Ja" keeps
            // whatever action the navigator already holds.
            if (radioNo.Checked)
                (navigator as LockUnlockNavigator).SilAction = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SilFunctions.Actions.unlockSil;

            // Returns false for both choices; the actual command is sent by other code.
            return false;
        }

        /// <summary>
        /// Recomputes the layout from the current page Width on every resize, so all positions set
        /// here override the designer values.
        /// </summary>
        private void LockUnlockVerify_Resize(object sender, System.EventArgs e)
        {
            // Field width and parameter column follow the shared page layout so this page lines up
            // with the other wizard pages.
            int width = PageUc.SpecialPage.EmbeddedControlWidth(Width);
            // Index 1 of the tab positions is the second tab stop; the tables, question label and
            // radio buttons all start there.
            int xPara = sgBaseControl.GetTabPositions(width, 24)[1] + PageUc.SpecialPage.FieldsMarginLeft;

            // The four full-width fields start at the page's left margin and use the computed
            // width, unlike the tables, which start at xPara.
            sgNote1.Left = PageUc.SpecialPage.FieldsMarginLeft;
            sgTextBoxParCounts.Left = PageUc.SpecialPage.FieldsMarginLeft;
            sgTextBoxParSilCounts.Left = PageUc.SpecialPage.FieldsMarginLeft;
            sgTextBoxSnr.Left = PageUc.SpecialPage.FieldsMarginLeft;

            sgNote1.Width = width;
            sgTextBoxParCounts.Width = width;
            sgTextBoxParSilCounts.Width = width;
            sgTextBoxSnr.Width = width;

            // Example: if xPara is 48, the second table starts at 48 + 360 + 24 = 432, matching
            // its designer position.
            listSilParameter.Left = xPara;
            // The second table sits one list width plus a 24-pixel gap to the right of the first;
            // its fixed 360 width is not resized here.
            listNoneSilParameter.Left = listSilParameter.Left + listSilParameter.Width + 24;

            // The captions copy the left edge and width of their table so each stays directly
            // above it.
            sgLabelSilTable.Left = listSilParameter.Left;
            sgLabelNoneSilTable.Left = listNoneSilParameter.Left;

            sgLabelSilTable.Width = listSilParameter.Width;
            sgLabelNoneSilTable.Width = listNoneSilParameter.Width;

            // The question label and both radio buttons share the tables' left edge.
            lblRadio.Left = xPara;
            radioYes.Left = xPara;
            radioNo.Left = xPara;
        }

        /// <summary>
        /// Overload taking an info string; only the value "cancel" triggers any action.
        /// </summary>
        public override bool StartAsynchronousAction(string info)
        {
            string dataLine = "";
            // Cancelling warns first and then sends an explicit unlock, so the device is not left
            // locked after the user aborts.
            if (info == "cancel")
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("jdoe_sId_590"));

                // The request XML comes from GetLockActionXml for unlockSil and the string "0",
                // and it is sent under the action name "LockUnlock".
                onAction("LockUnlock",
                    ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SilFunctions.GetLockActionXml(
                        ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SilFunctions.Actions.unlockSil, "0"),
                    ref dataLine);
                // Any other info value does nothing and also returns false.
                return false;
            }
            else
                return false;
        }
	}
}
