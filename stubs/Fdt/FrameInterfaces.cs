// Stand-in for the FDT 1.2 frame-side interfaces of the Jigfdt.Fdt100 interop assembly, which a frame
// application (container) implements and a DTM calls: string-XML signatures, members the DTM uses.
namespace Jigfdt.Fdt100
{
	/// <summary>
	/// Like the other interfaces in this file, IFdtContainer has no Guid or ComImport attribute,
	/// whereas an interop assembly's interfaces carry both. It is therefore an ordinary .NET
	/// interface and not the COM interface a frame exposes under its fixed id.
	/// </summary>
	public interface IFdtContainer
	{
		string GetXmlSchemaPath();
		bool LockDataSet(string systemTag);
		bool SaveRequest(string systemTag);
		bool UnlockDataSet(string systemTag);
	}

	public interface IDtmEvents
	{
		void OnApplicationClosed(string invokeId);
		void OnChannelFunctionChanged(string systemTag, string channelPath);
		void OnDownloadFinished(string invokeId, bool success);
		void OnErrorMessage(string systemTag, string errorMessage);
		void OnFunctionChanged(string systemTag);
		void OnInvokedFunctionFinished(string invokeId, bool success);
		void OnNavigation(string systemTag);
		void OnOnlineStateChanged(string systemTag, bool onlineState);
		void OnParameterChanged(string systemTag, string parameter);
		void OnPreparedToRelease(string systemTag);
		void OnPreparedToReleaseCommunication(string systemTag);
		void OnPrint(string systemTag, string functionCall);
		void OnProgress(string systemTag, string title, short percent, bool show);
		void OnScanResponse(string invokeId, string response);
		void OnUploadFinished(string invokeId, bool success);
	}

	public interface IFdtTopology
	{
		string CreateChild(string deviceType, string channelPath);
		bool DeleteChild(string systemTag, string channelPath);
		string GetChildNodes(string systemTag, string channelPath);
		IDtm GetDtmForSystemTag(string systemTag);
		string GetDtmInfoList();
		string GetParentNodes(string systemTag);
		bool MoveChild(string systemTag, string destinationchannelPath);
		bool ReleaseDtmForSystemTag(string systemTag);
	}

	public interface IFdtDialog
	{
		string UserDialog(string systemTag, string userMessage);
	}

	public interface IFdtActiveX
	{
		bool CloseActiveXControlRequest(string invokeId);
		bool OpenActiveXControlRequest(string systemTag, string functionCall);
	}

	public interface IFdtActiveX2
	{
		bool OpenDialogActiveXControlRequest(string systemTag, string functionCall);
	}

	public interface IDtmScanEvents
	{
		void OnScanHardwareResponse(string invokeId, string response);
		void OnScanResponse(string invokeId, string response);
	}

	public interface IDtmAuditTrailEvents
	{
		void OnAuditTrailEvent(string systemTag, string details);
		void OnEndTransaction(string systemTag);
		bool OnStartTransaction(string systemTag);
	}

	public interface IDtmSingleDeviceDataAccessEvents
	{
		void OnDeviceItemListChanged(string systemTag);
		void OnItemListResponse(string invokeId, string response);
		void OnReadResponse(string invokeId, string response);
		void OnWriteResponse(string invokeId, string response);
	}
}
