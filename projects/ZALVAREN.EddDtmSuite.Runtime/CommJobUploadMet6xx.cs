/*
 * Uploads variables as a state machine that advances one state per doJob call. A change-counter
 * loader runs first, and its counter list then drives getUploadItemList and addBlockItems, which
 * decide what to read. Reads go out in up to three phases: referenced variables, the remaining
 * standard variables, then block groups. Each phase is built by sendItems from the items list and
 * written back into devData from that same list once polled. A phase with nothing to read is
 * skipped, and the block phase repeats until groupIndex passes the last group.
 */
using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Uploads the variables of a Met6xx controller: reads the change counters, then the
    /// referenced variables, then every variable whose group changed or which is not loaded yet.
    /// A reload after a download (changedParameterList != null) also reads the listed variables.
    /// The block variables (EB, FB, AB, MB, ...) follow, one packet per block group.
    /// </summary>
    public class CommJobUploadMet6xx : CommJob
    {
        /// <summary>
        /// The integer values of the wait states are the progress step ids registered in notStarted
        /// and looked up with (int)state, so this order must stay in step with those AddStep calls.
        /// </summary>
        protected enum States
        {
            notStarted,
            waitBaseData,
            referencedParameters,
            waitReferencedParameters,
            standardParameter,
            waitStandardParameter,
            blockParameter,
            waitBlockParameter,
            doneOk,
            doneError
        }

        protected States state;
        protected int commStatus;
        protected string deviceName;
        /// <summary>
        /// Items of the packet now in flight: sendItems and the wait states both walk this list, so
        /// it must not change between sending and reading back; each item's CommIndex is its slot
        /// in the packet.
        /// </summary>
        protected ArrayList items;
        /// <summary>
        /// Filled only when the loader succeeds; both item builders read it, so they must run after
        /// waitBaseData.
        /// </summary>
        protected ChangeCounterArrayList changeCounters;
        protected CommPacket comm;
        protected InstanceVariables devData;
        protected Parameters parList;
        protected Transactions transactionsList;
        protected DtmContext context;
        protected SpecialCommFunctionChangeCounterMet changeCounterLoader;
        /// <summary>
        /// Null for a plain upload. On a reload, standard variables are listed by ID and block
        /// variables as ID;blockNo, e.g. "Level;3" for block 3.
        /// </summary>
        protected ArrayList changedParameterList;
        /// <summary>
        /// Index of the next block group to inspect; reset in standardParameter and advanced across
        /// successive blockParameter calls.
        /// </summary>
        protected int groupIndex;

        public CommJobUploadMet6xx(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary, ArrayList changedParameterList)
            : base(initData, commServer, dictionary)
        {
            // The job type is copied from the request rather than fixed.
            jobType = initData.JobType;
            state = States.notStarted;
            deviceName = "";
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            this.changedParameterList = changedParameterList;
            items = new ArrayList();
        }

        protected override void doJob()
        {
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            switch (state)
            {
                case States.notStarted:
                    // The three steps share one text and carry weights 10, 10 and 70 after a start
                    // of 10; the block phase has no step of its own.
                    progressData.StartPerc = 10;
                    progressData.AddStep((int)States.waitBaseData, 10, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.waitReferencedParameters, 10, dictionary.Text("author_sId_69"));
                    progressData.AddStep((int)States.waitStandardParameter, 70, dictionary.Text("author_sId_69"));
                    progress = progressData.GetProgressInfo((int)States.waitBaseData, 0.0, jobType);
                    // The loader does its own communication; this job calls its DoJob once per
                    // doJob call until it reports done.
                    changeCounterLoader = new SpecialCommFunctionChangeCounterMet(commServer, context,
                                                SpecialCommFunctions.CommFunctionOperations.upload,
                                                devData, parList, transactionsList);
                    state = States.waitBaseData;
                    break;

                case States.waitBaseData:
                    progress = progressData.GetProgressInfo((int)state, changeCounterLoader.Progress, jobType);
                    changeCounterLoader.DoJob();
                    if (changeCounterLoader.CommFunctionState == JobStates.done)
                    {
                        if (changeCounterLoader.Success)
                        {
                            changeCounters = changeCounterLoader.ChangeCounterList;
                            state = States.referencedParameters;
                        }
                        else
                        {
                            commStatus = changeCounterLoader.CommStatus;
                            // Example: status 7 with message "m" gives "E7", a line break, then
                            // "m".
                            lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
                            state = States.doneError;
                        }
                    }
                    break;

                case States.referencedParameters:
                    // Variables used as index by other transactions are read first.
                    items = getUploadItemList(true);
                    // Nothing is sent on this call when the list is empty; the next call moves
                    // straight on to the standard variables.
                    if (items.Count == 0)
                    {
                        state = States.standardParameter;
                        break;
                    }
                    sendItems();
                    state = States.waitReferencedParameters;
                    break;

                case States.standardParameter:
                    items = getUploadItemList(false);
                    // groupIndex is reset before the empty check, so the block phase always starts
                    // at the first group, even when no standard variable is read.
                    groupIndex = 0;
                    if (items.Count == 0)
                    {
                        state = States.blockParameter;
                        break;
                    }
                    sendItems();
                    state = States.waitStandardParameter;
                    break;

                case States.blockParameter:
                    // One block group per packet; groups without items to read are skipped.
                    items = new ArrayList();
                    // Each call consumes groups until one yields items. Example: with groups A
                    // (unchanged and loaded), B (changed) and C, the first call skips A, fills
                    // items from B and leaves groupIndex at 2; after B's packet returns, the next
                    // call resumes at C.
                    while (items.Count == 0 && groupIndex < devData.Groups.Count)
                    {
                        BlockGroup group = devData.Groups[groupIndex++];
                        if (!UploadBlockGroup(group.BlockType)) continue;
                        foreach (Block block in group.Blocks)
                            addBlockItems(group.BlockType, block, items);
                    }
                    // Reached only once every group is consumed, and only here does the job
                    // finish.
                    if (items.Count == 0)
                    {
                        state = States.doneOk;
                        break;
                    }
                    sendItems();
                    state = States.waitBlockParameter;
                    break;

                case States.waitReferencedParameters:
                case States.waitStandardParameter:
                case States.waitBlockParameter:
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // A packet that ends with the VVO error code is still accepted as a whole;
                        // the per-item outcome is left to SetVariables.
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK || commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            // Items with a failed parameter status keep their old value.
                            foreach (upDownloadItem item in items)
                                item.SetVariables(comm, devData, context, dictionary, parList);
                            // Referenced variables lead to the standard phase; standard and block
                            // packets both lead to blockParameter, which loops over the remaining
                            // groups.
                            state = (state == States.waitReferencedParameters) ? States.standardParameter : States.blockParameter;
                        }
                        else
                        {
                            lastError = "E" + commStatus.ToString() + "\n" + comm.GetErrorText();
                            state = States.doneError;
                        }
                    }
                    break;

                case States.doneOk:
                    // commStatus is forced to 0 here, so a job whose last packet ended with the
                    // VVO error code still reports success data.
                    commStatus = 0;
                    // Read after all phases, so it holds the value just uploaded if DeviceName was
                    // among the items.
                    InstanceVariable name = devData.GetVariable("DeviceName");
                    if (name != null) deviceName = name.ValueStr;
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = true;
                    jobDone = true;
                    break;

                case States.doneError:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = false;
                    jobDone = true;
                    break;
            }
        }

        private void sendItems()
        {
            // Each call creates a new packet and replaces comm; every item goes into the slot
            // given by its CommIndex, with its transaction number and escape flag.
            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
            foreach (upDownloadItem item in items)
            {
                VvoTransaction vt = (VvoTransaction)item.LinkedTransaction;
                comm.AddParameter(item.CommIndex, vt.Number, vt.Escape == 1, item.VvoIndex);
            }
        }

        /// <summary>
        /// Builds the read list from the parameter description. The communication index counts
        /// only the included items.
        /// </summary>
        protected ArrayList getUploadItemList(bool referencedVariablesOnly)
        {
            ArrayList itemList = new ArrayList();
            ArrayList referencedVariables = new ArrayList();

            foreach (InstanceVariable v in devData.Variables)
            {
                Parameter par = parList.Items.GetItemByName(v.ID);
                if (par == null) continue;
                VvoTransaction vt = transactionsList.Items.GetItemByName((string)par.GetPropertyValue("TransactionName", "")) as VvoTransaction;
                if (vt == null) continue;

                // The rules below run in order, and later ones override earlier ones. Example: a
                // variable in a changed counter group is first included, but a firmware-version
                // mismatch or a non-empty BlockType then drops it; UploadException "1" always
                // drops it, and "2" drops it only on a reload.
                bool include = false;
                string group = (string)par.GetPropertyValue("ChangeCounterGroup", "");
                if (group != "")
                {
                    // A group missing from the counter list leaves include false here, so such a
                    // variable is read only when not loaded or listed as changed.
                    int ccIndex = changeCounters.IndexOf(new ChangeCounter(group));
                    if (ccIndex >= 0 && !((ChangeCounter)changeCounters[ccIndex]).IsEqual())
                        include = true;
                }
                else
                    include = true;
                // A variable that is not fully loaded is read whatever its counter says, unless a
                // later rule excludes it.
                if (v.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                    include = true;
                if (changedParameterList != null && changedParameterList.Contains(v.ID))
                    include = true;
                if (!par.CheckVersion(context.OnlineInfo.FirmwareVersion) || (string)par.GetPropertyValue("BlockType", "") != "")
                    include = false;
                ElementPropertyConst single = par.PropertyList.GetItemByName("UploadException") as ElementPropertyConst;
                if (single != null && (single.ConstValue == "1" || (changedParameterList != null && single.ConstValue == "2")))
                    include = false;
                if (!include) continue;

                // One index value per transaction index: references are looked up in devData with
                // no owning variable, enum indexes become 0, and constants keep their value. Each
                // referenced variable name is recorded once.
                int[] data = new int[vt.IndexList.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    VvoIndex ind = vt.IndexList[i];
                    if (ind is VvoIndexRef)
                    {
                        data[i] = (ind as VvoIndexRef).GetData(null, devData);
                        if (!referencedVariables.Contains((ind as VvoIndexRef).VariableReference))
                            referencedVariables.Add((ind as VvoIndexRef).VariableReference);
                    }
                    else if (ind is VvoIndexEnum)
                        data[i] = 0;
                    else
                        data[i] = (ind as VvoIndexConst).IndexValue;
                }
                // CommIndex is the count before adding, so included items are numbered 0, 1, 2
                // without gaps even when variables are skipped.
                itemList.Add(new upDownloadItem(itemList.Count, vt, data));
            }

            if (!referencedVariablesOnly)
                return itemList;

            // Keeps only items whose transaction content names a variable used as an index, and
            // renumbers their CommIndex from 0. Example: of items 0 to 4, if only 1 and 3 qualify
            // they become 0 and 1. The renumbering changes the same item objects.
            ArrayList refItemList = new ArrayList();
            foreach (upDownloadItem q in itemList)
            {
                for (int i = 0; i < q.LinkedTransaction.Content.Length; i++)
                {
                    if (referencedVariables.Contains(q.LinkedTransaction.Content[i].ParameterName))
                    {
                        q.CommIndex = refItemList.Count;
                        refItemList.Add(q);
                        // The break adds an item only once, even if several of its contents are
                        // referenced.
                        break;
                    }
                }
            }
            return refItemList;
        }

        /// <summary>
        /// Which block groups this device family reads; Met6xx reads all.
        /// </summary>
        protected virtual bool UploadBlockGroup(string blockType)
        {
            return true;
        }

        /// <summary>
        /// Adds the variables of one block when the block counter of its group changed, when
        /// a variable is not loaded, or when it was written by the preceding download.
        /// </summary>
        protected void addBlockItems(string blockType, Block block, ArrayList itemList)
        {
            int blockNo = block.BlockNoInt;
            bool blockChanged = false;
            // The counter name is "ChangeCounter" plus the block type with its first character
            // kept and the rest lowercased, e.g. "EB" gives "ChangeCounterEb". blockType needs at
            // least one character, since Substring(0, 1) throws on an empty string.
            int ccIndex = changeCounters.IndexOf(new ChangeCounter("ChangeCounter" + blockType.Substring(0, 1) + blockType.Substring(1).ToLower()));
            if (ccIndex >= 0 && !((ChangeCounter)changeCounters[ccIndex]).IsEqual())
                blockChanged = true;

            foreach (InstanceVariable v in block.Variables)
            {
                Parameter par = parList.Items.GetItemByName(v.ID);
                if (par == null) continue;
                VvoTransaction vt = transactionsList.Items.GetItemByName(par.TransactionName) as VvoTransaction;
                if (vt == null) continue;
                // Unlike standard variables, there is no per-variable counter group here, changed
                // entries must carry the block number, and UploadException "2" has no effect.
                bool include = blockChanged || v.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded
                    || (changedParameterList != null && changedParameterList.Contains(v.ID + ";" + blockNo));
                if (!par.CheckVersion(context.OnlineInfo.FirmwareVersion))
                    include = false;
                ElementPropertyConst single = par.PropertyList.GetItemByName("UploadException") as ElementPropertyConst;
                if (single != null && single.ConstValue == "1")
                    include = false;
                if (!include) continue;

                // Enum indexes take the block number here, and references are resolved against
                // this block's variable.
                int[] data = new int[vt.IndexList.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    VvoIndex ind = vt.IndexList[i];
                    if (ind is VvoIndexRef)
                        data[i] = (ind as VvoIndexRef).GetData(v, devData);
                    else if (ind is VvoIndexEnum)
                        data[i] = blockNo;
                    else
                        data[i] = (ind as VvoIndexConst).IndexValue;
                }
                upDownloadItem item = new upDownloadItem(itemList.Count, vt, blockType, blockNo, data);
                itemList.Add(item);
            }
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Only commStatus 0 returns the device name, and doneOk always sets that value.
            if (commStatus == 0)
            {
                CsrUpDownload specificData = new CsrUpDownload();
                specificData.DeviceName = deviceName;
                res.SpecificData = specificData;
            }
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// Returns the same instance the job wrote into, not a copy.
        /// </summary>
        public override InstanceVariables GetVariables()
        {
            return devData;
        }

        /// <summary>
        /// Reports a change after every upload, even one that read nothing.
        /// </summary>
        public override bool VariablesChanged
        {
            get { return true; }
        }
    }
}
