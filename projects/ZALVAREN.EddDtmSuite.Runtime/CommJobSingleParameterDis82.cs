/*
 * Reads a fixed set of device values for the "$DeviceState" request in one upload packet, stores
 * them in a private set of instance variables and turns them into a single diagnosis value.
 * initSpecialFunction must run first, because it builds the packet and moves the job to upload1.
 * doSpecialFunction is then called repeatedly. It returns false while the packet is pending and
 * true once the result is written to the matching item, and it leaves commStatus set from the
 * packet.
 */
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// CommJobSingleParameter Display&Adjustment_82 specific part.
	/// </summary>
	public class CommJobSingleParameterDis82 : CommJobSingleParameter
	{
		#region states
		private enum funcStates
		{
			uninitialized,
			upload1
		}
		#endregion states

		/// <summary>
		/// Set to upload1 only by the "$DeviceState" case. In any other state doSpecialFunction
		/// does nothing and returns false.
		/// </summary>
		private funcStates funcState;
		private string specialFunctionId;
		private int devStat;
		private InstanceVariables devData;

		public CommJobSingleParameterDis82(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary, Transactions transactionsList, Parameters parameterList, DtmContext context, InstanceVariables devData, FdtSingleDeviceParameter singleDeviceParameterHandler)
			: base(initData, commServer, dictionary, transactionsList, parameterList, context, singleDeviceParameterHandler)
		{
			specialFunctionId = "";
			funcState = funcStates.uninitialized;
			devStat = 0;
			// Keeps the result of a serialize/deserialize round trip of the passed variables, not
			// the passed reference itself. doSpecialFunction writes uploaded values into this
			// object before computing the state.
			this.devData = InstanceVariables.DeSerialize(devData.Serialize());
		}

		/// <summary>
		/// Always returns true. For any id other than "$DeviceState" no packet is built and
		/// funcState is not changed.
		/// </summary>
		protected override bool initSpecialFunction(string funcId)
		{
			specialFunctionId = funcId;

			switch (specialFunctionId)
			{
				case "$DeviceState":
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

					// The slot numbers given here are the indices read back with GetDataInt and
					// GetParameterStatus in doSpecialFunction, so both places must stay in step.
					comm.AddParameter(0, 0x9D, true, IndexBytes("1"));				// Loopstatus
					// Adds slots 1 to 4, each with index {i, 1}. For example, i = 3 gives slot 3
					// with {3, 1}.
					for (int i=1;i<=4;i++)
						comm.AddParameter(i, 0x48, true, new int[] { i, 1 });	// Hart Pv,Sv,Tv,Qv
					
					comm.AddParameter(5, 0x1D, true, new int[] { 0 });				// HartCommunication

					comm.AddParameter(6, 0x7F, true, new int[] { 1, 0 });			// device page idx

					// All display value selects
					comm.AddParameter(7, 0x95, true, new int[] { 1, 18, 3 });	// DisplayedValue1Select
					comm.AddParameter(8 , 0x95, true, new int[] { 1, 19, 3 }); // DisplayedValue2Select
					comm.AddParameter(9 , 0x95, true, new int[] { 1, 20, 3 }); // DisplayedValue3Select
					comm.AddParameter(10, 0x95, true, new int[] { 1, 21, 3 }); // DisplayedValue4Select

					funcState = funcStates.upload1;
					break;

				default:
					break;
			}
			return true;
		}

		protected override bool doSpecialFunction()
		{
			bool finished = false;

			switch (funcState)
			{
				case funcStates.upload1:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						DtmItemListItem rdi = getItemFromList(specialFunctionId, itemList);

						// Status 0 or 1 counts as success. Higher values take the error branch and
						// leave devData untouched.
						if (commStatus <= 1)
						{
							// diagnosis ==> device_status
							devData.GetVariable("Loopstatus").ValueInt = comm.GetDataInt(0);

							// display values
							devData.GetVariable("HartCommunication").ValueInt = comm.GetDataInt(5);
							// The four HART values are copied only when HartCommunication reads
							// 820. Otherwise their previous values stay and only their status is
							// marked invalid. Each status follows its own slot's parameter status,
							// where 0 means loaded.
							if (devData.GetVariable("HartCommunication").ValueInt == 820)
							{
								devData.GetVariable("HartPvState").ValueInt = comm.GetDataInt(1);
								devData.GetVariable("HartSvState").ValueInt = comm.GetDataInt(2);
								devData.GetVariable("HartTvState").ValueInt = comm.GetDataInt(3);
								devData.GetVariable("HartQvState").ValueInt = comm.GetDataInt(4);

								devData.GetVariable("HartPvState").Status = comm.GetParameterStatus(1) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;
								devData.GetVariable("HartSvState").Status = comm.GetParameterStatus(2) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;
								devData.GetVariable("HartTvState").Status = comm.GetParameterStatus(3) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;
								devData.GetVariable("HartQvState").Status = comm.GetParameterStatus(4) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;
							}
							else
							{
								devData.GetVariable("HartPvState").Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
								devData.GetVariable("HartSvState").Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
								devData.GetVariable("HartTvState").Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
								devData.GetVariable("HartQvState").Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
							}

							// All display value selects
							devData.GetVariable("PlicscomPageIdSel").ValueInt = comm.GetDataInt(6);
							devData.GetVariable("DisplayedValue1Sel").ValueInt = comm.GetDataInt(7);
							devData.GetVariable("DisplayedValue2Sel").ValueInt = comm.GetDataInt(8);
							devData.GetVariable("DisplayedValue3Sel").ValueInt = comm.GetDataInt(9);
							devData.GetVariable("DisplayedValue4Sel").ValueInt = comm.GetDataInt(10);

							// All display value status's
							devData.GetVariable("DisplayedValue1Sel").Status = comm.GetParameterStatus(7) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;
							devData.GetVariable("DisplayedValue2Sel").Status = comm.GetParameterStatus(8) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;
							devData.GetVariable("DisplayedValue3Sel").Status = comm.GetParameterStatus(9) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;
							devData.GetVariable("DisplayedValue4Sel").Status = comm.GetParameterStatus(10) == 0 ? InstanceVariables.InstanceDataStatusTypes.allDataLoaded : InstanceVariables.InstanceDataStatusTypes.invalidModified;

							// The device state is computed from the whole of devData, so every
							// variable above must be written first. Its numeric result is mapped
							// to an icon index, and that index is mapped to the value placed in
							// the requested item.
							DisFunctions f = new DisFunctions();
							DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary);
							devStat = f.CalculateDeviceState(args);
							if (rdi != null) rdi.Value = f.GetDiagnoseStatusForPactware( f.GetNamurStatusIconIndex(args, devStat.ToString()) );
						}
						else if (rdi != null)
						{
							// A failed upload writes the fixed value "4" with parameter status
							// 0x80 and sets the communication error flag.
							rdi.Value = "4";
							rdi.ParameterStatus = 0x80; 
							rdi.CommError= true;
						}

						// Reached on success and on failure alike. The packet is dropped, and true
						// tells the caller the function has finished.
						comm = null;
						finished = true;
					}
					break;
			}

			return finished;
		}
	}
}
