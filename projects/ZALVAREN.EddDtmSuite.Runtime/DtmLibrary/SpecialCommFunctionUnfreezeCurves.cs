/*
 * Runs a small state machine, moved forward by repeated DoJob calls, that builds one download
 * packet and waits for it to finish. The first call fills the packet with the echo curve range
 * limits from devData and "1" values for objects 7, 8, 1 and 6, plus one value for object 0, and
 * then moves to waiting. Later calls poll the packet. A comm status of zero marks success, and any
 * other status goes through setError. Cancel only releases the packet.
 */
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using System.Xml.Serialization;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionUnfreezeCurves : SpecialCommFunctions
    {
        private enum States
        {
            downloadStep1,
            downloadStep1Wait,
            done
        };

        /// <summary>
        /// Starts at downloadStep1 and only moves forward, to downloadStep1Wait and then done.
        /// </summary>
        private SpecialCommFunctionUnfreezeCurves.States state;
        /// <summary>
        /// Source of the EchoCurveRangeLimitStart and EchoCurveRangeLimitEnd values that are
        /// written to every curve object.
        /// </summary>
        private InstanceVariables devData;
        private Parameters parList;
        private Transactions transactionsList;

        public SpecialCommFunctionUnfreezeCurves(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, InstanceVariables devData, Parameters parList, Transactions transactionsList)
            :
            base(commServer, context, operation)
        {
            state = States.downloadStep1;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
        }


        public override void DoJob()
        {
            // These go into the index strings; for example, objectIndex 7 with echoCurveRequest 3
            // gives "7,3".
            const int measurementRequest = 0;
            const int echoCurveRequest = 3;

            switch (state)
            {
                #region downloadStep1
                        case States.downloadStep1:

                        // Each object block uses its own group of slot numbers, 0-3, 10-13, 20-23,
                        // 30-33 and then 40, and each SetData slot must match the AddParameter
                        // slot it fills. With objectIndex 7 the first two index strings are
                        // "7,0,45" and "7,1,45".
                        int objectIndex = 0x07;// Nr. 7 Demo.PvModeResponse
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameter(0, 0x34, true, CommJob.IndexBytes(objectIndex + ",0,45"));
                        comm.AddParameter(1, 0x34, true, CommJob.IndexBytes(objectIndex + ",1,45"));
                        comm.SetData(0, devData.GetVariable("EchoCurveRangeLimitStart").ValueStr);
                        comm.SetData(1, devData.GetVariable("EchoCurveRangeLimitEnd").ValueStr);

                        // Slots 2 and 3 share the index "7,3" and differ only in the second
                        // argument, 0x33 against 0x35, and both get "1".
                        comm.AddParameter(2, 0x33, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(2, "1");
                        comm.AddParameter(3, 0x35, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(3, "1");


                        // The object 8 block repeats the four-slot pattern at slots 10 to 13. If
                        // slots are renumbered, AddParameter and SetData must stay in step.
                        objectIndex = 0x08;// Nr. 8 Demo.PvModeSimulation
                        comm.AddParameter(10, 0x34, true, CommJob.IndexBytes(objectIndex + ",0,45"));
                        comm.AddParameter(11, 0x34, true, CommJob.IndexBytes(objectIndex + ",1,45"));
                        comm.SetData(10, devData.GetVariable("EchoCurveRangeLimitStart").ValueStr);
                        comm.SetData(11, devData.GetVariable("EchoCurveRangeLimitEnd").ValueStr);

                        comm.AddParameter(12, 0x33, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(12, "1");
                        comm.AddParameter(13, 0x35, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(13, "1");

                        objectIndex = 0x01;// Nr. 1 Demo.EchoCurveRawData
                        comm.AddParameter(20, 0x34, true, CommJob.IndexBytes(objectIndex + ",0,45"));
                        comm.AddParameter(21, 0x34, true, CommJob.IndexBytes(objectIndex + ",1,45"));
                        comm.SetData(20, devData.GetVariable("EchoCurveRangeLimitStart").ValueStr);
                        comm.SetData(21, devData.GetVariable("EchoCurveRangeLimitEnd").ValueStr);
                        comm.AddParameter(22, 0x33, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(22, "1");
                        comm.AddParameter(23, 0x35, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(23, "1");
                        
                        objectIndex = 0x06;// Nr. 6 Demo.EchoCurveCompactData
                        comm.AddParameter(30, 0x34, true, CommJob.IndexBytes(objectIndex + ",0,45"));
                        comm.AddParameter(31, 0x34, true, CommJob.IndexBytes(objectIndex + ",1,45"));
                        comm.SetData(30, devData.GetVariable("EchoCurveRangeLimitStart").ValueStr);
                        comm.SetData(31, devData.GetVariable("EchoCurveRangeLimitEnd").ValueStr);
                        comm.AddParameter(32, 0x33, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(32, "1");
                        comm.AddParameter(33, 0x35, true, CommJob.IndexBytes(objectIndex+","+echoCurveRequest));
                        comm.SetData(33, "1");

                        // Object 0 gets only one parameter, at slot 40, with the index "0,0" built
                        // from measurementRequest.
                        objectIndex = 0x00;// Nr. 0 Demo.PvModeMeasurement
                        comm.AddParameter(40, 0x35, true, CommJob.IndexBytes(objectIndex+","+measurementRequest));
                        comm.SetData(40, "1");

                        // The state changes without any check, so the next DoJob call goes
                        // straight to polling the packet.
                        state = States.downloadStep1Wait;
                        break;

                        case States.downloadStep1Wait:

                        progress = comm.GetProgress();
                        // success is set only when PollAsync reports completion with comm status 0.
                        // This state has no timeout.
                        if (comm.PollAsync() == true)
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == 0)
                            {
                                // On success commFunctionState is left alone until the next DoJob
                                // call reaches the done case.
                                state = States.done;
                                this.success = true;
                            }
                            else
                                setError();
                        }
                        break;
                    #endregion

                #region done
                        case States.done:
                        // Reached one call after success. The error path sets this state itself.
                        commFunctionState = CommJob.JobStates.done;
                        break;
                #endregion
            }
        }

        /// <summary>
        /// Ends the job at once. errorMessage is "E", then the comm status, a newline and the error
        /// text; status 5, for example, gives "E5" followed by a line with the text.
        /// </summary>
        void setError()
        {
            state = States.done;
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            commFunctionState = CommJob.JobStates.done;
        }

        public override void Cancel()
        {
                // Only the packet is released; state, success and commFunctionState keep their
                // values.
                if (this.comm != null) comm.Release();
        }

    } //class
}//namespace
