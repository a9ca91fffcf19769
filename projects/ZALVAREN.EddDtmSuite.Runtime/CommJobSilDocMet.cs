/*
 * Reads the device's verification texts and turns them into an XML document stored in the
 * SafeParameterization instance variable. doJob advances one state per call. It first downloads a
 * language selection to parameter 4323, then uploads a text count and a serial string from
 * parameters 4296 and 4297, then uploads three strings per text from parameter 4295. These strings
 * are combined with the device name, tag, vendor address and lock state into a Verification
 * element, and GetSpecificData returns that XML. Failing transfers end through doneOk, where
 * Success is derived from the last communication status.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobSilDocMet : CommJob
	{
		private enum States
		{
			notStarted,
			setLanguage,
			waitSetLanguage,
			waitLoadInfo,
			loadTextNo,
			waitLoadTextNo,
			loadText,
			waitLoadText,
			doneOk,
			doneError
		};

		private States state;

		private DtmContext context;
		private ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData;
		private ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList;
		private ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList;

		private int commStatus;
		private CommPacket comm;

	    /// <summary>
	    /// Holds the locale id recorded in setLanguage, either 1031 or 1033, which is written to
	    /// the Language attribute.
	    /// </summary>
	    private string verificationLanguage = "";
	    private string verificationDeviceType = "";
	    private string verificationAddress = "";
      private string verificationTag = "";
	    private string verificationStringParam = "";
	    private string verificationStringValue = "";
	    private string verificationStringParamId = "";
	    /// <summary>
	    /// Read from parameter 4296 and capped to 6 in loadText; the capped value also sizes the
	    /// read loop and the TextCount attribute.
	    /// </summary>
	    private int verificationTextCount;
	    private string verificationSnr;
	    /// <summary>
	    /// These three lists are filled in the same order, one entry per text, so index i in each
	    /// belongs to the same text.
	    /// </summary>
	    private System.Collections.ArrayList verificationName;
	    private System.Collections.ArrayList verificationValue;
	    private System.Collections.ArrayList verificationParamId;


		/// <summary>
		/// Together these form the first two parts of each 4295 index: lowByte counts texts from 1
		/// and rolls back to 1 at 255 while highByte carries. They are fields that are not reset,
		/// so a further loadText pass would continue from their last values.
		/// </summary>
		private int lowByte = 1;
		private int highByte = 0;

	    public CommJobSilDocMet(JobRequestData initData, NetCommWrapper commServer,
	                            DtmContext context,  ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables devData,
	                            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList, ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Transactions transactionsList,
	                            ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.silDocument;
			state = States.notStarted;

			this.context = context;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
		}

	    protected override void doJob()
		{
			if(releaseRequest)
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}
			switch(state)
			{
				case States.notStarted:
                    // Step ids 2 and 7 are the int values of waitSetLanguage and waitLoadText, the
                    // two states that pass (int)state to GetProgressInfo.
                    progressData.AddStep(2, 5.0, dictionary.Text("103"));
                    progressData.AddStep(7, 40.0, dictionary.Text("103"));

                    state = States.setLanguage;
					break;
				case States.setLanguage:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					comm.AddParameter(1, 4323, true, CommJob.IndexBytes("0"));
					// Locale 1031 selects one value, and any other locale falls back to the other
					// and is recorded as 1033, so the Language attribute always names one of these
					// two ids.
					if (dictionary.CurrentLanguage.LocaleId == 1031)
					{
						comm.SetData(1, CommJob.IndexBytes("49"));
					    verificationLanguage = (1031).ToString();
					}
						// German
					else
					{
						comm.SetData(1, CommJob.IndexBytes("44"));
					    verificationLanguage = (1033).ToString();
					}
						// English
					state = States.waitSetLanguage;
					break;
				case States.waitSetLanguage:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if(comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if(commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
							// Positions 1 and 2 are the ones waitLoadInfo reads back as the text
							// count and the serial string.
							comm.AddParameter(1, 4296, true, CommJob.IndexBytes("2"));
							comm.AddParameter(2, 4297, true, CommJob.IndexBytes("1"));
							state = States.waitLoadInfo;
						}
						else
						{
							// Failures here still end through doneOk, which sets Success from
							// commStatus.
							state = States.doneOk;
							Success = false;
						}
					}
					break;
				case States.waitLoadInfo:
					if(comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if(commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
							verificationTextCount = comm.GetDataInt(1);
						    verificationSnr = comm.GetDataString(2);
						    // The lists are created here, so they are empty before waitLoadText
						    // fills them.
						    verificationName = new System.Collections.ArrayList();
						    verificationValue = new System.Collections.ArrayList();
						    verificationParamId = new System.Collections.ArrayList();

							state = States.loadText;
						}
						else
						{
							state = States.doneOk;
							Success = false;
						}
					}
					break;
				case States.loadText:
					int position = 0;
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// Caps the number of texts at 6, so at most 18 parameters go into one packet;
					// a zero or negative count adds none and yields an empty SafeParams element.
					if (verificationTextCount > 6) verificationTextCount = 6;
					for (int i = 1; i <= verificationTextCount; i++)
					{
						for (int j = 0; j <= 2; j++)
						{
							if (lowByte == 255)
							{
								lowByte = 1;
								highByte += 1;
							}
							// The index is lowByte,highByte,j,2 at packet position 3*(i-1)+j. With
							// two texts, positions 0 to 5 get 1,0,0,2 then 1,0,1,2 then 1,0,2,2
							// then 2,0,0,2 then 2,0,1,2 then 2,0,2,2.
							comm.AddParameter(position, 4295, true, CommJob.IndexBytes(lowByte.ToString() + "," + highByte.ToString() + "," + j + ",2"));
							position += 1;
						}
						lowByte += 1;
					}
					state = States.waitLoadText;
					break;
				case States.waitLoadText:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if(comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if(commStatus == (int)NetCommWrapper.VVOCommState.OK)
						{
						  // Reads back in the order loadText added them: for each text the name,
						  // then the value, then the parameter id.
						  position = 0;

						  DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace ( context.FunctionNameSpace );
						  SelectionList silParSel = functions.SilParameterList ( new DtmMethodArgument ( devData, context, dictionary ) );

						  for (int i = 1; i <= verificationTextCount; i++)
						  {
						    verificationStringParam = comm.GetDataString(position);
						    verificationName.Add(verificationStringParam);
						    position += 1;
						    verificationStringValue = comm.GetDataString(position);
						    verificationValue.Add(verificationStringValue);
						    position += 1;
						    verificationStringParamId = comm.GetDataString(position);
                            // The raw id is used as a key into the SIL parameter selection list
                            // and replaced by that entry's Label, so ParamId in the XML holds the
                            // label rather than the device value.
                            verificationStringParamId = silParSel.Items[verificationStringParamId].Label;
                            verificationParamId.Add(verificationStringParamId);
						    position += 1;
						  }

						  verificationDeviceType = devData.GetVariable("DeviceName").ValueStr;
              // Each & is doubled before it goes into the Address attribute.
              verificationAddress = context.DtmVendor.Address.Replace("&", "&&");
						  verificationTag = devData.GetVariable("DeviceTag").ValueStr;

					    XmlDocument temp = new XmlDocument();
					    temp.LoadXml("<Verification/>");
					    temp.DocumentElement.SetAttribute("Language", verificationLanguage);
					    temp.DocumentElement.SetAttribute("Name", verificationDeviceType);
					    temp.DocumentElement.SetAttribute("Tag", verificationTag );
					    temp.DocumentElement.SetAttribute("Snr", verificationSnr);
              temp.DocumentElement.SetAttribute("TextCount", verificationTextCount.ToString());
              temp.DocumentElement.SetAttribute("LockState", context.OnlineInfo.LockState.ToString());
              temp.DocumentElement.SetAttribute("Address", verificationAddress);

					    XmlElement foo = temp.CreateElement("SafeParams");
					    temp.DocumentElement.AppendChild(foo);

					    // Looks up the just-appended SafeParams element again by path from the
					    // document; it resolves to the same element.
					    foo = (XmlElement)temp.SelectSingleNode("Verification/SafeParams");
					    for (int i = 0; i < verificationTextCount; i++)
					    {
					      // Element names come from the zero-based index formatted with three
					      // digits, so the third text gives Id002.
					      XmlElement coo = temp.CreateElement("Id" + i.ToString ( "000" ));
					      coo.SetAttribute("Id", i.ToString ( "000" ));
					      coo.SetAttribute("ParamId", verificationParamId[i].ToString());
					      coo.SetAttribute("Name", verificationName[i].ToString());
					      coo.SetAttribute("Value", verificationValue[i].ToString());

					      foo.AppendChild(coo);
					    }

				      devData.GetVariable("SafeParameterization").ValueStr = temp.InnerXml;
				      // Set after the value, so the status changes only once the XML is in place.
				      devData.GetVariable("SafeParameterization").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				      state = States.doneOk;
						}
						else
						{
							// A failed text upload leaves SafeParameterization unchanged; doneOk
							// then reports failure through commStatus.
							state = States.doneOk;
						}
					}
					break;
                case States.doneOk:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    // Success is taken only from the last commStatus, so it replaces any earlier
                    // Success = false and is true only when the final transfer reported OK.
                    Success = commStatus == (int)NetCommWrapper.VVOCommState.OK;
                    jobDone = true;
                    break;
			}
		}

		public override void Release()
		{
			if(comm != null)
				comm.Release();
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
		  // Both branches return the current SafeParameterization string, which after a failure is
		  // whatever value the variable already held; only the error info and the Success flag
		  // differ.
		  if ( commStatus == 0 )
		  {
        res.SpecificData = devData.GetVariable ( "SafeParameterization" ).ValueStr;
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
