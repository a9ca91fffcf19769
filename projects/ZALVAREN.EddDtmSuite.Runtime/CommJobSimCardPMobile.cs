using System;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// 
  /// Execute comm job for reading the SIM card PIN status or for sending / resetting the SIM card PIN
  /// of a mobile communication device.
  /// For detailed explanation about all methods see source code and PACTware specification
  /// </summary>
      public class CommJobSimCardPMobile : CommJob
    {

      /// <summary>
      /// a state for the job running on the NetCommThread
      /// </summary>
      private enum States { notStarted, waitTry, waitWritePin, checkWritePin, waitCheckWritePin, done };  // here you should add internal states of your comm job

     
      private States state;

      private int commStatus; // commStatus from NetCommWrapper
      private InstanceVariables devData;
      private DtmContext context;

      private CsrSimCard jobData;

      private CommPacket comm;

      private double waitTimeOut;


      /// <summary>
      /// constructor for the comm job. It initializes all values, using since its creation by 
      /// the comm job manager
      /// </summary>
      /// <param name="initData">information, transferred from the client to mimic an initial data serial transfer. 
      /// It contains in this case the initial command, and all needed data for execution of the job
      /// </param>
      /// <param name="commServer">
      /// needed for communication on the NetCommThread.
      /// An instance of a class based on NetCommWrapper
      /// </param>
      /// <param name="transactionsList">
      ///  needed for the used Mini-VVO syntax used in this comm service.
      /// contains all defined transactions, transactioninfos to create comm packets with mvvo
      /// the number are mapped to the transaction
      /// </param>
      /// <param name="parList">
      ///  needed for the used Mini-VVO syntax used in this comm service.
      /// contains all defined parameters (variables) defined in this context.
      /// </param>
      /// <param name="context">needed for info about the base DTM context name</param>
      /// <param name="devData">object providing access on device data in the actual worker thread</param>
      /// <param name="dictionary">text provider</param>
      public CommJobSimCardPMobile(JobRequestData initData, NetCommWrapper commServer,
        InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context,
        TextProvider dictionary) : base(initData, commServer, dictionary)
      {
        jobType = JobTypes.simCard;
        state = States.notStarted;
        this.devData = devData;
        this.context = context;


        jobData = CsrSimCard.DeSerialize(initData.SpecificData);


      
      }


      /// <summary>
      /// called by the job runner on the network comm thread to do a job step.
      /// the function is called until the jobDone property is set to true
      /// </summary>
      protected override void doJob()
      {
        // A cancel request overrides every state: the open packet is released before the job ends,
        // so nothing stays pending on the comm thread.
        if (releaseRequest)
        {
          if(comm != null) 
            comm.Release();

          comm = null;

          state =  States.done;
          lastError = "Canceled";
          Success = false;
          jobDone = true;
          return;
        }
        int i=0;
        UInt32 j;

        // Each call does one step and returns; the runner keeps calling until jobDone is set, so
        // waiting states poll and fall through without blocking.
        switch (state)
        {
          case States.notStarted:

            // The three mode checks are independent ifs; a mode matching none of them leaves the
            // state at notStarted, so the job builds nothing and is entered again on the next
            // call.
            if (jobData.Mode == CsrSimCard.Modes.readTry)
            {
            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
            // Status read: slot 1 gets the remaining tries from parameter 137, and slot 2 gets the
            // status bit word from parameter 42.
            comm.AddParameter(1, 137, true, IndexBytes("3, 3")); //AnzVer
            comm.AddParameter(2, 42, true, IndexBytes("12, 0, 10"));

            state = States.waitTry;
            }

            if (jobData.Mode == CsrSimCard.Modes.writePin)
            {
              comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
              // Send and reset both put the PIN into parameter 138 first and then write "1" to
              // parameter 137; only the 137 index differs (3,0 for send, 3,2 for reset).
              comm.AddParameter(1, 138, true, IndexBytes("3, 0")); // 3,0 für pin senden
              comm.SetData(1, jobData.Pin.ToString());
              
              comm.AddParameter(2, 137, true, IndexBytes("3, 0")); // 3,0 für senden
              comm.SetData(2, "1");

              state = States.waitWritePin;
            }

            if (jobData.Mode == CsrSimCard.Modes.resetPin)
            {
              comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
              comm.AddParameter(1, 138, true, IndexBytes("3, 0")); // 3,0 für pin senden
              comm.SetData(1, jobData.Pin.ToString());

              comm.AddParameter(2, 137, true, IndexBytes("3, 2"));
              comm.SetData(2, "1");

              state = States.waitWritePin;
            }


            
            break;


          // Bit 16 in slot 2 shows whether SIM PIN entry is switched on; when it is clear, the job
          // ends successfully without setting TryRemaining or SimPinActive.
          case States.waitTry:
            if (comm.PollAsync())
            {
              commStatus = comm.GetCommStatus();
              if (commStatus == 0)
              {
                i = comm.GetDataInt(2);                                  // feststellen, ob SIM-PIN-Eingabe bei Bestmannung zugeschaltet ist, indem Statusbit gelesen wird
                j = 16;

                if ((i & j) != 0)
                {
                  PlicsmobileFunctions h = new PlicsmobileFunctions();

                  // For the "S" compatible version the other bits only count when bit 128 is set;
                  // otherwise the status is unknown and the job goes back to notStarted to read
                  // again. That loop has no retry limit.
                  if (h.IsCompatibleVersion("S",devData))
                  {
                    j = 128;
                    if ((i & j) != 0)                                  // Protokoll Version P, S Bit und E Bit gültig,
                    {                                                  // wenn keine Simpin benötigt wird kann nicht festgestellt werden ob simpin aktiv und muss neu gelesen werden
                      j = 64;

                      // Bit 64 set means the SIM PIN is active, clear means it is locked. Example:
                      // status 208 (128+64+16) gives an active PIN with a valid reading.
                      if ((i & j) != 0)                                // Sim Pin ist aktiv
                        jobData.SimPinActive = true;
                      else                                             // Simpin ist gesperrt
                        jobData.SimPinActive = false;

                      jobData.TryRemaining = comm.GetDataInt(1);
                      Success = true;
                      jobDone = true;
                      state = States.done;

                    }
                    else
                      state = States.notStarted;

                  }
                  else
                  {
                    jobData.TryRemaining = comm.GetDataInt(1);

                    Success = true;
                    jobDone = true;
                    state = States.done;

                  }
                }
                else
                {
                  Success = true;
                  jobDone = true;
                  state = States.done;
                }
              
              }
              else
                SetErrorStat();
            }

            break;


          case States.waitWritePin:
            if (comm.PollAsync())
            {
              commStatus = comm.GetCommStatus();
              if (commStatus == 0)
              {

                // The deadline is kept in OLE Automation days, so 20 seconds is 20 / 86400 ≈
                // 0.000231 days added to the current time.
                double ws = 20;
                waitTimeOut = ws / (24 * 3600) + System.DateTime.Now.ToOADate();

                state = States.checkWritePin;
              }
              else
                SetErrorStat();
            }
            
            break;

          // Builds a fresh upload of the same 137 index that was written, so its result code can
          // be polled; checkWritePin and waitCheckWritePin alternate until the deadline passes.
          case States.checkWritePin:
              comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

              if(jobData.Mode == CsrSimCard.Modes.writePin)
                comm.AddParameter(1, 137, true, IndexBytes("3, 0"));

              if (jobData.Mode == CsrSimCard.Modes.resetPin)
                comm.AddParameter(1, 137, true, IndexBytes("3, 2"));

              state = States.waitCheckWritePin;

            break;

          case States.waitCheckWritePin:
            if (comm.PollAsync())
            {
              commStatus = comm.GetCommStatus();
              if (commStatus == 0)
              {
                int ret;

                ret = comm.GetDataInt(1);
                // Result 0: the PIN was sent without error. 1: the device is still working, so
                // poll again. 2 or higher: the device finished but reported a failure in
                // ActionResult. A negative result matches no branch and the same packet is polled
                // again.
                if (ret == 0)   //pin fehlerfrei gesendet
                {
                  
                  jobData.ActionResult = ret;

                  jobData.WriteSuccess = true;
                  Success = true;
                  jobDone = true;
                  state = States.done;
                }

                if (ret == 1)   //warten da asynchroner Vorgang
                {
                  if (waitTimeOut <= System.DateTime.Now.ToOADate())    //Timeout Error
                    SetErrorStat();
                  else
                    state = States.checkWritePin;       //neuer Durchlauf
                }

                // The job itself still counts as successful here; only WriteSuccess tells the
                // caller the PIN was rejected.
                if (ret >= 2)     //Pin aber nicht Fehlerfrei gesendet
                {
                  jobData.ActionResult = ret;

                  jobData.WriteSuccess = false;
                  Success = true;
                  jobDone = true;
                  state = States.done;

                }
                

              }
              else
                SetErrorStat();
            }
            

            break;

        }
      }

      
      /// <summary>
      /// called by worker thread procedure to get final result after job execution.
      /// Fill the given datastructure with the result informations
      /// </summary>
      /// <param name="res">The data structure, which should be filled by the comm job</param>
      public override void GetSpecificData(ref CommServiceResult res)
      {
        // Hands back the same jobData instance that the status and write steps filled in.
        res.SpecificData = jobData;
      }

      /// <summary>
      /// Ends the job as failed and leaves lastError as it is.
      /// </summary>
      private void SetErrorStat()
      {
        state = States.done;
        Success = false;
        jobDone = true;

      }

      /// <summary>
      /// should release all resources called When the comm jobs was canceled by the environment
      /// </summary>
      public override void Release()
      {
        if (comm != null) 
          comm.Release();

      }

    }
}
