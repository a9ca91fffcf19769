/*
 * Shows the device's name, serial number and tag, and on the pb bus type its address, on a page of
 * the setup wizard, and lets the user enter or measure a new probe length. initPage fills the
 * labels, takes a snapshot of the probe length, binds each box to its device variable, moves the
 * rows down for the pb layout and asks for an upload when communication is possible. Edits set
 * downloadRequired, and StartAsynchronousAction uses that flag to send the variables when the page
 * is left. CallbackMessage gets each communication result, refreshes the snapshot and controls,
 * and reports the end of an upload or download to the base page. updateVisibleControls ties the
 * dropdown to the probe-length variable: any choice other than id 1 puts the snapshot back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Wizard page that shows the device identity and tag, and on Profibus PA the address. It lets
	/// the user enter or measure a new probe length and downloads edited values when the page is
	/// left.
	/// </summary>
	public class DeviceDataPage : AssistentPageBase
	{
		/// <summary>
		/// Set when the tag, new length or address is edited, or after a successful length
		/// measurement; StartAsynchronousAction downloads only while it is true.
		/// </summary>
		private bool downloadRequired;
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgDropdownListSL;
		internal static Int32 marginLeft = 30;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxNewSL;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxDevName;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxSnr;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxTAG;
		private System.Windows.Forms.PictureBox pictureBoxSensLen;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelSLen;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelHeader;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button buttonAuto;
		private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelAuto;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteNameInfo;
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteButton;
		private System.Windows.Forms.PictureBox pictureBoxProbeType;
		ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
		/// <summary>
		/// Taken from the online info in initPage and replaced by each IDENT result;
		/// CallbackMessage compares it with Lock_optimization after a successful write.
		/// </summary>
		private Runtime.DtmContext.DeviceLockStates LockState;
		/// <summary>
		/// Device probe length as last known; set in initPage and after successful write or
		/// measurement results, and written back into the variable by updateVisibleControls.
		/// </summary>
		double probeLength;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxDevAddress;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgAddressConfig;
		private int oldAdr;
		private System.ComponentModel.IContainer components;

		#region Constructor & Dispose

		/// <summary>
		/// Disposes the component container, which owns imageList1, before the base page is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Builds the controls only; labels, values and bus-specific layout are filled in later by
		/// initPage.
		/// </summary>
		public DeviceDataPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Lays out the rows for the non-pb case, with German default labels that initPage replaces
		/// with dictionary texts, and wires the value-changed, click and resize handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DeviceDataPage));
			this.sgTextBoxDevName = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
			this.sgTextBoxSnr = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
			this.sgTextBoxTAG = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
			this.sgDropdownListSL = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgTextBoxNewSL = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
			this.sgLabelSLen = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.sgLabelHeader = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.buttonAuto = new System.Windows.Forms.Button();
			this.sgLabelAuto = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
			this.pictureBoxProbeType = new System.Windows.Forms.PictureBox();
			this.sgNoteNameInfo = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.sgNoteButton = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.sgTextBoxDevAddress = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
			this.sgAddressConfig = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
			this.panelPicture.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.SuspendLayout();
			//
			// panelPicture
			//
			this.panelPicture.Controls.Add( this.sgAddressConfig );
			this.panelPicture.Controls.Add( this.sgTextBoxDevAddress );
			this.panelPicture.Controls.Add( this.pictureBoxProbeType );
			this.panelPicture.Controls.Add( this.sgNoteNameInfo );
			this.panelPicture.Controls.Add( this.buttonAuto );
			this.panelPicture.Controls.Add( this.sgLabelHeader );
			this.panelPicture.Controls.Add( this.sgLabelSLen );
			this.panelPicture.Controls.Add( this.sgDropdownListSL );
			this.panelPicture.Controls.Add( this.sgTextBoxTAG );
			this.panelPicture.Controls.Add( this.sgTextBoxSnr );
			this.panelPicture.Controls.Add( this.sgTextBoxDevName );
			this.panelPicture.Controls.Add( this.sgTextBoxNewSL );
			this.panelPicture.Controls.Add( this.sgLabelAuto );
			this.panelPicture.Controls.Add( this.sgNoteButton );
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Size = new System.Drawing.Size(800, 544);
			this.panelPicture.Controls.SetChildIndex(this.sgNoteButton, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgLabelAuto, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxNewSL, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxDevName, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxSnr, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxTAG, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgDropdownListSL, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgLabelSLen, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
			this.panelPicture.Controls.SetChildIndex(this.buttonAuto, 0);
			this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgNoteNameInfo, 0);
			this.panelPicture.Controls.SetChildIndex(this.pictureBoxProbeType, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgTextBoxDevAddress, 0);
			this.panelPicture.Controls.SetChildIndex(this.sgAddressConfig, 0);
			//
			// panelEdit
			//
			this.panelEdit.Location = new System.Drawing.Point(0, 576);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(800, 16);
			//
			// panelHeader
			//
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(800, 32);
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
			this.vvoProgressBar1.Size = new System.Drawing.Size(800, 36);
			//
			// sgTextBoxDevName
			//
			this.sgTextBoxDevName.CurrentUnit = "";
			this.sgTextBoxDevName.CurrentValue = null;
			this.sgTextBoxDevName.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTextBoxDevName.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxDevName.FormatInfo = 0;
			this.sgTextBoxDevName.HelpLink = null;
			this.sgTextBoxDevName.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxDevName.Label = "Gerätename";
			this.sgTextBoxDevName.Location = new System.Drawing.Point(8, 104);
			this.sgTextBoxDevName.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxDevName.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxDevName.Name = "sgTextBoxDevName";
			this.sgTextBoxDevName.Readonly = true;
			this.sgTextBoxDevName.Size = new System.Drawing.Size(640, 24);
			this.sgTextBoxDevName.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxDevName.TabIndex = 0;
			this.sgTextBoxDevName.ToolTip = null;
			this.sgTextBoxDevName.ToolTipStatus = null;
			this.sgTextBoxDevName.ValueForeColor = System.Drawing.SystemColors.ControlText;
			//
			// sgTextBoxSnr
			//
			this.sgTextBoxSnr.CurrentUnit = "";
			this.sgTextBoxSnr.CurrentValue = null;
			this.sgTextBoxSnr.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTextBoxSnr.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxSnr.FormatInfo = 0;
			this.sgTextBoxSnr.HelpLink = null;
			this.sgTextBoxSnr.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxSnr.Label = "Seriennummer";
			this.sgTextBoxSnr.Location = new System.Drawing.Point(8, 136);
			this.sgTextBoxSnr.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxSnr.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxSnr.Name = "sgTextBoxSnr";
			this.sgTextBoxSnr.Readonly = true;
			this.sgTextBoxSnr.Size = new System.Drawing.Size(640, 24);
			this.sgTextBoxSnr.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxSnr.TabIndex = 1;
			this.sgTextBoxSnr.ToolTip = null;
			this.sgTextBoxSnr.ToolTipStatus = null;
			this.sgTextBoxSnr.ValueForeColor = System.Drawing.SystemColors.ControlText;
			//
			// sgTextBoxTAG
			//
			this.sgTextBoxTAG.CurrentUnit = "";
			this.sgTextBoxTAG.CurrentValue = null;
			this.sgTextBoxTAG.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTextBoxTAG.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxTAG.FormatInfo = 0;
			this.sgTextBoxTAG.HelpLink = null;
			this.sgTextBoxTAG.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxTAG.Label = "Messstellenname";
			this.sgTextBoxTAG.Location = new System.Drawing.Point(8, 168);
			this.sgTextBoxTAG.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxTAG.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxTAG.Name = "sgTextBoxTAG";
			this.sgTextBoxTAG.Readonly = false;
			this.sgTextBoxTAG.Size = new System.Drawing.Size(640, 24);
			this.sgTextBoxTAG.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxTAG.TabIndex = 2;
			this.sgTextBoxTAG.ToolTip = null;
			this.sgTextBoxTAG.ToolTipStatus = null;
			this.sgTextBoxTAG.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxTAG.ValueChanged += new System.EventHandler(this.sgTextBoxTAG_ValueChanged);
			//
			// sgDropdownListSL
			//
			this.sgDropdownListSL.CurrentValue = null;
			this.sgDropdownListSL.CurrentValueId = -1;
			this.sgDropdownListSL.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgDropdownListSL.HelpLink = null;
			this.sgDropdownListSL.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgDropdownListSL.Label = "Sondenlänge geändert?";
			this.sgDropdownListSL.Location = new System.Drawing.Point(8, 288);
			this.sgDropdownListSL.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgDropdownListSL.MeasValueStatusSymbolInfo = "";
			this.sgDropdownListSL.Name = "sgDropdownListSL";
			this.sgDropdownListSL.Size = new System.Drawing.Size(640, 24);
			this.sgDropdownListSL.Sorted = false;
			this.sgDropdownListSL.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgDropdownListSL.TabIndex = 5;
			this.sgDropdownListSL.ToolTip = null;
			this.sgDropdownListSL.ToolTipStatus = null;
			this.sgDropdownListSL.ValueChanged += new System.EventHandler(this.sgDropdownListSL_ValueChanged);
			//
			// sgTextBoxNewSL
			//
			this.sgTextBoxNewSL.CurrentUnit = "";
			this.sgTextBoxNewSL.CurrentValue = null;
			this.sgTextBoxNewSL.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTextBoxNewSL.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxNewSL.FormatInfo = 0;
			this.sgTextBoxNewSL.HelpLink = null;
			this.sgTextBoxNewSL.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgTextBoxNewSL.Label = "Sensorlänge ab Dichtfläche";
			this.sgTextBoxNewSL.Location = new System.Drawing.Point(8, 320);
			this.sgTextBoxNewSL.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxNewSL.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxNewSL.Name = "sgTextBoxNewSL";
			this.sgTextBoxNewSL.Readonly = false;
			this.sgTextBoxNewSL.Size = new System.Drawing.Size(640, 24);
			this.sgTextBoxNewSL.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxNewSL.TabIndex = 6;
			this.sgTextBoxNewSL.ToolTip = null;
			this.sgTextBoxNewSL.ToolTipStatus = null;
			this.sgTextBoxNewSL.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxNewSL.ValueChanged += new System.EventHandler(this.sgTextBoxNewSL_ValueChanged);
			//
			// sgLabelSLen
			//
			this.sgLabelSLen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sgLabelSLen.HelpLink = null;
			this.sgLabelSLen.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgLabelSLen.Label = "Sondenlänge";
			this.sgLabelSLen.Location = new System.Drawing.Point(8, 256);
			this.sgLabelSLen.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelSLen.MeasValueStatusSymbolInfo = "";
			this.sgLabelSLen.Name = "sgLabelSLen";
			this.sgLabelSLen.Size = new System.Drawing.Size(640, 24);
			this.sgLabelSLen.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelSLen.TabIndex = 25;
			this.sgLabelSLen.ToolTip = null;
			this.sgLabelSLen.ToolTipStatus = null;
			//
			// sgLabelHeader
			//
			this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sgLabelHeader.HelpLink = null;
			this.sgLabelHeader.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
			this.sgLabelHeader.Label = "Gerätekonfiguration";
			this.sgLabelHeader.Location = new System.Drawing.Point(8, 56);
			this.sgLabelHeader.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
			this.sgLabelHeader.Name = "sgLabelHeader";
			this.sgLabelHeader.Size = new System.Drawing.Size(640, 24);
			this.sgLabelHeader.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelHeader.TabIndex = 26;
			this.sgLabelHeader.ToolTip = null;
			this.sgLabelHeader.ToolTipStatus = null;
			//
			// imageList1
			//
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			//
			// buttonAuto
			//
			this.buttonAuto.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAuto.Location = new System.Drawing.Point(416, 352);
			this.buttonAuto.Name = "buttonAuto";
			this.buttonAuto.Size = new System.Drawing.Size(112, 24);
			this.buttonAuto.TabIndex = 29;
			this.buttonAuto.Text = "Jetzt durchführen";
			this.buttonAuto.Click += new System.EventHandler(this.buttonAuto_Click);
			//
			// sgLabelAuto
			//
			this.sgLabelAuto.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sgLabelAuto.HelpLink = null;
			this.sgLabelAuto.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgLabelAuto.Label = "Sondenlänge automatisch bestimmen";
			this.sgLabelAuto.Location = new System.Drawing.Point(8, 352);
			this.sgLabelAuto.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgLabelAuto.MeasValueStatusSymbolInfo = "";
			this.sgLabelAuto.Name = "sgLabelAuto";
			this.sgLabelAuto.Size = new System.Drawing.Size(640, 24);
			this.sgLabelAuto.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgLabelAuto.TabIndex = 30;
			this.sgLabelAuto.ToolTip = null;
			this.sgLabelAuto.ToolTipStatus = null;
			//
			// pictureBoxProbeType
			//
			this.pictureBoxProbeType.BackColor = System.Drawing.Color.White;
			this.pictureBoxProbeType.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxProbeType.Image")));
			this.pictureBoxProbeType.Location = new System.Drawing.Point(560, 240);
			this.pictureBoxProbeType.Name = "pictureBoxProbeType";
			this.pictureBoxProbeType.Size = new System.Drawing.Size(312, 192);
			this.pictureBoxProbeType.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxProbeType.TabIndex = 34;
			this.pictureBoxProbeType.TabStop = false;
			//
			// sgNoteNameInfo
			//
			this.sgNoteNameInfo.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
			this.sgNoteNameInfo.HelpLink = null;
			this.sgNoteNameInfo.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgNoteNameInfo.Label = "Maximal 19 Zeichen. Es können Klein-, Großbuchstaben ...";
			this.sgNoteNameInfo.Location = new System.Drawing.Point(8, 200);
			this.sgNoteNameInfo.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgNoteNameInfo.MeasValueStatusSymbolInfo = "";
			this.sgNoteNameInfo.Name = "sgNoteNameInfo";
			this.sgNoteNameInfo.Size = new System.Drawing.Size(640, 48);
			this.sgNoteNameInfo.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNoteNameInfo.TabIndex = 36;
			this.sgNoteNameInfo.ToolTip = null;
			this.sgNoteNameInfo.ToolTipStatus = null;
			//
			// sgNoteButton
			//
			this.sgNoteButton.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
			this.sgNoteButton.HelpLink = null;
			this.sgNoteButton.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
			this.sgNoteButton.Label = "Eine automatische Sondenlängenbestimmung ist nur möglich,";
			this.sgNoteButton.Location = new System.Drawing.Point(48, 384);
			this.sgNoteButton.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgNoteButton.MeasValueStatusSymbolInfo = "";
			this.sgNoteButton.Name = "sgNoteButton";
			this.sgNoteButton.Size = new System.Drawing.Size(600, 40);
			this.sgNoteButton.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgNoteButton.TabIndex = 37;
			this.sgNoteButton.ToolTip = null;
			this.sgNoteButton.ToolTipStatus = null;
			//
			// sgTextBoxDevAddress
			//
			this.sgTextBoxDevAddress.CurrentUnit = "";
			this.sgTextBoxDevAddress.CurrentValue = null;
			this.sgTextBoxDevAddress.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Normal;
			this.sgTextBoxDevAddress.Format = ZALVAREN.EddDtmSuite.sgControls.Format.String;
			this.sgTextBoxDevAddress.FormatInfo = 0;
			this.sgTextBoxDevAddress.HelpLink = null;
			this.sgTextBoxDevAddress.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgTextBoxDevAddress.Label = "Geräteadresse";
			this.sgTextBoxDevAddress.Location = new System.Drawing.Point(8, 472);
			this.sgTextBoxDevAddress.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgTextBoxDevAddress.MeasValueStatusSymbolInfo = "";
			this.sgTextBoxDevAddress.Name = "sgTextBoxDevAddress";
			this.sgTextBoxDevAddress.Readonly = false;
			this.sgTextBoxDevAddress.Size = new System.Drawing.Size(640, 24);
			this.sgTextBoxDevAddress.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgTextBoxDevAddress.TabIndex = 38;
			this.sgTextBoxDevAddress.ToolTip = null;
			this.sgTextBoxDevAddress.ToolTipStatus = null;
			this.sgTextBoxDevAddress.ValueForeColor = System.Drawing.SystemColors.ControlText;
			this.sgTextBoxDevAddress.ValueChanged += new System.EventHandler(this.sgTextBoxDevAddress_ValueChanged);
			//
			// sgAddressConfig
			//
			this.sgAddressConfig.CurrentUnit = "";
			this.sgAddressConfig.CurrentValue = null;
			this.sgAddressConfig.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgAddressConfig.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
			this.sgAddressConfig.FormatInfo = 0;
			this.sgAddressConfig.HelpLink = null;
			this.sgAddressConfig.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
			this.sgAddressConfig.Label = "Adresseinstellung";
			this.sgAddressConfig.Location = new System.Drawing.Point(8, 504);
			this.sgAddressConfig.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
			this.sgAddressConfig.MeasValueStatusSymbolInfo = "";
			this.sgAddressConfig.Name = "sgAddressConfig";
			this.sgAddressConfig.Readonly = false;
			this.sgAddressConfig.Size = new System.Drawing.Size(640, 24);
			this.sgAddressConfig.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
			this.sgAddressConfig.TabIndex = 39;
			this.sgAddressConfig.ToolTip = null;
			this.sgAddressConfig.ToolTipStatus = null;
			this.sgAddressConfig.ValueForeColor = System.Drawing.SystemColors.ControlText;
			//
			// DeviceDataPage
			//
			this.BackColor = System.Drawing.Color.White;
			this.Name = "DeviceDataPage";
			this.Size = new System.Drawing.Size(800, 592);
			this.Resize += new System.EventHandler(this.DeviceDataPage_Resize);
			this.panelPicture.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public methods

		/// <summary>
		/// Clears any forward block set by CallbackMessage and always accepts the page; no field is
		/// checked here.
		/// </summary>
		public override bool ValidatePage()
		{
			navigator.BlockStepForward = false;
			return true;
		}

		/// <summary>
		/// The steps run in order: texts, probe-length snapshot, binding, dropdown default, bus
		/// layout, lock state, then updateControls and the picture. Any upload is requested last.
		/// Returns true in every case.
		/// </summary>
		protected override bool initPage()
		{
			this.labelHeader.Text = "Quick Setup VEGAFLEX 80 (Gerätekonfiguration)";
			this.panelHeader.Visible = true;
			this.panelHeader.BackColor = System.Drawing.SystemColors.Control;
			this.panelEdit.Visible = false;
			this.panelPicture.Dock = DockStyle.Fill;
			this.panelPicture.BackColor = System.Drawing.Color.White;
			this.panelEdit.Height = 0;
			// navigator must be a SetupAssiNavigator; with another type the as casts give null and
			// the member access throws.
			base.InitProgressInfo( (navigator as SetupAssiNavigator).MaxStep, (navigator as SetupAssiNavigator).CurrentStep, (navigator as SetupAssiNavigator).CurrentPageInfo);
			base.showProgressStep();


			this.sgLabelHeader.Label = arg.Dictionary.Text("author1_sId_120104_114144");
			this.sgTextBoxDevName.Label = arg.Dictionary.Text("28");
			this.sgTextBoxSnr.Label = arg.Dictionary.Text("1099");
			this.sgTextBoxTAG.Label = arg.Dictionary.Text("author2_sId_235");
			this.sgLabelSLen.Label = arg.Dictionary.Text("4702");
			this.sgDropdownListSL.Label = arg.Dictionary.Text("author1_sId_120104_112210");
			this.sgTextBoxNewSL.Label = arg.Dictionary.Text("author1_sId_120104_112825");
			this.sgLabelAuto.Label = arg.Dictionary.Text("author1_sId_120104_112416");
			this.buttonAuto.Text = arg.Dictionary.Text("author1_sId_120116_144207");
			this.sgNoteButton.Label = arg.Dictionary.Text("author1_sId_120109_082338");
			this.sgNoteNameInfo.Label = arg.Dictionary.Text("author1_sId_120109_082602");

			// This is the device's probe length as held when the page opens. updateVisibleControls
			// restores it whenever the length is marked as not changed.
			probeLength = arg.Variables.GetVariable("ProbeFlex_Length").ValueDbl;
			// ------------------------------------------------------------------------------
			// initialize Text boxes etc.here

			this.sgTextBoxDevName.Initialize("DeviceName", this.arg);
			// Initialize binds each box to the named device variable, which UpdateValue later
			// reads from.
			this.sgTextBoxSnr.Initialize("Serialnumber", this.arg);
			this.sgTextBoxTAG.Initialize("DeviceTag", this.arg);
			this.sgTextBoxNewSL.Initialize("ProbeFlex_Length", this.arg);
			// Entry ids 1 and 2 are the only ones; updateVisibleControls treats id 1 as "length
			// changed" and every other id as unchanged.
			sgDropdownListSL.Add(1, arg.Dictionary.Text("1"));
			sgDropdownListSL.Add(2, arg.Dictionary.Text("2"));
			// Id 2 is preselected, so the page opens with the new-length box, the auto button and
			// its note hidden.
			sgDropdownListSL.CurrentValueId = 2;

			// The bus type is derived from the device type id; updateControls derives it again the
			// same way.
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(this.arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busType = subDeviceId.BusType;
			if (busType == ZalvarenSubDeviceId.BusTypes.pb)
			{
				this.sgTextBoxDevAddress.Label = arg.Dictionary.Text("2236");
				this.sgTextBoxDevAddress.Initialize("PA_PB_DeviceAddress_Data", this.arg);
				this.sgTextBoxDevAddress.Visible = true;
				this.sgAddressConfig.Visible = true;
				oldAdr = arg.Variables.GetVariable("PA_PB_DeviceAddress_Data").ValueInt;
				// A writability value of 0 makes the address box read-only.
				if (arg.Variables.GetVariable("PA_PB_DeviceAddressWritability_Data").ValueInt == 0)
					this.sgTextBoxDevAddress.Enabled = false;
				// The writability variable is bound to a box that stays disabled, so it only shows
				// the setting.
				this.sgAddressConfig.Initialize("PA_PB_DeviceAddressWritability_Data", this.arg);
				this.sgAddressConfig.Enabled = false;
				this.sgAddressConfig.Label = arg.Dictionary.Text("author1_sId_424");

				// On this bus the address rows are slotted in below the name note, and every later
				// row moves down. Each row starts 8 px below the one above. Example: 200 + 48 + 8
				// puts the address at 256, the address setting at 288, the probe-length label at
				// 320, the dropdown at 352, the new length at 384, and the auto label and its
				// button at 416.
				this.sgTextBoxDevAddress.Top = this.sgNoteNameInfo.Top + this.sgNoteNameInfo.Height + 8;
				this.sgAddressConfig.Top = this.sgTextBoxDevAddress.Top + this.sgTextBoxDevAddress.Height + 8;
				this.sgLabelSLen.Top = this.sgAddressConfig.Top + this.sgAddressConfig.Height + 8;
				this.sgDropdownListSL.Top = this.sgLabelSLen.Top + this.sgLabelSLen.Height + 8;
				this.sgTextBoxNewSL.Top = this.sgDropdownListSL.Top + this.sgDropdownListSL.Height + 8;
				this.sgLabelAuto.Top = this.sgTextBoxNewSL.Top + this.sgTextBoxNewSL.Height + 8;
				this.sgNoteButton.Top = this.sgLabelAuto.Top + this.sgLabelAuto.Height + 8;
				this.buttonAuto.Top = this.sgLabelAuto.Top;
				// The picture is moved to a fixed top on this bus, not computed from the rows
				// above.
				this.pictureBoxProbeType.Top = 320;
			}
			else
			{
				this.sgTextBoxDevAddress.Visible = false;
				this.sgAddressConfig.Visible = false;
			}

			// Read before updateControls so a later IDENT result can overwrite it.
			this.LockState = this.arg.Context.OnlineInfo.LockState;
			// updateControls also runs updateVisibleControls, which with id 2 preselected writes
			// the snapshot back into the length variable.
			updateControls();
			showInfo();

			// Without communication the page shows the values already held in the variables, and
			// no upload result arrives.
			if (this.arg.Context.CommunicationPossible)
			{
				P3Functions P3Functions = (P3Functions)DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(this.arg.Context.FunctionNameSpace);
				string retString = "";
				// ProbeFlex_Length is read back here as well. The snapshot in probeLength is
				// refreshed only after a PROGRAM or PROBELEN_CALCULATE result.
				string tmpList = "DeviceUnit,DeviceName,Serialnumber,DeviceTag,ProbeFlex_Length";
				// Pin is always requested with the other variables.
				tmpList += ",Pin";
				// The address variables exist only for the Profibus PA bus type.
				if (busType == ZalvarenSubDeviceId.BusTypes.pb)
					tmpList += ",PA_PB_DeviceAddress_Data,PA_PB_DeviceAddressWritability_Data";

				// The upload is asynchronous; its outcome comes back as an uploadGuiNonSync result
				// in CallbackMessage.
				onAction("UploadPage", tmpList, ref retString);
			}
			return true;
		}

		/// <summary>
		/// Results are matched by comparing JobType with the job enum names. One result can enter
		/// several branches: a downloadGui or probeLenCalculate result first runs the shared write
		/// branch and then its own branch, in that order.
		/// </summary>
		public override string CallbackMessage( string messageType, object messageData )
		{
			if (messageData is CommServiceResult)
			{ // es ist ein Ergebnis von DTM Comm-Functions
				CommServiceResult result = messageData as CommServiceResult;

				// Only IDENT results change the lock state; the specific data is taken to be a
				// CsrDeviceIdent.
				if (result.JobType == CommJob.JobTypes.ident.ToString())
				{
					CsrDeviceIdent ident = result.SpecificData as CsrDeviceIdent;
					// An IDENT result updates the lock state that the write branch checks.
					this.LockState = (DeviceLockStates)ident.LockState;
				}

				// on PG-Write result
				if (result.JobType == CommJob.JobTypes.downloadGui.ToString() ||
					result.JobType == CommJob.JobTypes.probeLenCalculate.ToString())
				{
					// Only the value 1 counts as success; any other value shows the error box.
					if (result.Success == 1)
					{
						// Refresh the snapshot before updateControls runs. Otherwise
						// updateVisibleControls would put the length from before the write back
						// into the variable.
						probeLength = arg.Variables.GetVariable("ProbeFlex_Length").ValueDbl;
						updateControls();
						// After a successful write with the device in this lock state, the
						// probe-length choice is frozen and forward navigation is blocked.
						if( this.LockState == DeviceLockStates.Lock_optimization )
						{
							this.sgDropdownListSL.Enabled = false;
							this.arg.Context.SpecificFunctionContext.FdtInfoBox(this.arg.Dictionary.Text("author1_sId_120531_153454"));
							this.navigator.BlockStepForward = true;
							this.onDataChanged();
						}
					}
					else
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox( this.arg.Dictionary.Text("author2_sId_248") );
				}

				// A successful download ends the asynchronous action started by
				// StartAsynchronousAction.
				if (result.JobType == CommJob.JobTypes.downloadGui.ToString())
				{
					if (result.Success == 1)
					{
						base.onAsyncActionFinished(true);
					}
					else
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox( this.arg.Dictionary.Text("author2_sId_248") );
				}

				// For a successful measurement the shared branch above has already refreshed
				// probeLength from the variable before the measured string is stored here.
				if (result.JobType == CommJob.JobTypes.probeLenCalculate.ToString())
				{
					if (result.Success == 1)
					{
						// The measured length comes back as a string. Setting the write status and
						// downloadRequired makes StartAsynchronousAction send it on leaving the
						// page.
						arg.Variables.GetVariable("ProbeFlex_Length").ValueStr = (string)result.SpecificData;
						arg.Variables.GetVariable("ProbeFlex_Length").Status = Variables.InstanceVariables.InstanceDataStatusTypes.validModified;
						downloadRequired = true;
						sgTextBoxNewSL.UpdateValue();
						updateControls();
					}
					else
					{
						arg.Context.SpecificFunctionContext.FdtExclamationBox( this.arg.Dictionary.Text("author2_sId_248") );
					}
				}

				// Answers the upload requested at the end of initPage; on success the base page is
				// told the action finished.
				if (result.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString())
				{
					if (result.Success == 1)
					{
						base.onAsyncActionFinished(true);
					}
					else
						this.arg.Context.SpecificFunctionContext.FdtExclamationBox( this.arg.Dictionary.Text("author1_sId_241") );
				}
			}

			// Every message is acknowledged with "1", whatever its type or outcome.
			return "1";
		}

		/// <summary>
		/// Called to start the transfer of edited values. It returns true only when a download was
		/// started, which then ends through the DOWNLOAD branch of CallbackMessage.
		/// </summary>
		public override bool StartAsynchronousAction()
		{
			string retString = "";
			// Nothing is sent unless a value on this page was edited or measured, and
			// communication is possible. In that case retString stays empty and false is returned.
			if (this.downloadRequired && this.arg.Context.CommunicationPossible)
			{
				DtmLibrary.DownloadRequestInfo downloadRequestInfo = new DtmLibrary.DownloadRequestInfo();
				// The whole variable set is serialized; the partial mode leaves the choice of
				// values to send to the receiver, guided by the status flags set on edit.
				downloadRequestInfo.InstanceDataXml = this.arg.Variables.Serialize();
				// Only a partial, asynchronous download is requested. The CallbackMessage DOWNLOAD
				// branch reports completion.
				downloadRequestInfo.DownloadAll = false;
				downloadRequestInfo.SynchronizedMode = false;
				// Start communication - will be finished with asynchrone callback
				onAction("Download", downloadRequestInfo.Serialize(), ref retString);
			}
			// True only when onAction reported "1", meaning the download was started.
			return (retString == "1");
		}

		#endregion

		#region private methods

		/// <summary>
		/// Changing the choice shows or hides the new-length rows and, for any id other than 1,
		/// discards a pending length.
		/// </summary>
		private void sgDropdownListSL_ValueChanged(object sender, System.EventArgs e)
		{
			updateVisibleControls();
		}

		private void sgDropdownListAuto_ValueChanged(object sender, System.EventArgs e)
		{
			updateVisibleControls();
		}


		/// <summary>
		/// Update all controls and their visibility and enabled state, based
		/// on the current device state.
		/// </summary>
		private void updateControls( )
		{
			// Each box reloads its text from its bound variable.
			this.sgTextBoxDevName.UpdateValue();
			this.sgTextBoxSnr.UpdateValue();
			this.sgTextBoxTAG.UpdateValue();
			this.sgTextBoxNewSL.UpdateValue();
			ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(this.arg.Context.DeviceTypeId);
			ZalvarenSubDeviceId.BusTypes busType = subDeviceId.BusType;
			if (busType == ZalvarenSubDeviceId.BusTypes.pb)
			{
				this.sgTextBoxDevAddress.UpdateValue();
				this.sgAddressConfig.UpdateValue();
				// UpdateValue runs first, and then the control is disabled again, so the address
				// setting is always shown read-only.
				this.sgAddressConfig.Enabled = false;
			}
			updateVisibleControls();
		}

		/// <summary>
		/// Runs on every dropdown change and every updateControls call. While the choice is not id
		/// 1, each call discards a pending length edit and sets it back to probeLength.
		/// </summary>
		private void updateVisibleControls()
		{
			// Id 1 shows the fields for entering or measuring a new length.
			if (sgDropdownListSL.CurrentValueId == 1)
			{
				this.sgTextBoxNewSL.Visible = true;
				this.sgLabelAuto.Visible = true;
				this.buttonAuto.Visible = true;
				this.sgNoteButton.Visible = true;
			}
			else
			{
				// Choosing any entry other than id 1 throws away an entered or measured length.
				// The variable goes back to the last known device value, and its status is
				// cleared, so that value is not marked for writing.
				arg.Variables.GetVariable("ProbeFlex_Length").ValueDbl = probeLength;
				arg.Variables.GetVariable("ProbeFlex_Length").Status = Variables.InstanceVariables.InstanceDataStatusTypes.defaultData;
				sgTextBoxNewSL.UpdateValue();
				this.sgTextBoxNewSL.Visible = false;
				this.sgLabelAuto.Visible = false;
				this.buttonAuto.Visible = false;
				this.sgNoteButton.Visible = false;
			}
		}
		#endregion

		/// <summary>
		/// Redraws the progress step so it fits the new size.
		/// </summary>
		private void DeviceDataPage_Resize(object sender, System.EventArgs e)
		{
			base.showProgressStep();
		}

		/// <summary>
		/// Passes the change to the box, then marks the page for download when it is left.
		/// </summary>
		private void sgTextBoxTAG_ValueChanged(object sender, System.EventArgs e)
		{
			this.sgTextBoxTAG.OnValueChanged();
			this.downloadRequired = true;
		}

		/// <summary>
		/// Starts the device's length measurement; the result arrives as a probeLenCalculate
		/// message in CallbackMessage, and the return string is not used.
		/// </summary>
		private void buttonAuto_Click(object sender, System.EventArgs e)
		{
			string retVal = "";
			this.onAction("ProbeLenCalculate", "", ref retVal);
		}

		/// <summary>
		/// Same as the tag handler: forward the change, then flag the download.
		/// </summary>
		private void sgTextBoxNewSL_ValueChanged(object sender, System.EventArgs e)
		{
			this.sgTextBoxNewSL.OnValueChanged();
			this.downloadRequired = true;
		}

		/// <summary>
		/// A picture generator chosen by name draws the probe picture from the variables and the
		/// DTM's bitmap folder, replacing the designer image.
		/// </summary>
		private void showInfo()
		{
			pictGen = PictureGenerator.GetPictureGenerator("PictureGeneratorProbeLenFlexP3");
			pictGen.Initialize(arg.Context.DtmPath + @"\Bitmaps\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
			this.pictureBoxProbeType.Image = pictGen.GetPicture("");
		}

		/// <summary>
		/// An edited address also flags the page for download when it is left.
		/// </summary>
		private void sgTextBoxDevAddress_ValueChanged(object sender, System.EventArgs e)
		{
			this.sgTextBoxDevAddress.OnValueChanged();
			this.downloadRequired = true;
		}
	}
}
