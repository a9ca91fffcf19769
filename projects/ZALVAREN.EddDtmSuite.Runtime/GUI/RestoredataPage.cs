/*
 * Lets the user choose how the backed-up device data are restored: standard from the DTM backup,
 * from a file, or not at all. initPage sets the texts, checks standard restore by default, and
 * then narrows the choices when the device and DTM sub-device ids differ or no backup string
 * exists. StartAsynchronousAction records the chosen mode on the HwExNavigator. For standard
 * restore it also sends a serialized DownloadRequestInfo through onAction("Download").
 * CallbackMessage later receives the CommServiceResult and completes the asynchronous action only
 * if it succeeded. Every page member casts navigator to HwExNavigator, so the page relies on being
 * hosted by that navigator.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.sgControls;

//*******************************************************************

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Wizard page choosing how the device data are restored.
	/// </summary>
	public class RestoreDataPage : AssistentPageBase
	{
		private System.Windows.Forms.RadioButton rbStandard;
		private System.Windows.Forms.RadioButton rbNone;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rbFile;
		/// <summary>
		/// Holds labelDownload; the designer creates it hidden and placed at x=560, mostly past the
		/// right edge of the 592-pixel page.
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelDownload;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets the base page
		/// release its own panels.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		public RestoreDataPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbStandard = new System.Windows.Forms.RadioButton();
			this.rbFile = new System.Windows.Forms.RadioButton();
			this.rbNone = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelDownload = new System.Windows.Forms.Label();
			this.sgNote = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.panelPicture.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.sgNote);
			this.panelPicture.Controls.Add(this.panel1);
			this.panelPicture.Controls.Add(this.label1);
			this.panelPicture.Controls.Add(this.rbNone);
			this.panelPicture.Controls.Add(this.rbFile);
			this.panelPicture.Controls.Add(this.rbStandard);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 312);
			// 
			// panelEdit
			// 
			this.panelEdit.Location = new System.Drawing.Point(0, 344);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 40);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// rbStandard
			// 
			this.rbStandard.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbStandard.Location = new System.Drawing.Point(56, 80);
			this.rbStandard.Name = "rbStandard";
			this.rbStandard.Size = new System.Drawing.Size(376, 24);
			this.rbStandard.TabIndex = 0;
			this.rbStandard.Text = "Standardparameter";
			// 
			// rbFile
			// 
			this.rbFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbFile.Location = new System.Drawing.Point(56, 104);
			this.rbFile.Name = "rbFile";
			this.rbFile.Size = new System.Drawing.Size(376, 24);
			this.rbFile.TabIndex = 1;
			this.rbFile.Text = "Datei";
			// 
			// rbNone
			// 
			this.rbNone.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbNone.Location = new System.Drawing.Point(56, 128);
			this.rbNone.Name = "rbNone";
			this.rbNone.Size = new System.Drawing.Size(376, 24);
			this.rbNone.TabIndex = 3;
			this.rbNone.Text = "nein";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(512, 48);
			this.label1.TabIndex = 4;
			this.label1.Text = "Die DTM-Daten können wahlweise direkt aus dem DTM oder aus einer bereits früher e" +
				"xportierten DTM-Daten-Datei in den angeschlossenen Elektronikeinsatz kopiert wer" +
				"den.";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.labelDownload);
			this.panel1.Location = new System.Drawing.Point(560, 16);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(528, 280);
			this.panel1.TabIndex = 6;
			this.panel1.Visible = false;
			// 
			// labelDownload
			// 
			this.labelDownload.Location = new System.Drawing.Point(24, 24);
			this.labelDownload.Name = "labelDownload";
			this.labelDownload.Size = new System.Drawing.Size(488, 240);
			this.labelDownload.TabIndex = 0;
			this.labelDownload.Text = "label3";
			// 
			// sgNote
			// 
			this.sgNote.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
			this.sgNote.HelpLink = null;
			this.sgNote.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgNote.Label = "Note";
			this.sgNote.Location = new System.Drawing.Point(16, 176);
			this.sgNote.Name = "sgNote";
			this.sgNote.Size = new System.Drawing.Size(536, 128);
			this.sgNote.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNote.TabIndex = 7;
			this.sgNote.ToolTip = null;
			this.sgNote.ToolTipStatus = null;
			// 
			// RestoreDataPage
			// 
			this.Name = "RestoreDataPage";
			this.panelPicture.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		internal static int marginLeft=30;


		#region ******INIT BLOCK*******

		/// <summary>
		/// No input here needs checking; the choice is acted on in StartAsynchronousAction.
		/// </summary>
		public override bool ValidatePage()
		{
			return true;
		}
		
		protected override bool initPage()
		{	
			// This header text is overwritten two lines later, so only the dictionary text is ever
			// shown.
			this.labelHeader.Text = (navigator as HwExNavigator).ModeText;
			this.panelHeader.Visible = true;
			this.labelHeader.Text = arg.Dictionary.Text("dev_a_sId_415");
			// Header and picture panel both get the system control colour, so the page reads as
			// one surface.
			this.panelHeader.BackColor = SystemColors.Control;

			this.panelEdit.Visible = false;
			this.panelPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPicture.BackColor = SystemColors.Control;
			
			//Panelgröße anpassen
			this.panelEdit.Height=0;
			
			//Texte
			this.label1.Text = arg.Dictionary.Text("dev_a_sId_414");
			this.sgNote.Label = arg.Dictionary.Text("dev_a_sId_419");
			this.labelDownload.Text = arg.Dictionary.Text("dev_a_sId_420");
			this.rbNone.Text = arg.Dictionary.Text("dev_a_sId_418");
			this.rbStandard.Text = arg.Dictionary.Text("dev_a_sId_416");
			this.rbFile.Text = arg.Dictionary.Text("dev_a_sId_417");

			// Standard restore is the default; the device checks below may override it.
			this.rbStandard.Checked = true;

			// The measuring type comes from the context's device type id, while the sub-id
			// comparison below uses the navigator's DTM and device sub-type ids.
			ZalvarenSubDeviceId dtmsubid = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId dtmdevice = new ZalvarenSubDeviceId((navigator as HwExNavigator).DtmSubDevTypeId);
			ZalvarenSubDeviceId devicedevice = new ZalvarenSubDeviceId((navigator as HwExNavigator).DeviceSubDevTypeId);
			// On a sub-type mismatch, capacitive devices keep file restore enabled, while other
			// devices can only skip restore.
			if(dtmsubid.MeasType==ZalvarenSubDeviceId.MeasuringTypes.cap)
			{
				// For example, a device SubId that differs from the DTM SubId forces "none" and
				// greys out standard restore, because the DTM data do not match the connected
				// electronics.
				if(devicedevice.SubId!=dtmdevice.SubId)
				{
					this.rbNone.Checked=true;
					this.rbFile.Enabled=true;
					this.rbStandard.Enabled=false;
					this.sgNote.Label=arg.Dictionary.Text("dev_a_sId_345");
				}
			}
			else
			{
				if(devicedevice.SubId!=dtmdevice.SubId)
				{
					this.rbNone.Checked=true;
					this.rbFile.Enabled=false;
					this.rbStandard.Enabled=false;
					this.sgNote.Label=arg.Dictionary.Text("dev_a_sId_345");
				}
			};


			//fehlende Daten
			if((navigator as HwExNavigator).DevDataBackup=="")
			{
				// This check runs last, so a missing backup overrides the capacitive branch and
				// disables file restore again.
				this.rbNone.Checked=true;
				this.rbStandard.Enabled=false;
				this.rbFile.Enabled=false;
			}

			return true;			
		}


		#endregion


#region ACTION CLASS

		/// <summary>
		/// Records the chosen restore mode on the navigator. Returns true only when an asynchronous
		/// download was started and reported success ("1"); skip and file modes return false
		/// straight away.
		/// </summary>
		public override bool StartAsynchronousAction()
		{
			// The radio buttons share panelPicture, so at most one is checked and the branches are
			// tested in order: none, standard, file.
			if(rbNone.Checked==true)
			{
				(navigator as HwExNavigator).RestoreMode=HwExNavigator.RestoreModes.none;
				return false;
			}
			else if(rbStandard.Checked==true)
			{
				// Stays empty unless onAction writes a reply through the ref parameter.
				string result="";

				(navigator as HwExNavigator).RestoreMode=HwExNavigator.RestoreModes.dtm;

				DownloadRequestInfo ireq=new DownloadRequestInfo();
				// The backup string is deserialized here; the empty case never reaches this branch
				// because initPage disables standard restore then.
				InstanceVariables iv =InstanceVariables.DeSerialize((navigator as HwExNavigator).DevDataBackup) ;
				
				
				
				//ChangeCounter reinjekt (nur P3)
				if(this.arg.Context.Plattform=="P3")
				{
					// Only variables whose ID starts with "ChangeCounter" are changed, each set to
					// -1 and marked as default data.
					foreach(InstanceVariable var in iv.Variables)
					{
						if(var.ID.StartsWith("ChangeCounter"))
						{
							var.ValueInt=-1;
							var.Status=InstanceVariables.InstanceDataStatusTypes.defaultData;
						}
					}
				}



				// Serialized after the edits, so the request carries the reset counters.
				ireq.InstanceDataXml=iv.Serialize();
				// Requests a full download rather than only changed values.
				ireq.DownloadAll=true;

				onAction("Download",ireq.Serialize(),ref result);
				

				labelDownload.Left=0;
				labelDownload.Top=0;

				labelDownload.Visible=true;

				// Any reply other than "1", including an empty one, yields false.
				if(result=="1")
					return true;
				else
					return false;
			}
			else if(rbFile.Checked==true)
			{
				(navigator as HwExNavigator).RestoreMode=HwExNavigator.RestoreModes.file;
				return false;
			}
			else
				return false;
		}

		/// <summary>
		/// Finishes the asynchronous action only on a successful Monitor or ReadInstanceData
		/// result; a failure shows a message and the page stays open. Always answers "1".
		/// </summary>
		public override string CallbackMessage(string messageType, object messageData)
		{
			// Data of any other type is ignored but still answered with "1".
			if(messageData is CommServiceResult)
			{
				CommServiceResult res=(CommServiceResult)messageData;

				// Only results of the downloadGui job type are handled here.
				if(res.JobType==CommJob.JobTypes.downloadGui.ToString() ||
					res.JobType==CommJob.JobTypes.downloadGui.ToString())
				{
					// On failure onAsyncActionFinished is not called, so the wizard keeps waiting
					// on this page.
					if(res.Success==1)
						onAsyncActionFinished(true);
					else
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("dev_a_sId_248"));
				}
			}
			return "1";
		}
#endregion
   
	}
}
