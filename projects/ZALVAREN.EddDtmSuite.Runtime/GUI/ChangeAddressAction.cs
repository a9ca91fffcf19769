/*
 * A wizard page that reads a device's current bus address for HART, Modbus or PROFIBUS DPV1,
 * offers the valid addresses in dropdowns, checks the choice and sends any change to the device as
 * an asynchronous communication job. initPage detects the bus type, fills only the matching panel
 * and stores the old values. ValidatePage checks the selection before the wizard moves on.
 * StartAsynchronousAction builds a ChangeDeviceAddress XML request only when something differs
 * from the stored values, and CallbackMessage writes the values returned by the job into the
 * device variables. A static flag shared by every instance marks a running change, so a page
 * initialised during a change hides its inputs and blocks cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// This class provides a ChangeAddressAction component.
	/// </summary>
	public class ChangeAddressAction : AssistentPageBase
	{
		/// <summary>
		/// Static, so it is shared by all instances of the page. It is set when the change job
		/// starts and cleared by the service callback or by a "cancel" info call.
		/// </summary>
		private static bool bAddressChangeRunning = false;
		private System.Windows.Forms.PictureBox pictureArea;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
		/// <summary>
		/// The address read from the device in initPage. A change request is sent only when the new
		/// selection differs from it, and in HART mode the Multidrop radio restores it.
		/// </summary>
		private int	oldAddr;
		/// <summary>
		/// The Levelmaster address read in Modbus mode, kept apart because the request carries it
		/// in its own attribute.
		/// </summary>
		private int	oldLmAddr;
		/// <summary>
		/// A loop current mode value that doubles as a combo index: 0 is the first item added in
		/// initPage and 1 the second.
		/// </summary>
		private int oldLoopCurrentMode;
		/// <summary>
		/// Holds "HART", "MODBUS_SL" or "PB_DPV1" once initPage has run, and every other method
		/// switches on it. For an unsupported bus it stays null, so those switches reach their
		/// asserting default branches.
		/// </summary>
		private string busTypeDevice;
		/// <summary>
		/// True widens the HART address list to 0..63; false keeps it at 0..15.
		/// </summary>
		private bool bExtHartAddressRangeUsable;
		/// <summary>
		/// Set for the device type ids listed in initPage; it forces loop current mode index 1 and
		/// keeps the mode combo disabled.
		/// </summary>
		private bool bLoopCurrentModeAlwaysMustBeOn;
		private System.Windows.Forms.Panel panelModbus;
		private System.Windows.Forms.Panel panelPb;
		private System.Windows.Forms.Panel panelHart;
		private System.Windows.Forms.RadioButton radioButtonStandard;
		private System.Windows.Forms.RadioButton radioButtonMultidrop;
		private ComboBoxEx comboLoopCurrentMode;
		private System.Windows.Forms.Label labelLoopCurrentMode;
		private System.Windows.Forms.CheckBox checkBoxExtHARTAddressRange;
		private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgAddressPbConfig;
		private System.Windows.Forms.Label labelHartAddr;
		private ComboBoxEx comboHartAddr;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgDropdownListPbAddr;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgDropdownListModbusAddr;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgDropdownListLevelmasterAddr;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// constructor
		/// </summary>
		public ChangeAddressAction()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only on an explicit dispose; the base class is
			// called in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelPb = new System.Windows.Forms.Panel();
			this.sgDropdownListPbAddr = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgAddressPbConfig = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
			this.panelHart = new System.Windows.Forms.Panel();
			this.labelLoopCurrentMode = new System.Windows.Forms.Label();
			this.comboLoopCurrentMode = new ComboBoxEx();
			this.checkBoxExtHARTAddressRange = new System.Windows.Forms.CheckBox();
			this.labelHartAddr = new System.Windows.Forms.Label();
			this.comboHartAddr = new ComboBoxEx();
			this.radioButtonMultidrop = new System.Windows.Forms.RadioButton();
			this.radioButtonStandard = new System.Windows.Forms.RadioButton();
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.panelModbus = new System.Windows.Forms.Panel();
			this.sgDropdownListLevelmasterAddr = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgDropdownListModbusAddr = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelPb.SuspendLayout();
			this.panelHart.SuspendLayout();
			this.panelModbus.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.panelPb);
			this.panelEdit.Controls.Add(this.panelHart);
			this.panelEdit.Controls.Add(this.panelModbus);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 344);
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
			// panelPb
			// 
			this.panelPb.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelPb.Controls.Add(this.sgDropdownListPbAddr);
			this.panelPb.Controls.Add(this.sgAddressPbConfig);
			this.panelPb.Location = new System.Drawing.Point(48, 24);
			this.panelPb.Name = "panelPb";
			this.panelPb.Size = new System.Drawing.Size(528, 104);
			this.panelPb.TabIndex = 5;
			// 
			// sgDropdownListPbAddr
			// 
			this.sgDropdownListPbAddr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.sgDropdownListPbAddr.CurrentValue = null;
			this.sgDropdownListPbAddr.CurrentValueId = -1;
			this.sgDropdownListPbAddr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.sgDropdownListPbAddr.HelpLink = null;
			this.sgDropdownListPbAddr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgDropdownListPbAddr.Label = "Geräteadresse";
			this.sgDropdownListPbAddr.Location = new System.Drawing.Point(8, 24);
			this.sgDropdownListPbAddr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgDropdownListPbAddr.MeasValueStatusSymbolInfo = "";
			this.sgDropdownListPbAddr.Name = "sgDropdownListPbAddr";
			this.sgDropdownListPbAddr.Size = new System.Drawing.Size(504, 24);
			this.sgDropdownListPbAddr.Sorted = false;
			this.sgDropdownListPbAddr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgDropdownListPbAddr.TabIndex = 14;
			this.sgDropdownListPbAddr.ToolTip = null;
			this.sgDropdownListPbAddr.ToolTipStatus = null;
			this.sgDropdownListPbAddr.ValueChanged += new System.EventHandler(this.sgDropdownListPbAddr_ValueChanged);
			// 
			// sgAddressPbConfig
			// 
			this.sgAddressPbConfig.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.sgAddressPbConfig.CurrentUnit = "";
			this.sgAddressPbConfig.CurrentValue = null;
			this.sgAddressPbConfig.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgAddressPbConfig.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
			this.sgAddressPbConfig.FormatInfo = 0;
			this.sgAddressPbConfig.HelpLink = null;
			this.sgAddressPbConfig.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgAddressPbConfig.Label = "Adresseinstellung";
			this.sgAddressPbConfig.Location = new System.Drawing.Point(8, 64);
			this.sgAddressPbConfig.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgAddressPbConfig.MeasValueStatusSymbolInfo = "";
			this.sgAddressPbConfig.Name = "sgAddressPbConfig";
			this.sgAddressPbConfig.Readonly = false;
			this.sgAddressPbConfig.Size = new System.Drawing.Size(504, 24);
			this.sgAddressPbConfig.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgAddressPbConfig.TabIndex = 13;
			this.sgAddressPbConfig.ToolTip = null;
			this.sgAddressPbConfig.ToolTipStatus = null;
			this.sgAddressPbConfig.ValueForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// panelHart
			// 
			this.panelHart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelHart.Controls.Add(this.labelLoopCurrentMode);
			this.panelHart.Controls.Add(this.comboLoopCurrentMode);
			this.panelHart.Controls.Add(this.checkBoxExtHARTAddressRange);
			this.panelHart.Controls.Add(this.labelHartAddr);
			this.panelHart.Controls.Add(this.comboHartAddr);
			this.panelHart.Controls.Add(this.radioButtonMultidrop);
			this.panelHart.Controls.Add(this.radioButtonStandard);
			this.panelHart.Location = new System.Drawing.Point(48, 24);
			this.panelHart.Name = "panelHart";
			this.panelHart.Size = new System.Drawing.Size(528, 152);
			this.panelHart.TabIndex = 6;
			// 
			// labelLoopCurrentMode
			// 
			this.labelLoopCurrentMode.Location = new System.Drawing.Point(56, 104);
			this.labelLoopCurrentMode.Name = "labelLoopCurrentMode";
			this.labelLoopCurrentMode.Size = new System.Drawing.Size(120, 16);
			this.labelLoopCurrentMode.TabIndex = 11;
			this.labelLoopCurrentMode.Text = "Loop Current Mode";
			// 
			// comboLoopCurrentMode
			// 
			this.comboLoopCurrentMode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboLoopCurrentMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboLoopCurrentMode.Location = new System.Drawing.Point(176, 104);
			this.comboLoopCurrentMode.Name = "comboLoopCurrentMode";
			this.comboLoopCurrentMode.Size = new System.Drawing.Size(184, 21);
			this.comboLoopCurrentMode.TabIndex = 9;
			this.comboLoopCurrentMode.SelectedIndexChanged += new System.EventHandler(this.comboLoopCurrentMode_SelectedIndexChanged);
			// 
			// checkBoxExtHARTAddressRange
			// 
			this.checkBoxExtHARTAddressRange.Location = new System.Drawing.Point(176, 136);
			this.checkBoxExtHARTAddressRange.Name = "checkBoxExtHARTAddressRange";
			this.checkBoxExtHARTAddressRange.Size = new System.Drawing.Size(296, 16);
			this.checkBoxExtHARTAddressRange.TabIndex = 8;
			this.checkBoxExtHARTAddressRange.Text = "erweiterter HART-Adressbereich";
			this.checkBoxExtHARTAddressRange.CheckedChanged += new System.EventHandler(this.checkBoxExtHARTAddressRange_CheckedChanged);
			// 
			// labelHartAddr
			// 
			this.labelHartAddr.Location = new System.Drawing.Point(56, 76);
			this.labelHartAddr.Name = "labelHartAddr";
			this.labelHartAddr.Size = new System.Drawing.Size(120, 16);
			this.labelHartAddr.TabIndex = 10;
			this.labelHartAddr.Text = "Adresse";
			// 
			// comboHartAddr
			// 
			this.comboHartAddr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboHartAddr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboHartAddr.Location = new System.Drawing.Point(176, 72);
			this.comboHartAddr.Name = "comboHartAddr";
			this.comboHartAddr.Size = new System.Drawing.Size(184, 21);
			this.comboHartAddr.TabIndex = 7;
			this.comboHartAddr.SelectedIndexChanged += new System.EventHandler(this.comboHartAddr_SelectedIndexChanged);
			// 
			// radioButtonMultidrop
			// 
			this.radioButtonMultidrop.Location = new System.Drawing.Point(24, 40);
			this.radioButtonMultidrop.Name = "radioButtonMultidrop";
			this.radioButtonMultidrop.Size = new System.Drawing.Size(272, 24);
			this.radioButtonMultidrop.TabIndex = 6;
			this.radioButtonMultidrop.Text = "Multidrop";
			this.radioButtonMultidrop.CheckedChanged += new System.EventHandler(this.radioButtonMultidrop_CheckedChanged);
			// 
			// radioButtonStandard
			// 
			this.radioButtonStandard.Location = new System.Drawing.Point(24, 8);
			this.radioButtonStandard.Name = "radioButtonStandard";
			this.radioButtonStandard.Size = new System.Drawing.Size(272, 24);
			this.radioButtonStandard.TabIndex = 5;
			this.radioButtonStandard.Text = "Standard";
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureArea.Location = new System.Drawing.Point(0, 0);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(592, 200);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 2;
			this.pictureArea.TabStop = false;
			// 
			// panelModbus
			// 
			this.panelModbus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelModbus.Controls.Add(this.sgDropdownListModbusAddr);
			this.panelModbus.Controls.Add(this.sgDropdownListLevelmasterAddr);
			this.panelModbus.Location = new System.Drawing.Point(48, 24);
			this.panelModbus.Name = "panelModbus";
			this.panelModbus.Size = new System.Drawing.Size(528, 104);
			this.panelModbus.TabIndex = 7;
			// 
			// sgDropdownListLevelmasterAddr
			// 
			this.sgDropdownListLevelmasterAddr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.sgDropdownListLevelmasterAddr.CurrentValue = null;
			this.sgDropdownListLevelmasterAddr.CurrentValueId = -1;
			this.sgDropdownListLevelmasterAddr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.sgDropdownListLevelmasterAddr.HelpLink = null;
			this.sgDropdownListLevelmasterAddr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgDropdownListLevelmasterAddr.Label = "Levelmaster Adresse";
			this.sgDropdownListLevelmasterAddr.Location = new System.Drawing.Point(8, 64);
			this.sgDropdownListLevelmasterAddr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgDropdownListLevelmasterAddr.MeasValueStatusSymbolInfo = "";
			this.sgDropdownListLevelmasterAddr.Name = "sgDropdownListLevelmasterAddr";
			this.sgDropdownListLevelmasterAddr.Size = new System.Drawing.Size(504, 24);
			this.sgDropdownListLevelmasterAddr.Sorted = false;
			this.sgDropdownListLevelmasterAddr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgDropdownListLevelmasterAddr.TabIndex = 15;
			this.sgDropdownListLevelmasterAddr.ToolTip = null;
			this.sgDropdownListLevelmasterAddr.ToolTipStatus = null;
			this.sgDropdownListLevelmasterAddr.ValueChanged += new System.EventHandler(this.sgDropdownListLevelmasterAddr_ValueChanged);
			// 
			// sgDropdownListModbusAddr
			// 
			this.sgDropdownListModbusAddr.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.sgDropdownListModbusAddr.CurrentValue = null;
			this.sgDropdownListModbusAddr.CurrentValueId = -1;
			this.sgDropdownListModbusAddr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
			this.sgDropdownListModbusAddr.HelpLink = null;
			this.sgDropdownListModbusAddr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgDropdownListModbusAddr.Label = "Modbus Adresse";
			this.sgDropdownListModbusAddr.Location = new System.Drawing.Point(8, 24);
			this.sgDropdownListModbusAddr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgDropdownListModbusAddr.MeasValueStatusSymbolInfo = "";
			this.sgDropdownListModbusAddr.Name = "sgDropdownListModbusAddr";
			this.sgDropdownListModbusAddr.Size = new System.Drawing.Size(504, 24);
			this.sgDropdownListModbusAddr.Sorted = false;
			this.sgDropdownListModbusAddr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgDropdownListModbusAddr.TabIndex = 14;
			this.sgDropdownListModbusAddr.ToolTip = null;
			this.sgDropdownListModbusAddr.ToolTipStatus = null;
			this.sgDropdownListModbusAddr.ValueChanged += new System.EventHandler(this.sgDropdownListModbusAddr_ValueChanged);
			// 
			// ChangeAddressAction
			// 
			this.Name = "ChangeAddressAction";
			this.Size = new System.Drawing.Size(592, 576);
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelPb.ResumeLayout(false);
			this.panelHart.ResumeLayout(false);
			this.panelModbus.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// read current HART-Address from device.
		/// </summary>
		protected override bool initPage()
		{
			// The runtime texts come from the dictionary and replace the designer defaults.
			labelHartAddr.Text = arg.Dictionary.Text("40");	// "Adresse"
			radioButtonStandard.Text = arg.Dictionary.Text("1559");	// "Standard"
			radioButtonMultidrop.Text = arg.Dictionary.Text("jdoe_sId_240");	// "Multidrop"
			checkBoxExtHARTAddressRange.Text = arg.Dictionary.Text("jdoe_sId_634");	// "erweiterter HART-Adressbereich"
			labelLoopCurrentMode.Text = arg.Dictionary.Text("jdoe_sId_120419_142054");  // "Loop Current Mode"
			// Items are added in this order, so the code treats SelectedIndex 0 and 1 as the mode
			// values 0 and 1.
			comboLoopCurrentMode.AddItemEx(arg.Dictionary.Text("jdoe_sId_120419_142113"), 0);  // "Off (constant 4 mA)"
			comboLoopCurrentMode.AddItemEx(arg.Dictionary.Text("jdoe_sId_120419_142134"), 1);  // "On"

			// set labels
			sgDropdownListPbAddr.Label = arg.Dictionary.Text("40");	// "Adresse"
			sgAddressPbConfig.Label = arg.Dictionary.Text("jdoe_sId_424");	// "Adressierungsmethode"
			sgDropdownListModbusAddr.Label = arg.Dictionary.Text("jdoe_sId_110921_155237");	// "Modbus Adresse:"
			sgDropdownListLevelmasterAddr.Label = arg.Dictionary.Text("jdoe_sId_110715_135951");	// "Levelmaster Adresse:"

			// The bus checks run in a fixed order, HART then Modbus then PA, and the first match
			// wins.
			DtmMethodsBase meth = DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
			if(meth.IsHart(arg))
				busTypeDevice = "HART";
			else if(meth.IsModbus(arg))
				busTypeDevice = "MODBUS_SL";
			else if(meth.IsPa(arg))
				busTypeDevice = "PB_DPV1";
			else
				Debug.Assert(false, "Unsupported bus type");
			
			#region check for device without loop current mode editing
			// Only the device type ids listed below force loop current mode on; every other id
			// leaves it selectable.
			switch(arg.Context.DeviceTypeId)
			{
				case "31181":
				case "50181":
				case "51181":
				case "80181":
				case "81181":
					bLoopCurrentModeAlwaysMustBeOn = true;	// loop current mode is not available, so don't care about plattform
					break;
				default:
					bLoopCurrentModeAlwaysMustBeOn = false;
					break;
			}
			#endregion

			// All three panels are hidden first, so only the panel for the detected bus type ends
			// up visible.
			panelHart.Visible = false;
			panelPb.Visible = false;
			panelModbus.Visible = false;

			switch(busTypeDevice)
			{
			case "HART":
				{
					panelHart.Visible = true;
					// On platform "P3" the Standard/Multidrop radios are hidden and the loop
					// current mode combo is shown; on any other platform it is the other way
					// round.
					if(arg.Context.Plattform == "P3") 
					{
						radioButtonStandard.Visible = false;
						radioButtonMultidrop.Visible = false;
					}
					if(arg.Context.Plattform != "P3") 
					{
						labelLoopCurrentMode.Visible = false;
						comboLoopCurrentMode.Visible = false;
					}
					oldAddr = arg.Variables.GetVariable("HartAddress").ValueInt;
					// Off "P3" the mode is not read but derived from the address: address 0 gives
					// 1, any other address gives 0, e.g. oldAddr 5 gives 0.
					if(arg.Context.Plattform == "P3")
						oldLoopCurrentMode = arg.Variables.GetVariable("LoopCurrentMode").ValueInt;
					else
						oldLoopCurrentMode = (oldAddr==0) ? 1 : 0;
					
					// Setting SelectedIndex fires comboLoopCurrentMode_SelectedIndexChanged.
					if (bLoopCurrentModeAlwaysMustBeOn)
						comboLoopCurrentMode.SelectedIndex = 1;
					else
						comboLoopCurrentMode.SelectedIndex = oldLoopCurrentMode;

					// check if extended address range is allowed to set
					if(arg.Context.Plattform == "P3")
					{
						// With a HART parent, the parent's device type decides: the second group
						// of listed ids disallows the extended range, and every other id, the
						// first group included, allows it. A non-HART parent allows it.
						string parentBusTyp = arg.Context.BusTypeParent;
						if(parentBusTyp == "HART")
						{
							string systemTag = ParentDtm.GetParentDtmSystemTag(arg.Context);
							uint profieIdentNumber;
							uint typ;
							string version;
							ParentDtm.GetParentDtmDeviceTypeId(arg.Context, systemTag, out profieIdentNumber, out typ, out version);
							switch(typ)
							{
								case 150804: 
								case 160820:
								case 230000:
									bExtHartAddressRangeUsable = true;
									break;
								case 151000:
								case 160391:
								case 160624:
								case 160625:
								case 160693:
								case 170610:
								case 170620:
									bExtHartAddressRangeUsable = false;
									break;
								default:
									bExtHartAddressRangeUsable = true;
									break;
							}
						}
						else
							bExtHartAddressRangeUsable = true;
					}
					else
						bExtHartAddressRangeUsable = false;

					// show extHART checkbox
					checkBoxExtHARTAddressRange.Visible = false;	// always false
					// The checkbox stays hidden, but its Checked state still mirrors the flag.
					this.checkBoxExtHARTAddressRange.Checked = bExtHartAddressRangeUsable;

					// With the extended range the list holds 64 entries (0..63), otherwise 16
					// (0..15). Because entries are added in order, an item's index equals its
					// address, and ValidatePage relies on that.
					int maxAddr = (bExtHartAddressRangeUsable) ? 63 : 15;
					int minAddr = 0;
					comboHartAddr.Items.Clear();
					for(int i=minAddr; i <= maxAddr; i++)
						comboHartAddr.AddItemEx(i.ToString(), i);
					// Standard mode is chosen only off "P3" with address 0 and mode 1, which is
					// what the derivation above always yields for address 0 off "P3".
					if(oldAddr == 0 && oldLoopCurrentMode == 1 && arg.Context.Plattform != "P3")
					{
						radioButtonStandard.Checked = true;
						comboHartAddr.SetListEx(0);
						this.comboLoopCurrentMode.Enabled = false;
						this.labelLoopCurrentMode.Enabled = false;
					}
					else
					{
						// Checking Multidrop fires radioButtonMultidrop_CheckedChanged, which
						// selects oldAddr again. If oldAddr is above maxAddr no item is selected,
						// SelectedIndex stays -1 and ValidatePage refuses to continue.
						radioButtonMultidrop.Checked = true;
						if(oldAddr <= maxAddr)
							comboHartAddr.SetListEx(oldAddr);
					}
					// The address controls are enabled only in Multidrop mode; on "P3" Multidrop
					// is always checked.
					this.labelHartAddr.Enabled = this.radioButtonMultidrop.Checked;
					this.comboHartAddr.Enabled = this.radioButtonMultidrop.Checked;
					this.checkBoxExtHARTAddressRange.Enabled = this.radioButtonMultidrop.Checked;
				}
				break;
			case "MODBUS_SL":
				{
					panelModbus.Visible = true;
					// The list holds 247 entries, 1..247, and each entry's id equals its address.
					int maxAddr = 247;	// for modbus
					int minAddr = 1;
					sgDropdownListModbusAddr.Clear();
					for(int i=minAddr; i <= maxAddr; i++)
						sgDropdownListModbusAddr.Add(i, i.ToString());
					oldAddr  = arg.Variables.GetVariable("ModbusAddress").ValueInt;
					// A stored address outside the range leaves the dropdown with no selection (id
					// -1).
					if(oldAddr >= minAddr && oldAddr <= maxAddr)
						sgDropdownListModbusAddr.CurrentValue = oldAddr.ToString();
					else
						sgDropdownListModbusAddr.CurrentValueId = -1;

					// The Levelmaster list reuses the same locals with the range 0..31.
					maxAddr = 31;	// for levelmaster
					minAddr = 0;
					sgDropdownListLevelmasterAddr.Clear();
					for(int i=minAddr; i <= maxAddr; i++)
						sgDropdownListLevelmasterAddr.Add(i, i.ToString());
					oldLmAddr  = arg.Variables.GetVariable("LevelmasterAddress").ValueInt;
					if(oldLmAddr >= minAddr && oldLmAddr <= maxAddr)
						sgDropdownListLevelmasterAddr.CurrentValue = oldLmAddr.ToString();
					else
						sgDropdownListLevelmasterAddr.CurrentValueId = -1;
				}
				break;
			case "PB_DPV1":
				{
					panelPb.Visible = true;
					
					string systemTag = ParentDtm.GetParentDtmSystemTag(arg.Context);
					uint profieIdentNumber;
					uint typ;
					string version;
					ParentDtm.GetParentDtmDeviceTypeId(arg.Context, systemTag, out profieIdentNumber, out typ, out version);
					// Only parent ident 0x62 with type 112000 narrows the range to 1..121; any
					// other parent gives 0..126. checkRange repeats this test.
					bool bPbOnSensor = (profieIdentNumber == 0x62 && typ == 112000);
					int maxAddr = bPbOnSensor ? 121 : 126;
					int minAddr = bPbOnSensor ? 1 : 0;
					sgDropdownListPbAddr.Clear();
					for(int i=minAddr; i <= maxAddr; i++)
						sgDropdownListPbAddr.Add(i, i.ToString());
                    // On "P3" the address and its writability come from separate variables. The
                    // writability is shown read-only, and a value of 0 locks the dropdown and
                    // blocks the step forward.
                    if (arg.Context.Plattform == "P3")
                    {
                        oldAddr = arg.Variables.GetVariable("PA_PB_DeviceAddress_Data").ValueInt;
                        if (oldAddr >= minAddr && oldAddr <= maxAddr)
                            sgDropdownListPbAddr.CurrentValue = oldAddr.ToString();
                        else
                            sgDropdownListPbAddr.CurrentValueId = -1;

                        String formattedValue = DocumentationUtil.FormattedVariableValue("PA_PB_DeviceAddressWritability_Data", arg);
                        sgAddressPbConfig.CurrentValue = formattedValue;
                        sgAddressPbConfig.Enabled = false;
                        if(arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 0)    // fixed address, cannot be changed
                        {
                            sgDropdownListPbAddr.Enabled = false;
                            navigator.BlockStepForward = true;
                        }
                    }
                    else
                    {
                        // Off "P3" the address comes from ProfibusAddress, and the
                        // addressing-method field is hidden.
                        oldAddr = arg.Variables.GetVariable("ProfibusAddress").ValueInt;
                        if (oldAddr >= minAddr && oldAddr <= maxAddr)
                            sgDropdownListPbAddr.CurrentValue = oldAddr.ToString();
                        else
                            sgDropdownListPbAddr.CurrentValueId = -1;
                        sgAddressPbConfig.Visible = false;
                    }
                }
				break;
			default:
				Debug.Assert(false, "Unsupported bus type: " + busTypeDevice);
				break;
			}

			// The instruction picture is drawn after the panels are set up.
			showInfo();

			// BlockStepCancel to prevent from cancelling while address changing
			if(bAddressChangeRunning)
			{
				// A change job still running from an earlier pass hides all inputs, so no second
				// change can be entered, and cancel stays blocked.
				panelHart.Visible = false;
				panelPb.Visible = false;
				panelModbus.Visible = false;
				navigator.BlockStepCancel = true;
			}

			return true;
		}
		/// <summary>
		/// Validate the given address.
		/// </summary>
		public override bool ValidatePage()
		{
			bool retVal = true;
			switch(busTypeDevice)
			{
			case "HART":
				{
					// Index -1 means no address is selected. Since index equals address, index 16
					// or more means an address above 15; the Yes/No question defaults to No, and
					// No keeps the page open.
					if (comboHartAddr.SelectedIndex < 0)    // address overflow
					{
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox(this.arg.Dictionary.Text("22"));	// Ungültige Werteeingabe
						retVal = false;
					}
					else if (comboHartAddr.SelectedIndex >= 16)	// above normal HART addressrange
					{
						string message = arg.Dictionary.Text("jdoe_sId_635");	// Sie haben für den HART Adressbereich mehr als 15 ausgewählt. Nicht jede Steuereinheit HART-Steuereinheit kann auf diesen Adressbereich zugreifen!
						if(arg.Context.SpecificFunctionContext.FdtQuestionBox(message, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) == DialogResult.No)
							retVal = false;
					}
				}
				break;
			case "MODBUS_SL":
				{
					// The Modbus and PB checks rely on the State set by the ValueChanged handlers
					// through checkRange, not on reading the value again here.
					if(sgDropdownListModbusAddr.State == State.InvalidModified || sgDropdownListLevelmasterAddr.State == State.InvalidModified)
					{
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("22"));	// Ungültige Werteeingabe
						retVal = false;
					}
				}
				break;
			case "PB_DPV1":
				{
					if(sgDropdownListPbAddr.State == State.InvalidModified)
					{
						arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("22"));	// Ungültige Werteeingabe
						retVal = false;
					}
                    else if (arg.Context.Plattform == "P3")
                    {
                        // if the address is now changed, check if this change is allowed
                        int newAddress = getNewAddress();
						// On "P3" a confirmation is asked only when the address differs from the
						// old one and its writability is 1; No keeps the page open.
						if (getNewAddress() != oldAddr)  // address will be changed
						{
                            int writability = arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt;
	
							if (writability == 1)	// address can be changed (until next power off)
							{
								String message = arg.Dictionary.Text("jdoe_sId_643");
								if (arg.Context.SpecificFunctionContext.FdtQuestionBox(message, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) == DialogResult.No)
									retVal = false;
							}
						}
                    }
				}
				break;
			default:
				Debug.Assert(false, "Unsupported bus type: " + busTypeDevice);
				break;
			}
			return retVal;
		}

		public override bool StartAsynchronousAction()
		{
			// The request is a single XML element with subJob and bustype attributes; each bus
			// case adds its own attributes.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<ChangeDeviceAddress subJob=\"changeAddress\" />");
			bool bAddrChanged = false;
			doc.DocumentElement.SetAttribute("bustype", busTypeDevice);

			switch(busTypeDevice)
			{
			case "HART":
				{
					// address
					int addr = getNewAddress();
					// HART always sends both the address and the mode, but a job starts only if
					// either differs from the old value.
					doc.DocumentElement.SetAttribute("address", addr.ToString());
					// The combo index is sent directly as the loop current mode value.
					int loopCurrentMode = this.comboLoopCurrentMode.SelectedIndex;
					doc.DocumentElement.SetAttribute("loopCurrentMode", loopCurrentMode.ToString());
					if (addr != oldAddr || loopCurrentMode != oldLoopCurrentMode)
						bAddrChanged = true;
				}
				break;
			case "MODBUS_SL":
				{
					// address
					int addr = getNewAddress();
					// For Modbus each address attribute is added only when its value changed, so
					// the request names only what changes.
					if(addr != oldAddr) 
					{
						bAddrChanged = true;
						doc.DocumentElement.SetAttribute("address", addr.ToString());
					}
					// levelmaster address
					addr = (sgDropdownListLevelmasterAddr.CurrentValueId != -1) ? int.Parse(sgDropdownListLevelmasterAddr.CurrentValue) : oldLmAddr;
					if(addr != oldLmAddr) 
					{
						bAddrChanged = true;
						doc.DocumentElement.SetAttribute("addressLevelmaster", addr.ToString());
					}
				}
				break;
			case "PB_DPV1":
				{
					int addr = getNewAddress();
					// PB always sends the address; a job starts only when it differs from oldAddr.
					doc.DocumentElement.SetAttribute("address", addr.ToString());
					if(addr != oldAddr) bAddrChanged = true;
				}
				break;
			default:
				Debug.Assert(false, "Unsupported bus type: " + busTypeDevice);
				break;
			}

			// The job blocks the GUI. The static flag and the cancel block are set before the job
			// starts, so a callback or page reinit during the job already sees them. Returns true
			// when a job was started, false when there was nothing to change.
			if(bAddrChanged)	// there is something to change
			{
				JobRequestData data = new JobRequestData();
				data.BlockingGui = true;
				data.SendFdtOnProgress = false;
				data.SpecificData = doc.OuterXml;
				data.JobType = CommJob.JobTypes.changeDeviceAddress;
				data.GuiId = "unknown";
				string strError = "";
				bAddressChangeRunning = true;
				navigator.BlockStepCancel = true;	// BlockStepCancel while address changing
				onStartCommJob(data, ref strError);
				
				return true;
			}
			return false;
		}

		public override bool StartAsynchronousAction(string info)
		{
			// Only the "cancel" info clears the running flag; this overload always returns false.
			if(info == "cancel")
				bAddressChangeRunning = false;
			return false;
		}

		public override string CallbackMessage(string messageType, object messageData)
		{
			// Only a ServiceCallback for the changeDeviceAddress job is handled; any other message
			// just returns "1".
			if(messageType == "ServiceCallback")
			{
				CommServiceResult result = messageData as CommServiceResult;
				if(result.JobType == CommJob.JobTypes.changeDeviceAddress.ToString())
				{
					// The flag is cleared on success and failure alike, so a later initPage shows
					// the inputs again.
					bAddressChangeRunning = false;
					if(result.Success == 1)
					{
						string resultString = result.SpecificData as String;
						string addrString = "";
						string addrStringWritability = "";
						string addrStringLevelmaster = "";
						string loopCurrentMode = "";
						XmlDocument doc = new XmlDocument();
						doc.LoadXml(resultString);
						// XmlElement.GetAttribute returns an empty string for a missing attribute,
						// so each of these strings is "" when the reply omits that attribute.
						if(doc.DocumentElement.GetAttribute("address") != null) addrString = doc.DocumentElement.GetAttribute("address");	// target address
						if(doc.DocumentElement.GetAttribute("addressWritability") != null) addrStringWritability = doc.DocumentElement.GetAttribute("addressWritability");	// address writability
						if(doc.DocumentElement.GetAttribute("addressLevelmaster") != null) addrStringLevelmaster = doc.DocumentElement.GetAttribute("addressLevelmaster");	// levelmaster address
						if(doc.DocumentElement.GetAttribute("loopCurrentMode") != null) loopCurrentMode = doc.DocumentElement.GetAttribute("loopCurrentMode");	// loop current mode

						switch(busTypeDevice)
						{
						case "HART":
							// HART writes the returned address to both HartAddress and
							// TargetAddress; the loop current mode is written only on "P3".
							arg.Variables.GetVariable("HartAddress").ValueStr = addrString;
							arg.Variables.GetVariable("TargetAddress").ValueStr = addrString;
							if(arg.Context.Plattform == "P3")
								this.arg.Variables.GetVariable("LoopCurrentMode").ValueInt = int.Parse(loopCurrentMode);
							break;
						case "MODBUS_SL":
							// Modbus writes only the non-empty values, and it updates
							// TargetAddress unless the parent bus is "USB".
							if (addrString != "") arg.Variables.GetVariable("ModbusAddress").ValueStr = addrString;
							if (addrStringLevelmaster != "") arg.Variables.GetVariable("LevelmasterAddress").ValueStr = addrStringLevelmaster;
							if (arg.Context.BusTypeParent != "USB") 
								if (addrString != "") arg.Variables.GetVariable("TargetAddress").ValueStr = addrString;
							break;
						case "PB_DPV1":
							if(arg.Context.Plattform == "P3")
							{
								// On "P3" the returned writability is stored as well, so a later
								// initPage shows the new lock state.
								this.arg.Variables.GetVariable("PA_PB_DeviceAddress_Data").ValueStr = addrString;
								this.arg.Variables.GetVariable("TargetAddress").ValueStr = addrString;
								this.arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueStr = addrStringWritability;
							}
							else
							{
								this.arg.Variables.GetVariable("ProfibusAddress").ValueStr = addrString;
								this.arg.Variables.GetVariable("TargetAddress").ValueStr = addrString;
							}
							break;
						default:
							Debug.Assert(false, "Unsupported bus type: " + busTypeDevice);
							break;
						}

						// Parameters are reported as changed before the action is marked finished.
						this.OnParameterChanged();
					
						this.onAsyncActionFinished(true);
					}
					else
					{
						// A failed job also finishes the action, then shows the job's error text.
						this.onAsyncActionFinished(true);
						string errorMessage = result.ErrInfo.Message;
						arg.Context.SpecificFunctionContext.FdtExclamationBox(errorMessage);
					}
				}
			}
			// The reply is "1" in every case.
			return "1";
		}

		/// <summary>
		/// Show the change addresses instruction as Vector image.
		/// </summary>
		private void showInfo()
		{
			// The picture generator is looked up by name and initialised with the Bitmaps folder
			// under the DTM path, and its image fills the picture area.
			this.pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorChangeAddress");
			this.pictGen.Initialize(arg.Context.DtmPath + @"\Bitmaps\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
			this.pictureArea.Image = pictGen.GetPicture("");
		}

		private void radioButtonMultidrop_CheckedChanged(object sender, System.EventArgs e)
		{
			// This runs on both check and uncheck. Multidrop enables the address controls, and the
			// mode combo only when the mode is not forced.
			bool b = this.radioButtonMultidrop.Checked;
			this.comboLoopCurrentMode.Enabled = b && !bLoopCurrentModeAlwaysMustBeOn;
			this.labelLoopCurrentMode.Enabled = b && !bLoopCurrentModeAlwaysMustBeOn;
			this.labelHartAddr.Enabled = b;
			this.comboHartAddr.Enabled = b;
			this.checkBoxExtHARTAddressRange.Enabled = b;
			if (this.radioButtonMultidrop.Checked)
			{
				// The old address is selected again only if it fits the current range; otherwise
				// the selection is left as it is.
				int maxAddr = (bExtHartAddressRangeUsable) ? 63 : 15;
				if (oldAddr <= maxAddr)
					comboHartAddr.SetListEx(oldAddr);
			}
			else
			{
				// Standard mode means address 0 with mode 1. The mode is set after SetListEx, so
				// it ends at 1 whatever comboHartAddr_SelectedIndexChanged chose.
				comboHartAddr.SetListEx(0);
				comboLoopCurrentMode.SelectedIndex = 1;
			}
		}

		private void checkBoxExtHARTAddressRange_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void comboHartAddr_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Mode rule: forced devices get 1; returning to the old address restores the old mode;
			// otherwise address 0 gives 1 and any other address gives 0. For example, with old 3
			// and mode 0: choosing 0 gives 1, choosing 7 gives 0, choosing 3 gives 0.
			int newAddr = getNewAddress();

			if (bLoopCurrentModeAlwaysMustBeOn)
				comboLoopCurrentMode.SelectedIndex = 1;
			else if (newAddr == oldAddr)
				comboLoopCurrentMode.SelectedIndex = oldLoopCurrentMode;
			else
				comboLoopCurrentMode.SelectedIndex = newAddr == 0 ? 1 : 0;
				
			setBlockStepForwardState();
		}

		private void comboLoopCurrentMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			setBlockStepForwardState();
		}

		private void sgDropdownListPbAddr_ValueChanged(object sender, System.EventArgs e)
		{
			// The State and tooltip set here are what ValidatePage later checks.
			String error = "";

			if (!checkRange("PB_DPV1", ref error))
			{
				this.sgDropdownListPbAddr.State = State.InvalidModified;
				this.sgDropdownListPbAddr.ToolTipStatus = error;
			}
			else
			{
				this.sgDropdownListPbAddr.State = State.Normal; 
				this.sgDropdownListPbAddr.ToolTipStatus = "";
			}
		}

		private void sgDropdownListModbusAddr_ValueChanged(object sender, System.EventArgs e)
		{
			String error = "";

			if (!checkRange("MODBUS_SL", ref error))
			{
				this.sgDropdownListModbusAddr.State = State.InvalidModified; 
				this.sgDropdownListModbusAddr.ToolTipStatus = error;
			}
			else
			{
				this.sgDropdownListModbusAddr.State = State.Normal; 
				this.sgDropdownListModbusAddr.ToolTipStatus = "";
			}
		}

		private void sgDropdownListLevelmasterAddr_ValueChanged(object sender, System.EventArgs e)
		{
			String error = "";

			// The key "MODBUS_LEVELMASTER" exists only in checkRange; busTypeDevice never takes
			// that value.
			if (!checkRange("MODBUS_LEVELMASTER", ref error))
			{
				this.sgDropdownListLevelmasterAddr.State = State.InvalidModified; 
				this.sgDropdownListLevelmasterAddr.ToolTipStatus = error;
			}
			else
			{
				this.sgDropdownListLevelmasterAddr.State = State.Normal; 
				this.sgDropdownListLevelmasterAddr.ToolTipStatus = "";
			}
		}

		private bool checkRange(String addressBusType, ref String errorMessage)
		{
			// Returns false when nothing is selected (id -1) or the value is outside min..max, and
			// adds the range to the message, e.g. "  (1...247)". An unknown key asserts, and with
			// all three values left at 0 it passes.
			int newAddr = 0;
			int maxAddr = 0;
			int minAddr = 0;
			bool badValue = false;
			switch(addressBusType)
			{
				case "PB_DPV1":
					if (this.sgDropdownListPbAddr.CurrentValueId == -1)
						badValue = true;
					else
						newAddr = int.Parse(this.sgDropdownListPbAddr.CurrentValue);
					// PB repeats the parent lookup from initPage so both use the same range.
					string systemTag = ParentDtm.GetParentDtmSystemTag(arg.Context);
					uint profieIdentNumber;
					uint typ;
					string version;
					ParentDtm.GetParentDtmDeviceTypeId(arg.Context, systemTag, out profieIdentNumber, out typ, out version);
					bool bPbOnSensor = (profieIdentNumber == 0x62 && typ == 112000);
					maxAddr = bPbOnSensor ? 121 : 126;
					minAddr = bPbOnSensor ? 1 : 0;
					break;
				case "MODBUS_SL":
					if (this.sgDropdownListModbusAddr.CurrentValueId == -1)
						badValue = true;
					else
						newAddr = int.Parse(this.sgDropdownListModbusAddr.CurrentValue);
					maxAddr = 247;
					minAddr = 1;
					break;
				case "MODBUS_LEVELMASTER":
					if (this.sgDropdownListLevelmasterAddr.CurrentValueId == -1)
						badValue = true;
					else
						newAddr = int.Parse(this.sgDropdownListLevelmasterAddr.CurrentValue);
					maxAddr = 31;
					minAddr = 0;
					break;
				default:
					Debug.Assert(false, "Unsupported bus type: " + addressBusType);
					break;
			}

			if ((newAddr > maxAddr) || (newAddr < minAddr) || badValue)
			{
				errorMessage = arg.Dictionary.Text("22");	// Ungültige Werteeingabe
				errorMessage += "  (" + minAddr + "..." + maxAddr + ")";
				return false;
			}
			else
			{
				return true;
			}
		}

		private int getNewAddress()
		{
			// Turns the current selection back into an int, or -1 when nothing is selected or the
			// bus type is unknown.
			int newAddr = -1;

			switch(busTypeDevice)
			{
				case "HART":
					// The HART item text is parsed, which works because initPage adds each address
					// as its own string.
					if (this.comboHartAddr.SelectedIndex >= 0)
						newAddr = int.Parse(comboHartAddr.SelectedItem.ToString());
					else
						newAddr = -1;
					break;
				case "MODBUS_SL":
					if (this.sgDropdownListModbusAddr.CurrentValueId != -1)
						newAddr = int.Parse(this.sgDropdownListModbusAddr.CurrentValue);
					else
						newAddr = -1;
					break;
				case "PB_DPV1":
					if (this.sgDropdownListPbAddr.CurrentValueId != -1)
						newAddr = int.Parse(this.sgDropdownListPbAddr.CurrentValue);
					else
						newAddr = -1;
					break;
				default:
					Debug.Assert(false, "Unsupported bus type: " + busTypeDevice);
					break;
			}

			return newAddr;
		}

		private void setBlockStepForwardState()
		{
			int newAddr = getNewAddress();
		}

	}
}
