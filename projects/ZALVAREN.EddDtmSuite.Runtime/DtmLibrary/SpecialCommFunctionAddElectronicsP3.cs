/*
 * Reads identification data for an additional electronics module from a P3-platform device and
 * stores it in the instance variables. UploadRequired decides whether the read is wanted. DoJob is
 * then called repeatedly as a two-step state machine: the first call queues three indexed upload
 * requests in one packet, and later calls poll until the packet completes and unpack each answer
 * by the same index. Cancel releases the packet if one was created.
 */
using System;
using System.Collections;
using static ZALVAREN.EddDtmSuite.Runtime.CommPacket;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.CommJob;
using ZALVAREN.EddDtmSuite.Runtime.Text;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionAddElectronicsP3 : SpecialCommFunctions
    {
        /// <summary>
        /// States only move forward: uploadStep1 builds the request, uploadStep1Wait polls it, and
        /// done follows as soon as the poll completes, whatever the status.
        /// </summary>
        enum States { uploadStep1, uploadStep1Wait, done } ;

        InstanceVariables devData;
        P3Functions func;
        States state;

        public SpecialCommFunctionAddElectronicsP3(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, InstanceVariables devData)
            : base(commServer, context, operation)
        {
            this.devData = devData;
            // The function set is looked up by the context's namespace and cast to P3Functions, so
            // a set of another type makes the cast throw here at construction.
            func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            state = States.uploadStep1;
        }


        /// <summary>
        /// Returns true only when the additional electronics section is visible for the current
        /// data and, if a page list is given, that list names the electronics type parameter. For
        /// example, a visible section with a list lacking "DeviceConfig_AdditionalElectronicsType"
        /// yields false, while a null list yields true.
        /// </summary>
        public bool UploadRequired(ArrayList pageParameterList)
        {

            DtmMethodArgument arg = new DtmMethodArgument(devData, context, null);
            if (func.AddElectronicsVisible(arg))
            {
                if (pageParameterList != null)			// for DD-Editor
                {
                    if (!pageParameterList.Contains("DeviceConfig_AdditionalElectronicsType"))
                        return false;
                }
                return true;
            }
            else
                return false; // no request


        }


        public override void DoJob()
        {
            switch (state)
            {
                case States.uploadStep1:
                    // Indices 1 to 3 tag the serial number, hardware and software records, and the
                    // wait state reads each result back by the same index, so both places must
                    // stay in step.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO_VEGATOR_ADD_ELECTRONICS_SERIAL_NO, context.DeviceTypeId));
                    comm.AddParameterG3(2, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO_VEGATOR_ADD_ELECTRONICS_HARDWARE_INFO, context.DeviceTypeId));
                    comm.AddParameterG3(3, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO_VEGATOR_ADD_ELECTRONICS_SOFTWARE_INFO, context.DeviceTypeId));
                    state = States.uploadStep1Wait;
                    break;

                case States.uploadStep1Wait:
                    // PollAsync returns false while the transfer runs, so the state stays
                    // unchanged and DoJob must be called again until it returns true.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // A nonzero status skips all unpacking and leaves success unset but still
                        // ends the job, so the variables keep their previous values and status.
                        if (commStatus == 0)
                        {
                           
                            // The element list describes the record layout in order: a 32-bit
                            // serial number followed by two 16-bit values. These are copied into
                            // the variables named by the function set and marked as fully loaded.
                            VvoStructElement[] dataDef = new VvoStructElement[] { new VvoStructElement("sno", "ULONG"), 
                                                                                 new VvoStructElement("variant", "UWORD"),                    
                                                                                 new VvoStructElement("index", "UWORD")};
                            comm.GetDataStructG3(1,ref dataDef);
                            devData.GetVariable(func.GetParNameAddElectronicsSerialNo()).ValueLong = (long)dataDef[0].GetDataUInt32;
                            devData.GetVariable(func.GetParNameAddElectronicsVariant()).ValueInt = (int)dataDef[1].GetDataUInt16;
                            devData.GetVariable(func.GetParNameAddElectronicsVariantIndex()).ValueInt = (int)dataDef[2].GetDataUInt16;
                            devData.GetVariable(func.GetParNameAddElectronicsSerialNo()).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            devData.GetVariable(func.GetParNameAddElectronicsVariant()).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            devData.GetVariable(func.GetParNameAddElectronicsVariantIndex()).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                            
                            dataDef = new VvoStructElement[] { new VvoStructElement("sy", "UBYTE"),                            
                                                               new VvoStructElement("fun", "UBYTE"),
                                                               new VvoStructElement("err", "UBYTE"),
                                                               new VvoStructElement("cu", "UBYTE") };
                            comm.GetDataStructG3(2, ref dataDef);
                            // Four version bytes form the hardware version text, stored under a
                            // fixed variable name rather than one supplied by the function set.
                            DeviceVersionInfo hwVersion = new DeviceVersionInfo(dataDef[0].GetDataByte, dataDef[1].GetDataByte, dataDef[2].GetDataByte, dataDef[3].GetDataByte);
                            devData.GetVariable("AddElectronicsHardwareVersion").ValueStr = hwVersion.ToString();
                            devData.GetVariable("AddElectronicsHardwareVersion").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            
                            dataDef = new VvoStructElement[] { new VvoStructElement("sy", "UBYTE"),                            
                                                               new VvoStructElement("fun", "UBYTE"),
                                                               new VvoStructElement("err", "UBYTE"),
                                                               new VvoStructElement("cu", "UBYTE"),
                                                               new VvoStructElement("build", "UBYTE") };
                            comm.GetDataStructG3(3, ref dataDef);
                            // The software version text is built the same way as the hardware
                            // version, from the first four elements.
                            DeviceVersionInfo swVersion = new DeviceVersionInfo(dataDef[0].GetDataByte, dataDef[1].GetDataByte, dataDef[2].GetDataByte, dataDef[3].GetDataByte);
                            devData.GetVariable("AddElectronicsSoftwareVersion").ValueStr = swVersion.ToString();
                            devData.GetVariable("AddElectronicsSoftwareVersion").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;


                            
                            success = true;
                        }
                        // else no data available
                        state = States.done;
                        // Marks the job finished once any answer has arrived, whether or not data
                        // was stored.
                        commFunctionState = CommJob.JobStates.done;
                    }
                    break;

            }
            return;
        }

        public override void Cancel()
        {
            // comm is only set by the first DoJob call, hence the null check before releasing it.
            if (comm != null) comm.Release();
        }



    }
}
