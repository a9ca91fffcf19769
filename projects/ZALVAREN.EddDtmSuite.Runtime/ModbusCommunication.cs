using System;
using VvoCommWrapper;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class ModbusCommunication
    {
        public enum FunctionCodes
        {
            /// <summary>
            /// The values are the standard Modbus function codes.
            /// </summary>
            ReadInputRegisters = 4,
            ReadHoldingRegisters = 3,
            WriteSingleRegister = 6,
            WriteMultipleRegisters = 16
        }
        
        private ModbusCommObjWrapper comm;

        public ModbusCommunication(ModbusCommObjWrapper comm) { this.comm = comm; }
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
                // An exception while polling is treated as completion, so a polling loop cannot
                // spin forever; callers should check GetCommStatus and GetErrDescriptor
                // afterwards.
                Debug.Assert(false, "CommWrapper PollAsync Error:", ex.Message);
                return true;
            }
        }


        /// <summary>
        /// returns the communications status.
        /// </summary>
        public int GetCommStatus()
        {
            return comm.GetCommStatus();
        }

        /// <summary>
        /// Gets the text of an error that might have occurred during Request-Response-Session
        /// </summary>
        public string GetErrDescriptor()
        {
            return comm.GetErrDescriptor();
        }

        /// <summary>
        /// Gets error tag text.
        /// </summary>
        public string GetErrTag()
        {
            return comm.GetErrTag();
        }

        /// <summary>
        /// Gets the exception code of the response.
        /// </summary>
        public int GetRespExceptionCode()
        {
            return comm.GetRespExceptionCode();
        }

        
        /// <summary>
        /// Sets a floating point number into the
        /// communication packet buffer. Forces a special byte order.
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        /// <param name="data">data</param>
        public void SetReqDataFloat(short registerOffset, float data, string byteOrder)
        {
            // byteOrder is passed through unchanged to the COM object, which interprets it.
            comm.SetReqDataFloatSpecialByteOrder(registerOffset, data, byteOrder);
        }


        /// <summary>
        /// Sets a (signed) integer 16 bit number into the
        /// communication packet buffer. Forces a special byte order.
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        /// <param name="data">data</param>
        public void SetReqDataInt16(short registerOffset, short data, string byteOrder)
        {
            comm.SetReqDataInt16SpecialByteOrder(registerOffset, data, byteOrder);
        }


        /// <summary>
        /// Sets an unsigned int16 number into the
        /// communication packet buffer. Forces a special byte order.
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        /// <param name="data">data</param>
        public void SetReqDataUInt16(short registerOffset, ushort data, string byteOrder)
        {
            short value;
            // The unsigned value is reinterpreted as its two's-complement short, keeping the same
            // 16 bits. For example, 65535 becomes -1 and 32768 becomes -32768.
            if (data >= 32768)
                value = (short)(data - 65536);
            else
                value = (short)data;

            comm.SetReqDataInt16SpecialByteOrder( registerOffset, value, byteOrder);
        }

        /// <summary>
        /// Sets a (signed) integer 32 bit number into the
        /// communication packet buffer. Forces a special byte order.
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        /// <param name="data">data</param>
        public void SetReqDataInt32(short registerOffset, int data, string byteOrder)
        {

            comm.SetReqDataInt32SpecialByteOrder(registerOffset, data, byteOrder);
        }


        /// <summary>
        /// Sets a unsigned 32 number into the
        /// communication packet buffer. Forces a special byte order.
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        /// <param name="data">data</param>
        public void SetReqDataUInt32(short registerOffset, uint data, string byteOrder)
        {
            int value;
            // The unsigned value is reinterpreted as its two's-complement int. The subtraction
            // runs in long arithmetic; for example, 4294967295 becomes -1.
            if (data >= 2147483648)
                value = (int)(data - 4294967296);
            else
                value = (int)data;

            comm.SetReqDataInt32SpecialByteOrder(registerOffset, value, byteOrder);
        }



        /// <summary>
        /// Sets a array of 16bit numbers into the
        /// communication packet buffer.
        /// </summary>
        public void SetReqDataArray(byte[] data)
        {
            // The raw bytes are passed as they are, with no byte-order conversion applied.
            Array arr = data;
            comm.SetReqDataArray(ref arr);
        }


        /// <summary>
        /// Checks all Req data for consistency
        /// </summary>
        public bool CheckReqDataOK()
        {
            // Call this before SendAsync; the COM object decides what counts as consistent.
            return comm.CheckReqDataOK();
        }

        /// <summary>
        /// Gets a floating point type number from the response packet.
        /// Uses special byte order.
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        public float GetRespDataFloat(short registerOffset, string byteOrder)
        {
            return comm.GetRespDataFloatSpecialByteOrder(registerOffset, byteOrder);
        }


        /// <summary>
        /// Gets a signed integer 16 bit long  number from the response packet. Uses special byte order!
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        public short GetRespDataInt16(short registerOffset, string byteOrder)
        {
            return comm.GetRespDataInt16SpecialByteOrder(registerOffset, byteOrder);
        }

        /// <summary>
        /// Read data ignoring sign
        /// </summary>
        /// <param name="registerOffset"></param>
        /// <param name="byteOrder"></param>
        public ushort GetRespDataUInt16(short registerOffset, string byteOrder)
        {
            short erg = comm.GetRespDataInt16SpecialByteOrder(registerOffset, byteOrder);
            ushort val;
            // This is the inverse of SetReqDataUInt16: -1 maps back to 65535, so all 16 bits are
            // preserved.
            if (erg < 0)
                val = (ushort)(erg + 65536);
            else
                val = (ushort)erg;
            return val;
        }
        /// <summary>
        /// Read unsigned value with byte order "AB"
        /// </summary>
        /// <param name="registerOffset"></param>
        public ushort GetRespDataUInt16(short registerOffset)
        {
            // The default order "AB" is the only byte order this overload ever uses.
            return (GetRespDataUInt16(registerOffset, "AB"));
        }


        /// <summary>
        /// Gets a signed integer 32 bit long  number from the response packet. Uses special byte order!
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        public int GetRespDataInt32(short registerOffset, string byteOrder)
        {
            return comm.GetRespDataInt32SpecialByteOrder(registerOffset, byteOrder);
        }

        /// <summary>
        /// Gets a unsigned integer 32 bit long  number from the response packet. Uses special byte order!
        /// </summary>
        /// <param name="registerOffset">Register offset relative  to the start register adr, 0 = first Register,...</param>
        public uint GetRespDataUInt32(short registerOffset, string byteOrder)
        {
            int val = comm.GetRespDataInt32SpecialByteOrder(registerOffset, byteOrder);
            uint erg;
            // Adding 4294967296 is done in long arithmetic before the cast; for example, -1
            // becomes 4294967295.
            if (val < 0)
                erg = (uint)(val + 4294967296);
            else
                erg = (uint)val;
            return erg;
        }


        /// <summary>
        /// Gets a array of data containing of 16bit words.
        /// Call this method after a successful communication.
        /// </summary>
        public byte[] GetRespDataArray()
        {
            // The buffer holds the raw bytes in the order the COM object returns them; null is
            // returned unchanged, for example when there is no response.
            Array arr = comm.GetRespDataArray();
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
        /// Release all objects. The ModbusCommunication Object is not usable after calling this.
        /// </summary>
        public void Release()
        {
            // After this call comm is null, and every other member throws; calling Release twice
            // has no further effect.
            if (comm != null)
            {
                comm.Cancel();
                comm = null;
            }
        }
    }
}
