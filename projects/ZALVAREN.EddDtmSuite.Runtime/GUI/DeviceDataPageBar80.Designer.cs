namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
    partial class DeviceDataPageBar80
    {
        private System.ComponentModel.IContainer components = null;
        private Util.sgTextBoxAssistent sgTextBoxDevName;
        private Util.sgTextBoxAssistent sgTextBoxSnr;
        private Util.sgTextBoxAssistent sgTextBoxTAG;
        private sgControls.sgLabel sgLabelHeader;
        private System.Windows.Forms.ImageList imageList1;
        private sgControls.sgNote sgNoteNameInfo;
        private sgControls.sgLabel sgLabelSlaveActivation;
        private Util.sgTextBoxAssistent sgAddressConfig;
        private Util.sgTextBoxAssistent sgTextBoxDevAddress;
        private System.Windows.Forms.Button buttonSlave;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.sgTextBoxDevName = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.sgTextBoxSnr = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.sgTextBoxTAG = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.sgLabelHeader = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.sgNoteNameInfo = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.sgLabelSlaveActivation = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.buttonSlave = new System.Windows.Forms.Button();
            this.sgAddressConfig = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.sgTextBoxDevAddress = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
            this.panelPicture.SuspendLayout();
            this.panelPicture.Controls.Add(this.sgAddressConfig);
            this.panelPicture.Controls.Add(this.sgTextBoxDevAddress);
            this.panelPicture.Controls.Add(this.buttonSlave);
            this.panelPicture.Controls.Add(this.sgLabelSlaveActivation);
            this.panelPicture.Controls.Add(this.sgNoteNameInfo);
            this.panelPicture.Controls.Add(this.sgLabelHeader);
            this.panelPicture.Controls.Add(this.sgTextBoxTAG);
            this.panelPicture.Controls.Add(this.sgTextBoxSnr);
            this.panelPicture.Controls.Add(this.sgTextBoxDevName);
            this.panelPicture.Name = "panelPicture";
            this.panelPicture.Size = new System.Drawing.Size(800, 544);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxDevName, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxSnr, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxTAG, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
            this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgNoteNameInfo, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgLabelSlaveActivation, 0);
            this.panelPicture.Controls.SetChildIndex(this.buttonSlave, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgTextBoxDevAddress, 0);
            this.panelPicture.Controls.SetChildIndex(this.sgAddressConfig, 0);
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
            // sgTextBoxDevName
            // 
            this.sgTextBoxDevName.CurrentUnit = "";
            this.sgTextBoxDevName.CurrentValue = null;
            this.sgTextBoxDevName.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxDevName.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextBoxDevName.FormatInfo = 0;
            this.sgTextBoxDevName.HelpLink = null;
            this.sgTextBoxDevName.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgTextBoxDevName.Label = "Gerätename";
            this.sgTextBoxDevName.Location = new System.Drawing.Point(8, 104);
            this.sgTextBoxDevName.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxDevName.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxDevName.Name = "sgTextBoxDevName";
            this.sgTextBoxDevName.Readonly = true;
            this.sgTextBoxDevName.Size = new System.Drawing.Size(640, 24);
            this.sgTextBoxDevName.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxDevName.TabIndex = 0;
            this.sgTextBoxDevName.ToolTip = null;
            this.sgTextBoxDevName.ToolTipStatus = null;
            this.sgTextBoxDevName.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // sgTextBoxSnr
            // 
            this.sgTextBoxSnr.CurrentUnit = "";
            this.sgTextBoxSnr.CurrentValue = null;
            this.sgTextBoxSnr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxSnr.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextBoxSnr.FormatInfo = 0;
            this.sgTextBoxSnr.HelpLink = null;
            this.sgTextBoxSnr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgTextBoxSnr.Label = "Seriennummer";
            this.sgTextBoxSnr.Location = new System.Drawing.Point(8, 136);
            this.sgTextBoxSnr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxSnr.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxSnr.Name = "sgTextBoxSnr";
            this.sgTextBoxSnr.Readonly = true;
            this.sgTextBoxSnr.Size = new System.Drawing.Size(640, 24);
            this.sgTextBoxSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxSnr.TabIndex = 1;
            this.sgTextBoxSnr.ToolTip = null;
            this.sgTextBoxSnr.ToolTipStatus = null;
            this.sgTextBoxSnr.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // sgTextBoxTAG
            // 
            this.sgTextBoxTAG.CurrentUnit = "";
            this.sgTextBoxTAG.CurrentValue = null;
            this.sgTextBoxTAG.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxTAG.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextBoxTAG.FormatInfo = 0;
            this.sgTextBoxTAG.HelpLink = null;
            this.sgTextBoxTAG.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgTextBoxTAG.Label = "Messstellenname";
            this.sgTextBoxTAG.Location = new System.Drawing.Point(8, 168);
            this.sgTextBoxTAG.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxTAG.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxTAG.Name = "sgTextBoxTAG";
            this.sgTextBoxTAG.Readonly = false;
            this.sgTextBoxTAG.Size = new System.Drawing.Size(640, 24);
            this.sgTextBoxTAG.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxTAG.TabIndex = 2;
            this.sgTextBoxTAG.ToolTip = null;
            this.sgTextBoxTAG.ToolTipStatus = null;
            this.sgTextBoxTAG.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgTextBoxTAG.ValueChanged += new System.EventHandler(this.sgTextBoxTAG_ValueChanged);
            // 
            // sgLabelHeader
            // 
            this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sgLabelHeader.HelpLink = null;
            this.sgLabelHeader.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgLabelHeader.Label = "Gerätekonfiguration";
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
            // sgNoteNameInfo
            // 
            this.sgNoteNameInfo.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNoteNameInfo.HelpLink = null;
            this.sgNoteNameInfo.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgNoteNameInfo.Label = "Maximal 19 Zeichen. Es können Klein-, Großbuchstaben ...";
            this.sgNoteNameInfo.Location = new System.Drawing.Point(8, 200);
            this.sgNoteNameInfo.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNoteNameInfo.MeasValueStatusSymbolInfo = "";
            this.sgNoteNameInfo.Name = "sgNoteNameInfo";
            this.sgNoteNameInfo.Size = new System.Drawing.Size(640, 48);
            this.sgNoteNameInfo.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNoteNameInfo.TabIndex = 36;
            this.sgNoteNameInfo.ToolTip = null;
            this.sgNoteNameInfo.ToolTipStatus = null;
            // 
            // sgLabelSlaveActivation
            // 
            this.sgLabelSlaveActivation.HelpLink = null;
            this.sgLabelSlaveActivation.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
            this.sgLabelSlaveActivation.Label = "Elektronischer Differenzdruck";
            this.sgLabelSlaveActivation.Location = new System.Drawing.Point(8, 264);
            this.sgLabelSlaveActivation.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelSlaveActivation.MeasValueStatusSymbolInfo = "";
            this.sgLabelSlaveActivation.Name = "sgLabelSlaveActivation";
            this.sgLabelSlaveActivation.Size = new System.Drawing.Size(296, 24);
            this.sgLabelSlaveActivation.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelSlaveActivation.TabIndex = 37;
            this.sgLabelSlaveActivation.ToolTip = null;
            this.sgLabelSlaveActivation.ToolTipStatus = null;
            // 
            // buttonSlave
            // 
            this.buttonSlave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSlave.Location = new System.Drawing.Point(328, 262);
            this.buttonSlave.Name = "buttonSlave";
            this.buttonSlave.Size = new System.Drawing.Size(200, 24);
            this.buttonSlave.TabIndex = 38;
            this.buttonSlave.Text = "Aktivieren";
            this.buttonSlave.Click += new System.EventHandler(this.buttonSlave_Click);
            // 
            // sgAddressConfig
            // 
            this.sgAddressConfig.CurrentUnit = "";
            this.sgAddressConfig.CurrentValue = null;
            this.sgAddressConfig.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgAddressConfig.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
            this.sgAddressConfig.FormatInfo = 0;
            this.sgAddressConfig.HelpLink = null;
            this.sgAddressConfig.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgAddressConfig.Label = "Adresseinstellung";
            this.sgAddressConfig.Location = new System.Drawing.Point(8, 344);
            this.sgAddressConfig.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgAddressConfig.MeasValueStatusSymbolInfo = "";
            this.sgAddressConfig.Name = "sgAddressConfig";
            this.sgAddressConfig.Readonly = false;
            this.sgAddressConfig.Size = new System.Drawing.Size(640, 24);
            this.sgAddressConfig.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgAddressConfig.TabIndex = 41;
            this.sgAddressConfig.ToolTip = null;
            this.sgAddressConfig.ToolTipStatus = null;
            this.sgAddressConfig.ValueForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // sgTextBoxDevAddress
            // 
            this.sgTextBoxDevAddress.CurrentUnit = "";
            this.sgTextBoxDevAddress.CurrentValue = null;
            this.sgTextBoxDevAddress.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgTextBoxDevAddress.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgTextBoxDevAddress.FormatInfo = 0;
            this.sgTextBoxDevAddress.HelpLink = null;
            this.sgTextBoxDevAddress.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgTextBoxDevAddress.Label = "Geräteadresse";
            this.sgTextBoxDevAddress.Location = new System.Drawing.Point(8, 312);
            this.sgTextBoxDevAddress.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgTextBoxDevAddress.MeasValueStatusSymbolInfo = "";
            this.sgTextBoxDevAddress.Name = "sgTextBoxDevAddress";
            this.sgTextBoxDevAddress.Readonly = false;
            this.sgTextBoxDevAddress.Size = new System.Drawing.Size(640, 24);
            this.sgTextBoxDevAddress.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgTextBoxDevAddress.TabIndex = 40;
            this.sgTextBoxDevAddress.ToolTip = null;
            this.sgTextBoxDevAddress.ToolTipStatus = null;
            this.sgTextBoxDevAddress.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgTextBoxDevAddress.ValueChanged += new System.EventHandler(this.sgTextBoxDevAddress_ValueChanged);
            // 
            // DeviceDataPageBar80
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "DeviceDataPageBar80";
            this.Size = new System.Drawing.Size(800, 592);
            this.Resize += new System.EventHandler(this.DeviceDataPageBar80_Resize);
            this.panelPicture.ResumeLayout(false);
        }
        #endregion

    }
}
