/*
 * Reads or writes one of several fixed list parameters in a single request, using each entry's
 * position as its slot number. The constructor picks upload or download from the operation and
 * gets the entry count from ProTracFunctions. DoJob is then called repeatedly: it builds and sends
 * the packet, polls it, and marks the job finished on a later call in the done state. A failed
 * download instead ends the job at once through setError. For each list name both paths build the
 * same parameter ids and index strings, so the value read back in slot i belongs to entry i.
 */
using System;
using System.Collections;
using static ZALVAREN.EddDtmSuite.Runtime.CommPacket;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.CommJob;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Reads or writes one list parameter, chosen by listParName, as one multi-parameter request
    /// with one element per list entry.
    /// </summary>
    public class SpecialCommFunctionArrayListProTrac : SpecialCommFunctions
    {
        /// <summary>
        /// Each path has a build step and a wait step, and both paths end in done, where the next
        /// DoJob call reports the job finished.
        /// </summary>
        enum States {
            downloadStep1, downloadStep1Wait, 
            uploadStep1, uploadStep1Wait,
            done } ;
        States state;
        InstanceVariables devData;
        /// <summary>
        /// Sets how many slots the request holds: one per entry, or two per entry for the
        /// autostandardize list. The build loops and the read-back loop all run up to it.
        /// </summary>
        int inpCount;
        /// <summary>
        /// Supplied by the caller. Only inputUploadRequired uses it, looking one counter up by
        /// name.
        /// </summary>
        ArrayList changeCounters;
        /// <summary>
        /// Slot offset for the second value per entry in InpAutostandardizeAddr. Entry i goes in
        /// slot i and its standardize value in slot 100 + i, so lists must stay under 100 entries
        /// or the slots collide.
        /// </summary>
        int offsetVal = 100;
        /// <summary>
        /// Picks the case in every switch below. A name matching no case adds no parameters when
        /// building, and on read-back it falls to the float default.
        /// </summary>
        string listParName = "";

        /// <summary>
        /// The state is chosen once here. Any operation other than upload is treated as a download.
        /// </summary>
        public SpecialCommFunctionArrayListProTrac(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, string listParName, ArrayList changeCounters, InstanceVariables devData, Parameters parList, Transactions transactionsList)
            : base(commServer, context, operation)
        {
            if (operation == CommFunctionOperations.upload)
                state = States.uploadStep1;
            else
                state = States.downloadStep1;
            this.changeCounters = changeCounters;
            this.devData = devData;
            this.listParName = listParName;


            ProTracFunctions func = new ProTracFunctions();

            // The count is read again before a download, so a download uses the current list
            // length while an upload uses the length from construction time.
            inpCount = func.GetArrayListCount(listParName, devData);

        }




        /// <summary>
        /// Each call advances at most one state, so the caller must keep calling until
        /// commFunctionState is done. The packet created in a build state stays in comm for the
        /// wait state and for Cancel.
        /// </summary>
        public override void DoJob()
        {
            int index = 0;

            switch (state)
            {

                case States.downloadStep1:
                    // The packet is created before the check below, so it exists even when no
                    // write follows.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);    // Write current set to the device
                    index = 0;
                    // When nothing is stale, no request is sent, and the job ends with success.
                    if (inputDownloadRequired())
                    {
                        // With a count of zero the packet stays empty, but the job still moves to
                        // the wait state and polls it.
                        if (inpCount > 0)
                        {
                            for (int i = 0; i < inpCount; i++)
                            {
                                switch (listParName)
                                {
                                    case "TempCompTemp":
                                        // The index string is built from the current unit, so
                                        // changing the unit selects a different device record for
                                        // the same entry.
                                        comm.AddParameter(i, 0x00BB, true, CommJob.IndexBytes("3," + i.ToString() + ",1," + devData.GetVariable("TempCompUnit").ValueStr));
                                        // Each value is sent in its string form, under the same
                                        // slot number i as its parameter.
                                        comm.SetData(i, devData.GetVariable(listParName, "", 0, i).ValueStr);
                                        break;

                                    case "TempCompDensity":
                                        comm.AddParameter(i, 0x00BB, true, CommJob.IndexBytes("3," + i.ToString() + ",0," + devData.GetVariable("DensityAdjustUnit").ValueStr));
                                        comm.SetData(i, devData.GetVariable(listParName, "", 0, i).ValueStr);
                                        break;

                                    case "TempCompApiDensity":
                                        // The entry number comes first in the index, followed by
                                        // the fixed parts 1 and 104, so entry 2 gives "2,1,104".
                                        comm.AddParameter(i, 0x00B1, true, CommJob.IndexBytes(i.ToString() + ",1,104"));
                                        comm.SetData(i, devData.GetVariable(listParName, "", 0, i).ValueStr);
                                        break;

                                    case "TempCompApiCoeff":
                                        // Coefficient entries start at device index 4, so entry 0
                                        // maps to 4 and entry 2 to 6.
                                        index = 4 + i;
                                        comm.AddParameter(i, 0x00B1, true, CommJob.IndexBytes(index.ToString() + ",1,251"));
                                        comm.SetData(i, devData.GetVariable(listParName, "", 0, i).ValueStr);
                                        break;

                                    case "InpXRayAddr":
                                        comm.AddParameter(i, 0xC2, true, CommJob.IndexBytes("2," + i.ToString()));
                                        comm.SetData(i, devData.GetVariable(listParName, "", 0, i).ValueStr);
                                        break;

                                    case "InpAutostandardizeAddr":
                                        // Entry 3 uses slots 3 and 103. Unlike the temperature
                                        // lists, the unit in the value's index comes from PvUnit
                                        // as an integer.
                                        comm.AddParameter(i, 0xC2, true, CommJob.IndexBytes("1," + i.ToString()));
                                        comm.SetData(i, devData.GetVariable(listParName, "", 0, i).ValueStr);
                                        comm.AddParameter(offsetVal + i, 0xBB, true, CommJob.IndexBytes("4," + i.ToString() + ",0," + devData.GetVariable("PvUnit").ValueInt));
                                        comm.SetData(offsetVal + i, devData.GetVariable("InpAutostandardizeVal", "", 0, i).ValueStr);
                                        break;

                                    case "InpSummationAddr":
                                        comm.AddParameter(i, 0xC2, true, CommJob.IndexBytes("0," + i.ToString()));
                                        comm.SetData(i, devData.GetVariable(listParName, "", 0, i).ValueStr);
                                        break;
                                }



                            }
                        }

                        // The state moves on whether or not the switch added any parameter.
                        state = States.downloadStep1Wait;
                    }
                    else
                    {
                        state = States.done;
                        success = true;
                    }
                    break;


                case States.downloadStep1Wait:
                    // Progress is copied on every poll, so a caller can show it while the request
                    // is pending.
                    progress = comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // Only an OK status counts as success. Any other status goes to setError,
                        // which ends the job at once with no retry.
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            state = States.done;
                            success = true;
                        }
                        else
                            setError();
                    }
                    break;



                case States.uploadStep1:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);    // Read current set from the device
                    index = 0;
                    if (inputUploadRequired())
                    {
                        if (inpCount > 0)
                        {
                            for (int i = 0; i < inpCount; i++)
                            {
                                switch (listParName)
                                {
                                    case "TempCompTemp":
                                        // The parameter ids and index strings match the download
                                        // case for the same list, so a read and a write address
                                        // the same device records.
                                        comm.AddParameter(i, 0x00BB, true, CommJob.IndexBytes("3," + i.ToString() + ",1," + devData.GetVariable("TempCompUnit").ValueStr));
                                        break;

                                    case "TempCompDensity":
                                        comm.AddParameter(i, 0x00BB, true, CommJob.IndexBytes("3," + i.ToString() + ",0," + devData.GetVariable("DensityAdjustUnit").ValueStr));
                                        break;

                                    case "TempCompApiDensity":
                                        comm.AddParameter(i, 0x00B1, true, CommJob.IndexBytes(i.ToString() + ",1,104"));
                                        break;

                                    case "TempCompApiCoeff":
                                        index = 4 + i;
                                        comm.AddParameter(i, 0x00B1, true, CommJob.IndexBytes(index.ToString() + ",1,251"));
                                        break;

                                    case "InpXRayAddr":
                                        comm.AddParameter(i, 0xC2, true, CommJob.IndexBytes("2," + i.ToString()));
                                        break;

                                    case "InpAutostandardizeAddr":
                                        comm.AddParameter(i, 0xC2, true, CommJob.IndexBytes("1," + i.ToString()));
                                        // The value request goes in slot 100 + i so that read-back
                                        // can find it beside the address in slot i.
                                        comm.AddParameter(offsetVal + i, 0xBB, true, CommJob.IndexBytes("4," + i.ToString() + ",0," + devData.GetVariable("PvUnit").ValueInt));
                                        break;

                                    case "InpSummationAddr":
                                        comm.AddParameter(i, 0xC2, true, CommJob.IndexBytes("0," + i.ToString()));
                                        break;
                                }



                            }
                        }

                        state = States.uploadStep1Wait;
                    }
                    else
                    {
                        state = States.done;
                        success = true;
                    }
                    break;

                case States.uploadStep1Wait:
                    progress = comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // An access_range status is also accepted, so entries the device did not
                        // deliver are still written and marked up to date.
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK || 
                            commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            // Address lists are read as integers and the temperature lists fall to
                            // the float default. After each entry is stored, its status is set to
                            // loaded and its Modified flag is cleared.
                            for (int i = 0; i < inpCount; i++)
                            {
                                switch (listParName)
                                {
                                    case "InpXRayAddr":
                                        devData.GetVariable(listParName, "", 0, i).ValueInt = comm.GetDataInt(i);
                                        break;

                                    case "InpAutostandardizeAddr":
                                        devData.GetVariable(listParName, "", 0, i).ValueInt = comm.GetDataInt(i);
                                        // The value for entry i is taken from slot 100 + i, where
                                        // the upload step placed its request, and it gets its own
                                        // loaded status.
                                        devData.GetVariable("InpAutostandardizeVal", "", 0, i).ValueDbl = comm.GetDataFloat(offsetVal + i);
                                        devData.GetVariable("InpAutostandardizeVal", "", 0, i).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                        break;

                                    case "InpSummationAddr":
                                        devData.GetVariable(listParName, "", 0, i).ValueInt = comm.GetDataInt(i);
                                        break;

                                    // Any list name not handled above is read as a float.
                                    default:
                                        devData.GetVariable(listParName, "", 0, i).ValueDbl = comm.GetDataFloat(i);
                                        break;
                                }

                                devData.GetVariable(listParName, "", 0, i).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                devData.GetVariable(listParName, "", 0, i).Modified = 0;
                            }

                            // The whole-list variable is marked last. inputDownloadRequired checks
                            // this list-level status to decide whether a later write is needed.
                            devData.GetVariable(listParName).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            devData.GetVariable(listParName).Modified = 0;
                            state = States.done;
                            success = true;
                        }
                        else
                        {
                            // A failed upload leaves every variable unchanged and sets no error
                            // message. The job finishes on the next call, in done.
                            state = States.done;
                            success = false;

                        }

                    }
                    break;

                case States.done:
                    // Reaching this case takes one extra DoJob call after the result is known,
                    // unless setError has already set the job state.
                    commFunctionState = CommJob.JobStates.done;
                    return;
            }
           
        }


        /// <summary>
        /// True if the whole-list variable is not up to date. For the autostandardize list it is
        /// also true when any entry's value is not up to date. The list-level check does not depend
        /// on i.
        /// </summary>
        private bool inputDownloadRequired()
        {
            bool downloadRequired = false;
            ProTracFunctions func = new ProTracFunctions();

            // This runs right before the download loop, so the count read here is the one that
            // loop uses.
            inpCount = func.GetArrayListCount(listParName, devData);

            // With zero entries the loop does not run and the result stays false, so an empty list
            // takes the no-request branch and ends with success.
            if (inpCount > 0)
            {
                for (int i = 0; i < inpCount; i++)
                {
                    if (devData.GetVariable(listParName).Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                        downloadRequired = true;
                    if (listParName == "InpAutostandardizeAddr")
                    {
                        // The value variable is looked up with entry index i, so a single value
                        // that is not loaded makes the whole list be written.
                        if (devData.GetVariable("InpAutostandardizeVal","",0,i).Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                            downloadRequired = true;

                    }
                }
            }

            return downloadRequired;

          
        }

        private bool inputUploadRequired()
        {
            bool downloadRequired = false;

            String cCounterName = "ChangeCounterSum";
            // Summation and input address lists use the sum counter and temperature lists use the
            // temperature counter. Unknown names fall back to the sum counter.
            switch (listParName)
            {
                case "InpXRayAddr":
                case "InpAutostandardizeAddr":
                case "InpSummationAddr":
                    cCounterName = "ChangeCounterSum";
                    break;

                case "TempCompTemp":
                case "TempCompDensity":
                case "TempCompApiDensity":
                case "TempCompApiCoeff":
                    cCounterName = "ChangeCounterProcessTempComp";
                    break;
            }


            // A counter not found in the list gives -1 and is not checked.
            int index = changeCounters.IndexOf(new ChangeCounter(cCounterName));
            if (index >= 0)
            {
                // A false result from IsEqual on the found counter sets the flag.
                if (!((ChangeCounter)changeCounters[index]).IsEqual())
                    downloadRequired = true;
            }

            // This overwrites the counter result, so an upload always runs.
            downloadRequired = true;

            return downloadRequired;
        }




        /// <summary>
        /// Uses comm, so it only works after a packet has been created.
        /// </summary>
        private void setError()
        {
            state = States.done;
            // The message is "E" and the status number, then the packet's error text on a new
            // line; a status of 5 gives "E5" followed by that text.
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            // Setting the job state here ends the job without the extra call through done.
            commFunctionState = CommJob.JobStates.done;
        }



        public override void Cancel()
        {
            // Only the packet is released. Neither state nor commFunctionState is changed, so this
            // call does not mark the job done.
            if (comm != null) comm.Release();
        }

    }
}
