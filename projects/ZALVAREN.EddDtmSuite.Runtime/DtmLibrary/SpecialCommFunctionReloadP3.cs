/*
 * Reads the ApplicationLocked value from puls devices as a small state machine: the first DoJob
 * call issues a G3 upload only when the context's device type is puls, later calls poll it and
 * copy the returned byte into the ApplicationLocked instance variable, and a call in the done
 * state reports completion. UploadRequired tells a caller in advance whether that upload happens.
 */
using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.CommPacket;
using static ZALVAREN.EddDtmSuite.Runtime.CommJob;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionReloadP3 : SpecialCommFunctions
    {

        /// <summary>
        /// Parameter number used in the G3 upload and in the error text, where ToString yields the
        /// member name ApplicationLocked.
        /// </summary>
        public enum vvo3IndexPuls
        {
            ApplicationLocked = 241
        }
        private enum States
        {
            uploadStep1 = 0,
            uploadStep1Wait,
            done
        };
        private States state;
        private ZalvarenSubDeviceId id;
        private InstanceVariables devData;
                                                                                   
        //######################################################################

        public SpecialCommFunctionReloadP3(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation,
                                           InstanceVariables devData)
            : base(commServer, context, operation)
        {
            this.devData = devData;
            state = States.uploadStep1;
            // The measuring type is fixed at construction from the context's device type id, so
            // DoJob and UploadRequired test the same value.
            id = new ZalvarenSubDeviceId(context.DeviceTypeId);
        }

        //######################################################################

        public override void DoJob()
        {
            switch (state)
            {
                case States.uploadStep1:
                    // State is set to done first so that non-puls devices skip the upload and
                    // finish on the next call.
                    state = States.done;
                    if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameterG3(1, (int)vvo3IndexPuls.ApplicationLocked);
                        state = States.uploadStep1Wait;
                    }
                    break;
                case States.uploadStep1Wait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)  // ignore errors
                        {
                            // The G3 data is read as a struct with one unsigned byte, stored as
                            // its decimal string.
                            VvoStructElement[] dataStruct = new VvoStructElement[] {new VvoStructElement("ApplicationLocked", "UBYTE")};
                            comm.GetDataStructG3(1, ref dataStruct);
                            devData.GetVariable("ApplicationLocked").ValueStr = dataStruct[0].GetDataByte.ToString();
                        }
                        else
                            errorMessage = "E" + comm.GetParameterStatus(1).ToString() + " with VVO3:" + vvo3IndexPuls.ApplicationLocked.ToString();

                        // After a failure the message, such as "E3 with VVO3:ApplicationLocked"
                        // for parameter status 3, is kept, yet the done state still reports
                        // success.
                        state = States.done;
                    }
                    break;
                case States.done:
                    // Reached one call after the upload finishes or is skipped, so the job always
                    // takes at least two DoJob calls.
                    success = true;
                    commFunctionState = JobStates.done;
                    break;
            }

        }

        //######################################################################

        public override void Cancel()
        {
            if (comm != null)
                comm.Release();
        }

        //######################################################################


        public bool UploadRequired()
        {
            // Same puls test that decides in DoJob whether the upload is sent.
            bool result = false;
            if (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                result = true;
            return result;
        }

    }
}

//###############################################################################
