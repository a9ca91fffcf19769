/*
 * Runs one echo-curve storage job against a device as a resumable state machine. The constructor
 * reads the requested action from the root element's selection attribute. Each doJob call then
 * steps through request, wait, packet-count, packet-read and transmission-finished states,
 * building one comm packet per step and polling it until it completes. The step methods share the
 * StateInitialized and loop flags, the current packet in comm and the transfer counters, and
 * several of them set state themselves. Received bytes collect in curveData; once the transfer
 * ends, an evaluator chosen by device type decodes them into EchoShot items and, for the
 * comparison curve, into instance variables, which GetSpecificData then writes back as XML.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.EchoP3;
using System.Xml;
namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Each instance handles the single action chosen in its constructor; nothing in this class
	/// resets its counters, collected bytes or flags for a second run.
	/// </summary>
	public class CommJobEchoCurveStorage: CommJob
	{
		/// <summary>
		/// Chooses between the comparison curve and the stored curves. It sets the 0/1 selection
		/// byte in storeCurveRequest, picks the request parameter in loadCurveRequest, and decides
		/// whether evaluated curves are also written into instance variables.
		/// </summary>
		private StorageSelection storageSel;
		/// <summary>
		/// Picks the step sequence in the notStarted state, the state that follows
		/// waitStoreCurveRequest and startStopRecording, and how GetSpecificData fills the result.
		/// </summary>
		private ActionSelection actionSel;
		/// <summary>
		/// Current step of doJob's state machine. readData, waitLoadCurveRequest and setErrorStat
		/// also write it directly, not only the switch in doJob.
		/// </summary>
		private States state;
		/// <summary>
		/// Last status read from the comm layer, 0 on success. GetSpecificData treats any non-zero
		/// value as an error, including the 128 set when decoding the received bytes fails.
		/// </summary>
		private int commStatus;

		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;
		private DtmContext context;
		/// <summary>
		/// Packet of the step in progress; each step replaces it when it sends, and Release
		/// releases whichever packet is current.
		/// </summary>
		private CommPacket comm;
		/// <summary>
		/// Only the StartRecording selection sets this; the VariablesChanged property reports it.
		/// </summary>
		private bool variablesChanged;
		/// <summary>
		/// Drawn once per job from 1 to 65534, since the upper bound of Random.Next is exclusive.
		/// It goes out with the load request, the SetPacketPointer packet and the
		/// TransmissionFinished packet.
		/// </summary>
		private ushort gui_Id;
		/// <summary>
		/// Set before each store or load request to MaxDataLenResp minus 10, e.g. 128 gives 118,
		/// and sent as the PacketSize field of the load request.
		/// </summary>
		private ushort packetSize;
		/// <summary>
		/// Counts received packets whose number differed from packetNo. Nothing here resets it
		/// after a good packet, so across one transfer the fourth mismatch ends the job with an
		/// error.
		/// </summary>
		private int retryCount = 0;
		/// <summary>
		/// Number of packets the device reported; packetNo below is the index of the packet
		/// expected next, starting at 0.
		/// </summary>
		private uint packetCount;
		private uint packetNo;
		/// <summary>
		/// Payload bytes appended in packet order by readData; the evaluators copy it into a byte
		/// array and parse it from offset 0.
		/// </summary>
		private ArrayList curveData;
		/// <summary>
		/// Timestamp of the last curve decoded, in seconds since 1970-01-01. It stays 0 when
		/// nothing was decoded and is reported to the caller for comparison-curve jobs.
		/// </summary>
		private uint currentComparisonCurveDate;
        /// <summary>
        /// Created in the reload state after start recording and driven by its own DoJob, one call
        /// per doJob pass, until its state is done.
        /// </summary>
        protected SpecialCommFunctionChangeCounterP3 changeCounterLoader;
		/// <summary>
		/// Name of the comparison-curve time parameter, fetched from P3Functions in the
		/// constructor. It is the change-counter key in UploadRequired and a variable name written
		/// by the evaluators and SetEmptyCurve.
		/// </summary>
		private string _echoStorageComparisonCurveTime;
		/// <summary>
		/// Starts as one empty EchoShot, so GetSpecificData has an es0 to serialize when no curve
		/// is evaluated; each evaluator replaces it with an array sized by the curve count.
		/// </summary>
		private EchoShot[] es;
		/// <summary>
		/// Created with 60 and renewed after each processed packet and after SetPacketPointer;
		/// readData retries a failed packet read only while it isn't over.
		/// </summary>
		private CommJob.TimeoutCheck timeout;
		/// <summary>
		/// The request's specific data. Its root carries the selection and, for start recording, an
		/// EchoCurveStorage/Download element with the recording settings; GetSpecificData adds
		/// result attributes to it and returns its XML.
		/// </summary>
		private XmlDocument dom;

		/// <summary>
		/// Parses initData.SpecificData and maps its selection onto a storage and an action
		/// selection; devData, parList, transactionsList and context are kept for the later steps.
		/// </summary>
		public CommJobEchoCurveStorage( JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context,
			TextProvider dictionary ): base( initData, commServer, dictionary )
		{
			jobType = JobTypes.echoCurveStorage;
			state = States.notStarted;
			this.devData = devData;
			this.parList = parList;
			this.context = context;
			this.transactionsList = transactionsList;
			gui_Id = (ushort)(new Random().Next(1, 65535));
			packetCount = 0;
			packetNo = 0;
			currentComparisonCurveDate = 0;
			curveData = new ArrayList();
			timeout = new CommJob.TimeoutCheck(60);
			variablesChanged = false;
			es = new EchoShot[1];
			es[0] = new EchoShot();
			dom = new XmlDocument();
			// XmlDocument.LoadXml throws an XmlException when SpecificData isn't well-formed XML,
			// so no job is constructed in that case.
			dom.LoadXml(initData.SpecificData);

			// The function set is looked up by the context's namespace and cast to P3Functions;
			// only the comparison-curve time parameter name is taken from it here.
			P3Functions p = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			_echoStorageComparisonCurveTime = p.GetParNameEchoStorageComparisonEchoCurveTime_s();
			// Three selections target the comparison curve and four the stored curves. StoreCurve
			// and StoreComparisonCurve share the storeCurve action and differ only in storageSel.
			switch (dom.DocumentElement.GetAttribute("selection"))
			{
				case "LoadComparisonCurve":
					storageSel = StorageSelection.comparisonCurve;
					actionSel = ActionSelection.loadComparisonCurve;
					break;
				case "LoadStoredCurve":
					storageSel = StorageSelection.storedCurves;
					actionSel = ActionSelection.loadStoredCurves;;
					break;
				case "UpdateComparisonCurve":
					storageSel = StorageSelection.comparisonCurve;
					actionSel = ActionSelection.updateComparisonCurve;
					break;
				case "StoreCurve":
					storageSel = StorageSelection.storedCurves;
					actionSel = ActionSelection.storeCurve;
					break;
				case "StoreComparisonCurve":
					storageSel = StorageSelection.comparisonCurve;
					actionSel = ActionSelection.storeCurve;
					break;
				case "StartRecording":
					storageSel = StorageSelection.storedCurves;
					actionSel = ActionSelection.startRecording;
					// Only this selection marks variables as changed; after the device accepts it,
					// the job also reloads change counters into devData.
					variablesChanged = true;
					break;
				case "StopRecording":
					storageSel = StorageSelection.storedCurves;
					actionSel = ActionSelection.stopRecording;
					break;
				// An unknown selection returns early with both selection fields at their default
				// enum values, the first members loadComparisonCurve and comparisonCurve.
				default:
					return;
				}
		}

        /// <summary>
        /// Shared by all step methods: false means the next call builds and sends a new packet,
        /// true means it polls the packet already sent. doJob resets it to false whenever a step
        /// succeeds.
        /// </summary>
        private bool StateInitialized = false;
        /// <summary>
        /// Set true by a step when the next piece of work can run at once. doJob clears it at the
        /// top of each pass and returns when it stays false, so waiting on the device spans several
        /// doJob calls.
        /// </summary>
        private bool loop = false;
		/// <summary>
		/// Handles one state per pass of the do-while loop. Steps that can continue without waiting
		/// set loop, so one call may cover several states, while a pending poll ends the call with
		/// the state unchanged.
		/// </summary>
		protected override void doJob()
        {
            do
            {
                loop = false;
                // A release request cancels at once for every action except loadComparisonCurve.
                // That action isn't cancelled while a packet is being polled. During packetCount
                // or readData it moves to terminate so the transfer is closed on the device. In
                // the load request, load wait, finished or terminate states it carries on. In any
                // other state it stops with Canceled.
                if(releaseRequest)
                {
                    if (actionSel == ActionSelection.loadComparisonCurve)
                    {
                        if (StateInitialized)
                        {}
                        else if (state == States.packetCount ||
                            state == States.readData)
                            state = States.terminate;
                        else if (state != States.terminate &&
                            state != States.loadCurveRequest &&
                            state != States.waitLoadCurveRequest &&
                            state != States.transmissionFinished)
                        {
                            state = States.doneError;
                            lastError = "Canceled";
                            this.Success = false;
                            jobDone = true;
                            // This break leaves the do-while loop itself, so doJob returns with
                            // jobDone set and the current state isn't handled.
                            break;
                        }
                    }
                    else
                    {

                    state = States.doneError;
                    lastError = "Canceled";
                    this.Success = false;
                    jobDone = true;
						break;
                    }
                }
				switch (state)
				{
					// Registers progress steps whose weights add up to 100 for the chosen action:
					// 10+10+10+60+10 for loading, 1+9+10+10+10+50+10 for update, 10+90 for
					// storing, none for start or stop. It then picks the first state, and loop
					// makes that step run in the same call.
					case States.notStarted:
						progressData.StartPerc = 0;
						progressData.EndPerc = 100;
						switch (actionSel)
						{
							case ActionSelection.loadComparisonCurve:
							case ActionSelection.loadStoredCurves:
								progressData.AddStep((int)States.loadCurveRequest, 10, dictionary.Text( "5400"));//Laden
								progressData.AddStep((int)States.waitLoadCurveRequest, 10, dictionary.Text("5400"));
								progressData.AddStep((int)States.packetCount, 10, dictionary.Text("5400"));
								progressData.AddStep((int)States.readData, 60, dictionary.Text("5400"));
								progressData.AddStep((int)States.transmissionFinished, 10, dictionary.Text("5400"));
								state = States.loadCurveRequest;
								break;
							// Update first stores the curve and then loads it back, so its steps
							// cover both phases.
							case ActionSelection.updateComparisonCurve:
								progressData.AddStep((int)States.storeCurveRequest, 1, dictionary.Text("5400"));//Speichern
								progressData.AddStep((int)States.waitStoreCurveRequest, 9, dictionary.Text("5400"));
								progressData.AddStep((int)States.loadCurveRequest, 10, dictionary.Text("5400"));//Laden
								progressData.AddStep((int)States.waitLoadCurveRequest, 10, dictionary.Text("5400"));
								progressData.AddStep((int)States.packetCount, 10, dictionary.Text("5400"));
								progressData.AddStep((int)States.readData, 50, dictionary.Text("5400"));//Lesen
								progressData.AddStep((int)States.transmissionFinished, 10, dictionary.Text("5400"));
								state = States.storeCurveRequest;
								break;
							case ActionSelection.storeCurve:
								progressData.AddStep((int)States.storeCurveRequest, 10, dictionary.Text("user_sId_153"));//Speichern
								progressData.AddStep((int)States.waitStoreCurveRequest, 90, dictionary.Text("user_sId_153"));
								state = States.storeCurveRequest;
								break;
							case ActionSelection.startRecording:
							case ActionSelection.stopRecording:
								state = States.startStopRecording;
								break;
						}
                        // Cleared so the first step builds and sends its packet rather than
                        // polling.
                        StateInitialized = false;
                        loop = true;
                        break;
					case States.startStopRecording:
                        // Each step method returns true only when its exchange finished
                        // successfully; on false the state stays as it is unless the method set it
                        // itself, as setErrorStat does.
                        if (startStopRecording())
						{
							progress = progressData.GetProgressInfo((int)state, 0.7, this.jobType);
							// Stop ends here; start goes on to reload change counters, because the
							// recording settings it sent belong to the device data.
							if (actionSel == ActionSelection.stopRecording)
								state = States.doneOK;
							else
								state = States.reload;
                            StateInitialized = false;
						}
						break;
					case States.storeCurveRequest:
                        if (storeCurveRequest())
						{
							progress = progressData.GetProgressInfo((int)state, 0.7, this.jobType);
							state = States.waitStoreCurveRequest;
                            StateInitialized = false;
						}
						break;
					case States.waitStoreCurveRequest:
                        if (waitStoreCurveRequest())
						{
							progress = progressData.GetProgressInfo((int)state, 0.7, this.jobType);
							// After a successful store, update goes on to load the curve back,
							// while a plain store of either storage is finished.
							switch (actionSel)
							{
								case ActionSelection.loadComparisonCurve:
								case ActionSelection.loadStoredCurves:
								case ActionSelection.updateComparisonCurve:
									state = States.loadCurveRequest;
									break;
								case ActionSelection.storeCurve:
									state = States.doneOK;
									break;
							}
                            StateInitialized = false;
						}
						break;
					case States.loadCurveRequest:
                        if (loadCurveRequest())
						{
							progress = progressData.GetProgressInfo((int)state, 0.7, this.jobType);
							state = States.waitLoadCurveRequest;
                            StateInitialized = false;
						}
						break;
					case States.waitLoadCurveRequest:
                        // waitLoadCurveRequest can itself set doneOK when the device reports no
                        // comparison curve; it returns false then, so the state it set is kept.
                        if (waitLoadCurveRequest())
						{
							progress = progressData.GetProgressInfo((int)state, 0.7, this.jobType);
							state = States.packetCount;
                            StateInitialized = false;
						}
						break;
					case States.packetCount:
                        // readPacketCount also resets packetNo to 0, so reading always starts with
                        // the first packet.
                        if (readPacketCount())
						{
							progress = progressData.GetProgressInfo((int)state, 0.7, this.jobType);
							state = States.readData;
                            StateInitialized = false;
						}
						break;
					// Entered from readData after a packet-number mismatch. A fresh timeout is
					// started here before reading resumes at packetNo.
					case States.setPacketPointer:
                        if (setPacketPointer())
						{
							timeout = new CommJob.TimeoutCheck(60);
							state = States.readData;
                            StateInitialized = false;
						}
						break;
					// readData moves the state itself, to transmissionFinished, setPacketPointer
					// or doneError, so only the flag is reset here.
					case States.readData:
                        if (readData())
                            StateInitialized = false;
						break;
					case States.transmissionFinished:
                        // The device is told the transfer has ended before the collected bytes are
                        // decoded by the evaluator for the device family. A failed decode sets
                        // commStatus 128 so GetSpecificData reports an error.
                        if (transmissionFinished())
						{
							progress = progressData.GetProgressInfo((int)state, 0.7, this.jobType);
							if (P3Functions.IsPuls(context.DeviceTypeId))
								if (evalDataPuls())
									state = States.doneOK;
								else
								{
									commStatus = 128;
									state = States.doneError;
								}
							if (P3Functions.IsFmcw(context.DeviceTypeId))
								if (evalDataFMCW())
									state = States.doneOK;
								else
								{
									commStatus = 128;
									state = States.doneError;
								}
							if (P3Functions.IsFlex(context.DeviceTypeId))
								if (evalDataFlex())
									state = States.doneOK;
								else
								{
									commStatus = 128;
									state = States.doneError;
								}
                            StateInitialized = false;
						}
						break;
					// Cancel path for an interrupted comparison-curve load: the transfer is closed
					// on the device first, then the job ends as Canceled.
					case States.terminate:
                        if (transmissionFinished())
						{
							state = States.doneError;
							lastError = "Canceled";
							this.Success = false;
							jobDone = true;
						}
						break;
					// Creates an upload of change counters; loop stays false, so driving the
					// loader begins on a later doJob pass.
					case States.reload:
                        changeCounterLoader = new SpecialCommFunctionChangeCounterP3(this.commServer, this.context, SpecialCommFunctions.CommFunctionOperations.upload,
							this.devData, this.parList, this.transactionsList);
						state = States.waitingLoadChangeCounters;
						break;
					case States.waitingLoadChangeCounters:
						// On success the loaded counters are copied into devData. Otherwise
						// lastError is "E", the loader's comm status, a newline and its message; a
						// status of 5 gives "E5" on the first line.
						changeCounterLoader.DoJob();
						if (changeCounterLoader.CommFunctionState == JobStates.done)
						{
                            P3Functions p3fnc = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							if (changeCounterLoader.Success)
							{
								changeCounterLoader.SetChangeCounters (this.devData);
								state = States.doneOK;
							}
							else
							{
								lastError = "E" + changeCounterLoader.CommStatus.ToString() + "\n" + changeCounterLoader.ErrorMessage;
								state = States.doneError;
							}
						}
						break;
					// Both terminal states report full progress and set jobDone, differing only in
					// Success.
					case States.doneError:
						progress = new ProgressInfo(this.jobType, "", 100, false);
						this.Success = false;
						jobDone = true;
						break;
					case States.doneOK:
						progress = new ProgressInfo(this.jobType, "", 100, false);
						this.Success = true;
						jobDone = true;
						break;
				}
			} while (loop);
		}

		/// <summary>
		/// Releases only the packet of the step that ran last, since each step replaces comm.
		/// </summary>
		public override void Release()
		{
			if (comm != null)
				 comm.Release();
		}

		/// <summary>
		/// Returns the same devData instance that the evaluators, SetEmptyCurve and the
		/// change-counter loader write into.
		/// </summary>
		public override InstanceVariables GetVariables()
		{
			return devData;
		}

		public override bool VariablesChanged
		{
			get {return this.variablesChanged;}
		}

		/// <summary>
		/// With commStatus 0, a store job returns the request XML unchanged. Any other job adds one
		/// attribute per echo shot, plus the comparison curve date or, for start recording, the
		/// LastModificationDate value. A non-zero status returns only error info built from
		/// commStatus and lastError.
		/// </summary>
		public override void GetSpecificData(ref CommServiceResult res)
		{
			if(commStatus == 0)
			{
				if (actionSel == ActionSelection.storeCurve)
					res.SpecificData = dom.OuterXml;
				else
				{
					// Three decoded curves give attributes es0, es1 and es2. For start or stop
					// recording es still holds the single empty shot from the constructor, giving
					// es0 only.
					for (int i = 0; i < es.Length; i++)
						dom.DocumentElement.SetAttribute("es" + i.ToString(), es[i].SerializeXml());
					if (storageSel == StorageSelection.comparisonCurve)
						dom.DocumentElement.SetAttribute("currentComparisonCurveDate", currentComparisonCurveDate.ToString());
					if (actionSel == ActionSelection.startRecording)
						dom.DocumentElement.SetAttribute("modificationDate", devData.GetVariable("LastModificationDate").ValueStr);
					res.SpecificData = dom.OuterXml;
				}
			}
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		/// <summary>
		/// True only when both the device change counter for the comparison curve time and the
		/// ComparisonEchoCurve_Time variable exist and the counter is larger, e.g. 1700 against a
		/// stored 1600. If either is missing the result is false.
		/// </summary>
		public override bool UploadRequired( DtmLibrary.ChangeCounterArrayList changeCounters )
		{
            bool uploadRequired = false;
			ChangeCounter currentComparisonEchoCurveTime_s = changeCounters.GetItem(_echoStorageComparisonCurveTime);
			InstanceVariable comparisonEchoCurveTime = devData.GetVariable("ComparisonEchoCurve_Time");
			if (currentComparisonEchoCurveTime_s != null && comparisonEchoCurveTime != null)
				uploadRequired = currentComparisonEchoCurveTime_s.CounterDevice > comparisonEchoCurveTime.ValueLong;

			return uploadRequired;
		}
		#region private
		/// <summary>
		/// Decodes curveData as a one-byte curve count, a status byte and a two-byte unit code,
		/// then per curve a four-byte timestamp followed by blocks that ResponseDataReaderPuls
		/// reads. Lengths are converted from the device unit to the SI length unit. The only false
		/// return is when fewer than four bytes remain where a timestamp is expected.
		/// </summary>
		private bool evalDataPuls()
		{
			byte[] data = new byte[this.curveData.Count];
			this.curveData.CopyTo(data);		
			double referenzechoPosition = 0;
			double referenzechoPositionMax = 0;
			double tmp;
			int pos = 0;
			// Byte 0 is the curve count (0 to 255). Bytes 2 and 3 hold the unit code, which
			// GetHartUnit maps through the unit table selected for this device type.
			int anzahlKurven = data[pos++];
			byte HartStatusByte = data[pos++];
			int HartUnitCode = (int)ByteArray.BytesToLongVVO2(data, pos, 2, false);
			pos += 2;
			UnitList unit = new UnitList( context.TypeData.UnitTableSelection );
			HartUnitCode = unit.GetHartUnit(HartUnitCode);

			// es is replaced by an array sized by the header count; a count of 0 leaves it empty
			// and skips the loop.
			this.es = new EchoShot[anzahlKurven];
			for (int curveCnt = 0; curveCnt < anzahlKurven; curveCnt++)
			{
				// Four bytes must remain for the timestamp. With 10 bytes and pos 6, 6 > 6 is
				// false and reading continues; at pos 7 the method returns false, leaving later
				// entries of es null.
				if (pos > data.Length - 4)
					return false;
				this.currentComparisonCurveDate = (uint)ByteArray.BytesToLongVVO2(data, pos, 4, false); pos += 4;
				// Read is called three times on the same reader, each call advancing pos.
				// Afterwards the curve, echo list and additional data are each checked for null,
				// so any of them may be absent for a given curve.
				ResponseDataReaderPuls readerPuls = new ResponseDataReaderPuls();
				readerPuls.Read(data, true, ref pos);
				readerPuls.Read(data, true, ref pos);
				readerPuls.Read(data, true, ref pos);

				es[curveCnt] = new EchoShot();
				// Seconds since 1970-01-01 become an OLE Automation date: 86400 gives 1970-01-02,
				// which is 25570.0.
				es[curveCnt].DateValue = new DateTime(1970,1,1).AddSeconds(this.currentComparisonCurveDate).ToOADate();

				if (readerPuls.PullUpFilteredCurve != null)
				{
					CurveDataP3 curveData = new CurveDataP3( CurveDataP3.CurveTypesP3.echo );
					curveData.Version = "3";
					// XScale and XOffset are converted from the device unit to SI length, while
					// YScale and YOffset are taken unchanged.
					tmp = UnitConversionTable.ConvertUnit((double)readerPuls.PullUpFilteredCurve.XScale, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					curveData.XScale = tmp;
					tmp = UnitConversionTable.ConvertUnit((double)readerPuls.PullUpFilteredCurve.XOffset, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					curveData.XOffset = tmp;
					curveData.YScale = readerPuls.PullUpFilteredCurve.YScale;
					curveData.YOffset = readerPuls.PullUpFilteredCurve.YOffset;
					// The reference echo positions live outside the loop for the
					// additional-information block below; when a curve has no filtered curve they
					// keep the previous curve's values, or 0 for the first.
					referenzechoPosition = readerPuls.PullUpFilteredCurve.ReferenceEchoPosition;
					referenzechoPositionMax = readerPuls.PullUpFilteredCurve.ReferenzechoPositionMax;
					// End of range is -XOffset + XScale × (samples + 1). With XOffset -0.5, XScale
					// 0.01 and 999 samples it is 0.5 + 10 = 10.5, which is also stored as MB_Ende.
					double endIndex = -curveData.XOffset + curveData.XScale * (readerPuls.PullUpFilteredCurve.Uncompressed.Length + 1);
					curveData.CurveData = readerPuls.PullUpFilteredCurve.Uncompressed;
					curveData.Status = CurveDataP3.CurveStates.valid;
					curveData.BereichseingrenzungStart = -curveData.XOffset;
					curveData.BereichseingrenzungEnd = endIndex;

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.EchoCurveP3] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, curveData.Serialize());
					es[curveCnt].Items[(int)EchoShot.EchoShotItems.MB_Ende] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, endIndex.ToString());
				}
				if (readerPuls.EchoList != null)
				{
					// One EchoDataElementP3 per listed echo; Start, Length and Distance are
					// converted to SI length, and the probability, amplitude, reliability and
					// mobility values are copied as they are.
					EchosDataP3 echosData = new EchosDataP3();
					EchoDataElementP3 [] echoDataElement = new EchoDataElementP3[readerPuls.EchoList.EchoCount];
					echosData.AnzahlEchos = readerPuls.EchoList.EchoCount;
					echosData.Status = EchosDataP3.CurveStates.valid;
					for (int i = 0; i < readerPuls.EchoList.EchoCount; i++)
					{
						EchoDataElementP3 element = new EchoDataElementP3();
						element.IdNr = (int)readerPuls.EchoList.Items[i].Id;
						tmp = UnitConversionTable.ConvertUnit((double)readerPuls.EchoList.Items[i].Start, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Anfang = tmp;
						tmp = UnitConversionTable.ConvertUnit((double)readerPuls.EchoList.Items[i].Length, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Laenge = tmp;
						tmp = UnitConversionTable.ConvertUnit((double)readerPuls.EchoList.Items[i].Distance, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Ort = tmp;
						element.Stoerechow = readerPuls.EchoList.Items[i].FalseEchoProb;
						element.Amplitude =  readerPuls.EchoList.Items[i].Amplitude;
						element.Messsicherheit = readerPuls.EchoList.Items[i].SignalReliability;
						element.Mobilitaet = readerPuls.EchoList.Items[i].Mobility;
                        element.Fuellstandsw = readerPuls.EchoList.Items[i].LevelEchoProbability;
						echoDataElement [i] = element;
					}
					echosData.EchoDatenP3 = echoDataElement;

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echos] = new EchoShotItem(EchoShot.EchoShotItems.Echos, echosData.Serialize());
				}
				if (readerPuls.AddCurveData != null)
				{
					// Positions and ranges are converted like the curve axis. The distance, its
					// status, the level echo status and id, and the vessel height are then also
					// stored as separate EchoShot items.
					AdditionalInformationEchoCurveP3 addInfo = new AdditionalInformationEchoCurveP3();
					addInfo.Referenceposition =  UnitConversionTable.ConvertUnit(referenzechoPosition, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.ReferenceMaxPosition =  UnitConversionTable.ConvertUnit(referenzechoPositionMax, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.Distance = UnitConversionTable.ConvertUnit((double)readerPuls.AddCurveData.Distance, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.DistanceStatus = readerPuls.AddCurveData.DistanceStatus;
					addInfo.FocusRangeEnd = UnitConversionTable.ConvertUnit((double)readerPuls.AddCurveData.FocusRangeEnd, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.FocusRangeStart = UnitConversionTable.ConvertUnit((double)readerPuls.AddCurveData.FocusRangeStart, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.LevelEchoId = readerPuls.AddCurveData.LevelEchoId;
					addInfo.LevelEchoStatus = readerPuls.AddCurveData.LevelEchoStatus;
					addInfo.MaxAdjustment = UnitConversionTable.ConvertUnit((double)readerPuls.AddCurveData.MaxAdjustment, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.MinAdjustment = UnitConversionTable.ConvertUnit((double)readerPuls.AddCurveData.MinAdjustment, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.VesselHeight = UnitConversionTable.ConvertUnit((double)readerPuls.AddCurveData.VesselHeight, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.AddRange = UnitConversionTable.ConvertUnit((double)readerPuls.AddCurveData.AddRange, HartUnitCode, (int)UnitList.HartInSIConstants.Length);

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurve] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurve, addInfo.Serialize());

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Distanz] = new EchoShotItem(EchoShot.EchoShotItems.Distanz, addInfo.Distance.ToString());
					// Distance statuses 0 and 1 both map to "0"; any other status is stored as its
					// own number, e.g. 4 stays "4".
					if ((addInfo.DistanceStatus == 0) || (addInfo.DistanceStatus == 1))
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status, "0");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status, addInfo.DistanceStatus.ToString());

					// Echo_vermessen is "1" only for a level echo status of 0.
					if (addInfo.LevelEchoStatus == 0)
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen, "1");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen, "0");

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echos_vermessen_id] = new EchoShotItem(EchoShot.EchoShotItems.Echos_vermessen_id, addInfo.LevelEchoId.ToString());
					es[curveCnt].Items[(int)EchoShot.EchoShotItems.VesselHeight_MeasureEnd] = new EchoShotItem(EchoShot.EchoShotItems.VesselHeight_MeasureEnd, addInfo.VesselHeight.ToString());
				}
				// For the comparison curve the results also go into instance variables: the OLE
				// date as text, '#', the serialized data, then '#' padding (three for the curve,
				// two for the echo data). A later curve overwrites an earlier one, and the block
				// after the loop clears everything unless exactly one curve came back.
				if (storageSel == StorageSelection.comparisonCurve)
				{
					if (devData.Variables["ComparisonEchoCurve"] != null)
					{
						string tmpStr = es[curveCnt].DateValue.ToString() + "#";
						CurveDataP3 dat = (CurveDataP3)es[curveCnt].GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3);
						if (dat != null) 
							tmpStr += dat.Serialize();
						tmpStr += "#";
						tmpStr += "#";
						tmpStr += "#";
						devData.Variables["ComparisonEchoCurve"].ValueStr = tmpStr;
						devData.Variables["ComparisonEchoCurve"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					if (devData.Variables["ComparisonEchoData"] != null)
					{
						string tmpStr = es[curveCnt].DateValue.ToString() + "#";
						EchosDataP3 dat = (EchosDataP3)es[curveCnt].GetItemData((int)EchoShot.EchoShotItems.Echos);
						if (dat != null) 
							tmpStr += dat.Serialize();
						tmpStr += "#";
						tmpStr += "#";
						devData.Variables["ComparisonEchoData"].ValueStr = tmpStr;
						devData.Variables["ComparisonEchoData"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					if (devData.Variables["ComparisonEchoCurveAddData"] != null)
					{
						if (es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurve] != null)
						{
							devData.Variables["ComparisonEchoCurveAddData"].ValueStr = es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurve].SerializedData;
							devData.Variables["ComparisonEchoCurveAddData"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						}
					}
					// Both time variables receive the timestamp in seconds, so UploadRequired
					// later compares the device counter against this value.
					devData.GetVariable(_echoStorageComparisonCurveTime).ValueStr = this.currentComparisonCurveDate.ToString();
					devData.GetVariable(_echoStorageComparisonCurveTime).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					devData.GetVariable("ComparisonEchoCurve_Time").ValueStr = this.currentComparisonCurveDate.ToString();
					devData.GetVariable("ComparisonEchoCurve_Time").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				}
			}
			// Unless exactly one curve was decoded, the comparison variables are cleared; with a
			// count of 2 both iterations write them and SetEmptyCurve then empties them.
			if((storageSel == StorageSelection.comparisonCurve) && (anzahlKurven != 1))
				SetEmptyCurve();
			return true;
		}
		/// <summary>
		/// Flex variant of the same byte layout. The curve goes into EchoCurveP3 and
		/// AdditionalInformationEchoCurveFlexP3, and interface values are kept separately from total level values.
		/// </summary>
		private bool evalDataFlex()
		{
			byte[] data = new byte[this.curveData.Count];
			this.curveData.CopyTo(data);		
			double tmp;
			int pos = 0;
			// Same header as the Puls layout: curve count, status byte, two-byte unit code mapped
			// through the unit table.
			int anzahlKurven = data[pos++];
			byte HartStatusByte = data[pos++];
			int HartUnitCode = (int)ByteArray.BytesToLongVVO2(data, pos, 2, false);
			pos += 2;
			UnitList unit = new UnitList( context.TypeData.UnitTableSelection );
			HartUnitCode = unit.GetHartUnit(HartUnitCode);

			this.es = new EchoShot[anzahlKurven];
			for (int curveCnt = 0; curveCnt < anzahlKurven; curveCnt++)
			{
				// Same four-byte check as the Puls path; a false return leaves the remaining
				// entries of es null.
				if (pos > data.Length - 4)
					return false;
				this.currentComparisonCurveDate = (uint)ByteArray.BytesToLongVVO2(data, pos, 4, false); pos += 4;
				ResponseDataReaderFlex readerFlex = new ResponseDataReaderFlex();
				readerFlex.Read(data, true, ref pos);
				readerFlex.Read(data, true, ref pos);
				readerFlex.Read(data, true, ref pos);

				es[curveCnt] = new EchoShot();
				es[curveCnt].DateValue = new DateTime(1970,1,1).AddSeconds(this.currentComparisonCurveDate).ToOADate();

				// This path requires both the raw curve and its uncompressed samples, whereas the
				// Puls and FMCW paths check only the curve object.
				if ((readerFlex.RawEchoCurve != null) && (readerFlex.RawEchoCurve.Uncompressed != null))
				{
					CurveDataP3 curveData = new CurveDataP3( CurveDataP3.CurveTypesP3.echo );
					curveData.Version = "3";
					tmp = UnitConversionTable.ConvertUnit((double)readerFlex.RawEchoCurve.XScale, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					curveData.XScale = tmp;
					tmp = UnitConversionTable.ConvertUnit((double)readerFlex.RawEchoCurve.XOffset, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					curveData.XOffset = tmp;
					// Unlike the Puls and FMCW curves, Y scale and offset are divided by 1000000
					// here; the end of range uses the same formula as there.
					curveData.YScale = readerFlex.RawEchoCurve.YScale / 1000000;
					curveData.YOffset = readerFlex.RawEchoCurve.YOffset / 1000000;
					double start = curveData.XScale;
					double endIndex = -curveData.XOffset + curveData.XScale * (readerFlex.RawEchoCurve.Uncompressed.Length + 1);
					curveData.CurveData = readerFlex.RawEchoCurve.Uncompressed;
					curveData.Status = CurveDataP3.CurveStates.valid;
					curveData.BereichseingrenzungStart = -curveData.XOffset;
					curveData.BereichseingrenzungEnd = endIndex;

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.EchoCurveP3] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, curveData.Serialize());
					es[curveCnt].Items[(int)EchoShot.EchoShotItems.MB_Ende] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, endIndex.ToString());
				}
				if (readerFlex.EchoList != null)
				{
					EchosDataP3 echosData = new EchosDataP3();
					EchoDataElementP3[] echoDataElement = new EchoDataElementP3[readerFlex.EchoList.EchoCount];
					echosData.AnzahlEchos = readerFlex.EchoList.EchoCount;
					echosData.Status = EchosDataP3.CurveStates.valid;
					for (int i = 0; i < readerFlex.EchoList.EchoCount; i++)
					{
						EchoDataElementP3 element = new EchoDataElementP3();
						element.IdNr = (int)readerFlex.EchoList.Items[i].Id;
						tmp = UnitConversionTable.ConvertUnit((double)readerFlex.EchoList.Items[i].Start, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Anfang = tmp;
						tmp = UnitConversionTable.ConvertUnit((double)readerFlex.EchoList.Items[i].Length, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Laenge = tmp;
						tmp = UnitConversionTable.ConvertUnit((double)readerFlex.EchoList.Items[i].Distance, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Ort = tmp;
						// Amplitude and signal reliability are divided by 1000 as floats, e.g.
						// 1500 gives 1.5; Stoerechow isn't set in this path.
						element.Amplitude =  readerFlex.EchoList.Items[i].Amplitude / 1000f;
						element.Messsicherheit = readerFlex.EchoList.Items[i].SignalReliability / 1000f;
						element.Mobilitaet = readerFlex.EchoList.Items[i].Mobility;
						element.Fuellstandsw = readerFlex.EchoList.Items[i].LevelEchoProbability;
						echoDataElement [i] = element;
					}
					echosData.EchoDatenP3 = echoDataElement;

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echos] = new EchoShotItem(EchoShot.EchoShotItems.Echos, echosData.Serialize());
				}
				if (readerFlex.AddCurveData != null)
				{
					// Positions and ranges are converted to SI length, while statuses, echo ids
					// and TrennschichtAktiv are copied unchanged.
					AdditionalInformationEchoCurveP3Flex addInfo = new AdditionalInformationEchoCurveP3Flex();
					addInfo.AbgleichMinGesamtfuellstand =  UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.AbgleichMinGesamtfuellstand, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.AbgleichMaxGesamtfuellstand = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.AbgleichMaxGesamtfuellstand, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.EchoStatusGesamtfuellstand = readerFlex.AddCurveData.EchoStatusGesamtfuellstand;
					addInfo.EchoIDGesamtfuellstand = readerFlex.AddCurveData.EchoIDGesamtfuellstand;
					addInfo.MesswertGesamtfuellstand = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.MesswertGesamtfuellstand, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.MesswertstatusGesamtfuellstand = readerFlex.AddCurveData.MesswertstatusGesamtfuellstand;
					addInfo.FokussierbereichAnfang = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.FokussierbereichAnfang, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.FokussierbereichEnde = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.FokussierbereichEnde, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.AbgleichMinTrennschicht = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.AbgleichMinTrennschicht, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.AbgleichMaxTrennschicht = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.AbgleichMaxTrennschicht, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.EchoStatusTrennschicht = readerFlex.AddCurveData.EchoStatusTrennschicht;
					addInfo.EchoIDTrennschicht = readerFlex.AddCurveData.EchoIDTrennschicht;
					addInfo.MesswertTrennschicht = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.MesswertTrennschicht, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.MesswertstatusTrennschicht = readerFlex.AddCurveData.MesswertstatusTrennschicht;
					addInfo.FokussierbereichTrennschichtAnfang = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.FokussierbereichTrennschichtAnfang, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.FokussierbereichTrennschichtEnde = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.FokussierbereichTrennschichtEnde, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.SicherheitAmSondenende = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.SicherheitAmSondenende, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.SondenLaenge = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.SondenLaenge, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.TrennschichtAktiv = readerFlex.AddCurveData.TrennschichtAktiv;
					addInfo.EndeWirksameStoersignalausblendung = UnitConversionTable.ConvertUnit(readerFlex.AddCurveData.EndeWirksameStoersignalausblendung, HartUnitCode, (int)UnitList.HartInSIConstants.Length);

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3, addInfo.Serialize());

					// Distanz, Dist_Status, Echo_vermessen and Echos_vermessen_id come from the
					// Gesamtfuellstand fields; the _2 items further down come from the
					// Trennschicht fields.
					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Distanz] = new EchoShotItem(EchoShot.EchoShotItems.Distanz, addInfo.MesswertGesamtfuellstand.ToString());
					if ((addInfo.MesswertstatusGesamtfuellstand == 0) || (addInfo.MesswertstatusGesamtfuellstand == 1))
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status, "0");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status, addInfo.MesswertstatusGesamtfuellstand.ToString());

					// Here echo statuses 0 and 3 both count as measured ("1"), whereas the Puls
					// and FMCW paths accept only 0.
					if ((addInfo.EchoStatusGesamtfuellstand == 0) || (addInfo.EchoStatusGesamtfuellstand == 3))
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen, "1");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen, "0");

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echos_vermessen_id] = new EchoShotItem(EchoShot.EchoShotItems.Echos_vermessen_id, addInfo.EchoIDGesamtfuellstand.ToString());
					if ((addInfo.MesswertstatusTrennschicht == 0) || (addInfo.MesswertstatusTrennschicht == 1))
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status_2] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status_2, "0");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status_2] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status_2, addInfo.MesswertstatusTrennschicht.ToString());

					if ((addInfo.EchoStatusTrennschicht == 0) || (addInfo.EchoStatusTrennschicht == 3))
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen_2] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen_2, "1");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen_2] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen_2, "0");

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echos_vermessen_2_id] = new EchoShotItem(EchoShot.EchoShotItems.Echos_vermessen_2_id, addInfo.EchoIDTrennschicht.ToString());
					// VesselHeight_MeasureEnd is the converted SondenLaenge plus
					// SicherheitAmSondenende, e.g. 4.0 and 0.2 give 4.2.
					es[curveCnt].Items[(int)EchoShot.EchoShotItems.VesselHeight_MeasureEnd] = new EchoShotItem(EchoShot.EchoShotItems.VesselHeight_MeasureEnd, (addInfo.SondenLaenge + addInfo.SicherheitAmSondenende).ToString());
				}
				// Same comparison-curve handling as the Puls path, except that
				// ComparisonEchoCurveAddData takes the AdditionalInformationEchoCurveFlexP3 item.
				if (storageSel == StorageSelection.comparisonCurve)
				{
					if (devData.Variables["ComparisonEchoCurve"] != null)
					{
						string tmpStr = es[curveCnt].DateValue.ToString() + "#";
						CurveDataP3 dat = (CurveDataP3)es[curveCnt].GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3);
						if (dat != null) 
							tmpStr += dat.Serialize();
						tmpStr += "#";
						tmpStr += "#";
						tmpStr += "#";
						devData.Variables["ComparisonEchoCurve"].ValueStr = tmpStr;
						devData.Variables["ComparisonEchoCurve"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					if (devData.Variables["ComparisonEchoData"] != null)
					{
						string tmpStr = es[curveCnt].DateValue.ToString() + "#";
						EchosDataP3 dat = (EchosDataP3)es[curveCnt].GetItemData((int)EchoShot.EchoShotItems.Echos);
						if (dat != null) 
							tmpStr += dat.Serialize();
						tmpStr += "#";
						tmpStr += "#";
						devData.Variables["ComparisonEchoData"].ValueStr = tmpStr;
						devData.Variables["ComparisonEchoData"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					if (devData.Variables["ComparisonEchoCurveAddData"] != null)
					{
						if (es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3] != null)
						{
							devData.Variables["ComparisonEchoCurveAddData"].ValueStr = es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3].SerializedData;
							devData.Variables["ComparisonEchoCurveAddData"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						}
					}
					devData.GetVariable(_echoStorageComparisonCurveTime).ValueStr = this.currentComparisonCurveDate.ToString();
					devData.GetVariable(_echoStorageComparisonCurveTime).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					devData.GetVariable("ComparisonEchoCurve_Time").ValueStr = this.currentComparisonCurveDate.ToString();
					devData.GetVariable("ComparisonEchoCurve_Time").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				}
			}
			if((storageSel == StorageSelection.comparisonCurve) && (anzahlKurven != 1))
				SetEmptyCurve();
			return true;
		}
		/// <summary>
		/// Same byte layout, checks and mapping as evalDataPuls, reading each curve with
		/// ResponseDataReaderFmcw; the additional data lands in AdditionalInformationEchoCurve.
		/// </summary>
		private bool evalDataFMCW()
		{
			byte[] data = new byte[this.curveData.Count];
			this.curveData.CopyTo(data);		
			double referenzechoPosition = 0;
			double referenzechoPositionMax = 0;
			double tmp;
			int pos = 0;
			int anzahlKurven = data[pos++];
			byte HartStatusByte = data[pos++];
			int HartUnitCode = (int)ByteArray.BytesToLongVVO2(data, pos, 2, false);
			pos += 2;
			UnitList unit = new UnitList( context.TypeData.UnitTableSelection );
			HartUnitCode = unit.GetHartUnit(HartUnitCode);

			this.es = new EchoShot[anzahlKurven];
			// One pass per curve in the header count; a count of 0 leaves es empty and goes
			// straight to clearing the comparison variables.
			for (int curveCnt = 0; curveCnt < anzahlKurven; curveCnt++)
			{
				if (pos > data.Length - 4)
					return false;
				this.currentComparisonCurveDate = (uint)ByteArray.BytesToLongVVO2(data, pos, 4, false); pos += 4;
				ResponseDataReaderFmcw readerFmcw = new ResponseDataReaderFmcw();
				readerFmcw.Read(data, true, ref pos);
				readerFmcw.Read(data, true, ref pos);
				readerFmcw.Read(data, true, ref pos);

				es[curveCnt] = new EchoShot();
				es[curveCnt].DateValue = new DateTime(1970,1,1).AddSeconds(this.currentComparisonCurveDate).ToOADate();

				if (readerFmcw.PullUpFilteredCurve != null)
				{
					CurveDataP3 curveData = new CurveDataP3( CurveDataP3.CurveTypesP3.echo );
					curveData.Version = "3";
					tmp = UnitConversionTable.ConvertUnit((double)readerFmcw.PullUpFilteredCurve.XScale, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					curveData.XScale = tmp;
					tmp = UnitConversionTable.ConvertUnit((double)readerFmcw.PullUpFilteredCurve.XOffset, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					curveData.XOffset = tmp;
					curveData.YScale = readerFmcw.PullUpFilteredCurve.YScale;
					curveData.YOffset = readerFmcw.PullUpFilteredCurve.YOffset;
					referenzechoPosition = readerFmcw.PullUpFilteredCurve.ReferenceEchoPosition;
					referenzechoPositionMax = readerFmcw.PullUpFilteredCurve.ReferenzechoPositionMax;
					// End of range is -XOffset + XScale × (samples + 1), the same as for Puls
					// curves, and is also stored as MB_Ende.
					double endIndex = -curveData.XOffset + curveData.XScale * (readerFmcw.PullUpFilteredCurve.Uncompressed.Length + 1);
					curveData.CurveData = readerFmcw.PullUpFilteredCurve.Uncompressed;
					curveData.Status = CurveDataP3.CurveStates.valid;
					curveData.BereichseingrenzungStart = -curveData.XOffset;
					curveData.BereichseingrenzungEnd = endIndex;

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.EchoCurveP3] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveP3, curveData.Serialize());
					es[curveCnt].Items[(int)EchoShot.EchoShotItems.MB_Ende] = new EchoShotItem(EchoShot.EchoShotItems.MB_Ende, endIndex.ToString());
				}
				if (readerFmcw.EchoList != null)
				{
					EchosDataP3 echosData = new EchosDataP3();
					EchoDataElementP3 [] echoDataElement = new EchoDataElementP3[readerFmcw.EchoList.EchoCount];
					echosData.AnzahlEchos = readerFmcw.EchoList.EchoCount;
					echosData.Status = EchosDataP3.CurveStates.valid;
					for (int i = 0; i < readerFmcw.EchoList.EchoCount; i++)
					{
						EchoDataElementP3 element = new EchoDataElementP3();
						element.IdNr = (int)readerFmcw.EchoList.Items[i].Id;
						tmp = UnitConversionTable.ConvertUnit((double)readerFmcw.EchoList.Items[i].Start, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Anfang = tmp;
						tmp = UnitConversionTable.ConvertUnit((double)readerFmcw.EchoList.Items[i].Length, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Laenge = tmp;
						tmp = UnitConversionTable.ConvertUnit((double)readerFmcw.EchoList.Items[i].Distance, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
						element.Ort = tmp;
						element.Stoerechow = readerFmcw.EchoList.Items[i].FalseEchoProb;
						element.Amplitude =  readerFmcw.EchoList.Items[i].Amplitude;
						element.Messsicherheit = readerFmcw.EchoList.Items[i].SignalReliability;
						element.Mobilitaet = readerFmcw.EchoList.Items[i].Mobility;
						element.Fuellstandsw = readerFmcw.EchoList.Items[i].LevelEchoProbability;
						echoDataElement [i] = element;
					}
					echosData.EchoDatenP3 = echoDataElement;

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echos] = new EchoShotItem(EchoShot.EchoShotItems.Echos, echosData.Serialize());
				}
				if (readerFmcw.AddCurveData != null)
				{
					AdditionalInformationEchoCurveP3 addInfo = new AdditionalInformationEchoCurveP3();
					addInfo.Referenceposition =  UnitConversionTable.ConvertUnit(referenzechoPosition, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.ReferenceMaxPosition =  UnitConversionTable.ConvertUnit(referenzechoPositionMax, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.Distance = UnitConversionTable.ConvertUnit((double)readerFmcw.AddCurveData.Distance, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.DistanceStatus = readerFmcw.AddCurveData.DistanceStatus;
					addInfo.FocusRangeEnd = UnitConversionTable.ConvertUnit((double)readerFmcw.AddCurveData.FocusRangeEnd, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.FocusRangeStart = UnitConversionTable.ConvertUnit((double)readerFmcw.AddCurveData.FocusRangeStart, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.LevelEchoId = readerFmcw.AddCurveData.LevelEchoId;
					addInfo.LevelEchoStatus = readerFmcw.AddCurveData.LevelEchoStatus;
					addInfo.MaxAdjustment = UnitConversionTable.ConvertUnit((double)readerFmcw.AddCurveData.MaxAdjustment, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.MinAdjustment = UnitConversionTable.ConvertUnit((double)readerFmcw.AddCurveData.MinAdjustment, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.VesselHeight = UnitConversionTable.ConvertUnit((double)readerFmcw.AddCurveData.VesselHeight, HartUnitCode, (int)UnitList.HartInSIConstants.Length);
					addInfo.AddRange = UnitConversionTable.ConvertUnit((double)readerFmcw.AddCurveData.AddRange, HartUnitCode, (int)UnitList.HartInSIConstants.Length);

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurve] = new EchoShotItem(EchoShot.EchoShotItems.AdditionalInformationEchoCurve, addInfo.Serialize());

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Distanz] = new EchoShotItem(EchoShot.EchoShotItems.Distanz, addInfo.Distance.ToString());
					// Distance statuses 0 and 1 map to "0"; a level echo status of 0 marks the
					// echo as measured.
					if ((addInfo.DistanceStatus == 0) || (addInfo.DistanceStatus == 1))
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status, "0");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Dist_Status] = new EchoShotItem(EchoShot.EchoShotItems.Dist_Status, addInfo.DistanceStatus.ToString());

					if (addInfo.LevelEchoStatus == 0)
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen, "1");
					else
						es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echo_vermessen] = new EchoShotItem(EchoShot.EchoShotItems.Echo_vermessen, "0");

					es[curveCnt].Items[(int)EchoShot.EchoShotItems.Echos_vermessen_id] = new EchoShotItem(EchoShot.EchoShotItems.Echos_vermessen_id, addInfo.LevelEchoId.ToString());
					es[curveCnt].Items[(int)EchoShot.EchoShotItems.VesselHeight_MeasureEnd] = new EchoShotItem(EchoShot.EchoShotItems.VesselHeight_MeasureEnd, addInfo.VesselHeight.ToString());
				}
				// A later curve overwrites the variables written for an earlier one; the check
				// after the loop clears them unless exactly one curve came back.
				if (storageSel == StorageSelection.comparisonCurve)
				{
					if (devData.Variables["ComparisonEchoCurve"] != null)
					{
						string tmpStr = es[curveCnt].DateValue.ToString() + "#";
						CurveDataP3 dat = (CurveDataP3)es[curveCnt].GetItemData((int)EchoShot.EchoShotItems.EchoCurveP3);
						if (dat != null) 
							tmpStr += dat.Serialize();
						tmpStr += "#";
						tmpStr += "#";
						tmpStr += "#";
						devData.Variables["ComparisonEchoCurve"].ValueStr = tmpStr;
						devData.Variables["ComparisonEchoCurve"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					if (devData.Variables["ComparisonEchoData"] != null)
					{
						string tmpStr = es[curveCnt].DateValue.ToString() + "#";
						EchosDataP3 dat = (EchosDataP3)es[curveCnt].GetItemData((int)EchoShot.EchoShotItems.Echos);
						if (dat != null) 
							tmpStr += dat.Serialize();
						tmpStr += "#";
						tmpStr += "#";
						devData.Variables["ComparisonEchoData"].ValueStr = tmpStr;
						devData.Variables["ComparisonEchoData"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					}
					if (devData.Variables["ComparisonEchoCurveAddData"] != null)
					{
						if (es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurve] != null)
						{
							devData.Variables["ComparisonEchoCurveAddData"].ValueStr = es[curveCnt].Items[(int)EchoShot.EchoShotItems.AdditionalInformationEchoCurve].SerializedData;
							devData.Variables["ComparisonEchoCurveAddData"].Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						}
					}
					devData.GetVariable(_echoStorageComparisonCurveTime).ValueStr = this.currentComparisonCurveDate.ToString();
					devData.GetVariable(_echoStorageComparisonCurveTime).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
					devData.GetVariable("ComparisonEchoCurve_Time").ValueStr = this.currentComparisonCurveDate.ToString();
					devData.GetVariable("ComparisonEchoCurve_Time").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
				}
			}
			// With zero or several curves the comparison variables are cleared, as in the other
			// evaluators.
			if((storageSel == StorageSelection.comparisonCurve) && (anzahlKurven != 1))
				SetEmptyCurve();
			return true;
		}
		/// <summary>
		/// Clears the three comparison variables and both time variables while marking each as
		/// loaded. The time becomes "0" as text and 0 as a long, so UploadRequired sees any
		/// positive device counter as newer.
		/// </summary>
		private void SetEmptyCurve()
		{
			devData.GetVariable("ComparisonEchoCurve").ValueStr = "";
			devData.GetVariable("ComparisonEchoCurve").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			devData.GetVariable("ComparisonEchoData").ValueStr = "";
			devData.GetVariable("ComparisonEchoData").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			devData.GetVariable("ComparisonEchoCurveAddData").ValueStr = "";
			devData.GetVariable("ComparisonEchoCurveAddData").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			devData.GetVariable(_echoStorageComparisonCurveTime).ValueStr = "0";
			devData.GetVariable(_echoStorageComparisonCurveTime).Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
			devData.GetVariable("ComparisonEchoCurve_Time").ValueLong = 0;
			devData.GetVariable("ComparisonEchoCurve_Time").Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
		}
		/// <summary>
		/// Two-phase step, like every request method here. The first call builds a
		/// StoreCurveRequest download with a selection byte of 1 for stored curves and 0 for the
		/// comparison curve, and sets loop so polling starts at once. Later calls poll until
		/// PollAsync reports completion and then check the comm status.
		/// </summary>
		private bool storeCurveRequest()
		{
			if(!this.StateInitialized)
			{
				this.packetSize = (ushort)(commServer.MaxDataLenResp - 10);		
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_StoreCurveRequest, context.DeviceTypeId));

				CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[1];
				if (storageSel == StorageSelection.storedCurves)
					vvoStructElement[0] = new CommPacket.VvoStructElement("selection", "UBYTE", 1);
				else
					vvoStructElement[0] = new CommPacket.VvoStructElement("selection", "UBYTE", 0);
				comm.SetDataStructG3(1, ref vvoStructElement);
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if(comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
                        loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Reads StoreCurveResponse as busy, type and error bytes. A non-zero busy clears
		/// StateInitialized without setting loop, so a fresh read is sent on a later doJob pass.
		/// Busy 0 with error 0 succeeds, and busy 0 with any error fails.
		/// </summary>
		private bool waitStoreCurveRequest()
		{
			if(!this.StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_StoreCurveResponse, context.DeviceTypeId));
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
						CommPacket.VvoStructElement [] vvoStructElement = new CommPacket.VvoStructElement[3];
						vvoStructElement[0] = new CommPacket.VvoStructElement("busy", "UBYTE");
						vvoStructElement[1] = new CommPacket.VvoStructElement("type", "UBYTE");
						vvoStructElement[2] = new CommPacket.VvoStructElement("error", "UBYTE");
						comm.GetDataStructG3(1, ref vvoStructElement);
						if (vvoStructElement[0].GetDataByte == 0)
							if (vvoStructElement[2].GetDataByte == 0)
							{
                                loop = true;
								return true;
							}
							else
							{
								setErrorStat();
								return false;
							}
						else
						{
							this.StateInitialized = false;
							return false;
						}
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Stored curves are requested by a date range from 0 to 0xFFFFFFFE seconds, along with
		/// packet size, gui_Id and a timeout byte of 60. The comparison-curve request carries only
		/// those last three. The local byte timeout is separate from the timeout field.
		/// </summary>
		private bool loadCurveRequest()
		{
			if(!this.StateInitialized)
			{
				byte timeout = 60;

				this.packetSize = (ushort)(commServer.MaxDataLenResp - 10);		
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				if(storageSel == StorageSelection.storedCurves)
				{
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_LoadStoredEchoCurveRequest_Date, context.DeviceTypeId));
					CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[5];
					vvoStructElement[0] = new CommPacket.VvoStructElement("StartTime_s","ULONG",0);
					vvoStructElement[1] = new CommPacket.VvoStructElement("StopTime_s","ULONG",0xFFFFFFFE);
					vvoStructElement[2] = new CommPacket.VvoStructElement("PacketSize","UWORD",this.packetSize);
					vvoStructElement[3] = new CommPacket.VvoStructElement("Gui_Id","UWORD",this.gui_Id);
					vvoStructElement[4] = new CommPacket.VvoStructElement("Timeout","UBYTE",timeout);
					comm.SetDataStructG3(1,ref vvoStructElement);
				}
				else
				{
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_LoadEchoCurveRequest, context.DeviceTypeId));
					CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[3];
					vvoStructElement[0] = new CommPacket.VvoStructElement("PacketSize","UWORD",this.packetSize);
					vvoStructElement[1] = new CommPacket.VvoStructElement("Gui_Id","UWORD",this.gui_Id);
					vvoStructElement[2] = new CommPacket.VvoStructElement("Timeout","UBYTE",timeout);
					comm.SetDataStructG3(1,ref vvoStructElement);
				}
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
                        loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Reads the load response as GUI_Id and a status byte. Status 0 re-reads on a later pass.
		/// Status 2 ends a comparison-curve load with cleared variables and doneOK, set here
		/// directly, but fails a stored-curve load. Status 1 or any other value moves on to the
		/// packet count.
		/// </summary>
		private bool waitLoadCurveRequest()
		{
			if(!this.StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_LoadEchoCurveResponse, context.DeviceTypeId));
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
                {
                    commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
						CommPacket.VvoStructElement [] vvoStructElement = new CommPacket.VvoStructElement[2];
						vvoStructElement[0] = new CommPacket.VvoStructElement("GUI_Id","UWORD");
						vvoStructElement[1] = new CommPacket.VvoStructElement("Status","UBYTE");
						comm.GetDataStructG3(1, ref vvoStructElement);
						switch (vvoStructElement[1].GetDataByte)
						{
							case 0:
								this.StateInitialized = false;
								return false;
							case 2:
								if(storageSel == StorageSelection.comparisonCurve)
								{
									SetEmptyCurve();
									state = States.doneOK;
								}
								else
									setErrorStat();
								return false;
							case 1:
							default:
						        loop = true;
								return true;
						}
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Reads the PacketCount reported by the device once the load request has been accepted;
		/// success lets readData start at packet 0 in the same doJob call.
		/// </summary>
		private bool readPacketCount()
		{
			if(!this.StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_GetPacketCountResponse, context.DeviceTypeId));
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
						CommPacket.VvoStructElement [] vvoStructElement = new CommPacket.VvoStructElement[1];
						vvoStructElement[0] = new CommPacket.VvoStructElement("PacketCount","ULONG");
						comm.GetDataStructG3(1, ref vvoStructElement);
						this.packetCount = vvoStructElement[0].GetDataUInt32;
						this.packetNo = 0;
						loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Reads packets one at a time and appends them to curveData. A matching number advances
		/// packetNo, and the packet where packetNo + 1 reaches packetCount switches to
		/// transmissionFinished. With packetCount 3, packets 0, 1 and 2 are read and the third ends
		/// it. A mismatch goes through setPacketPointer.
		/// </summary>
		private bool readData()
		{
			if(!this.StateInitialized)
			{
				// A count of 0 fails before any read, so an empty transfer never reaches the
				// evaluators.
				if (this.packetCount > 0)
				{
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_ReadPacketData, context.DeviceTypeId));
					this.StateInitialized = true;
                    loop = true;
				}
				else
				{
					this.setErrorStat();
					return false;
				}
				return false;
			}
			else
			{
				if(comm.PollAsync())
				{
					// Progress within the read step is packetNo / (packetCount + 1): packet 2 of 4
					// reports 0.4.
					progress = progressData.GetProgressInfo((int)state, (double)this.packetNo / (double)(this.packetCount + 1.0), this.jobType);

					commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
						CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[2];
						vvoStructElement[0] = new CommPacket.VvoStructElement("PacketNumber", "ULONG");
						vvoStructElement[1] = new CommPacket.VvoStructElement("Data", "BYTEARRAY");

						comm.GetDataStructG3(1, ref vvoStructElement);
						uint packeteNummer = vvoStructElement[0].GetDataUInt32;
						byte[] data = vvoStructElement[1].Data as byte[];

						// Only the expected packet is kept; any other number is dropped without
						// touching curveData.
						if (packeteNummer == packetNo)
						{
							for (int i = 0; i < data.Length; i++)
								curveData.Add(data[i]);
							// The last packet returns true with the state already set, so doJob
							// only resets the flag.
							if (this.packetNo + 1 >= this.packetCount)
							{
								this.state = States.transmissionFinished;
                                loop = true;
								return true;
							}
							this.packetNo++;
							this.state = States.readData;
							this.StateInitialized = false;
						}
						else
						{
							retryCount++;
							// The fourth mismatch over the transfer fails the job; earlier ones
							// move the device's pointer back to packetNo.
							if (retryCount > 3)
							{
								setErrorStat();
								return false;
							}
							this.state = States.setPacketPointer;
							this.StateInitialized = false;
						}
						// Reached after a kept packet or a scheduled pointer reset, so the timeout
						// restarts and the next packet is sent in the same doJob call.
						timeout = new CommJob.TimeoutCheck(60);
                        loop = true;
						return false;
					}
					else
					{
						// On a failed status the same packet is requested again while
						// waitForSensor(comm, 1) holds and the timeout isn't over; otherwise the
						// job fails.
						if (base.waitForSensor(comm, 1) && !timeout.TimeOver)
							this.StateInitialized = false;
						else
							setErrorStat();
						return false;
					}
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Sends gui_Id and the expected packetNo with SetPacketPointer. Completion of the poll
		/// alone moves back to readData, since the comm status isn't read here; doJob then sets the
		/// same state again and restarts the timeout.
		/// </summary>
		private bool setPacketPointer()
		{
			if(!this.StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_SetPacketPointer, context.DeviceTypeId));
				CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[2];
				vvoStructElement[0] = new CommPacket.VvoStructElement("Gui_Id","UWORD",this.gui_Id);
				vvoStructElement[1] = new CommPacket.VvoStructElement("packetNo","ULONG",this.packetNo);

				comm.SetDataStructG3(1,ref vvoStructElement);
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					this.state = States.readData;
					this.StateInitialized = false;
                    loop = true;
					return true;
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Sends TransmissionFinished with gui_Id and succeeds once the poll completes, without
		/// reading the comm status. It runs both after a full transfer and on the terminate path.
		/// </summary>
		private bool transmissionFinished()
		{
			if(!this.StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_TransmissionFinished, context.DeviceTypeId));
				CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[1];
				vvoStructElement[0] = new CommPacket.VvoStructElement("Gui_Id","UWORD",gui_Id);
				comm.SetDataStructG3(1,ref vvoStructElement);
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
                {
                    loop = true;
					return true;
                }
				else
					return false;
			}
		}
		/// <summary>
		/// Stop sends one StopRecordingMemory parameter with enable 0. Start sends three parameters
		/// in one packet: the recording mode, the trigger parameters, and StopRecordingMemory with
		/// enable 1. Their values are attributes of the request's Download element, under names
		/// taken from P3Functions.
		/// </summary>
		private bool startStopRecording()
		{
			if(!this.StateInitialized)
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
				if (actionSel == ActionSelection.stopRecording)
				{
					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_StopRecordingMemory, context.DeviceTypeId));

					CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[1];
					vvoStructElement[0] = new CommPacket.VvoStructElement("enable", "UBYTE", 0);
					comm.SetDataStructG3(1,ref vvoStructElement);
				}
				else
				{
					// Start recording needs an EchoCurveStorage/Download element in the request;
					// SelectSingleNode returns null otherwise and the attribute reads below throw.
					XmlElement curveStorage = (XmlElement)dom.SelectSingleNode("EchoCurveStorage/Download");

					comm.AddParameterG3(1, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_SetRecordingMode, context.DeviceTypeId));
					P3Functions p = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
					string recordModeStr = p.GetParNameEchoStorageRecordMode();
					string sampleTimeStr = p.GetParNameEchoStorageSampleTimes();
					string eventTriggerStr = p.GetParNameEchoStorageEventTrigger();
					string stopMemoryFullStr = p.GetParNameEchoStorageStopMemoryFull();
					string triggeredValueStr = p.GetParNameEchoStorageTriggeredValue();
					string valueDifferenceStr = p.GetParNameEchoStorageValueDifference();
					string startTriggerStr = p.GetParNameEchoStorageStartTrigger();
					string stopTriggerStr = p.GetParNameEchoStorageStopTrigger();
					string startTriggerConditionStr = p.GetParNameEchoStorageStartTriggerCondition();
					string stopTriggerConditionStr = p.GetParNameEchoStorageStopTriggerCondition();
					string startTriggerValueStr = p.GetParNameEchoStorageStartTriggerValue();
					string stopTriggerValueStr = p.GetParNameEchoStorageStopTriggerValue();
					CommPacket.VvoStructElement[] vvoStructElement = new CommPacket.VvoStructElement[6];
					vvoStructElement[0] = new CommPacket.VvoStructElement("RecordMode", "UBYTE", curveStorage.GetAttribute(recordModeStr));
					vvoStructElement[1] = new CommPacket.VvoStructElement("SampleTime_s", "ULONG", curveStorage.GetAttribute(sampleTimeStr));
					vvoStructElement[2] = new CommPacket.VvoStructElement("TriggeredValue", "UBYTE", curveStorage.GetAttribute(triggeredValueStr));
					vvoStructElement[3] = new CommPacket.VvoStructElement("ValueDifference", "FLOAT", curveStorage.GetAttribute(valueDifferenceStr));
					vvoStructElement[4] = new CommPacket.VvoStructElement("EventTrigger", "UBYTE", curveStorage.GetAttribute(eventTriggerStr));
					vvoStructElement[5] = new CommPacket.VvoStructElement("StopMemoryFull", "UBYTE", curveStorage.GetAttribute(stopMemoryFullStr));
					comm.SetDataStructG3(1,ref vvoStructElement);
					// Parameter slots 1, 2 and 3 of the same packet carry recording mode, trigger
					// settings and the memory enable, so all three go to the device in one
					// exchange.
					comm.AddParameterG3(2, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_SetTriggerParameter, context.DeviceTypeId));
					vvoStructElement = new CommPacket.VvoStructElement[6];
					vvoStructElement[0] = new CommPacket.VvoStructElement("StartTrigger", "UBYTE", curveStorage.GetAttribute(startTriggerStr));
					vvoStructElement[1] = new CommPacket.VvoStructElement("StopTrigger", "UBYTE", curveStorage.GetAttribute(stopTriggerStr));
					vvoStructElement[2] = new CommPacket.VvoStructElement("StartTriggerCondition", "UBYTE", curveStorage.GetAttribute(startTriggerConditionStr));
					vvoStructElement[3] = new CommPacket.VvoStructElement("StopTriggerCondition", "UBYTE", curveStorage.GetAttribute(stopTriggerConditionStr));
					vvoStructElement[4] = new CommPacket.VvoStructElement("StartTriggerValue", "FLOAT", curveStorage.GetAttribute(startTriggerValueStr));
					vvoStructElement[5] = new CommPacket.VvoStructElement("StopTriggerValue", "FLOAT", curveStorage.GetAttribute(stopTriggerValueStr));
					comm.SetDataStructG3(2,ref vvoStructElement);
					comm.AddParameterG3(3, P3Functions.Vvo3IndexNo(P3Functions.Vvo3Struct.VVO3_PARA_StopRecordingMemory, context.DeviceTypeId));

					vvoStructElement = new CommPacket.VvoStructElement[1];
					vvoStructElement[0] = new CommPacket.VvoStructElement("enable", "UBYTE", 1);
					comm.SetDataStructG3(3,ref vvoStructElement);
				}
				this.StateInitialized = true;
                loop = true;
				return false;
			}
			else
			{
				if (comm.PollAsync())
				{
					commStatus = comm.GetCommStatus();
					if (commStatus == 0)
					{
                        loop = true;
						return true;
					}
					else
					{
						setErrorStat();
						return false;
					}
				}
				else
					return false;
			}
		}
		/// <summary>
		/// Moves to doneError with a dictionary text as lastError. It leaves loop unchanged, so the
		/// current doJob call ends and doneError, which sets jobDone, is handled when doJob runs
		/// again.
		/// </summary>
		private void setErrorStat()
		{
			state = States.doneError;
			lastError = this.dictionary.Text("3417");
		}
		/// <summary>
		/// notStarted is the initial value and doneOK and doneError are terminal. The integer value
		/// of each state also serves as its progress-step id in progressData.
		/// </summary>
		private enum States {notStarted, storeCurveRequest, waitStoreCurveRequest, loadCurveRequest, waitLoadCurveRequest, packetCount, setPacketPointer,
									readData, transmissionFinished, startStopRecording, reload, waitingLoadChangeCounters, terminate,
									doneOK, doneError}
		/// <summary>
		/// Actions from the selection attribute; seven selections map onto these six, with
		/// StoreCurve and StoreComparisonCurve sharing storeCurve.
		/// </summary>
		private enum ActionSelection		{loadComparisonCurve,	loadStoredCurves,	updateComparisonCurve,	storeCurve,	startRecording,	stopRecording}
		/// <summary>
		/// Which curve memory a job addresses; comparisonCurve, as the first member, is also the
		/// field's default value.
		/// </summary>
		private enum StorageSelection		{comparisonCurve,		storedCurves}
		#endregion
	}
}
