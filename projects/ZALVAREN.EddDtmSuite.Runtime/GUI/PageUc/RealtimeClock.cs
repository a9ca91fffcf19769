/*
 * Shows a device's real-time clock as date and time pickers and lets the user write a new time and
 * 12/24-hour format back to the device. The device clock is held as an offset in seconds from the
 * PC clock, read from dynamic-value results passed to ServiceCallback; a one-second timer then
 * redraws PC time plus that offset. The state field drives the flow: uninitialized until the first
 * upload, running while ticking, editing once the user touches a picker, and download after a
 * write until the device reports a changed upload counter.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ProgressIndictor;
using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	/// <summary>
	/// Zusammenfassung für RealTimeClock.
	/// </summary>
	public class RealtimeClock : ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.specialPagePict
	{
		private System.Windows.Forms.DateTimePicker dtpTime;
		private System.Windows.Forms.DateTimePicker dtpDate;
		private System.Windows.Forms.Button buttonSetPcTime;
		private System.Windows.Forms.Label labelTime;
		private System.Windows.Forms.Label labelDate;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button buttonDownload;
		private System.Windows.Forms.Label labelFormat;
		private System.Windows.Forms.ComboBox comboBoxFormat;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote1;
		private System.Windows.Forms.Panel panelCommunication;
		private System.Windows.Forms.Label labelCommunication;
		private ProgressIndictor.ProgressIndicator progressIndicatorCommunication;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		enum states { uninitialized, running, editing, download};
		private states state;
		/// <summary>
		/// Device time minus PC time in seconds; setTime adds it to DateTime.Now, so -3600 shows
		/// the device one hour behind the PC.
		/// </summary>
		private long timeDifference;
		/// <summary>
		/// True only while setTime writes the pickers, so dtpTime_ValueChanged can tell those
		/// writes from user input.
		/// </summary>
		private bool changeFlag;
		/// <summary>
		/// Last upload counter reported by the device; a different value in a callback marks a
		/// fresh upload and ends the uninitialized or download state.
		/// </summary>
		private int timeUploadCount;
		/// <summary>
		/// Cleared when the device functions are MetScanPrMethods and a trend or web connection is
		/// active; buttonDownload_Click then shows a message instead of writing.
		/// </summary>
		private bool changeAllowed;
		/// <summary>
		/// "0" selects 24-hour display and any other value 12-hour; the value is also sent to the
		/// device as the format attribute.
		/// </summary>
		private string timeFormat;
		private bool formatVisible;


		public RealtimeClock()
		{
			//
			// Erforderlich für die Windows.Forms-Klassengestaltung
			//
			InitializeComponent();
			state = states.uninitialized;
			changeFlag = false;
			timeUploadCount = 0;
			changeAllowed = true;
			timeFormat = "0";
			formatVisible = false;
		}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows-Formular-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.dtpTime = new System.Windows.Forms.DateTimePicker();
            this.dtpDate = new System.Windows.Forms.DateTimePicker();
            this.buttonSetPcTime = new System.Windows.Forms.Button();
            this.labelTime = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.labelFormat = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.sgNote1 = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
            this.panelCommunication = new System.Windows.Forms.Panel();
            this.labelCommunication = new System.Windows.Forms.Label();
            this.progressIndicatorCommunication = new ProgressIndictor.ProgressIndicator();
            this.panelParameter.SuspendLayout();
            this.pnlHd.SuspendLayout();
            this.panelPict.SuspendLayout();
            this.panelCommunication.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.comboBoxFormat);
            this.panelParameter.Controls.Add(this.labelFormat);
            this.panelParameter.Controls.Add(this.buttonDownload);
            this.panelParameter.Controls.Add(this.labelDate);
            this.panelParameter.Controls.Add(this.labelTime);
            this.panelParameter.Controls.Add(this.buttonSetPcTime);
            this.panelParameter.Controls.Add(this.dtpDate);
            this.panelParameter.Controls.Add(this.dtpTime);
            this.panelParameter.Controls.Add(this.sgNote1);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Size = new System.Drawing.Size(512, 244);
            // 
            // pnlHd
            // 
            this.pnlHd.Name = "pnlHd";
            // 
            // lblHdInfo
            // 
            this.lblHdInfo.Name = "lblHdInfo";
            // 
            // lblHd
            // 
            this.lblHd.Name = "lblHd";
            // 
            // panelPict
            // 
            this.panelPict.Controls.Add(this.panelCommunication);
            this.panelPict.Name = "panelPict";
            this.panelPict.Controls.SetChildIndex(this.pictureHeader, 0);
            this.panelPict.Controls.SetChildIndex(this.panelCommunication, 0);
            // 
            // pictureHeader
            // 
            this.pictureHeader.Name = "pictureHeader";
            // 
            // dtpTime
            // 
            this.dtpTime.Enabled = false;
            this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpTime.Location = new System.Drawing.Point(126, 72);
            this.dtpTime.Name = "dtpTime";
            this.dtpTime.ShowUpDown = true;
            this.dtpTime.Size = new System.Drawing.Size(114, 20);
            this.dtpTime.TabIndex = 0;
            this.dtpTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtpTime_KeyPress);
            this.dtpTime.ValueChanged += new System.EventHandler(this.dtpTime_ValueChanged);
            // 
            // dtpDate
            // 
            this.dtpDate.Enabled = false;
            this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDate.Location = new System.Drawing.Point(126, 12);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Size = new System.Drawing.Size(114, 20);
            this.dtpDate.TabIndex = 1;
            this.dtpDate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtpTime_KeyPress);
            this.dtpDate.ValueChanged += new System.EventHandler(this.dtpTime_ValueChanged);
            // 
            // buttonSetPcTime
            // 
            this.buttonSetPcTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSetPcTime.Location = new System.Drawing.Point(48, 108);
            this.buttonSetPcTime.Name = "buttonSetPcTime";
            this.buttonSetPcTime.Size = new System.Drawing.Size(288, 24);
            this.buttonSetPcTime.TabIndex = 2;
            this.buttonSetPcTime.Text = "PC Systemzeit übernehmen";
            this.buttonSetPcTime.Click += new System.EventHandler(this.buttonSetPcTime_Click);
            // 
            // labelTime
            // 
            this.labelTime.Location = new System.Drawing.Point(48, 72);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(66, 18);
            this.labelTime.TabIndex = 3;
            this.labelTime.Text = "Uhrzeit";
            this.labelTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelDate
            // 
            this.labelDate.Location = new System.Drawing.Point(48, 12);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(66, 16);
            this.labelDate.TabIndex = 4;
            this.labelDate.Text = "Datum";
            this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonDownload
            // 
            this.buttonDownload.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDownload.Location = new System.Drawing.Point(48, 162);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(288, 24);
            this.buttonDownload.TabIndex = 7;
            this.buttonDownload.Text = "Aktuelle Einstellung in Gerät schreiben";
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // labelFormat
            // 
            this.labelFormat.Location = new System.Drawing.Point(48, 42);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Size = new System.Drawing.Size(66, 16);
            this.labelFormat.TabIndex = 8;
            this.labelFormat.Text = "Format";
            this.labelFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFormat.Location = new System.Drawing.Point(126, 42);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(114, 21);
            this.comboBoxFormat.TabIndex = 9;
            this.comboBoxFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormat_SelectedIndexChanged);
            // 
            // sgNote1
            // 
            this.sgNote1.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
            this.sgNote1.HelpLink = null;
            this.sgNote1.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
            this.sgNote1.Label = "label";
            this.sgNote1.Location = new System.Drawing.Point(24, 198);
            this.sgNote1.Name = "sgNote1";
            this.sgNote1.Size = new System.Drawing.Size(438, 36);
            this.sgNote1.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgNote1.TabIndex = 11;
            this.sgNote1.ToolTip = null;
            this.sgNote1.ToolTipStatus = null;
            // 
            // panelCommunication
            // 
            this.panelCommunication.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.panelCommunication.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelCommunication.Controls.Add(this.labelCommunication);
            this.panelCommunication.Controls.Add(this.progressIndicatorCommunication);
            this.panelCommunication.Location = new System.Drawing.Point(88, 58);
            this.panelCommunication.Name = "panelCommunication";
            this.panelCommunication.Size = new System.Drawing.Size(336, 84);
            this.panelCommunication.TabIndex = 11;
            this.panelCommunication.Visible = false;
            // 
            // labelCommunication
            // 
            this.labelCommunication.Location = new System.Drawing.Point(88, 32);
            this.labelCommunication.Name = "labelCommunication";
            this.labelCommunication.Size = new System.Drawing.Size(232, 32);
            this.labelCommunication.TabIndex = 2;
            this.labelCommunication.Text = "---";
            // 
            // progressIndicatorCommunication
            // 
            this.progressIndicatorCommunication.CircleColor = System.Drawing.Color.DarkGreen;
            this.progressIndicatorCommunication.Location = new System.Drawing.Point(17, 17);
            this.progressIndicatorCommunication.Name = "progressIndicatorCommunication";
            this.progressIndicatorCommunication.Size = new System.Drawing.Size(48, 48);
            this.progressIndicatorCommunication.TabIndex = 1;
            this.progressIndicatorCommunication.Text = "progressIndicator1";
            // 
            // RealtimeClock
            // 
            this.Name = "RealtimeClock";
            this.Size = new System.Drawing.Size(512, 468);
            this.panelParameter.ResumeLayout(false);
            this.pnlHd.ResumeLayout(false);
            this.panelPict.ResumeLayout(false);
            this.panelCommunication.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Acts only on dynamic-value jobs and returns "1" on every path. Device data is applied
		/// only in the uninitialized or download state, so periodic uploads do not overwrite the
		/// running display or a user's edits.
		/// </summary>
		public override string ServiceCallback(string messageType, CommServiceResult messageData)
		{
			if (messageData.JobType != Runtime.CommJob.JobTypes.dynamicValues.ToString()) return "1";

			// A running device trend or web connection of a MET device blocks the time download.
			if (DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) is MetScanPrMethods)
				changeAllowed = !checkForTrend((messageData.SpecificData as CsrDynValues).GetDynValues()) && !checkForWebVV();

			if (state == states.uninitialized || state == states.download)
			{
				XmlElement dynInfo = (messageData.SpecificData as CsrDynValues).GetDynValues();
				XmlElement timeVar = (XmlElement)dynInfo.SelectSingleNode("SB_001/SystemTimeDifference");
				if (timeVar != null)
				{
					timeDifference = DtmMethodsBase.LongParse(timeVar.GetAttribute("valueStr"));
					if (formatVisible)
					{
						if (state == states.uninitialized)
						{
							timeFormat = timeVar.GetAttribute("timeFormat");
							// Setting SelectedIndex raises comboBoxFormat_SelectedIndexChanged,
							// which derives timeFormat again from the selected item's text.
							comboBoxFormat.SelectedIndex = Int32.Parse(timeFormat);
							setCustomFormat();
						}
					}
					else dtpTime.Format = DateTimePickerFormat.Time; //nur wenn Parameter nicht sichtbar

					// A changed counter means the device delivered a new time value. After a
					// download it confirms the write, so the timer restarts the display and the
					// busy panel is hidden.
					if (timeUploadCount != Int32.Parse(timeVar.GetAttribute("timeUploadCount")))
					{
						if (formatVisible && state == states.download)
						{
							timeFormat = timeVar.GetAttribute("timeFormat");
							setCustomFormat();
						}

						timeUploadCount = Int32.Parse(timeVar.GetAttribute("timeUploadCount"));
						timer1.Enabled = true;
						state = states.running;
						setTime();
						hideCommunication();
					}
				}
				setEnabled();
			}
			return "1";
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			setTime();
		}

		private void setTime()
		{
			if (state == states.running)
			{
				// Each assignment raises ValueChanged, which would otherwise switch the state to
				// editing.
				changeFlag = true;
				DateTime curr = DateTime.Now.AddSeconds(timeDifference);
				dtpTime.Value = curr;
				dtpDate.Value = curr;
				changeFlag = false;
			}
		}

		/// <summary>
		/// Inputs stay disabled while no device value is known or a write is pending, so a second
		/// write cannot start before the first is confirmed.
		/// </summary>
		private void setEnabled()
		{
			switch (state)
			{
				case states.uninitialized:
				case states.download:
					dtpTime.Enabled = false;
					dtpDate.Enabled = false;
					buttonSetPcTime.Enabled = false;
					buttonDownload.Enabled = false;
					comboBoxFormat.Enabled = false;
					break;
				case states.editing:
				case states.running:
					dtpTime.Enabled = true;
					dtpDate.Enabled = true;
					buttonSetPcTime.Enabled = true;
					buttonDownload.Enabled = true;
					comboBoxFormat.Enabled = true;
					break;
			}
		}

		private void dtpTime_ValueChanged(object sender, System.EventArgs e)
		{
			// Every change, including the timer's own, reapplies the format so the AM/PM suffix
			// follows the hour shown.
			setCustomFormat();
			if (changeFlag) return;
			state = states.editing;
			setEnabled();
		}

		private void dtpTime_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			state = states.editing;
			setEnabled();
		}

		private void buttonDownload_Click(object sender, System.EventArgs e)
		{
			if (!changeAllowed)
			{
                MetScanPrMethods scanPr = new MetScanPrMethods();

                if (scanPr.IsCompatibleVersion("K", devData))
                    context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("6486"));
                else
                    context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("6427"));
				return;
			}

			// Combines the picked date and time into OLE Automation days, subtracts the PC's
			// current time and converts the result to seconds. Example: the same date as today,
			// picker at 13:30:00 and PC at 13:00:00 give 0.5625 - 0.5417 = 0.0208 days, times
			// 86400 = 1800, sent as "1800".
			double dh = (double)(dtpTime.Value.Hour / 24.0) + dtpTime.Value.Minute / 1440.0;
			dh += dtpTime.Value.Second / (24.0 * 3600);
			dh += (int)dtpDate.Value.ToOADate();
			dh -= DateTime.Now.ToOADate();
			dh = dh * 3600 * 24;
			XmlDocument dynValueDoc = new XmlDocument();
			dynValueDoc.LoadXml("<SetTime/>");
			dynValueDoc.DocumentElement.SetAttribute("difference", dh.ToString("0"));
			dynValueDoc.DocumentElement.SetAttribute("format", timeFormat);
			// Download keeps inputs disabled until ServiceCallback sees a new upload counter; in
			// synchronized mode the data goes to DoActions instead of a job started here.
			state = states.download;
			if (!context.SynchronizedModeActive)
				StartCommJob(Runtime.JobRequestData.CreateJobRequestDataDynValues(dynValueDoc.OuterXml));
			else DoActions("SetCommJobData", dynValueDoc.OuterXml);
			showCommunication(dictionary.Text("operator_sId_351"));
			setEnabled();
		}

		private void buttonSetPcTime_Click(object sender, System.EventArgs e)
		{
			// A zero offset makes the next tick show the PC clock unchanged.
			timeDifference = 0;
			state = states.running;
			setCustomFormat();
		}

		private void buttonContinueRun_Click(object sender, System.EventArgs e)
		{
			if (state == states.editing)
			{
				state = states.running;
				setEnabled();
			}
		}

		private bool checkForWebVV()
		{
			// Reads the MbList bit field and returns true if any MB configured for the web filter
			// has its bit set. Configured numbers are 1-based, so MB 3 tests bit 2.
			InstanceVariables webVVvar = host.GetOnlineDeviceData();

			DtmMethodArgument dma = new DtmMethodArgument(webVVvar, context, dictionary);
			ByteArray mbActiv = new ByteArray(dma.Variables.GetVariable("MbList").ValueStr);

			int[] configMbs = MetScanPrMethods.ConfiguredMbList(dma, MetScanPrMethods.MbSearchFilter.webVV);
			for (int x = 0; x < configMbs.Length; x++)
				if (mbActiv.GetBit(configMbs[x] - 1)) return true;

			return false;
		}

		private bool checkForTrend(XmlElement dynInfo)
		{
            MetScanPrMethods scanPr = new MetScanPrMethods();
            // When this version check holds, trends never block the write. Otherwise it scans
            // TB_000 up to MaxTbCount-1 (TB_000 to TB_002 for a count of 3) and returns true on
            // the first TrendAction of "1" or "2".
            if (scanPr.IsCompatibleVersion("K", devData))
                return false;
            //Alle TBs durchsehen ob "TrendAction" aktiv. 

            InstanceVariables ohVarCont = host.GetOnlineDeviceData();
            for (int x = 0; x <= ohVarCont.GetVariable("MaxTbCount").ValueInt - 1; x++)
            {
                XmlElement trendAct = dynInfo.SelectSingleNode("TB_" + x.ToString("000") + "/DynVar[@name=\"TrendAction\"]") as XmlElement;
                if (trendAct != null)
                {
                    if (trendAct.GetAttribute("valueStr") == "1" || trendAct.GetAttribute("valueStr") == "2")
                        return true;
                }
            }
			return false;
		}

		private void setCustomFormat()
		{
			dtpTime.Format = DateTimePickerFormat.Custom;
			if (timeFormat == "0")
				dtpTime.CustomFormat = "HH:mm:ss"; //24h
			else
			{
				// The AM/PM literal is picked from the current hour, which is why the format must
				// be reapplied on every value change.
				if (dtpTime.Value.Hour >= 12)
					dtpTime.CustomFormat = "h:mm:ss 'PM";
				else
					dtpTime.CustomFormat = "h:mm:ss 'AM";
			}
		}

		private void comboBoxFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Any item whose text starts with "12" selects 12-hour format; all others fall back to
			// 24-hour.
			if (comboBoxFormat.SelectedItem.ToString().StartsWith("12"))
				timeFormat = "1";
			else
				timeFormat = "0";
			setCustomFormat();
		}

		public override void Release()
		{
			base.Release ();
			// Stops the one-second timer so it no longer writes to the pickers after release.
			this.timer1.Enabled = false;
		}
		#region Communications
		private void showCommunication(string label)
		{
			// Centers the busy panel horizontally in panelParameter and vertically in panelPict;
			// with widths 512 and 336, Left becomes 88.
			panelCommunication.Left = panelParameter.Width / 2 - panelCommunication.Width / 2;
			panelCommunication.Top = panelPict.Height / 2 - panelCommunication.Height / 2;
			panelCommunication.Visible = true;
			panelCommunication.BackColor = this.viewSettings.TreeColor;
			panelCommunication.Refresh();
			labelCommunication.Text = label;
			progressIndicatorCommunication.CircleColor = Color.Green;
			progressIndicatorCommunication.Start();
		}
		private void hideCommunication()
		{
			panelCommunication.Visible = false;
			// stop progress indicator
			progressIndicatorCommunication.Stop();
		}
		#endregion
	}
}
