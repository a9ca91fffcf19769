/*
 * Shows the last page of a wizard that sets up trend recording or echo-curve storage in a device,
 * and sends those settings to the device. initPage reads the navigator to pick one of three device
 * families and, for the echo-curve case, a storage mode. It writes a formatted summary of the
 * current instance variables into the rich-text box. StartAsynchronousAction then builds an XML
 * request from the same variables and passes it to onAction. CallbackMessage receives the reply,
 * stores the returned modification date and signals completion. initPage must run before
 * StartAsynchronousAction, because the flags it sets decide which request is built.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Controls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class DeviceTrendPageFinal : AssistentPageBase
	{
		/// <summary>
		/// Set by initPage and read by StartAsynchronousAction to choose the request format. It is
		/// true for the echo-curve navigator and for P3 trend devices.
		/// </summary>
		private bool isP3;
		/// <summary>
		/// Checked only when isP3 is false. When both flags are false, the P2 request and the Plics
		/// summary are used.
		/// </summary>
		private bool isProTrac;

		private System.Windows.Forms.Label labelInfo;
		/// <summary>
		/// Holds the settings summary. Each showTrendSettings method clears it and fills it again,
		/// so calling one replaces the earlier text.
		/// </summary>
		private ZALVAREN.EddDtmSuite.Runtime.Controls.RTBox rtBox1;
		private System.Windows.Forms.Label labelInfo2;
		private System.Windows.Forms.PageSetupDialog pageSetupDialog1;
		/// <summary>
		/// Designer container. It is disposed together with the page in Dispose.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DeviceTrendPageFinal()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer
			// path. The base class is always called afterwards.
			if (disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Designer-generated layout. The panels, header labels and vvoProgressBar1 are inherited
		/// from AssistentPageBase, so they are only adjusted here. Each SetChildIndex(…, 0) moves a
		/// control to the front. After the three calls the progress bar is frontmost, then
		/// labelInfo2, then labelInfo. The label texts set here are placeholders that initPage
		/// overwrites.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelInfo = new System.Windows.Forms.Label();
			this.rtBox1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.RTBox();
			this.labelInfo2 = new System.Windows.Forms.Label();
			this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.labelInfo2);
			this.panelPicture.Controls.Add(this.labelInfo);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(592, 76);
			this.panelPicture.Controls.SetChildIndex(this.labelInfo, 0);
			this.panelPicture.Controls.SetChildIndex(this.labelInfo2, 0);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.BackColor = System.Drawing.Color.White;
			this.panelEdit.Controls.Add(this.rtBox1);
			this.panelEdit.Location = new System.Drawing.Point(0, 108);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 276);
			// 
			// panelHeader
			// 
			this.panelHeader.Name = "panelHeader";
			// 
			// labelHeader
			// 
			this.labelHeader.Name = "labelHeader";
			// 
			// lblHdInfo
			// 
			this.lblHdInfo.Name = "lblHdInfo";
			// 
			// vvoProgressBar1
			// 
			this.vvoProgressBar1.Name = "vvoProgressBar1";
			// 
			// labelInfo
			// 
			this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labelInfo.Location = new System.Drawing.Point(12, 12);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(564, 18);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "Der Assistent ...";
			// 
			// rtBox1
			// 
			this.rtBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.rtBox1.Location = new System.Drawing.Point(12, 12);
			this.rtBox1.Name = "rtBox1";
			this.rtBox1.Size = new System.Drawing.Size(1100, 260);
			this.rtBox1.TabIndex = 2;
			// 
			// labelInfo2
			// 
			this.labelInfo2.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labelInfo2.Location = new System.Drawing.Point(12, 36);
			this.labelInfo2.Name = "labelInfo2";
			this.labelInfo2.Size = new System.Drawing.Size(564, 36);
			this.labelInfo2.TabIndex = 1;
			this.labelInfo2.Text = "Mit \"Fertig stellen\" wird die Aufzeichnung im Gerät gestartet.";
			// 
			// DeviceTrendPageFinal
			// 
			this.Name = "DeviceTrendPageFinal";
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	
		
		/// <summary>
		/// The page has only labels and a read-only summary and no inputs to check, so it always
		/// lets the wizard go on.
		/// </summary>
		public override bool ValidatePage() 
		{

			return true;
		}	


		/// <summary>
		/// Runs when the page is shown. It sets the family flags, fixes the picture panel height
		/// and fills the summary and both info labels from dictionary text. It always returns true.
		/// </summary>
		protected override bool initPage()
		{
			// The echo-curve navigator counts as P3. The summary is drawn with echoStorage set to
			// true, so the EchoStorage parameter names replace the trend ones.
			if(this.navigator is EchoCurveStorageNavigator)
			{
				isP3 = true;
				isProTrac = false;
				panelPicture.Height = 76;
				// The final true argument makes showTrendSettingsPlicsP3 read the echo-storage
				// parameters and the EchoStorage_TriggerUnit unit.
				showTrendSettingsPlicsP3(rtBox1, arg, true);
				labelInfo.Text = arg.Dictionary.Text("userA_sId_469");
				labelInfo2.Text = arg.Dictionary.Text("userA_sId_263") + " " + arg.Dictionary.Text("userA_sId_476");
			}
			else
			{
				// Any other navigator is treated as a DeviceTrendNavigator. Both flags are copied
				// from it, and the P3 flag is checked first.
				isP3 = (this.navigator as DeviceTrendNavigator).isP3;
				isProTrac = (this.navigator as DeviceTrendNavigator).isProTrac;
				panelPicture.Height = 76;
				if(isP3)
				{
					showTrendSettingsPlicsP3(rtBox1, arg, false);
					labelInfo.Text = arg.Dictionary.Text("userA_sId_207");
					labelInfo2.Text = arg.Dictionary.Text("userA_sId_263") + " " + arg.Dictionary.Text("userA_sId_477");
				}
				else if(isProTrac)
				{
					showTrendSettingsProTrac(rtBox1, arg);
					labelInfo.Text = arg.Dictionary.Text("userA_sId_207");
					labelInfo2.Text = arg.Dictionary.Text("userA_sId_263") + " " + arg.Dictionary.Text("userA_sId_477");
				}
				else
				{
					// This is the P2 case, where neither flag is set. The summary comes from the
					// plain Plics parameter names.
					labelInfo.Text = arg.Dictionary.Text("6379");
					labelInfo2.Text = arg.Dictionary.Text("userA_sId_263") + " " + arg.Dictionary.Text("userA_sId_477");
					showTrendSettingsPlics(rtBox1, arg);
				}
			}
			return true;
		}

		/// <summary>
		/// The same flag order as initPage (P3, then ProTrac, then P2) keeps the request in line
		/// with the summary the user just saw.
		/// </summary>
		public override bool StartAsynchronousAction()
		{
			if(this.isP3)
				return startAsynchronousActionP3();
			else if(this.isProTrac)
				return startAsynchronousActionProTrac();
			else
				return startAsynchronousActionP2();
		}
		
		/// <summary>
		/// Builds a TBAction document with one TB_000 block holding a STATUS element and a Download
		/// element, then sends it as a DeviceTrend action. It returns false, after showing a
		/// message, when the reply is not "1".
		/// </summary>
		private bool startAsynchronousActionP2()
		{
			string tempError = "";

			XmlElement t;
			int tbIndex = 0;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<TBAction/>");

			// tbIndex is 0, and ToString("00") gives "00", so the element is named TB_000.
			t = xmlDoc.CreateElement("TB_0" + tbIndex.ToString("00"));
			t.SetAttribute("enabled", "1");
			xmlDoc.DocumentElement.AppendChild(t);
			// Selects the block that was just appended, so the STATUS and Download elements become
			// its children.
			XmlElement tc = (XmlElement)xmlDoc.SelectSingleNode("TBAction/TB_0" + tbIndex.ToString("00"));

			//Status-Element
			t = xmlDoc.CreateElement("STATUS");
			// A fixed status entry with enabled and valueStr both set to 1. It is the same in
			// every TBAction request on this page.
			t.SetAttribute("enabled", "1");
			t.SetAttribute("valueStr", "1");
			t.SetAttribute("valueStrFm", "");
			t.SetAttribute("status", "");
			tc.AppendChild(t);

			//Daten-Element
			t = xmlDoc.CreateElement("Download");
			// Each attribute is named after a P2 trend variable and takes that variable's
			// ValueStr. The receiving side therefore matches settings by variable name.
			string tempVar;
			tempVar = "TrendStartConditionSel";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStopConditionSel";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendModeSel";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendTemperatureRecording";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStartConditionEnabled";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStopConditionEnabled";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendSamplerateSel";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendTriggerDifference";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendTriggerDifferenceShow";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStartConditionThreshold";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStartConditionThresholdShow";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStopConditionThreshold";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStopConditionThresholdShow";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendValueSel";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendMeasValNr";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendMeasValSelect";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendStopIfFull";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			
			tc.AppendChild(t);

			// onAction writes its result into tempError through the ref argument.
			onAction("DeviceTrend", xmlDoc.OuterXml, ref tempError);

			// Only the exact string "1" counts as success. Any other result shows a message and
			// stops the wizard from going on.
			if (tempError != "1")
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Same TBAction, TB_000, STATUS and Download layout as the P2 request. The Download
		/// attributes come from the ProTrac TrendBaseRecordSettings_ and
		/// TrendExtendedRecordSettings_ variables.
		/// </summary>
		private bool startAsynchronousActionProTrac()
		{
			string tempError = "";

			XmlElement t;
			int tbIndex = 0;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<TBAction/>");

			t = xmlDoc.CreateElement("TB_0" + tbIndex.ToString("00"));
			t.SetAttribute("enabled", "1");
			xmlDoc.DocumentElement.AppendChild(t);
			XmlElement tc = (XmlElement)xmlDoc.SelectSingleNode("TBAction/TB_000");

			//Status-Element
			t = xmlDoc.CreateElement("STATUS");
			t.SetAttribute("enabled", "1");
			t.SetAttribute("valueStr", "1");
			t.SetAttribute("valueStrFm", "");
			t.SetAttribute("status", "");
			tc.AppendChild(t);

			//Daten-Element
			t = xmlDoc.CreateElement("Download");
			string tempVar;
			// The attribute name and the variable name are the same string, as in the P2 request.
			tempVar = "TrendBaseRecordSettings_SampleTime_ms";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendBaseRecordSettings_ValueDifference";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendBaseRecordSettings_RecordMode";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendBaseRecordSettings_StopMemoryFull";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendBaseRecordSettings_RecordedValues";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendBaseRecordSettings_TriggeredValue";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendExtendedRecordSettings_StartTrigger";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendExtendedRecordSettings_StopTrigger";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendExtendedRecordSettings_StartTriggerCondition";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendExtendedRecordSettings_StopTriggerCondition";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendExtendedRecordSettings_StartTriggerValue";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = "TrendExtendedRecordSettings_StopTriggerValue";
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);

			tc.AppendChild(t);

			// Sent under the same DeviceTrend action name as the other trend requests. Only the
			// attribute set differs.
			onAction("DeviceTrend", xmlDoc.OuterXml, ref tempError);

			if (tempError != "1")
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// P3 covers two cases. For the echo-curve navigator it sends an echo-storage request;
		/// otherwise it sends a P3 trend request.
		/// </summary>
		private bool startAsynchronousActionP3() {
			if(this.navigator is EchoCurveStorageNavigator)
				return startEchoCurveActionP3();
			return startTrendActionP3();
		}
			
		private bool startEchoCurveActionP3() {
			XmlElement t;
			XmlDocument xmlDoc = new XmlDocument();
			// The echo-curve request has a different shape. The root is EchoCurveStorage with
			// selection="StartRecording", and Download sits directly under the root, with no
			// TB_000 block or STATUS element.
			xmlDoc.LoadXml("<EchoCurveStorage selection=\"" + "StartRecording" + "\"/>" );
				

			//Daten-Element
			t = xmlDoc.CreateElement("Download");
			string tempVar;
			// The parameter names come from the P3Functions instance registered for the context's
			// function namespace. The attribute names therefore follow that library, not fixed
			// strings.
			P3Functions _p3lib = (P3Functions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			tempVar = _p3lib.GetParNameEchoStorageSampleTimes();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageValueDifference();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageRecordMode();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageTriggeredValue();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStopMemoryFull();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStopTriggerValue();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStartTrigger();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStopTrigger();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStartTriggerCondition();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStopTriggerCondition();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStartTriggerValue();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageStopTriggerValue();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameEchoStorageEventTrigger();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			// Attaches the filled Download element to the root.
			xmlDoc.DocumentElement.AppendChild(t);
			
			string data = "";
			// Sent as an EchoCurveStorage action. The reply in data must be "1" to count as
			// success.
			onAction("EchoCurveStorage", xmlDoc.OuterXml, ref data);

			if (data != "1")
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				return false;
			}
			return true;
		}		

		/// <summary>
		/// Same TBAction layout as the P2 and ProTrac requests. The Download attribute names are
		/// taken from P3Functions, and the action is sent as DeviceTrend.
		/// </summary>
		private bool startTrendActionP3() {
			string tempError = "";

			XmlElement t;
			int tbIndex = 0;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<TBAction/>");

			t = xmlDoc.CreateElement("TB_0" + tbIndex.ToString("00"));
			t.SetAttribute("enabled", "1");
			xmlDoc.DocumentElement.AppendChild(t);
			XmlElement tc = (XmlElement)xmlDoc.SelectSingleNode("TBAction/TB_000");

			//Status-Element
			t = xmlDoc.CreateElement("STATUS");
			t.SetAttribute("enabled", "1");
			t.SetAttribute("valueStr", "1");
			t.SetAttribute("valueStrFm", "");
			t.SetAttribute("status", "");
			tc.AppendChild(t);

			//Daten-Element
			t = xmlDoc.CreateElement("Download");
			string tempVar;
			// Each GetParName call returns the variable name used as both the attribute key and
			// the lookup key.
			P3Functions _p3lib = (P3Functions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			tempVar = _p3lib.GetParNameTrendSampleTimeMs();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendValueDifference();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendRecordMode();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendStopMemoryFull();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendRecordedValues();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendTriggeredValue();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendStartTrigger();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendStopTrigger();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendStartTriggerCondition();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendStopTriggerCondition();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendStartTriggerValue();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);
			tempVar = _p3lib.GetParNameTrendStopTriggerValue();
			t.SetAttribute(tempVar, arg.Variables.GetVariable(tempVar).ValueStr);

			tc.AppendChild(t);

			onAction("DeviceTrend", xmlDoc.OuterXml, ref tempError);

			if (tempError != "1")
			{
				arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				return false;
			}
			return true;
		}		
		
		/// <summary>
		/// Handles replies to the requests above. A successful deviceTrend or echoCurveStorage job
		/// updates LastModificationDate and ends the asynchronous step. The method always returns
		/// "1".
		/// </summary>
		public override string CallbackMessage(string messageType, object messageData)
		{
			// Messages whose data is not a CommServiceResult are ignored.
			if (messageData is CommServiceResult)
			{

				CommServiceResult msg = messageData as CommServiceResult;

				// JobType is a string, so it is compared with the enum member's name.
				if (msg.JobType == CommJob.JobTypes.deviceTrend.ToString())
				{
					if (msg.Success == 1)
					{
						XmlDocument xmlDoc = new XmlDocument();
						// An empty reply still finishes the step; only the date update is skipped.
						if ((string)(msg.SpecificData) != "")
						{
							xmlDoc.LoadXml(msg.SpecificData as string);
							if (xmlDoc.DocumentElement.GetAttribute("modificationDate") != null)
							{
								// The date is copied from the root's modificationDate attribute
								// and marked as fully loaded. Persistent is then set to 0 on the
								// variable set.
								arg.Variables.GetVariable("LastModificationDate").ValueStr = xmlDoc.DocumentElement.GetAttribute("modificationDate");
								arg.Variables.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
								arg.Variables.Persistent = 0;
							}
						}
						// Only a successful job calls onAsyncActionFinished. On failure the user
						// sees a message and the step is not finished.
						onAsyncActionFinished(true);
					}
					else
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				}
				
				// Handled the same way as the deviceTrend reply, including the date update.
				if (msg.JobType == CommJob.JobTypes.echoCurveStorage.ToString())
				{
					if (msg.Success == 1)
					{
						XmlDocument xmlDoc = new XmlDocument();
						if ((string)(msg.SpecificData) != "")
						{
							xmlDoc.LoadXml(msg.SpecificData as string);
							if (xmlDoc.DocumentElement.GetAttribute("modificationDate") != null)
							{
								arg.Variables.GetVariable("LastModificationDate").ValueStr = xmlDoc.DocumentElement.GetAttribute("modificationDate");
								arg.Variables.GetVariable("LastModificationDate").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
								arg.Variables.Persistent = 0;
							}
						}
						onAsyncActionFinished(true);
					}
					else
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("4218"));
				}			
			}
			
			// The same value is returned for every message type and outcome.
			return "1";
		}
		
		/// <summary>
		/// Writes the P2 summary with three bold headings, each followed by label and value rows.
		/// Any exception is caught and logged to debug output, leaving the box partly filled and
		/// not refreshed.
		/// </summary>
		public static void showTrendSettingsPlics(RTBox rtBox1, DtmMethodArgument arg)
		{
			// Holds the names of the variables being read, so the catch block can report which
			// parameter failed.
			string curVar = "";
			try
			{
				PlicsMethods _plLib = (PlicsMethods)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

				string tab = "\t";
				string cr = "\n";
				RtSection tempTextSection;

				rtBox1.Clear();
				curVar = "TrendMeasValNr TrendMeasValSelect TrendValueSel";
				// The three measurement-value variables are combined into one key. That key is
				// then looked up by name in the selection list to get its label.
				int modeKey = _plLib.GetDeviceTrendModeSelectionForParameter(arg.Variables.GetVariable("TrendMeasValNr").ValueInt,
						arg.Variables.GetVariable("TrendMeasValSelect").ValueInt, arg.Variables.GetVariable("TrendValueSel").ValueInt, arg.Context);
				string modus = "";
				SelectionList list = _plLib.GTrendMesswertAuswahl(arg);
				if (list != null)
				{
					// If the list or the entry is missing, modus stays empty and the row shows no
					// mode text.
					SelctionListItem item = list.Items.GetItemByName(modeKey.ToString());
					if (item != null)
						modus = item.Label;
				}
				// Heading rows pass "0" as the second argument to Add. Data rows pass a two-number
				// string.
				tempTextSection = rtBox1.Add(arg.Dictionary.Text("6376") + cr, "0");
				tempTextSection.FontSize = 9;
				tempTextSection.Bold = true;
				// When temperature recording is on (ValueInt 1), a comma and the temperature text
				// are appended to the mode. For example, "label" becomes "label,text".
				if(arg.Variables.GetVariable("TrendTemperatureRecording").ValueInt == 1)
					modus += "," + arg.Dictionary.Text("19");
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("38") + tab + modus + cr, "600;3000");

				tempTextSection = rtBox1.Add(arg.Dictionary.Text("3852") + cr, "0");
				tempTextSection.FontSize = 9;
				tempTextSection.Bold = true;

				int format = _plLib.TrendValueFormat(arg);
				curVar = "TrendValueUnit";
				// The unit string is read from TrendValueUnit with the "VVO2" table. It is reused
				// for the threshold and for the trigger rows.
				string unit = DtmMethodsBase.UnitString(arg.Variables.GetVariable("TrendValueUnit").ValueInt,"VVO2");

				string recordingMode = "";
				string recordingThres = "";

				curVar = "TrendModeSel";
				// Mode 0 shows the sample-rate text with the 2245 text as the threshold. Mode 1
				// shows the 2245 text as the mode and the formatted difference plus unit as the
				// threshold. Mode 2 shows both values. Any other value leaves both rows empty.
				switch (arg.Variables.GetVariable("TrendModeSel").ValueInt)
				{
					case 0:
						curVar = "TrendSamplerateSel";
						recordingMode = _plLib.TrendRasterText(arg.Variables.GetVariable("TrendSamplerateSel").ValueDbl);
						recordingThres = arg.Dictionary.Text("2245");
						break;
					case 1:
						recordingMode = arg.Dictionary.Text("2245");
						curVar = "TrendTriggerDifferenceShow";
						recordingThres = _plLib.GetFormatedValue(arg.Variables.GetVariable("TrendTriggerDifferenceShow").ValueDbl, format) + " " + unit;
						break;
					case 2:
						curVar = "TrendSamplerateSel";
						recordingMode = _plLib.TrendRasterText(arg.Variables.GetVariable("TrendSamplerateSel").ValueDbl);
						curVar = "TrendTriggerDifferenceShow";
						recordingThres = _plLib.GetFormatedValue(arg.Variables.GetVariable("TrendTriggerDifferenceShow").ValueDbl, format) + " " + unit;
						break;
				}
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3855")  + tab + recordingMode + cr, "600;3000");
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3856") + tab + recordingThres + cr, "600;3000");

				tempTextSection = rtBox1.Add(arg.Dictionary.Text("3853") + cr, "0");
				tempTextSection.FontSize = 9;
				tempTextSection.Bold = true;

				curVar = "TrendStartConditionEnabled TrendStartConditionSel TrendStartConditionThresholdShow";
				// TriggerCondition_Value_Unit receives the variable names, not their values, and
				// builds the condition text itself.
				string condition = _plLib.TriggerCondition_Value_Unit(arg,"TrendStartConditionEnabled","TrendStartConditionSel","TrendStartConditionThresholdShow",unit,format);
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3858") + tab + condition + cr, "600;3000");

				curVar = "TrendStopConditionEnabled TrendStopConditionSel TrendStopConditionThresholdShow";
				condition = _plLib.TriggerCondition_Value_Unit(arg, "TrendStopConditionEnabled", "TrendStopConditionSel", "TrendStopConditionThresholdShow", unit, format);
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3859") + tab + condition + cr + cr, "600;3000");
				// TrendStopIfFull equal to 1 picks text 5253. Every other value picks 2245.
				if (arg.Variables.GetVariable("TrendStopIfFull").ValueInt == 1)
					condition = arg.Dictionary.Text("5253");
				else
					condition = arg.Dictionary.Text("2245");
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("6380") + tab + cr, "600;3000");
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("6381") + tab + condition + cr, "600;3000");

				rtBox1.RefreshText();
			}
			catch (Exception ee)
			{
				// Errors appear only in debug output. The caller gets no signal and the page still
				// opens.
				System.Diagnostics.Debug.WriteLine("showTrendSettingsPlics Error: " + ee.Message, "DeviceTrendPageFinal");
				System.Diagnostics.Debug.WriteLine("Failed Parameter = " + curVar);
			}
		}

		/// <summary>
		/// Writes the P3 summary. With echoStorage false it uses the trend parameter names; with
		/// true it switches them to the echo-storage names. Unlike the Plics variant it catches no
		/// exceptions.
		/// </summary>
		public static void showTrendSettingsPlicsP3(RTBox rtBox1, DtmMethodArgument arg, bool echoStorage)
		{
			P3Functions _p3lib = (P3Functions)ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			
			// Defaults to the trend names from P3Functions. The echoStorage block below overwrites
			// all of them except recordedValues, which only the trend branch reads.
			string sampleTimes = _p3lib.GetParNameTrendSampleTimeMs();
			string valueDifference = _p3lib.GetParNameTrendValueDifference();
			string recordMode = _p3lib.GetParNameTrendRecordMode();
			string triggeredValue = _p3lib.GetParNameTrendTriggeredValue();
			string startTriggerValue = _p3lib.GetParNameTrendStartTriggerValue();
			string stopTriggerValue = _p3lib.GetParNameTrendStopTriggerValue();
			string startTriggerCondition = _p3lib.GetParNameTrendStartTriggerCondition();
			string stopTriggerCondition = _p3lib.GetParNameTrendStopTriggerCondition();
			string stopMemoryFull = _p3lib.GetParNameTrendStopMemoryFull();
			string stopTrigger = _p3lib.GetParNameTrendStopTrigger();
			string startTrigger = _p3lib.GetParNameTrendStartTrigger();
			string recordedValues = _p3lib.GetParNameTrendRecordedValues();
			string triggerUnit = "TrendTriggerUnit";
			string eventTrigger = "";
			
			// Echo storage also changes the unit variable and enables eventTrigger. That
			// event-trigger name is read only in the echoStorage branch below.
			if(echoStorage)
			{
				triggeredValue = _p3lib.GetParNameEchoStorageTriggeredValue();
				sampleTimes = _p3lib.GetParNameEchoStorageSampleTimes();
				valueDifference = _p3lib.GetParNameEchoStorageValueDifference();
				recordMode = _p3lib.GetParNameEchoStorageRecordMode();
				startTriggerValue = _p3lib.GetParNameEchoStorageStartTriggerValue();
				stopTriggerValue = _p3lib.GetParNameEchoStorageStopTriggerValue();
				startTriggerCondition = _p3lib.GetParNameEchoStorageStartTriggerCondition();
				stopTriggerCondition = _p3lib.GetParNameEchoStorageStopTriggerCondition();
				stopMemoryFull = _p3lib.GetParNameEchoStorageStopMemoryFull();
				stopTrigger = _p3lib.GetParNameEchoStorageStopTrigger();
				startTrigger = _p3lib.GetParNameEchoStorageStartTrigger();
				triggerUnit = "EchoStorage_TriggerUnit";
				eventTrigger = _p3lib.GetParNameEchoStorageEventTrigger();
			}

			RtSection tempTextSection;
			string tab = "\t";
			string cr = "\n";

			rtBox1.Clear();
			// Werte die übertragen werden
			if(!echoStorage)
			{
				// The recorded-values variable is a bit field. GetTrendRecordedValuesNames turns
				// its set bits into one text line.
				int recordedValuesBitField = arg.Variables.GetVariable(recordedValues).ValueInt;
				string recordedValueSelection = _p3lib.GetTrendRecordedValuesNames(recordedValuesBitField, false, arg);

				tempTextSection = rtBox1.Add(cr + tab + arg.Dictionary.Text("userA_sId_340") +
					tab + recordedValueSelection + cr + cr, "500;4000");
			}
			else
			{
				// Echo storage has no recorded-values row. A blank line keeps the rest of the
				// layout aligned.
				tempTextSection = rtBox1.Add(cr, "500;4000");
			}
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("userB_sId_1") + cr, "500;4000");
			// Formatted once here and reused for the threshold row and both trigger rows.
			string triggerThreshold = ZALVAREN.EddDtmSuite.Runtime.DocumentationUtil.FormattedVariableValue(triggeredValue, arg);
			// In record mode 0, the triggered-value row is left out.
			if (arg.Variables.GetVariable(recordMode).ValueInt != 0)
			{
				tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("userB_sId_130711_090557") + tab + triggerThreshold + cr, "700;4000");
			}

			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			string unit = unitList.Unit(arg.Variables.GetVariable(triggerUnit).ValueInt);
			string recordingMode = "";
			string recordingThres = "";
			// Builds a single-bit mask from the triggered value index, so index 2 gives 1 << 2 =
			// 4. This matches the bit-field form expected by TrendRecordedValuesFormatInfo.
			uint recordedValueFlags = (uint)(1 << arg.Variables.GetVariable(triggeredValue).ValueInt);
			int format = _p3lib.TrendRecordedValuesFormatInfo(arg, recordedValueFlags, arg.Variables.GetVariable(triggerUnit).ValueInt);

			// Same 0, 1 and 2 meaning as the Plics variant. Here the sample time comes from
			// FormattedVariableValue, with a numeric fallback.
			switch (arg.Variables.GetVariable(recordMode).ValueInt)
			{
				case 0:
					recordingMode = ZALVAREN.EddDtmSuite.Runtime.DocumentationUtil.FormattedVariableValue(arg.Variables.GetVariable(sampleTimes), arg.Context,
						arg.Variables, arg.ParameterList.Items.GetItemByName(sampleTimes), arg.Dictionary, 0, "");
						
					// If no formatted text comes back, echo-storage values are shown as seconds
					// directly, while trend values are in ms. For example, 2500 becomes "2.5 s" in
					// the current culture's number format.
					if(recordingMode == "")
						if (echoStorage)
							recordingMode = arg.Variables.GetVariable(sampleTimes).ValueDbl.ToString("0.0") + " s";
						else
							recordingMode = (arg.Variables.GetVariable(sampleTimes).ValueDbl/1000d).ToString("0.0") + " s";
					recordingThres = arg.Dictionary.Text("2245");
					break;
				case 1:
					recordingMode = arg.Dictionary.Text("2245");
					recordingThres = _p3lib.GetFormatedValue(arg.Variables.GetVariable(valueDifference).ValueDbl, format) + " " +unit ;
					break;
				case 2:
					recordingMode = ZALVAREN.EddDtmSuite.Runtime.DocumentationUtil.FormattedVariableValue(arg.Variables.GetVariable(sampleTimes), arg.Context,
						arg.Variables, arg.ParameterList.Items.GetItemByName(sampleTimes), arg.Dictionary, 0, "");
					if (recordingMode == "")
						if (echoStorage)
							recordingMode = arg.Variables.GetVariable(sampleTimes).ValueDbl.ToString("0.0") + " s";
						else
							recordingMode = (arg.Variables.GetVariable(sampleTimes).ValueDbl/1000d).ToString("0.0") + " s";
					recordingThres = _p3lib.GetFormatedValue(arg.Variables.GetVariable(valueDifference).ValueDbl, format) + " " +unit;
					break;
			}
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3855")  + tab + recordingMode + cr, "700;4000");
			// The threshold or event rows appear only when record mode is above 0.
			if (arg.Variables.GetVariable(recordMode).ValueInt> 0)
			{
				// For echo storage with distance as the triggered value, the event-trigger rows
				// replace the threshold row. Cases 0 and 1 each add one row, and case 2 adds both.
				// Other values add only the two blank lines.
				if(echoStorage && arg.Variables.GetVariable(triggeredValue).ValueInt == (int)ValueTypesPlics.paramDistance)
				{
					tempTextSection = rtBox1.Add(cr, "");
					switch(arg.Variables.GetVariable(eventTrigger).ValueInt)
					{
						case 0:
							recordingMode = arg.Dictionary.Text("6312");
							tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("userA_sId_467") + tab + recordingMode + cr, "500;4000");
							break;
						case 1:
							recordingThres = arg.Dictionary.Text("6312");
							tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("userA_sId_468") + tab + recordingThres + cr, "500;4000");
							break;
						case 2:
							recordingMode = arg.Dictionary.Text("6312");
							recordingThres = arg.Dictionary.Text("6312");
							tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("userA_sId_467") + tab + recordingMode + cr, "500;4000");
							tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("userA_sId_468") + tab + recordingThres + cr, "500;4000");
							break;
					}
					tempTextSection = rtBox1.Add(cr, "");
				}
				else
				{
					tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3856") + tab + recordingThres + cr + cr, "700;4000");
				}
			}
			// Triggerung Start
			recordingMode = _p3lib.TriggerCondition_ParameterName_Value_Unit(arg, startTrigger, startTriggerCondition, startTriggerValue, unit, triggerThreshold, format);
			// Start and stop conditions share the unit, threshold text and format computed above.
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3858") + tab + recordingMode + cr, "500;4000");
			
			// Triggerung Stop
			recordingMode = _p3lib.TriggerCondition_ParameterName_Value_Unit(arg, stopTrigger, stopTriggerCondition, stopTriggerValue, unit, triggerThreshold, format);
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3859") + tab + recordingMode + cr + cr, "500;4000");

			// A value of 1 picks text 5253. Anything else picks 2245, as in the other two
			// summaries.
			if (arg.Variables.GetVariable(stopMemoryFull).ValueInt == 1)
				recordingMode = arg.Dictionary.Text("5253");
			else
				recordingMode = arg.Dictionary.Text("2245");
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("6380") + tab + cr, "500;4000");
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("6381") + tab + recordingMode + cr, "500;4000");
			rtBox1.RefreshText();
		}
		
		/// <summary>
		/// Writes the ProTrac summary with fixed variable names and the same heading and row layout
		/// as the P2 version. It catches no exceptions.
		/// </summary>
		public static void showTrendSettingsProTrac(RTBox rtBox1, DtmMethodArgument arg)
		{
			RtSection tempTextSection;
			// ProTracFunctions is created directly here, not looked up by function namespace as
			// the other two libraries are.
			ProTracFunctions _p3lib = new ProTracFunctions();
			string tab = "\t";
			string cr = "\n";

			rtBox1.Clear();
			int recordedValuesBitField = arg.Variables.GetVariable("TrendBaseRecordSettings_RecordedValues").ValueInt;
			string recordedValueSelection = _p3lib.GetTrendRecordedValuesNames(recordedValuesBitField, false, arg);
			// Formatted from the variable name and reused in both trigger rows.
			string triggerThreshold = ZALVAREN.EddDtmSuite.Runtime.DocumentationUtil.FormattedVariableValue("TrendBaseRecordSettings_TriggeredValue", arg);

			tempTextSection = rtBox1.Add(arg.Dictionary.Text("6376") + cr, "0");
			tempTextSection.FontSize = 9;
			tempTextSection.Bold = true;
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("38") + 
				tab + recordedValueSelection + cr, "600;3000");
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("userA_sId_450") + 
				tab + triggerThreshold + cr, "600;3000");

			tempTextSection = rtBox1.Add(arg.Dictionary.Text("3852") + cr, "0");
			tempTextSection.FontSize = 9;
			tempTextSection.Bold = true;
			UnitList unitList = new UnitList(arg.Context.TypeData.UnitTableSelection);
			string unit = unitList.Unit(arg.Variables.GetVariable("TrendTriggerUnit").ValueInt);
			string recordingMode = "";
			string recordingThres = "";

			// The sample time is stored in ms and shown in seconds. For example, 500 becomes 0.5
			// before TrendRasterText formats it.
			double samplerate = arg.Variables.GetVariable("TrendBaseRecordSettings_SampleTime_ms").ValueDbl/1000d;
	
			switch (arg.Variables.GetVariable("TrendBaseRecordSettings_RecordMode").ValueInt)
			{
				case 0:
					recordingMode = _p3lib.TrendRasterText(samplerate);
					recordingThres = arg.Dictionary.Text("2245");
					break;
				case 1:
					recordingMode = arg.Dictionary.Text("2245");
					// The value difference is shown as its raw ValueStr plus the unit, without the
					// numeric formatting used for P2 and P3.
					recordingThres = arg.Variables.GetVariable("TrendBaseRecordSettings_ValueDifference").ValueStr + " " + unit ;
					break;
				case 2:
					recordingMode = _p3lib.TrendRasterText(samplerate);
					recordingThres = arg.Variables.GetVariable("TrendBaseRecordSettings_ValueDifference").ValueStr + " " + unit;
					break;
			}
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3855")  + tab + recordingMode + cr, "600;3000");
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3856") + tab + recordingThres + cr, "600;3000");

			tempTextSection = rtBox1.Add(arg.Dictionary.Text("3853") + cr, "0");
			tempTextSection.FontSize = 9;
			tempTextSection.Bold = true;

			// The start and stop rows are built from the TrendExtendedRecordSettings_ names.
			recordingMode = _p3lib.TriggerCondition_ParameterName_Value_Unit(arg, "TrendExtendedRecordSettings_StartTrigger",
				"TrendExtendedRecordSettings_StartTriggerCondition", "TrendExtendedRecordSettings_StartTriggerValue",unit,triggerThreshold);
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3858") + tab + recordingMode + cr, "600;3000");

			recordingMode = _p3lib.TriggerCondition_ParameterName_Value_Unit(arg, "TrendExtendedRecordSettings_StopTrigger",
				"TrendExtendedRecordSettings_StopTriggerCondition", "TrendExtendedRecordSettings_StopTriggerValue", unit, triggerThreshold);
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("3859") + tab + recordingMode + cr + cr, "600;3000");
			// TrendBaseRecordSettings_StopMemoryFull equal to 1 picks text 5253. Any other value
			// picks 2245.
			if (arg.Variables.GetVariable("TrendBaseRecordSettings_StopMemoryFull").ValueInt == 1)
				recordingMode = arg.Dictionary.Text("5253");
			else
				recordingMode = arg.Dictionary.Text("2245");
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("6380") + tab + cr, "600;3000");
			tempTextSection = rtBox1.Add(tab + arg.Dictionary.Text("6381") + tab + recordingMode + cr, "600;3000");
			rtBox1.RefreshText();
		}		
	}
}
