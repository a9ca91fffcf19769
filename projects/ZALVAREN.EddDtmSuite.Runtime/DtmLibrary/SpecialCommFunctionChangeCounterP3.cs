/*
 * Collects the change counters that apply to this P3 device's firmware and the six parts of its
 * global change date, reads them all with one G3 upload packet, and keeps the results in the job.
 * DoJob works as a state machine. The first call builds the counter list and the packet. Later
 * calls poll until the packet finishes, starting over when the retry manager allows it. Once DoJob
 * has succeeded, SetModificationDate and SetChangeCounters copy the stored date and counters into
 * instance data. Called earlier, the first clears the date and the second writes no counters,
 * because changeCounters starts empty.
 */
using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Reads the P3 change counters and the last modification date and copies them into
    /// instance data.
    /// </summary>
    public class SpecialCommFunctionChangeCounterP3 : SpecialCommFunctionChangeCounter
    {
        /// <summary>
        /// A retry from uploadStep1Wait goes back to uploadStep1, which rebuilds the list and the
        /// packet from scratch.
        /// </summary>
        private enum States
        {
            uploadStep1 = 0,
            uploadStep1Wait,
            done
        }

        private States state;
        ChangeCounterArrayList changeCounters;
        /// <summary>
        /// Set in the constructor and then overwritten for each slot while the answer is read, so
        /// after a read it holds the last transaction in trans.
        /// </summary>
        VvoG3Transaction tra;
        /// <summary>
        /// Distinct G3 transactions in packet slot order: slot i of the packet is built from
        /// trans[i] and decoded with trans[i].
        /// </summary>
        private ArrayList trans;
        private bool comparisonCurve;
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;
        private DateTime modificationDate;
        /// <summary>
        /// Stays false until a read yields a valid date, and SetModificationDate chooses its branch
        /// by it.
        /// </summary>
        private bool modificationDateOk;

        public SpecialCommFunctionChangeCounterP3(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, InstanceVariables devData, DeviceDescription.Parameters parList, DeviceDescription.Transactions transactionsList)
            : base(commServer, context, operation)
        {
            this.state = States.uploadStep1;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.changeCounters = new ChangeCounterArrayList();
            this.tra = new VvoG3Transaction();
            this.modificationDateOk = false;
        }

        /// <summary>
        /// Reads the change counters and the global change date with one packet, one G3 item per
        /// transaction that holds them.
        /// </summary>
        public override void DoJob()
        {
            switch (this.state)
            {
                case States.uploadStep1:
                    // The cast throws InvalidCastException when the namespace's functions are not
                    // P3Functions.
                    P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                    // Clearing matters on a retry, which re-enters this state; without it each
                    // attempt would add the same counters again.
                    this.changeCounters.Clear();
                    ArrayList names = new ArrayList();
                    foreach (string name in p3Functions.GetChangeCounterList(new DtmMethodArgument(this.devData, this.context, null)).Split(','))
                    {
                        Parameter par = this.parList.Items.GetItemByName(name);
                        // A counter without a parameter, or whose parameter fails the firmware
                        // check, is left out of both changeCounters and the packet.
                        if (par != null && par.CheckVersion(this.context.OnlineInfo.FirmwareVersion))
                        {
                            this.changeCounters.Add(new ChangeCounter(name, this.devData.GetVariable(name).ValueStr));
                            names.Add(name);
                        }
                    }
                    // The six date part names are added unconditionally, so the date is requested
                    // even when no counter qualifies.
                    names.AddRange(new string[] { p3Functions.GetParNameGlobalChangeYear(), p3Functions.GetParNameGlobalChangeMonth(), p3Functions.GetParNameGlobalChangeDay(),
                        p3Functions.GetParNameGlobalChangeHour(), p3Functions.GetParNameGlobalChangeMinute(), p3Functions.GetParNameGlobalChangeSecond() });
                    this.trans = new ArrayList();
                    foreach (string name in names)
                    {
                        Parameter par = this.parList.Items.GetItemByName(name);
                        // A name whose parameter is missing, or whose transaction is not a
                        // VvoG3Transaction, adds nothing. A transaction shared by several names is
                        // added once, so two counters and six date parts in one transaction give a
                        // single packet item.
                        VvoG3Transaction g3 = par == null ? null : this.transactionsList.Items.GetItemByName(par.TransactionName) as VvoG3Transaction;
                        if (g3 != null && !this.trans.Contains(g3))
                            this.trans.Add(g3);
                    }
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Slots run from 0 to trans.Count - 1, and an empty trans gives a packet with
                    // no items.
                    for (int i = 0; i < this.trans.Count; i++)
                        this.comm.AddParameterG3(i, ((VvoG3Transaction)this.trans[i]).Index);
                    this.state = States.uploadStep1Wait;
                    break;

                case States.uploadStep1Wait:
                    this.progress = this.comm.GetProgress();
                    if (!this.comm.PollAsync())
                        break;
                    this.commStatus = this.comm.GetCommStatus();
                    // On failure the retry manager decides between rebuilding from uploadStep1 and
                    // ending the job with the error text.
                    if (this.commStatus != 0)
                    {
                        if (this.retryManager.RetryCheck(this.comm))
                            this.state = States.uploadStep1;
                        else
                            this.setError();
                        break;
                    }
                    // Values from all slots are merged by element name, and a name returned by two
                    // transactions keeps the later slot's value. Slots that decode to null add
                    // nothing.
                    Hashtable values = new Hashtable();
                    for (int i = 0; i < this.trans.Count; i++)
                    {
                        this.tra = (VvoG3Transaction)this.trans[i];
                        CommPacket.VvoStructElement[] elements = this.comm.GetDataStructG3ForTransaction(i, this.tra, this.context.OnlineInfo.Vvo3ParameterVersion);
                        if (elements != null)
                            foreach (CommPacket.VvoStructElement e in elements)
                                values[e.Name] = e.Data;
                    }
                    // A counter whose name is not in the answer keeps its CounterDevice unchanged.
                    foreach (ChangeCounter cc in this.changeCounters)
                        if (values.ContainsKey(cc.Name))
                            cc.CounterDevice = Convert.ToInt64(values[cc.Name]);
                    P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                    // A date part missing from values is null, and Convert.ToInt32(null) gives 0.
                    // A year, month or day of 0 makes the DateTime constructor throw
                    // ArgumentOutOfRangeException, which is caught, so a missing date still ends
                    // the job as a success.
                    try
                    {
                        this.modificationDate = new DateTime(Convert.ToInt32(values[functions.GetParNameGlobalChangeYear()]), Convert.ToInt32(values[functions.GetParNameGlobalChangeMonth()]),
                            Convert.ToInt32(values[functions.GetParNameGlobalChangeDay()]), Convert.ToInt32(values[functions.GetParNameGlobalChangeHour()]),
                            Convert.ToInt32(values[functions.GetParNameGlobalChangeMinute()]), Convert.ToInt32(values[functions.GetParNameGlobalChangeSecond()]));
                        this.modificationDateOk = true;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // no date stored in the device (or not read): SetModificationDate clears it
                        this.modificationDateOk = false;
                    }
                    // Success is set here, but commFunctionState becomes done only on the next
                    // DoJob call, through the done state.
                    this.state = States.done;
                    this.success = true;
                    break;

                case States.done:
                    this.commFunctionState = CommJob.JobStates.done;
                    break;
            }
        }

        private void setError()
        {
            this.state = States.done;
            // Unlike the success path, setError marks the job done at once, without waiting for
            // another DoJob call.
            this.errorMessage = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
            this.success = false;
            this.commFunctionState = CommJob.JobStates.done;
        }

        public override void Cancel()
        {
            // Releases the current packet if one was created. State, counters and date are left as
            // they are.
            if (this.comm != null)
                this.comm.Release();
        }

        public override ChangeCounterArrayList ChangeCounterList
        {
            get
            {
                return this.changeCounters;
            }
        }

        /// <summary>
        /// The six date parts and LastModificationDate are written only when modificationDateOk is
        /// set. Otherwise only LastModificationDate is cleared to 0.0 and marked notKnown.
        /// </summary>
        public void SetModificationDate(InstanceVariables devdata)
        {
            if (this.modificationDateOk)
            {
                // Every date part variable and LastModificationDate must exist in devdata, because
                // the GetVariable results are used without a null check.
                P3Functions p3Functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
                string parName1 = p3Functions.GetParNameGlobalChangeYear();
                string parName2 = p3Functions.GetParNameGlobalChangeMonth();
                string parName3 = p3Functions.GetParNameGlobalChangeDay();
                string parName4 = p3Functions.GetParNameGlobalChangeHour();
                string parName5 = p3Functions.GetParNameGlobalChangeMinute();
                string parName6 = p3Functions.GetParNameGlobalChangeSecond();
                devdata.GetVariable(parName1).ValueInt = this.modificationDate.Year;
                devdata.GetVariable(parName2).ValueInt = this.modificationDate.Month;
                devdata.GetVariable(parName3).ValueInt = this.modificationDate.Day;
                devdata.GetVariable(parName4).ValueInt = this.modificationDate.Hour;
                devdata.GetVariable(parName5).ValueInt = this.modificationDate.Minute;
                devdata.GetVariable(parName6).ValueInt = this.modificationDate.Second;
                // LastModificationDate is stored as an OLE Automation date, in days as a double.
                devdata.GetVariable("LastModificationDate").ValueDbl = this.modificationDate.ToOADate();
                devdata.GetVariable(parName1).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                devdata.GetVariable(parName2).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                devdata.GetVariable(parName3).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                devdata.GetVariable(parName4).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                devdata.GetVariable(parName5).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                devdata.GetVariable(parName6).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                devdata.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
            else
            {
                devdata.GetVariable("LastModificationDate").ValueDbl = 0.0;
                devdata.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
            }
        }

        /// <summary>
        /// Names of the namespace's change-counter list that are not in changeCounters (no
        /// parameter, or not in this firmware) are skipped.
        /// </summary>
        public void SetChangeCounters(InstanceVariables devdata)
        {
            // The list is fetched anew, so writes follow the order of the namespace list rather
            // than the order of changeCounters.
            string changeCounterList = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace).GetChangeCounterList(new DtmMethodArgument(this.devData, this.context, null));
            char[] chArray = new char[1] { ',' };
            string[] strArray = changeCounterList.Split(chArray);
            foreach (string item in strArray)
            {
                ChangeCounter changeCounter = this.changeCounters.GetItem(item);
                if (changeCounter == null) continue;
                // The value is written to this.devData, but the status is set on the devdata
                // argument. Both must be the same object for value and status to match.
                this.devData.GetVariable(item).ValueLong = changeCounter.CounterDevice;
                devdata.GetVariable(item).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
        }
    }
}
