using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Holder for P3 change-counter results and the last modification date. It copies them into
    /// instance data but has no DoJob of its own here.
    /// </summary>
    public class SpecialCommFunctionChangeCounterP3 : SpecialCommFunctionChangeCounter
    {
        private enum States
        {
            uploadStep1 = 0,
            uploadStep1Wait,
            done
        }

        private States state;
        ChangeCounterArrayList changeCounters;
        VvoG3Transaction tra;
        private ArrayList trans;
        private bool comparisonCurve;
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;
        private DateTime modificationDate;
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

        private void setError()
        {
            this.state = States.done;
            this.errorMessage = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
            this.success = false;
            this.commFunctionState = CommJob.JobStates.done;
        }

        public override void Cancel()
        {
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
        /// Every name in the namespace's change-counter list must already be in changeCounters.
        /// GetItem's result is used without a null check.
        /// </summary>
        public void SetChangeCounters(InstanceVariables devdata)
        {
            string changeCounterList = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace).GetChangeCounterList(new DtmMethodArgument(this.devData, this.context, null));
            char[] chArray = new char[1] { ',' };
            string[] strArray = changeCounterList.Split(chArray);
            foreach (string item in strArray)
            {
                ChangeCounter changeCounter = this.changeCounters.GetItem(item);
                // The value is written to this.devData, but the status is set on the devdata
                // argument. Both must be the same object for value and status to match.
                this.devData.GetVariable(item).ValueLong = (long)changeCounter.CounterDevice;
                devdata.GetVariable(item).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            }
        }
    }
}
