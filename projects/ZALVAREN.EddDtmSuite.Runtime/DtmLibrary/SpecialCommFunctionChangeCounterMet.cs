/*
 * Reads the device's current change counters with a state machine in which DoJob advances one
 * state per call, so the caller keeps calling it until commFunctionState becomes done. The first
 * step builds the counter list from the namespace's comma-separated tag list, filters it by
 * firmware version, and uploads each counter through its parameter's transaction. Depending on the
 * namespace and on firmware compared with compatible versions "C" and "R", it then sums per-block
 * counters from the MB and CB blocks into the matching list entries. The shared comm packet is
 * replaced at each send step and read in the wait step after it, and ChangeCounterList exposes the
 * results.
 */
using System;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionChangeCounterMet : SpecialCommFunctionChangeCounter
    {
        /// <summary>
        /// Each Wait state polls the packet built by the state just before it; done only reports
        /// completion to the job runner.
        /// </summary>
        private enum States
        {
            uploadStep1 = 0,
            uploadStep1Wait,
            uploadChangeCounterMb,
            uploadChangeCounterMbWait,
            uploadChangeCounterCb,
            uploadChangeCounterCbWait,
            done
        }

        private States state;
        /// <summary>
        /// Filled once in uploadStep1, where each entry's list index also becomes its parameter
        /// index in the upload packet, so results are read back with the same i.
        /// </summary>
        ChangeCounterArrayList changeCounters;
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;

        public SpecialCommFunctionChangeCounterMet(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, InstanceVariables devData, DeviceDescription.Parameters parList, DeviceDescription.Transactions transactionsList) : base(commServer, context, operation)
        {
            this.state = States.uploadStep1;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.changeCounters = new ChangeCounterArrayList();
        }

        public override void DoJob()
        {
            string[] tags;
            Parameter changecounterParam;
            Transaction changecounterTransaction;
            ChangeCounter changeCounter;
            MetScanPrMethods metFunctions;

            switch (state)
            {
                // Two passes: the first selects the counters, the second adds one upload parameter
                // per selected counter.
                case States.uploadStep1:                    

                    //Prepare the list of change counter to upload
                    tags = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace).GetChangeCounterList(new DtmMethodArgument(this.devData, this.context, null)).Split(',');

                    // A tag without a parameter definition is skipped. FromVersion "*" admits any
                    // firmware; otherwise FromVersion must parse as an int, and int.Parse throws
                    // if it does not. Example: FromVersion "120" with FirmwareVersion 118 leaves
                    // the counter out, while 120 or higher keeps it.
                    for (int i = 0; i < tags.Length; i++)
                    {
                        changecounterParam = this.parList.Items.GetItemByName(tags[i]);
                        if (changecounterParam != null)
                        {
                            if ((changecounterParam.FromVersion == "*") || (this.context.OnlineInfo.FirmwareVersion >= int.Parse(changecounterParam.FromVersion)))
                            {
                                // The second argument is the variable's current ValueStr, taken
                                // before anything is uploaded.
                                this.changeCounters.Add(new ChangeCounter(tags[i], this.devData.GetVariable(tags[i]).ValueStr));
                            }
                        }
                    }

                    //compose telegram
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);

                    // Packet index i equals list index i, which uploadStep1Wait relies on when it
                    // reads GetDataArray(i) or GetDataInt(i); a counter without a transaction
                    // keeps its index but adds no parameter.
                    for (int i = 0; i < this.changeCounters.Count; i++)
                    {
                        changeCounter = (ChangeCounter)this.changeCounters[i];

                        changecounterParam = this.parList.Items.GetItemByName(changeCounter.Name);        
                        // The parameter is looked up again because only the name is stored; every
                        // counter in the list had a parameter in the first pass.
                        changecounterTransaction = this.transactionsList.Items.GetItemByName(changecounterParam.TransactionName);
                        // A counter flagged HasTransaction false is not given a device value in
                        // uploadStep1Wait.
                        if (changecounterTransaction != null)
                            SpecialCommFunctions.AddVvoParameterUploadFromTransaction(changecounterTransaction as VvoTransaction, this.comm, i, this.devData);
                        else
                            changeCounter.HasTransaction = false;
                    }

                    this.state = States.uploadStep1Wait;
                    break;

                case States.uploadStep1Wait:
                    //poll the answer
                    this.progress = this.comm.GetProgress();
                    // While PollAsync returns false the state is left unchanged, so the next DoJob
                    // call polls again.
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        if (this.commStatus == 0) //Communication OK?
                        {
                            for (int i = 0; i < this.changeCounters.Count; i++)
                            {
                                changeCounter = (ChangeCounter)this.changeCounters[i];
                                if (changeCounter.HasTransaction)
                                {
                                    // ChangeCounterFile counters come back as a byte array decoded
                                    // by BytesToLongVVO2 and narrowed to int; all other counters
                                    // are read directly as int.
                                    if (changeCounter.Name.StartsWith("ChangeCounterFile"))
                                    {
                                        byte[] buffer = this.comm.GetDataArray(i);
                                        int val = (int)ByteArray.BytesToLongVVO2(buffer);
                                        changeCounter.CounterDevice = val;
                                    }
                                    else
                                        changeCounter.CounterDevice = this.comm.GetDataInt(i);
                                }
                            }

                            // Namespace "Dis" finishes after this upload. Otherwise the MB stage
                            // runs only if FirmwareVersion is at least the Composite of compatible
                            // version "C" for this device type; e.g. firmware 300 against a
                            // Composite of 250 goes on, while 200 finishes with success.
                            if (this.context.FunctionNameSpace != "Dis")
                            {
                                metFunctions = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace) as MetScanPrMethods;
                                if (this.context.OnlineInfo.FirmwareVersion >= metFunctions.CompatibleVersion(context.DeviceTypeId, "C").Composite)
                                    this.state = States.uploadChangeCounterMb;
                                else
                                {
                                    this.state = States.done;
                                    this.success = true;
                                }
                            }
                            else
                            {
                                this.state = States.done;
                                this.success = true;
                            }
                        }
                        else
                            this.setError();
                    }
                    break;

                case States.uploadChangeCounterMb:
                    // When MaxMbCount is missing, both the MB and the CB stage are skipped and the
                    // job ends with success.
                    if (this.devData.GetVariable("MaxMbCount") != null)
                    {
                        this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        // Block numbers run from 1 to MaxMbCount inclusive; a block is requested
                        // only if an MbType variable exists for it, and its packet index equals
                        // its block number so the wait step reads the same i.
                        for (int i = 1; i <= this.devData.GetVariable("MaxMbCount").ValueInt; i++)
                        {
                            if (this.devData.GetVariable("MbType", "MB", i) != null)
                                this.comm.AddParameter(i, 8, true, CommJob.IndexBytes("0," + i.ToString() + ",6"));
                        }
                        this.state = States.uploadChangeCounterMbWait;
                    }
                    else
                    {
                        this.state = States.done;
                        this.success = true;
                    }
                    break;

                case States.uploadChangeCounterMbWait:
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();                        
                        // The total is summed as UInt32 over the same blocks that were requested
                        // and then cast to int; e.g. blocks 1 and 3 returning 5 and 7 give 12.
                        UInt32 mbChangeCounterTotal = 0;
                        if (this.commStatus == 0) //Communication OK?
                        {
                            for (int i = 1; i <= this.devData.GetVariable("MaxMbCount").ValueInt; i++)
                            {
                                if (this.devData.GetVariable("MbType", "MB", i) != null)
                                    mbChangeCounterTotal = mbChangeCounterTotal + (UInt32)this.comm.GetDataInt(i);
                            }
                        }
                        else
                        {
                            // setError already sets the state to done; the break leaves the case
                            // before the counter list is touched.
                            this.setError();
                            break;
                        }

                        // Every entry whose name starts with ChangeCounterMb gets the same total,
                        // replacing any value read in uploadStep1Wait.
                        for (int i = 0; i < this.changeCounters.Count; i++)
                        {
                            changeCounter = (ChangeCounter)this.changeCounters[i];
                            if (changeCounter.Name.StartsWith("ChangeCounterMb"))
                                changeCounter.CounterDevice = (int)mbChangeCounterTotal;
                        }

                        metFunctions = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace) as MetScanPrMethods;
                        // The CB stage needs firmware at least as high as compatible version "R";
                        // firmware that passes "C" but not "R" finishes after the MB stage.
                        if (this.context.OnlineInfo.FirmwareVersion >= metFunctions.CompatibleVersion(context.DeviceTypeId, "R").Composite)
                            this.state = States.uploadChangeCounterCb;
                        else
                        {
                            this.state = States.done;
                            this.success = true;
                        }
                    }
                    break;

                // Same pattern as the MB stage, using MaxCbCount, CbType and a last index byte of
                // 8 instead of 6.
                case States.uploadChangeCounterCb:
                    if (this.devData.GetVariable("MaxCbCount") != null)
                    {
                        this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        for (int i = 1; i <= this.devData.GetVariable("MaxCbCount").ValueInt; i++)
                        {
                            if (this.devData.GetVariable("CbType", "CB", i) != null)
                                this.comm.AddParameter(i, 8, true, CommJob.IndexBytes("0," + i.ToString() + ",8"));
                        }
                        this.state = States.uploadChangeCounterCbWait;
                    }
                    else
                    {
                        this.state = States.done;
                        this.success = true;
                    }
                    break;

                case States.uploadChangeCounterCbWait:
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        // Summed and applied exactly as in uploadChangeCounterMbWait, but to
                        // entries starting with ChangeCounterCb.
                        UInt32 cbChangeCounterTotal = 0;
                        if (this.commStatus == 0) //Communication OK?
                        {
                            for (int i = 1; i <= this.devData.GetVariable("MaxCbCount").ValueInt; i++)
                            {
                                if (this.devData.GetVariable("CbType", "CB", i) != null)
                                    cbChangeCounterTotal = cbChangeCounterTotal + (UInt32)this.comm.GetDataInt(i);
                            }
                        }
                        else
                        {
                            this.setError();
                            break;
                        }

                        for (int i = 0; i < this.changeCounters.Count; i++)
                        {
                            changeCounter = (ChangeCounter)this.changeCounters[i];
                            if (changeCounter.Name.StartsWith("ChangeCounterCb"))
                                changeCounter.CounterDevice = (int)cbChangeCounterTotal;
                        }

                        this.state = States.done;
                        this.success = true;
                    }
                    break;

                // success was already set by the state that moved here; this case only publishes
                // completion, so one more DoJob call is needed after that transition.
                case States.done:
                    this.commFunctionState = CommJob.JobStates.done;
                    break;
            }
        }

        /// <summary>
        /// Ends the job at once by setting commFunctionState itself. The message is "E", the packet
        /// status, a newline and the packet's error text, e.g. "E3\n" followed by the text for
        /// status 3.
        /// </summary>
        private void setError()
        {
            this.state = States.done;
            this.errorMessage = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
            this.success = false;
            this.commFunctionState = CommJob.JobStates.done;
        }

        /// <summary>
        /// Releases only the packet in flight; state and collected counters are left as they are.
        /// </summary>
        public override void Cancel()
        {
            if (this.comm != null)
                this.comm.Release();
        }

        /// <summary>
        /// Returns the list object itself, so values written by later DoJob calls show through it.
        /// </summary>
        public override ChangeCounterArrayList ChangeCounterList
        {
            get
            {
                return this.changeCounters;
            }
        }
    }
}
