/*
 * A setup assistant page where the user picks medium type, application and medium properties and
 * enters dielectric, distance and pipe values, each control bound to a named instance variable.
 * initPage fills the labels, stacks the controls, binds them, refreshes them through
 * UpdateControls, and can start a background upload of the page's parameters. Each edit passes its
 * value on through the control's OnValueChanged and sets downloadRequired. Most dropdown edits
 * also rerun UpdateControls, which refreshes values, visibility, layout and the picture. When the
 * page is left, ValidatePage corrects the output mapping for the bus type, StartAsynchronousAction
 * sends the data, and CallbackMessage handles the job results.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  /// <summary>
  /// arg, navigator, viewSettings, onAction and the panels and progress bar used here are not
  /// declared in this class, so they come from AssistentPageBase.
  /// </summary>
  public class ApplicationPage : AssistentPageBase
  {
    internal static int marginLeft = 30;

    /// <summary>
    /// Set by every edit and by the corrections in ValidatePage. StartAsynchronousAction sends data
    /// only while it is set.
    /// </summary>
    private bool downloadRequired = false;

    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent sgDropdownListType;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent sgDropdownListInterfaceGas;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent sgDropdownListOberesMedium;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxDiValue;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxDistTrennschicht;
    private PictureBox pictureBoxApp;
    private sgLabel sgLabelHeader;
    private System.ComponentModel.IContainer components;


    /// <summary>
    /// Created in initPage. ValidatePage, UpdateControls, StartAsynchronousAction and the callbacks
    /// dereference it, so they depend on initPage having run first.
    /// </summary>
    private ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions func = null;
    /// <summary>
    /// Replaced with a freshly initialized generator on every showInfo call; nothing else reads it.
    /// </summary>
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen = null;
    private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteApp;
    private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteGasPhase;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent sgDropdownListAppLiquids;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent sgDropdownListAppSolids;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent sgDropdownListMediumLiquids;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent sgDropdownListMediumSolids;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextBoxErMedium;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent sgTextPipeDiameter;
    private ZALVAREN.EddDtmSuite.sgControls.sgNote sgNoteLocked;
    /// <summary>
    /// Created in initPage; doHelp reads its help file and navigator, so help requests before
    /// initPage would find it null.
    /// </summary>
    protected HelpProvider hp;


    /// <summary> 
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Komponenten-Designer generierter Code
    /// <summary>
    /// Builds only the designer controls with their default texts and positions; dictionary labels,
    /// layout and variable bindings are applied later in initPage.
    /// </summary>
    public ApplicationPage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ApplicationPage));
      this.sgDropdownListType = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
      this.sgDropdownListOberesMedium = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
      this.sgDropdownListMediumLiquids = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
      this.sgTextBoxDiValue = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
      this.sgDropdownListInterfaceGas = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
      this.sgTextBoxDistTrennschicht = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
      this.sgDropdownListAppLiquids = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
      this.pictureBoxApp = new System.Windows.Forms.PictureBox();
      this.sgLabelHeader = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
      this.sgNoteApp = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
      this.sgNoteGasPhase = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
      this.sgDropdownListAppSolids = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
      this.sgDropdownListMediumSolids = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgDropdownListAssistent();
      this.sgTextBoxErMedium = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
      this.sgTextPipeDiameter = new ZALVAREN.EddDtmSuite.Runtime.GUI.Util.sgTextBoxAssistent();
      this.sgNoteLocked = new ZALVAREN.EddDtmSuite.sgControls.sgNote();
      this.panelPicture.SuspendLayout();
      this.panelHeader.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelPicture
      // 
      this.panelPicture.Controls.Add(this.sgNoteLocked);
      this.panelPicture.Controls.Add(this.sgTextPipeDiameter);
      this.panelPicture.Controls.Add(this.sgNoteGasPhase);
      this.panelPicture.Controls.Add(this.sgNoteApp);
      this.panelPicture.Controls.Add(this.sgLabelHeader);
      this.panelPicture.Controls.Add(this.pictureBoxApp);
      this.panelPicture.Controls.Add(this.sgDropdownListAppLiquids);
      this.panelPicture.Controls.Add(this.sgTextBoxDistTrennschicht);
      this.panelPicture.Controls.Add(this.sgTextBoxDiValue);
      this.panelPicture.Controls.Add(this.sgDropdownListMediumLiquids);
      this.panelPicture.Controls.Add(this.sgDropdownListOberesMedium);
      this.panelPicture.Controls.Add(this.sgDropdownListType);
      this.panelPicture.Controls.Add(this.sgDropdownListAppSolids);
      this.panelPicture.Controls.Add(this.sgDropdownListMediumSolids);
      this.panelPicture.Controls.Add(this.sgDropdownListInterfaceGas);
      this.panelPicture.Controls.Add(this.sgTextBoxErMedium);
      this.panelPicture.Name = "panelPicture";
      this.panelPicture.Size = new System.Drawing.Size(872, 576);
      this.panelPicture.Controls.SetChildIndex(this.sgTextBoxErMedium, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgDropdownListInterfaceGas, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgDropdownListMediumSolids, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgDropdownListAppSolids, 0);
      this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgDropdownListType, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgDropdownListOberesMedium, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgDropdownListMediumLiquids, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgTextBoxDiValue, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgTextBoxDistTrennschicht, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgDropdownListAppLiquids, 0);
      this.panelPicture.Controls.SetChildIndex(this.pictureBoxApp, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgLabelHeader, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgNoteApp, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgNoteGasPhase, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgTextPipeDiameter, 0);
      this.panelPicture.Controls.SetChildIndex(this.sgNoteLocked, 0);
      // 
      // panelEdit
      // 
      this.panelEdit.Location = new System.Drawing.Point(0, 608);
      this.panelEdit.Name = "panelEdit";
      this.panelEdit.Size = new System.Drawing.Size(872, 16);
      // 
      // panelHeader
      // 
      this.panelHeader.Name = "panelHeader";
      this.panelHeader.Size = new System.Drawing.Size(872, 32);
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
      this.vvoProgressBar1.Size = new System.Drawing.Size(872, 36);
      // 
      // sgDropdownListType
      // 
      this.sgDropdownListType.CurrentValue = null;
      this.sgDropdownListType.CurrentValueId = -1;
      this.sgDropdownListType.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
      this.sgDropdownListType.HelpLink = null;
      this.sgDropdownListType.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgDropdownListType.Label = "Mediumtyp";
      this.sgDropdownListType.Location = new System.Drawing.Point(8, 160);
      this.sgDropdownListType.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgDropdownListType.MeasValueStatusSymbolInfo = "";
      this.sgDropdownListType.Name = "sgDropdownListType";
      this.sgDropdownListType.Size = new System.Drawing.Size(616, 24);
      this.sgDropdownListType.Sorted = false;
      this.sgDropdownListType.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgDropdownListType.TabIndex = 3;
      this.sgDropdownListType.ToolTip = null;
      this.sgDropdownListType.ToolTipStatus = null;
      this.sgDropdownListType.ValueChanged += new System.EventHandler(this.sgDropdownListType_ValueChanged);
      // 
      // sgDropdownListOberesMedium
      // 
      this.sgDropdownListOberesMedium.CurrentValue = null;
      this.sgDropdownListOberesMedium.CurrentValueId = -1;
      this.sgDropdownListOberesMedium.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
      this.sgDropdownListOberesMedium.HelpLink = null;
      this.sgDropdownListOberesMedium.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgDropdownListOberesMedium.Label = "Eigenschaften oberes Medium";
      this.sgDropdownListOberesMedium.Location = new System.Drawing.Point(8, 448);
      this.sgDropdownListOberesMedium.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgDropdownListOberesMedium.MeasValueStatusSymbolInfo = "";
      this.sgDropdownListOberesMedium.Name = "sgDropdownListOberesMedium";
      this.sgDropdownListOberesMedium.Size = new System.Drawing.Size(616, 24);
      this.sgDropdownListOberesMedium.Sorted = false;
      this.sgDropdownListOberesMedium.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgDropdownListOberesMedium.TabIndex = 5;
      this.sgDropdownListOberesMedium.ToolTip = null;
      this.sgDropdownListOberesMedium.ToolTipStatus = null;
      this.sgDropdownListOberesMedium.ValueChanged += new System.EventHandler(this.sgDropdownListOberesMedium_ValueChanged);
      // 
      // sgDropdownListMediumLiquids
      // 
      this.sgDropdownListMediumLiquids.CurrentValue = null;
      this.sgDropdownListMediumLiquids.CurrentValueId = -1;
      this.sgDropdownListMediumLiquids.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
      this.sgDropdownListMediumLiquids.HelpLink = null;
      this.sgDropdownListMediumLiquids.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgDropdownListMediumLiquids.Label = "Mediumeigenschaften";
      this.sgDropdownListMediumLiquids.Location = new System.Drawing.Point(8, 328);
      this.sgDropdownListMediumLiquids.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgDropdownListMediumLiquids.MeasValueStatusSymbolInfo = "";
      this.sgDropdownListMediumLiquids.Name = "sgDropdownListMediumLiquids";
      this.sgDropdownListMediumLiquids.Size = new System.Drawing.Size(616, 24);
      this.sgDropdownListMediumLiquids.Sorted = false;
      this.sgDropdownListMediumLiquids.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgDropdownListMediumLiquids.TabIndex = 8;
      this.sgDropdownListMediumLiquids.ToolTip = null;
      this.sgDropdownListMediumLiquids.ToolTipStatus = null;
      this.sgDropdownListMediumLiquids.ValueChanged += new System.EventHandler(this.sgDropdownListMediumLiquids_ValueChanged);
      // 
      // sgTextBoxDiValue
      // 
      this.sgTextBoxDiValue.CurrentUnit = "";
      this.sgTextBoxDiValue.CurrentValue = null;
      this.sgTextBoxDiValue.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
      this.sgTextBoxDiValue.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
      this.sgTextBoxDiValue.FormatInfo = 0;
      this.sgTextBoxDiValue.HelpLink = "ch03s11.html";
      this.sgTextBoxDiValue.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
      this.sgTextBoxDiValue.Label = "Dielektrizitätszahl oberes Medium";
      this.sgTextBoxDiValue.Location = new System.Drawing.Point(8, 480);
      this.sgTextBoxDiValue.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgTextBoxDiValue.MeasValueStatusSymbolInfo = "";
      this.sgTextBoxDiValue.Name = "sgTextBoxDiValue";
      this.sgTextBoxDiValue.Readonly = false;
      this.sgTextBoxDiValue.Size = new System.Drawing.Size(616, 24);
      this.sgTextBoxDiValue.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgTextBoxDiValue.TabIndex = 12;
      this.sgTextBoxDiValue.ToolTip = null;
      this.sgTextBoxDiValue.ToolTipStatus = null;
      this.sgTextBoxDiValue.ValueForeColor = System.Drawing.SystemColors.ControlText;
      this.sgTextBoxDiValue.ValueChanged += new System.EventHandler(this.sgTextBoxDiValue_ValueChanged);
      // 
      // sgDropdownListInterfaceGas
      // 
      this.sgDropdownListInterfaceGas.CurrentValue = null;
      this.sgDropdownListInterfaceGas.CurrentValueId = -1;
      this.sgDropdownListInterfaceGas.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
      this.sgDropdownListInterfaceGas.HelpLink = null;
      this.sgDropdownListInterfaceGas.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgDropdownListInterfaceGas.Label = "Überlagerte Gasphase";
      this.sgDropdownListInterfaceGas.Location = new System.Drawing.Point(8, 360);
      this.sgDropdownListInterfaceGas.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgDropdownListInterfaceGas.MeasValueStatusSymbolInfo = "";
      this.sgDropdownListInterfaceGas.Name = "sgDropdownListInterfaceGas";
      this.sgDropdownListInterfaceGas.Size = new System.Drawing.Size(616, 24);
      this.sgDropdownListInterfaceGas.Sorted = false;
      this.sgDropdownListInterfaceGas.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgDropdownListInterfaceGas.TabIndex = 13;
      this.sgDropdownListInterfaceGas.ToolTip = null;
      this.sgDropdownListInterfaceGas.ToolTipStatus = null;
      this.sgDropdownListInterfaceGas.ValueChanged += new System.EventHandler(this.sgDropdownListInterfaceGas_ValueChanged);
      // 
      // sgTextBoxDistTrennschicht
      // 
      this.sgTextBoxDistTrennschicht.CurrentUnit = "m";
      this.sgTextBoxDistTrennschicht.CurrentValue = "";
      this.sgTextBoxDistTrennschicht.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
      this.sgTextBoxDistTrennschicht.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
      this.sgTextBoxDistTrennschicht.FormatInfo = 0;
      this.sgTextBoxDistTrennschicht.HelpLink = null;
      this.sgTextBoxDistTrennschicht.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
      this.sgTextBoxDistTrennschicht.Label = "Distanz zur Trennschicht";
      this.sgTextBoxDistTrennschicht.Location = new System.Drawing.Point(8, 512);
      this.sgTextBoxDistTrennschicht.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgTextBoxDistTrennschicht.MeasValueStatusSymbolInfo = "";
      this.sgTextBoxDistTrennschicht.Name = "sgTextBoxDistTrennschicht";
      this.sgTextBoxDistTrennschicht.Readonly = false;
      this.sgTextBoxDistTrennschicht.Size = new System.Drawing.Size(616, 24);
      this.sgTextBoxDistTrennschicht.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgTextBoxDistTrennschicht.TabIndex = 14;
      this.sgTextBoxDistTrennschicht.ToolTip = null;
      this.sgTextBoxDistTrennschicht.ToolTipStatus = null;
      this.sgTextBoxDistTrennschicht.ValueForeColor = System.Drawing.SystemColors.ControlText;
      this.sgTextBoxDistTrennschicht.ValueChanged += new System.EventHandler(this.sgTextBoxDistTrennschicht_ValueChanged);
      // 
      // sgDropdownListAppLiquids
      // 
      this.sgDropdownListAppLiquids.CurrentValue = null;
      this.sgDropdownListAppLiquids.CurrentValueId = -1;
      this.sgDropdownListAppLiquids.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
      this.sgDropdownListAppLiquids.HelpLink = null;
      this.sgDropdownListAppLiquids.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgDropdownListAppLiquids.Label = "Anwendung";
      this.sgDropdownListAppLiquids.Location = new System.Drawing.Point(8, 192);
      this.sgDropdownListAppLiquids.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgDropdownListAppLiquids.MeasValueStatusSymbolInfo = "";
      this.sgDropdownListAppLiquids.Name = "sgDropdownListAppLiquids";
      this.sgDropdownListAppLiquids.Size = new System.Drawing.Size(616, 24);
      this.sgDropdownListAppLiquids.Sorted = false;
      this.sgDropdownListAppLiquids.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgDropdownListAppLiquids.TabIndex = 15;
      this.sgDropdownListAppLiquids.ToolTip = null;
      this.sgDropdownListAppLiquids.ToolTipStatus = null;
      this.sgDropdownListAppLiquids.ValueChanged += new System.EventHandler(this.sgDropdownListAppLiquids_ValueChanged);
      // 
      // pictureBoxApp
      // 
      this.pictureBoxApp.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxApp.Image")));
      this.pictureBoxApp.Location = new System.Drawing.Point(608, 104);
      this.pictureBoxApp.Name = "pictureBoxApp";
      this.pictureBoxApp.Size = new System.Drawing.Size(232, 192);
      this.pictureBoxApp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pictureBoxApp.TabIndex = 16;
      this.pictureBoxApp.TabStop = false;
      // 
      // sgLabelHeader
      // 
      this.sgLabelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.sgLabelHeader.HelpLink = null;
      this.sgLabelHeader.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
      this.sgLabelHeader.Label = "Anwendung";
      this.sgLabelHeader.Location = new System.Drawing.Point(8, 56);
      this.sgLabelHeader.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgLabelHeader.MeasValueStatusSymbolInfo = "";
      this.sgLabelHeader.Name = "sgLabelHeader";
      this.sgLabelHeader.Size = new System.Drawing.Size(552, 24);
      this.sgLabelHeader.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgLabelHeader.TabIndex = 29;
      this.sgLabelHeader.ToolTip = null;
      this.sgLabelHeader.ToolTipStatus = null;
      // 
      // sgNoteApp
      // 
      this.sgNoteApp.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
      this.sgNoteApp.HelpLink = null;
      this.sgNoteApp.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
      this.sgNoteApp.Label = "Die Flüssigkeitsmessung bezieht sich auf die Flüssigkeitsoberfläche,....";
      this.sgNoteApp.Location = new System.Drawing.Point(8, 224);
      this.sgNoteApp.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgNoteApp.MeasValueStatusSymbolInfo = "";
      this.sgNoteApp.Name = "sgNoteApp";
      this.sgNoteApp.Size = new System.Drawing.Size(624, 96);
      this.sgNoteApp.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgNoteApp.TabIndex = 34;
      this.sgNoteApp.ToolTip = null;
      this.sgNoteApp.ToolTipStatus = null;
      // 
      // sgNoteGasPhase
      // 
      this.sgNoteGasPhase.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
      this.sgNoteGasPhase.HelpLink = null;
      this.sgNoteGasPhase.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
      this.sgNoteGasPhase.Label = "Steht die obere Flüssigkeit am Prozessanschluss des Gerätes stetig an,";
      this.sgNoteGasPhase.Location = new System.Drawing.Point(8, 392);
      this.sgNoteGasPhase.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgNoteGasPhase.MeasValueStatusSymbolInfo = "";
      this.sgNoteGasPhase.Name = "sgNoteGasPhase";
      this.sgNoteGasPhase.Size = new System.Drawing.Size(616, 48);
      this.sgNoteGasPhase.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgNoteGasPhase.TabIndex = 35;
      this.sgNoteGasPhase.ToolTip = null;
      this.sgNoteGasPhase.ToolTipStatus = null;
      // 
      // sgDropdownListAppSolids
      // 
      this.sgDropdownListAppSolids.CurrentValue = null;
      this.sgDropdownListAppSolids.CurrentValueId = -1;
      this.sgDropdownListAppSolids.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
      this.sgDropdownListAppSolids.HelpLink = null;
      this.sgDropdownListAppSolids.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgDropdownListAppSolids.Label = "Anwendung";
      this.sgDropdownListAppSolids.Location = new System.Drawing.Point(8, 192);
      this.sgDropdownListAppSolids.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgDropdownListAppSolids.MeasValueStatusSymbolInfo = "";
      this.sgDropdownListAppSolids.Name = "sgDropdownListAppSolids";
      this.sgDropdownListAppSolids.Size = new System.Drawing.Size(616, 24);
      this.sgDropdownListAppSolids.Sorted = false;
      this.sgDropdownListAppSolids.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgDropdownListAppSolids.TabIndex = 36;
      this.sgDropdownListAppSolids.ToolTip = null;
      this.sgDropdownListAppSolids.ToolTipStatus = null;
      this.sgDropdownListAppSolids.ValueChanged += new System.EventHandler(this.sgDropdownListAppSolids_ValueChanged);
      // 
      // sgDropdownListMediumSolids
      // 
      this.sgDropdownListMediumSolids.CurrentValue = null;
      this.sgDropdownListMediumSolids.CurrentValueId = -1;
      this.sgDropdownListMediumSolids.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
      this.sgDropdownListMediumSolids.HelpLink = null;
      this.sgDropdownListMediumSolids.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgDropdownListMediumSolids.Label = "Mediumeigenschaften";
      this.sgDropdownListMediumSolids.Location = new System.Drawing.Point(8, 328);
      this.sgDropdownListMediumSolids.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgDropdownListMediumSolids.MeasValueStatusSymbolInfo = "";
      this.sgDropdownListMediumSolids.Name = "sgDropdownListMediumSolids";
      this.sgDropdownListMediumSolids.Size = new System.Drawing.Size(616, 24);
      this.sgDropdownListMediumSolids.Sorted = false;
      this.sgDropdownListMediumSolids.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgDropdownListMediumSolids.TabIndex = 37;
      this.sgDropdownListMediumSolids.ToolTip = null;
      this.sgDropdownListMediumSolids.ToolTipStatus = null;
      this.sgDropdownListMediumSolids.ValueChanged += new System.EventHandler(this.sgDropdownListMediumSolids_ValueChanged);
      // 
      // sgTextBoxErMedium
      // 
      this.sgTextBoxErMedium.CurrentUnit = "";
      this.sgTextBoxErMedium.CurrentValue = null;
      this.sgTextBoxErMedium.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
      this.sgTextBoxErMedium.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
      this.sgTextBoxErMedium.FormatInfo = 0;
      this.sgTextBoxErMedium.HelpLink = "ch03s11.html";
      this.sgTextBoxErMedium.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgTextBoxErMedium.Label = "Dielektrizitätszahl oberes Medium";
      this.sgTextBoxErMedium.Location = new System.Drawing.Point(8, 360);
      this.sgTextBoxErMedium.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgTextBoxErMedium.MeasValueStatusSymbolInfo = "";
      this.sgTextBoxErMedium.Name = "sgTextBoxErMedium";
      this.sgTextBoxErMedium.Readonly = false;
      this.sgTextBoxErMedium.Size = new System.Drawing.Size(616, 24);
      this.sgTextBoxErMedium.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgTextBoxErMedium.TabIndex = 38;
      this.sgTextBoxErMedium.ToolTip = null;
      this.sgTextBoxErMedium.ToolTipStatus = null;
      this.sgTextBoxErMedium.ValueForeColor = System.Drawing.SystemColors.ControlText;
      this.sgTextBoxErMedium.ValueChanged += new System.EventHandler(this.sgTextBoxErMedium_ValueChanged);
      // 
      // sgTextPipeDiameter
      // 
      this.sgTextPipeDiameter.CurrentUnit = "m";
      this.sgTextPipeDiameter.CurrentValue = "";
      this.sgTextPipeDiameter.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
      this.sgTextPipeDiameter.Format = ZALVAREN.EddDtmSuite.sgControls.Format.None;
      this.sgTextPipeDiameter.FormatInfo = 0;
      this.sgTextPipeDiameter.HelpLink = null;
      this.sgTextPipeDiameter.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgTextPipeDiameter.Label = "Rohrinnendurchmesser";
      this.sgTextPipeDiameter.Location = new System.Drawing.Point(8, 544);
      this.sgTextPipeDiameter.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgTextPipeDiameter.MeasValueStatusSymbolInfo = "";
      this.sgTextPipeDiameter.Name = "sgTextPipeDiameter";
      this.sgTextPipeDiameter.Readonly = false;
      this.sgTextPipeDiameter.Size = new System.Drawing.Size(616, 24);
      this.sgTextPipeDiameter.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgTextPipeDiameter.TabIndex = 39;
      this.sgTextPipeDiameter.ToolTip = null;
      this.sgTextPipeDiameter.ToolTipStatus = null;
      this.sgTextPipeDiameter.ValueForeColor = System.Drawing.SystemColors.ControlText;
      this.sgTextPipeDiameter.ValueChanged += new System.EventHandler(this.sgTextPipeDiameter_ValueChanged);
      // 
      // sgNoteLocked
      // 
      this.sgNoteLocked.ErrorTypes = ZALVAREN.EddDtmSuite.sgControls.ErrorType.None;
      this.sgNoteLocked.HelpLink = null;
      this.sgNoteLocked.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Right;
      this.sgNoteLocked.Label = "Es wurden Einstellungen in den Spezialparametern vorgenommen. ... ";
      this.sgNoteLocked.Location = new System.Drawing.Point(8, 96);
      this.sgNoteLocked.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgNoteLocked.MeasValueStatusSymbolInfo = "";
      this.sgNoteLocked.Name = "sgNoteLocked";
      this.sgNoteLocked.Size = new System.Drawing.Size(624, 56);
      this.sgNoteLocked.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgNoteLocked.TabIndex = 40;
      this.sgNoteLocked.ToolTip = null;
      this.sgNoteLocked.ToolTipStatus = null;
      // 
      // ApplicationPage
      // 
      this.BackColor = System.Drawing.Color.White;
      this.Name = "ApplicationPage";
      this.Size = new System.Drawing.Size(872, 624);
      this.Resize += new System.EventHandler(this.ApplicationPage_Resize);
      this.panelPicture.ResumeLayout(false);
      this.panelHeader.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion


    /// <summary>
    /// Maps the outputs to measured values that suit the chosen application before the page is
    /// left. It always returns true and releases the forward step, so it corrects values rather
    /// than rejecting the page. Every corrected variable is marked Changed and sets
    /// downloadRequired, so StartAsynchronousAction sends it.
    /// </summary>
    public override bool ValidatePage()
    {
      // The bus type decides which output variables are corrected: profile channels and scales for
      // pb, nothing for ff, and PV/SV codes with analog ranges for every other bus type.
      ZalvarenSubDeviceId sDevice = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);

      switch (sDevice.BusType)
      {
        case ZalvarenSubDeviceId.BusTypes.pb:
          // If any of the three selections is not AsRead, the application was edited since the
          // last read. The channel assignment and both 0..100 scales are then rebuilt from scratch
          // for the current application.
          if (arg.Variables.GetVariable("ApplicationTypeLiquids").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
              arg.Variables.GetVariable("ApplicationTypeSolids").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
              arg.Variables.GetVariable("MediumType").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
          {
            // The channel pair depends only on the application. An interface application gives FB1
            // 520 and FB2 264, any other gives FB1 264 and FB2 314. FB3 keeps its value in this
            // branch.
            if (func.IsInterfaceApp(arg))
            {
              arg.Variables.GetVariable("PA_FB1_Channel_Data").ValueInt = 520;
              arg.Variables.GetVariable("PA_FB2_Channel_Data").ValueInt = 264;
            }
            else
            {
              arg.Variables.GetVariable("PA_FB1_Channel_Data").ValueInt = 264;
              arg.Variables.GetVariable("PA_FB2_Channel_Data").ValueInt = 314;
            }
            // Value and status are written as separate calls on the same variable, so both must be
            // set for a correction to count as modified.
            arg.Variables.GetVariable("PA_FB1_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            arg.Variables.GetVariable("PA_FB2_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;

            // Both function blocks get the same 0..100 scale regardless of the application chosen
            // above.
            arg.Variables.GetVariable("PA_FB1_PVscale_HiScale").ValueInt = 100;
            arg.Variables.GetVariable("PA_FB1_PVscale_LoScale").ValueInt = 0;
            arg.Variables.GetVariable("PA_FB2_PVscale_HiScale").ValueInt = 100;
            arg.Variables.GetVariable("PA_FB2_PVscale_LoScale").ValueInt = 0;
            arg.Variables.GetVariable("PA_FB1_PVscale_HiScale").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            arg.Variables.GetVariable("PA_FB1_PVscale_LoScale").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            arg.Variables.GetVariable("PA_FB2_PVscale_HiScale").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
            arg.Variables.GetVariable("PA_FB2_PVscale_LoScale").Status = InstanceVariables.InstanceDataStatusTypes.validModified;

            downloadRequired = true;
          }
          else
          {
            // Nothing was edited, so only channel values that contradict the current application
            // are replaced and all others are kept. Without an interface application, any channel
            // in 500..574 goes back to 264, 314 and 272 for FB1, FB2 and FB3.
            if (!func.IsInterfaceApp(arg))
            {
              // The range is inclusive, so 500 and 574 are replaced while 499 and 575 are kept.
              // Each block is checked on its own, so one, two or all three channels may change in
              // one pass.
              if ((arg.Variables.GetVariable("PA_FB1_Channel_Data").ValueInt >= 500) && (arg.Variables.GetVariable("PA_FB1_Channel_Data").ValueInt <= 574))
              {
                arg.Variables.GetVariable("PA_FB1_Channel_Data").ValueInt = 264;
                arg.Variables.GetVariable("PA_FB1_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }
              if ((arg.Variables.GetVariable("PA_FB2_Channel_Data").ValueInt >= 500) && (arg.Variables.GetVariable("PA_FB2_Channel_Data").ValueInt <= 574))
              {
                arg.Variables.GetVariable("PA_FB2_Channel_Data").ValueInt = 314;
                arg.Variables.GetVariable("PA_FB2_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }
              if ((arg.Variables.GetVariable("PA_FB3_Channel_Data").ValueInt >= 500) && (arg.Variables.GetVariable("PA_FB3_Channel_Data").ValueInt <= 574))
              {
                arg.Variables.GetVariable("PA_FB3_Channel_Data").ValueInt = 272;
                arg.Variables.GetVariable("PA_FB3_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }

            }
            else
            {
              // With an interface application, a channel set to 312 is replaced per block with
              // 520, 264 and 272.
              if (arg.Variables.GetVariable("PA_FB1_Channel_Data").ValueInt == 312)
              {
                // Only the exact value 312 is replaced; a neighbouring value such as 313 stays as
                // read.
                arg.Variables.GetVariable("PA_FB1_Channel_Data").ValueInt = 520;
                arg.Variables.GetVariable("PA_FB1_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }
              if (arg.Variables.GetVariable("PA_FB2_Channel_Data").ValueInt == 312)
              {
                arg.Variables.GetVariable("PA_FB2_Channel_Data").ValueInt = 264;
                arg.Variables.GetVariable("PA_FB2_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }
              if (arg.Variables.GetVariable("PA_FB3_Channel_Data").ValueInt == 312)
              {
                arg.Variables.GetVariable("PA_FB3_Channel_Data").ValueInt = 272;
                arg.Variables.GetVariable("PA_FB3_Channel_Data").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }
            }
          }
          break;
        // Nothing is remapped for this bus type, and downloadRequired stays as the edits left it.
        case ZalvarenSubDeviceId.BusTypes.ff:
          // Leaves this case without touching any variable, so the method goes straight to
          // releasing forward navigation.
          break;
        default:
          // Same rule as the PA branch, expressed through the PV/SV device variable codes and the
          // analog channel ranges.
          if (arg.Variables.GetVariable("ApplicationTypeLiquids").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
              arg.Variables.GetVariable("ApplicationTypeSolids").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded ||
              arg.Variables.GetVariable("MediumType").Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
          {
            // Interface application: PV code 8, SV code 2, and channel 1 range 0..100.
            if (func.IsInterfaceApp(arg))
            {
              arg.Variables.GetVariable("DeviceVariableCodeForPV").ValueInt = 8;
              arg.Variables.GetVariable("DeviceVariableCodeForPV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              arg.Variables.GetVariable("DeviceVariableCodeForSV").ValueInt = 2;
              arg.Variables.GetVariable("DeviceVariableCodeForSV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").ValueInt = 0;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").ValueInt = 100;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              // While the second current output is hidden, the channel 2 range is left as it was,
              // although the SV code above is still rewritten.
              if (func.CurrentOutput2Visible(arg))
              {
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").ValueInt = 0;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").ValueInt = 100;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              }

              downloadRequired = true;
            }
            else
            {
              // Any other application: PV code 2, SV code 0, and channel 1 range 0..100.
              arg.Variables.GetVariable("DeviceVariableCodeForPV").ValueInt = 2;
              arg.Variables.GetVariable("DeviceVariableCodeForPV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              arg.Variables.GetVariable("DeviceVariableCodeForSV").ValueInt = 0;
              arg.Variables.GetVariable("DeviceVariableCodeForSV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").ValueInt = 0;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").ValueInt = 100;
              arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              // Without an interface application, the range of channel 2 follows the level
              // adjustment. For example, physical values 0.5 and 4.5 become a channel 2 range of
              // 0.5..4.5. The interface branch above uses a fixed 0..100 instead.
              if (func.CurrentOutput2Visible(arg))
              {
                // Channel 2 is copied as doubles from the level adjustment, whereas channel 1
                // above is written as integers.
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").ValueDbl = arg.Variables.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").ValueDbl = arg.Variables.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
              }
              downloadRequired = true;
            }
          }
          else
          {
            // Without an interface application, a PV or SV code in 6..12 is reset together with
            // its channel range: PV to 2, SV to 0. Codes outside that set are left as they are.
            if (!func.IsInterfaceApp(arg))
            {
              // No default case, so codes 0..5 and any code of 13 or more leave PV and the channel
              // 1 range untouched.
              switch (arg.Variables.GetVariable("DeviceVariableCodeForPV").ValueInt)
              {
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                  arg.Variables.GetVariable("DeviceVariableCodeForPV").ValueInt = 2;
                  arg.Variables.GetVariable("DeviceVariableCodeForPV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                  arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").ValueInt = 0;
                  arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                  arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").ValueInt = 100;
                  arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                  downloadRequired = true;
                  break;
              }

              // Channel 2 is only touched while the second current output is shown.
              if (func.CurrentOutput2Visible(arg))
              {
                // Same inclusive 6..12 set as for PV. A reset SV takes its channel 2 range from
                // the level adjustment, not 0..100.
                switch (arg.Variables.GetVariable("DeviceVariableCodeForSV").ValueInt)
                {
                  case 6:
                  case 7:
                  case 8:
                  case 9:
                  case 10:
                  case 11:
                  case 12:
                    arg.Variables.GetVariable("DeviceVariableCodeForSV").ValueInt = 0;
                    arg.Variables.GetVariable("DeviceVariableCodeForSV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").ValueDbl = arg.Variables.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl;
                    arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").ValueDbl = arg.Variables.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl;
                    arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    downloadRequired = true;
                    break;
                }
              }
            }
            else
            {
              // With an interface application, code 13 is reset: PV to 8 with a 0..100 range, or
              // SV to 2 with the level range.
              if (arg.Variables.GetVariable("DeviceVariableCodeForPV").ValueInt == 13)
              {
                // Because of the else-if below, if PV and SV are both 13 only PV is reset in this
                // pass and SV keeps 13.
                arg.Variables.GetVariable("DeviceVariableCodeForPV").ValueInt = 8;
                arg.Variables.GetVariable("DeviceVariableCodeForPV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").ValueInt = 0;
                arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").ValueInt = 100;
                arg.Variables.GetVariable("AnalogChannel1_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }
              else if (func.CurrentOutput2Visible(arg) && arg.Variables.GetVariable("DeviceVariableCodeForSV").ValueInt == 13)
              {
                arg.Variables.GetVariable("DeviceVariableCodeForSV").ValueInt = 2;
                arg.Variables.GetVariable("DeviceVariableCodeForSV").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").ValueDbl = arg.Variables.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MinRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").ValueDbl = arg.Variables.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl;
                arg.Variables.GetVariable("AnalogChannel2_AdjustmentConfig_MaxRange").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                downloadRequired = true;
              }
            }
          }
          break;
      }
      // Forward navigation is released on every path, including the ff case and passes where
      // nothing was corrected.
      navigator.BlockStepForward = false;

      return true;
    }


    /// <summary>
    /// Order matters here. Controls are placed first, then bound to their variables, then
    /// refreshed, and only then is a background read of the page's parameters started.
    /// </summary>
    protected override bool initPage()
    {
      // A new help provider is created on each initPage call and replaces any previous one held in
      // hp.
      hp = new HelpProvider();

      // The help file is chosen by the dictionary's current language, so the topic set below is
      // looked up in that language's file.
      hp.HelpNamespace = arg.Context.GetHelpFile(arg.Dictionary.CurrentLanguage.ToString());
      hp.SetHelpNavigator(this, HelpNavigator.Topic);
      hp.SetHelpKeyword(this, "Anwendung.html");
      // F1 help on the page is enabled only when the context allows private dialogs.
      hp.SetShowHelp(this, arg.Context.PrivateDialogEnabled);

      // Only this text box has its HelpEvent wired to doHelp here, although the ER medium text box
      // carries the same help link.
      this.sgTextBoxDiValue.HelpEvent += new sgBaseControl.HelpEventDelegate(doHelp);
      this.labelHeader.Text = "Quick Setup VEGAFLEX 80 (Anwendungskonfiguration)";
      panelHeader.Visible = true;
      this.panelHeader.BackColor = SystemColors.Control;
      this.panelEdit.Visible = false;
      this.panelPicture.Dock = DockStyle.Fill;
      this.panelPicture.BackColor = Color.White;
      this.panelEdit.Height = 0;
      // Created before the layout and bindings below, because UpdateControls and the list-type
      // logic call into it.
      func = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions();

      arg.AssistantMode = true;

      // Dictionary texts replace the German designer defaults; both application dropdowns and the
      // page header share one key.
      sgNoteLocked.Label = (arg.Dictionary.Text("devA_sId_428"));
      sgLabelHeader.Label = (arg.Dictionary.Text("2224"));
      sgDropdownListType.Label = (arg.Dictionary.Text("4502"));
      sgDropdownListAppLiquids.Label = (arg.Dictionary.Text("2224"));
      sgDropdownListAppSolids.Label = (arg.Dictionary.Text("2224"));

      sgDropdownListMediumLiquids.Label = (arg.Dictionary.Text("devA_sId_120104_144059"));
      sgDropdownListMediumSolids.Label = (arg.Dictionary.Text("devA_sId_120104_144059"));
      sgDropdownListInterfaceGas.Label = (arg.Dictionary.Text("devA_sId_120104_163206"));
      sgDropdownListOberesMedium.Label = (arg.Dictionary.Text("devA_sId_120104_163316"));
      sgTextBoxDiValue.Label = (arg.Dictionary.Text("devA_sId_120104_163400"));
      sgTextBoxDistTrennschicht.Label = (arg.Dictionary.Text("devA_sId_120104_163446"));
      sgTextBoxErMedium.Label = (arg.Dictionary.Text("devA_sId_120524_154659"));
      sgTextPipeDiameter.Label = (arg.Dictionary.Text("4505"));
      sgNoteGasPhase.Label = (arg.Dictionary.Text("devA_sId_120112_144713"));
      // The navigator must be a SetupAssiNavigator; each cast throws InvalidCastException
      // otherwise.
      InitProgressInfo(((SetupAssiNavigator)navigator).MaxStep, ((SetupAssiNavigator)navigator).CurrentStep, ((SetupAssiNavigator)navigator).CurrentPageInfo);
      // Draws the progress step once here; ApplicationPage_Resize redraws it after every resize.
      showProgressStep();

      // When the application is not locked, UpdateListType hides the lock note and the type
      // dropdown moves into its place. Everything below is stacked with 8-pixel gaps. With
      // designer sizes and an unlocked application the tops are: type 96, application 128, note
      // 160, medium and gas 264, gas note 296, upper medium 352, text boxes 384, pipe diameter
      // 416. When locked, the stack starts at 160 and everything shifts down by 64.
      int top = this.sgNoteLocked.Top;
      // Only the unlocked case moves the type dropdown up to where the lock note sits; when locked
      // it keeps its designer position.
      if (arg.Variables.GetVariable("ApplicationLocked").ValueInt == 0)
        this.sgDropdownListType.Top = top;

      top = sgDropdownListType.Top + sgDropdownListType.Height + 8;

      // Liquids and solids variants are placed on the same row, and this method does not set which
      // of them is visible.
      sgDropdownListAppLiquids.Top = top;
      sgDropdownListAppSolids.Top = top;

      top = sgDropdownListAppLiquids.Top + sgDropdownListAppLiquids.Height + 8;
      sgNoteApp.Top = top;

      top = sgNoteApp.Top + sgNoteApp.Height + 8;
      sgDropdownListMediumLiquids.Top = top;
      sgDropdownListMediumSolids.Top = top;

      // The interface-gas dropdown shares the medium row instead of stacking beneath it.
      top = sgDropdownListMediumLiquids.Top;
      sgDropdownListInterfaceGas.Top = top;

      top = sgDropdownListInterfaceGas.Top + sgDropdownListInterfaceGas.Height + 8;
      sgNoteGasPhase.Top = top;

      top = sgNoteGasPhase.Top + sgNoteGasPhase.Height + 8;
      sgDropdownListOberesMedium.Top = top;

      top = sgDropdownListOberesMedium.Top + sgDropdownListOberesMedium.Height + 8;
      sgTextBoxDiValue.Top = top;
      sgTextBoxDistTrennschicht.Top = top;

      top = sgTextBoxDiValue.Top + sgTextBoxDiValue.Height + 8;
      sgTextPipeDiameter.Top = top;

      // Placed beneath the solids medium row, independent of the liquids stack above.
      top = sgDropdownListMediumSolids.Top + sgDropdownListMediumSolids.Height + 8;
      sgTextBoxErMedium.Top = top;

      // Initialize binds each control to the instance variable of that name. It comes after
      // positioning, so these calls do not move the controls.
      sgDropdownListType.Initialize("MediumType", arg);
      sgDropdownListAppLiquids.Initialize("ApplicationTypeLiquids", arg);
      sgDropdownListAppSolids.Initialize("ApplicationTypeSolids", arg);

      sgDropdownListMediumLiquids.Initialize("MediumLiquids", arg);
      sgDropdownListMediumSolids.Initialize("MediumSolids", arg);
      sgDropdownListInterfaceGas.Initialize("OverlappedGasPhase", arg);
      sgDropdownListOberesMedium.Initialize("ERCharacteristics", arg);
      sgTextBoxDiValue.Initialize("ERValue", arg);
      sgTextBoxDistTrennschicht.Initialize("ERDistanceValue", arg);
      sgTextBoxErMedium.Initialize("EndOfProbeErConfig_Er", arg);
      sgTextPipeDiameter.Initialize("PipeDiameter", arg);

      // Runs after the Initialize calls and before UpdateControls. The same pairing is repeated
      // after each device download or upload.
      func.PreEditActionERCharacteristics(arg);
      UpdateControls();

      // Without communication, the page shows only the values already held in the variables and no
      // upload is started.
      if (arg.Context.CommunicationPossible)
      {
        // The explicit cast throws InvalidCastException if the functions for this namespace are
        // not P3Functions.
        P3Functions funcBase = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
        string ret = "";

        // A single comma-separated string, in the form ParameterListForPage takes and returns.
        string pars = "DeviceUnit,MediumType,ERValue,ApplicationTypeLiquids,ApplicationTypeSolids," +
                      "OverlappedGasPhase,DeviceConfig_AdditionalElectronicsType";
        // Reduces the list to the parameters this page still needs to read. An empty result means
        // onAction is not called and nothing is uploaded.
        pars = funcBase.ParameterListForPage(pars, arg.Variables, arg.ParameterList, true);

        if (pars != "")
          onAction("UploadPage", pars, ref ret);
      }
      // Returns true whether or not an upload was started.
      return true;
    }

    /// <summary>
    /// Description:   CallbackMessage to handle return values from download 
    /// </summary>
    /// <param name="messageType"></param>
    /// <param name="messageData"></param>
    /// <returns>Return value ok / failed.</returns>
    public override string CallbackMessage(string messageType, object messageData)
    {
      // Messages that are not a CommServiceResult are ignored and still answered with "1".
      if (messageData is CommServiceResult)
      {
        //Communication job
        CommServiceResult csr = messageData as CommServiceResult;
        // After a device download or upload, the ER characteristics are evaluated again before the
        // controls reread their values, so dependent fields show the device state. A failure shows
        // a message and leaves the controls as they are.
        if (csr.JobType == CommJob.JobTypes.downloadGui.ToString() ||
            csr.JobType == CommJob.JobTypes.uploadGui.ToString())
        {
          // Only a Success of exactly 1 counts; any other value takes the failure path.
          if (csr.Success == 1)
          {
            func.PreEditActionERCharacteristics(arg);
            UpdateControls();
          }
          else
            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("devB_sId_248"));
        }

        // The upload started in initPage ends here. Only success finishes the pending action.
        if (csr.JobType == CommJob.JobTypes.uploadGuiNonSync.ToString())
          if (csr.Success == 1)
            onAsyncActionFinished(true);
          else
            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("devB_sId_248"));

        // If SetAppLocked fails, the upper-medium selection falls back to id 0. It is pushed
        // through OnValueChanged so the variable matches the dropdown, then forward navigation is
        // released and the change is reported.
        if (csr.JobType == CommJob.JobTypes.assistantDownload.ToString())
          if (csr.Success == 1)
            onAsyncActionFinished(true);
          else
          {
            // Failure path for the ERCalculate request sent by StartAsynchronousAction.
            arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("DevB_sId_141223_113418"));
            this.sgDropdownListOberesMedium.CurrentValueId = 0;
            sgDropdownListOberesMedium.OnValueChanged();
            UpdateControls();
            navigator.BlockStepForward = false;
            onDataChanged();
          }
      }
      // Always answers "1", whatever the job result.
      return "1";
    }

    /// <summary>
    /// Hook method: Is used, if the result of the action is not known instantly.
    /// 
    /// - Method is called to start an asynchron communication action (after passing PageValidation)
    /// - The result of the action is received later with asyncActionFinished()
    /// </summary>
    /// <returns>true, if the action was accepted - false, if not. </returns>
    public override bool StartAsynchronousAction()
    {
      // ret stays empty when there is no communication or nothing to send. The method then returns
      // false and no asynchronous action is awaited.
      string ret = "";   //OK
      // Without communication the method returns false, even when downloadRequired is set.
      if (arg.Context.CommunicationPossible)
      {
        // Nothing in this class clears the flag after a send, so once set it stays set for the
        // life of the page.
        if (downloadRequired)
        {
          // Medium type id 0 with upper-medium id 1 on an interface application sends an
          // ERCalculate assistant request carrying the ERDistanceValue string instead of the
          // edited variables. The request is one element, e.g. <AssiDn assiMode="ERCalculate"
          // ermode="calculate" distance="..."/>.
          if ((sgDropdownListType.CurrentValueId == 0) && (sgDropdownListOberesMedium.CurrentValueId == 1) && func.IsInterfaceApp(arg))
          {
            // The request starts as an empty root element and only gets attributes added, so the
            // result is a single self-closing element.
            XmlDocument PathDoc = new XmlDocument();
            PathDoc.LoadXml("<AssiDn/>");

            // The XPath "AssiDn" is relative to the document node, so it selects the root element
            // just loaded.
            XmlElement PathElm = (XmlElement)PathDoc.SelectSingleNode("AssiDn");
            PathElm.SetAttribute("assiMode", "ERCalculate");
            PathElm.SetAttribute("ermode", "calculate");
            // The distance string is copied as it is; SetAttribute stores it as an attribute
            // value, and XML serialization escapes special characters.
            PathElm.SetAttribute("distance", arg.Variables.GetVariable("ERDistanceValue").ValueStr);
            // InnerXml of the document yields just the element's markup, with no XML declaration,
            // because none was loaded.
            string pars = PathDoc.InnerXml.ToString();
            onAction("assistantDownload", pars, ref ret);
          }
          else
          {
            // Sends the serialized instance data as a partial, non-synchronized download. Success
            // is only known from the callback.
            DownloadRequestInfo downloadInfo = new DownloadRequestInfo();
            // The whole variable set is serialized, and DownloadAll false leaves it to the
            // receiver to select which entries to send.
            downloadInfo.InstanceDataXml = arg.Variables.Serialize();
            downloadInfo.DownloadAll = false;
            downloadInfo.SynchronizedMode = false;
            onAction("Download", downloadInfo.Serialize(), ref ret);
          }

        }
      }
      // True only when onAction accepted the job by setting ret to "1".
      return (ret == "1");
    }

    /// <summary>
    /// Refreshes every control from its variable, then derives visibility and layout again. It is
    /// called after every edit that can change which fields apply.
    /// </summary>
    private void UpdateControls()
    {
      // Every control reloads its value from its variable before visibility and layout are
      // derived, because UpdateListType reads the refreshed CurrentValueId values.
      this.sgDropdownListType.UpdateValue();
      this.sgDropdownListAppLiquids.UpdateValue();
      this.sgDropdownListAppSolids.UpdateValue();
      this.sgDropdownListMediumLiquids.UpdateValue();
      this.sgDropdownListMediumSolids.UpdateValue();
      this.sgDropdownListInterfaceGas.UpdateValue();
      this.sgDropdownListOberesMedium.UpdateValue();
      this.sgTextBoxDiValue.UpdateValue();
      this.sgTextBoxDistTrennschicht.UpdateValue();
      this.sgTextBoxErMedium.UpdateValue();
      this.sgTextPipeDiameter.UpdateValue();
      // Visibility of the ER medium field comes from the function library, not from this page's
      // selections.
      this.sgTextBoxErMedium.Visible = func.EndOfProbeErConfig_ErVisible(arg);

      // Also redraws the picture, because UpdateListType ends with showInfo.
      UpdateListType();
    }

    /// <summary>
    /// Reads the dropdowns' current values, so it has to run after their UpdateValue calls.
    /// </summary>
    private void UpdateListType()
    {
      // Only used inside the medium-type 0 branch below; any other type leaves the pipe-diameter
      // position unchanged.
      int nextControlTop = 0;

      // Copies the interface-gas dropdown's visibility as it stands when this runs, so the note
      // shows only together with its dropdown.
      sgNoteGasPhase.Visible = sgDropdownListInterfaceGas.Visible;

      // Medium type id 0 selects one note text and the pipe-diameter repositioning, and every
      // other id selects the second text only.
      if (sgDropdownListType.CurrentValueId == 0)
      {
        sgNoteApp.Label = arg.Dictionary.Text("devA_sId_120109_082743");

        // For medium type id 0 the pipe-diameter field moves. Application id 1 puts it right under
        // the medium row, e.g. 264 + 24 + 8 = 296 when unlocked. Any other application puts it
        // under the dielectric text box, e.g. 384 + 24 + 8 = 416. For other types the field keeps
        // its last position.
        if (sgDropdownListAppLiquids.CurrentValueId == 1)
          nextControlTop = sgDropdownListMediumLiquids.Top + sgDropdownListMediumLiquids.Height + 8;
        else
          nextControlTop = sgTextBoxDiValue.Top + sgTextBoxDiValue.Height + 8;

        sgTextPipeDiameter.Top = nextControlTop;
      }
      else
      {
        sgNoteApp.Label = arg.Dictionary.Text("devA_sId_120112_134644");
      }

      // A nonzero ApplicationLocked disables the application note and shows the lock note.
      if (arg.Variables.GetVariable("ApplicationLocked").ValueInt == 0)
      {
        this.sgNoteApp.Enabled = true;
        this.sgNoteLocked.Visible = false;
      }
      else
      {
        this.sgNoteApp.Enabled = false;
        this.sgNoteLocked.Visible = true;
      }

      // Runs on every layout refresh, so each edit that reaches UpdateControls also regenerates
      // the picture.
      showInfo();
    }

    /// <summary>
    /// A new type changes which fields and positions apply, so UpdateControls runs.
    /// </summary>
    private void sgDropdownListType_ValueChanged(object sender, System.EventArgs e)
    {
      // Hands the new value to the control first, so UpdateControls below reloads controls from
      // the updated variables.
      sgDropdownListType.OnValueChanged();
      downloadRequired = true;

      UpdateControls();
    }

    /// <summary>
    /// The progress step is drawn for the current size, so it is redrawn whenever the page size
    /// changes.
    /// </summary>
    private void ApplicationPage_Resize(object sender, System.EventArgs e)
    {
      showProgressStep();
    }


    /// <summary>
    /// Opens the page's help file and navigator with the topic the control supplies.
    /// </summary>
    private void doHelp(object sender, string topic)
    {
      // Uses the help file and navigator that initPage set on hp, with the topic the control
      // passed in.
      Help.ShowHelp(this, hp.HelpNamespace, hp.GetHelpNavigator(this), topic);
    }

    /// <summary>
    /// A gas-phase change reruns the layout, because the gas note copies this dropdown's
    /// visibility.
    /// </summary>
    private void sgDropdownListInterfaceGas_ValueChanged(object sender, System.EventArgs e)
    {
      sgDropdownListInterfaceGas.OnValueChanged();
      downloadRequired = true;
      UpdateControls();
    }

    /// <summary>
    /// The picture generator is fetched and initialized on every call, so the image reflects the
    /// current variables after each refresh.
    /// </summary>
    private void showInfo()
    {
      // The generator is looked up by name on each call rather than kept between calls.
      pictGen = ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator.GetPictureGenerator("PictureGeneratorApplicPlicsAssistant");
      // Bitmaps are loaded from a Bitmaps folder under the DTM path, and the picture content comes
      // from the current variables and dictionary.
      pictGen.Initialize(arg.Context.DtmPath + @"\Bitmaps\", viewSettings, this.arg.Variables, 0, this.arg.Dictionary, this.arg.Context);

      // Get picture with content depending on current adjusted level/distance values
      pictureBoxApp.Image = pictGen.GetPicture("");
    }

    /// <summary>
    /// Text boxes only flag a download; they do not run the layout again.
    /// </summary>
    private void sgTextBoxDiValue_ValueChanged(object sender, System.EventArgs e)
    {
      // The dielectric value affects neither visibility nor position here, so no UpdateControls
      // call follows.
      sgTextBoxDiValue.OnValueChanged();

      downloadRequired = true;
    }

    /// <summary>
    /// Solids application edits rerun the layout like the other dropdowns, although only the
    /// liquids application is read for positioning.
    /// </summary>
    private void sgDropdownListAppSolids_ValueChanged(object sender, System.EventArgs e)
    {
      sgDropdownListAppSolids.OnValueChanged();
      downloadRequired = true;
      UpdateControls();
    }

    /// <summary>
    /// Application id 1 versus any other id moves the pipe-diameter field for medium type 0, so the
    /// layout has to be rerun.
    /// </summary>
    private void sgDropdownListAppLiquids_ValueChanged(object sender, System.EventArgs e)
    {
      sgDropdownListAppLiquids.OnValueChanged();
      downloadRequired = true;
      UpdateControls();
    }

    /// <summary>
    /// Reruns the layout so visibility that depends on the solids medium is refreshed.
    /// </summary>
    private void sgDropdownListMediumSolids_ValueChanged(object sender, System.EventArgs e)
    {
      sgDropdownListMediumSolids.OnValueChanged();
      downloadRequired = true;
      UpdateControls();
    }

    /// <summary>
    /// Like the text boxes, this list only flags a download and leaves the layout unchanged.
    /// </summary>
    private void sgDropdownListMediumLiquids_ValueChanged(object sender, System.EventArgs e)
    {
      sgDropdownListMediumLiquids.OnValueChanged();
      downloadRequired = true;
    }

    /// <summary>
    /// Upper-medium id 1, together with medium type 0 and an interface application, makes
    /// StartAsynchronousAction send an ERCalculate request instead of a normal download.
    /// </summary>
    private void sgDropdownListOberesMedium_ValueChanged(object sender, System.EventArgs e)
    {
      sgDropdownListOberesMedium.OnValueChanged();
      downloadRequired = true;
      UpdateControls();
    }

    private void sgTextBoxDistTrennschicht_ValueChanged(object sender, System.EventArgs e)
    {
      // The stored distance string is what the ERCalculate request later carries as its distance
      // attribute.
      sgTextBoxDistTrennschicht.OnValueChanged();
      downloadRequired = true;
    }

    private void sgTextBoxErMedium_ValueChanged(object sender, System.EventArgs e)
    {
      // Only flags a download; the field's own visibility is reevaluated the next time
      // UpdateControls runs.
      sgTextBoxErMedium.OnValueChanged();
      downloadRequired = true;
    }

    private void sgTextPipeDiameter_ValueChanged(object sender, System.EventArgs e)
    {
      // Only flags a download; the field's position is set again by UpdateListType on the next
      // refresh.
      sgTextPipeDiameter.OnValueChanged();
      downloadRequired = true;
    }
  }
}
