/*
 * Runs a read or write request for single device parameters as a state machine that advances one
 * step per doJob call. The constructor resolves the requested items against the full item list.
 * The first step collects the G3 transactions that contain them, plus any "$" special ids, into
 * one ordered list. The upload states then fetch each entry in turn. For a write, the validated
 * request values are copied into the item list and each G3 transaction is downloaded again.
 * GetResultData copies the final values and statuses back into the request items.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// CommJobSingleParameter Pressure3 specific part.
	/// </summary>
	public class CommJobSingleParameterP3 : CommJob
	{
		/// <summary>
		/// Packet currently in flight. The waiting states poll it only while it is non-null and
		/// clear it once it completes.
		/// </summary>
		protected CommPacket comm = null;
		/// <summary>
		/// Last packet status. The upload, download and special-function states all treat values up
		/// to 1 as success.
		/// </summary>
		protected int commStatus = 0;

		#region PACTware_Diagnosis_States
		/// <summary>
		/// resultEvaluation writes these numbers as strings into the item value.
		/// </summary>
		private enum PactwareDiagnosisStates
		{
			DIAGNOSIS_ACTIVE = 0,		// no diagnosis message
			MAINTENANCE_REQUIRED = 1,	// maintenance required
			FAILURE = 3,				// failure
			OUT_OF_SPECIFICATION = 4,  	// out of specification
			CHECK_FUNCTION = 7,			// check function
			DIAGNOSIS_PASSIVE = 254, 	// diagnosis inactive
			NOT_SUPPORTED = 255
        }
		#endregion PACTware_Diagnosis_States

		#region States
		/// <summary> 
		/// Comm job states.
		/// </summary>
		private enum States
		{
			notStarted,				// starts the job
			waitingUploadUnits,

			nextParameterUpload,	// begin of the loop to get the parameters
			waitingUpload,			// loop
			waitingSpecialUploadFunction,
			nextParameterDownload,	// begin of the loop to set the parameters
			waitingDownload,		// loop

			doneOk,					// get parameters complete
			doneError
		}
		#endregion

		#region private_variables
		private States state = States.notStarted;

		private FdtSingleDeviceParameter singleDeviceParameterHandler = null;
		/// <summary>
		/// Full item list from the handler. It holds the working values during the job and is the
		/// source GetResultData copies from.
		/// </summary>
		protected DtmItemListItem[] itemList = null;
		/// <summary>
		/// Requested items, flagged as unknown, invalid or valid by the constructor and
		/// checkValues, and returned by GetResultData.
		/// </summary>
		private DtmItemListItem[] itemListFromRequest = null;
		/// <summary>
		/// Filled through the ref argument of GetItemsFromRequest. It stays read unless the request
		/// says otherwise.
		/// </summary>
		private FdtSingleDeviceParameter.RequestType requestType = FdtSingleDeviceParameter.RequestType.read;

		private Transactions transactionsList = null;
		private Parameters parameterList = null;
		protected DtmContext context;

		/// <summary>
		/// Mixes Transaction objects and "$" id strings in first-seen order. Both the upload loop
		/// and the download loop walk it with transactionIdx.
		/// </summary>
		private ArrayList usedTransactions;
		/// <summary>
		/// One entry per parameter of every used transaction. It acts as a value buffer, so a
		/// download can fill parameters that were not requested.
		/// </summary>
		private ArrayList uploadItems;
		/// <summary>
		/// Set to -1 before each loop so the first increment yields index 0.
		/// </summary>
		private int transactionIdx;
		#endregion
		
		#region public_methods
		public CommJobSingleParameterP3(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary, Transactions transactionsList, Parameters parameterList, DtmContext context, FdtSingleDeviceParameter singleDeviceParameterHandler)
			: base(initData, commServer, dictionary)
		{
			this.singleDeviceParameterHandler = singleDeviceParameterHandler;
			this.transactionsList = transactionsList;
			this.parameterList = parameterList;
			this.context = context;

			this.jobType = JobTypes.singleDeviceDataFdtP3;

			usedTransactions = new ArrayList();
			uploadItems = new ArrayList();

			state = States.notStarted;

			itemListFromRequest = singleDeviceParameterHandler.GetItemsFromRequest(initData.SpecificData, ref requestType);
			itemList = singleDeviceParameterHandler.GetItemsFromInfoList();

			// Items not found in the full list are flagged here. Every later step skips them.
			foreach (DtmItemListItem idl in itemListFromRequest)
			{
				DtmItemListItem item = getItemFromList(idl.Id, itemList);

				if (item == null)
				{
					idl.UnknownItem = true;
					idl.ErrorDescription = "Undefined parameter";
				}
			}
		}

		protected override void doJob()
		{
			// A release request ends the job at any step as failed and resets the state.
			if (releaseRequest)
			{
				state = States.notStarted;

				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}

			switch (state)
			{
				#region States.notStarted
				case States.notStarted:
				{
					Success = false;

					progressData.StartPerc = 5;
					progressData.AddStep(3, 50, this.dictionary.Text("5400") + "...");		// "Exchanging data"

					// Only writes are validated. checkValues sets ValidWriteValue, which later
					// decides which values are sent and returned.
					if (requestType == FdtSingleDeviceParameter.RequestType.write)
						checkValues(itemListFromRequest);

					// get all transaction(s) from parameter(s)
					uploadItems = new ArrayList();
					foreach (DtmItemListItem idl in itemListFromRequest)
					{
						if (idl.UnknownItem)
							continue;

						// Catch special functions ("$...")
						if (idl.Id.StartsWith("$"))
						{
							usedTransactions.Add(idl.Id);
							continue;
						}

						// Catch transactions
						Transaction t = transactionsList.GetItemForContent(idl.Id);

						// A parameter with no transaction is not uploaded, and its item keeps its
						// current value.
						if (t != null)
						{
							// Get transaction with all parameters which is necessary to complete the used transaction
							if (!usedTransactions.Contains(t))
							{
								usedTransactions.Add(t);

								foreach (TransactionContent tc in t.Content)
								{
									DtmItemListItem ni = new DtmItemListItem();
									ni.Id = tc.ParameterName;

									uploadItems.Add(ni);
								}
							}
						}
					}
					transactionIdx = -1;
					state = States.nextParameterUpload;

					break;
				}
				#endregion

				#region States.nextParameterUpload
				case States.nextParameterUpload:
				{
					transactionIdx++;

					if (transactionIdx >= usedTransactions.Count)
					{
						// Uploads are done. Valid request values overwrite the uploaded ones in
						// itemList so the downloads send them, and the same list is walked again
						// for downloading.
						if (requestType == FdtSingleDeviceParameter.RequestType.write)
						{
							foreach (DtmItemListItem idl in itemListFromRequest)
							{
								for (int i = 0; i < itemList.Length; i++)
								{
									if (itemList[i].Id == idl.Id && idl.ValidWriteValue)
										itemList[i].Value = idl.Value;
								}
							}

							state = States.nextParameterDownload;
							transactionIdx = -1;
						}
						else
						{
							state = States.doneOk;
						}
					}
					else
					{
						// Upload call
						if (usedTransactions[transactionIdx] is VvoG3Transaction)
						{
							VvoG3Transaction tra = usedTransactions[transactionIdx] as VvoG3Transaction;

							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							comm.AddParameterG3(1, tra.Index);

							state = States.waitingUpload;
						}
						else if (usedTransactions[transactionIdx] is string)
						{
							// The return value is ignored. Completion is detected only through
							// doSpecialFunction.
							initSpecialFunction((string)usedTransactions[transactionIdx]);
							state = States.waitingSpecialUploadFunction;
						}
					}

					break;
				}
				#endregion

				#region States.waitingUpload
				case States.waitingUpload:
				{
					// The fraction divides by count + 1, so it never reaches 1. For example, index
					// 1 of 3 entries gives 0.25.
					progress = progressData.GetProgressInfo((int)state, transactionIdx / (usedTransactions.Count + 1.0), jobType);
					if (comm != null)
					{
						if (comm.PollAsync())
						{
							commStatus = comm.GetCommStatus();
							// Any status above 1 marks every item in the full list as a
							// communication error and stores "E", the status, a newline and the
							// error text.
							if (commStatus <= 1)
							{
								// Slot 1 matches the AddParameterG3 call that built the packet.
								setVvoVariable(1, itemList, uploadItems, usedTransactions[transactionIdx] as VvoG3Transaction, true);
								state = States.nextParameterUpload;
							}
							else
							{
								foreach (DtmItemListItem idl in itemList)
									idl.CommError = true;
								lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
								state = States.doneError;
							}
							comm = null;
						}
					}

					break;
				}
				#endregion

				#region States.nextParameterDownload
				case States.nextParameterDownload:
					{
						transactionIdx++;

						// End of write operation
						if (transactionIdx >= usedTransactions.Count)
						{
							state = States.doneOk;
						}
						else
						{
							// Download call
							if (usedTransactions[transactionIdx] is VvoG3Transaction)
							{
								VvoG3Transaction tra = usedTransactions[transactionIdx] as VvoG3Transaction;

								comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
								comm.AddParameterG3(1, tra.Index);
								// Fills slot 1 with values taken from itemList, then uploadItems,
								// then nothing.
								writeVvoVariable(1, itemList, uploadItems, tra);
								// Only G3 entries create a packet to wait for; other entries are
								// skipped.
								state = States.waitingDownload;
							}
						}

						break;
					}
				#endregion

				#region States.waitingDownload
				case States.waitingDownload:
					{
						if (comm != null)
						{
							if (comm.PollAsync())
							{
								commStatus = comm.GetCommStatus();
								if (commStatus <= 1)
								{
									// With upload set to false only the statuses change. A nonzero
									// status reverts the value to OriginalValue.
									setVvoVariable(1, itemList, uploadItems, usedTransactions[transactionIdx] as VvoG3Transaction, false);
									state = States.nextParameterDownload;
								}
								else
								{
									foreach (DtmItemListItem idl in itemList)
										idl.CommError = true;
									lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
									state = States.doneError;
								}
								comm = null;
							}
						}

						break;
					}
				#endregion

				#region States.waitingSpecialUploadFunction
				case States.waitingSpecialUploadFunction:
				{
					// True means the special function has finished. The override is expected to
					// leave commStatus set, because the branch below reads it.
					if (doSpecialFunction())
					{
						if (commStatus <= 1)
						{
							state = States.nextParameterUpload;
							break;
						}
						else
						{
							foreach (DtmItemListItem idl in itemList)
								idl.CommError = true;
							lastError = this.dictionary.Text("104");		// "Communication error."
							state = States.doneError;
						}
					}

					break;
				}
				#endregion State.waitingSpecialUploadFunction

				#region States.doneError
				case States.doneError:
				{
					// Stays in this state, so every later call sets the same result again.
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;
				}
				#endregion States.doneError

				#region States.doneOk
				case States.doneOk:
				{
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;
				}
				#endregion States.doneOk

				#region default
				default:
					break;
				#endregion default
			}
		}

		/// <summary>
		/// On success, each known item of a read, or each item with a valid write value, takes its
		/// value and statuses from itemList. Items with invalid write values keep their own value
		/// and error text. On failure every known item is marked with a communication error.
		/// </summary>
		public DtmItemListItem[] GetResultData()
		{
			foreach (DtmItemListItem idl in itemListFromRequest)
			{
				if (idl.UnknownItem)
					continue;

				if (Success)
				{
					for (int i = 0; i < itemList.Length; i++)
						if (itemList[i].Id == idl.Id)
							if (idl.ValidWriteValue || requestType == FdtSingleDeviceParameter.RequestType.read)
							{
								idl.Value = itemList[i].Value;
								idl.CommError = itemList[i].CommError;
								idl.ParameterStatus = itemList[i].ParameterStatus;
							}
				}
				else
				{
					idl.CommError = true;
					idl.ErrorDescription = dictionary.Text("104");	// "Communication error."
				}
			}

			return itemListFromRequest;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
		}

		public override void Release()
		{
		}

		public FdtSingleDeviceParameter.RequestType RequestType
		{
			get 
			{ 
				return requestType; 
			}
			set 
			{ 
				requestType = value; 
			}
		}
		#endregion

		#region private_methods

		/// <summary>
		/// The parameter hides the itemList field and is given the request items. Items whose
		/// properties cannot be found are skipped, and their ValidWriteValue is left as it was.
		/// </summary>
		private void checkValues(DtmItemListItem[] itemList)
		{
			foreach (DtmItemListItem idl in itemList)
			{
				if (idl.UnknownItem)
					continue;

				string idlDataType = "";
				string idlArrayLength = "";
				string idlLowLimit = "";

				if (!singleDeviceParameterHandler.GetItemProperties(idl.Id, ref idlDataType, ref idlArrayLength, ref idlLowLimit))
					continue;

				// An array length of "0" is treated as an array, and such values are always
				// rejected.
				if (idlArrayLength == "0")
				{
					// Handle an array
					idl.ValidWriteValue = false;
					idl.InvalidValue = true;
					continue;
				}
				else
				switch (idlDataType)
				{
					case "float":
						try
						{
							// float.Parse uses the current culture, so whether a decimal comma or
							// point is accepted depends on it.
							float.Parse(idl.Value);
						}
						catch
						{
							idl.ValidWriteValue = false;
							idl.InvalidValue = true;
							idl.ErrorDescription = dictionary.Text("8057");	// "Xml parse error: Value not valid."
						}
						continue;
						
					case "byte":
					case "int":
					case "unsigned":
					case "enumerator":
						try
						{
							int.Parse(idl.Value);
						}
						catch
						{
							idl.ValidWriteValue = false;
							idl.InvalidValue = true;
							idl.ErrorDescription = dictionary.Text("8057");	// "Xml parse error: Value not valid."
						}
						continue;
				}

				// Reached only for data types that match no case above. The listed types move on
				// to the next item straight after their parse check.
				idl.ValidWriteValue = true;
			}
		}
		
		/// <summary>
		/// Linear search that returns the first item with a matching id, or null.
		/// </summary>
		protected DtmItemListItem getItemFromList(string id, DtmItemListItem[] items)
		{
			// Search for item in array
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i].Id == id)
					return items[i];
			}
			return null;
		}

		/// <summary>
		/// Entries that are not DtmItemListItem are skipped rather than cast.
		/// </summary>
		protected DtmItemListItem getItemFromList(string id, ArrayList items)
		{
			// Search for item in arraylist
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] is DtmItemListItem)
					if ((items[i] as DtmItemListItem).Id == id)
						return items[i] as DtmItemListItem;
			}
			return null;
		}

		/// <summary>
		/// Decodes the transaction structure in slot idx. A null result changes nothing. Each
		/// element is matched by name in both lists, and all of them get the single parameter
		/// status of the slot. Status 0 with upload stores the value and its OriginalValue. A
		/// nonzero status restores OriginalValue. Only items from the full list go through
		/// resultEvaluation.
		/// </summary>
		private void setVvoVariable(int idx, DtmItemListItem[] itemList, ArrayList uploadItems, VvoG3Transaction tra, bool upload)
		{
			// Extract upload data
			CommPacket.VvoStructElement[] e = comm.GetDataStructG3ForTransaction(idx, tra, context.OnlineInfo.Vvo3ParameterVersion);
			if (e == null)
				return;

			// Go through each element of the uploaded transaction
			foreach (CommPacket.VvoStructElement i in e)
			{
				// Save the element into uploadList for next usages
				DtmItemListItem item = getItemFromList(i.Name, uploadItems);
				if (item != null)
				{
					item.ParameterStatus = comm.GetParameterStatus(idx);
					if (item.ParameterStatus == 0)
					{
						if (upload)
						{
							item.Value = i.Data.ToString();
							item.OriginalValue = item.Value;
						}
					}
					else
						item.Value = item.OriginalValue;
				}

				// Transfer the element into itemList if it is requested
				item = getItemFromList(i.Name, itemList);
				if (item != null)
				{
					item.ParameterStatus = comm.GetParameterStatus(idx);
					if (item.ParameterStatus == 0)
					{
						if (upload)
						{
							item.Value = i.Data.ToString();
							item.OriginalValue = item.Value;
						}
					}
					else
						item.Value = item.OriginalValue;

					// Convert the result depending on whether there is a conversion table in the XML description
					resultEvaluation(item);
				}
			}
		}

		private void writeVvoVariable(int idx, DtmItemListItem[] itemList, ArrayList uploadItems, VvoG3Transaction tra)
		{
			// One element per transaction content entry. i advances in every branch, so every slot
			// is filled.
			CommPacket.VvoStructElement[] e = new CommPacket.VvoStructElement[tra.Content.Length];
			
			int i=0;
			foreach (TransactionContent tc in tra.Content)
			{
				DtmItemListItem item = getItemFromList(tc.ParameterName, itemList);

				if (item != null)
				{
					e[i++] = new CommPacket.VvoStructElement(tc.ParameterName, tc.DataType.ToString(), item.Value, tc.ArrayLength);
				}
				else
				{
					// from upload buffer
					item = getItemFromList(tc.ParameterName, uploadItems);
					if (item != null)
					{
						e[i++] = new CommPacket.VvoStructElement(tc.ParameterName, tc.DataType.ToString(), item.Value, tc.ArrayLength);
					}
					else
					{
						// If no value attached only provide the parameter name 
						// so that the module will upload it itself
						e[i++] = new CommPacket.VvoStructElement(tc.ParameterName, tc.DataType.ToString(), null, tc.ArrayLength);
					}
				}
			}
			comm.SetDataStructG3(idx, ref e);
		}

		/// <summary>
		/// Only items named "PACTwareDeviceState" are rewritten. Int32.Parse throws on a
		/// non-numeric value. A "NamurState" item is first turned into an icon index. The icon
		/// index then maps to the diagnosis code; for example, error becomes "3". Numbers with no
		/// matching case leave the value unchanged.
		/// </summary>
		private void resultEvaluation(DtmItemListItem it)
		{
			// If this is a PACTware specific Diagnosis calculation

			if (it.Name == "PACTwareDeviceState")
			{
				int itInt = Int32.Parse(it.Value);
				if (it.Id == "NamurState")
				{
					// Convert and set in PACTware Format
					DtmMethodArgument args = null;  // in _GetStatusIconIndex not used anyway
					
					DtmMethodsBase f = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
					DtmMethodsBase.StatusIconId icn = f.GetNamurStatusIconIndex(args, it.Value);

					itInt = (int)icn;
				}

				// Convert to strange PACTware Format
				switch (itInt)
				{
					case (int)DtmMethodsBase.StatusIconId.error:
						it.Value = ((int)PactwareDiagnosisStates.FAILURE).ToString();
						break;
					case (int)DtmMethodsBase.StatusIconId.warning:
						it.Value = ((int)PactwareDiagnosisStates.MAINTENANCE_REQUIRED).ToString();
						break;
					case (int)DtmMethodsBase.StatusIconId.ok:
						it.Value = ((int)PactwareDiagnosisStates.DIAGNOSIS_ACTIVE).ToString();
						break;
					case (int)DtmMethodsBase.StatusIconId.unknown:
						it.Value = ((int)PactwareDiagnosisStates.NOT_SUPPORTED).ToString();
						break;
					case (int)DtmMethodsBase.StatusIconId.underSpecification:
						it.Value = ((int)PactwareDiagnosisStates.OUT_OF_SPECIFICATION).ToString();
						break;
					case (int)DtmMethodsBase.StatusIconId.checkFunction:
						it.Value = ((int)PactwareDiagnosisStates.CHECK_FUNCTION).ToString();
						break;
				}
			}
		}
		#endregion

		#region Virtual_Methods
		/// <summary>
		/// With these defaults a "$" entry keeps the job in waitingSpecialUploadFunction, because
		/// doSpecialFunction never reports completion.
		/// </summary>
		protected virtual bool initSpecialFunction(string funcId)
		{
			return false;
		}

		protected virtual bool doSpecialFunction()
		{
			return false;
		}
		#endregion Virtual_Methods
	}
}
