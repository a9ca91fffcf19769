/*
 * Runs a probe-length calculation on the device as a state machine in which each doJob call
 * advances at most one state. It writes 1 to the Action byte of parameter 165, re-reads parameter
 * 165 until that byte is 0, then reads parameter 167 for a validity flag and a float length. The
 * length is kept as a string for GetSpecificData. Cancellation, a failing transfer or an invalid
 * result ends in doneError.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  public class CommJobProbeLenCalculateP3 : CommJob
  {
    /// <summary>
    /// The values of waitingStep1 (1) and waitingStep2 (2) double as the progress step ids added in
    /// notStarted, because GetProgressInfo is called with (int)state; reordering the enum would
    /// detach progress from those steps.
    /// </summary>
    private enum States
    {
      notStarted,
      waitingStep1,
      waitingStep2,
      initActionFinished,
      waitingActionFinished,
      doneOK,
      doneError
    }
    private States state;
    private int commStatus;
    private Runtime.Variables.InstanceVariables devData;
    private Runtime.DeviceDescription.Parameters parList;
    private Runtime.DeviceDescription.Transactions transactionsList;
    private DtmContext context;
    private CommPacket comm;
    /// <summary>
    /// Set only when parameter 167 reports Valid == 1; otherwise it stays null.
    /// </summary>
    private string newLengthValue;

    public CommJobProbeLenCalculateP3(JobRequestData initData, NetCommWrapper commServer, Runtime.Variables.InstanceVariables devData, Runtime.DeviceDescription.Parameters parList, Runtime.DeviceDescription.Transactions transactionsList, DtmContext context, Runtime.Text.TextProvider dictionary)
      : base(initData, commServer, dictionary)
    {
      jobType = CommJob.JobTypes.probeLenCalculate;
      state = States.notStarted;
      this.devData = devData;
      this.parList = parList;
      this.transactionsList = transactionsList;
      this.context = context;
    }

    protected override void doJob()
    {
      // Checked before the switch, so a cancel ends the job on the next call whatever state it is
      // in.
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
          Success = true;

          progressData.StartPerc = 0;
          progressData.EndPerc = 100;

          progressData.AddStep(1, 10.0, dictionary.Text("jdoe_sId_120104_112416"));
          progressData.AddStep(2, 80.0, dictionary.Text("jdoe_sId_120104_112416"));

          comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
          comm.AddParameterG3(1, 165);
          // Declared here but also used by later cases, since the whole switch shares one scope;
          // each later case assigns it before reading it.
          CommPacket.VvoStructElement[] data = new CommPacket.VvoStructElement[1];
          data[0] = new CommPacket.VvoStructElement("Action", "UBYTE", 1);
          comm.SetDataStructG3(1, ref data);

          state = States.waitingStep1;
          break;

        case States.waitingStep1:
          progress = progressData.GetProgressInfo((int)state, comm.GetProgress(),jobType);
          if (comm.PollAsync())
          {
            commStatus = comm.GetCommStatus();
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
              state = States.initActionFinished;
            else
              state = States.doneError;
          }
          break;

        // Builds a fresh upload of parameter 165 each time it is entered, so every pass of the
        // poll loop reads the Action byte anew.
        case States.initActionFinished:
          comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
          comm.AddParameterG3(1, 165);

          state = States.waitingActionFinished;
          break;

        case States.waitingActionFinished:
          if (comm.PollAsync())
          {
            commStatus = comm.GetCommStatus();
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
            {
              data = new CommPacket.VvoStructElement[1];
              data[0] = new CommPacket.VvoStructElement("Action", "UBYTE", 1);
              comm.GetDataStructG3(1, ref data);

              // A nonzero byte means the device is still working: the job goes back to
              // initActionFinished and reads again, with no limit on the number of rounds.
              if(data[0].GetDataByte == (byte)0) // finished
              {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, 167);

                state = States.waitingStep2;
              }
              else // processing
              {
                state = States.initActionFinished;
              }
            }
            else
              state = States.doneError;
          }
          break;

        case States.waitingStep2:
          progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
          if (comm.PollAsync())
          {
            commStatus = comm.GetCommStatus();

            // Here status 0 counts as success, the same test GetSpecificData applies.
            if (commStatus == 0)
            {
              data = new CommPacket.VvoStructElement[2];
              data[0] = new CommPacket.VvoStructElement("Valid", "UBYTE");
              data[1] = new CommPacket.VvoStructElement("ProbeLength", "FLOAT");

              comm.GetDataStructG3(1, ref data);

              // Only a Valid byte of exactly 1 accepts the length; any other value, including 0,
              // ends in doneError.
              if (data[0].GetDataByte == (byte)1)
              {
                // float.ToString() formats with the current culture, so the decimal separator
                // depends on the host settings.
                newLengthValue = data[1].GetDataFloat.ToString();
                state = States.doneOK;
              }
              else
              {
                state = States.doneError;
              }
            }
            else
              state = States.doneError;
          }
          break;

        case States.doneOK:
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
      if (comm != null)
        comm.Release();
    }

    public override void  GetSpecificData(ref CommServiceResult res)
    {
        // commStatus holds the status of the last completed transfer; if the job is canceled
        // before any transfer finishes, it is still 0, so SpecificData is set to the null length.
        if (commStatus == 0)
            res.SpecificData = newLengthValue;
        else
            res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
    }

    /// <summary>
    /// Always reports true, whatever the outcome of the job.
    /// </summary>
    public override bool VariablesChanged
    {
      get { return true; }
    }
  }
}
