/*
 * Runs a device parameter upload as a state machine that is polled one step per `doJob` call,
 * filling the shared `devData` instance-variable store from the device. It first loads change
 * counters, then builds one upload packet from `getUploadItemList`. That list holds parameters
 * whose change-counter group differs, that have no group, or that are not fully loaded, minus
 * those excluded by `UploadException`. It polls the packet until done and writes the results back
 * into `devData`. Unless the job follows a download, it then reads a modification date. Finally it
 * runs the collected post-read actions, checks the serial number and stores device counter values.
 * The `comm`, `items`, `changeCounters` and `postReadActions` fields carry data between states, so
 * the state order matters.
 */
using System;
using System.Collections;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobUploadJobDis82 : CommJob
	{
		/// <summary>
		/// Current step of the state machine; `doJob` reads it on every call and moves it forward
		/// only from inside a case.
		/// </summary>
		States state;
		/// <summary>
		/// Status code of the standard-parameter packet, where 0 or 1 count as success;
		/// `GetSpecificData` uses the same `&lt;= 1` test.
		/// </summary>
		int commStatus;
		string deviceName;

		/// <summary>
		/// Upload packet created in `standardParameter`, polled in `waitingStandardParameter` and
		/// released by `Release`.
		/// </summary>
		CommPacket comm;
		
		ChangeCounterArrayList changeCounters;
		/// <summary>
		/// Items in the same order as they were added to `comm`, so `SetVariables` can pair each
		/// item with its packet entry.
		/// </summary>
		ArrayList items;
		/// <summary>
		/// Names of post-read actions gathered while building items, kept without duplicates and
		/// invoked in `doneOK`.
		/// </summary>
		ArrayList postReadActions;
		
		InstanceVariables devData;
		InstanceVariables devDataOld;
		Parameters parList;
		Transactions transactionsList;
		DtmContext context;
		SpecialCommFunctionLintable lintab;
		SpecialCommFunctionChangeCounterMet changeCounterLoader;
		SpecialCommFunctionModificationDate modificationDate;
		ArrayList changedParameterList;
		bool reloadAfterDownload;
		
		string serialNumberOld;
		ArrayList pageParameterList;
		
		public CommJobUploadJobDis82(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary, ArrayList changedParameterList)
			: base (initData, commServer, dictionary)
		{
			this.jobType = CommJob.JobTypes.uploadGui;
			this.state = States.notStarted;
			deviceName = "";
			this.items = new ArrayList();
			this.changeCounters = new ChangeCounterArrayList();
			this.postReadActions = new ArrayList();
			
			this.devData = devData;
			// Built from a serialize/deserialize round trip of `devData` at construction time,
			// before any uploaded value is written.
			this.devDataOld = InstanceVariables.DeSerialize(devData.Serialize());
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			this.lintab = null;
			this.changedParameterList = changedParameterList;
			// True when a changed-parameter list is passed. It skips the modification-date read
			// and excludes parameters whose `UploadException` is "2".
			reloadAfterDownload = changedParameterList != null;
			
#region Initialisiere Datenblock für Seiten-Upload
			
			// Page upload: a `SpecificData` of "A,B" yields a `pageParameterList` of "A" and "B".
			// Null or empty leaves the list null, which makes `GetSpecificData` return a
			// `CsrUpDownload` instead of the serialized variables.
			if (initData.SpecificData != null && initData.SpecificData != "")
			{
				pageParameterList = new ArrayList();
				string strPars = initData.SpecificData;
				
				string[] pars = strPars.Split( ',' );
				for (int i = 0; i < pars.Length; i++)
					if (pars[i] != null)
						pageParameterList.Add( pars[i] );
			}
#endregion
		}
		
		/// <summary>
		/// Called repeatedly by the base job; each call handles a single state. `releaseRequest` is
		/// tested before the switch, so a cancel ends the job on the next call whatever the current
		/// state is.
		/// </summary>
		protected override void doJob ()
		{
			if (releaseRequest)
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
			}
			else
			{
				switch (state)
				{
#region notStarted
					case States.notStarted:
						Success = true;
						postReadActions = new ArrayList();
		
						// Step keys are state numbers: 1 = `waitingBaseData`, 5 =
						// `waitingStandardParameter`, 9 = `waitingModificationDate`. Their weights
						// are 10/80/10, so the packet wait covers most of the bar.
						progressData.StartPerc = 10;
						progressData.AddStep( 1, 10, dictionary.Text("3354") );
						progressData.AddStep( 5, 80, dictionary.Text("3354") );
						progressData.AddStep( 9, 10, dictionary.Text("3354") );
						
						// Lade grundlegende Gerätedaten
						DtmMethodsBase.PrepareForChangedSerialnumber( devData, context.OnlineInfo.SerialNumber, context );
						ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(context.DeviceTypeId);

						devData.GetVariable("FirmwareVersion").ValueStr = context.OnlineInfo.FirmwareVersion.ToString();
						devData.GetVariable("FirmwareVersion").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						devData.GetVariable("SubDeviceType").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						// Saved before anything is read so `doneOK` can pass the previous serial
						// number to `PostReadCheckSerialNumber`.
						serialNumberOld = devData.GetVariable("Serialnumber").ValueStr;
						changeCounterLoader = new SpecialCommFunctionChangeCounterMet( commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList );
						state = States.waitingBaseData;
						break;
#endregion

#region waitingBaseData
					case States.waitingBaseData:
						// Progress is taken from the loader before `DoJob` runs, so it reflects
						// the previous poll.
						progress = progressData.GetProgressInfo( (int)state, changeCounterLoader.Progress, jobType );
						changeCounterLoader.DoJob();
						if (changeCounterLoader.CommFunctionState == JobStates.done)
						{
							if (changeCounterLoader.Success == true)
							{
								// Counters must be stored before `standardParameter`, because
								// `getUploadItemList` decides what to upload by comparing them.
								changeCounters = changeCounterLoader.ChangeCounterList;
								state = States.standardParameter;
							}
							else
							{
								lastError = "E" + changeCounterLoader.CommStatus.ToString() +"\n" + changeCounterLoader.ErrorMessage;
								state = States.doneError;
							}
						}
						break;
#endregion
						
#region standardParameter
					case States.standardParameter:
						comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
						// Builds the full selection; `false` means no filtering to referenced
						// variables.
						items = getUploadItemList( false );
							
						for (int i = 0; i < items.Count; i++)
						{
							upDownloadItem item = items[i] as upDownloadItem;
							VvoTransaction transaction = item.LinkedTransaction as VvoTransaction;
							// The cast holds because `getUploadItemList` creates items only for
							// `VvoTransaction` transactions.
							comm.AddParameter( item.CommIndex, transaction.Number, transaction.Escape == 1, item.VvoIndex );
						}
						state = States.waitingStandardParameter;
						break;
#endregion
						
#region waitingStandardParameter
					case States.waitingStandardParameter:
						progress = progressData.GetProgressInfo( (int)state, comm.GetProgress(), jobType );
						// `PollAsync` returns true only once the packet has finished; until then
						// the state stays and the next `doJob` call polls again.
						if (comm.PollAsync() == true)
						{
							commStatus = comm.GetCommStatus();
							if (commStatus == 0 || commStatus == 1)
							{
								for (int i = 0; i < items.Count; i++)
								{
									upDownloadItem item = items[i] as upDownloadItem;
									// Each item copies its part of the packet reply into
									// `devData`, using the `items` order that matched the packet.
									item.SetVariables( comm, devData, context, dictionary, parList );
								}
								state = States.modificationDate;
							}
							else
							{
								lastError = "E" + comm.GetCommStatus() + "\n" + comm.GetErrorText();
								state = States.doneError;
							}
						}
						break;
#endregion

#region Modifikationdatum lesen
					
					case States.modificationDate:
						// After a download the modification date is not read and the job finishes
						// directly.
						if (reloadAfterDownload == false)
						{
							modificationDate = new SpecialCommFunctionModificationDate( commServer, context, SpecialCommFunctions.CommFunctionOperations.upload, devData, parList, transactionsList );
							state = States.waitingModificationDate;
						}
						else
							state = States.doneOK;
						break;
						
#endregion
						
#region waitingModificationDate
					case States.waitingModificationDate:
						progress = progressData.GetProgressInfo( (int)state, comm.GetProgress(), jobType );
						modificationDate.DoJob();
						if (modificationDate.CommFunctionState == JobStates.done)
						{
							if (modificationDate.Success == true)
								state = States.doneOK;
							else
							{
								lastError = "E" + modificationDate.CommStatus.ToString() +"\n" + modificationDate.ErrorMessage;
								state = States.doneError;
							}
						}
						break;
#endregion
						
						
#region doneOK
						
					case States.doneOK:
						DisFunctions dis = new DisFunctions();
						DtmMethodArgument arg = new DtmMethodArgument( devData, context, dictionary, 0 );
						// Actions run by name in the order first seen while building items, each
						// at most once.
						for (int i = 0; i < postReadActions.Count; i++)
							dis.InvokeFunction( postReadActions[i] as string, arg, null );

						// Compares against the serial number captured in `notStarted` before the
						// upload overwrote it.
						dis.PostReadCheckSerialNumber( serialNumberOld, arg );
						
						devData.GetVariable("FirmwareVersionAscii").ValueStr = dis.GetFirmwareVersionAscii( arg );
						devData.GetVariable("FirmwareVersionAscii").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						 
						// Each counter's device value goes into the variable of the same name;
						// counters with no such variable in `devData` are skipped.
						for (int i = 0; i < changeCounters.Count; i++)
						{
							ChangeCounter cnt = changeCounters[i] as ChangeCounter;
							InstanceVariable v = devData.GetVariable( cnt.Name );
							if (v != null)
							{
								v.ValueLong = cnt.CounterDevice;
								v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
							}
						}
						
						// Called after all writes above, so the uploaded and derived values are
						// included in the reset.
						devData.ResetModified();
						Success = true;
						progress = new ProgressInfo( jobType, "", 100, false );
						jobDone = true;
						break;
#endregion

#region doneError
					case States.doneError:
						Success = false;
						progress = new ProgressInfo( jobType, "", 100, false );
						jobDone = true;
						break;
#endregion
				}
			}
		}
		
		/// <summary>
		/// Cancels a pending line-table function and releases the packet if they were created; both
		/// may still be null if the job never reached them.
		/// </summary>
		public override void Release()
		{
			if (lintab != null)
				lintab.Cancel();
			if (comm != null)
				comm.Release();
		}
		
		/// <summary>
		/// Only the standard-parameter packet sets `commStatus`, which starts at 0, so the error
		/// branch is taken only when that packet returned a status above 1.
		/// </summary>
		public override void GetSpecificData( ref CommServiceResult res )
		{
			if (commStatus <= 1)
			{
				// Upload for Page data? Return serialized parameters.
				if (pageParameterList != null)
				{
					CsrPageUpload csrPageData = new CsrPageUpload();
					csrPageData.ParameterXml = devData.Serialize();
					res.SpecificData = csrPageData;
				}
				else
				{
					CsrUpDownload upDownData = new CsrUpDownload();
					// `deviceName` is set only in the constructor, to an empty string.
					upDownData.DeviceName = deviceName;
					res.SpecificData = upDownData;
				}
			}
			else
				res.ErrInfo = new CsrErrorInfo( commStatus.ToString(), lastError );
		}
		
		public override InstanceVariables GetVariables()
		{
			return devData;
		}
		
		public override bool VariablesChanged
		{
			// Always reports changed, whatever was uploaded.
			get {return true;}
		}
		
		/// <summary>
		/// Resolves a parameter to its transaction, builds its index array and appends it both to
		/// `items` and to the packet, so `comm` must already exist. For a block-number enum index
		/// the stored value is `blockNo + 1`, so block 2 becomes 3; other enum indices take
		/// `blockNo` itself.
		/// </summary>
		void addParameterToItemList( string parId, string blockType, int blockNo, int idx )
		{
			Parameter par = parList.Items.GetItemByName( parId );
			if (par != null)
			{
				Transaction transaction = transactionsList.Items.GetItemByName( par.TransactionName );
				// The assert acts only in debug builds; the following null check covers release
				// builds.
				Debug.Assert( transaction != null, "Fehler in Parameterdefinition: Transaktion nicht vorhanden", parId + "/" + par.TransactionName );
				if (transaction != null)
				{
					InstanceVariable var = null;
					if (blockType == "")
						var = devData.GetVariable( parId );
					else
						var = devData.GetVariable( parId, blockType, blockNo );

					VvoTransaction vvoTransaction = transaction as VvoTransaction;
					int[] indices = new int[vvoTransaction.IndexList.Length];
					for (int i = 0; i < indices.Length; i++)
					{
						VvoIndex index = vvoTransaction.IndexList[i];
						if (index is VvoIndexRef)
							indices[i] = (index as VvoIndexRef).GetData( var, devData );
						else if (index is VvoIndexEnum)
							if ((index as VvoIndexEnum).IndexType == VvoIndexEnum.IndexEnumType.blockNo)
								indices[i] = blockNo + 1;
							else
								indices[i] = blockNo;
						else
							indices[i] = (index as VvoIndexConst).IndexValue;
					}

					upDownloadItem item = new upDownloadItem( idx, transaction, indices );
					string action = (string)par.GetPropertyValue( "PostReadAction", "" );
					if (action != "" && postReadActions.Contains( action ) == false)
						postReadActions.Add( action );
					item.BlockType = blockType;
					item.BlockNo = blockNo;
					items.Add( item );
					comm.AddParameter( item.CommIndex, vvoTransaction.Number, vvoTransaction.Escape == 1, item.VvoIndex );
				}
			}
			else
				Debug.WriteLine( parId, "Fehler in Parameterdefinition" );
		}
		
		/// <summary>
		/// Alle Variablen, die Upload herstellen
		/// </summary>
		/// <returns></returns>
		ArrayList getUploadItemList( bool referencedVariablesOnly )
		{
			// index für Parameteranfrage.
			int idForCommFct = 0;

			// Interne Liste mit Upload-Elementen von diesem Sensor (Gliederung des Sensors als VVO-Array)
			ArrayList itemList = new ArrayList();

			// Liste der referenzierten Variablen
			ArrayList referencedVariables = new ArrayList();
			
			// Lese alle variablen des Sensors und erstellen Upload-Elemente daraus
			foreach (InstanceVariable iVar in devData.Variables)
			{
				// Variables with no parameter definition of the same ID are skipped.
				Parameter param = parList.Items.GetItemByName( iVar.ID );
				if (param != null)
				{
					// Zugehörige Transaktion holen
					Transaction t = transactionsList.Items.GetItemByName( param.TransactionName );
					// Only VVO transactions can be turned into upload items.
					if (t != null && t is VvoTransaction)
					{
						bool doUpload = false;
						// Feststellen, ob diese Variable geändert wurde.
						string changeCounterGroup = (string)param.GetPropertyValue( "ChangeCounterGroup", "" );
						// A parameter whose group has no entry in `changeCounters` keeps
						// `doUpload` false here; only the not-fully-loaded check below can still
						// select it.
						if (changeCounterGroup != "")
						{
							// Die Variable kann verändert worden sein
							int ccIdx = changeCounters.IndexOf( new ChangeCounter(changeCounterGroup) );
							if (ccIdx >= 0)
							{
								ChangeCounter chc = changeCounters[ccIdx] as ChangeCounter;
								// Änderung registriert.
								if (chc.IsEqual() == false)
									doUpload = true;
							}
						}
						else
						{
							// No change counter defined: always upload 
							doUpload = true;
						}
						
						// Auch aktualisieren, wenn die Variable nur teilweise vorhanden ist
						if (iVar.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
							doUpload = true;
						
						// Exceptions are applied last, so they also override the not-fully-loaded
						// rule: "1" excludes always, "2" excludes only after a download.
						if (doUpload == true)
						{
							// Ausnahmen
							ElementPropertyConst prExceptUpload = (ElementPropertyConst)param.PropertyList.GetItemByName( "UploadException" );
							if (prExceptUpload != null)
								if (prExceptUpload.ConstValue == "1"  // Nie hochladen
								    || (reloadAfterDownload == true && prExceptUpload.ConstValue == "2") ) // Nicht nach dem Download
									doUpload = false;
						}
						
						if (doUpload == true)
						{
							VvoTransaction vvoTransaction = t as VvoTransaction;
							
							// One entry per transaction index level. Reference indices are read
							// from `devData`, enum indices are set to 0, and constants are copied.
							int[] indices = new int[vvoTransaction.IndexList.Length];
							for (int i = 0; i < indices.Length; i++)
							{
								VvoIndex index = vvoTransaction.IndexList[i];
								if (index is VvoIndexRef)
								{
									// Index aus der Instanz holen
									indices[i] = (index as VvoIndexRef).GetData( null, devData );
									
									// Set of voriables for Parameter selection.
									if (referencedVariables.Contains( (index as VvoIndexRef).VariableReference ) == false )
										referencedVariables.Add( (index as VvoIndexRef).VariableReference );
								}
								else if (index is VvoIndexEnum)
									// Indexebene 1 kommt von oben: dort wird 0 eingetragen.
									indices[i] = 0;
								else
									indices[i] = (index as VvoIndexConst).IndexValue;
							}
							
							// Neuen Eintrag hinzufügen
							upDownloadItem item = new upDownloadItem( idForCommFct, t, indices );
							// Post-read actions are recorded only for parameters actually selected
							// for upload.
							string action = (string)param.GetPropertyValue( "PostReadAction", "" );
							if (action != "" && postReadActions.Contains( action ) == false)
								postReadActions.Add( action );
							// `idForCommFct` grows only for kept items, so comm indices run 0..n-1
							// in list order.
							itemList.Add( item );
							
							// Item-Zähler erhöhen
							idForCommFct++;
						}
					}
				}
			}
		
		
			// Keeps only items whose transaction content names a variable that some selected item
			// uses as an index reference; an item is added once even if several of its contents
			// match.
			if (referencedVariablesOnly == true)
			{
				ArrayList selectedItems = new ArrayList();
				
				for (int j = 0; j < itemList.Count; j++)
				{
					upDownloadItem item = itemList[j] as upDownloadItem;
					
					for (int i = 0; i < item.LinkedTransaction.Content.Length; i++)
					{
						if (referencedVariables.Contains( item.LinkedTransaction.Content[i].ParameterName ) == true)
						{
							selectedItems.Add( item );
							break;
						}
					}
				}
				
				return selectedItems;
			}
			else
				return itemList;
		}
		
		/// <summary>
		/// `modificationDate` and `waitingModificationDate` take 8 and 9 implicitly, and 9 matches
		/// the third progress step key.
		/// </summary>
		enum States
		{
			notStarted = 0,
			waitingBaseData = 1,
			referencedParameters =2,
			waitingReferencedParameters = 3,
			standardParameter = 4,
			waitingStandardParameter = 5,
			initDisplaySelection = 6,
			waitDisplaySelection = 7,

			modificationDate,
			waitingModificationDate,
			
			doneOK = 10,
			doneError = 11,
		}
	}
}
