/*
 * Uploads a device's identification data, change counters, parameters, optional add-electronics
 * data and two linearisation tables into the instance variables, as a step-by-step state machine.
 * The job framework calls doJob repeatedly, and each call does one step or polls one running
 * request, then stores the next state in the state field. The path is: base data and change
 * counters, referenced-parameter check, one bulk parameter upload, add electronics, linearisation
 * table, sensor linearisation table, then either doneOK or doneError. The helper objects
 * (changeCounterLoader, comm, addElectronics, lintab, sensLintab) are created inside their states
 * and kept in fields so the matching waiting state can poll them.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
   using System;
   using System.Collections;
   using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
   using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
   using ZALVAREN.EddDtmSuite.Runtime.Text;
   using ZALVAREN.EddDtmSuite.Runtime.Variables;
   using Comm = ZALVAREN.EddDtmSuite.Runtime.NetCommWrapper;

   /// <summary>
   /// DTM job for uploading the parameters, linearisation tables and
   /// change counters from a device.
   /// </summary>
   public class CommJobUploadBarP3 : CommJobUploadP3
   {
      /// <summary>
      /// Each action state is followed by a waiting state that polls its request. Three waiting
      /// states also serve as progress step ids because their integer values are passed to
      /// progressData.AddStep and GetProgressInfo, so reordering the members changes those ids.
      /// </summary>
      private enum States
      {
         notStarted,
         waitingBaseData,
         referencedParameters,
         standardParameter,
         waitingStandardParameter,
         addElectronics,
         waitaddElectronics,
         linTable,
         waitingLinTable,
         linTableDif,
         waitingLinTableDif,
         loadEventList,
         waitingLoadEventList,
         doneOK,
         doneError,
      }

      /// <summary>
      /// Current step of doJob, which reads and replaces it on every call.
      /// </summary>
      private States state = States.notStarted;
      /// <summary>
      /// Created in the linTableDif state; null until then.
      /// </summary>
      protected DtmLibrary.SpecialCommFunctionSensLintableP3 sensLintab;

      //inits variables of job
      public CommJobUploadBarP3(JobRequestData initData, NetCommWrapper commServer, Variables.InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
         : base(initData, commServer, devData, parList, transactionsList, context, dictionary)
      {
         this.jobType = JobTypes.uploadGui;
         this.state = States.notStarted;
         this.deviceName = "";
         // lintab and addElectronics start as null so that Release can tell whether they were ever
         // created.
         this.changeCounters = new DtmLibrary.ChangeCounterArrayList();
         this.items = new ArrayList();
         this.postReadActions = new ArrayList();
         this.devData = devData;
         this.parList = parList;
         this.transactionsList = transactionsList;
         this.context = context;
         this.lintab = null;
         this.addElectronics = null;
      }

      /// <summary>
      /// Manages the upload steps.
      /// </summary>
      protected override void doJob()
      {
         // A release request ends the job before any state runs, whatever step it was in, and
         // marks it as failed with the text "Canceled".
         if (releaseRequest)
         {
            state = States.doneError;
            lastError = "Canceled";
            this.Success = false;
            jobDone = true;
            return;
         }

         switch (state)
         {
         case States.notStarted:
            this.Success = true;
            this.postReadActions = new ArrayList();
            // The three step weights (10, 80 and 10) belong to the states that report progress
            // while they poll: base data, standard parameters and the linearisation table.
            progressData.StartPerc = 10;
            progressData.AddStep((int)States.waitingBaseData, 10, dictionary.Text("103") + ".");
            progressData.AddStep((int)States.waitingStandardParameter, 80, dictionary.Text("103") + "...");
            progressData.AddStep((int)States.waitingLinTable, 10, dictionary.Text("103") + " " + dictionary.Text("4204"));

            DtmLibrary.DtmMethodsBase.PrepareForChangedSerialnumber(devData, context.OnlineInfo.SerialNumber, context);
            // Identification data is written into the variables from context.OnlineInfo before any
            // communication starts.
            CopyDataFromIdentInfo(devData, context);
            this.changeCounterLoader = new DtmLibrary.SpecialCommFunctionChangeCounterP3(commServer, this.context, SpecialCommFunctions.CommFunctionOperations.upload, this.devData, this.parList, this.transactionsList);
            // Read after CopyDataFromIdentInfo has already written the online serial number into
            // this variable; the value is handed to PostReadCheckSerialNumber in doneOK.
            this.serialNumberOld = this.devData.GetVariable("Serialnumber").ValueStr;
            state = States.waitingBaseData;
            break;

         case States.waitingBaseData:
            this.progress = this.progressData.GetProgressInfo((int)state, this.changeCounterLoader.Progress, this.jobType);

            // DoJob advances the loader by one step per call, so this state repeats until
            // CommFunctionState is done.
            this.changeCounterLoader.DoJob();
            if (this.changeCounterLoader.CommFunctionState == JobStates.done)
            {
               if (this.changeCounterLoader.Success == true)
               {
                  this.changeCounters = this.changeCounterLoader.ChangeCounterList;
                  // The new counter list is stored first, because both
                  // checkChangeCounterAfterDownload and the later states read this.changeCounters.
                  checkChangeCounterAfterDownload();
                  this.changeCounterLoader.SetModificationDate(this.devData);
                  state = States.referencedParameters;
               }
               else
               {
                  // The error text is "E", then the numeric comm status, a newline and the
                  // loader's message.
                  lastError = "E" + this.changeCounterLoader.CommStatus.ToString() + "\n" + this.changeCounterLoader.ErrorMessage;
                  state = States.doneError;
               }
            }
            break;

         case States.referencedParameters:
            // choose the right change counter for configgroup
            DtmLibrary.ChangeCounter change = this.changeCounters.GetItem("ChangeCounterCustomerParameter");
            // The fast path needs the customer-parameter counter to match and all six unit
            // variables to be fully loaded. If any of the seven checks fails, the else branch
            // runs.
            if (change.IsEqual() == true &&
               this.devData.GetVariable("DeviceUnits_PhysicalValueUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded &&
               this.devData.GetVariable("DeviceUnits_FlowUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded &&
               this.devData.GetVariable("DeviceUnits_DensityUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded &&
               this.devData.GetVariable("ConfigTotalizer1_Unit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded &&
               this.devData.GetVariable("ConfigTotalizer2_Unit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded &&
               this.devData.GetVariable("DeviceUnits_TemperatureUnit").Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
            {
               state = States.standardParameter;
            }
            else
            {
               // if the change counter changed, reset all referenced change counter (the physical unit), this load parameter again is simplier than
               // load the physical unit and compare this
               for (int i = 0; i < this.changeCounters.Count; i++)
               {
                  change = (DtmLibrary.ChangeCounter)this.changeCounters[i];
                  change.CounterInstance = -1;
               }
               state = States.standardParameter;
            }
            break;

         case States.standardParameter:
            // A fresh packet is built on each pass, including passes reached through a retry from
            // waitingStandardParameter.
            this.comm = this.commServer.NewCommPacket(Comm.Command.upload);

            // get all parameters to upload
            this.items = this.getUploadItemList();
            for (int i = 0; i < this.items.Count; i++)
            {
               upDownloadItemP3 entry = this.items[i] as upDownloadItemP3;
               VvoG3Transaction t = entry.LinkedTransaction;
               if (entry.SubIndex == 0)
               {
                  this.comm.AddParameterG3(entry.CommIndex, t.Index); // parameter not arrayelement
               }
               else
               {
                  this.comm.AddParameterG3(entry.CommIndex, t.Index, entry.SubIndex); // parameter is arrayelement
               }
            }
            state = States.waitingStandardParameter;
            break;

         case States.waitingStandardParameter:
            this.progress = this.progressData.GetProgressInfo((int)state, this.comm.GetProgress(), this.jobType);
            // PollAsync returns true once the packet has finished. Until then this state only
            // updates progress.
            if (this.comm.PollAsync() == true)
            {
               this.commStatus = this.comm.GetCommStatus();
               // VVOErrorCode counts as success so that parameters the device does not provide do
               // not fail the whole upload; each item applies its own part of the reply.
               if (this.commStatus == (uint)NetCommWrapper.VVOCommState.OK || this.commStatus == (uint)NetCommWrapper.VVOCommState.VVOErrorCode)
               {
                  for (int i = 0; i < this.items.Count; i++)
                  {
                     upDownloadItemP3 item = this.items[i] as upDownloadItemP3;
                     // Items are applied in list order, and each one reads its own values from the
                     // finished packet.
                     item.SetVariables(this.comm, this.devData, this.context, this.dictionary, this.parList);
                  }
                  state = States.addElectronics;
               }
               else
               {
                  lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                  // The retry manager decides between rebuilding and resending the whole packet
                  // and ending the job with lastError.
                  if (this.retryManager.RetryCheck(this.comm) == true)
                  {
                     state = States.standardParameter;
                  }
                  else
                  {
                     state = States.doneError;
                  }
               }
            }
            break;

         case States.addElectronics:
            // for sensorspecific functions
            this.addElectronics = new SpecialCommFunctionAddElectronicsP3(this.commServer, this.context, SpecialCommFunctions.CommFunctionOperations.upload, this.devData);
            // With no add-electronics upload needed, the job goes straight to the linearisation
            // table.
            if (this.addElectronics.UploadRequired(null))
               state = States.waitaddElectronics;
            else
               state = States.linTable;
            break;

         case States.waitaddElectronics:
            this.addElectronics.DoJob();
            // Only the done state is checked here before moving on. This step reports no progress.
            if (this.addElectronics.CommFunctionState == JobStates.done)
            {
               state = States.linTable;
            }
            break;

         case States.linTable:
            // Both tables are passed as InstanceVariableArray through an object cast.
            // UploadRequired compares the change counters to decide whether the upload is skipped.
            this.lintab = new DtmLibrary.SpecialCommFunctionLintableP3(this.commServer, this.context, SpecialCommFunctions.CommFunctionOperations.upload, 128, (Variables.InstanceVariableArray)(object)this.devData.Variables["LinTabX"], (Variables.InstanceVariableArray)(object)this.devData.Variables["LinTabY"], this.dictionary);
            if (this.lintab.UploadRequired(this.changeCounters, null)) // checks the change counter itself
               state = States.waitingLinTable;
            else
               state = States.linTableDif;
            break;

         case States.waitingLinTable:
            this.progress = this.progressData.GetProgressInfo((int)state, this.lintab.Progress, this.jobType);
            this.lintab.DoJob();
            if (this.lintab.CommFunctionState == JobStates.done)
            {
               if (this.lintab.Success == true)
               {
                  // On success the uploaded tables replace the LinTabX and LinTabY entries in the
                  // variable collection.
                  this.devData.Variables["LinTabX"] = this.lintab.GetTableX();
                  this.devData.Variables["LinTabY"] = this.lintab.GetTableY();
                  state = States.linTableDif;
               }
               else
               {
                  // A failed table upload ends the whole job, so the sensor table is not
                  // attempted.
                  lastError = this.lintab.ErrorMessage;
                  state = States.doneError;
               }
            }
            break;

         case States.linTableDif:
            this.sensLintab = new SpecialCommFunctionSensLintableP3(this.commServer, this.context, SpecialCommFunctions.CommFunctionOperations.upload, 128, (Variables.InstanceVariableArray)(object)this.devData.Variables["SensLinTabX"], (Variables.InstanceVariableArray)(object)this.devData.Variables["SensLinTabY"], this.dictionary);
            // EndValue is set before UploadRequired and DoJob use the object.
            this.sensLintab.EndValue = 10000;
            // If no upload is needed, the job finishes at once through doneOK.
            if (this.sensLintab.UploadRequired(this.changeCounters, null)) // checks the change counter itself
               state = States.waitingLinTableDif;
            else
               state = States.doneOK;
            break;

         case States.waitingLinTableDif:
            this.progress = this.progressData.GetProgressInfo((int)state, this.sensLintab.Progress, this.jobType);
            this.sensLintab.DoJob();
            if (this.sensLintab.CommFunctionState == JobStates.done)
            {
               if (this.sensLintab.Success == true)
               {
                  // On success the SensLinTabX and SensLinTabY entries are replaced, in the same
                  // way as in the linearisation-table state.
                  this.devData.Variables["SensLinTabX"] = this.sensLintab.GetTableX();
                  this.devData.Variables["SensLinTabY"] = this.sensLintab.GetTableY();
                  state = States.doneOK;
               }
               else
               {
                  lastError = this.sensLintab.ErrorMessage;
                  state = States.doneError;
               }
            }
            break;

         case States.doneOK:
            // Post-read actions are function names that are resolved through the
            // namespace-specific methods class and invoked in list order, each with an argument
            // built with 0.
            DtmMethodsBase dtmMethodsClass = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
            for (int i = 0; i < this.postReadActions.Count; i++)
            {
               dtmMethodsClass.InvokeFunction((string)this.postReadActions[i], new DtmMethodArgument(this.devData, this.context, this.dictionary, 0), null);
            }

            // check for change of serial number
            dtmMethodsClass.PostReadCheckSerialNumber(this.serialNumberOld, new DtmMethodArgument(this.devData, this.context, this.dictionary));
            // copy change counters
            for (int i = 0; i < changeCounters.Count; i++)
            {
               DtmLibrary.ChangeCounter counter = (DtmLibrary.ChangeCounter)this.changeCounters[i];
               this.devData.GetVariable(counter.Name).ValueLong = counter.CounterDevice;
               this.devData.GetVariable(counter.Name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }

            // Runs after every write above, so modified flags set during the upload are cleared.
            this.devData.ResetModified();
            this.Success = true;
            // Both end states report 100 percent and set jobDone. Success is the only thing that
            // differs between them.
            progress = new ProgressInfo(this.jobType, "", 100, false);
            jobDone = true;
            break;

         case States.doneError:
            this.Success = false;
            progress = new ProgressInfo(this.jobType, "", 100, false);
            jobDone = true;
            break;
         }
      }

      /// <summary>
      /// Cancels the linearisation table upload and releases the parameter packet, skipping either
      /// one that was never created.
      /// </summary>
      public override void Release()
      {
         if (this.lintab != null)
            this.lintab.Cancel();

         if (this.comm != null)
            this.comm.Release();
      }

      /// <summary>
      /// Only an exact OK status returns the device name. Any other status, including VVOErrorCode
      /// that doJob accepts, returns error info built from the status number and lastError. In this
      /// class deviceName is only set, to an empty string, in the constructor.
      /// </summary>
      public override void GetSpecificData(ref CommServiceResult res)
      {
         if (this.commStatus == (uint)NetCommWrapper.VVOCommState.OK)
         {
            CsrUpDownload csr = new CsrUpDownload();
            csr.DeviceName = this.deviceName;
            res.SpecificData = csr;
         }
         else
            res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(), this.lastError);
      }

      public override Variables.InstanceVariables GetVariables()
      {
         return this.devData;
      }

      /// <summary>
      /// Always reports true, whatever the upload actually changed.
      /// </summary>
      public override bool VariablesChanged
      {
         get
         {
            return true;
         }
      }

      #region static functions
      /// <summary>
      /// Copies identification values from context.OnlineInfo into the variables and marks each one
      /// allDataLoaded. FirmwareVersion, SubDeviceType, DeviceName, Serialnumber, ManufacturerId,
      /// DTM_ID and IsSpareElectronics are dereferenced without a null check, so those variables
      /// must exist. The other names are guarded and written only when present.
      /// </summary>
      internal static void CopyDataFromIdentInfo(Variables.InstanceVariables variables, DtmContext context)
      {
         variables.GetVariable("FirmwareVersion").ValueStr = context.OnlineInfo.FirmwareVersion.ToString();
         variables.GetVariable("FirmwareVersion").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

         // Only the status is set here; the value of SubDeviceType is left unchanged.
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

         // DeviceType and DeviceTypeId both receive FieldbusDeviceId and are both written when
         // both exist. The same holds for FieldbusType/BusTypeId, SensorType/MeasurementPrinciple
         // and DeviceRevision/DeviceRev.
         if (variables.GetVariable("DeviceType") != null)
         {
            variables.GetVariable("DeviceType").ValueStr = context.OnlineInfo.FieldbusDeviceId;
            variables.GetVariable("DeviceType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }
         if (variables.GetVariable("DeviceTypeId") != null)
         {
            variables.GetVariable("DeviceTypeId").ValueStr = context.OnlineInfo.FieldbusDeviceId;
            variables.GetVariable("DeviceTypeId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }

         variables.GetVariable("ManufacturerId").ValueStr = context.OnlineInfo.FieldbusMfrId;
         variables.GetVariable("ManufacturerId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

         if (variables.GetVariable("FieldbusType") != null)
         {
            variables.GetVariable("FieldbusType").ValueInt = context.OnlineInfo.P3BusTypeId;
            variables.GetVariable("FieldbusType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }
         if (variables.GetVariable("BusTypeId") != null)
         {
            variables.GetVariable("BusTypeId").ValueInt = context.OnlineInfo.P3BusTypeId;
            variables.GetVariable("BusTypeId").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }

         if (variables.GetVariable("SensorType") != null)
         {
            variables.GetVariable("SensorType").ValueInt = context.OnlineInfo.P3MeasurementPrinciple;
            variables.GetVariable("SensorType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }
         if (variables.GetVariable("MeasurementPrinciple") != null)
         {
            variables.GetVariable("MeasurementPrinciple").ValueInt = context.OnlineInfo.P3MeasurementPrinciple;
            variables.GetVariable("MeasurementPrinciple").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }

         // DTM_ID takes OnlineInfo.SubDeviceType, not the SubDeviceType variable.
         variables.GetVariable("DTM_ID").ValueStr = context.OnlineInfo.SubDeviceType;
         variables.GetVariable("DTM_ID").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         if (variables.GetVariable("DeviceRevision") != null)
         {
            variables.GetVariable("DeviceRevision").ValueInt = context.OnlineInfo.P3DeviceRev;
            variables.GetVariable("DeviceRevision").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }
         if (variables.GetVariable("DeviceRev") != null)
         {
            variables.GetVariable("DeviceRev").ValueInt = context.OnlineInfo.P3DeviceRev;
            variables.GetVariable("DeviceRev").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
         }
         // The boolean is stored as an integer, where true becomes 1 and false becomes 0.
         variables.GetVariable("IsSpareElectronics").ValueInt = context.OnlineInfo.IsSpareElectronics ? 1 : 0;
         variables.GetVariable("IsSpareElectronics").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
      }
      #endregion
   }
}
