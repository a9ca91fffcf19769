// Stand-in for the FDT 1.2 communication interfaces of the Jigfdt.Fdt100 interop assembly
// (IFdtCommunication, IFdtCommunicationEvents): string-XML signatures, members the DTM uses.
namespace Jigfdt.Fdt100
{
	/// <summary>Communication service of a parent (communication) DTM.</summary>
	public interface IFdtCommunication
	{
		void Abort(string communicationReference);
		bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame);
		bool DisconnectRequest(string invokeId, string fieldbusFrame);
		string GetSupportedProtocols();
		bool TransactionRequest(string invokeId, string fieldbusFrame);
	}

	/// <summary>Answers of a communication channel to its client.</summary>
	public interface IFdtCommunicationEvents
	{
		void OnAbort(string communicationReference);
		void OnConnectResponse(string invokeId, string response);
		void OnDisconnectResponse(string invokeId, string response);
		void OnTransactionResponse(string invokeId, string response);
	}
}
