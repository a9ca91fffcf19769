using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Implementation of CommJob for reading the SIL verification data (verification string, device info and verification texts) from the device.
	/// </summary>
	public class CommJobHwVerifyP3Sil:CommJob
	{
		/// <summary>
		/// Enumerated data type of states for comm job
		/// </summary>
		private enum States: int { notStarted=0, loadStringConstant, waitLoadStringConstant, loadInfo, waitLoadInfo, request, waitRequest, waitRequestState, loadTextNo, waitLoadTextNo, loadText, waitLoadText, doneOK, doneError}
		/// <summary>
		/// Current step of the read sequence. Each doJob call runs one step and returns; a "wait"
		/// state is left only when PollAsync reports the pending packet as finished.
		/// </summary>
		private States state;

		//References to devicedata classes and DTMcontext
		private DtmContext context;
		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;

		/// <summary>
		/// Count of verification texts reported by the device, and how many have been stored so
		/// far. The progress in loadText is computed from these two values.
		/// </summary>
		private int verificationTextCount=0;
		private int verificationTextNo=0;
		/// <summary>
		/// Code for the verification language sent with the request. It is 44 unless the UI locale
		/// is 1031, in which case 49 is sent.
		/// </summary>
		private int lan=44;

		private enum EnumVerificationSelection: int
		{ChangedSilParameter, ChangedNonSilParameter, AllSilParameter, AllNonSilParameter, ElectronicSwapParameters }
		
		private enum EnumVerificationRequestState: int
		{RequestInWork, Ready,NotAvailable}

		private string verificationStringConstant;
		private string verificationSnr;
		private string verificationFirmwareVersion;
		private string subDeviceTypeId;
		/// <summary>
		/// These three lists are created together in waitLoadTextNo and filled in step, so the same
		/// index refers to one verified parameter in each. They stay null until the text count has
		/// been read.
		/// </summary>
		private ArrayList verificationParamId=null;
		private ArrayList verificationName=null;
		private ArrayList verificationValue=null;

		/// <summary>
		/// Status of the last finished packet. GetSpecificData reports success only when this is 0.
		/// </summary>
		private int commStatus;
		private CommPacket comm;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="initData">Contains values which are identificated and nessecary for comjob the only for dtm initialize purposes</param>
		/// <param name="commServer">Reference to the instance of communication library</param>
		/// <param name="Dictionary">Reference to the instance of TextProvider</param>
		public CommJobHwVerifyP3Sil(JobRequestData initData, NetCommWrapper commServer, DtmContext context, InstanceVariables devData, Parameters parList, Transactions transactionsList, TextProvider dictionary):base(initData, commServer, dictionary)
		{
			jobType=CommJob.JobTypes.hardwareVerifyP3Sil;
			state=States.notStarted;
			this.context=context;
			this.devData=devData;
			this.parList=parList;
			this.transactionsList=transactionsList;
			this.subDeviceTypeId="";

			// The language is reset for each new job because the request step changes it only for
			// locale 1031.
			this.lan=44;
		}
		
		/// <summary>
		/// Method for listening to the comm and dispatching incoming messages.
		/// </summary>
		protected override void doJob()
		{
			// A release request ends the job at once with the error "Canceled", whatever step it
			// is in. The pending packet is not polled again.
			if (releaseRequest)
			{
				state=States.doneError;
				lastError="Canceled";
				this.Success=false;
				this.jobDone=true;
				return;
			}

			switch (state)
			{
				case States.notStarted: // progress steps and sub device id
					// Three progress steps are registered before the first packet is sent.
					// loadInfo and loadText later pass their state number to GetProgressInfo.
					this.progressData.AddStep(1,20,dictionary.Text("editor_sId_121204_081339")+"...");
					this.progressData.AddStep(3,20,dictionary.Text("editor_sId_121204_081339")+"...");
					this.progressData.AddStep(10,60,dictionary.Text("editor_sId_121204_081339")+"...");

					// The sub device id selects the structure indices used by every later read and
					// write, so it must be set before loadStringConstant.
					ZalvarenSubDeviceId vsd=new ZalvarenSubDeviceId(context.DeviceTypeId);
					this.subDeviceTypeId=vsd.SubId;
					
					state=States.loadStringConstant;
					break; // job is postponed
				case States.loadStringConstant:
					this.comm=commServer.NewCommPacket(NetCommWrapper.Command.upload);
					this.comm.AddParameterG3(1,P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationString,this.subDeviceTypeId));
					state=States.waitLoadStringConstant;
					break;//job is postponed
				case States.waitLoadStringConstant:
					if (comm.PollAsync())
					{
						// comm success?
						commStatus=comm.GetCommStatus();
						if (commStatus==0)
						{
							CommPacket.VvoStructElement[] data=new CommPacket.VvoStructElement[1];
							// The check string is read as a fixed 20-character ASCII field.
							data[0]=new CommPacket.VvoStructElement("VerifyString", "ASCII", "", 20);
							this.comm.GetDataStructG3(1, ref data);
							this.verificationStringConstant=data[0].Data.ToString();
							state=States.loadInfo;
						}
						else
						{
							lastError = dictionary.Text("104");
							state=States.doneError;
						}
					}
					break;//job is postponed
				case States.loadInfo:
					// Progress is taken from the packet that has just finished, before this.comm
					// is replaced by the next one.
					this.progress=this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);

					this.comm=commServer.NewCommPacket(NetCommWrapper.Command.upload);
					this.comm.AddParameterG3(1,P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.DeviceInfo,this.subDeviceTypeId));
					// Parameter 2 is index 16. Its data is read back below as the 19-character
					// firmware version.
					this.comm.AddParameterG3(2,16);
					state=States.waitLoadInfo;
					break;//job is postponed
				case States.waitLoadInfo:
					if (comm.PollAsync())
					{
						// comm success?
						commStatus=comm.GetCommStatus();
						if (commStatus==0)
						{
							CommPacket.VvoStructElement[] data=new CommPacket.VvoStructElement[1];
							data[0]=new CommPacket.VvoStructElement("SerialNumber", "ASCII", "", 12);
							this.comm.GetDataStructG3(1, ref data);
							this.verificationSnr=data[0].Data.ToString();
							
							data=new CommPacket.VvoStructElement[1];
							data[0]=new CommPacket.VvoStructElement("FirmwareVersionAscii", "ASCII", "", 19);
							this.comm.GetDataStructG3(2, ref data);
							this.verificationFirmwareVersion=data[0].Data.ToString();
							
							state=States.request;
						}
						else
						{
							lastError = dictionary.Text("104");
							state=States.doneError;
						}
					}
					break;//job is postponed
				case States.request:
					this.comm=commServer.NewCommPacket(NetCommWrapper.Command.download);
					this.comm.AddParameterG3(1,P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationRequest,this.subDeviceTypeId));

					CommPacket.VvoStructElement[] data2=new CommPacket.VvoStructElement[2];
					// The request always asks for the electronic swap parameter selection. The
					// other selection values are never sent by this job.
					data2[0]=new CommPacket.VvoStructElement("Selection",VvoTransaction.VVODataTypes.UBYTE.ToString(), (int)EnumVerificationSelection.ElectronicSwapParameters);

					// Locale 1031 switches the device text language to code 49. Every other locale
					// keeps 44.
					if (dictionary.CurrentLanguage.LocaleId==1031) this.lan=49;
					data2[1]=new CommPacket.VvoStructElement("VerificationLanguage",VvoTransaction.VVODataTypes.UBYTE.ToString(), this.lan); 
					this.comm.SetDataStructG3(1,ref data2);
					state=States.waitRequest;
					break;//job is postponed
				case States.waitRequest:
					if (comm.PollAsync())
					{
						// comm success?
						commStatus=comm.GetCommStatus();
						if (commStatus==0)
						{
							// The state read is queued as soon as the request write succeeds. No
							// wait is added before the first poll.
							this.comm=commServer.NewCommPacket(NetCommWrapper.Command.upload);
							this.comm.AddParameterG3(1,P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationState,this.subDeviceTypeId));
							state=States.waitRequestState;
						}
						else
						{
							lastError = dictionary.Text("104");
							state=States.doneError;
						}
					}
					break;//job is postponed
				case States.waitRequestState:
					if (comm.PollAsync())
					{
						// comm success?
						commStatus=comm.GetCommStatus();
						if (commStatus==0)
						{
							CommPacket.VvoStructElement[] data=new CommPacket.VvoStructElement[1];
							data[0]=new CommPacket.VvoStructElement("State", "UBYTE");
							this.comm.GetDataStructG3(1, ref data);
							EnumVerificationRequestState requestState=(EnumVerificationRequestState)data[0].GetDataByte;

							// While the device reports RequestInWork, the state read is sent again
							// on every pass with no retry limit. Only Ready, NotAvailable or a
							// comm error leaves this loop.
							if (requestState==EnumVerificationRequestState.Ready) state=States.loadTextNo;
							else if (requestState==EnumVerificationRequestState.NotAvailable)
							{
								lastError = dictionary.Text("104");
								state=States.doneError;
							}
							else
							{
								this.comm=commServer.NewCommPacket(NetCommWrapper.Command.upload);
								this.comm.AddParameterG3(1,P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationState,this.subDeviceTypeId));
								state=States.waitRequestState;
							}
						}
						else
						{
							lastError = dictionary.Text("104");
							state=States.doneError;
						}
					}
					break;//job is postponed
				case States.loadTextNo:
					this.comm=commServer.NewCommPacket(NetCommWrapper.Command.upload);
					this.comm.AddParameterG3(1,P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationTextCount,this.subDeviceTypeId));
					state=States.waitLoadTextNo;
					break;//job is postponed
				case States.waitLoadTextNo:
					if (comm.PollAsync())
					{
						// comm success?
						commStatus=comm.GetCommStatus();
						if (commStatus==0)
						{
							CommPacket.VvoStructElement[] data=new CommPacket.VvoStructElement[1];
							data[0]=new CommPacket.VvoStructElement("Count", "UWORD");
							this.comm.GetDataStructG3(1, ref data);
							// The count is declared as UWORD but is taken through GetDataByte, so
							// only a byte-sized value ends up in verificationTextCount.
							this.verificationTextCount=data[0].GetDataByte;
							this.verificationTextNo=0;
							
							this.state=States.loadText;

							this.verificationName=new ArrayList();
							this.verificationValue=new ArrayList();
							this.verificationParamId=new ArrayList();
							// With no texts to read, the job finishes successfully with empty
							// lists, which also avoids a division by zero in loadText.
							if (this.verificationTextCount==0) this.state=States.doneOK;
						}
						else
						{
							lastError = dictionary.Text("104");
							state=States.doneError;
						}
					}
					break;//job is postponed
				case States.loadText:
					double perc=1;
					// Progress for this step covers at most half of its range. For example, with
					// 10 texts and 0 read the value is 0, and it never rises here because all
					// texts are fetched in one packet.
					perc=0.5 * this.verificationTextNo/ this.verificationTextCount;
					this.progress=this.progressData.GetProgressInfo((int)this.state, perc, this.jobType);
					
					int index=1;
					
					this.comm=commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// Every text takes three consecutive parameter slots: id, name and value. With
					// 3 texts, slots 1 to 9 are used, and waitLoadText must read them back in the
					// same order.
					for (int i=1;i<=verificationTextCount;i++)
					{
						this.comm.AddParameterG3(index,"VerificationParameterID", transactionsList, 1);
						index++;
						this.comm.AddParameterG3(index,"VerificationName", transactionsList, 1);
						index++;
						this.comm.AddParameterG3(index,"VerificationValue", transactionsList, 1);
						index++;
					}
					state=States.waitLoadText;
					break;//job is postponed
				case States.waitLoadText:
					if (comm.PollAsync())
					{
						// comm success?
						commStatus=comm.GetCommStatus();
						if (commStatus==0)
						{
							index=1;
							for (int i=1;i<=verificationTextCount;i++)
							{
								CommPacket.VvoStructElement[] data=new CommPacket.VvoStructElement[1];
								data[0]=new CommPacket.VvoStructElement("value", "UWORD");
								this.comm.GetDataStructG3(index, ref data);
								// The parameter id is kept as a string so it can be stored in the
								// same way as the name and value.
								string paramId=data[0].Data.ToString();
								index++;
								
								data=new CommPacket.VvoStructElement[1];
								data[0]=new CommPacket.VvoStructElement("name", "ASCII", "", 20);
								this.comm.GetDataStructG3(index, ref data);
								string tagName=data[0].Data.ToString();
								index++;

								data=new CommPacket.VvoStructElement[1];
								data[0]=new CommPacket.VvoStructElement("value", "ASCII", "", 20);
								this.comm.GetDataStructG3(index, ref data);
								string tagValue=data[0].Data.ToString();
								index++;

								// Counts stored texts. The three lists are appended together so
								// they stay the same length.
								this.verificationTextNo++;
								this.verificationParamId.Add(paramId);
								this.verificationName.Add(tagName);
								this.verificationValue.Add(tagValue);
							}
							this.state=States.doneOK;
						}
						else
						{
							lastError = dictionary.Text("104");
							state=States.doneError;
						}
					}
					break;//job is postponed
				case States.doneError: //Done.. Error
					this.progress=new ProgressInfo(jobType, "", 100, false);
					this.Success=false;
					this.jobDone=true;
					break; //job is done
				case States.doneOK: // done
					this.progress=new ProgressInfo(jobType, "", 100, false);
					this.Success=true;
					this.jobDone=true;
					break;
			}//switch
		}//doJob


		/// <summary>
		/// Method for releasing comm job. Aplicable for example if used connection protocol is changed
		/// </summary>
		public override void Release()
		{
			if (this.comm!=null) this.comm.Release();
		}
		
		
		/// <summary>
		/// Method which stores specific information on com comm result (CommServiceResult structure). Specific information may be for example
		/// type of operation (writing, reading ...). Stored data are applicable in more irregular events - program state data(in case of progrSaveData
		/// flag in JobRequestData do not turned off)
		/// </summary>
		/// <param name="res">Result common communication info structure</param>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			CsrHwExchangeSil sh=new CsrHwExchangeSil();
			
			// Success needs both the status of the last packet and a job that ended in doneOK.
			// The data fields may still be null if the job stopped before reaching them.
			if (commStatus==0 && state==States.doneOK) //if comm is ok
			{
				sh.Success=true;
				sh.VerifySilConstant=this.verificationStringConstant;
				sh.DeviceSnr=this.verificationSnr;
				sh.VerifyFirmwareVersion=this.verificationFirmwareVersion;
				
				res.SpecificData=sh;
				// copy comm status info
				res.Success=1;
				
				if (this.verificationName!=null)
				{
					sh.VerifyName=new string[this.verificationName.Count];
					sh.VerifyValue=new string[this.verificationValue.Count];
					sh.VerifyId=new string[this.verificationParamId.Count];
					// The arrays keep the list lengths. They are filled only when both names and
					// values are present.
					if (this.verificationName.Count>0 && this.verificationValue.Count>0)
					{
						this.verificationName.CopyTo(sh.VerifyName);
						this.verificationValue.CopyTo(sh.VerifyValue);
						this.verificationParamId.CopyTo(sh.VerifyId);
					}
				}
				
			}	
			else // if there was an error then transfer error info to export structure
			{
				sh.Success=false;
				
				res.SpecificData=sh;
				res.ErrInfo=new CsrErrorInfo(commStatus.ToString(),lastError);
				res.Success=0;    // fail comm result
			}	
		}//GetSpecificData
	}//CommJobHwVerifyP3Sil
}//ZALVAREN.EddDtmSuite.Runtime
