/*
 * Draws the current-output diagram for a device page. getPicture reads the current mode and
 * related flags from the instance data, then picks a background grid image and a polyline of
 * points. It paints both onto a bitmap of the standard size, then adds scale labels and a SIL
 * badge for some device types. The polyline comes from one of three point generators, chosen by
 * the runtime type of the function set resolved from the context's namespace. Each generator maps
 * mode and scale selections onto fixed pixel coordinates, where smaller y values lie higher up.
 * instData, context, dictionary, blockNo, pictPath and pictureFilename are read or written here
 * but not declared in this class.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using System.Resources;
using System.Data.Odbc;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
  /// <summary>
  /// class serves to generate the picture for the current output page
  /// </summary>
  public class PictureGeneratorStrom : PictureGenerator
  {
    /// <summary>
    /// Adds no state of its own; the bitmap size, picture path and instance data all come from
    /// inherited members.
    /// </summary>
    public PictureGeneratorStrom(): base()
    {
    }

    /// <summary>
    /// function serves to create picture for display of current output
    /// </summary>
    /// <returns>bitmap (picture)</returns> 
    protected override Bitmap getPicture(string selectedItem)
    {
      // The point coordinates from the generators are pixels of this bitmap, and the background
      // image is later stretched to exactly this size before the line is drawn over it.
      Bitmap result = new Bitmap(standardPictureWidth, standardPictureHeight);
      // All drawing below goes through this Graphics into result, so result holds the finished
      // picture when it is returned.
      Graphics picture = Graphics.FromImage(result);
      string pictFilename;
      // Set only for the two Met6xx device type ids checked below; when true, a SIL label is drawn
      // at the end.
      bool isSIL = false;
      // p starts as five points at (0,0) and pictFilename as empty. A branch that assigns neither,
      // such as a null instData or modes 37 and 38, leaves both as they are. Modes 12 and 13 set
      // only the file name.
      Point[] p = new Point[5];
      pictFilename = "";

      // MeasType, derived from the device type id, decides which variables are read and which
      // branch picks the picture.
      ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(context.DeviceTypeId);
      // Only the runtime type of this object is used in this method, to choose between
      // GetCurrentLineMet, GetCurrentLineProTrac and GetCurrentLineSPF; any other type falls
      // through to the SPF generator.
      DtmMethodsBase functionNameSpace = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

      // Bundles instance data, context and dictionary so the generators can read variables through
      // arg.Variables and the device type through arg.Context.
      DtmMethodArgument arg = new DtmMethodArgument(instData, context, dictionary);

      // Without instance data no mode can be read, so the whole selection is skipped and the scale
      // labels further down are skipped too.
      if (instData != null)
      {
        bool hartActivated = false;
        bool currentLimitSetted = false;
        // Has no default; both branches below assign it before the switch reads it, which the
        // compiler requires.
        int currentMode;

        // Met6xx devices keep their current settings in the "AB" block selected by blockNo and
        // never set hartActivated here. All other types read unblocked variables and never set
        // currentLimitSetted.
        if (subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
        {
          currentMode = instData.GetVariable("AbCurrentModeSel", "AB", blockNo).ValueInt;
          hartActivated = false;
          // A missing variable leaves currentLimitSetted false; any nonzero value sets it, so 1
          // gives true and 0 gives false.
          ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable iv = instData.GetVariable("AbCurrentLimitSel", "AB", blockNo);
          if (iv != null)
            currentLimitSetted = (iv.ValueInt == 0) ? false : true;
        }
        else
        {
          currentMode = instData.GetVariable("CurrentModeSel").ValueInt;
          // A nonzero HartAddress sets hartActivated; a missing variable or address 0 leaves it
          // false. For example, address 5 gives true.
          ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariable iv = instData.GetVariable("HartAddress");
          if (iv != null)
            hartActivated = (iv.ValueInt == 0) ? false : true;
          currentLimitSetted = false;
        }

        // With hartActivated the mode does not pick the picture: flex devices get Grid3 and all
        // others the plain grid. GetCurrentLineSPF and GetCurrentLineProTrac read HartAddress
        // themselves and, when it is nonzero, return a flat two-point line at y 146, so with those
        // generators this branch draws a level line.
        if (hartActivated)
        {
          if (subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
            pictFilename = "PgXX_Current_Grid3.png";
          else
            pictFilename = "PgXX_Current_Grid.png";
          // Same three-way dispatch as in the other branches: MetScanPrMethods first, then
          // ProTracFunctions, with GetCurrentLineSPF as the fallback; the mode and limit flag are
          // passed through unchanged.
          if (functionNameSpace is MetScanPrMethods)
            p = GetCurrentLineMet(arg, currentLimitSetted, currentMode);
          else if (functionNameSpace is ProTracFunctions)
            p = GetCurrentLineProTrac(arg, currentLimitSetted, currentMode);
          else
            p = GetCurrentLineSPF(arg, currentLimitSetted, currentMode);
        }
        else
        {
          // Without hartActivated the measuring type picks the path. puls chooses its grid from
          // the linearisation, and son sets nothing. Every other type, Met6xx included, is driven
          // by currentMode.
          switch (subDevId.MeasType)
          {
            case ZalvarenSubDeviceId.MeasuringTypes.puls:
              // Only application type 2 has linearisation-specific grids; any other application
              // type uses the plain grid.
              if (instData.GetVariable("ApplicationType").ValueInt == 2)
              {
                // LinearisationTypeSel values 0, 3, 9, 10 and 128 each map to one image; any other
                // value leaves pictFilename empty while the line is still computed below.
                switch (instData.GetVariable("LinearisationTypeSel").ValueInt)
                {
                  case 0:
                    pictFilename = "PgBR_Current_Grid_DP.png";
                    break;
                  case 3:
                    pictFilename = "PgBR_Current_Grid_Q.png";
                    break;
                  case 128:
                    pictFilename = "PgXX_Current_Grid.png";
                    break;
                  case 9:
                    pictFilename = "PgBR_Current_Grid2_DP.png";
                    break;
                  case 10:
                    pictFilename = "PgBR_Current_Grid2_Q.png";
                    break;
                }
              }
              else
                pictFilename = "PgXX_Current_Grid.png";
              // The line is computed for every puls device whichever grid was chosen. Values 9 and
              // 10, which select the Grid2 images here, also switch GetCurrentLineSPF to its wider
              // coordinate range from x 26 to 423.
              if (functionNameSpace is MetScanPrMethods)
                p = GetCurrentLineMet(arg, currentLimitSetted, currentMode);
              else if (functionNameSpace is ProTracFunctions)
                p = GetCurrentLineProTrac(arg, currentLimitSetted, currentMode);
              else
                p = GetCurrentLineSPF(arg, currentLimitSetted, currentMode);
              break;
            // son devices get neither a file name nor points here.
            case ZalvarenSubDeviceId.MeasuringTypes.son:
              break;
            default:
              // The SIL check applies only to Met6xx with these two device type ids. IsSIL is
              // asked on a fresh MetScanPrMethods instance, regardless of the resolved function
              // set.
              if (subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
                if (context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391")
                {
                  MetScanPrMethods met = new MetScanPrMethods();
                  isSIL = met.IsSIL(arg);
                }
              // Modes 33 to 36 and 39 to 40 draw a line over a grid, 12 and 13 set a fixed pulse
              // picture without a line, and all other modes set nothing.
              switch (currentMode)
              {
                case 33:
                case 34:
                case 35:
                case 36:
                  // Device 161391 gets its own grid; it is the same id for which GetCurrentLineMet
                  // computes the line from the physical adjust range instead of the mode.
                  if (context.DeviceTypeId == "161391")
                    pictFilename = "PgXX_Current_Grid4.png";
                  else
                    pictFilename = "PgXX_Current_Grid.png";
                  if (functionNameSpace is MetScanPrMethods)
                    p = GetCurrentLineMet(arg, currentLimitSetted, currentMode);
                  else if (functionNameSpace is ProTracFunctions)
                    p = GetCurrentLineProTrac(arg, currentLimitSetted, currentMode);
                  else
                    p = GetCurrentLineSPF(arg, currentLimitSetted, currentMode);
                  break;
                case 39:
                case 40:
                  // Modes 39 and 40 use Grid3 whatever the device type. GetCurrentLineMet builds a
                  // line for them only for device 161391 and otherwise returns four points at
                  // (0,0).
                  pictFilename = "PgXX_Current_Grid3.png";
                  if (functionNameSpace is MetScanPrMethods)
                    p = GetCurrentLineMet(arg, currentLimitSetted, currentMode);
                  else if (functionNameSpace is ProTracFunctions)
                    p = GetCurrentLineProTrac(arg, currentLimitSetted, currentMode);
                  else
                    p = GetCurrentLineSPF(arg, currentLimitSetted, currentMode);
                  break;
                // Pulse modes set only the picture, so p keeps its five default points.
                case 12:
                  pictFilename = "PgXX_Current_FlowPulse.png";
                  break;
                case 13:
                  pictFilename = "PgXX_Current_ProbePulse.png";
                  break;
                case 37:
                  break;
                case 38:
                  break;
                default:
                  break;
              }
              break;
          }

        }
      }
      // Stores the chosen name in the inherited pictureFilename before loading, so it reflects the
      // picture actually drawn, including an empty name.
      pictureFilename = pictFilename;
      // The name is looked up under the pages subfolder of pictPath, while the SIL badge further
      // down comes from the misc subfolder.
      Image pict = LoadPictureFile(pictPath, @"pages\" + pictFilename);
      // Stretching the image to the bitmap's full size keeps the grid aligned with the fixed pixel
      // coordinates of the points, which are drawn on top afterwards.
      picture.DrawImage(pict, 0, 0, standardPictureWidth, standardPictureHeight);
      Pen forCurve = new Pen(Color.Red, 2);
      // DrawLines joins consecutive points with straight segments. The generators return two, four
      // or five points, giving one to four segments; for example, the four-point ramps draw a flat
      // start, a slope and a flat end.
      picture.DrawLines(forCurve, p);

      // Scale texts and the unit are only drawn for MET_TDR devices, and only with instance data,
      // as checked above.
      if (subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && instData != null)
      {
        // Label style shared by the two scale values and the unit text; the centred alignment is
        // switched to Near only for the unit.
        Font newFont = new Font("Microsoft Sans Serif", 7, FontStyle.Regular, GraphicsUnit.Point, 0);
        StringFormat alignment = new StringFormat();
        alignment.Alignment = StringAlignment.Center;
        alignment.LineAlignment = StringAlignment.Center;
        Brush brush = new SolidBrush(Color.FromArgb(90, 90, 90));

        // These hold variable names, not values: each application case names the pair of instance
        // variables whose values become the left and right scale labels.
        string minScaleTxt, maxScaleTxt;
        minScaleTxt = "";
        maxScaleTxt = "";
        // Stays 0 for applications not listed below, and that 0 then feeds FormatInfo and
        // UnitString.
        int unit = 0;
        // Used only for FormatInfo. The enum is cast straight from ApplicationTypeSel, so a number
        // matching no listed application lands in default.
        ProTracFunctions protracFunctions = new ProTracFunctions();

        switch ((ProTracFunctions.Applications)(instData.GetVariable("ApplicationTypeSel").ValueInt))
        {
          case ProTracFunctions.Applications.level:
            minScaleTxt = "LevelAdjustOutMin";
            maxScaleTxt = "LevelAdjustOutMax";
            unit = instData.GetVariable("LevelAdjustUnit").ValueInt;
            break;
          // Weigh scale and mass flow share the same adjust variables and unit.
          case ProTracFunctions.Applications.weighScale:
          case ProTracFunctions.Applications.massFlow:
            minScaleTxt = "WeighAdjustOutMin";
            maxScaleTxt = "WeighAdjustOutMax";
            unit = instData.GetVariable("WeighAdjustUnit").ValueInt;
            break;
          // For density the named variables serve only as density bounds. The displayed values are
          // recomputed below from density and flow, and the unit comes from PvUnit rather than
          // DensityAdjustUnit.
          case ProTracFunctions.Applications.density:
            minScaleTxt = "DensityAdjustOutMin";
            maxScaleTxt = "DensityAdjustOutMax";
            unit = instData.GetVariable("PvUnit").ValueInt;
            break;
          // Both count-rate applications, point level and x-ray alarm, take their labels from
          // count-rate variables with the fixed unit code 240.
          case ProTracFunctions.Applications.pointLevel:
            minScaleTxt = "PointLevelCountRateMax";
            maxScaleTxt = "PointLevelCountRateMin";
            // With adjust mode 0, the variable named by minScaleTxt is overwritten in the instance
            // data before being shown: it becomes the value named by maxScaleTxt times (1 -
            // delta/100). For example, 1000 with PointLevelPercentDeltai 20 gives 1000 × 0.8 =
            // 800. Drawing therefore changes the device data.
            if (instData.GetVariable("PointLevelAdjustMode").ValueInt == 0)
            {
              double minScaleVal = instData.GetVariable(maxScaleTxt).ValueDbl;
              // The percentage is divided as a float, so 25 becomes 0.25 rather than 0 as it would
              // under integer division.
              double wert = (double)(minScaleVal * (1f - (instData.GetVariable("PointLevelPercentDeltai").ValueInt / 100f)));
              instData.GetVariable(minScaleTxt).ValueDbl = wert;
            }
            unit = 240;
            break;
          case ProTracFunctions.Applications.xRayAlarm:
            minScaleTxt = "XRayAdjustCountRateMin";
            maxScaleTxt = "XRayAdjustCountRateMax";
            unit = 240;
            break;
          default:
            break;
        }

        // One number format, derived from the unit code, is used for both labels.
        int format = protracFunctions.FormatInfo(unit);
        // The unit text is resolved through the device type's unit table selection and is drawn in
        // brackets after the scale.
        string unitStr = DtmMethodsBase.UnitString(unit, context.TypeData.UnitTableSelection);

        string minStr = "0";
        string maxStr = "0";

        ProTracFunctions.Applications application = (ProTracFunctions.Applications)(instData.GetVariable("ApplicationTypeSel").ValueInt);
        // For density the labels show a product of density and flow rather than the density
        // bounds. Each density bound is converted to unit code 92 and each flow bound to code 19,
        // and the pairs are multiplied. The products are then converted from code 0x4b into the
        // display unit. For example, converted bounds 2 and 3 give 6 before the final conversion.
        if (application == ProTracFunctions.Applications.density)
        {
          UnitList um = new UnitList(UnitList.Table.Units);
          int unitDensity = instData.GetVariable("DensityAdjustUnit").ValueInt;
          double minDen = um.ConvertUnit(instData.GetVariable(minScaleTxt).ValueDbl, unitDensity, 92);
          double maxDen = um.ConvertUnit(instData.GetVariable(maxScaleTxt).ValueDbl, unitDensity, 92);
          int unitFlowtype = instData.GetVariable("FlowUnit").ValueInt;
          double minFlow = um.ConvertUnit(instData.GetVariable("FlowScalePvMin").ValueDbl, unitFlowtype, 19);
          double maxFlow = um.ConvertUnit(instData.GetVariable("FlowScalePvMax").ValueDbl, unitFlowtype, 19);
          // Lower bound pairs with lower and upper with upper, so the shown range spans minDen ×
          // minFlow to maxDen × maxFlow.
          double minFlowRate = minDen * minFlow;
          double maxFlowRate = maxDen * maxFlow;
          minFlowRate = um.ConvertUnit(minFlowRate, 0x4b, unit);
          maxFlowRate = um.ConvertUnit(maxFlowRate, 0x4b, unit);
          minStr = DocumentationUtil.FormattedValue(minFlowRate, format);
          maxStr = DocumentationUtil.FormattedValue(maxFlowRate, format);
        }
        else
        {
          // Other applications show the stored values of the named variables directly, formatted
          // with the unit's format.
          minStr = DocumentationUtil.FormattedValue(instData.GetVariable(minScaleTxt).ValueDbl, format);
          maxStr = DocumentationUtil.FormattedValue(instData.GetVariable(maxScaleTxt).ValueDbl, format);
        }
        // Fixed label positions on the bitmap: the min value is centred at x 109 and the max value
        // at x 287, both at y 183. The unit starts at x 327, left-aligned.
        PointF position = new PointF(109, 183);
        picture.DrawString(minStr, newFont, brush, position, alignment);
        position = new PointF(287, 183);
        picture.DrawString(maxStr, newFont, brush, position, alignment);
        alignment.Alignment = StringAlignment.Near;
        position = new PointF(327, 183);
        picture.DrawString("[" + unitStr + "]", newFont, brush, position, alignment);
      }

      // The badge sits 4 pixels from the right edge, centred vertically: x = width - badge width -
      // 4, y = height/2 - badge height/2. For example, a 400×200 bitmap and a 40×20 badge put it
      // at (356, 90).
      if (isSIL)
      {
        Image sil = LoadPictureFile(pictPath, @"misc\SilLabel.png");
        picture.DrawImage(sil, standardPictureWidth - sil.Width - 4, standardPictureHeight / 2 - sil.Height / 2, sil.Width, sil.Height);
      }

      return result;
    }

    /// <summary>
    /// Builds a four-point ramp. For device 161391 the ramp comes from the FB block's physical
    /// adjust values. Otherwise modes 33 to 36 and the limit flag pick fixed corners: 33 and 34
    /// rise to the right, while 35 and 36 fall. Any other mode returns four points at (0,0).
    /// </summary>
    [UsedVariables("FbAdjustMaxPhysical,FbAdjustMinPhysical,CurrentMaxSel")]
    [DtmFunction("Punkte für das Diagramm der Seite Stromausgang")]
    public Point[] GetCurrentLineMet(DtmMethodArgument arg, bool currentLimit, int currentMode)
    {
      // The plot spans x 90 to 306; the inner values mark where the slope starts and ends, with
      // slightly different offsets per mode.
      int xLeft = 90;         //  x-Wert im linken Bereich
      int xLeft2 = 103;       //  x-Wert im Übergang vom linken Bereich
      int xLeft3 = 102;       //  x-Wert im überganbg nach rechts
      int xLeIn = 106;        //  x-Wert am Ende des Übergangs

      int xRiIn = 288;        //  x-Wert am Anfang des Übergangs
      int xRi1 = 292;        //  x-Wert werden weiter nach rechts
      int xRi2 = 291;        //  x-Wert mache ich etwas breiter
      int xRight = 306;       //  x-Wert im rechten bereich

      // Bitmap y grows downward, so yStart 170 is the lowest level and yMax 47 the highest; a
      // rising line goes from a larger y to a smaller one.
      int yStart = 170;       //  y-Wert für 3,6 mA unten (3mA abgesetzt)
      int yLow = 148;        //  y-Wert für 3,8 mA unten,Bereich 1
      int yMin = 146;        //  y-Wert für 4.0 mA
      int yTop = 50;          //  y-Wert für 20 mA oben Bereich 1 und 3
      int yMax = 47;         //  y-Wert für 21.0 mA Bereich 3

      int start_ang_pt = 24;
      int stop_ang_pt = 0;
      // Pixels per physical unit across the plot: (306 - 90) / (24 - 0) = 216 / 24 = 9, using
      // integer division.
      int coor_per_unit = ((xRight - xLeft) / (start_ang_pt - stop_ang_pt));
      // Device 161391 ignores currentMode and currentLimit. FbAdjustMinPhysical sets where the
      // line leaves yMin and FbAdjustMaxPhysical where it reaches yTop, both read from FB block 1.
      // For example, min 2 and max 20 give x 90 + 9×2 = 108 and 90 + 9×20 = 270.
      if (arg.Context.DeviceTypeId == "161391")
      {
        double minimum_pt = arg.Variables.GetVariable("FbAdjustMaxPhysical", "FB", 1).ValueDbl;
        double maximum_pt = arg.Variables.GetVariable("FbAdjustMinPhysical", "FB", 1).ValueDbl;
        double maximum_coor = (double)xLeft + ((double)coor_per_unit * minimum_pt);
        double minimum_coor = (double)xLeft + ((double)coor_per_unit * maximum_pt);

        // The cast truncates toward zero, so 108.9 becomes 108.
        int intMaximum_coor = (int)maximum_coor;
        int intMinimum_coor = (int)minimum_coor;

        Point[] p = new Point[]{
          new Point(xLeft, yMin),  //  Achsenschnittpunkt unten links
          new Point(intMinimum_coor, yMin),  // 20mA bestromung
          new Point(intMaximum_coor, yTop),  // 20mA bestromung
          new Point(xRight, yTop)  // Oben rechts
        };
        return p;
      }
      else
      {
        // Each mode gives a flat start, one slope and a flat end. With currentLimit the two levels
        // are always closer together: mode 33 runs from y 146 to 50 with the limit and from 148 to
        // 47 without it.
        switch (currentMode)
        {
          // Mode 34 starts at yStart in both variants; the limit only changes the top, from yMax
          // to yTop.
          case 34:
            if (currentLimit)
            {
              Point[] p = new Point[]{
              new Point(xLeft, yStart),  //  Achsenschnittpunkt unten links
              new Point(xLeIn, yStart),
              new Point(xRiIn, yTop),
              new Point(xRight, yTop)  // Oben rechts
              };
              return p;
            }
            else
            {
              Point[] p = new Point[]{
              new Point(xLeft, yStart),  //  Achsenschnittpunkt unten links
              new Point(xLeIn, yStart),
              new Point(xRi1, yMax),
              new Point(xRight, yMax)  // Oben rechts
              };
              return p;
            }
          case 33:
            if (currentLimit)
            {
              Point[] p = new Point[]{
              new Point(xLeft, yMin),  //  Achsenschnittpunkt unten links
              new Point(xLeIn, yMin),
              new Point(xRiIn, yTop),
              new Point(xRight, yTop)  // Oben rechts
              };

              return p;
            }
            else
            {
              Point[] p = new Point[]{
              new Point(xLeft,  yLow),  //  Achsenschnittpunkt unten links
              new Point(xLeft2, yLow),  //  33,35 mA bestromung
              new Point(xRi1, yMax),
              new Point(xRight, yMax)  // Oben rechts
            };
              return p;
            }
          // Modes 35 and 36 mirror 33 and 34: the line starts high on the left and falls to the
          // right.
          case 35:
            if (currentLimit)
            {
              Point[] p = new Point[]{
              new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
              new Point(xLeIn, yTop),
              new Point(xRiIn, yMin),
              new Point(xRight, yMin)  // Oben rechts
              };
              return p;
            }
            else
            {
              Point[] p = new Point[]{
              new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
              new Point(xLeft3, yMax),  //  20.5,21 mA bestromung
              new Point(xRi2, yLow),
              new Point(xRight, yLow)  // Oben rechts
              };
              return p;
            }
          case 36:
            if (currentLimit)
            {
              Point[] p = new Point[]{
              new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
              new Point(xLeIn, yTop),
              new Point(xRiIn, yStart),
              new Point(xRight, yStart)  // Oben rechts
              };
              return p;
            }
            else
            {
              Point[] p = new Point[]{
              new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
              new Point(xLeft3, yMax),  //  20.5,21 mA bestromung
              new Point(xRiIn, yStart),
              new Point(xRight, yStart)  // Oben rechts
              };
              return p;
            }
          default:
            break;
        }
      }
      // Reached for modes other than 33 to 36 on devices other than 161391; the four points are
      // all (0,0).
      return new Point[4];
    }

    /// <summary>
    /// With HartAddress 0, the shape follows currentMode, CurrentMinSel, CurrentMaxSel and
    /// LinearisationTypeSel. With any other address the result is a flat line at yMin.
    /// </summary>
    [UsedVariables("HartAddress,CurrentMinSel,CurrentMaxSel,LinearisationTypeSel")]
    [DtmFunction("Punkte für das Diagramm der Seite Stromausgang")]
    [UsedFunctions("")]
    public Point[] GetCurrentLineSPF(DtmMethodArgument arg, bool currentLimit, int currentMode)
    {
      int yLow = 148;        //  y-Wert für 3,8 mA unten,Bereich 1
      int yMin = 146;        //  y-Wert für 4.0 mA
      int yTop = 50;          //  y-Wert für 20 mA oben Bereich 1 und 3
      int yMax = 47;         //  y-Wert für 21.0 mA Bereich 3

      // Modes that match no case below return these five points at (0,0).
      Point[] p = new Point[5];
      if (arg.Variables.GetVariable("HartAddress").ValueInt == 0)
      {
        // minScale 1 puts the low end at yLow (148) instead of yMin (146); maxScale 3 puts the
        // high end at yTop (50) instead of yMax (47).
        int minScale = arg.Variables.GetVariable("CurrentMinSel").ValueInt;
        int maxScale = arg.Variables.GetVariable("CurrentMaxSel").ValueInt;
        // Linearisation 9 and 10 use a wider plot from x 26 to 423 and add the V-shaped modes 39
        // and 40, which turn at xZero. All other values use the 90 to 306 plot and handle modes 33
        // and 35 only.
        switch (arg.Variables.GetVariable("LinearisationTypeSel").ValueInt)
        {
          case 9:
          case 10:
            // These locals are declared in this switch section, but their scope is the whole
            // switch block, so the default section below reassigns them instead of declaring new
            // ones.
            int xLeft = 26;         //  x-Wert im linken Bereich
            int xLeft2 = 37;       //  x-Wert im Übergang vom linken Bereich
            int xLeft3 = 33;       //  x-Wert im überganbg nach rechts
            int xLeft4 = 43;        //  x-Wert am Ende des Übergangs
            int xZero = 224;        // 0 mA Bestromung
            int xRiIn = 405;        //  x-Wert am Anfang des Übergangs
            int xRi1 = 415;        //  x-Wert werden weiter nach rechts
            int xRi2 = 411;        //  x-Wert mache ich etwas breiter
            int xRight = 423;       //  x-Wert im rechten bereich
            switch (currentMode)
            {
              case 33:
                // For example, minScale 1 and maxScale 3 give a ramp from y 148 up to y 50, while
                // minScale 0 and maxScale 0 give 146 up to 47.
                if ((minScale == 1) && (maxScale == 3))
                {
                  p = new Point[]{
                    new Point(xLeft,  yLow),  //  Achsenschnittpunkt unten links
                    new Point(xLeft2, yLow),  //  33,35 mA bestromung
                    new Point(xRiIn, yTop),
                    new Point(xRight, yTop)  // Oben rechts
                  };
                }
                else if ((minScale == 1) && (maxScale != 3))
                {
                  p = new Point[]{
                    new Point(xLeft,  yLow),  //  Achsenschnittpunkt unten links
                    new Point(xLeft2, yLow),  //  33,35 mA bestromung
                    new Point(xRi1, yMax),
                    new Point(xRight, yMax)  // Oben rechts
                  };
                }
                else if ((minScale != 1) && (maxScale == 3))
                {
                  p = new Point[]{
                    new Point(xLeft,  yMin),  //  Achsenschnittpunkt unten links
                    new Point(xLeft4, yMin),  //  33,35 mA bestromung
                    new Point(xRiIn, yTop),
                    new Point(xRight, yTop)  // Oben rechts
                  };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft,  yMin),  //  Achsenschnittpunkt unten links
                    new Point(xLeft4, yMin),  //  33,35 mA bestromung
                    new Point(xRi1, yMax),
                    new Point(xRight, yMax)  // Oben rechts
                  };
                }
                break;
              // Falling counterpart of mode 33: maxScale picks the starting height on the left and
              // minScale the ending height on the right.
              case 35:
                if (maxScale == 3)
                {
                  if (minScale == 1)
                  {
                    p = new Point[]{
                      new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
                      new Point(xLeft4, yTop),  //  20.5,21 mA bestromung
                      new Point(xRi2, yLow),
                      new Point(xRight, yLow)  // Oben rechts
                    };
                  }
                  else
                  {

                    p = new Point[]{
                      new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
                      new Point(xLeft4, yTop),  //  20.5,21 mA bestromung
                      new Point(xRiIn, yMin),
                      new Point(xRight, yMin)  // Oben rechts
                    };
                  }
                }
                else
                {
                  if (minScale == 1)
                  {
                    p = new Point[]{
                      new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
                      new Point(xLeft3, yMax),  //  20.5,21 mA bestromung
                      new Point(xRi2, yLow),
                      new Point(xRight, yLow)  // Oben rechts
                    };
                  }
                  else
                  {
                    p = new Point[]{
                      new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
                      new Point(xLeft3, yMax),  //  20.5,21 mA bestromung
                      new Point(xRiIn, yMin),
                      new Point(xRight, yMin)  // Oben rechts
                    };

                  }
                }
                break;
              // Mode 40 draws a V that is high at both ends and dips to yMin at xZero. The two
              // reassigned x values move the flat ends of the variant where maxScale is not 3.
              case 40:
                xLeft3 = 38;
                xRi1 = 410;

                if (maxScale == 3)
                {
                  p = new Point[]{
                    new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
                    new Point(xLeft4, yTop),  //  20.5,21 mA bestromung
                    new Point(xZero, yMin), // 0mA Bestromung
                    new Point(xRiIn, yTop),
                    new Point(xRight, yTop)  // Oben rechts
                  };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
                    new Point(xLeft3, yMax),  //  20.5,21 mA bestromung
                    new Point(xZero, yMin), // 0 mA Bestromung
                    new Point(xRi1, yMax),
                    new Point(xRight, yMax)  // Oben rechts
                  };
                }
                break;
              // Mode 39 is the inverse: low at both ends and peaking at yTop at xZero. xLeft2 and
              // xRi2 are reassigned for the minScale 1 variant.
              case 39:
                xLeft2 = 39;
                xRi2 = 409;
                if (minScale == 1)
                {
                  p = new Point[]{
                    new Point(xLeft, yLow),  //  Achsenschnittpunkt unten links
                    new Point(xLeft2, yLow),  //  33,35 mA bestromung
                    new Point(xZero, yTop), // 0 mA Bestromung
                    new Point(xRi2, yLow),
                    new Point(xRight, yLow)  // Oben rechts
                  };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft,  yMin),  //  Achsenschnittpunkt unten links
                    new Point(xLeft4, yMin),  //  33,35 mA bestromung
                    new Point(xZero, yTop), // 0 mA Bestromung
                    new Point(xRiIn, yMin),
                    new Point(xRight, yMin)  // Oben rechts
                  };
                }

                break;
              default:
                break;
            }
            break;
          default:
            // These are the same x coordinates GetCurrentLineMet uses for its plot.
            xLeft = 90;         //  x-Wert im linken Bereich
            xLeft2 = 103;       //  x-Wert im Übergang vom linken Bereich
            xLeft3 = 102;       //  x-Wert im überganbg nach rechts
            int xLeIn = 106;        //  x-Wert am Ende des Übergangs

            xRiIn = 288;        //  x-Wert am Anfang des Übergangs
            xRi1 = 292;        //  x-Wert werden weiter nach rechts
            xRi2 = 291;        //  x-Wert mache ich etwas breiter
            xRight = 306;       //  x-Wert im rechten bereich

            // Only modes 33 and 35 are handled here; 34, 36, 39 and 40 leave the five default
            // points.
            switch (currentMode)
            {
              case 33:
                if ((minScale == 1) && (maxScale == 3))
                {
                  p = new Point[]{
                    new Point(xLeft,  yLow),  //  Achsenschnittpunkt unten links
                    new Point(xLeft2, yLow),  //  33,35 mA bestromung
                    new Point(xRiIn, yTop),
                    new Point(xRight, yTop)  // Oben rechts
                  };
                }
                else if ((minScale == 1) && (maxScale != 3))
                {
                  p = new Point[]{
                    new Point(xLeft,  yLow),  //  Achsenschnittpunkt unten links
                    new Point(xLeft2, yLow),  //  33,35 mA bestromung
                    new Point(xRi1, yMax),
                    new Point(xRight, yMax)  // Oben rechts
                  };
                }
                else if ((minScale != 1) && (maxScale == 3))
                {
                  p = new Point[]{
                    new Point(xLeft,  yMin),  //  Achsenschnittpunkt unten links
                    new Point(xLeIn, yMin),  //  33,35 mA bestromung
                    new Point(xRiIn, yTop),
                    new Point(xRight, yTop)  // Oben rechts
                  };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft,  yMin),  //  Achsenschnittpunkt unten links
                    new Point(xLeIn, yMin),  //  33,35 mA bestromung
                    new Point(xRi1, yMax),
                    new Point(xRight, yMax)  // Oben rechts
                  };
                }
                break;
              case 35:
                if (maxScale == 3)
                {
                  if (minScale == 1)
                  {
                    p = new Point[]{
                      new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
                      new Point(xLeIn, yTop),  //  20.5,21 mA bestromung
                      new Point(xRi2, yLow),
                      new Point(xRight, yLow)  // Oben rechts
                    };
                  }
                  else
                  {

                    p = new Point[]{
                      new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
                      new Point(xLeIn, yTop),  //  20.5,21 mA bestromung
                      new Point(xRiIn, yMin),
                      new Point(xRight, yMin)  // Oben rechts
                    };
                  }
                }
                else
                {
                  if (minScale == 1)
                  {
                    p = new Point[]{
                      new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
                      new Point(xLeft3, yMax),  //  20.5,21 mA bestromung
                      new Point(xRi2, yLow),
                      new Point(xRight, yLow)  // Oben rechts
                    };
                  }
                  else
                  {
                    p = new Point[]{
                      new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
                      new Point(xLeft3, yMax),  //  20.5,21 mA bestromung
                      new Point(xRiIn, yMin),
                      new Point(xRight, yMin)  // Oben rechts
                    };

                  }
                }
                break;
            }
            break;
        }
      }
      else
      {
        // With a nonzero HartAddress the line is flat at yMin from x 90 to 306, regardless of
        // mode.
        int xLeft = 90;         //  x-Wert im linken Bereich
        int xRight = 306;       //  x-Wert im rechten bereich
        p = new Point[]{
              new Point(xLeft, yMin),  //  Achsenschnittpunkt unten links
              new Point(xRight, yMin)  // Oben rechts
          };
      }
      return p;

    }

    /// <summary>
    /// Handles modes 39 and 40, and other modes return four points at (0,0). For applications where
    /// IsCurrentOutput8to16 holds, the line is a step between two partial-range levels; otherwise
    /// it is a ramp with the same min/max rules as GetCurrentLineSPF. A nonzero HartAddress gives a
    /// flat line at yMin.
    /// </summary>
    [DtmFunction("Punkte für das Diagramm der Seite Stromausgang")]
    [UsedVariables("HartAddress,CurrentMinSel,CurrentMaxSel,ApplicationTypeSel")]
    public Point[] GetCurrentLineProTrac(DtmMethodArgument arg, bool currentLimit, int currentMode)
    {
      int xLeft = 90;         //  x-Wert im linken Bereich
      int xLeft2 = 103;       //  x-Wert im Übergang vom linken Bereich
      int xLeft3 = 102;       //  x-Wert im überganbg nach rechts
      int xLeIn = 106;        //  x-Wert am Ende des Übergangs

      // xRiIn 197 is where the step variants change level. Here xRi1 288 ends the slope, unlike
      // the other generators, where xRi1 is 292.
      int xRiIn = 197;        //  x-Wert am Anfang des Übergangs
      int xRi1 = 288;        //  x-Wert werden weiter nach rechts
      int xRi2 = 292;        //  x-Wert mache ich etwas breiter
      int xRi3 = 291;        //  x-Wert mache ich noch etwas nach Rechtsbreiter
      int xRight = 306;       //  x-Wert im rechten bereich

      int yLow = 148;        //  y-Wert für 3,8 mA unten,Bereich 1
      int yMin = 146;        //  y-Wert für 4.0 mA
      // yRi2 122 lies below yRi3 74 on the bitmap, so mode 39's step goes down from 74 to 122 and
      // mode 40's goes up.
      int yRi2 = 122;       //  y-wert part range 6 - 10 mA
      int yRi3 = 74;        //  y-wert part range 8 - 16 mA
      int yTop = 50;          //  y-Wert für 20 mA oben Bereich 1 und 3
      int yMax = 47;         //  y-Wert für 21.0 mA Bereich 3

      Point[] p = new Point[4];
      if (arg.Variables.GetVariable("HartAddress").ValueInt == 0)
      {
        int minScale = arg.Variables.GetVariable("CurrentMinSel").ValueInt;
        int maxScale = arg.Variables.GetVariable("CurrentMaxSel").ValueInt;

        // The cast requires the context's namespace to resolve to ProTracFunctions, which
        // getPicture checks before calling; any other type would make the cast throw
        // InvalidCastException.
        ProTracFunctions protracksp = (ProTracFunctions)DtmMethodsBase.GetFunctionsByNamespace(arg.Context.FunctionNameSpace);

        switch (currentMode)
        {
          case 39:
            // application is declared here, but because it shares the switch block's scope, case
            // 40 reassigns it rather than redeclaring it.
            ProTracFunctions.Applications application = (ProTracFunctions.Applications)(arg.Variables.GetVariable("ApplicationTypeSel").ValueInt);
            if (protracksp.IsCurrentOutput8to16(application))
            {
              // Points two and three share x xRiIn, so the step has a vertical segment there.
              p = new Point[]{
                new Point(xLeft, yRi3),
                new Point(xRiIn, yRi3),
                new Point(xRiIn, yRi2),
                new Point(xRight, yRi2)  // Oben rechts
                  };
            }
            else
            {
              // Same min/max rule as GetCurrentLineSPF mode 33: minScale 1 starts at yLow and
              // maxScale 3 ends at yTop; otherwise the ends are yMin and yMax.
              if (minScale == 1)
              {
                if (maxScale == 3)
                {
                  p = new Point[]{
                    new Point(xLeft,  yLow),  //  Achsenschnittpunkt unten links
                    new Point(xLeft2, yLow),  //  33,35 mA bestromung
                    new Point(xRi1, yTop),
                    new Point(xRight, yTop)  // Oben rechts
                  };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft,  yLow),  //  Achsenschnittpunkt unten links
                    new Point(xLeft2, yLow),  //  33,35 mA bestromung
                    new Point(xRi2, yMax),
                    new Point(xRight, yMax)  // Oben rechts
                  };
                }
              }
              else
              {
                if (maxScale == 3)
                {
                  p = new Point[]{
                    new Point(xLeft,  yMin),  //  Achsenschnittpunkt unten links
                    new Point(xLeIn, yMin),  //  33,35 mA bestromung
                    new Point(xRi1, yTop),
                    new Point(xRight, yTop)  // Oben rechts
                  };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft,  yMin),  //  Achsenschnittpunkt unten links
                    new Point(xLeIn, yMin),  //  33,35 mA bestromung
                    new Point(xRi2, yMax),
                    new Point(xRight, yMax)  // Oben rechts
                  };
                }
              }
            }

            break;
          case 40:
            application = (ProTracFunctions.Applications)(arg.Variables.GetVariable("ApplicationTypeSel").ValueInt);
            if (protracksp.IsCurrentOutput8to16(application))
            {
              p = new Point[]{
                new Point(xLeft, yRi2),
                new Point(xRiIn, yRi2),
                new Point(xRiIn, yRi3),
                new Point(xRight, yRi3)  // Oben rechts
                  };
            }
            else
            {
              // Falling mirror of mode 39: the slope ends at xRi3 291 for minScale 1 and at xRi1
              // 288 otherwise.
              if (maxScale == 3)
              {
                if (minScale == 1)
                {
                  p = new Point[]{
                    new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
                    new Point(xLeIn, yTop),  //  20.5,21 mA bestromung
                    new Point(xRi3, yLow),
                    new Point(xRight, yLow)  // Oben rechts
                        };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft, yTop),  //  Achsenschnittpunkt unten links
                    new Point(xLeIn, yTop),  //  20.5,21 mA bestromung
                    new Point(xRi1, yMin),
                    new Point(xRight, yMin)  // Oben rechts
                        };
                }
              }
              else
              {
                if (minScale == 1)
                {
                  p = new Point[]{
                    new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
                    new Point(xLeft3, yMax),
                    new Point(xRi3, yLow),
                    new Point(xRight, yLow)  // Oben rechts
                        };
                }
                else
                {
                  p = new Point[]{
                    new Point(xLeft, yMax),  //  Achsenschnittpunkt unten links
                    new Point(xLeft3, yMax),
                    new Point(xRi1, yMin),
                    new Point(xRight, yMin)  // Oben rechts
                        };

                }
              }
            }
            break;
          // Modes other than 39 and 40 return the initial four points at (0,0).
          default:
            break;
        }
      }
      else
      {
        p = new Point[]{
                new Point(xLeft, yMin),
                new Point(xRight, yMin)
            };
      }
      return p;

    }

    /// <summary>
    /// Wildcard covering the PgXX_Current_ picture names; the name actually drawn is stored in
    /// pictureFilename by getPicture.
    /// </summary>
    public override string PictureFile
    {
      get { return "PgXX_Current_*"; }
    }
  }
}
