/*
 * Builds special device-documentation pages as SXmlElement trees that are added under a
 * caller-supplied parent element. SetEnv stores the device data, parameters, transactions, DTM
 * context and text provider in static fields, so it must run before any page is built, and every
 * page built afterwards shares that one environment. BuildSpecialPage maps a page name to a
 * builder method and returns a status code. Linearisierung produces the linearization page: a
 * table of support points with percent, linearized-percent and optional scaled columns, and a
 * curve chart. It stores the chart bitmap in the shared static images collection, and it adds a
 * tank-definition element when one is stored with the table.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using System.Diagnostics;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public partial class SpecialPages
    {
        /// <summary>
        /// Shared collection of rendered page pictures, created on first use by Linearisierung.
        /// Image elements in the generated XML name a picture in this collection, and a picture
        /// with the same name is replaced rather than added twice.
        /// </summary>
        public static PictureCollection images;

        /// <summary>
        /// Static environment written only by SetEnv and read by the page builders; a later SetEnv
        /// call replaces it for all subsequent builds.
        /// </summary>
        private static DtmContext context;
        private static InstanceVariables devData;
        private static TextProvider dictionary;
        private static Parameters paramList;
        private static Transactions transactionsList;

        /// <summary>
        /// Must be called before BuildSpecialPage, because the builders dereference these fields
        /// (context, devData, dictionary, paramList) without checking them.
        /// </summary>
        public static void SetEnv(InstanceVariables dev, Parameters para, Transactions transList, DtmContext cont, TextProvider dict)
        {
            context = cont;
            devData = dev;
            dictionary = dict;
            paramList = para;
            transactionsList = transList;
        }

        public static int BuildSpecialPage(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            return BuildSpecialPage(sPageName, parentElement, BlockNo, "");
        }
        /// <summary>
        /// Returns 1 when a builder ran, 0 for page names handled by returning 0 without adding
        /// elements, -1 for an unknown name. Echokurve, DeviceDetails and ComparisonCurve supply
        /// their own return value instead. For example, "Foo" returns -1, "Messwerte" returns 0 and
        /// "LinearisierungTabelle" returns 1.
        /// </summary>
        public static int BuildSpecialPage(string sPageName, SXmlElement parentElement, int BlockNo, string sChildList)
        {
            int Retour = 1;

            try
            {
                // A new instance per call; all shared state lives in the static fields, so the
                // instance carries nothing between calls.
                SpecialPages pages = new SpecialPages();
                switch (sPageName) 
                {
                    //Kann Aufgabengebiet übernehmen
                    case "Configuration":
                    // Every name in this group yields 0 and adds nothing to parentElement.
                    case "Messwerte":
                    case "DTMTrend":
                    case "Simulation":
                    case "Comtest":
                    case "FirmwareUpdate":
                    case "DcMeasurement":
                    case "RealtimeClock":
                    case "ConfigurationMet":
                    case "MeasValuesMet":
                    case "SimulationMet6xx":
                    case "DiagnoseMetScanPrPage":
                    case "ScanMstPage":
                    case "C62Messstelle":
                    case "SimulationProTrac":
                    case "ErrorOverview":
                        Retour = 0;
                        break;
                    case "LinearisierungTabelle":
                        pages.Linearisierung(sPageName, parentElement, BlockNo);
                        break;
                    case "LinearisierungTabelleFlex80":
                        pages.LinearisierungFlex80(sPageName, parentElement, BlockNo);
                        break;
                    case "LinearisierungTabelleBar80":
                        pages.LinearisierungBar80(sPageName, parentElement, BlockNo);
                        break;
                    case "LinearisierungTabelleFmcw":
                        pages.LinearisierungFmcw(sPageName, parentElement, BlockNo);
                        break;
                    case "StoersignalEditieren":
                        Retour = 0;
                        break;
                    case "Echodaten":
                        Retour = 0;
                        break;
                    case "Echokurve":
                        // The status comes from the builder itself rather than the default 1.
                        Retour = pages.Echokurve(sPageName, parentElement, BlockNo);
                        break;
                    case "GeraeteTrend":
                        pages.ShowTrend(sPageName, parentElement, BlockNo);
                        break;
                    case "GeraetetrendEinstellungen":
                        Retour = 0;
                        break;
                    case "DeviceDetails":
                        Retour = pages.DeviceDetails(sPageName, parentElement, BlockNo);
                        break;
                    case "DiagnoseModbus":
                        pages.DiagnoseModbus(sPageName, parentElement, BlockNo);
                        break;
                    case "DiagnoseSensor":
                    case "DiagnoseSensorP3":
                        pages.DiagnoseSensor(sPageName, parentElement, BlockNo);
                        break;
                    case "Sensorlinearisierung":
                        pages.SensorLinearisierung(sPageName, parentElement, BlockNo);
                        break;
                    case "EventList":
                        pages.EventList(sPageName, parentElement, BlockNo);
                        break;
                    case "InputMetScan":
                        pages.InputMetScan(sPageName, parentElement, BlockNo);
                        break;
                    case "OutputsMetScan":
                        pages.OutputsMetScan(sPageName, parentElement, BlockNo);
                        break;
                    case "DisplayMetScanPrPage":
                        pages.DisplayMetScanPrPage(sPageName, parentElement, BlockNo);
                        break;
                    case "DeviceTrendList":
                        pages.DeviceTrendList(sPageName, parentElement, BlockNo);
                        break;
                    case "DeviceTrendConfig":
                        Retour = 0;
                        break;
                    case "TrendMemoryManagement":
                        pages.TrendMemoryManagement(sPageName, parentElement, BlockNo);
                        break;
                    case "StoermeldeRelaisPage":
                        pages.StoermeldeRelaisPage(sPageName, parentElement, BlockNo);
                        break;
                    case "C62Input":
                        pages.C62Input(sPageName, parentElement, BlockNo);
                        break;
                    case "DisplayC62":
                        pages.DisplayC62(sPageName, parentElement, BlockNo);
                        break;
                    case "ErrorOverviewP3":
                        pages.ErrorOverviewP3(sPageName, parentElement, BlockNo);
                        break;
                    case "EventOverview":
                        pages.ErrorOverviewProTrac(sPageName, parentElement, BlockNo);
                        break;
                    case "DeviceTrend":
                        Retour = 0;
                        break;
                    case "DeviceTrendStatusP3":
                        pages.DeviceTrendStatusP3(sPageName, parentElement, BlockNo);
                        break;
                    case "DeviceTrendStatusProTrac":
                        pages.DeviceTrendStatusProTrac(sPageName, parentElement, BlockNo);
                        break;
                    case "AdjLinearization":
                        pages.AdjLinearization(sPageName, parentElement, BlockNo);
                        break;
                    case "Adj1Point":
                        pages.Adj1Point(sPageName, parentElement, BlockNo);
                        break;
                    case "AdjPointXRay":
                        pages.AdjPointXRay(sPageName, parentElement, BlockNo);
                        break;
                    case "TempComp":
                        pages.TempComp(sPageName, parentElement, BlockNo);
                        break;
                    case "InputSummation":
                        // Only these five builders receive sChildList; all other cases ignore it.
                        pages.InputSummation(sPageName, parentElement, BlockNo, sChildList);
                        break;
                    case "InputStandardize":
                        pages.InputStandardize(sPageName, parentElement, BlockNo, sChildList);
                        break;
                    case "InputXRayAlarm":
                        pages.InputXRayAlarm(sPageName, parentElement, BlockNo, sChildList);
                        break;
                    case "InputVaporComp":
                        pages.InputVaporComp(sPageName, parentElement, BlockNo, sChildList);
                        break;
                    case "VaporComp":
                        pages.VaporComp(sPageName, parentElement, BlockNo, sChildList);
                        break;
                    case "ComparisonCurve":
                        Retour = pages.ComparisonCurve(sPageName, parentElement, BlockNo);
                        break;
                    case "EchoCurveStorage":
                        Retour = 0;
                        break;
                    case "EchoCurveStorageStatusP3":
                        pages.EchoCurveStorageStatusP3(sPageName, parentElement, BlockNo);
                        break;
                    case "DeviceMemory":
                        pages.DeviceMemory(sPageName, parentElement, BlockNo);
                        break;
                    case "Laborparameter":
                        pages.LaborparameterP3(sPageName, parentElement, BlockNo);
                        break;
                    default:
                        // Names not matched by any case are reported as -1 so the caller can tell
                        // them apart from recognised pages.
                        Retour = -1;
                        break;
                }

            }
            catch (System.Exception ex)
            {
                // Only the message is traced. Retour keeps whatever value it held when the
                // exception was thrown, so a void builder that fails still reports 1, and any
                // elements it already added stay under parentElement.
                Trace.WriteLine("SpecialPage Exception: " + ex.Message);
            }

            return Retour;
        }

        /// <summary>
        /// Adds nothing unless a selection variable exists and its value is at least 128 (a DTM
        /// list). Otherwise it appends the table parameter and the chart parameter, plus a
        /// tank-definition element when the stored definition is serialized.
        /// </summary>
        private void Linearisierung(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // Resolved from the context namespace; used below both for the P3 type test and for
            // Scaled0And100PercentValues in the non-flex branch.
            DtmMethodsBase dtmMeth = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            int iLinSelVal = -1;
            string strChart = "LinearizationCurve";

            // Looked up per block; the Fb-prefixed name is the fallback when this one is absent.
            InstanceVariable devLinSel = VariablesAccess.GetInstanceVariable("LinearisationTypeSel", BlockNo);

            //bei Linlist-Operation muss ein anderer Parameter angesprochen werden
            if (devLinSel == null)
                devLinSel = VariablesAccess.GetInstanceVariable("FbLinearisationTypeSel", BlockNo);

            if (devLinSel != null)
            {
                iLinSelVal = devLinSel.ValueInt;
                // Values of 128 and up select a DTM-held list; the caption later shows value minus
                // 127, so 128 is list 1 and 130 is list 3.
                if (iLinSelVal >= 128) //dtm list
                {
                    // A negative block number resets the index to -1. That index is used for every
                    // LinTabX/LinTabY lookup and selects the generic caption text "4204" instead
                    // of the numbered one.
                    if (BlockNo < 0)
						iLinSelVal = -1;
					
					// Its string value drives two decisions: a trailing "<Scaled/>" adds the
					// scaled column, and a leading "<" makes it a serialized curve definition for
					// the tank section.
					InstanceVariable tankDefinition = VariablesAccess.GetInstanceVariable("LinTabX", iLinSelVal);
                    string lstrStructuredValue = tankDefinition.ValueStr;
                    bool linTypeIsScaled = lstrStructuredValue.EndsWith("<Scaled/>");

                    DtmMethodArgument mArg = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);

                    // Defaults map 0 % to 0.0 and 100 % to 100.0 with three decimals; the branches
                    // below overwrite them.
                    double st0 = 0.0;
                    double st100 = 100.0;
                    int ScalingUnit = 0;
                    bool dialogDisplaysPercent = true;
                    string percentUnit = "%";
                    string headerPercent = "Lin %";
                    string percentFormat = "0.000";
                    string scaledFormat = "0.000";
                    // For P3 flex devices the 0 % and 100 % scaled values are derived from the
                    // device's own adjustment, scaling, vessel geometry and support points through
                    // LinTabManager, not from the generic method.
                    if(dtmMeth is P3Functions && P3Functions.IsFlex(context.DeviceTypeId))
                    {
                        LinTabManager ltm = new LinTabManager();

                        double adjDist0 = 0.0;
                        double adjDist100 = 100.0;
                        MetScanPrMethods metScanPrMethods = new MetScanPrMethods();
                        P3Functions p3 = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(mArg.Context.FunctionNameSpace);
                        // Converts the physical min/max adjustment and its percent pair into
                        // distances for 0 % and 100 %, returned through the two ref arguments.
                        metScanPrMethods.NormalizePhysAdjTo100Percent(devData.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl, 
							devData.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl, 
							devData.GetVariable("Level_AdjustmentData_MinPercentValue").ValueDbl, 
							devData.GetVariable("Level_AdjustmentData_MaxPercentValue").ValueDbl, 
							ref adjDist0, ref adjDist100);
                        ltm.AdjDist0 = (float)adjDist0;
                        ltm.AdjDist100 = (float)adjDist100;

                        // The min/max scale parameter names depend on the device, so they are
                        // asked from P3Functions with the current method argument.
                        ltm.Scale0 = (float)devData.GetVariable(p3.GetParNameMinScale(mArg)).ValueDbl;
                        ltm.Scale100 = (float)devData.GetVariable(p3.GetParNameMaxScale(mArg)).ValueDbl;

                        ltm.SocketH = (float)devData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl;
                        ltm.VesselH = (float)devData.GetVariable("LinarizationCurve_VesselHeight").ValueDbl;

                        // These arrays are read from devData directly, not through the
                        // block-indexed lookup used for the table below.
                        InstanceVariableArray distances = (InstanceVariableArray)devData.GetVariable("LinTabX");
                        InstanceVariableArray percentages = (InstanceVariableArray)devData.GetVariable("LinTabY");

                        // Feeds support points in order and stops after the first one whose
                        // distance is 100 or more; that point is still fed. Percentages is indexed
                        // with the same idx, so it needs at least as many entries as distances.
                        for (int idx = 0; idx < distances.Variables.Count; idx++)
                        {
                            float distance = (float)distances.Variables[idx].ValueDbl;
                            float percentage = (float)percentages.Variables[idx].ValueDbl;
                            ltm.InitPercentTablePoint(distance, percentage, idx);
                            if(distance >= 100.0f)
                                break;
                        }

                        // Scaled values the manager shows at 0 % and 100 % become the endpoints of
                        // the linear mapping used for the scaled column.
                        float scaled0 = ltm.GetDisplayedScaled(0.0f);
                        float scaled100 = ltm.GetDisplayedScaled(100.0f);

                        st0 = scaled0;
                        st100 = scaled100;

                        ScalingUnit = devData.GetVariable(p3.GetParNameScalingUnit(mArg)).ValueInt;
                        // On flex devices the column headers come from the text provider with a
                        // percent suffix instead of the fixed "%" and "Lin %".
                        percentUnit = dictionary.Text("78") + " [%]";
                        headerPercent = dictionary.Text("2610") + " [%]";
                        // Decimal count comes from the LinTabX parameter's FormatInfo, defaulting
                        // to 3, so the default format is "0.000".
                        percentFormat = "0." + new string('0', (int)paramList.Items["LinTabX"].GetPropertyValue("FormatInfo", 3));

                        // Scaled values use the device's scaling-format digit count; for example a
                        // value of 2 gives "0.00".
                        scaledFormat = "0." + new string('0', devData.GetVariable(p3.GetParNameScalingFormat(mArg)).ValueInt);
                    }
                    else
                    {
                        // Generic devices get st0, st100 and the unit from the method class by
                        // ref, and scaled values reuse the percent format.
                        dialogDisplaysPercent = dtmMeth.Scaled0And100PercentValues(mArg, ref st0, ref st100, ref ScalingUnit);
                        percentFormat = "0." + new string('0', (int)paramList.Items["LinTabX"].GetPropertyValue("FormatInfo", 3));
                        scaledFormat = percentFormat;
                    }
                    // Straight line through (0 %, st0) and (100 %, st100). Example: st0 = 0 and
                    // st100 = 500 give slope 5, so 40 % maps to 200.
                    double slope = (st100 - st0) / 100.0;
                    double offset = st0;
                    // An empty unit text leaves the scaled header without brackets.
                    UnitList Unit = new UnitList(2);
                    string Inch = Unit.Unit(ScalingUnit);

                    #region Tank Definition
                    // Table parameter: columns ID, Percent, LinPercent and, for scaled tables
                    // only, Scaled; visibility and sync state come from LinTabX at the selected
                    // index.
                    SXmlElement Para = new SXmlElement("Parameter");
                    Documentation.AddAttribute("Name", "LinTab", Para);
                    if (iLinSelVal == -1)
                        Documentation.AddAttribute("Text", dictionary.Text("4204"), Para);
                    else
                        Documentation.AddAttribute("Text", dictionary.Text("6007", (devLinSel.ValueInt - 127).ToString()), Para);
                    Documentation.AddAttribute("Visible", VariablesAccess.IsVisible("LinTabX", iLinSelVal).ToString(), Para);
                    Documentation.AddAttribute("Synchronized", VariablesAccess.IsSyncronized("LinTabX", iLinSelVal).ToString(), Para);
                    SXmlElement LinTab = new SXmlElement("Table");
                    Documentation.AddAttribute("Name", "LinTab", LinTab);
                    Documentation.AddAttribute("Visible", true.ToString(), LinTab);
                    SXmlElement Number = new SXmlElement("Column");
                    Documentation.AddAttribute("Name", "Numbers", Number);
                    Documentation.AddAttribute("Text", "ID", Number);
                    SXmlElement PercentageList = new SXmlElement("Column");
                    Documentation.AddAttribute("Name", "Percent", PercentageList);
                    Documentation.AddAttribute("Text", percentUnit, PercentageList);
                    SXmlElement LinPercentageList = new SXmlElement("Column");
                    Documentation.AddAttribute("Name", "LinPercent", LinPercentageList);
                    Documentation.AddAttribute("Text", headerPercent, LinPercentageList);
                    SXmlElement ScalingList = new SXmlElement("Column");
                    Documentation.AddAttribute("Name", "Scaled", ScalingList);
                    if (Inch != "")
                        Documentation.AddAttribute("Text", dictionary.Text("10") + " [" + Inch + "]", ScalingList);
                    else
                        Documentation.AddAttribute("Text", dictionary.Text("10"), ScalingList);
                    #endregion

                    #region Tabellenelemente mit den Stützpunkten
                    // The `as` casts assume both variables exist as arrays; y is sized from
                    // Percentages but filled by the Distances loop index.
                    InstanceVariableArray Distances = VariablesAccess.GetInstanceVariable("LinTabX", iLinSelVal) as InstanceVariableArray;
                    InstanceVariableArray Percentages = VariablesAccess.GetInstanceVariable("LinTabY", iLinSelVal) as InstanceVariableArray;
                    double[] x = new double[Distances.Variables.Count];
                    double[] y = new double[Percentages.Variables.Count];
                    // Row numbers and element names are 1-based. When a distance of 100 or more is
                    // reached, valPair is set to Count, so that row is the last one written.
                    // Unwritten x/y entries remain 0.0 and still go to the chart.
                    for (int valPair = 0; valPair < Distances.Variables.Count; valPair++)
                    {
                        // Each value is parsed from its string and re-formatted with
                        // percentFormat; for example 12.5 with three digits is written with digits
                        // 12.500.
                        string sX = Distances.Variables[valPair].ValueStr;
                        double dX = DtmMethodsBase.DoubleParse(sX);
                        sX = dX.ToString(percentFormat);
                        string sY = Percentages.Variables[valPair].ValueStr;
                        double dY = DtmMethodsBase.DoubleParse(sY);
                        sY = dY.ToString(percentFormat);
                        AddParameter("LinTabX_" + (valPair+1), (valPair+1).ToString(), sX, PercentageList);
                        AddParameter("LinTabY_" + (valPair + 1), (valPair + 1).ToString(), sY, LinPercentageList);
                        AddParameter("Number_" + (valPair + 1), (valPair + 1).ToString(), (valPair + 1).ToString(), Number);
                        if(linTypeIsScaled)
                        {
                            // Uses sY after re-formatting, so the scaled value is computed from
                            // the rounded linearized percent. Example: sY 40.000, slope 5, offset
                            // 0 gives 200.000 with three digits.
                            string sScaled = ((DtmMethodsBase.DoubleParse(sY) * slope) + offset).ToString(scaledFormat);
                            AddParameter("Scaled_" + (valPair + 1), (valPair + 1).ToString(), sScaled, ScalingList);
                        }
                        // The chart arrays take the unrounded double values, not the formatted
                        // strings.
                        x[valPair] = Distances.Variables[valPair].ValueDbl;
                        y[valPair] = Percentages.Variables[valPair].ValueDbl;
                        if (Distances.Variables[valPair].ValueDbl >= 100.0)
                            valPair = Distances.Variables.Count;
                    }
                    // Column order in the table is fixed here: ID, percent, linearized percent,
                    // then scaled when present.
                    LinTab.AddElement(Number);
                    LinTab.AddElement(PercentageList);
                    LinTab.AddElement(LinPercentageList);
                    if(linTypeIsScaled)
                        LinTab.AddElement(ScalingList);
                    Para.AddElement(LinTab);
                    parentElement.AddElement(Para);
                    #endregion

                    #region Grafik
                    // Second parameter holds only an Image element whose Name links it to the
                    // picture stored in images under strChart.
                    Para = new SXmlElement("Parameter");
                    Documentation.AddAttribute("Name", sPageName + "_Curve", Para);
                    Documentation.AddAttribute("Text", dictionary.Text("3343"), Para);
                    Documentation.AddAttribute("Visible", true.ToString(), Para);
                    Documentation.AddAttribute("Synchronized", true.ToString(), Para);
                    SXmlElement Graph = new SXmlElement("Image");
                    Documentation.AddAttribute("Name", strChart, Graph);
                    Para.AddElement(Graph);

                    parentElement.AddElement(Para);

                    if (SpecialPages.images == null)
                        SpecialPages.images = new PictureCollection();
                    // View settings are read from the DTM's xml folder on every call; the standard
                    // background colour applies unless the device is a P3 flex.
                    ViewSettings viewSettings = ViewSettings.LoadFromFile(context.DtmPath + "\\xml\\ViewSettings.xml");
                    Color linColor = viewSettings.LinearisationBackgroundColorStandard;

                    ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);

                    if(subDeviceId.Plattform == "P3" && subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex)
                        linColor = viewSettings.LinearisationBackgroundColorNeutral;

                    // Renders the x/y support points into a 400 by 400 bitmap with the chosen
                    // background colour.
                    System.Drawing.Bitmap bm = LintabGraph.GetBitmap(x, y, 400, 400, 10f, linColor);
                    Picture pic = new Picture(bm);
                    pic.Name = strChart;
                    pic.Text = strChart + ".png";
                    // Removes a previous chart of the same name before adding, so repeated builds
                    // do not accumulate stale "LinearizationCurve" pictures.
                    if (SpecialPages.images.GetItemByName(strChart) != null)
                        SpecialPages.images.Remove(SpecialPages.images.GetItemByName(strChart));
                    SpecialPages.images.Add(pic);

                    // Only a value starting with "<" is deserialized as a curve definition; its
                    // element is appended after the table and chart.
                    if (tankDefinition.ValueStr.StartsWith("<"))
                    {
                        LinCurveDefinition lcd = LinCurveDefinition.DeSerialize(tankDefinition.ValueStr);
                        SXmlElement ele = LinTabTankDefinition(lcd);
                        parentElement.AddElement(ele);
                    }
                    #endregion
                }
            }
        }
    }
}
