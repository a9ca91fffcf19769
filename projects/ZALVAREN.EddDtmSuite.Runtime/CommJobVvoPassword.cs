/*
 * Reads or writes two password values on a device as a state machine that moves forward one step
 * per doJob call. The constructor chooses the path from the mode attribute: "download" starts at
 * initDownload and sends the values given in the request, and any other mode starts at initUpload.
 * The upload path first reads the device's name, type and revision to check that the device is
 * supported, then reads both stored values and XORs each with a fixed mask. Results and errors are
 * collected in a CsrVvoPassword, which GetSpecificData returns.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobVvoPassword : CommJob
	{
		private States state;
		private CommPacket comm;
		private int commStatus;
		private InstanceVariables devData;
		private string newVvoPw;
		private string newVvPw;
		/// <summary>
		/// Set only from attributes present in a download request. savePw is also written to
		/// PasswordSave and decides the flag passed to SetNewVvoPassword.
		/// </summary>
		private bool saveVvoPw = false;
		private bool saveVvPw = false;
		private int savePw = 0;
		/// <summary>
		/// Result object filled by the upload path and returned by GetSpecificData whether the job
		/// succeeded or failed.
		/// </summary>
		private CsrVvoPassword sr = new CsrVvoPassword();
		private DtmContext context;
		private enum States
		{
			initUpload,
			waitingUpload1,
			waitingUpload2,
			initDownload,
			waitingDownload,
			done			
		}

		public CommJobVvoPassword(JobRequestData initData, NetCommWrapper commServer, DtmContext context, InstanceVariables devData, TextProvider dictionary):
				base(initData, commServer, dictionary)
		{
			this.jobType = JobTypes.vvoPassword;
			this.state = States.initUpload;
			this.context = context;
			this.devData = devData;
			
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(initData.SpecificData);
			string mode = doc.DocumentElement.GetAttribute("mode");
			// Any other mode, including a missing attribute, keeps the upload path set above.
			if (mode == "download")
			{				
				this.saveVvoPw = false;
				if (doc.DocumentElement.HasAttribute("newVvoPw"))
				{
					this.saveVvoPw = true;
					this.newVvoPw = doc.DocumentElement.GetAttribute("newVvoPw");
				}
				this.saveVvPw = false;
				if (doc.DocumentElement.HasAttribute("newVvPw"))
				{
					this.saveVvPw = true;
					this.newVvPw = doc.DocumentElement.GetAttribute("newVvPw");
				}
				// savePw must hold an integer: a missing attribute gives an empty string, and
				// int.Parse throws on it.
				this.savePw = int.Parse(doc.DocumentElement.GetAttribute("savePw"));
				this.state = States.initDownload;
			}
		}
		
		protected override void doJob()
		{		
			if (this.releaseRequest)
			{
				this.state = States.done;
				this.lastError =  "Canceled";
				this.Success = false;
				this.jobDone = true;
				return;
			}
			switch (this.state)
			{
				case States.initUpload:					
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);					
					this.comm.AddParameter(1, 9, true, CommJob.IndexBytes(""));			// device name
					this.comm.AddParameter(2, 29, true, CommJob.IndexBytes("0"));		// device type
					this.comm.AddParameter(3, 112, false, CommJob.IndexBytes(""));		// device revision
					this.state = States.waitingUpload1;
					break;
				
				case States.waitingUpload1:
					if (this.comm.PollAsync())
					{
						this.commStatus = this.comm.GetCommStatus();							
						if (this.commStatus == 0)
						{
							// The revision array must hold at least three bytes to build the
							// version object.
							byte[] b = this.comm.GetDataArray(3); // devicerevision -> hardware, software, firmware	
							DeviceVersionInfo sv = new DeviceVersionInfo(b[0], b[1], b[2]);
							this.sr.DeviceName = this.comm.GetDataString(1);
							this.sr.DeviceType = this.comm.GetDataInt(2);
							this.state = States.waitingUpload2;
							if (this.sr.DeviceType == 1391) sr.DeviceType = 391;	// correct NoRef-Version into std-Devicetype
							// The check runs after the 1391 remap, so 1391 is accepted through the
							// 391 case.
							switch (this.sr.DeviceType)
							{
								case 391:		// PT51
								case 662:
								case 761:
								case 762:
									break;
								case 624:		// PMP51
								case 625:		// PMP55
								case 693:		// PMC51
									// These types are accepted only with a composite version of at
									// least 1030010; older versions are rejected the same way as
									// unknown types.
									if (sv.Composite < 1030010) // FW V1.30.10
									{
										this.lastError = this.dictionary.Text("3338");
										// A failed check goes to done without setting jobDone; the
										// done state sets it on the next call.
										this.state = States.done;
										this.Success = false;
									}
									break;
								default:
									this.lastError = this.dictionary.Text("3338");
									this.state = States.done;
									this.Success = false;
									break;
							}
							// Only a supported device reaches the second upload, which reads the
							// two stored values.
							if (this.state == States.waitingUpload2)
							{
								this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
								this.comm.AddParameter(1, 161, false, CommJob.IndexBytes("1"));
								this.comm.AddParameter(2, 161, false, CommJob.IndexBytes("2"));
							}
						}
						else
						{
							this.lastError = this.dictionary.Text("104");
							this.Success = false;
							this.jobDone = true;
							this.state = States.done;
						}
					}
					break;
					
				case States.waitingUpload2:
					if (this.comm.PollAsync())
					{
						this.commStatus = this.comm.GetCommStatus();							
						if (this.commStatus == 0)
						{	
							// Each uploaded value is XORed with the hex constant 55555555 before
							// it is stored in the result.
							int tmp = this.comm.GetDataInt(1) ^ Int32.Parse("55555555", System.Globalization.NumberStyles.HexNumber);
							this.sr.PwVvo = tmp;
							tmp = this.comm.GetDataInt(2) ^ Int32.Parse("55555555", System.Globalization.NumberStyles.HexNumber);
							this.sr.PwVv = tmp;
							
							this.Success = true;
							this.jobDone = true;
							this.state = States.done;
							
						}
						else
						{
							this.lastError = this.dictionary.Text("104");
							this.Success = false;
							this.jobDone = true;
							this.state = States.done;
						}
					}
					break;
					
				case States.initDownload:
					this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
					// Only the values named in the request are added, so a request with neither
					// attribute sends a packet with no parameters.
					if (this.saveVvoPw)
					{
						int i = 0;
						// A new VVO value of "0" is sent as 0 without conversion, while the VV
						// value is always converted.
						if (this.newVvoPw != "0")
							i = this.commServer.VvoPasswordValue(this.newVvoPw);
						this.comm.AddParameter(1, 161, false, CommJob.IndexBytes("1"));		
						this.comm.SetData(1, i.ToString());				
					}
					if (this.saveVvPw)
					{
						int i = 0;
						i = this.commServer.VvoPasswordValue(this.newVvPw);
						this.comm.AddParameter(2, 161, false, CommJob.IndexBytes("2"));		
						this.comm.SetData(2, i.ToString());				
					}
					this.state = States.waitingDownload;
					break;
				
				case States.waitingDownload:
					if (this.comm.PollAsync())
					{
						this.commStatus = this.comm.GetCommStatus();							
						if (this.commStatus == 0)
						{	
							// The stored values are updated only after the device accepts the
							// download, and a savePw of 1 becomes the save flag.
							if (this.saveVvoPw) this.commServer.SetNewVvoPassword(this.newVvoPw, "PasswordVVO", this.savePw == 1);
							if (this.saveVvPw) this.commServer.SetNewVvoPassword(this.newVvPw, "PasswordVV", this.savePw == 1);
							this.devData.GetVariable("PasswordSave").ValueInt = this.savePw;
						
							this.Success = true;
							this.jobDone = true;
							this.state = States.done;
						}
						else
						{
							this.lastError = this.dictionary.Text("104");
							this.Success = false;
							this.jobDone = true;
							this.state = States.done;
						}
					}
					break;
				
				case States.done:
					// Reached after a failed device check, which does not set jobDone itself.
					this.jobDone = true;
					break;
			}			
		}
		
		public override void Release()
		{
			if(this.comm != null) this.comm.Release();
		}
			
		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Success is checked as well because a rejected device leaves commStatus at 0.
			if (this.commStatus == 0 && this.Success)
				res.SpecificData = this.sr;
			else 
			{
				// On failure the name and type are replaced with placeholders, and the status and
				// error text are added.
				this.sr.DeviceName = "---";
				this.sr.DeviceType = 0;
				res.SpecificData = this.sr;
				res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(), this.lastError);
			}
		}
	}
}
