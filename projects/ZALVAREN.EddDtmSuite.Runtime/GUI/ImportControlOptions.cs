/*
 * Builds one import wizard page with two option panels placed at the same spot: one for Met6xx and
 * Prad6x device types, one for every other type. The init methods fill labels from the dictionary
 * and decide which controls are visible, enabled or pre-checked. They base this on the device type
 * id, platform, user level and flags in the navigator's import data. ValidatePage copies the
 * control values and the navigator's ImportSelection into ImportOptions, then runs ImportData on
 * the method set found by the context's function namespace.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.GuiBase.CIPFrame;
using ZALVAREN.EddDtmSuite.GuiBase.helper;
using ZALVAREN.EddDtmSuite.GuiBase.CIPFrame.C;
using ZALVAREN.EddDtmSuite.GuiBase.Objects;
using ZALVAREN.EddDtmSuite.GuiBase.Support;
using ZALVAREN.EddDtmSuite.ObjectLibrary;
using ZALVAREN.EddDtmSuite.Resources;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmControl;
using ZALVAREN.EddDtmSuite.Runtime.DTM5;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.SecurityManager;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.LibraryBase.DeviceTagBase;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Each navigator access casts to ImportAssiNavigator, so the page throws InvalidCastException
	/// under any other navigator type.
	/// </summary>
	public class ImportControlOptions : ZALVAREN.EddDtmSuite.GuiBase.CIPFrame.AssistentPageBase
	{
		/// <summary>
		/// Holds the controls for device types other than Met6xx and Prad6x; the designer creates
		/// it hidden and initPagePlics shows it.
		/// </summary>
		private System.Windows.Forms.Panel panelPlics;
		private System.Windows.Forms.CheckBox chkPlicsTag;
		private System.Windows.Forms.CheckBox chkPlicsStEcho;
		/// <summary>
		/// Holds the Met6xx and Prad6x controls; it is hidden by the designer and shown by
		/// initPageMET.
		/// </summary>
		private System.Windows.Forms.Panel panelMet;
		private System.Windows.Forms.CheckBox chkMetAddress;
		private System.Windows.Forms.CheckBox chkMetDeviceTag;
		private System.Windows.Forms.CheckBox chkMetTags;
		/// <summary>
		/// ValidatePage copies its value to ImportTag.
		/// </summary>
		private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox sgMetDeviceTag;
		/// <summary>
		/// ValidatePage copies its value to ImportMstTag.
		/// </summary>
		private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox sgMetTags;
		/// <summary>
		/// ValidatePage copies its value to ImportHostname.
		/// </summary>
		private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox sgMetAddress;
		private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox sgPlicsTag;
		private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox sgPlicsStEcho;
		/// <summary>
		/// ValidatePage reads the selected item id, not its text, and maps it through
		/// ParameterSelect.
		/// </summary>
		private ZALVAREN.EddDtmSuite.sgControls.sgDropdownList sgPlicsParSel;
		private System.Windows.Forms.PictureBox pictureArea;
		private System.Windows.Forms.Label labelInfo;
		/// <summary>
		/// Both init methods hide it; only initPagePlics may show it again.
		/// </summary>
		private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNote;
		private ZALVAREN.EddDtmSuite.sgControls.sgCheckbox sgPlicsAddress;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ImportControlOptions()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
		}

		/// <summary>
		/// Ressourcen nach Verwendung bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, not from the finalizer path.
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
			this.panelPlics = new System.Windows.Forms.Panel();
			this.sgPlicsAddress = new ZALVAREN.EddDtmSuite.sgControls.sgCheckbox();
			this.sgNote = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
			this.sgPlicsParSel = new ZALVAREN.EddDtmSuite.sgControls.sgDropdownList();
			this.sgPlicsStEcho = new ZALVAREN.EddDtmSuite.sgControls.sgCheckbox();
			this.sgPlicsTag = new ZALVAREN.EddDtmSuite.sgControls.sgCheckbox();
			this.chkPlicsStEcho = new System.Windows.Forms.CheckBox();
			this.chkPlicsTag = new System.Windows.Forms.CheckBox();
			this.panelMet = new System.Windows.Forms.Panel();
			this.sgMetAddress = new ZALVAREN.EddDtmSuite.sgControls.sgCheckbox();
			this.sgMetTags = new ZALVAREN.EddDtmSuite.sgControls.sgCheckbox();
			this.sgMetDeviceTag = new ZALVAREN.EddDtmSuite.sgControls.sgCheckbox();
			this.chkMetTags = new System.Windows.Forms.CheckBox();
			this.chkMetAddress = new System.Windows.Forms.CheckBox();
			this.chkMetDeviceTag = new System.Windows.Forms.CheckBox();
			this.pictureArea = new System.Windows.Forms.PictureBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.panelPicture.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.panelPlics.SuspendLayout();
			this.panelMet.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPicture
			// 
			this.panelPicture.Controls.Add(this.labelInfo);
			this.panelPicture.Controls.Add(this.pictureArea);
			this.panelPicture.Name = "panelPicture";
			this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
			this.panelPicture.Controls.SetChildIndex(this.labelInfo, 0);
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.panelPlics);
			this.panelEdit.Controls.Add(this.panelMet);
			this.panelEdit.Location = new System.Drawing.Point(0, 232);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(592, 152);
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
			// panelPlics
			// 
			this.panelPlics.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.panelPlics.Controls.Add(this.sgPlicsAddress);
			this.panelPlics.Controls.Add(this.sgNote);
			this.panelPlics.Controls.Add(this.sgPlicsParSel);
			this.panelPlics.Controls.Add(this.sgPlicsStEcho);
			this.panelPlics.Controls.Add(this.sgPlicsTag);
			this.panelPlics.Controls.Add(this.chkPlicsStEcho);
			this.panelPlics.Controls.Add(this.chkPlicsTag);
			this.panelPlics.Location = new System.Drawing.Point(18, 12);
			this.panelPlics.Name = "panelPlics";
			this.panelPlics.Size = new System.Drawing.Size(558, 144);
			this.panelPlics.TabIndex = 0;
			this.panelPlics.Visible = false;
			// 
			// sgPlicsAddress
			// 
			this.sgPlicsAddress.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sgPlicsAddress.CurrentValue = false;
			this.sgPlicsAddress.HelpLink = null;
			this.sgPlicsAddress.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgPlicsAddress.Label = "Geräteadresse importieren";
			this.sgPlicsAddress.Location = new System.Drawing.Point(6, 78);
			this.sgPlicsAddress.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgPlicsAddress.MeasValueStatusSymbolInfo = "";
			this.sgPlicsAddress.Name = "sgPlicsAddress";
			this.sgPlicsAddress.Size = new System.Drawing.Size(546, 24);
			this.sgPlicsAddress.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgPlicsAddress.TabIndex = 9;
			this.sgPlicsAddress.ToolTip = null;
			this.sgPlicsAddress.ToolTipStatus = null;
			// 
			// sgNote
			// 
			this.sgNote.ErrorTypes = ((ZALVAREN.EddDtmSuite.sgControls.ErrorType)(0));
			this.sgNote.HelpLink = null;
			this.sgNote.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgNote.Label = null;
			this.sgNote.Location = new System.Drawing.Point(6, 102);
			this.sgNote.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgNote.MeasValueStatusSymbolInfo = "";
			this.sgNote.Name = "sgNote";
			this.sgNote.Size = new System.Drawing.Size(546, 36);
			this.sgNote.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgNote.TabIndex = 8;
			this.sgNote.ToolTip = null;
			this.sgNote.ToolTipStatus = null;
			// 
			// sgPlicsParSel
			// 
			this.sgPlicsParSel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sgPlicsParSel.CurrentValue = null;
			this.sgPlicsParSel.CurrentValueId = -1;
			this.sgPlicsParSel.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
			this.sgPlicsParSel.HelpLink = null;
			this.sgPlicsParSel.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgPlicsParSel.Label = "Parameterauswahl";
			this.sgPlicsParSel.Location = new System.Drawing.Point(6, 54);
			this.sgPlicsParSel.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgPlicsParSel.MeasValueStatusSymbolInfo = "";
			this.sgPlicsParSel.Name = "sgPlicsParSel";
			this.sgPlicsParSel.Size = new System.Drawing.Size(546, 24);
			this.sgPlicsParSel.Sorted = false;
			this.sgPlicsParSel.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgPlicsParSel.TabIndex = 7;
			this.sgPlicsParSel.ToolTip = null;
			this.sgPlicsParSel.ToolTipStatus = null;
			// 
			// sgPlicsStEcho
			// 
			this.sgPlicsStEcho.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sgPlicsStEcho.CurrentValue = false;
			this.sgPlicsStEcho.HelpLink = null;
			this.sgPlicsStEcho.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgPlicsStEcho.Label = "Störechospeicher importieren";
			this.sgPlicsStEcho.Location = new System.Drawing.Point(6, 30);
			this.sgPlicsStEcho.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgPlicsStEcho.MeasValueStatusSymbolInfo = "";
			this.sgPlicsStEcho.Name = "sgPlicsStEcho";
			this.sgPlicsStEcho.Size = new System.Drawing.Size(546, 24);
			this.sgPlicsStEcho.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgPlicsStEcho.TabIndex = 6;
			this.sgPlicsStEcho.ToolTip = null;
			this.sgPlicsStEcho.ToolTipStatus = null;
			// 
			// sgPlicsTag
			// 
			this.sgPlicsTag.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sgPlicsTag.CurrentValue = false;
			this.sgPlicsTag.HelpLink = null;
			this.sgPlicsTag.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgPlicsTag.Label = "TAG importieren";
			this.sgPlicsTag.Location = new System.Drawing.Point(6, 6);
			this.sgPlicsTag.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgPlicsTag.MeasValueStatusSymbolInfo = "";
			this.sgPlicsTag.Name = "sgPlicsTag";
			this.sgPlicsTag.Size = new System.Drawing.Size(546, 24);
			this.sgPlicsTag.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgPlicsTag.TabIndex = 5;
			this.sgPlicsTag.ToolTip = null;
			this.sgPlicsTag.ToolTipStatus = null;
			// 
			// chkPlicsStEcho
			// 
			this.chkPlicsStEcho.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.chkPlicsStEcho.Location = new System.Drawing.Point(6, 36);
			this.chkPlicsStEcho.Name = "chkPlicsStEcho";
			this.chkPlicsStEcho.Size = new System.Drawing.Size(552, 18);
			this.chkPlicsStEcho.TabIndex = 1;
			this.chkPlicsStEcho.Text = "Störechospeicher importieren";
			this.chkPlicsStEcho.Visible = false;
			// 
			// chkPlicsTag
			// 
			this.chkPlicsTag.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.chkPlicsTag.Location = new System.Drawing.Point(6, 12);
			this.chkPlicsTag.Name = "chkPlicsTag";
			this.chkPlicsTag.Size = new System.Drawing.Size(552, 18);
			this.chkPlicsTag.TabIndex = 0;
			this.chkPlicsTag.Text = "TAG importieren";
			this.chkPlicsTag.Visible = false;
			// 
			// panelMet
			// 
			this.panelMet.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.panelMet.Controls.Add(this.sgMetAddress);
			this.panelMet.Controls.Add(this.sgMetTags);
			this.panelMet.Controls.Add(this.sgMetDeviceTag);
			this.panelMet.Controls.Add(this.chkMetTags);
			this.panelMet.Controls.Add(this.chkMetAddress);
			this.panelMet.Controls.Add(this.chkMetDeviceTag);
			this.panelMet.Location = new System.Drawing.Point(18, 12);
			this.panelMet.Name = "panelMet";
			this.panelMet.Size = new System.Drawing.Size(558, 144);
			this.panelMet.TabIndex = 1;
			this.panelMet.Visible = false;
			// 
			// sgMetAddress
			// 
			this.sgMetAddress.CurrentValue = false;
			this.sgMetAddress.HelpLink = null;
			this.sgMetAddress.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgMetAddress.Label = "Adressdaten";
			this.sgMetAddress.Location = new System.Drawing.Point(6, 72);
			this.sgMetAddress.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgMetAddress.MeasValueStatusSymbolInfo = "";
			this.sgMetAddress.Name = "sgMetAddress";
			this.sgMetAddress.Size = new System.Drawing.Size(552, 24);
			this.sgMetAddress.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgMetAddress.TabIndex = 4;
			this.sgMetAddress.ToolTip = null;
			this.sgMetAddress.ToolTipStatus = null;
			// 
			// sgMetTags
			// 
			this.sgMetTags.CurrentValue = false;
			this.sgMetTags.HelpLink = null;
			this.sgMetTags.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgMetTags.Label = "TAG importieren";
			this.sgMetTags.Location = new System.Drawing.Point(6, 42);
			this.sgMetTags.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgMetTags.MeasValueStatusSymbolInfo = "";
			this.sgMetTags.Name = "sgMetTags";
			this.sgMetTags.Size = new System.Drawing.Size(552, 24);
			this.sgMetTags.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgMetTags.TabIndex = 3;
			this.sgMetTags.ToolTip = null;
			this.sgMetTags.ToolTipStatus = null;
			// 
			// sgMetDeviceTag
			// 
			this.sgMetDeviceTag.CurrentValue = false;
			this.sgMetDeviceTag.HelpLink = null;
			this.sgMetDeviceTag.Indent = ((ZALVAREN.EddDtmSuite.sgControls.Indent)(0));
			this.sgMetDeviceTag.Label = "TAG importieren";
			this.sgMetDeviceTag.Location = new System.Drawing.Point(6, 12);
			this.sgMetDeviceTag.MeasValueStatus = ((ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol)(0));
			this.sgMetDeviceTag.MeasValueStatusSymbolInfo = "";
			this.sgMetDeviceTag.Name = "sgMetDeviceTag";
			this.sgMetDeviceTag.Size = new System.Drawing.Size(552, 24);
			this.sgMetDeviceTag.State = ((ZALVAREN.EddDtmSuite.sgControls.State)(0));
			this.sgMetDeviceTag.TabIndex = 3;
			this.sgMetDeviceTag.ToolTip = null;
			this.sgMetDeviceTag.ToolTipStatus = null;
			// 
			// chkMetTags
			// 
			this.chkMetTags.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.chkMetTags.Location = new System.Drawing.Point(6, 42);
			this.chkMetTags.Name = "chkMetTags";
			this.chkMetTags.Size = new System.Drawing.Size(552, 18);
			this.chkMetTags.TabIndex = 2;
			this.chkMetTags.Text = "TAG importieren";
			this.chkMetTags.Visible = false;
			// 
			// chkMetAddress
			// 
			this.chkMetAddress.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.chkMetAddress.Location = new System.Drawing.Point(6, 72);
			this.chkMetAddress.Name = "chkMetAddress";
			this.chkMetAddress.Size = new System.Drawing.Size(552, 18);
			this.chkMetAddress.TabIndex = 1;
			this.chkMetAddress.Text = "Adressdaten";
			this.chkMetAddress.Visible = false;
			// 
			// chkMetDeviceTag
			// 
			this.chkMetDeviceTag.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.chkMetDeviceTag.Location = new System.Drawing.Point(6, 12);
			this.chkMetDeviceTag.Name = "chkMetDeviceTag";
			this.chkMetDeviceTag.Size = new System.Drawing.Size(552, 18);
			this.chkMetDeviceTag.TabIndex = 0;
			this.chkMetDeviceTag.Text = "TAG importieren";
			this.chkMetDeviceTag.Visible = false;
			// 
			// pictureArea
			// 
			this.pictureArea.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureArea.Location = new System.Drawing.Point(0, 0);
			this.pictureArea.Name = "pictureArea";
			this.pictureArea.Size = new System.Drawing.Size(592, 200);
			this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureArea.TabIndex = 3;
			this.pictureArea.TabStop = false;
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(12, 12);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(348, 36);
			this.labelInfo.TabIndex = 4;
			this.labelInfo.Text = "Mit \"Fertigstellen\" werden alle im DTM geänderten Daten ins Gerät übernommen.";
			this.labelInfo.Visible = false;
			// 
			// ImportControlOptions
			// 
			this.Name = "ImportControlOptions";
			this.panelPicture.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.panelPlics.ResumeLayout(false);
			this.panelMet.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// These values are the item ids used in sgPlicsParSel. Nothing (-1) matches the designer
		/// default CurrentValueId, which is the value when no item was added.
		/// </summary>
		private enum ParameterSelect
		{
			Nothing = -1,
			Kunden = 1,
			/// <summary>
			/// Spezial and Labor both set ImportSpecialParameters, and Labor also sets
			/// ImportLabParameters. Id 3 gives true/true, id 2 gives true/false, and id 1 or -1
			/// gives false/false.
			/// </summary>
			Spezial = 2,
			Labor = 3
		}

		/// <summary>
		/// Returns true in every case, so the wizard always moves on once ImportData has been
		/// called. The data is written inside validation, not on a later step.
		/// </summary>
		public override bool ValidatePage()
		{
			// NGL and BAF devices are read from the Met checkboxes. Every other type is read from
			// the Plics controls, so this branch must match the panel that the init code made
			// visible.
			ZalvarenSubDeviceId currSubId	= new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			if (currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx || currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Prad6x)
			{
				((ImportAssiNavigator)navigator).ImportOptions.ImportTag					= sgMetDeviceTag.CurrentValue;
				((ImportAssiNavigator)navigator).ImportOptions.ImportMstTag					= sgMetTags.CurrentValue;
				((ImportAssiNavigator)navigator).ImportOptions.ImportHostname				= sgMetAddress.CurrentValue;
			}
			else
			{
				((ImportAssiNavigator)navigator).ImportOptions.ImportFalseEcho				= sgPlicsStEcho.CurrentValue;
				((ImportAssiNavigator)navigator).ImportOptions.ImportTag					= sgPlicsTag.CurrentValue;
				((ImportAssiNavigator)navigator).ImportOptions.ImportSpecialParameters		= sgPlicsParSel.CurrentValueId == (int)ParameterSelect.Spezial || sgPlicsParSel.CurrentValueId == (int)ParameterSelect.Labor;
				((ImportAssiNavigator)navigator).ImportOptions.ImportLabParameters			= sgPlicsParSel.CurrentValueId == (int)ParameterSelect.Labor;
				((ImportAssiNavigator)navigator).ImportOptions.ImportAddress				= sgPlicsAddress.CurrentValue;
			}

			// Unlike the init methods, no cast is made here, so any DtmMethodsBase returned for
			// the namespace is used.
			DtmMethodsBase funcSet = DtmMethodsBase.GetFunctionsByNamespace ( arg.Context.FunctionNameSpace );

			((ImportAssiNavigator)navigator).ImportOptions.ImportModeSelection				= ((ImportAssiNavigator)navigator).ImportSelection;
			// An exception from ImportData leaves ValidatePage before the return, so true is
			// reached only after the import has finished.
			funcSet.ImportData ( ( ( ImportAssiNavigator ) navigator ).ImportData, arg, ( ( ImportAssiNavigator ) navigator ).ImportOptions );

			return true;
		}

		/// <summary>
		/// Always returns true. It shows panelMet, relabels the controls and trims the options by
		/// device type.
		/// </summary>
		bool initPageMET ()
		{
			this.sgNote.Visible											= false;

			panelMet.Visible											= true;
			// Both panels share this position, and only one of them is made visible per page.
			panelMet.Left												= 18;
			panelMet.Top												= 12;

			// These dictionary texts replace the German labels set by the designer.
			sgMetAddress.Label											= arg.Dictionary.Text ("6470");		// Adressdaten 
			sgMetTags.Label												= arg.Dictionary.Text ("dev1_sId_120531_084937");	// Messstellen-TAG importieren
			sgMetDeviceTag.Label										= arg.Dictionary.Text("dev1_sId_120531_084029");

			// This device type keeps only the device tag option.
			if (arg.Context.DeviceTypeId == "160820")
			{
				sgMetTags.Visible = false;
				sgMetAddress.Visible = false;
			}
			else
			{
				// The cast throws InvalidCastException if the namespace yields a different method
				// set.
				MetScanPrMethods funcSet									= (MetScanPrMethods)DtmMethodsBase.GetFunctionsByNamespace ( arg.Context.FunctionNameSpace );
				ZalvarenSubDeviceId currSubId	= new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

				// The address option stays disabled unless every condition below holds. It is then
				// enabled and pre-checked.
				sgMetAddress.Enabled										= false;
				// Met6xx, not PLICS mobile, not Modbus, with communication: the address box is
				// enabled and checked. Met6xx without communication keeps the box visible but
				// disabled and unchecked. Prad6x falls to the else branch.
				if(currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx && !funcSet.IsPlicsMobile(arg) && !funcSet.IsModbus(arg))
				{
					if(funcSet.IsCommunication(arg))
					{
						sgMetAddress.Enabled = true;
						sgMetAddress.CurrentValue = true;
					}
				}
				else
				{
					// The hidden boxes keep the designer value false, so ValidatePage writes false
					// for ImportMstTag and ImportHostname.
					sgMetTags.Visible = false;
					sgMetAddress.Visible = false;
				}
			}
			return true;
		}

		/// <summary>
		/// Always returns true. It shows panelPlics and sets each control from the device id and
		/// from variables in the navigator's ImportData.
		/// </summary>
		bool initPagePlics()
		{
			// These are the same variables that ValidatePage later hands to ImportData.
			InstanceVariables importVariables								= ((ImportAssiNavigator)navigator).ImportData;

			this.sgNote.Visible												= false;

			panelPlics.Visible												= true;
			panelPlics.Left													= 18;
			panelPlics.Top													= 12;

			sgPlicsStEcho.Label												= arg.Dictionary.Text ("4421");

			ZalvarenSubDeviceId currSubId	= new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
			// The P3 platform or the fmcw type gets the device tag text; all other types get the
			// measuring point tag text.
			if(arg.Context.Plattform == "P3" ||
				currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
				sgPlicsTag.Label											= arg.Dictionary.Text ("dev2_sId_107");		// Geräte-Tag
			else
				sgPlicsTag.Label											= arg.Dictionary.Text ("4404");		// Messstellen-Tag

			string sParSel													= arg.Dictionary.Text ("1500");		// Parameterauswahl
			string sAdvPar													= arg.Dictionary.Text ("4406");		// Erweiterte PlicsX-Parameter
			string sSpecialService											= arg.Dictionary.Text ("4407");		// Support-Funktionen

			bool bAdvPar, bAdvParSpecial, bParLabor;
			bAdvPar = bAdvParSpecial = bParLabor = false;

			sgNote.Label													= arg.Dictionary.Text ("dev1_sId_599");
			sgPlicsParSel.Label												= arg.Dictionary.Text ("dev2_sId_341");		// Bitte wählen Sie den Datensatz
			sgPlicsAddress.Label											= arg.Dictionary.Text ("dev2_sId_389");		// Geräteadresse importieren
			// The echo memory option is shown only for puls and son types. Hidden, it stays false,
			// so ImportFalseEcho is false.
			if(currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls ||
				currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son)
				sgPlicsStEcho.Visible										= true;
			else
				sgPlicsStEcho.Visible										= false;

			// Collects the service and lock flags of the imported data. It only matters for a
			// Normal user's access to the special set.
			bool bIsLocked													= false;
			if(currSubId.Plattform == "P2")
			{
				// For P2 puls either service flag locks; for P2 son only ServiceFlag does.
				if(currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
					if(importVariables.GetVariable("ServiceFlag").ValueInt != 0 ||
						importVariables.GetVariable("ServiceFlagRd").ValueInt != 0)
						bIsLocked	= true;
				
				if(currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son)
					if(importVariables.GetVariable("ServiceFlag").ValueInt != 0)
						bIsLocked	= true;
			}
			
			if(currSubId.Plattform == "P3")
			{
				// The cast throws InvalidCastException if the namespace yields another method set.
				P3Functions functions											= (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

				// The device's answer only sets the starting state; the source platform check
				// below can still disable the box.
				sgPlicsStEcho.Enabled											= functions.EchoCurveStorageAvailable(arg);

				if (importVariables.GetVariable("SubDeviceType") != null)
				{
					// The echo memory import stays enabled only when the source data also comes
					// from a P3 device.
					ZalvarenSubDeviceId refSubId										= new ZalvarenSubDeviceId (importVariables.GetVariable("SubDeviceType").ValueStr);
					if(refSubId.Plattform != "P3")
						sgPlicsStEcho.Enabled										= false;
				}

				if(currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
					if (importVariables.GetVariable("ApplicationLocked") != null && importVariables.GetVariable("ApplicationLocked").ValueInt != 0)
						bIsLocked												= true;
			}

			bParLabor = false;
			// Only these four measuring types get the parameter dropdown; any other type hides it.
			if (currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls ||
				currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son ||
				currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex ||
				currSubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
			{
				bAdvPar												= true;
				bAdvParSpecial										= true;
				// A customer user is offered the special parameter set only when the imported data
				// carries a lock or service flag. Any other user always gets it.
				if(arg.Context.DtmUser == DtmContext.DtmUsers.Normal)
					bAdvParSpecial									= bIsLocked;
				else
					bAdvParSpecial									= true;
			}
			else
			{
				bAdvPar												= false;
				bAdvParSpecial										= false;
			}

			// This P3 check with a P2 source runs after the user check, so it overrides
			// bAdvParSpecial even for non-Normal users.
			if(currSubId.Plattform == "P3" && importVariables.GetVariable("SubDeviceType") != null)
			{
				ZalvarenSubDeviceId refSubId										= new ZalvarenSubDeviceId (importVariables.GetVariable("SubDeviceType").ValueStr);

				// P2 data imported into a P3 device never offers the special set. The note appears
				// only when that P2 data has a service flag set.
				if(refSubId.Plattform == "P2")
				{
					bAdvParSpecial												= false;

					if(importVariables.GetVariable("ServiceFlag").ValueInt != 0 ||
						importVariables.GetVariable("ServiceFlagRd").ValueInt != 0)
						sgNote.Visible											= true;
				}
			}

			// Example: a puls device and a Normal user without flags gets only the Kunden item. A
			// non-Normal user also gets Spezial. Any other type hides the list, leaving id -1, so
			// both flags are false.
			if(bAdvPar  || bAdvParSpecial || bParLabor)
			{
				if(bAdvPar)
				{
					// The literal 1 is the same id as ParameterSelect.Kunden, which ValidatePage
					// treats as importing neither special nor lab parameters.
					sgPlicsParSel.Add(1, sParSel);
					// Preselecting Kunden means ValidatePage writes false/false unless the user
					// picks another item.
					sgPlicsParSel.CurrentValueId							= (int)ParameterSelect.Kunden;
				}

				if(bAdvParSpecial)
					sgPlicsParSel.Add((int)ParameterSelect.Spezial, sAdvPar);

				if(bParLabor)
					sgPlicsParSel.Add((int)ParameterSelect.Labor, sSpecialService);
			}
			else
				sgPlicsParSel.Visible = false;

			// The checkbox is disabled and unchecked, so ValidatePage reports ImportTag as false
			// for IO bus devices.
			if(currSubId.BusType == ZalvarenSubDeviceId.BusTypes.IO)
			{
				// Disabled as well as unchecked, so the user cannot turn the tag import back on
				// for IO devices.
				sgPlicsTag.Enabled											= false;
				sgPlicsTag.CurrentValue = false;
			}

			// Nur für P3HART Geräte, alle andere auf false setzen (aus-graphen)
			if(currSubId.Plattform == "P3" && currSubId.IsHartDevice())
				sgPlicsAddress.Visible										= true;
			else
			{
				// The address option is unchecked as well as hidden, so ImportAddress is false for
				// everything except P3 HART devices.
				sgPlicsAddress.Enabled										= false;
				sgPlicsAddress.CurrentValue = false;
				sgPlicsAddress.Visible = false;
			}

			// Callers get true on every path through this method.
			return true;
		}
	}
}
