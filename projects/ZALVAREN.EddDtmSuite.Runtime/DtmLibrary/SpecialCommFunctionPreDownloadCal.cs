/*
 * Before a download, writes the medium type and the dielectric constant to the device when either
 * has been modified, and records both names in the caller's changedParameterList. DoJob builds one
 * packet with both values, command 126 with index 9 and command 91 with index 1, then polls it. A
 * status of 0 or 1 counts as success; anything higher becomes an error carrying the status code
 * and the device error text. When neither variable changed, the first call finishes at once with
 * success.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Server side class for the comm function pre download calibration 
	/// </summary>
	public class SpecialCommFunctionPreDownloadCal : SpecialCommFunctions
	{
		enum States {step1, step1Wait, done};
		private States state;
		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;
		private ArrayList changedParameterList;
		
		public SpecialCommFunctionPreDownloadCal (NetCommWrapper commServer, 
													DtmContext context,
													CommFunctionOperations operation,
													InstanceVariables devData,
													Parameters parList,
													Transactions transactionsList,
                                                    string unitCode,
                                                    ref ArrayList changedParameterList) : base (commServer, context, operation)
		{
			state = States.step1;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			// The field shares the caller's list object, so the names added in DoJob are visible
			// to the caller.
			this.changedParameterList = changedParameterList;
		}
		
		public override void DoJob()
		{
			switch (state)
			{
				case States.step1:
					if (devData.GetVariable("MediumTypeSel").Status == InstanceVariables.InstanceDataStatusTypes.validModified
						|| devData.GetVariable("DielectricConstant").Status == InstanceVariables.InstanceDataStatusTypes.validModified)
					{
						// Both names are added even when only one changed, since the packet always
						// writes both.
						changedParameterList.Add("MediumTypeSel");
						changedParameterList.Add("DielectricConstant");

						comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

						comm.AddParameter(0, 126, true, CommJob.IndexBytes("9"));
						comm.SetData(0, devData.GetVariable("MediumTypeSel").ValueStr);

						comm.AddParameter(1, 91, true, CommJob.IndexBytes("1"));
						comm.SetData(1, devData.GetVariable("DielectricConstant").ValueStr);

						state = States.step1Wait;
					}
					else
					{
						state = States.done;
						success = true;
						// The switch has no done case, so completion is signalled here directly.
						commFunctionState = CommJob.JobStates.done;
					}
					break;
				
				case States.step1Wait:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if(commStatus <= 1)
						{
							state = States.done;
							success = true;
							commFunctionState = CommJob.JobStates.done;
						}
						else
							setError();
					}
					break;
			}
		}


		public override void Cancel()
		{
			if (comm != null)
				comm.Release();	
		}


		private void setError()
		{
			state = States.done;
			errorMessage = "E"+comm.GetCommStatus().ToString()+"\n"+comm.GetErrorText();
			success = false;
			commFunctionState = CommJob.JobStates.done;
		}
	}
}
