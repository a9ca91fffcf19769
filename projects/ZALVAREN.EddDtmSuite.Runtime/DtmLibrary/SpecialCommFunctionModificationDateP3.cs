/*
 * Uploads a device's global change date from six parameters and keeps the result until
 * SetModificationDate copies it into instance variables. The parameter names come from the
 * P3Functions object registered for the context's function namespace. The first DoJob call looks
 * up each parameter's G3 transaction, drops duplicates and packs one G3 item per transaction into
 * an upload packet. Later calls poll that packet, retry through retryManager on a non-zero status,
 * then collect every struct element into a name-to-value table and build the date from it.
 * SetModificationDate belongs after the job is done; until a date has been built, it resets
 * LastModificationDate to 0 with default status.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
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
		/// Set only after all six values form a valid DateTime; SetModificationDate uses it to
		/// choose between writing the date and clearing it.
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
		
		/// <summary>
		/// Reads the six date parameters, one G3 item per transaction that holds them.
		/// </summary>
		public override void DoJob()
		{
			switch (state)
			{
				case States.uploadStep1:
					P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
					transactions = new System.Collections.ArrayList();
					// Parameters missing from parList, or whose transaction is not a
					// VvoG3Transaction, are skipped; when several date parameters share one
					// transaction, Contains keeps it to a single item.
					foreach (string name in DateParameterNames(funcs))
					{
						Parameter par = parList.Items.GetItemByName(name);
						VvoG3Transaction tra = par == null ? null : transactionsList.Items.GetItemByName(par.TransactionName) as VvoG3Transaction;
						if (tra != null && !transactions.Contains(tra))
							transactions.Add(tra);
					}
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					for (int i = 0; i < transactions.Count; i++)
						comm.AddParameterG3(i, ((VvoG3Transaction)transactions[i]).Index);
					state = States.uploadStep1Wait;
					break;

				case States.uploadStep1Wait:
					progress = comm.GetProgress();
					if (!comm.PollAsync())
						break;
					commStatus = comm.GetCommStatus();
					if (commStatus != 0)
					{
						// On a retry the state returns to uploadStep1, which rebuilds the
						// transaction list and a new packet.
						if (retryManager.RetryCheck(comm))
							state = States.uploadStep1;
						else
							setError();
						break;
					}
					// Element names are the keys; when two transactions carry an element with the
					// same name, the later one wins.
					System.Collections.Hashtable values = new System.Collections.Hashtable();
					for (int i = 0; i < transactions.Count; i++)
					{
						CommPacket.VvoStructElement[] elements = comm.GetDataStructG3ForTransaction(i, (VvoG3Transaction)transactions[i], context.OnlineInfo.Vvo3ParameterVersion);
						if (elements != null)
							foreach (CommPacket.VvoStructElement e in elements)
								values[e.Name] = e.Data;
					}
					string[] names = DateParameterNames((P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace));
					try
					{
						// Convert.ToInt32 turns a missing entry (null) into 0, so an absent month
						// or day gives month 0 or day 0 and the constructor throws
						// ArgumentOutOfRangeException.
						modificationDate = new DateTime(Convert.ToInt32(values[names[0]]), Convert.ToInt32(values[names[1]]), Convert.ToInt32(values[names[2]]),
							Convert.ToInt32(values[names[3]]), Convert.ToInt32(values[names[4]]), Convert.ToInt32(values[names[5]]));
						modificationDateOk = true;
					}
					catch (ArgumentOutOfRangeException)
					{
						// no date stored in the device: SetModificationDate clears it
						modificationDateOk = false;
					}
					// A missing date is not treated as an error: the job still succeeds and only
					// modificationDateOk records the difference.
					state = States.done;
					success = true;
					break;

				case States.done:
					commFunctionState = CommJob.JobStates.done;
					break;
			}
		}

		/// <summary>
		/// Filled in uploadStep1 and read by index in uploadStep1Wait.
		/// </summary>
		private System.Collections.ArrayList transactions;

		/// <summary>
		/// Order matters: entries 0 to 5 are year, month, day, hour, minute and second, matching
		/// the DateTime constructor arguments in DoJob.
		/// </summary>
		private static string[] DateParameterNames(P3Functions funcs)
		{
			return new string[] { funcs.GetParNameGlobalChangeYear(), funcs.GetParNameGlobalChangeMonth(), funcs.GetParNameGlobalChangeDay(),
				funcs.GetParNameGlobalChangeHour(), funcs.GetParNameGlobalChangeMinute(), funcs.GetParNameGlobalChangeSecond() };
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
		/// Writes the six parts as integers and the whole date as an OLE Automation double, then
		/// marks all seven variables as allDataLoaded.
		/// </summary>
		public void SetModificationDate (InstanceVariables devdata)
		{
			if(modificationDateOk)
			{
				P3Functions funcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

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
				
				devdata.GetVariable("LastModificationDate").ValueDbl = modificationDate.ToOADate();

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
				devdata.GetVariable("LastModificationDate").ValueDbl = 0.0;
				devdata.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
			}
		}
	}
}
