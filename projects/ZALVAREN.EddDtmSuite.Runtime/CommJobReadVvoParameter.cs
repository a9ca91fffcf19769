/*
 * Three job classes each run one parameter transfer over the VVO packet interface as a small state
 * machine that advances one step per doJob call. Each constructor parses the job's XML
 * SpecificData into addressing fields. The first doJob call builds a CommPacket and sets waiting.
 * Later calls poll that packet until it finishes, then record status, error text and data, release
 * the packet and set jobDone. GetSpecificData branches on the commStatus left by doJob, so its
 * result only reflects a finished job: success yields data, a VVO error code yields the parameter
 * status, and any other failure yields the communication status.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{

    /// <summary>
    /// CommJob class for general communication using VVO interface
    /// </summary>
    public class CommJobReadVvoParameter : CommJob
    {
        /// <summary>
        /// Parameter number, taken from the first ParameterData field; the remaining fields go to
        /// index.
        /// </summary>
        int parameterNr;
        int[] index;
        string data;
        /// <summary>
        /// Last communication status from GetCommStatus; GetSpecificData branches on it.
        /// </summary>
        int commStatus;
        /// <summary>
        /// False until the packet is built; decides whether doJob creates a packet or polls the
        /// existing one.
        /// </summary>
        bool waiting;
        /// <summary>
        /// Set to true in the constructor and passed as the escape flag to AddParameter.
        /// </summary>
        bool escape;
        /// <summary>
        /// True whenever the ArrayLen attribute is non-empty, whatever its value; selects
        /// byte-array reading instead of string reading.
        /// </summary>
        bool isStruct;
        CommPacket comm;
        /// <summary>
        /// Parameter status, stored on success and on a VVO error code; for the latter it is
        /// reported instead of commStatus.
        /// </summary>
        int parameterStatus;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="initData">Initializationdata</param>
        /// <param name="commServer">NetCommWrapper object</param>
        /// <param name="dictionary">TextProvider object</param>
        public CommJobReadVvoParameter(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary) : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.singleVvoParameterUpload;
            escape = true;
            char[] separator = { ';' };
            XmlDocument xDoc;
            string mystr;
            string[] help;
            int i;

            xDoc = new XmlDocument();
            xDoc.LoadXml(initData.SpecificData);
            // ParameterData holds semicolon-separated integers: the parameter number, then zero or
            // more index values. Example: "12;0;3" gives parameterNr 12 and index {0, 3}, while
            // "12" gives an empty index. GetAttribute returns an empty string for a missing
            // attribute, so Int32.Parse then throws FormatException, as it does for any
            // non-numeric field.
            mystr = xDoc.DocumentElement.GetAttribute("ParameterData");
            help = mystr.Split(separator);
            parameterNr = Int32.Parse(help[0]);
            // One slot per field after the number; Split returns at least one element, so the
            // length is never negative.
            index = new int[help.Length - 1];
            for (i = 1; i < help.Length; i++)
            {
                index[i - 1] = Int32.Parse(help[i]);
            }
            if (xDoc.DocumentElement.GetAttribute("ArrayLen") != "")
                isStruct = true;
            else
                isStruct = false;
        }


        /// <summary>
        /// Do one step in the CommJob
        /// </summary>
        protected override void doJob()
        {
            // Cancellation is checked first on every call, so it ends the job even while a packet
            // is in flight.
            if (releaseRequest)
            {
                //The Job was deleted 
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else if (!waiting)
            {
                // First step: build an upload packet for element 1 from the number, escape flag
                // and index; the result is collected on later calls.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameter(1, parameterNr, escape, index);
                waiting = true;
            }
            else
            {
                // The outcome is read only once PollAsync reports true; otherwise this call
                // changes nothing and the next doJob polls again.
                if (comm.PollAsync())
                {
                    commStatus = comm.GetCommStatus();

                    if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                    {
                        if (isStruct)
                        {
                            byte[] b;
                            b = comm.GetDataArray(1);
                            data = "";
                            // Each byte is written in decimal and followed by a space, so {1, 200}
                            // becomes "1 200 " with a trailing space; the write job's Trim and
                            // Split(' ') accept this form.
                            for (int i = 0; i < b.Length; i++)
                                data = data + b[i].ToString() + " ";
                        }
                        else
                            data = comm.GetDataString(1);
                        Success = true;
                        lastError = String.Empty;
                        // The parameter status is kept on success too and is reported as Status by
                        // GetSpecificData.
                        parameterStatus = comm.GetParameterStatus(1);

                    }
                    else
                    {
                        // For the VVOErrorCode state the message is built from the parameter
                        // status, so status 5 gives "E5"; any other failure uses the communication
                        // status instead.
                        if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            lastError = "E" + comm.GetParameterStatus(1).ToString();
                            Success = false;
                            parameterStatus = comm.GetParameterStatus(1);
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString();
                            Success = false;
                        }
                        // A failed job reports no data.
                        data = null;
                    }
                    // The packet is released as soon as the result has been copied out; jobDone
                    // then marks the job finished for the caller.
                    comm.Release();
                    jobDone = true;
                }

            }
        }


        /// <summary>
        /// Release all communication interfaces.
        /// </summary>
        public override void Release()
        {
            // comm is null only if doJob never built a packet, for example when the job was
            // canceled before its first send.
            if (comm != null)
                comm.Release();
        }


        /// <summary>
        /// Gets the CommServiceResult.
        /// </summary>
        /// <param name="res">CommServiceResult object</param>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // Mirrors doJob's three outcomes: on OK the data and parameter status are returned, on
            // VVOErrorCode the error code is the parameter status, and otherwise it is the
            // communication status.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
            {
                CsrSingleParameterUpload spu = new CsrSingleParameterUpload();
                spu.Data = data;
                spu.Status = parameterStatus.ToString();
                res.SpecificData = spu;
            }
            else  if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                res.ErrInfo = new CsrErrorInfo(parameterStatus.ToString(), lastError);
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }
    }


    /// <summary>
    /// CommJob class for general communication using VVO interface
    /// </summary>
    public class CommJobWriteVvoParameter : CommJob
    {
        int parameterNr;
        int[] index;
        /// <summary>
        /// Value to write, from the Content attribute; set to null when the write fails.
        /// </summary>
        string data;
        int commStatus;
        bool waiting;
        bool escape;
        /// <summary>
        /// Byte count for array writes; 0 means the Content string is sent as text with SetData.
        /// </summary>
        int arrayLen;
        CommPacket comm;
        int parameterStatus;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="initData">Initialization data</param>
        /// <param name="commServer">NetCommWrapper object</param>
        /// <param name="dictionary">TextProvider object</param>
        public CommJobWriteVvoParameter(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary) : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.singleVvoParameterDownload;
            escape = true;
            char[] separator = { ';' };
            XmlDocument xDoc;
            string mystr;
            string[] help;
            int i;

            xDoc = new XmlDocument();
            xDoc.LoadXml(initData.SpecificData);
            mystr = xDoc.DocumentElement.GetAttribute("ParameterData");
            help = mystr.Split(separator);
            parameterNr = Int32.Parse(help[0]);
            index = new int[help.Length - 1];
            for (i = 1; i < help.Length; i++)
            {
                index[i - 1] = Int32.Parse(help[i]);
            }


            // ArrayLen is optional, but if present it must parse as an integer. Example:
            // ArrayLen="4" switches doJob to sending four raw bytes.
            arrayLen = 0;
            data = xDoc.DocumentElement.GetAttribute("Content");
            if (xDoc.DocumentElement.GetAttribute("ArrayLen") != "")
                arrayLen = Int32.Parse(xDoc.DocumentElement.GetAttribute("ArrayLen"));
        }


        /// <summary>
        /// Do one step in the CommJob
        /// </summary>
        protected override void doJob()
        {
            if (releaseRequest)
            {
                //The Job was deleted 
                lastError = "Canceled";
                Success = false;
                jobDone = true;

            }
            else if (!waiting)
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameter(1, parameterNr, escape, index);

                if (arrayLen == 0)
                    comm.SetData(1, data);
                else
                {
                    // Content is read as space-separated numbers, parsed by
                    // DtmMethodsBase.IntParse, into exactly arrayLen bytes. Example: arrayLen 4
                    // and Content "10 20 300" give {10, 20, 0, 0}. The value 300 lies outside
                    // 0..255, so its byte keeps the array default 0, and the missing fourth value
                    // is padded with 0. Values beyond arrayLen are ignored.
                    byte[] bdata = new byte[arrayLen];
                    string[] sdata = data.Trim().Split(' ');
                    int i;
                    int help;

                    for (i = 0; i < bdata.Length; i++)
                        if (i < sdata.Length)
                        {
                            help = DtmMethodsBase.IntParse(sdata[i]);
                            if (help >= 0 && help <= 255)
                                bdata[i] = (byte)help;
                        }
                        else
                            bdata[i] = 0;

                    comm.SetDataArray(1, bdata);
                }
                // From here on doJob only polls this packet.
                waiting = true;
            }
            else
            {
                if (comm.PollAsync())
                {
                    commStatus = comm.GetCommStatus();

                    if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                    {
                        // A successful write reads back only the parameter status, not data.
                        parameterStatus = comm.GetParameterStatus(1);
                        Success = true;
                        lastError = String.Empty;

                    }
                    else
                    {

                        if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            parameterStatus = comm.GetParameterStatus(1);
                            lastError = "E" + comm.GetParameterStatus(1).ToString();
                            Success = false;

                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString();
                            Success = false;
                        }
                        data = null;
                    }
                    comm.Release();
                        
                    jobDone = true;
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
            // Uses the single-parameter upload result type, so a successful write reports the
            // Content string it sent together with the parameter status.
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
            {
                CsrSingleParameterUpload spu = new CsrSingleParameterUpload();
                spu.Data = data;
                spu.Status = parameterStatus.ToString();
                res.SpecificData = spu;
            }
            else if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                res.ErrInfo = new CsrErrorInfo(parameterStatus.ToString(), lastError);
            else
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        }
    }


    /// <summary>
    /// CommJob class for general communication using VVO interface
    /// </summary>
    public class CommJobVvo3Parameter : CommJob
    {
        /// <summary>
        /// Only the exact string "up" selects an upload; any other value, including a missing
        /// attribute, selects a download.
        /// </summary>
        string direction;
        int parameterIndex;
        int parameterSubIndex;
        /// <summary>
        /// Bytes to download, decoded from the RequestData hex attribute; empty when that attribute
        /// is missing or empty.
        /// </summary>
        byte[] reqData;
        /// <summary>
        /// Bytes received on a successful transfer; it starts empty so GetSpecificData has a value
        /// even when the job fails.
        /// </summary>
        byte[] respData;
        int commStatus;
        bool waiting;
        CommPacket comm;
        int parameterStatus;
        

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="initData">Initializationdata</param>
        /// <param name="commServer">NetCommWrapper object</param>
        /// <param name="dictionary">TextProvider object</param>
        public CommJobVvo3Parameter(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            XmlDocument xDoc;
            jobType = JobTypes.singleVvo3Parameter;

            xDoc = new XmlDocument();
            xDoc.LoadXml(initData.SpecificData);
            // Index and subindex are not range-checked here; the check runs on the first doJob
            // call, so an out-of-range value fails the job rather than the constructor.
            parameterIndex = DtmMethodsBase.IntParse(xDoc.DocumentElement.GetAttribute("ParameterIndex"));
            parameterSubIndex = DtmMethodsBase.IntParse(xDoc.DocumentElement.GetAttribute("ParameterSubIndex"));
            direction = xDoc.DocumentElement.GetAttribute("Direction");
            if (xDoc.DocumentElement.GetAttribute("RequestData") != "")
                reqData = ByteArray.HexToBytes(xDoc.DocumentElement.GetAttribute("RequestData"));
            else
                reqData = new byte[0];
            respData = new byte[0];
        }


        /// <summary>
        /// Do one step in the CommJob
        /// </summary>
        protected override void doJob()
        {
            if (releaseRequest)
            {
                //The Job was deleted 
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else if (!waiting)
            {
                // The index must fit 16 bits and the subindex 8 bits before the subindex is cast
                // to byte, because the cast would send 256 as 0. A rejected job finishes at once
                // without creating a packet and leaves commStatus unchanged.
                if (parameterIndex < 0 || parameterIndex > 65535 || parameterSubIndex > 255 || parameterSubIndex < 0)
                {
                    lastError = "invalid index";
                    Success = false;
                    jobDone = true;
                }
                else
                {
                    // Both directions address element 1 through AddParameterG3, but only a
                    // download attaches reqData, so RequestData has no effect for "up".
                    if (direction == "up")
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        comm.AddParameterG3(1, parameterIndex, (byte)parameterSubIndex);
                    }
                    else
                    {
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        comm.AddParameterG3(1, parameterIndex, (byte)parameterSubIndex);
                        comm.SetDataArray(1, reqData);
                    }
                    waiting = true;
                }
            }
            else
            {
                if (comm.PollAsync())
                {
                    commStatus = comm.GetCommStatus();
                    if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                    {
                        // The response bytes are read after downloads as well, so respData is
                        // filled in either direction.
                        respData = comm.GetDataArray(1);
                        Success = true;
                        lastError = String.Empty;
                        parameterStatus = comm.GetParameterStatus(1);
                    }
                    else
                    {
                        if (comm.GetCommStatus() == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
                        {
                            lastError = "E" + comm.GetParameterStatus(1).ToString();
                            Success = false;
                            parameterStatus = comm.GetParameterStatus(1);
                        }
                        else
                        {
                            lastError = "E" + comm.GetCommStatus().ToString();
                            Success = false;
                        }
                    }
                    comm.Release();
                    jobDone = true;
                }

            }
        }


        /// <summary>
        /// Release all communication interfaces.
        /// </summary>
        public override void Release()
        {
            if (comm != null)
            {
                comm.Release();
            }
        }


        /// <summary>
        /// Gets the CommServiceResult.
        /// </summary>
        /// <param name="res">CommServiceResult object</param>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            // The result is a serialized <transaction/> element that always carries commStatus,
            // index, subindex and errorMsg. responseData is added only on OK, and parameterStatus
            // only on a VVO error code.
            XmlDocument xDoc;

            xDoc = new XmlDocument();
            xDoc.LoadXml("<transaction/>");

            xDoc.DocumentElement.SetAttribute("commStatus", commStatus.ToString());
            xDoc.DocumentElement.SetAttribute("ParameterIndex", parameterIndex.ToString());
            xDoc.DocumentElement.SetAttribute("ParameterSubIndex", parameterSubIndex.ToString());
            // errorMsg starts empty and is overwritten only for failures other than a VVO error
            // code.
            xDoc.DocumentElement.SetAttribute("errorMsg", "");
            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
            {
                if (respData != null)
                    xDoc.DocumentElement.SetAttribute("responseData", ByteArray.BytesToHex(respData));
                else
                    xDoc.DocumentElement.SetAttribute("responseData", "");
            }
            else if (commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
            {
                // Only this branch also sets ErrInfo; the other failure path reports its error
                // only through the errorMsg attribute.
                res.ErrInfo = new CsrErrorInfo(parameterStatus.ToString(), lastError);
                xDoc.DocumentElement.SetAttribute("parameterStatus", parameterStatus.ToString());
            }
            else
                xDoc.DocumentElement.SetAttribute("errorMsg", dictionary.Text("usr2_sId_3"));


            res.SpecificData= xDoc.OuterXml;
        }

        /// <summary>
        /// Builds a result object if no connection is available
        /// </summary>
        /// <param name="dictionary">Text Provider, DTM Text Dictionary</param>
        /// <returns>CommServiceResult object</returns>
        public static CommServiceResult GetSpecificDataNoConnection(TextProvider dictionary)
        {
            // Static builder for when no connection exists. It produces the same <transaction/>
            // shape with a fixed commStatus of "4" and the dictionary text, marks the result
            // finished and unsuccessful, and needs no job instance.
            CommServiceResult res = new CommServiceResult();
            XmlDocument xDoc;
            xDoc = new XmlDocument();
            xDoc.LoadXml("<transaction/>");
            
            xDoc.DocumentElement.SetAttribute("commStatus", "4");
            xDoc.DocumentElement.SetAttribute("errorMsg", dictionary.Text("usr2_sId_3"));
            
            res.ErrInfo = new CsrErrorInfo("4", dictionary.Text("usr2_sId_3"));
            
            res.Finished = "1";
            res.Success = 0;
            res.SpecificData = xDoc.OuterXml;

            return res;
        }
    }
}
