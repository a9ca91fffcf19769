/*
 * Writes the pulse radar's reset value for tank height to the device after a download, and decides
 * whether that write is needed. DownloadRequired returns true only for pulse-type devices whose
 * probe type variable is 3, and only when the customer parameter change counter differs or the
 * reset value has been modified. DoJob writes the value as a single FLOAT struct element to VVO3
 * index 250 for pulse devices and does nothing for other types; both paths end in done.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Server side comm function for function "post download" 
	/// </summary>
	public class SpecialCommFunctionPostDownloadP3 : SpecialCommFunctions
	{
        /// <summary>
        /// Only one VVO3 index is used, the one for the radar set value.
        /// </summary>
        public enum vvo3IndexPuls
        {
            DeviceConfigPulsRadarSet = 250,
        }

		enum States {uploadStep1, uploadStep1Wait, done};
		private States state;
		private InstanceVariables devData;
		private bool writeFailed;

		private ZalvarenSubDeviceId id;

		public SpecialCommFunctionPostDownloadP3 (NetCommWrapper commServer, 
													DtmContext context,
													CommFunctionOperations operation,
													InstanceVariables devData)
			: base (commServer, context, operation)
		{
			this.devData = devData;
			state = States.uploadStep1;
			this.id = new ZalvarenSubDeviceId( context.DeviceTypeId);
		}
		
		
		public override void DoJob()
		{
			switch (state)
			{
				case States.uploadStep1:
					// Defaulting to done here lets non-pulse devices finish on the next DoJob call
					// without any communication.
					state = States.done;
                    if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameterG3(1, (Int32)vvo3IndexPuls.DeviceConfigPulsRadarSet, (byte)4);

                        CommPacket.VvoStructElement[] inData = new CommPacket.VvoStructElement[1];
                        // The struct holds one element named value of type FLOAT, taken as a
                        // double from the instance variable.
                        inData[0] = new CommPacket.VvoStructElement("value", "FLOAT", devData.GetVariable("Sensorlength_ResetValueBehaelterhoehe").ValueDbl);
                        comm.SetDataStructG3(1, ref inData);

                        state = States.uploadStep1Wait;
                    }
					break;
				
				case States.uploadStep1Wait:
					if(comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{}
						else
						{
							// The error string is reported through ErrorMessage; done reports no success.
							errorMessage = "E" + comm.GetParameterStatus(1).ToString()+ " with VVO3:"+vvo3IndexPuls.DeviceConfigPulsRadarSet.ToString();
							// Recorded as a flag instead of setting success, because the done
							// state computes success from it.
							writeFailed = true;
						}
						state = States.done;
					}
					break;

				
				case States.done:
					// Reached on every path; success unless the device rejected the write.
					success = !writeFailed;
					commFunctionState = CommJob.JobStates.done;
					break;
			}
		}

		
		public override void Cancel()
		{
			if (comm != null)
				comm.Release();	
		}


		public bool DownloadRequired(System.Collections.ArrayList changeCounters)
		{
			bool retVal = false;
            if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls &&
                devData.GetVariable("ProbetypePulsRadar").ValueInt == 3)
            {
                string s = "ChangeCounterCustomerParameter";
                int idx = changeCounters.IndexOf(new ChangeCounter(s));
                // IndexOf finds the list entry equal to a new ChangeCounter built from the name;
                // if there is none, idx is -1 and the counter is ignored.
                if ((idx >= 0) && !(changeCounters[idx] as ChangeCounter).IsEqual())
                    retVal = true;

                // Either a validModified status or a Modified flag equal to 1 counts as a change.
                if (devData.GetVariable("Sensorlength_ResetValueBehaelterhoehe").Status == InstanceVariables.InstanceDataStatusTypes.validModified
                    || devData.GetVariable("Sensorlength_ResetValueBehaelterhoehe").Modified == 1)
                    retVal = true;

            }
			return retVal;
		}
	}
}
