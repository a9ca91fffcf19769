using static ZALVAREN.Comtest.Transactions;

namespace ZALVAREN.Comtest
{
   /// <summary>
   /// This is the abstract base class for all communication classes which handle
   /// the communication with VVO3. It provides a simple plug and
   /// play interface for the main window.
   /// </summary>
   internal abstract class CommBase
   {
      
      #region == CommBase protected variables ==========================

      protected TransactionManager trManager;

      /// <summary>
      /// This variable is valid after the communication class finished
      /// processing a transaction. If the transaction was a parameter
      /// request, it contains the VVO3 status byte returned by the
      /// «PV» answer. Else, it should contain any error information provided
      /// by VVO3.
      /// </summary>
      protected string vvoStatusByte;

      /// <summary>
      /// This string is filled with data if one of the methods
      /// FetchVvoParameter, SetVvoParameter, DoCyclicJobs, InitConnection,
      /// DevicePresent returned false
      /// </summary>
      protected string lastError;

      /// <summary>
      /// Contains comm specific error or status information in addition to
      /// lastError (e.g. device status returned by SED, error code reported by
      /// USB card)
      /// </summary>
      private string lastErrorStatus;

      /// <summary>
      /// Stores last request. Used for logging.
      /// </summary>
      protected  byte[] lastRequest;

      /// <summary>
      /// Stores last response. Used for logging.
      /// </summary>
      protected  byte[] lastResponse;

      #endregion // CommBase protected variables


      #region == CommBase public methods ==============================

      /// <summary>
      /// Initializes connection to communication card. Should be called before any comm
      /// object is tried to use.
      /// </summary>
      public abstract ReturnCode InitConnection();


      /// <summary>
      /// Starts asynchronous transaction.
      /// If VVO3 communication protocol is «HART», a HART command
      /// (with D, P bits set to 0) can be sent.
      /// If VVO3 communication protocol is «Profibus V0.1», a DDLM_Server_Request
      /// can be sent.
      /// If VVO3 communication protocol «FF», a FF read and write service can
      /// be sent.
      /// </summary>
      /// <param name="trManager">
      /// The TranscationManager which plans and processes the actual
      /// transactions. This reference can be used to determine which parameters
      /// have to be requested from VVO3.
      /// </param>
      public abstract ReturnCode StartTransaction(TransactionManager trManager);


      /// <summary>
      /// Does cyclic jobs in background which is needed to keep up the
      /// communication (e.g. reset watchdog timer of USB card)
      /// </summary>
      public abstract ReturnCode DoCyclicJobs();


      /// <summary>
      /// Tests if VVO specified by address exists. Always returns true for FF
      /// connections.
      /// </summary>
      /// <param name="address">
      /// VVO address (HART: 0-15, Profibus 0.1: 0-255)
      /// </param>
      public abstract ReturnCode ConnectToDevice(int address);


      /// <summary>
      /// Cancels current comm action.
      /// </summary>
      public abstract void Cancel();


      /// <summary>
      /// Closes all communication ports.
      /// </summary>
      public abstract void Close();


      /// <summary>
      /// This variable is valid after the communication class finished
      /// processing a transaction. If the transaction was a parameter
      /// request, it contains the VVO3 status byte returned by the
      /// «PV» answer. Else, it should contain any error information provided
      /// by VVO3.
      /// </summary>
      public string VvoStatusByte
      {
         get { return vvoStatusByte; }
      }


      /// <summary>
      /// This string is filled with data if one of the methods
      /// FetchVvoParameter, SetVvoParameter, DoCyclicJobs, InitConnection,
      /// DevicePresent returned false
      /// </summary>
      public string LastError
      {
         get { return lastError; }
      }


      /// <summary>
      /// Contains comm specific error or status information in addition to
      /// lastError (e.g. device status returned by SED, error code reported by
      /// USB card)
      /// </summary>
      public string LastErrorStatus
      {
         get { return lastErrorStatus; }
         set { lastErrorStatus = value; }
      }


      public byte[] LastRequest
      {
         get { return lastRequest; }
      }


      public byte[] LastResponse
      {
         get { return lastResponse; }
      }

      #endregion // CommBase public methods


      #region == CommBase private methods and properties ================

      /// <summary>
      /// Needed for C# events
      /// </summary>
      public delegate void CommEventsDelegate(ReturnCode result);

      /// <summary>
      /// Needed for C# events
      /// </summary>
      public event CommEventsDelegate CommActionFinished;

      #endregion // CommBase private methods and properties


      #region == CommBase protected methods =============================

      /// <summary>
      /// This method is called be children after they have finished a transaction or
      /// after cancel() was called.
      /// </summary>
      protected void SendCommActionFinished(ReturnCode result)
      {
         // The null check avoids an exception when no handler is subscribed; the event is raised
         // on whatever thread the subclass calls this from.
         if (CommActionFinished != null)
            CommActionFinished(result);
      }

      #endregion // CommBase protected methods


      #region == CommBase static methods section ========================

      public enum ReturnCode { ok, busy, error }

      /// <summary>
      /// Takes the specified array of bytes and returns a hex
      /// representation in a string
      /// </summary>
      public static string BytesToHex(byte[] bytes)
      {
         string HexData = string.Empty;
         
         for (int i = 0; i < bytes.Length; i++)
         {
            // Each byte becomes two upper-case hex digits with no separator, e.g. {0x0A, 0xFF}
            // gives "0AFF". Concatenation in a loop is quadratic in the array length.
            HexData += string.Format("{0:X2}", bytes[i]);
         }
         
         return HexData;
      }
      
      /// <summary>
      /// Takes the specified hex string and converts it to an array of
      /// bytes
      /// </summary>
      public static byte[] HexToBytes(string hex)
      {
         // An odd trailing character is ignored because the length is halved with integer
         // division. A non-hex pair makes int.Parse throw a FormatException.
         int hexLength = hex.Length / 2;
         byte[] hexData = new byte[hexLength];
         
         for (int i = 0; i < hexLength; i++)
         {
            // Each two-character pair is parsed as one byte, so "0AFF" gives {0x0A, 0xFF}.
            hexData[i] = (byte)int.Parse(hex.Substring(i * 2, 2),
                                System.Globalization.NumberStyles.HexNumber );
         }
         
         return hexData;
      }

      #endregion // CommBase static methods section


      #region == CommBase constructor ===================================
      
      public CommBase()
      {
         // Starting with empty strings lets callers read LastError and LastErrorStatus before any
         // transaction without a null check.
         lastError = string.Empty;
         lastErrorStatus = string.Empty;
         
         vvoStatusByte = "";
      }

      #endregion // CommBase constructor
   }
}
