
/*
 * Drives a device trim command through repeated doJob calls, and each call handles exactly one
 * state. notStarted builds a download packet that writes the chosen trim parameter, and
 * waitingStep1 polls it. waitingStep2 then keeps polling upload packets that read the same
 * parameter back. The action string picks the same parameter name in all three switches, so a new
 * action has to be added to each of them. GetSpecificData reports from commStatus and lastError,
 * and Release frees only the packet held in comm at that moment.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// Runs one sensor calibration command chosen by SpecificData ("0" low, "1" high, "2" reset),
  /// then polls the same parameter until it reads 0.
  /// </summary>
  public class CommJobSensorTrimBarP3 : CommJob
  {
    /// <summary>
    /// The progress step is registered under id 1 in notStarted, which equals (int)waitingStep1, so
    /// reordering this enum changes which state the progress lookup finds; waitingStep2 has the
    /// value 2 and no step of its own.
    /// </summary>
    private enum States
    {
      notStarted,
      waitingStep1,
      waitingStep2,
      loadCorrection,
      waitingLoadCorrection,
      doneOK,
      doneError
    }
    private States state;
    /// <summary>
    /// Stays 0 until a packet completes, so on the offline path GetSpecificData still sees 0.
    /// </summary>
    private int commStatus;
    private Runtime.Variables.InstanceVariables devData;
    private Runtime.DeviceDescription.Parameters parList;
    private Runtime.DeviceDescription.Transactions transactionsList;
    private DtmContext context;
    /// <summary>
    /// Holds the packet now in flight; each new round assigns a fresh one, and Release acts only on
    /// the latest.
    /// </summary>
    private CommPacket comm;    
    private float offsetCorrection = 0.0f;
    /// <summary>
    /// Compared as an exact string, so "0" matches but " 0" or "00" falls through every switch.
    /// </summary>
    private string action = "";

    public CommJobSensorTrimBarP3(JobRequestData initData, NetCommWrapper commServer, Runtime.Variables.InstanceVariables devData, Runtime.DeviceDescription.Parameters parList, Runtime.DeviceDescription.Transactions transactionsList, DtmContext context, Runtime.Text.TextProvider dictionary)
      : base(initData, commServer, dictionary)
    {
      // The job type is fixed here instead of being read from initData.
      jobType = CommJob.JobTypes.sensorTrimBarP3;
      state = States.notStarted;
      this.devData = devData;
      this.parList = parList;
      this.transactionsList = transactionsList;
      this.context = context;
      action = initData.SpecificData;
    }

    protected override void doJob()
    {
      // Checked before the switch, so a cancel ends the job on the next call from any state, even
      // while a packet is still being polled; that packet stays in comm for Release.
      if (releaseRequest)
      {
        state = States.doneError;
        lastError = "Canceled";
        Success = false;
        jobDone = true;
        return;
      }
      switch (state)
      {
        case States.notStarted:
          // When offline nothing is sent and the job ends as a success.
          if (context.ConnectionState == DtmContext.ConnectionStates.Online)
          {
            // Success is set again by whichever end state is reached, so this early value only
            // matters while the job is running.
            Success = true;
            progressData.StartPerc = 0;
            progressData.EndPerc = 100;
            // The trim parameter goes into slot 1, which the later status and data reads also use.
            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

            // An action other than "0", "1" or "2" adds no parameter and no progress step, yet the
            // empty packet is still polled.
            switch (action)
            {
              case "0":  // calibration low
                progressData.AddStep(1, 100.0, dictionary.Text("jdoe_sId_130830_112107"));
                comm.AddParameterG3(1, "SensorTrimMin", transactionsList, 1, 1);
                break;
              case "1":  // calibration high
                progressData.AddStep(1, 100.0, dictionary.Text("jdoe_sId_130830_112121"));
                comm.AddParameterG3(1, "SensorTrimMax", transactionsList, 1, 1);
                break;
              case "2":  // reset calibration
                progressData.AddStep(1, 100.0, dictionary.Text("jdoe_sId_130830_112335"));
                comm.AddParameterG3(1, "SensorTrimReset", transactionsList, 1, 1);
                break;
            }

            state = States.waitingStep1;
          }
          else
            state = States.doneOK;
          break;

        case States.waitingStep1:
          // Progress is refreshed on every call, before polling, so the reported percentage
          // follows the packet while it runs.
          progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
          // While PollAsync returns false nothing else changes, so the next doJob call polls the
          // same packet again.
          if (comm.PollAsync())
          {
            commStatus = comm.GetCommStatus();
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
            {
              // After the write succeeds, a new upload packet reads the same parameter from slot
              // 1; the write packet is no longer referenced.
              comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
              switch (action)
              {
                case "0":  // calibration low
                  comm.AddParameterG3(1, "SensorTrimMin", transactionsList, 1);
                  break;
                case "1":  // calibration high
                  comm.AddParameterG3(1, "SensorTrimMax", transactionsList, 1);
                  break;
                case "2":  // reset calibration
                  comm.AddParameterG3(1, "SensorTrimReset", transactionsList, 1);
                  break;
              }
              state = States.waitingStep2;
            }
            else if (commStatus == 1)
            {
              // calibration failed with response error
              string err = "";
              switch (action)
              {
                case "0":  // calibration low
                  err = dictionary.Text("jdoe_sId_140224_120251");
                  break;
                case "1":  // calibration high
                  err = dictionary.Text("jdoe_sId_140224_120304");
                  break;
                case "2":  // reset calibration
                  err = dictionary.Text("jdoe_sId_140224_120318");
                  break;
              }
              // Example: with the low-trim text "T" and parameter status 5 this gives "T: E5"; an
              // unknown action leaves err empty and gives ": E5".
              lastError = err + ": E" + comm.GetParameterStatus(1).ToString();
              state = States.doneError;
            }
            else
            {
              // calibration failed with internal comm error
              lastError = dictionary.Text("27023");
              state = States.doneError;
            }
          }
          break;

        case States.waitingStep2:
          progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
          if (comm.PollAsync())
          {
            commStatus = comm.GetCommStatus();
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
            {
              // A value of 0 means the device has finished; any other value reads the same
              // parameter again, with no retry limit.
              int res = comm.GetDataInt(1);
              if (res == 0) // finished
              {
                state = States.doneOK;
              }
              else
              {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                switch (action)
                {
                  case "0":  // calibration low
                    comm.AddParameterG3(1, "SensorTrimMin", transactionsList, 1);
                    break;
                  case "1":  // calibration high
                    comm.AddParameterG3(1, "SensorTrimMax", transactionsList, 1);
                    break;
                  case "2":  // reset calibration
                    comm.AddParameterG3(1, "SensorTrimReset", transactionsList, 1);
                    break;
                }
                state = States.waitingStep2;
              }
            }
            else if (commStatus == 1)
            {
              // Unlike the first step, the text here is the same for every action; the parameter
              // status is appended in the same way.
              lastError = dictionary.Text("jdoe_sId_130725_101346") + ": E" + comm.GetParameterStatus(1).ToString();
              state = States.doneError;
            }
            else
            {
              // fehler bei der Ausfuehrung der Funktion
              lastError = dictionary.Text("27023");
              state = States.doneError;
            }
          }
          break;

        case States.doneOK:
          // Both end states report 100 percent with an empty text, and any further call sets the
          // same values again.
          progress = new ProgressInfo(jobType, "", 100, false);
          Success = true;
          jobDone = true;
          break;

        case States.doneError:
          progress = new ProgressInfo(jobType, "", 100, false);
          Success = false;
          jobDone = true;
          break;

        default: break;
      }
    }

    public override void Release()
    {
      // comm is still null when the job never went online, so nothing is freed then.
      if (comm != null)
        comm.Release();
    }

    /// <summary>
    /// The outcome is read from commStatus, not from Success: 0 returns offsetCorrection as text,
    /// and any other value returns the status with lastError.
    /// </summary>
    public override void GetSpecificData(ref CommServiceResult res)
    {
      // offsetCorrection is never assigned in this class, so a success always reports its initial
      // value 0.
      if (commStatus == 0)
        res.SpecificData = offsetCorrection.ToString();
      else
        res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
    }
  }
}
