/*
 * Builds an XML verification document of a device's SIL and non-SIL parameters by running two
 * passes of a polled request-and-read exchange, one state step per doJob call. Each pass downloads
 * a verification request, polls the request state until the device reports it ready, uploads the
 * entry count, then uploads every ID, name and value triple in one packet. The SIL pass creates
 * the shared dom with a Verification root, device attributes and a SafeParams section; the NONSIL
 * pass adds a NonSilParams section to that same root, so the SIL pass must run first. Entries are
 * labelled with long texts and enum names from the device's verification texts where a match
 * exists. After the second pass the XML is stored in the SafeParameterization instance variable,
 * which GetSpecificData hands back to the caller.
 */
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using static ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System;
using System.Xml;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Runs as a CommJob of type silDocument; the inherited members commServer, dictionary,
    /// progressData, releaseRequest, jobDone, Success and lastError are read and set by doJob.
    /// </summary>
    public class CommJobSilDocP3: CommJob
    {
        /// <summary>
        /// Values of the State byte read from the VerificationRequestState struct; the byte is cast
        /// straight to this enum, so 0 is RequestInWork, 1 Ready and 2 NotAvailable, and any other
        /// byte is handled like RequestInWork.
        /// </summary>
        private enum EnumVerificationRequestState : int
        {
            RequestInWork,
            Ready,
            NotAvailable
        }

        /// <summary>
        /// Sent as a UBYTE in the Selection field of the request; only AllSilParameter (2) and
        /// AllNonSilParameter (3) are sent, one per pass.
        /// </summary>
        private enum EnumVerificationSelection : int
        {
            ChangedSilParameter,
            ChangedNonSilParameter,
            AllSilParameter,
            AllNonSilParameter,
        }
        /// <summary>
        /// Steps of the job; doJob runs exactly one case per call. The ordinals of request (1) and
        /// loadText (6) double as progress step ids, since (int)state is passed to GetProgressInfo.
        /// </summary>
        private enum States : int
        {
            notStarted,
            request,
            waitRequest,
            waitRequestState,
            loadTextNo,
            waitLoadTextNo,
            loadText,
            waitLoadText,
            writeLoadText,
            doneOK,
            doneError
        }
        
        States state;
        DtmContext context;
        InstanceVariables devData;
        DeviceDescription.Parameters parList;
        Transactions transactionsList;
        /// <summary>
        /// Pass selector, "SIL" for the first pass and "NONSIL" for the second; it picks the
        /// Selection byte, the progress range, the XML section and where writeLoadText goes next.
        /// </summary>
        String uploadParamType = "SIL";

        /// <summary>
        /// Entry count reported by the device for the current pass; it sizes both upload loops and
        /// the XML loop, and zero skips loadText, so the progress division there never sees zero.
        /// </summary>
        Int32 verificationTextCount = 0;
        /// <summary>
        /// Entries parsed so far in the current pass; reset to zero whenever a new count arrives.
        /// </summary>
        Int32 verificationTextNo = 0;
        String verificationLanguage = "";
        String verificationDeviceType = "";
        String verificationSnr = "";
        String verificationAddress = "";
        String verificationTag = "";
        /// <summary>
        /// Derived from the device type ID at start and passed with each struct to Vvo3IndexNo.
        /// </summary>
        String subDeviceTypeId = "";

        /// <summary>
        /// Parallel lists filled per entry in device order; index i in each list belongs to the
        /// same entry, and writeLoadText relies on that pairing.
        /// </summary>
        ArrayList verificationParamId;
        ArrayList verificationName;
        ArrayList verificationValue;

        /// <summary>
        /// Shared by both passes: the SIL pass reloads it with a fresh root, the NONSIL pass
        /// appends to it.
        /// </summary>
        XmlDocument dom = new XmlDocument();

        CommPacket.VvoStructElement[] data;
        /// <summary>
        /// Language for verification long texts and enum names, fixed at construction: German if
        /// the dictionary's locale is German, otherwise English.
        /// </summary>
        enLanguage lan;
        int commStatus;
        CommPacket comm;

        /// <summary>
        /// Stores the collaborators that doJob uses later and puts the job in notStarted; no
        /// communication happens here.
        /// </summary>
        public CommJobSilDocP3(JobRequestData initData,
                               NetCommWrapper commServer,
                              DtmContext context,
                              InstanceVariables devData,
                              ZALVAREN.EddDtmSuite.Runtime.DeviceDescription.Parameters parList,
                              Transactions transactionsList,
                              TextProvider dictionary)
            : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.silDocument;
            state = States.notStarted;
            this.context = context;
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;
            subDeviceTypeId = "";

            if (dictionary.CurrentLanguage.LocaleId == (int)TextProvider.LanguageID.DE)
                lan = enLanguage.DE;
            else
                lan = enLanguage.EN;
        }

        /// <summary>
        /// Called repeatedly; each call either cancels or runs the case for the current state,
        /// which usually moves state on. Wait states return unchanged until PollAsync reports the
        /// packet finished.
        /// </summary>
        protected override void doJob()
        {
            // A cancel request ends the job at once with Success false in any state, without
            // passing through doneError, so progress is not set to 100 here.
            if (releaseRequest)
            {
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
                        
                        // Registers two progress steps under ids 1 and 6, matching the ordinals of
                        // States.request and States.loadText used later as step ids.
                        progressData.AddStep(1, 10, dictionary.Text("author_sId_121203_152247")+ "...");
                        progressData.AddStep(6, 90, dictionary.Text("author_sId_121203_152247") + "...");
                        /*Vorhandenen Subdevice auslesen */
                        ZalvarenSubDeviceId subId = new ZalvarenSubDeviceId(context.DeviceTypeId);
                        subDeviceTypeId = subId.SubId;
                        // Each run starts with the SIL pass.
                        uploadParamType = "SIL"; 
                        state = States.request;
                        break;

                    case States.request:
                        // Progress for the request step is reported only in the SIL pass; the
                        // NONSIL pass keeps the last value until its loadText.
                        if(uploadParamType == "SIL")
                            progress = progressData.GetProgressInfo((int)state, 1, jobType);
                        
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            // Download packet writing the VerificationRequest struct: Selection
                            // asks for all SIL or all non-SIL parameters, VerificationLanguage
                            // asks for German or English by the dictionary's current locale.
                            comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationRequest, subDeviceTypeId));
                            data = new CommPacket.VvoStructElement[2];
                            if (uploadParamType == "SIL")
                                data[0] = new CommPacket.VvoStructElement("Selection",
                                    DeviceDescription.VvoTransaction.VVODataTypes.UBYTE.ToString(), (byte)EnumVerificationSelection.AllSilParameter);
                            else
                                data[0] = new CommPacket.VvoStructElement("Selection",
                                    DeviceDescription.VvoTransaction.VVODataTypes.UBYTE.ToString(), (byte)EnumVerificationSelection.AllNonSilParameter);
                            if (dictionary.CurrentLanguage.LocaleId == (int)TextProvider.LanguageID.DE)
                                data[1] = new CommPacket.VvoStructElement("VerificationLanguage",
                                    DeviceDescription.VvoTransaction.VVODataTypes.UBYTE.ToString(), (byte)(enVVOLanguageCode2.VVO_GERMAN));
                            else
                                data[1] = new CommPacket.VvoStructElement("VerificationLanguage",
                                    DeviceDescription.VvoTransaction.VVODataTypes.UBYTE.ToString(), (byte)(enVVOLanguageCode2.VVO_ENGLISH));
                            comm.SetDataStructG3(1, ref data);
                            state = States.waitRequest;
                        break;

                    // On a successful download, starts an upload of the request state; any other
                    // comm status ends the job with dictionary text "104".
                    case States.waitRequest:
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (Int32) NetCommWrapper.VVOCommState.OK)
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationRequestState, subDeviceTypeId));
                                state = States.waitRequestState;
                            }
                            else
                            {
                                lastError = dictionary.Text("104");
                                state = States.doneError;
                            }
                        }
                        break;

                    case States.waitRequestState:
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                data = new CommPacket.VvoStructElement[1];
                                data[0] = new CommPacket.VvoStructElement("State", "UBYTE");
                                comm.GetDataStructG3(1, ref data);
                                // Ready moves on and NotAvailable fails; RequestInWork or any
                                // other byte re-issues the state upload and stays here, so the job
                                // keeps polling until the device answers Ready or NotAvailable or
                                // communication fails.
                                EnumVerificationRequestState enumState = (EnumVerificationRequestState)data[0].GetDataByte;

                                if (enumState == EnumVerificationRequestState.Ready)
                                {
                                    state = States.loadTextNo; // Request accepted
                                }
                                else if (enumState == EnumVerificationRequestState.NotAvailable)
                                {
                                    lastError = dictionary.Text("104");
                                    state = States.doneError;
                                }
                                else
                                {
                                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                                    comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationRequestState, subDeviceTypeId));
                                    state = States.waitRequestState;
                                }
                            }
                            else
                            {
                                lastError = dictionary.Text("104");
                                state = States.doneError;
                            }
                        }
                        break;

                    // Asks for the number of verification entries the device prepared for this
                    // pass.
                    case States.loadTextNo:
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                            comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VerificationListCount, subDeviceTypeId));
                            state = States.waitLoadTextNo;
                            break;
                    

                    case States.waitLoadTextNo:
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                data = new CommPacket.VvoStructElement[1];
                                data[0] = new CommPacket.VvoStructElement("Count", "UWORD");
                                comm.GetDataStructG3(1, ref data);
                                verificationTextCount = data[0].GetDataByte;
                                // A new count resets the parsed counter and the three lists, so
                                // the NONSIL pass never sees SIL entries.
                                verificationTextNo = 0;
                                state = States.loadText;


                                verificationName = new ArrayList();
                                verificationValue = new ArrayList();
                                verificationParamId = new ArrayList();
                                // With no entries, either pass goes straight to writeLoadText, so
                                // the document and its empty section are still written.
                                if (verificationTextCount == 0)
                                    state = States.writeLoadText;

                            }
                            else
                            {
                                lastError = dictionary.Text("104");
                                state = States.doneError;
                            }
                        }
                        break;

                    case States.loadText:
                        // Progress spans 0 to 0.5 in the SIL pass and 0.5 to 1 in the NONSIL pass.
                        // verificationTextNo is still 0 when this state runs, so with 4 entries
                        // the SIL pass gives 0.5*0/4 = 0 and the NONSIL pass 0.5.
                        double prog = 1;
                        if (uploadParamType == "SIL")
                            prog = 0.5*verificationTextNo / verificationTextCount;
                        else
                            prog = 0.5 + 0.5 * verificationTextNo / verificationTextCount;
                        progress = progressData.GetProgressInfo((int)state, prog, jobType);
                        Int32 indx = 1;
                        /*Alle Texte abfragen */
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                        // All entries go into one upload packet, three parameters each, numbered
                        // from 1: with 2 entries, entry 1 uses 1 to 3 and entry 2 uses 4 to 6.
                        // waitLoadText reads them back with the same layout, so both loops must
                        // change together.
                        for (Int32 j = 1; j <= verificationTextCount; j++)
                        {
                            comm.AddParameterG3(indx, "VerificationParameterID", transactionsList, 1);
                            indx += 1;
                            comm.AddParameterG3(indx, "VerificationName", transactionsList, 1);
                            indx += 1;
                            comm.AddParameterG3(indx, "VerificationValue", transactionsList, 1);
                            indx += 1;

                        }
                        state = States.waitLoadText;
                        break;

                    case States.waitLoadText:
                        if (comm.PollAsync())
                        {
                            commStatus = comm.GetCommStatus();
                            if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                            {
                                // Walks the layout built in loadText: per entry a UWORD ID, then a
                                // 20-character ASCII name, then a 20-character ASCII value, each
                                // kept as a string.
                                indx = 1;
                                for (Int32 j = 1; j <= verificationTextCount; j++)
                                {
                                    data = new CommPacket.VvoStructElement[1];
                                    data[0] = new CommPacket.VvoStructElement("value", "UWORD");
                                    comm.GetDataStructG3(indx, ref data);
                                    String paramId = data[0].Data.ToString();
                                    indx += 1;

                                    data = new CommPacket.VvoStructElement[1];
                                    data[0] = new CommPacket.VvoStructElement("name", "ASCII", "", 20);
                                    comm.GetDataStructG3(indx, ref data);
                                    String name = data[0].Data.ToString();
                                    indx += 1;

                                    data = new CommPacket.VvoStructElement[1];
                                    data[0] = new CommPacket.VvoStructElement("value", "ASCII", "", 20);
                                    comm.GetDataStructG3(indx, ref data);
                                    String value = data[0].Data.ToString();
                                    indx += 1;
                                    
                                    verificationTextNo += 1;
                                    
                                    verificationParamId.Add(paramId);
                                    verificationName.Add(name);
                                    verificationValue.Add(value);                                  
                                }
                                state = States.writeLoadText;
                            }
                            else
                            {
                                lastError = dictionary.Text("104");
                                state = States.doneError;
                            }
                        }
                        break;

                    // Builds or extends the XML for the current pass. The namespace's function set
                    // must be a P3Functions, since the cast throws InvalidCastException otherwise;
                    // its verification texts supply the long texts and enum names.
                    case States.writeLoadText:
                        DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        DtmMethodArgument da = new DtmMethodArgument(devData, context, dictionary);
                        SelectionList selList = functions.SilParameterList(da);
                        VerifyTexte verTextList = ((P3Functions)functions).GetSilText(da);

                        XmlElement permission;
                        // Only the SIL pass creates the document and sets root attributes from the
                        // device variables and context; the NONSIL branch relies on that root
                        // already existing.
                        if (uploadParamType == "SIL")
                        {

                        verificationLanguage = da.Context.LanguageId;
                        verificationDeviceType = devData.GetVariable("DeviceName").ValueStr;
                        // Each ampersand in the vendor address is doubled, so "A&B" is stored as
                        // "A&&B".
                        verificationAddress = context.DtmVendor.Address.Replace("&", "&&");
                        verificationTag = devData.GetVariable("DeviceTag").ValueStr;
                        verificationSnr = devData.GetVariable("Serialnumber").ValueStr;
                        // LoadXml replaces any earlier content of dom, so every SIL pass starts
                        // from an empty Verification element.
                        dom.LoadXml("<Verification/>");
                        
                        dom.DocumentElement.SetAttribute("Language", verificationLanguage);
                        dom.DocumentElement.SetAttribute("Name", verificationDeviceType);
                        dom.DocumentElement.SetAttribute("Tag", verificationTag);
                        dom.DocumentElement.SetAttribute("Snr", verificationSnr);
                        dom.DocumentElement.SetAttribute("LockState", context.OnlineInfo.LockState.ToString());
                        dom.DocumentElement.SetAttribute("Address", verificationAddress);
                        dom.DocumentElement.SetAttribute("TextCountSafeParams", verificationTextCount.ToString());

                        permission = dom.CreateElement("SafeParams");
                        dom.DocumentElement.AppendChild(permission);

                        // Re-selects the section just appended; because the document was freshly
                        // loaded, the path finds that same element.
                        permission = (XmlElement)dom.SelectSingleNode("Verification/SafeParams");
                        }
                        else
                        {
                            // Adds the non-SIL count and section to the root built in the SIL
                            // pass.
                            dom.DocumentElement.SetAttribute("TextCountParams", verificationTextCount.ToString());
                            permission = dom.CreateElement("NonSilParams");
                            dom.DocumentElement.AppendChild(permission);

                            permission = (XmlElement)dom.SelectSingleNode("Verification/NonSilParams");
                        }
                        for (Int32 idx = 0; idx < verificationTextCount; idx++)
                        {
                            // Each entry becomes an element named by its zero-based position
                            // padded to three digits, so position 7 gives Id007 with Id="007";
                            // numbering restarts at Id000 in each section.
                            XmlElement element = dom.CreateElement("Id" + idx.ToString("000"));
                            element.SetAttribute("Id", idx.ToString("000"));
                            String id = verificationParamId[idx].ToString();
                            // If the device's ID is found, ParamId gets its long text in the job
                            // language and Value gets the enum item's name when the parameter has
                            // an EnumId and both the enum and an item matching the raw value
                            // exist; in every other case Value keeps the raw string.
                            VerifyParameter param = verTextList.VerifyParameterList.GetItemByID(id);
                            if (param != null)
                            {
                                String paramId = param.VerifyLongText.GetItemByLanguage(lan).Textvalue;
                                String name = verificationName[idx].ToString();
                                element.SetAttribute("ParamId", paramId);
                                element.SetAttribute("Name", name);
                                if (param.EnumId != "")
                                {
                                    VerifyEnum verEnum1 = verTextList.VerifyEnumsList.GetItemById(param.EnumId);
                                    if (verEnum1 != null)
                                    {
                                        VerifyEnumItem verEnumItem = verEnum1.Items.GetItemById(verificationValue[idx].ToString());
                                        if (verEnumItem != null)
                                            element.SetAttribute("Value", verEnumItem.VerifyEnumName.GetItemByLanguage(lan).Textvalue);
                                        else
                                            element.SetAttribute("Value", verificationValue[idx].ToString());
                                    }
                                    else
                                        element.SetAttribute("Value", verificationValue[idx].ToString());
                                }
                                else
                                    element.SetAttribute("Value", verificationValue[idx].ToString());
                            }
                            else
                            {
                                // Unknown IDs keep all three raw strings as the device sent them.
                                element.SetAttribute("ParamId", verificationParamId[idx].ToString());
                                element.SetAttribute("Name", verificationName[idx].ToString());
                                element.SetAttribute("Value", verificationValue[idx].ToString());
                            }
                            
                            permission.AppendChild(element);

                        }
                        // After the SIL pass the job restarts at request for the non-SIL pass;
                        // after the NONSIL pass the finished XML is stored and the job succeeds.
                        if (uploadParamType == "SIL")
                        {
                            uploadParamType = "NONSIL";
                            state = States.request;
                            }
                        else
                        {
                            // GetSpecificData reads the finished XML back from this variable.
                            devData.GetVariable("SafeParameterization").ValueStr = dom.InnerXml;
                            devData.GetVariable("SafeParameterization").Status =  InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        state = States.doneOK;
                        }
                        break;

                    
                    // Terminal states set jobDone on the call after they were entered, so an error
                    // found in a wait step is reported one doJob call later.
                    case States.doneError:
                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = false;
                        jobDone = true;
                        break;

                    case States.doneOK:
                        progress = new ProgressInfo(jobType, "", 100, false);
                        Success = true;
                        jobDone = true;
                        break;

                   
                }
            }
        }
        
        /// <summary>
        /// Releases the packet in use, if any; comm holds only the latest packet, since each step
        /// replaces it.
        /// </summary>
        public override void Release()
        {
            // release the communication
            if (comm != null) comm.Release();
        }
        
        /// <summary>
        /// Returns the SafeParameterization text in both outcomes; on failure it is whatever the
        /// variable already held, as this job writes it only on success, together with the last
        /// comm status and error text.
        /// </summary>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            if (Success)
            {
                res.SpecificData = devData.GetVariable("SafeParameterization").ValueStr;
                res.Success = (int)CommServiceResult.Results.Success;
            }
            else
            {
                res.SpecificData = devData.GetVariable("SafeParameterization").ValueStr;
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
                res.Success = (int)CommServiceResult.Results.Error;
            }
        }

        /// <summary>
        /// Gives callers the instance data this job reads and fills.
        /// </summary>
        public override InstanceVariables GetVariables() { return devData; }
    }
}
