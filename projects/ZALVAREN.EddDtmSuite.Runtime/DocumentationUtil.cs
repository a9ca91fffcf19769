/*
 * Turns an instance variable into display text. The overloads resolve the variable from a name or
 * a method argument, and read the block type from the parameter description when none is given.
 * All of them end in the InstanceVariable overload. That overload prefers a label produced by the
 * description's ListFunction. Failing that, it applies the Format property (fixed-point,
 * exponential or hex) and otherwise returns the stored string. FormattedValue does the fixed-point
 * formatting, and FormatTimeSpan is a separate helper for durations.
 */
using System;
using System.Globalization;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Value texts as pages, documentation and prints show them: selection texts for list
    /// parameters, numbers with the decimals of FormatInfo, otherwise the stored string.
    /// </summary>
    public static class DocumentationUtil
    {
        /// <summary>
        /// The -1 block number makes the lookup further down skip the block and read the variable
        /// by its plain name.
        /// </summary>
        public static string FormattedVariableValue(string name, DtmContext context, InstanceVariables devData, Parameter parameterDef, TextProvider dictionary)
        {
            return FormattedVariableValue(name, context, devData, parameterDef, dictionary, -1);
        }

        /// <summary>
        /// A negative block number reads the plain variable; otherwise the BlockType of the
        /// description picks the block.
        /// </summary>
        public static string FormattedVariableValue(string name, DtmContext context, InstanceVariables devData, Parameter parameterDef, TextProvider dictionary, int blockNo)
        {
            // With no description the block type is empty, and that alone is enough for the plain
            // lookup in the next overload.
            string blockType = parameterDef == null ? "" : (string)parameterDef.GetPropertyValue("BlockType", "");
            return FormattedVariableValue(name, context, devData, parameterDef, dictionary, blockNo, blockType);
        }

        public static string FormattedVariableValue(string name, DtmContext context, InstanceVariables devData, Parameter parameterDef, TextProvider dictionary, int blockNo, string blockType)
        {
            // The block lookup needs both a non-negative block number and a non-empty block type.
            // For example, block 3 with type "" still reads the plain variable.
            InstanceVariable variable = (blockNo < 0 || string.IsNullOrEmpty(blockType)) ? devData.GetVariable(name) : devData.GetVariable(name, blockType, blockNo);
            return FormattedVariableValue(variable, context, devData, parameterDef, dictionary, blockNo, blockType);
        }

        /// <summary>
        /// A missing variable gives "". Without a description the stored string is returned.
        /// </summary>
        public static string FormattedVariableValue(InstanceVariable variable, DtmContext context, InstanceVariables devData, Parameter parameterDef, TextProvider dictionary, int blockNo, string blockType)
        {
            if (variable == null)
                return "";
            if (parameterDef == null)
                return variable.ValueStr;

            // A ListFunction property wins over Format. The named function is looked up in the
            // context's function namespace and run with a fresh argument for this block. Its
            // selection list then maps ValueInt to a label.
            ElementPropertyMethod listFunction = parameterDef.PropertyList.GetItemByName("ListFunction") as ElementPropertyMethod;
            if (listFunction != null)
            {
                DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, blockNo, null);
                SelectionList list = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace).InvokeFunction(listFunction.Function, arg, null) as SelectionList;
                // If the function yields anything other than a SelectionList, formatting falls
                // through to the Format switch below.
                if (list != null)
                    return list.GetLabelById(variable.ValueInt, dictionary);
            }

            // Format defaults to None, which lands in the default branch and returns the stored
            // string.
            switch ((Format)(int)parameterDef.GetPropertyValue("Format", context, devData, dictionary, blockType, blockNo, (int)Format.None))
            {
                case Format.Float:
                    // FormatInfo gives the number of decimals, 4 when absent. For example, 3.14159
                    // with FormatInfo 2 gives 3.14, with the decimal separator of the current
                    // culture.
                    return FormattedValue(variable.ValueDbl, (int)parameterDef.GetPropertyValue("FormatInfo", context, devData, dictionary, blockType, blockNo, 4));
                case Format.Exp:
                    // The same FormatInfo counts the mantissa digits after the point. For example,
                    // 1234.5 with FormatInfo 2 gives 1.23E+003.
                    return variable.ValueDbl.ToString("E" + (int)parameterDef.GetPropertyValue("FormatInfo", context, devData, dictionary, blockType, blockNo, 4), CultureInfo.CurrentCulture);
                case Format.Hex:
                    // Upper-case hex with no padding or prefix, e.g. 255 gives FF.
                    return variable.ValueInt.ToString("X");
                default:
                    return variable.ValueStr;
            }
        }

        public static string FormattedVariableValue(string name, DtmMethodArgument arg)
        {
            // Without a parameter list the description is null, so the chain ends by returning the
            // stored string.
            Parameter parameterDef = arg.ParameterList == null ? null : arg.ParameterList.Items.GetItemByName(name);
            return FormattedVariableValue(name, arg.Context, arg.Variables, parameterDef, arg.Dictionary, arg.BlockNo);
        }

        public static string FormattedVariableValue(InstanceVariable variable, DtmMethodArgument arg)
        {
            if (variable == null)
                return "";
            // The description is found by the variable's ID, and the variable's own block type is
            // passed on, so a block variable keeps its block context.
            Parameter parameterDef = arg.ParameterList == null ? null : arg.ParameterList.Items.GetItemByName(variable.ID);
            return FormattedVariableValue(variable, arg.Context, arg.Variables, parameterDef, arg.Dictionary, arg.BlockNo, variable.BlockType);
        }

        /// <summary>
        /// Fixed-point text with the given number of decimals (negative counts as 0), in the
        /// culture of the user.
        /// </summary>
        public static string FormattedValue(double value, int decimals)
        {
            // Infinity and NaN are printed with the culture's plain symbols instead of going
            // through the fixed-point pattern.
            if (double.IsInfinity(value) || double.IsNaN(value))
                return value.ToString(CultureInfo.CurrentCulture);
            // Fractions beyond the given decimals are rounded away. For example, 12.345 with 1
            // gives 12.3, and with -1 gives 12.
            return value.ToString("F" + Math.Max(0, decimals), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Duration as "d hh:mm:ss"; the day count is left off when it is 0.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan, TextProvider dictionary)
        {
            // Hours, minutes and seconds are the parts within the day, padded to two digits, and
            // fractions of a second are dropped. For example, 1 day 2 h 3 min 4 s gives "1 d
            // 02:03:04", and 59 s gives "00:00:59".
            string time = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            return timeSpan.Days > 0 ? timeSpan.Days + " d " + time : time;
        }
    }
}
