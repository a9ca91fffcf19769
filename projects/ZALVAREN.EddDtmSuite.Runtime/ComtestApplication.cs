using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using VVOExchange;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Connects the DTM with the Comtest application.
	/// </summary>
	public class ComtestApplication
	{
		#region Definitions
		private DtmContext context;
		private VvoDeviceTypeInfo deviceInfo;

		private VVOExchange.ServerConnectionPointClass remoteObject;

		// Flag indicating if DLL has been closed by remote control
		// 0 : not closed
		// 1 : closed by app
		// 2 : closed by comtest
		private AppClosed applicationClosed;

		public enum AppClosed : byte
		{
			dontClose = 0,
			close = 1,
			closedByComtest = 2
		}

		// Data from Comtest application, demanding new transaction
		private string newTransaction;

		// Flag, indicating if communication device is connected to peer
		private bool communicationPossible;
		#endregion Definitions

		#region Konstruktor//Destruktor
		public ComtestApplication(DtmContext context, VvoDeviceTypeInfo deviceInfo)
		{
			remoteObject = null;

			this.context = context;

			this.deviceInfo = deviceInfo;

			// flag for new transaction data from Comtest
			newTransaction = ""; // no new transaction available yet

			// flag for device level access to communication object
			applicationClosed = AppClosed.dontClose;

			// Starting from the context's state means the first ConnectionState call reports only
			// an actual change.
			communicationPossible = context.CommunicationPossible;
		}

		/// <summary>
		/// Opens the link to Comtest (once) and tells it the connection state.
		/// </summary>
		public void StartApplication()
		{
			if (remoteObject != null)
				return;
			remoteObject = new VVOExchange.ServerConnectionPointClass();
			remoteObject.OnApplicationClosed += new ApplicationClosedEventHandler(remoteObject_OnApplicationClosed);
			remoteObject.OnTransactionRequest += new TransactionRequestEventHandler(remoteObject_OnTransactionRequest);
			communicationPossible = context.CommunicationPossible;
			remoteObject.ConnectionStateChanged(ref communicationPossible);
		}

		public void Release()
		{
			// close Comtest application, if still connected
			if (remoteObject != null)
			{
				remoteObject.CloseApplication();
				remoteObject = null;
			}

		}

		public void SendTransactionResult(CommServiceResult commres)
		{
			if (remoteObject != null)
			{
				// return transaction result to Comtest
				string result = commres.SpecificData as string;
				// result is null when SpecificData is not a string.
				remoteObject.TransactionResponse(ref result);
			}
		}

		public JobRequestData GetNextTransaction()
		{
			if (remoteObject == null)
				return null;

			// Comtest demands a transaction

			string request = "";

			// protect against concurrent access
			lock (this)
			{
				request = newTransaction;

				// The request is cleared inside the lock so each one is handed out as a job only
				// once. An empty string means no request is pending.
				if (request != "")
					newTransaction = "";
			}

			// Transaction request?
			if (request != "")
			{
				// Create comm job for transaction
				JobRequestData jobData = new JobRequestData();
				// Comtest jobs run without a progress display or FDT progress events.
				jobData.HideProgress = true;
				jobData.SendFdtOnProgress = false;

				jobData.OwnerId = "comtest";
				jobData.GuiId = "comtest";
				jobData.JobType = CommJob.JobTypes.singleVvo3Parameter;
				jobData.SpecificData = request;

				return jobData;
			}

			return null;
		}

		public AppClosed ApplicationClosed
		{
			get
			{
				return applicationClosed;
			}
			set
			{
				applicationClosed = value;
			}
		}

		public void ConnectionState(bool connected)
		{
			// Only a real change of state is passed on, so repeated reports of the same state send
			// nothing to Comtest.
			if (communicationPossible != connected)
			{
				communicationPossible = connected;

				if (remoteObject != null)
					remoteObject.ConnectionStateChanged(ref communicationPossible);

			}
		}

		// exchange events

		// an application trying to close this dtm
		private void remoteObject_OnApplicationClosed(ref bool dataChanged)
		{
			// A true dataChanged stores 1 and a false one stores 2; callers read this value
			// through ApplicationClosed.
			if (dataChanged)
				applicationClosed = AppClosed.close;
			else
				applicationClosed = AppClosed.closedByComtest;

			// Once remoteObject is null, later sends and notifications do nothing and
			// GetNextTransaction returns null.
			remoteObject.CloseApplication();
			remoteObject = null;
		}

		// transaction request from the application
		private void remoteObject_OnTransactionRequest(ref string data)
		{
			newTransaction = data;
		}

		#endregion Konstruktor//Destruktor
	}
}
