using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>False signal actions, ER and probe length results and the dielectric assistant of the Puls/Flex P3 devices.</summary>
    public partial class P3PulsFlexFunctions : P3Functions
    {
        /// <summary>Request of a false signal action (the FalseSignalFunction* parameters) as XML for the echo curve job.</summary>
        [DtmFunction("xml-String für die Action-Function: FalseSignalActionP3 aufbauen")]
        [UsedVariables("FalseSignalFunctionSel,FalseSignalFunctionRangeFrom,FalseSignalFunctionRangeTo,FalseSignalFunctionDistance,DeviceUnit")]
        public string FalseSignalActionP3(InstanceVariables devData)
        {
            RequestEchoCurvesP3 request = new RequestEchoCurvesP3();
            request.FalseSignal = true;
            request.FalseSignalAction = devData.GetVariable("FalseSignalFunctionSel").ValueInt;
            request.FalseSignalFunctionRangeFrom = devData.GetVariable("FalseSignalFunctionRangeFrom").ValueDbl;
            request.FalseSignalFunctionRangeTo = devData.GetVariable("FalseSignalFunctionRangeTo").ValueDbl;
            request.FalseSignalFunctionDistance = devData.GetVariable("FalseSignalFunctionDistance").ValueDbl;
            request.UnitCode = devData.GetVariable("DeviceUnit").ValueInt;
            // The action parameters are sent with the request, not downloaded as edits.
            foreach (string name in new string[] { "FalseSignalFunctionSel", "FalseSignalFunctionRangeFrom", "FalseSignalFunctionRangeTo", "FalseSignalFunctionDistance" })
                devData.GetVariable(name).ResetModified();
            return request.SerializeXml();
        }

        /// <summary>The Flex devices use the same false signal parameters.</summary>
        [DtmFunction("xml-String für die Action-Function: FalseSignalActionFlexP3 aufbauen")]
        public string FalseSignalActionFlexP3(InstanceVariables devData)
        {
            return FalseSignalActionP3(devData);
        }

        /// <summary>
        /// Takes over the result of the ER calculation job (&lt;ERCalculate ermode application
        /// ervalue/&gt;): the end-of-probe mode sets EndOfProbeErConfig_Er, any other ERValue. The
        /// device already holds the value, so it counts as read.
        /// </summary>
        public bool ServiceCallbackERCalculate(DtmMethodArgument arg, string specificData)
        {
            if (string.IsNullOrEmpty(specificData)) return false;
            XmlDocument doc = new XmlDocument();
            try { doc.LoadXml(specificData); }
            catch (XmlException) { return false; }
            string target = doc.DocumentElement.GetAttribute("ermode") == "endofprobe" ? "EndOfProbeErConfig_Er" : "ERValue";
            InstanceVariable v = arg.Variables.GetVariable(target);
            if (v == null) return false;
            v.ValueDbl = DoubleParse(doc.DocumentElement.GetAttribute("ervalue"));
            v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            v.ResetModified();
            return true;
        }

        /// <summary>Takes over the probe length measured by the device (ProbeFlex_Length).</summary>
        public bool SaveProbeFlexLength(DtmMethodArgument arg, string specificData)
        {
            InstanceVariable v = arg.Variables.GetVariable("ProbeFlex_Length");
            double length;
            try { length = DoubleParseWithException(specificData); }
            catch (System.FormatException) { return false; }
            if (v == null) return false;
            v.ValueDbl = length;
            v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            v.ResetModified();
            return true;
        }

        /// <summary>The dielectric assistant measures with the device's settings: changes not yet downloaded must go first.</summary>
        public bool StartDielectricAssiDn(InstanceVariables devData)
        {
            foreach (InstanceVariable v in devData.Variables)
                if (v.Modified != 0) return true;
            return false;
        }

        /// <summary>Outside an interface measurement the ER characteristic can only be the entered value.</summary>
        [UsedVariables("ERCharacteristics")]
        [UsedFunctions("IsInterfaceApp")]
        public void PreEditActionERCharacteristics(DtmMethodArgument arg)
        {
            InstanceVariable v = arg.Variables.GetVariable("ERCharacteristics");
            if (v != null && !IsInterfaceApp(arg) && v.ValueInt != (int)P3Inhalt.ERCharacteristic.ERValue)
            {
                v.ValueInt = (int)P3Inhalt.ERCharacteristic.ERValue;
                v.SetOfflineChanged();
            }
        }

        /// <summary>The end-of-probe ER is entered on Flex devices that have it, for interface measurement.</summary>
        [UsedVariables("EndOfProbeErConfig_Er")]
        [UsedFunctions("IsFlex,IsInterfaceApp")]
        public bool EndOfProbeErConfig_ErVisible(DtmMethodArgument arg)
        {
            return arg.Variables.GetVariable("EndOfProbeErConfig_Er") != null && IsFlex(arg.Context.DeviceTypeId) && IsInterfaceApp(arg);
        }

        /// <summary>Import data of a P2 device (Puls/Flex 6x) is converted to the P3 parameters first.</summary>
        [UsedFunctions("ImportInstanceDataP2")]
        public void PlattformImportCorrections(ref InstanceVariables importData, DtmMethodArgument arg)
        {
            importData = ImportInstanceDataP2(importData, arg);
        }
    }
}
