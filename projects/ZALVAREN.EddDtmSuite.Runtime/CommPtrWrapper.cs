using System;
using System.Diagnostics;
using Jigfdt.Fdt100;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	#region CommPtrWrapper

	/// <summary>
	/// Wrapper class for transmitting telegram from/to RunTimeStub
	/// Hasn't been tested and is not recommended To be used
	/// More functionality can be added if the RunTimeStub implements
	/// <see cref="IFdtCommunication"/> and isn't supposed to deliver the communication pointer to the DTM
	/// </summary>
	public class CommPtrWrapper : IFdtCommunication
	{
		/// <summary>
		/// Null once Release has run; every forwarding member checks this and returns false, an
		/// empty string or nothing instead of calling through.
		/// </summary>
		private IFdtCommunication commParent;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="commParent">IFdtCommunication of the parent</param>
		public CommPtrWrapper(IFdtCommunication commParent)
		{
			this.commParent = commParent;
		}

		/// <summary>
		/// Releases pointer to comm parent
		/// </summary>
		public void Release()
		{
			commParent = null;
		}

		#region <IFdtCommunication> Members

		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.SequenceStart"/>.
		/// </summary>
		/// <param name="fieldbusFrame"></param>
		/// <returns></returns>
		public bool SequenceStart(string fieldbusFrame)
		{
			// Sequences are not forwarded to the parent; false is always returned, even while a
			// parent is held.
			return false;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.SequenceEnd"/>.
		/// </summary>
		/// <param name="fieldbusFrame"></param>
		/// <returns></returns>
		public bool SequenceEnd(string fieldbusFrame)
		{
			return false;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.ConnectRequest"/>.
		/// </summary>
		/// <param name="callBack"></param>
		/// <param name="invokeId"></param>
		/// <param name="protocolId"></param>
		/// <param name="fieldbusFrame"></param>
		/// <returns></returns>
		public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
		{
			// After Release the connect fails quietly with false, and nothing reaches the parent.
			if (commParent == null)
				return false;
            bool res = false;
            string name = "CommEventsWrapper";
			try
			{
				// The parent's runtime type is logged so the log shows which communication object
				// received the request.
				Debug.WriteLine("ConnectRequest DtmBo->commParent=" + commParent.GetType().ToString(), "IFdtCommunication ConnectRequest ");
				res = commParent.ConnectRequest(callBack, invokeId, protocolId, fieldbusFrame);
			}
			catch (Exception ex)
			{
				// Exceptions from the parent are swallowed and logged, so the caller sees false
				// rather than an exception crossing the COM boundary.
				Debug.WriteLine(name + " DtmBo->Comm", "ConnectRequest " + ex.Message);
			}
			return res;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.SequenceBegin"/>.
		/// </summary>
		/// <param name="fieldbusFrame"></param>
		/// <returns></returns>
		public bool SequenceBegin(string fieldbusFrame)
		{
			return false;
		}


		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.DisconnectRequest"/>.
		/// </summary>
		/// <param name="invokeId"></param>
		/// <param name="fieldbusFrame"></param>
		/// <returns></returns>
		public bool DisconnectRequest(string invokeId, string fieldbusFrame)
		{
			if (commParent==null)
				return false;
			bool ret = false;
			try
			{
				ret = commParent.DisconnectRequest(invokeId, fieldbusFrame);
			}
			catch (Exception ex)
			{
				Debug.Write("DtmBo->Comm " + ex.Message, "DisconnectRequest");
			}
			return ret;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.Abort"/>.
		/// </summary>
		/// <param name="fieldbusFrame"></param>
		public void Abort(string fieldbusFrame)
		{
			if (commParent == null)
				return;
			// Unlike connect and disconnect, this call has no try/catch, so an exception from the
			// parent reaches the caller.
			commParent.Abort(fieldbusFrame);
		}

		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.GetSupportedProtocols"/>.
		/// </summary>
		public string GetSupportedProtocols()
		{
			// An empty string means no protocols are available once the parent has been released.
			if (commParent == null)
				return "";
			return commParent.GetSupportedProtocols();
		}

		/// <summary>
		/// Implementation of <see cref="IFdtCommunication.TransactionRequest"/>.
		/// </summary>
		/// <param name="invokeId"></param>
		/// <param name="fieldbusFrame"></param>
		/// <returns></returns>
		public bool TransactionRequest(string invokeId, string fieldbusFrame)
		{
			if (commParent == null)
				return false;
			// No exception handling here either, so a parent failure propagates to the caller.
			return commParent.TransactionRequest(invokeId, fieldbusFrame);
		}
		#endregion
	}
	#endregion
}
