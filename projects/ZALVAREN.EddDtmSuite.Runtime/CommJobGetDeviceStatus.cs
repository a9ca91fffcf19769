/*
 * Reads a device status string through a state machine that advances one step per call. The caller
 * keeps calling doJob until jobDone is set. Met6xx and Prad6x devices take three requests: freeze,
 * read with the returned handle, then release the freeze. All other devices take one upload
 * request. The packet field is replaced between steps and freed by Release, and GetSpecificData
 * reports the outcome from the fields left by the last completed poll.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Is used to retrieve the device status of ZALVAREN P2 and P3 devices.
    /// </summary>
    public class CommJobGetDeviceStatus : CommJob
    {
        /// <summary>
        /// Packet of the step now running; each Met step releases it before creating the next one,
        /// so at most one packet is held at a time.
        /// </summary>
        CommPacket comm;
        /// <summary>
        /// Status of the last completed poll, and the only value GetSpecificData checks; it stays 0
        /// until a poll finishes, so a report made before that takes the success branch with the
        /// initial "-1" status.
        /// </summary>
        int commStatus;
        /// <summary>
        /// waitingStep1 is the single-request path; the Met states freeze, read, then release on
        /// the 0xA0/0xAA measuring types.
        /// </summary>
        enum States { notStarted, waitingStep1, waitingStepMetFreeze, waitingStepMetStatus, waitingStepMetReleaseFreeze, done }
        /// <summary>
        /// The state's integer value doubles as the progress step number: waitingStep1 is 1, and
        /// the three Met states are 2, 3 and 4, matching the AddStep ids.
        /// </summary>
        States state;
        string status;
        /// <summary>
        /// MeasType selects between the Met branch and the single-request branch, and Plattform
        /// selects how that single request is addressed.
        /// </summary>
        ZalvarenSubDeviceId devId;

        /// <summary>
        /// Taken from the freeze answer and placed first in the index bytes of both the status read
        /// and the release; reset to 0 only after a successful release.
        /// </summary>
        int FreezeHandle;
        /// <summary>
        /// No communication starts here; the first doJob call builds the first request.
        /// </summary>
        public CommJobGetDeviceStatus(JobRequestData initData, NetCommWrapper commServer, Text.TextProvider dictionary, string deviceTypeNo)
            : base(initData, commServer, dictionary)
        {
            this.jobType = CommJob.JobTypes.getDeviceStatus;
            state = States.notStarted;
            // "-1" is the status reported whenever no value could be read.
            status = "-1";
            devId = new ZalvarenSubDeviceId(deviceTypeNo);
        }

        /// <summary>
        /// A call performs at most one transition, and the done state needs one further call before
        /// jobDone is set, except on cancellation, which sets it directly.
        /// </summary>
        protected override void doJob()
        {
            // Cancelling ends the job at once from any state without releasing a freeze that may
            // already be held.
            if (this.releaseRequest)
            {
                this.state = States.done;
                this.lastError = "Canceled";
                this.Success = false;
                this.progress = new ProgressInfo(this.jobType, "", 100, false);
                jobDone = true;
            }
            else
                switch (this.state)
                {
                    case States.notStarted:
                        // The Met branch adds three steps weighted 25, 50 and 25 percent; the
                        // other branch a single step of 100 percent.
                        this.progressData.EndPerc = 10;
                        // Both branches start with an upload packet; only the release step
                        // switches to a download packet.
                        this.comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        if (devId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx || devId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Prad6x)
                        {
                            // The Met step weights add up to 100, so while the status read is
                            // running, progress moves within its 50 percent share between the
                            // freeze and release shares.
                            this.progressData.AddStep(2, 25.0, this.dictionary.Text("4214") + ".");
                            this.progressData.AddStep(3, 50.0, this.dictionary.Text("4214") + ".");
                            this.progressData.AddStep(4, 25.0, this.dictionary.Text("4214") + ".");
                            this.state = States.waitingStepMetFreeze;
                            // The first request with all-zero index bytes asks for a freeze; the
                            // handle comes back in the first data byte.
                            comm.AddParameter(1, 172, true, IndexBytes("0,0,0,0"));
                        }
                        else
                        {
                            // Step id 1 matches (int)States.waitingStep1, which GetProgressInfo
                            // receives while polling.
                            this.progressData.AddStep(1, 100.0, this.dictionary.Text("4214") + ".");
                            // A platform other than P2 or P3 gets no parameter added but is still
                            // polled in waitingStep1.
                            if (devId.Plattform == "P2")
                                comm.AddParameter(1, 72, true, IndexBytes("0,0"));
                            else if (devId.Plattform == "P3")
                                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.CsGetDeviceStatus, devId.DeviceTypeNo), 0x01);
                            this.state = States.waitingStep1;
                        }
                        break;
                    case States.waitingStep1:
                        {
                            // Progress is recomputed before polling, so every call reports the
                            // current packet's progress even while the request is still
                            // outstanding.
                            this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
                            // While PollAsync returns false, nothing else changes and the same
                            // state is polled again on the next call.
                            if (comm.PollAsync())
                            {
                                this.commStatus = comm.GetCommStatus();

                                if (this.commStatus == 0)
                                {
                                    // The status is parameter 1's data read as a string, with no
                                    // further conversion.
                                    this.status = comm.GetDataString(1);
                                    this.Success = true;
                                    this.lastError = string.Empty;
                                }
                                else if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                {
                                    // For the VVO error code, the error text carries the status of
                                    // parameter 1 instead of the overall communication status.
                                    this.lastError = "E" + comm.GetParameterStatus(1).ToString();
                                    this.status = "-1";
                                    this.Success = false;
                                }
                                else
                                {
                                    // Other failures combine the communication status and the
                                    // wrapper's error text on two lines, for example "E3" followed
                                    // by the text.
                                    this.lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                    this.status = "-1";
                                    this.Success = false;
                                }
                                // The job is not finished yet; jobDone is set by the done case on
                                // the next call.
                                this.state = States.done;
                                this.progress = new ProgressInfo(this.jobType, "", 100, false);
                            }
                            break;
                        }
                    case States.done:
                        this.progress = new ProgressInfo(this.jobType, "", 100, false);
                        this.jobDone = true;
                        break;
                    case States.waitingStepMetFreeze:
                        {
                            this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
                            if (comm.PollAsync())
                            {
                                this.commStatus = comm.GetCommStatus();

                                if (this.commStatus == 0)
                                {
                                    byte[] res = this.comm.GetDataArray(1);
                                    // Only the first byte of the answer is kept as the freeze
                                    // handle, and the following requests use it.
                                    this.FreezeHandle = res[0];
                                    this.Success = true;
                                    this.lastError = string.Empty;
                                    // The freeze packet is released only after its data has been
                                    // read, because its answer supplies the handle for the next
                                    // request.
                                    this.comm.Release();
                                    this.comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                    // The status read uses the freeze handle, and the value is
                                    // taken from the second byte of the answer.
                                    comm.AddParameter(1, 172, true, IndexBytes(this.FreezeHandle.ToString() + ",129,1,0"));
                                    this.state = States.waitingStepMetStatus;
                                }
                                else
                                {
                                    if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                    {
                                        this.lastError = "E" + comm.GetParameterStatus(1).ToString();
                                        this.Success = false;
                                    }
                                    else
                                    {
                                        this.lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                        this.Success = false;
                                    }
                                    // A failed freeze ends the job with status still "-1", since
                                    // no freeze has to be released.
                                    this.state = States.done;
                                }
                                // Set to 100 in both outcomes; after a successful freeze, the next
                                // call recomputes it for step 3.
                                this.progress = new ProgressInfo(this.jobType, "", 100, false);
                            }
                            break;
                        }
                    case States.waitingStepMetStatus:
                        {
                            this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
                            if (comm.PollAsync())
                            {
                                this.commStatus = comm.GetCommStatus();

                                if (this.commStatus == 0)
                                {
                                    byte[] res = this.comm.GetDataArray(1);
                                    // The second answer byte becomes the status in decimal; for
                                    // example, byte value 7 gives "7".
                                    status = res[1].ToString();
                                    this.Success = true;
                                    this.lastError = string.Empty;
                                    this.comm.Release();
                                    // Releasing the freeze is a write to the device, so it uses a
                                    // download packet instead of the upload used by the two reads.
                                    this.comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                    // Releasing sends the handle with zero bytes and an empty data
                                    // array.
                                    comm.AddParameter(1, 172, true, IndexBytes(this.FreezeHandle.ToString() + ",0,0,0"));
                                    comm.SetDataArray(1, new byte[0]);
                                    this.state = States.waitingStepMetReleaseFreeze;
                                }
                                else
                                {
                                    if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                    {
                                        this.lastError = "E" + comm.GetParameterStatus(1).ToString();
                                        this.status = "-1";
                                        this.Success = false;
                                    }
                                    else
                                    {
                                        this.lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                        this.status = "-1";
                                        this.Success = false;
                                    }
                                    // A failed status read goes straight to done and does not send
                                    // the freeze release.
                                    this.state = States.done;
                                }
                                this.progress = new ProgressInfo(this.jobType, "", 100, false);
                            }
                            break;
                        }
                    case States.waitingStepMetReleaseFreeze:
                        {
                            this.progress = this.progressData.GetProgressInfo((int)this.state, this.comm.GetProgress(), this.jobType);
                            if (comm.PollAsync())
                            {
                                this.commStatus = comm.GetCommStatus();

                                if (this.commStatus == 0)
                                {
                                    // Clearing the handle records that no freeze is held any more.
                                    this.FreezeHandle = 0;
                                    this.Success = true;
                                    this.lastError = string.Empty;
                                }
                                else
                                {
                                    // A failed release leaves Success false even though the status
                                    // read before it succeeded, while the status value already
                                    // read is kept.
                                    if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                                    {
                                        this.lastError = "E" + comm.GetParameterStatus(1).ToString();
                                        this.Success = false;
                                    }
                                    else
                                    {
                                        this.lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
                                        this.Success = false;
                                    }
                                }
                                // Both outcomes of the release end the job; nothing is retried.
                                this.state = States.done;
                                this.progress = new ProgressInfo(this.jobType, "", 100, false);
                            }
                            break;
                        }
                }
        }

        /// <summary>
        /// Only the current packet is freed here, because packets from earlier Met steps were
        /// already released inside doJob.
        /// </summary>
        public override void Release()
        {
            if (this.comm != null)
                this.comm.Release();
        }

        /// <summary>
        /// The status value is reported only when the last poll succeeded; in every other case "-1"
        /// is reported together with error details.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Only the last communication status counts, so a failed release reports "-1" and an
            // error even when a status had been read.
            if (this.commStatus == 0)
            {
                CsrDeviceStatus dest = new CsrDeviceStatus(status);
                res.SpecificData = dest;
            }
            else
            {
                CsrDeviceStatus dest = new CsrDeviceStatus("-1");
                res.SpecificData = dest;
                // The error code is the numeric communication status, and the text is the
                // lastError string built in doJob.
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), this.lastError);
            }
        }
    }
}
