/*
 * Wraps a CommObjWrapper so that device parameters can be queued, sent asynchronously and read
 * back. Callers add requests, either VVO2-style with a parameter number and up to seven index
 * values, or G3-style with a transaction index using parameter number 252. They then call
 * SendAsync and repeat PollAsync until it returns true. After that they fetch each value by the
 * same zero-based key, which every call shifts to a one-based slot for the wrapper. For G3
 * transactions, the nested VvoStructElement holds one typed field, and Vvo3Struct builds the field
 * list of a transaction. SetDataStructG3 and GetDataStructG3 pack those fields into a byte array
 * and unpack them from one. vvo3StructList keeps the built structs by key so that ReadDataStructG3
 * can decode the reply into the same element objects.
 */
using System;
using System.Diagnostics;
using System.Collections;
using VvoCommWrapper;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;


namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Kommunikations Interface
    /// </summary>
    public class CommPacket
    {
        /// <summary>
        /// strukturierte Übertragung
        /// </summary>
        public class VvoStructElement
        {
            /// <summary>Parametername</summary>
            public string Name;
            /// <summary>Datentype: "BYTE", "UBYTE", "VCHAR","ASCII", "LONG","ULONG", "FLOAT","BYTEARRAY"</summary>
            public string Typ;
            /// <summary>Wert (WORD,UWORD-> int, "ASCII" -> string, "BYTEARRAY" -> byte[])</summary>
            public object Data;
            /// <summary>Arraylänge für "BYTEARRAY", "ASCII"</summary>
            public int ArrayLen;
            /// <summary>
            /// der Datentype wird von transaction abgelesenund zusätzlich wird ein Parametername angegeben
            /// </summary>
            /// <param name="name"></param>
            /// <param name="typ"></param>
            public VvoStructElement(string name, string typ)
            {
                // With no data, init picks a zero or empty default for the known type names, and
                // ArrayLen stays 0.
                init(name, typ, null, 0);
            }
            public VvoStructElement(string name, string typ, object data)
            {
                init(name, typ, data, 0);
            }
            public VvoStructElement(string name, string typ, object data, int len)
            {
                init(name, typ, data, len);
            }
            /// <summary>
            /// Daten als byte interpretieren/liefern(byte,ubyte)
            /// </summary>
            public byte GetDataByte
            {
                get
                {
                    // Data is passed in its string form to ByteArray.LongToBytesVVO2 and only the
                    // first byte of the result is returned; Data must be non-null here, as
                    // ToString is called on it.
                    byte[] tmp = ByteArray.LongToBytesVVO2(Data.ToString());
                    return tmp[0];
                }
            }
            /// <summary>
            /// Daten als ushort interpretieren/liefern(word,uword)
            /// </summary>
            public UInt16 GetDataUInt16
            {
                get
                {
                    byte[] tmp = ByteArray.LongToBytesVVO2(Data.ToString());
                    // The first byte is taken as the low byte and the second as the high byte,
                    // e.g. bytes {0x34, 0x12} give 0x1234 = 4660.
                    return ((UInt16)(tmp[0] + tmp[1] * 256));
                }
            }
            /// <summary>
            /// Daten als uint interpretieren/liefern(long,ulong)
            /// </summary>
            public uint GetDataUInt32
            {
                get
                {
                    byte[] tmp = ByteArray.LongToBytesVVO2(Data.ToString());
                    // The four bytes are combined least significant first, with uint multipliers
                    // so the sum stays unsigned, e.g. {0, 1, 0, 0} gives 256 and {0, 0, 0, 1}
                    // gives 16777216.
                    return ((UInt32)(tmp[0] + tmp[1] * 256u + tmp[2] * 65536u + tmp[3] * 16777216u));
                }
            }
            /// <summary>
            /// Daten als float interpretieren/liefern
            /// </summary>
            public float GetDataFloat
            {
                get
                {
                    // A boxed float is returned as it is, and a string is parsed by
                    // DtmMethodsBase.DoubleParse and narrowed to float; any other type, such as a
                    // boxed int, yields 0.0f rather than its value.
                    if (Data is float)
                        return (float)Data;
                    else if (Data is string)
                        return ((float)DtmMethodsBase.DoubleParse((string)Data));
                    else
                        return 0.0f;
                }
            }
            /// <summary>
            /// Works in two steps: first a null value is replaced by a per-type default, then a
            /// string value is converted to the runtime type that the other members cast to;
            /// non-string values are stored unchanged with no type check.
            /// </summary>
            private void init(string name, string typ, object data, int len)
            {
                if (data == null)
                {
                    // Integer types get a boxed int 0, FLOAT gets 0.0f, ASCII gets an empty string
                    // and BYTEARRAY gets an empty array; any other type name leaves data null, so
                    // Data stays null.
                    switch (typ)
                    {
                        case "BYTE":
                        case "UBYTE":
                        case "WORD":
                        case "UWORD":
                        case "LONG":
                        case "ULONG":
                            data = 0;
                            break;
                        case "FLOAT":
                            data = 0.0f;
                            break;
                        case "ASCII":
                            data = string.Empty;
                            break;
                        case "BYTEARRAY":
                            data = new byte[0];
                            break;
                    }

                }

                Name = name;
                Typ = typ;
                ArrayLen = len;

                // Integer types parse the string with DoubleParse and cast the double to int,
                // which drops any fraction, e.g. a parsed 12.7 becomes 12; BYTEARRAY expects hex
                // text for ByteArray.HexToBytes; a string paired with an unlisted type name leaves
                // Data unassigned.
                if (data is string)
                {
                    switch (typ)
                    {
                        case "BYTE":
                        case "UBYTE":
                        case "WORD":
                        case "UWORD":
                        case "LONG":
                        case "ULONG":
                            Data = (int)DtmMethodsBase.DoubleParse((string)data);
                            break;
                        case "FLOAT":
                            Data = (float)DtmMethodsBase.DoubleParse((string)data);
                            break;
                        case "ASCII":
                            Data = data;
                            break;
                        case "BYTEARRAY":
                            Data = ByteArray.HexToBytes((string)data);
                            break;
                    }
                }
                else
                    Data = data;
            }

            /// <summary>
            /// Vvo2 Datatypename from Vvo3 Datatypename
            /// </summary>
            public static string Vvo2DatatypeName(string vvo3DatatypeName)
            {
                // Any name that matches neither the VCHAR prefix nor a listed case falls back to
                // "UBYTE".
                string datatype = "UBYTE";

                // Every name starting with "VCHAR", e.g. "VCHAR[8]", maps to ASCII; the bracketed
                // length is not carried into the result.
                if (vvo3DatatypeName.StartsWith("VCHAR"))
                    datatype = "ASCII";
                else
                {
                    switch (vvo3DatatypeName)
                    {
                        case "VS8":
                            datatype = "BYTE";
                            break;
                        case "VU8":
                            datatype = "UBYTE";
                            break;
                        case "VS16":
                            datatype = "WORD";
                            break;
                        case "VU16":
                            datatype = "UWORD";
                            break;
                        case "VS32":
                            datatype = "LONG";
                            break;
                        case "VU32":
                            datatype = "ULONG";
                            break;
                        case "VFLT32":
                            datatype = "FLOAT";
                            break;
                    }
                }
                return datatype;
            }

            /// <summary>
            /// Compares Data Values (not Name, Typ, ArrayLen)
            /// </summary>
            public bool ValueEqualTo(VvoStructElement obj)
            {
                // A null value on either side counts as not equal, even when both are null.
                if (Data == null)
                    return false;
                if (obj.Data == null)
                    return false;

                // The comparison method is chosen by the other element's Typ, not by this
                // element's Typ.
                switch (obj.Typ)
                {
                    case "BYTE":
                    case "UBYTE":
                    case "WORD":
                    case "UWORD":
                    case "LONG":
                    case "ULONG":
                        // Integer types are compared by string form, so a boxed int 5 and a boxed
                        // byte 5 are equal because both print as "5".
                        return (Data.ToString() == obj.Data.ToString());
                    case "FLOAT":
                        // The FLOAT and ASCII branches cast both values directly, so both Data
                        // values must already be float or string, or the cast throws.
                        return (float)Data == (float)obj.Data;
                    case "ASCII":
                        return (string)Data == (string)obj.Data;
                    case "BYTEARRAY":
                        // Byte arrays are compared by converting each one to hex text, which
                        // compares length and content.
                        return (ByteArray.BytesToHex((byte[])Data) == ByteArray.BytesToHex((byte[])obj.Data));
                }
                return false;
            }
        }

        /// <summary>
        /// Holds the decoded element list of one G3 transaction, plus the key of the packet slot it
        /// was queued under.
        /// </summary>
        public class Vvo3Struct
        {
            private VvoStructElement[] element;
            private int key;

            public VvoStructElement[] Element
            {
                get { return element; }
            }
            public int Key
            {
                get { return key; }
                set { key = value; }
            }
            /// <summary>
            /// Builds one element per transaction content item that passes the version filter,
            /// typed from the content's DataType and sized by its ArrayLength.
            /// </summary>
            public Vvo3Struct(int idx, Transactions traList, int version, params object[] data)
            {
                // idx must name an existing transaction: the assertion only acts in debug builds,
                // and trans.Content is read right after it.
                Transaction trans = traList.Items.GetVVO3TransactionByAdress(idx);
                Debug.Assert(trans != null, "Vvo3Struct Transaction missing:" + idx);

                ArrayList eleList = new ArrayList();
                for (int i = 0; i < trans.Content.Length; i++)
                {
                    TransactionContent cont = trans.Content[i];
                    // Version 0 keeps every content item; otherwise only items with Version up to
                    // the given value are kept, e.g. version 2 keeps items of versions 1 and 2 and
                    // drops version 3.
                    if (version == 0 || version >= cont.Version)
                    {
                        // With no values given, every element gets its type default. Otherwise
                        // data is indexed by content position, not by kept-element count, so it
                        // needs one entry per content item, including filtered ones. For example,
                        // with three items and the middle one filtered out, data[0] and data[2]
                        // are used.
                        if (data == null || data.Length == 0)
                            eleList.Add(new VvoStructElement(cont.ParameterName, cont.DataType.ToString(), null, cont.ArrayLength));
                        else
                            eleList.Add(new VvoStructElement(cont.ParameterName, cont.DataType.ToString(), data[i], cont.ArrayLength));
                    }
                }
                element = new VvoStructElement[eleList.Count];
                eleList.CopyTo(element);

            }
        }
        /// <summary>
        /// vvo3 data(G3Transactions)
        /// </summary>
        ArrayList vvo3StructList = null;

        /// <summary>
        /// Set by the constructor and cleared by Release; every other member uses it without a null
        /// check, so none may be called after Release.
        /// </summary>
        private CommObjWrapper comm;
        /// <summary>
        /// Counts the requests queued by AddParameter and the AddParameterG3 overloads; nothing in
        /// this class resets it.
        /// </summary>
        private int parameterCnt;
        public CommPacket(CommObjWrapper comm)
        {
            this.comm = comm;
            parameterCnt = 0;
        }

        /// <summary>
        /// VVO2 Parameterabfrage
        /// </summary>
        /// <param name="key">(1-64)</param>
        /// <param name="parameterNr"></param>
        /// <param name="escape"></param>
        /// <param name="index"></param>
        public void AddParameter(int key, int parameterNr, bool escape, int[] index)
        {
            // Seven index slots default to -1, which is left in place for unused positions; index
            // values beyond the seventh are ignored and each one is cast to short.
            short[] argHalf = new short[] { -1, -1, -1, -1, -1, -1, -1 };
            for (int i = 0; i < index.Length && i < argHalf.Length; i++)
                argHalf[i] = (short)index[i];
            // The zero-based key goes to the wrapper as key + 1; the same shift is applied by
            // every getter and setter, so callers always use the zero-based key.
            comm.AddParameter((short)(key + 1), (short)parameterNr, escape, argHalf[0], argHalf[1], argHalf[2], argHalf[3], argHalf[4], argHalf[5], argHalf[6]);
            parameterCnt++;
        }
        /// <summary>
        /// Kommunikation ausführen
        /// </summary>
        public void SendAsync()
        {
            comm.SendAsync();
        }
        /// <summary>
        /// Kommunikation fertig
        /// </summary>
        /// <returns>true->fertig</returns>
        public bool PollAsync()
        {
            // With nothing queued, the packet reports itself finished without asking the wrapper.
            if (parameterCnt == 0)
                return true;

            // An exception from the wrapper is written to the debug output and reported as
            // finished, so a polling loop ends instead of spinning.
            try
            {
                return comm.PollAsync();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("CommWrapper PollAsync Error:", ex.Message);
            }
            return true;
        }
        /// <summary>
        /// Fehler bei Kommunikation
        /// </summary>
        /// <returns></returns>
        public int GetCommStatus()
        {
            return comm.GetCommStatus();
        }
        /// <summary>
        /// der Status des Parameters
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public int GetParameterStatus(int idx)
        {
            // Parameter and item indexes are all zero-based here and shifted by one for the
            // wrapper.
            return comm.GetParameterStatus((short)(idx + 1));
        }
        /// <summary>
        /// Parameter als String
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public string GetDataString(int idx)
        {
            return comm.GetData((short)(idx + 1));
        }
        public string GetStructDataString(int idx, int itemNo)
        {
            return comm.GetStructData((short)(idx + 1), (short)(itemNo + 1));
        }
        /// <summary>
        /// Parameterinterpretation
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public int GetDataInt(int idx)
        {
            // Any parse failure, including a non-numeric or out-of-range reply, yields 0, which
            // cannot be told apart from a real zero.
            try
            {
                return int.Parse(comm.GetData((short)(idx + 1)));
            }
            catch (Exception ex)
            {
                Debug.Assert(true, "Incorrect upload type conversion:" + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Parameterinterpretation
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public double GetDataFloat(int idx)
        {
            try
            {
                // double.Parse uses the current culture's number format; any failure yields 0.0.
                return double.Parse(comm.GetData((short)(idx + 1)));
            }
            catch (Exception ex)
            {
                Debug.Assert(true, "Incorrect upload type conversion:" + ex.Message);
                return 0.0;
            }
        }

        /// <summary>
        /// Array für VVO3 Transaction
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public byte[] GetDataArray(int idx)
        {
            // Copies the wrapper's array element by element, unboxing each value as byte; null is
            // returned when the wrapper has no array for this slot.
            Array arr = comm.GetDataArray((short)(idx + 1));
            if (arr != null)
            {
                byte[] arrData = new byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                    arrData[i] = (byte)arr.GetValue(i);
                return arrData;
            }

            return null;
        }

        /// <summary>
        /// Kommunikationsfehler
        /// </summary>
        /// <returns></returns>
        public string GetErrorText()
        {
            return comm.GetErrDescriptor();
        }

        /// <summary>
        /// Parameter setzen
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="data"></param>
        public void SetData(int idx, string data)
        {
            comm.SetData(data, (short)(idx + 1));
        }
        /// <summary>
        /// Parameter setzen
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="data"></param>
        public void SetData(int idx, object data)
        {
            // The value is sent in its ToString form, so data must be non-null.
            comm.SetData(data.ToString(), (short)(idx + 1));
        }

        /// <summary>
        /// Parameter setzen
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="data"></param>
        public void SetStructData(int idx, int itemNo, string data)
        {
            comm.SetStructData(data, (short)(idx + 1), (short)(itemNo + 1));
        }

        /// <summary>
        /// Array setzen für VVO3 Transaction
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="data"></param>
        public void SetDataArray(int idx, byte[] data)
        {
            // The byte array is held in an Array variable because the wrapper takes the array by
            // reference as an Array.
            Array array = data;
            comm.SetDataArray(ref array, (short)(idx + 1));
        }

        /// <summary>
        /// Kommunikation löschen
        /// </summary>
        public void Release()
        {
            // Cancels any transfer and drops the wrapper; a second call does nothing.
            if (comm != null)
            {
                comm.Cancel();
                comm = null;
            }
        }

        /// <summary>
        /// Fortschritt aus VVO
        /// </summary>
        /// <returns>%</returns>
        public double GetProgress()
        {
            try
            {
                // Wrapper errors are written to the debug output and reported as 0 progress.
                return comm.GetProgress();
            }
            catch (Exception ex)
            {
                Debug.Write("CommPacket GetProgress: " + ex.Message);
                return 0.0;
            }
        }

        /// <summary>
        /// The retry limit and the response timeout are cast to short before reaching the wrapper.
        /// </summary>
        public void SetRetryLimit(int retryLimit)
        {
            comm.SetRetryLimit((short)retryLimit);
        }

        public void SetResponseTimeout(int responseTimeout)
        {
            comm.SetResponseTimeout((short)responseTimeout);
        }

        public void SetOneParamPerTel(bool bOneParamPerTel)
        {
            comm.SetOneParamPerTel(bOneParamPerTel);
        }

        public void SetSubAddr(string addr)
        {
            comm.SetSubAddr(addr);
        }

        public int ParameterCount { get { return parameterCnt; } }
        /// <summary>
        /// VVOG3 - Datenpacket fuer MemoryArea
        /// </summary>
        /// <param name="key"></param>
        /// <param name="indexNr"></param>
        public void AddParameterG3(int key, int indexNr)
        {
            // The transaction index is split into a high byte in slot 0 and a low byte in slot 1,
            // e.g. 4660 (0x1234) gives slot 0 = 18 and slot 1 = 52. All G3 requests use parameter
            // number 252 and no escape.
            short[] argHalf = new short[] { -1, -1, -1, -1, -1, -1, -1 };
            //traN.Index low high
            argHalf[1] = (short)(indexNr % 256);
            argHalf[0] = (short)(indexNr / 256);

            comm.AddParameter((short)(key + 1), (short)252, false, argHalf[0], argHalf[1], argHalf[2], argHalf[3], argHalf[4], argHalf[5], argHalf[6]);
            parameterCnt++;
        }

        public void AddParameterG3(int key, int indexNr, byte subIndexNr)
        {
            short[] argHalf = new short[] { -1, -1, -1, -1, -1, -1, -1 };
            //traN.Index low high
            argHalf[1] = (short)(indexNr % 256);
            argHalf[0] = (short)(indexNr / 256);
            // A subindex of 0 leaves slot 2 at -1, so no subindex is sent; 1 to 255 is placed in
            // slot 2.
            if (subIndexNr > 0)
                argHalf[2] = subIndexNr;

            comm.AddParameter((short)(key + 1), (short)252, false, argHalf[0], argHalf[1], argHalf[2], argHalf[3], argHalf[4], argHalf[5], argHalf[6]);
            parameterCnt++;
        }

        /// <summary>
        /// VVOG3 - Datenpacket fuer Transaction anhand Index
        /// </summary>
        /// <param name="key"></param>
        /// <param name="indexNr"></param>
        /// <param name="traList"></param>
        /// <param name="version"></param>
        /// <param name="data"></param>
        public void AddParameterG3(int key, int indexNr, Transactions traList, int version, params object[] data)
        {
            // Queues the request, then builds the transaction's element list, records it under key
            // for ReadDataStructG3, and packs it as the outgoing data for the same slot. This
            // happens even without values, in which case the type defaults are sent.
            short[] argHalf = new short[] { -1, -1, -1, -1, -1, -1, -1 };

            //traN.Index low high
            argHalf[1] = (short)(indexNr % 256);
            argHalf[0] = (short)(indexNr / 256);

            comm.AddParameter((short)(key + 1), (short)252, false, argHalf[0], argHalf[1], argHalf[2], argHalf[3], argHalf[4], argHalf[5], argHalf[6]);
            parameterCnt++;




            // The list is created on the first G3 transaction request; ReadDataStructG3 reads it
            // without a null check, so such a request must come first.
            if (vvo3StructList == null)
                vvo3StructList = new ArrayList();
            Vvo3Struct vvoTra = new Vvo3Struct(indexNr, traList, version, data);
            vvoTra.Key = key;
            vvo3StructList.Add(vvoTra);
            VvoStructElement[] eleList = vvoTra.Element;
            // SetDataStructG3 does not replace the array, so the stored struct and eleList keep
            // the same element objects.
            SetDataStructG3(key, ref eleList);
        }

        /// <summary>
        /// VVOG3 - Datenpacket fuer Transaction anhand Namen
        /// </summary>
        /// <param name="key"></param>
        /// <param name="transactionName"></param>
        /// <param name="traList"></param>
        /// <param name="version"></param>
        /// <param name="data"></param>
        public void AddParameterG3(int key, string transactionName, Transactions traList, int version, params object[] data)
        {
            short[] argHalf = new short[] { -1, -1, -1, -1, -1, -1, -1 };
            // The "as" cast gives null when the named item is not a VvoG3Transaction, and in that
            // case nothing is queued and parameterCnt is unchanged.
            VvoG3Transaction trans = traList.Items.GetItemByName(transactionName) as VvoG3Transaction;
            Debug.Assert(trans != null, "CommPacket.AddParameterG3: Transaction not found", transactionName);
            if (trans == null)
                return;

            // The name lookup only yields the index; the struct built below looks the transaction
            // up again by this index through GetVVO3TransactionByAdress.
            int indexNr = trans.Index;

            //traN.Index low high
            argHalf[1] = (short)(indexNr % 256);
            argHalf[0] = (short)(indexNr / 256);

            comm.AddParameter((short)(key + 1), (short)252, false, argHalf[0], argHalf[1], argHalf[2], argHalf[3], argHalf[4], argHalf[5], argHalf[6]);
            parameterCnt++;




            if (vvo3StructList == null)
                vvo3StructList = new ArrayList();
            Vvo3Struct vvoTra = new Vvo3Struct(indexNr, traList, version, data);
            vvoTra.Key = key;
            vvo3StructList.Add(vvoTra);
            VvoStructElement[] eleList = vvoTra.Element;
            SetDataStructG3(key, ref eleList);
        }

        /// <summary>
        /// Finds the first stored struct whose Key equals idx, so with duplicate keys the earliest
        /// one wins. It then decodes the reply into that struct's own elements, so earlier
        /// references to them see the new values.
        /// </summary>
        public VvoStructElement[] ReadDataStructG3(int idx)
        {
            Vvo3Struct vvoStruct = null;
            for (int i = 0; i < vvo3StructList.Count; i++)
            {
                vvoStruct = vvo3StructList[i] as Vvo3Struct;
                if (vvoStruct.Key == idx)
                    break;
                else
                    vvoStruct = null;
            }
            Debug.Assert(vvoStruct != null, "CommPacket: Undefined item " + idx);
            VvoStructElement[] eleList = vvoStruct.Element;
            // The result of GetDataStructG3 is not checked: without a reply array the elements
            // keep the values that were packed for sending.
            GetDataStructG3(idx, ref eleList);

            return eleList;
        }

        //------------------------------------------------
        /// <summary>
        /// Daten für transaction strukturiert anforden
        /// </summary>
        /// <param name="idx">key</param>
        /// <param name="tra">Transaction</param>
        /// <returns>VvoStructElement[] (Name sind Parameternamen)</returns>
        public VvoStructElement[] GetDataStructG3ForTransaction(int idx, VvoG3Transaction tra)
        {
            // Defaults to version 0 (all content items) and, through the next overload, subindex 0
            // (all positions).
            return GetDataStructG3ForTransaction(idx, tra, 0);
        }

        public VvoStructElement[] GetDataStructG3ForTransaction(int idx, VvoG3Transaction tra, int version)
        {
            return GetDataStructG3ForTransaction(idx, tra, version, 0);
        }

        /// <summary>
        /// Builds a fresh element list with null data (type defaults), so nothing stored by
        /// AddParameterG3 is needed or changed.
        /// </summary>
        public VvoStructElement[] GetDataStructG3ForTransaction(int idx, VvoG3Transaction tra, int version, int subindex)
        {
            ArrayList eleList = new ArrayList();
            for (int j = 0; j < tra.Content.Length; j++)
            {
                TransactionContent cont = tra.Content[j];
                // A non-zero subindex keeps only the content item at that one-based position, e.g.
                // subindex 2 keeps Content[1], and it is combined with the version filter.
                if ((version == 0 || version >= cont.Version)
                    && (subindex == 0 || subindex == (j + 1)))
                    eleList.Add(new VvoStructElement(cont.ParameterName
                        , cont.DataType.ToString()
                        , null 
                        , cont.ArrayLength));
            }

            VvoStructElement[] vvoStructs = new VvoStructElement[eleList.Count];
            eleList.CopyTo(vvoStructs);

            // null is returned only when the slot has no reply array; a filter that leaves no
            // elements returns an empty array.
            if (GetDataStructG3(idx, ref vvoStructs))
                return vvoStructs;

            return null;
        }







        /// <summary>
        /// neue VVO im Handling ähnlich wie bei VVO2
        /// VVO2->VVO3
        /// UBYTE->VU8
        /// UWORD->VU16
        /// ULONG->VU32 , LONG->VS32
        /// WORD->VS16
        /// BYTE->VS8
        /// FLOAT->VFLT32
        /// ASCII->VCHAR[x]
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="data"></param>
        public void SetDataStructG3(int idx, ref VvoStructElement[] data)
        {
            // Appends the bytes of every non-null element in array order, so the element order
            // must match the transaction layout. Values are read through their ToString form, so
            // ints, floats and numeric strings all work.
            ArrayList arrByte = new ArrayList();
            long longVal = 0;
            float floatVal = 0.0f;
            byte byteVal = 0;
            for (int pi = 0; pi < data.Length; pi++)
            {
                if (data[pi] == null)
                    continue;

                switch (data[pi].Typ)
                {
                    // BYTE must parse as sbyte (-128 to 127) before SByteToByte maps it to a byte.
                    // On failure, byteVal is still appended so the field keeps its width; it holds
                    // the last successfully parsed byte of this call, or 0 if there was none.
                    case "BYTE":
                        try
                        {
                            byteVal = ByteArray.SByteToByte(sbyte.Parse(data[pi].Data.ToString()));
                            arrByte.Add(byteVal);
                        }
                        catch
                        {
                            arrByte.Add(byteVal);
                            Debug.WriteLine(string.Format("ungültiger Download-Wert: '{0}:{1}' = {2}", data[pi].Name, pi, data[pi].Data.ToString()), "CommWrapper:SetDataStructG3");
                        }
                        break;
                    // UBYTE accepts 0 to 255 only; values outside that range go through the same
                    // fallback as BYTE.
                    case "UBYTE":
                        try
                        {
                            byteVal = byte.Parse(data[pi].Data.ToString());
                            arrByte.Add(byteVal);
                        }
                        catch
                        {
                            arrByte.Add(byteVal);
                            Debug.WriteLine(string.Format("ungültiger Download-Wert: '{0}:{1}' = {2}", data[pi].Name, pi, data[pi].Data.ToString()), "CommWrapper:SetDataStructG3");
                        }
                        break;
                    // WORD and UWORD are packed the same way by Int16ToBytesVVO3, which appends to
                    // arrByte; on a parse failure the last parsed long of this call is packed
                    // instead. GetDataStructG3 reads these fields as 2 bytes.
                    case "WORD":
                        try
                        {
                            longVal = long.Parse(data[pi].Data.ToString());
                            ByteArray.Int16ToBytesVVO3(longVal, arrByte);
                        }
                        catch
                        {
                            ByteArray.Int16ToBytesVVO3(longVal, arrByte);
                            Debug.WriteLine(string.Format("ungültiger Download-Wert: '{0}:{1}' = {2}", data[pi].Name, pi, data[pi].Data.ToString()), "CommWrapper:SetDataStructG3");
                        }
                        break;
                    case "UWORD":
                        try
                        {
                            longVal = long.Parse(data[pi].Data.ToString());
                            ByteArray.Int16ToBytesVVO3(longVal, arrByte);
                        }
                        catch
                        {
                            ByteArray.Int16ToBytesVVO3(longVal, arrByte);
                            Debug.WriteLine(string.Format("ungültiger Download-Wert: '{0}:{1}' = {2}", data[pi].Name, pi, data[pi].Data.ToString()), "CommWrapper:SetDataStructG3");
                        }
                        break;
                    // LONG and ULONG share Int32ToBytesVVO3 and the same longVal fallback; the
                    // reader takes 4 bytes for each.
                    case "LONG":
                        try
                        {
                            longVal = long.Parse(data[pi].Data.ToString());
                            ByteArray.Int32ToBytesVVO3(longVal, arrByte);
                        }
                        catch
                        {
                            ByteArray.Int32ToBytesVVO3(longVal, arrByte);
                            Debug.WriteLine(string.Format("ungültiger Download-Wert: '{0}:{1}' = {2}", data[pi].Name, pi, data[pi].Data.ToString()), "CommWrapper:SetDataStructG3");
                        }
                        break;
                    case "ULONG":
                        try
                        {
                            longVal = long.Parse(data[pi].Data.ToString());
                            ByteArray.Int32ToBytesVVO3(longVal, arrByte);
                        }
                        catch
                        {
                            ByteArray.Int32ToBytesVVO3(longVal, arrByte);
                            Debug.WriteLine(string.Format("ungültiger Download-Wert: '{0}:{1}' = {2}", data[pi].Name, pi, data[pi].Data.ToString()), "CommWrapper:SetDataStructG3");
                        }
                        break;
                    // The float is parsed from its own string form; on failure the last parsed
                    // float of this call is packed, and the reader takes 4 bytes.
                    case "FLOAT":
                        try
                        {
                            floatVal = float.Parse(data[pi].Data.ToString());
                            ByteArray.FloatToBytesVVO3(floatVal, arrByte);
                        }
                        catch
                        {
                            ByteArray.FloatToBytesVVO3(floatVal, arrByte);
                            Debug.WriteLine(string.Format("ungültiger Download-Wert: '{0}:{1}' = {2}", data[pi].Name, pi, data[pi].Data.ToString()), "CommWrapper:SetDataStructG3");
                        }
                        break;
                    // Exactly ArrayLen bytes are written: longer text is cut and shorter text is
                    // zero-padded, e.g. "AB" with ArrayLen 4 gives 'A','B',0,0. Each char is cast
                    // to byte, which keeps only its low 8 bits, and ArrayLen 0 writes nothing.
                    case "ASCII":
                        char[] arrChar = ((string)data[pi].Data).ToCharArray();
                        for (int i = 0; i < data[pi].ArrayLen; i++)
                            if (i < arrChar.Length)
                                arrByte.Add((byte)arrChar[i]);
                            else
                                arrByte.Add((byte)0);
                        break;
                    // Every byte of the array is written regardless of ArrayLen, and Data must be
                    // a byte[] here; type names not listed in the switch add no bytes.
                    case "BYTEARRAY":
                        byte[] byteArr = data[pi].Data as byte[];
                        for (int i = 0; i < byteArr.Length; i++)
                            arrByte.Add(byteArr[i]);
                        break;
                }
            }

            // Every item in arrByte must be a boxed byte for this conversion; the packed buffer
            // goes to slot idx + 1.
            Array arr = arrByte.ToArray(typeof(byte));
            comm.SetDataArray(ref arr, (short)(idx + 1));

        }
        /// <summary>
        /// neue VVO im Handling ähnlich wie bei VVO2
        /// VVO2->VVO3
        /// UBYTE->VU8
        /// UWORD->VU16
        /// ULONG->VU32 , LONG->VS32
        /// WORD->VS16
        /// BYTE->VS8
        /// FLOAT->VFLT32
        /// ASCII->VCHAR[x]
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="data"></param>
        public bool GetDataStructG3(int idx, ref VvoStructElement[] data)
        {
            // A null element array gives false and an empty one gives true, even without a reply;
            // otherwise a missing reply array gives false.
            Array arr = comm.GetDataArray((short)(idx + 1));
            if (data == null)
                return false;
            if (data.Length == 0)
                return true;
            if (arr != null)
            {
                byte[] arrData = new byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                    arrData[i] = (byte)arr.GetValue(i);


                // vi is the read position in the reply and advances by each field's width in the
                // same order SetDataStructG3 writes fields; null elements take no bytes.
                int vi = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] == null)
                        continue;
                    // A short reply is only logged; BYTE and UBYTE then get 0, while the other
                    // types still pass the out-of-range position to the ByteArray helpers.
                    if (vi >= arrData.Length)
                        Debug.WriteLine("Antwort enthält zu wenige Daten", "Parameter:" + data[i].Name + " ->Bytes=" + arrData.ToString());
                    switch (data[i].Typ)
                    {
                        // BYTE stores the value converted by ByteToSByte, and UBYTE stores the raw
                        // byte.
                        case "BYTE":
                            if (vi < arrData.Length)
                                data[i].Data = ByteArray.ByteToSByte(arrData[vi++]);
                            else
                                data[i].Data = 0;
                            break;
                        case "UBYTE":
                            if (vi < arrData.Length)
                                data[i].Data = arrData[vi++];
                            else
                                data[i].Data = 0;
                            break;
                        // The last argument of BytesToLongVVO3 selects a signed reading: true for
                        // WORD and LONG, false for UWORD and ULONG; the width is 2 for WORD types
                        // and 4 for LONG types.
                        case "WORD":
                            data[i].Data = ByteArray.BytesToLongVVO3(arrData, vi, 2, true);
                            vi += 2;
                            break;
                        case "UWORD":
                            data[i].Data = ByteArray.BytesToLongVVO3(arrData, vi, 2, false);
                            vi += 2;
                            break;
                        case "LONG":
                            data[i].Data = ByteArray.BytesToLongVVO3(arrData, vi, 4, true);
                            vi += 4;
                            break;
                        case "ULONG":
                            data[i].Data = ByteArray.BytesToLongVVO3(arrData, vi, 4, false);
                            vi += 4;
                            break;
                        case "FLOAT":
                            data[i].Data = ByteArray.BytesToFloatVVO3(arrData, vi);
                            vi += 4;
                            break;
                        case "ASCII":
                            string str = string.Empty;
                            // This loop reads the element's own field (from vi, ArrayLen bytes, or
                            // to the end when ArrayLen is 0) and stops at the first zero byte.
                            // Control bytes 1..31 are replaced by a space, and this rewrites the
                            // local copy arrData in place.
                            int end = data[i].ArrayLen > 0 ? Math.Min(vi + data[i].ArrayLen, arrData.Length) : arrData.Length;
                            for (int pos = vi; pos < end; pos++)
                            {
                                if (arrData[pos] == 0)
                                    break;

                                if (arrData[pos] > 0 && arrData[pos] < 0x20)
                                    arrData[pos] = 0x20;

                                str += (char)arrData[pos];
                            }
                            data[i].Data = str;
                            // vi advances by the full ArrayLen even when a zero byte ended the
                            // text early, e.g. "AB" followed by zeros with ArrayLen 8 gives "AB"
                            // and vi + 8. With ArrayLen 0, vi does not move.
                            vi += data[i].ArrayLen;
                            break;
                        case "BYTEARRAY":
                            byte[] byteArr;
                            // A positive ArrayLen takes exactly that many bytes and must not
                            // exceed what is left; otherwise all remaining bytes are taken, e.g. a
                            // 10-byte reply with vi = 4 gives 6 bytes.
                            if (data[i].ArrayLen > 0)
                                byteArr = new byte[data[i].ArrayLen];
                            else
                                byteArr = new byte[arrData.Length - vi];
                            for (int pos = 0; pos < byteArr.Length; pos++) byteArr[pos] = arrData[vi++];
                            data[i].Data = byteArr;
                            break;
                    }
                }
                // true means a reply array was present, even if it was shorter than the elements
                // required.
                return true;
            }
            return false;
        }
        
    }
}
