/*
 * Uploads a device's change counters into a list of named counters. The abstract base exposes that
 * list and a static factory that picks an implementation from the device type and platform. The P2
 * implementation is a polled state machine: the first DoJob call builds the counter list from a
 * comma-separated name list and queues one upload per counter. Later calls poll the packet, read
 * each counter back by its index, and then finish, restart on a retryable failure or record an
 * error. SetChangeCounters then copies the collected device values into the instance variables.
 */
using System;
using static ZALVAREN.EddDtmSuite.Runtime.CommPacket;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.CommJob;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public abstract class SpecialCommFunctionChangeCounter : SpecialCommFunctions
    {
        // Special function: upload change counters

        public abstract ChangeCounterArrayList ChangeCounterList
        {
            get;
        }

       


        public SpecialCommFunctionChangeCounter(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation)
            : base(commServer, context, operation)
        {
        }


        /// <summary>
        /// Met6xx and Prad6x measuring types take the Met loader whatever the platform. Otherwise
        /// only a platform string equal to "P3" selects the P3 loader, and any other value, null
        /// included, falls to P2.
        /// </summary>
        public static SpecialCommFunctionChangeCounter NewCounterLoader(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, InstanceVariables devData, Parameters parList, Transactions transactionsList)
        {
            ZalvarenSubDeviceId subDeviceDef = new ZalvarenSubDeviceId(context.DeviceTypeId);
            switch (subDeviceDef.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
                case ZalvarenSubDeviceId.MeasuringTypes.Prad6x:
                    return new SpecialCommFunctionChangeCounterMet(commServer, context, operation, devData, parList, transactionsList);
            }

            if (context.Plattform == "P3") 
            {
                return new SpecialCommFunctionChangeCounterP3(commServer, context, operation, devData, parList, transactionsList);
            }
            else
            {
                return new SpecialCommFunctionChangeCounterP2(commServer, context, operation, devData, parList, transactionsList);
            }

            
        }
    }



    public class SpecialCommFunctionChangeCounterP2 : SpecialCommFunctionChangeCounter
    {
        /// <summary>
        /// DoJob moves from uploadStep1 to uploadStep1Wait, then to done on success, back to
        /// uploadStep1 on a retry, or to done through setError.
        /// </summary>
        enum States {
            uploadStep1, uploadStep1Wait, done } ;
        States state;
        /// <summary>
        /// Refilled on each pass through uploadStep1; a counter's position in this list is also its
        /// parameter index in the upload packet.
        /// </summary>
        ChangeCounterArrayList changeCounters;
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;


        public SpecialCommFunctionChangeCounterP2(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, InstanceVariables devData, Parameters parList, Transactions transactionsList)
            : base(commServer, context, operation)
        {
            state = States.uploadStep1;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            changeCounters = new ChangeCounterArrayList();
        }



        public override void DoJob()
        {
            Parameter par;
            Transaction trans;

            switch (state)
            {
                case States.uploadStep1:
                    // schicke: transaction upload command down to device
                    String[] ccList = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace).GetChangeCounterList(new DtmMethodArgument(devData, context, null)).Split(',');
                    // Cleared first because a retry re-enters this state and would otherwise add
                    // each counter twice.
                    changeCounters.Clear();
                    for (int i = 0; i < ccList.Length; i++)
                    {
                        // Names without a matching parameter definition are skipped.
                        par = parList.Items.GetItemByName(ccList[i]);
                        if (par != null)
                        {
                            // A FromVersion of "*" means any firmware; otherwise the number is
                            // compared with the connected firmware. For example, FromVersion "120"
                            // with firmware 110 drops the counter, and a non-numeric value makes
                            // int.Parse throw.
                            if (par.FromVersion != "*" && context.OnlineInfo.FirmwareVersion < int.Parse(par.FromVersion))
                            { // Die aktuelle Version unterstützt dieses Parameter nicht
                                continue;
                            }
                            // Each counter starts with the current value text of its instance
                            // variable.
                            changeCounters.Add(new ChangeCounter(ccList[i], devData.GetVariable(ccList[i]).ValueStr));
                        }
                    }

                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);    // Read current set from the device
                    for (int i = 0; i < changeCounters.Count; i++)
                    {
                        ChangeCounter chgCounter = changeCounters[i] as ChangeCounter;
                        par = parList.Items.GetItemByName(chgCounter.Name);
                        // The counter's parameter names the transaction that defines how it is
                        // read, and its upload request is added at index i.
                        trans = transactionsList.Items.GetItemByName(par.TransactionName);
                        SpecialCommFunctions.AddVvoParameterUploadFromTransaction(trans as VvoTransaction, comm, i,devData);

                    }
                    state = States.uploadStep1Wait;
                    break;

                

                case States.uploadStep1Wait:
                    // Progress is refreshed on every poll, before completion is known.
                    progress = comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // On a non-OK status the retry manager decides: a retry goes back to
                        // uploadStep1, which rebuilds the list and packet, and otherwise setError
                        // ends the job.
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            // save data in Data
                            for (int i = 0; i < changeCounters.Count; i++)
                            {
                                ChangeCounter chgCounter = changeCounters[i] as ChangeCounter;
                                // Counters whose names start with "ChangeCounterFile" arrive as a
                                // byte array, converted with the VVO2 byte conversion and narrowed
                                // to Int32; all others are read directly as an int.
                                if (chgCounter.Name.StartsWith("ChangeCounterFile"))
                                {
                                    Byte[] cCounterByte = comm.GetDataArray(i);
                                    Int32 cCounterUInt32 = (Int32)ByteArray.BytesToLongVVO2(cCounterByte);
                                    chgCounter.CounterDevice = cCounterUInt32;
                                }
                                else
                                    chgCounter.CounterDevice = comm.GetDataInt(i);
                            }

                            state = States.done;
                            // Success is set here, but the job is only marked done on the next
                            // DoJob call, through the done case.
                            success = true;
                        }
                        else if( retryManager.RetryCheck(comm) ) state = States.uploadStep1;
                        else setError();
                    }
                    break;


                case States.done:
                    commFunctionState = CommJob.JobStates.done;
                    return;
            }
           
        }


        private void setError()
        {
            state = States.done;
            // The message is "E" plus the numeric status, a newline, then the packet's error text;
            // for example, status 5 gives "E5" on the first line.
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            // Unlike the success path, the job is marked done at once instead of on the next DoJob
            // call.
            commFunctionState = CommJob.JobStates.done;
        }


        public override void Cancel()
        {
            if (comm != null) comm.Release();
        }

        public override ChangeCounterArrayList ChangeCounterList
        {
            get
            {
                return this.changeCounters;
            }
        }

        /// <summary>
        /// Writes each collected device counter to the variable of the same name and marks it
        /// loaded. Names listed by the function set but absent from the collected list, such as
        /// those skipped for firmware version, are left unchanged.
        /// </summary>
        public void SetChangeCounters(InstanceVariables devdata)
        {
             
            String[] ccList = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace).GetChangeCounterList(new DtmMethodArgument(devData, context, null)).Split(',');
            for (int i = 0; i < ccList.Length; i++)
            {
                ChangeCounter chgcntr = changeCounters.GetItem(ccList[i]);
                if (chgcntr == null) continue;
                devData.GetVariable(ccList[i]).ValueLong = chgcntr.CounterDevice;
                devdata.GetVariable(ccList[i]).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }

        }

    }
}
