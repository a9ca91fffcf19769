/*
 * Settings dialog that copies a ComtestSettingsCommunication object into radio buttons, combo
 * boxes and text boxes on Load, and writes them back when OK is clicked. CommunicationSettings
 * must be set before the form is shown, since FormSettings_Load reads it directly. The PROFIBUS
 * gateway choice is not part of that object; it is read from and written to DPV1.ini through
 * IniFile. setButtonOKEnabledState is called from the text and radio change handlers and keeps OK
 * disabled while an enabled serial number or gateway address is out of range, so buttonOK_Click
 * can parse them.
 */
using System;
using System.Windows.Forms;

namespace ZALVAREN.Comtest
{
	public class FormSettings : Form
	{
		private System.Windows.Forms.GroupBox groupBoxConnectType;
		private System.Windows.Forms.ComboBox comboBoxCOMPort;
		private System.Windows.Forms.RadioButton radioButtonSIOConnect;
		private System.Windows.Forms.RadioButton radioButtonUSBConnect;
		private System.Windows.Forms.GroupBox groupBoxSerialNumber;
		private System.Windows.Forms.TextBox textBoxSerialNumber;
		private System.Windows.Forms.RadioButton radioButtonSerialNumberNot0;
		private System.Windows.Forms.RadioButton radioButtonSerialNumber0;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBoxHARTMasterAddress;
		private System.Windows.Forms.RadioButton radioButtonHartSecondaryMaster;
		private System.Windows.Forms.RadioButton radioButtonHartPrimaryMaster;
		private System.Windows.Forms.GroupBox groupBoxI2CMode;
		private System.Windows.Forms.RadioButton radioButtonI2CAsynchron;
		private System.Windows.Forms.RadioButton radioButtonI2CNormal;
		private System.Windows.Forms.GroupBox groupBoxVVOTunnel;
		private System.Windows.Forms.RadioButton radioButtonForceVVOTunnel;
		private System.Windows.Forms.RadioButton radioButtonAvoidVVOTunnel;
		private System.Windows.Forms.GroupBox groupBoxSpeed;
		private System.Windows.Forms.ComboBox comboBoxRespPollInterval;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBoxSiemensLink;
		private System.Windows.Forms.TextBox textBoxSiemensLinkAddress;
		private System.Windows.Forms.RadioButton radioButtonUseSiemensLink;
		private System.Windows.Forms.RadioButton radioButtonNoSiemensLink;
		/// <summary>
		/// Response poll intervals in milliseconds. The combo box items are built from this array
		/// in the same order, so a SelectedIndex indexes it directly.
		/// </summary>
		private int[] respPollIntervals = new int[] { 100, 200, 500, 1000, 2000, 5000 };

		private ComtestSettingsCommunication communicationSettings;
		public ComtestSettingsCommunication CommunicationSettings
		{
			get { return communicationSettings; }
			set { communicationSettings = value; }
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public FormSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            
			// Add all COM Ports to ComboBox
			comboBoxCOMPort.Items.Clear();
			// Adds COM1 to COM32 at indexes 0 to 31, so ComPort n maps to index n-1 in Load and
			// back to n in buttonOK_Click.
			for (int p = 0x1; p <= 0x20; p++) comboBoxCOMPort.Items.Add("COM" + p.ToString());

			// Add response poll interval options to ComboBox
			comboBoxRespPollInterval.Items.Clear();
			for (int i = 0; i < this.respPollIntervals.Length; i++)
			{
				string txt;
				int value = this.respPollIntervals[i];
				// Shows whole seconds by integer division: 2000 shows as 2s and 500 as 500ms.
				if (value >= 1000) txt = String.Format("{0}s", value / 1000);
				else txt = String.Format("{0}ms", value);
				comboBoxRespPollInterval.Items.Add(txt);
			}
		}

		private void radioButtonSIOConnect_CheckedChanged(object sender, System.EventArgs e)
		{
			// The port list is usable only while COM mode is checked; it starts disabled from the
			// designer.
			comboBoxCOMPort.Enabled = radioButtonSIOConnect.Checked;
		}

