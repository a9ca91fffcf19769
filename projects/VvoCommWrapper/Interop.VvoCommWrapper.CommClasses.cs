/*
 * Declares managed views of COM types so that .NET code can call an unmanaged communication
 * component: two hidden interfaces and two creatable classes. Each member is an extern method
 * marked InternalCall with a DispId, so it has no managed body, and the runtime forwards every
 * call to the COM object. The runtime converts arguments and results as the MarshalAs attributes
 * say: 16-bit shorts, BSTR strings, VARIANTs, and SAFEARRAYs of VARIANT or single-precision
 * floats. None of the types declares a field, so any state behind these calls, such as request
 * data, status, error text and response data, lives in the COM object.
 */
namespace VvoCommWrapper
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


    /// <summary>
    /// FHidden hides the interface from type-library browsers. The Guid is the interface ID that
    /// QueryInterface asks for when a COM object is cast to this type, and the cast throws
    /// InvalidCastException if the object does not support it.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [Guid("23F2CB4A-0BBD-4778-9CCD-ED5AEB445BC6")]
    [ComImport]
    public interface vvoComm___v1
    {
        /// <summary>
        /// The params indices are packed into one SAFEARRAY of VARIANT, so GetData(3, 5) sends a
        /// two-element array of 32-bit integers. The result comes back as a VARIANT, and the caller
        /// must test its runtime type before casting.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetData([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] params object[] dataIdx);
        /// <summary>
        /// Packs the indices the same way as GetData. The result is marshaled as a 16-bit signed
        /// value, from -32768 to 32767.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020002)]
        [return: MarshalAs(UnmanagedType.I2)]
        short GetStatus([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] params object[] paramIdx);
        /// <summary>
        /// Because paramIdx is an [In, Out] ref short, the caller must pass a variable, and that
        /// variable holds whatever the COM side left in it once the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020003)]
        [return: MarshalAs(UnmanagedType.I2)]
        short GetEscStatus2([In, Out, MarshalAs(UnmanagedType.I2)] ref short paramIdx);
        /// <summary>
        /// The BSTR result becomes a managed string. A null BSTR arrives as null, so callers should
        /// check before using the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020004)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrDescriptor();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020005)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrTag();
        /// <summary>
        /// The limit travels as a 16-bit short, so values above 32767 cannot be expressed. The ref
        /// variable is copied back after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020006)]
        void SetRetryLimit([In, Out, MarshalAs(UnmanagedType.I2)] ref short retryLimit);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020007)]
        void SetResponseTimeout([In, Out, MarshalAs(UnmanagedType.I2)] ref short responseTimeout);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020008)]
        void SetTransactionId([In, Out, MarshalAs(UnmanagedType.I2)] ref short transactionId);
        /// <summary>
        /// The value comes first because C# requires the params array to be the last parameter. The
        /// value is passed by reference as a VARIANT, and the trailing arguments become the index
        /// SAFEARRAY.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020009)]
        void SetData([In, Out, MarshalAs(UnmanagedType.Struct)] ref object value, [In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] params object[] dataIdx);
        /// <summary>
        /// The array is marshaled as a SAFEARRAY of VT_R4, which means single-precision floats. If
        /// the caller leaves dataId out, the metadata default of 1 is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000a)]
        void SetDataArray([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_R4)] ref Array dataArray, [In, Out, MarshalAs(UnmanagedType.I2)] ref short key, [In, Out, Optional, DefaultParameterValue((short) 1), MarshalAs(UnmanagedType.I2)] ref short dataId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020010)]
        void Cancel();
        /// <summary>
        /// A read-only property. Its getter carries the same DispId, which lies in a different
        /// numeric range from the methods.
        /// </summary>
        [DispId(0x68030000)]
        CommCommand Command { [DispId(0x68030000), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// DtmCommRef is marshaled as an IDispatch pointer, so the object passed must expose
        /// IDispatch. The cmd argument is typed as CommCommand here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020011)]
        void Initialize([In, MarshalAs(UnmanagedType.IDispatch)] object DtmCommRef, [In] CommCommand cmd, [In, MarshalAs(UnmanagedType.BStr)] string id);
        /// <summary>
        /// The address parts are packed into a SAFEARRAY of VARIANT like the index lists, so an
        /// address can have any number of parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020012)]
        void SetSubAddr([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] params object[] addr);
        /// <summary>
        /// The key is sent as a VARIANT and pn as a 16-bit short. Any trailing arguments become the
        /// idx SAFEARRAY.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020013)]
        void NewParameter([In, MarshalAs(UnmanagedType.Struct)] object key, [In] short pn, [In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] params object[] idx);
        /// <summary>
        /// Has the same shape as NewParameter, with escPn in place of pn.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020014)]
        void NewEscParameter([In, MarshalAs(UnmanagedType.Struct)] object key, [In] short escPn, [In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] params object[] idx);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020016)]
        void SendSync();
        /// <summary>
        /// Declares no MarshalAs on the bool result, so COM interop's default for bool applies,
        /// which is VARIANT_BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020018)]
        bool PollAsync();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020019)]
        void SendAsync();
        /// <summary>
        /// If the caller omits the last two arguments, the metadata defaults are arrayType.atbyte
        /// and a start index of 0. The result is a VARIANT returned as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002001e)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetDataArray([In, Out, MarshalAs(UnmanagedType.I2)] ref short dataIdx, [In] arrayType aType = arrayType.atbyte, [In, MarshalAs(UnmanagedType.I2)] short startIndex = 0);
        /// <summary>
        /// Both counters are [In, Out] ref shorts. The caller passes two variables and reads them
        /// after the call, each limited to the 16-bit range.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002001f)]
        void GetProgress([In, Out, MarshalAs(UnmanagedType.I2)] ref short numDone, [In, Out, MarshalAs(UnmanagedType.I2)] ref short numTotal);
        /// <summary>
        /// VariantBool marshals true as -1 (VARIANT_TRUE) and false as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020020)]
        void SetOneParamPerTel([In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool oneParamPerTel);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020021)]
        [return: MarshalAs(UnmanagedType.I2)]
        short GetRespTransactionId();
    }

    /// <summary>
    /// Because of ComImport and FCanCreate, new vvoHartCommClass() activates the COM class whose
    /// class ID is this Guid. ClassInterfaceType.None means no class interface is generated, so
    /// calls go through the implemented interfaces.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3B614DC1-77D2-4CBA-8E3A-5859674BB573")]
    public class vvoHartCommClass : _vvoHartComm, vvoHartComm
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020003)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetErrDescriptor();
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string GetErrTag();
        [DispId(0x60020005), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Cancel();
        /// <summary>
        /// Takes cmd as a plain 16-bit short, whereas vvoComm___v1.Initialize takes a CommCommand.
        /// Both use the same parameter order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020006)]
        public virtual extern void init([In, MarshalAs(UnmanagedType.IDispatch)] object DtmCommRef, [In] short cmd, [In, MarshalAs(UnmanagedType.BStr)] string id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020007)]
        public virtual extern void SendSync();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020009)]
        public virtual extern bool PollAsync();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000a)]
        public virtual extern void SendAsync();
        /// <summary>
        /// Takes no arguments, unlike GetStatus on vvoComm___v1, which takes an index list.
        /// </summary>
        [DispId(0x6002000b), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetStatus();
        [DispId(0x6002000c), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetDeviceStatus();
        [DispId(0x6002000d), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetResponseCode();
        /// <summary>
        /// The response comes back as a VARIANT typed object, so the caller has to check the actual
        /// array type before casting.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x6002000e), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object GetRespDataArray();
        /// <summary>
        /// The array is passed by ref as a SAFEARRAY of VARIANT, and the reference may be replaced
        /// after the call.
        /// </summary>
        [DispId(0x6002000f), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetReqDataArray([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] ref Array reqDataArray);
        [DispId(0x60020010), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetRetryLimit([In, Out, MarshalAs(UnmanagedType.I2)] ref short retryLimit);
        /// <summary>
        /// The sub-address is one BSTR passed by ref here, whereas vvoComm___v1 takes a
        /// variable-length VARIANT list.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020011)]
        public virtual extern void SetSubAddr([In, Out, MarshalAs(UnmanagedType.BStr)] ref string addr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020015)]
        public virtual extern void SetTransactionId([In, Out, MarshalAs(UnmanagedType.I2)] ref short transactionId);
        [DispId(0x60020016), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetRespTransactionId();
    }

    /// <summary>
    /// Uses the same DispIds, one for one, as the members of vvoHartCommClass. The only naming
    /// difference is that this interface says Initialize where the class says init, both at
    /// 0x60020006.
    /// </summary>
    [ComImport]
    [Guid("3DBF0496-D15C-4C88-8D3E-605A6F6E7F32")]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface vvoHartComm___v0
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020003)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrDescriptor();
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrTag();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020005)]
        void Cancel();
        [DispId(0x60020006), MethodImpl(MethodImplOptions.InternalCall)]
        void Initialize([In, MarshalAs(UnmanagedType.IDispatch)] object DtmCommRef, [In] short cmd, [In, MarshalAs(UnmanagedType.BStr)] string id);
        [DispId(0x60020007), MethodImpl(MethodImplOptions.InternalCall)]
        void SendSync();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020009)]
        bool PollAsync();
        [DispId(0x6002000a), MethodImpl(MethodImplOptions.InternalCall)]
        void SendAsync();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000b)]
        short GetStatus();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000c)]
        short GetDeviceStatus();
        [DispId(0x6002000d), MethodImpl(MethodImplOptions.InternalCall)]
        short GetResponseCode();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000e)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRespDataArray();
        [DispId(0x6002000f), MethodImpl(MethodImplOptions.InternalCall)]
        void SetReqDataArray([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] ref Array reqDataArray);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020010)]
        void SetRetryLimit([In, Out, MarshalAs(UnmanagedType.I2)] ref short retryLimit);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020011)]
        void SetSubAddr([In, Out, MarshalAs(UnmanagedType.BStr)] ref string addr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020015)]
        void SetTransactionId([In, Out, MarshalAs(UnmanagedType.I2)] ref short transactionId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020016)]
        short GetRespTransactionId();
    }

    /// <summary>
    /// Like vvoHartCommClass, new activates the COM class given by this Guid, and no class
    /// interface is generated.
    /// </summary>
    [ComImport]
    [Guid("1BD04B3B-0F7C-4786-A534-D4C8BAD77F01")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class vvoModbusCommClass : _vvoModbusComm, vvoModbusComm
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string GetErrDescriptor();
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetErrTag();
        [DispId(0x60020005), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetRespExceptionCode();
        [DispId(0x60020006), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Cancel();
        /// <summary>
        /// startRegister is a 32-bit int, while numRegisters is a 16-bit short, so a single request
        /// cannot ask for more than 32767 registers.
        /// </summary>
        [DispId(0x60020007), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Init([In, MarshalAs(UnmanagedType.IDispatch)] object DtmCommRef, [In] short functionCode, [In] int startRegister, [In] short numRegisters, [In, MarshalAs(UnmanagedType.BStr)] string id);
        [DispId(0x60020008), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SendSync();
        [DispId(0x6002000a), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool PollAsync();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000b)]
        public virtual extern void SendAsync();
        [DispId(0x6002000c), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetStatus();
        /// <summary>
        /// The offset is an [In, Out] 16-bit ref, so offsets above 32767 cannot be written. The
        /// float data itself is passed by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000d)]
        public virtual extern void SetReqDataFloat([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In] float data);
        /// <summary>
        /// Matches SetReqDataFloat except that it takes a 32-bit integer payload.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000e)]
        public virtual extern void SetReqDataInt32([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In] int data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000f)]
        public virtual extern void SetReqDataInt16([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In] short data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020010)]
        public virtual extern void SetReqDataArray([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] ref Array dataArray);
        /// <summary>
        /// The register offset is again an [In, Out] 16-bit ref. The float is returned by value.
        /// </summary>
        [DispId(0x60020011), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern float GetRespDataFloat([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020012)]
        public virtual extern int GetRespDataInt32([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset);
        [DispId(0x60020013), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetRespDataInt16([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset);
        /// <summary>
        /// Unlike the Hart variant, this result is declared as a SAFEARRAY of VARIANT, so it
        /// arrives as a managed Array with no cast from object needed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)]
        [DispId(0x60020014), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern Array GetRespDataArray();
        /// <summary>
        /// A bool result with no MarshalAs, so it uses the VARIANT_BOOL default like PollAsync.
        /// </summary>
        [DispId(0x60020015), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool CheckReqDataOK();
        /// <summary>
        /// Adds a byteOrder string passed as a ref BSTR, which the COM side may change before the
        /// call returns. Like the offset, it must be a variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002001a)]
        public virtual extern void SetReqDataFloatSpecialByteOrder([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In] float data, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002001b)]
        public virtual extern void SetReqDataInt32SpecialByteOrder([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In] int data, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002001c)]
        public virtual extern void SetReqDataInt16SpecialByteOrder([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In] short data, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        /// <summary>
        /// The getter counterpart to the setters above, taking the same offset and byteOrder refs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002001d)]
        public virtual extern float GetRespDataFloatSpecialByteOrder([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        [DispId(0x6002001e), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetRespDataInt32SpecialByteOrder([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        [DispId(0x6002001f), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern short GetRespDataInt16SpecialByteOrder([In, Out, MarshalAs(UnmanagedType.I2)] ref short registerOffset, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
    }
}
