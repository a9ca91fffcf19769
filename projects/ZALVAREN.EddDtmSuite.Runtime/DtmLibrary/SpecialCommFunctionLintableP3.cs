/*
 * Transfers a linearization table of X/Y points between two instance variable arrays and a P3
 * device, which stores the points two per struct record together with a validity byte. DoJob runs
 * a state machine: each call advances one step, and the wait states return unchanged until the
 * packet's PollAsync reports completion. Upload first reads only the first record and stops if its
 * second X already reaches the end value; otherwise it requests all remaining records in one
 * packet. Download packs every point into records and sends them in a single packet. The nested
 * record class holds the packet slot and device index and converts between its fields and the
 * packet's struct elements, while the three Required methods decide from change counters and data
 * status whether a transfer is needed.
 */
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public class SpecialCommFunctionLintableP3 : SpecialCommFunctions
	{
		#region private types

		/// <summary>
		/// Upload runs uploadStep1 to uploadStep1Wait, then optionally uploadStep2 to
		/// uploadStep2Wait; download runs download to downloadWait; every path, errors through
		/// setError included, ends in done, which does nothing further.
		/// </summary>
		private enum States
		{
			uploadStep1,
            uploadStep1Wait,
			 uploadStep2,
			uploadStep2Wait,
            uploadStep3,
            uploadStep3Wait,
			download,
			downloadWait,
			done
		}

        #endregion

		#region p3 linTab struct
        /// <summary>
        /// One device record holding up to two table points; Used 0 means both points are present,
        /// 1 means only X1/Y1 is.
        /// </summary>
        private class linTabStruct
        {
            #region member variables

            public byte Used = 0;
            public double X1 = 0;
            /// <summary>
            /// The X2/Y2 defaults equal the outer end value of 100, so a record that was never
            /// filled reads as end points.
            /// </summary>
            public double X2 = 100;
            public double Y1 = 0;
            public double Y2 = 100;

            /// <summary>
            /// relIndex plus startIndex gives the device parameter index; commIndex is the packet
            /// slot used both to add that parameter and to read or write its data.
            /// </summary>
            int relIndex = 0;
            int startIndex = 0;
            int commIndex;

            /// <summary>
            /// Element order is validity byte, X1, Y1, X2, Y2, which differs from the field
            /// declaration order; Read and SetDownload map fields by this array position.
            /// </summary>
            CommPacket.VvoStructElement[] data;

            #endregion
            #region constructor
            public linTabStruct(int commIdx, int relStructIndex, int startIndex)
            {
                this.relIndex = relStructIndex;
                this.startIndex = startIndex;
                this.commIndex = commIdx;

                data = new CommPacket.VvoStructElement[5];
                data[0] = new CommPacket.VvoStructElement("PointValidity", "UBYTE");
                data[1] = new CommPacket.VvoStructElement("X1", "FLOAT");
                data[2] = new CommPacket.VvoStructElement("Y1", "FLOAT");
                data[3] = new CommPacket.VvoStructElement("X2", "FLOAT");
                data[4] = new CommPacket.VvoStructElement("Y2", "FLOAT");
            }
            #endregion

            #region methods

            /// <summary>
            /// With an OK parameter status the record is decoded from the packet slot, and false is
            /// returned if that fails, leaving the fields unchanged. Any other status returns true
            /// with Used 0 and all four coordinates 100, so callers see two end-value points.
            /// </summary>
            public bool Read(CommPacket comm)
            {
                bool success = true;
                if (comm.GetParameterStatus(commIndex) == (byte)NetCommWrapper.VVOCommState.OK)
                {
                    success = comm.GetDataStructG3(commIndex, ref data);
                    if (success)
                    {
                        Used = (byte)data[0].GetDataByte;
                        X1 = (double)data[1].GetDataFloat;
                        Y1 = (double)data[2].GetDataFloat;
                        X2 = (double)data[3].GetDataFloat;
                        Y2 = (double)data[4].GetDataFloat;
                    }
                }
                else
                {
                    Used = 0;
                    X1 = 100;
                    X2 = 100;
                    Y1 = 100;
                    Y2 = 100;
                }
                return success;
            }

            /// <summary>
            /// Only registers the parameter for reading; the values arrive later through Read on
            /// the same packet slot.
            /// </summary>
            public void SetUpload(CommPacket comm)
            {
                comm.AddParameterG3(commIndex, startIndex + relIndex);
            }

            /// <summary>
            /// Coordinates are narrowed to float, so they are rounded to float precision on the
            /// device. The parameter is added to the slot before its struct data is set.
            /// </summary>
            public void SetDownload(CommPacket comm)
            {
                data[0].Data = Used;
                data[1].Data = (float)X1;
                data[2].Data = (float)Y1;
                data[3].Data = (float)X2;
                data[4].Data = (float)Y2;
                comm.AddParameterG3(commIndex, startIndex + relIndex);
                comm.SetDataStructG3(commIndex, ref data);
            }
            #endregion

        }
        #endregion

		private int tableNo;
		private int tableLength;
		/// <summary>
		/// End marker: an X at or above this value ends the table, and points that are not read are
		/// filled with it.
		/// </summary>
		private double endValue;
		/// <summary>
		/// Device index of the first record, chosen per device type; record i is addressed as
		/// baseIndex + i.
		/// </summary>
		private int baseIndex;
		private States state;
		private InstanceVariableArray tableX;
		private InstanceVariableArray tableY;
		private TextProvider dictionary;
        /// <summary>
        /// Holds tableLength / 2 records, rounded up, with two points each; for example 9 points
        /// need 5 records, the last holding one point.
        /// </summary>
        private linTabStruct[] strList;

		/// <summary>
		/// The Y array is read with the same indices as X, so it needs at least tableLength items;
		/// the start state is picked here from the operation.
		/// </summary>
		public SpecialCommFunctionLintableP3(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, int tableNo,
			InstanceVariableArray tableX, InstanceVariableArray tableY, TextProvider dictionary) : base(commServer, context, operation)
		{
			this.tableNo = tableNo;
			this.tableX = tableX;
			this.tableY = tableY;
			this.dictionary = dictionary;
            baseIndex = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.StructLinTableP3, context.DeviceTypeId);

			//Anz der Stützstellen
			tableLength = tableX.Variables.Count;

			endValue = 100;

			//Syntethische struct-Liste für die linTabelle
			strList = new linTabStruct[tableLength / 2 + tableLength % 2];

			//Bereitstellung der Struktur für upload oder download besorgen
			if (operation == CommFunctionOperations.upload)
				state = States.uploadStep1;
			else
				state = States.download;
		}


		/// <summary>
		/// Automat zur Connection
		/// </summary>
		public override void DoJob()
		{
			switch (state)
			{	
				#region upload
				// Points 2 onward are first set to the end value with default status, so they
				// already hold valid end markers if the upload finishes after the first record.
				case States.uploadStep1:
					//Lesen der 1. Punkte

					//Tabelle 20fach upgefüllt initial (analog zum D2 Projekt)
					for (int i = 2; i < tableLength; i++)
					{
						InstanceVariable tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
						tmpVar.ValueStr = endValue.ToString();
						tmpVar.Status = InstanceDataStatusTypes.defaultData;

						tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
						tmpVar.ValueStr = endValue.ToString();
						tmpVar.Status = InstanceDataStatusTypes.defaultData;
					}

                    //nur die ersten 2 Werte werden gelesen
                    for (int i = 0; i < strList.Length; i++)
                    {
                        // Each record gets packet slot i and device index baseIndex + i; the Used
                        // value preset here is replaced by a successful Read.
                        strList[i] = new linTabStruct(i, i, this.baseIndex);
                        if (i == strList.Length - 1 && strList.Length % 2 == 1)
                            strList[i].Used = 1;

                    }

                    this.comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
                    // Only record 0, holding points 0 and 1, is requested in this packet.
                    strList[0].SetUpload(comm);
                    

					state = States.uploadStep1Wait;
					break;

				case States.uploadStep1Wait:
					//Warte auf die Antwort
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// The Read result is not checked; on a non-OK parameter status the
							// record yields 100 for both X values, which the end check below
							// treats as a complete table.
							strList[0].Read(comm);
							InstanceVariable tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, 0));
                            tmpVar.ValueDbl = strList[0].X1;
							tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;
							tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, 0));
							tmpVar.ValueDbl = strList[0].Y1;
							tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;
							tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, 1));
							tmpVar.ValueDbl = strList[0].X2;
							tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;
							tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, 1));
							tmpVar.ValueDbl = strList[0].Y2;
							tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;

							// P3 ab Version 4 und 5
							if (DtmMethodsBase.DoubleParse(tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, 1)).ValueStr) >= endValue)
							{
								// Example: the device returns X1 0 and X2 100; point 1 reaches the
								// end value, so points 2 onward keep the prefilled 100 and the job
								// ends after one transfer.
								tableX.Status = InstanceDataStatusTypes.allDataLoaded;
								tableY.Status = InstanceDataStatusTypes.allDataLoaded;
								state = States.done;
								success = true;
								commFunctionState = CommJob.JobStates.done;

							}
							else
								state = States.uploadStep2;
						}
						else
						{
							setError();
						}
					}
					break;

				// A new packet requests records 1 through the last in one go; record 0 is not
				// requested again.
				case States.uploadStep2:
					//Vorbereiten der restlichen Punkte
					this.comm =commServer.NewCommPacket(NetCommWrapper.Command.upload);
					for (int i = 1; i < strList.Length; i++ )
						strList[i].SetUpload(comm);

					state = States.uploadStep2Wait;

					break;


				case States.uploadStep2Wait:
					// die Hälfte der Zeit den Rest
					progress = 0.5 * comm.GetProgress();
					//Warte auf die Antwort

					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						// Unlike the first step, any comm status up to VVOErrorCode is accepted;
						// records whose own parameter status is not OK come back from Read as Used
						// 0 with all coordinates 100.
						if (commStatus <= (int)NetCommWrapper.VVOCommState.VVOErrorCode)
						{
							// j is the table index. It starts at 2 because record 0 covered points
							// 0 and 1, and it advances once per record plus once more when the
							// record holds a second point. Example with 10 points: records 1 to 4
							// fill indices 2 to 9.
							int j = 2;
							for (int i = 1; i < strList.Length; i++)
							{
								strList[i].Read(comm);
								InstanceVariable tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, j));
                                tmpVar.ValueDbl = strList[i].X1;
								tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;

								tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, j));
								tmpVar.ValueDbl = strList[i].Y1;
								tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;
								j++;
								
								if (strList[i].Used == 0)
								{
									//wenn Used == 0 war dann sind 2 Werte im struct enthalten
									tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, j));
									// When the table has no variable at index j, the second point
									// is dropped, but j still advances.
									if (tmpVar != null) // bei der 4000 wird dieser 10te Wert nicht gelesen, bei der 9 schon
									{
										tmpVar.ValueDbl = strList[i].X2;
										tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;

										tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, j));
										tmpVar.ValueDbl = strList[i].Y2;
										tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;
                                    }
									j++;
								}
							}
							// Both arrays are marked loaded even when some records came back with
							// a non-OK parameter status and were filled with 100.
							tableX.Status = InstanceDataStatusTypes.allDataLoaded;
							tableY.Status = InstanceDataStatusTypes.allDataLoaded;
							state = States.done;
							success = true;
							commFunctionState = CommJob.JobStates.done;
						}
						else
						{
							setError();
						}
					}
					break;
					
					
				#endregion
				#region download
				case States.download:
					// All records are rebuilt from the current table values and added to one
					// download packet.
					this.comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

					int tableIndex = 0;
					// Once any X at or above the end value is seen, that point and every later
					// point are written as (100, 100), so the device table ends there. Example: X
					// = 0, 40, 100, 30 gives records (0, y0, 40, y1) and (100, 100, 100, 100).
					bool writeEnd = false;
					//hier die Daten schreiben
					for (int i = 0; i < strList.Length; i++)
					{
						strList[i] = new linTabStruct(i, i, this.baseIndex);
						// With an odd point count the last record carries only X1/Y1; the
						// tableIndex check below sets the same flag.
						if (i == strList.Length - 1 && tableLength % 2 == 1)
							strList[i].Used = 1;

						//es sind mind 2 punkte für eine valid Tabelle nötig

						//x1,y1
						InstanceVariable tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, tableIndex));
						strList[i].X1 = tmpVar.ValueDbl;
						if (tmpVar.ValueDbl >= endValue)
							writeEnd = true;

						tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, tableIndex));
						strList[i].Y1 = tmpVar.ValueDbl;
						if (writeEnd)
						{
							strList[i].X1 = endValue;
							strList[i].Y1 = endValue;
						}

						tableIndex++;
						//wenn es nur einen Wert im XPROT gab
						if (tableIndex == tableLength)
						{
							// The table ends after X1/Y1 of this record, so X2/Y2 keep their
							// defaults and are marked unused.
							strList[i].Used = 1;
						}
						else
						{
							//x2,y2
							tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, tableIndex));
							strList[i].X2 = tmpVar.ValueDbl;
							if (tmpVar.ValueDbl >= endValue)
								writeEnd = true;

							tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, tableIndex));
							strList[i].Y2 = tmpVar.ValueDbl;
							if (writeEnd)
							{
								strList[i].X2 = endValue;
								strList[i].Y2 = endValue;
							}
								
							tableIndex++;

						}

						strList[i].SetDownload(comm);

					}

					state = States.downloadWait;
					break;
				// Download reports the full packet progress, while upload step 2 reports only half
				// of it.
				case States.downloadWait:
					//Warte auf die Rückmeldung

					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							// On success each point is marked loaded, because the device now holds
							// the written values.
							for (int i = 0; i < tableLength; i++)
							{
								InstanceVariable tmpVar = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
								tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;
							}

							for (int i = 0; i < tableLength; i++)
							{
								InstanceVariable tmpVar = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
								tmpVar.Status = InstanceDataStatusTypes.allDataLoaded;
							}

							tableX.Status = InstanceDataStatusTypes.allDataLoaded;
							tableY.Status = InstanceDataStatusTypes.allDataLoaded;

							state = States.done;
							success = true;
							commFunctionState = CommJob.JobStates.done;
						}
						else
						{
							setError();
						}
					}
					break;
				#endregion
				case States.done:
					break;
			}
		}

		/// <summary>
		/// Called on a failed comm status in any wait state; it ends the job unsuccessfully with a
		/// dictionary message chosen by the operation.
		/// </summary>
		private void setError()
		{
			state = States.done;
			if (operation == CommFunctionOperations.upload)
				errorMessage = dictionary.Text("peter_sId_131107_095039");
			else
				errorMessage = dictionary.Text("peter_sId_131107_095106");
			success = false;
			commFunctionState = CommJob.JobStates.done;
		}

        //bei der P3 wird sowohl die Deskriptoren für die X steht als auch die für Y-Werte benötigt
        public InstanceVariableArray GetTableX()
        {
            return tableX;
        }
        public InstanceVariableArray GetTableY()
        {
            return tableY;
        }
		/// <summary>
		/// Releases the current packet if one was created; the state is left unchanged.
		/// </summary>
		public override void Cancel()
		{
			if (comm != null)
				comm.Release();
		}

		#region public static test/update functions
		/// <summary>
		/// Upload is wanted when the table's change counter differs or either array is not fully
		/// loaded. A non-null page parameter list that names neither LinTabX nor LinTabY overrides
		/// all of this with false; a null list applies no filter.
		/// </summary>
		public bool UploadRequired(ArrayList changeCounters, ArrayList pageParameterList)
		{
			bool upload = false;

			//Change Counter vergleichen
			string tableContent_ChangeCounter = "ChangeCounterLinTable";
			// The counter is found by IndexOf with a new ChangeCounter of that name, so the match
			// depends on ChangeCounter's equality; if no counter matches, the flag stays
			// unchanged.
			int idx = changeCounters.IndexOf(new ChangeCounter(tableContent_ChangeCounter));
			if (idx >= 0)
				if (!(changeCounters[idx] as ChangeCounter).IsEqual())
					upload = true;

			//oder falls die Daten "insgesamt" nicht vorhanden sind
			if (this.tableX.Status != InstanceDataStatusTypes.allDataLoaded)
				upload = true;

			if (this.tableY.Status != InstanceDataStatusTypes.allDataLoaded)
				upload = true;

            if (pageParameterList != null && !pageParameterList.Contains("LinTabX") && !pageParameterList.Contains("LinTabY"))
            {
                upload = false;
            }

			return upload;

		}

		/// <summary>
		/// Download is wanted when the table's change counter differs or either array has
		/// validModified status; any other status, not loaded included, does not trigger it.
		/// </summary>
		public bool DownloadRequired(ArrayList changeCounters)
		{
			bool download = false;

			//Change Counter vergleichen
			string tableContent_ChangeCounter = "ChangeCounterLinTable";
			int idx = changeCounters.IndexOf(new ChangeCounter(tableContent_ChangeCounter));
			if (idx >= 0)
				if (!(changeCounters[idx] as ChangeCounter).IsEqual())
					download = true;

			//oder falls ein einzelner Datenpunkt verändert wurde
			if (this.tableX.Status == InstanceDataStatusTypes.validModified)
				download = true;

			if (this.tableY.Status == InstanceDataStatusTypes.validModified)
				download = true;

			return download;

		}

        /// <summary>
        /// Uses the same checks as UploadRequired, but against the sensor linearization change
        /// counter and with no page filter; it returns one flag for both directions.
        /// </summary>
        public bool UpDnloadRequiredSensLin(ArrayList changeCounters)
        {
            bool doBoth = false;

            //Change Counter vergleichen
            string tableContent_ChangeCounter = "ChangeCounterSensLin";
            int idx = changeCounters.IndexOf(new ChangeCounter(tableContent_ChangeCounter));
            if (idx >= 0)
                if (!(changeCounters[idx] as ChangeCounter).IsEqual())
                    doBoth = true;

            //oder falls die Daten "insgesamt" nicht vorhanden sind
            if (this.tableX.Status != InstanceDataStatusTypes.allDataLoaded)
                doBoth = true;

            if (this.tableY.Status != InstanceDataStatusTypes.allDataLoaded)
                doBoth = true;
            return doBoth;

        }
		#endregion
	}
}
