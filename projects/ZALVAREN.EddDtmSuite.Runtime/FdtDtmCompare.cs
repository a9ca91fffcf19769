using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Offline compare of this DTM's data set with the data set of another DTM instance
    /// (IDtmDiagnosis.InitCompare/Compare/ReleaseCompare). The other instance is reached through the
    /// frame's IFdtTopology and gives its instance data by the private IVVOParent function
    /// "get_instance_data_xml"; the values of all parameters of this device type are compared.
    /// </summary>
    public class FdtDtmCompare
    {
        private DtmContext context;
        private Parameters parList;
        private string otherSystemTag = null;
        private InstanceVariables otherData = null;

        public FdtDtmCompare(DtmContext context, Parameters parList)
        {
            this.context = context;
            this.parList = parList;
        }

        /// <summary>Reads the data set of the DTM with this system tag; false when it cannot be read.</summary>
        public bool InitCompare(string systemTag)
        {
            IFdtTopology topology = context.SpecificFunctionContext.FdtTopology;
            if (topology == null || parList == null) return false;
            IDtm dtm = topology.GetDtmForSystemTag(systemTag);
            otherSystemTag = systemTag;
            VVOInterfaceLib.IVVOParent other = dtm as VVOInterfaceLib.IVVOParent;
            if (other == null) return false;
            try
            {
                object[] args = new object[] { "" };
                string xml = other.VVOFunction("get_instance_data_xml", ref args) as string;
                otherData = string.IsNullOrEmpty(xml) ? null : InstanceVariables.DeSerialize(xml);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine("FdtDtmCompare.InitCompare " + systemTag + ": " + e.Message);
                otherData = null;
            }
            return otherData != null;
        }

        /// <summary>True when every parameter of the device type has the same value in both data sets.</summary>
        public bool Compare(InstanceVariables devData)
        {
            if (otherData == null) return false;
            foreach (string name in parList.GetParameterNames())
            {
                InstanceVariable own = devData.GetVariable(name);
                InstanceVariable other = otherData.GetVariable(name);
                if (own == null && other == null) continue;
                if (own == null || other == null || own.ValueStr != other.ValueStr)
                    return false;
            }
            return true;
        }

        /// <summary>Gives the other DTM back to the frame.</summary>
        public void ReleaseCompare()
        {
            IFdtTopology topology = context.SpecificFunctionContext.FdtTopology;
            if (topology != null && otherSystemTag != null)
                topology.ReleaseDtmForSystemTag(otherSystemTag);
            otherSystemTag = null;
            otherData = null;
        }
    }
}