		private void FormSettings_Load(object sender, System.EventArgs e)
		{
			// Set Controls according to communicationSettings
			if (communicationSettings.ConnectType == "USB")
				radioButtonUSBConnect.Checked = true;
			else
				radioButtonSIOConnect.Checked = true;

			comboBoxCOMPort.SelectedIndex = communicationSettings.ComPort - 1;

			if (communicationSettings.SerialNumber == 0)
			{
				radioButtonSerialNumber0.Checked = true;
				// Serial number 0 means any attached CONNECT, and the disabled box then shows a
				// sample value that is not saved.
				textBoxSerialNumber.Text = "10000000";
			}
			else
			{
				radioButtonSerialNumberNot0.Checked = true;
				textBoxSerialNumber.Text = communicationSettings.SerialNumber.ToString();
			}

			// Set Controls according to communicationSettings
			if (communicationSettings.HartMasterAddress == 1)
				radioButtonHartPrimaryMaster.Checked = true;
			else
				radioButtonHartSecondaryMaster.Checked = true;

			// Set Controls according to communicationSettings
			if (communicationSettings.I2CMode == "I2C")
				radioButtonI2CNormal.Checked = true;
			else
				radioButtonI2CAsynchron.Checked = true;

			
			if (communicationSettings.ForceVVOTunnel)
				radioButtonForceVVOTunnel.Checked = true;
			else
				radioButtonAvoidVVOTunnel.Checked = true;

			// Select the correct response poll interval
			for (int i = 0; i < this.respPollIntervals.Length; i++)
			{
				int value = this.respPollIntervals[i];
				// Selects the matching interval; a value not in the array leaves index 0 (100ms)
				// selected.
				if (communicationSettings.RespPollInterval == this.respPollIntervals[i])
				{
					this.comboBoxRespPollInterval.SelectedIndex = i;
					break;
				}
				else
				{
					this.comboBoxRespPollInterval.SelectedIndex = 0;
				}
			}

			// DPV1 / PROFIBUS / Siemens settings from DPV1.ini
			IniFile iniFile = new IniFile("DPV1.ini");
			// A nonzero use_Siemens_Link value in DPV1.ini selects the gateway, and the address
			// text is filled either way.
			if (int.Parse(iniFile.Read("use_Siemens_Link", "0", "slave")) != 0)
				this.radioButtonUseSiemensLink.Checked = true;
			else
				this.radioButtonNoSiemensLink.Checked = true;
			this.textBoxSiemensLinkAddress.Text = iniFile.Read("Siemens_Link_address", "2", "slave");
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Read settings from Controls
			if (radioButtonUSBConnect.Checked)
				communicationSettings.ConnectType = "USB";
			else
				communicationSettings.ConnectType = "SIO";

			communicationSettings.ComPort = comboBoxCOMPort.SelectedIndex + 1;

			if (radioButtonSerialNumber0.Checked)
				communicationSettings.SerialNumber = 0;
			else
				communicationSettings.SerialNumber = int.Parse(textBoxSerialNumber.Text);

			// Read settings from Controls
			if (radioButtonHartPrimaryMaster.Checked)
				communicationSettings.HartMasterAddress = 1;
			else
				communicationSettings.HartMasterAddress = 0;

			// Read settings from Controls
			if (radioButtonI2CNormal.Checked)
				communicationSettings.I2CMode = "I2C";
			else
				communicationSettings.I2CMode = "async";
	
			communicationSettings.ForceVVOTunnel = radioButtonForceVVOTunnel.Checked;

			// Load always sets an index, so this lookup maps the selected label back to
			// milliseconds.
			int value = respPollIntervals[this.comboBoxRespPollInterval.SelectedIndex];
			communicationSettings.RespPollInterval = value;

			// DPV1 / PROFIBUS / Siemens settings to DPV1.ini
			IniFile iniFile = new IniFile("DPV1.ini");
			if (this.radioButtonUseSiemensLink.Checked)
			{
				iniFile.Write("use_Siemens_Link", "1", "slave");
				iniFile.Write("Siemens_Link_address", this.textBoxSiemensLinkAddress.Text, "slave");
			}
			else
			{
				// Without a gateway only the flag is written, so the stored address stays as it
				// was.
				iniFile.Write("use_Siemens_Link", "0", "slave");
			}

			// Closing with DialogResult.OK tells a ShowDialog caller the settings were accepted;
			// the settings object was already updated above.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void textBoxSerialNumber_TextChanged(object sender, System.EventArgs e)
		{
			setButtonOKEnabledState();
		}

		private void radioButtonSerialNumberNot0_CheckedChanged(object sender, System.EventArgs e)
		{
			textBoxSerialNumber.Enabled = radioButtonSerialNumberNot0.Checked;
			setButtonOKEnabledState();
		}

		private void textBoxSiemensLinkAddress_TextChanged(object sender, System.EventArgs e)
		{
			setButtonOKEnabledState();
		}

		private void radioButtonUseSiemensLink_CheckedChanged(object sender, System.EventArgs e)
		{
			textBoxSiemensLinkAddress.Enabled = radioButtonUseSiemensLink.Checked;
			setButtonOKEnabledState();
		}

		/// <summary>
		/// Enables OK only if every enabled input is valid: the serial number must parse to
		/// 1..99999999 and the gateway address to 0..126.
		/// </summary>
		private void setButtonOKEnabledState()
		{
			bool status = true;

			// Check value of Serial Number
			if (radioButtonSerialNumberNot0.Checked)
			{
				string s = textBoxSerialNumber.Text;
				int n;
				try
				{
					n = int.Parse(s);
				}
				catch
				{
					// Unparsable text counts as 0, which the range check rejects, so "12a"
					// disables OK.
					n = 0;
				}
				if ((n < 1) || (n > 99999999)) status = false;
			}

			// Check value of Siemens Link Address
			if (this.radioButtonUseSiemensLink.Checked)
			{
				string s = this.textBoxSiemensLinkAddress.Text;
				int n;
				try
				{
					n = int.Parse(s);
				}
				catch
				{
					// Uses -1 for unparsable text here because 0 is itself a valid address.
					n = -1;
				}
				if ((n < 0) || (n > 126)) status = false;
			}

			buttonOK.Enabled = status;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-built layout, which also wires the change handlers that keep the serial number
		/// and gateway address boxes enabled and validated.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSettings));
			this.groupBoxConnectType = new System.Windows.Forms.GroupBox();
			this.comboBoxCOMPort = new System.Windows.Forms.ComboBox();
			this.radioButtonSIOConnect = new System.Windows.Forms.RadioButton();
			this.radioButtonUSBConnect = new System.Windows.Forms.RadioButton();
			this.groupBoxSerialNumber = new System.Windows.Forms.GroupBox();
			this.textBoxSerialNumber = new System.Windows.Forms.TextBox();
			this.radioButtonSerialNumberNot0 = new System.Windows.Forms.RadioButton();
			this.radioButtonSerialNumber0 = new System.Windows.Forms.RadioButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBoxHARTMasterAddress = new System.Windows.Forms.GroupBox();
			this.radioButtonHartSecondaryMaster = new System.Windows.Forms.RadioButton();
			this.radioButtonHartPrimaryMaster = new System.Windows.Forms.RadioButton();
			this.groupBoxI2CMode = new System.Windows.Forms.GroupBox();
			this.radioButtonI2CAsynchron = new System.Windows.Forms.RadioButton();
			this.radioButtonI2CNormal = new System.Windows.Forms.RadioButton();
			this.groupBoxVVOTunnel = new System.Windows.Forms.GroupBox();
			this.radioButtonForceVVOTunnel = new System.Windows.Forms.RadioButton();
			this.radioButtonAvoidVVOTunnel = new System.Windows.Forms.RadioButton();
			this.groupBoxSpeed = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxRespPollInterval = new System.Windows.Forms.ComboBox();
			this.groupBoxSiemensLink = new System.Windows.Forms.GroupBox();
			this.textBoxSiemensLinkAddress = new System.Windows.Forms.TextBox();
			this.radioButtonUseSiemensLink = new System.Windows.Forms.RadioButton();
			this.radioButtonNoSiemensLink = new System.Windows.Forms.RadioButton();
			this.groupBoxConnectType.SuspendLayout();
			this.groupBoxSerialNumber.SuspendLayout();
			this.groupBoxHARTMasterAddress.SuspendLayout();
			this.groupBoxI2CMode.SuspendLayout();
			this.groupBoxVVOTunnel.SuspendLayout();
			this.groupBoxSpeed.SuspendLayout();
			this.groupBoxSiemensLink.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxConnectType
			// 
			this.groupBoxConnectType.Controls.Add(this.comboBoxCOMPort);
			this.groupBoxConnectType.Controls.Add(this.radioButtonSIOConnect);
			this.groupBoxConnectType.Controls.Add(this.radioButtonUSBConnect);
			this.groupBoxConnectType.Location = new System.Drawing.Point(12, 12);
			this.groupBoxConnectType.Name = "groupBoxConnectType";
			this.groupBoxConnectType.Size = new System.Drawing.Size(249, 70);
			this.groupBoxConnectType.TabIndex = 14;
			this.groupBoxConnectType.TabStop = false;
			this.groupBoxConnectType.Text = "CONNECT Type";
			// 
			// comboBoxCOMPort
			// 
			this.comboBoxCOMPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCOMPort.Enabled = false;
			this.comboBoxCOMPort.FormattingEnabled = true;
			this.comboBoxCOMPort.Location = new System.Drawing.Point(164, 15);
			this.comboBoxCOMPort.Name = "comboBoxCOMPort";
			this.comboBoxCOMPort.Size = new System.Drawing.Size(76, 21);
			this.comboBoxCOMPort.TabIndex = 1;
			// 
			// radioButtonSIOConnect
			// 
			this.radioButtonSIOConnect.AutoSize = true;
			this.radioButtonSIOConnect.Location = new System.Drawing.Point(6, 19);
			this.radioButtonSIOConnect.Name = "radioButtonSIOConnect";
			this.radioButtonSIOConnect.Size = new System.Drawing.Size(152, 17);
			this.radioButtonSIOConnect.TabIndex = 0;
			this.radioButtonSIOConnect.TabStop = true;
			this.radioButtonSIOConnect.Text = "COM Port (CONNECT 2/3)";
			this.radioButtonSIOConnect.UseVisualStyleBackColor = true;
			this.radioButtonSIOConnect.CheckedChanged += new System.EventHandler(this.radioButtonSIOConnect_CheckedChanged);
			// 
			// radioButtonUSBConnect
			// 
			this.radioButtonUSBConnect.AutoSize = true;
			this.radioButtonUSBConnect.Location = new System.Drawing.Point(6, 42);
			this.radioButtonUSBConnect.Name = "radioButtonUSBConnect";
			this.radioButtonUSBConnect.Size = new System.Drawing.Size(117, 17);
			this.radioButtonUSBConnect.TabIndex = 2;
			this.radioButtonUSBConnect.TabStop = true;
			this.radioButtonUSBConnect.Text = "USB (CONNECT 4)";
			this.radioButtonUSBConnect.UseVisualStyleBackColor = true;
			// 
			// groupBoxSerialNumber
			// 
			this.groupBoxSerialNumber.Controls.Add(this.textBoxSerialNumber);
			this.groupBoxSerialNumber.Controls.Add(this.radioButtonSerialNumberNot0);
			this.groupBoxSerialNumber.Controls.Add(this.radioButtonSerialNumber0);
			this.groupBoxSerialNumber.Location = new System.Drawing.Point(12, 88);
			this.groupBoxSerialNumber.Name = "groupBoxSerialNumber";
			this.groupBoxSerialNumber.Size = new System.Drawing.Size(249, 70);
			this.groupBoxSerialNumber.TabIndex = 15;
			this.groupBoxSerialNumber.TabStop = false;
			this.groupBoxSerialNumber.Text = "CONNECT Serialnumber";
			// 
			// textBoxSerialNumber
			// 
			this.textBoxSerialNumber.Enabled = false;
			this.textBoxSerialNumber.Location = new System.Drawing.Point(178, 39);
			this.textBoxSerialNumber.MaxLength = 8;
			this.textBoxSerialNumber.Name = "textBoxSerialNumber";
			this.textBoxSerialNumber.Size = new System.Drawing.Size(62, 20);
			this.textBoxSerialNumber.TabIndex = 5;
			this.textBoxSerialNumber.Text = "12345678";
			this.textBoxSerialNumber.TextChanged += new System.EventHandler(this.textBoxSerialNumber_TextChanged);
			// 
			// radioButtonSerialNumberNot0
			// 
			this.radioButtonSerialNumberNot0.AutoSize = true;
			this.radioButtonSerialNumberNot0.Location = new System.Drawing.Point(6, 42);
			this.radioButtonSerialNumberNot0.Name = "radioButtonSerialNumberNot0";
			this.radioButtonSerialNumberNot0.Size = new System.Drawing.Size(166, 17);
			this.radioButtonSerialNumberNot0.TabIndex = 4;
			this.radioButtonSerialNumberNot0.TabStop = true;
			this.radioButtonSerialNumberNot0.Text = "CONNECT with Serialnumber:";
			this.radioButtonSerialNumberNot0.UseVisualStyleBackColor = true;
			this.radioButtonSerialNumberNot0.CheckedChanged += new System.EventHandler(this.radioButtonSerialNumberNot0_CheckedChanged);
			// 
			// radioButtonSerialNumber0
			// 
			this.radioButtonSerialNumber0.AutoSize = true;
			this.radioButtonSerialNumber0.Location = new System.Drawing.Point(6, 19);
			this.radioButtonSerialNumber0.Name = "radioButtonSerialNumber0";
			this.radioButtonSerialNumber0.Size = new System.Drawing.Size(143, 17);
			this.radioButtonSerialNumber0.TabIndex = 3;
			this.radioButtonSerialNumber0.TabStop = true;
			this.radioButtonSerialNumber0.Text = "Any attached CONNECT";
			this.radioButtonSerialNumber0.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(177, 520);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 13;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// groupBoxHARTMasterAddress
			// 
			this.groupBoxHARTMasterAddress.Controls.Add(this.radioButtonHartSecondaryMaster);
			this.groupBoxHARTMasterAddress.Controls.Add(this.radioButtonHartPrimaryMaster);
			this.groupBoxHARTMasterAddress.Location = new System.Drawing.Point(12, 164);
			this.groupBoxHARTMasterAddress.Name = "groupBoxHARTMasterAddress";
			this.groupBoxHARTMasterAddress.Size = new System.Drawing.Size(249, 70);
			this.groupBoxHARTMasterAddress.TabIndex = 16;
			this.groupBoxHARTMasterAddress.TabStop = false;
			this.groupBoxHARTMasterAddress.Text = "HART Master Address";
			// 
			// radioButtonHartSecondaryMaster
			// 
			this.radioButtonHartSecondaryMaster.AutoSize = true;
			this.radioButtonHartSecondaryMaster.Location = new System.Drawing.Point(6, 42);
			this.radioButtonHartSecondaryMaster.Name = "radioButtonHartSecondaryMaster";
			this.radioButtonHartSecondaryMaster.Size = new System.Drawing.Size(111, 17);
			this.radioButtonHartSecondaryMaster.TabIndex = 7;
			this.radioButtonHartSecondaryMaster.TabStop = true;
			this.radioButtonHartSecondaryMaster.Text = "Secondary Master";
			this.radioButtonHartSecondaryMaster.UseVisualStyleBackColor = true;
			// 
			// radioButtonHartPrimaryMaster
			// 
			this.radioButtonHartPrimaryMaster.AutoSize = true;
			this.radioButtonHartPrimaryMaster.Location = new System.Drawing.Point(6, 19);
			this.radioButtonHartPrimaryMaster.Name = "radioButtonHartPrimaryMaster";
			this.radioButtonHartPrimaryMaster.Size = new System.Drawing.Size(94, 17);
			this.radioButtonHartPrimaryMaster.TabIndex = 6;
			this.radioButtonHartPrimaryMaster.TabStop = true;
			this.radioButtonHartPrimaryMaster.Text = "Primary Master";
			this.radioButtonHartPrimaryMaster.UseVisualStyleBackColor = true;
			// 
			// groupBoxI2CMode
			// 
			this.groupBoxI2CMode.Controls.Add(this.radioButtonI2CAsynchron);
			this.groupBoxI2CMode.Controls.Add(this.radioButtonI2CNormal);
			this.groupBoxI2CMode.Location = new System.Drawing.Point(12, 316);
			this.groupBoxI2CMode.Name = "groupBoxI2CMode";
			this.groupBoxI2CMode.Size = new System.Drawing.Size(249, 70);
			this.groupBoxI2CMode.TabIndex = 18;
			this.groupBoxI2CMode.TabStop = false;
			this.groupBoxI2CMode.Text = "I²C mode (only with CONNECT 4)";
			// 
			// radioButtonI2CAsynchron
			// 
			this.radioButtonI2CAsynchron.AutoSize = true;
			this.radioButtonI2CAsynchron.Location = new System.Drawing.Point(6, 42);
			this.radioButtonI2CAsynchron.Name = "radioButtonI2CAsynchron";
			this.radioButtonI2CAsynchron.Size = new System.Drawing.Size(75, 17);
			this.radioButtonI2CAsynchron.TabIndex = 11;
			this.radioButtonI2CAsynchron.TabStop = true;
			this.radioButtonI2CAsynchron.Text = "Asynchron";
			this.radioButtonI2CAsynchron.UseVisualStyleBackColor = true;
			// 
			// radioButtonI2CNormal
			// 
			this.radioButtonI2CNormal.AutoSize = true;
			this.radioButtonI2CNormal.Location = new System.Drawing.Point(6, 19);
			this.radioButtonI2CNormal.Name = "radioButtonI2CNormal";
			this.radioButtonI2CNormal.Size = new System.Drawing.Size(38, 17);
			this.radioButtonI2CNormal.TabIndex = 10;
			this.radioButtonI2CNormal.TabStop = true;
			this.radioButtonI2CNormal.Text = "I²C";
			this.radioButtonI2CNormal.UseVisualStyleBackColor = true;
			// 
			// groupBoxVVOTunnel
			// 
			this.groupBoxVVOTunnel.Controls.Add(this.radioButtonForceVVOTunnel);
			this.groupBoxVVOTunnel.Controls.Add(this.radioButtonAvoidVVOTunnel);
			this.groupBoxVVOTunnel.Location = new System.Drawing.Point(12, 240);
			this.groupBoxVVOTunnel.Name = "groupBoxVVOTunnel";
			this.groupBoxVVOTunnel.Size = new System.Drawing.Size(249, 70);
			this.groupBoxVVOTunnel.TabIndex = 17;
			this.groupBoxVVOTunnel.TabStop = false;
			this.groupBoxVVOTunnel.Text = "VVO tunnel";
			// 
			// radioButtonForceVVOTunnel
			// 
			this.radioButtonForceVVOTunnel.AutoSize = true;
			this.radioButtonForceVVOTunnel.Location = new System.Drawing.Point(6, 42);
			this.radioButtonForceVVOTunnel.Name = "radioButtonForceVVOTunnel";
			this.radioButtonForceVVOTunnel.Size = new System.Drawing.Size(86, 17);
			this.radioButtonForceVVOTunnel.TabIndex = 9;
			this.radioButtonForceVVOTunnel.TabStop = true;
			this.radioButtonForceVVOTunnel.Text = "Always use it";
			this.radioButtonForceVVOTunnel.UseVisualStyleBackColor = true;
			// 
			// radioButtonAvoidVVOTunnel
			// 
			this.radioButtonAvoidVVOTunnel.AutoSize = true;
			this.radioButtonAvoidVVOTunnel.Location = new System.Drawing.Point(6, 19);
			this.radioButtonAvoidVVOTunnel.Name = "radioButtonAvoidVVOTunnel";
			this.radioButtonAvoidVVOTunnel.Size = new System.Drawing.Size(101, 17);
			this.radioButtonAvoidVVOTunnel.TabIndex = 8;
			this.radioButtonAvoidVVOTunnel.TabStop = true;
			this.radioButtonAvoidVVOTunnel.Text = "Avoid if possible";
			this.radioButtonAvoidVVOTunnel.UseVisualStyleBackColor = true;
			// 
			// groupBoxSpeed
			// 
			this.groupBoxSpeed.Controls.Add(this.label1);
			this.groupBoxSpeed.Controls.Add(this.comboBoxRespPollInterval);
			this.groupBoxSpeed.Location = new System.Drawing.Point(12, 468);
			this.groupBoxSpeed.Name = "groupBoxSpeed";
			this.groupBoxSpeed.Size = new System.Drawing.Size(249, 46);
			this.groupBoxSpeed.TabIndex = 19;
			this.groupBoxSpeed.TabStop = false;
			this.groupBoxSpeed.Text = "Speed";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(7, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(111, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "Response poll interval";
			// 
			// comboBoxRespPollInterval
			// 
			this.comboBoxRespPollInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxRespPollInterval.Location = new System.Drawing.Point(162, 15);
			this.comboBoxRespPollInterval.Name = "comboBoxRespPollInterval";
			this.comboBoxRespPollInterval.Size = new System.Drawing.Size(76, 21);
			this.comboBoxRespPollInterval.TabIndex = 12;
			// 
			// groupBoxSiemensLink
			// 
			this.groupBoxSiemensLink.Controls.Add(this.textBoxSiemensLinkAddress);
			this.groupBoxSiemensLink.Controls.Add(this.radioButtonUseSiemensLink);
			this.groupBoxSiemensLink.Controls.Add(this.radioButtonNoSiemensLink);
			this.groupBoxSiemensLink.Location = new System.Drawing.Point(12, 392);
			this.groupBoxSiemensLink.Name = "groupBoxSiemensLink";
			this.groupBoxSiemensLink.Size = new System.Drawing.Size(249, 70);
			this.groupBoxSiemensLink.TabIndex = 20;
			this.groupBoxSiemensLink.TabStop = false;
			this.groupBoxSiemensLink.Text = "PROFIBUS gateway";
			// 
			// textBoxSiemensLinkAddress
			// 
			this.textBoxSiemensLinkAddress.Enabled = false;
			this.textBoxSiemensLinkAddress.Location = new System.Drawing.Point(194, 39);
			this.textBoxSiemensLinkAddress.MaxLength = 3;
			this.textBoxSiemensLinkAddress.Name = "textBoxSiemensLinkAddress";
			this.textBoxSiemensLinkAddress.Size = new System.Drawing.Size(46, 20);
			this.textBoxSiemensLinkAddress.TabIndex = 5;
			this.textBoxSiemensLinkAddress.Text = "2";
			this.textBoxSiemensLinkAddress.TextChanged += new System.EventHandler(this.textBoxSiemensLinkAddress_TextChanged);
			// 
			// radioButtonUseSiemensLink
			// 
			this.radioButtonUseSiemensLink.AutoSize = true;
			this.radioButtonUseSiemensLink.Location = new System.Drawing.Point(6, 42);
			this.radioButtonUseSiemensLink.Name = "radioButtonUseSiemensLink";
			this.radioButtonUseSiemensLink.Size = new System.Drawing.Size(186, 17);
			this.radioButtonUseSiemensLink.TabIndex = 4;
			this.radioButtonUseSiemensLink.TabStop = true;
			this.radioButtonUseSiemensLink.Text = "Siemens Link IM157 with address:";
			this.radioButtonUseSiemensLink.UseVisualStyleBackColor = true;
			this.radioButtonUseSiemensLink.CheckedChanged += new System.EventHandler(this.radioButtonUseSiemensLink_CheckedChanged);
			// 
			// radioButtonNoSiemensLink
			// 
			this.radioButtonNoSiemensLink.AutoSize = true;
			this.radioButtonNoSiemensLink.Location = new System.Drawing.Point(6, 19);
			this.radioButtonNoSiemensLink.Name = "radioButtonNoSiemensLink";
			this.radioButtonNoSiemensLink.Size = new System.Drawing.Size(82, 17);
			this.radioButtonNoSiemensLink.TabIndex = 3;
			this.radioButtonNoSiemensLink.TabStop = true;
			this.radioButtonNoSiemensLink.Text = "No gateway";
			this.radioButtonNoSiemensLink.UseVisualStyleBackColor = true;
			// 
			// FormSettings
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(275, 556);
			this.Controls.Add(this.groupBoxSiemensLink);
			this.Controls.Add(this.groupBoxSpeed);
			this.Controls.Add(this.groupBoxVVOTunnel);
			this.Controls.Add(this.groupBoxI2CMode);
			this.Controls.Add(this.groupBoxHARTMasterAddress);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBoxSerialNumber);
			this.Controls.Add(this.groupBoxConnectType);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FormSettings";
			this.ShowInTaskbar = false;
			this.Text = "Settings";
			this.Load += new System.EventHandler(this.FormSettings_Load);
			this.groupBoxConnectType.ResumeLayout(false);
			this.groupBoxConnectType.PerformLayout();
			this.groupBoxSerialNumber.ResumeLayout(false);
			this.groupBoxSerialNumber.PerformLayout();
			this.groupBoxHARTMasterAddress.ResumeLayout(false);
			this.groupBoxHARTMasterAddress.PerformLayout();
			this.groupBoxI2CMode.ResumeLayout(false);
			this.groupBoxI2CMode.PerformLayout();
			this.groupBoxVVOTunnel.ResumeLayout(false);
			this.groupBoxVVOTunnel.PerformLayout();
			this.groupBoxSpeed.ResumeLayout(false);
			this.groupBoxSpeed.PerformLayout();
			this.groupBoxSiemensLink.ResumeLayout(false);
			this.groupBoxSiemensLink.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
