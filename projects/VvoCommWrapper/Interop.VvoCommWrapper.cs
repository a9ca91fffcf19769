#pragma warning disable CS1591

namespace VvoCommWrapper
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Datentyp für Array-Datenübergabe
    /// </summary>
    [Guid("AA1345AA-0719-45AF-99FB-1AECA7F0560E")]
    public enum arrayType
    {

        /// <summary>
        /// The explicit numbers cross the COM boundary as the enum's integer value, so renumbering
        /// changes what the component receives.
        /// </summary>
        atbyte = 2,

        atinteger = 4,

        atlong = 8,
    }

    /// <summary>
    /// There is no InterfaceType attribute, so the runtime treats this as a dual interface and
    /// calls methods by their declared position. Members must therefore not be reordered, inserted
    /// or removed. The DispId values serve late-bound callers and must keep matching the
    /// component's type library.
    /// </summary>
    [ComImport()]
    [Guid("73A84287-4652-417B-AD60-CA47AFF896AC")]
    [TypeLibType(((short)(4304)))]
    public interface _vvoModbusComm
    {
        
        /// <summary>
        /// The BStr return is converted into a managed string, and a null BSTR arrives as null.
        /// </summary>
        [DispId(1610809347)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrDescriptor();
        
        [DispId(1610809348)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrTag();
        
        [DispId(1610809349)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short GetRespExceptionCode();
        
        [DispId(1610809350)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Cancel();
        
        /// <summary>
        /// DtmCommRef is marshalled as IDispatch, so the argument must be an object that exposes
        /// IDispatch to COM. The remaining arguments are inputs passed by value.
        /// </summary>
        [DispId(1610809351)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Init([In(), MarshalAs(UnmanagedType.IDispatch)] object DtmCommRef, [In()] short functionCode, [In()] int startRegister, [In()] short numRegisters, [In(), MarshalAs(UnmanagedType.BStr)] string id);
        
        [DispId(1610809352)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SendSync();
        
        [DispId(1610809354)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool PollAsync();
        
        [DispId(1610809355)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SendAsync();
        
        [DispId(1610809356)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short GetStatus();
        
        /// <summary>
        /// registerOffset is passed by reference in both directions, so the component can write a
        /// new offset back into the caller's variable. A caller that reuses one variable across
        /// several calls sees that written-back value, not the one it set.
        /// </summary>
        [DispId(1610809357)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataFloat([In(), Out()] ref short registerOffset, [In()] float data);
        
        [DispId(1610809358)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataInt32([In(), Out()] ref short registerOffset, [In()] int data);
        
        [DispId(1610809359)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataInt16([In(), Out()] ref short registerOffset, [In()] short data);
        
        /// <summary>
        /// The array is marshalled as a SAFEARRAY by reference, so the component may alter or
        /// replace it, and the caller's variable then refers to the array handed back.
        /// </summary>
        [DispId(1610809360)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataArray([In(), Out()] ref System.Array dataArray);
        
        [DispId(1610809361)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        float GetRespDataFloat([In(), Out()] ref short registerOffset);
        
        [DispId(1610809362)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetRespDataInt32([In(), Out()] ref short registerOffset);
        
        [DispId(1610809363)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short GetRespDataInt16([In(), Out()] ref short registerOffset);
        
        /// <summary>
        /// The returned SAFEARRAY becomes a System.Array whose element type is whatever the
        /// component stored, so callers must cast to the expected element type.
        /// </summary>
        [DispId(1610809364)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        System.Array GetRespDataArray();
        
        [DispId(1610809365)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool CheckReqDataOK();
        
        /// <summary>
        /// byteOrder is a BStr passed by reference, so, like registerOffset, it may come back
        /// changed after the call; the same holds for every SpecialByteOrder method below.
        /// </summary>
        [DispId(1610809370)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataFloatSpecialByteOrder([In(), Out()] ref short registerOffset, [In()] float data, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        
        [DispId(1610809371)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataInt32SpecialByteOrder([In(), Out()] ref short registerOffset, [In()] int data, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        
        [DispId(1610809372)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataInt16SpecialByteOrder([In(), Out()] ref short registerOffset, [In()] short data, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        
        [DispId(1610809373)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        float GetRespDataFloatSpecialByteOrder([In(), Out()] ref short registerOffset, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        
        [DispId(1610809374)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetRespDataInt32SpecialByteOrder([In(), Out()] ref short registerOffset, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
        
        [DispId(1610809375)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short GetRespDataInt16SpecialByteOrder([In(), Out()] ref short registerOffset, [In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string byteOrder);
    }

    /// <summary>
    /// The same positional calling rules apply as for the first interface. Its DispId numbers
    /// overlap those of _vvoModbusComm but name different methods, which is valid because DispIds
    /// are scoped to a single interface. For that reason, numbers must not be copied from one
    /// interface to the other.
    /// </summary>
    [ComImport()]
    [Guid("8C0CD2D0-50CB-4608-888B-E1DB564FF33D")]
    [TypeLibType(((short)(4304)))]
    public interface IPbDpv1Comm
    {
        
        [DispId(1610809347)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrDescriptor();
        
        [DispId(1610809348)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrTag();
        
        [DispId(1610809349)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Cancel();
        
        /// <summary>
        /// Init here takes a boolean plus slot and index shorts instead of a function code and
        /// register range, so the two interfaces' Init calls are not interchangeable.
        /// </summary>
        [DispId(1610809350)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Init([In(), MarshalAs(UnmanagedType.IDispatch)] object DtmCommRef, [In()] bool bWriteCmd, [In()] short slot, [In()] short index, [In(), MarshalAs(UnmanagedType.BStr)] string id);
        
        [DispId(1610809351)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SendSync();
        
        [DispId(1610809353)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool PollAsync();
        
        [DispId(1610809354)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SendAsync();
        
        [DispId(1610809355)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short GetStatus();
        
        [DispId(1610809356)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetRespDPV1ErrorCode();
        
        /// <summary>
        /// UnmanagedType.Struct on an object return marshals a VARIANT. The result arrives as
        /// whatever managed type the variant holds (a System.Array for a variant array), unlike the
        /// first interface's typed Array return, and must be type-checked before use.
        /// </summary>
        [DispId(1610809357)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRespDataArray();
        
        /// <summary>
        /// reqDataArray is a by-reference SAFEARRAY, so the component can hand a different array
        /// back through it.
        /// </summary>
        [DispId(1610809358)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetReqDataArray([In(), Out()] ref System.Array reqDataArray);
        
        /// <summary>
        /// retryLimit, like addr and transactionId below, is declared In/Out by reference despite
        /// the setter name. The caller must pass a variable rather than a literal, and that
        /// variable's value may be overwritten by the call.
        /// </summary>
        [DispId(1610809359)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetRetryLimit([In(), Out()] ref short retryLimit);
        
        [DispId(1610809360)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetSubAddr([In(), Out(), MarshalAs(UnmanagedType.BStr)] ref string addr);
        
        [DispId(1610809364)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetTransactionId([In(), Out()] ref short transactionId);
        
        /// <summary>
        /// The transaction id comes back as a plain short return value, separate from the
        /// by-reference value passed to SetTransactionId.
        /// </summary>
        [DispId(1610809365)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short GetRespTransactionId();
    }
}
