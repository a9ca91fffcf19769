/*
 * Runs a device job that either has the device calculate a dielectric constant (ER) or writes a
 * new ER value. It works as a state machine, advancing one state per doJob call. The constructor
 * reads the mode, distance, value and application from the request XML. doJob sends a download
 * packet and polls it; in calculate mode it then re-uploads the action status until the device
 * reports finished, and finally uploads and range-checks the result. GetSpecificData reports
 * either the value or an error code taken from commStatus, and GetVariables copies the value into
 * the instance variable chosen by the application setting, but only once the job has reached
 * doneOK.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Holds the packet of the current step in comm, so each waiting state polls the packet created
    /// by the state before it.
    /// </summary>
    public class CommJobERCalculateP3 : CommJob
    {
        /// <summary>
        /// The underlying values matter: waitingStep1 is 1 and waitingStep2 is 2, which match the
        /// step ids registered with AddStep because doJob passes (int)state to GetProgressInfo.
        /// </summary>
        private enum States
        {
            notStarted,             // start
            waitingStep1,           // waiting for Communication 1
            waitingStep2,           // waiting for Communication 2
            initActionFinished,     // init next state
            waitingActionFinished,  // waiting for next state finished
            doneOK,                 // exiting, success true
            doneError               // exiting, success false, lastError contains info
        }

        /// <summary>
        /// Defaults used when the request XML leaves an attribute out or empty. Any erMode other
        /// than "calculate" takes the validate path, and any application other than "interface"
        /// selects the pipe parameters.
        /// </summary>
        string erMode = "calculate";
        string application = "interface";

        CommJobERCalculateP3.States state;
        /// <summary>
        /// Last communication status, where 0 means success; doJob sets 128 when the device reports
        /// an invalid or out-of-range result. GetSpecificData chooses between result and error by
        /// this value alone.
        /// </summary>
        int commStatus;
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;
        DtmContext context;
        CommPacket comm;
        /// <summary>
        /// distanceVal is sent only in calculate mode. newERValue is the input in validate mode and
        /// is overwritten by the device result in calculate mode.
        /// </summary>
        double distanceVal;
        double newERValue;

        public CommJobERCalculateP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.erCalculate;
            state = States.notStarted;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;

            XmlDocument xmlDoc = new XmlDocument();

            // Only the root element's attributes are read; a missing attribute yields an empty
            // string from GetAttribute, so the default is kept, and distanceVal and newERValue
            // stay 0.
            xmlDoc.LoadXml(initData.SpecificData);
            if (xmlDoc.DocumentElement.GetAttribute("ermode") != "")
                erMode = xmlDoc.DocumentElement.GetAttribute("ermode");

            if (xmlDoc.DocumentElement.GetAttribute("distance") != "")
                distanceVal = DtmMethodsBase.DoubleParse(xmlDoc.DocumentElement.GetAttribute("distance"));

            if (xmlDoc.DocumentElement.GetAttribute("ervalue") != "")
                newERValue = DtmMethodsBase.DoubleParse(xmlDoc.DocumentElement.GetAttribute("ervalue"));

            if (xmlDoc.DocumentElement.GetAttribute("application") != "")
                application = xmlDoc.DocumentElement.GetAttribute("application");
        }

        protected override void doJob()
        {
            // Checked before the switch on every call, so a release request ends the job from any
            // state, including one still waiting on a packet.
            if (releaseRequest)
            {
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
                return;
            }

            // This local array hides the parList field inside doJob; every use below refers to the
            // packet data structure.
            CommPacket.VvoStructElement[] parList;
            switch (state)
            {
                case States.notStarted:
                    Success = true;
                    progressData.StartPerc = 0;
                    progressData.EndPerc = 100;

                    // Calculate mode registers two progress steps, at 40 and 80 percent. Validate
                    // mode registers only step 1 because the job finishes after the first packet.
                    if (erMode == "calculate")
                    {
                        progressData.AddStep(1, 40.0, dictionary.Text("alex_sId_120215_140947"));
                        progressData.AddStep(2, 80.0, dictionary.Text("alex_sId_120215_140947"));    // Message "Berechnung"

                        // Start Parameter Calculate Dielectric Constant
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        if (application == "interface")
                            comm.AddParameterG3(1, 164); // 164	Calculate Dielectric Constant	Parameter for calculating the ER of the actual container
                        else
                            comm.AddParameterG3(1, 674); // 674	Calculate Dielectric Constant in Pipe	Parameter to calculate the ER for a given antenna distance within a pipe with inner diameter < 100 mm.
                        // Action 1 starts the calculation on the device, and the distance travels
                        // in the same structure.
                        parList = new CommPacket.VvoStructElement[2];
                        parList[0] = new CommPacket.VvoStructElement("Action", "UBYTE", 1); // Start Calculate
                        parList[1] = new CommPacket.VvoStructElement("Distance", "FLOAT", distanceVal); // Distance Antenna - Tube in mm
                        comm.SetDataStructG3(1, ref parList);
                    }
                    else
                    {
                        progressData.AddStep(1, 40.0, dictionary.Text("chris_sId_153"));

                        // Start Parameter Validate New Value of Electric Constant
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        if (application == "interface")
                            comm.AddParameterG3(1, 158, 7); // 158 Validate New Value of Electric Constant
                        else
                            comm.AddParameterG3(1, 305, 1); // 305	Automatic Er Value Calculation End	Values: False, True

                        // Validate mode writes only the value, and a successful download of it
                        // ends the job.
                        parList = new CommPacket.VvoStructElement[1];
                        parList[0] = new CommPacket.VvoStructElement("ERValue", "FLOAT", newERValue); // new ER Value
                        comm.SetDataStructG3(1, ref parList);
                    }
                    // The packet is not polled here; polling starts on the next call, in
                    // waitingStep1.
                    state = States.waitingStep1;    // start with the next state
                    break;

                case States.waitingStep1:
                    // get progress of comm-job (config 1 or valid new er val)
                    progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);

                    // A false return from PollAsync means the packet is still running, so the
                    // state stays unchanged and the next call polls again.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            if (erMode == "calculate")
                                state = States.initActionFinished;    // start with the next state
                            else
                                state = States.doneOK;
                        }
                        else
                            state = States.doneError;   // proceed with the error state:
                    }
                    break;

                // Each pass through this state builds a fresh upload of the same action parameter,
                // so the device status is re-read until it reports finished.
                case States.initActionFinished:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    if (application == "interface")
                        comm.AddParameterG3(1, 164); // 164 Calculate Dielectric Constant
                    else
                        comm.AddParameterG3(1, 674); // 674 Calculate Dielectric Constant in Pipe
                    state = States.waitingActionFinished;    // start with the next state
                    break;

                // No progress is updated while looping here. The loop ends only when the device
                // reports Action 0, a packet fails, or a release request arrives; any other Action
                // value returns to initActionFinished for another upload.
                case States.waitingActionFinished:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            parList = new CommPacket.VvoStructElement[2];
                            parList[0] = new CommPacket.VvoStructElement("Action", "UBYTE");
                            comm.GetDataStructG3(1, ref parList);
                            if (parList[0].GetDataByte == 0) // 0 = Action Finished
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                if (application == "interface")
                                    comm.AddParameterG3(1, 166); // 166 Resulting Upper Dielectric Constant
                                else
                                    comm.AddParameterG3(1, 675); // 675 Resulting Dielectric Constant in Pipe
                                state = States.waitingStep2;    // start with the next state
                            }
                            else
                                state = States.initActionFinished;  // try to read state of action again

                        }
                        else
                            state = States.doneError;   // proceed with the error state:
                    }
                    break;
                case States.waitingStep2:
                        // get progress of comm-job (config 2 or get new er val)
                        progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);

                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            parList = new CommPacket.VvoStructElement[2];
                            parList[0] = new CommPacket.VvoStructElement("Valid", "UBYTE");
                            parList[1] = new CommPacket.VvoStructElement("UpperERValue", "FLOAT");
                            comm.GetDataStructG3(1, ref parList);
                            // The result is accepted only when Valid is 1 and the value lies
                            // strictly between 0 and 10000. For example, 2.5 passes, while 0 or
                            // 10000 sets commStatus to 128 and leads to doneError.
                            if (parList[0].GetDataByte == 1) // 1 = True
                            {
                                // Check return value
                                newERValue = parList[1].GetDataFloat;
                                if ((newERValue < 10000.0) && (newERValue > 0.0))
                                {
                                    state = States.doneOK; // finished
                                }
                                else
                                {
                                    // The packet itself succeeded with status 0, so without a
                                    // nonzero code here GetSpecificData would report the rejected
                                    // value as a valid result.
                                    commStatus = 128;
                                    state = States.doneError;   // proceed with the error state:
                                }
                            }
                            else
                            {
                                commStatus = 128;
                                state = States.doneError;   // proceed with the error state:
                            }
                        }
                        else
                            state = States.doneError;   // proceed with the error state:
                    }
                    break;

                // Both final states set jobDone and report 100 percent; doneError keeps whatever
                // lastError already holds.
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
            }
        }

        /// <summary>
        /// Releases only the packet of the current step, since each new packet replaced the
        /// previous one in comm.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }

        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Success is judged by commStatus only, not by state.
            if (this.commStatus == 0)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc = new XmlDocument();
                // Builds an ERCalculate root carrying the mode, application and final value, using
                // the same attribute names the constructor reads.
                xmlDoc.LoadXml("<ERCalculate/>");
                System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("ERCalculate");
                xmlElement.SetAttribute("ermode", erMode);

                xmlElement.SetAttribute("application", application);
                xmlElement.SetAttribute("ervalue", newERValue.ToString());

                res.SpecificData = xmlDoc.InnerXml;
            }
            else
                res.ErrInfo = new CsrErrorInfo(this.commStatus.ToString(), lastError);
        }

        /// <summary>
        /// This writes newERValue only after the job succeeded, and marks the variable as
        /// changed offline. After a failure the stored variable is left as it was.
        /// </summary>
        public override InstanceVariables GetVariables()
        {
            if (state != States.doneOK)
                return devData;
            // "interface" writes ERValue and any other application writes EndOfProbeErConfig_Er,
            // matching the parameter set chosen in doJob.
            if (application == "interface")
            {
                devData.GetVariable("ERValue").ValueDbl = newERValue;
                devData.GetVariable("ERValue").SetOfflineChanged();
            }
            else
            {
                devData.GetVariable("EndOfProbeErConfig_Er").ValueDbl = newERValue;
                devData.GetVariable("EndOfProbeErConfig_Er").SetOfflineChanged();
            }
            return devData;
        }

        /// <summary>
        /// Returns true in every state, including after a failure, when GetVariables leaves the
        /// data untouched.
        /// </summary>
        public override bool VariablesChanged
        {
            get
            {
                return true;
            }
        }
    }
}
