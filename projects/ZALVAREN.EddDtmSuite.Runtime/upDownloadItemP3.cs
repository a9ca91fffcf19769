using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime
{

    /// <summary>
    /// Holds information on a parameter exchange on a ZALVAREN G3 device level
    /// </summary>
    class upDownloadItemP3 : IComparer, IComparable
    {
        #region internal Parameter Content

        /// <summary>
        /// Parameter content information for a VvoAddTransaction call
        /// </summary>
        internal class ContentInfo
        {
            /// <summary>
            /// ctor
            /// </summary>
            /// <param name="parameterName">Parameter Name</param>
            /// <param name="val">Parameter Value</param>
            public ContentInfo(string parameterName, string val)
            {
                ParameterName = parameterName;
                Value = val;
            }
            /// <summary>
            /// Name of Parameter to be force downloaded or uploaded
            /// </summary>
            public string ParameterName;
            /// <summary>
            /// Optional value to be set in DTM transfer variables
            /// </summary>
            public string Value;
        }

        #endregion

        #region Internal Member

        /// <summary>
        /// The communication index of this item
        /// </summary>
        protected int commIndex;

        protected VvoG3Transaction ta;
        protected int order;
        protected string valueStr, downloadException;
        #region Standard Contructor

        /// <summary>
        /// Constructor Full Transaction Download
        /// </summary>
        /// <param name="commIndex"></param>
        /// <param name="ta"></param>
        public upDownloadItemP3(int commIndex, VvoG3Transaction ta, int[] vvoIndex, int vvoParameterVersion)
        {
            this.commIndex = commIndex;
            this.ta = ta;
            valueStr = "";
            downloadException = "";
            parameterContentInfo = new ArrayList();
            this.vvoParameterVersion = vvoParameterVersion;
            data = null;
            subindex = 0; ;
        }
        #endregion
        #region Single Parameter Download Constructor
        /// <summary>
        /// Constructor Single Parameter Download
        /// </summary>
        /// <param name="commIndex"></param>
        /// <param name="ta"></param>
        /// <param name="parameterName"></param>
        public upDownloadItemP3(int commIndex, VvoG3Transaction ta, int[] vvoIndex, int vvoParameterVersion, string parameterName, bool communicateSeparately)
        {
            this.commIndex = commIndex;
            this.ta = ta;
            valueStr = "";
            downloadException = "";
            parameterContentInfo = new ArrayList();
            this.vvoParameterVersion = vvoParameterVersion;
            data = null;
            subindex = 0;
            if (communicateSeparately)
            {
                for (int i = 0; i < ta.Content.Length; i++)
                    if (ta.Content[i].ParameterName == parameterName)
                    {
                        // SubIndex is 1-based: Content[0] gives 1, so 0 can keep meaning the whole
                        // transaction. The byte cast wraps when a transaction has more than 255
                        // entries.
                        subindex = (byte)(i + 1);
                        break;
                    }
                // Only fires in debug builds. In release an unknown parameterName leaves subindex
                // 0, and the item then acts as a full transaction exchange.
                Debug.Assert(subindex > 0, "Error in Parameter Definition " + parameterName, "Parameter not part of Transaction:" + ta.Name);
            }
        }
        #endregion

        /// <summary>
        /// Search result: The item of this list with the given transaction
        /// </summary>
        /// <param name="tra"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static upDownloadItemP3 FindUiItem(VvoG3Transaction tra, ArrayList items)
        {
            for (int i=0;i<items.Count;i++)
                if (((upDownloadItemP3)items[i]).LinkedTransaction.Name==tra.Name)
                    return (upDownloadItemP3)items[i];
            return null;
        }



        #region Structured Parameter Content
        /// <summary>
        /// G3 Parameter Content in VvoStructElement[] format
        /// </summary>
        private int vvoParameterVersion;
        private CommPacket.VvoStructElement[] data;
        private byte subindex;
        private ArrayList parameterContentInfo;
        public ContentInfo[] ParameterContentInfo
        {
            // A fresh array is returned on each call. It only fills in SetDownloadData, and only
            // for variables found in devData.
            get { return (ContentInfo[])parameterContentInfo.ToArray(typeof(ContentInfo)); }
        }
        #endregion

        public int Order
        {
            get
            {
                return order;
            }
            set { order = value; }
        }
        public int CommIndex
        {
            get { return commIndex; }
            set { commIndex = value; }
        }
        public VvoG3Transaction LinkedTransaction
        {
            get { return ta; }
            set { ta = value; }
        }
        public string DownloadException
        {
            get { return downloadException; }
            set { downloadException = value; }
        }
        // Platform indepentent subidex assigned during collect download items
        public byte SubIndex { get { return subindex; } }
        public int VvoParameterVersion { get { return vvoParameterVersion; } }


        /// <summary>
        /// Sets VvoSructElement data item
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="devData"></param>
        public void SetDownloadData(CommPacket comm, InstanceVariables devData)
        {
            if (subindex > 0)
            {
                // Exactly one element is sent; it stays null when the parameter's version is above
                // vvoParameterVersion, so the device exchange skips it.
                data = new CommPacket.VvoStructElement[1];
                // version check included here to avoid version error uploading parameters
                if (vvoParameterVersion >= ta.Content[subindex - 1].Version)
                {
                    TransactionContent dsc = ta.Content[subindex - 1];
                    InstanceVariable v = devData.GetVariable(ta.Content[subindex - 1].ParameterName);
                    if (v != null)
                    {
                        data[0] = new CommPacket.VvoStructElement(dsc.ParameterName, dsc.DataType.ToString(), v.ValueStr, dsc.ArrayLength);
                        parameterContentInfo.Add(new upDownloadItemP3.ContentInfo(ta.Content[subindex - 1].ParameterName, v.ValueStr));
                    }
                    // Document parameter not found error for parameters where version check ok - resulting comm error aborts transaction
                    else
                        data[0] = new CommPacket.VvoStructElement(dsc.ParameterName, dsc.DataType.ToString(), null, dsc.ArrayLength);
                }
                // else leave null data in place - parameter will be skipped
            }
            else
            {
                // The array is sized to the whole content. i only advances for version-accepted
                // entries, so accepted elements are packed at the front and the trailing slots
                // stay null.
                data = new CommPacket.VvoStructElement[ta.Content.Length];
                int i = 0;
                foreach (TransactionContent dsc in ta.Content)
                {
                    // version check included here to avoid version error uploading parameters
                    if (vvoParameterVersion >= dsc.Version)
                    {
                        InstanceVariable v = devData.GetVariable(dsc.ParameterName);
                        if (v != null)
                        {
                            parameterContentInfo.Add(new upDownloadItemP3.ContentInfo(dsc.ParameterName, v.ValueStr));
                            // ContentInfo is only recorded for parameters found in devData. A
                            // missing variable still sends a null-valued element, which aborts the
                            // transaction with a communication error.
                            data[i++] = new CommPacket.VvoStructElement(dsc.ParameterName, dsc.DataType.ToString(), v.ValueStr, dsc.ArrayLength);
                        }
                        else
                            data[i++] = new CommPacket.VvoStructElement(dsc.ParameterName, dsc.DataType.ToString(), null, dsc.ArrayLength);
                    }
                    // else leave null data - parameter will be skipped
                }
            }
            // Passed by ref, so the callee may replace the array that this item keeps in data.
            comm.SetDataStructG3(commIndex, ref data);
        }

        /// <summary>
        /// Converts data of VvoStructElement Item to variable values
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="devData"></param>
        /// <param name="context"></param>
        /// <param name="dictionary"></param>
        /// <param name="paramList"></param>
        public void SetVariables(CommPacket comm, InstanceVariables devData, DtmContext context, TextProvider dictionary, Parameters paramList)
        {
            DtmMethodsBase methodLib = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument ma = new DtmMethodArgument(devData, context, dictionary);
            ma.Cause = DtmMethodArgument.MethodCause.MethodTransactions;
            // subindex 0 requests the whole transaction and a positive value requests one element.
            // Null means nothing is usable, and no variable is touched.
            data = comm.GetDataStructG3ForTransaction(commIndex, ta, vvoParameterVersion, (int)subindex);
            if (data == null)
                return;
            // One status covers the whole item. Every element from this exchange gets the same
            // ParameterStatus, whether it succeeded or failed.
            int status = comm.GetParameterStatus(commIndex);
            InstanceVariable v;
            foreach (CommPacket.VvoStructElement vse in data)
            {
                v = devData.GetVariable(vse.Name);
                // status must be respected sucessful GetDataStruct needed to respect communication exceptions
                if (v != null)
                {
                    if (status == 0)
                    {
                        // Byte arrays become hex text because ToString on an array would only give
                        // the type name. Other types use their own ToString, and a null Data would
                        // throw here.
                        if (vse.Data is byte[])
                            valueStr = ByteArray.BytesToHex((byte[])vse.Data);
                        else
                            valueStr = vse.Data.ToString();
                        // The status is set to Upload before ChangeVariable, so the change handler
                        // sees the value as coming from the device.
                        v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        methodLib.ChangeVariable(v.ID, "", 0, valueStr, ma, paramList);
                        // The value is read back after ChangeVariable, so valueStr holds the
                        // stored form and not the raw device text.
                        valueStr = v.ValueStr;
                    }
                    else
                        v.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                    v.ParameterStatus = status;
                }
            }
        }


        /// <summary>
        /// Gets a detailed error report on given Transaction
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public string GetErrorInfo(CommPacket comm, Parameters paramList, DtmContext context, InstanceVariables devData, TextProvider dictionary, Transactions transactionsList)
        {
            string exText = "";
            // "2" marks that an exception was already reported, so later calls return empty text
            // and only the first failure is described.
            if (downloadException == "2")
                return exText; // abort text handler after first exception received
            P3Functions fcs = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

            DtmMethodArgument ma = new DtmMethodArgument(devData, context, dictionary, 0, paramList);
            EventListLabels elabels = VariableHandling.LoadEventListLabels(context);

            // Detailed Exception Reporting
            if (comm.GetParameterStatus(commIndex) == 134
                || comm.GetParameterStatus(commIndex) == 135
                || comm.GetParameterStatus(commIndex) == 136
                || comm.GetParameterStatus(commIndex) == 144)
            {
                // Add faulty Parameter to ErrorInfo
                string parlist = "";
                for (int i = 0; i < ta.Content.Length; i++)
                    if ((subindex == 0) || (i + 1 == subindex)) // report only parameter item in same snytax as in log
                        parlist += (parlist == "" ? "" : ",") + "\n\"" + fcs.GetEventListParameterLabel(ma, ta.Index, i + 1, transactionsList, elabels) + "\"";
                // Status 144 uses its own message text, while 134 to 136 share one.
                if (comm.GetParameterStatus(commIndex) == 144)
                    exText = "\n" + dictionary.Text("Jordan_sId_131024_083305", parlist);
                else
                    exText = "\n" + dictionary.Text("Jordan_sId_131024_083351", parlist);
            }
            return exText;
        }
        /// <summary>
        /// Create  List of Ui Items from DtmContext.BackupList
        /// </summary>
        /// <param name="devData"></param>
        /// <param name="context"></param>
        /// <param name="parList"></param>
        /// <returns></returns>
        public static ArrayList GetUploadItemListP3(string[] baseDataList, InstanceVariables devData, DtmContext context, Parameters parList, Transactions transactionsList)
        {
            int order = 0;
            ArrayList uploadUiItems = new ArrayList();

            // Items get consecutive Order values from 0 in the order of baseDataList, counting
            // only the first parameter seen for each transaction.
            for (int i = 0; i < baseDataList.Length; i++)
            {
                bool upload = false;
                // Select Upload Transactions from Device Backuplist
                Parameter par = parList.Items.GetItemByName(baseDataList[i]);
                InstanceVariable iv = devData.GetVariable(baseDataList[i]);
                if (par != null && iv != null)
                {
                    // Variables already marked Upload are not fetched again.
                    if (iv.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                        upload = true;
                    // The version check overrides the status check: parameters not defined for the
                    // device firmware are never uploaded.
                    if (!par.CheckVersion(context.OnlineInfo.FirmwareVersion))
                        upload = false; // No Upload - parameter not defined for this device version
                    // additional handling required for upload exceptions
                    if (upload)
                    {
                        // Only the presence of an UploadException property matters here; its value
                        // is never read.
                        ElementPropertyConst eu = (ElementPropertyConst)par.PropertyList.GetItemByName("UploadException");
                        if (eu != null)
                            upload = false;
                    }
                    if (upload)
                    {
                        Transaction transaction = transactionsList.Items.GetItemByName(par.TransactionName);
                        VvoG3Transaction transactionG3 = transaction as VvoG3Transaction;
                        // The null check is on the cast result, so a transaction that is not a
                        // VvoG3Transaction is skipped and never reaches FindUiItem.
                        if (transactionG3 != null)
                        {
                            // Collect all parameter items for this transaction
                            upDownloadItemP3 upi = upDownloadItemP3.FindUiItem(transactionG3, uploadUiItems);
                            // Multiple parameter items do not navigate sequential
                            if (upi == null)
                            {
                                // vvoIndex is ignored by this constructor, so null is accepted.
                                upi = new upDownloadItemP3(order, transactionG3, null, context.OnlineInfo.Vvo3ParameterVersion);
                                uploadUiItems.Add(upi);
                                order++;
                            }
                        }
                    }
                }
            }
            return uploadUiItems;
        }


        #endregion


        #region IComparer Members

        public int Compare(object a, object b)
        {
            int e0 = (a as upDownloadItemP3).Order;
            int e1 = (b as upDownloadItemP3).Order;
            // Order values from GetUploadItemListP3 are small and non-negative, so the subtraction
            // does not overflow. Arguments that are not upDownloadItemP3 cause a
            // NullReferenceException.
            return e0 - e1;
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Sorting is ascending by Order, with the same subtraction as in Compare.
            return order - (obj as upDownloadItemP3).Order;
        }
        #endregion
    }
}
