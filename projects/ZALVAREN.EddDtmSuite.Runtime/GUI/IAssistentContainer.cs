/*
 * Declares the contract for a container that hosts an assistant. It is initialized once with the
 * context, working and original device data, pages and texts. It then receives callbacks and
 * language or online-state changes, and raises finish, action and communication-job events.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public interface IAssistentContainer
	{
		event Assistent2BaseControl.OnAssistentFinishedEvent OnAssistentFinished;
		event Assistent2BaseControl.OnActionEvent OnAction;
		event Assistent2BaseControl.OnStartCommJobEvent OnStartCommJob;

		bool Initialize(DtmContext context, Parameters paramList, InstanceVariables DevData,
			InstanceVariables OriginalDevData, ViewSettings viewSettings, int blockNo, 
			TextProvider dictionary, string assistentType, Pages pageList,
			int fdtAppId);

		string CallbackMessage(string messageType, object messageData);		
		
		void OnLanguageChanged(TextProvider dictionary);

		void OnOnlineStateChanged(DtmContext context);
	}
}
