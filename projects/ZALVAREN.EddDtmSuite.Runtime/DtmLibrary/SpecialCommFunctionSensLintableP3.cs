/*
 * Moves a sensor linearization table between the device and two instance-variable arrays, one of X
 * values and one of Y values. It advances one step per DoJob call through a private state machine,
 * and the constructor's operation picks the starting state. Points travel in pairs: each
 * linTabStruct packs two table points and a validity byte into one device structure at index
 * baseIndex plus its position. Upload first reads the structure for points 0 and 1 and stops there
 * if point 1 already reaches endValue; otherwise a second packet reads every remaining structure.
 * Download packs all pairs into one packet, clamping each point from the first X at or above
 * endValue onward. The three Required methods compare change counters and array status to tell
 * callers whether a transfer is needed.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime;
using InstanceDataStatusTypes = ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables.InstanceDataStatusTypes;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public class SpecialCommFunctionSensLintableP3: SpecialCommFunctions
	{
		/// <summary>
		/// Each DoJob call runs the work of one case; a Wait state polls the packet sent by the
		/// state before it.
		/// </summary>
		enum States { uploadStep1, uploadStep1Wait, uploadStep2, uploadStep2Wait, uploadStep3, uploadStep3Wait, download,  downloadWait, done };

		int tableNo;
        int tableLength;
        /// <summary>
        /// X value that marks the end of the table; it is 100 unless changed through EndValue.
        /// </summary>
        double endValue;
        /// <summary>
        /// Device index of the first table structure; structure i sits at baseIndex + i.
        /// </summary>
        int baseIndex;
		States state;
        InstanceVariableArray tableX;
        InstanceVariableArray tableY;
		TextProvider dictionary;
        /// <summary>
        /// One entry per pair of points, so entry i holds points 2i and 2i+1.
        /// </summary>
        linTabStruct[] strList;


		public SpecialCommFunctionSensLintableP3(NetCommWrapper commServer, DtmContext context,
                                                 CommFunctionOperations operation, int tableNo, InstanceVariableArray tableX, InstanceVariableArray tableY,
                                                 TextProvider dictionary)
			: base(commServer, context, operation)
		{
            this.tableNo = tableNo;
            this.tableX = tableX;
            this.tableY = tableY;
            this.dictionary = dictionary;

            baseIndex = P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.SENSORLINTABLE, context.DeviceTypeId);

            // The length comes from tableX alone; tableY is read at the same positions without a
            // null check, so it needs an item at each of them.
            tableLength = tableX.Variables.Count;
            endValue = 100;

            // Rounds up to whole pairs: tableLength 11 gives 5 + 1 = 6 entries, and 10 gives 5.
            strList = new linTabStruct[tableLength / 2 + tableLength % 2];

            if (operation == CommFunctionOperations.upload)
				state = States.uploadStep1;
			else
				state = States.download;
		}

        /// <summary>
        /// Only DoJob reads this value, so a new value must be set before the first DoJob call to
        /// affect the upload presets and the download clamping.
        /// </summary>
        public double EndValue
        {
            set { endValue = value; }
            get { return endValue; }
        }

		/// <summary>
		/// Each call does the work of one state and returns; a Wait state leaves the state
		/// unchanged until PollAsync reports completion, so the caller keeps calling until
		/// commFunctionState is done.
		/// </summary>
		public override void DoJob()
		{
            
            switch (state)
			{
				// Upload step 1
                case States.uploadStep1:
                    // initialise
                    for (int i = 2; i < tableLength; i++)
                    {
                        // Points 0 and 1 come from the first read, so every later point is preset
                        // to endValue with default status; if upload stops after the first
                        // structure, the rest of the table holds these end markers.
                        InstanceVariable iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
                        iv.ValueStr = endValue.ToString();
                        iv.Status = InstanceDataStatusTypes.defaultData;
                        iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
                        iv.ValueStr = endValue.ToString();
                        iv.Status = InstanceDataStatusTypes.defaultData;
                    }
                    // Structures are rebuilt on each upload; when the number of entries is odd,
                    // the last one is preset with Used 1, and Read replaces that value except when
                    // GetDataStructG3 returns false.
                    for (int i = 0; i < strList.Length; i++)
                    {
                        strList[i] = new linTabStruct(i, i, baseIndex);
                        if (i == strList.Length - 1 && strList.Length % 2 == 1)
                            strList[i].Used = 1;
                    }
                    // Step 1 sends only structure 0, so a table that ends at point 1 needs a
                    // single exchange.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    strList[0].SetUpload(comm);
                    state = States.uploadStep1Wait;
                    
					break;

                case States.uploadStep1Wait:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
                            strList[0].Read(comm);
                            InstanceVariable iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, 0));
                            iv.ValueDbl = strList[0].X1;
                            iv.Status = InstanceDataStatusTypes.allDataLoaded;
                            iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, 0));
                            iv.ValueDbl = strList[0].Y1;
                            iv.Status = InstanceDataStatusTypes.allDataLoaded;
                            iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, 1));
                            iv.ValueDbl = strList[0].X2;
                            iv.Status = InstanceDataStatusTypes.allDataLoaded;
                            iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, 1));
                            iv.ValueDbl = strList[0].Y2;
                            iv.Status = InstanceDataStatusTypes.allDataLoaded;

							// Tests point 1's X as text reparsed from the value just stored: with
							// endValue 100, an X2 of 100 ends the upload after one exchange, and
							// the later points keep their preset.
							if (DtmMethodsBase.DoubleParse(tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, 1)).ValueStr)
                                >= endValue)
							{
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

				// Upload step 2
                case States.uploadStep2:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Starts at 1 because step 1 already read structure 0; all remaining
                    // structures share this one packet, each under its own slot key i.
                    for (int i = 1; i < strList.Length; i++)
                        strList[i].SetUpload(comm);
                    state = States.uploadStep2Wait;
					break;

                case States.uploadStep2Wait:
					// Scaled to half, so the reported progress only reaches 0.5 during this step.
					progress = 0.5 * comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
                        // Accepts a status of 0 or 1 as success, whereas step 1 accepts only 0.
                        if (commStatus <= 1)
                        {
                            // j walks table positions from 2 while i walks structures: structure 1
                            // fills points 2 and 3, structure 2 fills points 4 and 5, and so on.
                            int j = 2;

                            for (int i = 1; i < strList.Length; i++)
                            {
                                strList[i].Read(comm);
                                InstanceVariable iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, j));
                                iv.ValueDbl = strList[i].X1;
                                iv.Status = InstanceDataStatusTypes.allDataLoaded;
                                iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, j));
                                iv.ValueDbl = strList[i].Y1;
                                iv.Status = InstanceDataStatusTypes.allDataLoaded;
                                j++;

                                // Used 0 means the second point is valid; the null check skips a
                                // position with no matching item, such as j = 11 in a table of 11
                                // points.
                                if (strList[i].Used == 0)
                                {
                                    iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, j));
                                    if (iv != null)
                                    {
                                        iv.ValueDbl = strList[i].X2;
                                        iv.Status = InstanceDataStatusTypes.allDataLoaded;
                                        iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, j));
                                        iv.ValueDbl = strList[i].Y2;
                                        iv.Status = InstanceDataStatusTypes.allDataLoaded;
                                    }
                                    j++;
                                }
                            }
                            // Both arrays are marked loaded even when a structure reported a
                            // nonzero parameter status, because Read then stores 100 in every
                            // coordinate.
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


				// Download
				case States.download:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // k walks table positions two per structure, while i walks the structures
                    // rebuilt from the current table values.
                    int k = 0;
                    // Once any X reaches endValue, done stays true, so that point and every later
                    // one are sent as (endValue, endValue). With endValue 100 and X = 0, 40, 100,
                    // 120, structure 0 sends the first two points unchanged, and structure 1 sends
                    // (100, 100) twice.
                    bool done = false;

                    for (int i = 0; i < strList.Length; i++)
                    {
                        strList[i] = new linTabStruct(i, i, baseIndex);
                        // Flags a final structure that holds only one point when tableLength is
                        // odd; the k == tableLength check below sets the same flag.
                        if (i == strList.Length - 1 && tableLength % 2 == 1)
                            strList[i].Used = 1;

                        InstanceVariable iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, k));
                        strList[i].X1 = iv.ValueDbl;
                        if (iv.ValueDbl >= endValue)
                            done = true;
                        iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, k));
                        strList[i].Y1 = iv.ValueDbl;
                        if (done)
                        {
                            strList[i].X1 = endValue;
                            strList[i].Y1 = endValue;
                        }
                        k++;

                        // When k reaches tableLength there is no second point, so X2 and Y2 keep
                        // their constructor defaults of 100 and Used 1 marks them.
                        if (k == tableLength)
                            strList[i].Used = 1;
                        else
                        {
                            iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, k));
                            strList[i].X2 = iv.ValueDbl;
                            if (iv.ValueDbl >= endValue)
                                done = true;
                            iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, k));
                            strList[i].Y2 = iv.ValueDbl;
                            if (done)
                            {
                                strList[i].X2 = endValue;
                                strList[i].Y2 = endValue;
                            }

                            k++;
                        }

                        // Adds this structure to the packet along with its values as floats.
                        strList[i].SetDownload(comm);

                    }

					state = States.downloadWait;
					break;

				case States.downloadWait:
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						// Only a write with status 0 marks the items and both arrays as loaded;
						// the table keeps its own values even where clamped values were sent.
						if (commStatus == 0)
						{
                            for (int i = 0; i < tableLength; i++)
                            {
                                InstanceVariable iv = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
                                iv.Status = InstanceDataStatusTypes.allDataLoaded;
                            }
                            for (int i = 0; i < tableLength; i++)
                            {
                                InstanceVariable iv = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
                                iv.Status = InstanceDataStatusTypes.allDataLoaded;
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
			}
		}


		/// <summary>
		/// Ends the job unsuccessfully, with message text looked up in the dictionary under a key
		/// chosen by the operation.
		/// </summary>
		private void setError()
		{
			state = States.done;
			if (operation == CommFunctionOperations.upload)
                errorMessage = dictionary.Text("jdoe_sId_131107_095417");
			else
                errorMessage = dictionary.Text("jdoe_sId_131107_095443");
			success = false;
			commFunctionState = CommJob.JobStates.done;
		}

        public InstanceVariableArray GetTableX()
        { 
            return tableX; 
        }

        public InstanceVariableArray GetTableY()
        {
            return tableY;
        }

		/// <summary>
		/// Releases the packet in flight, if any, and leaves the state as it was.
		/// </summary>
		public override void Cancel()
		{
			if (comm != null)
				comm.Release();
		}

        /// <summary>
        /// Returns true when the lin-table change counter is present and unequal, or when either
        /// array is not fully loaded. A non-null page parameter list that names neither LinTabX nor
        /// LinTabY forces false, while a null list leaves the result unchanged.
        /// </summary>
        public bool UploadRequired(System.Collections.ArrayList changeCounters, ArrayList pageParameterList)
        {
            bool result = false;
            string changeCounterName = "ChangeCounterLinTable";
            // Finds the counter by equality with a ChangeCounter built from the name alone; a
            // missing counter gives index -1 and adds no reason.
            int changeCounterIndex = changeCounters.IndexOf(new ChangeCounter(changeCounterName));
            if (changeCounterIndex >= 0 && !(changeCounters[changeCounterIndex] as ChangeCounter).IsEqual())
                result = true;
            if(tableX.Status!=InstanceDataStatusTypes.allDataLoaded)
                result = true;
            if (tableY.Status != InstanceDataStatusTypes.allDataLoaded)
                result = true;
            if (pageParameterList != null && !pageParameterList.Contains("LinTabX") && !pageParameterList.Contains("LinTabY"))
                result = false;
            return result;
        }

        /// <summary>
        /// Returns true only for a changed counter or a validModified status on either array; no
        /// page filter applies here.
        /// </summary>
        public bool DownloadRequired(System.Collections.ArrayList changeCounters)
        {
            bool result = false;
            string changeCounterName = "ChangeCounterLinTable";
            int changeCounterIndex = changeCounters.IndexOf(new ChangeCounter(changeCounterName));
            if (changeCounterIndex >= 0 && !(changeCounters[changeCounterIndex] as ChangeCounter).IsEqual())
                result = true;
            if (tableX.Status == InstanceDataStatusTypes.validModified)
                result = true;
            if (tableY.Status == InstanceDataStatusTypes.validModified)
                result = true;
            return result;
        }

        /// <summary>
        /// Applies the same test as UploadRequired, but against the sensor-linearization counter
        /// and without the page filter.
        /// </summary>
        public bool UpDnloadRequiredSensLin(System.Collections.ArrayList changeCounters)
        {
            bool result = false;
            string changeCounterName = "ChangeCounterSensLin";
            int changeCounterIndex = changeCounters.IndexOf(new ChangeCounter(changeCounterName));
            if (changeCounterIndex >= 0 && !(changeCounters[changeCounterIndex] as ChangeCounter).IsEqual())
                result = true;
            if (tableX.Status != InstanceDataStatusTypes.allDataLoaded)
                result = true;
            if (tableY.Status != InstanceDataStatusTypes.allDataLoaded)
                result = true;
            return result;
        }


        /// <summary>
        /// Holds one device structure of two points; its defaults put an unread or unfilled second
        /// point at 100.
        /// </summary>
        class linTabStruct
        {
            public byte Used = 0;
            public double X1 = 0;
            public double Y1 = 0;
            public double X2 = 100;
            public double Y2 = 100;

            /// <summary>
            /// Slot key of this structure in the packet, used both when adding the parameter and
            /// when reading or writing its data.
            /// </summary>
            private int commIndex;
            private int relIndex = 0;
            private int startIndex = 0;

            private CommPacket.VvoStructElement[] data;

            public linTabStruct(int commIdx, int relStructIndex, int startIndex)
            {
                relIndex = relStructIndex;
                this.startIndex = startIndex;
                this.commIndex = commIdx;

                // The element order matches the device structure, a validity byte and then X1, Y1,
                // X2, Y2 as floats; Read and SetDownload rely on these positions.
                data = new CommPacket.VvoStructElement[5];

                data[0] = new CommPacket.VvoStructElement("PointValidity", "UBYTE");
                data[1] = new CommPacket.VvoStructElement("X1", "FLOAT");
                data[2] = new CommPacket.VvoStructElement("Y1", "FLOAT");
                data[3] = new CommPacket.VvoStructElement("X2", "FLOAT");
                data[4] = new CommPacket.VvoStructElement("Y2", "FLOAT");
            }

            /// <summary>
            /// Returns false only when GetDataStructG3 fails, leaving the fields as they were; a
            /// nonzero parameter status returns true with Used 0 and every coordinate set to 100.
            /// </summary>
            public bool Read(CommPacket comm)
            {
                bool b = true;
                if (comm.GetParameterStatus(commIndex) == 0)
                {
                    b = comm.GetDataStructG3(commIndex, ref data);
                    if (b)
                    {
                        Used = data[0].GetDataByte;
                        X1 = data[1].GetDataFloat;
                        Y1 = data[2].GetDataFloat;
                        X2 = data[3].GetDataFloat;
                        Y2 = data[4].GetDataFloat;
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

                return b;
            }

            public void SetUpload(CommPacket comm)
            {
                comm.AddParameterG3(this.commIndex, startIndex + relIndex);
            }

            /// <summary>
            /// Values narrow from double to float, so the device receives single precision; the
            /// parameter is added first, then its data is set under the same slot key.
            /// </summary>
            public void SetDownload(CommPacket comm)
            {
                data[0].Data = Used;
                data[1].Data = (float)X1;
                data[2].Data = (float)Y1;
                data[3].Data = (float)X2;
                data[4].Data = (float)Y2;
                comm.AddParameterG3(this.commIndex, startIndex + relIndex);
                comm.SetDataStructG3(this.commIndex, ref data);
            }
        }
	}
}
