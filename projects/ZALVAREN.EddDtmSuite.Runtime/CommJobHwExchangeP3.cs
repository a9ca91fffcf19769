/*
 * Runs a device hardware exchange as a state machine: each doJob call performs one state's step
 * and saves the next state in a field, so packets and nested jobs are polled across calls. In read
 * mode the parameter table is loaded from an XML file in the driver folder. The connected device
 * is then identified, its type and electronics variant read, and the matching device node chosen.
 * The node's visible parameters are then read from the device, and order texts from a nested
 * details job are added. In write mode the table arrives as request XML; after the same
 * identification, its Parameter, OrderText and Sequence nodes are written in document order, with
 * nested sequence objects, reconnects and an address change where needed, and then a spare flag is
 * cleared and the identity reread. GetSpecificData returns the resulting table with the identity
 * and a type match check.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.GUI.HwExchange;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using System.Reflection;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Keeps all progress in fields between doJob calls, so each call resumes where the last one
	/// stopped. The comm packet, identJob, detailsLoader and seq are the nested operations that a
	/// state keeps polling until they report completion.
	/// </summary>
	public class CommJobHwExchangeP3 : CommJob
	{
		/// <summary>
		/// Current step of the state machine; its integer value also serves as the progress step id
		/// passed to progressData.
		/// </summary>
		private States state;
		/// <summary>
		/// Chosen once in the constructor from the request data and never changed afterwards; it
		/// splits the flow at checkType into the read or the write branch.
		/// </summary>
		private Modes mode;
		/// <summary>
		/// Status of the last packet whose status was read; it stays 0 until then, and
		/// GetSpecificData uses it to choose between a result and an error.
		/// </summary>
		private int commStatus;
		/// <summary>
		/// The packet currently in flight; each request state replaces it and the matching response
		/// state polls it, and Release acts on whatever it holds last.
		/// </summary>
		private CommPacket comm;

        /// <summary>
        /// UdItem list for the current run: in read mode one item per Parameter node, in write mode
        /// one per Parameter, OrderText or Sequence node, in document order.
        /// </summary>
        ArrayList items;
        
		/// <summary>
		/// Instance variables returned by GetVariables; a bus address change writes the new address
		/// into its TargetAddress variable before the connection is moved.
		/// </summary>
		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;
		private DtmContext context;
        private CommJobDeviceIdent identJob;
        private OnlineDeviceTypeInfo deviceInfo;
        
        private ArrayList changedParameterList;
		/// <summary>
		/// The parameter table: loaded from file in read mode or parsed from the request in write
		/// mode, then narrowed by SelectServiceDtm3DeviceNode; read values and order texts are
		/// written into it, and its OuterXml becomes the result.
		/// </summary>
		private XmlDocument parameterDoc;
		
        /// <summary>
        /// Collects the identity read during identification (type id, bus type, serial number,
        /// electronics variant and so on) and is returned with the result.
        /// </summary>
        private CsrHwExchange.DeviceIdentData deviceIdent;

        /// <summary>
        /// Position in items of the item being written; the request state increments it before use,
        /// so it runs from 0 up to items.Count.
        /// </summary>
        private int itemNo;
        /// <summary>
        /// The sequence currently running in the sequence state; it is replaced for every Sequence
        /// item that produces one.
        /// </summary>
        private sequence seq;
         
        /// <summary>
        /// Attribute name holding the item text in the chosen language; passed into each UdItem so
        /// Text is read from that attribute.
        /// </summary>
        private string textAttr;
        private CommJobDeviceDetailsP3 detailsLoader;
        /// <summary>
        /// Set in baseDataResp only for PULS, FMCW, BAR and FLEX, with BAR mapped to flex; it feeds
        /// the flex flag of the node selection and the order text functions.
        /// </summary>
        private ZalvarenSubDeviceId.MeasuringTypes measType;

		/// <summary>
		/// Takes the shared instance variables, parameter list, transactions and context by
		/// reference; the job keeps them and writes into devData and context during its run.
		/// </summary>
		public CommJobHwExchangeP3( JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary ) : base( initData, commServer, dictionary)
		{
            jobType = JobTypes.hardwareExchangeP3;
            state = States.notStarted;
            deviceIdent = new CsrHwExchange.DeviceIdentData();
            
            items = new ArrayList();

			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
            changedParameterList = new ArrayList();
			parameterDoc = new XmlDocument();
            detailsLoader = null;

            seq = null;
            // Only the exact text read selects reading; any other value is parsed as table XML,
            // and LoadXml throws an XmlException when that text is not well-formed, so no job
            // object results.
            if (initData.SpecificData == "read")
				mode = Modes.uploadTable;
			else
			{
				mode = Modes.downloadTable;
				parameterDoc.LoadXml( initData.SpecificData);
			}
            textAttr = "textEN";
            if(context.LanguageId == "1031")
                textAttr = "textDE";
		}

		/// <summary>
		/// Performs exactly one case of the switch per call; response states return without
		/// changing state until their packet or nested job reports completion, so the caller must
		/// keep calling until jobDone is set.
		/// </summary>
		protected override void doJob()
		{
            // Counter for the read packet's parameter indexes; it is local, so it starts at 0 in
            // the one call that builds the read list.
            int parIdx = 0;
			// A release request ends the job at once in any state, including in the middle of a
			// write.
			if (releaseRequest)
			{
				state = States.doneError;
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}
			// Error paths here only set doneError and return or break; the next call runs the
			// doneError case, which sets Success and jobDone, so finishing always takes one more
			// call.
			switch (state)
			{
				case States.notStarted:
					// Step weights registered here: in read mode 10 for identification and 40 each
					// for the parameter read and the details load, which with the start value of
					// 10 add up to 100; in write mode 10 and 30.
					progressData.StartPerc = 10;
                    progressData.AddStep((int)States.baseDataResp, 10, dictionary.Text("4214"));
					
                    if (mode == Modes.uploadTable)
				    {

						// loadServiceXml shows its own dialog with the file path before returning
						// false; here only the job's error text is set.
						if(!loadServiceXml())
						{
							lastError = dictionary.Text("3341");
							state = States.doneError;
							return;
						}
				        progressData.AddStep((int)States.readStandardParameterResp, 40, dictionary.Text("103"));
				        progressData.AddStep((int)States.loadDeviceDetails, 40, dictionary.Text("103"));
					}
					else
						progressData.AddStep((int)States.writeStandardParameterReq, 30, dictionary.Text("author1_sId_69"));

                    // The wildcard marks every parameter as changed, matching VariablesChanged
                    // always returning true.
                    changedParameterList.Add("*");
                    // The identification job is only created here with empty request data and the
                    // driver's device type id; the next state drives it with DoJob.
                    JobRequestData deviceIdentData = new JobRequestData();
					identJob = new CommJobDeviceIdent(deviceIdentData, commServer, context, dictionary, context.DeviceTypeId);
					
                    state = States.baseDataResp;
					break;
				
				case States.baseDataResp:
				    // The identification step reports a fixed fraction of 1 each call, since the
				    // nested job gives no progress back here.
				    progress = progressData.GetProgressInfo((int)state, 1, jobType);
				    // Called once per doJob call; the nested job keeps its own state, so it
				    // finishes over several calls before JobState becomes done.
				    identJob.DoJob();
                    if(identJob.JobState == JobStates.done)
					{
						if( identJob.Success)
						{
                            deviceInfo = identJob.GetOnlineInfoResult();
                            ZalvarenSubDeviceId v = new ZalvarenSubDeviceId( deviceInfo.SubDeviceType );

                            // hardwareExchangeMeasType reads deviceInfo, which is set just above,
                            // so the order of these two lines matters.
                            deviceIdent.measTypeId = hardwareExchangeMeasType();

                            // The packet is only assembled here and polled in the next state;
                            // parameter 1 is index 1, and parameter 2 is added per type below, for
                            // example index 212 subindex 2 for both FMCW and FLEX. An empty type
                            // id matches no case, so the packet holds only parameter 1 and
                            // measType and FunctionNameSpace keep their earlier values.
                            comm = commServer.NewCommPacket( NetCommWrapper.Command.upload);
                            comm.AddParameterG3(1, 1);
                            // The electronics variant is read at parameter 2 only for types with a
                            // case here; SON, DIF and CAL end in error, and the state set below
                            // does not override that.
                            switch (deviceIdent.measTypeId)
							{
                                case "PULS":
                                    comm.AddParameterG3(2, 233, 2);
                                    measType = ZalvarenSubDeviceId.MeasuringTypes.puls;
                                    // The namespace chosen here decides which P3Functions object
                                    // checkType and addDeviceDetails get from
                                    // GetFunctionsByNamespace.
                                    context.FunctionNameSpace = "P3";
                                    break;
                                case "FMCW":
                                    comm.AddParameterG3(2, 212, 2);
                                    measType = ZalvarenSubDeviceId.MeasuringTypes.fmcw;
                                    context.FunctionNameSpace = "P3FMCW";
                                    break;
								case "SON":
									state = States.doneError;
									break;
                                case "BAR":
                                    comm.AddParameterG3(2, 128, 2);
                                    // BAR shares the flex measuring type, so the flex flag passed
                                    // to SelectServiceDtm3DeviceNode is true for both BAR and
                                    // FLEX.
                                    measType = ZalvarenSubDeviceId.MeasuringTypes.flex;
                                    context.FunctionNameSpace = "P3Bar";
                                    break;
                                case "DIF":
                                    state = States.doneError;
                                    break;
                                case "FLEX":
                                    comm.AddParameterG3(2, 212, 2);
                                    measType = ZalvarenSubDeviceId.MeasuringTypes.flex;
                                    context.FunctionNameSpace = "P3";
                                    break;
                                case "CAL":
                                    state = States.doneError;
                                    break;
                                
							} 
							
							// A doneError set in the switch above is kept, so unsupported
							// types end in error.
							if (state != States.doneError)
							state = States.readElectronicsVariantResp;                            

						}
						else
						{
							// The nested job's error text becomes this job's error text unchanged.
							lastError = identJob.GetLastError();
							state = States.doneError;
						}
					}
					break;
				case States.readElectronicsVariantResp:
					if (comm.PollAsync())
					{
					    // checkType is set before the status is known; the error branch below
					    // overrides it with doneError.
					    state = States.checkType;

						commStatus = comm.GetCommStatus();

						if(commStatus == 0)	// no error
						{ 
						    // The six elements must stay in this order and with these types, since
						    // GetDataStructG3 decodes parameter 1 field by field into them.
						    CommPacket.VvoStructElement[] vve;
                            vve = new CommPacket.VvoStructElement[6];
				            vve[0] = new CommPacket.VvoStructElement("man", "ULONG");
				            vve[1] = new CommPacket.VvoStructElement("typ", "ULONG");
				            vve[2] = new CommPacket.VvoStructElement("bustyp", "UBYTE");
				            vve[3] = new CommPacket.VvoStructElement("messpr", "UBYTE");
				            vve[4] = new CommPacket.VvoStructElement("snr", "ULONG");
                            vve[5] = new CommPacket.VvoStructElement("id", "ULONG");
				            comm.GetDataStructG3(1, ref vve);

                            // Manufacturer and device type are parsed from the decoded values'
                            // text form into integers.
                            deviceIdent.fieldBusManufacturerId = DtmMethodsBase.IntParse( vve[0].Data.ToString());
                            deviceIdent.fieldBusDeviceType = DtmMethodsBase.IntParse(vve[1].Data.ToString());
                            deviceIdent.serialnumber = vve[4].GetDataUInt32;
                            // Takes a byte from the device type field, not from the measuring
                            // principle field.
                            deviceIdent.measTypeNo = vve[1].GetDataByte;

                            deviceIdent.busType = vve[2].GetDataByte;
                            // The sub device type id is kept as text, not parsed.
                            deviceIdent.subDeviceTypeId = vve[5].Data.ToString();

                            // Bus type 1 selects the HART unit table, every other value the PB
                            // table.
                            if( deviceIdent.busType == 1)
                                context.TypeData.UnitTableSelection = "HART";
                            else
                                context.TypeData.UnitTableSelection = "PB";
						    
                            // Parameter 2 is decoded only for the four types that added it to the
                            // packet; for any other type electronicsVariant keeps its previous
                            // value.
                            switch (deviceIdent.measTypeId)
						    {
							    case "BAR":
							    case "FLEX":
							    case "PULS":
							    case "FMCW":
							    {
								CommPacket.VvoStructElement[] vve1;
								    vve1 = new CommPacket.VvoStructElement[1];
								    vve1[0] = new CommPacket.VvoStructElement("data", "UWORD");
								    comm.GetDataStructG3(2, ref vve1);
                                    deviceIdent.electronicsVariant = vve1[0].GetDataUInt16;
								    break;
							    }
							case "SON":
							case "DIF":
							case "CAL":
								break;
						    }
  				        }
				        else
				        {
							// Builds the error as E, the status and a newline before the packet's
							// error text; status 3 gives E3 on the first line.
							lastError =  "E" + comm.GetCommStatus() + "\n" +
								comm.GetErrorText();
                            state = States.doneError;     
				        }
                    }
					break;
				case States.checkType:
                    // Takes the function set registered for the namespace chosen in baseDataResp;
                    // the cast requires that set to be a P3Functions object.
                    P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

                    // Picks the device node matching type, bus, variant and firmware; afterwards
                    // the document is expected to hold exactly the chosen node at the path below.
                    if( ! f.SelectServiceDtm3DeviceNode( deviceIdent.measTypeId, deviceIdent.busType, deviceIdent.electronicsVariant, measType == ZalvarenSubDeviceId.MeasuringTypes.flex, parameterDoc, deviceInfo.FirmwareVersion, context, dictionary))
                    {
                        state = States.doneError;
                        break;
                    }
                    // After a successful selection the chosen device node is the first match of
                    // this path; both branches below work on the Device node's content.
                    XmlElement currentNode = parameterDoc.SelectSingleNode("ServiceDTM3/Devices/Device") as XmlElement;
                    if (mode == Modes.uploadTable)
					{
                        // The read list itself is built in the next state, from the narrowed
                        // document.
                        state = States.readStandardParameterReq;
                        // Attributes already present in the table are kept; only missing ones are
                        // filled from the device.
                        if(currentNode.Attributes.GetNamedItem("fieldbusType") == null)
                            currentNode.SetAttribute("fieldbusType", deviceIdent.busType.ToString());
                        if (currentNode.Attributes.GetNamedItem("electronicsVariant") == null)
                            currentNode.SetAttribute("electronicsVariant", deviceIdent.electronicsVariant.ToString());
					}
					else
					{
						state = States.writeStandardParameterReq;

                        // Only direct children of the Device node are visited; other child names
                        // are skipped.
                        foreach (XmlElement xe in parameterDoc.SelectNodes("ServiceDTM3/Devices/Device/*"))
                        {
                            // Parameters, order texts and sequences are taken in document order,
                            // so sequences run right after the values written before them.
                            if(xe.Name == "Parameter" || xe.Name == "OrderText" || xe.Name == "Sequence")
                            {
                                // Every write item gets CommIdx 1, because AddParameter places
                                // each one as the only parameter in a new packet.
                                UdItem i = new UdItem( 1,xe, textAttr, deviceIdent.busType);
                                if( i.ItemType != ItemTypes.undefined)
                                    items.Add( i);
                            }
                        }
                        // Starts at -1 because the write request state increments before use.
                        itemNo = -1;
					}
					break;
				
				case States.readStandardParameterReq:
					// Only Parameter nodes are read; OrderText and Sequence nodes of the table are
					// not part of the read packet.
					foreach (XmlElement xe in parameterDoc.SelectNodes("ServiceDTM3/Devices/Device/Parameter"))
					{
                        // Item numbers become packet parameter indexes, counting hidden items too,
                        // so they must match the order used in the read packet and in the response
                        // loop.
                        UdItem item = new UdItem(parIdx++, xe, textAttr, deviceIdent.busType);
                        items.Add(item);
                    }
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Hidden items keep their index but are left out, so the packet can have gaps:
                    // visible, hidden, visible gives CommIdx 0, 1 and 2 with only 0 and 2 added.
                    for (int i = 0; i < items.Count; i++)
                    {
                        UdItem item = items[i] as UdItem;
                        if( ! item.Hidden)
                        {
                            // A SubIndex of zero means the parameter is addressed by index alone.
                            if( item.SubIndex > 0)
                                comm.AddParameterG3( item.CommIdx, item.Index, item.SubIndex);
                            else
                                comm.AddParameterG3( item.CommIdx, item.Index);
                        }
                    }
                    // The response state polls the packet and must see items in the same order,
                    // since it matches responses by CommIdx.
                    state = States.readStandardParameterResp;
					break;

				
				case States.readStandardParameterResp:
					// The packet's own progress is passed as the fraction of this step.
					progress = progressData.GetProgressInfo( (int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();

						// Status 1 means single parameters failed; only parameters with status
						// zero get a value and the source device, the others keep the table's
						// value.
						if(commStatus == 0 || commStatus == 1)	// no error
						{ 
                            // The same hidden test as in the request state, so only parameters
                            // that were in the packet are decoded.
                            foreach (UdItem item in items)
                            {
                                if( ! item.Hidden)
                                {
                                    if( comm.GetParameterStatus(item.CommIdx) == 0)
                                    {
                                        // ReadData decodes by the item's data type and returns
                                        // text, which replaces the value attribute in the table
                                        // node.
                                        item.ParNode.SetAttribute("value", item.ReadData( comm));
                                        item.ParNode.SetAttribute("source", "device");
                                    }
                                }
                            }
                            // The details job is started only after a read with status 0 or 1; any
                            // other status ends the job before it.
                            JobRequestData jobData = new JobRequestData();
                            jobData.JobType = JobTypes.deviceDetails;
                            // The number is passed on as text to the details job.
                            int aaa = 20;
                            // The details job receives the value 20 in text form as its specific
                            // data.
                            detailsLoader = new CommJobDeviceDetailsP3( jobData, commServer, dictionary, aaa.ToString(), context);
                            state = States.loadDeviceDetails;
						}
						else
						{
							lastError =  "E" + comm.GetCommStatus() + "\n" +
								comm.GetErrorText();
                            state = States.doneError;     
						}
					}
					break;
				
				// The details job is driven one step per call, like the identification job.
				case States.loadDeviceDetails:
					detailsLoader.DoJob();
				    // The details job reports a percent, so it is divided by 100: 50 percent gives
				    // a fraction of 0.5 for this step.
				    progress = progressData.GetProgressInfo((int)state, detailsLoader.Progress.Percent / 100d, jobType);
				    if(detailsLoader.JobState == JobStates.done)
                    {
                        if (detailsLoader.Success)
                        {
                            CommServiceResult res = new CommServiceResult();
                            // The details result arrives as the SpecificData of a
                            // CommServiceResult and is passed on as its text.
                            detailsLoader.GetSpecificData(ref res);
                            addDeviceDetails(res.SpecificData.ToString());
                        }
                        // A failed details load still ends the job as successful, without order
                        // texts in the table.
                        state = States.doneOk;
                    }
					break;
                
                case States.writeStandardParameterReq:
                    // Each call handles one item; a skipped item leaves the state unchanged, so
                    // the next call moves on to the following item.
                    itemNo++;
                    // When all items are done, the spare flag is cleared and the identity reread.
                    if (itemNo < items.Count)
                    {
                        double perc = 0;
                        string text = "";
                        UdItem item = items[itemNo] as UdItem;
                        // Share of items already handled: itemNo 3 of 12 items gives 0.25.
                        perc = (double)itemNo / (double)items.Count;

                        if (item.ItemType == ItemTypes.parameter ||
                            item.ItemType == ItemTypes.orderText)
                        {
                            text = item.Text;
                            // Read-only and hidden parameters and order texts are not written; the
                            // state stays here, so the item only sets the progress text.
                            if (!item.ReadOnly && !item.Hidden)
                            {
                                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                                // AddParameter puts the item's value attribute into the new packet
                                // as parameter 1.
                                item.AddParameter(comm);
                                state = States.writeStandardParameterResp;
                                // Over a PB connection a new bus address is written and then the
                                // connection is moved to it before continuing.
                                if(item.SequenceType == SequenceTypes.changePbAddress && commServer.ConnectedViaPB())
                                {
                                    // The value attribute of the parameter node becomes the target
                                    // address, which changeAddressResp hands to SetAddress through
                                    // devData.
                                    devData.GetVariable("TargetAddress").ValueStr = item.ParNode.GetAttribute("value");
                                    state = States.changeAddressResp;
                                }
                            }
                        }
                        else if (item.SequenceType == SequenceTypes.reconnect)
                        {
                            // The reconnect item's text is shown even when it is skipped.
                            text = item.Text;
                            // Reconnect runs only over HART; otherwise the item is skipped.
                            if(commServer.ConnectedViaHart())
                            {
                                // The reconnect is started here; reconnectReq then sends one read
                                // before writing continues.
                                commServer.Reconnect();
                                state = States.reconnectReq;
                            }
                        }
                        else if( ! item.Hidden)
                        {
                            // NewSequence picks the sequence class by type; the node and the
                            // arguments give it the context, dictionary and node attributes it
                            // needs.
                            seq = sequence.NewSequence(item.ParNode, 
                                item.SequenceType, 
                                commServer, 
                                new DtmMethodArgument(devData, context, dictionary));
                            if (seq != null)
                            {
                                text = seq.Text;
                                state = States.sequence;
                            }
                            else
                                state = States.writeStandardParameterReq;
                        }
                        // The text shown is the item's text, or the sequence's text when one was
                        // created, and stays empty for skipped sequences.
                        progress = progressData.GetProgressInfo((int)States.writeStandardParameterReq, 
                            perc, jobType, 
                            text);                        
                    }
                    else
                        state = States.writeSpareElReq;
                    break;
                    
                case States.writeStandardParameterResp:
                    // Only packets from a parameter or order text write reach this state; itemNo
                    // still points at that item.
                    if (comm.PollAsync())
                    {
                        UdItem item = items[itemNo] as UdItem;
                        commStatus = comm.GetCommStatus();

                        if (commStatus == 0)	// no error
                            state = States.writeStandardParameterReq;
                        else if( commStatus == 1)
                        {
                            state = States.writeStandardParameterReq;
                            // Status 1 adds the failing parameter's status and index and
                            // continues: status 4 on index 300 appends E4 Par:300, so lastError
                            // can be non-empty on a job that ends successfully.
                            lastError += "\nE" + comm.GetParameterStatus(item.CommIdx) + " Par:" + item.Index;
                        }
                        else
                        {
                            // Any status other than 0 or 1 stops the whole write with the packet's
                            // error text.
                            lastError =  "E" + comm.GetCommStatus() + "\n" +
                                comm.GetErrorText();
                            state = States.doneError;     
                        }
                    }
                    break;
                case States.writeSpareElReq:
                    // Runs once after the last item of every write run.
                    comm = commServer.NewCommPacket( NetCommWrapper.Command.download);
                    comm.AddParameterG3( 1, 3, 1);
                    // Clears the spare electronics flag at index 3, subindex 1.
                    CommPacket.VvoStructElement[] shortElec = new CommPacket.VvoStructElement[1] { new CommPacket.VvoStructElement("isspare", "UBYTE", 0) };
                    comm.SetDataStructG3( 1,ref shortElec);
                    state = States.writeSpareElResp;
                    break;
                case States.writeSpareElResp:
                    if (comm.PollAsync())
                    {
                        // The identity is reread whatever the spare flag write returned.
                        JobRequestData reloadIdentData = new JobRequestData();
                        // A new identification job is needed because the earlier one has already
                        // finished.
                        identJob = new CommJobDeviceIdent(reloadIdentData, commServer, context, dictionary, context.DeviceTypeId);
                        state = States.reloadIdent;
                    }
                    break;
                case States.reconnectReq:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // After a reconnect one read is sent and only its completion awaited, before
                    // writing continues.
                    comm.AddParameter(1, 93, false, CommJob.IndexBytes("0"));
                    // Only PollAsync decides when to continue; the read's status and data are not
                    // examined.
                    state = States.reconnectResp;
                    break;
                case States.reconnectResp:
                    // When the read completes, the next item is taken.
                    if (comm.PollAsync())
                        state = States.writeStandardParameterReq;
                    break;
                case States.changeAddressResp:
					// The address write's status is not read; once the packet completes, the
					// connection moves to the address in devData and reconnects.
					if (comm.PollAsync())
					{
                        commServer.SetAddress(devData);
                        commServer.Reconnect();
                        state = States.reconnectReq;
					}
					break;

                case States.sequence:
                    // The sequence advances one step per call; its errorText stays empty unless
                    // setError ran.
                    seq.DoJob();
                    if (seq.state == sequence.sqStates.ready)
                    {
                        if (seq.errorText == "")
                            state = States.writeStandardParameterReq;
                        else
                        {
                            // A sequence error ends the whole write, and the remaining items are
                            // not written.
                            lastError = seq.errorText;
                            state = States.doneError;
                        }
                    }
                    break;
                case States.reloadIdent:
                    identJob.DoJob();
                    if(identJob.JobState == JobStates.done)
					{
					    // A failed reread still ends successfully, keeping the identity from
					    // before.
					    if (identJob.Success)
						    deviceInfo = identJob.GetOnlineInfoResult();
                        state = States.doneOk;
                    }
				    break;

				case States.doneOk:
					// Both end states report 100 percent and set jobDone; they differ only in
					// Success.
					progress = new ProgressInfo( jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;

				case States.doneError:
					progress = new ProgressInfo( jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;
			}
		}
        
        /// <summary>
        /// Reads the order text columns from the details job's XML and adds them to the parameter
        /// table through the P3Functions object of the chosen namespace.
        /// </summary>
        private void addDeviceDetails( string detailsXml)
        {
            P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            XmlDocument details = new XmlDocument();
            details.LoadXml( detailsXml);
            // Missing attributes become a single space, so col1[0] is empty only when ColA0 is
            // present with an empty value; with 3 rows and only ColA0 and ColA1 present, col1 gets
            // two values and a space.
            string [] col1 = new string[f.MaxOrderTextRows];
            string [] col2 = new string[f.MaxOrderTextRows];
            // The root element must be DeviceDetails; the ColA and ColB attributes are read from
            // it by row number.
            XmlElement xe = (XmlElement)details.SelectSingleNode("DeviceDetails");
            for( int i = 0; i < f.MaxOrderTextRows; i++)
            {
                XmlAttribute xa = xe.Attributes.GetNamedItem("ColA" + i) as XmlAttribute;
                if( xa != null)
                    col1[i] = xa.Value;
                else
                    col1[i] = " ";
                xa = xe.Attributes.GetNamedItem("ColB" + i) as XmlAttribute;
                if( xa != null)
                    col2[i] = xa.Value;
                else
                    col2[i] = " ";
            }
            // The pointer is added before the table, both into parameterDoc and both for the
            // measType chosen in baseDataResp.
            f.AddOrderTextPointer( parameterDoc, measType);
            // An empty first column still gets a visible text in the order text table.
            if( col1[0] == "")
                col1[0] = "Not available!";
            f.AddOrderTextTable( parameterDoc, col1,
                                               col2,
                                               measType);            
        }

		/// <summary>
		/// Fills the result once the job has run; in read mode XmlRead holds the table with the
		/// device's values and order texts, in write mode the table as written.
		/// </summary>
		public override void GetSpecificData(ref	CommServiceResult		res)
		{
            // Results are returned for status 0 or 1 once an identity was read; otherwise only the
            // error.
            if (commStatus <= 1 && deviceInfo != null)	// No Error or No Param Error
			{
                CsrHwExchange hwExchangeRes = new CsrHwExchange();
				hwExchangeRes.XmlRead = parameterDoc.OuterXml;
                // Download tells the receiver which mode produced the table.
                hwExchangeRes.Download = (mode == Modes.downloadTable);

                // subType describes the connected device, dtmType the device type this driver was
                // opened for.
                ZalvarenSubDeviceId subType = new ZalvarenSubDeviceId( deviceInfo.SubDeviceType);
                ZalvarenSubDeviceId dtmType = new ZalvarenSubDeviceId( context.DeviceTypeId);

                // Starts as wrong and becomes ok only when both tests below pass; two non-HART ids
                // with different bus types still pass the first test, since both IsHartDevice
                // calls return false.
                deviceInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedWrong;
                // Types match when bus type or HART kind agree and the measuring type agrees or
                // the driver type holds the placeholder.
                if( subType.BusType == dtmType.BusType || subType.IsHartDevice() == dtmType.IsHartDevice())
                    if( subType.MeasType == dtmType.MeasType || dtmType.MeasType == ZalvarenSubDeviceId.MeasuringTypes.undefined)
                    deviceInfo.TypeCheckState = OnlineDeviceTypeInfo.TypeCheckInfo.checkedOk;
                
                hwExchangeRes.TypeInfo = deviceInfo;
                hwExchangeRes.DeviceIdent = deviceIdent;
                res.SpecificData = hwExchangeRes;
				
			}
			else
			{
				// The error info carries the status as text and lastError; a job that failed
				// before any packet status was read reports status 0.
				res.ErrInfo = new CsrErrorInfo( commStatus.ToString(), lastError);
			}
		}

		public override void Release()
		{
			// Only the packet still held in comm is released.
			if( comm != null)
			 comm.Release();
		}

		public override	InstanceVariables GetVariables()
		{
			// Returns the same instance variables passed in, including a TargetAddress written
			// during a bus address change.
			return devData;
		}


		public override bool VariablesChanged
		{
			get
			{
				return true;
			}
		}


	    /// <summary>
	    /// Loads the parameter table for read mode from the xml folder under the driver path; any
	    /// exception while loading is shown in a dialog with the path and the exception message.
	    /// </summary>
	    private bool loadServiceXml()
	    {
            // Path.Combine joins the driver path and the relative file path with one separator.
            string path = Path.Combine(context.DtmPath, @"xml\servicedtm3.xml");
		    try
		    {
                parameterDoc.Load(path);
            }
		    catch(Exception e)
		    {
		        context.SpecificFunctionContext.FdtExclamationBox( dictionary.Text( "3341") + ": " + path + "\n" + e.Message);
				return false;
		    }
		    // A document that loads without a root element is also treated as missing.
		    if(parameterDoc.DocumentElement == null)
		    {
                context.SpecificFunctionContext.FdtExclamationBox( dictionary.Text( "3341") + ": " + path);
				return false;
		    }
            return true;
		}

        /// <summary>
        /// Maps the connected device's measuring type to the type id used by the switches in
        /// baseDataResp and readElectronicsVariantResp; it reads deviceInfo, so it can only run
        /// after identification succeeded.
        /// </summary>
        public string hardwareExchangeMeasType()
        {
            // Unlisted measuring types give an empty string, which matches no case in the caller.
            string res = "";
            ZalvarenSubDeviceId subDeviceIdent = new ZalvarenSubDeviceId(deviceInfo.SubDeviceType);
            switch (subDeviceIdent.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.puls:
                    res = "PULS";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.fmcw:
                    res = "FMCW";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.son:
                    res = "SON";
                    break;
                // Relative and absolute pressure types share one id, while differential pressure
                // gets its own.
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                    res = "BAR";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                    res = "DIF";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.flex:
                    res = "FLEX";
                    break;
                case ZalvarenSubDeviceId.MeasuringTypes.cap:
                    res = "CAL";
                    break;
           }
           return res;
        }

        /// <summary>
        /// Values from 4 on are numbered in declaration order, so readStandardParameterResp is 6,
        /// loadDeviceDetails 7 and writeStandardParameterReq 8; these numbers are the progress step
        /// ids, so inserting or moving a member changes them.
        /// </summary>
        enum States
        {
            notStarted = 0,
            baseDataResp=1,
            /// <summary>
            /// This value is never set by the job; the explicit numbers keep the step numbers used
            /// by the progress data stable.
            /// </summary>
            baseDataResp2=2,
            checkType = 3,
            readElectronicsVariantResp = 4,
            readStandardParameterReq,
            readStandardParameterResp,
            loadDeviceDetails,
            writeStandardParameterReq,
            writeStandardParameterResp,
            sequence,
            writeSpareElReq,
            writeSpareElResp,
            reconnectReq,
            reconnectResp,
            changeAddressResp,
            reloadIdent,
            doneOk,
            doneError
        };
        /// <summary>
        /// undefined is kept for nodes that are none of the three handled names.
        /// </summary>
        enum ItemTypes {undefined, parameter, sequence, orderText}

		enum Modes
		{
			uploadTable,
			downloadTable

		}
        /// <summary>
        /// Parameter items get none or changePbAddress; Sequence items get the type parsed from
        /// their sequenceType attribute.
        /// </summary>
        enum SequenceTypes
        {
            none,
            reset,
            sequenceFalseSignalCmdCreateExtend,
            reconnect,
            offset,
            changePbAddress,
            resetFF,
            profileCalibrationAction,
            lockUnlock
        }
        /// <summary>
        /// One row of the parameter table, linking its XML node to the packet position and device
        /// address used to read or write it.
        /// </summary>
        class UdItem
        {
            public ItemTypes ItemType;
            public SequenceTypes SequenceType;
            /// <summary>
            /// Position of the item inside its packet; responses are decoded by this number.
            /// </summary>
            public int CommIdx;
            public int Index;
            /// <summary>
            /// Zero means the item is addressed without a subindex.
            /// </summary>
            public byte SubIndex;
            /// <summary>
            /// The table node whose value attribute is written from a read and sent in a write.
            /// </summary>
            public XmlElement ParNode;
            public bool ReadOnly;
            public bool Hidden;
            public string Text;
            string dataType;
            /// <summary>
            /// Length passed for VCHAR values when writing; zero for other types.
            /// </summary>
            int arraylen;
            /// <summary>
            /// Line number of an order text, sent as the first element of its write structure.
            /// </summary>
            int textNo;
            /// <summary>
            /// A Sequence node with an unknown sequenceType keeps SequenceType none and later
            /// produces no sequence.
            /// </summary>
            public UdItem(int commIdx, XmlElement xe, string textAttr, int busId )
            {
                ParNode = xe;
                CommIdx =  commIdx;
                Text = "";
                dataType = "UBYTE";
                arraylen = 0;
                // Stays undefined for any node name not handled below.
                ItemType = ItemTypes.undefined;
                if (xe.Attributes.GetNamedItem(textAttr) != null)
                    Text = xe.GetAttribute(textAttr);
                if (xe.Name == "Parameter")
                {
                    ItemType = ItemTypes.parameter;
                    string id = xe.GetAttribute("id");
                    Index =  DtmMethodsBase.IntParse(xe.GetAttribute("index"));
                    int sub = DtmMethodsBase.IntParse(xe.GetAttribute("subIndex"));
                    dataType = xe.GetAttribute("dataType");
                    // VCHAR values take their length from vcharLen, 20 when the attribute is
                    // missing.
                    if(dataType.StartsWith("VCHAR"))
                        if (xe.Attributes.GetNamedItem("vcharLen") != null)
                            arraylen = int.Parse(xe.GetAttribute("vcharLen"));
                        else
                            arraylen = 20;
                    // Values of 256 or more do not fit a byte and leave SubIndex at zero, so the
                    // parameter is addressed without a subindex.
                    if (sub < 256)
                        SubIndex = (byte)sub;
                    // Only the exact text 1 sets ReadOnly or Hidden; a value such as true leaves
                    // them false.
                    ReadOnly = false;
                    if (xe.Attributes.GetNamedItem("readOnly") != null)
                        ReadOnly = (xe.GetAttribute("readOnly") == "1");
                    if (xe.Attributes.GetNamedItem("hidden") != null)
                        Hidden = (xe.GetAttribute("hidden") == "1");
                    
                    // Index 16418 on bus type 2 is the bus address; writing it needs a reconnect
                    // to the new address.
                    SequenceType = Index == 16418 && busId == 2 ? SequenceTypes.changePbAddress : SequenceTypes.none;
                }
                else if (xe.Name == "OrderText")
                {
                    // Order texts are always written as 19-character VCHAR values and are never
                    // read-only or hidden.
                    ItemType = ItemTypes.orderText;
                    string id = xe.GetAttribute("id");
                    Index =  DtmMethodsBase.IntParse(xe.GetAttribute("index"));
                    textNo =  DtmMethodsBase.IntParse(xe.GetAttribute("number"));
                    // The fixed length applies to every order text line, whatever the table node
                    // says.
                    arraylen = 19;
                    dataType = "VCHAR";
                    ReadOnly = false;
                    Hidden = false;
                }
                else if (xe.Name == "Sequence")
                {
                    ItemType = ItemTypes.sequence;
                    // The comparison is case-sensitive; a value such as reset leaves SequenceType
                    // at none.
                    switch (xe.GetAttribute("sequenceType"))
                    {
                        case "Reset":
                            SequenceType = SequenceTypes.reset;
                            break;
                        case "FalseSignalCmdCreateExtend":
                            SequenceType = SequenceTypes.sequenceFalseSignalCmdCreateExtend;
                            break;
                        case "Reconnect":
                            SequenceType = SequenceTypes.reconnect;
                            break;
                        case "Offset":
                            SequenceType = SequenceTypes.offset;
                            break;
                        case "ProfileCalibrationAction":
                            SequenceType = SequenceTypes.profileCalibrationAction;
                            break;
                        case "LockUnlock":
                            SequenceType = SequenceTypes.lockUnlock;
                            break;
                    }
                    // Sequence items are never read-only; only the hidden attribute is taken from
                    // the node.
                    if (xe.Attributes.GetNamedItem("hidden") != null)
                        Hidden = (xe.GetAttribute("hidden") == "1");
                }
            }
            /// <summary>
            /// Decodes this item's parameter from a completed read packet by CommIdx and returns
            /// its value as text.
            /// </summary>
            public string ReadData(CommPacket comm)
            {
                if (ItemType == ItemTypes.parameter)
                {
                    CommPacket.VvoStructElement[] vse;
                    vse = new CommPacket.VvoStructElement[1];
                    // Vvo2DatatypeName turns the table's data type name into the element type name
                    // the packet decodes with.
                    vse[0] = new CommPacket.VvoStructElement("data", CommPacket.VvoStructElement.Vvo2DatatypeName(dataType));
                    comm.GetDataStructG3(CommIdx, ref vse);
                    return vse[0].Data.ToString();
                }
                else if (ItemType == ItemTypes.orderText)
                {
                    CommPacket.VvoStructElement[] vse1;
                    vse1 = new CommPacket.VvoStructElement[2];
                    vse1[0] = new CommPacket.VvoStructElement("no", "UBYTE");
                    vse1[1] = new CommPacket.VvoStructElement("data", CommPacket.VvoStructElement.Vvo2DatatypeName(dataType));
                    comm.GetDataStructG3(CommIdx, ref vse1);
                    // Only the text is returned; the line number in the first element is dropped.
                    return vse1[1].Data.ToString();
                }
                else
                    return "";
            }
            /// <summary>
            /// Items of type sequence add nothing to the packet.
            /// </summary>
            public void AddParameter( CommPacket comm)
            {
                if (ItemType == ItemTypes.parameter)
                {
                    if (SubIndex > 0)
                        comm.AddParameterG3(CommIdx, Index, SubIndex);
                    else
                        comm.AddParameterG3(CommIdx, Index);
                    CommPacket.VvoStructElement[] vse;
                    vse = new CommPacket.VvoStructElement[1];
                    // The value is taken from the node at write time, so a value read earlier into
                    // the node is what gets written.
                    vse[0] = new CommPacket.VvoStructElement("data", CommPacket.VvoStructElement.Vvo2DatatypeName(dataType), ParNode.GetAttribute("value"),arraylen);
                    comm.SetDataStructG3(CommIdx, ref vse);
                }
                if (ItemType == ItemTypes.orderText)
                {
                    // Order texts have no subindex; the line number travels inside the structure
                    // instead.
                    comm.AddParameterG3(CommIdx, Index);
                    CommPacket.VvoStructElement[] vse;
                    vse = new CommPacket.VvoStructElement[2];
                    vse[0] = new CommPacket.VvoStructElement("no", "UBYTE", textNo);
                    vse[1] = new CommPacket.VvoStructElement("data", CommPacket.VvoStructElement.Vvo2DatatypeName(dataType), ParNode.GetAttribute("value"),arraylen);
                    comm.SetDataStructG3(CommIdx, ref vse);
                }
            }
        }
        /// <summary>
        /// Base of the multi-step actions run between writes: DoJob calls one handler per call for
        /// the current state, and the default handlers only advance, so a subclass overrides just
        /// its steps. sequenceReset overrides the action and check steps, so the unit and input
        /// steps pass in one call each.
        /// </summary>
        class sequence
        {
            /// <summary>
            /// The order of these states matters: every default handler advances with state++, so a
            /// sequence steps through them in this order.
            /// </summary>
            public enum sqStates { notStarted = 0, getUnitReq, getUnitResp, getInput, dnActionReq, dnActionResp, checkReq, checkResp, ready };
            /// <summary>
            /// Public so the job can see when it reaches ready.
            /// </summary>
            public sqStates state;
            protected XmlElement seqNode;
            protected CommPacket comm;
            protected NetCommWrapper commServer;
            protected DtmMethodArgument arg;
            protected string textAttr;
            /// <summary>
            /// Empty while the sequence runs and after success; set only by setError.
            /// </summary>
            public string errorText;
            /// <summary>
            /// Progress text shown by the job while this sequence runs.
            /// </summary>
            public string Text;
            /// <summary>
            /// Returns null for none, reconnect and changePbAddress, which the caller treats as
            /// nothing to run.
            /// </summary>
            public static sequence NewSequence(XmlElement xe, SequenceTypes t, NetCommWrapper commServer, DtmMethodArgument arg)
            {
                switch (t)
                {
                    case SequenceTypes.reset:
                        return new sequenceReset(xe, commServer, arg);
                    case SequenceTypes.sequenceFalseSignalCmdCreateExtend:
                        return new sequenceFalseSignalCmdCreateExtend(xe, commServer, arg);
                    case SequenceTypes.offset:
                        return new sequenceOffset(xe, commServer, arg);
                    case SequenceTypes.profileCalibrationAction:
                        return new sequenceProfileCalibrationAction(xe, commServer, arg);
                    case SequenceTypes.lockUnlock:
                         return new sequenceLockUnlock(xe, commServer, arg);
                }
                return null;
            }

            /// <summary>
            /// Chooses the text attribute by language the same way the job's constructor does.
            /// </summary>
            public sequence(XmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
            {
                this.arg = arg;
                seqNode = xe;
                this.commServer = commServer;
                state = sqStates.notStarted;
                textAttr = "textEN";
                if(arg.Context.LanguageId == "1031")
                    textAttr = "textDE";
                errorText = "";
            }
            public bool DoJob()
            {
                switch (state)
                {
                    case sqStates.notStarted:
                        doStart();
                        break;
                    case sqStates.getUnitReq:
                        doGetUnitReq();
                        break;
                    case sqStates.getUnitResp:
                        doGetUnitResp();
                        break;
                    case sqStates.getInput:
                        doGetInput();
                        break;
                    case sqStates.dnActionReq:
                        doDnActionReq();
                        break;
                    case sqStates.dnActionResp:
                        doDnActionResp();
                        break;
                    case sqStates.checkReq:
                        doCheckReq();
                        break;
                    case sqStates.checkResp:
                        doCheckResp();
                        break;
                }
                // Always returns true; completion is read from state being ready.
                return true;
            }
            /// <summary>
            /// Records the error and ends the sequence at once; the job then stops with this text.
            /// </summary>
            protected void setError(string txt)
            {
                errorText = txt;
                state = sqStates.ready;
            }
            /// <summary>
            /// Shared first step of every sequence; the optional confirmation question uses the
            /// node text in the chosen language.
            /// </summary>
            protected virtual void doStart()
            {
                // Steps the state forward first so a declined question can override it with ready.
                state++;
                if (seqNode != null && seqNode.GetAttribute("userMessage") == "1")
                {
                    DialogResult Result = arg.Context.SpecificFunctionContext.FdtQuestionBox(seqNode.GetAttribute(textAttr), MessageBoxButtons.YesNo);
		            // Answering No skips the sequence without setting an error, so the job
		            // continues with the next item.
		            if(Result == System.Windows.Forms.DialogResult.No)
   			            state = sqStates.ready;
                }
            }
            protected virtual void doGetUnitReq() { state++; }
            protected virtual void doGetUnitResp() { state++; }
            protected virtual void doGetInput() { state++; }
            protected virtual void doDnActionReq() { state++; }
            protected virtual void doDnActionResp() { state++; }
            protected virtual void doCheckReq() { state++; }
            protected virtual void doCheckResp() { state++; }
        }
        /// <summary>
        /// Writes a reset command to a device index, waits at least 10 seconds, then reads the
        /// index back until it returns zero.
        /// </summary>
        class sequenceReset : sequence
        {
            int resetIdx;
            int resetWaitTime;
            int resetType;
            /// <summary>
            /// Earliest time to send the check read, as an OLE Automation date in days; zero means
            /// at once.
            /// </summary>
            double waitTime;
            public sequenceReset(XmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                // Index, wait seconds and command value all come from attributes of the Sequence
                // node.
                resetIdx = DtmMethodsBase.IntParse(seqNode.GetAttribute("resetIndex"));
                resetWaitTime = DtmMethodsBase.IntParse(seqNode.GetAttribute("waitTime"));
                resetType = DtmMethodsBase.IntParse(seqNode.GetAttribute("command"));
                Text = arg.Dictionary.Text("3315");
            }
            /// <summary>
            /// Takes the same values directly instead of from node attributes.
            /// </summary>
            public sequenceReset(XmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg, int waitTime, int resetIdx, int resetType)
                : base(xe, commServer, arg)
            {
                this.resetIdx = resetIdx;
                resetWaitTime = waitTime;
                this.resetType = resetType;
                Text = arg.Dictionary.Text("3315");
            }
            /// <summary>
            /// Sends the reset command as a one-byte structure at the reset index.
            /// </summary>
            protected override void doDnActionReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameterG3(1, resetIdx);
                CommPacket.VvoStructElement[] vse = new CommPacket.VvoStructElement[1] { new CommPacket.VvoStructElement("reset", "UBYTE", resetType) };
                comm.SetDataStructG3(1, ref vse);
                state++;
            }
            protected override void doDnActionResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        state = sqStates.checkReq;
                        int waitS = resetWaitTime;
                        // The wait before polling is at least 10 seconds, whatever smaller value
                        // the sequence node gives, including zero or a missing attribute.
                        if (waitS < 10)
                            waitS = 10;
                        // The wait is stored as a day-based OLE Automation date; 30 seconds from
                        // now adds 30/86400 days.
                        waitTime = DateTime.Now.AddSeconds(waitS).ToOADate();
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
            /// <summary>
            /// Sends nothing until the stored time has passed; each call only compares the clock.
            /// </summary>
            protected override void doCheckReq()
            {
                if (DateTime.Now.ToOADate() > waitTime)
                {
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameterG3(1, resetIdx);
                    state++;
                    waitTime = 0;
                }
            }
            protected override void doCheckResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        // A non-zero status for the reset parameter ends the sequence without
                        // error and without checking the value.
                        if (comm.GetParameterStatus(1) == 0)
                        {
                            CommPacket.VvoStructElement[] vse;
                            vse = new CommPacket.VvoStructElement[1];
                            vse[0] = new CommPacket.VvoStructElement("reset", "UBYTE");
                            comm.GetDataStructG3(1, ref vse);
                            // The reset index reads back zero once the device has finished; any
                            // other value waits again until the time has passed, with waitTime
                            // already zero so the next check request fires at once.
                            if (vse[0].GetDataByte == 0)
                                state++;
                            else
                                state = sqStates.checkReq;
                        }
                        else
                            state++;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }

            }
        }
        /// <summary>
        /// Works like the reset sequence, but writes an action byte together with a fixed pin word
        /// and reads the action byte back until it is zero.
        /// </summary>
        class sequenceLockUnlock : sequence
        {
            int actionIdx;
            int actionWaitTime;
            int actionType;
            double waitTime;

            int pin = 1959;
            public sequenceLockUnlock(XmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                // The index, wait seconds and action value come from the Sequence node.
                actionIdx = DtmMethodsBase.IntParse(seqNode.GetAttribute("index"));
                actionWaitTime = DtmMethodsBase.IntParse(seqNode.GetAttribute("waitTime"));
                actionType = DtmMethodsBase.IntParse(seqNode.GetAttribute("command"));
                Text = arg.Dictionary.Text("author2_sId_4");
            }
           
            protected override void doDnActionReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameterG3(1, actionIdx);
                CommPacket.VvoStructElement[] vse = new CommPacket.VvoStructElement[2]   { 
                                                                            new CommPacket.VvoStructElement("action", "UBYTE", actionType),
                                                                            new CommPacket.VvoStructElement("pin", "UWORD", pin)
                                                                        };
                comm.SetDataStructG3(1, ref vse);
                state++;
            }
            protected override void doDnActionResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        state = sqStates.checkReq;
                        int waitS = actionWaitTime;
                        // The wait before polling is at least 10 seconds, whatever smaller value
                        // the sequence node gives, including zero or a missing attribute.
                        if (waitS < 10)
                            waitS = 10;
                        waitTime = DateTime.Now.AddSeconds(waitS).ToOADate();
                    }
                    else if (comm.GetCommStatus() == 1)
                    {
                        // With status 1, a program-lock parameter status on action 8 ends the
                        // sequence without error; any other parameter status ends it with an
                        // error.
                        if (comm.GetParameterStatus(1) == (int)NetCommWrapper.HartComStatus.ProgLock && actionType == 8)
                            state = sqStates.ready;
                        else
                            setError(arg.Dictionary.Text("104"));
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
            protected override void doCheckReq()
            {
                if (DateTime.Now.ToOADate() > waitTime)
                {
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameterG3(1, actionIdx);
                    state++;
                    waitTime = 0;
                }
            }
            protected override void doCheckResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        if (comm.GetParameterStatus(1) == 0)
                        {
                            CommPacket.VvoStructElement[] vse;
                            vse = new CommPacket.VvoStructElement[1];
                            vse[0] = new CommPacket.VvoStructElement("action", "UBYTE");
                            comm.GetDataStructG3(1, ref vse);
                            // Zero ends the sequence; any other value returns to the check
                            // request, which fires at once because waitTime was reset to zero.
                            if (vse[0].GetDataByte == 0)
                                state++;
                            else
                                state = sqStates.checkReq;
                        }
                        else
                            state++;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }

            }
        }
        /// <summary>
        /// Lets the user enter the true distance and writes an offset that makes the device reading
        /// match it, folding the user offset into it and clearing that user offset.
        /// </summary>
        class sequenceOffset : sequence
        {
            protected float distance;
            protected float distanceEnteredByUser;
            protected float oldOffset;
            protected float userOffset;
            protected float electronicOffset;
            protected int distanceUnit;

            public sequenceOffset(XmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                Text = arg.Dictionary.Text("author3_sId_2");
            }
            /// <summary>
            /// One read of four parameters: the offset at 156, the electronics offset at 157, the
            /// distance structure at 130 and the user offset at 137 subindex 1.
            /// </summary>
            protected override void doGetUnitReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, 156);
                comm.AddParameterG3(2, 157);
                comm.AddParameterG3(3, 130);
                comm.AddParameterG3(4, 137, 1);
                state++;
            }
            protected override void doGetUnitResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        CommPacket.VvoStructElement[] vse;
                        vse = new CommPacket.VvoStructElement[1];
                        vse[0] = new CommPacket.VvoStructElement("offset", "FLOAT");
                        // Each parameter is decoded by its packet position, 1 to 4, in the order
                        // added in doGetUnitReq.
                        comm.GetDataStructG3(1, ref vse);
                        oldOffset = vse[0].GetDataFloat;
                        vse = new CommPacket.VvoStructElement[1];
                        vse[0] = new CommPacket.VvoStructElement("offset", "FLOAT");
                        comm.GetDataStructG3(2, ref vse);
                        electronicOffset = vse[0].GetDataFloat;
                        vse = new CommPacket.VvoStructElement[3];
                        vse[0] = new CommPacket.VvoStructElement("distance", "FLOAT");
                        vse[1] = new CommPacket.VvoStructElement("unit", "UWORD");
                        vse[2] = new CommPacket.VvoStructElement("status", "UBYTE");
                        comm.GetDataStructG3(3, ref vse);
                        distance = vse[0].GetDataFloat;
                        distanceUnit = vse[1].GetDataUInt16;
                        byte stat = vse[2].GetDataByte;
                        // A non-zero status on the distance reading stops the sequence, because
                        // the offset would be computed from an invalid measurement.
                        if (stat != 0)
                            setError(arg.Dictionary.Text("author2_sId_353"));
                        else
                        {
                            vse = new CommPacket.VvoStructElement[1];
                            vse[0] = new CommPacket.VvoStructElement("offset", "FLOAT");
                            comm.GetDataStructG3(4, ref vse);
                            userOffset = vse[0].GetDataFloat;
                            state++;
                        }
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
            protected override void doGetInput()
            {
                UnitList uL = new UnitList(arg.Context.TypeData.UnitTableSelection);
                DistanceInput di = new DistanceInput(arg.Context.SystemGuiLabel,
                    arg.Dictionary.Text("8"), uL.Unit(distanceUnit));
                // The dialog's result is not checked; the value in di.Distance is taken either
                // way.
                di.ShowDialog();
                // Source and target unit are the same here, so the entered value stays in the
                // device's distance unit read from index 130.
                distanceEnteredByUser = (float)uL.ConvertUnit(di.Distance, distanceUnit, distanceUnit);
                state++;
            }
            protected override void doDnActionReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                // Offset so the reading matches the entered distance: with entered 5.0, measured
                // 4.8, old offset 0.1 and user offset 0.05 this gives 5.0 - 4.8 + 0.1 + 0.05 =
                // 0.35.
                double offset = distanceEnteredByUser - distance + oldOffset + userOffset;
                // The sum with the electronics offset is never allowed above zero; if it would be,
                // the offset is set to the negated electronics offset so the sum is exactly zero.
                if ((offset + electronicOffset) > 0) // dont allow to exceed offset of elektronik part
                    offset = -electronicOffset;

                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameterG3(1, 156);
                CommPacket.VvoStructElement[] vse;
                vse = new CommPacket.VvoStructElement[1];
                // Both values go into one download packet, so they are written together.
                vse[0] = new CommPacket.VvoStructElement("offset", "FLOAT", offset);
                comm.SetDataStructG3(1, ref vse);

                // The user offset is written back as zero in the same packet, because its old
                // value is already folded into the offset written above.
                comm.AddParameterG3(2, 137, 1);
                vse = new CommPacket.VvoStructElement[1];
                vse[0] = new CommPacket.VvoStructElement("offset", "FLOAT", 0);
                comm.SetDataStructG3(2, ref vse);
                state++;
            }
            protected override void doDnActionResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                        state++;
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
        }
        /// <summary>
        /// Reads the device's distance unit, asks for a distance, writes command and distance to
        /// the false signal structure, then reads the action structure until its state leaves 1.
        /// </summary>
        class sequenceFalseSignalCmdCreateExtend : sequence
        {
            protected float distance;
            protected int distanceUnit;
            protected int deviceUnit;
            protected int command;

            public sequenceFalseSignalCmdCreateExtend(XmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                // The command comes from the node's command attribute and is sent as one byte.
                command = DtmMethodsBase.IntParse(xe.GetAttribute("command"));
                // Values above 255 do not fit the UBYTE command and fall back to zero.
                if (command > 255)
                    command = 0;
                Text = arg.Dictionary.Text("178");
            }
            protected override void doGetUnitReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, 131);
                state++;
            }
            protected override void doGetUnitResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        CommPacket.VvoStructElement[] unitIdent;
                        unitIdent = new CommPacket.VvoStructElement[2];
                        unitIdent[0] = new CommPacket.VvoStructElement("dist", "UWORD");
                        unitIdent[1] = new CommPacket.VvoStructElement("temp", "UWORD");
                        comm.GetDataStructG3(1, ref unitIdent);
                        // distanceUnit and deviceUnit both hold the dist word from index 131, so
                        // the conversion in doGetInput has equal source and target units.
                        deviceUnit = unitIdent[0].GetDataUInt16;
                        distanceUnit = deviceUnit;
                        state++;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
            protected override void doGetInput()
            {
                UnitList uL = new UnitList(arg.Context.TypeData.UnitTableSelection);
                DistanceInput di = new DistanceInput(arg.Context.SystemGuiLabel,
                    arg.Dictionary.Text("author2_sId_344"), uL.Unit(distanceUnit));
                di.ShowDialog();
                // The entered distance is converted from the displayed unit into the device unit
                // before writing.
                distance = (float)uL.ConvertUnit(di.Distance, distanceUnit, deviceUnit);
                state++;
            }
            protected override void doDnActionReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                // The structure index is always taken for the Puls measuring type, whatever the
                // device's type.
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.FalseSignalCmdCreateExtend, ZalvarenSubDeviceId.MeasuringTypes.puls));
                CommPacket.VvoStructElement[] vse = new CommPacket.VvoStructElement[2];
                vse[0] = new CommPacket.VvoStructElement("cmd", "UBYTE", (byte)command);
                vse[1] = new CommPacket.VvoStructElement("distance", "FLOAT", distance);
                comm.SetDataStructG3(1, ref vse);
                state++;
            }
            protected override void doDnActionResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                        state++;
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
            protected override void doCheckReq()
            {
                // Unlike reset, this check has no waiting time; a new read is sent as soon as the
                // previous one shows the action running.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.FalseSignalAction, ZalvarenSubDeviceId.MeasuringTypes.puls));
                state++;
            }
            protected override void doCheckResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        // The action structure is decoded as state, command and error bytes; only
                        // the state byte decides the next step.
                        CommPacket.VvoStructElement[] falseSign = new CommPacket.VvoStructElement[3];
                        falseSign[0] = new CommPacket.VvoStructElement("state", "UBYTE");
                        falseSign[1] = new CommPacket.VvoStructElement("cmd", "UBYTE");
                        falseSign[2] = new CommPacket.VvoStructElement("error", "UBYTE");
                        comm.GetDataStructG3(1, ref falseSign);
                        // State 1 means the false signal action is still running; any other value
                        // ends the sequence.
                        if (falseSign[0].GetDataByte == 1)
                            state = sqStates.checkReq;
                        else
                            state = sqStates.ready;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }

        }

        /// <summary>
        /// Writes a calibration command with a distance to the structure index given in the node,
        /// then reads that structure until its state is zero and shows a message when the error
        /// byte is set.
        /// </summary>
        class sequenceProfileCalibrationAction : sequence
        {
            protected float distance;
            protected int distanceUnit;
            protected int deviceUnit;
            protected int command;
            protected int vvo3Index;
            /// <summary>
            /// True when the node gives a distance, which then replaces the dialog.
            /// </summary>
            bool distanceInFileAvailable;

            public sequenceProfileCalibrationAction(XmlElement xe, NetCommWrapper commServer, DtmMethodArgument arg)
                : base(xe, commServer, arg)
            {
                distanceInFileAvailable = false;
                command = DtmMethodsBase.IntParse(xe.GetAttribute("command"));
                // The structure to write and poll is taken from the resetIndex attribute.
                vvo3Index = DtmMethodsBase.IntParse(xe.GetAttribute("resetIndex"));

                // Values above 255 do not fit the UBYTE command and fall back to zero.
                if (command > 255)
                    command = 0;
                Text = arg.Dictionary.Text("178");
                if (xe.Attributes.GetNamedItem("distance") != null )
                {
                    // FloatParse reads the node's distance text; it is used in the device unit as
                    // given.
                    distance = DtmMethodsBase.FloatParse(xe.GetAttribute("distance"));
                    distanceInFileAvailable = true;
                }
            }
            protected override void doGetUnitReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                // The unit is read from the vessel profile structure of the flex measuring type,
                // whatever the device's type.
                comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VesselProfile, ZalvarenSubDeviceId.MeasuringTypes.flex));
                state++;
            }
            protected override void doGetUnitResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        CommPacket.VvoStructElement[] unitIdent;
                        unitIdent = new CommPacket.VvoStructElement[2];
                        unitIdent[0] = new CommPacket.VvoStructElement("dist", "UWORD");
                        unitIdent[1] = new CommPacket.VvoStructElement("temp", "UWORD");
                        comm.GetDataStructG3(1, ref unitIdent);
                        deviceUnit = unitIdent[0].GetDataUInt16;
                        distanceUnit = deviceUnit;
                        state++;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
            protected override void doGetInput()
            {
                // A distance given in the sequence node is used as is, with no dialog and no unit
                // conversion.
                if( !distanceInFileAvailable)
                {
                    UnitList uL = new UnitList(arg.Context.TypeData.UnitTableSelection);
                    DistanceInput di = new DistanceInput(arg.Context.SystemGuiLabel,
                        arg.Dictionary.Text("author2_sId_344"), uL.Unit(distanceUnit));
                    di.ShowDialog();
                    distance = (float)uL.ConvertUnit(di.Distance, distanceUnit, deviceUnit);
                }
                state++;
            }
            protected override void doDnActionReq()
            {
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                comm.AddParameterG3(1, vvo3Index);
                CommPacket.VvoStructElement[] vse = new CommPacket.VvoStructElement[2];
                // The command is sent as one byte; values above 255 were already set to zero in
                // the constructor.
                vse[0] = new CommPacket.VvoStructElement("cmd", "UBYTE", (byte)command);
                vse[1] = new CommPacket.VvoStructElement("distance", "FLOAT", distance);
                comm.SetDataStructG3(1, ref vse);
                state++;
            }
            protected override void doDnActionResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                        state++;
                    else if (comm.GetCommStatus() == 1)	// errors during calibration
                    {
                        // The same message is shown again in doCheckResp when the error byte is
                        // set after completion.
                        arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author2_sId_248") + ": " + arg.Dictionary.Text("author4_sId_229"));
                        // Calibration errors are shown but the sequence still polls for completion
                        // instead of stopping.
                        state = sqStates.checkReq;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }
            protected override void doCheckReq()
            {
                // The error index depends on which calibration structure is used: 529 selects 133,
                // every other index 717.
                int errIdx = vvo3Index == 529 ? 133 : 717;
                comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                comm.AddParameterG3(1, vvo3Index);
                // Both the structure and its error parameter are read in one packet, as parameters
                // 1 and 2.
                comm.AddParameterG3(2, errIdx);
                state++;
            }
            protected override void doCheckResp()
            {
                if (comm.PollAsync())
                {
                    if (comm.GetCommStatus() == 0)	// no error
                    {
                        CommPacket.VvoStructElement[] falseSign = new CommPacket.VvoStructElement[3];
                        falseSign[0] = new CommPacket.VvoStructElement("state", "UBYTE");
                        falseSign[1] = new CommPacket.VvoStructElement("cmd", "UBYTE");
                        falseSign[2] = new CommPacket.VvoStructElement("error", "UBYTE");
                        comm.GetDataStructG3(1, ref falseSign);
                        // A state of zero means the calibration has finished; only then is the
                        // error byte of the second parameter checked and shown.
                        if (falseSign[0].GetDataByte == 0)
                        {
                            state = sqStates.ready;
                            falseSign = new CommPacket.VvoStructElement[1];
                            falseSign[0] = new CommPacket.VvoStructElement("state", "UBYTE");
                            // The error parameter is decoded as a single byte; any non-zero value
                            // shows the message, and the sequence still ends without error.
                            comm.GetDataStructG3(2, ref falseSign);
                            if (falseSign[0].GetDataByte != 0)
                            {
                                arg.Context.SpecificFunctionContext.FdtExclamationBox(arg.Dictionary.Text("author2_sId_248") + ": " + arg.Dictionary.Text("author4_sId_229"));
                            }
                        }
                        else
                            state = sqStates.checkReq;
                    }
                    else
                        setError(arg.Dictionary.Text("104"));
                }
            }

        }
    }
}
