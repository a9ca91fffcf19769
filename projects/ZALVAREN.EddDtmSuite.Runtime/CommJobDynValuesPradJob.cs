/*
 * Polls a PRAD-type device for its dynamic values and keeps them in an XML tree that a caller
 * fetches through GetSpecificData. doJob is called repeatedly and moves one state per call. It
 * builds or refreshes the tree, queues one upload packet whose parameter list depends on the
 * device type id, waits for the reply, and writes each answer into the tree in the order it was
 * requested. It can then collect communication statistics. Job parameters from SetJobParameter are
 * read at the start of each run and only switch the statistics step on or off, and restart sends a
 * finished job back to the first state so the same tree is refreshed.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// create xml document containing dynamic values for PRAD devices
  /// </summary>
  public class CommJobDynValuesPradJob : CommJob
  {
    #region Members
    /// <summary>
    /// Upload packet created in SetDynParam and polled in GetDynParam; released and cleared when
    /// the job is cancelled or paused.
    /// </summary>
    private CommPacket comm;
    /// <summary>
    /// Set to 1 when a measured value status reads 29; reset before each read and written to the
    /// tree's simulation attribute.
    /// </summary>
    private int onlineSimuInfo;

    private States state;
    /// <summary>
    /// Status of the last upload; values above 1 make GetSpecificData return the error form of the
    /// tree instead of the stored one.
    /// </summary>
    private int commStatus;
    /// <summary>
    /// Tree returned to callers; it stays empty until the first run, and that emptiness decides
    /// between building it from scratch and updating it.
    /// </summary>
    private XmlDocument dynVarList;
    private Parameters parList;
    private InstanceVariables devData;
    /// <summary>
    /// Pending variables from NewDevData, merged into devData at the next notStarted step when
    /// devDataChanged is set.
    /// </summary>
    private InstanceVariables newDevData;
    private DtmContext context;
    /// <summary>
    /// Builder of the tree; assigned on the first build and reused for every later update, which
    /// relies on the first build having happened.
    /// </summary>
    private DynValuesPradList dynValuesPradList;
    // count builds
    private int buildCnt;

    /// <summary>
    /// indicates wheter additional diagnosis info should be loaded 
    /// </summary>
    private bool loadAddDiagnosisInfo;

    /// <summary>
    /// contains parameter settings for job processing sent by calling instance
    /// </summary>
    private ArrayList newJobParameterXml;

    /// <summary>
    /// Steps of doJob in the order it walks them; getDynParam and commStatisics may repeat over
    /// several calls until their work finishes, and a failure in either jumps straight to done.
    /// </summary>
    private enum States
    {
      notStarted,
      setDynParam,
      getDynParam,
      commStatisics,
      done
    }

    /// <summary>
    /// Statistics reader that lives across several doJob calls; null means none is running.
    /// </summary>
    private EbStatistics ebStat;
    private ZalvarenSubDeviceId id;
    #endregion

    #region Construction
    /// <summary>
    /// Parameterized constructor
    /// </summary>
    /// <param name="initData"><see cref="JobRequestData"/> used for initializing the <see cref="CommJobDynValuesPradJob"/></param>
    public CommJobDynValuesPradJob(JobRequestData initData, NetCommWrapper commServer,
      InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context , TextProvider dictionary)
      : base(initData, commServer, dictionary)
    {
      jobType = JobTypes.dynamicValues;
      state = States.notStarted;
      // The caller's device data is merged into a fresh InstanceVariables(true) rather than kept
      // by reference, so later NewDevData calls go through the pending copy.
      this.devData = new InstanceVariables(true);
      this.devData.Merge(devData);
      this.parList = parList;
      this.context = context;
      dynVarList = new XmlDocument();
      id = new ZalvarenSubDeviceId(context.DeviceTypeId);
      onlineSimuInfo = 0;
      loadAddDiagnosisInfo = false;
      newJobParameterXml = new ArrayList();
    }
    #endregion

    /// <summary>
    /// saves new dev data
    /// </summary>
    /// <param name="newDevData"></param>
    public override void NewDevData(InstanceVariables newDevData)
    {
      // Kept apart from devData so a read in progress keeps its data; the flag makes the
      // notStarted step merge it in.
      this.newDevData = new InstanceVariables(true);
      this.newDevData.Merge(newDevData);
      devDataChanged = true;
    
    }

    /// <summary>
    /// Save job parameter that specifies how job should be processed
    /// </summary>
    public override void SetJobParameter(string jobParameterXml)
    {
      // Only queued here; checkNewParameter drains the queue at the next notStarted step, so a
      // parameter takes effect on the next run.
      newJobParameterXml.Add(jobParameterXml);
    }

    /// <summary>
    /// process the next step of the job
    /// </summary>
    protected override void doJob()
    {
      // Cancel and pause both drop an outstanding packet and finish at once; cancel reports
      // failure with a Canceled message, while pause reports success with no error.
      if (releaseRequest)
      {
        if (comm != null)
        {
          comm.Release();
          comm = null;
        }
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
      else
      {

        switch (state)
        {
          case States.notStarted:
            // Clearing pauseRequest here lets a restarted job run even if a pause arrived after it
            // last finished.
            pauseRequest = false;
            if (devDataChanged)
            {
              devData.Merge(newDevData);
              devDataChanged = false;
            }
            checkNewParameter();
            // An empty document means no earlier run; later runs only refresh values through the
            // same builder, so the build attribute is set only when the tree is built from
            // scratch.
            if (dynVarList.InnerXml == "")
            {
              // create treelist structure for dynamic info
              dynValuesPradList = new DynValuesPradList(context, devData, parList, dictionary);
              string dynVarXmlString = dynValuesPradList.DynList();
              dynVarList.LoadXml(dynVarXmlString);

              // increment build counter 
              dynVarList.DocumentElement.SetAttribute("build", (++buildCnt).ToString());
            }
            else
            {
              // update existing structure
              string dynVarXmlString = dynValuesPradList.UpdateDynList(1);
              dynVarList.LoadXml(dynVarXmlString);
            }
            state = States.setDynParam;
            break;

          case States.setDynParam:
            SetDynParam();
            state = States.getDynParam;
            break;

          case States.getDynParam:
            // GetDynParam returns false while the reply is pending, which keeps the state; on a
            // comm error it has already moved to done, and the state check stops that being
            // overwritten.
            if (GetDynParam()&& state != States.done)
              state = States.commStatisics;
            break;

          case States.commStatisics:
            // SetErrorStat inside CommStatistics may already have set done with Success false,
            // which this check keeps from being turned into success.
            if (CommStatistics() && state != States.done)
            {
              state = States.done;
              Success = true;
            }
            break;

          case States.done:
            // Reaching done takes one more doJob call, which reports full progress and marks the
            // job finished.
            progress = new ProgressInfo(jobType, "", 100, false);
            jobDone = true;
            break;
        }
      }
    }

    public override void GetSpecificData(ref CommServiceResult res)
    {
      CsrDynValues dynValues = new CsrDynValues();
      dynValues.Status = "0";
      // Statuses 0 and 1 count as good and return the tree as it is.
      if (commStatus <= 1)
      {
        dynValues.XmlData = dynVarList.InnerXml;
        res.SpecificData = dynValues;
      }
      else // communication error
      {
        // The error form is built on a copy, so the stored tree keeps its last good values for the
        // next read.
        XmlDocument errordynVarList = new XmlDocument();
        errordynVarList.LoadXml(dynVarList.InnerXml);
        errordynVarList.DocumentElement.SetAttribute("commError", "1");
        // Every grandchild of DynValues, meaning every value element of every block, has its value
        // blanked except status elements, which get 140; all of them show --- as formatted text.
        foreach (XmlNode node in errordynVarList.SelectNodes("DynValues/*/*"))
        {
          XmlElement sbElement = node as XmlElement;
          if (node.Name == "STATUS" || node.Name == "MstSTATUS")
            sbElement.SetAttribute("valueStr", "140");
          else
            sbElement.SetAttribute("valueStr", "");
          sbElement.SetAttribute("valueStrFm", "---");
        }

        // Unlike the good path, Status carries commStatus instead of 0, and the same value goes
        // into the error info with lastError.
        res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
        dynValues.XmlData = errordynVarList.InnerXml;
        dynValues.Status = commStatus.ToString();
        res.SpecificData = dynValues;
      }
    }

    /// <summary>
    /// Terminate job with error state
    /// </summary>
    private void SetErrorStat()
    {
      // Same effect as setCommError; used when the statistics step reports a comm failure.
      state = States.done;
      Success = false;
      jobDone = true;
    }

    /// <summary>
    /// overwrite method of base class in order to restart job if done
    /// </summary>
    protected override void restart()
    {
      // Only a finished job is reset, so a restart during a read leaves the running step
      // untouched.
      if (state == States.done)
      {
        pauseRequest = false;
        state = States.notStarted;
      }
    }

    /// <summary>
    /// Force release of comm packet on instance end.
    /// </summary>
    public override void Release()
    {
      // The packet is released but the reference is kept here, unlike on cancel or pause.
      if (comm != null)
        comm.Release();
    }

    /// <summary>
    /// Request dynamic parameters
    /// </summary>
    private void SetDynParam()
    {
      // wCnt numbers the parameters from 1 in request order, and GetDynParam reads answers by the
      // same index, so any change to this list must be mirrored there in the same order.
      int wCnt = 0;
      comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
      comm.AddParameter(++wCnt, 8, true, IndexBytes("7,1,0"));      // statusinfo
      comm.AddParameter(++wCnt, 72, true, IndexBytes("1,0"));        // application
      comm.AddParameter(++wCnt, 151, true, IndexBytes("11, 0"));        // configuration telegram output
      // The first three parameters are shared by all device types; the rest depend on the type id,
      // and a type id not listed here gets only the shared three.
      switch (context.DeviceTypeId)
      {
        case "170610": // Prag 110
          comm.AddParameter(++wCnt, 183, true, IndexBytes("0,1,15"));   // radar measured values
          comm.AddParameter(++wCnt, 79, true, IndexBytes("0, 15, 0, 0, 0, 1, 2"));  // Signal/noise ratio (f)
          break;

        case "170620": // Prag 25
          comm.AddParameter(++wCnt, 183, true, IndexBytes("0,1,15"));   // radar measured values
          comm.AddParameter(++wCnt, 183, true, IndexBytes("0,2,15"));   // radar measured values
          comm.AddParameter(++wCnt, 183, true, IndexBytes("0,3,15"));   // radar measured values
          comm.AddParameter(++wCnt, 183, true, IndexBytes("0,4,16"));   // max. FFT amplitude
          comm.AddParameter(++wCnt, 183, true, IndexBytes("0,5,16"));   // FFT value related to threshold
          comm.AddParameter(++wCnt, 79, true, IndexBytes("0, 15, 0, 0, 0, 1, 2"));  // Signal/noise ratio (f)
          comm.AddParameter(++wCnt, 79, true, IndexBytes("0, 15, 0, 0, 0, 5, 2"));  // SNR Product Process Data
          // Slot 11 of this request comes from one of two sources depending on Input3Selection,
          // but GetDynParam reads it the same way either way, as the MstSTATUS of the third
          // measured value.
          if (devData.GetVariable("Input3Selection").ValueInt == 9)
            comm.AddParameter(++wCnt, 79, true, IndexBytes("0, 15, 0, 0, 0, 9, 2"));  // SNR Input 3 Process Data
          else
            comm.AddParameter(++wCnt, 79, true, IndexBytes("0,  1, 0, 0, 0, 9, 2"));  // Hold-back PRF Process Data
          comm.AddParameter(++wCnt, 79, true, IndexBytes("0,  1, 0, 0, 0, 14, 2"));  // Agility Process Data
          comm.AddParameter(++wCnt, 79, true, IndexBytes("0,  1, 0, 0, 0, 15, 2"));  // Cluster ID Process Data
          break;

        case "170611": // Prag 26
          comm.AddParameter(++wCnt, 183, true, IndexBytes("0,1,15"));   // radar measured values
          comm.AddParameter(++wCnt, 79, true, IndexBytes("0, 15, 0, 0, 0, 1, 2"));  // Signal/noise ratio (f)
          comm.AddParameter(++wCnt, 27, true, IndexBytes("0,39,2,3"));  // product true / false
          comm.AddParameter(++wCnt, 72, true, IndexBytes("2,3"));        // device breaker
          break;
      }
    }

    /// <summary>
    /// Read dynamic parameters
    /// </summary>
    /// <returns></returns>
    private bool GetDynParam()
    {
      // ri follows the same 1-based order in which SetDynParam added the parameters.
      int ri = 1;
      XmlElement sbElement;
      int dataInt;
      PlicsRadioRTFunctions rtf = new PlicsRadioRTFunctions();
      // No reply yet, so doJob stays in getDynParam and polls again on its next call.
      if (comm.PollAsync() == false)
        return false;

      onlineSimuInfo = 0;
      commStatus = comm.GetCommStatus();
      // Values above 1 end the job as failed; returning true only tells doJob that this step is
      // over.
      if (commStatus > 1)
      {
        setCommError();
        return true;
      }

      // Status Info:
      sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/CHANGECOUNTER_EB");
      sbElement.SetAttribute("valueStr", comm.GetDataString(ri));
      sbElement.SetAttribute("status", "0");
      ri++;

      sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/STATUS");
      dataInt = comm.GetDataInt(ri);
      if ((context.DeviceTypeId == "160662") && (dataInt == 100))
        dataInt = 0;  // Fix for FIR 21
      sbElement.SetAttribute("valueStr", dataInt.ToString());
      sbElement.SetAttribute("status", "0");
      ri++;

      sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/SB_001/SIGNAL");
      switch (context.DeviceTypeId)
      {
        case "160761":
        case "160762":
          double Signalbest;
          // For these types the raw signal is scaled by 100/5 and rounded to a whole number, so
          // 2.34 becomes 46.8 and then 47; both the raw and the formatted attribute get the scaled
          // value.
          Signalbest = Math.Round(DtmMethodsBase.DoubleParse(comm.GetDataString(ri)) * 100 / 5, 0);
          sbElement.SetAttribute("valueStr", Signalbest.ToString());
          sbElement.SetAttribute("valueStrFm", Signalbest.ToString());
          break;

        default:
          sbElement.SetAttribute("valueStr", comm.GetDataString(ri));
          sbElement.SetAttribute("valueStrFm", comm.GetDataString(ri));
          break;
      }
      // Unlike the first two values, which get a fixed status of 0, the signal takes its status
      // from the parameter's own status.
      sbElement.SetAttribute("status", comm.GetParameterStatus(ri).ToString());
      sbElement.SetAttribute("unitCode", "57");
      sbElement.SetAttribute("unitStr", "%");
      ri++;
      // loop measured variables
      int mstMsg = 0;
      switch (context.DeviceTypeId)
      {
        case "170610":  // Prag 110
          sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001");
          MetScanPradCommFunctions.ReadPar183(ri, sbElement, comm, dictionary);
          ri++;
          sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001/MstSTATUS");
          mstMsg = comm.GetDataInt(ri);
          sbElement.SetAttribute("valueStr", mstMsg.ToString());
          // Non-zero codes are shown as E plus three digits, so 7 becomes E007.
          if (mstMsg == 0)
            sbElement.SetAttribute("valueStrFm", "OK");
          else
            sbElement.SetAttribute("valueStrFm", "E" + mstMsg.ToString("000"));
          if (mstMsg == 29)
            onlineSimuInfo = 1;
          ri++;
          break;

        case "170620": // Prag 25
          // The first loop reads the five measured-value blocks at indexes 4 to 8, and the second
          // reads status codes from indexes 9 to 13, pairing the nth block with the nth status.
          for (int msgNo = 1; msgNo <= 5; msgNo++)
          {
            sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_00" + msgNo.ToString());
            MetScanPradCommFunctions.ReadPar183(ri, sbElement, comm, dictionary);
            ri++;
          }
          for (int msgNo = 1; msgNo <= 5; msgNo++)
          {
            sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_00" + msgNo.ToString() + "/MstSTATUS");
            mstMsg = comm.GetDataInt(ri);
            if (mstMsg == 0)
              sbElement.SetAttribute("valueStrFm", "OK");
            else if (mstMsg == 104)
            {
              // Code 104 is stored as 0 in both attributes, so it shows as OK and never sets the
              // simulation flag.
              mstMsg = 0;
              sbElement.SetAttribute("valueStrFm", "OK");
            }
            else
              sbElement.SetAttribute("valueStrFm", "E" + mstMsg.ToString("000"));
            sbElement.SetAttribute("valueStr", mstMsg.ToString());
            if (mstMsg == 29)
              onlineSimuInfo = 1;
            ri++;
          }
          break;

        case "170611": // Prag 26
          sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001");
          MetScanPradCommFunctions.ReadPar183(ri, sbElement, comm, dictionary);
          ri++;
          sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/MST_001/MstSTATUS");
          mstMsg = comm.GetDataInt(ri);
          sbElement.SetAttribute("valueStr", mstMsg.ToString());
          if (mstMsg == 0)
            sbElement.SetAttribute("valueStrFm", "OK");
          else
            sbElement.SetAttribute("valueStrFm", "E" + mstMsg.ToString("000"));
          if (mstMsg == 29)
            onlineSimuInfo = 1;
          ri++;

          // Indexes 6 and 7 come from the last two parameters requested for this type.
          sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/AB_002/MW_phys");
          sbElement.SetAttribute("valueStr", comm.GetDataString(ri));
          sbElement.SetAttribute("valueStrFm", DocumentationUtil.FormattedValue(comm.GetDataFloat(ri), 3));
          ri++;

          sbElement = (XmlElement)dynVarList.SelectSingleNode("DynValues/AB_002/STATUS");
          sbElement.SetAttribute("valueStr", comm.GetDataString(ri));
          DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary);
          sbElement.SetAttribute("valueStrFm", rtf.GetStatusText(arg, comm.GetDataString(ri)));
          ri++;
          break;
      }
      // Runs for every device type after the values are written, whether or not the type matched a
      // case above.
      DynValuesPradList.SetDeviceStatus(dynVarList, context, dictionary);
      dynVarList.DocumentElement.SetAttribute("simulation", onlineSimuInfo.ToString());
      return true;
    }

    private bool CommStatistics()
    {
      bool retVal = true;
      // With no reader running, statistics start only when requested; otherwise true lets doJob
      // finish straight away.
      if (ebStat == null)
      {
        if (loadAddDiagnosisInfo == true)
        {
          ebStat = new EbStatistics(commServer, context, devData);
          // False keeps doJob in this state, so the next call starts polling the new reader.
          retVal = false;
        }
      }
      else
      {
        // True means the reader has finished; it is then dropped so the next run creates a fresh
        // one.
        retVal = ebStat.CommStatistics(dynVarList);
        if (retVal)
        {
          // A comm failure while gathering statistics ends the job as failed. doJob sees the
          // done state and leaves Success false.
          if (ebStat.CommStatus > 0)
            SetErrorStat();
          ebStat = null;
          retVal = true;
        }
      }
      return retVal;
    }

    /// <summary>
    /// check if new Job Parameter are available
    /// </summary>
    private void checkNewParameter()
    {
      // The count is checked outside the lock as a quick exit; the copy and clear happen together
      // under the lock, so no queued entry is read twice.
      if (newJobParameterXml.Count == 0)
        return;
      ArrayList paraCopy = new ArrayList();
      int i;
      lock (this)
      {
        paraCopy = (ArrayList)newJobParameterXml.Clone();
        newJobParameterXml.Clear();
      }

      XmlDocument node;
      // Only a root named AdditionalDiagnosisInfo matters, and any enabled value other than 1
      // turns the option off; entries are applied in order, so the last one wins.
      for (i = 0; i < paraCopy.Count; i++)
      {
        // load xml string into XmlDocument
        node = new XmlDocument();
        // A null resolver keeps LoadXml from fetching external resources such as DTDs.
        node.XmlResolver = null;
        node.LoadXml(((string)paraCopy[i]));

        // check if additional diagnosis info should be loaded
        if ((node.DocumentElement != null) && (node.DocumentElement.Name == "AdditionalDiagnosisInfo"))
          if (node.DocumentElement.GetAttribute("enabled") == "1")
            loadAddDiagnosisInfo = true;
          else
            loadAddDiagnosisInfo = false;
      }
    }

    private void setCommError()
    {
      // Called when the upload reports a comm status above 1; GetSpecificData then returns the
      // error form of the tree.
      state = States.done;
      Success = false;
      jobDone = true;
    }
  }
}
