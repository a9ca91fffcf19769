/*
 * Shows device diagnosis as list entries in an ExList, each with a detail page, and fills them
 * from dynamic-value job results. AddInitialisation, rerun on every language, parameter or
 * online-state change, sets up the status bar and calls initialisationP2. That method fetches item
 * lists from the namespace's DtmMethodsBase and builds one entry per mwList item, plus a page for
 * known names. ServiceCallback passes only dynamicValues jobs to updateValuesP2, which reads the
 * XML values into those pages. Both passes share mwList, the other item lists and the pages keyed
 * by item name, and each maps names to cases through its own static table.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// Display diagnose build up of PA with PLICS
    /// </summary>
    public class diagnosePageSensor : SpecialPage
    {
        /// <summary>
        /// Holds one list entry and one detail page per diagnosis item. Both are registered under
        /// the item's Name, and updateValuesP2 uses that same string with GetListItem and
        /// pageItems.GetItemByID to find them again, so the names must stay unchanged between the
        /// two passes.
        /// </summary>
        ExList exList1;
        /// <summary>
        /// Informationen about item Screen (diagnose)
        /// </summary>
        private MvItemInfoList mwList;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Label lblHdInfo;

        /// <summary>
        /// Row definitions for the peak-value and peak-temperature pages. initialisationP2 creates
        /// one table row per item, labelled from the matching parameter, and updateValuesP2 fills
        /// row i2 from item i2. Both passes therefore rely on the same item order.
        /// </summary>
        private MvItemInfoList peakValList;
        private MvItemInfoList peakValTempList;
        /// <summary>
        /// The count-rate, electronic, adjust-result and digital-input lists are fetched only for
        /// the proTrac measuring type, and then all four must be non-null or initialisationP2 stops
        /// early. Their item counts set the row counts of the matching tables.
        /// </summary>
        private MvItemInfoList countRateList;
        private MvItemInfoList electronicList;
        private MvItemInfoList adjustResultList;
        private MvItemInfoList digitalInputList;
        /// <summary>
        /// Fetched together with the other proTrac lists but left out of their null check. A null
        /// list makes initialisationP2 add no AnalogIn page, and updateValuesP2 skips that item.
        /// </summary>
        private MvItemInfoList analogInputList;

        /// <summary>
        /// Status bar under the list. Its ManualActualize event starts a dynamic-values job, and
        /// AddInitialisation sets its visibility and places it below the list's minimal height on
        /// every rebuild.
        /// </summary>
        private UserContols.DynValuesStatusInfo dynValuesStatusInfo1;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public diagnosePageSensor()
        {
            InitializeComponent();
            exList1.ShowPageLeft = false;
        }

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when called with disposing true. base.Dispose
            // runs in both cases so the base page can release its own resources.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.exList1 = new ExList();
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
            this.exList1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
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
            this.dynValuesStatusInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dynValuesStatusInfo1.Location = new System.Drawing.Point(16, 336);
            this.dynValuesStatusInfo1.Name = "dynValuesStatusInfo1";
            this.dynValuesStatusInfo1.Size = new System.Drawing.Size(448, 24);
            this.dynValuesStatusInfo1.TabIndex = 9;
            this.dynValuesStatusInfo1.ManualActualize += new System.EventHandler(this.dynValuesStatusInfo1_ManualActualize);
            // 
            // diagnosePageSensor
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dynValuesStatusInfo1);
            this.Controls.Add(this.lblHdInfo);
            this.Controls.Add(this.exList1);
            this.Controls.Add(this.lblHeader);
            this.Name = "diagnosePageSensor";
            this.Size = new System.Drawing.Size(480, 368);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Rerun from OnLanguageChanged, OnParameterChanged and OnOnlineStateChanged, so each step
        /// here runs repeatedly on the same controls. It returns true whatever initialisationP2
        /// managed to build.
        /// </summary>
        protected override bool AddInitialisation()
        {
            // Init is repeated on each rerun with the current dictionary and context. Release
            // calls PrepareToRelease on the same control before the page is set up again.
            this.dynValuesStatusInfo1.Init(dictionary, this.context);
            // The status bar with its manual refresh is hidden when synchronized mode is active,
            // when no communication is possible, or when the host's FdtAppId is 1. Any one of the
            // three is enough, and only when none holds does the bar become visible.
            if (this.context.SynchronizedModeActive || !(this.context.CommunicationPossible) || this.host.FdtAppId() == 1)
                this.dynValuesStatusInfo1.Visible = false;
            else
                this.dynValuesStatusInfo1.Visible = true;

            // The list is rebuilt before the size step below, which reads exList1.MinimalHeight.
            initialisationP2();

            Size s = this.MinimalSize;
            // The minimal height stacks the list's top, its minimal height, a 24-pixel gap and the
            // status bar. With Top 40, MinimalHeight 200 and a 24-pixel bar this gives 40 + 200 +
            // 24 + 24 = 288. Only Height is changed; the width of MinimalSize is kept.
            s.Height = this.exList1.Top + this.exList1.MinimalHeight + this.dynValuesStatusInfo1.Height + 24;
            this.MinimalSize = s;
            // The status bar sits 24 pixels below the list's minimal bottom. In the example above
            // its Top is 264, so with its height of 24 it ends exactly at the minimal height of
            // 288.
            this.dynValuesStatusInfo1.Top = this.exList1.Top + this.exList1.MinimalHeight + 24;

            return true;
        }

        /// <summary>
        /// Methode that is called to release resources before recalling AddInitialisation()
        /// </summary>
        public override void Release()
        {
            // The status bar is prepared first, then the base class releases the page.
            // AddInitialisation calls Init on the bar again when the page is rebuilt.
            this.dynValuesStatusInfo1.PrepareToRelease();
            base.Release();
        }

        /// <summary>
        /// Handle changes of communication state or job state
        /// </summary>
        /// <param name="commJob"></param>
        public override void OnCommunicationActive(int commJob)
        {
            // Only the status bar reacts to communication or job-state changes. The list and pages
            // keep their values until the next dynamicValues callback reaches updateValuesP2.
            this.dynValuesStatusInfo1.Communication(commJob);
        }

        /// <summary>
        /// Static name-to-case table for initialisationP2, built on first use and shared by every
        /// instance of this page. A name missing here still gets a list entry, but no detail page.
        /// </summary>
        private static Hashtable ows;
        #region private void initialisationP2()
        private void initialisationP2()
        {
            if (ows == null)
            {//!!!the following list must be equal to the Items definitions of the ExList!!!
                // Capacity 60 with load factor 0.5 for the 30 entries below. Keys are
                // case-sensitive item names, and the values are boxed ints that the switch
                // unboxes.
                ows = new Hashtable(60, 0.5f);
                ows.Add("DeviceState", 0);
                ows.Add("Distance", 1);
                ows.Add("SensorValue", 2);
                ows.Add("Capacitance", 3);

                ows.Add("PaSecVal2", 4);
                ows.Add("FfSecVal2", 5);

                ows.Add("Temperature", 6);
                ows.Add("PaAddValue", 7);
                ows.Add("Current", 8);

                ows.Add("GaugeTemperature", 9);

                ows.Add("PaChannels", 10);
                ows.Add("PaOut1", 11);
                ows.Add("PaOut2", 12);
                ows.Add("PaOut3", 13);
                ows.Add("FfOut1", 14);
                ows.Add("FfOut2", 15);
                ows.Add("FfOut3", 16);
                ows.Add("ChannelStateFf", 17);
                ows.Add("ChannelStatePa", 18);

                ows.Add("PeakValues", 19);
                ows.Add("PeakValuesTemp", 20);

                ows.Add("Electronic", 21);
                ows.Add("AdjustResult", 22);
                ows.Add("CountRate", 23);
                ows.Add("DigitalInput", 24);

                ows.Add("DeviceInfo", 25);

                ows.Add("HartDeviceState", 26);
                ows.Add("Totalizer", 27);
                ows.Add("AnalogIn", 28);
                ows.Add("AnalogOutActive", 29);
            }
            // Replaces the designer width of 300 on every rebuild.
            exList1.ListWidth = 280;
            setHelpId(this.Controls);
            // Selects the method set for the device's function namespace. All item lists here, and
            // the status, quality and firmware texts in updateValuesP2, come from this object's
            // InvokeFunction and helper methods.
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            ProTracFunctions PTPagePresent = new ProTracFunctions(); //Seite vorhanden bzw Bedienung zugelasen
            // Pagelist
            mwList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
            // Each list is requested with the same device data, context and dictionary. The casts
            // accept only an MvItemInfoList or null.
            peakValList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowPeakValueList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
            peakValTempList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowPeakValueTempList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
            // Without the main or peak-value list the method returns before ClearItems, so the
            // entries from an earlier run stay on screen. peakValTempList may be null and is
            // checked at its own case.
            if (mwList == null || peakValList == null)
                return;

            // The sub-device id derived from context.DeviceTypeId gives the measuring type. That
            // type decides which extra lists are fetched and how the PA output and
            // device-information tables are sized.
            ZalvarenSubDeviceId mySub = new ZalvarenSubDeviceId(context.DeviceTypeId);
            if (mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
            {
                countRateList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowCountRateList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
                digitalInputList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowDigitalInputList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
                analogInputList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowAnalogInputList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
                electronicList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowElectronicList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
                adjustResultList = (MvItemInfoList)functions.InvokeFunction("DiagnosisWindowAdjustResultList", new DtmMethodArgument(this.devData, this.context, this.dictionary, 0));
                // Any missing proTrac list ends the rebuild here, again before the list is cleared
                // and before the header texts change.
                if (countRateList == null || digitalInputList == null || electronicList == null || adjustResultList == null)
                    return;
            }

            // Header texts come from the dictionary, so a language switch, which reruns this
            // method, relabels them.
            lblHeader.Text = dictionary.Text("100"); //Status
            lblHdInfo.Text = "(" + this.dictionary.Text("4651") + ")"; // Warning - Only for diagnosis

            // Clears the previous entries so that reruns after language, parameter or online-state
            // changes do not duplicate items.
            exList1.ClearItems();

            // One list entry per mwList item, in list order. SelectItem(0) at the end selects the
            // first of them.
            for (int i = 0; i < mwList.Items.Count; i++)
            {
                // Each entry is added under the item's Name before its page exists, with empty
                // error and message texts and width 100. updateValuesP2 fills the texts and the
                // symbol later.
                DiagListItemSensorStatus li = new DiagListItemSensorStatus();
                exList1.AddItem(li, mwList.Items[i].Name);
                li.LabelText = mwList.Items[i].Label;
                li.ErrorText = "";
                li.MessageText = "";
                li.Width = 100;

                object pageIndex = null;
                // A null Name, or a name not in ows, leaves pageIndex null. The entry then stays
                // in the list without a detail page.
                if (mwList.Items[i].Name != null)
                    pageIndex = ows[mwList.Items[i].Name];
                if (pageIndex == null)
                    continue;

                // Case numbers here follow ows, while updateValuesP2 switches on nws, which
                // numbers the same names differently. For example, PaAddValue is case 7 here and
                // case 13 there, so a page type must be matched across the two switches by name,
                // not by number.
                switch ((int)pageIndex)
                {
                    // The device state gets a single-line info page, whose MessageText
                    // updateValuesP2 sets together with the entry's error text, symbol and
                    // tooltip.
                    case 0:// Fehlermeldung
                        li.Symbol = 0;
                        DiagPageInfo oneLinePage = new DiagPageInfo();
                        this.exList1.AddPage(oneLinePage, mwList.Items[i].Name);
                        break;
                    // Single measured values, including PaAddValue at 7, Current at 8 and
                    // GaugeTemperature at 9, share one single-line info page type. updateValuesP2
                    // sets that page to OK, a status text or ---.
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        li.Symbol = 0;
                        DiagPageInfo oneLineP = new DiagPageInfo();
                        this.exList1.AddPage(oneLineP, mwList.Items[i].Name);
                        break;
                    // Channel table with one row per available channel. Update case 9 for
                    // PaChannels writes one cell per channel, in the same ascending order.
                    case 10://Kanäle 
                        li.Symbol = 0;
                        DiagPageTableSg tabGr0 = new DiagPageTableSg();
                        int chCount = 0; // Anzahl der Kanäle
                        // Channels 0 to 9 are tested against the ChannelAvailable value. With
                        // channels 0, 2 and 5 active, chCount ends at 3 and the table gets three
                        // rows.
                        for (int i3 = 0; i3 < 10; i3++)
                            if (PTPagePresent.IsChannelActiv(this.devData.GetVariable("ChannelAvailable").ValueInt, i3))
                                chCount++;

                        tabGr0.InitTable(chCount);
                        // Kanaele mit Label füllen
                        chCount = 0; // Anzahl der Kanäle
                        // A second pass over the same ten channels fills rows 0, 1, 2 and so on in
                        // order. Each label is looked up by the 1-based channel number, so channel
                        // index 2 is looked up as "3".
                        for (int i2 = 0; i2 < 10; i2++)
                            if (PTPagePresent.IsChannelActiv(this.devData.GetVariable("ChannelAvailable").ValueInt, i2))
                            {
                                int chCounter = i2 + 1;
                                string label1 = PTPagePresent.GetChannelName(chCounter.ToString(), dictionary);
                                tabGr0.SetValue(chCount++, label1, "---");
                            }
                        this.exList1.AddPage(tabGr0, mwList.Items[i].Name);
                        break;
                    // PA output pages for PaOut1 to PaOut3. A proTrac device gets an extra first
                    // row for the block mode, giving seven rows; other types get six. Update cases
                    // 10 to 12 write their values in this row order.
                    case 11:
                    //Nur PA PA OUT2
                    case 12:
                    //Nur PA PA OUT3
                    case 13:
                        {
                            //PA OUT1  -PROFIBUS state / PA PROFIBUS PA Block, Output / Quality / Quality substatus / AlarmHHPa / AlarmLHPa / AlarmLLPa
                            li.Symbol = 0;

                            DiagPageTableSg tabGr3 = new DiagPageTableSg();
                            if (mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                                tabGr3.InitTable(7);
                            else
                                tabGr3.InitTable(6);

                            // RowNr advances once per row written, so for proTrac the mode row
                            // shifts every later label down by one.
                            int RowNr = 0;
                            if (mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                                tabGr3.SetValue(RowNr++, dictionary.Text("anton_sId_516"), "---");
                            tabGr3.SetValue(RowNr++, dictionary.Text("3854"), "---");
                            tabGr3.SetValue(RowNr++, dictionary.Text("1292"), "---");
                            tabGr3.SetValue(RowNr++, dictionary.Text("3509"), "---");
                            tabGr3.SetValue(RowNr++, dictionary.Text("3510"), "---");
                            tabGr3.SetValue(RowNr++, dictionary.Text("3511"), "---");
                            tabGr3.SetValue(RowNr++, dictionary.Text("3512"), "---");
                            this.exList1.AddPage(tabGr3, mwList.Items[i].Name);
                        }
                        break;
                    // FF output pages have two rows. Update cases 14 to 16 fill row 0 with the
                    // quality text and row 1 with the substatus text, or both with ---.
                    case 14:
                    case 15:
                    case 16:
                        // FF OUT1 - FF OUT2 - FF OUT3 
                        li.Symbol = 0;
                        DiagPageTableSg tabGr4 = new DiagPageTableSg();
                        tabGr4.InitTable(2);
                        tabGr4.SetValue(0, dictionary.Text("3854"), "---");
                        tabGr4.SetValue(1, dictionary.Text("1292"), "---");
                        this.exList1.AddPage(tabGr4, mwList.Items[i].Name);
                        break;
                    // Channel-state grid used for both channel-state names. It is added to the
                    // list before InitGrid sets its three column headers.
                    case 17:
                    case 18:
                        li.Symbol = 0;
                        DiagPageGrid tabchannel = new DiagPageGrid();
                        this.exList1.AddPage(tabchannel, mwList.Items[i].Name);

                        string[] strGrid = new string[3];
                        strGrid[0] = dictionary.Text("anton_sId_111004_102942");//Channels from SENSORPROM
                        strGrid[1] = dictionary.Text("anton_sId_110715_132429");//Label
                        strGrid[2] = dictionary.Text("anton_sId_111004_102720");//Usage
                        // Widths 45, 170 and 65 belong to the number, label and usage columns, in
                        // that order.
                        int[] spalte1 = { 45, 170, 65 };
                        tabchannel.InitGrid(strGrid, spalte1);
                        break;
                    // Peak-value table with one row per peakValList item. A row whose parameter is
                    // not in paramList gets no label here, but it still exists because InitTable
                    // used the full count.
                    case 19: //SENSOR support vendor
                        li.Symbol = 0;
                        DiagPageTableSg tableSup = new DiagPageTableSg();
                        this.exList1.AddPage(tableSup, mwList.Items[i].Name);
                        tableSup.InitTable(peakValList.Items.Count);
                        for (int i2 = 0; i2 < peakValList.Items.Count; i2++)
                        {
                            // Labels come from the parameter's LabelId translated through the
                            // dictionary, not from the list item's own Label.
                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName(peakValList.Items[i2].Name);
                            if (pa != null)
                            {
                                string st = dictionary.Text((string)pa.GetPropertyValue("LabelId", 0));
                                tableSup.SetValue(i2, st, "---");
                            }

                        }
                        break;
                    // The temperature peak table is added only when peakValTempList exists. Update
                    // case 20 also does nothing when that list is null.
                    case 20: //SENSOR T-max and T-min
                        if (peakValTempList != null)
                        {
                            li.Symbol = 0;
                            DiagPageTableSg tableSsupTemp = new DiagPageTableSg();
                            this.exList1.AddPage(tableSsupTemp, mwList.Items[i].Name);
                            tableSsupTemp.InitTable(peakValTempList.Items.Count);
                            for (int i2 = 0; i2 < peakValTempList.Items.Count; i2++)
                            {
                                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName(peakValTempList.Items[i2].Name);
                                if (pa != null)
                                {
                                    string st = dictionary.Text((string)pa.GetPropertyValue("LabelId", 0));
                                    tableSsupTemp.SetValue(i2, st, "---");
                                }
                            }
                        }
                        break;
                    //Scintillation sensor
                    case 21:// SENSOR electronic revision nr.:
                        // Electronic table, sized by electronicList. Update case 29 writes values
                        // into its first three rows: gauge temperature, calibrated PMT voltage and
                        // actual PMT voltage.
                        li.Symbol = 0;
                        DiagPageTableSg tabGr10 = new DiagPageTableSg();
                        this.exList1.AddPage(tabGr10, mwList.Items[i].Name);
                        tabGr10.InitTable(electronicList.Items.Count);
                        for (int i2 = 0; i2 < electronicList.Items.Count; i2++)
                        {
                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName(electronicList.Items[i2].Name);
                            if (pa != null)
                            {
                                string st = dictionary.Text((string)pa.GetPropertyValue("LabelId", 0));
                                tabGr10.SetValue(i2, st, "---");
                            }

                        }
                        break;
                    // Adjust-result table sized by adjustResultList. Update case 24 writes rows
                    // one after another, so how many rows receive values depends on the
                    // application type and the vapour settings at update time.
                    case 22:// sensor adjust result
                        li.Symbol = 0;
                        DiagPageTableSg tabAdjustResult = new DiagPageTableSg();
                        this.exList1.AddPage(tabAdjustResult, mwList.Items[i].Name);
                        tabAdjustResult.InitTable(adjustResultList.Items.Count);
                        for (int i2 = 0; i2 < adjustResultList.Items.Count; i2++)
                        {
                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName(adjustResultList.Items[i2].Name);
                            if (pa != null)
                            {
                                string st = dictionary.Text((string)pa.GetPropertyValue("LabelId", 0));
                                tabAdjustResult.SetValue(i2, st, "---");
                            }

                        }
                        break;
                    // Count-rate table. Update case 25 rewrites rows 0 to 2, labels included, with
                    // the count rate, decay compensation and standardization values.
                    case 23:// sensor count rate
                        li.Symbol = 0;
                        DiagPageTableSg tabGr12 = new DiagPageTableSg();
                        this.exList1.AddPage(tabGr12, mwList.Items[i].Name);
                        tabGr12.InitTable(countRateList.Items.Count);
                        for (int i2 = 0; i2 < countRateList.Items.Count; i2++)
                        {
                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName(countRateList.Items[i2].Name);
                            if (pa != null)
                            {
                                string st = dictionary.Text((string)pa.GetPropertyValue("LabelId", 0));
                                tabGr12.SetValue(i2, st, "---");
                            }

                        }
                        break;
                    // Digital-input table. Update case 26 rewrites labels and values from row 0
                    // onward, depending on which inputs are in use.
                    case 24:// sensor digital input
                        li.Symbol = 0;
                        DiagPageTableSg tabGr13 = new DiagPageTableSg();
                        this.exList1.AddPage(tabGr13, mwList.Items[i].Name);
                        tabGr13.InitTable(digitalInputList.Items.Count);
                        for (int i2 = 0; i2 < digitalInputList.Items.Count; i2++)
                        {
                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName(digitalInputList.Items[i2].Name);
                            if (pa != null)
                            {
                                string st = dictionary.Text((string)pa.GetPropertyValue("LabelId", 0));
                                tabGr13.SetValue(i2, st, "---");
                            }

                        }
                        break;
                    // Device information: barRel and barDif get six rows, barAbs gets five and
                    // every other type gets three. The first row shows DeviceName at once; the
                    // rest stay empty until update case 21.
                    case 25:// DEVICE inormation
                        li.Symbol = 0;
                        DiagPageTableSg tabGr15 = new DiagPageTableSg();
                        this.exList1.AddPage(tabGr15, mwList.Items[i].Name);
                        //HART and Modbus don't have 'Sensor Electronic Temp'
                        if (mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel || mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif || mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs)
                        {
                            if (mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel || mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                                tabGr15.InitTable(6);
                            else
                                tabGr15.InitTable(5);
                        }
                        else
                            tabGr15.InitTable(3);
                        // Rows 0 to 2 exist for every type. Rows 3 and 4 exist only for the three
                        // bar types, and row 5 only for barRel and barDif, which matches the
                        // InitTable counts above.
                        tabGr15.SetValue(0, dictionary.Text("31360"), devData.Variables["DeviceName"].ValueStr);
                        tabGr15.SetValue(1, dictionary.Text("1099"), "");
                        tabGr15.SetValue(2, dictionary.Text("2223"), "");

                        if (mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                            mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif ||
                            mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs)
                        {
                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter rangePar = paramList.Items.GetItemByName("MeasRangeMax");
                            tabGr15.SetValue(3, dictionary.Text("1090"), "");
                            tabGr15.SetValue(4, dictionary.Text("1091"), "");
                        }
                        if (mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                            mySub.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                            // Measurement type Level / Interface
                            tabGr15.SetValue(5, dictionary.Text("anton_sId_127"), "");
                        break;
                    // HART status table with eight flag rows preset to 0. Update case 22 maps bit
                    // 7 of the status byte to row 0 and bit 0 to row 7.
                    case 26:
                        li.Symbol = 0;
                        DiagPageTableSg tabGr26 = new DiagPageTableSg();
                        this.exList1.AddPage(tabGr26, mwList.Items[i].Name);
                        tabGr26.InitTable(8);
                        tabGr26.SetValue(0, dictionary.Text("3625"), "0"); //volatile request
                        tabGr26.SetValue(1, dictionary.Text("3626"), "0"); //more status available
                        tabGr26.SetValue(2, dictionary.Text("3627"), "0"); //loop current fixed
                        tabGr26.SetValue(3, dictionary.Text("3628"), "0"); //loop current saturated
                        tabGr26.SetValue(4, dictionary.Text("3629"), "0"); //non-primary variable out of limits
                        tabGr26.SetValue(5, dictionary.Text("3630"), "0"); //primary variable out of limits
                        tabGr26.SetValue(6, dictionary.Text("3631"), "0"); //device configuration changed
                        tabGr26.SetValue(7, dictionary.Text("3632"), "0"); //cold start
                        break;
                    // Two-row totalizer table. Update case 23 rewrites both labels with the same
                    // texts and appends the current values.
                    case 27:
                        li.Symbol = 0;
                        DiagPageTableSg tabGr27 = new DiagPageTableSg();
                        this.exList1.AddPage(tabGr27, mwList.Items[i].Name);
                        tabGr27.InitTable(2);
                        tabGr27.SetValue(0, dictionary.Text("anton_sId_55"), "");
                        tabGr27.SetValue(1, dictionary.Text("anton_sId_57"), "");
                        break;
                    //Scintillation sensor
                    case 28:
                        // When there is no analog input list, no page is added for this item.
                        if (analogInputList != null)
                        {
                            li.Symbol = 0;
                            DiagPageTableSg tabGr20 = new DiagPageTableSg();
                            this.exList1.AddPage(tabGr20, mwList.Items[i].Name);
                            tabGr20.InitTable(analogInputList.Items.Count);
                            for (int i2 = 0; i2 < analogInputList.Items.Count; i2++)
                            {
                                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName(analogInputList.Items[i2].Name);
                                if (pa != null)
                                {
                                    string st = dictionary.Text((string)pa.GetPropertyValue("LabelId", 0));
                                    tabGr20.SetValue(i2, st, "---");
                                }
                            }
                        }
                        break;
                    case 29://if analog output active message
                        // Single-line page whose text update case 28 chooses from
                        // CurrentOutputActive.
                        li.Symbol = 0;
                        DiagPageInfo oneLineA = new DiagPageInfo();
                        this.exList1.AddPage(oneLineA, mwList.Items[i].Name);
                        break;
                    default:
                        break;
                }
            }
            // Shows the rebuilt list and selects entry 0, which is the first mwList item.
            exList1.ShowItems();
            exList1.SelectItem(0);
        }
        #endregion

        #region private void updateValuesP2(string messageType, CommServiceResult messageData)
        /// <summary>
        /// Static table used only by updateValuesP2. It holds the same names as ows with a
        /// different numbering: Electronic is 29 here and 21 in ows, and PaChannels is 9 here and
        /// 10 there. A case number below must be related to ows through the name.
        /// </summary>
        private static Hashtable nws;
        /// <summary>
        /// Fills the pages built by initialisationP2 from one dynamic-values result; messageType is
        /// not read. Each mwList item is handled by the nws case for its name, and the page is
        /// fetched by the same name and cast to the type that initialisationP2 created for it.
        /// </summary>
        private void updateValuesP2(string messageType, CommServiceResult messageData)
        {
            if (nws == null)
            {//!!!the following list must be equal to the Items definitions of the ExList!!!
                nws = new Hashtable(60, 0.5f);
                nws.Add("DeviceState", 0);
                nws.Add("Distance", 1);
                nws.Add("SensorValue", 2);
                nws.Add("Capacitance", 3);

                nws.Add("PaSecVal2", 4);
                nws.Add("FfSecVal2", 5);

                nws.Add("Temperature", 6);
                nws.Add("Current", 7);

                nws.Add("GaugeTemperature", 8);

                nws.Add("PaChannels", 9);
                nws.Add("PaOut1", 10);
                nws.Add("PaOut2", 11);
                nws.Add("PaOut3", 12);
                nws.Add("PaAddValue", 13);
                nws.Add("FfOut1", 14);
                nws.Add("FfOut2", 15);
                nws.Add("FfOut3", 16);
                nws.Add("ChannelStateFf", 17);
                nws.Add("ChannelStatePa", 18);

                nws.Add("PeakValues", 19);
                nws.Add("PeakValuesTemp", 20);

                nws.Add("DeviceInfo", 21);

                nws.Add("HartDeviceState", 22);
                nws.Add("Totalizer", 23);
                nws.Add("AdjustResult", 24);
                nws.Add("CountRate", 25);
                nws.Add("DigitalInput", 26);
                nws.Add("AnalogIn", 27);
                nws.Add("AnalogOutActive", 28);
                nws.Add("Electronic", 29);
            }

            // The job result carries a CsrDynValues whose GetDynValues returns an element with
            // DynVal children. Each case finds its child by XPath on the name attribute, so item
            // Distance is read through DynVal[@name="Distance"], and then reads valueStr,
            // valueStrFm, unitStr or parameterStatus from it.
            CsrDynValues csr = messageData.SpecificData as CsrDynValues;
            XmlElement DynetOnServer = csr.GetDynValues();
            //transfer of actually channels, SENSORPROM and my list
            DtmMethodArgument methArgContext = new DtmMethodArgument(this.devData, this.context, this.dictionary, 0);
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            ProTracFunctions PTPagePresent = new ProTracFunctions(); //Seite vorhanden bzw Bedienung zugelasen
            // The measuring type decides the PA element names and rows in cases 10 to 12, and the
            // range and measurement-type rows in case 21.
            ZalvarenSubDeviceId mySub2 = new ZalvarenSubDeviceId(context.DeviceTypeId);
            // Walks mwList in the same order as initialisationP2. Names not in nws are skipped,
            // just as they got no page there.
            for (int i = 0; i < mwList.Items.Count; i++)
            {
                object pageIndex = null;
                if (mwList.Items[i].Name != null)
                    pageIndex = nws[mwList.Items[i].Name];
                if (pageIndex == null)
                    continue;

                switch ((int)pageIndex)
                {
                    // Device state. The entry's error text, symbol and tooltip, and the info page
                    // text, are all derived from the item's own element. A NamurState element,
                    // when present, decides the icon.
                    case 0://Error message parameter
                        {
                            DiagListItemSensorStatus listItem = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Items[i].Name);
                            XmlElement eleDynValue;
                            eleDynValue = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"" + mwList.Items[i].Name + "\"]");
                            DiagPageInfo DynValLablePg = exList1.pageItems.GetItemByID(mwList.Items[i].Name) as DiagPageInfo;
                            XmlElement namurEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"NamurState\"]");
                            string textDetail = "";
                            if (eleDynValue != null)
                            {
                                // A valueStr of 0 counts as OK with symbol 1, and an empty
                                // valueStr shows --- with symbol 0. Any other value is treated as
                                // a status code.
                                if (eleDynValue.GetAttribute("valueStr") == "0")
                                {
                                    listItem.ErrorText = "OK";
                                    listItem.Symbol = 1;
                                    textDetail = "OK";
                                }
                                else
                                    if (eleDynValue.GetAttribute("valueStr") == "")
                                    {
                                        listItem.MessageText = "---";
                                        listItem.ErrorText = "---";
                                        listItem.Symbol = 0;
                                        DynValLablePg.MessageText = "---";
                                    }
                                    else
                                        if (namurEle != null)
                                        {
                                            // With NamurState present, the icon comes from
                                            // NamurState and the error text is the formatted
                                            // device-state value. A status text of OK, in any
                                            // letter case, is blanked, so the page and tooltip
                                            // show nothing.
                                            listItem.Symbol = (int)functions.GetNamurStatusIconIndex(methArgContext, namurEle.GetAttribute("valueStr"));
                                            listItem.ErrorText = eleDynValue.GetAttribute("valueStrFm");
                                            textDetail = functions.GetStatusText(methArgContext, eleDynValue.GetAttribute("valueStr"));
                                            if (textDetail.ToUpper() == "OK")
                                                textDetail = "";
                                        }
                                        else
                                        {
                                            // Without NamurState, the code is shown as E plus at
                                            // least three digits: valueStr 7 gives E007 and 123
                                            // gives E123. A value that int.Parse rejects is
                                            // appended as it stands, so 1.5 gives E1.5.
                                            try
                                            {
                                                listItem.ErrorText = "E" + int.Parse(eleDynValue.GetAttribute("valueStr")).ToString("000");
                                            }
                                            catch
                                            {
                                                listItem.ErrorText = "E" + eleDynValue.GetAttribute("valueStr");
                                            }
                                            // In this branch the icon index is computed from the
                                            // device-state value itself.
                                            listItem.Symbol = (int)functions.GetNamurStatusIconIndex(methArgContext, eleDynValue.GetAttribute("valueStr"));
                                            textDetail = functions.GetStatusText(methArgContext, eleDynValue.GetAttribute("valueStr"));
                                        }
                                //Situation synch. communication and asynchron EDD job messages, value must set in the screen
                                DynValLablePg.MessageText = textDetail;
                                // Like the page text set just above, the tooltip receives
                                // textDetail in every branch where the element exists. An empty
                                // valueStr therefore leaves both empty, not ---, and a 0 value
                                // leaves both as OK.
                                listItem.SymbolTooltip = textDetail;

                            }
                            else
                            {
                                // The result has no element for this item, so the entry and the
                                // page show --- and the symbol is reset to 0.
                                listItem.MessageText = "---";
                                listItem.ErrorText = "---";
                                listItem.Symbol = 0;
                                DynValLablePg.MessageText = "---";
                            }
                        }
                        break;
                    // Plain measured values. A non-empty valueStr shows valueStrFm directly
                    // followed by unitStr, so 12.5 and m give 12.5m, and the page shows OK. An
                    // empty one shows --- and puts the status text for parameterStatus on the
                    // page.
                    case 1://SENSOR level/distance
                    case 2://SENSOR sensor value
                    case 3://SENSOR capacitance/frequency
                    case 4://Pa second value 
                    case 5://Ff second value 
                    case 6://SENSOR temperature
                    case 7://SENSOR sensor current
                        {
                            DiagListItemSensorStatus li = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Items[i].Name);
                            XmlElement valEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"" + mwList.Items[i].Name + "\"]");
                            DiagPageInfo DynValLablePg = exList1.pageItems.GetItemByID(mwList.Items[i].Name) as DiagPageInfo;

                            if (valEle != null)
                            {
                                if (valEle.GetAttribute("valueStr") != "")
                                {
                                    li.MessageText = valEle.GetAttribute("valueStrFm") + valEle.GetAttribute("unitStr");
                                    li.ErrorText = "OK";
                                    DynValLablePg.MessageText = "OK";
                                }
                                else
                                {
                                    li.MessageText = "---";
                                    li.ErrorText = "";
                                    DynValLablePg.MessageText = functions.GetStatusText(methArgContext, valEle.GetAttribute("parameterStatus"));
                                }
                            }
                            else
                            {
                                li.MessageText = "---";
                                li.ErrorText = "";
                                DynValLablePg.MessageText = "---";
                            }
                        }
                        break;

                    // Gauge temperature follows the same rules as cases 1 to 7.
                    case 8://Gauge temperature
                        {
                            DiagListItemSensorStatus li = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Items[i].Name);
                            XmlElement valEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"" + mwList.Items[i].Name + "\"]");
                            DiagPageInfo DynValLablePg = exList1.pageItems.GetItemByID(mwList.Items[i].Name) as DiagPageInfo;

                            if (valEle != null)
                            {
                                if (valEle.GetAttribute("valueStr") != "")
                                {
                                    li.MessageText = valEle.GetAttribute("valueStrFm") + valEle.GetAttribute("unitStr");
                                    li.ErrorText = "OK";
                                    DynValLablePg.MessageText = "OK";
                                }
                                else
                                {
                                    li.MessageText = "---";
                                    li.ErrorText = "";
                                    DynValLablePg.MessageText = functions.GetStatusText(methArgContext, valEle.GetAttribute("parameterStatus"));
                                }
                            }
                            else
                            {
                                li.MessageText = "---";
                                li.ErrorText = "";
                                DynValLablePg.MessageText = "---";
                            }
                        }
                        break;
                    // PaChannels: one cell per available channel, written in ascending channel
                    // order to line up with the rows built in initialisationP2. GetChannelParaName
                    // with the 1-based number gives the DynVal name to read.
                    case 9://PA state channels
                        {
                            int chCount2 = 0;
                            for (int eb = 0; eb < 10; eb++)
                                if (PTPagePresent.IsChannelActiv(methArgContext.Variables.GetVariable("ChannelAvailable").ValueInt, eb))
                                {
                                    string strNameItem = "";
                                    int pNr = eb + 1;
                                    strNameItem = PTPagePresent.GetChannelParaName(pNr.ToString());

                                    DiagListItemSensorStatus li = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Items[i].Name);
                                    DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                                    XmlElement valEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"" + strNameItem + "\"]");
                                    if (valEle != null)
                                    {
                                        string op = "---";
                                        if (valEle.GetAttribute("valueStr") != "")
                                            op = "OK";
                                        // A present element gives OK when valueStr is non-empty
                                        // and --- otherwise. chCount2 advances only when the
                                        // element exists.
                                        DynValLablePg.SetValue(chCount2++, op);
                                    }
                                }
                        }
                        break;
                    // PA outputs 1 to 3. The trailing digit of the item name picks the channel, so
                    // PaOut2 gives 2, and a name ending in none of 1 to 3 leaves ChNr empty.
                    case 10://PA PROFIBUS PA Block, Summary state 6162 / PA OUT1  -PROFIBUS state / Alarm state / Alarm state HH/H/L/LL only Profibus mode
                    case 11://PA OUT2  -PROFIBUS state / only analog output
                    case 12://PA OUT3  -PROFIBUS state / only analog output
                        {
                            string ChNr = "";
                            string ChNrPa = "";
                            if (mwList.Items[i].Name.EndsWith("1"))
                                ChNr = "1";
                            if (mwList.Items[i].Name.EndsWith("2"))
                                ChNr = "2";
                            if (mwList.Items[i].Name.EndsWith("3"))
                                ChNr = "3";

                            DiagListItemSensorStatus li = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Items[i].Name);
                            DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            XmlElement valEle;
                            // Element names depend on the measuring type. For channel 2, proTrac
                            // reads PaOut2State and PaFb2 elements. Other types drop the digit for
                            // channel 1, so PaOut1 reads PaOutState and PaFbHiHiAlarm, while
                            // PaOut3 reads PaOutState3 and PaFb3HiHiAlarm.
                            ChNrPa = ChNr;
                            //Scintillation sensor
                            if (mySub2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                                valEle = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"PaOut{0}State\"]", ChNrPa));
                            else
                            {
                                if (ChNrPa == "1")
                                    ChNrPa = "";
                                valEle = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"PaOutState{0}\"]", ChNrPa));
                            }
                            if (valEle.GetAttribute("valueStr") != "")
                            {
                                int nSta;
                                nSta = int.Parse(valEle.GetAttribute("valueStr"));
                                // A non-empty state is parsed as an int. 128 shows dictionary text
                                // 5, and any other value shows its hex form, so 64 gives 0x40 and
                                // 130 gives 0x82.
                                if (nSta == 128)
                                    li.ErrorText = methArgContext.Dictionary.Text("5"); // OK
                                else
                                    li.ErrorText = "0x" + nSta.ToString("X");
                                // Rows are written in the order of the labels from
                                // initialisationP2: for proTrac the actual mode first, then
                                // quality, substatus, and the HiHi, Hi, Lo and LoLo alarm values.
                                int rowPa = 0;
                                if (mySub2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
                                {
                                    string me = "---";
                                    XmlElement eleMode = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}ActualMode\"]", ChNrPa));
                                    SelectionList lsBitMem = PTPagePresent.BitEnumProfibusMode(methArgContext);
                                    // The mode row shows the label of the bit-enum entry whose
                                    // name equals the mode's valueStr, or --- when no entry
                                    // matches.
                                    SelctionListItem itemSelected = lsBitMem.Items.GetItemByName(eleMode.GetAttribute("valueStr"));
                                    if (itemSelected != null)
                                        me = itemSelected.Label;
                                    DynValLablePg.SetValue(rowPa++, me);
                                }
                                // Quality and substatus texts are both derived from the same state
                                // value by two separate helpers.
                                DynValLablePg.SetValue(rowPa++, functions.PaOutStatusQualityText(methArgContext, valEle.GetAttribute("valueStr"))); //Qualtiy
                                DynValLablePg.SetValue(rowPa++, functions.PaOutStatusSubstatusText(methArgContext, valEle.GetAttribute("valueStr"))); //Quality Substatus

                                // Each alarm row shows the raw valueStr of its PaFb element,
                                // without unit or formatting.
                                valEle = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}HiHiAlarm\"]", ChNrPa));  //HiHi alarm
                                DynValLablePg.SetValue(rowPa++, valEle.GetAttribute("valueStr"));

                                valEle = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}HiAlarm\"]", ChNrPa));  //Hi alarm
                                DynValLablePg.SetValue(rowPa++, valEle.GetAttribute("valueStr"));

                                valEle = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}LoAlarm\"]", ChNrPa)); //Lo alarm
                                DynValLablePg.SetValue(rowPa++, valEle.GetAttribute("valueStr"));

                                valEle = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"PaFb{0}LoLoAlarm\"]", ChNrPa)); //LoLo alarm
                                DynValLablePg.SetValue(rowPa++, valEle.GetAttribute("valueStr"));

                            }
                            else
                            {//no PA output
                                // With an empty state, the entry shows no error text and every
                                // table row, however many RowCount reports, gets ---.
                                li.MessageText = "---";
                                li.ErrorText = "";
                                for (int rowPa = 0; rowPa < DynValLablePg.RowCount; rowPa++)
                                    DynValLablePg.SetValue(rowPa, "---");
                            }

                        }
                        break;
                    // PaAddValue follows the same value and status rules as cases 1 to 7.
                    case 13://Additional value 1
                        {
                            DiagListItemSensorStatus li = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Items[i].Name);
                            XmlElement valEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"" + mwList.Items[i].Name + "\"]");
                            DiagPageInfo DynValLablePg = exList1.pageItems.GetItemByID(mwList.Items[i].Name) as DiagPageInfo;

                            if (valEle != null)
                            {
                                if (valEle.GetAttribute("valueStr") != "")
                                {
                                    li.MessageText = valEle.GetAttribute("valueStrFm") + valEle.GetAttribute("unitStr");
                                    li.ErrorText = "OK";
                                    DynValLablePg.MessageText = "OK";
                                }
                                else
                                {
                                    li.MessageText = "---";
                                    li.ErrorText = "";
                                    DynValLablePg.MessageText = functions.GetStatusText(methArgContext, valEle.GetAttribute("parameterStatus"));
                                }
                            }
                            else
                            {
                                li.MessageText = "---";
                                li.ErrorText = "";
                                DynValLablePg.MessageText = "---";
                            }
                        }
                        break;
                    // FF outputs 1 to 3 read FfOut{n}State, taking n from the name's trailing
                    // digit, so FfOut3 reads FfOut3State. The OK and hex rules match the PA cases,
                    // and rows 0 and 1 get the quality and substatus texts.
                    case 14:
                    case 15:
                    case 16:
                        {
                            string ChNrFF = "";
                            if (mwList.Items[i].Name.EndsWith("1"))
                                ChNrFF = "1";
                            if (mwList.Items[i].Name.EndsWith("2"))
                                ChNrFF = "2";
                            if (mwList.Items[i].Name.EndsWith("3"))
                                ChNrFF = "3";

                            DiagListItemSensorStatus li = (DiagListItemSensorStatus)exList1.GetListItem(mwList.Items[i].Name);
                            DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            XmlElement valEle = (XmlElement)DynetOnServer.SelectSingleNode(string.Format("DynVal[@name=\"FfOut{0}State\"]", ChNrFF));
                            if (valEle.GetAttribute("valueStr") != "")
                            {
                                int nSta = int.Parse(valEle.GetAttribute("valueStr"));
                                if (nSta == 128)
                                    li.ErrorText = methArgContext.Dictionary.Text("5"); // OK
                                else
                                    li.ErrorText = "0x" + nSta.ToString("X");
                                DynValLablePg.SetValue(0, functions.PaOutStatusQualityText(methArgContext, valEle.GetAttribute("valueStr"))); //Qualtiy
                                DynValLablePg.SetValue(1, functions.PaOutStatusSubstatusText(methArgContext, valEle.GetAttribute("valueStr"))); //Quality Substatus
                            }
                            else
                            {
                                li.MessageText = "---";
                                li.ErrorText = "";
                                for (int row = 0; row < DynValLablePg.RowCount; row++)
                                    DynValLablePg.SetValue(row, "---");
                            }

                        }
                        break;
                    // Channel grid. For each available channel, a row keyed by its 1-based number
                    // holds the number, the channel name and a usage text.
                    case 17://SENSOR channel states
                    case 18://PA state channels
                        {//Information about Channels - exists only once
                            DiagPageGrid tabGrid = (DiagPageGrid)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            for (int eb = 0; eb < 10; eb++)
                                if (PTPagePresent.IsChannelActiv(methArgContext.Variables.GetVariable("ChannelAvailable").ValueInt, eb))
                                {
                                    int nr = eb + 1;
                                    string[] strTabOut = { "---", "---", "---" };
                                    strTabOut[0] = nr.ToString();
                                    strTabOut[1] = PTPagePresent.GetChannelName(nr.ToString(), dictionary);
                                    // The same channel index is tested in ChannelUsed: a set bit
                                    // selects dictionary text 1 and a clear bit selects text 2.
                                    if (PTPagePresent.IsChannelActiv(methArgContext.Variables.GetVariable("ChannelUsed").ValueInt, eb))
                                        strTabOut[2] = methArgContext.Dictionary.Text("1");
                                    else
                                        strTabOut[2] = methArgContext.Dictionary.Text("2");
                                    tabGrid.SetRow(strTabOut, nr.ToString());
                                }
                        }
                        break;
                    // Peak values. The two time entries come from device data, formatted by
                    // PeakValTimeStr. Every other row shows the element's valueStrFm, a space and
                    // unitStr, or --- when the element is missing or its valueStr is empty.
                    case 19://SENSOR Support level vendor
                        for (int i2 = 0; i2 < peakValList.Items.Count; i2++)
                        {
                            DiagPageTableSg tableSup = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            if (peakValList.Items[i2].Name == "PeakMeasValMaxTime" || (peakValList.Items[i2].Name == "PeakMeasValMinTime"))
                                tableSup.SetValue(i2, PTPagePresent.PeakValTimeStr(devData.GetVariable(peakValList.Items[i2].Name).ValueStr));
                            else
                            {
                                XmlElement valEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"" + peakValList.Items[i2].Name + "\"]");
                                if (valEle != null)
                                    if (valEle.GetAttribute("valueStr") != "")
                                        tableSup.SetValue(i2, valEle.GetAttribute("valueStrFm") + " " + valEle.GetAttribute("unitStr"));
                                    else
                                        tableSup.SetValue(i2, "---");
                                else
                                    tableSup.SetValue(i2, "---");
                            }

                        }
                        break;
                    case 20:// SENSOR T-max and T-min
                        if (peakValTempList == null)
                            break;
                        for (int i2 = 0; i2 < peakValTempList.Items.Count; i2++)
                        {
                            DiagPageTableSg tableSsupTemp = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            // Temperature peaks follow case 19, except that a valueStr of 10000 or
                            // more, such as 12345, is shown as --- instead of the formatted value.
                            if (peakValTempList.Items[i2].Name == "PeakTempValMaxTime" || (peakValTempList.Items[i2].Name == "PeakTempValMinTime"))
                                tableSsupTemp.SetValue(i2, PTPagePresent.PeakValTimeStr(devData.GetVariable(peakValTempList.Items[i2].Name).ValueStr));
                            else
                            {
                                XmlElement valEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"" + peakValTempList.Items[i2].Name + "\"]");
                                if (valEle != null)
                                    if (valEle.GetAttribute("valueStr") != "")
                                        if (double.Parse(valEle.GetAttribute("valueStr")) < 10000)
                                            tableSsupTemp.SetValue(i2, valEle.GetAttribute("valueStrFm") + " " + valEle.GetAttribute("unitStr"));
                                        else
                                            tableSsupTemp.SetValue(i2, "---");
                                    else
                                        tableSsupTemp.SetValue(i2, "---");
                                else
                                    tableSsupTemp.SetValue(i2, "---");
                            }

                        }
                        break;
                    // Device information rows 0 to 2 get the name, serial number and firmware text
                    // for every type. The remaining rows follow the counts initialisationP2 chose
                    // for the same measuring type.
                    case 21: //DEVICE information
                        DiagPageTableSg tabGr15 = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                        tabGr15.SetValue(0, dictionary.Text("31360"), methArgContext.Variables.GetVariable("DeviceName").ValueStr);
                        tabGr15.SetValue(1, dictionary.Text("1099"), methArgContext.Variables.GetVariable("Serialnumber").ValueStr);
                        tabGr15.SetValue(2, dictionary.Text("2223"), functions.GetFirmwareVersionAscii(methArgContext));
                        if (mySub2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                            mySub2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif ||
                            mySub2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs)
                        {
                            //Measuring range
                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter pa = paramList.Items.GetItemByName("MeasRangeMax");
                            // Both range rows append the unit string built from the MeasRangeMax
                            // parameter's UnitCode to the MeasRangeMin and MeasRangeMax values.
                            tabGr15.SetValue(3, methArgContext.Variables.GetVariable("MeasRangeMin").ValueStr + " " + DtmMethodsBase.UnitString((int)pa.GetPropertyValue("UnitCode", 7), "VVO2"));
                            tabGr15.SetValue(4, methArgContext.Variables.GetVariable("MeasRangeMax").ValueStr + " " + DtmMethodsBase.UnitString((int)pa.GetPropertyValue("UnitCode", 7), "VVO2"));
                        }
                        // Row 5 is set only when MeasurementType is 3 or 2. Any other value leaves
                        // the row's previous text in place.
                        if (mySub2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                            mySub2.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                            // Measurement type Level / Interface
                            if (methArgContext.Variables.GetVariable("MeasurementType").ValueStr == "3")
                                tabGr15.SetValue(5, dictionary.Text("84"));
                            else
                                if (methArgContext.Variables.GetVariable("MeasurementType").ValueStr == "2")
                                    tabGr15.SetValue(5, dictionary.Text("85"));
                        break;
                    // HART status. The valueStrFm of HartDeviceState is parsed as one byte and
                    // split into eight 0/1 flags. A missing element or an empty value puts --- in
                    // all eight rows.
                    case 22://HART device status
                        {
                            string strTaCoDeSt = "";
                            XmlElement valEle4 = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"HartDeviceState\"]");
                            if (valEle4 != null)
                                if (valEle4.GetAttribute("valueStr") != "")
                                    strTaCoDeSt = valEle4.GetAttribute("valueStrFm");
                                else
                                    strTaCoDeSt = "---";
                            else
                                strTaCoDeSt = "---";

                            DiagPageTableSg tabGr24 = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            if (strTaCoDeSt != "---")
                            {
                                byte art = byte.Parse(strTaCoDeSt);
                                // Bit j goes to row 7 - j. A value of 129 sets bits 0 and 7, so
                                // rows 7 and 0 show 1 and rows 1 to 6 show 0. byte.Parse accepts
                                // only whole numbers from 0 to 255.
                                for (int j = 0; j < 8; j++)
                                    if ((art & 1 << j) != 0)
                                        tabGr24.SetValue(7 - j, "1");
                                    else
                                        tabGr24.SetValue(7 - j, "0");
                            }
                            else
                            {
                                for (int j = 0; j < 8; j++)
                                    tabGr24.SetValue(7 - j, "---");
                            }
                        }
                        break;
                    case 23://Totalizer
                        {
                            // Totalizer rows show TotalizerComplete and TotalizerPart as
                            // valueStrFm, a space and unitStr, with their labels written again.
                            DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            XmlElement val1Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"TotalizerComplete\"]");
                            DynValLablePg.SetValue(0, dictionary.Text("anton_sId_55"), val1Ele.GetAttribute("valueStrFm") + " " + val1Ele.GetAttribute("unitStr"));
                            XmlElement val2Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"TotalizerPart\"]");
                            DynValLablePg.SetValue(1, dictionary.Text("anton_sId_57"), val2Ele.GetAttribute("valueStrFm") + " " + val2Ele.GetAttribute("unitStr"));
                        }
                        break;
                    //Scintillation Sensor - Adjustment values
                    case 24:
                        {
                            // Adjustment values are written from row 0 onward. DeltaI comes first
                            // with a percent sign, then the rows chosen by ApplicationTypeSel,
                            // then two vapour rows when that input is visible.
                            int intTmp = 0;
                            DiagPageTableSg tableSsupTemp = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            XmlElement valDeltaIEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"DeltaI\"]");
                            tableSsupTemp.SetValue(intTmp++, valDeltaIEle.GetAttribute("valueStrFm") + " %"); //DeltaI
                            // Density writes three rows, interface one, point level (3 or 8) two,
                            // and any other value none. The vapour rows move up accordingly.
                            switch (methArgContext.Variables.GetVariable("ApplicationTypeSel").ValueInt)
                            {
                                case 2://density
                                    double abscoeff = devData.GetVariable("AdjDensityAbsCoeff").ValueDbl;
                                    // Device-data doubles are formatted with their parameter's
                                    // FormatInfo through ParFormatInfo. The null count rate comes
                                    // already formatted from the result, followed by a fixed unit
                                    // string.
                                    tableSsupTemp.SetValue(intTmp++, abscoeff.ToString(ParFormatInfo("AdjDensityAbsCoeff")));
                                    XmlElement valNCREle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"NullCountRate\"]");
                                    tableSsupTemp.SetValue(intTmp++, valNCREle.GetAttribute("valueStrFm") + " " + DtmMethodsBase.UnitString(240, "VVO2"));
                                    double cc = devData.GetVariable("CorrelationCoeff").ValueDbl;
                                    tableSsupTemp.SetValue(intTmp++, cc.ToString(ParFormatInfo("CorrelationCoeff")));
                                    break;
                                case 5://interface
                                    double cc5 = devData.GetVariable("CorrelationCoeff").ValueDbl;
                                    tableSsupTemp.SetValue(intTmp++, cc5.ToString(ParFormatInfo("CorrelationCoeff")));
                                    break;
                                case 3:
                                case 8://Point level
                                    double implLowerSwitchingPoint = devData.GetVariable("PointLevelLowerSwitchingPoint").ValueDbl;
                                    // Switching points are rounded to whole numbers, so 1234.6
                                    // gives 1235 ct/s.
                                    tableSsupTemp.SetValue(intTmp++, implLowerSwitchingPoint.ToString("0") + " ct/s");
                                    implLowerSwitchingPoint = devData.GetVariable("PointLevelUpperSwitchingPoint").ValueDbl;
                                    tableSsupTemp.SetValue(intTmp++, implLowerSwitchingPoint.ToString("0") + " ct/s");
                                    break;
                            }
                            // When vapour compensation is visible, the correction factor from
                            // device data and the VaporGain value from the result take the next
                            // two rows.
                            if (PTPagePresent.InpVaporCompVisible(methArgContext))
                            {
                                double vaporCorrection = devData.GetVariable("VaporCorrectionFactor").ValueDbl;
                                tableSsupTemp.SetValue(intTmp++, vaporCorrection.ToString(ParFormatInfo("VaporCorrectionFactor")));
                                XmlElement valGainEle = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"VaporGain\"]");
                                tableSsupTemp.SetValue(intTmp++, valGainEle.GetAttribute("valueStrFm"));
                            }
                        }
                        break;
                    // Count rate: rows 0 to 2 show CountRatePMT, DecayCompensationFactor and
                    // StandardizationFactor, each as valueStrFm, a space and unitStr.
                    case 25:
                        {
                            DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            XmlElement val1Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"CountRatePMT\"]");
                            DynValLablePg.SetValue(0, dictionary.Text("anton_sId_345"), val1Ele.GetAttribute("valueStrFm") + " " + val1Ele.GetAttribute("unitStr"));
                            XmlElement val2Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"DecayCompensationFactor\"]");
                            DynValLablePg.SetValue(1, dictionary.Text("anton_sId_346"), val2Ele.GetAttribute("valueStrFm") + " " + val2Ele.GetAttribute("unitStr"));
                            XmlElement val3Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"StandardizationFactor\"]");
                            DynValLablePg.SetValue(2, dictionary.Text("anton_sId_347"), val3Ele.GetAttribute("valueStrFm") + " " + val3Ele.GetAttribute("unitStr"));
                        }
                        break;

                    // Rows depend on how the digital input is used. Frequency use adds the
                    // frequency value, then flow rate when InpFlow is 2 and process speed when
                    // InpProcessSpeed is 2. Switching use adds the switch state, then process
                    // speed when InpProcessSpeed is 3.
                    case 26:
                        {
                            int intTmp = 0;
                            DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            PTPagePresent = new ProTracFunctions();
                            if (PTPagePresent.IsDigitalInputFrequencyUsed(methArgContext))
                            {
                                //frequency
                                XmlElement val1Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"DigitalIn\"]");
                                DynValLablePg.SetValue(intTmp++, dictionary.Text("anton_sId_350"), val1Ele.GetAttribute("valueStrFm") + " " + val1Ele.GetAttribute("unitStr"));
                                //flow meter
                                if (PTPagePresent.InpFlowMeterVisible(methArgContext))
                                    if (methArgContext.Variables.GetVariable("InpFlow").ValueInt == 2)
                                    {
                                        XmlElement val2Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"FlowRate\"]");
                                        DynValLablePg.SetValue(intTmp++, dictionary.Text("57"), val2Ele.GetAttribute("valueStrFm") + " " + val2Ele.GetAttribute("unitStr"));
                                    }
                                //Process speed
                                if (PTPagePresent.InpProcessSpeedVisible(methArgContext))
                                    if (methArgContext.Variables.GetVariable("InpProcessSpeed").ValueInt == 2)
                                    {
                                        XmlElement val3Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"ProcessSpeed\"]");
                                        DynValLablePg.SetValue(intTmp++, dictionary.Text("7612"), val3Ele.GetAttribute("valueStrFm") + " " + val3Ele.GetAttribute("unitStr"));
                                    }
                            }
                            if (PTPagePresent.IsDigitalInputSwitchingUsed(methArgContext))
                            {
                                XmlElement val1Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"DigitalInBool\"]");
                                string l = dictionary.Text("bernd_sId_183");
                                // A valueStrFm other than 0 selects the second of the two state
                                // texts. unitStr is still appended after a space.
                                if (val1Ele.GetAttribute("valueStrFm") != "0")
                                    l = dictionary.Text("bernd_sId_182");
                                DynValLablePg.SetValue(intTmp++, dictionary.Text("anton_sId_349"), l + " " + val1Ele.GetAttribute("unitStr"));
                                //Process speed
                                if (PTPagePresent.InpProcessSpeedVisible(methArgContext))
                                    if (methArgContext.Variables.GetVariable("InpProcessSpeed").ValueInt == 3)
                                    {
                                        XmlElement val3Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"ProcessSpeed\"]");
                                        DynValLablePg.SetValue(intTmp++, dictionary.Text("7612"), val3Ele.GetAttribute("valueStrFm") + " " + val3Ele.GetAttribute("unitStr"));
                                    }
                            }
                        }
                        break;
                    //Scintillation Sensor - analog input
                    case 27:
                        {
                            // No page was built without analogInputList, so the item is skipped.
                            // Otherwise rows are written in order: AnalogIn, then process
                            // temperature, process speed (InpProcessSpeed 1), flow rate (InpFlow
                            // 1) and moisture compensation, each only when its input is visible.
                            if (analogInputList == null)
                                break;
                            int intTmp = 0;
                            DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            XmlElement val1Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"AnalogIn\"]");
                            DynValLablePg.SetValue(intTmp++, dictionary.Text("bernd_sId_97"), val1Ele.GetAttribute("valueStrFm") + " " + val1Ele.GetAttribute("unitStr"));
                            PTPagePresent = new ProTracFunctions();
                            if (PTPagePresent.InpTemperatureVisible(methArgContext))
                            {
                                XmlElement val2Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"ProcessTemperature\"]");
                                DynValLablePg.SetValue(intTmp++, dictionary.Text("7689"), val2Ele.GetAttribute("valueStrFm") + " " + val2Ele.GetAttribute("unitStr"));
                            }
                            if (PTPagePresent.InpProcessSpeedVisible(methArgContext))
                                if (methArgContext.Variables.GetVariable("InpProcessSpeed").ValueInt == 1)
                                {
                                    XmlElement val3Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"ProcessSpeed\"]");
                                    DynValLablePg.SetValue(intTmp++, dictionary.Text("anton_sId_352"), val3Ele.GetAttribute("valueStrFm") + " " + val3Ele.GetAttribute("unitStr"));
                                }
                            if (PTPagePresent.InpFlowMeterVisible(methArgContext))
                                if (methArgContext.Variables.GetVariable("InpFlow").ValueInt == 1)
                                {
                                    XmlElement val4Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"FlowRate\"]");
                                    DynValLablePg.SetValue(intTmp++, dictionary.Text("57"), val4Ele.GetAttribute("valueStrFm") + " " + val4Ele.GetAttribute("unitStr"));
                                }
                            if (PTPagePresent.InpMoistVisible(methArgContext))
                            {
                                XmlElement val4Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"MoistComp\"]");
                                DynValLablePg.SetValue(intTmp++, dictionary.Text("anton_sId_140220_144212"), val4Ele.GetAttribute("valueStrFm") + " " + val4Ele.GetAttribute("unitStr"));
                            }
                        }
                        break;
                    // Analog-output message: CurrentOutputActive 1 selects the second text, and
                    // any other value selects the first.
                    case 28:
                        {
                            DiagPageInfo oneLine = exList1.pageItems.GetItemByID(mwList.Items[i].Name) as DiagPageInfo;
                            string strM = dictionary.Text("anton_sId_120619_090649");
                            if (methArgContext.Variables.GetVariable("CurrentOutputActive").ValueInt == 1)
                                strM = dictionary.Text("anton_sId_120618_184146");
                            oneLine.MessageText = strM;
                        }
                        break;
                    // Electronic: rows 0 to 2 get the gauge temperature, the calibrated PMT
                    // voltage from device data with its FormatInfo decimals, and the actual PMT
                    // voltage from the result. The labels stay as set in initialisationP2.
                    case 29://readout of  measured values
                        {
                            DiagPageTableSg DynValLablePg = (DiagPageTableSg)exList1.pageItems.GetItemByID(mwList.Items[i].Name);
                            XmlElement val1Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"GaugeTemperature\"]");
                            DynValLablePg.SetValue(0, val1Ele.GetAttribute("valueStrFm") + " " + val1Ele.GetAttribute("unitStr"));
                            double pmtVoltageCal = devData.GetVariable("PmtVoltageCalibration").ValueDbl;
                            DynValLablePg.SetValue(1, pmtVoltageCal.ToString(ParFormatInfo("PmtVoltageCalibration")) + " " + DtmMethodsBase.UnitString(58, "VVO2"));
                            XmlElement val3Ele = (XmlElement)DynetOnServer.SelectSingleNode("DynVal[@name=\"PmtVoltageActual\"]");
                            DynValLablePg.SetValue(2, val3Ele.GetAttribute("valueStrFm") + " " + val3Ele.GetAttribute("unitStr"));
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
        #region string ParFormatInfo(string parName)
        /// <summary>
        /// Returns the FormatInfo property of the corresponding parameter
        /// </summary>
        /// <param name="parName">parameter name</param>
        /// <returns>format string</returns>
        private string ParFormatInfo(string parName)
        {
            // FormatInfo gives the number of decimal places as zeros after "0.": a value of 2
            // yields 0.00, so 1.23456 prints as 1.23. paramList.Items[parName] must contain the
            // parameter for the lookup to succeed.
            int formatInf = (int)this.paramList.Items[parName].GetPropertyValue("FormatInfo", 3);
            return "0." + new string('0', formatInf);
        }
        #endregion

        #region base overrides
        /// <summary>
        /// Reaction of the page on language switching
        /// </summary>
        /// <param name="dictionary">new text dictionary</param>
        public override void OnLanguageChanged(ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
        {
            // Base handling runs first, then the whole page is rebuilt so that headers, list
            // labels and table texts use the new dictionary.
            base.OnLanguageChanged(dictionary);
            this.AddInitialisation();
        }
        /// <summary>
        /// Reaction of the page on parameter changing
        /// </summary>
        public override void OnParameterChanged()
        {
            // A parameter change rebuilds the page, because row counts and labels above are read
            // from device data such as ChannelAvailable.
            this.AddInitialisation();
        }
        /// <summary>
        /// Reaction of the page on state changes of online functions (communication, upload, download)
        /// </summary>
        public override void OnOnlineStateChanged()
        {
            // Rebuilding also rechecks the communication conditions that decide whether the status
            // bar is visible.
            this.AddInitialisation();
        }
        /// <summary>
        /// Reaction of the page on job communication services
        /// </summary>
        /// <param name="messageType">type of EDD service, here: eddServiceCallback, eddServiceCallbackEx</param>
        /// <param name="messageData">data object transfered with EDD service call</param>
        /// <returns>EDD return value, 1=OK (evaluate additional information in messageData)</returns>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            // Only dynamicValues jobs update the page. Every other job type returns 1 without
            // touching it, and the update path returns 1 as well.
            if (messageData.JobType != ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.dynamicValues.ToString())
                return "1";

            updateValuesP2(messageType, messageData);

            return "1";

        }
        #endregion

        /// <summary>
        /// display the sensor values at the screen when clicking the button
        /// </summary>
        private void dynValuesStatusInfo1_ManualActualize(object sender, EventArgs e)
        {
            //   launch communication
            this.StartCommJob(JobRequestData.CreateJobRequestDataDynValues());
        }
    }
}
