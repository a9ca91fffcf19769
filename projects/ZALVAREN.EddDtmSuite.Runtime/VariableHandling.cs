using System;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Contains functions for loading serialized data and functions handling instance variables.
    /// </summary>
    public class VariableHandling
    {

        public VariableHandling()
        {
        }

        /// <summary>
        /// Loads the parameter list from the xml file
        /// </summary>
        /// <param name="deviceTypeId">used as part of the name of the xml file, which is named Parameter_&lt;deviceTypeId&gt;.xml</param>
        /// <param name="context">context that contains  the path to the DTM directory</param>
        /// <returns>a Parameters object containing the complete parameter list</returns>
        public static Parameters LoadParameterData(string deviceTypeId, DtmContext context)
        {
            Parameters parameterList;

            try
            {
                // The file is expected at <DtmPath>/xml/Parameter_<deviceTypeId>.xml. Any read or
                // parse failure is reported through the context, and the method returns null
                // instead of throwing.
                parameterList = (Parameters)GenericSerialization.ReadObjectFromXml(Path.Combine(context.DtmPath, Path.Combine("xml", "Parameter_" + deviceTypeId + ".xml")), typeof(Parameters));
            }
            catch (Exception ex)
            {
                context.OnError(ex.Message);
                return null;
            }

            return parameterList;
        }

        /// <summary>
        /// Loads the transaction list from the xml file
        /// </summary>
        /// <param name="deviceTypeId">used as part of the name of the xml file, which is named Transaction_&lt;deviceTypeId&gt;.xml</param>
        /// <param name="context">context that contains  the path to the DTM directory</param>
        /// <returns>a Transactions object containing the complete transaction list</returns>
        public static Transactions LoadTransactionData(string deviceTypeId, DtmContext context)
        {
            Transactions transactionList;

            try
            {
                // Same error handling as the parameter load: callers must check for null.
                transactionList = (Transactions)GenericSerialization.ReadObjectFromXml(Path.Combine(context.DtmPath, Path.Combine("xml", "Transaction_" + deviceTypeId + ".xml")), typeof(Transactions));
            }
            catch (Exception ex)
            {
                context.OnError(ex.Message);
                return null;
            }

            return transactionList;
        }

        /// <summary>
        /// Updates the array length inside the transactions
        /// </summary>
        /// <param name="transactionList">the transaction list containing the transactions to be updated</param>
        /// <param name="parameterList">the parameterlist used get to the format info of the corresponding parameters</param>
        public static void UpdateTransactionContentLen(Transactions transactionList, Parameters parameterList)
        {
            // Throws if transactionList or parameterList is null, which happens after a failed
            // load above.
            foreach (Transaction transaction in transactionList.Items)
            {
                switch (transaction.Name)
                {
                    case "FbList":
                    case "MbList":
                    case "AbAlarmSelection":
                        // These transactions get a fixed array length regardless of parameter
                        // format. The continue skips the per-content string sizing below, and only
                        // the first content item is changed.
                        transaction.Content[0].ArrayLength = 32;
                        continue;
                    case "HartMessageRead":
                    case "HartMessageWrite":
                        transaction.Content[0].ArrayLength = 24;
                        continue;
                }

                foreach (TransactionContent cont in transaction.Content)
                {
                    // Only string contents with no length set yet are sized; lengths already given
                    // in the file are kept.
                    if (cont.DataType == VvoTransaction.VVODataTypes.ASCII)
                    {
                        Parameter param = parameterList.Items.GetItemByName(cont.ParameterName);

                        if ((param != null) && (cont.ArrayLength == 0))
                        {
                            // The string length is the FormatInfo property plus one, with 19 used
                            // when the property is absent. Example: with the default, the length
                            // is 20.
                            int format = (int)param.GetPropertyValue("FormatInfo", 19) + 1;
                            cont.ArrayLength = format;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an instance variable for each parameter of the list that is not yet contained in the device data
        /// </summary>
        /// <param name="parList">the parameter list</param>
        /// <param name="initNew">not used</param>
        /// <param name="context">context used to evaluate the parameter properties and to report errors</param>
        /// <param name="devData">the instance variables, created if null</param>
        /// <param name="dictionary">text provider used to evaluate the parameter properties</param>
        public static void LoadDevData(Parameters parList, bool initNew, DtmContext context, ref InstanceVariables devData, TextProvider dictionary)
        {
            InstanceVariable var;
            bool changeDone = false;

            // check whether our personal list is empty and generate it, if so
            if (devData == null) devData = new InstanceVariables(true);

            // check each parameter whether it is already existing in list
            foreach (Parameter param in parList.Items)
            {
                if (devData.GetVariable(param.Name) == null)
                {
                    try
                    {
                        // Parameters with any BlockType other than "none" get no instance
                        // variable.
                        if ((string)param.GetPropertyValue("BlockType", null, null, null, "", 0, "none") != "none")
                            continue;

                        string val = "";
                        ElementProperty def = param.PropertyList.GetItemByName("Default");

                        if (def != null)
                            val = (string)def.GetValue(context, devData, dictionary, "", 0, parList);

                        ElementProperty arrProp = param.PropertyList.GetItemByName("Array");

                        if (arrProp != null)
                        {
                            // The array length is parsed from the evaluated property text; a
                            // non-numeric value throws and is reported by the catch below, so that
                            // parameter gets no variable.
                            int arrLen = int.Parse(arrProp.GetValue(context, devData, dictionary, "", 0, parList).ToString());

                            var = new InstanceVariableArray(param.Name,
                                    InstanceVariables.InstanceDataTypes.Ascii);
                            var.ValueStr = val;

                            (var as InstanceVariableArray).InitVariableArray(arrLen);

                            // Puts 100 in the element with suffix 1 so the table starts with a
                            // nonzero second point. This needs arrLen of at least 2, otherwise the
                            // indexer fails and the catch reports it.
                            if ((param.Name == "LinTabX") || (param.Name == "LinTabY"))
                                (var as InstanceVariableArray).Variables[param.Name + "1"].ValueDbl = 100;

                            if (param.Name == "SensLinTabX" || param.Name == "SensLinTabY") 
                            {
                                (var as InstanceVariableArray).Variables[param.Name + "0"].ValueDbl = -10000;
                                // The first point is set to -10000 and every later one to 10000.
                                for (int i = 1; i < arrLen; i++)
                                    (var as InstanceVariableArray).Variables[param.Name + i.ToString()].ValueDbl = 10000;
                            }
                        }
                        else
                        {
                            var = new InstanceVariable(param.Name,
                                    InstanceVariables.InstanceDataTypes.Ascii);
                            var.ValueStr = val;
                        }
                        // Only reached when construction succeeded, so a failing parameter leaves
                        // no partial variable in the list.
                        devData.Variables.Add(var);
                        
                        changeDone = true;
                    }
                    catch (Exception ex)
                    {
                        context.OnError("Error while adding Parameter " + param.Name + "\n" + ex.Message);
                    }
                }
            }

            // Change counters are reset only when variables were added, so freshly created
            // defaults are not counted as user changes.
            if (changeDone)
            {
                DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary);
                DtmMethodsBase.ResetChangeCounters(args);
            }
        }

        /// <summary>
        /// Loads the event list labels required for event list parsing
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static EventListLabels LoadEventListLabels(DtmContext context)
        {
            string devBusType = "";

            string devFamily = context.DtmFamily; 
            
            // Any "23" in the family name is replaced by "3" before the name is used in the file
            // name. This value is only used when no device type id is set.
            devFamily = devFamily.Replace("23", "3");

            // A device type id, when present, overrides the family from the context and also
            // supplies the bus type.
            if (context.DeviceTypeId != "")
            {
                ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                devFamily = subDevId.FamilyName;
                devBusType = subDevId.BusTypeName;
            }

            EventListLabels evtLabels;

            try
            {
                // With no device type id the bus type stays empty, so the name becomes
                // EventListLabels_<family>_.xml with a trailing underscore.
                evtLabels = (EventListLabels)GenericSerialization.ReadObjectFromXml(Path.Combine(context.DtmPath, Path.Combine("xml", "EventListLabels_" + devFamily + "_" + devBusType + ".xml")), typeof(EventListLabels));
            }
            catch (Exception ex)
            {
                context.OnError(ex.Message);
                return null;
            }

            return evtLabels;
        }

        /// <summary>
        /// Loads the selection lists from Enums_&lt;family&gt;_&lt;bus type&gt;.xml or, if missing, from Enums_&lt;family&gt;.xml.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static SelectionLists LoadEventListEnums(DtmContext context)
        {
            string devFamily = context.DtmFamily;
            
            devFamily = devFamily.Replace("23", "3");

            string devBusType = "";

            if (context.DeviceTypeId != "")
            {
                ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                devFamily = subDevId.FamilyName;
                devBusType = subDevId.BusTypeName;
            }

            SelectionLists selectionLists = null;

            try
            {
                // The bus-specific file takes precedence over the family-wide one. If neither
                // exists, null is returned without any error being reported, unlike a read
                // failure.
                if (File.Exists(Path.Combine(context.DtmPath, Path.Combine("xml", "Enums_" + devFamily + "_" + devBusType + ".xml"))))
                    selectionLists = (SelectionLists)GenericSerialization.ReadObjectFromXml(Path.Combine(context.DtmPath, Path.Combine("xml", "Enums_" + devFamily + "_" + devBusType + ".xml")), typeof(SelectionLists));
                else if (File.Exists(Path.Combine(context.DtmPath, Path.Combine("xml", "Enums_" + devFamily + ".xml"))))
                    selectionLists = (SelectionLists)GenericSerialization.ReadObjectFromXml(Path.Combine(context.DtmPath, Path.Combine("xml", "Enums_" + devFamily + ".xml")), typeof(SelectionLists));
                else
                    selectionLists = null;

            }
            catch (Exception ex)
            {
                context.OnError(ex.Message);
                return null;
            }

            return selectionLists;
        }

    }
}
