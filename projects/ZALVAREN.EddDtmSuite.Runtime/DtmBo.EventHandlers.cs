/*
 * Event handlers and helpers of DtmBo that react to the communication server, the communication
 * channels, the FDT lock and variable edits, and that feed the queue of communication jobs. Online
 * and offline topics update the DTM state and connection state, then notify the frame. Topology
 * and scan events are forwarded as general messages, and child-add validation is chosen by the
 * device family's function set. An edit first takes the FDT lock in OnStartVariableEdit and ends
 * in OnEndVariableEdit, which marks the data modified and requests a save. A password entered
 * without an id is also remembered in changedMetPassword so that setMetPassword can apply it
 * again.
 */
using System;
using System.Diagnostics;
using System.Timers;
using System.Windows.Forms;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

using UCOMIPersistPropertyBag = Jigfdt.COMInterop.UCOMIPersistPropertyBag;
using UCOMIPersistStreamInit = Jigfdt.COMInterop.UCOMIPersistStreamInit;
using UCOMIPersist = Jigfdt.COMInterop.UCOMIPersist;
using System.Runtime.CompilerServices;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public partial class DtmBo
    {
        public delegate void ScanEventDelegate(object sender, string eventName, string eventData);

        /// <summary>
        /// success is passed by reference so a handler can answer a validation request, as the
        /// OnValidate cases of CommChannel_OnTopology do.
        /// </summary>
        public delegate void TopologyEventDelegate(object sender, string channelId, string eventName, string eventData, ref bool success);

        #region OpenApplicationRequest class
        /// <summary>
        /// Records which function an open-application request is for, its progress state and extra
        /// text passed with it.
        /// </summary>
        private class OpenApplicationRequest
        {
            public DtmFunctions.FunctionID FunctionId;
            public openApplicationRequestState State = openApplicationRequestState.inactive;
            public String RequestInfo = "";


            public enum openApplicationRequestState
            {
                inactive = 0,
                waitingForCloseUi = 1,
                active = 2
            }
        }
        #endregion OpenApplicationRequest class

        /// <summary>
        /// Update the component with the new dyn. Data
        /// </summary>
        private void updateDynValJobData(InstanceVariables onlineData)
        {
            for (int i = 0; i < jobs.Items.Count; i += 1)
                jobs.Items[i].NewDevData(onlineData);
        }

        private void updateJobParameter(String jobParameter)
        {
            // The same parameter string is passed to every queued job, in queue order.
            for (Int32 i = 0; i < jobs.Items.Count; i += 1)
                jobs.Items[i].SetJobParameter(jobParameter);
        }

        /// <summary>
        /// A selected job may start only while the device can be reached, no release of the
        /// communication is pending and the job was not cancelled.
        /// </summary>
        private bool checkJobStart(int jobIndex)
        {
            return context.CommunicationPossible && releaseCommState == PrepareToReleaseCommunicationStates.waitingForRequest
                && !jobs.Items[jobIndex].Canceled;
        }

        /// <summary>
        /// A finished cyclic job that was not cancelled runs again; nextTimeInTicks gets the time
        /// its last run was due.
        /// </summary>
        private bool isCyclicJob(int jobIndex, ref long nextTimeInTicks)
        {
            CommJob job = jobs.Items[jobIndex];
            if (job.JobMode != CommJob.JobModes.cyclic || job.Canceled)
                return false;
            // When false is returned, nextTimeInTicks keeps the value the caller passed in.
            nextTimeInTicks = job.NextStartTime;
            return true;
        }


        /// <summary>
        /// Marks for release every job whose FDT invoke id and job type both match, so several jobs
        /// can be released by one call. Returns false when the job list is null or nothing matched.
        /// </summary>
        private bool cancelCommJob(JobRequestData jobData)
        {
            bool success = false;

            if (jobs != null)
            {
                for (Int32 i = 0; i < jobs.Items.Count; i += 1)
                {
                    CommJob job = jobs.Items[i];

                    if (job != null && 
                        job.FdtInvokeId == jobData.FdtInvokeId  &&
                        job.JobType == jobData.JobType)
                    {
                        job.PrepareToRelease();
                        success = true;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Applies a remembered session password: "*" means it is not to be saved, so PasswordSave
        /// becomes 0 and PasswordVVO is cleared; any other text sets PasswordSave to 1 and is
        /// stored. Null means nothing is pending, and the field is cleared afterwards so each
        /// password is applied once.
        /// </summary>
        private void setMetPassword()
        {
            if (this.changedMetPassword != null)
            {
                InstanceVariable passwordVar = this.devData.GetVariable("PasswordVVO");

                if (changedMetPassword == "*")
                {
                    this.devData.GetVariable("PasswordSave").ValueInt = 0;
                    passwordVar.ValueStr = "";
                }
                else
                {
                    this.devData.GetVariable("PasswordSave").ValueInt = 1;
                    passwordVar.ValueStr = changedMetPassword;
                }
                this.changedMetPassword = null;
            }
        }

        private void doComtestJobs()
        {
            // Reachability is passed to the comtest application before its next transaction is
            // fetched.
            comtest.ConnectionState(this.context.CommunicationPossible);

            JobRequestData job = this.comtest.GetNextTransaction();
            if (job != null)
            {
                bool success = this.newCommJob(job);

                // If newCommJob refuses the job, comtest still receives a result, the
                // no-connection answer from CommJobVvo3Parameter.
                if (!success)
                    comtest.SendTransactionResult(CommJobVvo3Parameter.GetSpecificDataNoConnection(this.dictionary));
            }

            if (comtest.ApplicationClosed != ComtestApplication.AppClosed.dontClose)
            {
                // The user is asked only for a plain close while the device is reachable; Yes
                // queues an uploadGui job for the comtest GUI. Any other value besides dontClose
                // skips the question.
                if (comtest.ApplicationClosed == ComtestApplication.AppClosed.close && this.context.CommunicationPossible)
                {
                    DialogResult result = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("text_sId_242"), MessageBoxButtons.YesNo);
                    
                    if (result == DialogResult.Yes)
                    {
                        job = new JobRequestData();
                        job.JobType = CommJob.JobTypes.uploadGui;
                        job.GuiId = "comtest";
                        this.newCommJob(job);
                    }
                }
                // The flag is reset in every case, so each close request is handled once.
                comtest.ApplicationClosed = ComtestApplication.AppClosed.dontClose;
            }
        }

        #region events from netCommWrapper
        /// <summary>
        /// Only the topics "online" and "offline" are handled; any other topic is ignored.
        /// </summary>
        private void commServer_OnCommEvent(object sender, String topic)
        {
            switch (topic)
            {
                case "online":
                    // BusTypeParent is set before the state change and the notifications, so
                    // listeners already see it.
                    context.BusTypeParent = commServer.GetBusTypeParent();
                    this.context.DtmState = FdtTypes.FdtStates.online;
                    // An exception from the frame's event sink is only written to debug output, so
                    // the connection state below is still updated.
                    try
                    {
                        context.SpecificFunctionContext.DtmEvents.OnOnlineStateChanged(context.DtmSystemTag, true);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("+DtmBo ->DtmEvents.OnOnlineStateChanged Error:" + e.Message);
                    }
                    context.ConnectionState = DtmContext.ConnectionStates.VVOConnectedParent;
                    functions.SendOnFunctionsChanged();
                    sendContextChanged();
                    break;

                case "offline":
                    // Offline sets DtmState back to communication_set and ConnectionState back to
                    // Connected, the counterparts of the online case.
                    this.context.DtmState = FdtTypes.FdtStates.communication_set;
                    try
                    {
                        context.SpecificFunctionContext.DtmEvents.OnOnlineStateChanged(context.DtmSystemTag, false);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("+DtmBo ->DtmEvents.OnOnlineStateChanged Error:" + e.Message);
                    }
                    this.context.ConnectionState = DtmContext.ConnectionStates.Connected;
                    functions.SendOnFunctionsChanged();
                    sendContextChanged();
                    break;
            }
        }
        #endregion events from netCommWrapper
        private void timerCyclicJobs_Tick(object sender, System.EventArgs e)
        {
            // timerFunctionActive guards against re-entry: a tick that arrives while doCyclicJobs
            // is still running returns at once.
            if (this.timerFunctionActive)
                return;

            this.timerFunctionActive = true;
            doCyclicJobs();

            this.timerFunctionActive = false;
        }

        private void onLockChanged()
        {

            // Copies the lock object's state into the context, flags the change to be sent and
            // starts the timer; an audit-trail session starts for the current device data whenever
            // the lock is held.
            this.context.FdtLock = fdtLock.DataLocked;
            this.context.FdtLockPossible = fdtLock.UnlockRequest;
            fdtLock.SendChangesRequest = true;
            this.startTimer();
            if(this.context.FdtLock)
                auditTrailManager.StartSession(this.devData);
        }

        private void OnStartVariableEdit(object sender, ref bool success, ref String message)
        {
            // FdtUser is compared by its numeric value: 0 cannot edit and gets the text with id
            // 4275, while 1 or higher must still obtain the FDT lock.
            if ((int)context.FdtUser >= 1)
            {
                success = fdtLock.GetLock();
                if (!success)
                    message = "Data locked";
            }
            else
            {
                message = dictionary.Text("4275");
                success = false;
            }
        }

        private void OnEndVariableEdit(object sender, bool variableChanged)
        {
            // Persistent 0 and DataSetState 2 are the values that
            // DtmParametersHandler.GetParameters writes as "transient" and "validModified".
            if (variableChanged)
            {
                this.devData.Persistent = 0;       // transient
                this.devData.DataSetState = 2;      // valid modified
            }
            // A save request is made after every edit, changed or not, but instance-data listeners
            // are told only when something changed.
            FdtSaveRequest();
            if(variableChanged)
                sendInstanceDataChanged();
        }

        /// <summary>
        /// Returns false for an unknown variable name and leaves the data untouched; setModified
        /// also marks the variable as changed offline.
        /// </summary>
        private bool DtmBo_OnEditVariable(object sender, string variableName, string newValue, bool setModified)
        {
            bool success = false;
            InstanceVariable var = this.devData.GetVariable(variableName);
            if (var != null)
            {
                var.ValueStr = newValue;
                if (setModified)
                    var.SetOfflineChanged();
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Stages of releasing communication; checkJobStart lets jobs start only in
        /// waitingForRequest.
        /// </summary>
        public enum PrepareToReleaseCommunicationStates
        {
            waitingForRequest = 0,
            requestRecieved = 1,
            waitingForJobs = 2,
            ready = 3
        }

        /// <summary>
        /// success is set only by the two validate cases; for every other event name the caller's
        /// value stays as it was.
        /// </summary>
        private void CommChannel_OnTopology(object sender, string channelId, string eventName, string eventData, ref bool success)
        {
            switch (eventName)
            {
                case "OnAddChild":
                    sendGeneralMessage(eventName, eventData);
                    break;
                case "OnRemoveChild":
                    sendGeneralMessage(eventName, eventData);
                    break;
                case "OnValidateAddChild":
                    // The function set is looked up from the context's namespace each time this
                    // event arrives.
                    DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    // Each branch of this case sets success from the validation for its device family.
                    if (functions is MetScanPrMethods)  // nur bei MET und PR ueberpruefen ob zu kurzes OnValidateAddChild kommt
                        success = FdtChildFunctions.ValidateAddChildMet(channelId, eventData, context);
                    else if (functions is BleFunctions)
                        success = true;
                    else
                        success = FdtChildFunctions.ValidateAddChildPlicsRadio(channelId, eventData, context);
                    break;
                case "OnValidateRemoveChild":
                    // Removing a child is always accepted.
                    success = true;
                    
                break;
            }
        }
        
        private void CommChannel_OnScanEvent(object sender, String eventName, String eventData)
        {
            sendGeneralMessage(eventName, eventData);
        }


        private bool commServer_OnEditVariable(object sender, String variableName, String newValue)
        {
            // Variable changes from the communication server go through the device family's
            // ChangeVariable with a fresh argument built from the current data, context and
            // dictionary.
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument argum = new DtmMethodArgument(this.devData, this.context, this.dictionary);
            return functions.ChangeVariable(variableName, newValue, argum, parList);
        }

        private void commServer_OnPasswordChanged(object sender, String id, String newPassword, bool savePassword)
        {
            // An empty id means the session password: it is written to PasswordVVO and also
            // remembered for setMetPassword, where "*" stands for a password that is not to be
            // saved.
            if (id == "")    // remember pw only in this session
            {
                id = "PasswordVVO";
                if (savePassword)
                    this.changedMetPassword = newPassword;
                else
                    this.changedMetPassword = "*";    // no pw in the session
            }

            InstanceVariable passwordVar = this.devData.GetVariable(id);

            // Without savePassword the variable is emptied and PasswordSave is set to 0, so the
            // password is not kept in the instance data.
            if (savePassword)
            {
                this.devData.GetVariable("PasswordSave").ValueInt = 1;
                passwordVar.ValueStr = newPassword;
            }
            else
            {
                this.devData.GetVariable("PasswordSave").ValueInt = 0;
                passwordVar.ValueStr = "";
            }
        }
    }

}
