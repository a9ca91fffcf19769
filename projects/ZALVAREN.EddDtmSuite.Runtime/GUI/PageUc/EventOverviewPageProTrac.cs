/*
 * Shows a device's event history in a sortable grid, mixing status events and parameter-change
 * records and filtering them with a dropdown. AddInitialisation localizes the texts, builds six
 * columns, loads the lookup tables and draws the XML stored in the EventHistory instance variable.
 * Filter changes and parameter changes parse that stored string again and redraw. The button asks
 * for a new list through DoActions. ServiceCallback stores the result back into the variable,
 * redraws and may export it. Dynamic-value results are compared with the last ids shown, to tell
 * the user whether newer entries exist.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;


using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.sgControls;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using System.IO;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	public class EventOverviewPageProTrac : SpecialPage
	{
		/// <summary>
		/// The values are bit flags, and all (255) includes both bits, so showEventTable tests each
		/// one with a bitwise AND; for example parameter (2) &amp; events (1) is 0, so status items
		/// are skipped.
		/// </summary>
		private enum Filters
		{
			events = 1,
			parameter = 2,
			all = 255
		}
		/// <summary>
		/// These hold the EventId of the last status or parameter item written to the grid by
		/// showEventTable, and updateChangedInfo compares the device's current ids with them;
		/// AddInitialisation resets both to 0.
		/// </summary>
		private uint lastEvId;
		private uint lastParId;
		/// <summary>
		/// These lookup tables are loaded once in AddInitialisation and are used to resolve
		/// parameter labels and values; printing also passes transactionsList on.
		/// </summary>
		private Transactions transactionsList;
		private EventListLabels labelsList;
		private SelectionLists enumList;
		private Filters filter;
		private C1.Win.C1FlexGrid.C1FlexGrid EventTable;

		protected System.Windows.Forms.Panel pnlHd;
		protected System.Windows.Forms.Label lblHdInfo;
		protected System.Windows.Forms.Label lblHd;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgEventList;
		private System.Windows.Forms.Button btnEvent;
		private System.Windows.Forms.ImageList imageListNamur;
		private System.Windows.Forms.ContextMenu gridContextMenu;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.SaveFileDialog saveAsDialog;
		private System.Windows.Forms.MenuItem menuItemPrint;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.PictureBox pictureBoxInfo;
		
		private System.ComponentModel.IContainer components;

		public EventOverviewPageProTrac()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EventOverviewPageProTrac));
            this.EventTable = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pnlHd = new System.Windows.Forms.Panel();
            this.lblHdInfo = new System.Windows.Forms.Label();
            this.lblHd = new System.Windows.Forms.Label();
            this.sgEventList = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
            this.btnEvent = new System.Windows.Forms.Button();
            this.imageListNamur = new System.Windows.Forms.ImageList(this.components);
            this.gridContextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemPrint = new System.Windows.Forms.MenuItem();
            this.saveAsDialog = new System.Windows.Forms.SaveFileDialog();
            this.labelInfo = new System.Windows.Forms.Label();
            this.pictureBoxInfo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.EventTable)).BeginInit();
            this.pnlHd.SuspendLayout();
            this.SuspendLayout();
            // 
            // EventTable
            // 
            this.EventTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.EventTable.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.FixedSingle;
            this.EventTable.ColumnInfo = "10,1,0,0,0,85,Columns:";
            this.EventTable.Location = new System.Drawing.Point(24, 96);
            this.EventTable.Name = "EventTable";
            this.EventTable.Rows.DefaultSize = 17;
            this.EventTable.Size = new System.Drawing.Size(642, 282);
            this.EventTable.TabIndex = 0;
            this.EventTable.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EventTable_MouseDown);
            // 
            // pnlHd
            // 
            this.pnlHd.BackColor = System.Drawing.SystemColors.Control;
            this.pnlHd.Controls.Add(this.lblHdInfo);
            this.pnlHd.Controls.Add(this.lblHd);
            this.pnlHd.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHd.Location = new System.Drawing.Point(0, 0);
            this.pnlHd.Name = "pnlHd";
            this.pnlHd.Size = new System.Drawing.Size(696, 24);
            this.pnlHd.TabIndex = 4;
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.AutoSize = true;
            this.lblHdInfo.Location = new System.Drawing.Point(210, 6);
            this.lblHdInfo.Name = "lblHdInfo";
            this.lblHdInfo.Size = new System.Drawing.Size(68, 16);
            this.lblHdInfo.TabIndex = 3;
            this.lblHdInfo.Text = "(..................)";
            this.lblHdInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblHd
            // 
            this.lblHd.AutoSize = true;
            this.lblHd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblHd.Location = new System.Drawing.Point(6, 5);
            this.lblHd.Name = "lblHd";
            this.lblHd.Size = new System.Drawing.Size(70, 18);
            this.lblHd.TabIndex = 2;
            this.lblHd.Text = "Überschrift";
            // 
            // sgEventList
            // 
            this.sgEventList.CurrentValue = null;
            this.sgEventList.CurrentValueId = -1;
            this.sgEventList.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
            this.sgEventList.HelpLink = null;
            this.sgEventList.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgEventList.Label = null;
            this.sgEventList.Location = new System.Drawing.Point(24, 48);
            this.sgEventList.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgEventList.MeasValueStatusSymbolInfo = "";
            this.sgEventList.Name = "sgEventList";
            this.sgEventList.Size = new System.Drawing.Size(348, 24);
            this.sgEventList.Sorted = false;
            this.sgEventList.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgEventList.TabIndex = 7;
            this.sgEventList.ToolTip = null;
            this.sgEventList.ToolTipStatus = null;
            this.sgEventList.ValueChanged += new System.EventHandler(this.sgEventList_ValueChanged);
            // 
            // btnEvent
            // 
            this.btnEvent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEvent.Location = new System.Drawing.Point(372, 48);
            this.btnEvent.Name = "btnEvent";
            this.btnEvent.Size = new System.Drawing.Size(114, 22);
            this.btnEvent.TabIndex = 8;
            this.btnEvent.Text = "button1";
            this.btnEvent.Click += new System.EventHandler(this.btnEvent_Click);
            // 
            // imageListNamur
            // 
            this.imageListNamur.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListNamur.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListNamur.ImageStream")));
            this.imageListNamur.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // gridContextMenu
            // 
            this.gridContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemSave,
            this.menuItemPrint});
            // 
            // menuItemSave
            // 
            this.menuItemSave.Index = 0;
            this.menuItemSave.Text = "Speichern unter...";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemPrint
            // 
            this.menuItemPrint.Index = 1;
            this.menuItemPrint.Text = "Drucken";
            this.menuItemPrint.Click += new System.EventHandler(this.menuItemPrint_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.Location = new System.Drawing.Point(534, 54);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(162, 36);
            this.labelInfo.TabIndex = 9;
            this.labelInfo.Text = "label1";
            this.labelInfo.Visible = false;
            // 
            // pictureBoxInfo
            // 
            this.pictureBoxInfo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxInfo.Image")));
            this.pictureBoxInfo.Location = new System.Drawing.Point(510, 54);
            this.pictureBoxInfo.Name = "pictureBoxInfo";
            this.pictureBoxInfo.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxInfo.TabIndex = 10;
            this.pictureBoxInfo.TabStop = false;
            this.pictureBoxInfo.Visible = false;
            // 
            // EventOverviewPageProTrac
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pictureBoxInfo);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.btnEvent);
            this.Controls.Add(this.sgEventList);
            this.Controls.Add(this.pnlHd);
            this.Controls.Add(this.EventTable);
            this.Name = "EventOverviewPageProTrac";
            this.Size = new System.Drawing.Size(696, 396);
            this.Resize += new System.EventHandler(this.EventOverviewPageProTrac_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.EventTable)).EndInit();
            this.pnlHd.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


#region input handlers
		//
		// input handlers
		//

		protected override bool AddInitialisation()
		{
			pnlHd.Visible = true;
			lblHd.Text = dictionary.Text("dev1_sId_644");
			lblHdInfo.Text = "(" + dictionary.Text("dev1_sId_192") + ")";
			btnEvent.Text = dictionary.Text("2064");
			sgEventList.Label = dictionary.Text("4608");
			
			menuItemSave.Text = dictionary.Text("dev2_sId_91");
			menuItemPrint.Text = dictionary.Text("29010");

			lastEvId = 0;
			lastParId = 0;

			sgEventList.Enabled = true;
			// The item ids are Filters values cast to int, so sgEventList_ValueChanged can cast
			// CurrentValueId straight back to the bitmask.
			sgEventList.Add((int)Filters.all, dictionary.Text("dev2_sId_264"));
			sgEventList.Add((int)Filters.events, dictionary.Text("dev2_sId_265"));
			sgEventList.Add((int)Filters.parameter, dictionary.Text("dev2_sId_266"));

			// set the column headers
			EventTable.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.SingleColumn;
			// The columns are icon, timestamp, type, status or bus, text or parameter label, and
			// service or value; row 0 is the fixed header that showEventTable keeps.
			EventTable.Cols.Count = 6;
			EventTable.Cols.Fixed = 0;
			EventTable.Rows.Count = 1;
			EventTable.Rows.Fixed = 1;
			EventTable[0, 0] = "";
			EventTable[0, 1] = dictionary.Text("dev2_sId_137");
			EventTable[0, 2] = dictionary.Text("3854");
			EventTable[0, 3] = dictionary.Text("6435");
			EventTable[0, 4] = dictionary.Text("dev1_sId_181");
			EventTable[0, 5] = dictionary.Text("dev2_sId_434");
			EventTable.Cols[0].TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;
			EventTable.Cols[0].Width = 24;
			EventTable.Cols[1].Width = 120;
			EventTable.Cols[2].Width = 100;
			EventTable.Cols[3].Width = 180;
			EventTable.Cols[4].Width = 180;
			EventTable.Cols[5].Width = 60;
			EventTable.Cols[5].TextAlign = C1.Win.C1FlexGrid.TextAlignEnum.LeftCenter;

			EventTable.Cols[0].AllowSorting = false;
			EventTable.Cols[1].AllowSorting = true;
			// The timestamp column gets a DateTime type and a culture date plus 24-hour time
			// format; showEventTable sorts on this column.
			EventTable.Cols[1].DataType = typeof(DateTime);
			EventTable.Cols[1].Format = Application.CurrentCulture.DateTimeFormat.ShortDatePattern + "  HH:mm:ss";
			EventTable.Cols[2].AllowSorting = true;
			EventTable.Cols[3].AllowSorting = true;
			EventTable.Cols[4].AllowSorting = false;
			EventTable.Cols[5].AllowSorting = false;
			EventTable.AllowEditing = false;
			EventTable.ExtendLastCol = true;

            // A new event list can only be requested in the OnlinePlus connection state.
            if (context.ConnectionState == DtmContext.ConnectionStates.OnlinePlus)
                btnEvent.Enabled = true;
            else
                btnEvent.Enabled = false;

			transactionsList = VariableHandling.LoadTransactionData(context.DeviceTypeId, context);
			labelsList = VariableHandling.LoadEventListLabels(context);
			enumList = VariableHandling.LoadEventListEnums(context);

			EventHistory evh = new EventHistory();
			// The page first shows whatever list is cached in the EventHistory variable, before
			// any new read.
			evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);

			filter = Filters.all;
			showEventTable(evh);

			sgEventList.CurrentValueId = (int)Filters.all;
			return true;
		}

		//download end
		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			if(messageType == "ServiceCallback")
			{
				if(messageData != null)
				{
					// Only a successful eventList result re-enables the button that btnEvent_Click
					// disabled, and only while still OnlinePlus.
					if (messageData.JobType == CommJob.JobTypes.eventList.ToString() && messageData.Success != 0)
					{
                        if (context.ConnectionState == DtmContext.ConnectionStates.OnlinePlus)
                            btnEvent.Enabled = true;
						
						string strEventHistory = (string)messageData.SpecificData;
						// The raw XML is written back and marked allDataLoaded, so later redraws,
						// saving and printing use the new list.
						devData.GetVariable("EventHistory").ValueStr = strEventHistory;
						devData.GetVariable("EventHistory").Status = InstanceDataStatusTypes.allDataLoaded;

						EventHistory evh = new EventHistory();
						evh.Deserialize(strEventHistory);
						showEventTable(evh);

						// ExportEventTable returns early unless the start options and private
						// dialogs allow it.
						ExportEventTable(evh);
					}

					// Dynamic-value results leave the grid untouched and only update the info
					// label.
					if (messageData.JobType == CommJob.JobTypes.dynamicValues.ToString())
						updateChangedInfo(messageData);
				}
			}

			// Returns "1" for every message type and result.
			return "1";
		}

		public override void OnParameterChanged()
		{
			EventHistory evh = new EventHistory();
			evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);
			showEventTable(evh);
		}
#endregion

		/// <summary>
		/// Rebuilds the grid from evh: it cuts the rows back to the header, appends one row per
		/// item that passes the filter, then sorts. Turning Redraw off during the refill avoids a
		/// repaint for every row. rowcnt is the index of the row just added, so the first matching
		/// item lands in row 1.
		/// </summary>
		private void showEventTable(EventHistory evh)
		{
			ProTracFunctions _DTM_proTrac = new ProTracFunctions();
			DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 0, paramList);

			UnitList unit = new UnitList(context.TypeData.UnitTableSelection);

			this.EventTable.Redraw = false;
			this.EventTable.Rows.Count = 1;

			int rowcnt = 0;
			for (int i=0;i<evh.Count;i++)
			{
				if (evh[i] is EventHistoryStatusItem && (filter & Filters.events) != 0)
				{
					rowcnt++;
					EventTable.Rows.Add();

					EventTable[rowcnt, 0] = "";
					EventHistoryStatusItem col = evh[i] as EventHistoryStatusItem;
					// An icon is set only when this condition holds; its index is DeviceNamur, and
					// image 5 is kept for parameter rows.
					if (col.EventNamur >= 0 && col.DeviceNamur <= 4)
						EventTable.SetCellImage(rowcnt, 0, this.imageListNamur.Images[(int)col.DeviceNamur]);
					
					EventTable[rowcnt, 1] = col.EventDateTimeString;
					EventTable[rowcnt, 2] = col.EventTypeString(arg);
					// Column 3 is the status id, followed by the Namur text in parentheses when
					// that text is not empty, as "id (text)".
					string str = _DTM_proTrac.GetStatusId( arg, col.EventZalvarenCode.ToString(), col.EventNamur.ToString() );
					string sNamur = _DTM_proTrac.NamurStatusText(arg, col.EventNamur.ToString() );
					if (sNamur != "")
					{
						str += " (" + sNamur + ")" ;
					}
					EventTable[rowcnt, 3] = str;
					EventTable[rowcnt, 4] = _DTM_proTrac.GetStatusText(arg, col.EventZalvarenCode.ToString() );
					EventTable[rowcnt, 5] = col.EventZalvarenService.ToString();

                    // After the loop this holds the EventId of the last status item written, in
                    // history order.
                    lastEvId = col.EventId;

					EventTable.Rows[rowcnt].Height = 20;
				}

				if (evh[i] is EventHistoryParameterItem && (filter & Filters.parameter) != 0)
				{
					rowcnt++;
					EventTable.Rows.Add();
					EventTable[rowcnt, 0] = "";
					EventHistoryParameterItem col = evh[i] as EventHistoryParameterItem;
					EventTable.SetCellImage(rowcnt, 0, this.imageListNamur.Images[5]);
					EventTable[rowcnt, 1] = col.EventDateTimeString;
					EventTable[rowcnt, 2] = dictionary.Text("dev2_sId_487");
					// Each BusId maps to one of four localized bus texts; any id not listed, for
					// example 7, gets the default text.
					switch (col.BusId)
					{
						case 1:
						case 6:
							EventTable[rowcnt, 3] = dictionary.Text("dev2_sId_484");
							break;
						case 2:
						case 3:
						case 4:
						case 10:
							EventTable[rowcnt, 3] = dictionary.Text("dev2_sId_483");
							break;
						case 5:
							EventTable[rowcnt, 3] = dictionary.Text("dev2_sId_485");
							break;
						case 11:
							EventTable[rowcnt, 3] = dictionary.Text("dev2_sId_486");
							break;
						default:
							EventTable[rowcnt, 3] = dictionary.Text("4709");
							break;
					}
					EventTable[rowcnt, 4] = _DTM_proTrac.GetEventListParameterLabel(arg, (int)col.Index, col.Vvo2Index, transactionsList, labelsList);
					EventTable[rowcnt, 5] = _DTM_proTrac.GetEventListParameterValue(arg, col, transactionsList, labelsList, enumList, unit);

					EventTable.Rows[rowcnt].Height = 20;
                    lastParId = col.EventId;
				}
			}

			// Rows are appended in history order, so sorting afterwards puts the newest timestamps
			// first.
			EventTable.Sort(C1.Win.C1FlexGrid.SortFlags.Descending, 1);

			this.EventTable.Redraw = true;
		}

		private void sgEventList_ValueChanged(object sender, EventArgs e)
		{
			filter = (Filters)sgEventList.CurrentValueId;

			EventHistory evh = new EventHistory();
			evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);
			showEventTable(evh);
		}

        private void EventOverviewPageProTrac_Resize(object sender, System.EventArgs e)
        {
        }

		/// <summary>
		/// Disabled until ServiceCallback receives a successful eventList result, which blocks
		/// repeated requests.
		/// </summary>
		private void btnEvent_Click(object sender, System.EventArgs e)
        {
			btnEvent.Enabled = false;
			string messageData = "<EventList/>";
			DoActions("EventList" , messageData);
		}

		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
			// Saving needs private dialogs; otherwise only a message box is shown.
			if (!context.PrivateDialogEnabled)
			{
				context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));
				return;
			}

			saveAsDialog.DefaultExt = ".evl";
			saveAsDialog.Filter = dictionary.Text("dev2_sId_265") + "|*.evl";

			EventHistory evh = new EventHistory();
			evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);
            // The default file name is the serial number plus the first event-list extension. The
            // full stored history is saved whatever filter is selected.
            saveAsDialog.FileName = devData.GetVariable("Serialnumber").ValueStr + VendorSpecifics.FileExtensions.EventListFileExtensions[0];
			
			if (saveAsDialog.ShowDialog() == DialogResult.OK)
			{
				// Serialize returns false on failure, and LastError holds the message to show.
				if (!evh.Serialize(saveAsDialog.FileName))
					context.SpecificFunctionContext.FdtExclamationBox(evh.LastError);
			}
		}

		private void EventTable_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				gridContextMenu.Show(this.EventTable, new System.Drawing.Point(e.X, e.Y));
		}

		private void menuItemPrint_Click(object sender, System.EventArgs e)
		{
			Documentation d = new Documentation(devData, paramList, transactionsList, context, dictionary);

			EventHistory evh = new EventHistory();
			// A filtered print removes child elements from a parsed copy of the stored XML: the
			// events filter keeps names starting with "i", the parameter filter keeps names
			// starting with "k". ref_ch is the last node kept, and the loop goes on from its
			// NextSibling. If the removed node was ref_ch, which happens only before anything has
			// been kept, the loop restarts at the new first child. Example with events on k,i,k:
			// the first k is removed and the loop restarts at i; i is kept; the last k is removed
			// and i.NextSibling is null, so the loop ends.
			if (sgEventList.CurrentValueId != (int)Filters.all)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(devData.GetVariable("EventHistory").ValueStr);
				XmlElement event_history = doc.SelectSingleNode("EventHistory") as XmlElement;
				XmlElement ch = event_history.FirstChild as XmlElement;
				XmlElement ref_ch = ch;
				while (ch != null)
				{
					if (sgEventList.CurrentValueId == (int)Filters.events)
					{
						if (ch.Name.StartsWith("i"))
							ref_ch = ch;
						else
						{
							event_history.RemoveChild(ch);
							if (ch == ref_ch)
							{
								ref_ch = event_history.FirstChild as XmlElement;
								ch = ref_ch;
								continue;
							}
						}
					}
					if (sgEventList.CurrentValueId == (int)Filters.parameter)
					{
						if (ch.Name.StartsWith("k"))
							ref_ch = ch;
						else
						{
							event_history.RemoveChild(ch);
							if (ch == ref_ch)
							{
								ref_ch = event_history.FirstChild as XmlElement;
								ch = ref_ch;
								continue;
							}
						}
					}
					ch = ref_ch.NextSibling as XmlElement;
				}
				evh.Deserialize(doc.OuterXml);
			}
			else
				evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);

			PrintDetails pDetails = new PrintDetails();
			pDetails.SerialNr = evh.SerialNumber;
			pDetails.DeviceTag = evh.DeviceTag;
			pDetails.DeviceName = evh.DeviceName;
			// An empty DtmVersion prints as "---".
			if (evh.DtmVersion != "")
				pDetails.RecordDtmVersion = evh.DtmVersion;
			else
				pDetails.RecordDtmVersion = "---";
			pDetails.Headline = dictionary.Text("dev1_sId_174");

			// The dropdown's current value is passed along with the filtered history.
			d.EventOverviewProTrac(evh, sgEventList.CurrentValue, pDetails);
			d.StartViewer();
		}

		/// <summary>
		/// A current id counts only when its valueStr is not empty and its status is allDataLoaded;
		/// an id greater than the last one shown marks a change. For example, with lastEvId 40 a
		/// reported 42 selects the "changed" text. The label and icon become visible on every
		/// dynamicValues result.
		/// </summary>
		private void updateChangedInfo(CommServiceResult messageData)
		{
			bool changed = false;
			XmlElement ch = (messageData.SpecificData as CsrDynValues).GetDynValues();
			XmlElement data = (XmlElement)ch.SelectSingleNode("DynVal[@name=\"EventStorageStatus_CurrentEventId\"]");
			if (data != null && data.Attributes.GetNamedItem("valueStr").Value != "")
			{
				if (data.GetAttribute("status") == ((int)InstanceDataStatusTypes.allDataLoaded).ToString())
				{
					UInt32 newId = uint.Parse(data.GetAttribute("valueStr"));
					if (newId > lastEvId)
						changed = true;
				}
			}
			data = (XmlElement)ch.SelectSingleNode("DynVal[@name=\"ParamModifStorageStatus_CurrentParameterModificationId\"]");
			if (data != null && data.Attributes.GetNamedItem("valueStr").Value != "")
			{
				if (data.GetAttribute("status") == ((int)InstanceDataStatusTypes.allDataLoaded).ToString())
				{
					UInt32 newId = uint.Parse(data.GetAttribute("valueStr"));
					if (newId > lastParId)
						changed = true;
				}
			}

			if (changed)
				labelInfo.Text = dictionary.Text("dev2_sId_508");
			else
				labelInfo.Text = dictionary.Text("dev2_sId_507");
			labelInfo.Visible = true;
			pictureBoxInfo.Visible = true;		
		}

		//export action to file
		private void ExportEventTable(EventHistory evh)
		{
			if (!context.SpecificFunctionContext.StartOptions.ExportRecordsToDataViewer)
				return;
			if (!context.PrivateDialogEnabled)
				return;

			// GetTempFileName creates an empty file; it is deleted, and the same name with ".evl"
			// added becomes the export target.
			string tempfile = System.IO.Path.GetTempFileName();
			if (System.IO.File.Exists(tempfile))
				System.IO.File.Delete(tempfile);
			tempfile += ".evl";

			if (evh.Serialize(tempfile))
				DtmFunctions.ExportRecordToDataViewer(context, dictionary, tempfile, true);
		}

	}

}
