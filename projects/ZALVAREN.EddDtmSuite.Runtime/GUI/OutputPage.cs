/*
 * Drives one wizard page that edits a device's current-output settings: loop current mode, output
 * variable, minimum and maximum current, and fault behaviour. The four dynamic variable
 * assignments are shown read-only. initPage lays out the rows, binds each list to a named device
 * parameter, refreshes from the values already held, and then asks the base page to upload a
 * page-reduced parameter list. Upload results reach CallbackMessage, which refreshes the lists and
 * redraws the current diagram, while each value-change handler sets downloadRequired and redraws.
 * When the wizard calls StartAsynchronousAction on a changed page, the serialized instance data is
 * downloaded, and CallbackMessage reports that job's outcome through onAsyncActionFinished.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using ZALVAREN.EddDtmSuite.sgControls;

    /// <summary>
    /// Quick-setup wizard page for the output signal. Values are read from the device when the page
    /// opens, and changes are written back when the wizard moves on.
    /// </summary>
    public class OutputPage : AssistentPageBase
    {
        /// <summary>
        /// Set by every value-change handler and never cleared on this page. Once any value
        /// changes, each later StartAsynchronousAction downloads again.
        /// </summary>
        private bool downloadRequired;
        private sgDropdownListAssistent sgDropdownListMinCurrent;
        private sgDropdownListAssistent sgDropdownListMaxCurrent;
        private sgDropdownListAssistent sgDropdownListOutputMode;
        private sgDropdownListAssistent sgDropdownListOutputValue;
        private sgDropdownListAssistent sgDropdownListFalse;
        private sgLabel sgLabelValue;
        /// <summary>
        /// The SV list, like PV, TV and QV, is disabled in both initPage and updateControls, and is
        /// visible only while the mode id is 0.
        /// </summary>
        private sgDropdownListAssistent sgDropdownListSV;
        private sgDropdownListAssistent sgDropdownListPV;
        private sgDropdownListAssistent sgDropdownListTV;
        private sgDropdownListAssistent sgDropdownListQV;
        /// <summary>
        /// The designer image loaded from resources is replaced when initPage calls showInfo.
        /// </summary>
        private PictureBox pictureBoxCurrent;
        private sgLabel sgLabelHeader;
        private System.ComponentModel.IContainer components = null;
        internal static int marginLeft = 30;
        private sgNote sgNoteOutputInfo;
        private sgLabel sgLabelCurrentOutput;
        /// <summary>
        /// Replaced on every showInfo call, so only the generator for the latest diagram is held.
        /// </summary>
        private PictureGenerator pictGen;

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, and the base page then
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// No device values or texts are read here; initPage loads the labels, bindings and values.
        /// </summary>
        public OutputPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the controls and adds them to the inherited picture panel. Each SetChildIndex(…,
        /// 0) moves one control to the front in turn, so the last one set, the current-output
        /// label, ends on top. Every label set here is overwritten later: row labels in initPage
        /// and the note text in updateControls. initPage also moves the value label and the PV to
        /// QV rows away from these designer positions.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(OutputPage));
            this.sgLabelValue = new sgLabel();
            this.sgDropdownListOutputMode = new sgDropdownListAssistent();
            this.sgDropdownListOutputValue = new sgDropdownListAssistent();
            this.sgDropdownListMinCurrent = new sgDropdownListAssistent();
            this.sgDropdownListMaxCurrent = new sgDropdownListAssistent();
            this.sgDropdownListFalse = new sgDropdownListAssistent();
            this.sgDropdownListSV = new sgDropdownListAssistent();
            this.sgDropdownListPV = new sgDropdownListAssistent();
            this.sgDropdownListTV = new sgDropdownListAssistent();
            this.sgDropdownListQV = new sgDropdownListAssistent();
            this.pictureBoxCurrent = new PictureBox();
            this.sgLabelHeader = new sgLabel();
            this.sgNoteOutputInfo = new sgNote();
            this.sgLabelCurrentOutput = new sgLabel();
            this.panelPicture.SuspendLayout();
            this.panelHeader.SuspendLayout();
            base.SuspendLayout();
            base.panelPicture.Controls.Add(this.sgLabelCurrentOutput);
            base.panelPicture.Controls.Add(this.pictureBoxCurrent);
            base.panelPicture.Controls.Add(this.sgLabelHeader);
            base.panelPicture.Controls.Add(this.sgDropdownListQV);
            base.panelPicture.Controls.Add(this.sgDropdownListTV);
            base.panelPicture.Controls.Add(this.sgDropdownListSV);
            base.panelPicture.Controls.Add(this.sgDropdownListPV);
            base.panelPicture.Controls.Add(this.sgDropdownListOutputValue);
            base.panelPicture.Controls.Add(this.sgDropdownListOutputMode);
            base.panelPicture.Controls.Add(this.sgLabelValue);
            base.panelPicture.Controls.Add(this.sgDropdownListFalse);
            base.panelPicture.Controls.Add(this.sgDropdownListMaxCurrent);
            base.panelPicture.Controls.Add(this.sgDropdownListMinCurrent);
            base.panelPicture.Controls.Add(this.sgNoteOutputInfo);
            base.panelPicture.Name = "panelPicture";
            base.panelPicture.Size = new System.Drawing.Size(0x340, 680);
            base.panelPicture.Controls.SetChildIndex(this.sgNoteOutputInfo, 0);
            base.panelPicture.Controls.SetChildIndex(base.vvoProgressBar1, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListMinCurrent, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListMaxCurrent, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListFalse, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgLabelValue, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListOutputMode, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListOutputValue, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListPV, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListSV, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListTV, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgDropdownListQV, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
            base.panelPicture.Controls.SetChildIndex(this.pictureBoxCurrent, 0);
            base.panelPicture.Controls.SetChildIndex(this.sgLabelCurrentOutput, 0);
            base.panelEdit.Location = new System.Drawing.Point(0, 0x2c8);
            base.panelEdit.Name = "panelEdit";
            base.panelEdit.Size = new System.Drawing.Size(0x340, 0x10);
            base.panelHeader.Name = "panelHeader";
            base.panelHeader.Size = new System.Drawing.Size(0x340, 0x20);
            base.labelHeader.Name = "labelHeader";
            base.lblHdInfo.Name = "lblHdInfo";
            base.vvoProgressBar1.Name = "vvoProgressBar1";
            base.vvoProgressBar1.Size = new System.Drawing.Size(0x340, 0x24);
            this.sgLabelValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
            this.sgLabelValue.HelpLink = null;
            this.sgLabelValue.Indent = Indent.Normal;
            this.sgLabelValue.Label = "Ausgangsgröße";
            this.sgLabelValue.Location = new System.Drawing.Point(8, 0x170);
            this.sgLabelValue.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgLabelValue.MeasValueStatusSymbolInfo = "";
            this.sgLabelValue.Name = "sgLabelValue";
            this.sgLabelValue.Size = new System.Drawing.Size(520, 0x18);
            this.sgLabelValue.State = State.Normal;
            this.sgLabelValue.TabIndex = 0;
            this.sgLabelValue.ToolTip = null;
            this.sgLabelValue.ToolTipStatus = null;
            this.sgDropdownListOutputMode.CurrentValue = null;
            this.sgDropdownListOutputMode.CurrentValueId = -1;
            this.sgDropdownListOutputMode.EditSize = EditSize.Normal;
            this.sgDropdownListOutputMode.HelpLink = null;
            this.sgDropdownListOutputMode.Indent = Indent.Normal;
            this.sgDropdownListOutputMode.Label = "Ausgangsmode";
            this.sgDropdownListOutputMode.Location = new System.Drawing.Point(8, 0x58);
            this.sgDropdownListOutputMode.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListOutputMode.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListOutputMode.Name = "sgDropdownListOutputMode";
            this.sgDropdownListOutputMode.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListOutputMode.Sorted = false;
            this.sgDropdownListOutputMode.State = State.Normal;
            this.sgDropdownListOutputMode.TabIndex = 1;
            this.sgDropdownListOutputMode.ToolTip = null;
            this.sgDropdownListOutputMode.ToolTipStatus = null;
            this.sgDropdownListOutputMode.ValueChanged += new EventHandler(this.sgDropdownListOutputMode_ValueChanged);
            this.sgDropdownListOutputValue.CurrentValue = null;
            this.sgDropdownListOutputValue.CurrentValueId = -1;
            this.sgDropdownListOutputValue.EditSize = EditSize.Normal;
            this.sgDropdownListOutputValue.HelpLink = null;
            this.sgDropdownListOutputValue.Indent = Indent.Normal;
            this.sgDropdownListOutputValue.Label = "Ausgangsgröße";
            this.sgDropdownListOutputValue.Location = new System.Drawing.Point(8, 120);
            this.sgDropdownListOutputValue.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListOutputValue.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListOutputValue.Name = "sgDropdownListOutputValue";
            this.sgDropdownListOutputValue.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListOutputValue.Sorted = false;
            this.sgDropdownListOutputValue.State = State.Normal;
            this.sgDropdownListOutputValue.TabIndex = 9;
            this.sgDropdownListOutputValue.ToolTip = null;
            this.sgDropdownListOutputValue.ToolTipStatus = null;
            this.sgDropdownListOutputValue.ValueChanged += new EventHandler(this.sgDropdownListOutputValue_ValueChanged);
            this.sgDropdownListMinCurrent.CurrentValue = null;
            this.sgDropdownListMinCurrent.CurrentValueId = -1;
            this.sgDropdownListMinCurrent.EditSize = EditSize.Normal;
            this.sgDropdownListMinCurrent.HelpLink = null;
            this.sgDropdownListMinCurrent.Indent = Indent.Normal;
            this.sgDropdownListMinCurrent.Label = "Min.-Strom";
            this.sgDropdownListMinCurrent.Location = new System.Drawing.Point(8, 0x110);
            this.sgDropdownListMinCurrent.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListMinCurrent.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListMinCurrent.Name = "sgDropdownListMinCurrent";
            this.sgDropdownListMinCurrent.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListMinCurrent.Sorted = false;
            this.sgDropdownListMinCurrent.State = State.Normal;
            this.sgDropdownListMinCurrent.TabIndex = 11;
            this.sgDropdownListMinCurrent.ToolTip = null;
            this.sgDropdownListMinCurrent.ToolTipStatus = null;
            this.sgDropdownListMinCurrent.ValueChanged += new EventHandler(this.sgDropdownListMinCurrent_ValueChanged);
            this.sgDropdownListMaxCurrent.CurrentValue = null;
            this.sgDropdownListMaxCurrent.CurrentValueId = -1;
            this.sgDropdownListMaxCurrent.EditSize = EditSize.Normal;
            this.sgDropdownListMaxCurrent.HelpLink = null;
            this.sgDropdownListMaxCurrent.Indent = Indent.Normal;
            this.sgDropdownListMaxCurrent.Label = "Max.-Strom";
            this.sgDropdownListMaxCurrent.Location = new System.Drawing.Point(8, 0x130);
            this.sgDropdownListMaxCurrent.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListMaxCurrent.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListMaxCurrent.Name = "sgDropdownListMaxCurrent";
            this.sgDropdownListMaxCurrent.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListMaxCurrent.Sorted = false;
            this.sgDropdownListMaxCurrent.State = State.Normal;
            this.sgDropdownListMaxCurrent.TabIndex = 12;
            this.sgDropdownListMaxCurrent.ToolTip = null;
            this.sgDropdownListMaxCurrent.ToolTipStatus = null;
            this.sgDropdownListMaxCurrent.ValueChanged += new EventHandler(this.sgDropdownListMaxCurrent_ValueChanged);
            this.sgDropdownListFalse.CurrentValue = null;
            this.sgDropdownListFalse.CurrentValueId = -1;
            this.sgDropdownListFalse.EditSize = EditSize.Normal;
            this.sgDropdownListFalse.HelpLink = null;
            this.sgDropdownListFalse.Indent = Indent.Normal;
            this.sgDropdownListFalse.Label = "Verhalten bei Störung";
            this.sgDropdownListFalse.Location = new System.Drawing.Point(8, 240);
            this.sgDropdownListFalse.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListFalse.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListFalse.Name = "sgDropdownListFalse";
            this.sgDropdownListFalse.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListFalse.Sorted = false;
            this.sgDropdownListFalse.State = State.Normal;
            this.sgDropdownListFalse.TabIndex = 0xe;
            this.sgDropdownListFalse.ToolTip = null;
            this.sgDropdownListFalse.ToolTipStatus = null;
            this.sgDropdownListFalse.ValueChanged += new EventHandler(this.sgDropdownListFalse_ValueChanged);
            this.sgDropdownListSV.CurrentValue = null;
            this.sgDropdownListSV.CurrentValueId = -1;
            this.sgDropdownListSV.EditSize = EditSize.Normal;
            this.sgDropdownListSV.HelpLink = null;
            this.sgDropdownListSV.Indent = Indent.Right;
            this.sgDropdownListSV.Label = "Zweiter HART-Wert (SV)";
            this.sgDropdownListSV.Location = new System.Drawing.Point(8, 0x1c0);
            this.sgDropdownListSV.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListSV.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListSV.Name = "sgDropdownListSV";
            this.sgDropdownListSV.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListSV.Sorted = false;
            this.sgDropdownListSV.State = State.Normal;
            this.sgDropdownListSV.TabIndex = 0x10;
            this.sgDropdownListSV.ToolTip = null;
            this.sgDropdownListSV.ToolTipStatus = null;
            this.sgDropdownListPV.CurrentValue = null;
            this.sgDropdownListPV.CurrentValueId = -1;
            this.sgDropdownListPV.EditSize = EditSize.Normal;
            this.sgDropdownListPV.HelpLink = null;
            this.sgDropdownListPV.Indent = Indent.Right;
            this.sgDropdownListPV.Label = "Erster HART-Wert (PV)";
            this.sgDropdownListPV.Location = new System.Drawing.Point(8, 0x1a0);
            this.sgDropdownListPV.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListPV.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListPV.Name = "sgDropdownListPV";
            this.sgDropdownListPV.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListPV.Sorted = false;
            this.sgDropdownListPV.State = State.Normal;
            this.sgDropdownListPV.TabIndex = 15;
            this.sgDropdownListPV.ToolTip = null;
            this.sgDropdownListPV.ToolTipStatus = null;
            this.sgDropdownListTV.CurrentValue = null;
            this.sgDropdownListTV.CurrentValueId = -1;
            this.sgDropdownListTV.EditSize = EditSize.Normal;
            this.sgDropdownListTV.HelpLink = null;
            this.sgDropdownListTV.Indent = Indent.Right;
            this.sgDropdownListTV.Label = "Dritter HART-Wert (TV)";
            this.sgDropdownListTV.Location = new System.Drawing.Point(8, 480);
            this.sgDropdownListTV.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListTV.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListTV.Name = "sgDropdownListTV";
            this.sgDropdownListTV.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListTV.Sorted = false;
            this.sgDropdownListTV.State = State.Normal;
            this.sgDropdownListTV.TabIndex = 0x11;
            this.sgDropdownListTV.ToolTip = null;
            this.sgDropdownListTV.ToolTipStatus = null;
            this.sgDropdownListQV.CurrentValue = null;
            this.sgDropdownListQV.CurrentValueId = -1;
            this.sgDropdownListQV.EditSize = EditSize.Normal;
            this.sgDropdownListQV.HelpLink = null;
            this.sgDropdownListQV.Indent = Indent.Right;
            this.sgDropdownListQV.Label = "Vierter HART-Wert (QV)";
            this.sgDropdownListQV.Location = new System.Drawing.Point(8, 0x200);
            this.sgDropdownListQV.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListQV.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListQV.Name = "sgDropdownListQV";
            this.sgDropdownListQV.Size = new System.Drawing.Size(520, 0x18);
            this.sgDropdownListQV.Sorted = false;
            this.sgDropdownListQV.State = State.Normal;
            this.sgDropdownListQV.TabIndex = 0x12;
            this.sgDropdownListQV.ToolTip = null;
            this.sgDropdownListQV.ToolTipStatus = null;
            this.pictureBoxCurrent.Image = (Image) manager.GetObject("pictureBoxCurrent.Image");
            this.pictureBoxCurrent.Location = new System.Drawing.Point(0x200, 0xb0);
            this.pictureBoxCurrent.Name = "pictureBoxCurrent";
            this.pictureBoxCurrent.Size = new System.Drawing.Size(0x178, 200);
            this.pictureBoxCurrent.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBoxCurrent.TabIndex = 0x13;
            this.pictureBoxCurrent.TabStop = false;
            this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
            this.sgLabelHeader.HelpLink = null;
            this.sgLabelHeader.Indent = Indent.Left;
            this.sgLabelHeader.Label = "Einstellung Ausgangssignal";
            this.sgLabelHeader.Location = new System.Drawing.Point(8, 0x30);
            this.sgLabelHeader.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
            this.sgLabelHeader.Name = "sgLabelHeader";
            this.sgLabelHeader.Size = new System.Drawing.Size(0x238, 0x18);
            this.sgLabelHeader.State = State.Normal;
            this.sgLabelHeader.TabIndex = 40;
            this.sgLabelHeader.ToolTip = null;
            this.sgLabelHeader.ToolTipStatus = null;
            this.sgNoteOutputInfo.ErrorTypes = ErrorType.Note;
            this.sgNoteOutputInfo.HelpLink = null;
            this.sgNoteOutputInfo.Indent = Indent.Right;
            this.sgNoteOutputInfo.Label = "Die gewählte Ausgangsgröße wird gleichzeitig der HART Variable PV zugewiesen.";
            this.sgNoteOutputInfo.Location = new System.Drawing.Point(8, 0x98);
            this.sgNoteOutputInfo.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgNoteOutputInfo.MeasValueStatusSymbolInfo = "";
            this.sgNoteOutputInfo.Name = "sgNoteOutputInfo";
            this.sgNoteOutputInfo.Size = new System.Drawing.Size(0x238, 0x30);
            this.sgNoteOutputInfo.State = State.Normal;
            this.sgNoteOutputInfo.TabIndex = 0x29;
            this.sgNoteOutputInfo.ToolTip = null;
            this.sgNoteOutputInfo.ToolTipStatus = null;
            this.sgLabelCurrentOutput.HelpLink = null;
            this.sgLabelCurrentOutput.Indent = Indent.Normal;
            this.sgLabelCurrentOutput.Label = "Stromausgang 2";
            this.sgLabelCurrentOutput.Location = new System.Drawing.Point(8, 0xd0);
            this.sgLabelCurrentOutput.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgLabelCurrentOutput.MeasValueStatusSymbolInfo = "";
            this.sgLabelCurrentOutput.Name = "sgLabelCurrentOutput";
            this.sgLabelCurrentOutput.Size = new System.Drawing.Size(520, 0x18);
            this.sgLabelCurrentOutput.State = State.Normal;
            this.sgLabelCurrentOutput.TabIndex = 0x43;
            this.sgLabelCurrentOutput.ToolTip = null;
            this.sgLabelCurrentOutput.ToolTipStatus = null;
            base.BackColor = Color.White;
            base.Name = "OutputPage";
            base.Size = new System.Drawing.Size(0x340, 0x2d8);
            base.Resize += new EventHandler(this.OutputPage_Resize);
            this.panelPicture.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Never blocks the next step, and no values are checked here.
        /// </summary>
        public override bool ValidatePage()
        {
            base.navigator.BlockStepForward = false;
            return true;
        }

        /// <summary>
        /// Setup runs in order: header and panels, progress info, labels, row positions, parameter
        /// bindings, a first refresh, and the upload request. The bindings come before
        /// updateControls, which reads the mode list's CurrentValueId to choose the visible rows.
        /// Every path that does not throw returns true.
        /// </summary>
        protected override bool initPage()
        {
            // This header is fixed text and is not taken from the dictionary like the row labels
            // below.
            this.labelHeader.Text = "Quick Setup VEGAFLEX 80 (Einstellung Ausgangssignal)";
            this.panelHeader.Visible = true;
            this.panelHeader.BackColor = SystemColors.Control;
            this.panelEdit.Visible = false;
            this.panelPicture.Dock = DockStyle.Fill;
            this.panelPicture.BackColor = Color.White;
            // The edit panel is hidden and given no height so the picture panel can fill the page.
            this.panelEdit.Height = 0;
            // The navigator must be a SetupAssiNavigator. Otherwise each as-cast yields null and
            // this line throws.
            base.InitProgressInfo((this.navigator as SetupAssiNavigator).MaxStep, (this.navigator as SetupAssiNavigator).CurrentStep, (this.navigator as SetupAssiNavigator).CurrentPageInfo);
            base.showProgressStep();
            this.arg.AssistantMode = true;
            this.sgLabelHeader.Label = this.arg.Dictionary.Text("jdoe_sId_120105_145001");
            this.sgDropdownListOutputMode.Label = this.arg.Dictionary.Text("jdoe_sId_120105_145107");
            this.sgDropdownListOutputValue.Label = this.arg.Dictionary.Text("jdoe_sId_120105_145203");
            this.sgLabelCurrentOutput.Label = this.arg.Dictionary.Text("3502") + ":";
            this.sgDropdownListMinCurrent.Label = this.arg.Dictionary.Text("3571");
            this.sgDropdownListMaxCurrent.Label = this.arg.Dictionary.Text("3574");
            this.sgDropdownListFalse.Label = this.arg.Dictionary.Text("3562");
            // Uses the same text as the output-variable list, because in mode 0 this label takes
            // that list's slot while the list is hidden.
            this.sgLabelValue.Label = this.arg.Dictionary.Text("jdoe_sId_120105_145203");
            this.sgDropdownListPV.Label = this.arg.Dictionary.Text("jdoe_sId_120116_162819");
            this.sgDropdownListSV.Label = this.arg.Dictionary.Text("jdoe_sId_120116_162908");
            this.sgDropdownListTV.Label = this.arg.Dictionary.Text("jdoe_sId_120116_162943");
            this.sgDropdownListQV.Label = this.arg.Dictionary.Text("jdoe_sId_120116_163009");
            // Disabled before binding; updateControls disables them again after each refresh.
            this.sgDropdownListPV.Enabled = false;
            this.sgDropdownListSV.Enabled = false;
            this.sgDropdownListTV.Enabled = false;
            this.sgDropdownListQV.Enabled = false;
            // Stacks rows with an 8 px gap. With the designer sizes, mode Top 88 + 24 + 8 = 120,
            // which is the output variable's slot. The label takes that slot, and only one of the
            // two is visible at a time.
            this.sgLabelValue.Top = this.sgDropdownListOutputMode.Top + this.sgDropdownListOutputMode.Height+8;
            // With the designer sizes, the PV row starts at 304 + 24 + 8 = 336, and SV, TV and QV
            // follow at 368, 400 and 432.
            this.sgDropdownListPV.Top = this.sgDropdownListMaxCurrent.Top + this.sgDropdownListMaxCurrent.Height+8;
            this.sgDropdownListSV.Top = this.sgDropdownListPV.Top + this.sgDropdownListPV.Height+8;
            this.sgDropdownListTV.Top = this.sgDropdownListSV.Top + this.sgDropdownListSV.Height+8;
            this.sgDropdownListQV.Top = this.sgDropdownListTV.Top + this.sgDropdownListTV.Height+8;
            // Each string names the device parameter that the list is bound to through arg.
            this.sgDropdownListOutputMode.Initialize("LoopCurrentMode", this.arg);
            // Bound to the same parameter as the PV list, which matches the note that the chosen
            // output variable also becomes PV.
            this.sgDropdownListOutputValue.Initialize("DeviceVariableCodeForPV", this.arg);
            this.sgDropdownListMinCurrent.Initialize("MainCurrentOutput_Configuration_MinCurrent", this.arg);
            this.sgDropdownListMaxCurrent.Initialize("MainCurrentOutput_Configuration_MaxCurrent", this.arg);
            this.sgDropdownListFalse.Initialize("MainCurrentOutput_Configuration_ErrorCurrentType", this.arg);
            this.sgDropdownListPV.Initialize("DeviceVariableCodeForPV", this.arg);
            this.sgDropdownListSV.Initialize("DeviceVariableCodeForSV", this.arg);
            this.sgDropdownListTV.Initialize("DeviceVariableCodeForTV", this.arg);
            this.sgDropdownListQV.Initialize("DeviceVariableCodeForQV", this.arg);
            // Shows the values already held first. A successful upload later refreshes them
            // through CallbackMessage.
            this.updateControls();
            this.showInfo();
            // Without communication, the page shows only the values already held and requests no
            // upload.
            if (this.arg.Context.CommunicationPossible)
            {
                // This is a direct cast, so a function set of another type throws
                // InvalidCastException instead of yielding null.
                P3Functions functionsByNamespace = (P3Functions) DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
                string result = "";
                // Besides the parameters bound to lists, the list names gradient type and
                // additional electronics type, and no list on this page shows either.
                string paramList = "MainCurrentOutput_Configuration_GradientType,MainCurrentOutput_Configuration_MinCurrent,MainCurrentOutput_Configuration_MaxCurrent,MainCurrentOutput_Configuration_ErrorCurrentType,LoopCurrentMode";
                paramList = paramList + ",DeviceVariableCodeForPV,DeviceVariableCodeForSV,DeviceVariableCodeForTV,DeviceVariableCodeForQV,DeviceConfig_AdditionalElectronicsType";
                // The reduced list may come back empty, and then no upload is started.
                paramList = functionsByNamespace.ParameterListForPage(paramList, this.arg.Variables, this.arg.ParameterList, true);
                if (paramList != "")
                {
                    // The returned result is not checked here; CallbackMessage handles the upload
                    // job's outcome.
                    base.onAction("UploadPage", paramList, ref result);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns "1" whether the job succeeded or not. Failures are only shown as a message box.
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            // Any message whose data is not a CommServiceResult is ignored but still answered with
            // "1".
            if (messageData is CommServiceResult)
            {
                CommServiceResult result = messageData as CommServiceResult;
                // Upload and UploadNonSync are handled alike, so the page refreshes after either.
                if ((result.JobType == CommJob.JobTypes.uploadGui.ToString()) || (result.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString()))
                {
                    // Only a Success of exactly 1 counts as success, so every other value takes
                    // the failure branch.
                    if (result.Success == 1)
                    {
                        this.updateControls();
                        this.showInfo();
                    }
                    else
                    {
                        // The same dictionary message is shown for failed uploads and downloads,
                        // and after a failed upload no refresh happens, so the lists keep their
                        // earlier values.
                        this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("msmith_sId_248"));
                    }
                }
                // Checked separately from the upload branch; since the job type names differ, a
                // result matches at most one branch.
                if (result.JobType == CommJob.JobTypes.downloadGui.ToString())
                {
                    if (result.Success == 1)
                    {
                        // A successful download reports the asynchronous action as finished.
                        base.onAsyncActionFinished(true);
                    }
                    else
                    {
                        this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("msmith_sId_248"));
                        // Reports the asynchronous action as finished with false after the message
                        // box is closed.
                        base.onAsyncActionFinished(false);
                    }
                }
            }
            return "1";
        }

        /// <summary>
        /// Returns true only when a download was requested and onAction reported "1". It returns
        /// false when nothing changed or communication is not possible.
        /// </summary>
        public override bool StartAsynchronousAction()
        {
            // Stays empty unless onAction fills it, so a skipped download makes the method return
            // false.
            string result = "";
            if (this.downloadRequired && this.arg.Context.CommunicationPossible)
            {
                // The serialized instance data carries all variables, and DownloadAll is false.
                DownloadRequestInfo info = new DownloadRequestInfo {
                    InstanceDataXml = this.arg.Variables.Serialize(),
                    DownloadAll = false,
                    SynchronizedMode = false
                };
                // The immediate result decides the return value, and the download's outcome is
                // handled separately when CallbackMessage receives the downloadGui job.
                base.onAction("Download", info.Serialize(), ref result);
            }
            return (result == "1");
        }

        /// <summary>
        /// Calls UpdateValue on all nine lists, then sets enabled state, visibility and note text
        /// from the loop current mode list.
        /// </summary>
        private void updateControls()
        {
            this.sgDropdownListOutputMode.UpdateValue();
            this.sgDropdownListOutputValue.UpdateValue();
            this.sgDropdownListMinCurrent.UpdateValue();
            this.sgDropdownListMaxCurrent.UpdateValue();
            this.sgDropdownListFalse.UpdateValue();
            this.sgDropdownListPV.UpdateValue();
            this.sgDropdownListSV.UpdateValue();
            this.sgDropdownListTV.UpdateValue();
            this.sgDropdownListQV.UpdateValue();
            // These are re-disabled on every refresh, so only the output variable, min and max
            // current, and fault behaviour stay editable here.
            this.sgDropdownListOutputMode.Enabled = false;
            this.sgDropdownListPV.Enabled = false;
            this.sgDropdownListSV.Enabled = false;
            this.sgDropdownListTV.Enabled = false;
            this.sgDropdownListQV.Enabled = false;
            // Mode id 0 shows the read-only PV to QV list and hides the current diagram, the
            // output variable choice and the current-output label. Any other id shows the opposite
            // set.
            if (this.sgDropdownListOutputMode.CurrentValueId == 0)
            {
                // The note text changes with the mode, and after construction it is set only here.
                this.sgNoteOutputInfo.Label = this.arg.Dictionary.Text("jdoe_sId_120116_162131");
                this.sgLabelValue.Visible = true;
                this.pictureBoxCurrent.Visible = false;
                this.sgDropdownListOutputValue.Visible = false;
                this.sgLabelCurrentOutput.Visible = false;
                this.sgDropdownListPV.Visible = true;
                this.sgDropdownListSV.Visible = true;
                this.sgDropdownListTV.Visible = true;
                this.sgDropdownListQV.Visible = true;
            }
            else
            {
                this.sgNoteOutputInfo.Label = this.arg.Dictionary.Text("jdoe_sId_120109_100127");
                this.pictureBoxCurrent.Visible = true;
                this.sgLabelValue.Visible = false;
                this.sgDropdownListOutputValue.Visible = true;
                this.sgLabelCurrentOutput.Visible = true;
                this.sgDropdownListPV.Visible = false;
                this.sgDropdownListSV.Visible = false;
                this.sgDropdownListTV.Visible = false;
                this.sgDropdownListQV.Visible = false;
            }
        }

        /// <summary>
        /// Builds a new picture generator on every call from the current variables, so each change
        /// redraws the current diagram.
        /// </summary>
        private void showInfo()
        {
            this.pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorStromFlexP3");
            // Bitmaps are read from the Bitmaps folder under the context's DtmPath, and the
            // generator receives the current variables, the view settings, the dictionary and the
            // context.
            this.pictGen.Initialize(this.arg.Context.DtmPath + @"\Bitmaps\", this.viewSettings, this.arg.Variables, 0, this.arg.Dictionary, this.arg.Context);
            this.pictureBoxCurrent.Image = this.pictGen.GetPicture("");
        }

        /// <summary>
        /// OnValueChanged runs first so the refresh below happens after the control has handled its
        /// own change. A mode change also needs updateControls because it switches which rows are
        /// visible.
        /// </summary>
        private void sgDropdownListOutputMode_ValueChanged(object sender, EventArgs e)
        {
            this.sgDropdownListOutputMode.OnValueChanged();
            this.downloadRequired = true;
            this.updateControls();
            this.showInfo();
        }

        /// <summary>
        /// The progress display is redrawn so it follows the page size.
        /// </summary>
        private void OutputPage_Resize(object sender, EventArgs e)
        {
            base.showProgressStep();
        }

        /// <summary>
        /// Unlike the mode handler, this skips updateControls, because row visibility depends only
        /// on the mode id.
        /// </summary>
        private void sgDropdownListMinCurrent_ValueChanged(object sender, EventArgs e)
        {
            this.sgDropdownListMinCurrent.OnValueChanged();
            this.downloadRequired = true;
            this.showInfo();
        }

        /// <summary>
        /// Same pattern as the min-current handler: let the list handle its change, set the page as
        /// changed, then redraw the diagram.
        /// </summary>
        private void sgDropdownListMaxCurrent_ValueChanged(object sender, EventArgs e)
        {
            this.sgDropdownListMaxCurrent.OnValueChanged();
            this.downloadRequired = true;
            this.showInfo();
        }

        /// <summary>
        /// Fault behaviour also changes only the diagram and the pending download, so no visibility
        /// refresh is needed.
        /// </summary>
        private void sgDropdownListFalse_ValueChanged(object sender, EventArgs e)
        {
            this.sgDropdownListFalse.OnValueChanged();
            this.downloadRequired = true;
            this.showInfo();
        }

        /// <summary>
        /// The output variable shares its parameter with the disabled PV list. That list is
        /// refreshed only on the next updateControls, which runs after a mode change or a
        /// successful upload.
        /// </summary>
        private void sgDropdownListOutputValue_ValueChanged(object sender, EventArgs e)
        {
            this.sgDropdownListOutputValue.OnValueChanged();
            this.downloadRequired = true;
            this.showInfo();
        }
    }
}
