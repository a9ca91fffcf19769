/*
 * Generates the linearization section of the device documentation for one block as SXmlElement
 * trees plus a curve bitmap. LinearisierungBar80 reads unit codes, adjustment data and the
 * LinTabX/LinTabY point arrays from the device. It loads them into a LinTabManagerBar, which turns
 * every point into a displayed percent, height, linearized percent and scaled value, and then
 * writes one row per point into a raw table and a scaled table. The tank viewer must be fully set
 * up and CalculateToScaledTank called before any GetDisplayed call. Results go into parentElement
 * and into the shared images collection, which is created on first use.
 */
using System;
using System.Collections.Generic;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public partial class SpecialPages
    {
        /// <summary>
        /// Builds the linearization documentation for one block: a raw table, a scaled table with
        /// extra rows where the curve crosses 0 % and 100 %, a curve image, an optional vessel
        /// drawing and an info page for the scaled range. Any exception ends the method silently,
        /// so elements already added to parentElement stay and the rest are missing.
        /// </summary>
        private void LinearisierungBar80(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            try
            {
                // Starts at -1 and keeps that value when the selection variable is missing, in
                // which case the outer if skips everything and parentElement is left unchanged.
                int LinTypeSelected = -1;
                // One name serves as the Name of the curve Image element and of the Picture stored
                // in images, which ties the XML element to the bitmap. It is also the key used to
                // replace an earlier picture.
                string sPageLable = "LinearizationCurve";

                //=== Values ===
                //
                InstanceVariable var = VariablesAccess.GetInstanceVariable("LinearisationTypeSel", BlockNo);
                if (var != null)
                {
                    LinTypeSelected = var.ValueInt;
                    // Only selection values of 128 and above produce documentation; smaller values
                    // or a missing variable add nothing at all.
                    if (LinTypeSelected >= 128)
                    {
                        // From here on the selection is -1. That value is passed as the instance
                        // index for LinTabX and LinTabY and for the visibility and synchronization
                        // queries below.
                        LinTypeSelected = -1;

                        //==Linearisierungstabelle
                        //
                        InstanceVariable linTabXVariable = VariablesAccess.GetInstanceVariable("LinTabX", LinTypeSelected);
                        // linTabXVariable is read again near the end to decide whether a vessel
                        // drawing is added. If the lookup returns null, ValueStr throws here and
                        // the outer catch ends the method before anything is added.
                        string sLinTabX = linTabXVariable.ValueStr;

                        //Einheiten
                        P3BarFunctions functions = (P3BarFunctions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        // The functions object from the line above is cast to P3BarFunctions, so
                        // any other type throws InvalidCastException and ends the method.
                        // methodArgument bundles device data, context, dictionary, block number
                        // and parameter list for every functions call below.
                        DtmMethodArgument methodArgument = new DtmMethodArgument(devData, context, dictionary, BlockNo, paramList);
                        // ul maps unit codes to unit text with Unit and unit text back to codes
                        // with UnitNo. All column headers and value texts take their units from
                        // it.
                        UnitList ul = functions.GetUnitList(methodArgument);

                        //Skalierungstabelle
                        //
                        double minScale = 0;
                        // These defaults are overwritten once the tank viewer has been calculated.
                        double maxScale = 100;

                        // Unit texts for the physical value, the scaling and the device flow unit.
                        // Each is looked up by the integer code stored in its device variable.
                        string PhysicalValueUnit;
                        string ScalingUnit;
                        string DeviceUnitText;
                        PhysicalValueUnit = ul.Unit(devData.GetVariable("DeviceUnits_PhysicalValueUnit").ValueInt);
                        // The name of the scaling unit variable is resolved through the functions
                        // object instead of being fixed here; the same call is made again when the
                        // tank viewer is configured.
                        ScalingUnit = ul.Unit(devData.GetVariable(functions.GetParNameScalingUnit(methodArgument)).ValueInt);
                        DeviceUnitText = ul.Unit(devData.GetVariable("DeviceUnits_FlowUnit").ValueInt);

                        //Texte
                        string sTextPercent = dictionary.Text("78") + " [%]";
                        string sTextLinPercent = dictionary.Text("2610") + " [%]";
                        string sTextValue = "";

                        // Header for the value column of the raw table. The unit text is converted
                        // back into a code with UnitNo so that it can be tested as a pressure
                        // unit. The pressure branch uses the same dictionary text as this line,
                        // and every other unit uses a different one.
                        sTextValue = dictionary.Text("10144") + " [" + PhysicalValueUnit + "]";
                        if (UnitConversionTable.IsPressureUnit(ul.UnitNo(PhysicalValueUnit)))
                            sTextValue = dictionary.Text("10144") + " [" + PhysicalValueUnit + "]";
                        else
                            sTextValue = dictionary.Text("2003") + " [" + PhysicalValueUnit + "]";

                        // Three-decimal defaults, replaced below by formats built from the
                        // configured digit counts once the tank viewer is set up.
                        string lengthformat = "0.000";
                        string scalingformat = "0.000";
                        string heightformat = "0.000";

                        //----- vom Tankviewer -----
                        LinTabManagerBar tankViewer = new LinTabManagerBar();

                        // Defaults for the normalized adjustment values.
                        // NormalizePhysAdjTo100Percent writes its results back through the two ref
                        // parameters.
                        double dAdj0PhysV = 0;
                        double dAdj100PhysV = 100;

                        MetScanPrMethods mpm = new MetScanPrMethods();

                        // Converts the min/max adjustment pairs (physical value at a given
                        // percent) into the physical values at exactly 0 % and 100 %, which the
                        // tank viewer needs as its adjustment heights.
                        mpm.NormalizePhysAdjTo100Percent(
                              devData.GetVariable("AdjustmentData_MinPhysicalValue").ValueDbl
                            , devData.GetVariable("AdjustmentData_MaxPhysicalValue").ValueDbl
                            ,devData.GetVariable("AdjustmentData_MinPercentValue").ValueDbl
                            ,devData.GetVariable("AdjustmentData_MaxPercentValue").ValueDbl
                            ,ref dAdj0PhysV,ref dAdj100PhysV );

                        // The normalized doubles are narrowed to float because the tank viewer
                        // properties are float.
                        tankViewer.AdjHeight0 = (float)(dAdj0PhysV);
                        tankViewer.AdjHeight100 = (float)( dAdj100PhysV);

                        // The tank viewer must be fully configured (adjustment, scale, socket and
                        // vessel height) before CalculateToScaledTank, or the displayed values use
                        // defaults.
                        tankViewer.Scale0 = (float)devData.GetVariable(functions.GetParNameMinScale(methodArgument)).ValueDbl;
                        tankViewer.Scale100 = (float)devData.GetVariable(functions.GetParNameMaxScale(methodArgument)).ValueDbl;
                        tankViewer.SocketH = (float)devData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl;
                        tankViewer.VesselH = (float)devData.GetVariable("LinarizationCurve_VesselHeight").ValueDbl;
                        // ScalingUnit and ScalingFormat receive the raw integer codes, not the
                        // unit text or a format string.
                        tankViewer.ScalingUnit = devData.GetVariable(functions.GetParNameScalingUnit(methodArgument)).ValueInt;
                        tankViewer.ScalingFormat = devData.GetVariable(functions.GetParNameScalingFormat(methodArgument)).ValueInt;


                        // A variable of another type throws InvalidCastException at the direct
                        // cast. A null result makes xArray.Variables throw in the loop below.
                        // Either way the outer catch ends the method.
                        InstanceVariableArray xArray = (InstanceVariableArray)devData.GetVariable("LinTabX") as InstanceVariableArray;
                        // yArray is read with the same index as xArray, so it needs at least as
                        // many entries as xArray up to the point where loading stops.
                        InstanceVariableArray yArray = (InstanceVariableArray)devData.GetVariable("LinTabY") as InstanceVariableArray;

                        // Loads points up to and including the first one at or above 100 %; later
                        // table entries are ignored.
                        for (int i = 0; i < xArray.Variables.Count; i++)
                        {
                            float x = (float)xArray.Variables[i].ValueDbl;
                            float y = (float)yArray.Variables[i].ValueDbl;
                            // Each point is passed with its table index i, so the viewer receives
                            // the points in table order.
                            tankViewer.InitPercentTablePoint(x, y, i);

                            if (x >= 100) break;
                        }
                        // Turns the loaded percent table into scaled tank values. Every
                        // GetDisplayedScaled, GetDisplayedPercent, GetDisplayedHeight and
                        // GetDisplayedLinPercent call below relies on this step.
                        tankViewer.CalculateToScaledTank();

                        // Displayed scaled values at 0 % and 100 %, taken after
                        // CalculateToScaledTank so they reflect the loaded table.
                        float maxHeight = tankViewer.GetDisplayedScaled(0);
                        float minHeight = tankViewer.GetDisplayedScaled(100);

                        // minScale receives the displayed scaled value at 0 % and maxScale the
                        // value at 100 %.
                        minScale = maxHeight;
                        maxScale = minHeight;

                        // Each format has as many decimals as the configured digit count, e.g. 3
                        // gives "0.000".
                        lengthformat = "0." + new string('0', (int)paramList.Items["LinTabX"].GetPropertyValue("FormatInfo", 3));
                        // The height format takes its digit count from the device unit setting and
                        // the scaling format from the scaling format variable. Example: a scaling
                        // format of 2 gives "0.00".
                        heightformat = "0." + new string('0', functions.FormatInfoDeviceUnit(methodArgument));
                        scalingformat = "0." + new string('0', devData.GetVariable(functions.GetParNameScalingFormat(methodArgument)).ValueInt);
                        // min is the Scale100 value in the scaling format followed by the scaling
                        // unit, for example 250 with two digits gives "250.00" plus the unit. It
                        // is passed into the info text and also shown on the info page.
                        string min = tankViewer.Scale100.ToString(scalingformat) + " " + ScalingUnit;
                        // The height text is the span between the 100 % and 0 % adjustment points
                        // measured from the vessel bottom, e.g. 8.5 - 0.5 gives "8.000 m" with
                        // three decimals.
                        string max = (tankViewer.Adj100FromVesselBottom - tankViewer.Adj0FromVesselBottom).ToString(heightformat) + " " + PhysicalValueUnit;

                        string infotext = "";

                        // Chooses one of two info text templates depending on whether the
                        // functions object reports a distance unit. Both templates receive min and
                        // max as arguments.
                        if (functions.IsDistanceUnit(methodArgument))
                                infotext = dictionary.Text("userA_sId_130326_103759", min, max);
                        else
                                infotext = dictionary.Text("userB_sId_130730_151514", min, max);

                        // The localized info text contains min and max; it is cut at their
                        // positions into the text before min (infoText1) and the text between min
                        // and max (infoText2). If either value is not found, IndexOf returns -1,
                        // Remove throws and the outer catch ends the method.
                        int pos1 = infotext.IndexOf(min);
                        int pos2 = infotext.IndexOf(max);
                        // Example: for an info text "A min B max C", infoText1 is "A" and
                        // infoText2 is "B". infoText2 also needs max to appear after min, or the
                        // second Remove gets an invalid count and throws.
                        string infoText1 = infotext.Remove(pos1, infotext.Length - pos1).Trim();
                        string infoText2 = infotext.Remove(pos2, infotext.Length - pos2).Remove(0, pos1 + min.Length).Trim();

                        //==Parameter
                        //
                        SXmlElement blocLinTabDataCollection = new SXmlElement("Parameter");
                        Documentation.AddAttribute("Name", "LinTab", blocLinTabDataCollection);
                        Documentation.AddAttribute("Text", dictionary.Text("userC_sId_121114_160359"), blocLinTabDataCollection);
                        // Visibility and synchronization come from LinTabX for both the raw table
                        // and the scaled table.
                        Documentation.AddAttribute("Visible", VariablesAccess.IsVisible("LinTabX", LinTypeSelected).ToString(), blocLinTabDataCollection);
                        Documentation.AddAttribute("Synchronized", VariablesAccess.IsSyncronized("LinTabX", LinTypeSelected).ToString(), blocLinTabDataCollection);

                        SXmlElement tableLinTabDataCollection = new SXmlElement("Table");
                        Documentation.AddAttribute("Name", "LinTab", tableLinTabDataCollection);
                        Documentation.AddAttribute("Visible", true.ToString(), tableLinTabDataCollection);

                        // Variable names and Name attributes differ here. For example,
                        // columnFillingHight is the "Percent" column that receives the table X,
                        // columnDistance is "LinPercent" and receives the table Y, and
                        // columnPercent is "Scaled" and receives the distance value.
                        SXmlElement columnNumbers = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Numbers", columnNumbers);
                        Documentation.AddAttribute("Text", "ID", columnNumbers);
                        SXmlElement columnFillingHight = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Percent", columnFillingHight);
                        Documentation.AddAttribute("Text", sTextPercent, columnFillingHight);
                        SXmlElement columnDistance = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "LinPercent", columnDistance);
                        Documentation.AddAttribute("Text", sTextLinPercent, columnDistance);
                        SXmlElement columnPercent = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Scaled", columnPercent);
                        Documentation.AddAttribute("Text", sTextValue, columnPercent);

                        // Scaled table block: six columns filled from the tank viewer's displayed
                        // values. It also receives the interpolated rows at 0 % and 100 %.
                        SXmlElement blocLinTabScaledDataCollection = new SXmlElement("Parameter");
                        Documentation.AddAttribute("Name", "LinTabSkaled", blocLinTabScaledDataCollection);
                        Documentation.AddAttribute("Text", dictionary.Text("userA_sId_130326_110816"), blocLinTabScaledDataCollection);    //Linearisierungstabelle skaliert
                        Documentation.AddAttribute("Visible", VariablesAccess.IsVisible("LinTabX", LinTypeSelected).ToString(), blocLinTabScaledDataCollection);
                        Documentation.AddAttribute("Synchronized", VariablesAccess.IsSyncronized("LinTabX", LinTypeSelected).ToString(), blocLinTabScaledDataCollection);

                        SXmlElement tableLinTabScaledDataCollection = new SXmlElement("Table");
                        Documentation.AddAttribute("Name", "LinTabSkaled", tableLinTabScaledDataCollection);
                        Documentation.AddAttribute("Visible", true.ToString(), tableLinTabScaledDataCollection);

                        // Element names in this table end in 2 so they never clash with the raw
                        // table's element names.
                        SXmlElement columnNumbersScaled = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Numbers2", columnNumbersScaled);
                        Documentation.AddAttribute("Text", "ID", columnNumbersScaled);
                        SXmlElement columnDistanceScaled = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Distance2", columnDistanceScaled);
                        Documentation.AddAttribute("Text", sTextValue, columnDistanceScaled);
                        SXmlElement columnFillingHightScaled = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "FillingHight2", columnFillingHightScaled);
                        Documentation.AddAttribute("Text", dictionary.Text("2003") + " [" + PhysicalValueUnit + "]", columnFillingHightScaled);
                        SXmlElement columnPercentScaled = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Percent2", columnPercentScaled);
                        Documentation.AddAttribute("Text", dictionary.Text("9") + " [%]", columnPercentScaled);
                        SXmlElement columnLinPercentScaled = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "LinPercent2", columnLinPercentScaled);
                        Documentation.AddAttribute("Text", dictionary.Text("11") + " [%]", columnLinPercentScaled);
                        SXmlElement columnScaledScaled = new SXmlElement("Column");
                        Documentation.AddAttribute("Name", "Scaled2", columnScaledScaled);
                        Documentation.AddAttribute("Text", dictionary.Text("10") + " [" + ScalingUnit + "]", columnScaledScaled);


                        // The arrays are fetched again, now through VariablesAccess with the
                        // instance index. The rows and the curve arrays are built from these
                        // arrays, not from the ones loaded into the tank viewer.
                        xArray = VariablesAccess.GetInstanceVariable("LinTabX", LinTypeSelected) as InstanceVariableArray;
                        yArray = VariablesAccess.GetInstanceVariable("LinTabY", LinTypeSelected) as InstanceVariableArray;


                        // Copies of the raw point values for the graph, indexed the same way as
                        // the table.
                        double[] curvePointsX = new double[xArray.Variables.Count];
                        double[] curvePointsY = new double[yArray.Variables.Count];

                        // MinValue sentinels mark "no previous row", so the first row can never
                        // produce an interpolated limit row.
                        float lastXVal = float.MinValue;

                        // lastYVal holds the previous point's raw X, not a Y value. The
                        // interpolation uses it as the raw coordinate of the previous point.
                        double lastYVal = double.MinValue;

                        // Counts inserted limit rows; it is added to every later row ID so element
                        // names in the scaled table stay unique and sequential.
                        int idIndex2 = 0;

                        // Main row loop. For each point it writes the raw table row, then any
                        // limit rows, then the point's own scaled row, so an inserted limit row
                        // always comes just before the point that crosses the limit.
                        for (int tachnoloyCheck = 0; tachnoloyCheck < xArray.Variables.Count; tachnoloyCheck++)
                        {
                            // Values are parsed from their string form and reformatted with
                            // lengthformat, so the table shows the configured number of decimals.
                            // For example, 12.5 with three digits becomes 12.500 in the current
                            // culture's number format.
                            string xNotRounded = xArray.Variables[tachnoloyCheck].ValueStr;
                            double xNotRoundedd = DtmMethodsBase.DoubleParse(xNotRounded);
                            xNotRounded = xNotRoundedd.ToString(lengthformat);

                            // Y goes through the same parsing but is only displayed. Every
                            // computed value below is derived from X.
                            string yNotRounded = yArray.Variables[tachnoloyCheck].ValueStr;
                            double yNotRoundedd = DtmMethodsBase.DoubleParse(yNotRounded);
                            yNotRounded = yNotRoundedd.ToString(lengthformat);

                            // Displayed percent of this point after scaling; the limit checks and
                            // the scaled table use this, not the raw table X.
                            float xtacho = tankViewer.GetDisplayedPercent((float)xNotRoundedd);

                            // Distance from the raw percent is the vessel height share minus the
                            // socket height. Example: VesselH 10, X 50 and SocketH 0.5 give 10 *
                            // 50 / 100 - 0.5 = 4.5, shown as 4.500 with three digits.
                            string sDistance = (tankViewer.VesselH * xNotRoundedd / 100 - tankViewer.SocketH).ToString(heightformat);
                            // The other display values are taken from the tank viewer at the raw
                            // X, each in the format of its column.
                            string sFillingHight = (tankViewer.GetDisplayedHeight((float)xNotRoundedd)).ToString(heightformat);
                            string sPercent = xtacho.ToString(lengthformat);
                            string sLinPercent = tankViewer.GetDisplayedLinPercent((float)xNotRoundedd).ToString(lengthformat);
                            string sScaled = tankViewer.GetDisplayedScaled((float)xNotRoundedd).ToString(scalingformat);

                            // Raw table names and IDs run from 1 with the loop index and do not
                            // use idIndex2, because the raw table never gets inserted rows.
                            AddParameter("Number_" + (tachnoloyCheck + 1).ToString(), (tachnoloyCheck + 1).ToString(), (tachnoloyCheck + 1).ToString(), columnNumbers);
                            AddParameter("LinTabX_" + (tachnoloyCheck + 1).ToString(), (tachnoloyCheck + 1).ToString(), xNotRounded, columnFillingHight);
                            AddParameter("LinTabY_" + (tachnoloyCheck + 1).ToString(), (tachnoloyCheck + 1).ToString(), yNotRounded, columnDistance);
                            AddParameter("Scaled_" + (tachnoloyCheck + 1).ToString(), (tachnoloyCheck + 1).ToString(), sDistance, columnPercent);

                            // Inserts a row where the curve crosses 0 %: the previous point was
                            // below 0 and this one is at or above it. Not done if this point
                            // already shows as 0 in the chosen format, which would duplicate the
                            // row.
                            if (xtacho >= 0 && lastXVal < 0 && lastXVal != float.MaxValue && lastXVal != float.MinValue)
                                if (sPercent != 0f.ToString(lengthformat))
                                {
                                    // goalPercent is the displayed percent at which the inserted
                                    // row sits.
                                    float goalPercent = 0;
                                    // Linear interpolation of the raw X at the goal percent.
                                    // Example: previous displayed -10 % at raw 5, current 10 % at
                                    // raw 15: 15 - (10/20) * 10 = 10.
                                    double yGoalPercent = xNotRoundedd - (xNotRoundedd - lastYVal) / (xtacho - lastXVal) * (xtacho - goalPercent);

                                    // All values of the inserted row are computed from the
                                    // interpolated raw X through the same tank viewer calls as a
                                    // regular row.
                                    string sGoalDistance = (tankViewer.VesselH * yGoalPercent / 100 - tankViewer.SocketH).ToString(lengthformat);
                                    string sGoalFillingHight = tankViewer.GetDisplayedHeight((float)yGoalPercent).ToString(heightformat);
                                    string sGoalPercent = tankViewer.GetDisplayedPercent((float)yGoalPercent).ToString(lengthformat);
                                    string sGoalLinPercent = tankViewer.GetDisplayedLinPercent((float)yGoalPercent).ToString(lengthformat);
                                    string sGoalScaled = tankViewer.GetDisplayedScaled((float)yGoalPercent).ToString(scalingformat);

                                    // Interpolated rows leave the ID column empty, because they
                                    // have no entry in the raw table.
                                    AddParameter("Number2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), "", columnNumbersScaled);
                                    AddParameter("Distance2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalDistance, columnDistanceScaled);
                                    AddParameter("FillingHight2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalFillingHight, columnFillingHightScaled);
                                    AddParameter("Percent2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalPercent, columnPercentScaled);
                                    AddParameter("LinPercent2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalLinPercent, columnLinPercentScaled);
                                    AddParameter("Scaled2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalScaled, columnScaledScaled);

                                    // Raises the offset so the point's own scaled row, added
                                    // further down, gets the next ID. Example: at loop index 3
                                    // with no earlier inserts, the limit row uses index 4 and the
                                    // point uses index 5.
                                    idIndex2 += 1;

                                }


                            // Same as the 0 % case for the crossing into 100 %; both can fire on
                            // one row if the curve jumps from below 0 to 100 or more.
                            if (xtacho >= 100 && lastXVal < 100 && lastXVal != float.MaxValue && lastXVal != float.MinValue)
                                if (sPercent != 100f.ToString(lengthformat))
                                {
                                    float goalPercent = 100;
                                    // Same interpolation with goal 100. Example: previous
                                    // displayed 90 % at raw 80 and current 110 % at raw 100 give
                                    // 100 - (20 / 20) * 10 = 90.
                                    double yGoalPercent = xNotRoundedd - (xNotRoundedd - lastYVal) / (xtacho - lastXVal) * (xtacho - goalPercent);

                                    string sGoalDistance = (tankViewer.VesselH * yGoalPercent / 100 - tankViewer.SocketH).ToString(lengthformat);
                                    string sGoalFillingHight = tankViewer.GetDisplayedHeight((float)yGoalPercent).ToString(heightformat);
                                    string sGoalPercent = tankViewer.GetDisplayedPercent((float)yGoalPercent).ToString(lengthformat);
                                    string sGoalLinPercent = tankViewer.GetDisplayedLinPercent((float)yGoalPercent).ToString(lengthformat);
                                    string sGoalScaled = tankViewer.GetDisplayedScaled((float)yGoalPercent).ToString(scalingformat);

                                    AddParameter("Number2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), "", columnNumbersScaled);
                                    AddParameter("Distance2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalDistance, columnDistanceScaled);
                                    AddParameter("FillingHight2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalFillingHight, columnFillingHightScaled);
                                    AddParameter("Percent2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalPercent, columnPercentScaled);
                                    AddParameter("LinPercent2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalLinPercent, columnLinPercentScaled);
                                    AddParameter("Scaled2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sGoalScaled, columnScaledScaled);

                                    // The offset is raised after each inserted row, so a 0 % and a
                                    // 100 % row in the same iteration get consecutive indexes.
                                    idIndex2 += 1;

                                }

                            // Updated only after both limit checks, since those must compare
                            // against the previous row, not this one.
                            lastXVal = xtacho;
                            lastYVal = xNotRoundedd;

                            // The scaled table lists only rows whose displayed percent lies within
                            // 0..100; the raw table above lists every row.
                            if (xtacho >= 0 && xtacho <= 100)
                            {
                                // The displayed ID is the raw table number of the point while the
                                // element name uses the shifted index, so the ID still matches the
                                // raw table after rows have been inserted.
                                AddParameter("Number2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1).ToString(), columnNumbersScaled);
                                AddParameter("Distance2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sDistance, columnDistanceScaled);
                                AddParameter("FillingHight2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sFillingHight, columnFillingHightScaled);
                                AddParameter("Percent2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sPercent, columnPercentScaled);
                                AddParameter("LinPercent2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sLinPercent, columnLinPercentScaled);
                                AddParameter("Scaled2_" + (tachnoloyCheck + 1 + idIndex2).ToString(), (tachnoloyCheck + 1 + idIndex2).ToString(), sScaled, columnScaledScaled);

                            }

                            // The graph receives the raw values read as doubles, not the
                            // reformatted strings, and it includes points outside 0..100 that the
                            // scaled table leaves out.
                            curvePointsX[tachnoloyCheck] = xArray.Variables[tachnoloyCheck].ValueDbl;
                            curvePointsY[tachnoloyCheck] = yArray.Variables[tachnoloyCheck].ValueDbl;

                            // Ends the loop after the first point at or above 100 %, matching the
                            // earlier loading loop; unused tail entries of the curve arrays stay
                            // 0.
                            if (xArray.Variables[tachnoloyCheck].ValueDbl >= 100)
                                tachnoloyCheck = xArray.Variables.Count;


                        }

                        // Columns are attached in display order: four go to the raw table and six
                        // to the scaled table.
                        tableLinTabDataCollection.AddElement(columnNumbers);
                        tableLinTabDataCollection.AddElement(columnFillingHight);
                        tableLinTabDataCollection.AddElement(columnDistance);
                        tableLinTabDataCollection.AddElement(columnPercent);

                        blocLinTabDataCollection.AddElement(tableLinTabDataCollection);

                        tableLinTabScaledDataCollection.AddElement(columnNumbersScaled);
                        tableLinTabScaledDataCollection.AddElement(columnDistanceScaled);
                        tableLinTabScaledDataCollection.AddElement(columnFillingHightScaled);
                        tableLinTabScaledDataCollection.AddElement(columnPercentScaled);
                        tableLinTabScaledDataCollection.AddElement(columnLinPercentScaled);
                        tableLinTabScaledDataCollection.AddElement(columnScaledScaled);

                        blocLinTabScaledDataCollection.AddElement(tableLinTabScaledDataCollection);

                        // Curve block: a Parameter holding one Image element whose name matches
                        // the Picture added to images below.
                        SXmlElement curveElement = new SXmlElement("Parameter");
                        Documentation.AddAttribute("Name", sPageName + "_Curve", curveElement);
                        Documentation.AddAttribute("Text", dictionary.Text("3343"), curveElement);
                        Documentation.AddAttribute("Visible", true.ToString(), curveElement);
                        Documentation.AddAttribute("Synchronized", true.ToString(), curveElement);

                        SXmlElement imageElement = new SXmlElement("Image");
                        Documentation.AddAttribute("Name", sPageLable, imageElement);
                        curveElement.AddElement(imageElement);

                        // Fallback values for the shaded range in the graph when the adjustment
                        // percentages cannot be computed.
                        double percentOfAdjustedHeightMin = 0;
                        double percentOfAdjustedHeightMax = 100;

                        double totalHeightTank = VariablesAccess.GetDblValue("LinarizationCurve_SensorZeroToVesselTopDistance") +
                            VariablesAccess.GetDblValue("LinarizationCurve_VesselHeight");

                        try
                        {
                            // Adjustment limits as percent of vessel height for shading the graph.
                            // If reading a value throws, the defaults 0 and 100 remain.
                            percentOfAdjustedHeightMin = (VariablesAccess.GetDblValue("LinarizationCurve_SensorZeroToVesselTopDistance") +
                                VariablesAccess.GetDblValue("AdjustmentData_MinPhysicalValue")) /
                                VariablesAccess.GetDblValue("LinarizationCurve_VesselHeight") * 100.0;

                            // Example for the upper limit: socket 0.5, max 8.5 and vessel height
                            // 10 give (0.5 + 8.5) / 10 * 100 = 90 %. A vessel height of 0 does not
                            // throw in double arithmetic, so it yields an infinite or NaN value
                            // instead of the defaults.
                            percentOfAdjustedHeightMax = (VariablesAccess.GetDblValue("LinarizationCurve_SensorZeroToVesselTopDistance") +
                                 VariablesAccess.GetDblValue("AdjustmentData_MaxPhysicalValue")) /
                                 VariablesAccess.GetDblValue("LinarizationCurve_VesselHeight") * 100.0;

                        }
                        catch
                        { }

                        // The image collection is created on first use and shared across pages.
                        if (images == null)
                            images = new PictureCollection();

                        // If loading throws, the outer catch ends the method after all tables are
                        // built but before anything has been added to parentElement.
                        ViewSettings settings = ViewSettings.LoadFromFile(context.DtmPath + @"\xml\ViewSettings.xml");
                        Color BackColor = Color.White;
                        // Renders a 400 x 400 bitmap on a white background from the curve arrays,
                        // passing the adjustment percentages and the two percent header texts.
                        Bitmap picture = LintabGraphFlex80.GetBitmap(curvePointsX, curvePointsY, 400, 400, 10, BackColor, true, percentOfAdjustedHeightMin, percentOfAdjustedHeightMax, sTextPercent, sTextLinPercent);
                        Picture pic = new Picture(picture);
                        pic.Name = sPageLable;
                        pic.Text = sPageLable + ".png";
                        // Replaces an image of the same name so repeated generation does not add
                        // duplicates.
                        if (images.GetItemByName(sPageLable) != null)
                            images.Remove(images.GetItemByName(sPageLable));
                        images.Add(pic);

                        // The raw table and the curve are the first elements added to
                        // parentElement. An exception after this point leaves them in place
                        // without the vessel drawing or the info page.
                        parentElement.AddElement(blocLinTabDataCollection);
                        parentElement.AddElement(curveElement);

                        // A value starting with "<" holds a serialized curve definition; only then
                        // is a vessel drawing added.
                        if (linTabXVariable.ValueStr.StartsWith("<"))
                        {
                            // DeSerialize parses the stored text. When the result is a
                            // TankDefinitionBase, the grayed adjustment heights are set on it
                            // before the drawing is built. Otherwise the drawing is built without
                            // them.
                            LinCurveDefinition linTabCurve = LinCurveDefinition.DeSerialize(linTabXVariable.ValueStr);
                            TankDefinitionBase tankDef = linTabCurve as TankDefinitionBase;
                            if (tankDef != null)
                            {
                                double da, db;
                                // Converts the adjustment limits into the units of the tank
                                // definition. Example: socket 0.5, min 0.5, vessel height 10,
                                // HTotal 200 gives (0.5 + 0.5) / 10 * 200 = 20.
                                da = (VariablesAccess.GetDblValue("AdjustmentData_MinPhysicalValue") + VariablesAccess.GetDblValue("LinarizationCurve_SensorZeroToVesselTopDistance")) /
                                     VariablesAccess.GetDblValue("LinarizationCurve_VesselHeight") * tankDef.HTotal;
                                // The upper part is measured from the top: (10 - 9 - 0.5) / 10 *
                                // 200 = 10 for max 9.
                                db = (VariablesAccess.GetDblValue("LinarizationCurve_VesselHeight") - VariablesAccess.GetDblValue("AdjustmentData_MaxPhysicalValue") -
                                     VariablesAccess.GetDblValue("LinarizationCurve_SensorZeroToVesselTopDistance")) /
                                     VariablesAccess.GetDblValue("LinarizationCurve_VesselHeight") * tankDef.HTotal;

                                // Both values are stored on the same object that is passed to
                                // LinTabTankDefinition, so they must be set before that call.
                                tankDef.AbglHeGrayed_0 = da;
                                tankDef.AbglHeGrayed_100 = db;
                            }

                            // Builds the vessel drawing element from the curve definition, with a
                            // dictionary text as the second argument, and adds it after the curve
                            // block.
                            SXmlElement tankDefXml = LinTabTankDefinition(linTabCurve, dictionary.Text("78"));
                            parentElement.AddElement(tankDefXml);
                        }

                        //Lintab in [%]
                        SXmlElement blocLinTabScaledPercentDataCollection = new SXmlElement("Page");
                        // Info page for the scaled range. It receives the two info values and then
                        // contains the scaled table block.
                        Documentation.AddAttribute("Label", dictionary.Text("userA_sId_130326_110816"), blocLinTabScaledPercentDataCollection);
                        Documentation.AddAttribute("PageName", "LineraisationSkaled", blocLinTabScaledPercentDataCollection);
                        Documentation.AddAttribute("GenericPage", false.ToString(), blocLinTabScaledPercentDataCollection);
                        Documentation.AddAttribute("GuiVisible", true.ToString(), blocLinTabScaledPercentDataCollection);

                        // Shows the scaled value at 100 % and the adjusted height span, labelled
                        // with the two parts cut from the info text.
                        AddParameter("AdjustedVol", infoText1, min, blocLinTabScaledPercentDataCollection);
                        AddParameter("AdjustedHeight", infoText2, max, blocLinTabScaledPercentDataCollection);

                        // The scaled table is nested inside this page instead of being added to
                        // parentElement directly, and the page is the last element added.
                        blocLinTabScaledPercentDataCollection.AddElement(blocLinTabScaledDataCollection);
                        parentElement.AddElement(blocLinTabScaledPercentDataCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                string hilfs = ex.Message;
            }
        }
    }
}
