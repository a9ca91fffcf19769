/*
 * Shows a device's level adjustment on a wizard page, and for interface applications the interface
 * distance too. For HART devices it also shows the fault current behaviour and a read-only mA
 * mapping. initPage binds the controls to instance variables, sets labels and visibility, and
 * requests an upload. A successful uploadGui result in CallbackMessage refreshes the controls and
 * the picture and starts timer1. Its single tick requests dynamic values, which CallbackMessage
 * writes into the distance boxes. Edits set downloadRequired, which StartAsynchronousAction uses
 * to choose between a download and storing an echo curve.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using System.Xml;
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
    using ZALVAREN.EddDtmSuite.Runtime.Variables;
    using ZALVAREN.EddDtmSuite.sgControls;

    public class AdjustmentInterfacePage : AssistentPageBase
    {
        /// <summary>
        /// Starts false and is set to true only by the five ValueChanged handlers; nothing on this
        /// page sets it back to false.
        /// </summary>
        private bool downloadRequired;
        /// <summary>
        /// Set once in initPage and read by updateControls, showCurrentMinMax and the upload name
        /// list, so it must be assigned before any of them runs.
        /// </summary>
        private bool isHART;
        private sgDropdownListAssistent sgDropdownListFalse;
        private sgLabel sgLabelCurrentOutput;
        private sgLabel sgLabelHeader;
        private sgLabel sgLabelLevel;
        private sgNote sgNoteInterfaceAbgleich;
        private sgTextBoxAssistent sgTextBoxCurrentMax;
        private sgTextBoxAssistent sgTextBoxCurrentMin;
        private sgTextBoxAssistent sgTextBoxInterfacePhysicalValue;
        private sgTextBoxAssistent sgTextBoxLevelCorMax;
        private sgTextBoxAssistent sgTextBoxLevelCorMin;
        private sgTextBoxAssistent sgTextBoxLevelMax;
        private sgTextBoxAssistent sgTextBoxLevelMin;
        private sgTextBoxAssistent sgTextBoxPhysicalValue;
        /// <summary>
        /// Replaced by a fresh generator on every showInfo call; it is not reused between calls.
        /// </summary>
        private PictureGenerator pictGen;
        private IContainer components;
        private PictureBox pictureBoxAdjLevel;
        /// <summary>
        /// Measured-value variable names filled in initPage; timer1_Tick builds its request from
        /// them and CallbackMessage looks up the answer by the same names, so both places stay in
        /// step only through these fields.
        /// </summary>
        private string parNameInterfaceMW, parNameInterfaceMWStatus, parNameInterfaceMWUnit, parNameMW, parNameMWStatus, parNameMWUnit;
        /// <summary>
        /// Owned by components; it is enabled only after a successful upload and disabled again in
        /// its own tick.
        /// </summary>
        private Timer timer1;
        internal static int marginLeft = 30;

        /// <summary>
        /// The designer container owns the timer, so disposing it also stops and releases timer1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // Runs on both paths, including when disposing is false and the container is left
            // alone.
            base.Dispose(disposing);
        }

        public AdjustmentInterfacePage()
        {
            // Only builds and places the controls; texts, bindings and visibility depend on arg
            // and navigator and are set later by initPage.
            InitializeComponent();
        }

        /// <summary>
        /// The designer labels are replaced with dictionary texts in initPage. All controls are put
        /// at child index 0 in turn, so the last one set ends up at the front.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ResourceManager resources = new ResourceManager(typeof(AdjustmentInterfacePage));
            this.pictureBoxAdjLevel = new PictureBox();
            this.sgLabelLevel = new sgLabel();
            this.sgLabelHeader = new sgLabel();
            this.sgNoteInterfaceAbgleich = new sgNote();
            this.sgTextBoxLevelMax = new sgTextBoxAssistent();
            this.sgTextBoxLevelCorMax = new sgTextBoxAssistent();
            this.sgTextBoxLevelCorMin = new sgTextBoxAssistent();
            this.sgTextBoxLevelMin = new sgTextBoxAssistent();
            this.sgTextBoxPhysicalValue = new sgTextBoxAssistent();
            this.sgLabelCurrentOutput = new sgLabel();
            this.sgDropdownListFalse = new sgDropdownListAssistent();
            this.sgTextBoxCurrentMax = new sgTextBoxAssistent();
            this.sgTextBoxCurrentMin = new sgTextBoxAssistent();
            this.sgTextBoxInterfacePhysicalValue = new sgTextBoxAssistent();
            this.timer1 = new Timer(this.components);
            this.panelPicture.SuspendLayout();
            this.panelPicture.Controls.Add(this.sgTextBoxInterfacePhysicalValue);
            this.panelPicture.Controls.Add(this.sgTextBoxCurrentMin);
            this.panelPicture.Controls.Add(this.sgTextBoxCurrentMax);
            this.panelPicture.Controls.Add(this.sgLabelCurrentOutput);
            this.panelPicture.Controls.Add(this.sgDropdownListFalse);
            this.panelPicture.Controls.Add(this.sgTextBoxPhysicalValue);
            this.panelPicture.Controls.Add(this.sgTextBoxLevelCorMin);
            this.panelPicture.Controls.Add(this.sgTextBoxLevelMin);
            this.panelPicture.Controls.Add(this.sgTextBoxLevelCorMax);
            this.panelPicture.Controls.Add(this.sgTextBoxLevelMax);
            this.panelPicture.Controls.Add(this.sgNoteInterfaceAbgleich);
            this.panelPicture.Controls.Add(this.sgLabelHeader);
            this.panelPicture.Controls.Add(this.sgLabelLevel);
            this.panelPicture.Controls.Add(this.pictureBoxAdjLevel);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new Size(0x338, 0x238);
            this.panelPicture.Controls.SetChildIndex(this.pictureBoxAdjLevel, 0);
            this.panelPicture.Controls.SetChildIndex(base.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelLevel, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNoteInterfaceAbgleich, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxLevelMax, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxLevelCorMax, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxLevelMin, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxLevelCorMin, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxPhysicalValue, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgDropdownListFalse, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelCurrentOutput, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxCurrentMax, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxCurrentMin, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxInterfacePhysicalValue, 0);
            this.panelEdit.Location = new Point(0, 0x258);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new Size(0x338, 0x10);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new Size(0x338, 0x20);
            this.labelHeader.Name = "labelHeader";
            this.lblHdInfo.Name = "lblHdInfo";
            base.vvoProgressBar1.Name = "vvoProgressBar1";
            base.vvoProgressBar1.Size = new Size(0x338, 0x24);
            this.pictureBoxAdjLevel.Image = (Image)resources.GetObject("pictureBoxAdjLevel.Image");
            this.pictureBoxAdjLevel.Location = new Point(0x10c, 0xe0);
            this.pictureBoxAdjLevel.Name = "pictureBoxAdjLevel";
            this.pictureBoxAdjLevel.Size = new Size(450, 190);
            this.pictureBoxAdjLevel.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBoxAdjLevel.TabIndex = 0x2b;
            this.pictureBoxAdjLevel.TabStop = false;
            this.sgLabelLevel.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sgLabelLevel.HelpLink = null;
            this.sgLabelLevel.Indent = Indent.Normal;
            this.sgLabelLevel.Label = "Abgleich";
            this.sgLabelLevel.Location = new Point(8, 0x88);
            this.sgLabelLevel.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgLabelLevel.MeasValueStatusSymbolInfo = "";
            this.sgLabelLevel.Name = "sgLabelLevel";
            this.sgLabelLevel.Size = new Size(0x220, 0x18);
            this.sgLabelLevel.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelLevel.TabIndex = 0x33;
            this.sgLabelLevel.ToolTip = null;
            this.sgLabelLevel.ToolTipStatus = null;
            this.sgLabelHeader.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sgLabelHeader.HelpLink = null;
            this.sgLabelHeader.Indent = Indent.Left;
            this.sgLabelHeader.Label = "Abgleich";
            this.sgLabelHeader.Location = new Point(8, 0x30);
            this.sgLabelHeader.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
            this.sgLabelHeader.Name = "sgLabelHeader";
            this.sgLabelHeader.Size = new Size(0x328, 0x18);
            this.sgLabelHeader.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelHeader.TabIndex = 0x37;
            this.sgLabelHeader.ToolTip = null;
            this.sgLabelHeader.ToolTipStatus = null;
            this.sgNoteInterfaceAbgleich.ErrorTypes = ErrorType.None;
            this.sgNoteInterfaceAbgleich.HelpLink = null;
            this.sgNoteInterfaceAbgleich.Indent = Indent.Left;
            this.sgNoteInterfaceAbgleich.Label = "Der angegebene Wert bezieht sich auf die Distanz";
            this.sgNoteInterfaceAbgleich.Location = new Point(8, 80);
            this.sgNoteInterfaceAbgleich.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgNoteInterfaceAbgleich.MeasValueStatusSymbolInfo = "";
            this.sgNoteInterfaceAbgleich.Name = "sgNoteInterfaceAbgleich";
            this.sgNoteInterfaceAbgleich.Size = new Size(848, 0x30);
            this.sgNoteInterfaceAbgleich.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNoteInterfaceAbgleich.TabIndex = 62;
            this.sgNoteInterfaceAbgleich.ToolTip = null;
            this.sgNoteInterfaceAbgleich.ToolTipStatus = null;
            this.sgTextBoxLevelMax.CurrentUnit = "";
            this.sgTextBoxLevelMax.CurrentValue = null;
            this.sgTextBoxLevelMax.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxLevelMax.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxLevelMax.FormatInfo = 0;
            this.sgTextBoxLevelMax.HelpLink = null;
            this.sgTextBoxLevelMax.Indent = Indent.Left;
            this.sgTextBoxLevelMax.Label = "Max.-Abgleich";
            this.sgTextBoxLevelMax.Location = new Point(0x30, 0x100);
            this.sgTextBoxLevelMax.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxLevelMax.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxLevelMax.Name = "sgTextBoxLevelMax";
            this.sgTextBoxLevelMax.Readonly = false;
            this.sgTextBoxLevelMax.Size = new Size(0x160, 0x18);
            this.sgTextBoxLevelMax.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxLevelMax.TabIndex = 0x3f;
            this.sgTextBoxLevelMax.ToolTip = null;
            this.sgTextBoxLevelMax.ToolTipStatus = null;
            this.sgTextBoxLevelMax.ValueForeColor = SystemColors.ControlText;
            this.sgTextBoxLevelMax.ValueChanged += new EventHandler(this.sgTextBoxLevelMax_ValueChanged);
            this.sgTextBoxLevelCorMax.CurrentUnit = "";
            this.sgTextBoxLevelCorMax.CurrentValue = null;
            this.sgTextBoxLevelCorMax.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxLevelCorMax.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxLevelCorMax.FormatInfo = 0;
            this.sgTextBoxLevelCorMax.HelpLink = null;
            this.sgTextBoxLevelCorMax.Indent = Indent.Left;
            this.sgTextBoxLevelCorMax.Label = "entspricht";
            this.sgTextBoxLevelCorMax.Location = new Point(0x30, 0x118);
            this.sgTextBoxLevelCorMax.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxLevelCorMax.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxLevelCorMax.Name = "sgTextBoxLevelCorMax";
            this.sgTextBoxLevelCorMax.Readonly = false;
            this.sgTextBoxLevelCorMax.Size = new Size(0x160, 0x18);
            this.sgTextBoxLevelCorMax.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxLevelCorMax.TabIndex = 0x40;
            this.sgTextBoxLevelCorMax.ToolTip = null;
            this.sgTextBoxLevelCorMax.ToolTipStatus = null;
            this.sgTextBoxLevelCorMax.ValueForeColor = SystemColors.ControlText;
            this.sgTextBoxLevelCorMax.ValueChanged += new EventHandler(this.sgTextBoxLevelCorMax_ValueChanged);
            this.sgTextBoxLevelCorMin.CurrentUnit = "";
            this.sgTextBoxLevelCorMin.CurrentValue = null;
            this.sgTextBoxLevelCorMin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxLevelCorMin.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxLevelCorMin.FormatInfo = 0;
            this.sgTextBoxLevelCorMin.HelpLink = null;
            this.sgTextBoxLevelCorMin.Indent = Indent.Left;
            this.sgTextBoxLevelCorMin.Label = "entspricht";
            this.sgTextBoxLevelCorMin.Location = new Point(0x30, 0x170);
            this.sgTextBoxLevelCorMin.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxLevelCorMin.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxLevelCorMin.Name = "sgTextBoxLevelCorMin";
            this.sgTextBoxLevelCorMin.Readonly = false;
            this.sgTextBoxLevelCorMin.Size = new Size(0x160, 0x18);
            this.sgTextBoxLevelCorMin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxLevelCorMin.TabIndex = 0x42;
            this.sgTextBoxLevelCorMin.ToolTip = null;
            this.sgTextBoxLevelCorMin.ToolTipStatus = null;
            this.sgTextBoxLevelCorMin.ValueForeColor = SystemColors.ControlText;
            this.sgTextBoxLevelCorMin.ValueChanged += new EventHandler(this.sgTextBoxLevelCorMin_ValueChanged);
            this.sgTextBoxLevelMin.CurrentUnit = "";
            this.sgTextBoxLevelMin.CurrentValue = null;
            this.sgTextBoxLevelMin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxLevelMin.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxLevelMin.FormatInfo = 0;
            this.sgTextBoxLevelMin.HelpLink = null;
            this.sgTextBoxLevelMin.Indent = Indent.Left;
            this.sgTextBoxLevelMin.Label = "Max.-Abgleich";
            this.sgTextBoxLevelMin.Location = new Point(0x30, 0x158);
            this.sgTextBoxLevelMin.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxLevelMin.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxLevelMin.Name = "sgTextBoxLevelMin";
            this.sgTextBoxLevelMin.Readonly = false;
            this.sgTextBoxLevelMin.Size = new Size(0x160, 0x18);
            this.sgTextBoxLevelMin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxLevelMin.TabIndex = 0x41;
            this.sgTextBoxLevelMin.ToolTip = null;
            this.sgTextBoxLevelMin.ToolTipStatus = null;
            this.sgTextBoxLevelMin.ValueForeColor = SystemColors.ControlText;
            this.sgTextBoxLevelMin.ValueChanged += new EventHandler(this.sgTextBoxLevelMin_ValueChanged);
            this.sgTextBoxPhysicalValue.CurrentUnit = "";
            this.sgTextBoxPhysicalValue.CurrentValue = "";
            this.sgTextBoxPhysicalValue.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxPhysicalValue.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxPhysicalValue.FormatInfo = 0;
            this.sgTextBoxPhysicalValue.HelpLink = null;
            this.sgTextBoxPhysicalValue.Indent = Indent.Left;
            this.sgTextBoxPhysicalValue.Label = "Distanz zum Füllstand";
            this.sgTextBoxPhysicalValue.Location = new Point(0x30, 0xb0);
            this.sgTextBoxPhysicalValue.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxPhysicalValue.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxPhysicalValue.Name = "sgTextBoxPhysicalValue";
            this.sgTextBoxPhysicalValue.Readonly = false;
            this.sgTextBoxPhysicalValue.Size = new Size(0x160, 0x18);
            this.sgTextBoxPhysicalValue.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxPhysicalValue.TabIndex = 0x4d;
            this.sgTextBoxPhysicalValue.ToolTip = null;
            this.sgTextBoxPhysicalValue.ToolTipStatus = null;
            this.sgTextBoxPhysicalValue.ValueForeColor = SystemColors.ControlText;
            this.sgLabelCurrentOutput.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sgLabelCurrentOutput.HelpLink = null;
            this.sgLabelCurrentOutput.Indent = Indent.Normal;
            this.sgLabelCurrentOutput.Label = "Stromausgang";
            this.sgLabelCurrentOutput.Location = new Point(8, 0x1b8);
            this.sgLabelCurrentOutput.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgLabelCurrentOutput.MeasValueStatusSymbolInfo = "";
            this.sgLabelCurrentOutput.Name = "sgLabelCurrentOutput";
            this.sgLabelCurrentOutput.Size = new Size(0x208, 0x18);
            this.sgLabelCurrentOutput.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelCurrentOutput.TabIndex = 0x4f;
            this.sgLabelCurrentOutput.ToolTip = null;
            this.sgLabelCurrentOutput.ToolTipStatus = null;
            this.sgDropdownListFalse.CurrentValue = null;
            this.sgDropdownListFalse.CurrentValueId = -1;
            this.sgDropdownListFalse.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgDropdownListFalse.HelpLink = null;
            this.sgDropdownListFalse.Indent = Indent.Left;
            this.sgDropdownListFalse.Label = "Verhalten bei Störung";
            this.sgDropdownListFalse.Location = new Point(0x30, 0x1d8);
            this.sgDropdownListFalse.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgDropdownListFalse.MeasValueStatusSymbolInfo = "";
            this.sgDropdownListFalse.Name = "sgDropdownListFalse";
            this.sgDropdownListFalse.Size = new Size(0x178, 0x18);
            this.sgDropdownListFalse.Sorted = false;
            this.sgDropdownListFalse.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgDropdownListFalse.TabIndex = 0x4e;
            this.sgDropdownListFalse.ToolTip = null;
            this.sgDropdownListFalse.ToolTipStatus = null;
            this.sgDropdownListFalse.ValueChanged += new EventHandler(this.sgDropdownListFalse_ValueChanged);
            this.sgTextBoxCurrentMax.CurrentUnit = "mA";
            this.sgTextBoxCurrentMax.CurrentValue = null;
            this.sgTextBoxCurrentMax.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxCurrentMax.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxCurrentMax.FormatInfo = 0;
            this.sgTextBoxCurrentMax.HelpLink = null;
            this.sgTextBoxCurrentMax.Indent = Indent.Left;
            this.sgTextBoxCurrentMax.Label = "100% entspricht";
            this.sgTextBoxCurrentMax.Location = new Point(0x30, 0x130);
            this.sgTextBoxCurrentMax.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxCurrentMax.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxCurrentMax.Name = "sgTextBoxCurrentMax";
            this.sgTextBoxCurrentMax.Readonly = true;
            this.sgTextBoxCurrentMax.Size = new Size(0x160, 0x18);
            this.sgTextBoxCurrentMax.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxCurrentMax.TabIndex = 0x50;
            this.sgTextBoxCurrentMax.ToolTip = null;
            this.sgTextBoxCurrentMax.ToolTipStatus = null;
            this.sgTextBoxCurrentMax.ValueForeColor = SystemColors.ControlText;
            this.sgTextBoxCurrentMin.CurrentUnit = "mA";
            this.sgTextBoxCurrentMin.CurrentValue = "";
            this.sgTextBoxCurrentMin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxCurrentMin.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxCurrentMin.FormatInfo = 0;
            this.sgTextBoxCurrentMin.HelpLink = null;
            this.sgTextBoxCurrentMin.Indent = Indent.Left;
            this.sgTextBoxCurrentMin.Label = "0% entspricht";
            this.sgTextBoxCurrentMin.Location = new Point(0x30, 0x188);
            this.sgTextBoxCurrentMin.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxCurrentMin.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxCurrentMin.Name = "sgTextBoxCurrentMin";
            this.sgTextBoxCurrentMin.Readonly = true;
            this.sgTextBoxCurrentMin.Size = new Size(0x160, 0x18);
            this.sgTextBoxCurrentMin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxCurrentMin.TabIndex = 0x51;
            this.sgTextBoxCurrentMin.ToolTip = null;
            this.sgTextBoxCurrentMin.ToolTipStatus = null;
            this.sgTextBoxCurrentMin.ValueForeColor = SystemColors.ControlText;
            this.sgTextBoxInterfacePhysicalValue.CurrentUnit = "";
            this.sgTextBoxInterfacePhysicalValue.CurrentValue = "";
            this.sgTextBoxInterfacePhysicalValue.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxInterfacePhysicalValue.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
            this.sgTextBoxInterfacePhysicalValue.FormatInfo = 0;
            this.sgTextBoxInterfacePhysicalValue.HelpLink = null;
            this.sgTextBoxInterfacePhysicalValue.Indent = Indent.Left;
            this.sgTextBoxInterfacePhysicalValue.Label = "Distanz zur Trennschicht";
            this.sgTextBoxInterfacePhysicalValue.Location = new Point(0x30, 200);
            this.sgTextBoxInterfacePhysicalValue.MeasValueStatus = MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxInterfacePhysicalValue.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxInterfacePhysicalValue.Name = "sgTextBoxInterfacePhysicalValue";
            this.sgTextBoxInterfacePhysicalValue.Readonly = false;
            this.sgTextBoxInterfacePhysicalValue.Size = new Size(0x160, 0x18);
            this.sgTextBoxInterfacePhysicalValue.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxInterfacePhysicalValue.TabIndex = 0x52;
            this.sgTextBoxInterfacePhysicalValue.ToolTip = null;
            this.sgTextBoxInterfacePhysicalValue.ToolTipStatus = null;
            this.sgTextBoxInterfacePhysicalValue.ValueForeColor = SystemColors.ControlText;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.BackColor = Color.White;
            base.Name = "AdjustmentInterfacePage";
            base.Size = new Size(0x338, 0x268);
            base.Resize += new EventHandler(this.AdjustmentInterfacePage_Resize);
            this.panelPicture.ResumeLayout(false);
        }

        /// <summary>
        /// Always returns true, so the wizard never stops on this page. Before leaving, if any of
        /// the four level adjustment values lacks Valid status, the interface adjustment takes over
        /// the level values.
        /// </summary>
        public override bool ValidatePage()
        {
            // The forward block is cleared on every call, which matches the constant true result
            // below.
            base.navigator.BlockStepForward = false;
            // The copy runs when at least one of the four level variables has a status other than
            // allDataLoaded; only when all four are fully loaded are the interface values left
            // unchanged.
            if (((base.arg.Variables.GetVariable("Level_AdjustmentData_MaxPercentValue").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) || (base.arg.Variables.GetVariable("Level_AdjustmentData_MinPercentValue").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)) || ((base.arg.Variables.GetVariable("Level_AdjustmentData_MaxPhysicalValue").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) || (base.arg.Variables.GetVariable("Level_AdjustmentData_MinPhysicalValue").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)))
            {
                // The copied values and CommonAdjustment are only marked as changed offline here.
                // They reach the device with a later download, not from this method.
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MaxPercentValue").ValueDbl = base.arg.Variables.GetVariable("Level_AdjustmentData_MaxPercentValue").ValueDbl;
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MinPercentValue").ValueDbl = base.arg.Variables.GetVariable("Level_AdjustmentData_MinPercentValue").ValueDbl;
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MaxPhysicalValue").ValueDbl = base.arg.Variables.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl;
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MinPhysicalValue").ValueDbl = base.arg.Variables.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl;
                // The flags are set after all four values are assigned, so each variable is marked
                // changed with its copied value already in place.
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MaxPercentValue").SetOfflineChanged();
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MinPercentValue").SetOfflineChanged();
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MaxPhysicalValue").SetOfflineChanged();
                base.arg.Variables.GetVariable("Interface_AdjustmentData_MinPhysicalValue").SetOfflineChanged();
                // The value 1 is written together with the copied data, so the common adjustment
                // setting is marked changed in the same step as the values.
                base.arg.Variables.GetVariable("CommonAdjustment_CommonAdjustment").ValueInt = 1;
                base.arg.Variables.GetVariable("CommonAdjustment_CommonAdjustment").SetOfflineChanged();
            }
            // The result does not depend on the branch above.
            return true;
        }

        /// <summary>
        /// The order matters here. The controls are bound to their variables before
        /// updateVisibleControls and showInfo read those variables. The upload is started last, and
        /// its callback refreshes the controls again with the device values.
        /// </summary>
        protected override bool initPage()
        {
            // This header is a fixed string, unlike the labels below, which come from the
            // dictionary.
            this.labelHeader.Text = "Quick Setup VEGAFLEX 80 (Abgleich Trennschicht)";
            this.panelHeader.Visible = true;
            this.panelHeader.BackColor = SystemColors.Control;
            this.panelEdit.Visible = false;
            // The picture panel fills the page because panelEdit is hidden and reduced to zero
            // height.
            this.panelPicture.Dock = DockStyle.Fill;
            this.panelPicture.BackColor = Color.White;
            this.panelEdit.Height = 0;
            // The navigator must be a SetupAssiNavigator; with another type the as-cast yields
            // null and reading MaxStep throws.
            base.InitProgressInfo((this.navigator as SetupAssiNavigator).MaxStep, (this.navigator as SetupAssiNavigator).CurrentStep, (this.navigator as SetupAssiNavigator).CurrentPageInfo);
            base.showProgressStep();
            this.sgLabelLevel.Label = base.arg.Dictionary.Text("3501");
            this.sgTextBoxPhysicalValue.Label = base.arg.Dictionary.Text("userA_sId_120105_151012");
            this.sgTextBoxInterfacePhysicalValue.Label = base.arg.Dictionary.Text("userA_sId_120104_163446");
            // The function namespace must resolve to a P3Functions object, otherwise the cast
            // throws.
            P3Functions functionsByNamespace = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(base.arg.Context.FunctionNameSpace);
            this.isHART = functionsByNamespace.IsHart(base.arg);
            // Value1, Unit1 and Status1 describe the level distance, and Value2, Unit2 and Status2
            // the interface distance; these names are the same on every call.
            this.parNameMW = "Level_PhysicalDistanceAndHeightValues_Value1";
            this.parNameMWUnit = "Level_PhysicalDistanceAndHeightValues_Unit1";
            this.parNameMWStatus = "Level_PhysicalDistanceAndHeightValues_Status1";
            this.parNameInterfaceMW = "Level_PhysicalDistanceAndHeightValues_Value2";
            this.parNameInterfaceMWUnit = "Level_PhysicalDistanceAndHeightValues_Unit2";
            this.parNameInterfaceMWStatus = "Level_PhysicalDistanceAndHeightValues_Status2";
            // Only interface applications show the second distance box; timer1_Tick uses the same
            // test to decide whether the interface names are requested.
            if (functionsByNamespace.IsInterfaceApp(base.arg))
            {
                this.sgLabelHeader.Label = base.arg.Dictionary.Text("userA_sId_120124_130321");
                this.sgNoteInterfaceAbgleich.Label = base.arg.Dictionary.Text("userA_sId_120131_153259");
                this.sgTextBoxInterfacePhysicalValue.Visible = true;
            }
            else
            {
                this.sgLabelHeader.Label = base.arg.Dictionary.Text("userA_sId_120105_151609");
                this.sgNoteInterfaceAbgleich.Label = base.arg.Dictionary.Text("userA_sId_120112_145453");
                this.sgTextBoxInterfacePhysicalValue.Visible = false;
            }
            // Only HART devices have the current output. On other devices the fault current
            // dropdown and the mA boxes are hidden, and updateControls skips the dropdown.
            if (this.isHART)
            {
                // This is the only place the dropdown is bound, which is why updateControls
                // refreshes it only when isHART is true.
                this.sgDropdownListFalse.Initialize("MainCurrentOutput_Configuration_ErrorCurrentType", base.arg);
                this.sgLabelCurrentOutput.Label = base.arg.Dictionary.Text("3502") + ":";
                // The current output label is shown only when CheckHartStandardP3 allows it, while
                // the dropdown stays visible for every HART device.
                this.sgLabelCurrentOutput.Visible = functionsByNamespace.CheckHartStandardP3(base.arg);
                this.sgDropdownListFalse.Label = base.arg.Dictionary.Text("3562");
                this.sgTextBoxCurrentMax.Label = base.arg.Dictionary.Text("e14");
                this.sgTextBoxCurrentMin.Label = base.arg.Dictionary.Text("e15");
                // Relies on isHART, which was set a few lines above, and on the GradientType value
                // already held in the instance data.
                this.showCurrentMinMax();
            }
            else
            {
                // The fault current dropdown and the mA boxes stay hidden for the life of the
                // page, because no later method shows them when isHART is false.
                this.sgDropdownListFalse.Visible = false;
                this.sgLabelCurrentOutput.Visible = false;
                this.sgTextBoxCurrentMax.Visible = false;
                this.sgTextBoxCurrentMin.Visible = false;
            }
            // The boxes must be bound before updateControls calls UpdateValue on them after an
            // upload.
            this.sgTextBoxLevelMax.Initialize("Level_AdjustmentData_MaxPercentValue", base.arg);
            this.sgTextBoxLevelMin.Initialize("Level_AdjustmentData_MinPercentValue", base.arg);
            this.sgTextBoxLevelCorMax.Initialize("Level_AdjustmentData_MaxPhysicalValue", base.arg);
            this.sgTextBoxLevelCorMin.Initialize("Level_AdjustmentData_MinPhysicalValue", base.arg);
            this.sgTextBoxLevelMax.Label = base.arg.Dictionary.Text("e24");
            this.sgTextBoxLevelMin.Label = base.arg.Dictionary.Text("e23");
            this.sgTextBoxLevelCorMax.Label = base.arg.Dictionary.Text("6098");
            this.sgTextBoxLevelCorMin.Label = base.arg.Dictionary.Text("6098");
            // This first pass uses the stored instance values; it runs again after the upload with
            // the device values.
            this.updateVisibleControls();
            this.showInfo();
            // Without communication nothing is uploaded and timer1 never starts, so the distance
            // boxes keep their initial empty values.
            if (base.arg.Context.CommunicationPossible)
            {
                P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(base.arg.Context.FunctionNameSpace);
                string strData = "";
                // Names are comma-separated; each of the following lines appends its group with a
                // leading comma.
                string parameterNames = "DeviceUnit,MediumType,ApplicationTypeLiquids,OverlappedGasPhase,CommonAdjustment_CommonAdjustment";
                parameterNames = parameterNames + ",Level_AdjustmentData_MaxPhysicalValue,Level_AdjustmentData_MaxPercentValue,Level_AdjustmentData_MinPhysicalValue,Level_AdjustmentData_MinPercentValue";
                parameterNames = parameterNames + ",Interface_AdjustmentData_MaxPhysicalValue,Interface_AdjustmentData_MaxPercentValue,Interface_AdjustmentData_MinPhysicalValue,Interface_AdjustmentData_MinPercentValue";
                if (this.isHART)
                {
                    // The trailing comma here joins with the next line, so the list reads
                    // "...MaxRange,MainCurrentOutput_Configuration_ErrorCurrentType,LoopCurrentMode".
                    parameterNames = parameterNames + ",DeviceVariableCodeForPV,AnalogChannel1_AdjustmentConfig_MinRange,AnalogChannel2_AdjustmentConfig_MaxRange,";
                    parameterNames = parameterNames + "MainCurrentOutput_Configuration_ErrorCurrentType,LoopCurrentMode";
                }
                // The full name list is passed through ParameterListForPage before the upload, so
                // only the names it returns are requested from the device.
                parameterNames = functions.ParameterListForPage(parameterNames, base.arg.Variables, base.arg.ParameterList, true);
                // strData is not read afterwards; the page reacts to the upload only when an
                // uploadGui result reaches CallbackMessage.
                base.onAction("UploadPage", parameterNames, ref strData);
            }
            // Returns true whether or not an upload was requested.
            return true;
        }

        /// <summary>
        /// Dispatches results by job type. An Execute result refreshes the two measured distances.
        /// Download and Upload results refresh the bound controls or show an error box.
        /// EchoCurveStorage and AsyncWrite results complete the page's asynchronous action. The
        /// return value is always "1".
        /// </summary>
        public override string CallbackMessage(string messageType, object messageData)
        {
            // Message data of any other type is ignored and the method still returns "1".
            if (messageData is CommServiceResult)
            {
                CommServiceResult result = messageData as CommServiceResult;
                // Job types are matched by comparing strings with the enum names, so a result can
                // match several of the following checks independently.
                if (result.JobType == CommJob.JobTypes.dynamicValues.ToString())
                {
                    // The as-cast gives null if SpecificData is not a CsrDynValues, and calling
                    // GetDynValues on it would then throw.
                    XmlElement dynValues = (result.SpecificData as CsrDynValues).GetDynValues();
                    if (dynValues != null)
                    {
                        // The measured values are found by the variable names set in initPage.
                        // Value1 is the distance to the level and Value2 the distance to the
                        // interface.
                        XmlElement dynValue = (XmlElement) dynValues.SelectSingleNode("DynVal[@name=\"" + this.parNameMW + "\"]");
                        // The XPath selects the first DynVal whose name attribute equals the
                        // variable name, for example
                        // DynVal[@name="Level_PhysicalDistanceAndHeightValues_Value1"].
                        if (dynValue != null)
                        {
                            // valueStrFm holds the value already formatted as text, so no number
                            // formatting happens on this page.
                            this.sgTextBoxPhysicalValue.CurrentValue = dynValue.GetAttribute("valueStrFm");
                        }
                        else
                        {
                            // When the device sends no entry for the distance, "---" is shown and
                            // the previous unit text is left in place.
                            this.sgTextBoxPhysicalValue.CurrentValue = "---";
                        }
                        UnitList unitList = new UnitList(base.arg.Context.TypeData.UnitTableSelection);
                        if (dynValue != null)
                        {
                            // The unit text comes directly from the DynVal entry rather than from
                            // the instance data.
                            string unit = dynValue.GetAttribute("unitStr");
                            this.sgTextBoxPhysicalValue.CurrentUnit = unit;
                        }
                        // For applications that are not interface applications, timer1_Tick does
                        // not request Value2, so this lookup finds nothing and the hidden
                        // interface box receives "---".
                        dynValue = (XmlElement) dynValues.SelectSingleNode("DynVal[@name=\"" + this.parNameInterfaceMW + "\"]");
                        if (dynValue != null)
                        {
                            this.sgTextBoxInterfacePhysicalValue.CurrentValue = dynValue.GetAttribute("valueStrFm");
                        }
                        else
                        {
                            this.sgTextBoxInterfacePhysicalValue.CurrentValue = "---";
                        }
                        unitList = new UnitList(base.arg.Context.TypeData.UnitTableSelection);
                        if (dynValue != null)
                        {
                            string unit = dynValue.GetAttribute("unitStr");
                            this.sgTextBoxInterfacePhysicalValue.CurrentUnit = unit;
                        }
                    }
                }
                // Success is compared with 1, so any other value takes the failure branch below.
                if ((result.JobType == CommJob.JobTypes.downloadGui.ToString()) && (result.Success == 1))
                {
                    this.updateControls();
                    this.showInfo();
                }
                else if (result.JobType == CommJob.JobTypes.downloadGui.ToString())
                {
                    // The same dictionary text is used for failed downloads, uploads and echo
                    // curve storage.
                    base.arg.Context.SpecificFunctionContext.FdtExclamationBox(base.arg.Dictionary.Text("userB_sId_248"));
                }
                // After a successful upload the controls and the picture are refreshed before the
                // timer starts, so the dynamic values arrive after the bound values are already
                // shown.
                if ((result.JobType == CommJob.JobTypes.uploadGui.ToString()) && (result.Success == 1))
                {
                    this.updateControls();
                    this.showInfo();
                    // 0x3e8 is 1000 ms. The tick disables the timer again, so each successful
                    // upload is followed by exactly one request for dynamic values about a second
                    // later.
                    this.timer1.Interval = 0x3e8;
                    this.timer1.Enabled = true;
                }
                else if (result.JobType == CommJob.JobTypes.uploadGui.ToString())
                {
                    base.arg.Context.SpecificFunctionContext.FdtExclamationBox(base.arg.Dictionary.Text("userB_sId_248"));
                }
                // Here onAsyncActionFinished is called only on success; a failed storage shows the
                // box and does not report the action as finished.
                if (result.JobType == CommJob.JobTypes.echoCurveStorage.ToString())
                {
                    if (result.Success == 1)
                    {
                        base.onAsyncActionFinished(true);
                        string returnData = "";
                        XmlDocument document = new XmlDocument();
                        document.LoadXml("<EchoCurveStorage/>");
                        document.DocumentElement.SetAttribute("selection", "StoreComparisonCurve");
                        // This sends the same StoreComparisonCurve request that
                        // StartAsynchronousAction builds, with returnData not read afterwards.
                        base.onAction("EchoCurveStorage", document.OuterXml, ref returnData);
                    }
                    else
                    {
                        base.arg.Context.SpecificFunctionContext.FdtExclamationBox(base.arg.Dictionary.Text("userB_sId_248"));
                    }
                }
                // Both branches pass true, so every downloadGui result reports the action as
                // finished; a failed download is signalled only by the box shown above.
                if (result.JobType == CommJob.JobTypes.downloadGui.ToString())
                {
                    if (result.Success == 1)
                    {
                        base.onAsyncActionFinished(true);
                    }
                    else
                    {
                        base.onAsyncActionFinished(true);
                    }
                }
            }
            // The caller always receives "1", whatever the job type or outcome.
            return "1";
        }

        /// <summary>
        /// This runs when the page hands off to the device. If the user edited an adjustment or the
        /// fault current behaviour, only the changed variables are downloaded (DownloadAll false),
        /// without waiting for the transfer. With no edits, a comparison echo curve is stored
        /// instead. Without communication, returnData stays empty and the result is false.
        /// </summary>
        public override bool StartAsynchronousAction()
        {
            // Stays empty when there is no communication, which makes the final comparison false.
            string returnData = "";
            // Without communication neither a download nor an echo curve request is made.
            if (base.arg.Context.CommunicationPossible)
            {
                if (this.downloadRequired)
                {
                    DownloadRequestInfo info = new DownloadRequestInfo();
                    // The whole instance data is serialized; the selection of what is sent is left
                    // to the DownloadAll setting.
                    info.InstanceDataXml = base.arg.Variables.Serialize();
                    info.DownloadAll = false;
                    info.SynchronizedMode = false;
                    base.onAction("Download", info.Serialize(), ref returnData);
                    // "1" means the request was accepted; the actual result arrives later as a
                    // downloadGui job in CallbackMessage.
                    return (returnData == "1");
                }
                // Builds the element <EchoCurveStorage selection="StoreComparisonCurve"/> and
                // sends its text as the action data.
                XmlDocument document = new XmlDocument();
                document.LoadXml("<EchoCurveStorage/>");
                document.DocumentElement.SetAttribute("selection", "StoreComparisonCurve");
                base.onAction("EchoCurveStorage", document.OuterXml, ref returnData);
            }
            // Also reached when communication is impossible, in which case returnData is still ""
            // and false is returned.
            return (returnData == "1");
        }

        /// <summary>
        /// The dropdown is bound only for HART devices, so it is refreshed only then.
        /// </summary>
        private void updateControls()
        {
            // Reloads each bound box from its instance variable, as in the uploaded values after a
            // successful upload.
            this.sgTextBoxLevelMax.UpdateValue();
            this.sgTextBoxLevelMin.UpdateValue();
            this.sgTextBoxLevelCorMax.UpdateValue();
            this.sgTextBoxLevelCorMin.UpdateValue();
            if (this.isHART)
            {
                this.sgDropdownListFalse.UpdateValue();
            }
            // The mA mapping depends on GradientType, which may have changed with the upload.
            this.showCurrentMinMax();
            // Visibility and positions depend on MediumType and ApplicationTypeLiquids, which the
            // upload may also have changed.
            this.updateVisibleControls();
        }

        /// <summary>
        /// With MediumType 1 the adjustment block is shown. Otherwise it is shown only for
        /// ApplicationTypeLiquids 0 to 4, and any other value hides it. The two distance boxes are
        /// always read-only because they only display measured values.
        /// </summary>
        private void updateVisibleControls()
        {
            // Starts false, so a value outside the listed cases hides the block; for example
            // MediumType 0 with ApplicationTypeLiquids 7 leaves every level control hidden.
            bool visible = false;
            if (base.arg.Variables.GetVariable("MediumType").ValueInt == 1)
            {
                visible = true;
            }
            else
            {
                switch (base.arg.Variables.GetVariable("ApplicationTypeLiquids").ValueInt)
                {
                    case 0:
                    case 1:
                    case 4:
                        visible = true;
                        break;

                    case 2:
                    case 3:
                        visible = true;
                        break;
                }
            }
            this.sgLabelLevel.Visible = visible;
            this.sgTextBoxLevelMax.Visible = visible;
            this.sgTextBoxLevelCorMax.Visible = visible;
            this.sgTextBoxLevelMin.Visible = visible;
            this.sgTextBoxLevelCorMin.Visible = visible;
            // Set on every call, which overrides the Readonly false given in InitializeComponent.
            this.sgTextBoxPhysicalValue.Readonly = true;
            this.sgTextBoxInterfacePhysicalValue.Readonly = true;
            // The position switch is skipped for MediumType 1, so that case keeps the designer
            // positions.
            if (base.arg.Variables.GetVariable("MediumType").ValueInt != 1)
            {
                // Each value box sits 24 px above its "corresponds to" box. Group 0/2/4 uses
                // 256/280 and 348/372. Group 1/3 uses 260/284 and 340/364, so the max pair moves
                // down 4 px and the min pair moves up 8 px. With MediumType 1 or any other value,
                // the positions from InitializeComponent stay in place.
                switch (base.arg.Variables.GetVariable("ApplicationTypeLiquids").ValueInt)
                {
                    case 0:
                    case 2:
                    case 4:
                        this.sgTextBoxLevelMax.Top = 0x100;
                        this.sgTextBoxLevelCorMax.Top = 280;
                        this.sgTextBoxLevelMin.Top = 0x15c;
                        this.sgTextBoxLevelCorMin.Top = 0x174;
                        // Return and break end the method the same way here, because no code
                        // follows the switch.
                        return;

                    case 1:
                    case 3:
                        this.sgTextBoxLevelMax.Top = 260;
                        this.sgTextBoxLevelCorMax.Top = 0x11c;
                        this.sgTextBoxLevelMin.Top = 340;
                        this.sgTextBoxLevelCorMin.Top = 0x16c;
                        break;

                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// The progress step is redrawn so it fits the new page width.
        /// </summary>
        private void AdjustmentInterfacePage_Resize(object sender, EventArgs e)
        {
            // Called for every size change, including the ones during layout.
            base.showProgressStep();
        }

        /// <summary>
        /// The picture is rebuilt from the current variable values on every call. It is called
        /// after each successful upload or download, so the drawing follows the device values.
        /// </summary>
        private void showInfo()
        {
            // The generator is looked up by name on every call, and the result replaces the
            // previous one in pictGen.
            this.pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorAdjFlexP3Assistant");
            // Bitmaps are read from the Bitmaps folder under DtmPath, and the picture is drawn
            // from the live instance variables passed here.
            this.pictGen.Initialize(base.arg.Context.DtmPath + @"\Bitmaps\", base.viewSettings, base.arg.Variables, 0, base.arg.Dictionary, base.arg.Context);
            // The previous image is replaced rather than disposed on this page.
            this.pictureBoxAdjLevel.Image = this.pictGen.GetPicture("");
        }

        /// <summary>
        /// GradientType 0 gives a rising output, where 0% is 4 mA and 100% is 20 mA. Any other
        /// value inverts this, so 0% is 20 mA and 100% is 4 mA. The boxes are read-only and only
        /// display this mapping.
        /// </summary>
        private void showCurrentMinMax()
        {
            // Does nothing for other devices, so their mA boxes keep the hidden state set in
            // initPage.
            if (this.isHART)
            {
                P3Functions functionsByNamespace = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(base.arg.Context.FunctionNameSpace);
                // On HART devices, visibility is decided by CurrentMinMaxAdjVisible, independently
                // of the dropdown.
                bool visible = functionsByNamespace.CurrentMinMaxAdjVisible(base.arg);
                this.sgTextBoxCurrentMax.Visible = visible;
                this.sgTextBoxCurrentMin.Visible = visible;
                // For example, GradientType 1 puts "4" in the max box and "20" in the min box.
                if (base.arg.Variables.GetVariable("MainCurrentOutput_Configuration_GradientType").ValueInt == 0)
                {
                    this.sgTextBoxCurrentMax.CurrentValue = "20";
                    this.sgTextBoxCurrentMin.CurrentValue = "4";
                }
                else
                {
                    this.sgTextBoxCurrentMax.CurrentValue = "4";
                    this.sgTextBoxCurrentMin.CurrentValue = "20";
                }
            }
        }

        /// <summary>
        /// Every edit sets downloadRequired. That makes StartAsynchronousAction download the values
        /// instead of storing an echo curve.
        /// </summary>
        private void sgTextBoxLevelMax_ValueChanged(object sender, EventArgs e)
        {
            // The control's own OnValueChanged runs first; the flag is set afterwards and stays
            // true for the rest of the page's life.
            this.sgTextBoxLevelMax.OnValueChanged();
            this.downloadRequired = true;
        }

        /// <summary>
        /// Same pattern as the max box: forward to the control, then mark a download as needed.
        /// </summary>
        private void sgTextBoxLevelCorMax_ValueChanged(object sender, EventArgs e)
        {
            this.sgTextBoxLevelCorMax.OnValueChanged();
            this.downloadRequired = true;
        }

        /// <summary>
        /// Same pattern as the max box: forward to the control, then mark a download as needed.
        /// </summary>
        private void sgTextBoxLevelMin_ValueChanged(object sender, EventArgs e)
        {
            this.sgTextBoxLevelMin.OnValueChanged();
            this.downloadRequired = true;
        }

        /// <summary>
        /// Same pattern as the max box: forward to the control, then mark a download as needed.
        /// </summary>
        private void sgTextBoxLevelCorMin_ValueChanged(object sender, EventArgs e)
        {
            this.sgTextBoxLevelCorMin.OnValueChanged();
            this.downloadRequired = true;
        }

        /// <summary>
        /// Also a download trigger, although the dropdown is bound only on HART devices.
        /// </summary>
        private void sgDropdownListFalse_ValueChanged(object sender, EventArgs e)
        {
            this.sgDropdownListFalse.OnValueChanged();
            this.downloadRequired = true;
        }

        /// <summary>
        /// Requests the measured distance with its unit and status. The answer arrives as an
        /// Execute result in CallbackMessage. The timer is switched off afterwards, so this runs
        /// once per start.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            string returnData = "";
            // Produces
            // "Level_PhysicalDistanceAndHeightValues_Value1,Level_PhysicalDistanceAndHeightValues_Unit1,Level_PhysicalDistanceAndHeightValues_Status1"
            // from the fields set in initPage.
            string valueNames = this.parNameMW + "," + this.parNameMWUnit + "," + this.parNameMWStatus;
            P3Functions functionsByNamespace = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(base.arg.Context.FunctionNameSpace);
            // The interface names are appended only for interface applications, which keeps the
            // request in step with the visibility of the interface box.
            if (functionsByNamespace.IsInterfaceApp(base.arg))
            {
                valueNames = string.Concat(new object[] { 
                    valueNames, ",", this.parNameInterfaceMW, ",", this.parNameInterfaceMWUnit, ",", this.parNameInterfaceMWStatus
                });
            }
            // returnData is not read; CallbackMessage handles the answer as a dynamicValues job.
            base.onAction("UpdateDynValues", valueNames, ref returnData);
            // The timer is disabled after the request is sent, so the tick does not repeat until
            // the next successful upload enables it again.
            this.timer1.Enabled = false;
        }
    }
}
