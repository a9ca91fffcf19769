/*
 * Checks a value entered for a device-description parameter against the parameter's RangeMin and
 * RangeMax properties, and builds the range text shown for it. CheckRanges clears the error text,
 * then tests the minimum and the maximum through checkRange. Each limit comes from GetRangeValue,
 * and the first failure stores a dictionary message that ErrorMessage returns. GetRangeValue reads
 * a limit as a constant or through a reference to another variable, and converts it toward the
 * parameter's unit. GetRangeValueText either runs the parameter's validation function or formats
 * the scaled limits.
 */
using System;

using ZALVAREN.EddDtmSuite;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class RangeChecker
    {
        private DtmContext context;
        private TextProvider dictionary;

        private InstanceVariables deviceData;
        private string errorMessage;

        /// <summary>
        /// blockType and blockNo are set only in the constructor, so every property read that uses
        /// these fields runs with an empty block type and block 0.
        /// </summary>
        private string blockType;
        private int blockNo;

        private DeviceDescription.Parameters parList;
        public RangeChecker(DtmContext context, TextProvider dictionary, InstanceVariables deviceData, Parameters parList)
        {
            this.context = context;
            this.deviceData = deviceData;
            this.dictionary = dictionary;
            this.parList = parList;
            errorMessage = "";

            blockNo = 0;
            blockType = "";
        }

        /// <summary>
        /// Holds the text of the last failed check, and is empty after a passing CheckRanges call.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        /// <summary>
        /// Prüft, ob die Bereichsüberschreitung 
        /// von AO-Start oder -Ende vorliegt.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public bool CheckRanges(Parameter parameter, string newValue)
        {
            errorMessage = "";

            // The first failure returns immediately, so only its message is kept.
            if (!checkRange("RangeMin", parameter, newValue))
                return false;
            if (!checkRange("RangeMax", parameter, newValue))
                return false;

            return true;
        }

        /// <summary>
        /// Prüft RangeMin und RangeMax
        /// </summary>
        /// <param name="check">RangeMin oder RangeMax</param>
        /// <param name="parameter">Der zu prüfende Parameter</param>
        /// <param name="newValue">Der einzugebende Wert</param>
        /// <returns></returns>
        private bool checkRange(string check, Parameter parameter, string newValue)
        {
            ElementProperty elementPropertyRange = parameter.PropertyList.GetItemByName(check);
            // A parameter without this limit property passes the check, and so does any data type
            // other than Int and Real.
            if (elementPropertyRange != null)
            {
                if (parameter.DtmDataType == InstanceVariables.InstanceDataTypes.Int)
                {
                    // The limit is cast to int, but the input is parsed as a double. A fractional
                    // input for an Int parameter therefore passes when it lies in range, e.g. 5.5
                    // against a maximum of 10.
                    int intRange = (int)GetRangeValue(check, parameter);
                    double intParameter = 0;
                    try
                    {
                        // Int input is parsed with double.Parse under the current culture, while
                        // Real input below uses DtmMethodsBase.DoubleParse. Empty or non-numeric
                        // text fails here and sets the parse-error text.
                        intParameter = double.Parse(newValue);
                    }
                    catch
                    {
                        errorMessage = dictionary.Text("8057");
                        return false;
                    }

                    if (check == "RangeMin")
                    {
                        if (intParameter < intRange)
                        {
                            errorMessage = dictionary.Text("22");
                            return false;
                        }
                    }

                    if (check == "RangeMax")
                    {
                        if (intParameter > intRange)
                        {
                            errorMessage = dictionary.Text("22");
                            return false;
                        }
                    }
                }

                if (parameter.DtmDataType == InstanceVariables.InstanceDataTypes.Real)
                {
                    double doubleRange = GetRangeValue(check, parameter);
                    double floatParameter = 0.0;
                    try
                    {
                        floatParameter = DtmMethodsBase.DoubleParse(newValue);
                    }
                    catch
                    {
                        errorMessage = dictionary.Text("8057");
                        return false;
                    }

                    if (check == "RangeMin")
                    {
                        // Example: with RangeMin 0 and input -1, the test -1 < 0 holds, so the
                        // check fails with the out-of-range text.
                        if (floatParameter < doubleRange)
                        {
                            errorMessage = dictionary.Text("22");
                            return false;
                        }
                            
                    }
                    if (check == "RangeMax")
                    {
                        if (floatParameter > doubleRange)
                        {
                            errorMessage = dictionary.Text("22");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Berechnet die Bereichsgrenze inkrementell, 
        /// wenn die Grenze nicht konstant vorliegt.
        /// </summary>
        /// <param name="check"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public double GetRangeValue(string check, Parameter parameter)
        {
            // Without the property, RangeMin falls back to Int32.MinValue and RangeMax to
            // Int32.MaxValue; any other check name falls back to 0.
            double rangeValue = 0.0;
            if (check == "RangeMin")
                rangeValue = Int32.MinValue;

            if (check == "RangeMax")
                rangeValue = Int32.MaxValue;

            ElementProperty elementPropertyRange = parameter.PropertyList.GetItemByName(check);
            if (elementPropertyRange == null)
                return rangeValue;

            ElementProperty property = parameter.PropertyList.GetItemByName(check);
            // The property's value must come back as a string, which is parsed to a double before
            // any unit conversion.
            rangeValue = DtmMethodsBase.DoubleParse((string)property.GetValue(context, deviceData, dictionary, blockType, blockNo, null));

            // A referenced limit is converted from the referenced variable's unit to this
            // parameter's unit. A missing UnitCode reads as -1, and -1 on the referenced side
            // skips the conversion.
            if (property is ElementPropertyReference)
            {
                Parameter parRef = parList.Items.GetItemByName((property as ElementPropertyReference).VariableReference);

                int refUnitCode = (int)parRef.GetPropertyValue("UnitCode", context, deviceData, dictionary, blockType, blockNo, -1);
                if (refUnitCode != -1)
                {
                    int parUnitCode = (int)parameter.GetPropertyValue("UnitCode", context, deviceData, dictionary, blockType, blockNo, -1);
                    // Equal unit codes need no conversion, so the parsed value is kept.
                    if (refUnitCode != parUnitCode)
                    {
                        // Dichteeinheit an Rangewert "dranmultiplizieren".
                        // Ist noch wichtig bei den Massengrößen g/m, g/l usw. !!!
                        // Die zugrundeliegende Masseneinheit g oder kg lässt sich 
                        // nur mit der Dichteinformation übertragen.
                        
                        InstanceVariable density = deviceData.GetVariable("Density");
                        if (density != null)
                        {
                            // The density is first converted to unit code 96. It is passed as an
                            // extra factor only when positive; otherwise, and when there is no
                            // Density variable, the plain conversion is used.
                            double dens = UnitConversionTable.ConvertUnit(density.ValueDbl, deviceData.GetVariable("DensityUnitSel").ValueInt, 96);
                            if (dens > 0)
                                rangeValue = UnitConversionTable.ConvertUnit(rangeValue, refUnitCode, parUnitCode, dens);
                            else
                                rangeValue = UnitConversionTable.ConvertUnit(rangeValue, refUnitCode, parUnitCode);
                        }
                        else
                            rangeValue = UnitConversionTable.ConvertUnit(rangeValue, refUnitCode, parUnitCode);
                    }
                }
            }
            else
            {
                // A constant limit is converted only when the parameter's unit maps to one of the
                // four HART codes below, using the unit table selected for this device type. Any
                // other unit leaves the value as parsed.
                UnitList ul = new UnitList(context.TypeData.UnitTableSelection);
                
                int hartCodeParameter = ul.GetHartUnit((int)parameter.GetPropertyValue("UnitCode", context, deviceData, dictionary, blockType, blockNo, -1));
                switch (hartCodeParameter)
                {
                    case 44:
                    case 47:
                    case 48:
                    case 49:
                        {
                            // konvertiere cm in den Wert Ihrer Einheit
                            rangeValue = UnitConversionTable.ConvertUnit(rangeValue, 45, hartCodeParameter);
                        }
                        break;
                }
            }
            return rangeValue;
        }

        public string GetRangeValueText(Parameter parameter, int blockNo)
        {
            string text = "";

            // Prüfen ob der Parameter mit einer Validierfunktion dargstellt werden soll
            ElementPropertyMethod propertyValidationFunction = parameter.PropertyList.GetItemByName("ValidationFunction") as ElementPropertyMethod;
            // With a validation method, the text is whatever the method leaves in OutParameter
            // after it receives the parameter's current value.
            if (propertyValidationFunction != null)
            {
                // This argument carries the method's blockNo parameter, while every other property
                // read in this class uses the field set in the constructor.
                DtmMethodArgument arg = new DtmMethodArgument(deviceData, context, dictionary, blockNo, parList);

                // When a BlockType constant is present, the current value is taken from that
                // block's instance of the variable; otherwise the plain variable name is used.
                ElementPropertyConst elementPropertyBlockType = parameter.PropertyList.GetItemByName("BlockType") as ElementPropertyConst;

                // VariableName und Validation Monitoring
                if (elementPropertyBlockType == null)
                    arg.ValueToCheck = deviceData.GetVariable(parameter.Name).ValueStr;
                else
                    arg.ValueToCheck = deviceData.GetVariable(parameter.Name, elementPropertyBlockType.ConstValue, blockNo).ValueStr;

                propertyValidationFunction.GetValue(arg);

                text = arg.OutParameter;
            }
            else
            {
                // Einfache nummerische Eingabe

                String minText = "";
                String maxText = "";
                Double Factor = 1;
                int Format = 1;

                // Prüfen ob ein Faktor existiert
                ElementProperty elementPropertyFactor = parameter.PropertyList.GetItemByName("ScalingFactor");
                // ScalingFactor and Format both default to 1. Format must come back as a boxed int
                // because of the cast.
                if (elementPropertyFactor != null)
                    Factor = DtmMethodsBase.DoubleParse((string)elementPropertyFactor.GetValue(context, deviceData, dictionary, blockType, blockNo, null));

                // Prüfen ob ein Format existiert
                elementPropertyFactor = parameter.PropertyList.GetItemByName("Format");
                if (elementPropertyFactor != null)
                    Format = (int)elementPropertyFactor.GetValue(context, deviceData, dictionary, blockType, blockNo, null);

                double rangeMin = GetRangeValue("RangeMin", parameter);
                double rangeMax = GetRangeValue("RangeMax", parameter);

                // With a factor of exactly 1, the limits print unrounded and Format is ignored, so
                // a missing limit shows as -2147483648 or 2147483647.
                if (Factor == 1)
                {
                    // Es wird immer der Int Wert angezeigt
                    minText = rangeMin.ToString();
                    maxText = rangeMax.ToString();
                }
                else
                {
                    rangeMin *= Factor;
                    rangeMax *= Factor;
                    if (Format == 1)
                    {
                        // Adding 0.5 and truncating rounds halves upward for positive values but
                        // moves negative values toward zero: 12.6 gives 13, and -2.7 gives -2.
                        int lowerRange = (int)(rangeMin + 0.5);
                        int upperRange = (int)(rangeMax + 0.5);

                        minText = lowerRange.ToString();
                        maxText = upperRange.ToString();
                    }
                    else
                    {
                        minText = rangeMin.ToString();
                        maxText = rangeMax.ToString();
                    }
                }
                // Example: limits 0 and 1000 with ScalingFactor 0.1 and Format 1 give the
                // replacement text 0...100 for dictionary entry editor_b_sId_31.
                text = dictionary.Text("editor_b_sId_31", minText + "..." + maxText);
            }

            return text;
        }
    }
}
