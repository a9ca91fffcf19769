// Stand-in for the FDT 1.2 DTM-side interfaces of the Jigfdt.Fdt100 interop assembly, which the
// frame calls on a DTM (IDtm, IDtm2, IDtmInformation, ...): string-XML signatures as DtmBo implements them.
namespace Jigfdt.Fdt100
{
	/// <summary>
	/// Like every interface in this file, IDtm has no Guid or ComImport attribute, whereas the
	/// interfaces of a COM interop assembly carry both. It is therefore an ordinary .NET interface
	/// and not the COM interface with its fixed interface id.
	/// </summary>
	public interface IDtm
	{
		bool Config(string userInfo);
		bool Environment(string systemTag, IFdtContainer container);
		string GetFunctions(string operationState);
		bool InitNew(string deviceType);
		bool InvokeFunctionRequest(string invokeId, string functionCall);
		bool PrepareToDelete();
		bool PrepareToRelease();
		bool PrepareToReleaseCommunication();
		bool PrivateDialogEnabled(bool enabled);
		bool ReleaseCommunication();
		bool SetCommunication(IFdtCommunication communication);
		bool SetLanguage(int languageId);
	}

	public interface IDtm2
	{
		bool Environment2(string systemTag, IFdtContainer container, string frameInfo);
		bool SetSystemGuiLabel(string systemGuiLabel);
	}

	public interface IDtmInformation
	{
		string GetInformation();
	}

	public interface IDtmInformation2
	{
		string GetDeviceIdentificationInformation(string request, string protocolId);
	}

	/// <summary>Notifications of the frame to a DTM.</summary>
	public interface IFdtEvents
	{
		void OnChildParameterChanged(string systemTag);
		void OnLockDataSet(string systemTag, string userName);
		void OnParameterChanged(string systemTag, string parameter);
		bool OnUnlockDataSet(string systemTag, string userName);
	}

	public interface IDtmParameter
	{
		string GetParameters(string parameterPath);
		bool SetParameters(string parameterPath, string xmlDocument);
	}

	public interface IDtmActiveXInformation
	{
		string GetActiveXGuid(string functionCall);
		string GetActiveXProgId(string functionCall);
	}

	public interface IDtmOnlineParameter
	{
		bool CancelAction(string invokeId);
		bool DownloadRequest(string invokeId, string parameterPath);
		bool UploadRequest(string invokeId, string parameterPath);
	}

	public interface IDtmChannel
	{
		IFdtChannelCollection GetChannels();
	}

	public interface IDtmOnlineDiagnosis
	{
		string Compare();
		string GetDeviceStatus();
	}

	public interface IDtmDiagnosis
	{
		bool Compare();
		bool InitCompare(string systemTag);
		bool ReleaseCompare();
		bool Verify();
	}

	public interface IDtmDocumentation
	{
		string GetDocumentation(string functionCall);
	}

	public interface IDtmSingleDeviceDataAccess
	{
		bool CancelRequest(string invokeId);
		void ItemListRequest(string invokeId);
		void ReadRequest(string invokeId, string itemSelectionList);
		void WriteRequest(string invokeId, string itemList);
	}

	public interface IDtmSingleInstanceDataAccess
	{
		string GetItemList();
		string Read(string itemSelectionList);
		string Write(string itemList);
	}

	public interface IDtmHardwareIdentification
	{
		bool CancelAction(string invokeId);
		bool ScanHardwareRequest(string invokeId, string request);
	}

	/// <summary>User interface (ActiveX control) of a DTM, initialised by the frame.</summary>
	public interface IDtmActiveXControl
	{
		bool Init(string invokeId, string functionCall, IDtm dtm);
		bool PrepareToRelease();
	}
}
