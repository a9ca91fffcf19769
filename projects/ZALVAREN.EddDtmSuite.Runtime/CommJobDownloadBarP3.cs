/*
 * Runs a device parameter download as a state machine that advances one step each time doJob is
 * called, until jobDone is set. It first uploads the change counters and keeps their values as a
 * baseline. Then, depending on the SIL checks, it changes slave activation, runs pre-download
 * actions, writes the standard parameters in one packet, downloads the LinTab and SensLinTab
 * tables and, for PB devices, changes the device address. While the parameters are written it
 * predicts how far each change counter group should rise. Before reloading it stores those
 * predictions in devData and runs the post-write actions, then ends with a full or page-limited
 * upload whose result replaces devData. Sub-jobs are created in one state and polled in the next,
 * so each waiting state relies on the object its preceding state stored.
 */
using System;
using System.Collections;
using System.Xml;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SpecialCommFunctions;
using ZALVAREN.EddDtmSuite.Runtime.Text;


namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// Uses inherited fields (comm, items, changeCounters, lastError, progressData and others) and
  /// defines only its own step sequence in doJob.
  /// </summary>
  public class CommJobDownloadBarP3 : CommJobDownloadP3
  {

    /// <summary>
    /// Each action state creates or checks a sub-job and picks the next state, and the matching
    /// waiting state polls that sub-job on every call. The numeric values double as progress-step
    /// keys through (int) casts.
    /// </summary>
    enum States
    {
      notStarted,
      changeSlaveActivation,
      waitChangeSlaveActivation,
      initBaseData,
      waitingBaseData,
      preDownloadActions,
      waitingPreDownloadActions,
      standardParameter,
      waitingStandardParameter,
      linTable,
      waitingLinTable,
      linTableDif,
      waitingLinTableDif,
      changeDeviceAddress,
      waitChangeDeviceAddress,
      reload,
      waitingReloadChangeCounter,
      waitingReload,
      modificationDate,
      waitingModificationDate,
      doneOk,
      doneError,
    };

    /// <summary>
    /// Current step; it starts at notStarted and is changed only inside doJob.
    /// </summary>
    States state = States.notStarted;

    /// <summary>
    /// Slave activation sub-job, created in changeSlaveActivation and polled in
    /// waitChangeSlaveActivation.
    /// </summary>
    protected CommJobSlaveActivation slaveActivation;
    
    /// <summary>
    /// Sub-function for the SensLinTab tables; it stays null until linTableDif creates it.
    /// </summary>
    protected SpecialCommFunctionSensLintableP3 sensLintab;

    /// <summary>
    /// Pre-download sub-function, created in preDownloadActions and polled in
    /// waitingPreDownloadActions; null before that.
    /// </summary>
    SpecialCommFunctionPreDownloadBarP3 specialPreDownloads;

    #region construction
    /// <summary>
    /// Passes all arguments to the base constructor, then sets the download job type and resets the
    /// working collections, so the job starts with empty items and post-write actions and no table
    /// sub-functions.
    /// </summary>
    public CommJobDownloadBarP3(JobRequestData initData, NetCommWrapper commServer,
      InstanceVariables devData, Parameters parList, Transactions transactionsList, 
      DtmContext context, TextProvider dictionary, InstanceVariables onlineData, bool downloadOnlyChangedParameter)
      : base(initData, commServer, devData, parList, transactionsList, context, dictionary, onlineData, downloadOnlyChangedParameter)
    {
      jobType = JobTypes.downloadGui;

      this.devData = devData;
      this.parList = parList;
      this.transactionsList = transactionsList;
      this.context = context;
      this.onlineData = onlineData;
      this.downloadOnlyChangedParameter = downloadOnlyChangedParameter;

      deviceName = "";

      postWriteActions = new ArrayList();

      changeCounter = new int[5];
      lintab = null;
      sensLintab = null;
      items = new ArrayList();

      // SpecificData carries the serialised DownloadRequestInfo; its page list feeds the
      // non-synchronised reload and its mode flag picks the reload type.
      DownloadRequestInfo downloadRequest =
        DownloadRequestInfo.DeSerialize(initData.SpecificData);

      pageParameterList = downloadRequest.PageParameterList;
      synchronizedMode = downloadRequest.SynchronizedMode;
    }

    #endregion construction

    #region properties
    /// <summary>
    /// Exposes the mode read from the request: true selects the full upload after the download,
    /// false the page-limited one.
    /// </summary>
    public bool SynchronizedMode
    {
      get
      {
        return synchronizedMode;
      }
    }


    #endregion

    #region jobloop
    protected override void doJob()
    {
      // The release request is checked before any state, so a cancel ends the job on the next call
      // even while a sub-job is running; that sub-job is not polled again from here.
      if (releaseRequest == true)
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

          // Progress starts at 10 percent and five weighted steps follow (5+30+30+5+10 = 80), each
          // keyed by the waiting state that reports it.
          progressData.StartPerc = 10;
          progressData.AddStep((int)States.waitingPreDownloadActions, 5, dictionary.Text("author_sId_69")); // "Load Base Data";
          progressData.AddStep((int)States.waitingStandardParameter, 30, dictionary.Text("author_sId_69")); // "Load Base Data";
          progressData.AddStep((int)States.waitingLinTable, 30, dictionary.Text("author_sId_70")); // "Write Parameter";
          progressData.AddStep((int)States.waitChangeDeviceAddress, 5, dictionary.Text("author_sId_69")); // "Load Base Data";
          progressData.AddStep((int)States.waitingReload, 10, dictionary.Text("103"));

          //load ChangeCounter groups
          changeCounterLoader = new SpecialCommFunctionChangeCounterP3(commServer, context, 
            SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList);

          // continue with next state
          state = States.waitingBaseData;
          // The loader is first polled on the next call.
          return;
          
       
        case States.waitingBaseData:
          // Polled on each call; Success and the counter list are read only once its state is
          // done.
          changeCounterLoader.DoJob();

          if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
          {
            P3Functions dtmFunctions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            if (changeCounterLoader.Success == true)
            {
              // Each counter's expected value starts at the value just read, so a group with no
              // changed parameters predicts no change.
              changeCounters = changeCounterLoader.ChangeCounterList;

              for (int i = 0; i < changeCounters.Count; i++)
              {
                ChangeCounter cc = changeCounters[i] as ChangeCounter;
                cc.ExpectedAfterDownload = cc.CounterInstance;
              }

              // If the SIL check passes, the full download path follows. Otherwise the user
              // question decides: yes skips all writes and goes straight to reload, no ends the
              // job in error.
              if (dtmFunctions.CheckSilDownload(new DtmMethodArgument(devData, context, dictionary)))
                state = States.changeSlaveActivation;
              else
                if (SilFunctions.SilDownloadQuestion(new DtmMethodArgument(devData, context, dictionary)) == true)
                  state = States.reload;
                else
                  state = States.doneError;
            }
            else
            {
              // Error text is "E" plus the comm status, a newline and the loader's message; a
              // status of 5, for example, gives "E5" on the first line.
              lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
              state = States.doneError;
            }
          }
          break;
        //---------------------------------------------------------------------------

        case States.changeSlaveActivation:
          // check master and slave, change slaves
          JobRequestData slaveActivationInitData = new JobRequestData();
          slaveActivationInitData.BlockingGui = true;
          slaveActivationInitData.SendFdtOnProgress = false;
          slaveActivationInitData.JobType = CommJob.JobTypes.slaveActivation;
          slaveActivationInitData.GuiId = "unknown";

          XmlDocument doc = new XmlDocument();
          // The request is a single element such as <SlaveActivation activation="1" reload="0"/>,
          // with activation copied from SensorSystemConfig_IsSlaveActive.
          doc.LoadXml("<SlaveActivation/>");
          XmlElement elem = (XmlElement)doc.SelectSingleNode("SlaveActivation");
          elem.SetAttribute("activation", devData.Variables["SensorSystemConfig_IsSlaveActive"].ValueStr);
          elem.SetAttribute("reload", "0");
          string xml = doc.InnerXml.ToString();
          slaveActivationInitData.SpecificData = xml;

          slaveActivation = new CommJobSlaveActivation(slaveActivationInitData, commServer, devData,
            parList, transactionsList, context, dictionary);

          // The sub-job is polled only when it reports that activation must change; otherwise it
          // is dropped and the download continues.
          if (slaveActivation.ActivationRequired())
            state = States.waitChangeSlaveActivation;
          else
            state = States.preDownloadActions;

          break;

        //--------------------------------------------------------------------------------
        case States.waitChangeSlaveActivation:
          // Progress is reported with a fixed fraction of 0.5 because the sub-job's own progress
          // is not read.
          progress = progressData.GetProgressInfo((int)state, 0.5, this.jobType);

          slaveActivation.DoJob();
          // Both outcomes lead to the pre-download actions, so a failed slave activation does not
          // stop the download and leaves no error text.
          if (slaveActivation.JobState == CommJob.JobStates.done)
            if (slaveActivation.Success == true)
              state = States.preDownloadActions;
            else
              state = States.preDownloadActions;

          break;
        //---------------------------------------------------------------------------
        case States.preDownloadActions:

          //special pre downloads
          specialPreDownloads = new SpecialCommFunctionPreDownloadBarP3(commServer, context,
            SpecialCommFunctions.CommFunctionOperations.download, devData, dictionary, transactionsList);

          // The check receives the counters read at the start; when it returns false the
          // pre-download sub-function is never run.
          if (specialPreDownloads.DownloadRequired(changeCounters) == true)
            state = States.waitingPreDownloadActions;
          else
            state = States.standardParameter;

          break;
        //-----------------------------------------------------------
        case States.waitingPreDownloadActions:
          specialPreDownloads.DoJob();

          if (specialPreDownloads.CommFunctionState == CommJob.JobStates.done)
          {
            // The sub-function's result is copied into Success; on false its message becomes
            // lastError.
            Success = specialPreDownloads.Success;

            if (Success == false)
            {
              lastError = specialPreDownloads.ErrorMessage;
              state = States.doneError;
            }
            else
              state = States.standardParameter;
          }
          break;

        //---------------------------------------------------------------------------
        // write standard parameter
        case States.standardParameter:
          // All standard parameters go into this single packet, which waitingStandardParameter
          // polls until it completes.
          comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

          items = getDownloadItemList();

          for (int i = 0; i < items.Count; ++i)
          {
            upDownloadItemP3 actItem = items[i] as upDownloadItemP3;
            VvoG3Transaction actTransaction = actItem.LinkedTransaction;

            // CommIndex records the item's slot in the packet, and the status check after the
            // transfer reads the per-parameter result through it.
            actItem.CommIndex = i;

            // Sub-index 0 adds the whole transaction; any other value adds only that sub-index.
            if (actItem.SubIndex == 0)
              comm.AddParameterG3(actItem.CommIndex, actTransaction.Index);
            else
              comm.AddParameterG3(actItem.CommIndex, actTransaction.Index, actItem.SubIndex);

            actItem.SetDownloadData(comm, devData);

            //check, if parameter belongs to changecountergroup

            foreach (upDownloadItemP3.ContentInfo actContentInfo in actItem.ParameterContentInfo)
            {
              Parameter actParameter = parList.Items.GetItemByName(actContentInfo.ParameterName);
              // Parameters without a ChangeCounterGroup property get "" and are not counted.
              string changeCounterGroup = (string)actParameter.GetPropertyValue("ChangeCounterGroup", "");

              if (changeCounterGroup != "")
              {
                ChangeCounter changeCounter = changeCounters.GetItem(changeCounterGroup);

                if (changeCounter != null)
                {
                  InstanceVariable ivActParameter = onlineData.GetVariable(actContentInfo.ParameterName);

                  if (ivActParameter != null)
                  {
                    // Only a value that differs from the online copy raises the prediction; a
                    // parameter missing from onlineData never does.
                    if (actContentInfo.Value != ivActParameter.ValueStr)
                    {
                      changeCounter.ExpectedAfterDownload = changeCounter.ExpectedAfterDownload + 1;
                      // The break leaves the item's content loop, so an item adds at most one to
                      // one group. If two of its parameters in group A change, A's expected value
                      // goes from 7 to 8, not 9, and later parameters of other groups in the same
                      // item are not checked.
                      break;
                    }
                  }
                }
                else
                  System.Diagnostics.Debug.WriteLine("Unknown ChangeCounter " + changeCounterGroup);
              }
            }
          }

          state = States.waitingStandardParameter;
          break;
        //-----------------------------------------------------------
        case States.waitingStandardParameter:
          progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);

          // PollAsync returns true once the transfer has finished; until then only progress is
          // updated.
          if (comm.PollAsync() == true)
          {
            commStatus = comm.GetCommStatus();

            // A VVO error code still counts as a completed download: the failing items are logged,
            // and the job goes on to the tables with Success set.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK || commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
            {
              if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
              {
                for (int i = 0; i < items.Count; ++i)
                {
                  upDownloadItemP3 actItem = items[i] as upDownloadItemP3;

                  // modified to display a fail msg, if a Baustein returns with a wrong commapcket status
                  // because the function DataArrived() of all download items is not called anymore
                  // -> but the commStatus tells a warning (0x35)
                  if ((comm.GetParameterStatus(actItem.CommIndex) != (int)NetCommWrapper.VVOCommState.OK)
                    && (actItem.DownloadException != "2"))
                  {
                    // Items whose DownloadException is "2" are skipped, and an empty error text
                    // adds nothing to the log.
                    string errInfo = actItem.GetErrorInfo(comm, parList, context, devData, dictionary, transactionsList);

                    if (errInfo != "")
                      errorLogger.Add(errInfo);
                  }
                }
              }
              else
                for (int i = 0; i < items.Count; ++i)
                {
                  // Only a plain OK status marks the written variables allDataLoaded; after a VVO
                  // error code they keep their status.
                  upDownloadItemP3 actItem = items[i] as upDownloadItemP3;

                  for (int j = 0; j < actItem.ParameterContentInfo.Length; j++)
                  {
                    InstanceVariable iv = devData.GetVariable(actItem.ParameterContentInfo[j].ParameterName);

                    if (iv != null)
                      iv.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                  }
                }

              state = States.linTable;
              Success = true;

            }
            else
            {
              // Any other status ends the job with "E", the status, a newline and the packet's
              // error text.
              lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
              state = States.doneError;
            }
          }

          break;

        //-------------------------------------------------------------------------------

        case States.linTable:
          // The table sub-function gets the LinTabX and LinTabY arrays from devData, and
          // DownloadRequired with the change counters decides whether it runs at all.
          lintab = new SpecialCommFunctionLintableP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.download,
            128, (InstanceVariableArray)devData.Variables["LinTabX"], (InstanceVariableArray)devData.Variables["LinTabY"],dictionary);

          if (lintab.DownloadRequired(changeCounters) == true)
            state = States.waitingLinTable;
          else
            state = States.linTableDif;

          break;
        //------------------------
        case States.waitingLinTable:
          progress = progressData.GetProgressInfo((int)state, lintab.Progress, jobType);
          lintab.DoJob();

          if (lintab.CommFunctionState == CommJob.JobStates.done)
            if (lintab.Success == true)
              state = States.linTableDif;
            else
            {
              lastError = lintab.ErrorMessage;
              state = States.doneError;
            }
          break;

        //-----------------------------------------------------------
        
        case States.linTableDif:

          sensLintab = new SpecialCommFunctionSensLintableP3(commServer, context, SpecialCommFunctions.CommFunctionOperations.download,
            128, (InstanceVariableArray)devData.Variables["SensLinTabX"],
            (InstanceVariableArray)devData.Variables["SensLinTabY"], dictionary);
          // EndValue is set right after construction, so it is in place before the check and the
          // transfer.
          sensLintab.EndValue = 10000;

          if (sensLintab.DownloadRequired(changeCounters) == true)
            state = States.waitingLinTableDif;
          else
            state = States.changeDeviceAddress;

          break;
        //------------------------
        case States.waitingLinTableDif:
          // Progress is read before DoJob, so each report reflects the state left by the previous
          // call.
          progress = progressData.GetProgressInfo((int)state, sensLintab.Progress, jobType);
          sensLintab.DoJob();

          if (sensLintab.CommFunctionState == CommJob.JobStates.done)
            if (sensLintab.Success == true)
              state = States.changeDeviceAddress;
            else
            {
              lastError = sensLintab.ErrorMessage;
              state = States.doneError;
            }
          break;

        //--------------------------------------------------------------

        case States.changeDeviceAddress:

          // Only a device whose id decodes to bus type pb gets the address step; every other bus
          // type goes straight to reload.
          ZalvarenSubDeviceId zalvarenId = new ZalvarenSubDeviceId(context.DeviceTypeId);

          if (zalvarenId.BusType == ZalvarenSubDeviceId.BusTypes.pb)
          {
            P3Functions dtmFunctions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            JobRequestData addressInitData = new JobRequestData();
            addressInitData.BlockingGui = true;
            addressInitData.SendFdtOnProgress = false;
            addressInitData.JobType = CommJob.JobTypes.changeDeviceAddress;
            addressInitData.GuiId = "unknown";


            XmlDocument addressXml = new XmlDocument();
            // The request element becomes <ChangeDeviceAddress subJob="changeAddress"
            // bustype="PB_DPV1" address="..."/>, with the address taken from
            // PA_PB_DeviceAddress_Data.
            addressXml.LoadXml("<ChangeDeviceAddress subJob=\"changeAddress\" />");
            addressXml.DocumentElement.SetAttribute("bustype", "PB_DPV1");
            addressXml.DocumentElement.SetAttribute("address", devData.GetVariable("PA_PB_DeviceAddress_Data").ValueStr);
            addressInitData.SpecificData = addressXml.OuterXml;

            changeAddressP3 = new CommJobChangeDeviceAddressP3(addressInitData, commServer, devData,
              parList, transactionsList, context, dictionary);

            // The sub-job runs only when it reports that an up- or download is needed.
            if (changeAddressP3.UpDnloadRequired())
              state = States.waitChangeDeviceAddress;
            else
              state = States.reload;
          }
          else
            state = States.reload;

          break;

        //--------------------------------------------------------------------------------
        case States.waitChangeDeviceAddress:
          progress = progressData.GetProgressInfo((int)state, 0.5, this.jobType);

          changeAddressP3.DoJob();
          if (changeAddressP3.JobState == CommJob.JobStates.done)
            if (changeAddressP3.Success == true)
            {
              state = States.reload;
            }
            else
            {
              // A failed address change is only logged, and a blank error text is not logged at
              // all; the job still moves on to reload.
              string errInfo = changeAddressP3.GetLastError();

              if (errInfo != "")
                errorLogger.Add(errInfo);

              state = States.reload;
            }
          break;
        //-----------------------------------------------------------
        case States.reload:
          // get parameter from device again
          for (int i = 0; i < changeCounters.Count; ++i)
          {
            ChangeCounter cc = changeCounters[i] as ChangeCounter;

            // Counters that allow prediction get their expected value written into devData and
            // marked validModified; a counter read as 7 with one changed item in its group is set
            // to 8.
            if (cc.PredictionForDownloadApplicable)
            {
              devData.GetVariable(cc.Name).ValueLong = cc.ExpectedAfterDownload;
              devData.GetVariable(cc.Name).Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            }
          }

          DtmMethodsBase dtmMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

          // Each entry in postWriteActions is a function name, invoked in list order through the
          // namespace's DtmMethodsBase after the predictions are stored.
          for (int i = 0; i < postWriteActions.Count; i++)
            dtmMethods.InvokeFunction((string)postWriteActions[i],
              new DtmMethodArgument(devData, context, dictionary, 0), null);

          // Synchronised mode reloads through the full upload job; otherwise the upload is limited
          // to the page parameter list from the request.
          if (synchronizedMode == true)
          {
            JobRequestData reloadData = new JobRequestData();
            reloadData.JobType = CommJob.JobTypes.uploadGui;
            reloadJob = CommJobFactoryP3.Upload(reloadData, commServer, devData,
              parList, transactionsList, context, dictionary);

            state = States.waitingReload;
          }
          else
          {
            JobRequestData reloadData = new JobRequestData();
            reloadData.JobType = CommJob.JobTypes.uploadGuiNonSync;
            reloadData.SpecificData = pageParameterList;
            reloadJob = CommJobFactoryP3.UploadSwl(reloadData, commServer, devData,
              parList, transactionsList, context, dictionary);

            state = States.waitingReload;
          }

          break;
        //-------------------------------------------------------------------------------
        case States.waitingReloadChangeCounter:
          changeCounterLoader.DoJob();

          if (changeCounterLoader.CommFunctionState == CommJob.JobStates.done)
          {
            P3Functions dtmFunctions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            if (changeCounterLoader.Success == true)
            {
              changeCounterLoader.SetModificationDate(devData);
              CommJobUploadP3swl.SetStateForUnknownParameter(devData, parList,
                changeCounterLoader.ChangeCounterList);
            }

            state = States.doneOk;
          }

          break;
        //-------------------------------------------------------------------------------

        case States.waitingReload:
          // The reload job reports a percent value, which is scaled to a fraction here, so 45
          // becomes 0.45.
          progress = progressData.GetProgressInfo((int)state, reloadJob.Progress.Percent / 100.0, jobType);

          reloadJob.DoJob();

          if (reloadJob.JobState == CommJob.JobStates.done)
          {
            Success = reloadJob.Success;

            if (Success == false)
            {
              lastError = reloadJob.GetLastError();
              state = States.doneError;
            }
            else
            {
              state = States.doneOk;
              // On success devData is replaced by the variables the reload produced, so later
              // reads see the uploaded values.
              devData = reloadJob.GetVariables();
            }
          }

          break;


        //----------------------------------------------------------------------------
        case States.doneOk:
          // Terminal states set 100 percent and jobDone, and they are reached one call after the
          // state that chose them.
          progress = new ProgressInfo(jobType, "", 100, false);
          Success = true;
          jobDone = true;
          break;

        //---------------------------------------------------------------------------------
        case States.doneError:
          // Success is forced to false here even if an earlier state set it to true.
          progress = new ProgressInfo(jobType, "", 100, false);
          Success = false;
          jobDone = true;
          break;
      }
    }
    #endregion
  }
}
