using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Base of the device-family function classes (DisFunctions, MetScanPrMethods, PlicsMethods,
    /// P3Functions ...). The virtual hooks give the family-independent default that a family
    /// refines; the statics are the helpers every part of the DTM shares. Functions named in the
    /// device description are called by name through InvokeFunction.
    /// </summary>
    public class DtmMethodsBase : IFunctionCall
    {
        #region Nested types

        /// <summary>Icon of a device or measured-value state. The first six are the NAMUR icons of
        /// the status bar; the rest are ordered so that a higher value is a worse state.</summary>
        public enum StatusIconId
        {
            SuccModDev = 0, FailModPassiv, FuncChkModActiv, OutsideSpecModActiv, FailModActive, MaintenanceModActive,
            unvisible, None, Default, ok, Test, offlineWithParameter, temporarilyInvalid, checkFunction,
            underSpecification, maintenance, warning, unknown, error
        }

        /// <summary>How imported data meets the data of the device.</summary>
        public enum ImportMode
        {
            Restore, CloneToSlave, UserSelection, OnlyChanged, ConflictSolving,
            SelectiveImportAll, SelectiveImportRelevant, AllNotProtectedData, preferDeviceData, preferImportFile
        }

        /// <summary>One row of the compatibility check before an import.</summary>
        public class ImportCheckItem
        {
            public enum CompatibilityState { Compatible, MayBeCompatible, Warning, NotCompatible }

            public string Label = "";
            public string CurrentValue = "";
            public string ImportValue = "";
            public bool IsRelevant;
            public CompatibilityState Compatibility = CompatibilityState.Compatible;
            public string Message = "";
            public int MessageType;
        }

        /// <summary>What an import takes over from the imported data.</summary>
        public class ImportDataOptions
        {
            public bool ImportTag;
            public bool ImportMstTag;
            public bool ImportHostname;
            public bool ImportFalseEcho;
            public bool ImportSpecialParameters;
            public bool ImportLabParameters;
            public bool ImportProbeType;
            public ImportMode ImportModeSelection = ImportMode.preferImportFile;
            /// <summary>Names of the variables to import; empty means all.</summary>
            public ArrayList ImportVariables = new ArrayList();
        }

        /// <summary>Block types of the instance data (see InstanceVariables.BlockTypes).</summary>
        protected static class NamedVariableType
        {
            public const string EB = "EB";
            public const string FB = "FB";
            public const string AB = "AB";
            public const string LT = "LT";
            public const string PB = "PB";
            public const string TB = "TB";
            public const string CB = "CB";
        }

        #endregion

        /// <summary>Status that marks a variable as changed in this session.</summary>
        public const InstanceVariables.InstanceDataStatusTypes vma_TagID = InstanceVariables.InstanceDataStatusTypes.validModified;

        public DtmMethodsBase()
        {
        }

        #region Function objects by namespace

        /// <summary>Function namespaces of the device type files and the class serving each.</summary>
        private static readonly Dictionary<string, string> familyClasses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "P3", "P3PulsFlexFunctions" },
            { "P3FMCW", "P3FmcwFunctions" },
            { "P3Bar", "P3BarFunctions" },
            { "plics", "PlicsMethods" },
            { "protrac", "ProTracFunctions" },
            { "Dis", "DisFunctions" },
            { "met", "MetScanPrMethods" }
        };

        private static readonly Dictionary<string, DtmMethodsBase> functionObjects = new Dictionary<string, DtmMethodsBase>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The function object of a device family. The namespace is looked up in the table above,
        /// else it names the class itself or its start (e.g. "Modbus" -> ModbusFunctions). An
        /// unknown namespace gets the base class with its defaults.
        /// </summary>
        public static DtmMethodsBase GetFunctionsByNamespace(string functionNameSpace)
        {
            string key = functionNameSpace ?? "";
            lock (functionObjects)
            {
                DtmMethodsBase functions;
                if (functionObjects.TryGetValue(key, out functions)) return functions;

                string className;
                if (!familyClasses.TryGetValue(key, out className)) className = key;
                Type found = null;
                if (className != "")
                {
                    foreach (Type t in typeof(DtmMethodsBase).Assembly.GetTypes())
                    {
                        if (t.IsAbstract || !typeof(DtmMethodsBase).IsAssignableFrom(t) || t.Namespace != typeof(DtmMethodsBase).Namespace) continue;
                        if (string.Equals(t.Name, className, StringComparison.OrdinalIgnoreCase)) { found = t; break; }
                        if (found == null && (t.Name.StartsWith(className, StringComparison.OrdinalIgnoreCase))
                            && (t.Name.Length == className.Length + "Functions".Length || t.Name.Length == className.Length + "Methods".Length))
                            found = t;
                    }
                }
                functions = found == null ? new DtmMethodsBase() : (DtmMethodsBase)Activator.CreateInstance(found);
                functionObjects[key] = functions;
                return functions;
            }
        }

        /// <summary>
        /// Calls the public method of this function object named in the device description. It
        /// gets the method argument if it takes one; a missing method gives defaultReturn.
        /// </summary>
        public object InvokeFunction(string name, object dtmMethodArgument, object defaultReturn = null)
        {
            if (string.IsNullOrEmpty(name)) return defaultReturn;
            // The most derived class first, so a family's method wins over one it hides.
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    ParameterInfo[] pars = mi.GetParameters();
                    try
                    {
                        if (pars.Length == 1 && pars[0].ParameterType.IsInstanceOfType(dtmMethodArgument))
                            return mi.Invoke(this, new object[] { dtmMethodArgument });
                        if (pars.Length == 0)
                            return mi.Invoke(this, null);
                    }
                    catch (TargetInvocationException ex)
                    {
                        throw ex.InnerException;
                    }
                }
            }
            return defaultReturn;
        }

        #endregion

        #region Service files and add-on electronics

        /// <summary>Checks a service file (ServiceDTM): it must parse; otherwise it is emptied.</summary>
        public virtual void CheckServiceDtmDeviceDetails(ref string downloadXml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(downloadXml);
            }
            catch (XmlException)
            {
                downloadXml = "";
            }
        }

        /// <summary>The device carries an additional electronics (DeviceConfig_AdditionalElectronicsType not 0).</summary>
        public virtual bool AddElectronicsVisible(DtmMethodArgument arg)
        {
            InstanceVariable type = arg.Variables.GetVariable("DeviceConfig_AdditionalElectronicsType");
            return type != null && type.ValueInt != 0;
        }

        #endregion

        #region Selection lists

        /// <summary>No (0) / yes (1).</summary>
        public SelectionList YesNoList(DtmMethodArgument arg)
        {
            SelectionList list = new SelectionList();
            list.Items.Add(new SelctionListItem("0", arg.Dictionary.Text("2245")));
            list.Items.Add(new SelctionListItem("1", arg.Dictionary.Text("6312")));
            return list;
        }

        #endregion

        #region Trend conditions

        /// <summary>Voltage offset of a flex sensor's volt curves; families without one give "0".</summary>
        public virtual string FlexVoltageOffset(DtmMethodArgument arg)
        {
            return "0";
        }

        /// <summary>Comparison of a trigger condition: 0 is "less than", anything else "greater than".</summary>
        public virtual string TriggerCondition(int iCondition)
        {
            return iCondition == 0 ? "<" : ">";
        }

        /// <summary>Text of a trend start/stop condition, e.g. "&gt; 2.50 m"; "not enabled" (text 6312) when it is off.</summary>
        public string TriggerCondition_Value_Unit(DtmMethodArgument arg, string enabledVariable, string conditionVariable, string valueVariable, string unit, int decimals)
        {
            return TriggerCondition_Value_Unit(arg, enabledVariable, conditionVariable, valueVariable, unit, null, 0, decimals);
        }

        /// <summary>
        /// Text of a trend start or stop condition, e.g. "Level &gt; 2.5 m"; "not enabled" (text
        /// 6312) when the trigger is off.
        /// </summary>
        public string TriggerCondition_ParameterName_Value_Unit(DtmMethodArgument arg, string parTrigger, string parCondition, string parValue, string unit, string valueName)
        {
            InstanceVariable trigger = arg.Variables.GetVariable(parTrigger);
            if (trigger == null || trigger.ValueInt == 0) return arg.Dictionary.Text("6312");
            InstanceVariable condition = arg.Variables.GetVariable(parCondition);
            InstanceVariable value = arg.Variables.GetVariable(parValue);
            return valueName + " " + TriggerCondition(condition == null ? 0 : condition.ValueInt) + " "
                + (value == null ? "" : value.ValueStr) + (string.IsNullOrEmpty(unit) ? "" : " " + unit);
        }

        /// <summary>As above with the value formatted to the given decimals.</summary>
        public string TriggerCondition_ParameterName_Value_Unit(DtmMethodArgument arg, string parTrigger, string parCondition, string parValue, string unit, string valueName, int decimals)
        {
            InstanceVariable trigger = arg.Variables.GetVariable(parTrigger);
            if (trigger == null || trigger.ValueInt == 0) return arg.Dictionary.Text("6312");
            return valueName + " " + TriggerCondition_Value_Unit(arg, parTrigger, parCondition, parValue, unit, decimals);
        }

        /// <summary>Text of a trend condition from the values a trend file holds: enabled flag, condition, value text and unit.</summary>
        public string TriggerCondition_Value_Unit(DtmMethodArgument arg, int enabled, int condition, string value, string unit)
        {
            if (enabled == 0) return arg.Dictionary.Text("6312");
            return TriggerCondition(condition) + " " + value + (string.IsNullOrEmpty(unit) ? "" : " " + unit);
        }

        /// <summary>As above for the variables of one block (blockType null: plain variables).</summary>
        public string TriggerCondition_Value_Unit(DtmMethodArgument arg, string enabledVariable, string conditionVariable, string valueVariable,
            string unit, string blockType, int blockNo, int decimals)
        {
            InstanceVariable enabled = blockType == null ? arg.Variables.GetVariable(enabledVariable) : arg.Variables.GetVariable(enabledVariable, blockType, blockNo);
            if (enabled == null || enabled.ValueInt == 0) return arg.Dictionary.Text("6312");
            InstanceVariable condition = blockType == null ? arg.Variables.GetVariable(conditionVariable) : arg.Variables.GetVariable(conditionVariable, blockType, blockNo);
            InstanceVariable value = blockType == null ? arg.Variables.GetVariable(valueVariable) : arg.Variables.GetVariable(valueVariable, blockType, blockNo);
            return TriggerCondition(condition == null ? 0 : condition.ValueInt) + " "
                + (value == null ? "" : GetFormatedValue(value.ValueDbl, decimals)) + (string.IsNullOrEmpty(unit) ? "" : " " + unit);
        }

        #endregion

        #region Service files (P2)

        /// <summary>
        /// Keeps the one device node of a ServiceDTM file whose measuring principle fits (where
        /// the node names one); false when none fits.
        /// </summary>
        public bool SelectServiceDtmDeviceNode(string measTypeId, XmlDocument doc, XmlNamespaceManager nsManager, int deviceVersion, DtmContext context, TextProvider dictionary)
        {
            XmlNodeList devices = doc.SelectNodes("//*[local-name()='Device']");
            XmlElement chosen = null;
            foreach (XmlElement device in devices)
            {
                if (device.HasAttribute("messprinzip") && measTypeId != null && device.GetAttribute("messprinzip") != measTypeId) continue;
                chosen = device;
                break;
            }
            if (chosen == null) return false;
            foreach (XmlElement device in devices)
                if (device != chosen && device.ParentNode != null) device.ParentNode.RemoveChild(device);
            return true;
        }

        #endregion

        #region Linearisation

        /// <summary>
        /// Points of the flow characteristics 5 to 8 of the plics devices (hundredths of a percent
        /// of height and flow): flow grows with the height to the power 1.5 (5, rectangular weir /
        /// Venturi flume), 1.6 (6, Parshall / Palmer-Bowlus flume), 2.0 (7) and 2.5 (8, V-notch).
        /// Any other type gives the linear table.
        /// </summary>
        public static LtPts[] SpecialLinTable(int linType)
        {
            double exp;
            switch (linType)
            {
                case 5: exp = 1.5; break;
                case 6: exp = 1.6; break;
                case 7: exp = 2.0; break;
                case 8: exp = 2.5; break;
                default: exp = 1.0; break;
            }
            double[] height, flow;
            new ZALVAREN.EddDtmSuite.Runtime.Tank.FlowCalculator(1.0, exp).CalcLinTable(1.0, 0.0, out height, out flow);
            LtPts[] points = new LtPts[height.Length];
            for (int i = 0; i < points.Length; i++)
                points[i] = new LtPts((int)Math.Round(height[i] * 100), (int)Math.Round(flow[i] * 100));
            return points;
        }

        #endregion

        #region Number parsing

        /// <summary>
        /// Parses a number written with '.' or ',' as decimal mark, whatever the culture, and the
        /// infinity words of the instance data. Empty or unreadable text gives 0.
        /// </summary>
        /// <summary>DoubleParse of an object's text (e.g. a property value of the device description).</summary>
        public static double DoubleParse(object value)
        {
            return DoubleParse(value == null ? null : value.ToString());
        }

        public static double DoubleParse(string value)
        {
            try
            {
                return DoubleParseWithException(value);
            }
            catch (FormatException)
            {
                return 0.0;
            }
            catch (OverflowException)
            {
                return 0.0;
            }
        }

        /// <summary>Like DoubleParse, but unreadable text throws FormatException (empty text too).</summary>
        public static double DoubleParseWithException(string value)
        {
            if (value == null) throw new FormatException();
            string s = value.Trim();
            if (s == InstanceVariable.PositiveInfinite) return double.PositiveInfinity;
            if (s == InstanceVariable.NegativeInfinite) return double.NegativeInfinity;
            return double.Parse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static float FloatParse(string value)
        {
            return (float)DoubleParse(value);
        }

        /// <summary>Whole number of the text; decimals are rounded, unreadable text gives 0.</summary>
        public static int IntParse(string value)
        {
            int i;
            if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            double d = DoubleParse(value);
            if (d > int.MaxValue || d < int.MinValue) return 0;
            return (int)Math.Round(d);
        }

        public static long LongParse(string value)
        {
            long l;
            if (value != null && long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            double d = DoubleParse(value);
            if (d > long.MaxValue || d < long.MinValue) return 0;
            return (long)Math.Round(d);
        }

        public static bool IsNumeric(string value)
        {
            try
            {
                double d = DoubleParseWithException(value);
                return !double.IsNaN(d);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Static helpers

        /// <summary>Name of item i of an array variable (see InstanceVariableArray.InitVariableArray).</summary>
        public static string GetLinTableItemName(string arrayName, int index)
        {
            return arrayName + index.ToString();
        }

        /// <summary>Text of a unit of the given unit table.</summary>
        public static string UnitString(int unitCode, string unitTable)
        {
            return new UnitList(unitTable).Unit(unitCode);
        }

        public static string UnitString(int unitCode, string unitTable, string deviceTypeId)
        {
            return new UnitList(unitTable).Unit(unitCode);
        }

        /// <summary>Device DIS82 (display/indicator) by its device type id.</summary>
        public static bool IsDis82(string deviceTypeId)
        {
            return deviceTypeId == "160820";
        }

        /// <summary>
        /// Feet and inches of a value in feet, e.g. 1.5 -> 1' 6"; withInch false gives feet with
        /// two decimals, withSign false drops the minus sign.
        /// </summary>
        public static string FormatFeet(double feet, bool withSign, bool withInch)
        {
            bool negative = feet < 0;
            double abs = Math.Abs(feet);
            string text;
            if (withInch)
            {
                int whole = (int)Math.Floor(abs);
                double inch = Math.Round((abs - whole) * 12.0, 2);
                if (inch >= 12.0) { whole++; inch = 0; }
                text = whole.ToString(CultureInfo.InvariantCulture) + "' " + inch.ToString("0.##", CultureInfo.InvariantCulture) + "\"";
            }
            else
                text = abs.ToString("0.00", CultureInfo.InvariantCulture) + "'";
            return (negative && withSign ? "-" : "") + text;
        }

        /// <summary>
        /// Whether a distance value of the measured-value display is shown as feet and inches:
        /// the device unit is feet (HART 44) and the value is a distance or level of the device.
        /// </summary>
        public static bool DisplayMvFeet(string variableName, DtmContext context, int deviceUnit)
        {
            if (deviceUnit != (int)UnitList.GenericHartUnits.Feet) return false;
            return variableName.IndexOf("Distance", StringComparison.OrdinalIgnoreCase) >= 0
                || variableName.IndexOf("Level", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Reads the page definitions of the device type from the xml folder of the DTM.</summary>
        public static Pages LoadPagesDefinition(DtmContext context)
        {
            string file = Path.Combine(Path.Combine(context.DtmPath, "xml"), "Pages_" + context.DeviceTypeId + ".xml");
            using (TextReader tr = new StreamReader(file))
                return (Pages)new XmlSerializer(typeof(Pages)).Deserialize(tr);
        }

        /// <summary>
        /// Another device with the same data set: the new serial number is taken over and the
        /// change counters are reset, so the next comparison with the device starts afresh.
        /// </summary>
        public static void PrepareForChangedSerialnumber(InstanceVariables devData, string serialNumber, DtmContext context)
        {
            InstanceVariable serial = devData.GetVariable("Serialnumber");
            if (serial != null && serial.ValueStr == serialNumber) return;   // the same device: counters stay valid
            if (serial != null) serial.ValueStr = serialNumber;
            ResetChangeCounters(new DtmMethodArgument(devData, context, null));
        }

        /// <summary>Takes the serial number, device tag and name of a device details XML (attributes) into the data.</summary>
        public static void SetDeviceDetails(InstanceVariables devData, string detailsXml)
        {
            if (string.IsNullOrEmpty(detailsXml)) return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(detailsXml);
            foreach (XmlAttribute a in doc.DocumentElement.Attributes)
            {
                InstanceVariable v = devData.GetVariable(a.Name);
                if (v != null && v.ValueStr != a.Value)
                {
                    v.ValueStr = a.Value;
                    v.SetOfflineChanged();
                }
            }
        }

        /// <summary>Names of the change counter variables of the device family (comma separated).</summary>
        private static string[] changeCounterNames(DtmMethodArgument arg)
        {
            string list = GetFunctionsByNamespace(arg.Context == null ? "" : arg.Context.FunctionNameSpace).GetChangeCounterList(arg);
            return list.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Sets the change counters kept in the data to -1, which no device counter reaches.</summary>
        public static void ResetChangeCounters(DtmMethodArgument arg)
        {
            foreach (string name in changeCounterNames(arg))
            {
                InstanceVariable v = arg.Variables.GetVariable(name.Trim());
                if (v != null) v.ValueInt = -1;
            }
        }

        /// <summary>Resets the change counters and the modified marks of all parameters.</summary>
        public static void ResetChangeCountersAndParameterStates(DtmMethodArgument arg)
        {
            ResetChangeCounters(arg);
            arg.Variables.ResetModified();
        }

        #endregion

        #region Variables

        /// <summary>
        /// Sets a variable as the user does: the parameter's ValidationFunction must accept the
        /// value, a change marks the variable modified and runs its PostEditAction. False if the
        /// variable is unknown or the value is refused.
        /// </summary>
        public bool ChangeVariable(string name, string newValue, DtmMethodArgument arg, Parameters parList)
        {
            return changeVariable(arg.Variables.GetVariable(name), name, newValue, arg, parList);
        }

        public bool ChangeVariable(string name, string blockType, int blockNo, string newValue, DtmMethodArgument arg, Parameters parList)
        {
            return changeVariable(arg.Variables.GetVariable(name, blockType, blockNo), name, newValue,
                new DtmMethodArgument(arg.Variables, arg.Context, arg.Dictionary, blockNo, parList), parList);
        }

        /// <summary>
        /// As above; a value the input field marks as not legal is still stored, without
        /// validation or PostEditAction, and the variable is marked invalid (returns false).
        /// </summary>
        public bool ChangeVariable(string name, string blockType, int blockNo, string newValue, DtmMethodArgument arg, Parameters parList, bool legalValue)
        {
            if (legalValue) return ChangeVariable(name, blockType, blockNo, newValue, arg, parList);
            InstanceVariable variable = arg.Variables.GetVariable(name, blockType, blockNo);
            if (variable == null) return false;
            variable.ValueStr = newValue;
            variable.SetOfflineChanged();
            variable.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
            return false;
        }

        private bool changeVariable(InstanceVariable variable, string name, string newValue, DtmMethodArgument arg, Parameters parList)
        {
            if (variable == null) return false;
            Parameter par = parList == null ? null : parList.Items.GetItemByName(name);
            if (par != null)
            {
                string validation = par.GetPropertyValue("ValidationFunction", "") as string;
                if (!string.IsNullOrEmpty(validation))
                {
                    arg.ValueToCheck = newValue;
                    object ok = InvokeFunction(validation, arg, true);
                    if (ok is bool && !(bool)ok) return false;
                }
            }
            string oldValue = variable.ValueStr;
            if (oldValue == newValue) return true;
            variable.ValueStr = newValue;
            variable.SetOfflineChanged();
            if (par != null)
            {
                string postEdit = par.GetPropertyValue("PostEditAction", "") as string;
                if (!string.IsNullOrEmpty(postEdit))
                {
                    arg.PostEditOldValue = oldValue;
                    arg.Cause = DtmMethodArgument.MethodCause.postEdit;
                    InvokeFunction(postEdit, arg, null);
                }
            }
            return true;
        }

        /// <summary>After an upload: another serial number than before means another device.</summary>
        public void PostReadCheckSerialNumber(string serialNumberOld, DtmMethodArgument arg)
        {
            InstanceVariable serial = arg.Variables.GetVariable("Serialnumber");
            if (serial == null || serialNumberOld == null || serialNumberOld == "" || serial.ValueStr == serialNumberOld) return;
            ResetChangeCounters(arg);
        }

        /// <summary>Value of a variable in the imported data, "" if it has none.</summary>
        protected string getImportValue(string name, InstanceVariables importData, DtmMethodArgument arg)
        {
            InstanceVariable v = importData.GetVariable(name);
            return v == null ? "" : v.ValueStr;
        }

        /// <summary>Whether any variable of the block has been changed.</summary>
        /// <summary>Changed and invalid state of all variables of one block.</summary>
        protected void GetChangedStatusForBlock(ref bool modified, ref bool invalid, InstanceVariables devData, string blockType, int blockNo)
        {
            foreach (InstanceVariable v in devData.Variables)
                if (v.BlockType == blockType && v.BlockNo == blockNo) GetChangedStatusForVariable(ref modified, ref invalid, v);
        }

        protected bool GetChangedStatusForBlock(InstanceVariables devData, string blockType, int blockNo)
        {
            foreach (InstanceVariable v in devData.Variables)
                if (v.BlockType == blockType && v.BlockNo == blockNo && v.Modified != 0) return true;
            return false;
        }

        /// <summary>Changed and invalid state of one variable.</summary>
        protected void GetChangedStatusForVariable(ref bool modified, ref bool invalid, InstanceVariable variable)
        {
            if (variable == null) return;
            if (variable.Modified != 0) modified = true;
            if (variable.Status == InstanceVariables.InstanceDataStatusTypes.invalidModified) invalid = true;
        }

        /// <summary>Changed and invalid state of the variables shown on a page.</summary>
        public virtual void GetChangedStatusForPage(ref bool modifed, ref bool invalid, Page pg, InstanceVariables devData, DtmContext context, Parameters paramList, int blockNo)
        {
            foreach (PageElement element in pg.PageElements)
            {
                InstanceVariable v = blockNo > 0 ? devData.GetVariable(element.ID, null, blockNo) : devData.GetVariable(element.ID);
                if (v == null) v = devData.GetVariable(element.ID);
                GetChangedStatusForVariable(ref modifed, ref invalid, v);
            }
        }

        /// <summary>Whether the data are still the defaults of a new instance.</summary>
        public bool IsDefaultDataset(InstanceVariables devData, DtmContext context)
        {
            return devData.ProvDataSetState == InstanceVariables.InstanceDataStatusTypes.defaultData;
        }

        /// <summary>1 if both data sets hold the same values (for the parameters of parList if given), else 0.</summary>
        public int CompareInstanceData(InstanceVariables data1, InstanceVariables data2, Parameters parList, bool onlyParameters, DtmContext context)
        {
            foreach (InstanceVariable v in data1.Variables)
            {
                if (onlyParameters && parList != null && parList.Items.GetItemByName(v.ID) == null) continue;
                InstanceVariable other = data2.GetVariable(v.ID, v.BlockType, v.BlockNo) ?? data2.GetVariable(v.ID);
                if (other == null || other.ValueStr != v.ValueStr) return 0;
            }
            return 1;
        }

        #endregion

        #region Device kind (from the device type id)

        /// <summary>
        /// Bus digit of a five-digit device type id (see ZalvarenSubDeviceId): 0/1 HART, 2 PROFIBUS
        /// PA, 3 VBUS, 4 FOUNDATION Fieldbus; six-digit ids (MET, PRAD ...) are HART-less.
        /// </summary>
        private static char busDigit(DtmMethodArgument arg)
        {
            string id = arg.Context == null || arg.Context.DeviceTypeId == null ? "" : arg.Context.DeviceTypeId.Trim();
            return id.Length == 5 ? id[1] : ' ';
        }

        private static string deviceTypeId(DtmMethodArgument arg)
        {
            return arg.Context == null || arg.Context.DeviceTypeId == null ? "" : arg.Context.DeviceTypeId.Trim();
        }

        public virtual bool IsHart(DtmMethodArgument arg)
        {
            char c = busDigit(arg);
            return c == '0' || c == '1';
        }

        public virtual bool IsPa(DtmMethodArgument arg)
        {
            return busDigit(arg) == '2';
        }

        public virtual bool IsFf(DtmMethodArgument arg)
        {
            return busDigit(arg) == '4';
        }

        public virtual bool IsModbus(DtmMethodArgument arg)
        {
            return deviceTypeId(arg) == "160770";
        }

        /// <summary>MET (not the scanner 693).</summary>
        public virtual bool IsMET(DtmMethodArgument arg)
        {
            switch (deviceTypeId(arg))
            {
                case "160624": case "160625": case "160662": case "160391": case "161391": return true;
            }
            return false;
        }

        public virtual bool IsPradC(DtmMethodArgument arg)
        {
            string id = deviceTypeId(arg);
            return id == "170610" || id == "170611" || id == "170612";
        }

        public virtual bool IsPradRT(DtmMethodArgument arg)
        {
            string id = deviceTypeId(arg);
            return id == "170620" || id == "170621";
        }

        public virtual bool IsPlicsMobile(DtmMethodArgument arg)
        {
            string id = deviceTypeId(arg);
            return id == "160761" || id == "160762";
        }

        private static bool flagSet(DtmMethodArgument arg, string variable, bool typeDefault)
        {
            InstanceVariable v = arg.Variables == null ? null : arg.Variables.GetVariable(variable);
            if (v != null && v.ValueStr != "") return v.ValueInt == 1;
            return typeDefault;
        }

        /// <summary>SIL approval of the device (variable ApprovalSil, else the device type's).</summary>
        public virtual bool IsSIL(DtmMethodArgument arg)
        {
            return flagSet(arg, "ApprovalSil", arg.Context != null && arg.Context.TypeData.ApprovalSil);
        }

        public bool IsNotSIL(DtmMethodArgument arg)
        {
            return !IsSIL(arg);
        }

        public virtual bool CheckSil(DtmMethodArgument arg)
        {
            return IsSIL(arg);
        }

        /// <summary>WHG (overfill protection) approval of the device.</summary>
        public virtual bool WhgActivated(DtmMethodArgument arg)
        {
            return flagSet(arg, "ApprovalWhg", arg.Context != null && arg.Context.TypeData.ApprovalWhg);
        }

        /// <summary>The DTM runs with the manufacturer's service login.</summary>
        public virtual bool IsZalvarenService(DtmMethodArgument arg)
        {
            return arg.Context != null && arg.Context.DtmUser == DtmContext.DtmUsers.DtmLoginService;
        }

        protected bool IsOnline(DtmMethodArgument arg)
        {
            return arg.Context != null && (arg.Context.ConnectionState == DtmContext.ConnectionStates.Online
                || arg.Context.ConnectionState == DtmContext.ConnectionStates.OnlinePlus);
        }

        protected bool IsOffline(DtmMethodArgument arg)
        {
            return !IsOnline(arg);
        }

        public virtual bool PlattformSwitchSupport(DtmContext context)
        {
            return context.TypeData.PlattformSupport;
        }

        public virtual bool IsDifferenceMeasurement(DtmMethodArgument arg)
        {
            return false;
        }

        /// <summary>Units a device limited to SI units may offer: codes of UnitConversionTable classes that are SI.</summary>
        protected int[] CheckSiLimited(int[] unitCodes, DtmMethodArgument arg)
        {
            if (!CheckSiUnit(arg)) return unitCodes;
            List<int> result = new List<int>();
            UnitList units = new UnitList(arg.Context.TypeData.UnitTableSelection);
            foreach (int code in unitCodes)
                if (siHartUnits.Contains(units.GetHartUnit(code))) result.Add(code);
            return result.ToArray();
        }

        /// <summary>HART codes of the SI units (and the metric ones the SI brochure admits).</summary>
        private static readonly List<int> siHartUnits = new List<int>
        {
            7, 8, 11, 12, 237, 32, 35, 41, 43, 45, 48, 49, 57, 61, 62, 91, 92, 95, 96, 97, 19, 17, 24, 28, 29, 131, 138,
            21, 120, 73, 74, 75, 76, 78, 79, 39, 58, 36, 51, 50, 52, 53, 236
        };

        #endregion

        #region Status texts

        /// <summary>NAMUR NE 107 text of a status number (0 ok, 1 failure, 2 function check, 3 out of specification, 4 maintenance).</summary>
        public virtual string NamurStatusText(DtmMethodArgument arg, string statusNo)
        {
            switch (IntParse(statusNo))
            {
                case 0: return "OK";
                case 1: return "Failure";
                case 2: return "Function check";
                case 3: return "Out of specification";
                case 4: return "Maintenance required";
            }
            return statusNo;
        }

        public virtual DtmMethodsBase.StatusIconId GetNamurStatusIconIndex(DtmMethodArgument arg, string statusNo)
        {
            switch (IntParse(statusNo))
            {
                case 0: return StatusIconId.ok;
                case 1: return StatusIconId.error;
                case 2: return StatusIconId.checkFunction;
                case 3: return StatusIconId.underSpecification;
                case 4: return StatusIconId.maintenance;
            }
            return StatusIconId.unknown;
        }

        /// <summary>Diagnosis value the frame shows: 0 ok, 1 function check, 2 out of specification, 3 maintenance, 4 failure.</summary>
        public string GetDiagnoseStatusForPactware(StatusIconId id)
        {
            switch (id)
            {
                case StatusIconId.checkFunction:
                case StatusIconId.temporarilyInvalid:
                case StatusIconId.FuncChkModActiv:
                    return "1";
                case StatusIconId.underSpecification:
                case StatusIconId.warning:
                case StatusIconId.OutsideSpecModActiv:
                    return "2";
                case StatusIconId.maintenance:
                case StatusIconId.MaintenanceModActive:
                    return "3";
                case StatusIconId.error:
                case StatusIconId.unknown:
                case StatusIconId.FailModActive:
                case StatusIconId.FailModPassiv:
                    return "4";
            }
            return "0";
        }

        /// <summary>Event type of an event list entry: NE 107 letter and the device's own code.</summary>
        public virtual string GetStatusId(DtmMethodArgument arg, string zalvarenCode, string namurStatus)
        {
            string letter;
            switch (IntParse(namurStatus))
            {
                case 1: letter = "F"; break;
                case 2: letter = "C"; break;
                case 3: letter = "S"; break;
                case 4: letter = "M"; break;
                default: letter = ""; break;
            }
            return letter + zalvarenCode;
        }

        public virtual string GetStatusText(DtmMethodArgument arg, string statusNo)
        {
            return statusNo;
        }

        public virtual string GetMvalStatusText(DtmMethodArgument arg, string status)
        {
            return NamurStatusText(arg, status);
        }

        /// <summary>Quality of a PROFIBUS PA / FF status byte (bits 7 and 6).</summary>
        public virtual string PaOutStatusQualityText(DtmMethodArgument arg, string status)
        {
            switch ((IntParse(status) >> 6) & 3)
            {
                case 0: return "Bad";
                case 1: return "Uncertain";
            }
            return "Good";
        }

        /// <summary>Substatus (bits 5..2) of a PROFIBUS PA / FF status byte.</summary>
        public virtual string PaOutStatusSubstatusText(DtmMethodArgument arg, string status)
        {
            return ((IntParse(status) >> 2) & 0xF).ToString();
        }

        #endregion

        #region Formatting

        public string GetFormatedValue(double value, int decimals)
        {
            if (decimals < 0) decimals = 0;
            return value.ToString("F" + decimals.ToString(), CultureInfo.CurrentCulture);
        }

        /// <summary>A value given as text with the given decimals; text that is no number is returned as it is.</summary>
        public string GetFormatedValueDbl(string value, int decimals)
        {
            double d;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out d) ? GetFormatedValue(d, decimals) : value;
        }

        /// <summary>Sample interval as text: seconds below a minute, minutes below an hour, else hours.</summary>
        public string TrendRasterText(double seconds)
        {
            if (seconds < 60) return seconds.ToString("0.###", CultureInfo.CurrentCulture) + " s";
            if (seconds < 3600) return (seconds / 60).ToString("0.##", CultureInfo.CurrentCulture) + " min";
            return (seconds / 3600).ToString("0.##", CultureInfo.CurrentCulture) + " h";
        }

        /// <summary>Decimals for a unit with the family's own default.</summary>
        public int FormatInfo(DtmMethodArgument arg, int mehX)
        {
            return FormatInfo(arg, mehX, 0);
        }

        public virtual int FormatInfo(DtmMethodArgument arg, int mehX, int dzpBar)
        {
            return dzpBar;
        }

        /// <summary>Decimals of the scaled value; 4 where the family does not say otherwise.</summary>
        public int FormatInfoScaling(DtmMethodArgument arg)
        {
            return FormatInfoScaling(arg, 4);
        }

        public virtual int FormatInfoScaling(DtmMethodArgument arg, int dzpStandard)
        {
            return dzpStandard;
        }

        public virtual int TrendValueFormat(DtmMethodArgument arg)
        {
            return 3;
        }

        /// <summary>Label of a dynamic value; "" lets the caller take the dictionary text.</summary>
        public virtual string DynValLabel(DtmMethodArgument arg, string name, int unitCode)
        {
            return "";
        }

        #endregion

        #region Hooks of the device families

        public virtual UnitList GetUnitList(DtmMethodArgument arg)
        {
            return new UnitList(arg.Context.TypeData.UnitTableSelection);
        }

        public virtual bool CheckSiUnit(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual string GetChangeCounterList(DtmMethodArgument arg)
        {
            return "";
        }

        public virtual MvItemInfoList MeasValueList(DtmMethodArgument arg)
        {
            return new MvItemInfoList();
        }

        public virtual MvItemInfoList MeasValuePageList(DtmMethodArgument arg)
        {
            return MeasValueList(arg);
        }

        public virtual MvItemInfoList MeasValueTrendList(DtmMethodArgument arg)
        {
            return new MvItemInfoList();
        }

        public virtual MvItemInfoList DiagValuePageList(DtmMethodArgument arg)
        {
            return new MvItemInfoList();
        }

        public virtual string[] DynVariablesListForPage(string pageId, DtmMethodArgument arg, bool simuActive, bool trendActive)
        {
            return new string[0];
        }

        /// <summary>Copies dynamic values (elements with name and valueStr) into the instance data.</summary>
        public virtual void CopyDynamicValuesToInstanceData(DtmMethodArgument arg, XmlElement xeDynamicValues)
        {
            foreach (XmlNode node in xeDynamicValues.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e == null || !e.HasAttribute("name") || !e.HasAttribute("valueStr")) continue;
                InstanceVariable v = arg.Variables.GetVariable(e.GetAttribute("name"));
                if (v != null) v.ValueStr = e.GetAttribute("valueStr");
            }
        }

        public virtual bool CheckAutomaticUploadRequired(DtmContext context, InstanceVariables variables, XmlElement dyndata)
        {
            return false;
        }

        public virtual bool ConfigPageVisible(DtmContext context)
        {
            return true;
        }

        public virtual bool MainOperationVisible(DtmMethodArgument arg)
        {
            return true;
        }

        public virtual bool IsMstActive(DtmMethodArgument arg)
        {
            return true;
        }

        public virtual bool HardwareExchangeSupported(DtmContext context)
        {
            return false;
        }

        public virtual bool ServiceRecordingAvailable(string subDeviceTypeId)
        {
            return false;
        }

        public virtual bool DtmTrendAvailable(string subDeviceTypeId)
        {
            return false;
        }

        public virtual bool ShowAsP3Trend()
        {
            return false;
        }

        public virtual bool EchoCurveAvailable(string subDeviceTypeId)
        {
            return false;
        }

        public virtual bool FalseSignalCurveAvailable(string subDeviceTypeId)
        {
            return false;
        }

        public virtual bool ShowConfigurationOutput2(DtmMethodArgument arg)
        {
            return false;
        }

        public virtual string GetCompactMvDisplayName(DtmContext context)
        {
            return "";
        }

        public virtual string GetFirmwareVersionAscii(DtmMethodArgument arg)
        {
            InstanceVariable v = arg.Variables.GetVariable("FirmwareVersion");
            return v == null ? "" : v.ValueStr;
        }

        public virtual string GetScanRange(DtmMethodArgument arg)
        {
            return "";
        }

        public virtual string SgHeaderTextCol1(int row, DtmMethodArgument arg)
        {
            return "";
        }

        public virtual string SgHeaderTextCol2(DtmMethodArgument arg)
        {
            return "";
        }

        /// <summary>
        /// Text id of the lock assistant header for the lock action chosen from the device lock state.
        /// </summary>
        public virtual string LockHeaderTextIdAction(DtmMethodArgument arg, SilFunctions.Actions action)
        {
            // the lock/unlock text of the locking job
            return "dev_sId_121204_093513";
        }

        public virtual string ZalvarenStateValueFunction(DtmMethodArgument arg)
        {
            return "";
        }

        public virtual string ResetInformationXml(string resetType, DtmContext context)
        {
            return "";
        }

        public virtual string ResetQuestionText(string resetInfo, InstanceVariables devData, TextProvider dictionary, DtmContext context)
        {
            return "";
        }

        public virtual bool CheckWhg(DtmContext context, int version)
        {
            return false;
        }

        public virtual bool CheckSilVersion(DtmMethodArgument arg)
        {
            return true;
        }

        protected virtual bool checkSilParameter(DtmMethodArgument arg, bool changeParameters)
        {
            return true;
        }

        public virtual SelectionList SilParameterList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList Linearisierung(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList SkalierungMessgroesse(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList SkalierungsMehListe(DtmMethodArgument arg, int messgroesse, string mode)
        {
            return new SelectionList();
        }

        /// <summary>Languages of the device display; a family lists those its display offers.</summary>
        public virtual SelectionList DisplaySprache(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual SelectionList StromausgangStoerverhalten(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        /// <summary>HART polling addresses 0..15.</summary>
        public virtual SelectionList HartAddressList(DtmMethodArgument arg)
        {
            SelectionList sl = new SelectionList();
            for (int i = 0; i <= 15; i++) sl.Items.Add(new SelctionListItem(i, i.ToString()));
            return sl;
        }

        public virtual SelectionList HartRetryList(DtmMethodArgument arg)
        {
            return new SelectionList();
        }

        public virtual bool Scaled0And100PercentValues(DtmMethodArgument arg, ref double percent0, ref double percent100, ref int scalingUnit)
        {
            return false;
        }

        public virtual void DeviceUnitCorrection(string deviceTypeId, InstanceVariables devData)
        {
        }

        public virtual void ParameterInitCustomization(DtmContext context, InstanceVariables devData, Parameters parList)
        {
        }

        public virtual void SetDefaultConfiguration(DtmContext context, InstanceVariables devData, Parameters parList)
        {
        }

        public virtual void SetSpecialDefaultValues(DtmMethodArgument arg, VvoDeviceTypeInfo thisDeviceInfo)
        {
        }

        public virtual void UpdateBlockConfig(DtmContext context, InstanceVariables devData, Parameters parList)
        {
        }

        public virtual void PrintPreparation(DtmMethodArgument arg, string sChildList)
        {
        }

        /// <summary>Block arrays: every block is shown.</summary>
        public virtual bool BlockArrayNodeFilter(int blockNo, string blockType, string blockPhys, InstanceVariables devData, int parentBlockNo, DtmContext context)
        {
            return true;
        }

        /// <summary>Number of blocks of an array, kept in the variable the tree names.</summary>
        public virtual int BlockArrayNodeCount(string nodeType, DtmContext context, InstanceVariables devData)
        {
            InstanceVariable v = devData.GetVariable(nodeType);
            return v == null ? 0 : v.ValueInt;
        }

        /// <summary>Item numbers and block numbers are the same unless a family maps them.</summary>
        public virtual int BlockNoFromItemNo(int indexNo, string blockType, string blockPhys, string deviceTypeId)
        {
            return indexNo;
        }

        public virtual int ItemNoFromBlockNo(int blockNo, string blockType, string deviceTypeId)
        {
            return blockNo;
        }

        /// <summary>Bitmap file of the device type, as the device type file names it.</summary>
        public virtual string DeviceBitmapFile(VvoDeviceTypeInfo thisDeviceInfo, DtmMethodArgument arg)
        {
            return thisDeviceInfo.DeviceBitmapFile;
        }

        /// <summary>"" when the connected device fits the device type, else the error text.</summary>
        public virtual string CheckDeviceType(DtmMethodArgument arg, VvoDeviceTypeInfo thisDeviceInfo, string lastError)
        {
            // No answer: the identification's error. Otherwise measuring type and device number must fit.
            if (!arg.Context.OnlineInfo.IsDeviceConnected)
                return lastError != "" ? lastError : arg.Dictionary.Text("104");
            ZalvarenSubDeviceId device = new ZalvarenSubDeviceId(arg.Context.OnlineInfo.SubDeviceType);
            ZalvarenSubDeviceId dtm = new ZalvarenSubDeviceId(arg.Context.DeviceTypeId);
            return device.MeasType == dtm.MeasType && device.DeviceTypeNo == dtm.DeviceTypeNo ? "" : arg.Dictionary.Text("3338");
        }

        public virtual DtmContext.DeviceLockStates MappingDeviceLockStatesToP3(int deviceLockState, int approvalSil)
        {
            return deviceLockState == 0 ? DtmContext.DeviceLockStates.Unlocked : DtmContext.DeviceLockStates.Locked;
        }

        #endregion

        #region Import

        /// <summary>
        /// Checks imported data against the device: the device type must be the same. Rows for
        /// tag, type and firmware are returned for display.
        /// </summary>
        public virtual bool CheckImportData(DtmMethodArgument arg, DtmMethodsBase.ImportMode mode, InstanceVariables importData, ref DtmMethodsBase.ImportCheckItem[] result)
        {
            bool ok = true;
            List<ImportCheckItem> rows = new List<ImportCheckItem>();
            foreach (string name in new string[] { "DeviceTag", "SubDeviceType", "FirmwareVersion" })
            {
                ImportCheckItem item = new ImportCheckItem();
                item.Label = arg.Dictionary == null ? name : arg.Dictionary.Text(name);
                InstanceVariable current = arg.Variables.GetVariable(name);
                item.CurrentValue = current == null ? "" : current.ValueStr;
                item.ImportValue = getImportValue(name, importData, arg);
                if (name == "SubDeviceType")
                {
                    item.IsRelevant = true;
                    if (item.CurrentValue != item.ImportValue)
                    {
                        item.Compatibility = ImportCheckItem.CompatibilityState.NotCompatible;
                        ok = false;
                    }
                }
                rows.Add(item);
            }
            result = rows.ToArray();
            return ok;
        }

        /// <summary>
        /// Takes the values of the imported data into the device data: only variables the device
        /// has, only the selected ones if a selection is given, the tag only if wanted.
        /// </summary>
        public virtual bool ImportData(InstanceVariables import, DtmMethodArgument arg, ImportDataOptions options)
        {
            foreach (InstanceVariable v in import.Variables)
            {
                if (!options.ImportTag && v.ID == "DeviceTag") continue;
                if (options.ImportVariables != null && options.ImportVariables.Count > 0 && !options.ImportVariables.Contains(v.ID)) continue;
                InstanceVariable target = arg.Variables.GetVariable(v.ID, v.BlockType, v.BlockNo) ?? arg.Variables.GetVariable(v.ID);
                if (target == null || target.ValueStr == v.ValueStr) continue;
                target.ValueStr = v.ValueStr;
                target.SetOfflineChanged();
            }
            return true;
        }

        #endregion
    }
}
