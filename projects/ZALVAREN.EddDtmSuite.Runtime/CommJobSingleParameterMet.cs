/*
 * Computes a diagnosis value for the "$DeviceState" request in two uploads. The first upload reads
 * a device state and a warnings bit mask, and the second reads one text per set bit. The highest
 * status icon index among all of them decides the value written to the requested item.
 * initSpecialFunction starts the first upload. doSpecialFunction is polled, returns false while a
 * packet is pending, and moves from upload1 to upload2 on its own.
 */
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// CommJobSingleParameter Met specific part.
	/// </summary>
	public class CommJobSingleParameterMet : CommJobSingleParameter
	{
		#region states
		private enum funcStates
		{
			uninitialized,
			upload1,
			upload2
		}
		#endregion states

		private funcStates funcState;
		private string specialFunctionId;
		private int devStat;
		/// <summary>
		/// Bit mask shared by both stages. Stage one fills it and builds the packet slots from it,
		/// and stage two walks the same bits to read those slots back.
		/// </summary>
		private ByteArray ba;

		public CommJobSingleParameterMet(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary, Transactions transactionsList, Parameters parameterList, DtmContext context, FdtSingleDeviceParameter singleDeviceParameterHandler)
			: base(initData, commServer, dictionary, transactionsList, parameterList, context, singleDeviceParameterHandler)
		{
			specialFunctionId = "";
			funcState = funcStates.uninitialized;
			devStat = 0;
		}

		protected override bool initSpecialFunction(string funcId)
		{
			specialFunctionId = funcId;

			switch (specialFunctionId)
			{
				case "$DeviceState":
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameter(0, 0x48, true, IndexBytes("1,0"));		// Diagnosis
					comm.AddParameter(1, 0x9C, true, IndexBytes("2,1,0"));// Warnings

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

						// Only status 0 counts as success here, so status 1 also ends the function
						// with the error marking.
						if (commStatus == 0)
						{
							devStat = comm.GetDataInt(0);

							// Convert result to bytearray depending on the device type
							switch (context.DeviceTypeId)
							{
								// These device types use a fixed one-byte mask instead of the
								// uploaded warnings array.
								case "160624":	// Level.stick M25 (Ex ia)
								case "160391":	// GMP 54 Res
								case "161391":	// GMP 54 Gal
									ba = new ByteArray(new byte[] { 0x01 } );
									break;
								case "160625":	// Level.stick M25 (HART)
									ba = new ByteArray(new byte[] { 0x05 });
									break;
								default:
									ba = new ByteArray(comm.GetDataArray(1));
									break;
							}

							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

							// Each set bit at index idx adds slot idx + 1 with index idx + 1. For
							// example, if only bits 0 and 2 are set, slots 1 and 3 are requested.
							// With no bits set, the second packet carries no parameters.
							for (int idx = 0; idx < ba.StringValue.Length*4; idx++)
							{
								if (ba.GetBit(idx))
									comm.AddParameter(idx + 1, 0x9D, true, IndexBytes((idx + 1).ToString()));
							}
							funcState = funcStates.upload2;
						}
						else
						{
							comm = null;
							rdi.Value = "4";
							rdi.ParameterStatus = 0x80; 
							rdi.CommError= true;
							finished = true;
						}
					}
					break;

				case funcStates.upload2:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						DtmItemListItem rdi = getItemFromList(specialFunctionId, itemList);

						if (commStatus == 0)
						{
							DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							DtmMethodArgument args = new DtmMethodArgument((InstanceVariables)null, context, dictionary);

							// Starts at 0 and keeps the largest numeric icon index, so the result
							// depends on the numeric order of StatusIconId. For example, warning
							// indices 2 and 5 with a device index of 3 give 5.
							int max = 0;
							for (int idx = 0; idx < ba.StringValue.Length*4; idx++)
							{
								if (ba.GetBit(idx))
								{
									int tmp = (int)f.GetNamurStatusIconIndex(args, comm.GetDataString(idx + 1));
									if (tmp > max)
										max = tmp;
								}
							}
							int deviceStatusIconIndex = (int)f.GetNamurStatusIconIndex(args, devStat.ToString());
							if (deviceStatusIconIndex > max)
								max = deviceStatusIconIndex;
							rdi.Value = f.GetDiagnoseStatusForPactware((DtmMethodsBase.StatusIconId)max);
						}
						else
						{
							// Same error marking as the first stage, written only after the second
							// packet completes.
							rdi.Value = "4";
							rdi.ParameterStatus = 0x80; 
							rdi.CommError= true;
						}
						comm = null;
						finished = true;
					}
					break;
			}

			// done
			return finished;
		}
	}
}
