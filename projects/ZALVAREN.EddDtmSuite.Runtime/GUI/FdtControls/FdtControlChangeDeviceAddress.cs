/*
 * Device address editor that reads a device's current bus address through a changeDeviceAddress
 * communication job, offers a bus-specific address list, and writes a new address back through the
 * same job type. addFdtAxInit detects HART, Modbus serial or PROFIBUS DP-V1, prepares the UI and
 * sends a getAddress sub-job. serviceCallback takes the finished result and, depending on
 * guiState, either fills the lists and baselines or stores the written values into device
 * variables. setCmdEnabledState compares the selections with those baselines to enable the change
 * button. The click handler then sends a changeAddress sub-job.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml;
    using ZALVAREN.EddDtmSuite.Runtime;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
    using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
    using ZALVAREN.EddDtmSuite.sgControls;

    /// <summary>
    /// Builds on FdtControlSimpleSg and uses its panels, status bar, close button, context,
    /// dictionary and devData. addFdtAxInit, serviceCallback and executionContextChanged are its
    /// entry points.
    /// </summary>
    public class FdtControlChangeDeviceAddress : ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlSimpleSg
    {
        /// <summary>
        /// Holds two entries, id 0 for off and id 1 for on, added by setTexts at startup. It is
        /// made visible only for HART.
        /// </summary>
        private sgDropdownList sgListLoopCurrentMode;
        private sgButton sgButtonChangeAddress;
        /// <summary>
        /// Target address list. Entry ids equal the address numbers, and CurrentValueId -1 means no
        /// valid selection.
        /// </summary>
        private sgDropdownList sgAddr;
        /// <summary>
        /// Second address list, filled and shown only for Modbus.
        /// </summary>
        private sgDropdownList sgAddrLevelmaster;
        /// <summary>
        /// Display-only text describing PROFIBUS address writability. It stays disabled.
        /// </summary>
        private sgTextBox sgAddressPbConfig;
        private Button cmdCancel;
        private Button cmdBack;
        private Button cmdFwd;

        // busType of device for which target address is changed (not gateway)
        // valid values:
        //     HART
        //     MODBUS_SL
        //     PB_DPV1
        private string busTypeDevice;

        /// <summary>
        /// Baseline address. It is set from the getAddress result and replaced after every
        /// successful write; the enable check and the click handler compare the selection with it.
        /// </summary>
        private int oldAddr;
        /// <summary>
        /// Modbus Levelmaster baseline, kept under the same rules as oldAddr.
        /// </summary>
        private int oldLmAddr;
        /// <summary>
        /// HART loop current mode baseline. It is used directly as the list id it selects, and
        /// compared with the list's CurrentValueId.
        /// </summary>
        private int oldLoopCurrentMode;
        /// <summary>
        /// PROFIBUS only: the parsed addressWritability code from the read result, compared with
        /// addressWritabilityEnum values.
        /// </summary>
        private int addressWritability;

        // true: DTM does support ext. HART address range; false: DTM does only support range 0 ... 15 
        private bool bExtHartAddressRangeUsable;

        // true: warning about further device functionality after HART address extension has already been shown
        private bool bHartExtAddrWarningAlreadyShown;

        // true: loop current mode must always be 'on'
        private bool bLoopCurrentModeAlwaysMustBeOn;

        /// <summary>
        /// uninitialized holds before addFdtAxInit. getAddress and changeAddress mark a running job
        /// and tell serviceCallback how to read its result. ready allows a change, and error keeps
        /// the change button disabled.
        /// </summary>
        private enum GuiStates
        {
            uninitialized,
            getAddress,
            ready,
            changeAddress,
            error
        }

        /// <summary>
        /// Set before every job is sent and read by serviceCallback and setCmdEnabledState.
        /// </summary>
        private GuiStates guiState;
        private string userControlInvokeId;
        private PictureBox pictureBoxIcon;
        private Label lblName;
        private Label lblDescription;
        /// <summary>
        /// Kept after showInfo. Only the picture it returns for an empty key is shown.
        /// </summary>
        private PictureGenerator pictGen;
        private sgLabel sgLabelMessage;
        private PictureBox pictureBoxState;
        /// <summary>
        /// Status icons indexed by imgState_e; only the error image is used here.
        /// </summary>
        private ImageList imageList1;
        private IContainer components;

        /// <summary>
        /// The implicit values 0, 1 and 2 are matched against the numeric addressWritability
        /// attribute of a PROFIBUS result.
        /// </summary>
        enum addressWritabilityEnum
        {
            dipAddressActive,
            addrChangeInhibitFlagSet,
            addrChangeable
        }

        /// <summary>
        /// Indexes into imageList1.
        /// </summary>
        private enum imgState_e
        {
            ok = 0,
            warning = 1,
            error = 2
        }

        /// <summary>
        /// Only creates the controls; device data, texts and lists arrive later in addFdtAxInit and
        /// serviceCallback.
        /// </summary>
        public FdtControlChangeDeviceAddress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// components owns imageList1, so disposing it releases the image list too.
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
        /// Creates and places the controls. All value controls start disabled, and the Levelmaster,
        /// loop current mode and PROFIBUS rows start hidden; addFdtAxInit and serviceCallback
        /// enable and show them per bus type. The fixed labels here are replaced by dictionary
        /// texts in setTexts.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls.FdtControlChangeDeviceAddress));
            this.sgAddr = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.sgAddrLevelmaster = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.sgButtonChangeAddress = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
            this.sgListLoopCurrentMode = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdBack = new System.Windows.Forms.Button();
            this.cmdFwd = new System.Windows.Forms.Button();
            this.sgAddressPbConfig = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.lblName = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.sgLabelMessage = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.pictureBoxState = new System.Windows.Forms.PictureBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panelAction.SuspendLayout();
            this.panelParameter.SuspendLayout();
            // 
            // panelAction
            // 
            this.panelAction.Controls.Add(this.cmdCancel);
            this.panelAction.Controls.Add(this.cmdBack);
            this.panelAction.Controls.Add(this.cmdFwd);
            this.panelAction.Name = "panelAction";
            this.panelAction.Size = new System.Drawing.Size(624, 40);
            this.panelAction.Controls.SetChildIndex(this.buttonClose, 0);
            this.panelAction.Controls.SetChildIndex(this.cmdFwd, 0);
            this.panelAction.Controls.SetChildIndex(this.cmdBack, 0);
            this.panelAction.Controls.SetChildIndex(this.cmdCancel, 0);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(424, 8);
            this.buttonClose.Name = "buttonClose";
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.pictureBoxState);
            this.panelParameter.Controls.Add(this.sgLabelMessage);
            this.panelParameter.Controls.Add(this.lblName);
            this.panelParameter.Controls.Add(this.lblDescription);
            this.panelParameter.Controls.Add(this.pictureBoxIcon);
            this.panelParameter.Controls.Add(this.sgAddressPbConfig);
            this.panelParameter.Controls.Add(this.sgListLoopCurrentMode);
            this.panelParameter.Controls.Add(this.sgButtonChangeAddress);
            this.panelParameter.Controls.Add(this.sgAddrLevelmaster);
            this.panelParameter.Controls.Add(this.sgAddr);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Size = new System.Drawing.Size(664, 528);
            // 
            // statusBar1
            // 
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(624, 24);
            // 
            // sgAddr
            // 
            this.sgAddr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgAddr.CurrentValue = null;
            this.sgAddr.CurrentValueId = -1;
            this.sgAddr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgAddr.Enabled = false;
            this.sgAddr.HelpLink = null;
            this.sgAddr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgAddr.Label = "Adresse";
            this.sgAddr.Location = new System.Drawing.Point(0, 208);
            this.sgAddr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgAddr.MeasValueStatusSymbolInfo = "";
            this.sgAddr.Name = "sgAddr";
            this.sgAddr.Size = new System.Drawing.Size(664, 24);
            this.sgAddr.Sorted = false;
            this.sgAddr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgAddr.TabIndex = 0;
            this.sgAddr.ToolTip = null;
            this.sgAddr.ToolTipStatus = null;
            this.sgAddr.ValueChanged += new System.EventHandler(this.sgAddr_ValueChanged);
            // 
            // sgAddrLevelmaster
            // 
            this.sgAddrLevelmaster.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgAddrLevelmaster.CurrentValue = null;
            this.sgAddrLevelmaster.CurrentValueId = -1;
            this.sgAddrLevelmaster.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgAddrLevelmaster.Enabled = false;
            this.sgAddrLevelmaster.HelpLink = null;
            this.sgAddrLevelmaster.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgAddrLevelmaster.Label = "Levelmaster-Adresse";
            this.sgAddrLevelmaster.Location = new System.Drawing.Point(0, 344);
            this.sgAddrLevelmaster.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgAddrLevelmaster.MeasValueStatusSymbolInfo = "";
            this.sgAddrLevelmaster.Name = "sgAddrLevelmaster";
            this.sgAddrLevelmaster.Size = new System.Drawing.Size(664, 24);
            this.sgAddrLevelmaster.Sorted = false;
            this.sgAddrLevelmaster.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgAddrLevelmaster.TabIndex = 1;
            this.sgAddrLevelmaster.ToolTip = null;
            this.sgAddrLevelmaster.ToolTipStatus = null;
            this.sgAddrLevelmaster.Visible = false;
            this.sgAddrLevelmaster.ValueChanged += new System.EventHandler(this.sgAddrLevelmaster_ValueChanged);
            // 
            // sgButtonChangeAddress
            // 
            this.sgButtonChangeAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgButtonChangeAddress.ButtonText = "Übernehmen";
            this.sgButtonChangeAddress.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgButtonChangeAddress.Enabled = false;
            this.sgButtonChangeAddress.HelpLink = null;
            this.sgButtonChangeAddress.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgButtonChangeAddress.Label = null;
            this.sgButtonChangeAddress.Location = new System.Drawing.Point(0, 272);
            this.sgButtonChangeAddress.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgButtonChangeAddress.MeasValueStatusSymbolInfo = "";
            this.sgButtonChangeAddress.Name = "sgButtonChangeAddress";
            this.sgButtonChangeAddress.Size = new System.Drawing.Size(664, 24);
            this.sgButtonChangeAddress.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgButtonChangeAddress.TabIndex = 3;
            this.sgButtonChangeAddress.ToolTip = null;
            this.sgButtonChangeAddress.ToolTipStatus = null;
            this.sgButtonChangeAddress.Click += new System.EventHandler(this.sgButtonChangeAddress_Click);
            // 
            // sgListLoopCurrentMode
            // 
            this.sgListLoopCurrentMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgListLoopCurrentMode.CurrentValue = null;
            this.sgListLoopCurrentMode.CurrentValueId = -1;
            this.sgListLoopCurrentMode.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgListLoopCurrentMode.Enabled = false;
            this.sgListLoopCurrentMode.HelpLink = null;
            this.sgListLoopCurrentMode.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgListLoopCurrentMode.Label = "Loop Current Mode";
            this.sgListLoopCurrentMode.Location = new System.Drawing.Point(0, 240);
            this.sgListLoopCurrentMode.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgListLoopCurrentMode.MeasValueStatusSymbolInfo = "";
            this.sgListLoopCurrentMode.Name = "sgListLoopCurrentMode";
            this.sgListLoopCurrentMode.Size = new System.Drawing.Size(664, 24);
            this.sgListLoopCurrentMode.Sorted = false;
            this.sgListLoopCurrentMode.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgListLoopCurrentMode.TabIndex = 2;
            this.sgListLoopCurrentMode.ToolTip = null;
            this.sgListLoopCurrentMode.ToolTipStatus = null;
            this.sgListLoopCurrentMode.Visible = false;
            this.sgListLoopCurrentMode.ValueChanged += new System.EventHandler(this.sgListLoopCurrentMode_ValueChanged);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdCancel.Location = new System.Drawing.Point(16, 8);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(112, 24);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Visible = false;
            // 
            // cmdBack
            // 
            this.cmdBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBack.Enabled = false;
            this.cmdBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdBack.Location = new System.Drawing.Point(-104, 8);
            this.cmdBack.Name = "cmdBack";
            this.cmdBack.Size = new System.Drawing.Size(112, 24);
            this.cmdBack.TabIndex = 4;
            this.cmdBack.Text = "<";
            this.cmdBack.Visible = false;
            // 
            // cmdFwd
            // 
            this.cmdFwd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdFwd.Enabled = false;
            this.cmdFwd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdFwd.Location = new System.Drawing.Point(136, 8);
            this.cmdFwd.Name = "cmdFwd";
            this.cmdFwd.Size = new System.Drawing.Size(112, 24);
            this.cmdFwd.TabIndex = 6;
            this.cmdFwd.Text = ">";
            this.cmdFwd.Visible = false;
            // 
            // sgAddressPbConfig
            // 
            this.sgAddressPbConfig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgAddressPbConfig.CurrentUnit = "";
            this.sgAddressPbConfig.CurrentValue = null;
            this.sgAddressPbConfig.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
            this.sgAddressPbConfig.Enabled = false;
            this.sgAddressPbConfig.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
            this.sgAddressPbConfig.FormatInfo = 0;
            this.sgAddressPbConfig.HelpLink = null;
            this.sgAddressPbConfig.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgAddressPbConfig.Label = "Adresseinstellung";
            this.sgAddressPbConfig.Location = new System.Drawing.Point(0, 376);
            this.sgAddressPbConfig.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgAddressPbConfig.MeasValueStatusSymbolInfo = "";
            this.sgAddressPbConfig.Name = "sgAddressPbConfig";
            this.sgAddressPbConfig.Readonly = false;
            this.sgAddressPbConfig.Size = new System.Drawing.Size(664, 24);
            this.sgAddressPbConfig.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgAddressPbConfig.TabIndex = 14;
            this.sgAddressPbConfig.TabStop = false;
            this.sgAddressPbConfig.ToolTip = null;
            this.sgAddressPbConfig.ToolTipStatus = null;
            this.sgAddressPbConfig.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgAddressPbConfig.Visible = false;
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxIcon.BackColor = System.Drawing.Color.White;
            this.pictureBoxIcon.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxIcon.Image")));
            this.pictureBoxIcon.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new System.Drawing.Size(664, 192);
            this.pictureBoxIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxIcon.TabIndex = 41;
            this.pictureBoxIcon.TabStop = false;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.BackColor = System.Drawing.Color.White;
            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.Location = new System.Drawing.Point(8, 8);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(117, 16);
            this.lblName.TabIndex = 43;
            this.lblName.Text = "Geräteadresse ändern";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescription.BackColor = System.Drawing.Color.White;
            this.lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Location = new System.Drawing.Point(0, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(664, 32);
            this.lblDescription.TabIndex = 44;
            this.lblDescription.Text = "(Adresse im Gerät ändern)";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sgLabelMessage
            // 
            this.sgLabelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sgLabelMessage.HelpLink = null;
            this.sgLabelMessage.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLabelMessage.Label = "Gerät gesperrt";
            this.sgLabelMessage.Location = new System.Drawing.Point(0, 304);
            this.sgLabelMessage.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabelMessage.MeasValueStatusSymbolInfo = "";
            this.sgLabelMessage.Name = "sgLabelMessage";
            this.sgLabelMessage.Size = new System.Drawing.Size(664, 24);
            this.sgLabelMessage.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabelMessage.TabIndex = 45;
            this.sgLabelMessage.TabStop = false;
            this.sgLabelMessage.ToolTip = null;
            this.sgLabelMessage.ToolTipStatus = null;
            // 
            // pictureBoxState
            // 
            this.pictureBoxState.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxState.Image")));
            this.pictureBoxState.Location = new System.Drawing.Point(8, 304);
            this.pictureBoxState.Name = "pictureBoxState";
            this.pictureBoxState.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxState.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxState.TabIndex = 51;
            this.pictureBoxState.TabStop = false;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FdtControlChangeDeviceAddress
            // 
            this.Name = "FdtControlChangeDeviceAddress";
            this.Size = new System.Drawing.Size(624, 528);
            this.panelAction.ResumeLayout(false);
            this.panelParameter.ResumeLayout(false);
        }

        /// <summary>
        /// Startup: loads device data, prepares the status bar, detects the bus type, sets texts
        /// and the picture, and then starts the getAddress job when communication is possible. It
        /// returns true even when no job could be sent; the control then stays in error state with
        /// the change button disabled.
        /// </summary>
        protected override bool addFdtAxInit()
        {
            initDevData();
            setInfo();

            // Statusbar has been created
            initStatusBar();

            // set border icons
            statusBar1.SetDtmState(context, dictionary, FdtControlBase.ConnectionStates.ok);
            statusBar1.SetNamurIcon(DtmMethodsBase.StatusIconId.ok, dictionary);
            statusBar1.SetUserIcon(context, dictionary);
            statusBar1.SetDatasetStateIcon(devData, dictionary);
            statusBar1.SetDataSource(context, dictionary, StatusBarDb.DataSource.device, false, false);

            buttonClose.Text = dictionary.Text("13");
            // Unique owner id for this control instance; serviceCallback matches result.OwnerId
            // against it to ignore results of other controls.
            this.userControlInvokeId = Guid.NewGuid().ToString().ToUpper();

            // Reset so the extended-address warning appears at most once per initialization.
            this.bHartExtAddrWarningAlreadyShown = false;

            // Bug 7167: For the following devices, the user must not be able to turn the 'loop current mode' off.
            switch (context.DeviceTypeId)
            {
                // The match is on the DeviceTypeId string; any id not listed leaves the mode
                // changeable on P3.
                case "31181":       /* Levelflex 4-20 mA HART [0xEA8A, 0xB5BD] */
                case "50181":       /* Levelflex (Note: Device types 50181...81181 are new since revision 4.1 or 01/08) [0xFC4D, 0x9F08] */
                case "51181":       /* Levelflex [0xFC4E, 0xA009] */
                case "80181":       /* Levelflex [0x13235, 0x93BC] */
                case "81181":       /* Levelflex [0x13236, 0xCC7D] */
                    this.bLoopCurrentModeAlwaysMustBeOn = true;
                    break;
                default:
                    this.bLoopCurrentModeAlwaysMustBeOn = false;
                    break;
            }

            // sgAddressLevelmaster und sgAddressPbConfig liegen am gleichen Platz wie sgListLoopCurrentMode
            this.sgAddrLevelmaster.Top = this.sgListLoopCurrentMode.Top;
            // All three rows share one position; the bus type decides which of them becomes
            // visible.
            this.sgAddressPbConfig.Top = this.sgListLoopCurrentMode.Top;

            // A 1x1 bitmap blanks the state icon until an error image from imageList1 is shown.
            pictureBoxState.Image = new System.Drawing.Bitmap(1, 1);
            // The empty message goes with the blank icon. Both are filled again only when a read
            // fails.
            sgLabelMessage.Label = String.Empty;

            // Bundles device data, context and dictionary for the bus-type checks.
            DtmMethodArgument argument = new DtmMethodArgument(this.devData, this.context, this.dictionary);
            // The function set is chosen by the context's FunctionNameSpace. Its checks run in the
            // order HART, Modbus, PROFIBUS, so the first match wins.
            DtmMethodsBase busType = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);

            if (busType.IsHart(argument))
            {
                // busTypeDevice is sent in the job XML and selects every later bus-specific
                // branch.
                this.busTypeDevice = "HART";
            }
            else if (busType.IsModbus(argument))
            {
                this.busTypeDevice = "MODBUS_SL";
            }
            else if (busType.IsPa(argument))
            {
                this.busTypeDevice = "PB_DPV1";
            }
            else
            {
                // With no match busTypeDevice stays null, and the bus-specific switches below
                // reach their default branches.
                Debug.Assert(false, "Unsupported bus type");
            }

            // setTexts picks the address label by busTypeDevice, so it must run after the
            // detection.
            setTexts(true);
            // The header picture is loaded once and does not depend on the address.
            showInfo();

            // Without communication the read is skipped and the control goes straight to error
            // state. The address lists stay disabled as created.
            if (context.CommunicationPossible)
            {
                this.sgButtonChangeAddress.Enabled = false;

                // fetch the current address of the device  
                guiState = GuiStates.getAddress;
                // GuiId ties the job to this control's FDT invocation, and OwnerId ties the result
                // to this instance.
                JobRequestData job = new JobRequestData();
                job.BlockingGui = true;
                job.GuiId = this.fdtInvokeId;
                job.HideProgress = true;
                job.JobType = CommJob.JobTypes.changeDeviceAddress;
                job.OwnerId = this.userControlInvokeId;
                job.SendFdtOnProgress = false;
                // Reading is requested first; the panel stays disabled in getAddress state until
                // the callback delivers the current values.
                job.SpecificData = "<ChangeDeviceAddress subJob=\"getAddress\" bustype=\"" + busTypeDevice + "\" />";

                // Only the answer "1" counts as accepted; any other reply is handled as a failed
                // send.
                if (sendMessageToBoString("NewCommJob", job.Serialize()) == "1")
                {
                    // The indicator stays until serviceCallback receives the finished result and
                    // calls hideCommunication.
                    showCommunication(dictionary.Text("2188" /*lesen...*/));
                }
                else
                {
                    this.context.OnError(dictionary.Text("userB_sId_2" /*TimeOut des StS3 Server abgelaufen. :Aktion wird abgebrochen!*/));
                    // A failed send leaves the control in error state with no further job, so the
                    // change button stays disabled.
                    guiState = GuiStates.error;
                }
            }
            else
            {
                // Same end state as a failed send, but no error message is raised.
                guiState = GuiStates.error;
            }

            // Applies the state just chosen: a pending read disables the panel, and error keeps
            // the change button off.
            setCmdEnabledState();

            return true;
        }

        /// <summary>
        /// Always returns 1, whatever guiState is.
        /// </summary>
        protected override int addFdtAxPrepareToRelease()
        {
            return 1;
        }

        /// <summary>
        /// Handles messages from the communication back end. Progress messages and results that
        /// DeSerialize turns into null are ignored. Only a finished changeDeviceAddress result
        /// owned by this control is processed, and setCmdEnabledState then re-evaluates the panel
        /// and button.
        /// </summary>
        protected override void serviceCallback(string messageType, string messageData)
        {
            if (messageType == "ServiceCallbackProgress")
            {
                return;
            }

            if (messageType == "ServiceCallback")
            {
                CommServiceResult result = CommServiceResult.DeSerialize(messageData);
                if (result == null)
                {
                    return;
                }

                // Callbacks from other job types, other owners or unfinished jobs are dropped, so
                // only the final result of this control's own address job moves the state machine.
                if (result.JobType != CommJob.JobTypes.changeDeviceAddress.ToString())
                {
                    return;
                }

                if (result.OwnerId != this.userControlInvokeId)
                {
                    return;
                }

                if (result.Finished != "1")
                {
                    return;
                }

                // The indicator is hidden for every accepted finished result, whether it succeeded
                // or failed, before the state decides how to read it.
                this.hideCommunication();

                // The same job type serves both reading and writing; guiState set before sending
                // the job decides how the result is interpreted.
                switch (this.guiState)
                {
                    // Read result. A failure shows the error text and icon and ends in error
                    // state. Success fills the address lists, sets the baselines and enables the
                    // controls that apply.
                    case GuiStates.getAddress:
                        if (result.Success == 0)
                        {
                            // The failed job's message is shown; the literal "Canceled" is
                            // replaced by the localized user-cancel text.
                            string errMsg = result.ErrInfo.Message;
                            if (errMsg == "Canceled")
                            {
                                errMsg = dictionary.Text("userB_sId_3" /*Abbruch durch den Benutzer*/);
                            }

                            pictureBoxState.Image = imageList1.Images[(int)imgState_e.error];
                            sgLabelMessage.Label = errMsg;
                            // Besides the inline label, the message also appears in a modal box.
                            this.context.SpecificFunctionContext.FdtExclamationBox(errMsg);
                            this.guiState = GuiStates.error;
                        }
                        else
                        {
                            // Success clears any error icon and text left by an earlier failure.
                            pictureBoxState.Image = new System.Drawing.Bitmap(1, 1);
                            sgLabelMessage.Label = String.Empty;

                            // SpecificData must be one XML element whose attributes carry the
                            // values.
                            string resSpecificData = result.SpecificData.ToString();
                            string address = "";
                            string addressWritabilityStatus = "";
                            string addressLevelmaster = "";
                            string loopCurrentMode = "";
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(resSpecificData);

                            // GetAttribute returns an empty string, not null, for a missing
                            // attribute, so these checks always pass and absent attributes stay
                            // empty.
                            if (doc.DocumentElement.GetAttribute("address") != null)
                            {
                                address = doc.DocumentElement.GetAttribute("address");
                            }

                            if (doc.DocumentElement.GetAttribute("addressWritability") != null)
                            {
                                addressWritabilityStatus = doc.DocumentElement.GetAttribute("addressWritability");
                            }

                            if (doc.DocumentElement.GetAttribute("addressLevelmaster") != null)
                            {
                                addressLevelmaster = doc.DocumentElement.GetAttribute("addressLevelmaster");
                            }

                            if (doc.DocumentElement.GetAttribute("loopCurrentMode") != null)
                            {
                                loopCurrentMode = doc.DocumentElement.GetAttribute("loopCurrentMode");
                            }

                            // The state is ready before the lists are filled and their values
                            // selected.
                            this.guiState = GuiStates.ready;

                            // Fülle Auswahlliste für Zieladresse anwendungsabhängig
                            String parentBusType = this.context.BusTypeParent;

                            // This first switch builds the address lists for the bus type; the
                            // second switch below selects values and enables the controls.
                            switch (this.busTypeDevice)
                            {
                                case "HART":
                                    {
                                        // Define usable HART address range

                                        // HW/SW of P3 device can handle HART address range from 0 to 63 (extended HART address range)
                                        // Gateways are often (but incorrectly) flagged to support only the range from 0 to 15

                                        // Bug 16647/7738
                                        // Determine HART address range of gateway TTS300 
                                        // (Wegen des inkorrekt gesetzten HART-DD-Kennung-Bits für die Reichweite des Zeitbereichs muss man für das TTS300 eine Sonderbehandlung machen 
                                        // und hier die Reichweite noch mal neu bestimmen)
                                        uint manufId;
                                        uint devTypeId;
                                        string devName;

                                        // Range rule: non-P3 platforms get 0 ... 15. On P3 a HART
                                        // parent is checked by its device type id, and any other
                                        // parent gets 0 ... 63.
                                        if (this.context.Plattform == "P3")
                                        {
                                            if (parentBusType == "HART")
                                            {
                                                // It may be necessary to check the current parent here not the old one!!! 
                                                String parent = ParentDtm.GetParentDtmSystemTag(this.context);
                                                // Reads the manufacturer id, device type id and name
                                                // of the parent with that system tag; only devTypeId
                                                // is used below.
                                                ParentDtm.GetParentDtmDeviceTypeId(this.context, parent, out manufId, out devTypeId, out devName);


                                                // Only the listed gateway type ids are pinned; any
                                                // other HART parent type id falls to the default and
                                                // gets the extended range 0 ... 63.
                                                switch (devTypeId)
                                                {
                                                    // TTS300
                                                    // 150804 [0x24BE, 0x0107]   TTS300_Exp_SIL.dd5    52
                                                    // 230000 [0x24BE, 0x000E]   TTS300_Exp_SIL.dd5    52 
                                                    //
                                                    // SMC3000
                                                    // 160820 [0x24BE, 0x0324]    SMC3000xxB.dd5        52 
                                                    case 150804:
                                                    case 230000:
                                                    // 160820 extended range with option "width of extension without SIL", only workaround to enable usual handling, DD must implement jump mechanism
                                                    case 160820:
                                                        // These three parent ids get the extended range 0
                                                        // ... 63.
                                                        this.bExtHartAddressRangeUsable = true;
                                                        break;

                                                    // 151000 [0x24BE, 0x0176]   TTS300_Exp_SIL.dd5    52 
                                                    // 160391 [0x24BE, 0x0F7]    SMC3000xxS.dd5        52 

                                                    // 160624 [0x24BE, 0x300]    SMC3000PxxN           42
                                                    // 160625 [0x24BE, 0x0301]   SMC3000PxxB=SIL       42
                                                    // 160693 [0x24BE, 0x0307]   SMC3000P70N           42

                                                    // 170610 [0x24BE, 0x0318]   TTS300_Exp            42
                                                    // 170620 [0x24BE, 0x0319]   TTS300_Exp_SIL        42
                                                    case 151000:
                                                    case 160391:
                                                    case 160624:
                                                    case 160625:
                                                    case 160693:
                                                    case 170610:
                                                    case 170620:
                                                        {
                                                            // These parent ids are limited to 0 ... 15.
                                                            this.bExtHartAddressRangeUsable = false;
                                                        }
                                                        break;

                                                    default:
                                                        // Note: The HART-DD-ID of desired device can't be fetched, fallback: use default
                                                        // Unknown device -> force range to 0 ... 63
                                                        this.bExtHartAddressRangeUsable = true;
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // For TT, PT, LT and for e.g. an ULS gateway, the look for the gateway type is not neccesary!
                                                this.bExtHartAddressRangeUsable = true;
                                            }
                                        }
                                        else
                                        {
                                            // For all non-P3 devices (e.g. P-SMC, P4SMC, but this routine shouldn't be used) the extended range is not usable!
                                            this.bExtHartAddressRangeUsable = false;
                                        }

                                        // Address list size follows the range flag: 64 entries (0
                                        // ... 63) when the extended range is usable, otherwise 16
                                        // entries (0 ... 15).
                                        int maxAddr = this.bExtHartAddressRangeUsable ? 63 : 15;

                                        // Cleared first so that a repeated read does not add
                                        // duplicate entries.
                                        this.sgAddr.Clear();
                                        for (int a = 0; a <= maxAddr; a++)
                                        {
                                            sgAddr.Add(a, a.ToString());
                                        }
                                    }
                                    break;
                                // Modbus fills two lists, the target address and the Levelmaster
                                // address.
                                case "MODBUS_SL":
                                    this.sgAddr.Clear();
                                    // Modbus slave addresses are offered from 1 to 247; 0 is not
                                    // in the list.
                                    for (int a = 1; a <= 247; a++)
                                    {
                                        sgAddr.Add(a, a.ToString());
                                    }

                                    sgAddrLevelmaster.Clear();
                                    // Levelmaster address list holds 32 entries, 0 ... 31.
                                    for (int a = 0; a <= 31; a++)
                                    {
                                        sgAddrLevelmaster.Add(a, a.ToString());
                                    }

                                    break;
                                case "PB_DPV1":
                                    // Note: address range 1 ... 125 does not apply to TKPAs
                                    bool bIsTkpa;

                                    // TKPA detection applies only when the parent is itself on
                                    // PROFIBUS DP-V1; other parents keep the full range.
                                    if (parentBusType == "PB_DPV1")
                                    {
                                        // It may be necessary to check the current parent here not the old one!!! 
                                        String sParent = ParentDtm.GetParentDtmSystemTag(this.context);
                                        uint byManufId;
                                        uint dwDevTypeId;
                                        string sDevName;
                                        // A parent counts as TKPA only when manufacturer id 98 and
                                        // device type id 112000 both match.
                                        ParentDtm.GetParentDtmDeviceTypeId(this.context, sParent, out byManufId, out dwDevTypeId, out sDevName);
                                        // TKPA
                                        bIsTkpa = byManufId == 98 && dwDevTypeId == 112000;
                                    }
                                    else
                                    {
                                        bIsTkpa = false;
                                    }

                                    // PROFIBUS range: 1 ... 121 below a TKPA parent, otherwise 0
                                    // ... 126.
                                    int minAddr = bIsTkpa ? 1 : 0;
                                    int maxPbAddr = bIsTkpa ? 121 : 126;

                                    // Example: a TKPA parent gives 121 entries with ids 1 ... 121;
                                    // any other parent gives 127 entries with ids 0 ... 126.
                                    this.sgAddr.Clear();
                                    for (int a = minAddr; a <= maxPbAddr; a++)
                                    {
                                        sgAddr.Add(a, a.ToString());
                                    }
                                    break;
                                default:
                                    Debug.Assert(false, "Unsupported bus type: " + this.busTypeDevice);
                                    break;
                            }

                            // Fülle Auswahlliste für Loop Current Mode und setze neuen Wert
                            switch (this.busTypeDevice)
                            {
                                // HART shows the loop current mode list, selects the read address
                                // and mode, and enables the address list.
                                case "HART":
                                    // The list is visible on every platform, but it can be edited
                                    // only on P3 and only when the device is not forced to on.
                                    this.sgListLoopCurrentMode.Visible = true;

                                    /* Bug 9083: show LCM for all P4 devices */
                                    // Bug 8227: LCM not modifiable with P-SMC
                                    this.sgListLoopCurrentMode.Enabled = (this.context.Plattform == "P3") && (!this.bLoopCurrentModeAlwaysMustBeOn);

                                    // Int32.Parse throws on an empty or non-numeric address, so
                                    // the getAddress result must carry address and loopCurrentMode
                                    // for HART.
                                    this.oldAddr = Int32.Parse(address);
                                    try
                                    {
                                        // Assigning a value not present in the list can throw; the
                                        // selection is then cleared to -1, which keeps the change
                                        // button disabled.
                                        this.sgAddr.CurrentValue = oldAddr.ToString();
                                    }
                                    catch
                                    {
                                        this.sgAddr.CurrentValueId = -1;
                                    }
                                    // For HART sgAddr is enabled regardless of writability; only
                                    // PROFIBUS evaluates addressWritability.
                                    this.sgAddr.Enabled = true;

                                    this.oldLoopCurrentMode = Int32.Parse(loopCurrentMode);

                                    if (this.bLoopCurrentModeAlwaysMustBeOn)
                                    {
                                        // Forced to 'on' even if the device reported 'off', so for
                                        // these devices a mode difference alone enables the change
                                        // button and writes 'on' back.
                                        this.sgListLoopCurrentMode.CurrentValueId = 1;  // index '1' maps to 'on'
                                    }
                                    else
                                    {
                                        // The device's reported mode becomes the selected list id
                                        // as it is.
                                        this.sgListLoopCurrentMode.CurrentValueId = this.oldLoopCurrentMode;
                                    }
                                    break;
                                // Modbus selects both lists from the read values and enables them.
                                // Writability and loop current mode play no part.
                                case "MODBUS_SL":
                                    this.oldAddr = Int32.Parse(address);
                                    try
                                    {
                                        this.sgAddr.CurrentValue = oldAddr.ToString();
                                    }
                                    catch
                                    {
                                        this.sgAddr.CurrentValueId = -1;
                                    }

                                    this.sgAddrLevelmaster.Visible = true;

                                    // An empty or missing addressLevelmaster throws here, so a
                                    // Modbus read result must carry it.
                                    this.oldLmAddr = Int32.Parse(addressLevelmaster);
                                    try
                                    {
                                        this.sgAddrLevelmaster.CurrentValue = oldLmAddr.ToString();
                                    }
                                    catch
                                    {
                                        this.sgAddrLevelmaster.CurrentValueId = -1;
                                    }

                                    this.sgAddr.Enabled = true;
                                    this.sgAddrLevelmaster.Enabled = true;
                                    break;
                                // For PROFIBUS, the writability code decides the description text
                                // and whether the address may be edited.
                                case "PB_DPV1":
                                    this.oldAddr = Int32.Parse(address);
                                    // PROFIBUS results must carry addressWritability as a number;
                                    // values outside the enum show "?" but still leave the address
                                    // editable.
                                    this.addressWritability = Int32.Parse(addressWritabilityStatus);

                                    {
                                        string addrChgStatusDescr;

                                        // Example: attribute "0" picks dipAddressActive, "2" picks
                                        // addrChangeable, and "5" falls to the default and shows
                                        // "?".
                                        switch (this.addressWritability)
                                        {
                                            case (int)addressWritabilityEnum.dipAddressActive:
                                                addrChgStatusDescr = this.dictionary.Text("userA_sId_640" /*EingestellteDIP-Adresseaktiv*/);
                                                break;
                                            case (int)addressWritabilityEnum.addrChangeInhibitFlagSet:
                                                addrChgStatusDescr = this.dictionary.Text("userA_sId_641" /*AdressenberschreibungausgeschaltetEEPROMWertaktiv*/);
                                                break;
                                            case (int)addressWritabilityEnum.addrChangeable:
                                                addrChgStatusDescr = this.dictionary.Text("userA_sId_642" /*AdressenberschreibungeingeschaltetC1ChgConfigausgesteuert*/);
                                                break;
                                            default:
                                                addrChgStatusDescr = "?";
                                                break;
                                        }

                                        /* Bug 14251: the label sgAddressPbConfig shows that the devices' current address is 
                                           writable via c1ChgConfig */
                                        this.sgAddressPbConfig.Visible =
                                            (context.FunctionNameSpace == "protrac") || 
                                            (context.FunctionNameSpace == "P3") || 
                                            (context.FunctionNameSpace == "P3Bar") || 
                                            context.FunctionNameSpace == "P3FMCW";

                                        // The row is visible only for the four listed function
                                        // namespaces. The text is set in every case, and the field
                                        // stays disabled for display only.
                                        this.sgAddressPbConfig.CurrentValue = addrChgStatusDescr;
                                        this.sgAddressPbConfig.Enabled = false;

                                        // With the DIP address active the device address is set by
                                        // hardware switches, so the selection is locked.
                                        if (this.addressWritability == (int)addressWritabilityEnum.dipAddressActive)
                                        {
                                            this.sgAddr.Enabled = false;
                                        }
                                        else
                                        {
                                            this.sgAddr.Enabled = true;
                                        }
                                        // The read address is selected even when the list is
                                        // locked, so the current value is shown.
                                        try
                                        {
                                            this.sgAddr.CurrentValue = oldAddr.ToString();
                                        }
                                        catch
                                        {
                                            this.sgAddr.CurrentValueId = -1;
                                        }
                                    }
                                    break;
                                default:
                                    Debug.Assert(false, "Unsupported bus type: " + this.busTypeDevice);
                                    break;
                            }
                        }
                        break;
                    // Write result. A failure shows only a message box and ends in error state,
                    // keeping the old baselines. Success stores the returned values into device
                    // variables and makes them the new baselines.
                    case GuiStates.changeAddress:
                        if (result.Success == 0)
                        {
                            context.SpecificFunctionContext.FdtExclamationBox(result.ErrInfo.Message);
                            this.guiState = GuiStates.error;
                        }
                        else
                        {
                            // A write result carries the same attributes as a read result and is
                            // parsed in the same way.
                            string resSpecificData = result.SpecificData.ToString();
                            string address = "";
                            string addressWritabilityStatus = "";
                            string addressLevelmaster = "";
                            string loopCurrentMode = "";

                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(resSpecificData);

                            if (doc.DocumentElement.GetAttribute("address") != null)
                            {
                                address = doc.DocumentElement.GetAttribute("address");
                            }

                            if (doc.DocumentElement.GetAttribute("addressWritability") != null)
                            {
                                addressWritabilityStatus = doc.DocumentElement.GetAttribute("addressWritability");
                            }

                            if (doc.DocumentElement.GetAttribute("addressLevelmaster") != null)
                            {
                                addressLevelmaster = doc.DocumentElement.GetAttribute("addressLevelmaster");
                            }

                            if (doc.DocumentElement.GetAttribute("loopCurrentMode") != null)
                            {
                                loopCurrentMode = doc.DocumentElement.GetAttribute("loopCurrentMode");
                            }

                            // Set variables accordingly
                            switch (this.busTypeDevice)
                            {
                                // HART stores the returned address in both HartAddress and
                                // TargetAddress. The parses below require address and
                                // loopCurrentMode in the result.
                                case "HART":
                                    devData.Variables.GetItemByID("HartAddress").ValueStr = address;
                                    devData.Variables.GetItemByID("TargetAddress").ValueStr = address;

                                    // Only with P3 LCM can be swiched off. With gateways it should be taken over automatically by the tree structure.
                                    if (this.context.Plattform == "P3")
                                    {
                                        // Note: LCM is bound to a full dtm, thus it will be disabled when the address changes.																									  
                                        devData.Variables.GetItemByID("LoopCurrentMode").ValueInt = Int32.Parse(loopCurrentMode);
                                    }

                                    // The written values become the new baseline, so
                                    // setCmdEnabledState disables the button until the user picks
                                    // something different again.
                                    this.oldLoopCurrentMode = Int32.Parse(loopCurrentMode);
                                    this.oldAddr = Int32.Parse(address);
                                    break;
                                // Empty values are skipped here because the result may lack them;
                                // parsing an empty string would throw.
                                case "MODBUS_SL":
                                    // Note: Do not assign if values are empty, can be empty if change address is followed by a manual connect
                                    if (address != "")
                                    {
                                        devData.Variables.GetItemByID("ModbusAddress").ValueStr = address;
                                        this.oldAddr = Int32.Parse(address);
                                    }

                                    // Note: Do not assign if values are empty, can be empty if change address is followed by a manual connect
                                    if (addressLevelmaster != "")
                                    {
                                        devData.Variables.GetItemByID("LevelmasterAddress").ValueStr = addressLevelmaster;
                                        this.oldLmAddr = Int32.Parse(addressLevelmaster);
                                    }

                                    // Note: TargetAddress dos not exist with USB-connection
                                    if (context.BusTypeParent != "USB" && address != "")
                                    {
                                        devData.Variables.GetItemByID("TargetAddress").ValueStr = address;
                                    }
                                    break;
                                // On P3 the address and writability go into the PA_PB_ variables
                                // and the description is formatted again. Other platforms store
                                // only ProfibusAddress and TargetAddress.
                                case "PB_DPV1":
                                    if (this.context.Plattform == "P3")
                                    {
                                        devData.Variables.GetItemByID("PA_PB_DeviceAddress_Data").ValueStr = address;
                                        devData.Variables.GetItemByID("TargetAddress").ValueStr = address;
                                        devData.Variables.GetItemByID("PA_PB_DeviceAddressWritability_Data").ValueStr = addressWritabilityStatus;

                                        DtmMethodArgument argument = new DtmMethodArgument(this.devData, this.context, this.dictionary);
                                        // After a write, the displayed text is formatted from the
                                        // variable just stored. The read path instead maps the
                                        // code to dictionary texts itself.
                                        string addrChgStatusDescr = DocumentationUtil.FormattedVariableValue("PA_PB_DeviceAddressWritability_Data", argument);

                                        this.sgAddressPbConfig.CurrentValue = addrChgStatusDescr;
                                    }
                                    else
                                    {
                                        devData.Variables.GetItemByID("ProfibusAddress").ValueStr = address;
                                        devData.Variables.GetItemByID("TargetAddress").ValueStr = address;
                                    }

                                    // addressWritability keeps the value read at startup; only the
                                    // address baseline moves here.
                                    this.oldAddr = Int32.Parse(address);
                                    break;
                                default:
                                    Debug.Assert(false, "Unsupported bus type: " + this.busTypeDevice);
                                    break;
                            }

                            // Back to ready, so the next change is compared with the new
                            // baselines.
                            this.guiState = GuiStates.ready;
                        }
                        break;
                    // Results that arrive in ready or error state change nothing, but
                    // setCmdEnabledState still runs afterwards.
                    case GuiStates.ready:
                        // Ignore
                        break;
                    case GuiStates.error:
                        // Ignore
                        break;
                }

                // Runs for every accepted finished result; it re-enables the panel once the state
                // is ready or error.
                setCmdEnabledState();
            }
        }

        /// <summary>
        /// The status bar connection icon becomes unknown, and texts are reloaded only if the
        /// language changed. Lists, selections and baselines are left as they are.
        /// </summary>
        protected override void executionContextChanged(DtmContext oldContext)
        {
            statusBar1.SetDtmState(context, dictionary, FdtControlBase.ConnectionStates.unknown);

            if (context.LanguageId != oldContext.LanguageId)
            {
                setTexts(false);
            }
        }

        #region private methods

        /// <summary>
        /// Sets labels and the button text from the dictionary. With bStartup true it also rebuilds
        /// the loop current mode list with id 0 for off and id 1 for on, the ids that
        /// oldLoopCurrentMode and the click handler rely on.
        /// </summary>
        private void setTexts(bool bStartup)
        {
            this.lblName.Text = dictionary.Text("userA_sId_120223_083119" /*Adressebearbeiten:*/);
            this.lblDescription.Text = "(" + dictionary.Text("userA_sId_239" /*lesenundeinstellen*/) + ")";

            // Modbus uses its own dictionary key for the target address label.
            if (this.busTypeDevice == "MODBUS_SL")
            {
                this.sgAddr.Label = dictionary.Text("userA_sId_110921_155237" /*Target Address*/);
            }
            else
            {
                this.sgAddr.Label = dictionary.Text("40" /*Target-Address*/);
            }

            this.sgAddrLevelmaster.Label = dictionary.Text("userA_sId_110715_135951" /*Adresse Levelmaster*/);
            this.sgButtonChangeAddress.ButtonText = dictionary.Text("5323" /*Übernehmen (F7)*/);
            this.sgListLoopCurrentMode.Label = dictionary.Text("userA_sId_120419_142054" /* Loop Current Mode */);

            // List items are only filled at startup; on a language change only labels are renamed,
            // so the current selection is kept.
            if (bStartup)
            {
                // Fill list elements now since translation is available
                this.sgListLoopCurrentMode.Clear();
                this.sgListLoopCurrentMode.Add(0, dictionary.Text("userA_sId_120419_142113" /* off */));
                this.sgListLoopCurrentMode.Add(1, dictionary.Text("userA_sId_120419_142134" /* on */));
            }
        }

        /// <summary>
        /// Recomputes enablement from guiState and the selections. The panel follows the state, and
        /// the change button is on only in ready state, with a valid address, when the selection
        /// differs from the baselines.
        /// </summary>
        private void setCmdEnabledState()
        {
            bool bAddressChanged = false;

            // While a job is running (getAddress or changeAddress) the whole parameter panel is
            // disabled, so no selection can change until the callback sets ready or error.
            this.panelParameter.Enabled = guiState == GuiStates.ready || guiState == GuiStates.error;

            switch (this.busTypeDevice)
            {
                case "HART":
                    {
                        // Example: with old address 3 and mode 0, selecting address 3 and mode 1
                        // enables the button, while selecting 3 and 0 does not.
                        int loopCurrMode = this.sgListLoopCurrentMode.CurrentValueId;

                        // For HART a change of loop current mode alone counts as a change, so the
                        // button enables even when the address is unchanged.
                        bAddressChanged = (sgAddr.CurrentValueId >= 0)
                                            && (   (sgAddr.CurrentValue != oldAddr.ToString())
                                                || (loopCurrMode != this.oldLoopCurrentMode));
                    }
                    break;
                case "MODBUS_SL":
                    // Both Modbus lists need a selection, and a change in either address enables
                    // the button. Example: with old values 5 and 2, selecting 5 and 3 enables it.
                    bAddressChanged = (sgAddr.CurrentValueId >= 0) && (sgAddrLevelmaster.CurrentValueId >= 0)
                                        && ((sgAddr.CurrentValue != oldAddr.ToString()) || (sgAddrLevelmaster.CurrentValue != oldLmAddr.ToString()));
                    break;
                case "PB_DPV1":
                    // PROFIBUS compares only the address.
                    bAddressChanged = (sgAddr.CurrentValueId >= 0) && (sgAddr.CurrentValue != oldAddr.ToString());
                    break;
                default:
                    Debug.Assert(false, "Unsupported bus type: " + this.busTypeDevice);
                    break;
            }

            // change address is only enabled in ready state with a valid address selected
            this.sgButtonChangeAddress.Enabled = (guiState == GuiStates.ready && sgAddr.CurrentValueId >= 0) ? bAddressChanged : false;
        }

        /// <summary>
        /// Handles a change of address selection. For HART with a valid selection it proposes a
        /// loop current mode for the new address; it then always refreshes the button state.
        /// </summary>
        private void sgAddr_ValueChanged(object sender, EventArgs e)
        {
            if (this.busTypeDevice == "HART")
            {
                if (this.sgAddr.CurrentValueId >= 0)
                {
                    int newLoopCurrentModeValue;
                    // CurrentValue is the address text added with the list entry, so it parses
                    // back to the address number.
                    int newAddr = Int32.Parse(sgAddr.CurrentValue);

                    // Loop current mode must be always 'on' with some devices
                    if (this.bLoopCurrentModeAlwaysMustBeOn)
                    {
                        // Devices flagged in addFdtAxInit keep the mode at 'on' whatever address
                        // is picked, so the list can never show 'off' for them.
                        newLoopCurrentModeValue = 1;  // index '1' maps to 'on'
                    }
                    else
                    {
                        if (newAddr != oldAddr)
                        {
                            // Suggested loop current mode when the address changes: address 0
                            // proposes 'on' (1), any other address proposes 'off' (0). Returning
                            // to the old address restores the device's current mode instead of a
                            // suggestion.
                            newLoopCurrentModeValue = (newAddr == 0) ? 1 : 0;
                        }
                        else
                        {
                            newLoopCurrentModeValue = this.oldLoopCurrentMode;
                        }
                    }

                    // Example: for a device at address 2 with mode 0, selecting 0 proposes 1,
                    // selecting 7 proposes 0, and selecting 2 again restores 0.
                    this.sgListLoopCurrentMode.CurrentValueId = newLoopCurrentModeValue;
                }
            }

            setCmdEnabledState();
        }

        /// <summary>
        /// A mode change only re-evaluates the change button.
        /// </summary>
        private void sgListLoopCurrentMode_ValueChanged(object sender, EventArgs e)
        {
            setCmdEnabledState();
        }

        /// <summary>
        /// A Levelmaster change only re-evaluates the change button.
        /// </summary>
        private void sgAddrLevelmaster_ValueChanged(object sender, EventArgs e)
        {
            setCmdEnabledState();
        }

        /// <summary>
        /// Builds the changeAddress request XML from the bus type and the new values, asks for
        /// confirmation where the device needs it, and sends the job only when something changed
        /// and the user did not decline.
        /// </summary>
        private void sgButtonChangeAddress_Click(object sender, EventArgs e)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<ChangeDeviceAddress subJob=\"changeAddress\" />");
            bool isValueChange = false;

            doc.DocumentElement.SetAttribute("bustype", this.busTypeDevice);

            switch (this.busTypeDevice)
            {
                case "HART":
                    {
                        // Parsing needs a valid selection, which is guaranteed because the button
                        // is enabled only when sgAddr has one.
                        int addr = Int32.Parse(sgAddr.CurrentValue);
                        doc.DocumentElement.SetAttribute("address", addr.ToString());
                        int loopCurrentMode = this.sgListLoopCurrentMode.CurrentValueId;
                        doc.DocumentElement.SetAttribute("loopCurrentMode", loopCurrentMode.ToString());

                        // For HART the address and mode are always put into the request; the job
                        // is only sent when one of them differs from the baseline.
                        if ((addr != oldAddr) || (loopCurrentMode != this.oldLoopCurrentMode))
                        {
                            isValueChange = true;

                            /* Bug 13343/16647/7738: Show warning about further device functionality after HART address extension
                               (e.g. LCM can only be toggled via 'LCM'-procedure) */
                            if (addr >= 16 && !this.bHartExtAddrWarningAlreadyShown)
                            {
                                String msg = dictionary.Text("userA_sId_635" /* HART address had been changed to a value >= 16, the loop current mode can now only be switched on or off with the additional procedure 'LCM' */);
                                // The default button is No. Declining cancels the send and leaves
                                // the flag unset, so the warning appears again on the next try;
                                // accepting suppresses it until the next initialization.
                                if (this.context.SpecificFunctionContext.FdtQuestionBox(msg, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) == DialogResult.No)
                                {
                                    isValueChange = false;
                                }
                                else
                                {
                                    this.bHartExtAddrWarningAlreadyShown = true;
                                }
                            }
                        }
                    }
                    break;
                case "MODBUS_SL":
                    {
                        // Example: with old values 5 and 2, choosing 5 and 3 writes only
                        // addressLevelmaster="3" and leaves address out.
                        int addr = Int32.Parse(sgAddr.CurrentValue);
                        // Modbus only sends the attributes that changed, so an unchanged address
                        // or Levelmaster address is omitted from the request.
                        if (addr != oldAddr)
                        {
                            isValueChange = true;
                            doc.DocumentElement.SetAttribute("address", addr.ToString());
                        }

                        // Needs a Levelmaster selection; the button is enabled for Modbus only
                        // when both lists have one.
                        addr = Int32.Parse(sgAddrLevelmaster.CurrentValue);
                        if (addr != oldLmAddr)
                        {
                            isValueChange = true;
                            doc.DocumentElement.SetAttribute("addressLevelmaster", addr.ToString());
                        }
                    }
                    break;
                case "PB_DPV1":
                    // Business logic for PB devices:
                    // 1. Write new address value to device
                    // 2. Read all values to device (flow: starting reading of all values after writing of new address value)
                    {
                        // The address is always put into the request, but the job is sent only
                        // when it differs from oldAddr.
                        int addr = Int32.Parse(sgAddr.CurrentValue);
                        doc.DocumentElement.SetAttribute("address", addr.ToString());

                        if (addr != this.oldAddr)
                        {
                            isValueChange = true;

                            // With the inhibit flag set the user must confirm; the default button
                            // is No, so Enter cancels the write.
                            if (this.addressWritability == (int)addressWritabilityEnum.addrChangeInhibitFlagSet)
                            {
                                String msg = dictionary.Text("userA_sId_643");
                                if (this.context.SpecificFunctionContext.FdtQuestionBox(msg, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) == DialogResult.No)
                                {
                                    isValueChange = false;
                                }
                            }
                        }
                    }
                    break;
                default:
                    Debug.Assert(false, "Unsupported bus type: " + this.busTypeDevice);
                    break;
            }

            // No job is sent when nothing changed or the user declined, and guiState stays ready.
            if (isValueChange)
            {
                // State is set before the job is sent so the callback, which may arrive during
                // sending, is handled as a write result.
                guiState = GuiStates.changeAddress;
                // Same job settings as the read in addFdtAxInit; only SpecificData differs,
                // carrying the changeAddress request XML.
                JobRequestData job = new JobRequestData();
                job.BlockingGui = true;
                job.GuiId = this.fdtInvokeId;
                job.HideProgress = true;
                job.JobType = CommJob.JobTypes.changeDeviceAddress;
                job.OwnerId = this.userControlInvokeId;
                job.SendFdtOnProgress = false;
                job.SpecificData = doc.OuterXml;

                if (sendMessageToBoString("NewCommJob", job.Serialize()) == "1")
                {
                    showCommunication(dictionary.Text("userA_sId_239" /*lesenundeinstellen*/));
                }
                else
                {
                    this.context.OnError(dictionary.Text("userB_sId_2" /*TimeOut des StS3 Server abgelaufen. :Aktion wird abgebrochen!*/));
                    // A failed send leaves error state, so the button stays off and the baselines
                    // are unchanged.
                    this.guiState = GuiStates.error;
                }

                // Disables the panel while the write runs, or keeps the button off after a failed
                // send.
                setCmdEnabledState();
            }
        }

        /// <summary>
        /// Gets the picture generator named PictureGeneratorChangeAddress, initializes it with the
        /// bitmap folder, view settings, variables and dictionary, and shows the picture it returns
        /// for an empty key.
        /// </summary>
        private void showInfo()
        {
            DtmMethodArgument argument = new DtmMethodArgument(this.devData, this.context, this.dictionary);

            this.pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorChangeAddress");
            // The bitmap folder is DtmPath followed by \Bitmaps\.
            this.pictGen.Initialize(argument.Context.DtmPath + @"\Bitmaps\", this.viewSettings, argument.Variables, 0, argument.Dictionary, argument.Context);
            pictureBoxIcon.Image = this.pictGen.GetPicture("");
        }

        #endregion
    }
}
