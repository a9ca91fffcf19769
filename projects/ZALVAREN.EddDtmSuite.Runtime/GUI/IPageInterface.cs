/*
 * Declares an editing page's lifecycle. InitPage binds it to its host, parameters and device data.
 * The host then forwards parameter, status, view, language, online and communication
 * notifications. OnApply commits edits and Release ends use. In assistant mode, pages can also run
 * service functions asynchronously.
 */
using System.Windows.Forms;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public interface IPageInterface
	{
		bool InitPage(DtmContext context, Parameters paramList, Page Pg, IHostInterface Host,
			InstanceVariables DevData, ViewSettings viewSettings,
			int blockNo, TextProvider dictionary);

		void Release();
		void OnParameterChanged();
		void OnParameterStatusChanged();
		void OnViewSettingsChanged(ViewSettings newSettings);
		bool OnApply();
		void OnLanguageChanged(TextProvider dictionary);
		void OnOnlineStateChanged();
		void OnCommunicationActive(int commJob);
		Size MinimalSize {get;}
		bool Lock {get;set;}						// Bearbeitung während Online-Kommunikation, AssistantMode
		string ServiceCallback(string messageType, CommServiceResult messageData);

		// AssistantMode: API für asynchrone Ausführung von Service-Funktionen

		event AssistentPageBase.OnAsyncActionFinishedEvent OnAsyncActionFinished;
		bool StartAsynchronousAction();
		bool StartAsynchronousAction(string info);

	}

}
