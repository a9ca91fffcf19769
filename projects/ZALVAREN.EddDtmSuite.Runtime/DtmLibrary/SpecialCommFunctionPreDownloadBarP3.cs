/*
 * Writes the active pressure application to the device before a download, when DownloadRequired
 * has found that it changed. DownloadRequired has to run before DoJob, because it is the only
 * place that sets applChanged. That flag decides whether DoJob sends the application or goes
 * straight to done. DownloadRequired also reports a download as required when any of five unit
 * variables is validModified, but those unit changes do not set applChanged. An error ends the job
 * with a localized message from the dictionary.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Server side class for the comm function CommFunctionPreDownloadBar 
	/// Tasks are downloading the active application and detecting physical unit changes
	/// </summary>
	public class SpecialCommFunctionPreDownloadBarP3 : SpecialCommFunctions
	{
		enum States {downloadStepAppl, downloadStepApplWait, downloadStepUnit, downloadStepUnitWait, done};
		private States state;
		private InstanceVariables devData;
		private ZalvarenSubDeviceId id;
		

		private Transactions transactionsList;	// used for downloading application
		private TextProvider dictionary;		// contains error text if an error occurs

		// store download process
		private bool applChanged = false;

		
		public SpecialCommFunctionPreDownloadBarP3 (NetCommWrapper commServer, 
							DtmContext context,
							CommFunctionOperations operation,
							InstanceVariables devData,
							TextProvider dictionary,
							Transactions transactionsList) : base (commServer, context, operation)
		{
			this.devData = devData;
			this.transactionsList = transactionsList;
			this.dictionary = dictionary;

			state = States.downloadStepAppl;
			id = new ZalvarenSubDeviceId(context.DeviceTypeId);
		}
		
		
		public override void DoJob()
		{
			switch (state)
			{
				//***************
				// downloadStepAppl
				//***************
				case States.downloadStepAppl:
					if(applChanged)
					{
						comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
						// The application value is passed as the only argument of the
						// ApplicationConfigPressure transaction in item 1.
						comm.AddParameterG3(1, "ApplicationConfigPressure", transactionsList, 1, new object[] { devData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueStr });
						state = States.downloadStepApplWait;
					}
					else
						state = States.done;
					break;
				
				case States.downloadStepApplWait:
					// Returning early while the transfer runs has the same effect as break, as
					// nothing follows the switch.
					if (!comm.PollAsync())
						return;
                    commStatus = comm.GetCommStatus();
                    if (commStatus == 0)
                        state = States.done;
                    else
                        setError();
					break;


				case States.done:
					// Coming from downloadStepAppl or downloadStepApplWait, this state means the
					// write succeeded or was not needed.
					success = true;
					commFunctionState = CommJob.JobStates.done;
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
			errorMessage = dictionary.Text("dev_sId_131106_143624"); // "Send process was interrupted by error";
			success = false;
			commFunctionState = CommJob.JobStates.done;
		}
		

		
		public bool DownloadRequired(ArrayList changeCounters)
		{
			bool downloadReq = false;
			
			string s = "ChangeCounterCustomerParameter";
			// The counter is looked up as an equal ChangeCounter for that name; a differing
			// counter means both a download and an application write.
			int idx = changeCounters.IndexOf(new ChangeCounter(s));
			if((idx >= 0) && !(changeCounters[idx] as ChangeCounter).IsEqual())
			{
				downloadReq = true;
				applChanged = true;
			}

            if (devData.GetVariable("ApplicationConfigPressure_ActiveApplication").Status == InstanceVariables.InstanceDataStatusTypes.validModified)
            {
                applChanged = true;
                downloadReq = true;
            }

			if( devData.GetVariable("DeviceUnits_PhysicalValueUnit").Status == InstanceVariables.InstanceDataStatusTypes.validModified
				|| devData.GetVariable("DeviceUnits_TemperatureUnit").Status == InstanceVariables.InstanceDataStatusTypes.validModified
				|| devData.GetVariable("DeviceUnits_DensityUnit").Status == InstanceVariables.InstanceDataStatusTypes.validModified
				|| devData.GetVariable("DeviceUnits_FlowUnit").Status == InstanceVariables.InstanceDataStatusTypes.validModified
				|| devData.GetVariable("DeviceUnits_PressureUnit").Status == InstanceVariables.InstanceDataStatusTypes.validModified)
				downloadReq = true;

			return downloadReq;
		}
	}
}
