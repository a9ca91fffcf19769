/*
 * Runs a current-output calibration on the device as a state machine that advances one step per
 * doJob call and waits for user actions between steps. The caller passes each user action as XML
 * through SetJobParameter, and the waitForUserInput state parses it and picks the next state. The
 * job first writes calibration point type 0. A "setStep1" action stores the first entered value
 * and writes point type 1. A "setStep2" action stores the second value and writes both stored
 * values to the device, then keeps re-reading a current from the device and reporting it through
 * progress until another action arrives. "cancel" writes the abort parameter and "end" finishes
 * the job; Release frees the packet in use.
 */
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class CommJobCurrentCalibrationP3 : CommJob
    {
        /// <summary>
        /// Steps of the calibration sequence; each Req state builds a packet and moves to its Resp
        /// state, which polls that packet on later doJob calls.
        /// </summary>
        private enum States
        {
            notStarted,
            waitForUserInput,
            initStep1Req,
            initStep1Resp,
            setStep1Resp,
            initStep2Req,
            initStep2Resp,
            setStep2Resp,
            initStep3Req,
            initStep3Resp,
            cancelReq,
            cancelResp,
            currentReq,
            currentResp,
            doneOk,
            doneError,
        }

        enum vvo3Index : int
        {
            CurrentCalibrationPoint = 173,
            CurrentCalibrationValues = 174,
            CurrentOutputCalibrationAbort = 340,
        }
        #region Private Parameter
        private DtmContext context = null;
        private States state = States.notStarted;
        private CommPacket comm = null;
        private InstanceVariables devData = null;
        private Parameters parList = null;
        /// <summary>
        /// Status of the last completed packet; GetSpecificData reads it after the job, so it must
        /// keep the value from the step that ended the job.
        /// </summary>
        private int commStatus = 0;

        /// <summary>
        /// Both user values are stored already multiplied by 1000 and are only sent to the device
        /// together by the "setStep2" action.
        /// </summary>
        private double currentEnteredByUser1;
        private double currentEnteredByUser2;
        /// <summary>
        /// Filled by SetJobParameter and emptied once parsed, so an empty string means no new user
        /// action is pending.
        /// </summary>
        private string newActionXml;
        /// <summary>
        /// Starts as null, which matches no case in the dispatch switch, so the job stays in
        /// waitForUserInput until an action arrives.
        /// </summary>
        private string nextStepRequest;

        #endregion
        #region Constructors
        public CommJobCurrentCalibrationP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, Parameters parList, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            this.context = context;
            this.devData = devData;
            this.parList = parList;
            JobType = JobTypes.currentOutputCalibration;
            newActionXml = "";
        }
        #endregion
        #region overrite Job methods
        /// <summary>
        /// Called repeatedly by the job framework; each call does at most one state transition, so
        /// a single call never both sends a packet and reads its reply.
        /// </summary>
        protected override void doJob()
        {
            // Checked before the state switch, so a release request ends the job as failed from
            // any state, even while a packet is still pending, and that packet is not polled
            // again.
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
                    state = States.initStep1Req;
                    break;

                case States.waitForUserInput:
                    if (newActionXml != "")
                    {
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, LoadXml does not fetch external DTDs or entities
                        // referenced by the incoming XML.
                        doc.XmlResolver = null;
                        doc.LoadXml(newActionXml);
                        switch (doc.DocumentElement.GetAttribute("action"))
                        {
                            case "setStep1":
                                // The attribute is scaled by 1000 before storing; for example
                                // "4.5" gives 4500.0, which is later sent as 4500.
                                currentEnteredByUser1 = DtmMethodsBase.DoubleParse(doc.DocumentElement.GetAttribute("current")) * 1000;
                                nextStepRequest = doc.DocumentElement.GetAttribute("action");
                                break;
                            case "setStep2":
                                currentEnteredByUser2 = DtmMethodsBase.DoubleParse(doc.DocumentElement.GetAttribute("current")) * 1000;
                                nextStepRequest = doc.DocumentElement.GetAttribute("action");
                                break;
                            default:
                                // Other actions carry no value, so only the action name is kept
                                // for the dispatch below.
                                nextStepRequest = doc.DocumentElement.GetAttribute("action");
                                break;
                        }

                        newActionXml = "";
                    }
                    progressInfo(States.waitForUserInput.ToString());

                    // Any action name not listed here leaves the state unchanged, so the job keeps
                    // waiting for a known action.
                    switch (nextStepRequest)
                    {
                        case "initStep1":
                            state = States.initStep1Req;
                            break;
                        case "initStep2":
                            state = States.initStep2Req;
                            break;
                        // The first value is only stored at this point; the job goes on to write
                        // the second calibration point.
                        case "setStep1":
                            state = States.initStep2Req;
                            break;
                        case "setStep2":
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameterG3(1, (int)vvo3Index.CurrentCalibrationValues);
                            // The element order LowerValue then UpperValue pairs the first entered
                            // value with the lower slot. The cast to uint drops the fraction, so
                            // 4500.7 is sent as 4500.
                            CommPacket.VvoStructElement[] setData = new CommPacket.VvoStructElement[2];
                            setData[0] = new CommPacket.VvoStructElement("LowerValue", "ULONG", (uint)currentEnteredByUser1);
                            setData[1] = new CommPacket.VvoStructElement("UpperValue", "ULONG", (uint)currentEnteredByUser2);
                            comm.SetDataStructG3(1, ref setData);
                            state = States.setStep2Resp;
                            break;

                        case "cancel":
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameterG3(1, (int)vvo3Index.CurrentOutputCalibrationAbort);
                            CommPacket.VvoStructElement[] setAbort = new CommPacket.VvoStructElement[1];
                            // A single UBYTE set to 1 makes up the whole abort structure.
                            setAbort[0] = new CommPacket.VvoStructElement("Abort", "UBYTE", 1);
                            comm.SetDataStructG3(1, ref setAbort);
                            state = States.cancelResp;
                            break;

                        case "current":
                            state = States.currentReq;
                            break;
                        case "end":
                            state = States.doneOk;
                            break;
                    }
                    // Clearing the request makes each action run once. A pending "current" request
                    // is the exception: currentResp sets it again.
                    nextStepRequest = "";
                    break;

                // Writes the first calibration point (PointType 0, Value 10) and then waits for
                // the write to finish before the user is asked for input.
                case States.initStep1Req:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameterG3(1, (int)vvo3Index.CurrentCalibrationPoint);
                    CommPacket.VvoStructElement[] data1 = new CommPacket.VvoStructElement[2];
                    data1[0] = new CommPacket.VvoStructElement("PointType", "UBYTE", 0);
                    data1[1] = new CommPacket.VvoStructElement("Value", "UBYTE", 10);
                    comm.SetDataStructG3(1, ref data1);
                    state = States.initStep1Resp;
                    break;

                // Reached from "initStep2" or after "setStep1", and writes the second calibration
                // point (PointType 1, Value 90).
                case States.initStep2Req:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameterG3(1, (int)vvo3Index.CurrentCalibrationPoint);
                    CommPacket.VvoStructElement[] data2 = new CommPacket.VvoStructElement[2];
                    data2[0] = new CommPacket.VvoStructElement("PointType", "UBYTE", 1);
                    data2[1] = new CommPacket.VvoStructElement("Value", "UBYTE", 90);
                    comm.SetDataStructG3(1, ref data2);
                    state = States.initStep2Resp;
                    break;

                case States.initStep3Req:
                    state = States.currentReq;
                    break;

                case States.initStep1Resp:
                    // Until PollAsync returns true the state is unchanged, so this branch runs
                    // again on every doJob call while the transfer is pending.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            progressInfo(States.initStep1Resp.ToString());
                            state = States.waitForUserInput;
                        }
                        else
                            SetErrorStat();
                    }
                    break;

                case States.initStep2Resp:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            progressInfo(States.initStep2Resp.ToString());
                            state = States.waitForUserInput;
                        }
                        else
                            SetErrorStat();
                    }
                    break;

                case States.initStep3Resp:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            progressInfo(States.initStep3Resp.ToString());
                            state = States.currentReq;
                        }
                        else
                            SetErrorStat();
                    }
                    break;

                // Runs once the combined lower and upper values have been written. It goes through
                // initStep3Req, which moves directly to currentReq, to start reading the current.
                case States.setStep2Resp:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            progressInfo(States.initStep3Resp.ToString());
                            state = States.initStep3Req;
                        }
                        else
                            SetErrorStat();
                    }
                    break;

                // Uploads a single parameter from the device. Its value is decoded in currentResp.
                case States.currentReq:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameterG3(1, 296, (byte)4);
                    state = States.currentResp;
                    break;

                case States.currentResp:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // This state also accepts status 1, while the other Resp states continue
                        // only on 0. GetSpecificData treats any nonzero status as an error, so a
                        // status of 1 here still produces error info.
                        if (commStatus <= 1)
                        {
                            CommPacket.VvoStructElement[] resData = new CommPacket.VvoStructElement[1];
                            resData[0] = new CommPacket.VvoStructElement("scaled", "FLOAT");
                            comm.GetDataStructG3(1, ref resData);

                            // The float is scaled by 1000 and rounded to a whole number for
                            // display. For example, 0.0123 becomes 12.3, which is shown as "$12".
                            double current = resData[0].GetDataFloat*1000;
                            progress = progressData.GetProgressInfo((int)state, 1, jobType, "$" + (current).ToString("0"));

                            // Setting "current" again makes the next waitForUserInput pass request
                            // another reading. The job keeps polling the current until a new
                            // action XML replaces this request.
                            nextStepRequest = "current";
                            state = States.waitForUserInput;
                        }
                        else
                            SetErrorStat();
                    }
                    break;
                // Sent by the "cancel" action. A successful abort write counts as a successful
                // job, not a failed one.
                case States.cancelResp:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            progressInfo("cancel");
                            state = States.doneOk;
                        }
                        else
                            SetErrorStat();
                    }
                    break;

                // Reached through a release request or SetErrorStat. Both end states report 100
                // percent progress and differ only in Success.
                case States.doneError:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = false;
                    jobDone = true;
                    break;
                case States.doneOk:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    Success = true;
                    jobDone = true;
                    break;
            }
        }
        /// <summary>
        /// Only stores the XML; it is parsed on the next doJob call in waitForUserInput, so a
        /// second call before then replaces the first action.
        /// </summary>
        public override void SetJobParameter(string jobParameterXml)
        {
            newActionXml = jobParameterXml;
        }
        /// <summary>
        /// Ends the job on any rejected packet status. lastError is left unchanged, so
        /// GetSpecificData pairs the status code with whatever lastError already held.
        /// </summary>
        private void SetErrorStat()
        {
            state = States.doneError;
            Success = false;
            jobDone = true;
        }
        /// <summary>
        /// Reports the current state number together with the given text, so the state at the time
        /// of the call decides which progress entry is used.
        /// </summary>
        private void progressInfo(string info)
        {
            progress = progressData.GetProgressInfo((int)state, 1, jobType, info);
        }
        #endregion
        /// <summary>
        /// Reports only the status of the last completed packet. A zero status gives empty specific
        /// data, and any other value becomes error info with that code and lastError.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            if (commStatus == 0)
                res.SpecificData = "";
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }

        /// <summary>
        /// Releases only the packet currently held in comm, which is the one from the latest step.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }
    }
}
