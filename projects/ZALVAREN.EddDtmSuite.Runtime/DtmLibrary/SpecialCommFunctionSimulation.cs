/*
 * Drives device simulation in two packets, one step per DoJob call: the first writes an on/off
 * switch for each simulated quantity, and the second writes the simulated values. Both steps parse
 * the same XML job parameter, whose Simulation child elements carry id, enabled and value
 * attributes, so SetJobParameter or NewSimulationXml must supply it before the first call. The
 * switch layout and the value parameters depend on the bus type, which is read from the device
 * type id in the first step and kept in busType for the second. A nonzero packet status ends the
 * job with an error message built from that packet.
 */
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	public class SpecialCommFunctionSimulation: SpecialCommFunctions
	{
		enum States { initSimu, initSimuWait, changeSimu, changeSimuWait, done };

		States state;
		/// <summary>
		/// Holds a switch flag for each element id 0 to 5, as the text "1" or "0"; the packet sends
		/// the flags as strings.
		/// </summary>
		string[]	stSimu = new string[6];
        InstanceVariables devData;
        Parameters parList;
        Transactions transactionsList;
        string newSimulationXml;
        
        ZalvarenSubDeviceId.BusTypes busType;
        ZalvarenSubDeviceId id;
        ZalvarenSubDeviceId.MeasuringTypes mpType;
        XmlDocument xmlDoc;

        public SpecialCommFunctionSimulation(NetCommWrapper commServer, DtmContext context,
                            CommFunctionOperations operation, InstanceVariables devData, Parameters parList,
                            Transactions transactionsList)
			: base(commServer, context, operation)
		{
			state = States.initSimu;
            
            this.devData = devData;
            this.parList = parList;
            this.transactionsList = transactionsList;

            newSimulationXml = "";
		}


		public override void DoJob()
		{
			// Shared loop counter, also used as the packet slot key in changeSimu.
			int i;

			switch (state)
			{
				// init
				case States.initSimu:
					// All six flags are cleared first, so any id not enabled in the XML is
					// switched off.
					for (i=0; i < 6; i++)
						stSimu[i] = "0";

					xmlDoc = new XmlDocument();
					xmlDoc.LoadXml (newSimulationXml);

					// An enabled element sets the flag at its id; int.Parse throws on a
					// non-numeric id, and an id outside 0 to 5 throws IndexOutOfRangeException.
					foreach (XmlElement elem in xmlDoc.SelectNodes ("Simulation/*"))
						if (elem.GetAttribute ("enabled") == "1")
						    stSimu[int.Parse (elem.GetAttribute ("id"))] = "1";

                    // Bus and measuring type come from the device type id; busType is kept for the
                    // changeSimu step.
                    id = new ZalvarenSubDeviceId(context.DeviceTypeId);
                    busType = id.BusType;
                    mpType = id.MeasType;

                    // For a bus type matched by no case, no packet is built and the state stays
                    // initSimu, so every later call repeats this step.
                    switch (busType)
                    {
                        case ZalvarenSubDeviceId.BusTypes.hart4L:
                        case ZalvarenSubDeviceId.BusTypes.hart2L1:
                        case ZalvarenSubDeviceId.BusTypes.hart2L2:
                            // Flags 0 to 3 go to parameter 75 under four index strings; a fifth
                            // slot carrying flag 4 is added only for the flex measuring type on
                            // device type number 67.
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                            comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                            comm.AddParameter(3, 75, true, CommJob.IndexBytes("2,1,2"));
                            comm.AddParameter(4, 75, true, CommJob.IndexBytes("0,2,3"));
                            if(mpType == ZalvarenSubDeviceId.MeasuringTypes.flex && id.DeviceTypeNo == "67")
                                comm.AddParameter(5, 75, true, CommJob.IndexBytes("0,3,2"));
                            comm.SetData(1, stSimu[0]);
                            comm.SetData(2, stSimu[1]);
                            comm.SetData(3, stSimu[2]);
                            comm.SetData(4, stSimu[3]);
                            if (mpType == ZalvarenSubDeviceId.MeasuringTypes.flex && id.DeviceTypeNo == "67")
                                comm.SetData(5, stSimu[4]);
                            state = States.initSimuWait;
                            break;
                        case ZalvarenSubDeviceId.BusTypes.D_054_PTP:
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                            comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                            // On this bus flag 2 goes to parameter 113 instead, and flag 3 is sent
                            // only for the barRel measuring type.
                            comm.AddParameter(3, 113, true, CommJob.IndexBytes("1"));
                            if(mpType == ZalvarenSubDeviceId.MeasuringTypes.barRel)
                                comm.AddParameter(4, 113, true, CommJob.IndexBytes("2"));
                            if (mpType == ZalvarenSubDeviceId.MeasuringTypes.flex && id.DeviceTypeNo == "67")
                                comm.AddParameter(5, 75, true, CommJob.IndexBytes("0,3,2"));
                            comm.SetData(1, stSimu[0]);
                            comm.SetData(2, stSimu[1]);
                            comm.SetData(3, stSimu[2]);
                            if(mpType == ZalvarenSubDeviceId.MeasuringTypes.barRel)
                                comm.SetData(4, stSimu[3]);
                            if (mpType == ZalvarenSubDeviceId.MeasuringTypes.flex && id.DeviceTypeNo == "67")
                                comm.SetData(5, stSimu[4]);
                            state = States.initSimuWait;
                            break;
                        case ZalvarenSubDeviceId.BusTypes.D_Lin:
                            comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                            comm.AddParameter(1, 75, true, CommJob.IndexBytes("0,1,2"));
                            comm.AddParameter(2, 75, true, CommJob.IndexBytes("1,1,2"));
                            comm.AddParameter(3, 75, true, CommJob.IndexBytes("2,1,2"));
                            if (mpType == ZalvarenSubDeviceId.MeasuringTypes.flex && id.DeviceTypeNo == "67")
                                comm.AddParameter(4, 75, true, CommJob.IndexBytes("0,3,2"));
                            comm.SetData(1, stSimu[0]);
                            comm.SetData(2, stSimu[1]);
                            comm.SetData(3, stSimu[2]);
                            // On this bus the fourth packet slot carries stSimu[4], the flag for
                            // id 4, as the switch at index 0,3,2 does on the other buses.
                            if (mpType == ZalvarenSubDeviceId.MeasuringTypes.flex && id.DeviceTypeNo == "67")
                                comm.SetData(4, stSimu[4]);
                            state = States.initSimuWait;
                            break;
                    }
					
					break;

				case States.initSimuWait:
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						// Values are sent only after the switches were written with status 0.
						if (commStatus == 0)
							state = States.changeSimu;
						else
							setError();
					}
					break;

					//Set simulation
				case States.changeSimu:
					// The XML is parsed again here, so a change to it between the two steps
					// changes which values are sent without changing the switches.
					xmlDoc = new XmlDocument();
					xmlDoc.LoadXml (newSimulationXml);

					// One packet carries the values of all enabled elements, each under its own key.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
					i = 0;
					foreach (XmlElement elem in xmlDoc.SelectNodes ("Simulation/*"))
						if (elem.GetAttribute ("enabled") == "1")
						{
							// i counts every enabled element, so slot keys follow XML order and
							// skip a number wherever an id has no case below; for example, enabled
							// ids 0, 5 and 1 use keys 1 and 3.
							i++;
							// double.Parse and d.ToString both use the current culture, so the
							// value attribute must be written in that culture's number format.
							double d = double.Parse(elem.GetAttribute("value"));
							switch (busType)
							{
							    case ZalvarenSubDeviceId.BusTypes.hart4L:
								case ZalvarenSubDeviceId.BusTypes.hart2L1:
								case ZalvarenSubDeviceId.BusTypes.hart2L2:
									switch (elem.GetAttribute ("id"))
									{
										case "0":   // Temp V1
											comm.AddParameter(i, 27, true, CommJob.IndexBytes("0,45,1,2"));
											comm.SetData(i, d.ToString());
											break;
									    case "1":   // Level V1
											comm.AddParameter(i, 27, true, CommJob.IndexBytes("1,57,1,2")); 
											comm.SetData(i, d.ToString());
											break;
									    case "2":   // Flow V1
											comm.AddParameter(i, 27, true, CommJob.IndexBytes("2,106,1,2")); 
											comm.SetData(i, d.ToString());
											break;
										case "3":   // Level V3
											comm.AddParameter(i, 27, true, CommJob.IndexBytes("0,39,2,3")); 
											comm.SetData(i, d.ToString());
											break;
									}
									break;
								// These buses add no value parameter, so the packet sent for them
								// is empty.
								case ZalvarenSubDeviceId.BusTypes.D_054_PTP:
									break;
								case ZalvarenSubDeviceId.BusTypes.D_Lin:
									break;
							}
						}
					
					// If no element is enabled, the packet stays empty and polling it ends the job.
					state = States.changeSimuWait;
					break;

				case States.changeSimuWait:
					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
							state = States.done;
							success = true;
						}
						else
							setError();
					}		
					break;

				case States.done:
                    // This job reports completion here, one call after reaching done.
                    commFunctionState = CommJob.JobStates.done;
					break;
			}
		}

        public void SetJobParameter(string jobParameterXml)
        {
            newSimulationXml = jobParameterXml;
        }

		/// <summary>
		/// The message is "E" followed by the packet status, then the packet's error text on the
		/// next line; for example, status 3 gives "E3" on the first line.
		/// </summary>
		private void setError()
		{
			state = States.done;
			errorMessage = "E" + comm.GetCommStatus() + "\n"+ comm.GetErrorText();
			success = false;
            commFunctionState = CommJob.JobStates.done;
		}

        /// <summary>
        /// Exposed as an XML attribute for serialization, backed by the same field that
        /// SetJobParameter writes.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string NewSimulationXml
        {
            get { return newSimulationXml; }
            set { newSimulationXml = value; }
        }

        /// <summary>
        /// Releases the packet in flight, if any, without changing the state.
        /// </summary>
        public override void Cancel()
        {
            if (comm != null)
                comm.Release();
        }


    }
}
