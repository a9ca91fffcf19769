/*
 * Walks the blocks of type "TB" and, for each one whose TrendActive is 1 and TrendSourceType is
 * 255, sends a fixed sequence of four downloads before moving to the next block. DoJob advances
 * one state per call and must be called until commFunctionState is done, with kurveNr carrying the
 * current block number between calls. Each wait state polls the packet built by the step before
 * it, then builds the next one, and a non-zero status ends the job through setError.
 */
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionCheckTBSourceType : SpecialCommFunctions
    {
        private enum States
        {
            initCheckTB = 0,
            waitCheckTB,
            waitSourceType,
            waitTrendActionStart,
            waitTrendActionEnd,
            waitTrendActionActivate,
            done
        }

        private States state;
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;
        /// <summary>
        /// Block number where the next scan starts; begins at 0 and goes up by one after each
        /// finished sequence.
        /// </summary>
        private int kurveNr;
        /// <summary>
        /// Passed with the block number to GetVariable to address per-block variables.
        /// </summary>
        private string blockType;

        public SpecialCommFunctionCheckTBSourceType(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation,
            InstanceVariables devData, DeviceDescription.Parameters parList, DeviceDescription.Transactions transactionsList) 
            : base(commServer, context, operation)
        {
            this.state = States.initCheckTB;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.kurveNr = 0;
            this.blockType = "TB";
        }

        public override void DoJob()
        {
            switch (state)
            {
                // The scan resumes at kurveNr, so blocks already handled are not checked again.
                // Example: with MaxTbCount 4 and only block 2 matching, the first call starts the
                // sequence for block 2, then kurveNr becomes 3, the next scan checks only block 3,
                // finds nothing and moves to done.
                case States.initCheckTB:
                    int i;
                    for (i = this.kurveNr; i < this.devData.GetVariable("MaxTbCount").ValueInt; i++)
                    {
                        if ((this.devData.GetVariable("TrendActive", this.blockType, i).ValueInt == 1)
                            && (this.devData.GetVariable("TrendSourceType", this.blockType, i).ValueInt == 255))
                        {//kurve ist aktiv, aber hat noch kein Quelltyp => aufbereiten
                            this.kurveNr = i;    //trendnr
                            this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                            this.comm.AddParameter(0, 131, true, CommJob.IndexBytes("0," + this.kurveNr + ",1"));
                            this.comm.SetData(0, 2);
                            this.state = States.waitSourceType;
                            // This break leaves only the for loop; i then stays below MaxTbCount,
                            // so the check below keeps waitSourceType.
                            break;
                        }
                    }
                    // i reaches MaxTbCount only when no block from kurveNr onward matched; with
                    // MaxTbCount 0 this holds at once and the job ends with success.
                    if (i >= this.devData.GetVariable("MaxTbCount").ValueInt)
                        this.state = States.done;
                    break;

                case States.waitSourceType:
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        if (this.commStatus == 0)
                        {
                            this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                            // The three parameter-135 writes keep a fixed order: 1 then 0 at
                            // sub-index 0, then 0 at sub-index 1, each sent only after the
                            // previous write completed with status 0.
                            this.comm.AddParameter(0, 135, true, CommJob.IndexBytes(this.kurveNr + ",0"));
                            this.comm.SetData(0, 1);
                            this.state = States.waitTrendActionStart;
                        }
                        else
                            this.setError();
                    }
                    break;

                case States.waitTrendActionStart:
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        if (this.commStatus == 0)
                        {
                            this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                            this.comm.AddParameter(0, 135, true, CommJob.IndexBytes(this.kurveNr + ",0"));
                            this.comm.SetData(0, 0);
                            this.state = States.waitTrendActionEnd;
                        }
                        else
                            this.setError();
                    }
                    break;

                case States.waitTrendActionEnd:
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        if (this.commStatus == 0)
                        {
                            this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                            this.comm.AddParameter(0, 135, true, CommJob.IndexBytes(this.kurveNr + ",1"));
                            this.comm.SetData(0, 0);
                            this.state = States.waitTrendActionActivate;
                        }
                        else
                            this.setError();
                    }
                    break;

                case States.waitTrendActionActivate:
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        if (this.commStatus == 0)
                        {
                            // After the last block the job goes straight to done instead of
                            // rescanning.
                            this.kurveNr++;
                            if (this.kurveNr < this.devData.GetVariable("MaxTbCount").ValueInt)
                                this.state = States.initCheckTB;
                            else
                                this.state = States.done;
                        }
                        else
                            this.setError();
                    }
                    break;

                // Success is reported even when no block needed any work.
                case States.done:
                    this.success = true;
                    this.commFunctionState = CommJob.JobStates.done;
                    break;
            }
        }

        public override void Cancel()
        {
            // Releases only the packet in flight; kurveNr and state are left as they are.
            if (this.comm != null)
                this.comm.Release();           
        }

        /// <summary>
        /// Message is "E", the packet status, a newline and the packet's error text;
        /// commFunctionState is set here so the job ends without another DoJob call.
        /// </summary>
        private void setError()
        {
            this.state = States.done;
            this.errorMessage = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
            this.success = false;
            this.commFunctionState = CommJob.JobStates.done;
        }
    }
}
