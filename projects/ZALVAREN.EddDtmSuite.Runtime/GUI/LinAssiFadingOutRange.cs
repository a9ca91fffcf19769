/*
 * A wizard page that edits two fading-out distances of a linearization table: H1, measured down
 * from the vessel top, and H2, measured up from the bottom. initPage takes the table manager from
 * the navigator, fills both boxes from its stored heights and loads a header picture. Each box's
 * ValueChanged handler checks the entry against the range of a device parameter, converted from
 * meters to the device unit and capped at the vessel height. An out-of-range entry gets a warning
 * and is reset to the stored value. ValidatePage parses both entries and passes them to the table
 * manager, whose answer decides whether the page may be left.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class LinAssiFadingOutRange : AssistentPageBase
	{
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Table manager set in initPage; the value-change handlers and ValidatePage read it, so they
    /// depend on initPage having run first.
    /// </summary>
    private LinTabManager ltm;
    private System.Windows.Forms.Label labelInfo;
    private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistanzA;
    private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgTextBoxDistanzB;
    private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator pictGen;
    private PictureBox pictureArea;
    public LinAssiFadingOutRange()
    {
      // Erforderlich für die Designerunterstützung
      InitializeComponent();
    }

    /// <summary>
    /// Die verwendeten Ressourcen bereinigen.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Designer-created components are released only when disposing is true, while the base
      // Dispose runs in both cases.
      if( disposing )
      {
        if( components != null )
          components.Dispose();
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
      this.pictureArea = new System.Windows.Forms.PictureBox();
      this.labelInfo = new System.Windows.Forms.Label();
      this.sgTextBoxDistanzA = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
      this.sgTextBoxDistanzB = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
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
      this.panelEdit.Controls.Add(this.sgTextBoxDistanzB);
      this.panelEdit.Controls.Add(this.sgTextBoxDistanzA);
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
      // sgTextBoxDistanzA
      // 
      this.sgTextBoxDistanzA.CurrentUnit = "";

      this.sgTextBoxDistanzA.CurrentValue = null;
      this.sgTextBoxDistanzA.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
      this.sgTextBoxDistanzA.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
      this.sgTextBoxDistanzA.FormatInfo = 0;
      this.sgTextBoxDistanzA.HelpLink = null;
      this.sgTextBoxDistanzA.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgTextBoxDistanzA.Label = "Ausblendbereich H1";
      this.sgTextBoxDistanzA.Location = new System.Drawing.Point(16, 104);
      this.sgTextBoxDistanzA.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
      this.sgTextBoxDistanzA.MeasValueStatusSymbolInfo = "";
      this.sgTextBoxDistanzA.Name = "sgTextBoxDistanzA";
      this.sgTextBoxDistanzA.Readonly = false;
      this.sgTextBoxDistanzA.Size = new System.Drawing.Size(600, 24);
      this.sgTextBoxDistanzA.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
      this.sgTextBoxDistanzA.TabIndex = 1;
      this.sgTextBoxDistanzA.ToolTip = null;
      this.sgTextBoxDistanzA.ToolTipStatus = null;
      this.sgTextBoxDistanzA.ValueForeColor = System.Drawing.SystemColors.ControlText;
      this.sgTextBoxDistanzA.ValueChanged += new System.EventHandler(this.sgTextBoxDistanzA_ValueChanged);
      // 
      // sgTextBoxDistanzB
      // 
      this.sgTextBoxDistanzB.CurrentUnit = "";

      this.sgTextBoxDistanzB.CurrentValue = null;
      this.sgTextBoxDistanzB.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
      this.sgTextBoxDistanzB.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Float;
      this.sgTextBoxDistanzB.FormatInfo = 0;
      this.sgTextBoxDistanzB.HelpLink = null;
      this.sgTextBoxDistanzB.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
      this.sgTextBoxDistanzB.Label = "Ausblendbereich H2";
      this.sgTextBoxDistanzB.Location = new System.Drawing.Point(16, 136);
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
      // LinAssiFadingOutRange
      // 
      this.Name = "LinAssiFadingOutRange";
      this.Size = new System.Drawing.Size(744, 568);
      this.panelPicture.ResumeLayout(false);
      this.panelEdit.ResumeLayout(false);
      this.panelHeader.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Shows the fading out ranges of the navigator's table: H1 below the vessel top, H2 above
    /// the bottom.
    /// </summary>
    protected override bool initPage()
    {
      // The navigator must be a LinearizationNavigator, otherwise this cast throws.
      ltm = ((LinearizationNavigator)navigator).Ltm;
      // H1 is shown as a distance from the top and is derived from the 100% height: VesselH 20 and
      // Adj100Height 18 give 2.
      sgTextBoxDistanzA.CurrentValue = (ltm.VesselH - ltm.Adj100Height).ToString();
      sgTextBoxDistanzB.CurrentValue = ltm.Adj0Height.ToString();
      showInfo();
      return true;
    }

    /// <summary>
    /// Daten von der Seite in Ziel übergeben.
    /// </summary>
    public override bool ValidatePage()
    {
      // An empty or non-numeric entry shows a warning and keeps the user on the page.
      float distLi, distNe;
      if (!float.TryParse(sgTextBoxDistanzA.CurrentValue, out distLi) || !float.TryParse(sgTextBoxDistanzB.CurrentValue, out distNe))
      {
        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("22"));
        return false;
      }

      //prüfe auf Fading out Unterschreitung
      bool valid = ltm.ChangeHeight(ltm.MaxDistance, distNe , ltm.VesselH - distLi);

      // ChangeHeight receives H1 turned back into a height from the bottom (VesselH 20 minus an
      // entry of 2 gives 18); a false result shows the same warning as a parse failure and keeps
      // the page open.
      if (!valid)
        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("22"));

      return valid;
    }

    private void sgTextBoxDistanzA_ValueChanged(object sender, System.EventArgs e)
    {
      P3Functions functionGroup = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
      // H1 is bounded by the RangeMin and RangeMax of the parameter named by
      // GetParNameMaxPhysicalValue, with "0.0" and "75.0" passed as defaults.
      Parameter parDistNearLimit = arg.ParameterList.Items.GetItemByName(functionGroup.GetParNameMaxPhysicalValue());
      double minDistNL = DtmMethodsBase.DoubleParse((string)parDistNearLimit.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
      double maxDistNL = DtmMethodsBase.DoubleParse((string)parDistNearLimit.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "75.0"));
      if(maxDistNL>ltm.VesselH) maxDistNL=ltm.VesselH;

      UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);
      int currUnit = arg.Variables.GetVariable(functionGroup.GetParNameDeviceUnit()).ValueInt;
      // The limits are converted from meters to the current device unit whenever that unit is not
      // meter, and the cap at VesselH is repeated after the conversion.
      if (ul.GetHartUnit(currUnit) != HARTUnits.HART_Meter)
      {
        minDistNL = ul.ConvertUnit(minDistNL, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), currUnit);
        maxDistNL = ul.ConvertUnit(maxDistNL, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), currUnit);
      }
      if(maxDistNL>ltm.VesselH) maxDistNL=ltm.VesselH;
      // An entry that does not parse leaves distA at 0, so it passes when the lower limit is 0 and
      // is rejected when the lower limit is above 0.
      float distA=0;
      try
      {
        distA = float.Parse(sgTextBoxDistanzA.CurrentValue);
      }
      catch
      {
      }
      bool isOk=true;
      // With limits 0...20, an entry of 25 fails the upper check, while 0.5 passes both.
      if(distA<minDistNL)
      {
        distA=(float)minDistNL;
        isOk=false;
      }
      if(distA>maxDistNL)
      {
        distA=(float)maxDistNL;
        isOk=false;
      }
      if(!isOk)
      {
        string start = arg.Dictionary.Text("22");
        // The warning appends the allowed range, each limit with up to three decimals: 20 prints
        // as "20" and 0.12345 as "0.123".
        start +=arg.Dictionary.Text("dev_sId_31", string.Format("{0:0.###}", minDistNL) + "..." + string.Format("{0:0.###}", maxDistNL));
        arg.Context.SpecificFunctionContext.FdtExclamationBox(start);      
        // A rejected entry is replaced by the H1 value derived from the table, not by the clamped
        // number.
        sgTextBoxDistanzA.CurrentValue=(ltm.VesselH - ltm.Adj100Height).ToString();
      }
    }

    private void sgTextBoxDistanzB_ValueChanged(object sender, System.EventArgs e)
    {
      P3Functions functionGroup = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);
      // H2 follows the same steps as H1, but uses the range of the parameter named by
      // GetParNameMinPhysicalValue and caps it at VesselH only after unit conversion.
      Parameter parDistNearLimit = arg.ParameterList.Items.GetItemByName(functionGroup.GetParNameMinPhysicalValue());
      double minDistNL = DtmMethodsBase.DoubleParse((string)parDistNearLimit.GetPropertyValue("RangeMin", arg.Context, arg.Variables, arg.Dictionary, "", 0, "0.0"));
      double maxDistNL = DtmMethodsBase.DoubleParse((string)parDistNearLimit.GetPropertyValue("RangeMax", arg.Context, arg.Variables, arg.Dictionary, "", 0, "75.0"));

      UnitList ul = new UnitList(arg.Context.TypeData.UnitTableSelection);
      int currUnit = arg.Variables.GetVariable(functionGroup.GetParNameDeviceUnit()).ValueInt;
      if (ul.GetHartUnit(currUnit) != HARTUnits.HART_Meter)
      {
        minDistNL = ul.ConvertUnit(minDistNL, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), currUnit);
        maxDistNL = ul.ConvertUnit(maxDistNL, UnitList.GetUnitCodeFromHart(HARTUnits.HART_Meter, arg.Context), currUnit);
      }
      if(maxDistNL>ltm.VesselH) maxDistNL=ltm.VesselH;

      float distNe=0;
      try
      {
        distNe = float.Parse(sgTextBoxDistanzB.CurrentValue);
      }
      catch
      {
      }
      bool isOk=true;
      if(distNe<minDistNL)
      {
        distNe=(float)minDistNL;
        isOk=false;
      }
      if(distNe>maxDistNL)
      {
        distNe=(float)maxDistNL;
        isOk=false;
      }
      if(!isOk)
      {
        string start = arg.Dictionary.Text("22");
        start +=arg.Dictionary.Text("dev_sId_31", string.Format("{0:0.###}", minDistNL) + "..." + string.Format("{0:0.###}", maxDistNL));
        arg.Context.SpecificFunctionContext.FdtExclamationBox(start);      
        // A rejected H2 reverts to Adj0Height, the value initPage displayed.
        sgTextBoxDistanzB.CurrentValue=ltm.Adj0Height.ToString();
      }
    }

    /// <summary>
    /// Anzeige eines Bildes im Kopf der Seite.
    /// </summary>
    private void showInfo()
    {
      // Each call fetches and initializes a new generator, which reads its bitmaps from the
      // Bitmaps folder under the DTM path.
      pictGen = PictureGenerator.GetPictureGenerator("");
      pictGen.Initialize(arg.Context.DtmPath + @"\Bitmaps\", viewSettings, arg.Variables, 0, arg.Dictionary, arg.Context);
      pictGen.PictureName = @"Pages\PgXX_Fading_out_range_Assi.png";
      pictureArea.Image = pictGen.GetPicture("");
    }

  }
}
