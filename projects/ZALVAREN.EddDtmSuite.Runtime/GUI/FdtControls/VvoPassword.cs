/*
 * Lets the user turn password protection for DTM and VV passwords on or off and send the new
 * passwords to the device. Initialisation asks the business object, via "NewCommJob", for an
 * upload of the current password status, and serviceCallback turns its result into the radio
 * buttons and field values. Apply and OK validate the fields, then send a download job built from
 * them. The state field records which result is expected next, and the OK button's setCloseUI flag
 * defers closing until that download result has arrived.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	public class VvoPassword : FdtControlSimpleSg
	{
		#region Member Definitions
		/// <summary>
		/// The default value, uninitialized, holds until addFdtAxInit starts the upload job; a
		/// result arriving in uninitialized or ready is ignored apart from error handling.
		/// </summary>
		private enum States
		{
			uninitialized = 0,
			connecting,
			download,
			ready,
			error,
		}

		/// <summary>
		/// Moves to connecting or download when a job is accepted, to ready once its result is
		/// handled, and to error when a job is refused or reports failure.
		/// </summary>
		private VvoPassword.States state;
		/// <summary>
		/// Device password status from the upload result; PwVv and PwVvo both zero means no
		/// password is set.
		/// </summary>
		private ZALVAREN.EddDtmSuite.Runtime.CsrVvoPassword sr;
		/// <summary>
		/// When false, the VV field is neither validated nor sent on its own; SaveChangedPw
		/// overwrites it with the DTM field before building the request.
		/// </summary>
		private bool showVV;
		private bool setCloseUI;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
		#endregion
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label2;
		private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox sgSavePw;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgPwVv;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgPwDtm;
		private System.Windows.Forms.RadioButton rbActivated;
		private System.Windows.Forms.RadioButton rbDeactivated;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panelData;
		private System.Windows.Forms.Panel panelPic;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOK;
		private System.ComponentModel.Container components;

		public VvoPassword()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}


		/// <summary>
		/// The radio buttons share panelData, so checking one unchecks the other; panelAction,
		/// panelParameter, buttonClose and statusBar1 come from the base class and are only
		/// repositioned here.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel2 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.sgSavePw = new ZALVAREN.EddDtmSuite.sgControls.sgCheckbox();
			this.sgPwVv = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.sgPwDtm = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.rbActivated = new System.Windows.Forms.RadioButton();
			this.rbDeactivated = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.panelData = new System.Windows.Forms.Panel();
			this.panelPic = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.cmdApply = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.panelAction.SuspendLayout();
			this.panelParameter.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panelData.SuspendLayout();
			this.panelPic.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelAction
			// 
			this.panelAction.Controls.Add(this.cmdApply);
			this.panelAction.Controls.Add(this.cmdCancel);
			this.panelAction.Controls.Add(this.cmdOK);
			this.panelAction.Location = new System.Drawing.Point(0, 576);
			this.panelAction.Name = "panelAction";
			this.panelAction.Size = new System.Drawing.Size(696, 40);
			this.panelAction.Controls.SetChildIndex(this.buttonClose, 0);
			this.panelAction.Controls.SetChildIndex(this.cmdOK, 0);
			this.panelAction.Controls.SetChildIndex(this.cmdCancel, 0);
			this.panelAction.Controls.SetChildIndex(this.cmdApply, 0);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(280, 8);
			this.buttonClose.Name = "buttonClose";
			// 
			// panelParameter
			// 
			this.panelParameter.Controls.Add(this.panelData);
			this.panelParameter.Controls.Add(this.panelPic);
			this.panelParameter.Name = "panelParameter";
			this.panelParameter.Size = new System.Drawing.Size(675, 528);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 616);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(696, 24);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label2);
			this.panel2.Controls.Add(this.sgSavePw);
			this.panel2.Controls.Add(this.sgPwVv);
			this.panel2.Controls.Add(this.sgPwDtm);
			this.panel2.Location = new System.Drawing.Point(24, 64);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(608, 168);
			this.panel2.TabIndex = 7;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(592, 40);
			this.label2.TabIndex = 3;
			this.label2.Text = "Die Aktivierung des Zugriffsschutz ist nur möglich, wenn für DTMs und VV (Visual " +
				"ZALVAREN)  ein Passwort definiert wird. Dabei können sowohl unterschiedliche, als au" +
				"ch identische Passworte gewählt werden.";
			// 
			// sgSavePw
			// 
			sgSavePw.CurrentValue = true;
			this.sgSavePw.HelpLink = null;
			this.sgSavePw.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			sgSavePw.Label = "Save passwords on PC";
			this.sgSavePw.Location = new System.Drawing.Point(0, 136);
			this.sgSavePw.Name = "sgSavePw";
			this.sgSavePw.Size = new System.Drawing.Size(480, 24);
			this.sgSavePw.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgSavePw.TabIndex = 2;
			this.sgSavePw.ToolTip = null;
			this.sgSavePw.ToolTipStatus = null;
			// 
			// sgPwVv
			// 
			sgPwVv.CurrentUnit = "";
			sgPwVv.CurrentValue = null;
			sgPwVv.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			sgPwVv.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			sgPwVv.FormatInfo = 0;
			this.sgPwVv.HelpLink = null;
			this.sgPwVv.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			sgPwVv.Label = "VV Password";
			this.sgPwVv.Location = new System.Drawing.Point(0, 88);
			this.sgPwVv.Name = "sgPwVv";
			sgPwVv.Readonly = false;
			this.sgPwVv.Size = new System.Drawing.Size(480, 24);
			this.sgPwVv.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgPwVv.TabIndex = 1;
			this.sgPwVv.ToolTip = null;
			this.sgPwVv.ToolTipStatus = null;
			sgPwVv.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgPwVv.ValueChanged += new System.EventHandler(this.sgPwVv_ValueChanged);
			// 
			// sgPwDtm
			// 
			sgPwDtm.CurrentUnit = "";
			sgPwDtm.CurrentValue = null;
			sgPwDtm.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			sgPwDtm.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			sgPwDtm.FormatInfo = 0;
			this.sgPwDtm.HelpLink = null;
			this.sgPwDtm.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			sgPwDtm.Label = "DTM-Password";
			this.sgPwDtm.Location = new System.Drawing.Point(0, 56);
			this.sgPwDtm.Name = "sgPwDtm";
			sgPwDtm.Readonly = false;
			this.sgPwDtm.Size = new System.Drawing.Size(480, 24);
			this.sgPwDtm.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgPwDtm.TabIndex = 0;
			this.sgPwDtm.ToolTip = null;
			this.sgPwDtm.ToolTipStatus = null;
			sgPwDtm.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgPwDtm.ValueChanged += new System.EventHandler(this.sgPwDtm_ValueChanged);
			// 
			// rbActivated
			// 
			this.rbActivated.Location = new System.Drawing.Point(16, 40);
			this.rbActivated.Name = "rbActivated";
			this.rbActivated.Size = new System.Drawing.Size(448, 16);
			this.rbActivated.TabIndex = 6;
			this.rbActivated.Text = "Activated";
			this.rbActivated.CheckedChanged += new System.EventHandler(this.rbActivated_CheckedChanged);
			// 
			// rbDeactivated
			// 
			this.rbDeactivated.Location = new System.Drawing.Point(16, 16);
			this.rbDeactivated.Name = "rbDeactivated";
			this.rbDeactivated.Size = new System.Drawing.Size(400, 16);
			this.rbDeactivated.TabIndex = 5;
			this.rbDeactivated.Tag = "";
			this.rbDeactivated.Text = "DeActivated";
			this.rbDeactivated.CheckedChanged += new System.EventHandler(this.rbDeactivated_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(184, 24);
			this.label1.TabIndex = 4;
			this.label1.Text = "Password protection";
			// 
			// panelData
			// 
			this.panelData.Controls.Add(this.panel2);
			this.panelData.Controls.Add(this.rbActivated);
			this.panelData.Controls.Add(this.rbDeactivated);
			this.panelData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelData.Location = new System.Drawing.Point(0, 224);
			this.panelData.Name = "panelData";
			this.panelData.Size = new System.Drawing.Size(675, 304);
			this.panelData.TabIndex = 10;
			// 
			// panelPic
			// 
			this.panelPic.BackColor = System.Drawing.Color.White;
			this.panelPic.Controls.Add(this.pictureBox1);
			this.panelPic.Controls.Add(this.label1);
			this.panelPic.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelPic.Location = new System.Drawing.Point(0, 0);
			this.panelPic.Name = "panelPic";
			this.panelPic.Size = new System.Drawing.Size(675, 224);
			this.panelPic.TabIndex = 11;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(96, 32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(528, 184);
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			// 
			// cmdApply
			// 
			this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdApply.Location = new System.Drawing.Point(592, 8);
			this.cmdApply.Name = "cmdApply";
			this.cmdApply.Size = new System.Drawing.Size(88, 24);
			this.cmdApply.TabIndex = 7;
			this.cmdApply.Text = "Übernehmen";
			this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(496, 8);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 24);
			this.cmdCancel.TabIndex = 6;
			this.cmdCancel.Text = "Abbrechen";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOK.Location = new System.Drawing.Point(400, 8);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(88, 24);
			this.cmdOK.TabIndex = 5;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// VvoPassword
			// 
			this.Name = "VvoPassword";
			this.Size = new System.Drawing.Size(696, 640);
			this.panelAction.ResumeLayout(false);
			this.panelParameter.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panelData.ResumeLayout(false);
			this.panelPic.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Loads the data set and header, then reads the password state of the device; the
		/// result arrives in serviceCallback while the state is connecting.
		/// </summary>
		protected override bool addFdtAxInit()
		{
			initDevData();
			setInfo();
			initStatusBar();
			this.statusBar1.SetDtmState(this.context,this.dictionary,FdtControlBase.ConnectionStates.ok);
			this.statusBar1.SetUserIcon(this.context,this.dictionary);
			// The box is ticked only when the "PasswordSave" variable exists and its integer value
			// is 1; a missing variable leaves it unticked.
			this.sgSavePw.CurrentValue = this.devData.GetVariable("PasswordSave") != null && this.devData.GetVariable("PasswordSave").ValueInt == 1;

			JobRequestData jrd = new JobRequestData();
			jrd.BlockingGui = true;
			jrd.GuiId = fdtInvokeId;
			jrd.HideProgress = true;
			jrd.JobType = ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.vvoPassword;
			jrd.OwnerId = "passwordGUI";
			jrd.SendFdtOnProgress = false;
			jrd.SpecificData = "<req mode=\"upload\"/>";
			// A reply other than "1" means the job was not accepted; editing is then disabled for
			// good, because no result will ever arrive.
			if (this.sendMessageToBoString("NewCommJob",jrd.Serialize()) == "1")
			{
				this.state = VvoPassword.States.connecting;
				this.showCommunication(this.dictionary.Text("2188"));
			}
			else
			{
				this.context.OnError(this.dictionary.Text("editor_sId_2"));
				this.panelParameter.Enabled = false;
				this.state = VvoPassword.States.error;
			}
			return true;
		}

		protected override int addFdtAxPrepareToRelease()
		{
			return 1;
		}

		/// <summary>
		/// Progress messages are ignored. Only the final result of a "vvoPassword" job is handled;
		/// results of other jobs and unreadable data are dropped.
		/// </summary>
		protected override void serviceCallback(string messageType, string messageData)
		{
			if (messageType.Equals("ServiceCallbackProgress"))
				return;
			if (messageType.Equals("ServiceCallback"))
			{
				CommServiceResult csr = CommServiceResult.DeSerialize(messageData);
				if (csr == null)
					return;
				// check for correct service message
				if (csr.JobType != "vvoPassword")
					return;

				// A failed job disables editing and forces the error state, so the switch below
				// only hides the progress display.
				if (csr.Success == 0)		// error
				{
					// Without ErrInfo, the failure only changes the state and shows no message.
					if (csr.ErrInfo != null)
						context.OnError(csr.ErrInfo.Message);
					this.panelParameter.Enabled = false;
					this.state = VvoPassword.States.error;
				}
				switch (this.state)
				{
					case VvoPassword.States.uninitialized:
						break;
					case VvoPassword.States.connecting:
						// In the connecting state, the first result holds the current password
						// status read from the device.
						sr = (csr.SpecificData as CsrVvoPassword);
						// in some cases no password is set, so set the radiobutton to deactivated
						if ((sr.PwVv == 0) && (sr.PwVvo == 0)) 
						{
							sgPwDtm.CurrentValue = "";
							sgPwVv.CurrentValue = "";
							this.rbDeactivated.Checked = true;
							this.panel2.Enabled = false;
						}
						else
						{
							// The DTM field maps to the device variable "PasswordVVO" and the
							// request attribute "newVvoPw"; the VV field maps to "PasswordVV" and
							// "newVvPw".
							string pw = devData.GetVariable("PasswordVVO").ValueStr;
							// A password not saved on the PC is shown as six asterisks;
							// SaveChangedPw does not send a field that still holds exactly that
							// text.
							if (pw == "")
								this.sgPwDtm.CurrentValue = "******";
							else
								this.sgPwDtm.CurrentValue = pw;
							pw = devData.GetVariable("PasswordVV").ValueStr;
							if (pw == "")
								this.sgPwVv.CurrentValue = "******";
							else
								this.sgPwVv.CurrentValue = pw;
							this.rbActivated.Checked = true;
						}
						this.state = VvoPassword.States.ready;
						this.hideCommunication();
						break;
					case VvoPassword.States.download:
						// After a download that turned protection off, the fields are cleared to
						// match the device.
						if (rbDeactivated.Checked)
						{
							this.sgPwDtm.CurrentValue = "";
							this.sgPwVv.CurrentValue = "";
						}
						this.sgPwDtm.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;	// reset everything
						this.sgPwVv.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
						this.state = VvoPassword.States.ready;
						this.hideCommunication();
						// Closing after OK waits until this download result arrives, so the dialog
						// stays open while the job runs.
						if (this.setCloseUI)
							this.closeUIRequest();
						break;
					case VvoPassword.States.ready:
						break;
					// Reached after a failed result in any state, or after a refused job whose
					// result arrives anyway.
					case VvoPassword.States.error:
						this.hideCommunication();
						this.panelParameter.Enabled = false;
						break;
				}
			}
		}

		/// <summary>
		/// Runs whenever this button's Checked changes in either direction and disables panel2
		/// without checking the new value; switching buttons does not rerun checkValues.
		/// </summary>
		private void rbDeactivated_CheckedChanged(object sender, System.EventArgs e)
		{
			this.panel2.Enabled = false;
		}

		private void rbActivated_CheckedChanged(object sender, System.EventArgs e)
		{
			this.panel2.Enabled = true;
		}

		/// <summary>
		/// Each edit to either field revalidates both fields, so their marks always match the
		/// current texts.
		/// </summary>
		private void sgPwDtm_ValueChanged(object sender, System.EventArgs e)
		{
			this.checkValues();
		}

		private void sgPwVv_ValueChanged(object sender, System.EventArgs e)
		{
			this.checkValues();
		}

		/// <summary>
		/// Only rules out passwords shorter than 6 characters after trimming, e.g. "  abc12  "
		/// trims to 5 and is marked Invalid. When protection is off, nothing is checked and both
		/// fields are Normal.
		/// </summary>
		private void checkValues()
		{
			if (this.rbActivated.Checked)
			{
				string s = this.sgPwDtm.CurrentValue;
				s = s.Trim();
				if (s.Length < 6)
					this.sgPwDtm.State = ZALVAREN.EddDtmSuite.sgControls.State.InvalidModified;
				else
					this.sgPwDtm.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
				// Marks left on the VV field are kept while showVV is false, because this branch
				// is skipped.
				if (this.showVV)
				{
					s = this.sgPwVv.CurrentValue;
					s = s.Trim();
					if (s.Length < 6)
						this.sgPwVv.State = ZALVAREN.EddDtmSuite.sgControls.State.InvalidModified;
					else
						this.sgPwVv.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
				}
			}
			else
				this.sgPwDtm.State = this.sgPwVv.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
		}

		/// <summary>
		/// Example: with protection on, DTM "secret1" and VV "******", the request becomes download
		/// with newVvoPw="secret1" and savePw, and newVvPw is left out. The placeholder is exactly
		/// 6 characters long, so it passes checkValues.
		/// </summary>
		private void SaveChangedPw()
		{
			this.checkValues();
			// An invalid field stops here with a message, before any job is sent, so state and
			// fields stay as they were.
			if (this.sgPwDtm.State == ZALVAREN.EddDtmSuite.sgControls.State.InvalidModified)
			{
				this.context.SpecificFunctionContext.FdtExclamationBox(this.dictionary.Text("editor_sId_29") + " " + this.dictionary.Text("30127"));
				return;
			}
			if (this.showVV)
			{
				if (this.sgPwVv.State == ZALVAREN.EddDtmSuite.sgControls.State.InvalidModified)
				{
					this.context.SpecificFunctionContext.FdtExclamationBox(this.dictionary.Text("editor_sId_29") + " " + this.dictionary.Text("30127"));
					return;
				}
			}
			else
				this.sgPwVv.CurrentValue = this.sgPwDtm.CurrentValue;

			JobRequestData jrd = new JobRequestData();
			jrd.BlockingGui = true;
			jrd.GuiId = fdtInvokeId;
			jrd.HideProgress = true;
			jrd.JobType = ZALVAREN.EddDtmSuite.Runtime.CommJob.JobTypes.vvoPassword;
			jrd.OwnerId = "passwordGUI";
			jrd.SendFdtOnProgress = false;

			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.LoadXml("<req mode=\"download\"/>");
			// Turning protection off sends empty strings for both passwords. Turning it on leaves
			// out any field still showing the six-asterisk placeholder.
			if (this.rbActivated.Checked)
			{
				if (this.sgPwDtm.CurrentValue != "******")
					xmlDoc.DocumentElement.SetAttribute("newVvoPw",this.sgPwDtm.CurrentValue);
				if (this.sgPwVv.CurrentValue != "******")
					xmlDoc.DocumentElement.SetAttribute("newVvPw",this.sgPwVv.CurrentValue);
				// savePw is sent in both branches and always follows the checkbox.
				xmlDoc.DocumentElement.SetAttribute("savePw", sgSavePw.CurrentValue ? "1" : "0");
			}
			else
			{
				xmlDoc.DocumentElement.SetAttribute("newVvoPw","");
				xmlDoc.DocumentElement.SetAttribute("newVvPw","");
				if (sgSavePw.CurrentValue)
					xmlDoc.DocumentElement.SetAttribute("savePw", "1");
				else
					xmlDoc.DocumentElement.SetAttribute("savePw", "0");
			}
			jrd.SpecificData = xmlDoc.InnerXml;
			// The state moves to download only when the job is accepted ("1"); any other reply
			// goes to the error state without starting communication.
			if (this.sendMessageToBoString("NewCommJob",jrd.Serialize()) == "1")
			{
				this.state = VvoPassword.States.download;
				this.showCommunication(this.dictionary.Text("5400"));
			}
			else
			{
				this.context.OnError(this.dictionary.Text("editor_sId_2"));
				this.state = VvoPassword.States.error;
			}
		}

		/// <summary>
		/// Each context change sets the status bar back to the ok connection state.
		/// </summary>
		protected override void executionContextChanged(DtmContext oldContext)
		{
			this.statusBar1.SetDtmState(this.context,this.dictionary,FdtControlBase.ConnectionStates.ok);
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			closeUIRequest();
		}

		/// <summary>
		/// Apply saves without setting setCloseUI, so the dialog stays open after the download
		/// finishes.
		/// </summary>
		private void cmdApply_Click(object sender, System.EventArgs e)
		{
			SaveChangedPw();
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			SaveChangedPw();
			// This flag is read when the download result arrives, which triggers the close.
			this.setCloseUI = true;
		}
	}
}
