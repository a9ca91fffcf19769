/*
 * Reads or writes the string parameters of one device file, chosen by fileNr, through a handle
 * obtained from the device. Construction collects that file's parameters from the device
 * description; DoJob then moves one state per call from getting the handle, through the transfer
 * for the chosen operation, to freeing the handle, and must be called until commFunctionState is
 * done. Each parameter is carried as two segment requests, one at packet index i and one at i plus
 * the parameter count, and an upload joins the two segments into one trimmed string. ParamChanged
 * reports whether any of the file's variables was not fully loaded at construction.
 */
using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class SpecialCommFunctionFileLoader : SpecialCommFunctions
    {
        private enum States
        {
            initGetHandle = 0,
            waitGetHandle,
            initDataUp,
            waitDataUp,
            initDataDn,
            waitDataDn,
            initFreeHandle,
            waitFreeHandle,
            done
        }

        private States state;
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;
        private int fileNr;
        /// <summary>
        /// Handle bytes from the get-handle reply; data requests use only fHandle[0], while the
        /// free request reads fHandle[0] through fHandle[3].
        /// </summary>
        private byte[] fHandle;
        /// <summary>
        /// Holds fileParameter entries in description order; position i sets the packet indexes i
        /// and i plus Count for that parameter.
        /// </summary>
        private ArrayList paramArray;
        /// <summary>
        /// Set once by ParameterList and read through ParamChanged.
        /// </summary>
        private bool paramChanged;

        public SpecialCommFunctionFileLoader(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation,
            InstanceVariables devData, DeviceDescription.Parameters parList, DeviceDescription.Transactions transactionsList, int fileNr)
            : base(commServer, context, operation)
        {
            this.state = States.initGetHandle;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.fileNr = fileNr;
            // Has to run here, because every data state iterates paramArray.
            this.ParameterList();
        }

        public override void DoJob()
        {
            switch (state)
            {
                // The handle request uses parameter index 1, and waitGetHandle reads the reply
                // from the same index.
                case States.initGetHandle:
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // The last index byte chooses the handle mode: 0 when upload reads from
                    // the device, 1 when writing to it. The free request later uses 2.
                    if (this.operation == CommFunctionOperations.upload)
                        this.comm.AddParameter(1, 166, true, CommJob.IndexBytes(this.fileNr.ToString() + ",255,0"));
                    else
                        this.comm.AddParameter(1, 166, true, CommJob.IndexBytes(this.fileNr.ToString() + ",255,1"));
                    this.state = States.waitGetHandle;
                    break;

                case States.waitGetHandle:
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        // A non-zero status ends the job through setError.
                        if (this.commStatus == 0)   //communication ok
                        {
                            this.fHandle = new byte[4];
                            this.fHandle = this.comm.GetDataArray(1);
                            // Any operation other than upload takes the download branch.
                            if (this.operation == CommFunctionOperations.upload)
                                this.state = States.initDataUp;
                            else
                                this.state = States.initDataDn;
                        }
                        else
                            this.setError();
                    }
                    break;

                // The request is rebuilt from scratch on each entry, so re-entering after 0x90
                // asks for every parameter again, not only the one that returned it.
                case States.initDataUp:
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    for (int i = 0; i <= this.paramArray.Count - 1; i++)
                    {
                        fileParameter fp = this.paramArray[i] as fileParameter;
                        if (fileNr == 3) //fileNr == 3 are ManufacturerInfo and UserInfo parameters
                        {
                            // The two segment requests differ only in the second index byte, 32 or
                            // 33; the third byte is 3 for file 3 and 1 otherwise, and the fourth
                            // is the FileIndex. Example: handle byte 5 and FileIndex 2 in file 1
                            // give "5,32,1,2,0" and "5,33,1,2,0".
                            this.comm.AddParameter(i, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",32,3," + fp.nr.ToString() + ",0"));
                            this.comm.AddParameter(i + this.paramArray.Count, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",33,3," + fp.nr.ToString() + ",0"));
                        }
                        else
                        {
                            this.comm.AddParameter(i, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",32,1," + fp.nr.ToString() + ",0"));
                            this.comm.AddParameter(i + this.paramArray.Count, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",33,1," + fp.nr.ToString() + ",0"));
                        }
                    }
                    this.state = States.waitDataUp;
                    break;

                case States.waitDataUp:
                    this.progress = this.comm.GetProgress();
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        // Packet statuses 0 and 1 both count as a completed exchange; each
                        // parameter's own status is judged below.
                        if (this.commStatus <= 1)   //communication was ok
                        {
                            for (int i = 0; i <= this.paramArray.Count - 1; i++)
                            {
                                fileParameter fp = this.paramArray[i] as fileParameter;
                                // Parameters without an instance variable are skipped but still
                                // occupy their packet indexes.
                                if (this.devData.GetVariable(fp.name) != null)
                                {
                                    // continue inside this switch moves on to the next parameter
                                    // of the for loop.
                                    switch (comm.GetParameterStatus(i))
                                    {
                                        // Status 0x90 sends the job back to initDataUp, and the
                                        // state stays there after the loop.
                                        case 0x90:
                                            this.state = States.initDataUp;
                                            continue;
                                        // 0x84 is stored as an empty value that is still marked
                                        // fully loaded.
                                        case 0x84:
                                            devData.GetVariable(fp.name).ValueStr = "";
                                            devData.GetVariable(fp.name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                            continue;
                                        case 0x00: //first segment was okay
                                            // The second segment is appended only when its own
                                            // status is 0; otherwise the first segment alone is
                                            // stored. Example: "ABC" and "DEF  " become "ABCDEF"
                                            // after Trim.
                                            string s = "";
                                            byte[] b = this.comm.GetDataArray(i);
                                            if (b != null)
                                                s = ByteArray.ByteArrayToAscii(this.comm.GetDataArray(i));
                                            if (this.comm.GetParameterStatus(i + this.paramArray.Count) == 0x00)
                                            {   //second segment was okay
                                                b = this.comm.GetDataArray(i + this.paramArray.Count);
                                                if (b != null)
                                                    s = s + ByteArray.ByteArrayToAscii(this.comm.GetDataArray(i + this.paramArray.Count));
                                            }
                                            devData.GetVariable(fp.name).ValueStr = s.Trim();
                                            devData.GetVariable(fp.name).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                            devData.GetVariable(fp.name).ParameterStatus = 0;
                                            continue;
                                        // Any other status is kept in ParameterStatus and the
                                        // variable falls back to an empty defaultData value; the
                                        // job still goes on and can end with success.
                                        default:
                                            this.devData.GetVariable(fp.name).ParameterStatus = this.comm.GetParameterStatus(i);
                                            this.devData.GetVariable(fp.name).ValueStr = "";
                                            this.devData.GetVariable(fp.name).Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                                            continue;
                                    }
                                }
                            }
                            if (this.state != States.initDataUp)
                                this.state = States.initFreeHandle; //free the handle
                        }
                        else
                            this.setError();
                    }
                    break;

                // Values are read from devData again on each entry, so a repeat after 0x90 sends
                // the current values.
                case States.initDataDn:
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                    for (int i = 0; i <= this.paramArray.Count - 1; i++)
                    {
                        fileParameter fp = this.paramArray[i] as fileParameter;
                        if (fileNr == 3) //fileNr == 3 are ManufacturerInfo and UserInfo parameters
                        {
                            this.comm.AddParameter(i, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",32,3," + fp.nr.ToString() + ",0"));
                            this.comm.AddParameter(i + this.paramArray.Count, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",33,3," + fp.nr.ToString() + ",0"));
                        }
                        else
                        {
                            this.comm.AddParameter(i, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",32,1," + fp.nr.ToString() + ",0"));
                            this.comm.AddParameter(i + this.paramArray.Count, 167, true, CommJob.IndexBytes(this.fHandle[0].ToString() + ",33,1," + fp.nr.ToString() + ",0"));
                        }
                        string s = this.devData.Variables[fp.name].ValueStr.Trim();
                        // Values are split at 32 characters: up to 32 go in the first segment with
                        // an empty second one, while longer values send the first 32 characters
                        // first and the rest second. Example: a 40-character value sends 32 and
                        // then 8.
                        if (s.Length <= 32)
                        {
                            byte[] b = ByteArray.AsciiToByteArray(s);    //first 32byte part
                            this.comm.SetDataArray(i, b);
                            b = ByteArray.AsciiToByteArray("");                       //second 32byte part is empty
                            this.comm.SetDataArray(i + this.paramArray.Count, b);
                        }
                        else
                        {
                            byte[] b = ByteArray.AsciiToByteArray(s.Substring(0, 32));    //first 32byte part
                            this.comm.SetDataArray(i, b);
                            b = ByteArray.AsciiToByteArray(s.Substring(32));              //second 32byte part
                            this.comm.SetDataArray(i + this.paramArray.Count, b);
                        }
                    }
                    this.state = States.waitDataDn;
                    break;

                case States.waitDataDn:
                    this.progress = this.comm.GetProgress();
                    if (this.comm.PollAsync())
                    {
                        this.commStatus = comm.GetCommStatus();
                        if (this.commStatus <= 1)   //communication was ok
                        {
                            // Unlike the upload, the first 0x90 in either segment stops the check
                            // and repeats the whole download, and any other non-zero segment
                            // status fails the job at once.
                            for (int i = 0; i <= this.paramArray.Count - 1; i++)
                            {
                                fileParameter fp = this.paramArray[i] as fileParameter;
                                if (this.devData.GetVariable(fp.name) != null)
                                    if ((this.comm.GetParameterStatus(i) == 0x90) || (this.comm.GetParameterStatus(i + this.paramArray.Count) == 0x90))
                                    {
                                        this.state = States.initDataDn;
                                        // This break leaves only the for loop; the state check
                                        // below then keeps initDataDn.
                                        break;
                                    }
                                    else if ((this.comm.GetParameterStatus(i) != 0) || (this.comm.GetParameterStatus(i + this.paramArray.Count) != 0))
                                    {
                                        this.setError();
                                        // return skips the state update below, so the done state
                                        // set by setError stays in place.
                                        return;
                                    }
                            }
                            if (this.state != States.initDataDn)
                                this.state = States.initFreeHandle; //free the handle
                        }
                        else
                            this.setError();
                    }
                    break;

                // Writes all four handle bytes, as strings, into struct elements 0 to 3 of
                // parameter index 1.
                case States.initFreeHandle:
                    this.comm = this.commServer.NewCommPacket(NetCommWrapper.Command.download);
                    this.comm.AddParameter(1, 166, true, CommJob.IndexBytes(this.fileNr.ToString() + ",255,2"));
                    this.comm.SetStructData(1, 0, this.fHandle[0].ToString());
                    this.comm.SetStructData(1, 1, this.fHandle[1].ToString());
                    this.comm.SetStructData(1, 2, this.fHandle[2].ToString());
                    this.comm.SetStructData(1, 3, this.fHandle[3].ToString());
                    this.state = States.waitFreeHandle;
                    break;

                case States.waitFreeHandle:
                    // The reply status of the free request is not checked; once the packet
                    // completes, the job goes to done and reports success.
                    if (this.comm.PollAsync())
                        this.state = States.done;
                    break;

                case States.done:
                    this.success = true;
                    this.commFunctionState = CommJob.JobStates.done;
                    break;
            }
        }

        /// <summary>
        /// Selects each description parameter whose FileNo property equals fileNr, keeping
        /// description order, and sets paramChanged if any selected parameter's variable is not in
        /// allDataLoaded status.
        /// </summary>
        private void ParameterList()
        {
            this.paramChanged = false;
            this.paramArray = new ArrayList();
            foreach (Parameter param in parList.Items)
            {
                int io_nr = (int)param.GetPropertyValue("FileNo", 0);
                if (io_nr == this.fileNr)
                {
                    fileParameter fp = new fileParameter();
                    fp.name = param.Name;
                    fp.nr = (int)param.GetPropertyValue("FileIndex", 0);
                    this.paramArray.Add(fp);
                    if (this.devData.GetVariable(param.Name).Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                        paramChanged = true;
                }
            }
        }

        /// <summary>
        /// Reflects the variables' status at construction only; DoJob does not update it.
        /// </summary>
        public bool ParamChanged()
        {
            return this.paramChanged;
        }

        public override void Cancel()
        {
            // Releases only the packet in flight; the handle is not freed here.
            if (this.comm != null)
                this.comm.Release();
        }

        /// <summary>
        /// Used by both branches, so a download segment error also ends here with the packet status
        /// in the message rather than the parameter status.
        /// </summary>
        private void setError()
        {
            this.state = States.done;
            this.errorMessage = "E" + this.comm.GetCommStatus().ToString() + "\n" + this.comm.GetErrorText();
            this.success = false;
            this.commFunctionState = CommJob.JobStates.done;
        }

        /// <summary>
        /// name is the description parameter name, also used to find the instance variable; nr is
        /// its FileIndex, the fourth index byte of both segment requests.
        /// </summary>
        private class fileParameter
        {
            public string name;
            public int nr;
        }
    }
}
