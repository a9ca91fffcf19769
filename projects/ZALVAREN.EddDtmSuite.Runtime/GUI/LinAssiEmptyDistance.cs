/*
 * Wizard page for the empty (0 %) distance of a linearization table that belongs to the navigator.
 * initPage takes the table manager from the navigator, shows its AdjDist0 and loads a picture that
 * depends on the device type. Each edit of the distance box is clamped to the device's physical
 * distance range and written straight back to AdjDist0. ValidatePage then applies the value to the
 * table in a way that depends on LinearizationMode, and CallbackMessage fills a read-only box with
 * the currently measured distance. ltm is assigned only in initPage, so the edit handler and
 * ValidatePage rely on that call having run first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  using Util;

  /// <summary>
  /// Summary description for LinAssiEmptyDistance.
  /// </summary>
  public class LinAssiEmptyDistance : AssistentPageBase
  {
    /// <summary>
    /// Table manager from the navigator, set in initPage; the edit handler, ValidatePage and
    /// initPage all read and write its adjustment values.
    /// </summary>
    private LinTabManager ltm;
    private Label labelInfo;
    private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistanzB;
    private ZALVAREN.EddDtmSuite.sgControls.sgLabel sgLabelDistanzB;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
    private PictureBox pictureArea;
    private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextActualDist;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Standard-Ctor
    /// </summary>
    public LinAssiEmptyDistance()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The designer container is released only on an explicit Dispose, not from the finalizer
      // path.
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }

      base.Dispose( disposing );
    }

      private void InitializeComponent()
      {
          this.pictureArea = new System.Windows.Forms.PictureBox();
          this.labelInfo = new System.Windows.Forms.Label();
          this.sgTextBoxDistanzB = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
          this.sgLabelDistanzB = new ZALVAREN.EddDtmSuite.sgControls.sgLabel();
          this.sgTextActualDist = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
          this.panelPicture.SuspendLayout();
          this.panelEdit.SuspendLayout();
          this.panelHeader.SuspendLayout();
          this.SuspendLayout();
          // 
          // panelPicture
          // 
          this.panelPicture.Controls.Add(this.pictureArea);
          this.panelPicture.Name = "panelPicture";
          this.panelPicture.Size = new System.Drawing.Size(744, 200);
          this.panelPicture.Controls.SetChildIndex(this.vvoProgressBar1, 0);
          this.panelPicture.Controls.SetChildIndex(this.pictureArea, 0);
          // 
          // panelEdit
          // 
          this.panelEdit.Controls.Add(this.sgLabelDistanzB);
          this.panelEdit.Controls.Add(this.sgTextActualDist);
          this.panelEdit.Controls.Add(this.sgTextBoxDistanzB);
          this.panelEdit.Controls.Add(this.labelInfo);
          this.panelEdit.Location = new System.Drawing.Point(0, 232);
          this.panelEdit.Name = "panelEdit";
          this.panelEdit.Size = new System.Drawing.Size(744, 336);
          // 
          // panelHeader
          // 
          this.panelHeader.Name = "panelHeader";
          this.panelHeader.Size = new System.Drawing.Size(744, 32);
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
          this.vvoProgressBar1.Size = new System.Drawing.Size(744, 36);
          // 
          // pictureArea
          // 
          this.pictureArea.Dock = System.Windows.Forms.DockStyle.Bottom;
          this.pictureArea.Location = new System.Drawing.Point(0, 36);
          this.pictureArea.Name = "pictureArea";
          this.pictureArea.Size = new System.Drawing.Size(744, 164);
          this.pictureArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
          this.pictureArea.TabIndex = 6;
          this.pictureArea.TabStop = false;
          // 
          // labelInfo
          // 
          this.labelInfo.Location = new System.Drawing.Point(16, 16);
          this.labelInfo.Name = "labelInfo";
          this.labelInfo.Size = new System.Drawing.Size(672, 80);
          this.labelInfo.TabIndex = 0;
          this.labelInfo.Text = "label1";
          // 
          // sgTextBoxDistanzB
          // 
          this.sgTextBoxDistanzB.CurrentUnit = "";
          this.sgTextBoxDistanzB.CurrentValue = null;
          this.sgTextBoxDistanzB.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
          this.sgTextBoxDistanzB.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
          this.sgTextBoxDistanzB.FormatInfo = 0;
          this.sgTextBoxDistanzB.HelpLink = null;
          this.sgTextBoxDistanzB.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
          this.sgTextBoxDistanzB.Label = "Leerdistanz";
          this.sgTextBoxDistanzB.Location = new System.Drawing.Point(16, 104);
          this.sgTextBoxDistanzB.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
          this.sgTextBoxDistanzB.MeasValueStatusSymbolInfo = "";
          this.sgTextBoxDistanzB.Name = "sgTextBoxDistanzB";
          this.sgTextBoxDistanzB.Readonly = false;
          this.sgTextBoxDistanzB.Size = new System.Drawing.Size(600, 24);
          this.sgTextBoxDistanzB.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
          this.sgTextBoxDistanzB.TabIndex = 2;
          this.sgTextBoxDistanzB.ToolTip = null;
          this.sgTextBoxDistanzB.ToolTipStatus = null;
          this.sgTextBoxDistanzB.ValueForeColor = System.Drawing.SystemColors.ControlText;
          this.sgTextBoxDistanzB.ValueChanged += new System.EventHandler(this.sgTextBoxDistanzB_ValueChanged);
          // 
          // sgLabelDistanzB
          // 
          this.sgLabelDistanzB.HelpLink = null;
          this.sgLabelDistanzB.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
          this.sgLabelDistanzB.Label = "(entspricht 0%)";
          this.sgLabelDistanzB.Location = new System.Drawing.Point(624, 104);
          this.sgLabelDistanzB.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
          this.sgLabelDistanzB.MeasValueStatusSymbolInfo = "";
          this.sgLabelDistanzB.Name = "sgLabelDistanzB";
          this.sgLabelDistanzB.Size = new System.Drawing.Size(136, 24);
          this.sgLabelDistanzB.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
          this.sgLabelDistanzB.TabIndex = 4;
          this.sgLabelDistanzB.ToolTip = null;
          this.sgLabelDistanzB.ToolTipStatus = null;
          // 
          // sgTextActualDist
          // 
          this.sgTextActualDist.CurrentUnit = "";
          this.sgTextActualDist.CurrentValue = null;
          this.sgTextActualDist.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Large;
          this.sgTextActualDist.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
          this.sgTextActualDist.FormatInfo = 0;
          this.sgTextActualDist.HelpLink = null;
          this.sgTextActualDist.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Left;
          this.sgTextActualDist.Label = "Aktuell gemessener Distanzwert";
          this.sgTextActualDist.Location = new System.Drawing.Point(16, 136);
          this.sgTextActualDist.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
          this.sgTextActualDist.MeasValueStatusSymbolInfo = "";
          this.sgTextActualDist.Name = "sgTextActualDist";
          this.sgTextActualDist.Readonly = true;
          this.sgTextActualDist.Size = new System.Drawing.Size(600, 24);
          this.sgTextActualDist.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
          this.sgTextActualDist.TabIndex = 11;
          this.sgTextActualDist.ToolTip = null;
          this.sgTextActualDist.ToolTipStatus = null;
          this.sgTextActualDist.ValueForeColor = System.Drawing.SystemColors.ControlText;
          // 
          // LinAssiEmptyDistance
          // 
          this.Name = "LinAssiEmptyDistance";
          this.Size = new System.Drawing.Size(744, 568);
          this.panelPicture.ResumeLayout(false);
          this.panelEdit.ResumeLayout(false);
          this.panelHeader.ResumeLayout(false);
          this.ResumeLayout(false);

      }

    /// <summary>
    /// Shows the 0 % (empty) distance of the navigator's table.
    /// </summary>
    protected override bool initPage()
    {
      // The cast assumes the hosting navigator is a LinearizationNavigator.
      ltm = ((LinearizationNavigator)navigator).Ltm;
      // ToString uses the current culture, which matches the culture that float.TryParse uses when
      // the page is validated.
      sgTextBoxDistanzB.CurrentValue = ltm.AdjDist0.ToString();
      showInfo();
      return true;
    }

      public override bool ValidatePage()
    {
      // In mode 0 the heights are recomputed, and a negative AdjDist100 is folded back into the
      // 100 % height; for example, Adj100Height 10 with AdjDist100 -2 is retried with 8.
      if( ((LinearizationNavigator) navigator ).LinearizationMode == 0 )
      {
        // float.TryParse uses the current culture; empty or unparsable text rejects the page.
        float dist;
        if (!float.TryParse(sgTextBoxDistanzB.CurrentValue, out dist))
          return false;
        // bei relativer Adjust-Berechnung
        ltm.ChangeHeight(dist, ltm.Adj0Height, ltm.Adj100Height);
        // Folgefehlermeldung kommt von FD
        if (ltm.AdjDist100 < 0)
          ltm.ChangeHeight(dist, ltm.Adj0Height, ltm.Adj100Height + ltm.AdjDist100);
      }
      // Mode 1 recomputes the heights once, with no correction for a negative AdjDist100.
      if (((LinearizationNavigator)navigator).LinearizationMode == 1)
      {
        float dist;
        if (!float.TryParse(sgTextBoxDistanzB.CurrentValue, out dist))
          return false;
        ltm.ChangeHeight(dist, ltm.Adj0Height, ltm.Adj100Height);
      }
      // In mode 3 the entered number is passed as a pressure to build a new table.
      if (((LinearizationNavigator)navigator).LinearizationMode == 3)
      {
        float pressure;
        if (!float.TryParse(sgTextBoxDistanzB.CurrentValue, out pressure))
          return false;
        ltm.CreateNewTable(pressure);
      }

      // Accepts the page unless the entry of mode 0, 1 or 3 fails to parse; range problems are
      // handled while typing, and other modes change nothing.
      return true;
    }

    /// <summary>
    /// Reacts only to successful or failed dynamicValues job results; any message gets the reply
    /// "1".
    /// </summary>
    public override string CallbackMessage(string messageType, object messageData)
    {
      if (messageData is CommServiceResult)
      {
        CommServiceResult csr = messageData as CommServiceResult;
        if (csr.JobType == CommJob.JobTypes.dynamicValues.ToString())
        {
          if (csr.Success == (int)CommServiceResult.Results.Success)
          {
            System.Xml.XmlElement xmlRes = (csr.SpecificData as CsrDynValues).GetDynValues();

            // The measured distance is the DynVal element with this name; its formatted value
            // string and unit string come from attributes.
            System.Xml.XmlElement xmlValue = (System.Xml.XmlElement)xmlRes.SelectSingleNode("DynVal[@name=\"Level_PhysicalDistanceAndHeightValues_Value1\"]");
            // A missing element or a failed job shows "---" instead of a value.
            if (xmlValue != null)
            {
              sgTextActualDist.CurrentValue = xmlValue.GetAttribute("valueStrFm");
              sgTextActualDist.CurrentUnit = xmlValue.GetAttribute("unitStr");
            }
            else
              sgTextActualDist.CurrentValue = "---";
          }
          else
            sgTextActualDist.CurrentValue = "---";
        }
      }

      return "1";
    }

    private void sgTextBoxDistanzB_ValueChanged(object sender, System.EventArgs e)
    {
      // Both bounds come from the RangeMin and RangeMax of the minimum physical value parameter,
      // with "0.0" and "75.0" passed as fallbacks.
      DtmLibrary.P3Functions functions = DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace) as DtmLibrary.P3Functions;

      DeviceDescription.Parameter parPhysicalDistMin = arg.ParameterList.Items.GetItemByName(functions.GetParNameMinPhysicalValue());
      double minValue = DtmLibrary.DtmMethodsBase.DoubleParse((string)parPhysicalDistMin.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
      double maxValue = DtmLibrary.DtmMethodsBase.DoubleParse((string)parPhysicalDistMin.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "75.0"));

      // Units are always stored as HART Units in DD, so "45" is always m
      // if Unit is not m, we have to do a unit conversion
      DtmLibrary.UnitList ul = new DtmLibrary.UnitList(arg.Context.TypeData.UnitTableSelection);
      int valueToDispUnitCode = arg.Variables.GetVariable(functions.GetParNameDeviceUnit()).ValueInt;

      if (ul.GetHartUnit(valueToDispUnitCode) != 45)// m code
      {
        // Both bounds are converted from meters into the device's display unit, so they compare
        // with the typed value.
        minValue = ul.ConvertUnit(minValue, DtmLibrary.UnitList.GetUnitCodeFromHart(45, arg.Context), valueToDispUnitCode);
        maxValue = ul.ConvertUnit(maxValue, DtmLibrary.UnitList.GetUnitCodeFromHart(45, arg.Context), valueToDispUnitCode);
      }

      // Unparsable text leaves 0, which the clamp below then raises to minValue if minValue is
      // above 0.
      float actualValue = 0;
      try
      {
        actualValue = float.Parse(sgTextBoxDistanzB.CurrentValue);
      }
      catch
      {
      }

      bool valueCorrected = true;
      // Example with a range of 0..75: typing 80 sets actualValue to 75, clears the flag, shows
      // the range message and rewrites the box with "75".
      if (actualValue < minValue)
      {
        actualValue = (float)minValue;
        valueCorrected = false;
      }
      
      if (actualValue > maxValue)
      {
        actualValue = (float)maxValue;
        valueCorrected = false;
      }
      
      if ( !valueCorrected )
      {
        // The message joins two dictionary texts, and the range is formatted with at most three
        // decimals.
        string message = arg.Dictionary.Text("22");
        // The parameter value ... is outside of the allowed range: ...
        message += arg.Dictionary.Text("jdoe_sId_31", String.Format("{0:0.###}", minValue) + "..." + String.Format("{0:0.###}", maxValue));
        arg.Context.SpecificFunctionContext.FdtExclamationBox(message);

        sgTextBoxDistanzB.CurrentValue = actualValue.ToString();
      }    
      
      // The table is updated on every edit, whether or not the value was clamped.
      ltm.AdjDist0 = actualValue;
    }

    private void showInfo()
    {
      // Each of modes 0, 1 and 3 picks the same picture within a device family, and other modes
      // set no picture name here.
      pictGen = PictureGenerator.GetPictureGenerator("");
      pictGen.Initialize(arg.Context.DtmPath + "\\Bitmaps\\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);

      if (DtmLibrary.P3Functions.IsFmcw(arg.Context.DeviceTypeId))
      {
        if (((LinearizationNavigator)navigator).LinearizationMode == 0)
          pictGen.PictureName = "Pages\\PgPS_ADJ_1x169_EmptyDist_Assi.png";
        if (((LinearizationNavigator)navigator).LinearizationMode == 1)
          pictGen.PictureName = "Pages\\PgPS_ADJ_1x169_EmptyDist_Assi.png";
        if (((LinearizationNavigator)navigator).LinearizationMode == 3)
          pictGen.PictureName = "Pages\\PgPS_ADJ_1x169_EmptyDist_Assi.png";        
      }
      else
      {
        if (((LinearizationNavigator)navigator).LinearizationMode == 0)
          pictGen.PictureName = "Pages\\PgFX_ADJ_3x08x_EmptyDist_Assi.png";
        if (((LinearizationNavigator)navigator).LinearizationMode == 1)
          pictGen.PictureName = "Pages\\PgFX_ADJ_3x08x_EmptyDist_Assi.png";
        if (((LinearizationNavigator)navigator).LinearizationMode == 3)
          pictGen.PictureName = "Pages\\PgFX_ADJ_3x08x_EmptyDist_Assi.png"; 
      }

      // The image is centered in the docked picture box, as set by its SizeMode.
      pictureArea.Image = pictGen.GetPicture("");
    }

  }
}
