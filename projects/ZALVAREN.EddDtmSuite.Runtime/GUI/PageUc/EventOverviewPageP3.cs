/*
 * Shows the device's event history in a sortable grid. AddInitialisation translates the controls,
 * builds a six-column grid, loads the lookup lists and draws the history already stored in the
 * "EventHistory" device variable with no filter. The reload button sends an "EventList" action;
 * its result comes back through ServiceCallback, which writes the XML back into the variable,
 * redraws the grid and may export it. Changing the filter dropdown, or a parameter change, only
 * redraws from the stored variable. Dynamic-value callbacks update an info label, and the grid's
 * context menu saves the whole history or prints a filtered copy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	/// <summary>
	/// Mögliche Datumsformate:
	///		Format in Systemsettings: tt.MM.jjjj --> Anzeigeformat tt.MM.yyyy HH:mm:ss
	///		Format in Systemsettings: dd.MM.yyyy --> Anzeigeformat dd.MM.yyyy HH:mm:ss
	///		Format in Systemsettings: yyyy/MM/dd --> Anzeigeformat yyyy/MM/dd HH:mm:ss
	///		Format in Systemsettings: yyyy-MM-dd --> Anzeigeformat yyyy-MM-dd HH:mm:ss
	/// </summary>
	public partial class EventOverviewPageP3 : SpecialPage
	{
		/// <summary>
		/// Filter values are tested as bits with &amp;, so all = 255 lets both item kinds through,
		/// while events and parameter each let through one kind. The dropdown ids added in
		/// AddInitialisation use these same numbers, so sgEventList_ValueChanged can cast
		/// CurrentValueId straight to this enum.
		/// </summary>
		private enum Filters
		{
			events = 1,
			parameter = 2,
			all = 255,
		}

		/// <summary>
		/// EventId of the last status item and last parameter item written during the most recent
		/// showEventTable loop, taken in history order, not in the sorted grid order.
		/// updateChangedInfo compares the device's current counters against these values.
		/// </summary>
		private UInt32 lastEvId = 0;
		private UInt32 lastParId = 0;

        /// <summary>
        /// Loaded once in AddInitialisation; showEventTable uses them for the parameter label and
        /// value columns, and menuItemPrint_Click passes the transactions to the printout, so both
        /// need AddInitialisation to have run first.
        /// </summary>
        DeviceDescription.Transactions transactionsList;
        DeviceDescription.EventListLabels labelsList;
        SelectionLists enumList;

        /// <summary>
        /// Read by showEventTable, so it has to be set before each redraw.
        /// </summary>
        private Filters filter;


		public EventOverviewPageP3() { InitializeComponent(); }


		protected override bool AddInitialisation()
		{
			// Panel1 für Überschrift erst hier sichtbar machen  sonst kein DTMSearch  möglich
			// damit Zweisprachigkeit (z.B. Frankreich) erhalten bleibt 
			pnlHd.Visible = true;			// Panel1 muss im Designerfile angelegt sein.
			lblHd.Text = dictionary.Text("autor1_sId_644");
			lblHdInfo.Text = "(" + dictionary.Text("autor1_sId_192") + ")"; 
			btnEvent.Text = dictionary.Text("2064");
			sgEventList.Label = dictionary.Text("4608");
			menuItemSave.Text= dictionary.Text("autor2_sId_91");
			menuItemPrint.Text= dictionary.Text("29010");


            lastEvId = 0;
            lastParId = 0;

			sgEventList.Enabled = true;

			// The ids 255, 1 and 2 match Filters.all, events and parameter.
			sgEventList.Add(255, dictionary.Text("autor2_sId_264"));
			sgEventList.Add(1, dictionary.Text("autor2_sId_265"));
			sgEventList.Add(2, dictionary.Text("autor2_sId_266"));
			
			EventTable.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.SingleColumn;

			// Column layout: 0 icon, 1 date and time, 2 event type, 3 status or change source, 4
			// status text or parameter label, 5 service or parameter value. Row 0 is the only
			// fixed row and holds the headers.
			EventTable.Cols.Count = 6;
			EventTable.Cols.Fixed = 0;
			EventTable.Rows.Count = 1;
			EventTable.Rows.Fixed = 1;
			EventTable[0,0] = "";
			EventTable[0,1] = dictionary.Text("autor2_sId_137");
			EventTable[0,2] = dictionary.Text("3854");
			EventTable[0,3] = dictionary.Text("6435");
			EventTable[0,4] = dictionary.Text("autor1_sId_181");
			EventTable[0,5] = dictionary.Text("autor2_sId_434");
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
			// With a DateTime data type, the descending sort in showEventTable orders rows by time
			// rather than by text. The format is the culture's short date plus the time; for a
			// short date pattern of dd.MM.yyyy it becomes "dd.MM.yyyy  HH:mm:ss", with two spaces.
			EventTable.Cols[1].DataType = typeof(DateTime);
			EventTable.Cols[1].Format = Application.CurrentCulture.DateTimeFormat.ShortDatePattern + "  HH:mm:ss";
			EventTable.Cols[2].AllowSorting = true;
			EventTable.Cols[3].AllowSorting = true;
			EventTable.Cols[4].AllowSorting = false;
			EventTable.Cols[5].AllowSorting = false;
			EventTable.AllowEditing = false;
			EventTable.ExtendLastCol = true;

			// The reload button works only while the device is reachable; it is enabled again in
			// ServiceCallback after a successful read.
			if(context.CommunicationPossible)
				btnEvent.Enabled = true;
			else
				btnEvent.Enabled = false;

			// Variable "Transactions" holen
            transactionsList = ZALVAREN.EddDtmSuite.Runtime.VariableHandling.LoadTransactionData(this.context.DeviceTypeId, this.context);
			// Variable "LabelsList" holen
            labelsList = ZALVAREN.EddDtmSuite.Runtime.VariableHandling.LoadEventListLabels(this.context);
			// Variable "EnumList" holen
            enumList = ZALVAREN.EddDtmSuite.Runtime.VariableHandling.LoadEventListEnums(this.context);

			// Variable "EventHistory" auslesen und anzeigen
			EventHistory evh = new EventHistory();
			// Only the stored variable is shown here; the device is read only after
			// btnEvent_Click.
			evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);

			filter = Filters.all;
			showEventTable(evh);
			sgEventList.CurrentValueId = (int)Filters.all;

			
			return true;
		}


        /// <summary>
        /// Only "ServiceCallback" messages with data are handled, and the return value is "1" in
        /// every case. An eventList result that is not an error re-enables the button (if
        /// communication is still possible), replaces the stored history, redraws and exports. On
        /// an error result, the button stays as btnEvent_Click left it.
        /// </summary>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            //  Hier kommt der Event vom Getter rein
            if (messageType == "ServiceCallback" && messageData != null)
            {
                // Ereignisse holen
                if (messageData.JobType == CommJob.JobTypes.eventList.ToString() && messageData.Success != (int)CommServiceResult.Results.Error)
                {
                    // Button wieder aktivieren
                    if(context.CommunicationPossible)
                        btnEvent.Enabled = true;

                    // EventHistory aktualisieren
					devData.GetVariable("EventHistory").ValueStr = (string)messageData.SpecificData;
					// Marks the variable as fully loaded after the device history has been stored.
					devData.GetVariable("EventHistory").Status = InstanceDataStatusTypes.allDataLoaded;

                    EventHistory evh = new EventHistory();
                    evh.Deserialize((string)messageData.SpecificData);

                    // Tabelle anzeigen
                    showEventTable(evh);

					// Daten ggf. in Datenablage exportieren
					ExportEventTable(evh);
                }

                // Checked on its own, apart from the eventList branch, so dynamic values refresh
                // the change notice whatever the job result.
                if (messageData.JobType == CommJob.JobTypes.dynamicValues.ToString())
                    updateChangedInfo(messageData);
            }
            return "1";
        }

        public override void OnParameterChanged()
        {
            EventHistory evh = new EventHistory();
            evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);

            // Tabelle anzeigen
            showEventTable(evh);
        }

        /// <summary>
        /// Builds the grid with redrawing switched off. It cuts the grid back to the header row,
        /// appends one row per history item that passes the filter and sorts by date at the end.
        /// row follows the last added grid row, so row 1 is the first data row.
        /// </summary>
        private void showEventTable(EventHistory evh)
        {

            P3Functions dm = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);   // Siehe auch P3.cs
            DtmMethodArgument ma = new DtmMethodArgument(devData, context, dictionary, 0, paramList);
            UnitList dmUl = new UnitList(context.TypeData.UnitTableSelection);
            
            EventTable.Redraw = false;

            EventTable.Rows.Count = 1;
            int row=0;
            for (int i = 0; i < evh.Count; i++)
            {
                // StatusItem anzeigen
                if ((evh[i] is EventHistoryStatusItem) && (filter & Filters.events) != 0)
                {
                    row++;
					EventTable.Rows.Add();
                    EventTable[row, 0] = "";

                    EventHistoryStatusItem e = (evh[i] as EventHistoryStatusItem);
                    // An icon is set only when EventNamur is non-negative and DeviceNamur is at
                    // most 4; DeviceNamur picks the image at index 0 to 4, and image 5 is used for
                    // parameter rows.
                    if(e.EventNamur >= 0 &&
                        e.DeviceNamur <= 4)
                        EventTable.SetCellImage(row, 0, imageListNamur.Images[(int)e.DeviceNamur]);
                    
                    EventTable[row, 1] = e.EventDateTimeString;
                    EventTable[row, 2] = e.EventTypeString(ma);

                    // The status id comes first, and a non-empty NAMUR text is added in
                    // parentheses, giving for example "A (B)" when the status id is A and the
                    // NAMUR text is B.
                    string statusTranslation = dm.GetStatusId(ma, e.EventZalvarenCode.ToString(), e.EventNamur.ToString());
                    string namurText = dm.NamurStatusText(ma, e.EventNamur.ToString());
                    if(namurText != "")
                        statusTranslation += " (" + namurText + ")";

                    EventTable[row, 3] = statusTranslation;	

                    EventTable[row, 4] = dm.GetStatusText(ma, e.EventZalvarenCode.ToString());
					EventTable[row, 5] = e.EventZalvarenService.ToString();
                    // Overwritten on each shown status item, so with the parameter filter active
                    // it keeps its earlier value.
                    lastEvId = e.EventId;
					EventTable.Rows[row].Height = 20;
                }

                // ParameterItem anzeigen
                if ((evh[i] is EventHistoryParameterItem) && (filter & Filters.parameter) != 0)
                {
                    row++;
					EventTable.Rows.Add();
					EventTable[row, 0] = "";

                    EventHistoryParameterItem e = (evh[i] as EventHistoryParameterItem);
                    // Icon Parameter-History
                    EventTable.SetCellImage(row, 0, imageListNamur.Images[5]);
                    EventTable[row, 1] = e.EventDateTimeString;
                    EventTable[row, 2] = dictionary.Text("autor2_sId_487"); // Konfiguration

                    // Maps the bus that made the change to a source text: 1 and 6 keypad, 2, 3, 4
                    // and 10 communication interface, 5 calibration, 11 Profidriver. Any other id
                    // shows the text for key "4709".
                    switch (e.BusId)
                    {
                        case 1:
                        case 6:
                            EventTable[row, 3] = dictionary.Text("autor2_sId_484"); // geändert via Tastenfeld
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 10:
                            EventTable[row, 3] = dictionary.Text("autor2_sId_483"); //geändert via Kommunikationsschnittstelle
                            break;
                        case 5:
                            EventTable[row, 3] = dictionary.Text("autor2_sId_485"); //geändert in Kalibrierung (P-18)
                            break;
                        case 11:
                            EventTable[row, 3] = dictionary.Text("autor2_sId_486"); //geändert via Profidriver
                            break;

                        default:
                            EventTable[row, 3] = dictionary.Text("4709"); //n.b.
                            break;
                    }

                    EventTable[row, 4] = dm.GetEventListParameterLabel(ma, (int)e.Index, (int)e.SubIndex, transactionsList, labelsList);
                    EventTable[row, 5] = dm.GetEventListParameterValue(ma, e, transactionsList, labelsList, enumList, dmUl);

					EventTable.Rows[row].Height = 20;
                    lastParId = e.EventId;
                }
            }

			// Newest entries come first because column 1 holds DateTime values.
			EventTable.Sort(C1.Win.C1FlexGrid.SortFlags.Descending, 1);

			EventTable.Redraw = true;
		}

		/// <summary>
		/// Redraws from the stored variable with the new filter; no device communication takes
		/// place.
		/// </summary>
		private void sgEventList_ValueChanged(object sender, EventArgs e)
		{
			this.filter = (Filters)sgEventList.CurrentValueId;

			// Variable "EventHistory" auslesen und anzeigen
			EventHistory evh = new EventHistory();
			evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);

			// Tabelle anzeigen
			showEventTable(evh);
		}

		private void EventOverviewPage_Resize(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The button stays disabled until ServiceCallback receives a successful eventList result.
		/// </summary>
		private void btnEvent_Click(object sender, EventArgs e)
		{
			btnEvent.Enabled = false;

			string arg = "<EventList/>";
			DoActions("EventList", arg);
		}

		/// <summary>
		/// Stops with a message box when private dialogs are not allowed. Otherwise it proposes the
		/// serial number plus the first event-list extension as the file name and writes the full,
		/// unfiltered history. Cancelling the dialog does nothing, and a failed Serialize shows
		/// evh.LastError.
		/// </summary>
		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
            if (!context.PrivateDialogEnabled)
			{
                context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));
				return;
			}

			saveAsDialog.DefaultExt = ".evl";
			saveAsDialog.Filter = dictionary.Text("autor2_sId_265") + "|*.evl";

			// Variable "EventHistory" holen
			EventHistory evh = new EventHistory();
			evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);

			saveAsDialog.FileName = devData.GetVariable("Serialnumber").ValueStr + VendorSpecifics.FileExtensions.EventListFileExtensions[0];
			if (saveAsDialog.ShowDialog() == DialogResult.OK && ! evh.Serialize(saveAsDialog.FileName))
			{
                context.SpecificFunctionContext.FdtExclamationBox(evh.LastError);
				return;
			}
		}

		private void EventTable_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a right click opens the context menu, at the clicked point inside the grid.
			if (e.Button == System.Windows.Forms.MouseButtons.Right)	gridContextMenu.Show(EventTable, new Point(e.X, e.Y));
		}

		/// <summary>
		/// Prints the history filtered like the dropdown. For a filter other than 255, it edits an
		/// XML copy so that only children of the EventHistory element whose names start with "i"
		/// (events) or "k" (parameter) remain.
		/// </summary>
		private void menuItemPrint_Click(object sender, System.EventArgs e)
		{
			// Variable "EventHistory" holen
			Documentation d = new Documentation(devData, paramList, transactionsList, context, dictionary);
			EventHistory evh = new EventHistory();

			// Falls ein Ereignisfilter aktiv ist, muss die evh-Klasse entsprechend angepasst werden
			if(sgEventList.CurrentValueId != 255)
			{
				XmlDocument xmlEvh = new XmlDocument();
				xmlEvh.LoadXml(devData.GetVariable("EventHistory").ValueStr);
				XmlElement node = xmlEvh.SelectSingleNode("EventHistory") as XmlElement;
				XmlElement item = node.FirstChild as XmlElement;
				// tmpItem holds the last kept element, so the walk can go on from its next sibling
				// after a removal. If the removed element is tmpItem itself, which happens only at
				// the front, the walk starts again from the new first child. Example with the
				// events filter and children i1, k1, i2: i1 is kept, k1 is removed and the walk
				// goes on from i1 to i2, which is kept; then the loop ends.
				XmlElement tmpItem = item;
				while(item != null)
				{
					if(sgEventList.CurrentValueId == (int)Filters.events)
					{
						if(item.Name.StartsWith("i"))
						{
							tmpItem = item;
						}
						else
						{
							node.RemoveChild(item);
							if(item == tmpItem)
							{
								tmpItem = node.FirstChild as XmlElement;
								item = tmpItem;
								continue;
							}
						}
					}

					if(sgEventList.CurrentValueId == (int)Filters.parameter)
					{
						if(item.Name.StartsWith("k"))
						{
							tmpItem = item;
						}
						else
						{
							node.RemoveChild(item);
							if(item == tmpItem)
							{
								tmpItem = node.FirstChild as XmlElement;
								item = tmpItem;
								continue;
							}
						}
					}

					item = tmpItem.NextSibling as XmlElement;
				}

				evh.Deserialize(xmlEvh.OuterXml);
			}
			else
			{
				evh.Deserialize(devData.GetVariable("EventHistory").ValueStr);
			}

			// Seriennummer-Info für Drucker anlegen
			PrintDetails printInfo = new PrintDetails();
			// The printout header comes from the history itself; an empty DtmVersion is printed as
			// "---".
			printInfo.SerialNr = evh.SerialNumber;
			printInfo.DeviceTag = evh.DeviceTag;
			printInfo.DeviceName = evh.DeviceName;
			if(evh.DtmVersion != "")
				printInfo.RecordDtmVersion = evh.DtmVersion;
			else
				printInfo.RecordDtmVersion = "---";
			printInfo.Headline = dictionary.Text("autor1_sId_174");

			d.EventOverviewP3(evh, sgEventList.CurrentValue, printInfo);
			d.StartViewer();
		}

		/// <summary>
		/// Shows a notice saying whether the device has newer entries than the grid. A counter
		/// counts as changed only when its DynVal has status New and its value, parsed as an
		/// unsigned integer, is greater than the last shown id: with lastEvId 17 and a reported
		/// "18", the changed text appears. The label and icon become visible after every
		/// dynamic-value callback.
		/// </summary>
		private void updateChangedInfo(ZALVAREN.EddDtmSuite.Runtime.CommServiceResult messageData)
		{
			bool isChanged = false;

			// Liste mit Variablenänderungen holen
			XmlElement dv = (((CsrDynValues)messageData.SpecificData).GetDynValues());
			// Prüfen, ob sich aktuelle Ereignisnr. erhöht hat
			DtmMethodArgument ma = new DtmMethodArgument(devData, context, dictionary, 0);
			P3Functions dm = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

			XmlElement item = (XmlElement)dv.SelectSingleNode("DynVal[@name=\"" + "EventStorageStatus_CurrentEventId" + "\"]");
			if( item != null && item.Attributes.GetNamedItem("valueStr").Value != "")
			{
				if(item.GetAttribute("status") == ((int)ValueStates.New).ToString())
				{
					uint currentId = UInt32.Parse(item.GetAttribute("valueStr"));
					if(currentId > lastEvId)
						isChanged = true;
				}
			}

			// Prüfen, ob sich aktuelle Parameternr. erhöht hat
			item = (XmlElement)dv.SelectSingleNode("DynVal[@name=\"" + dm.ParamModifStorageStatus() + "\"]");
			if(item != null  && item.Attributes.GetNamedItem("valueStr").Value != "")
			{
				if(item.GetAttribute("status") == ((int)ValueStates.New).ToString())
				{
					uint currentId = UInt32.Parse(item.GetAttribute("valueStr"));
					if(currentId > lastParId)
						isChanged = true;
				}
			}

			if(isChanged)
				labelInfo.Text = dictionary.Text("autor2_sId_508");
			else
				labelInfo.Text = dictionary.Text("autor2_sId_507");
			
			labelInfo.Visible = true;
			pictureBoxInfo.Visible = true;
		}

		/// <summary>
		/// Exports only when the export start option is set and private dialogs are allowed.
		/// GetTempFileName creates an empty file; it is deleted and ".evl" is appended, so the
		/// history is written to a new file named like "tmpX.tmp.evl" and is passed to the data
		/// viewer only if Serialize succeeds.
		/// </summary>
		private void ExportEventTable(EventHistory evh)
		{
            if (context.SpecificFunctionContext.StartOptions.ExportRecordsToDataViewer == false)
                return;

            if (!context.PrivateDialogEnabled)
				return;

			string tempfile = Path.GetTempFileName();
			if(File.Exists(tempfile))
				File.Delete(tempfile);

			tempfile += ".evl";

			if(evh.Serialize(tempfile))
				DtmFunctions.ExportRecordToDataViewer(context, dictionary, tempfile, true);
		}
	}
}
