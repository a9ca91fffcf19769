using System;
using System.Collections;
using System.Diagnostics;
using VvoCommWrapper;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// The class HartCommunication builds a wrapper for VvoCommWrapper.HartCommObjWrapper,
    /// to provide an easier user interface for HART communication with field instruments.
    /// </summary>
    public class HartCommunication
    {
        private HartCommObjWrapper comm;

        public HartCommunication(HartCommObjWrapper comm) { this.comm = comm; }

        /// <summary>
        /// retrieves the DataArray from the communication object, and returns a byte array for it
        /// </summary>
        public byte[] GetDataArray()
        {
            // The argument 1 is passed unchanged to the COM call; each element is cast to byte, so
            // the returned array has the same length and order as the COM array.
            Array arr = comm.GetDataArray((short)1);
            if (arr != null)
            {
                byte[] buffer = new byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    buffer[i] = (byte)arr.GetValue(i);
                }
                return buffer;
            }
            else
                return null;
        }

        /// <summary>
        /// Sets the data of the given byte array to the Communication Object
        /// </summary>
        /// <param name="data"></param>
        public void SetDataArray(byte[] data)
        {
            Array arr = data;
            comm.SetDataArray(ref arr);
        }

        /// <summary>
        /// Gets the data from the DataArray of the communication object, and parses the datatypes
        /// and fills it into the data objects of the VvoStructElements.
        /// </summary>
        /// <param name="data">return value</param>
        /// <returns>true if data transfer seems OK</returns>
        public bool GetCommandData(ref CommPacket.VvoStructElement[] data)
        {
            // The buffer is fetched before the argument checks, so the COM call happens even when
            // data is null or empty.
            Array arr = comm.GetDataArray((short)1);
            if (data == null)
            {
                // A null element array counts as failure, while an empty one succeeds without
                // parsing anything.
                return false;
            }
            else if (data.Length == 0)
            {
                return true;
            }
            else if (arr != null)
            {
                byte[] buffer = new byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    buffer[i] = (byte)arr.GetValue(i);
                }

                // dataPos is a running cursor into the buffer; elements are decoded strictly in
                // array order, so their order must match the byte layout of the command data.
                int dataPos = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    // Null entries consume no bytes, so a skipped element shifts every following
                    // field onto the bytes it would have used.
                    if (data[i] == null)
                        continue;
                    // An unknown Typ string matches no case, so it leaves Data unchanged and
                    // consumes no bytes.
                    switch (data[i].Typ)
                    {
                        case "BYTE":
                            // Single-byte types past the end of the buffer read as 0 and do not
                            // advance the cursor.
                            if (dataPos < buffer.Length)
                                data[i].Data = unchecked((sbyte)buffer[dataPos++]);
                            else
                                data[i].Data = (sbyte)0;
                            break;
                        case "UBYTE":
                            if (dataPos < buffer.Length)
                                data[i].Data = buffer[dataPos++];
                            else
                                data[i].Data = 0;
                            break;
                        case "WORD":
                            // Multi-byte types always advance the cursor by their width (2 for
                            // WORD, 4 for LONG and FLOAT), even if the buffer is shorter; there is
                            // no bounds check here.
                            data[i].Data = DtmLibrary.ByteArray.BytesToLongVVO3(buffer, dataPos, 2, true);
                            dataPos += 2;
                            break;
                        case "UWORD":
                            data[i].Data = DtmLibrary.ByteArray.BytesToLongVVO3(buffer, dataPos, 2, false);
                            dataPos += 2;
                            break;
                        case "LONG":
                            data[i].Data = DtmLibrary.ByteArray.BytesToLongVVO3(buffer, dataPos, 4, true);
                            dataPos += 4;
                            break;
                        case "ULONG":
                            data[i].Data = DtmLibrary.ByteArray.BytesToLongVVO3(buffer, dataPos, 4, false);
                            dataPos += 4;
                            break;
                        case "FLOAT":
                            data[i].Data = DtmLibrary.ByteArray.BytesToFloatVVO3(buffer, dataPos);
                            dataPos += 4;
                            break;
                        case "ASCII":
                            DtmLibrary.ByteArray ba = new DtmLibrary.ByteArray(buffer, dataPos, data[i].ArrayLen);
                            // Packed ASCII holds four characters in three bytes, so ArrayLen bytes
                            // expand to ArrayLen*4/3 characters; for example, 24 bytes give 32
                            // characters. Integer division drops any remainder.
                            short len = (short)((data[i].ArrayLen * 4) / 3);
                            data[i].Data = comm.CvtPackedASCIIhexToASCII(ba.StringValue, ref len);
                            // The cursor advances by the packed byte count, not by the character
                            // count.
                            dataPos += data[i].ArrayLen;
                            break;
                    }
                }
                // True only means a buffer was present; it does not mean that every field fitted
                // inside it.
                return true;
            }
            else
                return false;
        }
        
        /// <summary>
        /// Sets the data of the given struct array to the Communication Object
        /// (DataArray correct input collection)
        /// </summary>
        /// <param name="data"></param>
        public void SetCommandData(ref CommPacket.VvoStructElement[] data)
        {
            ArrayList dat = new ArrayList();

            // The output is built in element order; null entries and unknown types add no bytes,
            // mirroring GetCommandData.
            for (int arrIdx = 0; arrIdx < data.Length; arrIdx++)
            {
                if (data[arrIdx] == null)
                    continue;
                switch (data[arrIdx].Typ)
                {
                    case "BYTE":
                        // Data must be boxed as the exact type being unboxed (byte, long, float,
                        // string), or the cast throws InvalidCastException. BYTE takes any integer
                        // type (sbyte as read, int from a string value) and sends its low byte.
                        dat.Add(unchecked((byte)Convert.ToInt64(data[arrIdx].Data)));
                        break;
                    case "UBYTE":
                        dat.Add((byte)data[arrIdx].Data);
                        break;
                    case "WORD":
                        // Signed and unsigned types share one encoder, because only the bit
                        // pattern of the width is written.
                        DtmLibrary.ByteArray.Int16ToBytesVVO3((long)data[arrIdx].Data, dat);
                        break;
                    case "UWORD":
                        DtmLibrary.ByteArray.Int16ToBytesVVO3((long)data[arrIdx].Data, dat);
                        break;
                    case "LONG":
                        DtmLibrary.ByteArray.Int32ToBytesVVO3((long)data[arrIdx].Data, dat);
                        break;
                    case "ULONG":
                        DtmLibrary.ByteArray.Int32ToBytesVVO3((long)data[arrIdx].Data, dat);
                        break;
                    case "FLOAT":
                        DtmLibrary.ByteArray.FloatToBytesVVO3((float)data[arrIdx].Data, dat);
                        break;
                    case "ASCII":
                        // This is the character capacity for ArrayLen packed bytes; it is passed
                        // by ref to the COM conversion.
                        short len = (short)((data[arrIdx].ArrayLen * 4) / 3);
                        string asciiText = (string)data[arrIdx].Data;
                        byte[] arr = DtmLibrary.ByteArray.HexToBytes(comm.CvtASCIItoPackedASCIIhex(asciiText, ref len));
                        for (int i = 0; i < arr.Length; i++)
                            dat.Add(arr[i]);
                        break;
                }
            }
            // ToArray(typeof(byte)) requires every entry to be a byte; the BYTE case adds the
            // bit pattern of its sbyte as a byte.
            Array dataBytes = dat.ToArray(typeof(byte));
            comm.SetDataArray(ref dataBytes);
        }

        /// <summary>
        /// Sends the communication
        /// </summary>
        public void SendAsync()
        {
            comm.SendAsync();
        }
        /// <summary>
        /// Polls to see if communication is ready
        /// </summary>
        public bool PollAsync()
        {
            try
            {
                return comm.PollAsync();
            }
            catch (System.Exception ex)
            {
                // A polling failure is reported as "ready" so that wait loops end; the caller must
                // then check the status and error text.
                Debug.Assert(false, "CommWrapper PollAsync Error:", ex.Message);
                return true;
            }
        }

        /// <summary>
        /// returns the communication status, which is part of all VVO responses
        /// </summary>
        public int GetCommStatus()
        {
            return comm.GetCommStatus();
        }
        /// <summary>
        /// returns the device status byte of the HART frame response
        /// </summary>
        public int GetDeviceStatus()
        {
            return comm.GetDeviceStatus();
        }
        /// <summary>
        /// some commands may return a error code instead of data
        /// </summary>
        public int GetResponseCode()
        {
            return comm.GetResponseCode();
        }
        /// <summary>
        /// a textual error message
        /// </summary>
        public string GetErrorText()
        {
            return comm.GetErrDescriptor();
        }

        /// <summary>
        /// sets the sub address of an sensor in the cascade
        /// </summary>
        /// <param name="addr"></param>
        public void SetSubAddr(string addr)
        {
            comm.SetSubAddr(addr);
        }

        /// <summary>
        /// sets the retry limit if a repeated communication is needed
        /// </summary>
        /// <param name="retryLimit"></param>
        public void SetRetryLimit(int retryLimit)
        {
            comm.SetRetryLimit((short)retryLimit);
        }

        /// <summary>
        /// Release all objects. The HartCommunication Object is not usable after calling this.
        /// </summary>
        public void Release()
        {
            // Release is idempotent, and every other member throws NullReferenceException after it
            // has run.
            if (comm != null)
            {
                comm.Cancel();
                comm = null;
            }
        }

        /// <summary>
        /// generates a VvoStructElement array as described in a Hart transaction config,
        /// and then reads In and outputs from this array.
        /// </summary>
        /// <param name="tra"></param>
        public CommPacket.VvoStructElement[] GetDataStructForHartTransaction(DeviceDescription.HartTransaction tra)
        {
            // Element i corresponds to tra.Content[i]; Data starts as null and is filled by
            // parsing the current DataArray.
            CommPacket.VvoStructElement[] ret = new CommPacket.VvoStructElement[tra.Content.Length];
            int i = 0;
            foreach (DeviceDescription.TransactionContent trac in tra.Content)
                ret[i++] = new CommPacket.VvoStructElement(trac.ParameterName, trac.DataType.ToString(), null, trac.ArrayLength);
            // Returns null when there is no DataArray, so this must be called after the
            // transaction completes.
            if (GetCommandData(ref ret))
                return ret;
            else
                return null;
        }
    }
}
