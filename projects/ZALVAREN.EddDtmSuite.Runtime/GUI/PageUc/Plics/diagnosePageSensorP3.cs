/*
 * Builds and updates a diagnosis page for devices whose sub-device id reports platform "P3".
 * AddInitialisation asks the device function set for a block list and creates one list entry and
 * one page per block inside an ExList, keyed by block name; it runs again on language, parameter
 * and online-state changes. ServiceCallback sends dynamic-value job results to updateValuesP3,
 * which walks the same stored block list and looks up each entry and page by name, so both passes
 * must use matching names and page types. Each handled result turns additional diagnosis data on
 * through SetCommJobData, and Release turns it off. Reset buttons on table pages raise
 * pageTab_OnAction, which asks for confirmation before issuing a Reset action.
 */
#region Using Directives

using System;
using System.Xml;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page;
using static ZALVAREN.EddDtmSuite.Runtime.CommJob;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;
using ZALVAREN.EddDtmSuite.Runtime.Text;


#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public class diagnosePageSensorP3 : SpecialPage
    {
        /// <summary>
        /// List control that holds one list item and one page per diagnosis block; updateValuesP3
        /// finds both by block name through GetListItem and pageItems.GetItemByID.
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.ExList exList1;
        /// <summary>
        /// Block list from the last successful initialisationP3 call; it stays null until the
        /// function set returns a non-null list, and updateValuesP3 iterates it on every
        /// dynamic-value result.
        /// </summary>
        private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.MvItemInfoList mwList;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Label lblHdInfo;
        /// <summary>
        /// Status bar that shows the timestamp of the last dynamic values and raises
        /// ManualActualize when a manual refresh is requested.
        /// </summary>
        private UserContols.DynValuesStatusInfo dynValuesStatusInfo1;
        private System.ComponentModel.IContainer components = null;

        #region Construction, Destruction
        /// <summary>
        /// Runs the designer setup, then sets list options; DynamicListWidth is set only here and
        /// not in InitializeComponent.
        /// </summary>
        public diagnosePageSensorP3()
            : base()
        {
            InitializeComponent();

            exList1.ShowPageLeft = false;
            exList1.DynamicListWidth = true;
        }

        //------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on an explicit Dispose (disposing true); the base
            // class is released in both cases.
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: header at (16,8), info label to its right at (200,8), list at y=40
        /// anchored on all four sides, status bar at y=336; AddInitialisation later moves the
        /// status bar and recomputes MinimalSize.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.exList1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.ExList();
            this.lblHdInfo = new System.Windows.Forms.Label();
            this.dynValuesStatusInfo1 = new UserContols.DynValuesStatusInfo();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new System.Drawing.Point(16, 8);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(61, 18);
            this.lblHeader.TabIndex = 6;
            this.lblHeader.Text = "Diagnose";
            // 
            // exList1
            // 
            this.exList1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.exList1.ListWidth = 300;
            this.exList1.Location = new System.Drawing.Point(16, 40);
            this.exList1.Name = "exList1";
            this.exList1.ShowPageLeft = false;
            this.exList1.Size = new System.Drawing.Size(448, 288);
            this.exList1.TabIndex = 7;
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.AutoSize = true;
            this.lblHdInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblHdInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblHdInfo.Location = new System.Drawing.Point(200, 8);
            this.lblHdInfo.Name = "lblHdInfo";
            this.lblHdInfo.Size = new System.Drawing.Size(21, 16);
            this.lblHdInfo.TabIndex = 8;
            this.lblHdInfo.Text = "(...)";
            // 
            // dynValuesStatusInfo1
            // 
            this.dynValuesStatusInfo1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.dynValuesStatusInfo1.Location = new System.Drawing.Point(8, 336);
            this.dynValuesStatusInfo1.Name = "dynValuesStatusInfo1";
            this.dynValuesStatusInfo1.Size = new System.Drawing.Size(876, 24);
            this.dynValuesStatusInfo1.TabIndex = 9;
            this.dynValuesStatusInfo1.ManualActualize += new System.EventHandler(this.dynValuesStatusInfo1_ManualActualize);
            // 
            // diagnosePageSensorP3
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dynValuesStatusInfo1);
            this.Controls.Add(this.lblHdInfo);
            this.Controls.Add(this.exList1);
            this.Controls.Add(this.lblHeader);
            this.Name = "diagnosePageSensorP3";
            this.Size = new System.Drawing.Size(480, 368);
            this.ResumeLayout(false);

        }
        #endregion

        #region initialisation
        /// <summary>
        /// Initialises the status bar, decides its visibility, builds the P3 block pages and then
        /// derives the minimal page height from the list; it returns true on every path.
        /// </summary>
        protected override bool AddInitialisation()
        {
            this.dynValuesStatusInfo1.Init(this.dictionary, this.context);

            // The status bar is hidden when synchronized mode is active, when no communication is
            // possible, or when the host's FdtAppId returns 1; in all other cases it is shown.
            if ((context.SynchronizedModeActive == true) || (context.CommunicationPossible == false) || (this.host.FdtAppId() == 1))
                this.dynValuesStatusInfo1.Visible = false;
            else
                this.dynValuesStatusInfo1.Visible = true;

            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(this.context.DeviceTypeId);
            // Only the P3 platform builds block pages; for any other platform the list keeps
            // whatever it already held, which on the first call is the empty designer list.
            if (id.Plattform == "P3") initialisationP3();
            System.Drawing.Size minSize = MinimalSize;
            // Minimal height is list top plus list minimal height plus 24; for example top 40 and
            // minimal height 200 give 264.
            minSize.Height = exList1.Top + this.exList1.MinimalHeight + 24;
            MinimalSize = minSize; 
            // The status bar's Top uses the same sum, so it is placed 24 pixels below the list's
            // minimal bottom edge.
            this.dynValuesStatusInfo1.Top = exList1.Top + exList1.MinimalHeight + 24;
            
            return true;
        }
        #endregion

        #region Release
        public override void Release()
        {
            // The status bar is prepared for release before the comm job data is changed and the
            // base release runs.
            this.dynValuesStatusInfo1.PrepareToRelease();

            // Switches additional diagnosis data off; ServiceCallback switches it on after each
            // dynamic-value result.
            DoActions("SetCommJobData", "<AdditionalDiagnosisInfo enabled=\"0\"/>");

            base.Release();
        }

        #endregion

        #region Communication
        /// <summary>
        /// Passes the communication job id on to the status bar; the page does nothing else with
        /// it.
        /// </summary>
        public override void OnCommunicationActive(int commJob)
        {
            this.dynValuesStatusInfo1.Communication(commJob);
        }
        #endregion

        #region P3
        //***********************************************************************************

        private void initialisationP3()
        {
            // Narrows the list from the designer width of 300 to 280 before any items are added.
            this.exList1.ListWidth = 280;
            this.setHelpId(this.Controls);

            // The cast throws InvalidCastException if the function namespace resolves to a type
            // other than P3Functions.
            P3Functions cFunc = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            DiagListItemSensorStatus item = new DiagListItemSensorStatus();
            DiagPageInfo pageInfo = new DiagPageInfo();
            DiagPageTableSg2 pageTab = new DiagPageTableSg2();

            // The function set supplies the block list; each block's Name is the key for its list
            // item and page, and its Items define the table rows.
            MvItemInfoList newList = (MvItemInfoList)cFunc.InvokeFunction("DiagnosisWindowList",
                                     new DtmMethodArgument(devData, context, dictionary, 0, paramList), null);

            // On a null result the method returns before ClearItems, so the page keeps its
            // previous blocks and mwList keeps its previous list.
            if (newList == null)
                return;
            this.mwList = newList;

            // Existing entries are cleared because AddInitialisation runs again on language,
            // parameter and online-state changes and rebuilds every page.
            this.exList1.ClearItems();

            lblHeader.Text = dictionary.Text("100");

            lblHdInfo.Text = "(" + dictionary.Text("4651") + ")";

            int itemCount = this.mwList.Blocks.Count;
            // For each block a list item is added first under the block name and then filled;
            // every item starts with the NOCOMM symbol until values arrive.
            for (int i = 0; i < itemCount; i++)
            {
                item = new DiagListItemSensorStatus();
                exList1.AddItem(item, this.mwList.Blocks[i].Name);

                item.LabelText = this.mwList.Blocks[i].Label;
                item.ErrorText = "";
                item.MessageText = "";
                item.Width = 100;

                // The block name decides the page type, and updateValuesP3 casts pages back to
                // these types. Blocks such as InterfaceMeasValues or MeasurementSafety, which the
                // update pass handles separately, are built here by the default branch.
                switch (mwList.Blocks[i].Name)
                {
                    // The controller state block gets a text-only info page; updateValuesP3 writes
                    // its MessageText.
                    case "ZalvarenState":
                        item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;
                        pageInfo = new DiagPageInfo();
                        exList1.AddPage(pageInfo, mwList.Blocks[i].Name);
                        break;

                    case "MeasValues":
                        MvItemInfoList measValues = this.mwList.Blocks[i];
                        item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;
                        pageTab = new DiagPageTableSg2();
                        this.exList1.AddPage(pageTab, this.mwList.Blocks[i].Name);
                        // The table rows come from the block's items; row j is filled later from
                        // item j.
                        pageTab.InitTable(measValues, context.CommunicationPossible);

                        break;

                    case "PaOut1":
                    case "PaOut2":
                    case "PaOut3":
                        item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;
                        pageTab = new DiagPageTableSg2();
                        this.exList1.AddPage(pageTab, this.mwList.Blocks[i].Name);
                        // Output-block tables get six fixed row captions; updateValuesP3 fills
                        // rows 0 and 1 with status texts and rows 2 to 5 with alarm values in this
                        // order.
                        pageTab.InitTable(MvItemInfo.ContolTypeSelection.DYW, context.CommunicationPossible,
                            new string[] { dictionary.Text("3854"), dictionary.Text("1292"), dictionary.Text("3509"), dictionary.Text("3510"), dictionary.Text("3511"), dictionary.Text("3512") });
                        break;

                    case "FfOut1":
                    case "FfOut2":
                    case "FfOut3":
                        item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;
                        pageTab = new DiagPageTableSg2();
                        this.exList1.AddPage(pageTab, this.mwList.Blocks[i].Name);
                        pageTab.InitTable(MvItemInfo.ContolTypeSelection.DYW, context.CommunicationPossible,
                            new string[] { dictionary.Text("3854"), dictionary.Text("1292"), dictionary.Text("3509"), dictionary.Text("3510"), dictionary.Text("3511"), dictionary.Text("3512") });
                        break;

                    case "HartDeviceState":
                        item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;
                        pageTab = new DiagPageTableSg2();
                        this.exList1.AddPage(pageTab, this.mwList.Blocks[i].Name);
                        pageTab.InitTable(this.mwList.Blocks[i], context.CommunicationPossible);
                        // Only this branch and the default table branch subscribe to OnAction, so
                        // reset buttons are wired only on those pages.
                        pageTab.OnAction += new DiagPageTableSg2.OnActionEvent(this.pageTab_OnAction);
                        break;

                    default:
                        item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;

                        // Blocks with items get a table page; blocks without items get an info
                        // page. For an info page the update pass's `as DiagPageTableSg2` yields
                        // null, but its row loop does not run for an empty block.
                        if (mwList.Blocks[i].Items.Count > 0)
                        {
                            pageTab = new DiagPageTableSg2();
                            this.exList1.AddPage(pageTab, mwList.Blocks[i].Name);
                            pageTab.InitTable(mwList.Blocks[i], context.CommunicationPossible);
                            pageTab.OnAction += new DiagPageTableSg2.OnActionEvent(this.pageTab_OnAction);
                        }
                        else
                        {
                            pageInfo = new DiagPageInfo();
                            exList1.AddPage(pageInfo, mwList.Blocks[i].Name);
                        }
                        break;
                }
            }
            // The list is shown and its first entry selected after all pages exist.
            this.exList1.ShowItems();
            this.exList1.SelectItem(0);
        }

        //------------------------------------------------------------------------

        private void updateValuesP3(string messageType, CommServiceResult messageData)
        {
            string txt = "";
            XmlElement element;
            // One argument object, built without the parameter list, is shared by every block in
            // this pass.
            DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary, 0);
            // The result payload is cast to CsrDynValues; its XML holds DynVal children that are
            // selected by their name attribute.
            CsrDynValues values = (CsrDynValues)messageData.SpecificData;
            XmlElement dynValues = values.GetDynValues();
            P3Functions cFunc = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            // The time attribute is read as DateTime ticks; long.Parse throws FormatException if
            // the attribute is missing, because GetAttribute then returns an empty string.
            long tien = long.Parse(dynValues.GetAttribute("time"));
            dynValuesStatusInfo1.Update(new DateTime(tien));

            // The update walks the same block list that initialisationP3 used, so every lookup by
            // block name finds the item and page created there.
            int itemCount = this.mwList.Blocks.Count;
            for (int i = 0; i < itemCount; i++)
            {
                switch (mwList.Blocks[i].Name)
                {
                    case "ZalvarenState":
                        {
                            DiagListItemSensorStatus listItem = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Blocks[i].Name);
                            XmlElement zalvarenState = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"ZalvarenState\"]");
                            XmlElement namurState = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"NamurState\"]");
                            XmlElement detailedState = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"DetailedState\"]");
                            // This page was created as a DiagPageInfo in initialisationP3 and gets
                            // the status text plus an optional detail line.
                            DiagPageInfo pageTab = this.exList1.pageItems.GetItemByID(mwList.Blocks[i].Name) as DiagPageInfo;

                            txt = "";

                            if (zalvarenState != null)
                            {
                                string detStat = "";

                                // An empty raw value shows dashes in the list item and on the page
                                // instead of a status text.
                                if (zalvarenState.GetAttribute("valueStr") == "")
                                {
                                    listItem.MessageText = "---";
                                    listItem.ErrorText = "---";
                                    pageTab.MessageText = "---";
                                }
                                else
                                {
                                    // The list item shows the formatted value, while the status
                                    // text is derived from the raw value.
                                    listItem.ErrorText = zalvarenState.GetAttribute("valueStrFm");
                                    txt = cFunc.GetStatusText(args, zalvarenState.GetAttribute("valueStr"));
                                    // The detail line is added only when the detailed state exists
                                    // and is non-empty and the main raw value is not "0".
                                    if ((detailedState != null) && (detailedState.GetAttribute("valueStr") != "") && (zalvarenState.GetAttribute("valueStr") != "0"))
                                        detStat = dictionary.Text("jdoe_sId_432") + ": " + detailedState.GetAttribute("valueStr");
                                }

                                // With a NAMUR state the icon index comes from the function set;
                                // without one the item falls back to NOCOMM.
                                if (namurState != null)
                                    listItem.Symbol = (int)cFunc.GetNamurStatusIconIndex(args, namurState.GetAttribute("valueStr"));
                                else
                                    listItem.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;

                                // The comparison ignores case, so "ok" or "Ok" also give an empty
                                // text; the page then shows only the detail line and the tooltip
                                // is empty.
                                if (txt.ToUpper() == "OK")
                                    txt = "";
                                
                                pageTab.MessageText = txt + "\n" + detStat;
                                listItem.SymbolTooltip = txt;
                            }
                            else
                            {
                                // With no controller state in the result, the item and page show
                                // dashes and the NOCOMM symbol.
                                listItem.MessageText = "---";
                                listItem.ErrorText = "---";
                                listItem.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;
                                pageTab.MessageText = "---";
                            }
                            break;
                        }

                    // All four measurement-value blocks share one fill rule: row j shows the value
                    // of the block's item j.
                    case "MeasValues":
                    case "InterfaceMeasValues":
                    case "OutputMeasValues":
                    case "AdditionalMeasValues":
                        MvItemInfoList mvBlock = this.mwList.Blocks[i];
                        DiagPageTableSg2 tabSg = (DiagPageTableSg2)exList1.pageItems.GetItemByID(mvBlock.Name);

                        for (int j = 0; j < mvBlock.Items.Count; j++)
                        {
                            // The DynVal element only shows that the value is present and gives
                            // its bus type; the displayed value itself comes from the variable
                            // store in args.
                            element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"" + mvBlock.Items[j].Name + "\"]");
                            if (element != null)
                            {
                                string value = "";
                                string busType = element.GetAttribute("busType");

                                // PB and FF values are formatted through DocumentationUtil with
                                // the matching parameter-list entry; any other bus type uses the
                                // function set's status text for the raw value.
                                if ((busType == "PB") || (busType == "FF"))
                                    value = DocumentationUtil.FormattedVariableValue(
                                        args.Variables.GetVariable(mvBlock.Items[j].Name),
                                        args.Context, args.Variables, paramList.Items.GetItemByName(mvBlock.Items[j].Name), 
                                        args.Dictionary, 0, "");
                                else
                                    value = cFunc.GetMvalStatusText(args, args.Variables.GetVariable(mvBlock.Items[j].Name).ValueStr);
                                
                                // An empty formatted value is shown as "---", the same as a
                                // missing element.
                                if (value != "")
                                    tabSg.SetValue(j, value);
                                else
                                    tabSg.SetValue(j, "---");
                            }
                            else
                                tabSg.SetValue(j, "---");
                        }
                        break;

                    case "PaOut1":
                    case "PaOut2":
                    case "PaOut3":
                        // The function block index comes from the name's last character,
                        // defaulting to "1"; for example "PaOut2" gives "2" and the names
                        // PA_FB2_Out_Status and PA_FB2_AlarmSummery_Current.
                        string fbIndex = "1";
                        if (mwList.Blocks[i].Name.EndsWith("2"))
                            fbIndex = "2";
                        if (mwList.Blocks[i].Name.EndsWith("3"))
                            fbIndex = "3";

                        tabSg = (DiagPageTableSg2)exList1.pageItems.GetItemByID(mwList.Blocks[i].Name);

                        element = (XmlElement)dynValues.SelectSingleNode(String.Format("DynVal[@name=\"PA_FB{0}_Out_Status\"]", fbIndex));
                        // Rows 0 and 1 show the quality and substatus texts derived from the same
                        // output status value.
                        tabSg.SetValue(0, cFunc.PaOutStatusQualityText(args, element.GetAttribute("valueStr")));
                        tabSg.SetValue(1, cFunc.PaOutStatusSubstatusText(args, element.GetAttribute("valueStr")));

                        string alarmSummery = "---";
                        // The alarm summary counts as available only when its element exists and
                        // has a non-empty raw value; otherwise it stays "---".
                        element = (XmlElement)dynValues.SelectSingleNode(String.Format("DynVal[@name=\"PA_FB{0}_AlarmSummery_Current\"]", fbIndex));
                        if (element != null)
                            if (element.GetAttribute("valueStr") != "")
                                alarmSummery = element.GetAttribute("valueStr");
                            else
                                alarmSummery = "---";
                        else
                            alarmSummery = "---";

                        if (alarmSummery != "---")
                        {
                            string varName = "PA_FB" + fbIndex + "_AlarmSummery_Current";
                            // Rows 2 to 5 receive GetFbAlmValue results for the arguments 9, 10,
                            // 12 and 11 in that order, matching the row captions set in
                            // initialisationP3.
                            tabSg.SetValue(2, cFunc.GetFbAlmValue(args, varName, 9));
                            tabSg.SetValue(3, cFunc.GetFbAlmValue(args, varName, 10));
                            tabSg.SetValue(4, cFunc.GetFbAlmValue(args, varName, 12));
                            tabSg.SetValue(5, cFunc.GetFbAlmValue(args, varName, 11));
                        }
                        else
                            for (int j = 9; j < 13; j++)
                                tabSg.SetValue((j - 7), "---");
                        break;

                    case "FfOut1":
                    case "FfOut2":
                    case "FfOut3":
                        // Same rule as the PaOut blocks, but the index starts empty and is set
                        // from the trailing 1, 2 or 3, and the variables use the FF_FB prefix and
                        // AlarmSum names.
                        string fbIndexFf = "";
                        if (mwList.Blocks[i].Name.EndsWith("1"))
                            fbIndexFf = "1";
                        if (mwList.Blocks[i].Name.EndsWith("2"))
                            fbIndexFf = "2";
                        if (mwList.Blocks[i].Name.EndsWith("3"))
                            fbIndexFf = "3";

                        tabSg = (DiagPageTableSg2)exList1.pageItems.GetItemByID(mwList.Blocks[i].Name);

                        element = (XmlElement)dynValues.SelectSingleNode(String.Format("DynVal[@name=\"FF_FB{0}_Out_Status\"]", fbIndexFf));
                        tabSg.SetValue(0, cFunc.PaOutStatusQualityText(args, element.GetAttribute("valueStr")));
                        tabSg.SetValue(1, cFunc.PaOutStatusSubstatusText(args, element.GetAttribute("valueStr")));

                        // alarmSummery, element and tabSg are the variables declared in earlier
                        // switch sections; all sections of a switch share one scope, so they are
                        // reassigned here and not declared again.
                        alarmSummery = "---";
                        element = (XmlElement)dynValues.SelectSingleNode(String.Format("DynVal[@name=\"FF_FB{0}_AlarmSum_Current\"]", fbIndexFf));
                        if (element != null)
                            if (element.GetAttribute("valueStr") != "")
                                alarmSummery = element.GetAttribute("valueStr");
                            else
                                alarmSummery = "---";
                        else
                            alarmSummery = "---";

                        if (alarmSummery != "---")
                        {
                            string varName = "FF_FB" + fbIndexFf + "_AlarmSum_Current";
                            // Foundation Fieldbus blocks use the arguments 14, 13, 11 and 12 for
                            // rows 2 to 5.
                            tabSg.SetValue(2, cFunc.GetFbAlmValue(args, varName, 14));
                            tabSg.SetValue(3, cFunc.GetFbAlmValue(args, varName, 13));
                            tabSg.SetValue(4, cFunc.GetFbAlmValue(args, varName, 11));
                            tabSg.SetValue(5, cFunc.GetFbAlmValue(args, varName, 12));
                        }
                        else
                            for (int j = 11; j < 15; j++)
                                tabSg.SetValue((j - 9), "---");

                        break;

                    case "HartDeviceState":
                        string deviceState = "---";
                        element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"HartDeviceState\"]");
                        // When the raw value is non-empty, the formatted value is taken and later
                        // parsed as a byte.
                        if (element != null)
                            if (element.GetAttribute("valueStr") != "")
                                deviceState = element.GetAttribute("valueStrFm");
                            else
                                deviceState = "---";
                        else
                            deviceState = "---";

                        tabSg = (DiagPageTableSg2)exList1.pageItems.GetItemByID(mwList.Blocks[i].Name);
                        if (deviceState != "---")
                        {
                            // Bit j of the state is written to row 7-j, so row 0 holds the most
                            // significant bit; for example 5 (binary 00000101) sets rows 7 and 5
                            // to "1" and all other rows to "0".
                            byte state = byte.Parse(deviceState);
                            for (int j = 0; j < 8; j++)
                            {
                                if ((state & (1 << j)) != 0)
                                    tabSg.SetValue((7 - j), "1");
                                else
                                    tabSg.SetValue((7 - j), "0");
                            }
                        }
                        else
                        {
                            for (int j = 0; j < 8; j++)
                                tabSg.SetValue((7 - j), "---");
                        }
                        // The button at index 8 is enabled only while the device is unlocked, and
                        // this is re-evaluated on every update.
                        tabSg.SetEnabledBt(8, context.DeviceUnLocked);
                        break;

                    // Measurement-safety rows show the label with the formatted value and unit,
                    // except the noise-detection row, which follows its own rules.
                    case "MeasurementSafety":
                        DiagListItemSensorStatus lItem = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Blocks[i].Name);
                        tabSg = (DiagPageTableSg2)exList1.pageItems.GetItemByID(mwList.Blocks[i].Name);

                        if (mwList.Blocks[i].Items.Count > 0)
                        {
                            for (int j = 0; j < mwList.Blocks[i].Items.Count; j++)
                            {
                                if (mwList.Blocks[i].Items[j].Name == "NoiseDetectionInfo")
                                {
                                    // Noise detection values are shown only when the variable
                                    // store reports the active mode; otherwise the row gets a
                                    // single dictionary text.
                                    if (args.Variables.GetVariable("NoiseDetectionInfo_Active").ValueInt == (int)NoiseDetection.NoiseDetectionInfo.ActiveModes.active)
                                    {
                                        element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"NoiseDetectionInfo_NoiseLevelDiff\"]");
                                        bool validNoiseResult = false;
                                        // A result counts as valid only when the validity element
                                        // exists and its raw value is exactly "1"; an invalid
                                        // result gets an extra dictionary text after the unit.
                                        XmlElement validity = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"NoiseDetectionInfo_Valid\"]");
                                        if (validity != null)
                                            validNoiseResult = (validity.GetAttribute("valueStr") == "1");
                                        if (validNoiseResult)
                                        { 
                                            tabSg.SetValue(j, mwList.Blocks[i].Items[j].Label,
                                                element.GetAttribute("valueStrFm") + " " + element.GetAttribute("unitStr"));
                                        }
                                        else
                                        {
                                            tabSg.SetValue(j, mwList.Blocks[i].Items[j].Label,
                                                element.GetAttribute("valueStrFm") + " " + element.GetAttribute("unitStr") + " " + dictionary.Text("1271"));
                                        }
                                    }
                                    else
                                    {
                                        tabSg.SetValue(j, dictionary.Text("4709"));
                                    }
                                    // Skips the generic lookup below, which would otherwise write
                                    // over the noise-detection row.
                                    continue;
                                }
                                element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"" + mwList.Blocks[i].Items[j].Name + "\"]");
                                                                
                                tabSg.SetValue(j, mwList.Blocks[i].Items[j].Label,
                                    element.GetAttribute("valueStrFm") + " " + element.GetAttribute("unitStr"));
                            }
                        }
                        break;

                    // Generic table blocks: each row shows formatted value plus unit, or "---"
                    // when the element is missing or its raw value is empty.
                    default:
                        DiagListItemSensorStatus item = (DiagListItemSensorStatus)exList1.GetListItem(this.mwList.Blocks[i].Name);
                        DiagPageTableSg2 pageTab2 = exList1.pageItems.GetItemByID(mwList.Blocks[i].Name) as DiagPageTableSg2;

                        if (mwList.Blocks[i].Items.Count > 0)
                        {
                            for (int j = 0; j < mwList.Blocks[i].Items.Count; j++)
                            {
                                element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"" + mwList.Blocks[i].Items[j].Name + "\"]");
                                if (element != null)
                                    if (element.GetAttribute("valueStr") != "")
                                        pageTab2.SetValue(j, element.GetAttribute("valueStrFm") + " " + element.GetAttribute("unitStr"));
                                    else
                                        pageTab2.SetValue(j, "---");
                                else
                                    pageTab2.SetValue(j, "---");

                                // Each row's button is enabled only while the device is unlocked.
                                pageTab2.SetEnabledBt(j, context.DeviceUnLocked);
                            }
                        }
                        break;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Eventfunction, is called when the language has changed
        /// </summary>
        /// <param name="dictionary"></param>
        public override void OnLanguageChanged(TextProvider dictionary)
        {
            // The base handler runs first so the new dictionary is in place before all texts and
            // pages are rebuilt.
            base.OnLanguageChanged(dictionary);
            AddInitialisation();
        }

        //---------------------------------------------------------------------
        //Eventfunction, is called when a parameter value in a selected object has changed
        //------------------------------------------------------------------------
        public override void OnParameterChanged()
        {
            // A parameter change rebuilds the whole page, including the block list fetched from
            // the function set.
            AddInitialisation();
        }

        //---------------------------------------------------------------------
        //Eventfunction, is called when the online state for the device has changed
        //------------------------------------------------------------------------
        public override void OnOnlineStateChanged()
        {
            // Rebuilding also recomputes the status bar's visibility from the current
            // communication state.
            AddInitialisation();
        }

        #endregion

        #region other Functions
        //---------------------------------------------------------------------
        /// <summary>
        /// Service callback function is called by the CommRequest object
        /// after an asynchronous communication service was executed
        /// </summary>
        /// <param name="messageType">Type of the sent communication object</param>
        /// <param name="messageData">data object which includes the message data</param>
        /// <returns>message complete (additional data not requested yet)</returns>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            // Results from any job type other than dynamic values are ignored; both branches
            // return "1".
            if (messageData.JobType != CommJob.JobTypes.dynamicValues.ToString())
                return "1";
            else
            {
                ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(this.context.DeviceTypeId);
                if (id.Plattform == "P3") updateValuesP3(messageType, messageData);
                // Additional diagnosis data is switched on after every dynamic-value result,
                // including those for non-P3 platforms, where no update runs.
                DoActions("SetCommJobData", "<AdditionalDiagnosisInfo enabled=\"1\"/>");
                return "1";
            }
        }
        #endregion

        //----------------------------------------------------//

        private void dynValuesStatusInfo1_ManualActualize(object sender, EventArgs e)
        {
            // Starts a dynamic-value job; its result comes back through ServiceCallback and then
            // updateValuesP3.
            StartCommJob(JobRequestData.CreateJobRequestDataDynValues());
        }

        /// <summary>
        /// Handles reset buttons from table pages; an action id matched by no case does nothing.
        /// </summary>
        private void pageTab_OnAction(string tableId, string actionId)
        {
            P3Functions cFunc = (P3Functions)DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            switch (actionId)
            {
                case "HartDeviceState_Reset":
                    {
                        // Reset information is requested for the HART device state parameter id;
                        // an empty result means there is nothing to reset, and no question is
                        // asked.
                        string txt = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.HartDeviceState).ToString(), context);

                        if (txt == "")
                            return;

                        // The Reset action is sent only if the user answers Yes in the host's
                        // question box.
                        string quest = cFunc.ResetQuestionText(txt, devData, dictionary, context);
                        if (context.SpecificFunctionContext.FdtQuestionBox(quest,
                            System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                            DoActions("Reset", txt);
                        else
                            return;

                        break;
                    }

                // Each min/max reset action is mapped to the id of a status parameter, and the
                // reset information XML is built for that id.
                case "ResetUserMinMaxLevelDistance":
                case "ResetUserMinMaxInterfaceDistance":
                case "ResetUserMinMaxLevelReliability":
                case "ResetUserMinMaxInterfaceReliability":
                case "ResetUserMinMaxElectronicTemperature":
                case "ResetUserMinMaxDielectricity":
                case "ResetUserMinMaxSensorTemperature":
                case "ResetUserMinMaxStaticPressure":
                case "ResetUserMinMaxValuePhysical":
                    {
                        string xmlVar = "";
                        if (actionId == "ResetUserMinMaxLevelDistance")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.MeasurementValue).ToString(), context);
                        if (actionId == "ResetUserMinMaxInterfaceDistance")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.InterfaceDistance).ToString(), context);
                        if (actionId == "ResetUserMinMaxLevelReliability")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.LevelReliability).ToString(), context);
                        if (actionId == "ResetUserMinMaxInterfaceReliability")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.InterfaceReliability).ToString(), context);
                        if (actionId == "ResetUserMinMaxElectronicTemperature")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.ElectronicTemperature).ToString(), context);
                        if (actionId == "ResetUserMinMaxDielectricity")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.Dielectricity).ToString(), context);
                        if (actionId == "ResetUserMinMaxSensorTemperature")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.SensorTemperature).ToString(), context);
                        if (actionId == "ResetUserMinMaxStaticPressure")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.StaticPressure).ToString(), context);
                        if (actionId == "ResetUserMinMaxValuePhysical")
                            xmlVar = cFunc.ResetInformationXml(Convert.ToInt32(StatusParameters.ID.MeasurementValue).ToString(), context);

                        // Without reset information the method returns before any question is
                        // shown.
                        if (xmlVar == "")
                            return;

                        // The question text is built from the reset XML, and Reset is sent with
                        // the same XML only on a Yes answer.
                        string txt = cFunc.ResetQuestionText(xmlVar, devData, dictionary, context);
                        if (context.SpecificFunctionContext.FdtQuestionBox(txt,
                            System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                            DoActions("Reset", xmlVar);
                        break;
                    }
            }
        }
    }
}
