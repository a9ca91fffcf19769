// Stand-in for the VVOExchange out-of-process COM server: the connection point between a DTM
// (server side, ComtestApplication) and the Comtest program (client side). In-process here; the
// Comtest side finds the open connection through Current.
namespace VVOExchange
{
    public delegate void ApplicationClosedEventHandler(ref bool dataChanged);
    public delegate void TransactionRequestEventHandler(ref string data);

    public class ServerConnectionPointClass
    {
        /// <summary>The connection point opened last (the one the Comtest side talks to); null after CloseApplication.</summary>
        public static ServerConnectionPointClass Current { get; private set; }

        /// <summary>Comtest closed the link; dataChanged tells whether it changed device data.</summary>
        public event ApplicationClosedEventHandler OnApplicationClosed;
        /// <summary>Comtest asks the DTM to run a transaction.</summary>
        public event TransactionRequestEventHandler OnTransactionRequest;

        /// <summary>Last transaction answer of the DTM, for the Comtest side.</summary>
        public string LastResponse { get; private set; }
        /// <summary>Whether the DTM reports a connected device, for the Comtest side.</summary>
        public bool DeviceConnected { get; private set; }
        /// <summary>Raised for the Comtest side on each connection state the DTM reports.</summary>
        public event System.Action<bool> ConnectionStateReported;
        public bool Closed { get; private set; }

        public ServerConnectionPointClass()
        {
            Current = this;
        }

        // DTM side

        public void TransactionResponse(ref string result)
        {
            LastResponse = result;
        }

        public void ConnectionStateChanged(ref bool connected)
        {
            DeviceConnected = connected;
            System.Action<bool> handler = ConnectionStateReported;
            if (handler != null) handler(connected);
        }

        public void CloseApplication()
        {
            Closed = true;
            if (Current == this) Current = null;
        }

        // Comtest side

        public void RequestTransaction(string data)
        {
            TransactionRequestEventHandler handler = OnTransactionRequest;
            if (handler != null) handler(ref data);
        }

        public void CloseFromApplication(bool dataChanged)
        {
            ApplicationClosedEventHandler handler = OnApplicationClosed;
            if (handler != null) handler(ref dataChanged);
        }
    }
}
