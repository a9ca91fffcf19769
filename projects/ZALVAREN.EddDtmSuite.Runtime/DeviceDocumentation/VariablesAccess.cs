/*
 * Reads the names, values, load status and visibility of device variables by identifier. It works
 * over one set of instance data, parameter descriptions, context and text dictionary held in
 * static fields, so SetEnv must run before any lookup, and every caller sees whatever environment
 * was set last. The value, status and visibility methods all find their variable through
 * GetInstanceVariable, where a negative block number means a lookup by identifier alone. A lookup
 * that finds nothing gives a default: an empty string, zero, false, or visible.
 */
using System;
using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public class VariablesAccess
    {
        private static DtmContext context = null;
        private static InstanceVariables devData=null;
        private static TextProvider dictionary;
        private static Parameters paramList;

        public VariablesAccess() { }

        /// <summary>
        /// Replaces all four shared references in one call. Until this runs they are null, and a
        /// lookup then fails inside whichever method makes it.
        /// </summary>
        public static void SetEnv (InstanceVariables dev, Parameters para, DtmContext cont, 
            TextProvider dict)
        {
            context=cont;
            devData=dev;
            dictionary=dict;
            paramList=para;
        }

        /// <summary>
        /// Uses the dictionary text for the description's LabelId when there is one, and falls back
        /// to the plain Label property otherwise. Any exception yields an empty string.
        /// </summary>
        public static string GetName (string id)
        {
            string Name="";
            try
            {
                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter varDesc;
                varDesc=paramList.Items.GetItemByName (id);
                if (varDesc!=null)
                {
                    string DictLabelId=(string)varDesc.GetPropertyValue ("LabelId", "");
                    if (DictLabelId!="")
                        Name=dictionary.Text (DictLabelId);
                    else
                        Name=(string)varDesc.GetPropertyValue ("Label", "");
                }
            }
            catch {}
            return Name;
        }

        /// <summary>
        /// Does the same label lookup as GetName but has no catch, so an exception from the lookup
        /// reaches the caller.
        /// </summary>
        public static string GetText (string id)
        {
            string Text="";
            ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter varDesc;
            varDesc=paramList.Items.GetItemByName (id);
            if (varDesc!=null)
            {
                string DictLabelId=(string)varDesc.GetPropertyValue ("LabelId", "");
                if (DictLabelId!="")
                    Text=dictionary.Text (DictLabelId);
                else
                    Text=(string)varDesc.GetPropertyValue ("Label", "");
            }
            return Text;
        }

        public static int GetIntValue (string id)
        {
            // A block number of -1 makes GetInstanceVariable search by identifier only.
            return GetIntValue (id, -1);
        }

        public static int GetIntValue (string id, int BlockNo)
        {
            // An unknown variable reads as 0, which callers cannot tell apart from a stored zero.
            int Value=0;
            InstanceVariable var=GetInstanceVariable (id, BlockNo);
            if (var!=null)
                Value=var.ValueInt;

            return Value;
        }

        public static double GetDblValue (string id)
        {
            return GetDblValue (id, -1);
        }

        public static double GetDblValue (string id, int BlockNo)
        {
            double Value=0.0;
            InstanceVariable var=GetInstanceVariable (id, BlockNo);
            if (var!=null)
                Value=var.ValueDbl;

            return Value;
        }

        public static string GetValue (string id)
        {
            return GetValue (id, -1);
        }

        public static string GetValue (string id, int BlockNo)
        {
            string Value="";
            try
            {
                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter varDesc;
                varDesc=paramList.Items.GetItemByName (id);
                // A described variable is formatted by DocumentationUtil using the context,
                // dictionary and block number. A variable with no description falls back to its
                // raw ValueStr.
                if (varDesc!=null)
                    Value=DocumentationUtil.FormattedVariableValue (id, context, devData, varDesc, dictionary, BlockNo);
                else
                {
                    InstanceVariable var;
                    var=GetInstanceVariable (id, BlockNo);
                    if (var!=null)
                        Value=var.ValueStr;
                }
            }
            catch (Exception eValue)
            {
                // The failure is traced, and the empty string is still returned.
                Trace.WriteLine ("GetValue "+id+" Error: "+eValue.Message, "VariablesAccess");
            }
            return Value;
        }

        public static InstanceVariable GetInstanceVariable (string id, int BlockNo)
        {
            InstanceVariable var=null;
            try
            {
                // A negative block number does a plain lookup by identifier. Otherwise the
                // description's BlockType qualifies the search; for example, BlockNo 2 calls
                // GetVariable(id, BlockType, 2). A variable without a description ignores the
                // block number.
                if (BlockNo<0)
                    var=devData.GetVariable (id);
                else
                {
                    ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter varDesc;
                    varDesc=paramList.Items.GetItemByName (id);
                    if (varDesc!=null)
                    {
                        string BlockType=(string)varDesc.GetPropertyValue ("BlockType", "");
                        var=devData.GetVariable (id, BlockType, BlockNo);
                    }
                    else
                        var=devData.GetVariable (id);
                }
            }
            catch {}
            return var;
        }

        public static bool IsSyncronized (string id)
        {
            return IsSyncronized (id, -1);
        }

        public static bool IsSyncronized (string id, int BlockNo)
        {
            InstanceVariable var=GetInstanceVariable (id, BlockNo);
            // Only allDataLoaded counts as synchronized, and a missing variable counts as not
            // synchronized.
            if (var!=null && var.Status==InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                return true;
            else
                return false;
        }

        public static bool IsVisible (string id)
        {
            return IsVisible (id, -1);
        }

        public static bool IsVisible (string id, int BlockNo)
        {
            // Starts as true, so a variable that cannot be found is reported visible.
            bool isVisible=true;
            InstanceVariable var=GetInstanceVariable (id, BlockNo);
            if (var!=null)
            {
                ParameterCollection dtmParameters = paramList.Items;
                // varDesc may be null. If the variable exists but has no
                // description, it counts as visible.
                ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameter varDesc=dtmParameters.GetItemByName (id);
                if (varDesc!=null)
                {
                    // Evaluates the Visible property against the current data and the variable's
                    // block, with true as its default.
                    isVisible=(bool)varDesc.GetPropertyValue ("Visible", context, devData, dictionary, 
                        var.BlockType, BlockNo, true);
                    // Reads the firmware version from the FirmwareVersion variable, which is 0
                    // when that variable is missing. The &= means the variable is visible only if
                    // both the Visible rule and CheckVersion pass.
                    int FirmwareVersion=GetIntValue ("FirmwareVersion");
                    isVisible &= varDesc.CheckVersion (FirmwareVersion);
                }
            }
            
            return isVisible;
        }
    }
}
