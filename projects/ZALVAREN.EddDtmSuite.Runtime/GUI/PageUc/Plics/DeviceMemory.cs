/*
 * Builds and refreshes a diagnostic page that lists the device's memory blocks, each with its own
 * table page. AddInitialisation asks P3Functions for the block list and the device's parameter
 * names. It then creates one list item and one page per block, keyed by the block name, and fills
 * the rows with placeholders; language, parameter and online-state changes re-run it.
 * ServiceCallback takes dynamic-values results, updates the timestamp control and rewrites the
 * rows of each known block from DynVal elements and device variables. It depends on
 * AddInitialisation having run first, since it finds pages by block name and reads mwList and the
 * name fields.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List;
using ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

using DiagPageInfo = ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.DiagPageInfo;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	using System.Windows.Forms;
    using UserContols;

	public partial class DeviceMemory : SpecialPage
	{
		public DeviceMemory()
		{
			InitializeComponent();
			exList1.ShowPageLeft = false;
		}

		/// <summary>
		/// Rebuilds the whole list from scratch and returns true on every path, including when no
		/// block list is available.
		/// </summary>
		protected override bool AddInitialisation()
		{
			exList1.ListWidth = 280;
			setHelpId(Controls);

			// The function set is looked up by the context's function namespace and cast to
			// P3Functions. The parameter names it returns overwrite the designer defaults, and
			// ServiceCallback uses them both as DynVal names and as device variable names.
			P3Functions funcP3 = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			_activationStatus = funcP3.GetParNameTrendActivationStatus();
			_sampleTime = funcP3.GetParNameTrendSampleTimeMs();
			_numberRecordedDataSet = funcP3.GetParNameTrendNumberRecordedDataSet();
			_startTrigger = funcP3.GetParNameTrendStartTrigger();
			_maxNumberRecordedDataSet = funcP3.GetParNameTrendMaxNumberRecordedDataSet();
			_echoStorageActivationState = funcP3.GetParNameEchoStorageActivationStatus();
			_echoStorageNumberRecordedCurve = funcP3.GetParNameEchoStorageNumberRecordedEchoCurve();

			DiagListItemSensorStatus item = new DiagListItemSensorStatus();
            DiagPageInfo defaultDiagPage = new DiagPageInfo();
            DiagPageTableSg pageTable = new DiagPageTableSg();

            // When no block list comes back, the method returns before ClearItems, so items and
            // pages from an earlier call stay in place. mwList is then null, which makes
            // ServiceCallback skip all table updates.
            mwList = (MvItemInfoList)funcP3.InvokeFunction("DeviceMemoryWindowList", new DtmMethodArgument(devData, context, dictionary), null);
            if (mwList == null)
				return true;

			// Clearing first keeps the repeated calls from the change handlers from adding
			// duplicate items and pages.
			exList1.ClearItems();
			lblHeader.Text = dictionary.Text("editor_sId_623");
			lblHdInfo.Text = "(" + dictionary.Text("4651") + ")";
			// Each block yields a list item and a page registered under the same block name, which
			// is the ID ServiceCallback later passes to GetItemByID.
			for (int i = 0; i < mwList.Blocks.Count; i++)
			{
				item = new DiagListItemSensorStatus();
				exList1.AddItem(item, mwList.Blocks[i].Name);
				item.LabelText = mwList.Blocks[i].Label;
				item.ErrorText = "";
				item.MessageText = "";
				item.Width = 100;
				// Items start with the NOCOMM symbol; ServiceCallback writes only to the page
				// tables, so this class does not change the symbol afterwards.
				item.Symbol = (int)DiagListItemSensorStatus.SymbolTypes.NOCOMM;

				pageTable = new DiagPageTableSg();
				exList1.AddPage(pageTable, mwList.Blocks[i].Name);

				// Row counts set here must match the row indexes ServiceCallback writes: two rows
				// for ComparisonCurve, three for the other two. A block with any other name gets a
				// page without InitTable, and ServiceCallback leaves it alone.
				switch (mwList.Blocks[i].Name)
				{
					case "ComparisonCurve":
						pageTable.InitTable(2);
						pageTable.SetValue(0, dictionary.Text("3854"), "---");
						pageTable.SetValue(1, dictionary.Text("author_sId_478"), "---");
						break;

					case "EchoCurveStorage":
						pageTable.InitTable(3);
						pageTable.SetValue(0, dictionary.Text("3854"), "---");
						pageTable.SetValue(1, dictionary.Text("3861"), "---");
						pageTable.SetValue(2, dictionary.Text("3862"), "---");
						break;

					case "DeviceTrend":
						pageTable.InitTable(3);
						pageTable.SetValue(0, dictionary.Text("3854"), "---");
						pageTable.SetValue(1, dictionary.Text("3861"), "---");
						pageTable.SetValue(2, dictionary.Text("3862"), "---");
						break;
				}
			}
            exList1.ShowItems();
            exList1.SelectItem(0);

			this.dynValuesStatusInfo1.Init(this.dictionary, this.context);
			// The status control is shown only when synchronized mode is off, communication is
			// possible and the host's FdtAppId returns 12.
			this.dynValuesStatusInfo1.Visible = !context.SynchronizedModeActive && context.CommunicationPossible && this.host.FdtAppId() == 12;
			// Moves the status control to 24 pixels below the list's minimal height, instead of
			// its designer position.
			this.dynValuesStatusInfo1.Top = this.exList1.Top + this.exList1.MinimalHeight + 24;
			return true;
		}

		public override void Release()
		{
			// The status control is prepared for release before the base release runs.
			dynValuesStatusInfo1.PrepareToRelease();
			base.Release();
		}

		public override void OnCommunicationActive(int commJob) => dynValuesStatusInfo1.Communication(commJob);

		public override void OnLanguageChanged(TextProvider dictionary)
		{
			base.OnLanguageChanged(dictionary);
			// Rebuilds the page so that the header, item labels and row captions are fetched again
			// from the dictionary.
			this.AddInitialisation();
		}

		/// <summary>
		/// A parameter or online-state change also rebuilds the list, which resets every row to its
		/// placeholder until the next dynamic-values result arrives.
		/// </summary>
		public override void OnParameterChanged() => this.AddInitialisation();

		public override void OnOnlineStateChanged() => this.AddInitialisation();

		/// <summary>
		/// Returns "1" on every path; only results whose job type is dynamicValues are processed,
		/// and all others are ignored.
		/// </summary>
		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			const string SearchStr = "DynVal";

            // The function set and the argument are needed only by the ComparisonCurve branch.
            P3Functions funcP3 = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument par = new DtmMethodArgument(this.devData, this.context, this.dictionary);

			int nTrendActivationStatus;

			if (messageData.JobType != CommJob.JobTypes.dynamicValues.ToString())
				return "1";

			XmlElement dynValues = (messageData.SpecificData as CsrDynValues).GetDynValues();

			// The time attribute holds a tick count that becomes a DateTime for the status
			// control. This happens before the mwList check, so the timestamp updates even when no
			// table can be filled.
			long lTicks = long.Parse(dynValues.GetAttribute("time"));
			dynValuesStatusInfo1.Update(new DateTime(lTicks));

			if (mwList == null)
				return "1";

			// for setting the values the kind of pageTable is important
			for (int i = 0; i < mwList.Blocks.Count; i++)
			{
				switch (mwList.Blocks[i].Name)
				{
					case "ComparisonCurve":
                        {
                            var pageTable = (DiagPageTableSg)this.exList1.pageItems.GetItemByID(mwList.Blocks[i].Name);
                            // Comparison curve values come from the function set, not from the
                            // DynVal elements, and fill rows 0 and 1.
                            funcP3.GetComparisonCurveInfo(par, out var tEmpty, out var tFull);
                            pageTable.SetValue(0, tEmpty);
                            pageTable.SetValue(1, tFull);
                        }
                        break;

					case "EchoCurveStorage":
                        {
                            bool bIsValueValid = false;
                            var pageTable = (DiagPageTableSg)this.exList1.pageItems.GetItemByID(mwList.Blocks[i].Name);
                            // Selects the DynVal child whose name attribute equals the echo
                            // storage activation parameter. A missing element or an empty valueStr
                            // sends the branch to the placeholder rows.
                            XmlElement dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + _echoStorageActivationState + "\"]");
                            if (dynVariable != null)
                            {
                                if (dynVariable.GetAttribute("valueStr") != "") bIsValueValid = true;
                            }
                            if (bIsValueValid)
                            {
                                // These two parameter names are fetched on every callback rather
                                // than kept in fields.
                                string sSampleTimes = funcP3.GetParNameEchoStorageSampleTimes();
                                string sStartTrigger = funcP3.GetParNameEchoStorageStartTrigger();
                                //-- TrendActivationStatus
                                nTrendActivationStatus = int.Parse(dynVariable.GetAttribute("valueStr"));
                                //-- TrendNumberRecordedDataSet
                                dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + _echoStorageNumberRecordedCurve + "\"]");
                                int nu32TrendNumberRecordedDataSet = int.Parse(dynVariable.GetAttribute("valueStr"));
                                // Status 1 and status 0 each set row 0; any other value leaves row
                                // 0 as an earlier call or the initialisation left it.
                                switch (nTrendActivationStatus)
                                {
                                    case 1:
                                        // When recording is active but nothing has been recorded
                                        // yet and the start-trigger device variable equals 1, a
                                        // second text is appended to the active text.
                                        if (nu32TrendNumberRecordedDataSet == 0 && devData.GetVariable(sStartTrigger).ValueInt == 1)
                                            pageTable.SetValue(0, dictionary.Text("2838") + " " + dictionary.Text("3878"));
                                        else
                                            pageTable.SetValue(0, dictionary.Text("2838"));
                                        break;

                                    case 0:
                                        pageTable.SetValue(0, dictionary.Text("sId_63"));
                                        break;
                                }

                                // The sample time comes from the device data, not from the dynamic
                                // values. The scale is fixed at 10, so row 1 reads as the recorded
                                // count over 10.
                                int sampleTime = devData.GetVariable(sSampleTimes).ValueInt;
                                int sampleTimeScale = 10;
                                pageTable.SetValue(1, nu32TrendNumberRecordedDataSet.ToString() + " / " + sampleTimeScale.ToString());

                                // Multiplying as long keeps the product from overflowing before
                                // the int cast, and the result is taken as seconds. For example,
                                // sampleTime 600 gives 6000, shown as "0d 1h 40min 0sec "; a
                                // result of zero or less leaves row 2 empty.
                                int time = (int)((long)sampleTime * sampleTimeScale);
                                if (time > 0)
                                {
                                    TimeSpan ts = new TimeSpan(0, 0, 0, time, 0);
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

					case "DeviceTrend":
                        {
                            bool bIsValueValid = false;
                            var pageTable = (DiagPageTableSg)this.exList1.pageItems.GetItemByID(mwList.Blocks[i].Name);
                            // Uses the same validity test as the echo storage branch, with the
                            // trend activation parameter name.
                            XmlElement dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + _activationStatus + "\"]");
                            if (dynVariable != null)
                            {
                                if (dynVariable.GetAttribute("valueStr") != "") bIsValueValid = true;
                            }

                            // In the valid case, the sample time in milliseconds is read from
                            // device data. The activation status, recorded count and maximum count
                            // all come from DynVal elements.
                            if (bIsValueValid)
                            {
                                //-- TrendActivationStatus
                                nTrendActivationStatus = int.Parse(dynVariable.GetAttribute("valueStr"));
                                //-- TrendSampleTimeMs
                                int sampleTime = devData.GetVariable(_sampleTime).ValueInt;
                                //-- TrendNumberRecordedDataSet
                                dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + _numberRecordedDataSet + "\"]");
                                int nu32TrendNumberRecordedDataSet = int.Parse(dynVariable.GetAttribute("valueStr"));
                                switch (nTrendActivationStatus)
                                {
                                    case 1:
                                        // Chooses the active-state text the same way as the echo
                                        // storage branch, but takes the start-trigger name from
                                        // the field set in AddInitialisation.
                                        if (nu32TrendNumberRecordedDataSet == 0 && devData.GetVariable(_startTrigger).ValueInt == 1)
                                            pageTable.SetValue(0, dictionary.Text("2838") + " " + dictionary.Text("3878"));
                                        else
                                            pageTable.SetValue(0, dictionary.Text("2838"));
                                        break;

                                    case 0:
                                        pageTable.SetValue(0, dictionary.Text("sId_63"));
                                        break;
                                }

                                dynVariable = (XmlElement)dynValues.SelectSingleNode(SearchStr + "[@name=\"" + _maxNumberRecordedDataSet + "\"]");
                                int nu32TrendMaxNumberRecordedDataSet = int.Parse(dynVariable.GetAttribute("valueStr"));
                                // Row 1 shows recorded data sets over the maximum, for example
                                // "250 / 100000".
                                pageTable.SetValue(1, nu32TrendNumberRecordedDataSet.ToString() + " / " + nu32TrendMaxNumberRecordedDataSet.ToString());

                                // The recording span in seconds is the sample time in ms times the
                                // maximum data sets, divided by 1000. For example, 1000 ms and
                                // 100000 sets give 100000 s, shown as "1d 3h 46min 40sec "; zero
                                // or less leaves row 2 empty.
                                int time = (int)((long)sampleTime * nu32TrendMaxNumberRecordedDataSet / 1000);
                                if (time > 0)
                                {
                                    TimeSpan ts = new TimeSpan(0, 0, 0, time, 0);
                                    pageTable.SetValue(2, ts.Days + "d " + ts.Hours + "h " + ts.Minutes + "min " + ts.Seconds + "sec ");
                                }
                                else
                                {
                                    pageTable.SetValue(2, "");
                                }
                            }
                            else
                            {
                                // Without a valid activation status, every row falls back to the
                                // placeholder.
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

		private void dynValuesStatusInfo1_ManualActualize(object sender, EventArgs e)
		{
			// Requests a dynamic-values communication job, the only job type ServiceCallback
			// processes.
			this.StartCommJob(JobRequestData.CreateJobRequestDataDynValues());
		}

		#endregion Eventhandler
    }
}
