/*
 * Provides an assistant page with three extra actions: backing up the device parameters to a file,
 * generating device documentation that includes echo-curve data, and locking operation with a PIN.
 * The click handlers start actions through onAction and set addFunction to mark which follow-up is
 * pending. CallbackMessage receives communication results and, depending on the job type and
 * addFunction, opens the save dialog, requests device curves, or builds the documentation and
 * exports a record. SaveExportFile writes the serialized variables as UTF-8 and is shared by the
 * backup and documentation paths. ValidatePage pushes the variables back as offline data when the
 * page is left.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Summary description for AdditionalPage.
    /// </summary>
    public class AdditionalPageFmcw : AssistentPageBase
    {
        /// <summary>
        /// Total step count read from the navigator in initPage and passed to the progress display.
        /// </summary>
        int maxSteps;

        internal static int marginLeft = 30;

        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelHeader;
        private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNotePin;
        private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteParam;
        private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteDoku;
        private ZALVAREN.EddDtmSuite.sgControls.sgButton sgButtonParam;
        private ZALVAREN.EddDtmSuite.sgControls.sgButton sgButtonDoku;
        private ZALVAREN.EddDtmSuite.sgControls.sgButton sgButtonPin;
        private System.Windows.Forms.SaveFileDialog saveFile;
        /// <summary>
        /// Pending follow-up, set to "saveParam" by sgButtonParam_Click or "echocurve" by
        /// sgButtonDoku_Click. CallbackMessage reads it when an upload result arrives. Nothing in
        /// this class clears it, so a later upload result is handled with whichever value was set
        /// last.
        /// </summary>
        private string addFunction;
        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelParam;
        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelPin;
        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelDoku;
        private GuiBase.PinInput pinInput1;
        /// <summary>
        /// PDF path chosen in sgButtonDoku_Click and read in the deviceCurves branch of
        /// CallbackMessage, where the generated documentation is saved to it.
        /// </summary>
        private string exportDocumentPath;

        private System.ComponentModel.Container components = null;

        public AdditionalPageFmcw()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.sgLabelHeader = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgButtonPin = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
            this.sgButtonParam = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
            this.sgButtonDoku = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
            this.sgNotePin = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.sgNoteParam = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.sgNoteDoku = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.saveFile = new System.Windows.Forms.SaveFileDialog();
            this.sgLabelPin = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgLabelParam = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgLabelDoku = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.pinInput1 = new GuiBase.PinInput();
            this.panelPicture.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            //
            // panelPicture
            //
            this.panelPicture.Controls.Add(this.pinInput1);
            this.panelPicture.Controls.Add(this.sgLabelDoku);
            this.panelPicture.Controls.Add(this.sgLabelParam);
            this.panelPicture.Controls.Add(this.sgLabelPin);
            this.panelPicture.Controls.Add(this.sgNoteDoku);
            this.panelPicture.Controls.Add(this.sgNoteParam);
            this.panelPicture.Controls.Add(this.sgNotePin);
            this.panelPicture.Controls.Add(this.sgButtonDoku);
            this.panelPicture.Controls.Add(this.sgButtonParam);
            this.panelPicture.Controls.Add(this.sgButtonPin);
            this.panelPicture.Controls.Add(this.sgLabelHeader);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(800, 456);
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgButtonPin, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgButtonParam, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgButtonDoku, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNotePin, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNoteParam, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNoteDoku, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelPin, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelParam, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelDoku, 0);
            this.panelPicture.Controls.SetChildIndex(this.pinInput1, 0);
            //
            // panelEdit
            //
            this.panelEdit.Location = new System.Drawing.Point(0, 488);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(800, 80);
            //
            // panelHeader
            //
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(800, 32);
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
            this.vvoProgressBar1.Size = new System.Drawing.Size(800, 36);
            //
            // sgLabelHeader
            //
            this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.sgLabelHeader.HelpLink = null;
            this.sgLabelHeader.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelHeader.Label = "Zusätzliche Einstellungen";
            this.sgLabelHeader.Location = new System.Drawing.Point(8, 48);
            this.sgLabelHeader.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
            this.sgLabelHeader.Name = "sgLabelHeader";
            this.sgLabelHeader.Size = new System.Drawing.Size(688, 24);
            this.sgLabelHeader.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelHeader.TabIndex = 56;
            this.sgLabelHeader.ToolTip = null;
            this.sgLabelHeader.ToolTipStatus = null;
            //
            // sgButtonPin
            //
            this.sgButtonPin.ButtonText = "Jetzt sperren";
            this.sgButtonPin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgButtonPin.HelpLink = null;
            this.sgButtonPin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgButtonPin.Label = "Bedienung nach der Eingabe mit PIN sperren?";
            this.sgButtonPin.Location = new System.Drawing.Point(264, 304);
            this.sgButtonPin.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgButtonPin.MeasValueStatusSymbolInfo = "";
            this.sgButtonPin.Name = "sgButtonPin";
            this.sgButtonPin.Size = new System.Drawing.Size(544, 24);
            this.sgButtonPin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgButtonPin.TabIndex = 58;
            this.sgButtonPin.ToolTip = null;
            this.sgButtonPin.ToolTipStatus = null;
            this.sgButtonPin.Click += new System.EventHandler(this.sgButtonPin_Click);
            //
            // sgButtonParam
            //
            this.sgButtonParam.ButtonText = "Jetzt durchführen";
            this.sgButtonParam.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgButtonParam.HelpLink = null;
            this.sgButtonParam.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgButtonParam.Label = "Sicherung der Geräteparametrierung erstellen?";
            this.sgButtonParam.Location = new System.Drawing.Point(264, 80);
            this.sgButtonParam.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgButtonParam.MeasValueStatusSymbolInfo = "";
            this.sgButtonParam.Name = "sgButtonParam";
            this.sgButtonParam.Size = new System.Drawing.Size(544, 24);
            this.sgButtonParam.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgButtonParam.TabIndex = 59;
            this.sgButtonParam.ToolTip = null;
            this.sgButtonParam.ToolTipStatus = null;
            this.sgButtonParam.Click += new System.EventHandler(this.sgButtonParam_Click);
            //
            // sgButtonDoku
            //
            this.sgButtonDoku.ButtonText = "Jetzt durchführen";
            this.sgButtonDoku.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgButtonDoku.HelpLink = null;
            this.sgButtonDoku.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgButtonDoku.Label = "";
            this.sgButtonDoku.Location = new System.Drawing.Point(264, 192);
            this.sgButtonDoku.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgButtonDoku.MeasValueStatusSymbolInfo = "";
            this.sgButtonDoku.Name = "sgButtonDoku";
            this.sgButtonDoku.Size = new System.Drawing.Size(544, 24);
            this.sgButtonDoku.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgButtonDoku.TabIndex = 60;
            this.sgButtonDoku.ToolTip = null;
            this.sgButtonDoku.ToolTipStatus = null;
            this.sgButtonDoku.Click += new System.EventHandler(this.sgButtonDoku_Click);
            //
            // sgNotePin
            //
            this.sgNotePin.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNotePin.HelpLink = null;
            this.sgNotePin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgNotePin.Label = "Text noch zu definieren";
            this.sgNotePin.Location = new System.Drawing.Point(8, 344);
            this.sgNotePin.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNotePin.MeasValueStatusSymbolInfo = "";
            this.sgNotePin.Name = "sgNotePin";
            this.sgNotePin.Size = new System.Drawing.Size(784, 64);
            this.sgNotePin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNotePin.TabIndex = 62;
            this.sgNotePin.ToolTip = null;
            this.sgNotePin.ToolTipStatus = null;
            //
            // sgNoteParam
            //
            this.sgNoteParam.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNoteParam.HelpLink = null;
            this.sgNoteParam.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgNoteParam.Label = "Text noch zu definieren";
            this.sgNoteParam.Location = new System.Drawing.Point(8, 120);
            this.sgNoteParam.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNoteParam.MeasValueStatusSymbolInfo = "";
            this.sgNoteParam.Name = "sgNoteParam";
            this.sgNoteParam.Size = new System.Drawing.Size(784, 64);
            this.sgNoteParam.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNoteParam.TabIndex = 63;
            this.sgNoteParam.ToolTip = null;
            this.sgNoteParam.ToolTipStatus = null;
            //
            // sgNoteDoku
            //
            this.sgNoteDoku.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNoteDoku.HelpLink = null;
            this.sgNoteDoku.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgNoteDoku.Label = "Text noch zu definieren";
            this.sgNoteDoku.Location = new System.Drawing.Point(8, 232);
            this.sgNoteDoku.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNoteDoku.MeasValueStatusSymbolInfo = "";
            this.sgNoteDoku.Name = "sgNoteDoku";
            this.sgNoteDoku.Size = new System.Drawing.Size(784, 64);
            this.sgNoteDoku.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNoteDoku.TabIndex = 64;
            this.sgNoteDoku.ToolTip = null;
            this.sgNoteDoku.ToolTipStatus = null;
            //
            // saveFile
            //
            this.saveFile.OverwritePrompt = false;
            //
            // sgLabelPin
            //
            this.sgLabelPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.sgLabelPin.HelpLink = null;
            this.sgLabelPin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLabelPin.Label = "Bedienung nach der Eingabe mit PIN sperren";
            this.sgLabelPin.Location = new System.Drawing.Point(16, 304);
            this.sgLabelPin.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelPin.MeasValueStatusSymbolInfo = "";
            this.sgLabelPin.Name = "sgLabelPin";
            this.sgLabelPin.Size = new System.Drawing.Size(512, 24);
            this.sgLabelPin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelPin.TabIndex = 66;
            this.sgLabelPin.ToolTip = null;
            this.sgLabelPin.ToolTipStatus = null;
            //
            // sgLabelParam
            //
            this.sgLabelParam.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.sgLabelParam.HelpLink = null;
            this.sgLabelParam.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLabelParam.Label = "Sicherung der Geräteparametrierung erstellen?";
            this.sgLabelParam.Location = new System.Drawing.Point(16, 80);
            this.sgLabelParam.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelParam.MeasValueStatusSymbolInfo = "";
            this.sgLabelParam.Name = "sgLabelParam";
            this.sgLabelParam.Size = new System.Drawing.Size(512, 24);
            this.sgLabelParam.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelParam.TabIndex = 67;
            this.sgLabelParam.ToolTip = null;
            this.sgLabelParam.ToolTipStatus = null;
            //
            // sgLabelDoku
            //
            this.sgLabelDoku.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
            this.sgLabelDoku.HelpLink = null;
            this.sgLabelDoku.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLabelDoku.Label = "Gerätedokumentation erstellen?";
            this.sgLabelDoku.Location = new System.Drawing.Point(16, 192);
            this.sgLabelDoku.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelDoku.MeasValueStatusSymbolInfo = "";
            this.sgLabelDoku.Name = "sgLabelDoku";
            this.sgLabelDoku.Size = new System.Drawing.Size(512, 24);
            this.sgLabelDoku.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelDoku.TabIndex = 68;
            this.sgLabelDoku.ToolTip = null;
            this.sgLabelDoku.ToolTipStatus = null;
            //
            // pinInput1
            //
            this.pinInput1.Location = new System.Drawing.Point(192, 160);
            this.pinInput1.Name = "pinInput1";
            this.pinInput1.Size = new System.Drawing.Size(328, 208);
            this.pinInput1.TabIndex = 71;
            this.pinInput1.Visible = false;
            this.pinInput1.PinInputAction += new GuiBase.PinInput.PinInputActionDelegate(this.pinInput1_PinInputAction);
            //
            // AdditionalPageFmcw
            //
            this.BackColor = System.Drawing.Color.White;
            this.Name = "AdditionalPageFmcw";
            this.Size = new System.Drawing.Size(800, 568);
            this.Resize += new System.EventHandler(this.AdditionalPage_Resize);
            this.panelPicture.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code
        #region virtual methods
        /// <summary>
        /// Validate the user inputs.
        /// Has to be overridden by the certain assistant page.
        /// </summary>
        public override bool ValidatePage()
        {
          
            // sets the Navigator buttons to the default value!
            this.navigator.BlockStepForward = false;

            // When the upload state equals 1, the change counters are reset before the variables
            // are serialized, so the offline data sent below already carries the reset counters.
            if( this.arg.Variables.UploadState == 1 )
              ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.ResetChangeCounters(arg);
      
            string xmlresult = "";
            // Sends the whole serialized variable set as offline data. The page validates as true
            // whatever the action returns.
            this.onAction("SetOfflineData", arg.Variables.Serialize(), ref xmlresult);
      
            return true;
        }
        #endregion virtual methods

        #region virtual methods of the library class 
        /// <summary>
        /// Initialize the page.
        /// </summary>
        protected override bool initPage()
        {
            labelHeader.Text = "Quick Setup VEGAFLEX 80 (Zusätzliche Einstellungen)";

            this.panelHeader.Visible = true;
            this.panelHeader.BackColor = SystemColors.Control;

            // The edit panel is hidden and given zero height, and the picture panel fills the
            // page, so every control on this page sits in panelPicture.
            this.panelEdit.Visible = false;

            panelPicture.Dock = DockStyle.Fill;
            panelPicture.BackColor = Color.White;
            this.panelEdit.Height = 0;


            // The navigator must be a SetupAssiNavigatorFmcw. Otherwise this cast, and the ones on
            // the next line, throw InvalidCastException.
            maxSteps = (((SetupAssiNavigatorFmcw)navigator).MaxStep);

            this.InitProgressInfo(maxSteps, (((SetupAssiNavigatorFmcw)navigator).CurrentStep), (((SetupAssiNavigatorFmcw)navigator).CurrentPageInfo));
            // The same progress redraw runs again from AdditionalPage_Resize, so the progress
            // display follows the page size.
            this.showProgressStep();

            // The PIN control starts from the current integer value of the "Pin" variable.
            pinInput1.Initialize(arg.Dictionary, arg.Context, arg.Variables.GetVariable("Pin").ValueInt);

            // Every designer text on the labels, notes and buttons is replaced here by dictionary
            // texts, so the designer strings are never shown once the page is initialized.
            sgLabelHeader.Label = arg.Dictionary.Text("kai_sId_120206_104303");
            sgButtonPin.Label = arg.Dictionary.Text("kai_sId_120206_104115");
            sgButtonPin.ButtonText = arg.Dictionary.Text("kai_sId_120224_113157");
            sgNotePin.Label = arg.Dictionary.Text("kai_sId_120217_162523");
            sgButtonParam.Label = arg.Dictionary.Text("kai_sId_120206_104351");
            sgButtonParam.ButtonText = arg.Dictionary.Text("kai_sId_120116_144207");
            sgNoteParam.Label = arg.Dictionary.Text("kai_sId_120217_163053");
            sgButtonDoku.Label = arg.Dictionary.Text("kai_sId_120206_104452");
            sgButtonDoku.ButtonText = arg.Dictionary.Text("kai_sId_120116_144207");
            sgNoteDoku.Label = arg.Dictionary.Text("kai_sId_140307_102530");
            sgLabelPin.Label = arg.Dictionary.Text("kai_sId_120206_104115");
            sgLabelParam.Label = arg.Dictionary.Text("kai_sId_120206_104351");
            sgLabelDoku.Label = arg.Dictionary.Text("kai_sId_120206_104452");

            // The documentation button stays usable only when the licence value equals 1.
            if (arg.Context.DtmLicence != 1)
                sgButtonDoku.Enabled = false;

            return true;
        }

        private void AdditionalPage_Resize(object sender, EventArgs e)
        {
            showProgressStep();
        }

        /// <summary>
        /// Dispatches on the job type of a CommServiceResult and ignores every other message type.
        /// Each path returns "1".
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            if (messageData is ZALVAREN.EddDtmSuite.Runtime.CommServiceResult)
            {
                ZALVAREN.EddDtmSuite.Runtime.CommServiceResult cr = (messageData as ZALVAREN.EddDtmSuite.Runtime.CommServiceResult);

                // Results of both job types go through the same addFunction logic, so either job
                // can trigger the save dialog or the curve request.
                if ((cr.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.uploadGui.ToString())
                  || (cr.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.falseSignalCurveBlob.ToString()))
                {
                    if (cr.Success == 1)
                    {
                        if (addFunction == "saveParam")
                        {
                            // test if client is operating in private dialog mode
                            if (!arg.Context.PrivateDialogEnabled)
                            {
                                // Without private dialog mode no file dialog may be opened, so a
                                // message is shown and the backup stops here.
                                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26"));
                                return "1";
                            }
                            // The file name is cleared so the dialog starts empty. The extension
                            // and filter come from the context; for example, an extension "abc"
                            // gives the filter "DTM-Datafile|*.abc".
                            saveFile.FileName = "";
                            saveFile.DefaultExt = arg.Context.ExportFileExtension;
                            saveFile.Filter = "DTM-Datafile|*." + arg.Context.ExportFileExtension;
                            DialogResult aRes = this.saveFile.ShowDialog();
                            // The file is written only when the user confirms with a non-empty
                            // name. The data viewer export runs only if SaveExportFile succeeded,
                            // and it passes false here, while the documentation path below passes
                            // true.
                            if (saveFile.FileName != "" && aRes == DialogResult.OK)
                            {
                                if (this.SaveExportFile(saveFile.FileName))
                                    DtmFunctions.ExportRecordToDataViewer(this.arg.Context, this.arg.Dictionary, saveFile.FileName, false);
                            }
                        }
                        else if (addFunction == "echocurve")
                        {
                            // Requests the device curves with the echo curve, echoes and
                            // detection-curve info flags all set. The deviceCurves branch below
                            // then uses the exportDocumentPath chosen before this request.
                            string result = "";
                            DtmLibrary.RequestEchoCurvesP3 p = new DtmLibrary.RequestEchoCurvesP3();
                            p.EchoCurveUpload = true;
                            p.EchosUpload = true;
                            p.DetectionCurveInfoUpload = true;
                            this.onAction("DeviceCurves", p.SerializeXml(), ref result);
                        }
                    }
                    else // Upload failed
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("lena_sId_248"));
                }
                else if (cr.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.lockingP3.ToString())
                {
                    if (cr.Success == 1)
                    {
                        // After a successful lock, all three action buttons are disabled and
                        // stepping back or cancelling is blocked, so the wizard can only move
                        // forward. onDataChanged reports the change.
                        arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("kai_sId_120522_134039"));
                        sgButtonPin.Enabled = false;
                        sgButtonParam.Enabled = false;
                        sgButtonDoku.Enabled = false;
                        navigator.BlockStepBack = true;
                        navigator.BlockStepCancel = true;
                        onDataChanged();
                    }
                    else
                        arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("kai_sId_120522_135008"));
                }
                else if (cr.JobType == ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.deviceCurves.ToString())
                {
                  // test if client is operating in private dialog mode
                  if (!arg.Context.PrivateDialogEnabled) 
                  { 
                    // The same private-dialog guard as in the backup path. Without it, the viewer
                    // and file steps below would not run.
                    arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26")); 
                    return "1"; 
                  } 

                  // import echo curve
                  ZALVAREN.EddDtmSuite.Runtime.EchoShot es;
                  // Any exception while deserializing or importing the echo shot is swallowed. The
                  // documentation is then still generated, using whatever the variables already
                  // held.
                  try 
                  {
                    // SpecificData is treated as an XML string. AddEchoCurveData is called with
                    // isFlex false, so the non-flex curve items are read.
                    if(cr.SpecificData != null)
                    {
                      es = ZALVAREN.EddDtmSuite.Runtime.EchoShot.DeSerializeXml((string)cr.SpecificData);
                      if(es != null)
                        AddEchoCurveData(es, false);
                    }
                  } 
                  catch {}

                  // Looks up the function set registered for the context's function namespace; it
                  // prepares print data before the documentation is built.
                  DtmLibrary.DtmMethodsBase inst = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

                  // prepare data image
                  string imageJobResult = "";
                  inst.PrintPreparation(arg, imageJobResult);

                  // get transactions
                  DeviceDescription.Transactions transaction = VariableHandling.LoadTransactionData(arg.Context.DeviceTypeId, arg.Context); /*data transactions*/

                  ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation.Documentation doku;
                  // The documentation reads arg.Variables, which now holds the curve data stored
                  // by AddEchoCurveData. A failure to save to exportDocumentPath or to start the
                  // viewer only shows a message; the record export below still runs.
                  doku = new DeviceDocumentation.Documentation(arg.Variables, arg.ParameterList, transaction, arg.Context, arg.Dictionary, imageJobResult);
                  // generate doku file, start viewer, and show file
                  if (!doku.StartViewerAndSaveDocument(exportDocumentPath))
                    arg.Context.SpecificFunctionContext.FdtInfoBox("Printing DTM failed");

                  // export measurement data record
                  string recordfilename = System.IO.Path.GetTempFileName();
                  // GetTempFileName creates an empty file under a unique name. That file is
                  // deleted and the export extension is appended, so the record goes to a fresh
                  // path such as "tmp1A.tmp.abc".
                  if (System.IO.File.Exists(recordfilename))
                    System.IO.File.Delete(recordfilename);
                  recordfilename += "." + arg.Context.ExportFileExtension;
                  if (this.SaveExportFile(recordfilename))
                    DtmFunctions.ExportRecordToDataViewer(this.arg.Context, this.arg.Dictionary, recordfilename, true);
                }
            }
            // Also reached for unhandled job types and for non-result messages.
            return "1";
        }
        #endregion virtual methods of the library class

        #region eventHandler
        /// <summary>
        /// Eventhandler of sgButtonParam
        /// upload params and open save file dialog
        /// </summary>
        private void sgButtonParam_Click(object sender, EventArgs e)
        {
          // test if client is operating in private dialog mode
          if (!arg.Context.PrivateDialogEnabled) { arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26")); return; } 

          // Uploads with two load options separated by a semicolon. addFunction marks the result
          // as one that should open the parameter save dialog.
          string result = "";
          base.onAction("Upload", "LoadComparisonCurve;LoadFalseSignalCurveBlob", ref result);
          addFunction = "saveParam";
        }

        /// <summary>
        /// Eventhandler of sgButtonDoku
        /// upload echo curve and create doku pdf
        /// </summary>
        private void sgButtonDoku_Click(object sender, EventArgs e)
        {
          // test if client is operating in private dialog mode
          if (!arg.Context.PrivateDialogEnabled) { arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("26")); return; } 

          // Reconfigures the shared dialog for PDF. Its filter and default extension stay set
          // until the backup path overwrites them.
          this.saveFile.DefaultExt = "pdf";
          this.saveFile.Filter = "PDF (*.pdf)|*.pdf";

          DateTime t = DateTime.Now;

          // The default name has the form "<serial>_DeviceSetup_YYYY-MM-DD_hh-mm-ss", built from
          // zero-padded parts of the current local time.
          string basepath = arg.Variables.GetVariable("Serialnumber").ValueStr + "_DeviceSetup_" + t.Year.ToString("0000") + "-" + t.Month.ToString("00") + "-" + t.Day.ToString("00") + "_" + t.Hour.ToString("00") + "-" + t.Minute.ToString("00") + "-" + t.Second.ToString("00");

          this.saveFile.FileName = basepath + ".pdf";

          DialogResult result = this.saveFile.ShowDialog();
          // Cancelling or leaving the name empty returns before any upload, so no curve request
          // follows.
          if (saveFile.FileName != "" && result == DialogResult.OK)
            exportDocumentPath = saveFile.FileName;  
          else
            return;

          string xmlresult = "";
                     
          // The namespace must resolve to a P3Functions instance, or this cast throws
          // InvalidCastException.
          DtmLibrary.P3Functions inst = (DtmLibrary.P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

          string xmlvar = inst.GetParNameEchoStorageComparisonEchoCurveTime_s();

          // The variable whose name P3Functions supplies is set to "0" and marked as fully loaded
          // before the comparison-curve upload starts.
          arg.Variables.GetVariable(xmlvar).ValueStr = "0";
          arg.Variables.GetVariable(xmlvar).Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

          // Uploads only the comparison curve. addFunction set to "echocurve" makes its result
          // trigger the device-curve request in CallbackMessage.
          base.onAction("Upload", "LoadComparisonCurve", ref xmlresult);
          addFunction = "echocurve";
        }

        /// <summary>
        /// Only shows the PIN overlay; the lock itself runs when the overlay raises PinInputAction.
        /// </summary>
        private void sgButtonPin_Click(object sender, EventArgs e)
        {
            pinInput1.Visible = true;
        }

        /// <summary>
        /// Stores the entered PIN in the "Pin" variable and sends a lockNotSil lock request built
        /// from it. Any result other than "1" shows the failure text. The PIN button is disabled in
        /// either case, and the success handling happens in the lockingP3 branch of
        /// CallbackMessage.
        /// </summary>
        private void pinInput1_PinInputAction(string pin)
        {
            string xmlresult = "";
            arg.Variables.GetVariable("Pin").ValueStr = pin;
            DtmLibrary.SilFunctions.Actions action = DtmLibrary.SilFunctions.Actions.lockNotSil;
            base.onAction("LockUnlock", DtmLibrary.SilFunctions.GetLockActionXml(action, arg.Variables.GetVariable("Pin").ValueStr), ref xmlresult);
            if (xmlresult != "1")
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("kai_sId_120522_135008"));
            sgButtonPin.Enabled = false;
        }

        #endregion eventHandler

        #region local methods
        /// <summary>
        /// Copies items of an echo shot into instance variables, skipping any variable that does
        /// not exist. Curve strings are the shot's date followed by "#" and then each field
        /// followed by "#". A non-flex shot gives "date#echo#detection#raw#", and a missing item
        /// leaves its field empty, e.g. "date##detection#raw#".
        /// </summary>
        private void AddEchoCurveData(ZALVAREN.EddDtmSuite.Runtime.EchoShot es, bool isFlex)
        {
          bool addData = true;

          // The false-signal curve is stored whatever addData later becomes.
          ZALVAREN.EddDtmSuite.Runtime.CurveDataP3 cd = (ZALVAREN.EddDtmSuite.Runtime.CurveDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.FalseSignalCurveP3);
          if (cd != null && this.arg.Variables.Variables["FalseSignalSuppression"] != null)
            this.arg.Variables.Variables["FalseSignalSuppression"].ValueStr = cd.Serialize();
        
          if(this.arg.Variables.Variables["EchoCurve"] != null)
          {
            string curveStr = es.DateValue.ToString() + "#";

            // In the flex branch, addData becomes true only if the raw volt curve is present. If
            // it is missing, EchoCurve, EchoCurvePercent, EchoData and EchoCurveAddData all keep
            // their previous values. In the non-flex branch, and when EchoCurve does not exist,
            // addData stays true.
            if(isFlex)
            {
              addData=false;
              cd = (ZALVAREN.EddDtmSuite.Runtime.CurveDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.RawCurveP3Volt);
              if (cd != null)
              {
                  curveStr += cd.Serialize("3");
                  addData=true;
              }
              curveStr += "#";

              cd = (ZALVAREN.EddDtmSuite.Runtime.CurveDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.DetectionCurveDataFlexP3);
              if (cd != null)
                  curveStr += cd.Serialize("3");
              curveStr += "#";
            }
            else
            {
              cd = (ZALVAREN.EddDtmSuite.Runtime.CurveDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.EchoCurveP3);
              if (cd != null)
                  curveStr += cd.Serialize("3");
              curveStr += "#";

              cd = (ZALVAREN.EddDtmSuite.Runtime.CurveDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.DetectionCurveP3);
              if (cd != null)
                  curveStr += cd.Serialize("3");
              curveStr += "#";

              cd = (ZALVAREN.EddDtmSuite.Runtime.CurveDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.RawCurveP3);
              if (cd != null)
                  curveStr += cd.Serialize("3");
              curveStr += "#";
            }

            if (addData)
            {
              this.arg.Variables.Variables["EchoCurve"].ValueStr = curveStr;
              this.arg.Variables.Variables["EchoCurve"].Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
          }

          if(addData)
          {
            if (this.arg.Variables.Variables["EchoCurvePercent"] != null)
              this.arg.Variables.Variables["EchoCurvePercent"].ValueDbl = DtmMethodsBase.DoubleParse(es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.Percent).ToString());

            if(this.arg.Variables.Variables["EchoData"] != null)
            {
              // Uses the same layout as the curve string: "date#echoes#falseSignals#", with an
              // empty field for each missing item.
              string dataStr = es.DateValue.ToString() + "#";

              ZALVAREN.EddDtmSuite.Runtime.EchosDataP3 des = (ZALVAREN.EddDtmSuite.Runtime.EchosDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.EchosP3);
              if (des != null)
                dataStr += des.Serialize();
              dataStr += "#";
  
              ZALVAREN.EddDtmSuite.Runtime.FalseSignalsDataP3 dfsd = (ZALVAREN.EddDtmSuite.Runtime.FalseSignalsDataP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.FalseSignalsP3);
              if (dfsd != null)
                dataStr += dfsd.Serialize();
              dataStr += "#";
              
              this.arg.Variables.Variables["EchoData"].ValueStr = dataStr;
              this.arg.Variables.Variables["EchoData"].Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }

            if(this.arg.Variables.Variables["EchoCurveAddData"] != null)
            {
              // The type of the additional-information item depends on isFlex. If the item is
              // absent, the variable keeps its previous value.
              if(isFlex)
              {
                ZALVAREN.EddDtmSuite.Runtime.AdditionalInformationEchoCurveP3Flex aid = (ZALVAREN.EddDtmSuite.Runtime.AdditionalInformationEchoCurveP3Flex)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3);
                if (aid != null)
                {
                  string dataStr = aid.Serialize();
                  
                  this.arg.Variables.Variables["EchoCurveAddData"].ValueStr = dataStr;
                  this.arg.Variables.Variables["EchoCurveAddData"].Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                }
              }
              else
              {
                ZALVAREN.EddDtmSuite.Runtime.AdditionalInformationEchoCurveP3 aid = (ZALVAREN.EddDtmSuite.Runtime.AdditionalInformationEchoCurveP3)es.GetItemData((int)ZALVAREN.EddDtmSuite.Runtime.EchoShot.EchoShotItems.AdditionalInformationEchoCurve);
                if (aid != null)
                {
                  string dataStr = aid.Serialize();
                  
                  this.arg.Variables.Variables["EchoCurveAddData"].ValueStr = dataStr;
                  this.arg.Variables.Variables["EchoCurveAddData"].Status = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                }
              }
            }
          }
        }

        /// <summary>
        /// Serializes all variables and rewrites a utf-16 encoding declaration to the UTF-8 body
        /// name, so the XML declaration matches the UTF-8 file written below. An existing file is
        /// overwritten. Any exception shows a message with the file name and returns false, which
        /// callers use to skip the data viewer export.
        /// </summary>
        private bool SaveExportFile(string filename)
        {
            bool success = false;
            System.Text.Encoding utf = System.Text.Encoding.UTF8;

            string result = arg.Variables.Serialize();
            if (result.IndexOf("encoding=\"utf-16\"") >= 0)
                result = result.Replace("encoding=\"utf-16\"", "encoding=\"" + utf.BodyName + "\"");

            try
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(filename, false, utf);
                sw.Write(result);
                sw.Close();
                success = true;
            }
            catch
            {
                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("118", filename));
            }
            return success;
        }
        #endregion local methods
    }
}
