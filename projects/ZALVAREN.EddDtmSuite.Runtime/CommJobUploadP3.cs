/*
 * Runs one device upload as a polled state machine: each doJob call performs at most one step and
 * returns, so the state field carries the job between calls. It loads the device change counters
 * first, then checks the two unit values, then reads every standard parameter that needs it in a
 * single batch packet. After that it works through the optional special items (added electronics,
 * linearization table, false signal, false-echo blob, comparison curve), each through a helper or
 * sub-job that is driven until it reports done. The changeCounters list decides what is reloaded
 * and is written back into the variables at the end, and postReadActions is filled while the
 * upload list is built and run at that final step.
 */
using System;
using System.Diagnostics;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// Waiting states poll without blocking and stay in place until their packet or sub-job finishes.
  /// Any failure routes through doneError, which ends the job with Success false.
  /// </summary>
  public class CommJobUploadP3 : CommJob
  {
    /// <summary>
    /// The numeric value of each member is the step key given to progressData, so the order
    /// matters. notStarted is 0, so AddStep(1) maps to waitingBaseData, 3 to
    /// waitingReferencedParameters, 5 to waitingStandardParameter, 9 to waitingLinTable and 11 to
    /// waitingFalseSignal. Inserting or reordering members shifts those keys.
    /// </summary>
    private enum States
    {
      notStarted,
      waitingBaseData,
      referencedParameters,
      waitingReferencedParameters,

      standardParameter,
      waitingStandardParameter,

      addElectronics,
      waitaddElectronics,
      linTable,
      waitingLinTable,
      falseSignal,
      waitingFalseSignal,
      falseSignalCurveBlob,
      waitingFalseSignalCurveBlob,
      comparisonCurve,
      waitComparisonCurve,
      loadEventList,
      waitingLoadEventList,
      doneOK,
      doneError
    }

    States state = States.notStarted;

    /// <summary>
    /// Holds the status of the last finished packet, where 0 means success. GetSpecificData uses it
    /// to choose between a result object and error info.
    /// </summary>
    protected int commStatus = 0;
    /// <summary>
    /// Returned to the caller in CsrUpDownload when commStatus is 0.
    /// </summary>
    protected string deviceName = "";
    /// <summary>
    /// The packet currently in flight; a new one is created for each batch. Release frees it if the
    /// job is stopped.
    /// </summary>
    protected CommPacket comm = null;
    /// <summary>
    /// Filled by the change-counter loader in waitingBaseData. It is compared per group to decide
    /// which parameters and special items to reload, and it is copied into devData at doneOK.
    /// </summary>
    protected ChangeCounterArrayList changeCounters = new ChangeCounterArrayList();
    /// <summary>
    /// Items of the current batch; each item's CommIndex is the slot it was added under, which lets
    /// SetVariables read its value back from the same packet.
    /// </summary>
    protected ArrayList items = new ArrayList();
    /// <summary>
    /// Names of device functions to run after reading, collected without duplicates by
    /// getUploadItemList and invoked at doneOK.
    /// </summary>
    protected ArrayList postReadActions = new ArrayList();

    protected InstanceVariables devData = null;
    protected Parameters parList = null;
    protected Transactions transactionsList = null;
    protected DtmContext context = null;

    /// <summary>
    /// Special-item helpers, each created in its own state just before use and driven by repeated
    /// DoJob calls.
    /// </summary>
    protected SpecialCommFunctionLintableP3 lintab = null;
    protected SpecialCommFunctionChangeCounterP3 changeCounterLoader = null;
    protected SpecialCommFunctionAddElectronicsP3 addElectronics = null;
    CommJob loadFalseSignalP3 = null;
    CommJobEchoCurveStorage loadEchoCurveStorage = null;
    CommJobFalseEchoBlobP3 loadFalseEchoBlob = null;
    RequestEchoCurvesP3 requestfSCurve = null;
    protected CommJobEventListP3 loadEventListP3 = null;
    /// <summary>
    /// Captured in notStarted after the identity copy, so it holds the serial number from the
    /// connection info; it is handed to PostReadCheckSerialNumber at doneOK.
    /// </summary>
    protected string serialNumberOld = "";
    protected bool loadEchoCurveStorageRequest = false;
    protected bool loadFalseSignalCurveBlobRequest = false;

    public CommJobUploadP3(JobRequestData initData, NetCommWrapper commServer, 
      InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, 
      TextProvider dictionary) :
      base(initData, commServer, dictionary)
    {
      jobType = JobTypes.uploadGui;
      this.devData = devData;
      this.parList = parList;
      this.transactionsList = transactionsList;
      this.context = context;

      lintab = null;
      addElectronics = null;
      if (initData.SpecificData != null)
      {
        // A plain substring search rather than an XML parse: any SpecificData containing the token
        // sets the flag, and both flags can be set by one request. A flag alone does not load
        // anything; the item must also need an upload according to its change counters.
        if (initData.SpecificData.IndexOf("LoadComparisonCurve") >= 0) loadEchoCurveStorageRequest = true;
        if (initData.SpecificData.IndexOf("LoadFalseSignalCurveBlob") >= 0) loadFalseSignalCurveBlobRequest = true;
      }
    }

    protected override void doJob()
    {
      // Checked before any state step, so a release request ends the job even while a packet or
      // sub-job is still pending.
      if (this.releaseRequest)
      {
        state = CommJobUploadP3.States.doneError;
        lastError = "Canceled";
        this.Success = false;
        this.jobDone = true;
        return;
      }

      switch (state)
      {
        case States.notStarted:
          // Starts optimistic; failures are reported by moving to doneError, which clears it.
          this.Success = true;
          // getUploadItemList only appends, so the list is started fresh for this run.
          postReadActions = new ArrayList();
          // Progress starts at 10 percent. The weights 5, 1, 60, 10 and 10 go to the waiting
          // states numbered 1, 3, 5, 9 and 11, so the standard-parameter batch accounts for most
          // of the bar.
          progressData.StartPerc = 10;
          progressData.AddStep(1, 5, dictionary.Text("103") + ".");
          progressData.AddStep(3, 1, dictionary.Text("103") + "..");
          progressData.AddStep(5, 60, dictionary.Text("103") + "...");
          progressData.AddStep(9, 10, dictionary.Text("103") + " " + dictionary.Text("4204"));
          progressData.AddStep(11, 10, dictionary.Text("103") + " " + dictionary.Text("178"));

          // Called before CopyDataFromIdentInfo overwrites the Serialnumber variable with the
          // connected device's number.
          DtmMethodsBase.PrepareForChangedSerialnumber(devData, context.OnlineInfo.SerialNumber, context);

          // Identity fields come from the connection's identity info, not from a device read.
          CopyDataFromIdentInfo(devData, context);

          {
            // The loader is only constructed here; its work runs through DoJob calls in
            // waitingBaseData.
            changeCounterLoader = new SpecialCommFunctionChangeCounterP3(this.commServer, context, SpecialCommFunctions.CommFunctionOperations.upload,
              devData, parList, transactionsList);
            this.serialNumberOld = this.devData.GetVariable("Serialnumber").ValueStr;
            state = States.waitingBaseData;
          }
          break;

        case States.waitingBaseData:
          // Progress is computed from the loader's fraction before this call's DoJob advances it.
          progress = progressData.GetProgressInfo((int)state, changeCounterLoader.Progress, jobType);
          changeCounterLoader.DoJob();
          if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
          {
            if (changeCounterLoader.Success)
            {
              {
                // The loaded counters replace the list, and the consistency check runs against
                // them right away, while the variables still hold their stored state.
                changeCounters = changeCounterLoader.ChangeCounterList;
                checkChangeCounterAfterDownload();
              }
              changeCounterLoader.SetModificationDate(devData);
              state = States.referencedParameters;
            }
            else
            {
              // Errors are formatted as "E", the status, a newline, then the text; for example,
              // status 5 gives "E5" on the first line.
              lastError = "E" + changeCounterLoader.CommStatus + "\n" + changeCounterLoader.ErrorMessage;
              state = CommJobUploadP3.States.doneError;
            }
          }
          break;

        case States.referencedParameters:
          {
            // The device-data read is skipped only when the customer-parameter counter matches and
            // both unit variables are already fully loaded; otherwise the units are read again.
            ChangeCounter cc = changeCounters.GetItem("ChangeCounterCustomerParameter");
            if (cc.IsEqual() && devData.GetVariable("DeviceUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded &&
              devData.GetVariable("TemperatureUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
            {
              state = States.standardParameter;
            }
            else
            {
              comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
              // One packet reads the DeviceData structure, whose index depends on the device type,
              // into slot 1.
              comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.DeviceData, context.DeviceTypeId));
              state = States.waitingReferencedParameters;
            }
          }
          break;

        case States.waitingReferencedParameters:
          progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
          if (comm.PollAsync())
          {
            commStatus = comm.GetCommStatus();
            if (commStatus == 0)
            {
              // Only the first two UWORD fields of the structure are decoded: the physical unit
              // and the temperature unit.
              CommPacket.VvoStructElement[] struc = new ZALVAREN.EddDtmSuite.Runtime.CommPacket.VvoStructElement[2];
              struc[0] = new CommPacket.VvoStructElement("unitPhys", "UWORD");
              struc[1] = new CommPacket.VvoStructElement("unitTemp", "UWORD");
              comm.GetDataStructG3(1, ref struc);

              {
                bool changed=false;
                // If either unit differs from the stored value, every counter's CounterInstance is
                // set to -1, the value this code uses to mark it invalid. That makes the counter
                // comparisons in getUploadItemList see every group as changed.
                changed = (devData.GetVariable("DeviceUnit").ValueInt != struc[0].GetDataUInt16);
                changed |= (devData.GetVariable("TemperatureUnit").ValueInt != struc[1].GetDataUInt16);
                if (changed)
                {
                  for (int i = 0; i < changeCounters.Count; i++)
                  {
                    ChangeCounter cc = changeCounters[i] as ChangeCounter;
                    cc.CounterInstance = -1; // invalid
                  }
                }
                state = States.standardParameter;
              }
            }
            else
            {
              lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
              state = CommJobUploadP3.States.doneError;
            }
          }
          break;
        #region // upload non-special items
        case States.standardParameter:
          {
            // All parameters that need reading go into one packet; a retry comes back here and
            // rebuilds both the item list and the packet.
            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
            items = getUploadItemList();
            for (int i = 0; i < items.Count; i++)
            {
              upDownloadItemP3 ui = items[i] as upDownloadItemP3;
              VvoG3Transaction trans = ui.LinkedTransaction;
              // SubIndex 0 addresses the whole transaction; any other value addresses a single
              // sub-element of it.
              if (ui.SubIndex == 0) comm.AddParameterG3(ui.CommIndex, trans.Index);
              else comm.AddParameterG3(ui.CommIndex, trans.Index, ui.SubIndex);
            }
            state = States.waitingStandardParameter;
          }
          break;

        case States.waitingStandardParameter:
          progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
          if (comm.PollAsync())
          {
            commStatus = comm.GetCommStatus();
            // Status 1 is accepted together with 0, and the values are still stored into the
            // variables in that case.
            if (commStatus == 0 ||
                commStatus == 1)
            {
              for (int i = 0; i < items.Count; i++)
              {
                upDownloadItemP3 ui = items[i] as upDownloadItemP3;
                ui.SetVariables(comm, devData, context, dictionary, parList);
              }
              // special items following
              state = States.addElectronics;
            }
            else
            {
              lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
              // The retry manager decides from the failed packet whether to try again; if not, the
              // error stays in lastError.
              if (retryManager.RetryCheck(comm)) state = States.standardParameter;
              else state = CommJobUploadP3.States.doneError;
            }
          }
          break;
        #endregion
        case States.addElectronics:
          // The helper decides for itself whether an upload is needed; null is passed where the
          // other helpers take the change counters.
          addElectronics = new SpecialCommFunctionAddElectronicsP3(
                commServer, context, SpecialCommFunctions.CommFunctionOperations.upload,
                devData);

          if (addElectronics.UploadRequired(null))
          {
            state = States.waitaddElectronics;
          }
          else
          {
            state = States.linTable;
          }
          break;

        case States.waitaddElectronics:
          // The helper's success is not checked here; the job moves on to the linearization table
          // once it reports done.
          addElectronics.DoJob();
          if (addElectronics.CommFunctionState == CommJob.JobStates.done)
          {
            state = States.linTable;
          }
          break;

        case States.linTable:
          // The helper works on the current LinTabX and LinTabY arrays, which must exist and be
          // InstanceVariableArray instances for the casts to hold.
          lintab = new SpecialCommFunctionLintableP3(this.commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, 128,
            (InstanceVariableArray)devData.Variables["LinTabX"], (InstanceVariableArray)devData.Variables["LinTabY"], dictionary);

          if (lintab.UploadRequired(changeCounters, null))
          {
            this.state = States.waitingLinTable;
          }
          else
          {
            this.state = States.falseSignal;
          }
          break;

        case States.waitingLinTable:
          progress = progressData.GetProgressInfo((int)state, lintab.Progress, jobType);

          lintab.DoJob();
          if (lintab.CommFunctionState == CommJob.JobStates.done)
          {
            if (lintab.Success)
            {
              // The variables are replaced by the arrays the helper built, not updated in place.
              devData.Variables["LinTabX"] = lintab.GetTableX();
              devData.Variables["LinTabY"] = lintab.GetTableY();
              state = States.falseSignal;
            }
            else
            {
              // Unlike the packet errors, this message carries no "E" status prefix.
              lastError = lintab.ErrorMessage;
              state = CommJobUploadP3.States.doneError;
            }
          }
          break;
        case States.falseSignal:
          // The false-signal sub-job receives its options as serialized XML in SpecificData, with
          // FalseSignalUpload set.
          requestfSCurve = new RequestEchoCurvesP3();
          requestfSCurve.FalseSignalUpload = true;
          JobRequestData requestDataTemp = new JobRequestData();
          requestDataTemp.JobType = Runtime.CommJob.JobTypes.falseSignal;
          requestDataTemp.SpecificData = requestfSCurve.SerializeXml();
          {
            // Only descriptions that define a FalseSignal variable take this path. It is loaded
            // when the counters call for it or when the variable is marked invalidModified.
            if (devData.GetVariable("FalseSignal") != null)
            {
              loadFalseSignalP3 = new CommJobEchoP3(requestDataTemp, commServer, devData, context,
                  parList, transactionsList, dictionary);
              if (loadFalseSignalP3.UploadRequired(changeCounters) || devData.GetVariable("FalseSignal").Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
                this.state = CommJobUploadP3.States.waitingFalseSignal;
              else this.state = CommJobUploadP3.States.falseSignalCurveBlob;
            }
            else this.state = CommJobUploadP3.States.falseSignalCurveBlob;
          }
          break;

        case States.waitingFalseSignal:
          // Sub-jobs give no fraction here, so a fixed half of the step is shown while they run.
          progress = progressData.GetProgressInfo((int)state, 0.5, jobType);

          {
            loadFalseSignalP3.DoJob();
            // The sub-job's result is not examined; the sequence continues once it is done.
            if (loadFalseSignalP3.JobState == CommJob.JobStates.done)
              this.state = CommJobUploadP3.States.falseSignalCurveBlob;
          }
          break;

        case States.falseSignalCurveBlob:
          {
            // The function set for the context's namespace must be a P3Functions, or the cast
            // throws.
            P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary);
            if (functions.FalseEchoCurveStorageAvailable(argument))
            {
              RequestEchoCurvesP3 requestfScurveBlob = new RequestEchoCurvesP3();
              requestfScurveBlob.FalseSignalUpload = true;
              JobRequestData requestDataTempfScurveBlob = new JobRequestData();
              requestDataTempfScurveBlob.JobType = CommJob.JobTypes.falseSignalCurveBlob;
              requestDataTempfScurveBlob.SpecificData = requestfScurveBlob.SerializeXml();

              loadFalseEchoBlob = new CommJobFalseEchoBlobP3(requestDataTempfScurveBlob, commServer, devData,
                parList, transactionsList, context, dictionary);

              // This needs both a change-counter reason and the explicit LoadFalseSignalCurveBlob
              // request from the constructor.
              if (loadFalseEchoBlob.UploadRequired(changeCounters) && loadFalseSignalCurveBlobRequest)
              {
                this.state = CommJobUploadP3.States.waitingFalseSignalCurveBlob;
              }
              else this.state = CommJobUploadP3.States.comparisonCurve;
            }
            else this.state = CommJobUploadP3.States.comparisonCurve;
          }
          break;

        case States.waitingFalseSignalCurveBlob:
          progress = progressData.GetProgressInfo((int)state, 0.5, jobType);

          {
            loadFalseEchoBlob.DoJob();
            if (loadFalseEchoBlob.JobState == CommJob.JobStates.done)
            {
              this.state = CommJobUploadP3.States.comparisonCurve;
              // A failure here is logged through errorLogger and does not stop the upload.
              string lasterror = loadFalseEchoBlob.GetLastError();
              if (lasterror != "") errorLogger.Add(lasterror);
            }
          }
          break;

        case States.comparisonCurve:
          {
            P3Functions functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary);
            if (functions.EchoCurveStorageAvailable(argument))
            {
              JobRequestData requestDataStorage = new JobRequestData();
              requestDataStorage.JobType = Runtime.CommJob.JobTypes.echoCurveStorage;
              // The comparison curve is always requested with this fixed selection, and it loads
              // only when LoadComparisonCurve was requested and the counters require it.
              requestDataStorage.SpecificData = @"<EchoCurveStorage selection=""LoadComparisonCurve""/>";
              loadEchoCurveStorage = new CommJobEchoCurveStorage(requestDataStorage, commServer, devData,
                  parList, transactionsList, context, dictionary);

              if (loadEchoCurveStorage.UploadRequired(changeCounters) && loadEchoCurveStorageRequest)
              {
                this.state = CommJobUploadP3.States.waitComparisonCurve;
              }
              else this.state = CommJobUploadP3.States.doneOK;
            }
            else this.state = CommJobUploadP3.States.doneOK;
          }
          break;

        case States.waitComparisonCurve:
          progress = progressData.GetProgressInfo((int)state, 0.5, jobType);

          {
            loadEchoCurveStorage.DoJob();
            if (loadEchoCurveStorage.JobState == CommJob.JobStates.done)
            {
              this.Success = loadEchoCurveStorage.Success;
              if (!Success) this.state = CommJobUploadP3.States.doneOK;
              else this.state = CommJobUploadP3.States.doneOK;
            }
          }
          break;

        case States.doneOK:
          {
            // Post-read actions run first, then the serial-number check, and only then are the
            // counters and modified flags settled.
            DtmMethodsBase dm = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            for (int i = 0; i < postReadActions.Count; i++)
              dm.InvokeFunction((string)postReadActions[i], new DtmMethodArgument(devData, context, dictionary, 0), null);
            dm.PostReadCheckSerialNumber(serialNumberOld, new DtmMethodArgument(devData, context, dictionary));

            string parname_s = ((P3Functions)dm).GetParNameEchoStorageComparisonEchoCurveTime_s();

            // Each counter's device value is stored in the variable of the same name and marked
            // loaded, so the next upload finds the groups equal and skips them.
            for (int i = 0; i < changeCounters.Count; i++)
            {
              ChangeCounter cc = changeCounters[i] as ChangeCounter;
              devData.GetVariable(cc.Name).ValueLong = cc.CounterDevice;
              devData.GetVariable(cc.Name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
            // Clears modification marks only after every value of this upload has been written.
            devData.ResetModified();
            this.Success = true;
            progress = new ProgressInfo(jobType, "", 100, false);
            this.jobDone = true;
          }
          break;

        case States.doneError:
          this.Success = false;
          // The bar is set to 100 on failure as well, so the caller sees the job as finished.
          progress = new ProgressInfo(jobType, "", 100, false);
          this.jobDone = true;
          break;
      }
    }

    /// <summary>
    /// Only the linearization helper and the current packet are stopped here.
    /// </summary>
    public override void Release()
    {
      if (lintab != null) lintab.Cancel();
      if (this.comm != null) comm.Release();
    }

    /// <summary>
    /// On success the caller gets a CsrUpDownload with the device name; otherwise it gets the
    /// numeric status and lastError.
    /// </summary>
    public override void GetSpecificData(ref CommServiceResult res)
    {
      if (commStatus == 0)
      {
        CsrUpDownload csr = new CsrUpDownload();
        csr.DeviceName = deviceName;
        res.SpecificData = csr;
      }
      else
        res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), this.lastError);
    }

    public override InstanceVariables GetVariables()
    {
      return this.devData;
    }

    /// <summary>
    /// Always true, so callers treat the variables as changed after every upload.
    /// </summary>
    public override bool VariablesChanged
    {
      get { return true; }
    }

    /// <summary>
    /// Builds the batch for the standard-parameter packet. A parameter is uploaded if its
    /// change-counter group exists and is unequal, or if it has no group and is not fully loaded,
    /// or in either case if its variable is not fully loaded. The firmware version check or a
    /// non-"0" UploadException can still veto it. Parameters sharing a transaction produce one
    /// item, so CommIndex counts 0, 1, 2 over distinct transactions only.
    /// </summary>
    protected ArrayList getUploadItemList()
    {
      int varIndex = 0;
      ArrayList itmlst = new ArrayList();
      ArrayList lintabVars = new ArrayList();
      foreach (InstanceVariable var in devData.Variables)
      {
        // Variables are matched to parameters by ID; variables without a parameter entry are
        // ignored.
        ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter parItem = parList.Items.GetItemByName(var.ID);
        string debugstring = "";
        if (parItem != null)
        {
          Transaction trans = transactionsList.Items.GetItemByName(parItem.TransactionName);

          // Only VvoG3 transactions that are used by the DTM can be read in the batch.
          if (trans != null && trans is VvoG3Transaction && trans.UsedByDtm)
          {
            bool doUpload = false;

            // compare change counter
            string changeCounterGroup = (string)parItem.GetPropertyValue("ChangeCounterGroup", "");
            if (changeCounterGroup != "")
            {
              // The group is looked up by building a counter with that name; an unknown group
              // gives -1 and triggers nothing here.
              int changeCounterIndex = changeCounters.IndexOf(new ChangeCounter(changeCounterGroup));
              if (changeCounterIndex >= 0 && (changeCounters[changeCounterIndex] as ChangeCounter).IsEqual() == false)
              {
                debugstring = "Upload required for parameter " + parItem.Name + " -->CC";
                doUpload = true;
              }
            }
            else
            {
              if (var.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
              {
                debugstring = "Upload required for parameter " + parItem.Name + " -->CC==null";
                doUpload = true;
              }
            }
            // compare variable state
            if (var.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
            {
              debugstring += "Upload required for parameter " + parItem.Name + " -->state";
              doUpload = true;
            }
            // A parameter not valid for the connected firmware version is never read, even when
            // its counter or status calls for it.
            if (!parItem.CheckVersion(context.OnlineInfo.FirmwareVersion)) doUpload = false;
            if (doUpload)
            {
              ElementPropertyConst ep = (ElementPropertyConst)parItem.PropertyList.GetItemByName("UploadException");
              if (ep != null && ep.ConstValue != "0") doUpload = false;
            }
            VvoG3Transaction trans3 = trans as VvoG3Transaction;
            if (doUpload)
            {
              Debug.Assert(trans3 != null, "Wrong Transaction for:" + parItem.Name);
              // When a transaction already has an item, only the post-read action is added for
              // this parameter.
              upDownloadItemP3 ui = upDownloadItemP3.FindUiItem(trans3, itmlst);
              if (ui == null)
              {
                ui = new upDownloadItemP3(varIndex, trans3, null, context.OnlineInfo.Vvo3ParameterVersion);
                itmlst.Add(ui);
                varIndex++;
              }
              // Actions are collected only for parameters that are actually read, and each name is
              // kept once.
              string postreadaction = (string)parItem.GetPropertyValue("PostReadAction", "");
              if (postreadaction != "" && !postReadActions.Contains(postreadaction)) postReadActions.Add(postreadaction);
            }
          }
        }
      }

      return itmlst;
    }

    /// <summary>
    /// A diagnostic check only: it writes to the debug output each counter whose stored value
    /// differs from the device value while its variable is marked invalidModified. It does not
    /// change any state.
    /// </summary>
    protected void checkChangeCounterAfterDownload()
    {
      bool changeCounterOK = true;
      if (changeCounterOK)
      {
        string debugstring = "ChangeCounter Check after download";
        for (int i = 0; i < changeCounters.Count; i++)
        {
          ChangeCounter cc = changeCounters[i] as ChangeCounter;
          if (cc.CounterInstance != cc.CounterDevice && devData.GetVariable(cc.Name).Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
          {
            debugstring += "\n CC: " + cc.Name + " expected: " + cc.CounterInstance + " actual: " + cc.CounterDevice;
            changeCounterOK = false;
          }
        }
        if (!changeCounterOK) Debug.WriteLine(debugstring, context.OnlineInfo.DeviceName);
      }
    }

    /// <summary>
    /// Fills the identity variables from the connection info and marks each one loaded. Variables
    /// read without a null check must exist in every description. Several pairs take the same
    /// source: BusTypeId and FieldbusType, MeasurementPrinciple and DeviceType, DeviceRev and
    /// DeviceRevision.
    /// </summary>
    internal static void CopyDataFromIdentInfo(InstanceVariables variables, DtmContext context)
    {

      variables.GetVariable("FirmwareVersion").ValueStr = context.OnlineInfo.FirmwareVersion.ToString();
      variables.GetVariable("FirmwareVersion").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      // Only the status is set here; no value is assigned to SubDeviceType.
      variables.GetVariable("SubDeviceType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

      if (variables.GetVariable("ApprovalSil") != null)
      {
        variables.GetVariable("ApprovalSil").ValueInt = context.OnlineInfo.SilDevice;
        variables.GetVariable("ApprovalSil").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }
      if (variables.GetVariable("ApprovalWhg") != null)
      {
        variables.GetVariable("ApprovalWhg").ValueInt = context.OnlineInfo.WhgDevice;
        variables.GetVariable("ApprovalWhg").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }

      variables.GetVariable("DeviceName").ValueStr = context.OnlineInfo.DeviceName;
      variables.GetVariable("DeviceName").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

      variables.GetVariable("Serialnumber").ValueStr = context.OnlineInfo.SerialNumber;
      variables.GetVariable("Serialnumber").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

      variables.GetVariable("DeviceTypeId").ValueStr = context.OnlineInfo.FieldbusDeviceId;
      variables.GetVariable("DeviceTypeId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      variables.GetVariable("ManufacturerId").ValueStr = context.OnlineInfo.FieldbusMfrId;
      variables.GetVariable("ManufacturerId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

      if (variables.GetVariable("BusTypeId") != null)
      {
        variables.GetVariable("BusTypeId").ValueInt = context.OnlineInfo.P3BusTypeId;
        variables.GetVariable("BusTypeId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }
      if (variables.GetVariable("FieldbusType") != null)
      {
        variables.GetVariable("FieldbusType").ValueInt = context.OnlineInfo.P3BusTypeId;
        variables.GetVariable("FieldbusType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }

      if (variables.GetVariable("MeasurementPrinciple") != null)
      {
        variables.GetVariable("MeasurementPrinciple").ValueInt = context.OnlineInfo.P3MeasurementPrinciple;
        variables.GetVariable("MeasurementPrinciple").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }

      // Dtm_Old
      if (variables.GetVariable("DeviceType") != null)
      {
        variables.GetVariable("DeviceType").ValueInt = context.OnlineInfo.P3MeasurementPrinciple;
        variables.GetVariable("DeviceType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }

      // DTM_ID takes its value from the SubDeviceType field of the identity info.
      variables.GetVariable("DTM_ID").ValueStr = context.OnlineInfo.SubDeviceType;
      variables.GetVariable("DTM_ID").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      if (variables.GetVariable("DeviceRev") != null)
      {
        variables.GetVariable("DeviceRev").ValueInt = context.OnlineInfo.P3DeviceRev;
        variables.GetVariable("DeviceRev").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }

      if (variables.GetVariable("DeviceRevision") != null)
      {
        variables.GetVariable("DeviceRevision").ValueInt = context.OnlineInfo.P3DeviceRev;
        variables.GetVariable("DeviceRevision").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }

      // The boolean is stored as 1 for true and 0 for false.
      variables.GetVariable("IsSpareElectronics").ValueInt = context.OnlineInfo.IsSpareElectronics == true ? 1 : 0;
      variables.GetVariable("IsSpareElectronics").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
    }


  }
}
