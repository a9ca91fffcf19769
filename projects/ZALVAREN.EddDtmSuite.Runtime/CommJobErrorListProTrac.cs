using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Error list: reads only the event (status) memory, without the parameter changes, in the
	/// same way as CommJobEventListProTrac. DtmBo uses it for every device family.
	/// </summary>
	public class CommJobErrorListProTrac : CommJobEventListProTrac
	{
		public CommJobErrorListProTrac(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList,
			Transactions transactionsList, DtmContext context, TextProvider dictionary)
			: base(initData, commServer, devData, parList, transactionsList, context, dictionary)
		{
			jobType = JobTypes.errorList;
			readParameterChanges = false;
		}
	}
}
