/*
 * Reads a file's text from the device by first selecting the file, then reading it chunk by chunk
 * until an empty string comes back. The first doJob call downloads the file number from
 * SpecificData to parameter 20 with index 100. Once that succeeds, each loadNext step releases the
 * previous packet and uploads parameter 48 with index 100,0,1,1, appending each non-empty chunk to
 * fileText. GetSpecificData returns the joined text when the last status was OK, and otherwise an
 * error carrying that status.
 */
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// CommJob class for uploading a met file
    /// </summary>
    public class CommJobUploadMetFile : CommJob
    {
        /// <summary>
        /// The ordinals serve as progress step ids: waitInit (1) and waitingText (3) match the
        /// steps added with ids 1 and 3.
        /// </summary>
        private enum States
        {
            notStarted,
            waitInit,
            loadNext,
            waitingText,
            doneOK,
            doneError
        }

        private States state;
        private int commStatus;
        private CommPacket comm;
        private string fileText;
        /// <summary>
        /// File number sent as a string, taken unchanged from the job's SpecificData.
        /// </summary>
        private string fileNumber;
        /// <summary>
        /// Cycling progress for the open-ended chunk loop. It rises by 0.1 per chunk and resets to
        /// 0 on the tenth, because ten additions of 0.1 sum to just under 1.0 but above 0.99. The
        /// values therefore run 0.1 to 0.9 and start over.
        /// </summary>
        private double progressCount;

        /// <summary>
        /// CommJobUploadMetFile constructor
        /// </summary>
        /// <param name="initData">Init data</param>
        /// <param name="commServer">NetCommWrapper object</param>
        /// <param name="dictionary">TextProvider object</param>
        public CommJobUploadMetFile(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.fileUpload;
            state = States.notStarted;
            fileNumber = initData.SpecificData.ToString();
        }


        /// <summary>
        /// Do one step in the CommJob
        /// </summary>
        protected override void doJob()
        {
            if (releaseRequest)
            {
                //The Job was deleted 
                state = States.doneError;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else
            {
                switch (state)
                {
                    case States.notStarted:
                        Success = true;
                        fileText = "";
                        progressData.StartPerc = 0;
                        progressData.EndPerc = 100;
                        progressData.AddStep(1, 5, dictionary.Text("103"));
                        // Step 1 gives the file selection 5 percent and step 3 gives the chunk
                        // reading 95 percent; both show the same dictionary text.
                        progressData.AddStep(3, 95, dictionary.Text("103"));

                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameter(1, 20, true, IndexBytes("100"));
                        comm.SetData(1, fileNumber);

                        state = States.waitInit;
                        break;
                    case States.waitInit:
                        progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            // A failed selection goes to doneError without reading any chunk.
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                                state = States.loadNext;
                            else
                            {
                                state = States.doneError;
                            }
                        }
                        break;
                    case States.loadNext:
                        // The previous packet is released before each new upload, so only one
                        // packet is held at a time; the first release here frees the selection
                        // packet.
                        comm.Release();
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameter(1, 48, true, IndexBytes("100,0,1,1"));
                        progressCount += 0.1;
                        if (progressCount >= 0.99)
                            progressCount = 0;
                        state = States.waitingText;
                        break;
                    case States.waitingText:
                        progress = progressData.GetProgressInfo((int)state, progressCount, jobType);
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus != (int)NetCommWrapper.VVOCommState.OK)
                                state = States.doneError;
                            else
                            {
                                string dataText = comm.GetDataString(1);
                                // An empty chunk marks the end of the file, and each non-empty
                                // chunk is appended and followed by another read. The number of
                                // reads is therefore the number of chunks plus one.
                                if (dataText == "")
                                    state = States.doneOK;
                                else
                                {
                                    fileText += dataText;
                                    state = States.loadNext;
                                }
                            }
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
                }
            }
        }


        /// <summary>
        /// Release all communication interfaces.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
                comm.Release();
        }


        /// <summary>
        /// Gets the CommServiceResult.
        /// </summary>
        /// <param name="res">CommServiceResult object</param>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // The text is returned only when the final status is OK; after a failure mid-file, the
            // chunks already read are not returned.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                res.SpecificData = fileText;
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }
    }
}
