/*
 * Provides an FDT user control that changes a field device's bus address, and for HART also its
 * loop current mode, by running a chain of changeSlaveAddress communication jobs. Each job carries
 * the serialized parameters object, and its GuiState names the current step. serviceCallback
 * accepts only finished replies that carry this control's owner id and the same GuiState, replaces
 * parameters with the reply, and then moves on to the next step or back to ready or error.
 * addFdtAxInit starts the chain with a communication path check. On an I2C channel the device is
 * then identified; on a HART channel the user picks the current address, and a check of that
 * address follows. setCmdEnabledState runs after each step and derives panel and button enabling
 * from GuiState and the current selections.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
    public class FdtControlChangeSlaveAddress : FdtControlSimpleSg
    {
        #region Components
        /// <summary>
        /// Holds the current address. For an I2C channel it gets a single entry taken from the
        /// identify reply. For a HART channel it lists every address the channel supports, and
        /// choosing one starts the check of that address.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgOld;
        /// <summary>
        /// Holds the target address. It stays empty and disabled until a reply has supplied the
        /// address range. On HART, choosing a value that differs from sgOld starts a check that the
        /// new address is free.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgNew;
        private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabel1;
        /// <summary>
        /// Hidden and disabled at start. Entry id 1 is read as "loop current mode on" by
        /// setCmdEnabledState and sgButtonChangeAddress_Click. The list is shown only when the
        /// channel or sensor bus type is HART.
        /// </summary>
        private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgListLoopCurrentMode;
        private ZALVAREN.EddDtmSuite.sgControls.sgButton sgButtonChangeAddress;
        #endregion

        #region Custom data member

        /// <summary>
        /// Bus type of the channel, as answered by the "GetBusType" message after the communication
        /// path check. Until then it is null, so the address handlers fall into their default
        /// branch. Only "I2C" and "HART" are handled by the selection handlers.
        /// </summary>
        private string busTypeChannel;

        /// <summary>
        /// Loaded from parameters.LoopCurrentMode in the identifySlave and checkOldAddrOccupied
        /// replies. setCmdEnabledState compares it against the list selection, so on HART a change
        /// of mode alone can enable the button even when the address is unchanged.
        /// </summary>
        private bool bLoopCurrentModeOld; // remember the old current mode to find out if the current mode has changed and an update of the valid addresses ranges is needed

        /// <summary>
        /// Set to true only by a failed checkNewAddrFree reply. It is reset to false by a
        /// successful check, by an I2C selection, or when the new address equals the old one. While
        /// it is true, the button stays disabled unless sgNew equals sgOld.
        /// </summary>
        private bool bNewAddressOccupied; // specifies if the new defined bus address is already given

        /// <summary>
        /// Becomes true once the user has confirmed the warning for a HART target address of 16 or
        /// higher. Nothing shown resets it, so the question is asked at most once for each instance
        /// of this control.
        /// </summary>
        private bool bHartExtAddrWarningAlreadyShown;
        /// <summary>
        /// Read once in addFdtAxInit. When true, HART address lists run from 0 to 63 (64 entries);
        /// otherwise they run from 0 to 15 (16 entries). For sgNew after the old address check,
        /// HartRev must also be 6 or higher.
        /// </summary>
        private bool bHartChannelSupportesExtAddrRange;

        #endregion

        #region Custom data structures

        /// <summary>
        /// Request and reply payload shared with the communication jobs. Its GuiState acts as this
        /// control's state machine: every job serializes it, and every accepted reply replaces the
        /// whole object, so fields such as BusTypeSensor, HartRev and AddressWritability are only
        /// valid after the reply that fills them.
        /// </summary>
        private CsrChangeSlaveAddress parameters;

        #endregion

        /// <summary>
        /// Uppercase GUID created in addFdtAxInit and sent as OwnerId on every job. serviceCallback
        /// drops any reply whose OwnerId differs, so another instance of this control cannot
        /// consume these replies.
        /// </summary>
        private string userControlInvokeId;
        #region Constructors
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// FdtControlChangeSlaveAddress constructor
        /// </summary>
        public FdtControlChangeSlaveAddress()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
        }
        #endregion

        #region Control dispose handling
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class is always called so its
            // own resources are released as well.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Component Designer generated code

        /// <summary>
        /// All three lists and the button start disabled, and the loop current mode list starts
        /// hidden. The service replies and setCmdEnabledState enable them later, once the bus type
        /// and address range are known.
        /// </summary>
        private void InitializeComponent()
        {
            this.sgOld = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.sgNew = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.sgLabel1 = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
            this.sgButtonChangeAddress = new ZALVAREN.EddDtmSuite.sgControls.sgButton();
            this.sgListLoopCurrentMode = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.panelParameter.SuspendLayout();
            // 
            // panelAction
            // 
            this.panelAction.Name = "panelAction";
            // 
            // buttonClose
            // 
            this.buttonClose.Name = "buttonClose";
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.sgListLoopCurrentMode);
            this.panelParameter.Controls.Add(this.sgButtonChangeAddress);
            this.panelParameter.Controls.Add(this.sgLabel1);
            this.panelParameter.Controls.Add(this.sgNew);
            this.panelParameter.Controls.Add(this.sgOld);
            this.panelParameter.Name = "panelParameter";
            // 
            // statusBar1
            // 
            this.statusBar1.Name = "statusBar1";
            // 
            // sgOld
            // 
            this.sgOld.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.sgOld.CurrentValue = null;
            this.sgOld.CurrentValueId = -1;
            this.sgOld.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgOld.Enabled = false;
            this.sgOld.HelpLink = null;
            this.sgOld.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgOld.Label = "Bisherige Adresse";
            this.sgOld.Location = new System.Drawing.Point(0, 88);
            this.sgOld.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgOld.MeasValueStatusSymbolInfo = "";
            this.sgOld.Name = "sgOld";
            this.sgOld.Size = new System.Drawing.Size(624, 24);
            this.sgOld.Sorted = false;
            this.sgOld.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgOld.TabIndex = 0;
            this.sgOld.ToolTip = null;
            this.sgOld.ToolTipStatus = null;
            this.sgOld.ValueChanged += new System.EventHandler(this.sgOld_ValueChanged);
            // 
            // sgNew
            // 
            this.sgNew.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.sgNew.CurrentValue = null;
            this.sgNew.CurrentValueId = -1;
            this.sgNew.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgNew.Enabled = false;
            this.sgNew.HelpLink = null;
            this.sgNew.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgNew.Label = "Neue Zieladresse";
            this.sgNew.Location = new System.Drawing.Point(0, 120);
            this.sgNew.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgNew.MeasValueStatusSymbolInfo = "";
            this.sgNew.Name = "sgNew";
            this.sgNew.Size = new System.Drawing.Size(624, 24);
            this.sgNew.Sorted = false;
            this.sgNew.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNew.TabIndex = 1;
            this.sgNew.ToolTip = null;
            this.sgNew.ToolTipStatus = null;
            this.sgNew.ValueChanged += new System.EventHandler(this.sgNew_ValueChanged);
            // 
            // sgLabel1
            // 
            this.sgLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.sgLabel1.HelpLink = null;
            this.sgLabel1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgLabel1.Label = "Geräteadressen ändern";
            this.sgLabel1.Location = new System.Drawing.Point(0, 48);
            this.sgLabel1.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgLabel1.MeasValueStatusSymbolInfo = "";
            this.sgLabel1.Name = "sgLabel1";
            this.sgLabel1.Size = new System.Drawing.Size(624, 24);
            this.sgLabel1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgLabel1.TabIndex = 2;
            this.sgLabel1.ToolTip = null;
            this.sgLabel1.ToolTipStatus = null;
            // 
            // sgButtonChangeAddress
            // 
            this.sgButtonChangeAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.sgButtonChangeAddress.ButtonText = "Übernehmen";
            this.sgButtonChangeAddress.Enabled = false;
            this.sgButtonChangeAddress.HelpLink = null;
            this.sgButtonChangeAddress.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgButtonChangeAddress.Label = null;
            this.sgButtonChangeAddress.Location = new System.Drawing.Point(0, 184);
            this.sgButtonChangeAddress.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgButtonChangeAddress.MeasValueStatusSymbolInfo = "";
            this.sgButtonChangeAddress.Name = "sgButtonChangeAddress";
            this.sgButtonChangeAddress.Size = new System.Drawing.Size(624, 24);
            this.sgButtonChangeAddress.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgButtonChangeAddress.TabIndex = 3;
            this.sgButtonChangeAddress.ToolTip = null;
            this.sgButtonChangeAddress.ToolTipStatus = null;
            this.sgButtonChangeAddress.Click += new System.EventHandler(this.sgButtonChangeAddress_Click);
            // 
            // sgListLoopCurrentMode
            // 
            this.sgListLoopCurrentMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.sgListLoopCurrentMode.CurrentValue = null;
            this.sgListLoopCurrentMode.CurrentValueId = -1;
            this.sgListLoopCurrentMode.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgListLoopCurrentMode.Enabled = false;
            this.sgListLoopCurrentMode.HelpLink = null;
            this.sgListLoopCurrentMode.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgListLoopCurrentMode.Label = "Loop Current Mode";
            this.sgListLoopCurrentMode.Location = new System.Drawing.Point(0, 152);
            this.sgListLoopCurrentMode.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgListLoopCurrentMode.MeasValueStatusSymbolInfo = "";
            this.sgListLoopCurrentMode.Name = "sgListLoopCurrentMode";
            this.sgListLoopCurrentMode.Size = new System.Drawing.Size(624, 24);
            this.sgListLoopCurrentMode.Sorted = false;
            this.sgListLoopCurrentMode.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgListLoopCurrentMode.TabIndex = 2;
            this.sgListLoopCurrentMode.ToolTip = null;
            this.sgListLoopCurrentMode.ToolTipStatus = null;
            this.sgListLoopCurrentMode.Visible = false;
            this.sgListLoopCurrentMode.ValueChanged += new System.EventHandler(this.sgListLoopCurrentMode_ValueChanged);
            // 
            // FdtControlChangeSlaveAddress
            // 
            this.Name = "FdtControlChangeSlaveAddress";
            this.panelParameter.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Initialize the FDT procedure.
        /// This Routine is only executed once.
        /// </summary>
        /// <returns>true = ok, false = error</returns>
        protected override bool addFdtAxInit()
        {
            // Device data and info must be set up before the status bar icons below read devData
            // and context.
            base.initDevData();
            base.setInfo();
            this.initStatusBar();
            // The status bar starts with an unknown connection state, the offline icon and no data
            // source; executionContextChanged later sets the state to ok.
            statusBar1.SetDtmState(context, dictionary, ConnectionStates.unknown);
            statusBar1.SetNamurIcon(DtmMethodsBase.StatusIconId.offlineWithParameter, dictionary);
            statusBar1.SetUserIcon(context, dictionary);
            statusBar1.SetDatasetStateIcon(devData, dictionary);
            statusBar1.SetDataSource(context, dictionary, StatusBarDb.DataSource.None, false, false);

            this.buttonClose.Text = dictionary.Text("13");

            // A fresh id per initialisation, so replies to jobs from another control, or another
            // instance, fail the OwnerId check in serviceCallback.
            userControlInvokeId = System.Guid.NewGuid().ToString().ToUpper();
            // true also fills the loop current mode list with its two entries, ids 0 and 1.
            setTexts(true);

            // A new payload starts as ready, but the branches below immediately switch it to
            // checkCommunicationPath or to error.
            parameters = new CsrChangeSlaveAddress();
            parameters.GuiState = CsrChangeSlaveAddress.GuiStates.ready;

            bHartExtAddrWarningAlreadyShown = false;
            // The returned object is cast to bool, so a non-boolean result throws here. The value
            // fixes the HART address range for the lifetime of the control.
            bHartChannelSupportesExtAddrRange = (bool)context.FunctionCall.InvokeFunction("Hart7AddressRangeSupport", new DtmMethodArgument(devData, context, dictionary), false);

            // Without communication no job is sent; the error state then keeps the button disabled
            // once setCmdEnabledState runs.
            if (context.CommunicationPossible)
            {
                panelParameter.Enabled = true;
                sgButtonChangeAddress.Enabled = false;

                // Until the channel change reply arrives, setCmdEnabledState keeps the parameter
                // panel disabled because the state is neither ready nor error.
                parameters.GuiState = CsrChangeSlaveAddress.GuiStates.checkCommunicationPath; // block all activities in this dtm

                // The same job setup is repeated for every step. BlockingGui and HideProgress go
                // with the showCommunication call, and SpecificData embeds the current GuiState,
                // which the reply must echo to pass the check in serviceCallback.
                JobRequestData jobRequestData = new JobRequestData();
                jobRequestData.BlockingGui = true;
                jobRequestData.GuiId = fdtInvokeId;
                jobRequestData.HideProgress = true;
                jobRequestData.JobType = CommJob.JobTypes.changeSlaveAddress;
                jobRequestData.OwnerId = userControlInvokeId;
                jobRequestData.SendFdtOnProgress = false;
                jobRequestData.SpecificData = parameters.Serialize();

                // The message answers "1" when the job was accepted. Any other answer reports an
                // error and puts the control into the error state instead of waiting for a reply.
                if (this.sendMessageToBoString("NewCommJob", jobRequestData.Serialize()) == "1")
                {
                    this.showCommunication(dictionary.Text("2188"));
                }
                else
                {
                    context.OnError(dictionary.Text("author1_sId_2"));
                    parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error; // block all activities in this dtm
                }
            }
            else
            {
                this.panelParameter.Enabled = false;
                this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
            }

            // Applies the state chosen above. For checkCommunicationPath this disables the panel
            // until the reply arrives.
            setCmdEnabledState();

            // Always reports success; failures are recorded in GuiState rather than returned.
            return (true);
        }

        /// <summary>
        /// Perform close routine before the FDT dialog is released.
        /// </summary>
        /// <returns>1=ok</returns>
        protected override int addFdtAxPrepareToRelease()
        {
            // Nothing has to be released before closing, so this always answers 1.
            return (1);
        }

        /// <summary>
        /// Sets all visible texts from the dictionary. With bStartup false, only labels and button
        /// text are refreshed, and the existing loop current mode entries and their selection are
        /// left in place.
        /// </summary>
        private void setTexts(bool bStartup)
        {
            sgLabel1.Label = dictionary.Text("10113");
            sgNew.Label = dictionary.Text("6147");
            sgOld.Label = dictionary.Text("6146");
            sgButtonChangeAddress.ButtonText = dictionary.Text("5323");
            sgListLoopCurrentMode.Label = dictionary.Text("author2_sId_120419_142054");

            // Rebuilding the entries would clear the current selection, so this happens only at
            // start.
            if (bStartup)
            {
                sgListLoopCurrentMode.Clear();
                sgListLoopCurrentMode.Add(0, dictionary.Text("author2_sId_120419_142113"));
                sgListLoopCurrentMode.Add(1, dictionary.Text("author2_sId_120419_142134"));
            }
        }

        /// <summary>
        /// Derives all enabling from GuiState and the current selections. It must run after every
        /// state change or selection change; otherwise the panel or button keeps a stale state.
        /// </summary>
        private void setCmdEnabledState()
        {
            // parameter editing is allowed if no conntection is active and no check mode is enabled
            this.panelParameter.Enabled = this.parameters.GuiState == CsrChangeSlaveAddress.GuiStates.ready ||
                this.parameters.GuiState == CsrChangeSlaveAddress.GuiStates.error;

            // Entry id 1 counts as loop current mode on. The name describes the selected mode, not
            // whether it differs from bLoopCurrentModeOld; that comparison follows in the next
            // statement.
            bool bCurrentModeChanged = this.sgListLoopCurrentMode.CurrentValueId == 1; // lCM enabled (5,30+5 to 22 mA);

            // command button is enabled if new address is not occupied and differs from old address
            this.sgButtonChangeAddress.Enabled = this.sgNew.CurrentValueId >= 0 && this.sgOld.CurrentValueId >= 0 &&
                (this.sgNew.CurrentValue != sgOld.CurrentValue || ((bCurrentModeChanged != bLoopCurrentModeOld)&&(parameters.BusTypeSensor == "HART"))) &&
                (!bNewAddressOccupied || this.sgNew.CurrentValue == sgOld.CurrentValue) &&
                this.parameters.GuiState != CsrChangeSlaveAddress.GuiStates.error;
        }

        #region EventHandling

        /// <summary>
        /// Copies the selections into parameters before they are serialized into the write job. The
        /// loop current mode is sent only for a HART sensor.
        /// </summary>
        private void sgButtonChangeAddress_Click(object sender, System.EventArgs e)
        {
            parameters.OldAddress = sgOld.CurrentValue;
            parameters.NewAddress = sgNew.CurrentValue;
            if (parameters.BusTypeSensor == "HART")
                parameters.LoopCurrentMode = (this.sgListLoopCurrentMode.CurrentValueId == 1);

            string sWarning;
            // When the device reports the no-address-change flag, the user must confirm. The
            // question defaults to No (Button2), and answering No aborts before any job is sent.
            if (parameters.AddressWritability == "noAddrChange flag set")
            {
                // show warning if noAddrChange flag is set
                sWarning = dictionary.Text("author2_sId_643");
                if (context.SpecificFunctionContext.FdtQuestionBox(sWarning, MessageBoxButtons.YesNo,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
            }

            // Addresses from 16 upward need an extra confirmation on HART. int.Parse expects the
            // numeric text that the HART lists were filled with.
            if (!bHartExtAddrWarningAlreadyShown && (parameters.BusTypeSensor == "HART") && (int.Parse(parameters.NewAddress) >= 16))
            {
                sWarning = dictionary.Text("author2_sId_635");
                if (context.SpecificFunctionContext.FdtQuestionBox(sWarning, MessageBoxButtons.YesNo,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
                // Setting the flag only after a Yes means that a refused warning will be asked
                // again on the next click.
                bHartExtAddrWarningAlreadyShown = true;
            }

            // changeAddress disables the panel until the matching reply resets the state in
            // serviceCallback.
            parameters.GuiState = CsrChangeSlaveAddress.GuiStates.changeAddress; // block all activities in this dtm

            JobRequestData jobRequestData = new JobRequestData();
            jobRequestData.BlockingGui = true;
            jobRequestData.GuiId = fdtInvokeId;
            jobRequestData.HideProgress = true;
            jobRequestData.JobType = CommJob.JobTypes.changeSlaveAddress;
            jobRequestData.OwnerId = userControlInvokeId;
            jobRequestData.SendFdtOnProgress = false;
            jobRequestData.SpecificData = parameters.Serialize();

            // On success the address write runs in the background, and its result arrives as a
            // changeAddress reply.
            if (this.sendMessageToBoString("NewCommJob", jobRequestData.Serialize()) == "1")
            {
                this.showCommunication(dictionary.Text("10113"));
            }
            else
            {
                context.OnError(dictionary.Text("author1_sId_2"));
                parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
            }
        }

        /// <summary>
        /// Reacts to a new current address. An empty or unselected value only refreshes enabling. A
        /// valid value is stored in parameters, and on HART it starts a job that checks the address
        /// before sgNew is filled.
        /// </summary>
        private void sgOld_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.sgOld.CurrentValueId >= 0 && this.sgOld.CurrentValue != "")
            {
                parameters.OldAddress = this.sgOld.CurrentValue;
            }
            else
            {
                setCmdEnabledState();
                return;
            }

            // I2C needs no check because sgOld holds only the address read from the device. The
            // default branch returns without refreshing enabling.
            switch (busTypeChannel)
            {
                case "I2C":
                    break;

                case "HART":
                    // A check may only start from a settled state; it must not start while another
                    // job is outstanding.
                    System.Diagnostics.Debug.Assert(this.parameters.GuiState == CsrChangeSlaveAddress.GuiStates.ready || this.parameters.GuiState == CsrChangeSlaveAddress.GuiStates.error);
                    // checkOldAddrOccupied both blocks the panel and is echoed by the reply, which
                    // then fills sgNew with the HART range.
                    parameters.GuiState = CsrChangeSlaveAddress.GuiStates.checkOldAddrOccupied; // block all activities in this dtm

                    JobRequestData jobRequestData = new JobRequestData();
                    jobRequestData.BlockingGui = true;
                    jobRequestData.GuiId = fdtInvokeId;
                    jobRequestData.HideProgress = true;
                    jobRequestData.JobType = CommJob.JobTypes.changeSlaveAddress;
                    jobRequestData.OwnerId = userControlInvokeId;
                    jobRequestData.SendFdtOnProgress = false;
                    jobRequestData.SpecificData = parameters.Serialize();

                    if (this.sendMessageToBoString("NewCommJob", jobRequestData.Serialize()) == "1")
                    {
                        this.showCommunication(dictionary.Text("2188"));
                    }
                    else
                    {
                        context.OnError(dictionary.Text("author1_sId_2"));
                        parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error; // block all activities in this dtm
                    }

                    break;
            
                default:
                    System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busTypeChannel);
                    return;
            }
            // Reached for I2C, and after a HART job was started or failed, so the panel reflects
            // the new state.
            setCmdEnabledState();
        }

        /// <summary>
        /// Reacts to a new target address. It stores the address, adjusts the HART loop current
        /// mode selection, and on HART checks that a differing address is free before the button
        /// can be enabled.
        /// </summary>
        private void sgNew_ValueChanged(object sender, System.EventArgs e)
        {
            // sgNew is only filled after sgOld has a value, so a selection without an old address
            // points to an out-of-order update.
            System.Diagnostics.Debug.Assert(this.sgOld.CurrentValueId >= 0 || this.sgNew.CurrentValueId == -1, "sgNew must not change while sgOld has invalid value");

            if (this.sgNew.CurrentValueId >= 0 && this.sgNew.CurrentValue != "")
            {
                this.parameters.NewAddress = this.sgNew.CurrentValue;

                // set cM to off, if new address is 0; set cM to on, if new address is not 0
                if (this.parameters.BusTypeSensor == "HART")
                    if (this.sgNew.CurrentValueId >= 0 && this.sgOld.CurrentValueId >= 0 && this.sgNew.CurrentValue != this.sgOld.CurrentValue) // not for the initial call
                        this.sgListLoopCurrentMode.CurrentValueId = Int32.Parse(this.sgNew.CurrentValue) != 0 ? 0 : 1; // 0 => off, 1 => on
                    else // for the initial call
                        this.sgListLoopCurrentMode.CurrentValueId = bLoopCurrentModeOld ? 1 : 0;;

                // Example: old "3" and new "3" take the else branch and count as not occupied. Old
                // "3" and new "7" on HART start checkNewAddrFree, whose reply sets
                // bNewAddressOccupied.
                if (this.sgNew.CurrentValueId >= 0 && this.sgOld.CurrentValueId >= 0 && this.sgNew.CurrentValue != this.sgOld.CurrentValue) // not for the initial call
                {
                    switch (busTypeChannel)
                    {
                        // I2C addresses are not checked for collisions, so a differing address is
                        // treated as free.
                        case "I2C":
                            this.bNewAddressOccupied = false;
                            break;

                        case "HART":
                            // As with the old address, a check may only start from ready or error.
                            System.Diagnostics.Debug.Assert(this.parameters.GuiState == CsrChangeSlaveAddress.GuiStates.ready || this.parameters.GuiState == CsrChangeSlaveAddress.GuiStates.error);
                            this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.checkNewAddrFree; // block all activities in this dtm

                            JobRequestData jobRequestData = new JobRequestData();
                            jobRequestData.BlockingGui = true;
                            jobRequestData.GuiId = fdtInvokeId;
                            jobRequestData.HideProgress = true;
                            jobRequestData.JobType = CommJob.JobTypes.changeSlaveAddress;
                            jobRequestData.OwnerId = userControlInvokeId;
                            jobRequestData.SendFdtOnProgress = false;
                            jobRequestData.SpecificData = this.parameters.Serialize();

                            if (this.sendMessageToBoString("NewCommJob", jobRequestData.Serialize()) == "1")
                            {
                                this.showCommunication(dictionary.Text("author2_sId_120425_134658")); // Prüfung neue Adresse ...
                            }
                            else
                            {
                                context.OnError(dictionary.Text("author1_sId_2"));
                                this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error; // block all activities in this dtm
                            }

                            break;

                        default:
                            System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busTypeChannel);
                            return;
                    }
                }
                else // within the initial call
                {
                    // An address equal to the old one is the device's own, so it counts as free.
                    this.bNewAddressOccupied = false;
                }
            }
            // Runs even for an empty selection, so the button is disabled again when sgNew is
            // cleared.
            setCmdEnabledState();

        }

        /// <summary>
        /// A mode change alone can enable or disable the button on HART, so only the enabling is
        /// recomputed.
        /// </summary>
        private void sgListLoopCurrentMode_ValueChanged(object sender, System.EventArgs e)
        {
            setCmdEnabledState();
        }
        #endregion

        #region BO-Interface
        /// <summary>
        /// This Method is called by FDT to communicate with the FDT UserControl.
        /// </summary>
        /// <param name="messageType">String: contains the type of the message.</param>
        /// <param name="messageData">String: contains the data of the message.</param>
        protected override void serviceCallback(string messageType, string messageData)
        {
            // Progress messages are handled in the base class and never change the state here.
            if (messageType == "ServiceCallbackProgress")
            {
                // handled in the base class
                return;
            }

            // Replies are filtered step by step: the payload must deserialize, and the reply must
            // belong to changeSlaveAddress, carry this control's owner id and be finished. Any
            // reply that fails a test is dropped without touching the state.
            if (messageType == "ServiceCallback")
            {
                CommServiceResult commServiceResult = CommServiceResult.DeSerialize(messageData);
                if (commServiceResult == null)
                {
                    return;
                }

                // is the service intended for this user control
                if (commServiceResult.JobType != CommJob.JobTypes.changeSlaveAddress.ToString())
                {
                    return;
                }

                if (commServiceResult.OwnerId != this.userControlInvokeId)
                {
                    return;
                }

                if (commServiceResult.Finished != "1")
                {
                    return;
                }

                // The payload is deserialized first only to compare its GuiState.
                CsrChangeSlaveAddress specificData = CsrChangeSlaveAddress.DeSerialize(commServiceResult.SpecificData.ToString());

                // A reply for a step other than the one now pending is stale and is ignored, so an
                // outdated answer cannot overwrite newer selections.
                if (parameters.GuiState != specificData.GuiState)
                {
                    return;
                }

                // The accepted reply replaces parameters completely. Values filled in by the job,
                // such as BusTypeSensor, HartRev, AddressWritability and LoopCurrentMode, become
                // visible only from this point.
                parameters = CsrChangeSlaveAddress.DeSerialize(commServiceResult.SpecificData.ToString());

                switch (parameters.GuiState)
                {
                    // Answer to the path check started in addFdtAxInit. It determines the channel
                    // bus type and either chains the identify job for I2C or prepares manual
                    // selection for HART.
                    case CsrChangeSlaveAddress.GuiStates.checkCommunicationPath:
                        // parameters.BusTypeSensor available during our life time

                        this.hideCommunication();

                        // Success 0 means the service failed. The error text is shown and the
                        // control stays in error, so the button stays disabled.
                        if (commServiceResult.Success == 0) // service failed
                        {
                            context.SpecificFunctionContext.FdtExclamationBox(commServiceResult.ErrInfo.Message);
                            parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                        }
                        else
                        {
                            // busTypeChannel stays fixed from here on and selects the branches in
                            // the selection handlers and in the changeAddress reply.
                            busTypeChannel = this.sendMessageToBoString("GetBusType", "");

                            switch (busTypeChannel)
                            {
                                // On I2C the next job is started right away from inside the
                                // callback, with identifySlave as the state its reply must echo.
                                case "I2C":
                                    // skip reading the device type the sensor
                                    // start reading address and address writability
                                    parameters.GuiState = CsrChangeSlaveAddress.GuiStates.identifySlave; // block all activities in this dtm

                                    JobRequestData jobRequestData = new JobRequestData();
                                    jobRequestData.BlockingGui = true;
                                    jobRequestData.GuiId = fdtInvokeId;
                                    jobRequestData.HideProgress = true;
                                    jobRequestData.JobType = CommJob.JobTypes.changeSlaveAddress;
                                    jobRequestData.OwnerId = userControlInvokeId;
                                    jobRequestData.SendFdtOnProgress = false;
                                    jobRequestData.SpecificData = parameters.Serialize();

                                    if (this.sendMessageToBoString("NewCommJob", jobRequestData.Serialize()) == "1")
                                    {
                                        this.showCommunication(dictionary.Text("2188"));
                                    }
                                    else
                                    {
                                        context.OnError(dictionary.Text("author1_sId_2"));
                                        parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error; // block all activities in this dtm
                                    }

                                    break;
                                // On HART, the sensor's bus type is taken from the channel, and
                                // the user chooses the current address from the full range. sgNew
                                // stays empty until the checkOldAddrOccupied reply for that
                                // choice.
                                case "HART":
                                    parameters.BusTypeSensor = busTypeChannel;
                                    this.sgListLoopCurrentMode.Visible = true;
                                    // Example: with extended range support the loop adds ids 0 to
                                    // 63 (64 entries); without it, ids 0 to 15.
                                    int maxAddress = bHartChannelSupportesExtAddrRange ? 63 : 15;
                                    this.sgOld.Clear();
                                    for (int i = 0; i <= maxAddress; i++ )
                                        this.sgOld.Add(i, i.ToString());
                                    this.sgOld.Enabled = true;
                                    this.sgNew.Clear();
                                    this.sgNew.Enabled = false;
                                    this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.ready; // allow all activities in this dtm

                                    break;
                                // Any other channel bus type leaves GuiState at
                                // checkCommunicationPath, which keeps the panel disabled.
                                default:
                                    System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busTypeChannel);
                                    this.sgListLoopCurrentMode.Visible = false;
                                    break;
                            }
                        }

                        break;

                    // Answer to the I2C identify job. It shows the address read from the device
                    // and fills sgNew with the range that fits the sensor's bus type, unless the
                    // address cannot be written.
                    case CsrChangeSlaveAddress.GuiStates.identifySlave:
                        // variables that are available now
                        // parameters.BusTypeSensor
                        // parameters.DeviceType

                        this.hideCommunication();

                        if (commServiceResult.Success == 0) // service failed
                        {
                            context.SpecificFunctionContext.FdtExclamationBox(commServiceResult.ErrInfo.Message);
                            parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                        }
                        else
                        {
                            // show/hide loop current mode depending on response
                            this.sgListLoopCurrentMode.Visible = (parameters.BusTypeSensor == "HART");
                            // The mode reported by the device becomes the reference that
                            // setCmdEnabledState compares with the list.
                            this.bLoopCurrentModeOld = this.parameters.LoopCurrentMode;

                            this.sgOld.Clear();

                            // sgOld gets a single entry, id 0, holding the address read from the
                            // device, so the user cannot pick another current address.
                            this.sgOld.Add(0, parameters.OldAddress);
                            this.sgOld.CurrentValueId = 0;
                            this.sgOld.Enabled = true;
                            // always show the current bus address

                            this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.ready; // allow all activities in this dtm

                            // Kept in a local copy so the sensor switch below can downgrade an
                            // unknown bus type to "not writable" without changing parameters.
                            string addressWritability = parameters.AddressWritability;

                            if (addressWritability != "not writable")
                            {
                                switch (parameters.BusTypeSensor) // select address ranges and change current address
                                {
                                    case "HART":
                                        int maxAddress;
                                        // HART revision 6 or higher offers addresses 0 to 63 and
                                        // allows the loop current mode to be chosen; older
                                        // revisions offer 0 to 15 with the mode locked.
                                        if (parameters.HartRev >= 6)
                                        {
                                            maxAddress = 63;
                                            this.sgListLoopCurrentMode.Enabled = true;
                                        }
                                        else
                                        {
                                            maxAddress = 15;
                                            this.sgListLoopCurrentMode.Enabled = false;
                                        }
                                        this.sgNew.Clear();
                                        for (int i = 0; i <= maxAddress; i++)
                                            this.sgNew.Add(i, i.ToString());

                                        this.sgNew.Enabled = true;

                                        // Preselects the current address. If the assignment
                                        // throws, CurrentValueId is set to 0 instead.
                                        try
                                        {
                                            this.sgNew.CurrentValue = parameters.OldAddress;
                                        }
                                        catch
                                        {
                                            this.sgNew.CurrentValueId = 0;
                                        }

                                        this.sgListLoopCurrentMode.CurrentValueId = this.bLoopCurrentModeOld ? 1 : 0;

                                        break;

                                    // Profibus DPV1 sensors offer ids 0 to 126, which is 127
                                    // entries.
                                    case "PB_DPV1":
                                        // generell bus address check is as follows:
                                        // Profibus PA : 0 - 126
                                        // Profibus DP : 3,5,6 - 125
                                        // 24.01.2012 PBPADP device shows general address check: 0-126

                                        this.sgNew.Clear();
                                        for (int i = 0; i <= 126; i++)
                                            this.sgNew.Add(i, i.ToString()); // selectable addresses 0 - 126

                                        this.sgNew.Enabled = true;

                                        try
                                        {
                                            this.sgNew.CurrentValue = parameters.OldAddress;
                                        }
                                        catch
                                        {
                                            this.sgNew.CurrentValueId = 0;
                                        }

                                        break;

                                    // FF sensors offer ids 16 to 247, which is 232 entries; the
                                    // list contains no ids below 16.
                                    case "FF":
                                        // General address check: 16 - 247
                                        this.sgNew.Clear();
                                        for (int i = 16; i <= 247; i++)
                                            this.sgNew.Add(i, i.ToString()); // selectable addresses 16 - 247

                                        this.sgNew.Enabled = true;

                                        try
                                        {
                                            this.sgNew.CurrentValue = parameters.OldAddress;
                                        }
                                        catch
                                        {
                                            this.sgNew.CurrentValueId = 0;
                                        }

                                        break;

                                    default:
                                        // An unknown sensor bus type is treated as not writable,
                                        // so the next switch locks sgNew and ends in error.
                                        addressWritability = "not writable";
                                        parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                                        break;
                                }
                            }

                            // For "not writable", sgNew is locked to the old address, a message is
                            // shown and the state becomes error. "writable" and the
                            // no-address-change flag need nothing more here, because the flag is
                            // only asked about on the button click.
                            switch (addressWritability)
                            {
                                case "not writable":
                                    this.sgListLoopCurrentMode.Enabled = false;

                                    this.sgNew.Clear();
                                    this.sgNew.Add(0, parameters.OldAddress);
                                    this.sgNew.CurrentValueId = 0;
                                    this.sgNew.Enabled = false;

                                    string sWarning = dictionary.Text("10118");
                                    context.SpecificFunctionContext.FdtExclamationBox(sWarning);
                                    parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                                    break;

                                case "noAddrChange flag set":
                                case "writable":
                                    break;

                                default:
                                    System.Diagnostics.Debug.Assert(false, "internal error: unsupported addressWritability type: " + addressWritability);
                                    parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                                    break;
                            }
                        }
                        break;

                    // Answer to the HART check of the chosen current address. On failure, the
                    // target list and loop current mode list are disabled; on success, sgNew is
                    // filled and the device's mode is loaded.
                    case CsrChangeSlaveAddress.GuiStates.checkOldAddrOccupied:
                        this.hideCommunication();

                        if (commServiceResult.Success == 0) // service failed
                        {
                            this.sgNew.Enabled = false;
                            this.sgListLoopCurrentMode.Enabled = false;
                            context.SpecificFunctionContext.FdtExclamationBox(commServiceResult.ErrInfo.Message);
                            parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                        }
                        else
                        {
                            // Both conditions are needed for 0 to 63: the channel must support the
                            // extended range and the device must be HART revision 6 or higher.
                            // Otherwise the range is 0 to 15.
                            int maxAddress = (bHartChannelSupportesExtAddrRange && parameters.HartRev >= 6) ? 63 : 15;
                            this.sgNew.Clear();
                            for (int i = 0; i <= maxAddress; i++)
                                this.sgNew.Add(i, i.ToString());

                            // If the old address cannot be preselected, the exception is swallowed
                            // and sgNew keeps no selection.
                            try
                            {
                                this.sgNew.CurrentValue = parameters.OldAddress;
                            }
                            catch
                            {
                                // ignore error
                            }

                            this.sgNew.Enabled = true;
                            // Only devices of revision 6 or higher allow the loop current mode to
                            // be chosen.
                            this.sgListLoopCurrentMode.Enabled = (parameters.HartRev >= 6);
                            this.bLoopCurrentModeOld = this.parameters.LoopCurrentMode;
                            this.sgListLoopCurrentMode.CurrentValueId = this.bLoopCurrentModeOld ? 1 : 0;

                            this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.ready; // allow all activities in this dtm
                        }

                        break;

                    // Answer to the HART check of the target address. A failed service is taken to
                    // mean the address is in use.
                    case CsrChangeSlaveAddress.GuiStates.checkNewAddrFree:
                        this.hideCommunication();

                        if (commServiceResult.Success == 0) // service failed
                        {
                            // Both the occupied flag and the error state keep the button disabled
                            // until another address passes the check.
                            this.bNewAddressOccupied = true;
                            context.SpecificFunctionContext.FdtExclamationBox(commServiceResult.ErrInfo.Message);
                            this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                        }
                        else
                        {
                            this.bNewAddressOccupied = false;
                            this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.ready; // allow all activities in this dtm
                        }

                        break;

                    // Answer to the address write. Each bus type resets the lists in its own way,
                    // because an I2C device keeps its connection while a HART selection has to
                    // start over.
                    case CsrChangeSlaveAddress.GuiStates.changeAddress:
                        this.hideCommunication();

                        if (commServiceResult.Success == 0) // service failed
                        {
                            context.SpecificFunctionContext.FdtExclamationBox(commServiceResult.ErrInfo.Message);

                            // The error text has already been shown here. Only I2C and HART change
                            // the state; for any other bus type GuiState is left as changeAddress.
                            switch (busTypeChannel)
                            {
                                case "I2C":  // I2C has no channel change option any way
                                    this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.error;
                                    break;
                                case "HART":
                                    // After a failed HART write the panel goes back to ready so the
                                    // user can retry; I2C goes to error instead.
                                    this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.ready; // go to the normal state
                                    break;
                            }
                        }
                        else
                        {
                            switch (busTypeChannel)
                            {
                                // The written address becomes the only entry in sgOld, so a
                                // further change starts from the new address.
                                case "I2C":  // I2C has no hardware switch
                                    this.sgOld.Clear();
                                    this.sgOld.Add(0, parameters.NewAddress);
                                    this.sgOld.CurrentValueId = 0;
                                    this.sgOld.Enabled = true;
                                    break;

                                // The full address list is offered again, and sgNew is emptied, so
                                // the user must choose the device's current address anew before
                                // the next change.
                                case "HART": // reload after hardware switch
                                    int maxAddress = bHartChannelSupportesExtAddrRange ? 63 : 15;
                                    this.sgOld.Clear();
                                    for (int i = 0; i <= maxAddress; i++)
                                        this.sgOld.Add(i, i.ToString());
                                    this.sgOld.Enabled = true;
                                    this.sgNew.Clear();
                                    this.sgNew.Enabled = false;
                                    this.sgListLoopCurrentMode.Enabled = false;
                                    break;

                                default:
                                    System.Diagnostics.Debug.Assert(false, "Unsupported bus type: " + busTypeChannel);
                                    break;
                            }

                            // This message is shown after every successful write, whatever the bus
                            // type.
                            string hartFixlocationMsg = dictionary.Text("author2_sId_120425_135009");
                            context.SpecificFunctionContext.FdtExclamationBox(hartFixlocationMsg);

                            this.parameters.GuiState = CsrChangeSlaveAddress.GuiStates.ready; // allow all activities in this dtm
                        }

                        break;
                    // Replies that echo ready or error start no step; they only lead to the
                    // enabling refresh below.
                    case CsrChangeSlaveAddress.GuiStates.ready:
                    case CsrChangeSlaveAddress.GuiStates.error:
                        break;
                }

                // Recomputes enabling after every accepted reply, including failures, so the panel
                // and button match the new GuiState.
                setCmdEnabledState();

                return;
            }
        }

        /// <summary>
        /// Called when the DTM context changes.
        /// </summary>
        /// <param name="oldContext">The context object before the change.</param>
        protected override void executionContextChanged(DtmContext oldContext)
        {
            // Any context change marks the connection state as ok in the status bar.
            this.statusBar1.SetDtmState(context, dictionary, ConnectionStates.ok);

            // Texts are only reloaded when the language changed.
            if (context.LanguageId != oldContext.LanguageId)
            {
                this.setTexts(false);
            }
        }

        #endregion
    }
}
