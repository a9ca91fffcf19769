/*
 * Links one entry of a communication packet to a device transaction and moves values between that
 * packet entry and the device's instance variables. Upload results go back through the namespace's
 * ChangeVariable. Each variable is then marked loaded or invalid from the packet or HART status.
 * Download fills the packet from the variables' string values. Variables are looked up globally
 * when blockType is empty and per block otherwise. Items sort by Order, and GetErrorInfo turns a
 * failed parameter status into a message.
 */
using System;
using System.Collections.Generic;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    class upDownloadItem : System.Collections.IComparer, System.IComparable
    {
        /// <summary>
        /// Position of this item's parameter inside the CommPacket. Every status, read and write
        /// call on the packet uses it.
        /// </summary>
        protected int commIndex;
        protected int blockNo;
        protected string blockType;
        protected Transaction ta;
        /// <summary>
        /// Index bytes of the parameter; GetErrorInfo appends them to the error text.
        /// </summary>
        protected int[] vvoIndex;
        /// <summary>
        /// Sort key used by Compare and CompareTo.
        /// </summary>
        protected int order;

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        public int CommIndex
        {
            get { return commIndex; }
            set { commIndex = value; }
        }


        public Transaction LinkedTransaction
        {
            get { return ta; }
            set { ta = value; }
        }

        public int[] VvoIndex
        {
            get { return vvoIndex; }
            set { vvoIndex = value; }
        }

        public int BlockNo
        {
            get { return blockNo; }
            set { blockNo = value; }
        }

        public string BlockType
        {
            get { return blockType; }
            set { blockType = value; }
        }

        /// <summary>
        /// Leaves blockType empty, so getVariable uses the global lookup and blockNo stays 0.
        /// </summary>
        public upDownloadItem(int commIndex, Transaction ta, int[] vvoIndex)
        {
            blockType = "";

            this.commIndex = commIndex;
            this.ta = ta;
            this.vvoIndex = vvoIndex;

          
            valueStr = "";
            downloadException = "";

        }

        /// <summary>
        /// A non-empty blockType makes every lookup go through the block-specific GetVariable with
        /// blockNo.
        /// </summary>
        public upDownloadItem(int commIndex, Transaction ta, string blockType, int blockNo, int[] vvoIndex)
        {
            this.blockType = blockType;
            this.blockNo = blockNo;
            this.commIndex = commIndex;
            this.ta = ta;
            this.vvoIndex = vvoIndex;

            valueStr = "";
            downloadException = "";
        }

        /// <summary>
        /// Last value moved to or from the device as text. GetErrorInfo includes it in its message.
        /// </summary>
        protected string valueStr;

        public string ValueStr
        {
            get { return valueStr; }
        }

        /// <summary>
        /// GetErrorInfo returns an empty message when this is "2".
        /// </summary>
        protected string downloadException;

        public string DownloadException
        {
            get { return downloadException; }
            set { downloadException = value; }
        }

        /// <summary>
        /// Stores an upload result. A transaction with one content entry reads the parameter as a
        /// scalar; more entries are read element by element from a struct at the same packet index.
        /// Values go through ChangeVariable so the namespace's method set can apply its own
        /// handling.
        /// </summary>
        public void SetVariables(CommPacket comm, InstanceVariables devData, DtmContext context, TextProvider dictionary, Parameters paramList)
        {
            DtmMethodsBase methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary, blockNo);
            argument.Cause = DtmMethodArgument.MethodCause.MethodTransactions;

            if (ta.Content.Length == 1)
            {
                InstanceVariable iv = getVariable(ta.Content[0].ParameterName, devData);
                if (iv != null)
                {
                    // For a scalar, any status below 128 counts as success; 128 and above marks
                    // the variable invalidModified. The struct branch below accepts only status 0.
                    int status = comm.GetParameterStatus(commIndex);
                    if (status < 128)
                    {

                        // IpOctet data arrives as raw bytes. They are formatted as an IP address
                        // string when the parameter's DTM type is IpAddress, and otherwise as
                        // ByteArray.StringValue.
                        if (ta.Content[0].DataType == VvoTransaction.VVODataTypes.IpOctet)
                        {
                            ByteArray ipOctet = new ByteArray(comm.GetDataArray(commIndex));
                            Parameter par = paramList.Items.GetItemByName(ta.Content[0].ParameterName);

                            if (par.DtmDataType == InstanceVariables.InstanceDataTypes.IpAddress)
                                methods.ChangeVariable(iv.ID, blockType, blockNo, ipOctet.IpAddressString, argument, paramList);
                            else
                                methods.ChangeVariable(iv.ID, blockType, blockNo, ipOctet.StringValue, argument, paramList);

                            valueStr = iv.ValueStr;
                        }
                        else
                        {
                            methods.ChangeVariable(iv.ID, blockType, blockNo, comm.GetDataString(commIndex), argument, paramList);
                            valueStr = iv.ValueStr;
                        }

                        // The loaded status is set after ChangeVariable has stored the value.
                        iv.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                    }
                    else
                        iv.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                    // The raw status is recorded whether the read succeeded or failed.
                    iv.ParameterStatus = status;
                }
            }
            else
            {
                for (int ii = 0; ii < ta.Content.Length; ii++)
                {
                    InstanceVariable iv = getVariable(ta.Content[ii].ParameterName, devData);
                    if (iv != null)
                    {
                        // Every struct element shares the one status of the packet entry; element
                        // ii is then read with GetStructDataString(commIndex, ii).
                        int status = comm.GetParameterStatus(commIndex);
                        if (status == 0)
                        {
                            iv.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            methods.ChangeVariable(iv.ID, blockType, blockNo, comm.GetStructDataString(commIndex, ii), argument, paramList);
                            valueStr = iv.ValueStr;
                        }
                        else
                            iv.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                        iv.ParameterStatus = status;
                    }
                }

            }
        }

        /// <summary>
        /// A single HART response code applies to all elements. If no structure is returned for the
        /// transaction, no variable is touched.
        /// </summary>
        public void SetVariablesHart(HartCommunication comm, InstanceVariables devData, DtmContext context, TextProvider dictionary, Parameters paramList)
        {
            DtmMethodsBase methods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument argument = new DtmMethodArgument(devData, context, dictionary, blockNo);
            argument.Cause = DtmMethodArgument.MethodCause.MethodTransactions;

            CommPacket.VvoStructElement[] struc = comm.GetDataStructForHartTransaction(ta as HartTransaction);
            if (struc == null) return;

            int status = comm.GetResponseCode();

            foreach (CommPacket.VvoStructElement el in struc)
            {
                InstanceVariable iv = getVariable(el.Name, devData);
                if (iv != null)
                {
                    if (status == 0)
                    {
                        iv.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                        // Element data is converted with ToString before ChangeVariable, so every
                        // type arrives as text.
                        methods.ChangeVariable(iv.ID, blockType, blockNo, el.Data.ToString(), argument, paramList);
                        valueStr = iv.ValueStr;
                    }
                    else
                        iv.Status = InstanceVariables.InstanceDataStatusTypes.invalidModified;
                    iv.ParameterStatus = status;
                }
            }
        }

        /// <summary>
        /// Copies variable values into the packet for download. In the single-content case, IpOctet
        /// values go in as bytes: an IpAddress-typed value goes through IpStringToHex first, and
        /// any other value is read as a hex string. Other types are set from ValueStr.
        /// </summary>
        public void SetDownloadData(CommPacket comm, InstanceVariables devData, Parameters paramList)
        {
            if (ta.Content.Length == 1)
            {
                InstanceVariable iv = getVariable(ta.Content[0].ParameterName, devData);
                if (iv != null)
                {
                    if (ta.Content[0].DataType == VvoTransaction.VVODataTypes.IpOctet)
                    {
                        Parameter par = paramList.Items.GetItemByName(ta.Content[0].ParameterName);
                        if (par.DtmDataType == InstanceVariables.InstanceDataTypes.IpAddress)
                        {
                            comm.SetDataArray(commIndex, ByteArray.HexToBytes(ByteArray.IpStringToHex(iv.ValueStr)));
                            valueStr = iv.ValueStr;
                        }
                        else
                        {
                            comm.SetDataArray(commIndex, ByteArray.HexToBytes(iv.ValueStr));
                            valueStr = iv.ValueStr;
                        }
                    }
                    else
                    {
                        comm.SetData(commIndex, iv.ValueStr);
                        valueStr = iv.ValueStr;
                    }
                }
            }
            else
            {
                for (int ii = 0; ii < ta.Content.Length; ii++)
                {
                    InstanceVariable iv = getVariable(ta.Content[ii].ParameterName, devData);
                    if (iv != null)
                    {
                    }
                }

            }
        }

        /// <summary>
        /// Builds one struct element per content entry, in transaction order. A missing variable
        /// gets null data, so element positions stay aligned with the transaction layout.
        /// </summary>
        public void SetDownloadDataHart(HartCommunication comm, InstanceVariables devData)
        {
            CommPacket.VvoStructElement[] values = new CommPacket.VvoStructElement[ta.Content.Length];
            int i = 0;
            foreach (TransactionContent con in ta.Content)
            {
                // i serves both as the content index for the lookup and as the slot being filled,
                // and it advances once per entry.
                InstanceVariable iv = getVariable(ta.Content[i].ParameterName, devData);
                if (iv != null)
                    values[i++] = new CommPacket.VvoStructElement(con.ParameterName, con.DataType.ToString(), iv.ValueStr, con.ArrayLength);
                else
                    values[i++] = new CommPacket.VvoStructElement(con.ParameterName, con.DataType.ToString(), null, con.ArrayLength);

            }
            comm.SetCommandData(ref values);
        }

        /// <summary>
        /// An empty blockType selects the device-wide lookup; otherwise the name is resolved within
        /// blockType and blockNo.
        /// </summary>
        protected InstanceVariable getVariable(string name, InstanceVariables devData)
        {
            InstanceVariable variable = null;
            if (blockType == "")
                variable = devData.GetVariable(name);
            else
                variable = devData.GetVariable(name, blockType, blockNo);
            return variable;
        }

        /// <summary>
        /// Statuses 134, 135 and 136 first try a message naming the parameter's label. Otherwise,
        /// for VvoTransaction items, the text is built from status, escape, number, index bytes and
        /// value. For example, status 140, Escape 1, Number 20, vvoIndex {3,5} and valueStr "7"
        /// give "E140 with Pvvo:1: 20,3,5 =7". Other transactions get only "E" plus the status.
        /// </summary>
        public virtual string GetErrorInfo(CommPacket comm, Parameters paramList, DtmContext context, InstanceVariables variables, TextProvider dictionary, Transactions transactionsList)
        {
            string info = "";
            if (downloadException == "2") return info;

            if (this.ta is VvoTransaction)
            {
                // This local hides the field so that VvoTransaction members such as Escape and
                // Number can be reached.
                VvoTransaction ta = this.ta as VvoTransaction;
                if (comm.GetParameterStatus(commIndex) == 134 || comm.GetParameterStatus(commIndex) == 135 || comm.GetParameterStatus(commIndex) == 136)
                {

                    Parameter par = paramList.Items.GetItemByName(ta.Content[0].ParameterName);
                    if (par != null)
                    {
                        // An empty label leaves info empty, so the generic message below is used
                        // instead.
                        string label = (string)par.GetPropertyValue("LabelId", context, variables, dictionary, "", 0, "", paramList);

                        if (label != "") 
                            info = dictionary.Text("kim_sId_504", dictionary.Text(label));
                    }
                }
                if (info == "")
                {
                    info = "E" + comm.GetParameterStatus(commIndex).ToString() + " with Pvvo:" + ta.Escape.ToString() + ": " + ta.Number.ToString();
                    for (int i = 0; i < vvoIndex.Length; i++)
                        info += "," + vvoIndex[i].ToString();
                    info += " =" + valueStr;
                }
            }
            else
                info = "E" + comm.GetParameterStatus(commIndex).ToString();
                                          
            return info;
        }

        /// <summary>
        /// A negative result places a before b: for example, Orders 2 and 5 give -3.
        /// </summary>
        public int Compare(object a, object b)
        {
            int vaA = (a as upDownloadItem).Order;
            int vaB = (b as upDownloadItem).Order;
            return vaA - vaB;
        }

        /// <summary>
        /// Same ordering as Compare, so Array.Sort gives the same order with or without this item
        /// as the comparer.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Order - (obj as upDownloadItem).Order;
        }
    }
}
