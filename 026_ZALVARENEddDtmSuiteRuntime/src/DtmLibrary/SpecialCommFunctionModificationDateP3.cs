using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Util;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Server side class for the comm function Modification Date 
	/// </summary>
	public class SpecialCommFunctionModificationDateP3 : SpecialCommFunctions
	{
		/// <summary>
		/// Only the upload states exist, so this class only reads.
		/// </summary>
		enum States {uploadStep1, uploadStep1Wait, done};
		private States state;
		

		// data provided by constructor
		private ChangeCounterArrayList changeCounters;
		private Variables.InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;


		// store retrieved modification date while comm function is carried out
		private DateTime modificationDate;
		/// <summary>
		/// Stays false unless a date has been retrieved; SetModificationDate depends on it to
		/// choose which variables to fill.
		/// </summary>
		private bool modificationDateOk;

		public SpecialCommFunctionModificationDateP3 (
			NetCommWrapper commServer,
			DtmContext context,
			CommFunctionOperations operation,
			InstanceVariables devData,
			Parameters parList,
			Transactions transactionsList) : 
			base (commServer, context, operation)
		{
			state = States.uploadStep1;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			changeCounters = new ChangeCounterArrayList();
			modificationDateOk = false;
		}
		
		private void setError()
		{
			state = States.done;
			errorMessage = "E"+comm.GetCommStatus().ToString()+"\n"+comm.GetErrorText();
			success = false;
			commFunctionState = CommJob.JobStates.done;
		}
		
		
		public override void Cancel()
		{
			if (comm != null)
				comm.Release();	
		}
		
		
		/// <summary>
		/// Writes into the instance data passed in, not into the stored devData.
		/// </summary>
		public void SetModificationDate (InstanceVariables devdata)
		{
			if(modificationDateOk)
			{
				// The cast throws if the function namespace does not resolve to P3Functions.
				P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

				// Parameter names come from the namespace functions, so each variant can map the
				// six date fields to its own variables.
				string varName1 = funcs.GetParNameGlobalChangeYear();
				string varName2 = funcs.GetParNameGlobalChangeMonth();
				string varName3 = funcs.GetParNameGlobalChangeDay();
				string varName4 = funcs.GetParNameGlobalChangeHour();
				string varName5 = funcs.GetParNameGlobalChangeMinute();
				string varName6 = funcs.GetParNameGlobalChangeSecond();

				devdata.GetVariable( varName1 ).ValueInt = modificationDate.Year;
				devdata.GetVariable( varName2 ).ValueInt = modificationDate.Month;
				devdata.GetVariable( varName3 ).ValueInt = modificationDate.Day;
				devdata.GetVariable( varName4 ).ValueInt = modificationDate.Hour;
				devdata.GetVariable( varName5 ).ValueInt = modificationDate.Minute;
				devdata.GetVariable( varName6 ).ValueInt = modificationDate.Second;
				
				// The same date is also kept as an OA date in LastModificationDate.
				devdata.GetVariable("LastModificationDate").ValueDbl = modificationDate.ToOADate();

				// Statuses are set only after every value is written, so no field is marked Valid
				// while another is still stale.
				devdata.GetVariable( varName1 ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				devdata.GetVariable( varName2 ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				devdata.GetVariable( varName3 ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				devdata.GetVariable( varName4 ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				devdata.GetVariable( varName5 ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				devdata.GetVariable( varName6 ).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				devdata.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			}
			else
			{
				// Without a retrieved date the value is reset to 0.0 and marked Unknown, so an old
				// date is never shown as current.
				devdata.GetVariable("LastModificationDate").ValueDbl = 0.0;
				devdata.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
			}
		}
	}
}
