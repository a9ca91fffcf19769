/*
 * Declares the calls a page makes back to its host, such as reporting changes, running actions,
 * starting communication jobs and reading online device data.
 */
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public interface IHostInterface
	{
		void OnParameterChanged(bool treeUpdateRequired);
		string DoActions(string actionType, string actionData);
		string DoActions(string actionType, string actionData, int blockNo);
		void OnMinimalSizeChanged();
		bool StartCommJob(JobRequestData rd);
		InstanceVariables GetOnlineDeviceData();
		bool AssistantMode();
		int FdtAppId();
	}
}
