using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// CommJob for single parameter download and upload for PLICS (Gateway interface)
    /// </summary>
    public class CommJobSingleParameterPlics : CommJobSingleParameter
    {
        /// <summary>
        /// Only one state is used: upload1 marks a pending device-state read; uninitialized means
        /// no special function is running.
        /// </summary>
        private enum funcStates
        {
            uninitialized,
            upload1
        }

        private funcStates funcState;
        private string specialFunctionId;

        /// <summary>
        /// CommJobSingleParameterPlics constructor
        /// </summary>
        /// <param name="initData">Init data</param>
        /// <param name="commServer">NetCommWrapper object</param>
        /// <param name="dictionary">TextProvider object</param>
        /// <param name="transactionsList">Transactions list object for DeviceType</param>
        /// <param name="parameterList">Parameter list object for DeviceType</param>
        /// <param name="context">DtmContext object</param>
        /// <param name="singleDeviceParameterHandler">FdtSingleDeviceParameter object</param>
        public CommJobSingleParameterPlics(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary, Transactions transactionsList, Parameters parameterList, DtmContext context, FdtSingleDeviceParameter singleDeviceParameterHandler)
            : base(initData, commServer, dictionary, transactionsList, parameterList, context, singleDeviceParameterHandler)
        {
            specialFunctionId = "";
            funcState = funcStates.uninitialized;
        }


        /// <summary>
        /// Begins handling a special function
        /// </summary>
        /// <param name="funcId">ID of transaction, asking for the function</param>
        /// <returns>True if the special function begins successfully</returns>
        protected override bool initSpecialFunction(string funcId)
        {
            //Sets the function ID
            specialFunctionId = funcId;

            // Only "$DeviceState" starts a request; any other ID leaves comm and funcState
            // untouched but still returns true.
            switch (specialFunctionId)
            {
                case "$DeviceState":
                    //Read state
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Requests parameter 72 with index "0,0" as the device state, stored in slot 1
                    // of the packet.
                    comm.AddParameter(1, 72, true, CommJob.IndexBytes("0,0"));

                    funcState = funcStates.upload1;
                    break;
            }
            return true;
        }


        /// <summary>
        /// Do 1 step of the special function
        /// </summary>
        /// <returns>true if done, false if not done (call again)</returns>
        protected override bool doSpecialFunction()
        {
            bool funcDone = false;

            // In any state other than upload1 this returns false, so the caller keeps calling
            // until a state is set.
            switch (funcState)
            {
                case funcStates.upload1:
                    // PollAsync returns true once the exchange has finished; until then the method
                    // reports not done and is called again.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        // The result item is looked up by the function ID, so the transaction list
                        // must hold an item named "$DeviceState".
                        DtmItemListItem resultItem = getItemFromList(specialFunctionId, itemList);

                        if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
                        {
                            //Gets Dtm Methods Functions
                            DtmMethodsBase dtmMethodsFunctions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

                            //Creates the DtmMethodArgument 
                            DtmMethodArgument methodArgument = new DtmMethodArgument(null, context, dictionary);

                            // The raw state string is mapped to a status icon index first, then
                            // converted to the status value reported to the caller.
                            DtmMethodsBase.StatusIconId stateInfo = dtmMethodsFunctions.GetNamurStatusIconIndex(methodArgument, comm.GetDataString(1));
                            resultItem.Value = dtmMethodsFunctions.GetDiagnoseStatusForPactware(stateInfo);
                        }
                        else
                        {
                            //Error Reading
                            resultItem.Value = "3";
                            // On any communication failure the item gets the fixed value "3",
                            // parameter status 128 and the CommError flag.
                            resultItem.ParameterStatus = 128;
                            resultItem.CommError = true;
                        }
                        
                        // Clearing comm means a later Release has no packet left to release for
                        // this function.
                        comm = null;
                        funcDone = true;
                    }
                    break;
            }
            return funcDone;
        }
    }
}
