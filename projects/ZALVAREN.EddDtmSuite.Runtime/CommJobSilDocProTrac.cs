/*
 * Reads the device's SIL verification texts and its non-SIL texts, builds them into one XML
 * document and stores it in the SafeParameterization instance variable. doJob is a state machine
 * that does one step per call: it either queues a CommPacket and moves on, or polls the current
 * packet and, once that packet completes, reads its data and queues the next. The steps run in
 * this order: set the language, read the SIL text count and serial string, read three strings per
 * SIL text, build the SafeParams part, then the same count-and-read sequence for the non-SIL
 * texts. The dom, the ArrayLists and the lowByte/highByte index counter are shared across these
 * states, and GetSpecificData hands the stored XML to the caller.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobSilDocProTrac : CommJob
	{
		/// <summary>
		/// The current step of doJob. Its integer value is also the step number passed to
		/// progressData.GetProgressInfo.
		/// </summary>
		private States state=CommJobSilDocProTrac.States.notStarted;
		private DtmContext context;
		private Runtime.Variables.InstanceVariables devData;
		private Runtime.DeviceDescription.Parameters parList;
		private Runtime.DeviceDescription.Transactions transactionsList;
		/// <summary>
		/// Status of the most recently completed packet. doneOk derives Success from it and
		/// GetSpecificData uses it to choose between success and error reporting, so a failure
		/// status left here by any step marks the whole job as failed.
		/// </summary>
		private int commStatus;
		/// <summary>
		/// The packet in flight. Each state that queues work replaces it, and Release frees
		/// whichever packet is current.
		/// </summary>
		private CommPacket comm;
		private string verificationStringParam="";
		private string verificationStringValue="";
		private string verificationStringParamId="";
		/// <summary>
		/// A two-part counter that builds the index of each text read with parameter 199. lowByte
		/// runs from 1 to 254, then wraps to 1 while highByte goes up by one. It is not reset
		/// between the SIL and non-SIL passes, so the non-SIL reads continue from where the SIL
		/// reads stopped.
		/// </summary>
		private int lowByte=1;
		private int highByte=0;
		private string verificationLanguage="";
		private string verificationDeviceType="";
		private string verificationAddress="";
		private string verificationTag="";
		/// <summary>
		/// Holds the verification XML. waitLoadText creates its content and waitLoadNonSilText
		/// extends it, so those states must run in that order.
		/// </summary>
		XmlDocument dom;
		int verificationTextCount;
		string verificationSnr;

		/// <summary>
		/// Per-text values from the SIL read, filled at index x for text x (zero-based), so the
		/// name, value and parameter id of one text share an index.
		/// </summary>
		ArrayList verificationName;
		ArrayList verificationValue;
		ArrayList verificationParamId;

		/// <summary>
		/// The same per-text layout as the verification lists, used for the non-SIL texts.
		/// </summary>
		ArrayList nonSilName;
		ArrayList nonSilValue;
		ArrayList nonSilParamId;

		string nonSilStringParam="";
		string nonSilStringValue="";
		string nonSilStringParamId="";
		int nonSilTextCount;
		
		/// <summary>
		/// The integer values matter: progress steps are registered under 2 (waitSetLanguage) and 7
		/// (waitLoadText).
		/// </summary>
		private enum States : int
		{
			notStarted,
			setLanguage,
			waitSetLanguage,
			waitLoadInfo,
			loadTextNo,
			waitLoadTextNo,
			loadText,
			waitLoadText,
			loadInfoNonSil,
			waitLoadInfoNonSil,
			loadNonSilText,
			waitLoadNonSilText,
			doneOk,
			doneError
		}


		public CommJobSilDocProTrac(JobRequestData initData, NetCommWrapper commServer, DtmContext context, Runtime.Variables.InstanceVariables devData, Runtime.DeviceDescription.Parameters parList, Runtime.DeviceDescription.Transactions transactionsList, Text.TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = JobTypes.silDocument;
			state = States.notStarted;
			this.context = context;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			dom = new XmlDocument();
		}


		/// <summary>
		/// Each call does one step. If releaseRequest is set, the job ends as failed with
		/// "Canceled"; otherwise the case for the current state runs.
		/// </summary>
		protected override void doJob()
		{
			if( releaseRequest )
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
			}
			else
			{
				switch( state )
				{
					#region not started
					case States.notStarted:
					// The first argument matches (int)States.waitSetLanguage (2) and
					// (int)States.waitLoadText (7), two of the states that report progress through
					// GetProgressInfo.
					progressData.AddStep(2, 5, dictionary.Text("103"));
					progressData.AddStep(7, 40, dictionary.Text("103"));
					state = States.setLanguage;
					break;
					#endregion

					#region set Language
					case States.setLanguage:
					comm = commServer.NewCommPacket( NetCommWrapper.Command.download );
					comm.AddParameter(1, 227, true, IndexBytes("0"));
					// Locale 1031 (German) sends "49" and records 1031. Every other locale sends
					// "44" and records 1033, so the Language attribute of the XML always holds one
					// of these two values.
					if (dictionary.CurrentLanguage.LocaleId == 1031)
					{
						comm.SetData(1, "49");
						verificationLanguage = System.Convert.ToString(1031);
					}
					else
					{
						comm.SetData(1, "44");
						verificationLanguage = System.Convert.ToString(1033);
					}
					state = States.waitSetLanguage;
					break;
					#endregion

					#region wait set Language
					case States.waitSetLanguage:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					// While PollAsync is not true, the state stays unchanged and the next call
					// polls again.
					if( comm.PollAsync() == true )
					{//getResult and goto nextstep
						commStatus = comm.GetCommStatus();
						if( commStatus == 0 )
						{
							// Once the language is set, this queues a read of the text count (data
							// 1) and the serial string (data 2), which waitLoadInfo consumes.
							comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
							comm.AddParameter(1, 200, true, IndexBytes("2"));
							comm.AddParameter(2, 201, true, IndexBytes("1"));
							state = States.waitLoadInfo;
						}
						else
						{
							// A failure skips all remaining steps; doneOk then sets Success from
							// the non-zero commStatus.
							state = States.doneOk;
							Success = false;
						}
					}
					break;
					#endregion

					#region wait load Number of Text
					case States.waitLoadInfo:
					if( comm.PollAsync() == true )
					{//getResult and goto nextstep
						commStatus = comm.GetCommStatus();
						if( commStatus == 0 )
						{
							// The count decides how many reads loadText queues. A count of zero
							// adds no packet parameters and later no parameter elements.
							verificationTextCount = comm.GetDataInt(1);
							verificationSnr = comm.GetDataString(2);
							verificationName = new ArrayList();
							verificationValue = new ArrayList();
							verificationParamId = new ArrayList();
							state = States.loadText;
						}
						else
						{
							state = States.doneOk;
							Success = false;
						}
					}
					break;
					#endregion

					#region load Text
					case States.loadText:
					// lc is the packet slot. Each text takes three consecutive slots (sub-index iy
					// 0, 1, 2), which waitLoadText reads back in that order as name, value and
					// parameter id.
					int lc = 0;
					comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
					for(int ix = 1; ix <= verificationTextCount; ix++)
					{
						for(int iy=0; iy <= 2; iy++)
						{
							// Example with lowByte starting at 1: text 1 uses indices "1,0,0,2" to
							// "1,0,2,2" and text 254 uses "254,0,iy,2". Text 255 finds lowByte at
							// 255, wraps, and uses "1,1,iy,2".
							if(lowByte == 255)
							{
								lowByte = 1;
								highByte = highByte + 1;
							}
							comm.AddParameter(lc, 199, true, IndexBytes(lowByte+","+highByte+","+iy+",2"));
								lc++;
						}
						lowByte ++;
					}
					state = States.waitLoadText;
					break;
					#endregion

					#region wait Load Text
					case States.waitLoadText:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if( comm.PollAsync() == true )
					{//getResult and goto nextstep
						commStatus = comm.GetCommStatus();
						if( commStatus == 0 )
						{
							// i walks the packet slots in the same order loadText filled them,
							// three per text.
							int i = 0;

							// The SIL text catalogue comes from the device-type functions for the
							// context namespace. The cast to ProTracFunctions requires those
							// functions to be of that type; otherwise an InvalidCastException is
							// thrown.
							DtmLibrary.DtmMethodsBase t = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							DtmLibrary.DtmMethodArgument DMA = new DtmLibrary.DtmMethodArgument(devData, context, dictionary);
							Runtime.DtmLibrary.SelectionList silParameterList = t.SilParameterList(DMA);

							DeviceDescription.VerifyTexte text = ((DtmLibrary.ProTracFunctions)t).GetSilText(DMA);
							// The text language follows context.LanguageId, not the dictionary
							// locale used when the language was sent. Any value other than "1031"
							// gives English.
							DeviceDescription.Text.enLanguage lang = DeviceDescription.Text.enLanguage.EN;
							if (context.LanguageId == "1031") lang = DeviceDescription.Text.enLanguage.DE;

							for(int x=1; x <= verificationTextCount; x++)
							{
								verificationStringParam = comm.GetDataString(i);								
								verificationName.Add(verificationStringParam);
								i = i+1;
								verificationStringValue = comm.GetDataString(i);
								verificationValue.Add(verificationStringValue);
								i = i+1;
								verificationStringParamId = comm.GetDataString(i);
								verificationParamId.Add(verificationStringParamId);
								i = i+1;
							}
							verificationDeviceType = devData.GetVariable("DeviceName").ValueStr;
							verificationAddress = this.context.DtmVendor.Address.Replace("&", "&&"); ;
							verificationTag = devData.GetVariable("DeviceTag").ValueStr;

							// LoadXml replaces any earlier content, so each time this state
							// succeeds the document starts again from a bare Verification root.
							dom.LoadXml("<Verification/>");
							dom.DocumentElement.SetAttribute("Language", verificationLanguage);
							dom.DocumentElement.SetAttribute("Name", verificationDeviceType);
							dom.DocumentElement.SetAttribute("Tag", verificationTag);
							dom.DocumentElement.SetAttribute("Snr", verificationSnr);
							dom.DocumentElement.SetAttribute("TextCount", verificationTextCount.ToString());
							dom.DocumentElement.SetAttribute("LockState", context.OnlineInfo.LockState.ToString());
							dom.DocumentElement.SetAttribute("Address", verificationAddress);

							XmlElement newSafeParam = dom.CreateElement("SafeParams");
							dom.DocumentElement.AppendChild(newSafeParam);
							newSafeParam = (XmlElement)dom.SelectSingleNode("Verification/SafeParams");

							// For each group, groupIdList holds the element after which that
							// group's next parameter is inserted. It starts as the group node and
							// moves to each inserted parameter, so a group's parameters follow the
							// group node in read order. groupIdListID holds the matching group id
							// at the same index.
							ArrayList groupIdList = new ArrayList();
							ArrayList groupIdListID = new ArrayList();
							foreach(DeviceDescription.VerifyGroup vg in text.VerifyGroupList)
							{
								// The group id becomes the element name, so it must be a valid XML
								// name or CreateElement throws.
								XmlElement GroupNode = dom.CreateElement(vg.Id);
								GroupNode.SetAttribute("Id", vg.Id);
								GroupNode.SetAttribute("ParamId", vg.VerifyGroupName.GetItemByLanguage(lang).Textvalue);

								newSafeParam.AppendChild(GroupNode);

								groupIdList.Add(GroupNode);
								groupIdListID.Add(vg.Id);
								newSafeParam.AppendChild(GroupNode);
							}

							for(int x=0; x < verificationTextCount; x++)
							{
								// Elements are named Id plus the zero-padded position. For
								// example, the eighth text (x = 7) becomes Id007 with Id="007".
								XmlElement newParam = dom.CreateElement("Id" + x.ToString("000"));
								newParam.SetAttribute("Id", x.ToString("000"));
								string id = verificationParamId[x].ToString();
								Runtime.DeviceDescription.VerifyParameter itemP = text.VerifyParameterList.GetItemByID(id);
								// A parameter id known to the catalogue gets its localized long
								// text as ParamId. An unknown id keeps the raw device strings and
								// is appended at the end of SafeParams.
								if (itemP != null)
								{
									string paramId = itemP.VerifyLongText.GetItemByLanguage(lang).Textvalue; ;

									string paramName = verificationName[x].ToString();

									newParam.SetAttribute("ParamId", paramId);
									newParam.SetAttribute("Name", paramName);

									// An empty EnumId means a plain value. Otherwise the device
									// value is looked up as an enum item id and replaced by the
									// item's localized name, falling back to the raw value when no
									// item matches.
									if (itemP.EnumId != "")
									{
										//enum
										Runtime.DeviceDescription.VerifyEnum itemE = text.VerifyEnumsList.GetItemById(itemP.EnumId);
										Runtime.DeviceDescription.VerifyEnumItem itemEI = itemE.Items.GetItemById(verificationValue[x].ToString());
										if (itemEI != null)
											newParam.SetAttribute("Value", itemEI.VerifyEnumName.GetItemByLanguage(lang).Textvalue);
										else
											newParam.SetAttribute("Value", verificationValue[x].ToString());

									}
									else
									{	
										newParam.SetAttribute("Value", verificationValue[x].ToString()); 
									}

									// A parameter whose group is not in the catalogue's group list
									// is appended at the end instead of being placed under a
									// group.
									if (groupIdListID.Contains(itemP.GroupId))
									{
										int index = groupIdListID.IndexOf(itemP.GroupId);
										newSafeParam.InsertAfter(newParam, (XmlElement)groupIdList[index]);
										// Moving the insertion point keeps the next parameter of
										// this group after this one rather than before it.
										groupIdList[index] = newParam;
									}
									else
									{
										newSafeParam.AppendChild(newParam);
									}
								}
								else
								{
									newParam.SetAttribute("ParamId", verificationParamId[x].ToString());
									newParam.SetAttribute("Name", verificationName[x].ToString());
									newParam.SetAttribute("Value", verificationValue[x].ToString()); 
									newSafeParam.AppendChild(newParam);
								}
							}

							// An entry that still points at a group node means that group received
							// no parameters, and such nodes whose name starts with "G" are
							// removed. Groups that did receive parameters are held in the list by
							// their last parameter (named Id...), so their nodes stay in the
							// document.
							foreach (XmlElement EL in groupIdList)
							{
								if (EL.Name.StartsWith("G"))
									newSafeParam.RemoveChild(EL);
							}

							state = States.loadInfoNonSil;
						}
						else
						{
							// On failure the non-SIL part is skipped, and doneOk sets Success from
							// commStatus.
							state = States.doneOk;
						}
					}
					break;
					#endregion
				
					#region load Info NON SIL
					case States.loadInfoNonSil:
					comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
					// Only the count is read here (data 1); unlike the SIL step, no serial string
					// is read.
					comm.AddParameter(1, 200, true, IndexBytes("4"));
					state = States.waitLoadInfoNonSil;
					break;
					#endregion

					#region wait load NON SIL Text #
					case States.waitLoadInfoNonSil:
					if( comm.PollAsync() == true )
					{//getResult and goto nextstep
						commStatus = comm.GetCommStatus();
						if( commStatus == 0 )
						{
							nonSilTextCount = comm.GetDataInt(1);
							nonSilName = new ArrayList();
							nonSilValue = new ArrayList();
							nonSilParamId = new ArrayList();
							state = States.loadNonSilText;
						}
						else
						{
							state = States.doneOk;
							Success = false;
						}
					}
					break;
					#endregion

					#region load NON SIL Text
					case States.loadNonSilText:
					int lg = 0;
					comm = commServer.NewCommPacket( NetCommWrapper.Command.upload );
					// Uses the same three-slot layout as loadText, with a final index part of 4
					// instead of 2. lowByte and highByte continue from the SIL pass; for example,
					// after 3 SIL texts the first non-SIL text uses "4,0,iy,4".
					for(int ix = 1; ix <= nonSilTextCount; ix++)
					{
						for(int iy=0; iy <= 2; iy++)
						{
							if(lowByte == 255)
							{
								lowByte = 1;
								highByte = highByte + 1;
							}
							comm.AddParameter(lg, 199, true, IndexBytes(lowByte+","+highByte+","+iy+",4"));
							lg++;
						}
						lowByte ++;
					}
					state = States.waitLoadNonSilText;
					break;
					#endregion

					#region wait Load NON SIL Text
					case States.waitLoadNonSilText:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if( comm.PollAsync() == true )
					{//getResult and goto nextstep
						commStatus = comm.GetCommStatus();
						if( commStatus == 0 )
						{
							int ic = 0;


							DtmLibrary.DtmMethodsBase t = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							DtmLibrary.DtmMethodArgument DMA = new DtmLibrary.DtmMethodArgument(devData, context, dictionary);
							Runtime.DtmLibrary.SelectionList silParameterList = t.SilParameterList(DMA);

							// The catalogue and language are fetched again in the same way as in
							// waitLoadText.
							DeviceDescription.VerifyTexte text1 = ((DtmLibrary.ProTracFunctions)t).GetSilText(DMA);
							DeviceDescription.Text.enLanguage lang = DeviceDescription.Text.enLanguage.EN;
							if (context.LanguageId == "1031") lang = DeviceDescription.Text.enLanguage.DE;

							for(int x=1; x <= nonSilTextCount; x++)
							{
								nonSilStringParam = comm.GetDataString(ic);								
								nonSilName.Add(nonSilStringParam);
								ic = ic+1;
								nonSilStringValue = comm.GetDataString(ic);
								nonSilValue.Add(nonSilStringValue);
								ic = ic+1;
								nonSilStringParamId = comm.GetDataString(ic);
								nonSilParamId.Add(nonSilStringParamId);
								ic = ic+1;
							}
							dom.DocumentElement.SetAttribute("NonSilTextCount", nonSilTextCount.ToString());

							XmlElement newNonSilParam = dom.CreateElement("NonSilParams");
							dom.DocumentElement.AppendChild(newNonSilParam);
							newNonSilParam = (XmlElement)dom.SelectSingleNode("Verification/NonSilParams");

							for(int x=0; x < nonSilTextCount; x++)
							{
								// Slots where the parameter id, name and value all came back empty
								// are skipped. Because x still counts them, this leaves a gap in
								// the Id numbering.
								if(nonSilParamId[x].ToString() == string.Empty &&
									nonSilName[x].ToString() == string.Empty &&
									nonSilValue[x].ToString() == string.Empty)
								{
									continue;
								}

								XmlElement newParam = dom.CreateElement("Id" + x.ToString("000"));
								newParam.SetAttribute("Id", x.ToString("000"));
								string id = nonSilParamId[x].ToString();
								Runtime.DeviceDescription.VerifyParameter itemP = text1.VerifyParameterList.GetItemByID(id);
								if (itemP != null)
								{
									newParam.SetAttribute("ParamId", itemP.VerifyLongText.GetItemByLanguage(lang).Textvalue);
									// Unlike the SIL part, a known parameter also takes its Name
									// from the catalogue's localized parameter name instead of the
									// device string.
									newParam.SetAttribute("Name", itemP.VerifyParameterName.GetItemByLanguage(lang).Textvalue);

									if (itemP.EnumId != "")
									{
										//enum
										Runtime.DeviceDescription.VerifyEnum itemE = text1.VerifyEnumsList.GetItemById(itemP.EnumId);
										Runtime.DeviceDescription.VerifyEnumItem itemEI = itemE.Items.GetItemById(nonSilValue[x].ToString());
										if (itemEI != null)
											newParam.SetAttribute("Value", itemEI.VerifyEnumName.GetItemByLanguage(lang).Textvalue);
										else
											newParam.SetAttribute("Value", nonSilValue[x].ToString());

									}
									else
									{
										newParam.SetAttribute("Value", nonSilValue[x].ToString());
									}
								}
								else
								{
									newParam.SetAttribute("ParamId", nonSilParamId[x].ToString());
									newParam.SetAttribute("Name", nonSilName[x].ToString());

									newParam.SetAttribute("Value", nonSilValue[x].ToString());
								}
								// Non-SIL parameters are not grouped; each one is appended to
								// NonSilParams in read order.
								newNonSilParam.AppendChild(newParam);
							}

							// The finished document is stored only here and marked allDataLoaded.
							// GetSpecificData reads it back from the same variable.
							devData.GetVariable("SafeParameterization").ValueStr = dom.InnerXml;
							devData.GetVariable("SafeParameterization").Status = Runtime.Variables.InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

							state = States.doneOk;
						}
						else
						{
							state = States.doneOk;
						}
					}
					break;
					#endregion
					case States.doneOk:
					progress = new ProgressInfo(jobType, "", 100, false);
					// Failed steps also arrive here, so Success follows the last commStatus: it is
					// true only when that status is 0.
					Success = commStatus == 0;
					jobDone = true;
					break;
				}
			}
		}


		public override void Release()
		{
			if( comm != null ) comm.Release();
		}
		/// <summary>
		/// Returns the Xml document with SIL parametrization info if this is a readVerification job
		/// </summary>
		/// <param name="res">the CommServiceResult in witch the specific data must be set</param>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Both branches return the stored XML, so a failed job still hands back whatever was
			// last stored. Only the Success flag and the error info differ.
			if( commStatus == 0 )
			{
				res.SpecificData = devData.GetVariable("SafeParameterization").ValueStr;
				res.Success = 1;
			}
			else
			{
				res.SpecificData = devData.GetVariable("SafeParameterization").ValueStr;
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
				res.Success = 0;
			}
		}
	}
}
