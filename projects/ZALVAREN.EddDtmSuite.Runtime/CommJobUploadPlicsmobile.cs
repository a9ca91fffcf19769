using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Uploads the variables of a plicsmobile. Same steps as the Met6xx upload; of the block
    /// groups only the measurement blocks (MB) exist, as in CommJobDownloadPlicsmobile.
    /// </summary>
    public class CommJobUploadPlicsmobile : CommJobUploadMet6xx
    {
        public CommJobUploadPlicsmobile(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary, ArrayList changedParameterList)
            : base(initData, commServer, devData, parList, transactionsList, context, dictionary, changedParameterList)
        {
        }

        protected override bool UploadBlockGroup(string blockType)
        {
            return blockType == "MB";
        }
    }
}
