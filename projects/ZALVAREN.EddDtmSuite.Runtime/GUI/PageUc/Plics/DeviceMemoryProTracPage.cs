/*
 * Shows a device memory page for a ProTrac device, where DeviceTrend is the only block handled, as
 * a three-row table. AddInitialisation resets the trend parameter names and asks a new
 * ProTracFunctions instance for the block list. It then creates one list item and one page per
 * block, keyed by the block name; language, parameter and online-state changes re-run it.
 * ServiceCallback takes dynamic-values results, updates the timestamp control and fills the
 * DeviceTrend rows from DynVal elements and device variables, finding the page by the same block
 * name.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using DiagPageInfo = ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.DiagPageInfo;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	using System;
	using System.Xml;
	using System.Windows.Forms;
    using UserContols;
	
	public partial class DeviceMemoryProTracPage : SpecialPage
	{

		public DeviceMemoryProTracPage()
		{
			// Für die Unterstützung des Windows Forms-Designers
			InitializeComponent();

			exList1.ShowPageLeft = false;
		}

        /// <summary>
        /// Returns true on every path. When no block list comes back, it exits before ClearItems,
        /// leaving earlier items and pages in place with mwList null.
        /// </summary>
        protected override bool AddInitialisation()
        {
            this.exList1.ListWidth = 280;
            this.setHelpId(this.Controls);

            // The names are reset to the values the fields start with; ServiceCallback reads them
            // as DynVal names and as device variable names.
            this._activationStatus = "TrendStatus_ActivationStatus";
            this._sampleTime = "TrendBaseRecordSettings_SampleTime_ms";
            this._numberRecordedDataSet = "TrendStatus_NumberRecordedDataSet";
            this._startTrigger = "TrendExtendedRecordSettings_StartTrigger";
            this._maxNumberRecordedDataSet = "TrendStatus_MaxNumberRecordedDataSet";

            DiagListItemSensorStatus item = new DiagListItemSensorStatus();
            DiagPageInfo defaultDiagPage = new DiagPageInfo();
            DiagPageTableSg pageTable = new DiagPageTableSg();

            // The function set is created directly here, rather than looked up by the context's
            // function namespace.
            var funcPro = new ProTracFunctions();
            this.mwList = (MvItemInfoList)funcPro.InvokeFunction("DeviceMemoryWindowList", new DtmMethodArgument(this.devData, this.context, this.dictionary), null);
            if (this.mwList == null)
                return true;

            // Clearing first keeps the rebuilds triggered by the change handlers from duplicating
            // items and pages.
            this.exList1.ClearItems();
            this.lblHeader.Text = this.dictionary.Text("editor_sId_623");
            this.lblHdInfo.Text = "(" + dictionary.Text("4651") + ")";
            for (int i = 0; i < this.mwList.Blocks.Count; i++)
            {
                item = new DiagListItemSensorStatus();
                this.exList1.AddItem(item, this.mwList.Blocks[i].Name);
                item.LabelText = this.mwList.Blocks[i].Label;
                item.ErrorText = "";
                item.MessageText = "";
                item.Width = 100;
                item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;

                pageTable = new DiagPageTableSg();
                this.exList1.AddPage(pageTable, this.mwList.Blocks[i].Name);

                // Only DeviceTrend gets a three-row table, matching the indexes ServiceCallback
                // writes. Any other block gets an uninitialised page that ServiceCallback skips.
                switch (mwList.Blocks[i].Name)
                {
                    case "DeviceTrend":
                        pageTable.InitTable(3);
                        pageTable.SetValue(0, dictionary.Text("3854"), "---");
                        pageTable.SetValue(1, dictionary.Text("3861"), "---");
                        pageTable.SetValue(2, dictionary.Text("3862"), "---");
                        break;
                }
            }
            this.exList1.ShowItems();
            this.exList1.SelectItem(0);

            this.dynValuesStatusInfo1.Init(this.dictionary, this.context);
            // Shown only when synchronized mode is off, communication is possible and FdtAppId
            // returns 12.
            this.dynValuesStatusInfo1.Visible = !this.context.SynchronizedModeActive && this.context.CommunicationPossible && this.host.FdtAppId() == 12;
            // Placed 24 pixels below the list's minimal height.
            this.dynValuesStatusInfo1.Top = this.exList1.Top + exList1.MinimalHeight + 24;
            return true;
        }

		public override void Release()
		{
			this.dynValuesStatusInfo1.PrepareToRelease();
			base.Release();
		}

		public override void OnCommunicationActive(int commJob)
		{
			this.dynValuesStatusInfo1.Communication(commJob);
		}

		public override void OnLanguageChanged(TextProvider dictionary)
		{
			base.OnLanguageChanged(dictionary);
			// Rebuilds the page so that labels and captions come from the new dictionary.
			this.AddInitialisation();
		}

		/// <summary>
		/// A rebuild resets the rows to placeholders until the next dynamic-values result arrives.
		/// </summary>
		public override void OnParameterChanged()
		{
			this.AddInitialisation();
		}

		public override void OnOnlineStateChanged()
		{
			this.AddInitialisation();
		}

        /// <summary>
        /// Returns "1" on every path and processes only results whose job type is dynamicValues.
        /// </summary>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            const string SearchStr = "DynVal";

            if (messageData.JobType != CommJob.JobTypes.dynamicValues.ToString())
                return "1";

            XmlElement dynValues = (messageData.SpecificData as CsrDynValues).GetDynValues();

            // The tick count in the time attribute updates the status control even when mwList is
            // null and no rows are filled.
            var lTicks = long.Parse(dynValues.GetAttribute("time"));
            this.dynValuesStatusInfo1.Update(new DateTime(lTicks));

            if (this.mwList == null)
                return "1";

            for (var i = 0; i < this.mwList.Blocks.Count; i++)
            {
                switch (mwList.Blocks[i].Name)
                {
                    case "DeviceTrend":
                        {
                            var bIsValueValid = false;
                            var pageTable = (DiagPageTableSg)this.exList1.pageItems.GetItemByID(this.mwList.Blocks[i].Name);
                            // Selects the DynVal child named after the activation parameter. A
                            // missing element or an empty valueStr makes all three rows "---".
                            var dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + this._activationStatus + "\"]");
                            if (dynVariable != null)
                            {
                                if (dynVariable.GetAttribute("valueStr") != "") bIsValueValid = true;
                            }

                            if (bIsValueValid)
                            {
                                //-- TrendActivationStatus
                                var nTrendActivationStatus = int.Parse(dynVariable.GetAttribute("valueStr"));
                                //-- TrendSampleTimeMs
                                var sampleTime = this.devData.GetVariable(this._sampleTime).ValueInt;
                                //-- TrendNumberRecordedDataSet
                                dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + this._numberRecordedDataSet + "\"]");
                                var nu32TrendNumberRecordedDataSet = int.Parse(dynVariable.GetAttribute("valueStr"));
                                // Status 1 shows the active text, with a second text appended when
                                // nothing is recorded yet and the start-trigger variable equals 1.
                                // Status 0 shows a different text, and any other value leaves row
                                // 0 unchanged.
                                switch (nTrendActivationStatus)
                                {
                                    case 1:
                                        if (nu32TrendNumberRecordedDataSet == 0 && devData.GetVariable(this._startTrigger).ValueInt == 1)
                                            pageTable.SetValue(0, dictionary.Text("2838") + " " + dictionary.Text("3878"));
                                        else
                                            pageTable.SetValue(0, dictionary.Text("2838"));
                                        break;

                                    case 0:
                                        pageTable.SetValue(0, dictionary.Text("sId_63"));
                                        break;
                                }

                                dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + _maxNumberRecordedDataSet + "\"]");
                                var nu32TrendMaxNumberRecordedDataSet = int.Parse(dynVariable.GetAttribute("valueStr"));
                                // Row 1 reads as recorded data sets over the maximum, for example
                                // "250 / 100000".
                                pageTable.SetValue(1, nu32TrendNumberRecordedDataSet.ToString() + " / " + nu32TrendMaxNumberRecordedDataSet.ToString());

                                // The sample time in ms times the maximum sets, computed as long
                                // and divided by 1000, gives seconds. For example, 500 ms and 7200
                                // sets give 3600 s, shown as "0d 1h 0min 0sec "; zero or less
                                // leaves row 2 empty.
                                var time = (int)(((long)sampleTime * nu32TrendMaxNumberRecordedDataSet) / 1000);
                                if (time > 0)
                                {
                                    var ts = new TimeSpan(0, 0, 0, time, 0);
                                    pageTable.SetValue(2, ts.Days + "d " + ts.Hours + "h " + ts.Minutes + "min " + ts.Seconds + "sec ");
                                }
                                else
                                {
                                    pageTable.SetValue(2, "");
                                }
                            }
                            else
                            {
                                pageTable.SetValue(0, "---");
                                pageTable.SetValue(1, "---");
                                pageTable.SetValue(2, "---");
                            }
                        }
                        break;
                }
            }

            return "1";
        }

		#region Eventhandler

		private void dynValuesStatusInfo1_ManualActualize(object sender, System.EventArgs e)
		{
			// Requests a dynamic-values job, the job type ServiceCallback handles.
			this.StartCommJob(JobRequestData.CreateJobRequestDataDynValues());
		}

		#endregion Eventhandler
	}
}
