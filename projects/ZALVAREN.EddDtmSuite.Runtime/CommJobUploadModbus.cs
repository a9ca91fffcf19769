using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Uploads the variables of a Modbus device. Same steps as the Met6xx upload, but the
    /// Modbus variant has no block parameters (as in CommJobDownloadModbus).
    /// </summary>
    public class CommJobUploadModbus : CommJobUploadMet6xx
    {
        public CommJobUploadModbus(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary, ArrayList changedParameterList)
            : base(initData, commServer, devData, parList, transactionsList, context, dictionary, changedParameterList)
        {
        }

        protected override bool UploadBlockGroup(string blockType)
        {
            return false;
        }
    }
}
