/*
 * Runs one wizard step that shows the live measured value and, on some devices, the live static
 * pressure, lets the user edit mounting offsets and sends them to the device when the step ends.
 * initPage lays out the page, binds the offset boxes to instance variables, draws the picture and,
 * if communication is possible, starts a page upload. Results come back asynchronously through
 * CallbackMessage and are sorted by job type: dynamic values fill the read-only live boxes, upload
 * and calculation results refresh the boxes, and download results end the step. A manual edit or
 * an automatic calculation sets downloadRequired, and StartAsynchronousAction checks that flag
 * before it serializes the variables and downloads them. After a successful offsetCorrection job,
 * the timer triggers a single re-read of the dynamic values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    /// <summary>
    /// Wizard page for mounting-position correction. It shows the live measured value and static
    /// pressure, edits the offsets and writes them back to the instrument when the wizard step
    /// finishes. The static-pressure and interface-offset boxes are used only when the device
    /// reports revision 3 and IsElDif.
    /// </summary>
    public class SensorMountingCorrectionBar80 : AssistentPageBase
    {
        #region Members
        // --------------------------------------------------------------------------------------
        private bool downloadRequired;
        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelHeader;
        private System.Windows.Forms.ImageList imageList1;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Replaced each time showInfo runs. Its picture reflects the variables as they were at
        /// that moment.
        /// </summary>
        private PictureGenerator pictGen;
        private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote1;
        private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxOffset;
        private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote2;
        private System.Windows.Forms.PictureBox pictureBoxOffset;
        private System.Windows.Forms.Button buttonCalculation;
        private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxPhysicalValue;
        /// <summary>
        /// Holds default(DeviceLockStates) until an ident result arrives in CallbackMessage.
        /// </summary>
        private DeviceLockStates LockState;
        /// <summary>
        /// Set in initPage from the device functions. CallbackMessage uses it to find the measured
        /// value among the dynamic values, and timer1_Tick sends it in its request.
        /// </summary>
        private string parNameMW;
        private string parNameMWUnit;
        /// <summary>
        /// Created with the components container. Its interval is set only in the offsetCorrection
        /// branch of CallbackMessage.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxOffsetStaticPressure;
        private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxStaticPressureValue;
        private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxInterfaceOffset;
        /// <summary>
        /// Sent only in the timer's dynamic-value request. CallbackMessage does not read a status
        /// entry.
        /// </summary>
        private string parNameMWStatus;
        internal static int marginLeft = 30;
        #endregion

        #region Constructor
        // --------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Disposes the timer and image list owned by components, then the base controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component-Initialization
        // --------------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            global::System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager(typeof(SensorMountingCorrectionBar80));
            this.sgLabelHeader = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.sgTextBoxOffset = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.sgNote2 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.pictureBoxOffset = new System.Windows.Forms.PictureBox();
            this.buttonCalculation = new System.Windows.Forms.Button();
            this.sgTextBoxPhysicalValue = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.sgTextBoxStaticPressureValue = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.sgTextBoxOffsetStaticPressure = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.sgTextBoxInterfaceOffset = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.panelPicture.SuspendLayout();
            this.panelPicture.Controls.Add(this.sgTextBoxInterfaceOffset);
            this.panelPicture.Controls.Add(this.sgTextBoxOffsetStaticPressure);
            this.panelPicture.Controls.Add(this.sgTextBoxStaticPressureValue);
            this.panelPicture.Controls.Add(this.sgTextBoxPhysicalValue);
            this.panelPicture.Controls.Add(this.buttonCalculation);
            this.panelPicture.Controls.Add(this.sgNote1);
            this.panelPicture.Controls.Add(this.sgNote2);
            this.panelPicture.Controls.Add(this.sgTextBoxOffset);
            this.panelPicture.Controls.Add(this.sgLabelHeader);
            this.panelPicture.Controls.Add(this.pictureBoxOffset);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(800, 544);
            this.panelPicture.Controls.SetChildIndex(this.pictureBoxOffset, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxOffset, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNote2, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNote1, 0);
            this.panelPicture.Controls.SetChildIndex(this.buttonCalculation, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxPhysicalValue, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxStaticPressureValue, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxOffsetStaticPressure, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxInterfaceOffset, 0);
            // 
            // panelEdit
            // 
            this.panelEdit.Location = new System.Drawing.Point(0, 576);
            this.panelEdit.Name = "panelEdit";
            this.panelEdit.Size = new System.Drawing.Size(800, 16);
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
            this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sgLabelHeader.HelpLink = null;
            this.sgLabelHeader.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelHeader.Label = "Lagekorrektur";
            this.sgLabelHeader.Location = new System.Drawing.Point(8, 56);
            this.sgLabelHeader.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
            this.sgLabelHeader.Name = "sgLabelHeader";
            this.sgLabelHeader.Size = new System.Drawing.Size(640, 24);
            this.sgLabelHeader.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelHeader.TabIndex = 26;
            this.sgLabelHeader.ToolTip = null;
            this.sgLabelHeader.ToolTipStatus = null;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // sgNote1
            // 
            this.sgNote1.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNote1.HelpLink = null;
            this.sgNote1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgNote1.Label = "Falls eine Lagekorrektur gewünscht wird, ...";
            this.sgNote1.Location = new System.Drawing.Point(8, 96);
            this.sgNote1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNote1.MeasValueStatusSymbolInfo = "";
            this.sgNote1.Name = "sgNote1";
            this.sgNote1.Size = new System.Drawing.Size(512, 48);
            this.sgNote1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNote1.TabIndex = 27;
            this.sgNote1.ToolTip = null;
            this.sgNote1.ToolTipStatus = null;
            // 
            // sgTextBoxOffset
            // 
            this.sgTextBoxOffset.CurrentUnit = "m";
            this.sgTextBoxOffset.CurrentValue = "";
            this.sgTextBoxOffset.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxOffset.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.sgTextBoxOffset.FormatInfo = 0;
            this.sgTextBoxOffset.HelpLink = null;
            this.sgTextBoxOffset.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxOffset.Label = "Offset";
            this.sgTextBoxOffset.Location = new System.Drawing.Point(8, 248);
            this.sgTextBoxOffset.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxOffset.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxOffset.Name = "sgTextBoxOffset";
            this.sgTextBoxOffset.Readonly = false;
            this.sgTextBoxOffset.Size = new System.Drawing.Size(512, 24);
            this.sgTextBoxOffset.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxOffset.TabIndex = 41;
            this.sgTextBoxOffset.ToolTip = null;
            this.sgTextBoxOffset.ToolTipStatus = null;
            this.sgTextBoxOffset.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgTextBoxOffset.ValueChanged += new System.EventHandler(this.sgTextBoxOffset_ValueChanged);
            // 
            // sgNote2
            // 
            this.sgNote2.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNote2.HelpLink = null;
            this.sgNote2.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgNote2.Label = "Falls eine Lagekorrektur gewünscht wird, ...";
            this.sgNote2.Location = new System.Drawing.Point(8, 312);
            this.sgNote2.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNote2.MeasValueStatusSymbolInfo = "";
            this.sgNote2.Name = "sgNote2";
            this.sgNote2.Size = new System.Drawing.Size(512, 48);
            this.sgNote2.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNote2.TabIndex = 42;
            this.sgNote2.ToolTip = null;
            this.sgNote2.ToolTipStatus = null;
            // 
            // pictureBoxOffset
            // 
            this.pictureBoxOffset.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxOffset.Image")));
            this.pictureBoxOffset.Location = new System.Drawing.Point(496, 120);
            this.pictureBoxOffset.Name = "pictureBoxOffset";
            this.pictureBoxOffset.Size = new System.Drawing.Size(400, 192);
            this.pictureBoxOffset.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxOffset.TabIndex = 44;
            this.pictureBoxOffset.TabStop = false;
            // 
            // buttonCalculation
            // 
            this.buttonCalculation.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCalculation.Location = new System.Drawing.Point(264, 368);
            this.buttonCalculation.Name = "buttonCalculation";
            this.buttonCalculation.Size = new System.Drawing.Size(160, 24);
            this.buttonCalculation.TabIndex = 45;
            this.buttonCalculation.Text = "Automatische Korrektur";
            this.buttonCalculation.Click += new System.EventHandler(this.buttonCalculation_Click);
            // 
            // sgTextBoxPhysicalValue
            // 
            this.sgTextBoxPhysicalValue.CurrentUnit = "";
            this.sgTextBoxPhysicalValue.CurrentValue = "";
            this.sgTextBoxPhysicalValue.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxPhysicalValue.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.sgTextBoxPhysicalValue.FormatInfo = 0;
            this.sgTextBoxPhysicalValue.HelpLink = null;
            this.sgTextBoxPhysicalValue.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxPhysicalValue.Label = "Aktueller Messwert";
            this.sgTextBoxPhysicalValue.Location = new System.Drawing.Point(8, 184);
            this.sgTextBoxPhysicalValue.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxPhysicalValue.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxPhysicalValue.Name = "sgTextBoxPhysicalValue";
            this.sgTextBoxPhysicalValue.Readonly = false;
            this.sgTextBoxPhysicalValue.Size = new System.Drawing.Size(512, 24);
            this.sgTextBoxPhysicalValue.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxPhysicalValue.TabIndex = 46;
            this.sgTextBoxPhysicalValue.ToolTip = null;
            this.sgTextBoxPhysicalValue.ToolTipStatus = null;
            this.sgTextBoxPhysicalValue.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // sgTextBoxStaticPressureValue
            // 
            this.sgTextBoxStaticPressureValue.CurrentUnit = "";
            this.sgTextBoxStaticPressureValue.CurrentValue = "";
            this.sgTextBoxStaticPressureValue.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxStaticPressureValue.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.sgTextBoxStaticPressureValue.FormatInfo = 0;
            this.sgTextBoxStaticPressureValue.HelpLink = null;
            this.sgTextBoxStaticPressureValue.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxStaticPressureValue.Label = "Aktueller statischer Druck";
            this.sgTextBoxStaticPressureValue.Location = new System.Drawing.Point(8, 152);
            this.sgTextBoxStaticPressureValue.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxStaticPressureValue.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxStaticPressureValue.Name = "sgTextBoxStaticPressureValue";
            this.sgTextBoxStaticPressureValue.Readonly = false;
            this.sgTextBoxStaticPressureValue.Size = new System.Drawing.Size(512, 24);
            this.sgTextBoxStaticPressureValue.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxStaticPressureValue.TabIndex = 47;
            this.sgTextBoxStaticPressureValue.ToolTip = null;
            this.sgTextBoxStaticPressureValue.ToolTipStatus = null;
            this.sgTextBoxStaticPressureValue.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // sgTextBoxOffsetStaticPressure
            // 
            this.sgTextBoxOffsetStaticPressure.CurrentUnit = "m";
            this.sgTextBoxOffsetStaticPressure.CurrentValue = "";
            this.sgTextBoxOffsetStaticPressure.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxOffsetStaticPressure.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.sgTextBoxOffsetStaticPressure.FormatInfo = 0;
            this.sgTextBoxOffsetStaticPressure.HelpLink = null;
            this.sgTextBoxOffsetStaticPressure.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxOffsetStaticPressure.Label = "Offset Statischer Druck";
            this.sgTextBoxOffsetStaticPressure.Location = new System.Drawing.Point(8, 216);
            this.sgTextBoxOffsetStaticPressure.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxOffsetStaticPressure.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxOffsetStaticPressure.Name = "sgTextBoxOffsetStaticPressure";
            this.sgTextBoxOffsetStaticPressure.Readonly = false;
            this.sgTextBoxOffsetStaticPressure.Size = new System.Drawing.Size(512, 24);
            this.sgTextBoxOffsetStaticPressure.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxOffsetStaticPressure.TabIndex = 48;
            this.sgTextBoxOffsetStaticPressure.ToolTip = null;
            this.sgTextBoxOffsetStaticPressure.ToolTipStatus = null;
            this.sgTextBoxOffsetStaticPressure.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgTextBoxOffsetStaticPressure.ValueChanged += new System.EventHandler(this.sgTextBoxOffsetStaticPressure_ValueChanged);
            // 
            // sgTextBoxInterfaceOffset
            // 
            this.sgTextBoxInterfaceOffset.CurrentUnit = "bar";
            this.sgTextBoxInterfaceOffset.CurrentValue = "";
            this.sgTextBoxInterfaceOffset.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgTextBoxInterfaceOffset.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.sgTextBoxInterfaceOffset.FormatInfo = 0;
            this.sgTextBoxInterfaceOffset.HelpLink = null;
            this.sgTextBoxInterfaceOffset.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgTextBoxInterfaceOffset.Label = "Offset";
            this.sgTextBoxInterfaceOffset.Location = new System.Drawing.Point(8, 280);
            this.sgTextBoxInterfaceOffset.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxInterfaceOffset.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxInterfaceOffset.Name = "sgTextBoxInterfaceOffset";
            this.sgTextBoxInterfaceOffset.Readonly = false;
            this.sgTextBoxInterfaceOffset.Size = new System.Drawing.Size(512, 24);
            this.sgTextBoxInterfaceOffset.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxInterfaceOffset.TabIndex = 49;
            this.sgTextBoxInterfaceOffset.ToolTip = null;
            this.sgTextBoxInterfaceOffset.ToolTipStatus = null;
            this.sgTextBoxInterfaceOffset.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgTextBoxInterfaceOffset.ValueChanged += new System.EventHandler(this.sgTextBoxInterfaceOffset_ValueChanged);
            // 
            // SensorMountingCorrectionBar80
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "SensorMountingCorrectionBar80";
            this.Size = new System.Drawing.Size(800, 592);
            this.Resize += new System.EventHandler(this.SensorMountingCorrectionBar80_Resize);
            this.panelPicture.ResumeLayout(false);
        }
        #endregion

        #region Method ValidatePage
        public override bool ValidatePage()
        {
            // Always allows forward navigation, which also resets the block set for a read-only
            // device.
            navigator.BlockStepForward = false;
            return true;
        }
        #endregion

        #region Method initPage
        // --------------------------------------------------------------------------------------
        protected override bool initPage()
        {
            // This text is a fixed string, while the labels set below come from the dictionary.
            labelHeader.Text = "Quick Setup VEGAFLEX 80 (Gerätekonfiguration)";
            panelHeader.Visible = true;
            panelHeader.BackColor = SystemColors.Control;
            // With panelEdit hidden and its height set to 0, the fill-docked panelPicture takes
            // all the space below the header.
            panelEdit.Visible = false;
            panelPicture.Dock = System.Windows.Forms.DockStyle.Fill;
            panelPicture.BackColor = Color.White;
            panelEdit.Height = 0;

            // These casts assume the navigator is a SetupAssiNavigatorBar80. Any other navigator
            // type makes them null and this call throws.
            InitProgressInfo((navigator as SetupAssiNavigatorBar80).MaxStep,
                             (navigator as SetupAssiNavigatorBar80).CurrentStep,
                             (navigator as SetupAssiNavigatorBar80).CurrentPageInfo);
            // Must run after InitProgressInfo so the current step is shown. The Resize handler
            // calls it again.
            showProgressStep();
            

            // The dictionary texts replace the German labels set in InitializeComponent.
            sgLabelHeader.Label = arg.Dictionary.Text("11104");
            sgNote1.Label = arg.Dictionary.Text("4903");
            sgTextBoxPhysicalValue.Label = arg.Dictionary.Text("author_a_sId_776");
            sgTextBoxStaticPressureValue.Label = arg.Dictionary.Text("author_a_sId_130610_170240");
            sgTextBoxOffset.Label = arg.Dictionary.Text("4902");
            sgTextBoxOffsetStaticPressure.Label = arg.Dictionary.Text("Author_a_sId_150319_142501");
            sgNote2.Label = arg.Dictionary.Text("4906");
            buttonCalculation.Text = arg.Dictionary.Text("author_a_sId_130529_090630");

            // A direct cast, so if the namespace returns a functions object of another type, this
            // throws InvalidCastException.
            P3BarFunctions funcs = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);        
            // Read once per initPage. Only the revision-3 branch uses it, to choose the layout.
            P3BarFunctions.Application application = (P3BarFunctions.Application)arg.Variables.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt;

            parNameMW = funcs.GetParNameMWPhysicalValue(arg);
            parNameMWUnit = "DeviceUnits_PhysicalValueUnit";
            parNameMWStatus = funcs.GetParNameMWPhysicalValueStatus(arg);

            // Offset
            sgTextBoxOffset.Initialize("OffsetCustomer_Value", arg);
            

            // Rev3
            if (funcs.IsBarRevision3(arg) && funcs.IsElDif(arg))
            {
                // This box is never bound with Initialize. Its value and unit come only from
                // dynamic-value results in CallbackMessage.
                sgTextBoxStaticPressureValue.Visible = true;
                sgTextBoxOffsetStaticPressure.Initialize("OffsetStaticPressure_Value", arg);
                sgTextBoxInterfaceOffset.Initialize("OffsetCustomerInPressureUnit_Value", arg);

                // For this application the interface offset takes the same vertical position as
                // the offset box, 248 instead of 280.
                if (application == P3BarFunctions.Application.BuInterfaceWithBasicAndStaticPressure)
                    sgTextBoxInterfaceOffset.Top = sgTextBoxOffset.Top;
            }
            else
            {
                // All three hidden boxes keep their designer positions. Only the two visible boxes
                // are moved up.
                sgTextBoxStaticPressureValue.Visible = false;
                sgTextBoxOffsetStaticPressure.Visible = false;
                sgTextBoxInterfaceOffset.Visible = false;

                // Without static pressure the physical value moves up into the static-pressure
                // slot at y=152. The offset goes 8 px below it: 152 + 24 + 8 = 184.
                sgTextBoxPhysicalValue.Top = sgTextBoxStaticPressureValue.Top;
                sgTextBoxOffset.Top = sgTextBoxPhysicalValue.Top + sgTextBoxPhysicalValue.Height + 8;

            }
          
                     
            // The button and its explanatory note are always shown or hidden together.
            bool visible = funcs.PressureOffsetCalculationVisible(arg);
            buttonCalculation.Visible = visible;
            sgNote2.Visible = visible;
                        
            // Shows the values already held locally. After a successful upload, CallbackMessage
            // calls updateControls again with the fresh values.
            updateControls();

            #region Info
            showInfo();            
            #endregion    
                        

            // Without communication the page works from the values already held in arg.Variables.
            if (this.arg.Context.CommunicationPossible)
            {
                // Werte hochladen
                string result = "";
                string parameterList = "OffsetCustomer_Value";
                P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
                // Only the page's subset of "OffsetCustomer_Value" is uploaded, and without
                // waiting, so the page opens before the values arrive.
                parameterList = functions.ParameterListForPage(parameterList, this.arg.Variables, this.arg.ParameterList, true);

                // The result string is not checked here.
                this.onAction("UploadPage", parameterList, ref result);
            }

            // Returns true whether or not an upload was started.
            return true;            
        }
        #endregion

        #region Method CallbackMessage
        // --------------------------------------------------------------------------------------
        public override string CallbackMessage(string messageType, object messageData)
        {            
            // Only CommServiceResult messages are handled. Every message, handled or not, is
            // answered with "1".
            if ((messageData is CommServiceResult))
            {
                // Cannot be null, because the is check above has already matched.
                CommServiceResult res = messageData as CommServiceResult;

                // Job types are compared with the enum names as strings, and each branch below
                // tests a different name.
                if (res.JobType == CommJob.JobTypes.dynamicValues.ToString())
                {
                    XmlElement dynValues = (res.SpecificData as CsrDynValues).GetDynValues();                    

                    // If there is no dynamic-value element, both live boxes keep what they showed.
                    // Otherwise the node is found by name, so parNameMW "X" gives the path
                    // DynVal[@name="X"].
                    if (dynValues != null)
                    {
                        // Measuring Value
                        XmlElement item = dynValues.SelectSingleNode("DynVal[@name=\"" + parNameMW + "\"]") as XmlElement;
                        // A missing entry shows "---" and an empty unit instead of keeping a stale
                        // value.
                        if (item != null)
                            sgTextBoxPhysicalValue.CurrentValue = item.GetAttribute("valueStrFm");
                        else
                            sgTextBoxPhysicalValue.CurrentValue = "---";
                        // The unit list is built but the unit shown comes straight from the
                        // "unitStr" attribute.
                        UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
                        // The unit is empty whenever the measured-value entry is missing.
                        string unit = (item != null) ? item.GetAttribute("unitStr") : "";

                        sgTextBoxPhysicalValue.CurrentUnit = unit;

                        // Value static Pressure
                        item = dynValues.SelectSingleNode("DynVal[@name=\"SensorStaticPressureValue_Value\"]") as XmlElement;
                        // Read even when the static-pressure box is hidden, in which case only the
                        // invisible box changes.
                        if (item != null)
                            sgTextBoxStaticPressureValue.CurrentValue = item.GetAttribute("valueStrFm");
                        else
                            sgTextBoxStaticPressureValue.CurrentValue = "---";

                        unit = (item != null) ? item.GetAttribute("unitStr") : "";
                        sgTextBoxStaticPressureValue.CurrentUnit = unit;
                    }
                }

                if (res.JobType == CommJob.JobTypes.ident.ToString())
                {
                    CsrDeviceIdent ident = res.SpecificData as CsrDeviceIdent;
                    // The lock state is cached here and read when a lock/unlock result arrives. It
                    // only has an effect if the ident result was received before that.
                    LockState = (DeviceLockStates)ident.LockState;
                }

                // The page upload's results are handled here.
                if (res.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString())
                {
                    if (res.Success == 1)
                    {
                        updateControls();

                        // A read-only device blocks moving forward until ValidatePage clears the
                        // block.
                        if (LockState == DeviceLockStates.READ_ONLY)
                        {
                            // The info box appears on every successful upload while the cached
                            // state is READ_ONLY.
                            arg.Context.SpecificFunctionContext.FdtInfoBox(arg.Dictionary.Text("author_a_sId_120531_153454"));
                            navigator.BlockStepForward = true;
                            onDataChanged();
                        }
                    }
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author_b_sId_248"));
                }                
                // Unlike the upload, download and calculation branches, a failed offsetCorrection
                // shows no message.
                if (res.JobType == CommJob.JobTypes.offsetCorrection.ToString())
                {
                    if (res.Success == 1)
                    {
                        updateControls();
                        // One-shot refresh. The tick handler disables the timer after a single
                        // request, so the measured value is re-read once, about one second after a
                        // successful capture.
                        timer1.Interval = 1000;
                        timer1.Enabled = true;
                        
                    }
                }
                if (res.JobType == CommJob.JobTypes.downloadGui.ToString())
                {
                    // Only success reports the asynchronous action as finished. A failure shows a
                    // message box instead.
                    if (res.Success == 1)
                        onAsyncActionFinished(true);
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author_b_sId_248"));
                }
                if (res.JobType == CommJob.JobTypes.offsetCorrectionBarP3.ToString())
                {
                    if (res.Success == 1)
                    {
                        // The direct cast assumes SpecificData carries a string for this job type.
                        string input = (string)res.SpecificData;

                        // Split always returns at least one element, so subStrs[0] exists. An
                        // empty input gives [""], and the customer offset is then set to "".
                        string[] subStrs = input.Split(';');

                        // The semi-automatic result is a ';'-separated string. The first field is
                        // always the customer offset. A second field, if present, is the
                        // static-pressure offset, so "0.012;0.3" sets both and "0.012" sets only
                        // the first. Marking them Unsynchronized lets the later download pick them
                        // up.
                        arg.Variables.GetVariable("OffsetCustomer_Value").ValueStr = subStrs[0];
                        arg.Variables.GetVariable("OffsetCustomer_Value").Status = InstanceVariables.InstanceDataStatusTypes.validModified;

                        if (subStrs.Length > 1)
                        {
                            arg.Variables.GetVariable("OffsetStaticPressure_Value").ValueStr = subStrs[1];
                            arg.Variables.GetVariable("OffsetStaticPressure_Value").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                        }

                        // Without this flag StartAsynchronousAction skips the download, and the
                        // computed offsets would stay only in the local variables.
                        downloadRequired = true;
                        // OnParameterChanged runs first, then updateControls reloads the boxes
                        // from the variables just written.
                        OnParameterChanged();
                        updateControls();
                    }
                    else
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author_a_sId_130829_160526"));
                }
            }

            return "1";
        }
        #endregion

        #region Method StartAsynchronousAction
        public override bool StartAsynchronousAction()
        {
            string result = "";
            if (this.downloadRequired && (this.arg.Context.CommunicationPossible))
            {
                // The request object is serialized to a string and passed to the "Download" action
                // together with the page's result reference.
                DownloadRequestInfo info = new DownloadRequestInfo();
                // The whole instance data is serialized; DownloadAll false leaves the choice of
                // which parameters to send to the download action.
                info.InstanceDataXml = this.arg.Variables.Serialize();
                info.DownloadAll = false;
                info.SynchronizedMode = false;
                this.onAction("Download", info.Serialize(), ref result);
            }

            // Returns true only when a download was started and reported "1". When nothing changed
            // or there is no communication, result stays "" and this returns false.
            return ("1" == result);
        }
        #endregion

        #region Methods
        // --------------------------------------------------------------------------------------
        private void updateControls()
        {
            // This box is refreshed every time because initPage initializes it in every layout.
            sgTextBoxOffset.UpdateValue();

            P3BarFunctions funcs = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
            // This mirrors the condition in initPage, so boxes that were never initialized are not
            // refreshed.
            if (funcs.IsBarRevision3(arg))
            {
                if (funcs.IsElDif(arg))
                {
                    sgTextBoxOffsetStaticPressure.UpdateValue();
                    sgTextBoxInterfaceOffset.UpdateValue();
                }
                   
            }



            // Reset on every refresh so the live values can never be edited, even after an
            // UpdateValue call.
            sgTextBoxPhysicalValue.Readonly = true;
            sgTextBoxStaticPressureValue.Readonly = true;
        }
        // ------------------------------------------------------------------------------------
        // Grafik laden
        private void showInfo()
        {
            // The picture depends on the current variables and is built once per initPage.
            pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorOffsetBar80");
            // Images are loaded from the Bitmaps folder under the DTM path, for example
            // <DtmPath>\Bitmaps\.
            pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\",
                this.viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
            pictureBoxOffset.Image = pictGen.GetPicture("");
        }
        #endregion

        #region Event Handling
        // --------------------------------------------------------------------------------------        
        private void sgTextBoxOffset_ValueChanged(object sender, EventArgs e)
        {
            // Any manual edit marks the page for download when the step finishes.
            sgTextBoxOffset.OnValueChanged();
            this.downloadRequired = true;
        }
        // --------------------------------------------------------------------------------------
        private void SensorMountingCorrectionBar80_Resize(object sender, EventArgs e)
        {
            // Repeats on every resize the same call initPage makes after InitProgressInfo.
            showProgressStep();
        }

        private void buttonCalculation_Click(object sender, EventArgs e)
        {
            string result = "";
            // The action gets an empty argument, and its result is not checked. The computed
            // offsets are applied in the offsetCorrectionBarP3 branch of CallbackMessage.
            onAction("OffsetCorrectionBarP3", "", ref result);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            string result = "";
            // The names are joined with commas, for example
            // "MW,DeviceUnits_PhysicalValueUnit,MWStatus".
            onAction("UpdateDynValues", parNameMW + "," + parNameMWUnit + "," + parNameMWStatus, ref result);
            // A WinForms timer ticks on the UI thread, so disabling it here makes this one request
            // per enable. The next refresh needs another successful offsetCorrection result.
            timer1.Enabled = false;
        }

        private void sgTextBoxOffsetStaticPressure_ValueChanged(object sender, EventArgs e)
        {
            // Follows the same pattern as the offset handler: it forwards the change and marks the
            // page for download.
            sgTextBoxOffsetStaticPressure.OnValueChanged();
            this.downloadRequired = true;
        }

        private void sgTextBoxInterfaceOffset_ValueChanged(object sender, EventArgs e)
        {
            // Edits to the interface offset also set the download flag that
            // StartAsynchronousAction checks.
            sgTextBoxInterfaceOffset.OnValueChanged();
            this.downloadRequired = true;
        }
        #endregion
        
    }
}
