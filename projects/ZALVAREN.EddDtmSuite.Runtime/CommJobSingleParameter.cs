using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// 
  /// Execute comm job for reading or writing single device parameters
  /// For execution the job uses the interface 
  /// FdtSingleDeviceParameter
  /// For detailed explanation about all methods see source code and PACTware specification
  /// </summary>
      public class CommJobSingleParameter : CommJob
    {
      private DeviceDescription.FdtSingleDeviceParameter singleDeviceParameterHandler;



      /// <summary>
      /// a state for the job running on the NetCommThread
      /// </summary>
      private enum States { notStarted, waitingUploadUnits, nextParameterUpload, waitingUpload, waitingSpecialUploadFunction, nextParameterDownload, waitingDownload, doneOk, doneError };  // here you should add internal states of your comm job

      private States state;
      protected CommPacket comm;
      protected int commStatus;
      protected HartCommunication hartComm;


      /// <summary>
      /// list of Items requested for up or download
      /// </summary>
      protected DeviceDescription.DtmItemListItem[] itemList;
      private DeviceDescription.DtmItemListItem[] itemListFromRequest;
      private FdtSingleDeviceParameter.RequestType requestType;

      private Transactions transactionsList;
      private Parameters parameterList;

      /// <summary>
      /// the DtmContext is used for access to basic settings
      /// </summary>
      protected DtmContext context;




      // this list contains only the transaction needed to handle the given parameter
      // so it is an optimised list for this case
      private ArrayList usedTransactions;




      // index to the actual executed transaction or final transaction
      private int transactionIdx;


      /// <summary>
      /// this is set by Simulation action during writing
      /// </summary>
      private bool simulationActive;

      // possible Pactware device states 
      enum PactwareDiagnosisStates
      {
        /// <summary>
        /// Target values that the remapping in resultEvaluation writes back into a device-state
        /// item.
        /// </summary>
        DIAGNOSIS_ACTIVE = 0x00,      // NAMUR: Failure warning
        MAINTENANCE_REQUIRED = 1,     // NAMUR: Maintenance warning 
        FAILURE = 3,                  // NAMUR: Failure warning
        OUT_OF_SPECIFICATION = 4,     // NAMUR: Maintenance warning 
        CHECK_FUNCTION = 7,           // NAMUR: Function check
        DIAGNOSIS_PASSIVE = 254,      // NAMUR: Error Free
        NOT_SUPPORTED = 255           // Not supported
      }



      /// <summary>
      /// constructor for the comm job. It initializes all values, using since its created by 
      /// the comm job manager
      /// </summary>
      /// <param name="initData">information, transferred from the client to mimic an initial data serial transfer. 
      /// It contains in this case the initial command, and all needed data for execution of the job
      /// </param>
      /// <param name="commServer">
      /// needed for communication on the NetCommThread.
      /// An instance of a class based on NetCommWrapper
      /// </param>
      /// <param name="dictionary">text provider</param>
      /// <param name="transactionsList">
      ///  needed for the used Mini-VVO syntax used in the variables description xml file.
      /// contains all defined transactions, indicated by a number. This is needed to map the
      /// numbers defined in the description to transactions.
      /// In this comm job only the transactions used are accessed
      /// </param>
      /// <param name="parameterList">
      ///  needed for the used Mini-VVO syntax used in the variables description xml file.
      /// contains all defined parameters (variables) defined in this context.
      /// </param>
      /// <param name="singleDeviceParameterHandler"> object for access to information needed, to handle 
      /// this job. The caller must insert information about the job and the list of parameters you need.
      /// See class FdtSingleDeviceParameter for details</param>
      /// <param name="context">
      /// Context we are running for
      /// </param>
      public CommJobSingleParameter(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary,
        Transactions transactionsList, Parameters parameterList, DtmContext context,
        FdtSingleDeviceParameter singleDeviceParameterHandler) : base(initData, commServer, dictionary)
      {
        this.singleDeviceParameterHandler = singleDeviceParameterHandler;
        this.transactionsList = transactionsList;
        this.parameterList = parameterList;
        this.context = context;
        jobType = JobTypes.singleDeviceDataFdt;


        usedTransactions = new ArrayList();
        state = States.notStarted;
        this.simulationActive = false;


        // generate list of parameters

        // since the constructor is called from the caller, we are now on the
        // caller's thread - so access is a legal call

        // get a local recording for faster access, when handling the data
        itemListFromRequest = singleDeviceParameterHandler.GetItemsFromRequest(initData.SpecificData,
          ref requestType);


        // itemList holds every known parameter and carries the working values. itemListFromRequest
        // is the caller's own subset and gets the results in GetResultData.
        itemList = singleDeviceParameterHandler.GetItemsFromInfoList();

        // test, if all the parameters requested are valid.
        foreach (DeviceDescription.DtmItemListItem req in itemListFromRequest)
        {
          DeviceDescription.DtmItemListItem got = getItemFromList(req.Id, itemList);
          if (got == null)
          {
            req.UnknownItem = true;
            req.ErrorDescription =  "Undefined parameter";
          }
        }

     

      }



      /// <summary>
      /// only used for simulation
      /// set this during writing parameters of simulation. The result evaluation must differ
      /// </summary>
      public bool SimulationActive
      {
        set { simulationActive = value; }
        get { return simulationActive; }
      }




      /// <summary>
      /// called by the job runner on the network comm thread to do a job step.
      /// the function is called until the jobDone property is set to true
      /// </summary>
      protected override void doJob()
      {


        // Unlike the SIM job, a cancel here does not release comm or hartComm.
        if (releaseRequest)
        {
          state = States.notStarted;
          lastError = "Canceled";
          Success = false;
          jobDone = true;
          return;
        }

        switch (state)
        {
          case States.notStarted:
          {

             // Stays false until doneOk, so an exit through doneError or a cancel always reports
             // failure.
             Success = false;  // mark comm as failed, until it is really successful

             // static analysis of transactions
             // this should be done once before executing the telegraphy
             progressData.StartPerc = 5;
             progressData.AddStep((int)States.waitingUploadUnits, 5, dictionary.Text("5400") + "...");
             progressData.AddStep((int)States.waitingUpload, 50, dictionary.Text("5400") + "...");


             // plausibility check for write
             // if there still are errors detected, we can exit directly
             if (requestType == DeviceDescription.FdtSingleDeviceParameter.RequestType.write )
              checkValues(itemListFromRequest);

             ArrayList transactionsUsed = new ArrayList();


             foreach (DeviceDescription.DtmItemListItem it in itemListFromRequest)
             {
               if (it.UnknownItem)
                 continue;

                 
               // Ids starting with "$" are queued as plain strings and later run through
               // initSpecialFunction. Duplicate "$" ids are not removed, so each one runs once per
               // occurrence.
               if (it.Id.StartsWith("$"))
               {
                 // this is not a real parameter id a command to use some special function
                 usedTransactions.Add(it.Id);
               }
               else
               {

                 Transaction tra = transactionsList.GetItemForContent(it.Id);
                 // A transaction shared by several requested parameters is queued only once.
                 if (tra != null && !usedTransactions.Contains(tra))
                 {
                   usedTransactions.Add(tra);

                   foreach (TransactionContent tacon in tra.Content)
                   {
                     DeviceDescription.DtmItemListItem info = new DeviceDescription.DtmItemListItem();
                     info.Id = tacon.ParameterName;
                     transactionsUsed.Add(info);
                   }
                 }
               }
             }


             DtmLibrary.ZalvarenSubDeviceId ba = new DtmLibrary.ZalvarenSubDeviceId(context.DeviceTypeId);

             // Only P2 devices of the listed measuring types read the DeviceUnit transaction
             // first; all other devices go straight to the parameter loop.
             if (ba.Plattform == "P2")   //ist wirklich nur für P2 Geräte möglich das bMode ausgelesen wird, bbei P1 funkts nicht
             {
               // bei allen Mess-Geräten wird bMode ausgelesen, damit die Messeinheit bei Wasserfüllung ausgewählt werden kann
               if (ba.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls ||
                  ba.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel ||
                  ba.MeasType == ZalvarenSubDeviceId.MeasuringTypes.cap ||
                  ba.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex ||
                  ba.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son ||
                  ba.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs ||
                  ba.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
               {
                 DeviceDescription.VvoTransaction varUploadUnits = (transactionsList.Items.GetItemByName("DeviceUnit")) as VvoTransaction;

                 comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                 // The DeviceUnit transaction must exist for these devices, because varUploadUnits
                 // is used without a null check.
                 comm.AddParameter(1, varUploadUnits.Number, (varUploadUnits.Escape == 1), getVvoIndex(varUploadUnits, itemList));

                 state = States.waitingUploadUnits;

               }
               else
                 state = States.nextParameterUpload;

             }
             else
               state = States.nextParameterUpload;

             // Starts at -1 because nextParameterUpload increments before it indexes.
             transactionIdx = -1;

        
            break;
          }
          case States.waitingUploadUnits:
          {

              progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
              if (comm.PollAsync())
              {
                commStatus = comm.GetCommStatus();
                if (commStatus == 0)
                {
                  //handle result
                  DeviceDescription.DtmItemListItem item = getItemFromList("DeviceUnit", itemList);
                  if ( item != null)
                  {
                    item.Value = comm.GetDataString(1);
                  }
                  state = States.nextParameterUpload;
                  comm = null;
                }
                else
                {
                  // errors
                  foreach (DeviceDescription.DtmItemListItem item in itemList)
                    item.CommError = true;

                  lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();

                  state = States.doneError;
                }
              }

              break;
          }

          case States.nextParameterUpload:
          {
              // A write request also uploads every used transaction first, so OriginalValue holds
              // the device value before the new values are copied in and downloaded.
              transactionIdx++;
              if (transactionIdx >= usedTransactions.Count)
              {
                // After the upload, only request values that passed checkValues overwrite
                // itemList. The download loop then runs over the same usedTransactions from index
                // -1 again.
                if(requestType == DeviceDescription.FdtSingleDeviceParameter.RequestType.write )
                {
                  // if only write, have to copy the values changed to itemlist
                  foreach (DeviceDescription.DtmItemListItem newVal in itemListFromRequest)
                  {
                    for (int i = 0; i < itemList.Length; i++)
                    {
                      if (itemList[i].Id == newVal.Id )
                        if(newVal.ValidWriteValue )
                          itemList[i].Value = newVal.Value;
                    }
                  }
                  state = States.nextParameterDownload;
                  transactionIdx = -1;
                }
                else
                  state = States.doneOk;
              }
              else
              {
                // Only Hart, Vvo and string entries set a waiting state; any other entry type
                // leaves the state at nextParameterUpload, so it is skipped on the next call.
                if (usedTransactions[transactionIdx] is HartTransaction)
                {
                  HartTransaction tra = usedTransactions[transactionIdx] as HartTransaction;

                  hartComm = commServer.NewHartCommunication(tra.CommandNumber);

                  state = States.waitingUpload;
                }

                if (usedTransactions[transactionIdx] is VvoTransaction)
                {
                  VvoTransaction travvo = usedTransactions[transactionIdx] as VvoTransaction;

                  comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                  comm.AddParameter(1, travvo.Number, (travvo.Escape == 1), getVvoIndex(travvo, itemList));

                  state = States.waitingUpload;
                }

                if(usedTransactions[transactionIdx] is string)
                {
                  //if it is a string, its a special function
                  initSpecialFunction((string)usedTransactions[transactionIdx]);
                  state = States.waitingSpecialUploadFunction;
                }

              }

              break;
          }


          case States.waitingUpload:
          {

              // Progress is the share of transactions done; the +1.0 keeps it below 100% and
              // avoids a division by zero when the list is empty.
              progress = progressData.GetProgressInfo( (int)state, 
                (double) transactionIdx / ( usedTransactions.Count + 1.0 ) , jobType);

              if (hartComm != null)   // communicaation with transaction
              if (hartComm.PollAsync())
              {
                commStatus = hartComm.GetResponseCode();
                // Status 0 and 1 both count as success, and the status is stored as
                // ParameterStatus, so warnings still carry the value.
                if (commStatus <= 1)
                {
                  //handle result
                  HartTransaction hartTra = usedTransactions[transactionIdx] as HartTransaction;
                  CommPacket.VvoStructElement[] els = hartComm.GetDataStructForHartTransaction(hartTra);
                  if (els != null)
                  {
                    for (int i = 0; i < els.Length && i < hartTra.Content.Length; i++)
                    {
                      CommPacket.VvoStructElement el = els[i];
                      // Each struct element is written into the parameter at the same content position.
                      DeviceDescription.DtmItemListItem item = getItemFromList(hartTra.Content[i].ParameterName, itemList);

                      if (item != null)
                      {
                        item.CommError = false;
                        item.Value = el.Data.ToString();
                        item.ParameterStatus = commStatus;
                      }
                    }
                  }
                  state = States.nextParameterUpload;
                }
                else
                {
                  // errors
                  foreach (DeviceDescription.DtmItemListItem item in itemList)
                    item.CommError = true;

                  lastError = "E" + hartComm.GetCommStatus().ToString() + "\n" + hartComm.GetErrorText();

                  state = States.doneError;
                }
                hartComm = null;
              }
              //here evaluate comm

              if (comm != null)       // communication with single vvo command
                if (comm.PollAsync())
                {
                commStatus = comm.GetCommStatus();
                // Accepts status 0 and 1 like the Hart path. comm is cleared afterwards so the
                // next step creates a new packet.
                if (commStatus <= 1)
                {
                  //handle result
                  setVvoVariable(1, itemList, usedTransactions[transactionIdx] as VvoTransaction, true);
                  state = States.nextParameterUpload;
                }
                else
                {
                  // errors
                  foreach (DeviceDescription.DtmItemListItem item in itemList)
                    item.CommError = true;

                  lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();

                  state = States.doneError;
                }
                comm = null;
              }

              break;
          }


          case States.waitingSpecialUploadFunction:
          {
            // doSpecialFunction must update commStatus before it returns true, because the check
            // after it reads that field. In this class it always returns false, so this state
            // never ends on its own.
            if (doSpecialFunction())
            {
              if (commStatus <= 1)
              {
                //handle result
                state = States.nextParameterUpload;
              }
              else
              {
                // errors
                foreach (DeviceDescription.DtmItemListItem item in itemList)
                  item.CommError = true;

                lastError = dictionary.Text("104");
                state = States.doneError;
              }
            }
              break;
          }

          case States.nextParameterDownload: 
          { 
                  
              transactionIdx++;
              if (transactionIdx >= usedTransactions.Count)
                state = States.doneOk;
              else
              {
                


                if (usedTransactions[transactionIdx] is VvoTransaction)
                {
                  VvoTransaction travvo = usedTransactions[transactionIdx] as VvoTransaction;

                  comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                  comm.AddParameter(1, travvo.Number, (travvo.Escape == 1), getVvoIndex(travvo, itemList));
                  writeVvoVariable(1, itemList, travvo);
                  // Only Vvo entries create a packet to wait for; other entries are skipped.
                  state = States.waitingDownload;
                }
              }

              break;
          }
          case States.waitingDownload: 
          { 
              //here evaluate comm

              if (comm != null)
                if (comm.PollAsync())
                {
                  commStatus = comm.GetCommStatus();
                  if (commStatus <= 1)
                  {
                    //handle result
                    setVvoVariable(1, itemList, usedTransactions[transactionIdx] as VvoTransaction, false);
                    state = States.nextParameterDownload;
                  }
                  else
                  {
                    // errors
                    foreach (DeviceDescription.DtmItemListItem item in itemList)
                      item.CommError = true;

                    lastError = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();

                    state = States.doneError;
                  }
                  comm = null;
                }

              break;
          }

          case States.doneError: 
          {                 
            progress = new ProgressInfo(jobType, "", 100, false);
            Success = false;
            jobDone = true;
            break;
          }

          case States.doneOk:
          {
            progress = new ProgressInfo(jobType, "", 100, false);
            Success = true; // mark comm as finished successful
            jobDone = true;
            break;
          }

          
          
        }

      }

      /// <summary>
      /// this must be called by the worker thread, when the job is done to write the results of the comm job into the local 
      /// data structure of the DTM Kernel
      /// </summary>
      /// <returns>
      /// the local data structure completed with the comm result or comm state values
      /// </returns>
      public DeviceDescription.DtmItemListItem[] GetResultData()
      {
        // On success, results are copied only for read requests or for items with a valid write
        // value. Rejected write items keep the caller's value and their InvalidValue flag.
        foreach (DeviceDescription.DtmItemListItem item in itemListFromRequest)
        {
          if (item.UnknownItem)
            continue;   // can't copy unknown item data


          if( Success  )
          {
            for (int i = 0; i < itemList.Length; i++)
            {
              if (itemList[i].Id == item.Id && ( item.ValidWriteValue || requestType == DeviceDescription.FdtSingleDeviceParameter.RequestType.read ) )
              {
                item.Value = itemList[i].Value;
                item.CommError = itemList[i].CommError;
                item.ParameterStatus = itemList[i].ParameterStatus; 
              }
            }
          }
          else
          {
            item.CommError = true;
            item.ErrorDescription =  dictionary.Text("104");
          }
        }


        return itemListFromRequest;
      }


      /// <summary>
      /// called by worker thread procedure to get final result after job execution.
      /// if the comm job was used for reading only, the read result can be found with this call, by providing a pointer on the datastructure
      /// </summary>
      /// <param name="res">The data structure, which should be filled by the comm job</param>
      public override void GetSpecificData(ref CommServiceResult res)
      {
      }

      public DeviceDescription.FdtSingleDeviceParameter.RequestType RequestType
      {
        get { return requestType; }
        set { requestType = value; }
      }

      /// <summary>
      /// Sets ValidWriteValue only for values that parse or for types that are not checked; length
      /// "0" or a parse failure marks the item invalid.
      /// </summary>
      private void checkValues(DeviceDescription.DtmItemListItem[] itemList)
      {
        string t, l, d;
        float f;
        int i;

        foreach (DeviceDescription.DtmItemListItem dev in itemList)
        {
          if (dev.UnknownItem)
            continue;   // can't copy unknown item data

          t = "";
          l = "";
          d = "";

          // Items whose properties cannot be found are skipped and keep their current
          // ValidWriteValue.
          if( ! singleDeviceParameterHandler.GetItemProperties(dev.Id, ref t, ref l, ref d) )
          continue;

            // invalid if the lenght is 0
            // the check of the length is valid, because this plausibility is accessed after the device description
            if (l == "0")
            {
              dev.ValidWriteValue = false;
              dev.InvalidValue = true;
              continue;
             }


          switch (t)
          {
            case "float":

              try
              {
                // float.Parse and int.Parse use the current culture, so a decimal separator the
                // culture does not expect makes the value fail the check.
                f = float.Parse(dev.Value);

              }
              catch
              {
                dev.ValidWriteValue = false;
                dev.InvalidValue = true;
                dev.ErrorDescription = dictionary.Text("8057");
                continue;
              }
              // A numeric value that parses leaves the switch and is marked valid below.
              break;

            case "byte":
            case "int":
            case "unsigned":
            case "enumerator":

              try
              {
                i = int.Parse(dev.Value);

              }
              catch
              {
                dev.ValidWriteValue = false;
                dev.InvalidValue = true;
                dev.ErrorDescription = dictionary.Text("8057");
                continue;
              }
              break;

            default:
              break;
          }

          dev.ValidWriteValue = true;
        }

      }
 
 
      private int[] getVvoIndex(DeviceDescription.VvoTransaction travvo, DeviceDescription.DtmItemListItem[] items)
      {
        int[] idx = new int[travvo.IndexList.Length];
        for (int i = 0; i < idx.Length; i++)
        {
          DeviceDescription.VvoIndex idf = travvo.IndexList[i];
          // A reference index takes the current value of the named item and fails on a value that
          // is not numeric. A missing item or an enum index gives 0, and every other index type is
          // treated as a constant.
          if( idf is DeviceDescription.VvoIndexRef )
          {
            string nam = ((DeviceDescription.VvoIndexRef)idf).VariableReference;
            DeviceDescription.DtmItemListItem item = getItemFromList(nam, items);

            if (item != null)
              idx[i] = int.Parse( item.Value);
          }
          else if(idf is DeviceDescription.VvoIndexEnum)
          {
            idx[i] = 0;
          }
          else
          {
            idx[i] = ((DeviceDescription.VvoIndexConst)idf).IndexValue;
          }

        }

        return idx;
      }
   

      protected DeviceDescription.DtmItemListItem getItemFromList(string id, DeviceDescription.DtmItemListItem[] items)
      {
        for (int i = 0; i < items.Length; i++)
          if (items[i].Id == id)
            return items[i];

        return null;
      }

      private void setVvoVariable(int idx, DeviceDescription.DtmItemListItem[] itemList, 
         DeviceDescription.VvoTransaction tra, bool upload)
      {

        if (tra.Content.Length == 1)
        {
          // single parameter transaction
          string nam = tra.Content[0].ParameterName;

          // get corresponding item
          DeviceDescription.DtmItemListItem item = getItemFromList(nam, itemList);
          if (item != null)
          {
            // Every member of a struct transaction gets the same packet status, because all of
            // them share result slot idx.
            item.ParameterStatus = comm.GetParameterStatus(idx);

            // this transaction structure uploaded in the transaction on resultposition
            if (upload)
            {
              item.Value = comm.GetDataString(idx);
              item.OriginalValue = item.Value;
            }
            else
              if (item.ParameterStatus != 0)
                item.Value = item.OriginalValue;

            resultEvaluation(item);
          }
        }
        else
        {
          // struct parameter transaction
          for( int i = 0; i<tra.Content.Length; i++ )
          {
            string nam = tra.Content[i].ParameterName;

            // get corresponding item
            DeviceDescription.DtmItemListItem item = getItemFromList(nam, itemList);
            if (item != null)
            {
              item.ParameterStatus =comm.GetParameterStatus(idx);

              // this transaction structure uploaded in the transaction on resultposition
              if (upload)
              {
                item.Value = comm.GetStructDataString(idx, i);
                item.OriginalValue = item.Value;
                
              }
              else
                if (item.ParameterStatus != 0)
                  item.Value = item.OriginalValue;

              resultEvaluation(item);
            }
          }
        }
      }

      private void writeVvoVariable(int idx, DeviceDescription.DtmItemListItem[] itemList,
           DeviceDescription.VvoTransaction tra )
      {

        if (tra.Content.Length == 1)
        {
          // single parameter transaction
          string nam = tra.Content[0].ParameterName;

          // get corresponding item
          DeviceDescription.DtmItemListItem item = getItemFromList(nam, itemList);
          if (item != null)
          {
            // this transaction structure is filled and downloaded in the transaction on argument position
            comm.SetData(idx, item.Value);
          }
        }
        else
        {
          // struct parameter transaction
          for (int i = 0; i < tra.Content.Length; i++)
          {
            string nam = tra.Content[i].ParameterName;

            // get corresponding item
            DeviceDescription.DtmItemListItem item = getItemFromList(nam, itemList);
            if (item != null)
            {

              // this transaction structure is filled and downloaded in the transaction on argument position
              comm.SetStructData(idx, i, item.Value);
            }
          }
        }
      }

      private void resultEvaluation(DeviceDescription.DtmItemListItem it)
      {
        if (it.Name == "PACTwareDeviceState")
        {
          // A value that is not numeric throws here. Device, Zalvaren and Namur state ids are
          // first turned into a Namur icon index, and that index is remapped.
          int newVal = int.Parse(it.Value);
          DtmLibrary.DtmMethodArgument args = null;
          DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
          if (it.Id == "DeviceState" || it.Id == "ZalvarenState" || it.Id == "NamurState")
          {
            DtmMethodsBase.StatusIconId id = functions.GetNamurStatusIconIndex(args, it.Value);
            newVal = (int)id;
          }
          // During simulation only 1 is changed, to 7 (CHECK_FUNCTION); other values stay
          // unmapped. Otherwise, for example, 4 becomes 3 (FAILURE) and 0 becomes 255
          // (NOT_SUPPORTED).
          if (simulationActive)
          {
            if (newVal == 1)
              it.Value = 7.ToString();
          }
          else
          switch (newVal)
          {
            case 4:
              it.Value = 3.ToString();
              break;
            case 2:
              it.Value = 1.ToString();
              break;
            case 1:
              it.Value = 0.ToString();
              break;
            case 0:
              it.Value = 255.ToString();
              break;
            case 3:
              it.Value = 4.ToString();
              break;
            default:
              break;
          }
        }        
      }

      /// <summary>
      /// Hook for "$" special ids. The base version starts nothing and returns false.
      /// </summary>
      protected virtual bool initSpecialFunction(string funcId)
      {
        return false;
      }


      protected virtual bool doSpecialFunction()
      {
        return false;
      }


      /// <summary>
      /// should release all resources called When the comm jobs was canceled by the environment
      /// </summary>
      public override void Release()
      {
        // nothing to do here now
      }

    }
}
