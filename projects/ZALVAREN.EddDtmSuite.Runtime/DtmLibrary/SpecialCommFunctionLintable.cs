/*
 * Reads or writes a linearization table, held as two parallel arrays of X and Y points, through a
 * state machine the caller steps by calling DoJob. A read first fills points 2 and later with
 * EndValue, marks them modified, and fetches points 0 and 1. If the second X point already reaches
 * EndValue the table is complete; otherwise two more packets fetch the remaining X points and then
 * the remaining Y points. A write sends every X and Y point in one packet and marks them loaded
 * only after a status OK. Every item uses parameter 70 with index "table,point,axis", where axis 0
 * is X and 1 is Y.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionLintable : SpecialCommFunctions
    {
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
            done,
        }

        /// <summary>
        /// Table number, used as the first index part of every parameter 70 item.
        /// </summary>
        private int tableNo;
        /// <summary>
        /// Point count, taken from tableX. tableY is read with the same point numbers, so it needs
        /// at least as many items.
        /// </summary>
        private int tableLength;
        /// <summary>
        /// Value that marks the end of the table: a second X point at or above it stops the read
        /// after two points. It defaults to 100 and must be set before the first DoJob call of a
        /// read, which copies it into the points not yet read.
        /// </summary>
        private double endValue;
        private States state;
        private InstanceVariableArray tableX;
        private InstanceVariableArray tableY;

        public SpecialCommFunctionLintable(NetCommWrapper commServer, DtmContext context,
            CommFunctionOperations operation, int tableNo, InstanceVariableArray tableX,
            InstanceVariableArray tableY)
            : base(commServer, context, operation)
        {
            this.tableNo = tableNo;
            this.tableX = tableX;
            this.tableY = tableY;
            tableLength = tableX.Variables.Count;
            endValue = 100;

            // A read starts with the two-point fetch, while a write goes straight to building the
            // single download packet.
            if (operation == CommFunctionOperations.upload)
            {
                state = States.uploadStep1;
            }
            else
            {
                state = States.download;
            }
        }

        public double EndValue
        {
            get
            {
                return endValue;
            }
            set
            {
                endValue = value;
            }
        }

        public override void DoJob()
        {
            switch (state)
            {
                case States.uploadStep1:
                    // Points from 2 on are preset to the end value and marked modified, so they
                    // hold that value if the read stops after two points.
                    for (int i = 2; i < tableLength; i++)
                    {
                        // Items are looked up by the name GetLinTableItemName builds from the
                        // array ID and the point number.
                        InstanceVariable x = tableX.Variables.GetItemByID(DtmMethodsBase.
                            GetLinTableItemName(tableX.ID, i));
                        x.ValueStr = endValue.ToString();
                        x.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                        InstanceVariable y = tableY.Variables.GetItemByID(DtmMethodsBase.
                            GetLinTableItemName(tableY.ID, i));
                        y.ValueStr = endValue.ToString();
                        y.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                    }

                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Slots 0 to 3 fetch X0, Y0, X1 and Y1; with tableNo 2 the indices are
                    // "2,0,0", "2,0,1", "2,1,0" and "2,1,1".
                    comm.AddParameter(0, 70, true,
                        CommJob.IndexBytes(tableNo.ToString() + ",0,0"));
                    comm.AddParameter(1, 70, true,
                        CommJob.IndexBytes(tableNo.ToString() + ",0,1"));
                    comm.AddParameter(2, 70, true,
                        CommJob.IndexBytes(tableNo.ToString() + ",1,0"));
                    comm.AddParameter(3, 70, true,
                        CommJob.IndexBytes(tableNo.ToString() + ",1,1"));
                    state = States.uploadStep1Wait;
                    break;

                case States.uploadStep1Wait:
                    // This wait does not update progress; it keeps whatever value it had until
                    // step 2 sets it.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Only status OK counts as success for these reads. Any other status
                        // aborts through setError.
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            InstanceVariable x = tableX.Variables.GetItemByID(DtmMethodsBase.
                                GetLinTableItemName(tableX.ID, 0));
                            x.ValueStr = comm.GetDataString(0);
                            x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            InstanceVariable y = tableY.Variables.GetItemByID(DtmMethodsBase.
                                GetLinTableItemName(tableY.ID, 0));
                            y.ValueStr = comm.GetDataString(1);
                            y.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            x = tableX.Variables.GetItemByID(DtmMethodsBase.
                                GetLinTableItemName(tableX.ID, 1));
                            x.ValueStr = comm.GetDataString(2);
                            x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            y = tableY.Variables.GetItemByID(DtmMethodsBase.
                                GetLinTableItemName(tableY.ID, 1));
                            y.ValueStr = comm.GetDataString(3);
                            y.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            // Example: with EndValue 100, an X1 of 100 ends the read here as
                            // complete, while an X1 of 80 moves on to fetch points 2 and later.
                            if (DtmMethodsBase.DoubleParse(tableX.Variables.GetItemByID(DtmMethodsBase.
                                GetLinTableItemName(tableX.ID, 1)).ValueStr) >= endValue)
                            {
                                tableX.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                tableY.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                state = States.done;
                                success = true;
                                commFunctionState = CommJob.JobStates.done;
                            }
                            else
                                state = States.uploadStep2;
                        }
                        else
                            setError();
                    }
                    break;

                case States.uploadStep2:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Slot keys equal the point number, so slot i carries X point i with index
                    // "table,i,0".
                    for (int i = 2; i < tableLength; i++)
                        comm.AddParameter(i, 70, true,
                            CommJob.IndexBytes(tableNo.ToString() + "," + i.ToString() + ",0"));
                    state = States.uploadStep2Wait;
                    break;

                case States.uploadStep2Wait:
                    // Steps 2 and 3 each cover half of the progress range: 0 to 0.5 here and 0.5
                    // to 1 in step 3.
                    progress = 0.5 * comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            for (int i = 2; i < tableLength; i++)
                            {
                                InstanceVariable x = tableX.Variables.GetItemByID(DtmMethodsBase.
                                    GetLinTableItemName(tableX.ID, i));
                                x.ValueStr = comm.GetDataString(i);
                                x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            state = States.uploadStep3;
                        }
                        else
                            setError();
                    }
                    break;

                case States.uploadStep3:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Uses the same slots as step 2, now with axis 1 to fetch the Y points.
                    for (int i = 2; i < tableLength; i++)
                        comm.AddParameter(i, 70, true,
                            CommJob.IndexBytes(tableNo.ToString() + "," + i.ToString() + ",1"));
                    state = States.uploadStep3Wait;
                    break;

                case States.uploadStep3Wait:
                    progress = 0.5 + 0.5 * comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            for (int i = 2; i < tableLength; i++)
                            {
                                InstanceVariable y = tableY.Variables.GetItemByID(DtmMethodsBase.
                                    GetLinTableItemName(tableY.ID, i));
                                y.ValueStr = comm.GetDataString(i);
                                y.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            // The arrays themselves are marked loaded only after both halves have
                            // arrived; UpDnloadRequired checks these array statuses.
                            tableX.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableY.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            state = States.done;
                            success = true;
                            commFunctionState = CommJob.JobStates.done;
                        }
                        else
                            setError();
                    }
                    break;

                case States.download:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    // Keys start at 1, X points first and Y points after; with five points, X uses
                    // slots 1 to 5 and Y uses slots 6 to 10.
                    int j = 1;
                    for (int i = 0; i < tableLength; i++)
                    {
                        InstanceVariable x = tableX.Variables.GetItemByID(DtmMethodsBase.
                            GetLinTableItemName(tableX.ID, i));
                        comm.AddParameter(j, 70, true,
                            CommJob.IndexBytes(tableNo.ToString() + "," + i.ToString() + ",0"));
                        comm.SetData(j, x.ValueStr);
                        j++;
                    }
                    // The Y loop continues the same counter j, so its keys follow straight after
                    // the X keys.
                    for (int i = 0; i < tableLength; i++)
                    {
                        InstanceVariable y = tableY.Variables.GetItemByID(DtmMethodsBase.
                            GetLinTableItemName(tableY.ID, i));
                        comm.AddParameter(j, 70, true,
                            CommJob.IndexBytes(tableNo.ToString() + "," + i.ToString() + ",1"));
                        comm.SetData(j, y.ValueStr);
                        j++;
                    }
                    state = States.downloadWait;
                    break;

                case States.downloadWait:
                    progress = comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // The items are marked valid only after the write has finished with a
                            // status OK.
                            for (int i = 0; i < tableLength; i++)
                            {
                                InstanceVariable x = tableX.Variables.GetItemByID(DtmMethodsBase.
                                    GetLinTableItemName(tableX.ID, i));
                                x.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            for (int i = 0; i < tableLength; i++)
                            {
                                InstanceVariable y = tableY.Variables.GetItemByID(DtmMethodsBase.
                                    GetLinTableItemName(tableY.ID, i));
                                y.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            tableX.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableY.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            state = States.done;
                            success = true;
                            commFunctionState = CommJob.JobStates.done;
                        }
                        else
                            setError();
                    }
                    break;

                case States.done:
                    // Every path that reaches done has already set commFunctionState, so nothing
                    // remains to do here.
                    break;
            }
        }


        /// <summary>
        /// Ends the job as failed from any wait step whose status is not OK. The message is E and
        /// the status number, then a newline and the packet's error text.
        /// </summary>
        private void setError()
        {
            state = States.done;
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            commFunctionState = CommJob.JobStates.done;
        }


        /// <summary>
        /// Gives access to the arrays the job reads into or writes from; these are the objects
        /// passed to the constructor.
        /// </summary>
        public InstanceVariableArray GetTableX()
        {
            return tableX;
        }

        public InstanceVariableArray GetTableY()
        {
            return tableY;
        }

        /// <summary>
        /// Releases the in-flight packet if one was created; the state is left unchanged.
        /// </summary>
        public override void Cancel()
        {
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// Returns true when the ChangeCounterLinTable entry reports a difference or either array
        /// is not fully loaded. IndexOf matches with Equals against a new ChangeCounter built from
        /// the name, so the lookup depends on how ChangeCounter compares. A missing entry (index
        /// -1) is ignored, and then only the array statuses count.
        /// </summary>
        public bool UpDnloadRequired(ArrayList changeCounters)
        {
            bool uploadReq = false;

            string ccName = "ChangeCounterLinTable";
            int idx = changeCounters.IndexOf(new ChangeCounter(ccName));
            if ((idx >= 0) && (!(changeCounters[idx] as ChangeCounter).IsEqual()))
                uploadReq = true;
            if (tableX.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                uploadReq = true;
            if (tableY.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                uploadReq = true;

            return uploadReq;
        }

        /// <summary>
        /// Same test as UpDnloadRequired, but it checks the ChangeCounterSensLin entry instead.
        /// </summary>
        public bool UpDnloadRequiredSensLin(ArrayList changeCounters)
        {
            bool uploadReq = false;

            string ccName = "ChangeCounterSensLin";
            int idx = changeCounters.IndexOf(new ChangeCounter(ccName));
            if ((idx >= 0) && (!(changeCounters[idx] as ChangeCounter).IsEqual()))
                uploadReq = true;
            if (tableX.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                uploadReq = true;
            if (tableY.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                uploadReq = true;

            return uploadReq;
        }
    }
}
