/*
 * Reads a device's dynamic values and Modbus statistics in one upload and serves them as an XML
 * document. The base job drives doJob repeatedly, and each call advances a small state machine.
 * The first pass builds the XML skeleton through DynValuesModbusList. The next pass queues one
 * upload packet, and later passes poll it until an answer arrives; the answer is then written into
 * the same XML nodes. GetSpecificData hands the XML out, or a blanked copy when commStatus reports
 * an error. A restart reuses the skeleton unless NewDevData has supplied new device data.
 */
#region Using directives

using System;
using System.Collections;
using System.Xml;


using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Dynamische Werte auslesen ueber die Standard-Kommunikation.
    /// </summary>
    public class CommJobDynValuesModbus : CommJob
    {
        /// <summary>
        /// Steps of one job run; doJob moves forward one step per call, and restart returns done to
        /// notStarted.
        /// </summary>
        enum States
        {
            notStarted,
            standardParameter,
            waitingStandardParameter,
            done
        };

        // Variablen
        private States state;
        /// <summary>
        /// Result of the last poll; it stays 0 until a reply arrives, and GetSpecificData treats
        /// values above 1 as a communication error.
        /// </summary>
        private int commStatus;
        /// <summary>
        /// The XML returned to the caller; an empty InnerXml is the signal that the skeleton must
        /// be rebuilt on the next notStarted pass.
        /// </summary>
        private XmlDocument dynVarList;
        private XmlDocument dynVarSimuList;
        private InstanceVariables dynVars;
        private ArrayList items;
        private InstanceVariables devData;
        private InstanceVariables newDevData;
        private Parameters parList;
        private Transactions transactionsList;
        private CommPacket comm;
        private DtmContext context;
        /// <summary>
        /// Counts full rebuilds and is written into the root "build" attribute, so a consumer can
        /// tell a fresh skeleton from an update.
        /// </summary>
        private int buildCnt = 0;
        /// <summary>
        /// Kept from the last full build because the update path calls UpdateDynList on this same
        /// instance.
        /// </summary>
        private DynValuesModbusList dynValuesModbusList;

        // Konstruktoren = Methoden
        public CommJobDynValuesModbus(JobRequestData initData, NetCommWrapper commServer, 
            InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary) : base(initData, commServer, dictionary)
        {
            jobType = JobTypes.dynamicValues;
            state = States.notStarted;
            items = new ArrayList();
            // The job merges the passed variables into its own InstanceVariables instance, so
            // later merges and writes act on that instance.
            this.devData = new InstanceVariables(true);
            this.devData.Merge(devData);
            this.parList = parList;
            this.transactionsList = transactionsList;
            this.context = context;
            devDataChanged = false;
            dynVarList = new XmlDocument();

            UnitList meaftpunits = new UnitList(UnitList.Table.Units);
        }

        // Wenn ASYNC geaendert wird ist ein direkter Zugriff auf die Variable nicht mehr moeglich.
        public override void NewDevData(InstanceVariables newDevData)
        {
            // Only the data is staged here; the merge into devData waits until the next notStarted
            // pass, so a run in progress keeps a consistent data set.
            this.newDevData = new InstanceVariables(true);
            this.newDevData.Merge(newDevData);
            devDataChanged = true;
        }

        /// <summary>
        /// Handles one step per call: a cancel or pause request ends the job at once; otherwise the
        /// current state does its work and selects the next state. The waiting state can stay
        /// active for many calls while the packet is polled.
        /// </summary>
        protected override void doJob()
        {
            if (releaseRequest)
            {
                // The packet is released and dropped on both cancel and pause, so no later poll
                // touches a released packet.
                if (comm != null)
                {
                    comm.Release();
                    comm = null;
                }

                // Cancel ends the job as failed with the text "Canceled", while pause below ends
                // it as successful with an empty error.
                state = States.done;
                lastError = "Canceled";
                Success = false;
                jobDone = true;
            }
            else if (pauseRequest)
            {
                if (comm != null)
                {
                    comm.Release();
                    comm = null;
                }

                state = States.done;
                lastError = "";
                Success = true;
                jobDone = true;
            }
            else switch (state)
            {
                case States.notStarted:
                    pauseRequest = false;
                    // neue Daten vorhanden

                    if (devDataChanged)
                    {
                        // Merging the staged data and emptying dynVarList forces the full rebuild
                        // below, because labels, units and formats may depend on the new data.
                        devData.Merge(newDevData);
                        dynVarList = new XmlDocument();
                        devDataChanged = false;
                    }
                    // A full build happens on the first run and after new data; every other
                    // restart only refreshes the existing list through UpdateDynList.
                    if (dynVarList.InnerXml == "")
                    {
                    String xml = "";
                    dynValuesModbusList = new DynValuesModbusList(context, devData, parList, dictionary);
                    
                   xml =  dynValuesModbusList.DynList();
        
                    dynVarList.LoadXml(xml);                 

                    // The pre-increment makes the first build number 1, the second 2, and so on.
                    dynVarList.DocumentElement.SetAttribute("build", (++buildCnt).ToString());
                }
                    else
                    {
                        string xml = "";
                        xml = dynValuesModbusList.UpdateDynList(1);
                        dynVarList.LoadXml(xml);
                    }
                    state = States.standardParameter;
                    break;
                case States.standardParameter:
                    // Standardparameter lesen.
                    SetDynParam();           
                   
                    // The packet is already queued, so from here on each doJob call only polls it.
                    state = States.waitingStandardParameter;
                    break;
                case States.waitingStandardParameter:
                    // GetDynParam returns false while the reply is still pending, which keeps the
                    // job in this state for the next call.
                    if ((GetDynParam() == true))
                    {
                        // On a communication error SetErrorStat has already set done and Success
                        // to false, and this check keeps that failure from being overwritten with
                        // success.
                        if (state != States.done) // if not done set success status.
                        {
                            state = States.done;
                            Success = true;
                        }
                    }
                    break;
                // Reached in the done state; it reports 100 percent progress and marks the job
                // finished.
                default:
                    progress = new ProgressInfo(jobType, "", 100, false);
                    jobDone = true;
                    break;
            }
        }

        protected override void restart()
        {
            // Only a finished job is reset; restarting during a run would otherwise drop the
            // packet being polled. The XML is kept, so the next pass takes the update path.
            if (state == States.done)
            {
                pauseRequest = false;
                state = States.notStarted;
            }
        }

        public override void Release()
        {
            // The field is not set to null here.
            if (comm != null) comm.Release();
        }


        /// <summary>
        ///   Unit uploaden
        /// </summary>
        private void SetUnitParam()
        {
            int i = 0;
            // Parametersetzung:
            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
            // Parameter numbers start at 1 because of the pre-increment, and GetUnitParam reads
            // the replies back with the same numbers 1 to 4.
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,1,5"));
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,2,5"));
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,3,5"));
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,4,5"));
        }

        private bool GetUnitParam()
        {
            int i = 0;
            ModbusFunctions modbus = new ModbusFunctions();
            // Parameter empfangen.
            if (!comm.PollAsync()) return false;

            // Fehler pruefen
            commStatus = comm.GetCommStatus();
            // Values of 2 and above count as errors; returning true still tells the caller that
            // the poll has finished.
            if (commStatus >= 2)
            {
                SetErrorStat();
                return true;
            }
            
            // Reply slots 1 to 4 are stored, in request order, into the four PbUnit variables of
            // devData.
            devData.GetVariable("PbUnitPv").ValueInt = comm.GetDataInt(++i);
            devData.GetVariable("PbUnitSv").ValueInt = comm.GetDataInt(++i);
            devData.GetVariable("PbUnitTv").ValueInt = comm.GetDataInt(++i);
            devData.GetVariable("PbUnitQv").ValueInt = comm.GetDataInt(++i);
            return true;
             
        }

        /// <summary>
        /// Queues 16 upload parameters, numbered 1 to 16. Slot 1 is the status, slots 2 to 9 are
        /// value and unit pairs for PV, SV, TV and QV, slots 10 to 15 are the six Modbus statistic
        /// counters, and slot 16 is the sensor statistic. GetDynParam reads the reply in exactly
        /// this order, so both methods must be changed together.
        /// </summary>
        private void SetDynParam()
        {
            int i = 0;
            // Parametersetzung:
            comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

            comm.AddParameter(++i, (byte)157, true, CommJob.IndexBytes("1"));
            comm.AddParameter(++i, (byte)27, true, CommJob.IndexBytes("0, 0, 1, 5"));
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,1,5"));
            comm.AddParameter(++i, (byte)27, true, CommJob.IndexBytes("0, 44, 2, 5"));
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,2,5"));
            comm.AddParameter(++i, (byte)27, true, CommJob.IndexBytes("0, 0, 3, 2"));
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,3,5"));
            comm.AddParameter(++i, (byte)27, true, CommJob.IndexBytes("0, 0, 4, 1"));
            comm.AddParameter(++i, (byte)118, true, CommJob.IndexBytes("1,4,5"));
            comm.AddParameter(++i, (byte)48, true, CommJob.IndexBytes("24, 0, 1, 1"));
            comm.AddParameter(++i, (byte)48, true, CommJob.IndexBytes("25, 0, 1, 1"));
            comm.AddParameter(++i, (byte)48, true, CommJob.IndexBytes("26, 0, 1, 1"));
            comm.AddParameter(++i, (byte)48, true, CommJob.IndexBytes("27, 0, 1, 1"));
            comm.AddParameter(++i, (byte)48, true, CommJob.IndexBytes("28, 0, 1, 1"));
            comm.AddParameter(++i, (byte)48, true, CommJob.IndexBytes("29, 0, 1, 1"));
            comm.AddParameter(++i, (byte)48, true, CommJob.IndexBytes("8, 0, 1, 1"));
        }

        private bool GetDynParam()
        {
            // i starts at 1 to match the first parameter number used in SetDynParam.
            int i = 1;
            ModbusFunctions modbus = new ModbusFunctions();
            // Parameter empfangen.
            if (!comm.PollAsync()) return false;

            // Fehler pruefen
            commStatus = comm.GetCommStatus();
            if (commStatus >= 2)
            {
                SetErrorStat();
                return true;
            }

            // The paths assume the skeleton from DynValuesModbusList contains these nodes; a
            // missing node gives null here and fails on the next SetAttribute.
            XmlElement block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/STATUS"); 
            int temp = comm.GetDataInt(i); 
            block.SetAttribute("valueStr", temp.ToString());
            block.SetAttribute("status","0");
            ++i;

            int v = 0;
            // Each setValues call uses two slots, so PV reads slots 2 and 3, SV 4 and 5, TV 6 and
            // 7, and QV 8 and 9. v receives the last non-zero value status.
            block = (XmlElement)dynVarList.SelectSingleNode("DynValues//DynVal[@name=\"PV\"]");
            setValues(block, ref i, ref v);

            block = (XmlElement)dynVarList.SelectSingleNode("DynValues//DynVal[@name=\"SV\"]");
            setValues(block, ref i, ref v);

            block = (XmlElement)dynVarList.SelectSingleNode("DynValues//DynVal[@name=\"TV\"]");
            setValues(block, ref i, ref v);

            block = (XmlElement)dynVarList.SelectSingleNode("DynValues//DynVal[@name=\"QV\"]");
            setValues(block, ref i, ref v);

            // Each counter is written unformatted to both valueStr and valueStrFm, taking one slot
            // each (slots 10 to 15, then 16 for the sensor statistic).
            block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/MODBUS_STATISTIK/MODBUS_RTU_CORRECT");
            block.SetAttribute("valueStr", comm.GetDataString(i));
            block.SetAttribute("valueStrFm", comm.GetDataString(i));
            ++i;
            block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/MODBUS_STATISTIK/MODBUS_RTU_FAILED");
            block.SetAttribute("valueStr", comm.GetDataString(i));
            block.SetAttribute("valueStrFm", comm.GetDataString(i));
            ++i;

            block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/MODBUS_STATISTIK/MODBUS_ASCII_CORRECT");
            block.SetAttribute("valueStr", comm.GetDataString(i));
            block.SetAttribute("valueStrFm", comm.GetDataString(i));
            ++i;

            block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/MODBUS_STATISTIK/MODBUS_ASCII_FAILED");
            block.SetAttribute("valueStr", comm.GetDataString(i));
            block.SetAttribute("valueStrFm", comm.GetDataString(i));
             ++i;


            block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/MODBUS_STATISTIK/LEVELMASTER_CORRECT");
            block.SetAttribute("valueStr", comm.GetDataString(i));
            block.SetAttribute("valueStrFm", comm.GetDataString(i));
            ++i;

            block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/MODBUS_STATISTIK/LEVELMASTER_FAILED");
            block.SetAttribute("valueStr", comm.GetDataString(i));
            block.SetAttribute("valueStrFm", comm.GetDataString(i));
             ++i;

            block = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SENSOR_STATISTIK");
            block.SetAttribute("valueStr", comm.GetDataString(i));
            block.SetAttribute("valueStrFm", comm.GetDataString(i));
            ++i;

            // Device status nodes are derived after all raw values are in place, from the filled
            // XML.
            DynValuesModbusList.SetDeviceStatus(dynVarList, context, dictionary);

            return true;
        }

        /// <summary>
        /// XML Liste für Dynamik holen.
        /// </summary>
        /// <param name="res"></param>
        public override void GetSpecificData(ref CommServiceResult res)
        {
            CsrDynValues dynValues = new CsrDynValues();
            dynValues.Status = "0";
            // Status 0 or 1 passes the live XML through unchanged; the reported Status stays "0".
            if (commStatus <= 1)
            {
                dynValues.XmlData = dynVarList.InnerXml;
                res.SpecificData = dynValues;
            }
            else
            { 
                // Working on a copy keeps the last good values in dynVarList for a later
                // successful poll.
                XmlDocument dynVarListCommError = new XmlDocument();
                dynVarListCommError.LoadXml(dynVarList.InnerXml);

                dynVarListCommError.DocumentElement.SetAttribute("commError", "1");

                // This covers every grandchild of the root, such as the nodes under SB_001. Status
                // nodes get a fixed status string, and all other nodes get an empty value.
                foreach (XmlNode node in dynVarListCommError.SelectNodes("DynValues/*/*"))
                {
                    XmlElement block = node as XmlElement;
                    if (node.Name == "STATUS" || node.Name == "MstSTATUS")
                        block.SetAttribute("valueStr", "140");
                    else
                        block.SetAttribute("valueStr", "");
                     // Outside the if/else, so every node, including the status nodes, shows "---"
                     // as its formatted value.
                     block.SetAttribute("valueStrFm", "---");
                }
                // The numeric commStatus and the last error text go both into ErrInfo and, as
                // Status, into the payload.
                res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
                dynValues.XmlData = dynVarListCommError.InnerXml;
                dynValues.Status = commStatus.ToString();
                res.SpecificData = dynValues;
            }
        }

        /// <summary>
        ///   Die XML Liste updaten (ReInit).
        /// </summary>
        private void updateList()
        {
            // Rebuilds from scratch: a flat DynValues root with one DynVar per parameter that is
            // both Dynamic and Enabled, and a matching InstanceVariable in dynVars.
            dynVars = new InstanceVariables(true);
            dynVarList = new XmlDocument();
            dynVarList.LoadXml("<DynValues/>");

            PlicsMethods plicsMethods = new PlicsMethods();
            DtmMethodArgument args = new DtmMethodArgument(devData, context, dictionary);

            foreach (Parameter parameter in parList.Items)
            {
                if ((bool)parameter.GetPropertyValue("Dynamic", false))
                {
                    if ((bool)parameter.GetPropertyValue("Enabled", context, devData, dictionary, "", 0, true))
                    {
                        XmlElement block = dynVarList.CreateElement("DynVar");
                        block.SetAttribute("name", parameter.Name);
                        block.SetAttribute("transaction", parameter.TransactionName);
                        int unitCode = (int)parameter.GetPropertyValue("UnitCode", context, devData, null, "", 0, 0);
                        block.SetAttribute("unitCode", unitCode.ToString());
                        string unitString;
                        // Unit code 0 means no table unit, so the parameter's free "Unit" text is
                        // used; otherwise the text comes from the unit table selected in the
                        // context.
                        if (unitCode == 0)
                            unitString = (string)parameter.GetPropertyValue("Unit", context, devData, null, "", 0, "");
                        else
                            unitString = DtmMethodsBase.UnitString(unitCode, context.TypeData.UnitTableSelection);

                        block.SetAttribute("unitStr", unitString);

                        int formatInfo = (int)parameter.GetPropertyValue("FormatInfo", context, devData, null, "", 0, -1);
                        // -1 is the default when the parameter has no FormatInfo, and it falls
                        // back to the computed format. A result below 0 is written as an empty
                        // attribute.
                        if (formatInfo == -1)
                            formatInfo = plicsMethods.FormatInfo(args, unitCode, 3);
                        if (formatInfo >= 0)
                            block.SetAttribute("formatInfo", formatInfo.ToString());
                        else
                            block.SetAttribute("formatInfo", "");
                        // Label priority: the computed dynamic label first, then the dictionary
                        // text for LabelId, then the plain Label property.
                        string dynValLabel = plicsMethods.DynValLabel(args, parameter.Name, unitCode);
                        if (dynValLabel == "")
                        {
                            string labelId = (string)parameter.GetPropertyValue("LabelId", context, devData, dictionary, "", 0, "");
                            if (labelId != "")
                                dynValLabel = dictionary.Text(labelId);
                            else
                                dynValLabel = (string)parameter.GetPropertyValue("Label", context, devData, dictionary, "", 0, "");
                        }
                        block.SetAttribute("label", dynValLabel);
                        dynVarList.DocumentElement.AppendChild(block);

                        dynVars.Variables.Add(new InstanceVariable(parameter.Name, parameter.DtmDataType));
                    }
                }
            }

            // The simulation list includes every Dynamic parameter, even disabled ones, each with
            // a fixed formatInfo of "0".
            dynVarSimuList = new XmlDocument();
            dynVarSimuList.LoadXml("<DynValuesSimu/>");

            foreach (Parameter parameter in parList.Items)
            {
                if ((bool)parameter.GetPropertyValue("Dynamic", false))
                {
                    XmlElement block = dynVarSimuList.CreateElement("DynVar");
                    block.SetAttribute("name",parameter.Name);
                    block.SetAttribute("formatInfo", "0");
                    dynVarSimuList.DocumentElement.AppendChild(block);
                }
            }
        }

        /// <summary>
        /// Builds one upload item per dynamic variable whose parameter exists and uses a
        /// VvoTransaction; others are skipped without using an index. Example: with three variables
        /// where the second has no such transaction, the items get indices 0 and 1.
        /// </summary>
        private ArrayList getUploadItemList()
        {
            int idxStart = 0;
            ArrayList uploadItemList = new ArrayList();

            foreach (InstanceVariable dynVar in dynVars.Variables)
            {
                Parameter parameter = parList.Items.GetItemByName(dynVar.ID);
                if (parameter != null)
                {
                    Transaction transaction = transactionsList.Items.GetItemByName(parameter.TransactionName);
                    if (transaction != null && transaction is VvoTransaction)
                    {
                        VvoTransaction vvoTransaction = transaction as VvoTransaction;
                        // Index values are resolved now: references are read from devData, enums
                        // become 0, and anything else is treated as a constant index.
                        int[] indexValues = new int[vvoTransaction.IndexList.Length];
                        for (int index = 0; index < indexValues.Length; index++)
                        {
                            VvoIndex idx = vvoTransaction.IndexList[index];
                            if (idx is VvoIndexRef)
                                indexValues[index] = (idx as VvoIndexRef).GetData(null, devData);
                            else if (idx is VvoIndexEnum)
                                indexValues[index] = 0;
                            else
                                indexValues[index] = (idx as VvoIndexConst).IndexValue;
                        }
                        uploadItemList.Add(new upDownloadItem(idxStart,transaction, indexValues));
                        idxStart++;
                    }
                }
            }
            return uploadItemList;
        }

        /// <summary>
        /// Reads a value slot and the following unit slot into one DynVal node, and always advances
        /// idx by two, so later slots stay aligned even when a read failed.
        /// </summary>
        private void setValues(XmlElement block, ref int idx, ref int loopStat)
        {
            int status;

            // Status 0 means the slot holds valid data; the float goes raw into valueStr and is
            // formatted with the node's formatInfo attribute.
            status = comm.GetParameterStatus(idx);
            if (status == 0)
            {
                double floatValue = comm.GetDataFloat(idx);
                int dynValfm = DtmMethodsBase.IntParse(block.GetAttribute("formatInfo"));
                block.SetAttribute("valueStr", floatValue.ToString());
                block.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(floatValue, dynValfm));

            }
            else
            {
                // On failure valueStr is left as it was, while valueStrFm shows "---" and the
                // status is recorded on the node and in loopStat.
                loopStat = status;
                block.SetAttribute("status", status.ToString());
                block.SetAttribute("valueStrFm", "---");
            }
            ++idx;

            // A failed unit slot leaves the node's previous unitCode and unitStr as they were.
            status = comm.GetParameterStatus(idx);
            if (status == 0)
            {
                int unitCode = comm.GetDataInt(idx);
                UnitList unitList = new UnitList(UnitList.Table.Units);
                block.SetAttribute("unitCode", unitCode.ToString());
                block.SetAttribute("unitStr", unitList.Unit(unitCode));
            }
            ++idx;
        }

        /// <summary>
        /// Ends the job as failed. doJob then skips its success branch, and on the next call the
        /// done state reports 100 percent progress.
        /// </summary>
        private void SetErrorStat()
        {
            state = States.done;
            Success = false;
            jobDone = true;
        }
    }
}
