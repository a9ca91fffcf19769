/*
 * Builds documentation XML for special device pages: linearisation tables and curves, calibration
 * and compensation tables, slave input lists, and stand-alone one-page documents. Device-page
 * methods read instance variables through VariablesAccess and copy them into string grids whose
 * row 0 holds the column texts. They append those grids to the given parent element through
 * TableParameter, and pictures through ImageParameter, which keeps each bitmap in the shared
 * images collection and puts only its name into the XML. The static Single* methods build a fresh
 * Page element, fill it the same way and wrap it in its own root element.
 */
using System;
using System.Drawing;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;
using ZALVAREN.EddDtmSuite.Runtime.Tank;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    /// <summary>
    /// Linearisation variants, ProTrac adjustment and input pages, and the single-page documents
    /// (echo curve, trends, event overview, tank) that Documentation prints on its own.
    /// </summary>
    public partial class SpecialPages
    {
        #region Linearisation variants
        /// <summary>
        /// Flex80 variant: same table as the FMCW one, but drawn with the graph that takes a 0 to
        /// 100 range and axis texts.
        /// </summary>
        private void LinearisierungFlex80(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            LinearisierungPercentTable(sPageName, parentElement, BlockNo, true);
        }

        /// <summary>
        /// FMCW variant: same table, drawn with the plain linearisation graph without axis texts.
        /// </summary>
        private void LinearisierungFmcw(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            LinearisierungPercentTable(sPageName, parentElement, BlockNo, false);
        }

        /// <summary>
        /// Table of the DTM linearisation points (level % to linearised %) up to the first point at
        /// 100 %, the curve and the tank definition when one is stored. Selections below 128 are
        /// device tables and give no page.
        /// </summary>
        private void LinearisierungPercentTable(string sPageName, SXmlElement parentElement, int BlockNo, bool flex80)
        {
            // The selection is read per block, while the point arrays below are read with block
            // -1. Any selection under 128, or no selection variable at all, ends the page with
            // nothing added.
            InstanceVariable linSel = VariablesAccess.GetInstanceVariable("LinearisationTypeSel", BlockNo);
            if (linSel == null || linSel.ValueInt < 128)
                return;
            InstanceVariableArray xArray = VariablesAccess.GetInstanceVariable("LinTabX", -1) as InstanceVariableArray;
            InstanceVariableArray yArray = VariablesAccess.GetInstanceVariable("LinTabY", -1) as InstanceVariableArray;
            if (xArray == null || yArray == null)
                return;
            // The number of decimals comes from the FormatInfo property of LinTabX, 3 when not
            // given. For example, FormatInfo 2 gives the format "0.00", so 12.5 prints as "12.50".
            string format = "0." + new string('0', (int)paramList.Items["LinTabX"].GetPropertyValue("FormatInfo", 3));
            string textPercent = dictionary.Text("78") + " [%]";
            string textLinPercent = dictionary.Text("2610") + " [%]";

            // count is raised before the test, so the first point at or above 100 % is kept and
            // everything after it is dropped. With x values 0, 50, 100, 0 the loop stops with
            // count 3. Without such a point, count is the length of the shorter array.
            int count = 0;
            while (count < xArray.Variables.Count && count < yArray.Variables.Count)
                if (xArray.Variables[count++].ValueDbl >= 100.0)
                    break;
            double[] x = new double[count];
            double[] y = new double[count];
            // One extra row holds the column texts, which TableParameter reads from row 0.
            string[,] rows = new string[count + 1, 3];
            rows[0, 0] = "ID"; rows[0, 1] = textPercent; rows[0, 2] = textLinPercent;
            for (int i = 0; i < count; i++)
            {
                x[i] = xArray.Variables[i].ValueDbl;
                y[i] = yArray.Variables[i].ValueDbl;
                rows[i + 1, 0] = (i + 1).ToString();
                // Unlike the sensor table, the cells are formatted from the double values, so
                // every row shows the same number of decimals.
                rows[i + 1, 1] = x[i].ToString(format);
                rows[i + 1, 2] = y[i].ToString(format);
            }
            SXmlElement para = TableParameter("LinTab", dictionary.Text("4204"), rows);
            // The visible and synchronized flags of LinTabX stand for the whole table, the Y array
            // included.
            Documentation.AddAttribute("Visible", VariablesAccess.IsVisible("LinTabX").ToString(), para);
            Documentation.AddAttribute("Synchronized", VariablesAccess.IsSyncronized("LinTabX").ToString(), para);
            parentElement.AddElement(para);

            // Both graphs receive only the trimmed points, so the curve matches the rows of the
            // table.
            Bitmap bmp = flex80
                ? LintabGraphFlex80.GetBitmap(x, y, 400, 400, Color.White, false, 0, 100, textPercent, textLinPercent)
                : LintabGraph.GetBitmap(x, y, 400, 400, Color.White);
            parentElement.AddElement(ImageParameter(sPageName + "_Curve", dictionary.Text("3343"), "LinearizationCurve", bmp));

            // A value that starts with "<" is taken as a serialised curve definition. Its points
            // are added as a further table, with the dictionary text "78" as the caption of the
            // percent column.
            InstanceVariable tankDefinition = VariablesAccess.GetInstanceVariable("LinTabX", -1);
            if (tankDefinition.ValueStr.StartsWith("<"))
                parentElement.AddElement(LinTabTankDefinition(LinCurveDefinition.DeSerialize(tankDefinition.ValueStr), dictionary.Text("78")));
        }

        /// <summary>
        /// Sensor linearisation: the active points of the sensor table and their curve.
        /// </summary>
        private void SensorLinearisierung(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // Both arrays are read for this block; without either of them no page content is
            // added.
            InstanceVariableArray xArray = VariablesAccess.GetInstanceVariable("SensLinTabX", BlockNo) as InstanceVariableArray;
            InstanceVariableArray yArray = VariablesAccess.GetInstanceVariable("SensLinTabY", BlockNo) as InstanceVariableArray;
            if (xArray == null || yArray == null)
                return;
            // All points of the shorter array are shown, with no cut at 100 % as in the percent
            // table.
            int count = Math.Min(xArray.Variables.Count, yArray.Variables.Count);
            double[] x = new double[count];
            double[] y = new double[count];
            string[,] rows = new string[count + 1, 3];
            // The column texts are the variable names of the two arrays rather than dictionary
            // texts.
            rows[0, 0] = "ID"; rows[0, 1] = VariablesAccess.GetName("SensLinTabX"); rows[0, 2] = VariablesAccess.GetName("SensLinTabY");
            for (int i = 0; i < count; i++)
            {
                x[i] = xArray.Variables[i].ValueDbl;
                y[i] = yArray.Variables[i].ValueDbl;
                rows[i + 1, 0] = (i + 1).ToString();
                // The cells show the variables' own string values, while the curve is drawn from
                // their double values.
                rows[i + 1, 1] = xArray.Variables[i].ValueStr;
                rows[i + 1, 2] = yArray.Variables[i].ValueStr;
            }
            parentElement.AddElement(TableParameter("SensLinTab", dictionary.Text("3343"), rows));
            parentElement.AddElement(ImageParameter(sPageName + "_Curve", dictionary.Text("3343"), "SensorLinearizationCurve", SensLintabGraph.GetBitmap(x, y, 400, 400)));
        }

        /// <summary>
        /// Points of a serialised tank or curve definition; the heights in the unit of the tank,
        /// the volumes in percent (valueText is their column text).
        /// </summary>
        private SXmlElement LinTabTankDefinition(LinCurveDefinition definition)
        {
            // Shorthand that uses the same percent column caption as the linearisation table.
            return LinTabTankDefinition(definition, dictionary.Text("78"));
        }

        private SXmlElement LinTabTankDefinition(LinCurveDefinition definition, string valueText)
        {
            TankDefinitionBase tank = definition as TankDefinitionBase;
            // Only tank definitions carry a height unit; other curve definitions get a bare column
            // text.
            string unit = tank != null ? " [" + tank.Unit + "]" : "";
            // Np sets how many of the Xp and Yp points are shown; one extra row holds the column
            // texts.
            string[,] rows = new string[definition.Np + 1, 3];
            rows[0, 0] = "ID"; rows[0, 1] = dictionary.Text("2003") + unit; rows[0, 2] = valueText + " [%]";
            for (int i = 0; i < definition.Np; i++)
            {
                rows[i + 1, 0] = (i + 1).ToString();
                rows[i + 1, 1] = definition.Xp[i].ToString("0.000");
                rows[i + 1, 2] = definition.Yp[i].ToString("0.000");
            }
            // The caption is the TypeId, read through the tank type when the definition is a tank.
            return TableParameter("TankDefinition", tank != null ? tank.TypeId : definition.TypeId, rows);
        }
        #endregion

        #region ProTrac adjustment and inputs
        /// <summary>
        /// Calibration points of the running application (level, weighing or density) with the
        /// regression curve.
        /// </summary>
        private void AdjLinearization(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // The application number is cast straight to the Applications enum. The level
            // application picks the "Level" variables, density applications picked by
            // CheckForDensityApp pick "Density", and every other value picks "Weigh".
            ProTracFunctions functions = new ProTracFunctions();
            ProTracFunctions.Applications app = (ProTracFunctions.Applications)VariablesAccess.GetIntValue("ApplicationTypeSel");
            string prefix = app == ProTracFunctions.Applications.level ? "Level" : functions.CheckForDensityApp(app) ? "Density" : "Weigh";
            // The weighing arrays use their own names (mass and count rate), while level and
            // density use the pattern prefix + "CalibrationPointX/Y". Note that X comes first in
            // the table, so for weighing the count rate column precedes the mass column.
            string yName = prefix == "Weigh" ? "WeighCalibrationPointMass" : prefix + "CalibrationPointY";
            string xName = prefix == "Weigh" ? "WeighCalibrationPointCountRate" : prefix + "CalibrationPointX";
            // The point count variable sets how many rows are shown. AddArrayTable still clips it
            // to the array lengths and adds no table when one of the three arrays is missing.
            AddArrayTable(sPageName, VariablesAccess.GetIntValue(prefix + "CalibrationPoints"), parentElement, BlockNo,
                xName, yName, prefix + "CalibrationPointActive");
            // The picture is produced by a generator that reads the device data itself, not from
            // the table built above.
            AddGeneratorPicture(sPageName, "PictureGeneratorProTracLin", BlockNo, parentElement);
        }

        private void Adj1Point(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // Only the listed variables that exist for this block are added, in this order.
            AddPageParameters(parentElement, BlockNo, "ApplicationTypeSel", "PointLevelAdjustMode", "PointLevelAdjustMin", "PointLevelAdjustMax");
            AddGeneratorPicture(sPageName, "PictureGeneratorProTracAdjPoint", BlockNo, parentElement);
        }

        private void AdjPointXRay(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // Shares its picture generator with the one-point adjustment.
            AddPageParameters(parentElement, BlockNo, "XRayAdjustMode", "XRayAlarmIndication");
            AddGeneratorPicture(sPageName, "PictureGeneratorProTracAdjPoint", BlockNo, parentElement);
        }

        /// <summary>
        /// Temperature compensation: the temperature/density table (or the API table) and the
        /// compensation curve.
        /// </summary>
        private void TempComp(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // The unit is added first, so it comes before the table on the page.
            AddPageParameters(parentElement, BlockNo, "TempCompUnit");
            // A positive API point count selects the API density/coefficient table instead of the
            // temperature/density table; only one of the two tables is ever shown.
            if (VariablesAccess.GetIntValue("TempCompApiPoints") > 0)
                AddArrayTable(sPageName, VariablesAccess.GetIntValue("TempCompApiPoints"), parentElement, BlockNo, "TempCompApiDensity", "TempCompApiCoeff");
            else
                AddArrayTable(sPageName, VariablesAccess.GetIntValue("TempCompPoints"), parentElement, BlockNo, "TempCompTemp", "TempCompDensity");
            AddGeneratorPicture(sPageName, "PictureGeneratorProTracTempComp", BlockNo, parentElement);
        }

        private void InputSummation(string sPageName, SXmlElement parentElement, int BlockNo, string sChildList)
        {
            // The input pages differ only in the address list they show, plus an optional picture
            // or parameter.
            AddSlaveInputs(sPageName, "InpSummationAddr", parentElement, BlockNo, sChildList);
        }

        private void InputStandardize(string sPageName, SXmlElement parentElement, int BlockNo, string sChildList)
        {
            AddSlaveInputs(sPageName, "InpAutostandardizeAddr", parentElement, BlockNo, sChildList);
            AddGeneratorPicture(sPageName, "PictureGeneratorProTracStandardization", BlockNo, parentElement);
        }

        private void InputXRayAlarm(string sPageName, SXmlElement parentElement, int BlockNo, string sChildList)
        {
            AddSlaveInputs(sPageName, "InpXRayAddr", parentElement, BlockNo, sChildList);
            AddPageParameters(parentElement, BlockNo, "InpXRayDig");
        }

        private void InputVaporComp(string sPageName, SXmlElement parentElement, int BlockNo, string sChildList)
        {
            AddSlaveInputs(sPageName, "InpVaporcompAddr", parentElement, BlockNo, sChildList);
        }

        private void VaporComp(string sPageName, SXmlElement parentElement, int BlockNo, string sChildList)
        {
            // The vapour parameters come before the input list, the reverse order of
            // InputXRayAlarm.
            AddPageParameters(parentElement, BlockNo, "VaporMeasurement", "VaporDensity", "VaporGain", "VaporCorrectionFactorEnabled", "VaporCorrectionFactor");
            AddSlaveInputs(sPageName, "InpVaporcompAddr", parentElement, BlockNo, sChildList);
        }

        /// <summary>
        /// Slave addresses of an input list; each address is shown with the tag and name of the
        /// child sensor that has it in the child list (Sensors/offline/sensor).
        /// </summary>
        private void AddSlaveInputs(string sPageName, string listName, SXmlElement parentElement, int BlockNo, string sChildList)
        {
            // The address list is read with block -1, whatever block the page belongs to.
            InstanceVariableArray addresses = VariablesAccess.GetInstanceVariable(listName, -1) as InstanceVariableArray;
            if (addresses == null)
                return;
            // The count kept by ProTracFunctions for this list limits the rows, and so does the
            // array length, so unused array entries are not printed.
            int count = Math.Min(new ProTracFunctions().GetArrayListCount(listName, devData), addresses.Variables.Count);
            XmlDocument children = new XmlDocument();
            // Without a child list the document stays empty. The DocumentElement test below then
            // skips the lookup, and the tag and name cells stay empty.
            if (!string.IsNullOrEmpty(sChildList))
                children.LoadXml(sChildList);
            string[,] rows = new string[count + 1, 3];
            rows[0, 0] = VariablesAccess.GetName(listName); rows[0, 1] = "Tag"; rows[0, 2] = "Name";
            for (int i = 0; i < count; i++)
            {
                string address = addresses.Variables[i].ValueStr;
                // The first sensor element anywhere in the child list whose address attribute
                // equals the address string gives the tag and name; an address with no matching
                // sensor leaves both cells empty.
                XmlElement sensor = children.DocumentElement == null ? null : children.SelectSingleNode("//sensor[@address='" + address + "']") as XmlElement;
                rows[i + 1, 0] = address;
                rows[i + 1, 1] = sensor == null ? "" : sensor.GetAttribute("tag");
                rows[i + 1, 2] = sensor == null ? "" : sensor.GetAttribute("name");
            }
            // The list name is part of the table name, so two input lists on one page give
            // distinct tables.
            parentElement.AddElement(TableParameter(sPageName + "_" + listName, VariablesAccess.GetName(listName), rows));
        }
        #endregion

        #region Device details and comparison curve
        /// <summary>
        /// Device details as read from the device; 0 when none were read yet.
        /// </summary>
        private int DeviceDetails(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // An empty value means the details were not read yet; the caller gets 0 and no
            // parameter is added.
            string details = VariablesAccess.GetValue("DeviceDetails");
            if (details == "")
                return 0;
            // The details go in as one parameter with the whole text as its value.
            AddParameter("DeviceDetails", VariablesAccess.GetName("DeviceDetails"), details, parentElement);
            return 1;
        }

        /// <summary>
        /// The stored comparison curve as picture; 0 when none is stored.
        /// </summary>
        private int ComparisonCurve(string sPageName, SXmlElement parentElement, int BlockNo)
        {
            // The curve value only decides whether the page has content; the picture itself comes
            // from the standard generator.
            string curve = VariablesAccess.GetValue("ComparisonCurve");
            if (curve == "")
                return 0;
            // Only the date of the stored curve is added as a parameter, not the curve data.
            AddParameter("ComparisonCurveDate", dictionary.Text("userB_sId_137"), VariablesAccess.GetValue("ComparisonCurveDate"), parentElement);
            AddGeneratorPicture(sPageName, "PictureGeneratorStandard", BlockNo, parentElement);
            return 1;
        }
        #endregion

        #region Single documents
        public static SXmlElement SingleEchoCurve(Bitmap img, string Date, string FileName, string ShotNr, string[,] Echodata, string[,] StoerEchodata, string Note)
        {
            // Uses a fixed dictionary id as the page caption; the other overload takes it from the
            // caller.
            return SingleEchoCurve(img, Date, FileName, ShotNr, Echodata, StoerEchodata, Note, "dev1_sId_131217_171149");
        }

        /// <summary>
        /// The tables take row 0 as their column texts.
        /// </summary>
        public static SXmlElement SingleEchoCurve(Bitmap img, string Date, string FileName, string ShotNr, string[,] Echodata, string[,] StoerEchodata, string Note, string captionTextId)
        {
            // Every single document is one Page element under its own root, so it can be printed
            // without the device pages.
            SXmlElement page = SinglePage("Echokurve", dictionary.Text(captionTextId));
            AddSingleParameter("Date", dictionary.Text("userB_sId_137"), Date, page);
            AddSingleParameter("FileName", dictionary.Text("userB_sId_435"), FileName, page);
            AddSingleParameter("ShotNr", "#", ShotNr, page);
            page.AddElement(ImageParameter("EchoCurve", dictionary.Text("2807"), "EchoCurve", img));
            // The echo and false echo tables are optional; a null grid leaves its table out, while
            // the date, file name and shot number are always added.
            if (Echodata != null)
                page.AddElement(TableParameter("EchoData", dictionary.Text("3421"), Echodata));
            if (StoerEchodata != null)
                page.AddElement(TableParameter("FalseEchoData", dictionary.Text("178"), StoerEchodata));
            // The note is added only when it has text.
            if (!string.IsNullOrEmpty(Note))
                AddSingleParameter("Note", dictionary.Text("user1_sId_17"), Note, page);
            return SingleRoot(page);
        }

        public static SXmlElement SingleDeviceTrend(Bitmap bmp, string date, string filename, string[,] sRecMode, string[,] sStartStop)
        {
            SXmlElement page = SinglePage("DeviceTrend", dictionary.Text("dev1_sId_174"));
            AddSingleParameter("Date", dictionary.Text("userB_sId_137"), date, page);
            AddSingleParameter("FileName", dictionary.Text("userB_sId_435"), filename, page);
            page.AddElement(ImageParameter("DeviceTrend", dictionary.Text("dev1_sId_174"), "DeviceTrend", bmp));
            // Both tables are optional and have no caption; their grids must carry the column
            // texts in row 0.
            if (sRecMode != null)
                page.AddElement(TableParameter("RecordMode", "", sRecMode));
            if (sStartStop != null)
                page.AddElement(TableParameter("StartStop", "", sStartStop));
            return SingleRoot(page);
        }

        public static SXmlElement SingleDtmTrend(Bitmap bmp, string date, string filename)
        {
            // The DTM trend is a measured value page with the fixed name "DTMTrend".
            return SingleMeasValues(bmp, date, filename, "DTMTrend");
        }

        public static SXmlElement SingleMeasValues(Bitmap bmp, string date, string filename, string sMeasValueName)
        {
            // The one name serves as page name, label, parameter name and picture name, so a
            // second call with the same name replaces the earlier bitmap in the shared collection.
            SXmlElement page = SinglePage(sMeasValueName, sMeasValueName);
            AddSingleParameter("Date", dictionary.Text("userB_sId_137"), date, page);
            AddSingleParameter("FileName", dictionary.Text("userB_sId_435"), filename, page);
            page.AddElement(ImageParameter(sMeasValueName, sMeasValueName, sMeasValueName, bmp));
            return SingleRoot(page);
        }

        public static SXmlElement SingleEventOverviewP3(EventHistory evh, string selection)
        {
            // The selection is part of the page name here but not in the ProTrac variant below.
            SXmlElement page = SinglePage("EventOverviewP3_" + selection, selection);
            // The event generators are instance methods, so a fresh SpecialPages object is made
            // just to run them.
            new SpecialPages().GenerateEventOverviewP3(evh, selection, page);
            return SingleRoot(page);
        }

        public static SXmlElement SingleEventOverviewProTrac(EventHistory evh, string selection)
        {
            SXmlElement page = SinglePage("EventOverviewProTrac", selection);
            new SpecialPages().GenerateEventOverviewProTrac(evh, selection, page);
            return SingleRoot(page);
        }

        /// <summary>
        /// The compare document lists parameters as elements with the attributes name, text,
        /// value1 and value2 (the two data sets); every such element becomes one row.
        /// </summary>
        public static SXmlElement SingleExportDataCompare(XmlDocument docCompare)
        {
            SXmlElement page = SinglePage("ExportDataCompare", dictionary.Text("dev1_sId_134"));
            // Every element at any depth that has a value1 attribute becomes a row, in document
            // order; elements without value1 are skipped even if they carry value2.
            XmlNodeList items = docCompare.SelectNodes("//*[@value1]");
            string[,] rows = new string[items.Count + 1, 3];
            rows[0, 0] = dictionary.Text("3606"); rows[0, 1] = "1"; rows[0, 2] = "2";
            for (int i = 0; i < items.Count; i++)
            {
                XmlElement item = (XmlElement)items[i];
                // GetAttribute gives "" for a missing attribute, so an element without text falls
                // back to its name.
                rows[i + 1, 0] = item.GetAttribute("text") != "" ? item.GetAttribute("text") : item.GetAttribute("name");
                rows[i + 1, 1] = item.GetAttribute("value1");
                rows[i + 1, 2] = item.GetAttribute("value2");
            }
            page.AddElement(TableParameter("Compare", "", rows));
            return SingleRoot(page);
        }

        /// <summary>
        /// Volume at each point of the tank: percent times volumeFactor, in volumeFormat and
        /// volumeUnit.
        /// </summary>
        public static SXmlElement SingleTankDefinition(LinCurveDefinition tank, string volumeUnit, string volumeFormat, double volumeFactor)
        {
            SXmlElement page = SinglePage("TankDefinition", dictionary.Text("4204"));
            TankDefinitionBase tankDef = tank as TankDefinitionBase;
            // All Np points are listed, one row each after the column text row.
            string[,] rows = new string[tank.Np + 1, 3];
            rows[0, 0] = "ID";
            rows[0, 1] = dictionary.Text("2003") + (tankDef != null ? " [" + tankDef.Unit + "]" : "");
            rows[0, 2] = dictionary.Text("10") + " [" + volumeUnit + "]";
            for (int i = 0; i < tank.Np; i++)
            {
                rows[i + 1, 0] = (i + 1).ToString();
                rows[i + 1, 1] = tank.Xp[i].ToString("0.000");
                // Yp holds percent, so each volume is Yp times volumeFactor divided by 100. With
                // Yp 25 and volumeFactor 8000 the cell shows 2000 in volumeFormat.
                rows[i + 1, 2] = (tank.Yp[i] * volumeFactor / 100.0).ToString(volumeFormat);
            }
            page.AddElement(TableParameter("TankDefinition", tank.TypeId, rows));
            // The curve is drawn from the raw percent values, not from the scaled volumes in the
            // table.
            page.AddElement(ImageParameter("TankCurve", dictionary.Text("3343"), "TankCurve", LintabGraph.GetBitmap(tank.Xp, tank.Yp, 400, 400, Color.White)));
            return SingleRoot(page);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Gives a page the same two attributes that the device pages carry, Label and PageName.
        /// </summary>
        private static SXmlElement SinglePage(string pageName, string label)
        {
            SXmlElement page = new SXmlElement("Page");
            Documentation.AddAttribute("Label", label, page);
            Documentation.AddAttribute("PageName", pageName, page);
            return page;
        }

        private static SXmlElement SingleRoot(SXmlElement page)
        {
            // A new root per call, so each single document stands alone.
            SXmlElement root = new SXmlElement("root");
            root.AddElement(page);
            return root;
        }

        private static void AddSingleParameter(string name, string text, string value, SXmlElement parent)
        {
            SXmlElement para = new SXmlElement("Parameter");
            Documentation.AddAttribute("Name", name, para);
            Documentation.AddAttribute("Text", text, para);
            Documentation.AddAttribute("Value", value, para);
            parent.AddElement(para);
        }

        /// <summary>
        /// Parameter holding a table; row 0 of rows gives the column texts.
        /// </summary>
        private static SXmlElement TableParameter(string name, string text, string[,] rows)
        {
            SXmlElement para = new SXmlElement("Parameter");
            Documentation.AddAttribute("Name", name, para);
            Documentation.AddAttribute("Text", text, para);
            SXmlElement table = new SXmlElement("Table");
            Documentation.AddAttribute("Name", name, table);
            Documentation.AddAttribute("Visible", true.ToString(), table);
            // One Column element per grid column. Its Text is the row 0 cell, and each later row
            // becomes a child parameter named name_col_row with the row number as text. For
            // example, name "LinTab", column 1, row 2 gives "LinTab_1_2".
            for (int col = 0; col < rows.GetLength(1); col++)
            {
                SXmlElement column = new SXmlElement("Column");
                Documentation.AddAttribute("Name", name + "_" + col, column);
                Documentation.AddAttribute("Text", rows[0, col], column);
                // A grid with only the column text row gives columns without any row parameters.
                for (int row = 1; row < rows.GetLength(0); row++)
                    AddSingleParameter(name + "_" + col + "_" + row, row.ToString(), rows[row, col], column);
                table.AddElement(column);
            }
            para.AddElement(table);
            return para;
        }

        /// <summary>
        /// Parameter showing a picture; the bitmap goes into the shared picture collection under
        /// pictureName, replacing an older one of that name.
        /// </summary>
        private static SXmlElement ImageParameter(string name, string text, string pictureName, Bitmap bmp)
        {
            // The collection is created on first use and is shared by all pages, including the
            // static single documents.
            if (images == null)
                images = new PictureCollection();
            // Pictures are keyed by name. The XML stores only that name, so any element referring
            // to the same pictureName shows the bitmap added last.
            if (images.GetItemByName(pictureName) != null)
                images.Remove(images.GetItemByName(pictureName));
            Picture pic = new Picture(bmp);
            pic.Name = pictureName;
            // The text is the picture name with a .png ending, used as its file name.
            pic.Text = pictureName + ".png";
            images.Add(pic);

            SXmlElement para = new SXmlElement("Parameter");
            Documentation.AddAttribute("Name", name, para);
            Documentation.AddAttribute("Text", text, para);
            SXmlElement image = new SXmlElement("Image");
            Documentation.AddAttribute("Name", pictureName, image);
            para.AddElement(image);
            return para;
        }

        private void AddGeneratorPicture(string sPageName, string generatorId, int BlockNo, SXmlElement parentElement)
        {
            // Initialize must run before GetPicture. It receives the Bitmaps folder with a
            // trailing separator, the view settings loaded from xml/ViewSettings.xml under the DTM
            // path, the device data, the block number, the dictionary and the context.
            PictureGenerator generator = PictureGenerator.GetPictureGenerator(generatorId);
            generator.Initialize(System.IO.Path.Combine(context.DtmPath, "Bitmaps") + System.IO.Path.DirectorySeparatorChar, ViewSettings.LoadFromFile(System.IO.Path.Combine(System.IO.Path.Combine(context.DtmPath, "xml"), "ViewSettings.xml")), devData, BlockNo, dictionary, context);
            // The picture name is derived from the page name, so a second generator picture on the
            // same page replaces the first in the shared collection.
            parentElement.AddElement(ImageParameter(sPageName + "_Picture", "", sPageName + "_Picture", generator.GetPicture()));
        }

        /// <summary>
        /// One formatted parameter per known variable name; unknown names are left out.
        /// </summary>
        private void AddPageParameters(SXmlElement parentElement, int BlockNo, params string[] names)
        {
            // Names are checked for this block; a name unknown there adds nothing and no error.
            foreach (string name in names)
                if (VariablesAccess.GetInstanceVariable(name, BlockNo) != null)
                    AddParameter(name, parentElement, BlockNo);
        }

        /// <summary>
        /// Table of the first count entries of array variables, one column each.
        /// </summary>
        private void AddArrayTable(string sPageName, int count, SXmlElement parentElement, int BlockNo, params string[] arrayNames)
        {
            // One array per name, in the given order, which is also the column order after the ID
            // column.
            InstanceVariableArray[] arrays = new InstanceVariableArray[arrayNames.Length];
            for (int col = 0; col < arrays.Length; col++)
            {
                arrays[col] = VariablesAccess.GetInstanceVariable(arrayNames[col], BlockNo) as InstanceVariableArray;
                // A single missing array drops the whole table.
                if (arrays[col] == null)
                    return;
                // The requested count is clipped to the shortest array. A count of 10 with arrays
                // of 8 and 12 entries gives 8 rows; a count of zero or less gives only the column
                // text row.
                count = Math.Min(count, arrays[col].Variables.Count);
            }
            // One column more than arrays, for the running ID that starts at 1.
            string[,] rows = new string[count + 1, arrays.Length + 1];
            rows[0, 0] = "ID";
            for (int col = 0; col < arrays.Length; col++)
                rows[0, col + 1] = VariablesAccess.GetName(arrayNames[col]);
            for (int row = 0; row < count; row++)
            {
                rows[row + 1, 0] = (row + 1).ToString();
                for (int col = 0; col < arrays.Length; col++)
                    rows[row + 1, col + 1] = arrays[col].Variables[row].ValueStr;
            }
            // The table name is fixed per page, so a page that calls this twice gives two tables
            // with the same name.
            parentElement.AddElement(TableParameter(sPageName + "_Table", "", rows));
        }
        #endregion
    }
}
