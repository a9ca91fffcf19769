/*
 * Shows and applies the device configuration choices: device revision (platform P2 or P3), WHG
 * approval, and a second current output. AddInitialisation fills the controls from devData and
 * runs when the page is initialised or when a parameter changes. It sets initFlag for that time,
 * so the CheckedChanged handlers ignore the page's own updates. A user toggle of the WHG or
 * second-output check box writes to the device at once through setWhg or setCurrentOutput2.
 * onApply switches the device type through the host when the platform differs, can store the
 * chosen platform in the user registry, and writes the second-output value again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;


using ZALVAREN.EddDtmSuite.Runtime.Variables;


using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc
{
	/// <summary>
	/// Zusammenfassung für ConfigurationPage.
	/// </summary>
	public class configurationPage : SpecialPage
	{

		/// <summary>
		/// True only while AddInitialisation is refilling the controls; every CheckedChanged
		/// handler returns early while it is set.
		/// </summary>
		bool initFlag = false;

		/// <summary>
		/// Set in AddInitialisation and copied into the Enabled state of the revision panel and
		/// both check boxes; setWhg and setCurrentOutput2 write nothing while their check box is
		/// disabled.
		/// </summary>
		bool enabled = false;
		private System.Windows.Forms.CheckBox checkForever;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.Panel panelRevision;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox checkWHG;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label labelDevSel1;
		private System.Windows.Forms.Label labelWhg1;
		private System.Windows.Forms.Panel panelWhgBorder;
		private System.Windows.Forms.Label labelDevSel2;
		private System.Windows.Forms.Label labelInfo1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.CheckBox checkCurrentOutput2;
		private System.Windows.Forms.Panel panelCurrentOutput2Border;

        private System.ComponentModel.Container components = null;

		public configurationPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose; a finalizer call skips
			// them and goes straight to the base class.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelRevision = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelDevSel2 = new System.Windows.Forms.Label();
            this.checkForever = new System.Windows.Forms.CheckBox();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.labelDevSel1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelWhgBorder = new System.Windows.Forms.Panel();
            this.labelWhg1 = new System.Windows.Forms.Label();
            this.checkWHG = new System.Windows.Forms.CheckBox();
            this.labelInfo1 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panelCurrentOutput2Border = new System.Windows.Forms.Panel();
            this.checkCurrentOutput2 = new System.Windows.Forms.CheckBox();
            this.panelRevision.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelWhgBorder.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panelCurrentOutput2Border.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRevision
            // 
            this.panelRevision.Controls.Add(this.panel2);
            this.panelRevision.Controls.Add(this.labelDevSel1);
            this.panelRevision.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRevision.Location = new System.Drawing.Point(0, 0);
            this.panelRevision.Name = "panelRevision";
            this.panelRevision.Size = new System.Drawing.Size(528, 198);
            this.panelRevision.TabIndex = 6;
            this.panelRevision.Paint += new System.Windows.Forms.PaintEventHandler(this.panelRevision_Paint);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.labelDevSel2);
            this.panel2.Controls.Add(this.checkForever);
            this.panel2.Controls.Add(this.radioButton1);
            this.panel2.Controls.Add(this.radioButton2);
            this.panel2.Location = new System.Drawing.Point(18, 48);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(492, 138);
            this.panel2.TabIndex = 8;
            // 
            // labelDevSel2
            // 
            this.labelDevSel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDevSel2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelDevSel2.Location = new System.Drawing.Point(12, 60);
            this.labelDevSel2.Name = "labelDevSel2";
            this.labelDevSel2.Size = new System.Drawing.Size(466, 42);
            this.labelDevSel2.TabIndex = 8;
            this.labelDevSel2.Text = "Auswahl der Device-Revision.";
            // 
            // checkForever
            // 
            this.checkForever.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkForever.Checked = true;
            this.checkForever.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkForever.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkForever.Location = new System.Drawing.Point(12, 108);
            this.checkForever.Name = "checkForever";
            this.checkForever.Size = new System.Drawing.Size(466, 18);
            this.checkForever.TabIndex = 7;
            this.checkForever.Text = "Diese Einstellung für alle zukünftigen DTM verwenden.";
            // 
            // radioButton1
            // 
            this.radioButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButton1.Location = new System.Drawing.Point(6, 6);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(456, 18);
            this.radioButton1.TabIndex = 4;
            this.radioButton1.Text = "Device Revision x  (Plattform 2)";
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButton2.Location = new System.Drawing.Point(6, 30);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(456, 18);
            this.radioButton2.TabIndex = 5;
            this.radioButton2.Text = "Device Revision y  (Plattform 3)";
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // labelDevSel1
            // 
            this.labelDevSel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDevSel1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelDevSel1.Location = new System.Drawing.Point(18, 12);
            this.labelDevSel1.Name = "labelDevSel1";
            this.labelDevSel1.Size = new System.Drawing.Size(466, 30);
            this.labelDevSel1.TabIndex = 6;
            this.labelDevSel1.Text = "Auswahl der Device-Revision.";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panelWhgBorder);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 198);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(528, 174);
            this.panel1.TabIndex = 7;
            // 
            // panelWhgBorder
            // 
            this.panelWhgBorder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelWhgBorder.Controls.Add(this.labelWhg1);
            this.panelWhgBorder.Controls.Add(this.checkWHG);
            this.panelWhgBorder.Location = new System.Drawing.Point(18, 18);
            this.panelWhgBorder.Name = "panelWhgBorder";
            this.panelWhgBorder.Size = new System.Drawing.Size(492, 150);
            this.panelWhgBorder.TabIndex = 9;
            // 
            // labelWhg1
            // 
            this.labelWhg1.Location = new System.Drawing.Point(12, 42);
            this.labelWhg1.Name = "labelWhg1";
            this.labelWhg1.Size = new System.Drawing.Size(468, 102);
            this.labelWhg1.TabIndex = 8;
            this.labelWhg1.Text = "Achtung:";
            // 
            // checkWHG
            // 
            this.checkWHG.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkWHG.Location = new System.Drawing.Point(12, 12);
            this.checkWHG.Name = "checkWHG";
            this.checkWHG.Size = new System.Drawing.Size(468, 18);
            this.checkWHG.TabIndex = 7;
            this.checkWHG.Text = "Gerät nach WHG";
            this.checkWHG.CheckedChanged += new System.EventHandler(this.checkWHG_CheckedChanged);
            // 
            // labelInfo1
            // 
            this.labelInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo1.Location = new System.Drawing.Point(18, 438);
            this.labelInfo1.Name = "labelInfo1";
            this.labelInfo1.Size = new System.Drawing.Size(492, 36);
            this.labelInfo1.TabIndex = 8;
            this.labelInfo1.Text = "Die Geräteeinstellungen wurden bereits aus dem Sensor gelesen...";
            this.labelInfo1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelInfo1.Visible = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panelCurrentOutput2Border);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 372);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(528, 74);
            this.panel3.TabIndex = 9;
            // 
            // panelCurrentOutput2Border
            // 
            this.panelCurrentOutput2Border.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelCurrentOutput2Border.Controls.Add(this.checkCurrentOutput2);
            this.panelCurrentOutput2Border.Location = new System.Drawing.Point(18, 18);
            this.panelCurrentOutput2Border.Name = "panelCurrentOutput2Border";
            this.panelCurrentOutput2Border.Size = new System.Drawing.Size(492, 50);
            this.panelCurrentOutput2Border.TabIndex = 9;
            // 
            // checkCurrentOutput2
            // 
            this.checkCurrentOutput2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkCurrentOutput2.Location = new System.Drawing.Point(12, 12);
            this.checkCurrentOutput2.Name = "checkCurrentOutput2";
            this.checkCurrentOutput2.Size = new System.Drawing.Size(468, 18);
            this.checkCurrentOutput2.TabIndex = 7;
            this.checkCurrentOutput2.Text = "Gerät mit zweitem Stromausgang";
            this.checkCurrentOutput2.CheckedChanged += new System.EventHandler(this.checkCurrentOutput2_CheckedChanged);
            // 
            // configurationPage
            // 
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelRevision);
            this.Controls.Add(this.labelInfo1);
            this.Name = "configurationPage";
            this.Size = new System.Drawing.Size(528, 486);
            this.panelRevision.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelWhgBorder.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panelCurrentOutput2Border.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        public override void OnLanguageChanged(ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
        {
            base.OnLanguageChanged(dictionary);

            // updateText reads the page's dictionary field, not the parameter passed in here.
            updateText();
        }
  
        /// <summary>
        /// Reloads the whole page from device data whenever a parameter changes.
        /// </summary>
        public override void OnParameterChanged()
        {
            this.AddInitialisation();
        }
        
        /// <summary>
        /// Sets the localized texts for every label, radio button and check box; AddInitialisation
        /// also calls it, so texts are refreshed on each reload.
        /// </summary>
        private void updateText()
        {
			// Only for this vendor short name are the platform names prefixed to the localized
			// revision texts.
			if (this.context.DtmVendor.ShortName.ToString() == "ZALVAREN")
			{
				this.radioButton1.Text = "plics (" + dictionary.Text("dev_sId_18") + ")";
				this.radioButton2.Text = "plics plus (" + dictionary.Text("dev_sId_19") + ")";
			}
			else
			{
				this.radioButton1.Text = dictionary.Text("dev_sId_18");
				this.radioButton2.Text = dictionary.Text("dev_sId_19");
			}
            this.labelDevSel1.Text = dictionary.Text("dev_sId_176");              
			this.labelDevSel2.Text = dictionary.Text("dev_sId_177");
			this.checkForever.Text = dictionary.Text("dev_sId_56");              
            this.checkWHG.Text = dictionary.Text("6179");
            this.labelWhg1.Text = dictionary.Text("dev_sId_174");
            this.labelInfo1.Text = dictionary.Text("dev_sId_173");
            this.checkCurrentOutput2.Text = dictionary.Text("eng_sId_130207_092438");      
        }		

		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			// Ignores the Checked changes that AddInitialisation makes itself.
			if (initFlag)
				return;
			// Switching buttons fires both handlers; only the newly checked button marks the data
			// set modified, and the one being unchecked does nothing.
			if (this.radioButton1.Checked)
				this.devData.ProvDataSetState = InstanceVariables.InstanceDataStatusTypes.validModified;
		}

		private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
		{
			if (initFlag)
				return;
			if (this.radioButton2.Checked)
				this.devData.ProvDataSetState = InstanceVariables.InstanceDataStatusTypes.validModified;
		}

		protected override bool AddInitialisation()
		{
			// While set, the CheckedChanged handlers return early, so the radio buttons and check
			// boxes filled from device data here do not mark the data set modified or write to the
			// device. The flag is cleared only after showWhg and showCurrentOutput2 have run.
			initFlag = true;
			updateText();


            // The page counts as enabled only when DeviceName has a data set. While it has none,
            // the controls are disabled and labelInfo1 is shown instead.
            enabled=!(devData.GetVariable("DeviceName").Status == InstanceVariables.InstanceDataStatusTypes.defaultData);

            // Platform support is checked on a plain DtmMethodsBase instance, whereas showWhg and
            // the writers get their functions through context.FunctionNameSpace.
            DtmMethodsBase functions = new DtmMethodsBase();

            if (functions.PlattformSwitchSupport(context) == true)
            {
                // A FirmwareVersionConfig other than "P2" or "P3" leaves both radio buttons as
                // they were.
                if (devData.GetVariable("FirmwareVersionConfig").ValueStr == "P3")
                    this.radioButton2.Checked = true;
                if (devData.GetVariable("FirmwareVersionConfig").ValueStr == "P2")
                    this.radioButton1.Checked = true;    
                // The panel becomes visible even when neither radio button was set from
                // FirmwareVersionConfig.
                this.panelRevision.Visible = true;


				if (this.devData.GetVariable("Serialnumber").Status == InstanceVariables.InstanceDataStatusTypes.defaultData)
					this.panelRevision.Enabled = false;
                // This line always overrides the Serialnumber check above, so the panel's state
                // follows only the DeviceName result.
                this.panelRevision.Enabled = enabled;
			}
			else
			{
				// With no platform switch support the revision panel stays hidden, and onApply
				// then never stores a preference.
				this.panelRevision.Visible = false;

			}
			this.labelInfo1.Visible = !enabled;

            
			showWhg();
			showCurrentOutput2();
			// Always returns true.
			initFlag = false;

			return true;
		}
		/// <summary>
		/// Shows the WHG box only when CheckWhg accepts the FirmwareVersion integer and ApprovalWhg
		/// has a string value; otherwise the box and its border panel are hidden.
		/// </summary>
		private void showWhg()
		{
			DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			if (functions.CheckWhg(context, devData.GetVariable("FirmwareVersion").ValueInt) == true)
			{
				InstanceVariable wgh = devData.GetVariable("ApprovalWhg");
				// A null ValueStr hides the approval controls even when CheckWhg allows them.
				if (wgh.ValueStr != null)
				{
					this.checkWHG.Visible = true;
					this.panelWhgBorder.Visible = true;
					// Any nonzero ApprovalWhg reads as checked, while setWhg writes only "1" or
					// "0".
					checkWHG.Checked = (wgh.ValueInt == 0) ? false : true;
				}
				else
				{
					this.checkWHG.Visible = false;
					this.panelWhgBorder.Visible = false;
				}
				// Enabled is set even when the box was just hidden, but setWhg needs the box both
				// visible and enabled before it writes.
				this.checkWHG.Enabled = enabled;
			}
			else
			{
				this.checkWHG.Visible = false;
				this.panelWhgBorder.Visible = false;
			}
		}

		/// <summary>
		/// Shows the second-output box when ShowConfigurationOutput2 accepts an argument built from
		/// this page's data set, context and dictionary.
		/// </summary>
		private void showCurrentOutput2()
		{
			DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			DtmMethodArgument arg = new DtmMethodArgument(this.devData, this.context, this.dictionary);

			ZalvarenSubDeviceId devId = new ZalvarenSubDeviceId(context.DeviceTypeId);

			if (functions.ShowConfigurationOutput2(arg) == true)
			{
					this.checkCurrentOutput2.Visible = true;
					this.panelCurrentOutput2Border.Visible = true;
					// Setting Checked here fires checkCurrentOutput2_CheckedChanged, which returns
					// at once because initFlag is still set.
					checkCurrentOutput2.Checked = (devData.GetVariable("DeviceConfig_AdditionalElectronicsType").ValueInt == 3) ? true : false;
				this.checkCurrentOutput2.Enabled = enabled;
			}
			else
			{
				this.checkCurrentOutput2.Visible = false;
				this.panelCurrentOutput2Border.Visible = false;
			}
		}
		/// <summary>
		/// Example: radioButton2 checked, context.Plattform "P2", WHG checked: ChangeDeviceType is
		/// run with "P3", setWhg(true) sends "1", plattformStr becomes "P3" and is stored if the
		/// panel is visible and checkForever is checked.
		/// </summary>
		protected override bool onApply()
		{
			// Read before host.DoActions runs, so setWhg gets the check state as it was when apply
			// began, whatever the action does to the page.
			bool whg = checkWHG.Checked;

			// Stays "P2" when neither radio button is checked, so that value is what gets stored
			// for checkForever.
			string plattformStr = "P2";
			if (this.radioButton1.Checked)
			{
				plattformStr = "P2";
				if (context.Plattform != "P2")
				{
					// Switching the device type happens before the approval is written again; the
					// approval is re-sent only when the platform actually changes and the box was
					// checked.
					host.DoActions("ChangeDeviceType", "P2");
					if (whg==true)
						setWhg(true);
				}
			}
			// The two buttons share panel2, so only one can be checked and at most one branch
			// runs.
			if (this.radioButton2.Checked)
			{
				plattformStr = "P3";
				if (context.Plattform != "P3")
				{
					host.DoActions("ChangeDeviceType", "P3");
					if (whg == true)
						setWhg(true);
				}
			}
			// The chosen platform is remembered for the user only when the revision panel is
			// shown; with the panel hidden, nothing is written even if checkForever is checked.
			if (this.panelRevision.Visible == true && this.checkForever.Checked == true)
			{
				// The registry object is made for the vendor short name, and the user value goes
				// under PreferenceTypes with the DTM ProgId and the platform string.
				DtmRegistry registry = new DtmRegistry(context.DtmVendor.ShortName);
				registry.WriteRegValueUser(DtmRegistry.RegPath.PreferenceTypes, context.DtmProgId, plattformStr);
			}

			// The second output is written on apply only while its border panel is visible, and
			// setCurrentOutput2 also requires the check box to be enabled.
			if (panelCurrentOutput2Border.Visible == true)
			    setCurrentOutput2(checkCurrentOutput2.Checked);
			// Always returns true.
			return true;
		}

		/// <summary>
		/// Has an empty body.
		/// </summary>
		private void checkSIL_CheckedChanged(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Builds a method argument with the ONLINE cause and passes "1" or "0" for ApprovalWhg to
		/// the namespace's ChangeVariable together with paramList.
		/// </summary>
		private void setWhg(bool whg)
		{
			InstanceVariable approvalWhg = devData.GetVariable("ApprovalWhg");
			DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			DtmMethodArgument arg = new DtmMethodArgument(this.devData, this.context, this.dictionary);
			arg.Cause = DtmMethodArgument.MethodCause.ONLINE;
			// Nothing is written when the variable is missing or the check box is hidden or
			// disabled, which covers a page that has no data set.
			if (approvalWhg != null
				&& this.checkWHG.Enabled == true
				&& this.checkWHG.Visible == true
				)
			{
				if (whg==true)
				{
						functions.ChangeVariable("ApprovalWhg", "1", arg, paramList);
				}
				else
				{
					functions.ChangeVariable("ApprovalWhg", "0", arg, paramList);
				}

			}
		}

		/// <summary>
		/// Same write pattern as setWhg, for DeviceConfig_AdditionalElectronicsType, sending "3"
		/// when checked and "0" when not.
		/// </summary>
		private void setCurrentOutput2(bool output2)
		{
			// Value 3 means a second current output, and 0 switches it off; the check box on the
			// page maps any other read value to unchecked.
			InstanceVariable device_CurrentOutput_Method = devData.GetVariable("DeviceConfig_AdditionalElectronicsType");
			DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			DtmMethodArgument arg = new DtmMethodArgument(this.devData, this.context, this.dictionary);
			arg.Cause = DtmMethodArgument.MethodCause.ONLINE;
			if ( device_CurrentOutput_Method != null				
				&& this.checkCurrentOutput2.Enabled == true
				&& this.checkCurrentOutput2.Visible == true
				)
			{
				if (output2==true)
				{
					functions.ChangeVariable("DeviceConfig_AdditionalElectronicsType", "3", arg, paramList);
				}
				else
				{
					functions.ChangeVariable("DeviceConfig_AdditionalElectronicsType", "0", arg, paramList);
				}
				
			}
			
		}

		/// <summary>
		/// Called only for user toggles; during AddInitialisation the check state is set from
		/// device data without writing it back.
		/// </summary>
		private void checkWHG_CheckedChanged(object sender, System.EventArgs e)
		{
			if (initFlag)
				return;
			// Writes straight away on each user toggle, not only on apply.
			setWhg(checkWHG.Checked);
		}

		/// <summary>
		/// Has an empty body.
		/// </summary>
		private void panelRevision_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		private void checkCurrentOutput2_CheckedChanged(object sender, System.EventArgs e)
		{
			if (initFlag)
				return;
			// Writes straight away on each user toggle; onApply writes the same value again.
			setCurrentOutput2(checkCurrentOutput2.Checked);
		}

   
	}
}
