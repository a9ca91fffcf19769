using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
  /// <summary>
  /// Reader for the other device family. It uses the same type codes as the Puls reader but
  /// recognises a different set, including Baseline, DifferenceBaseline and DetectionCurveInfo.
  /// </summary>
  public class ResponseDataReaderFlex
  {
    byte[] responseData;
    public CurveDataFlex RawEchoCurve;
    public CurveDataFlex BaselineCurve;
    public CurveDataFlex DifferenceBaselineCurve;
    public EchoDataFlex EchoList;
    public AdditionalInformationEchoCurveFlex AddCurveData;
    public DetectionCurveFlex DetectionCurve;

    /// <summary>
    /// Reads response data with index offset 0
    /// </summary>
    /// <param name="responseData">Response from device as byte array</param>
    /// <returns>Success information, return value is false when check is nok</returns>
    public bool Read(byte[] responseData)
    {
      int idx = 0;
      return Read(responseData, false, ref idx);
    }

    /// <summary>
    /// Reads response data with index offset and decides when first element is read complete
    /// </summary>
    /// <param name="responseData">Response from device as byte array</param>
    /// <param name="readOneElement">true when only first element will be read</param>
    /// <param name="idx">index of next element to read</param>
    /// <returns>Success information, return value is false when check is nok</returns>
    public bool Read(byte[] responseData, bool readOneElement, ref int idx)
    {
      bool success = true;
      this.responseData = responseData;

      // over all curve data
      do
      {
        // The framing is the same as the Puls reader: a 2-byte type, then a reader that advances
        // idx past its element.
        EchoDataItem.CurveTypes curveType = EchoDataItem.ReadNextType(responseData, idx);
        idx += 2;
        switch (curveType)
        {
          case EchoDataItem.CurveTypes.EchoList:
            EchoList = new EchoDataFlex(curveType);
            if (!EchoList.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.RawEchoCurve:
            RawEchoCurve = new CurveDataFlex(curveType);
            if (!RawEchoCurve.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.Baseline:
            BaselineCurve = new CurveDataFlex(curveType);
            if (!BaselineCurve.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.DifferenceBaseline:
            DifferenceBaselineCurve = new CurveDataFlex(curveType);
            if (!DifferenceBaselineCurve.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.AddCurveData:
            AddCurveData = new AdditionalInformationEchoCurveFlex(curveType);
            if (!AddCurveData.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.DetectionCurveInfo:
            DetectionCurve = new DetectionCurveFlex(curveType);
            if (!DetectionCurve.Read(responseData, ref idx))
              return false;
            break;
          default:
            // additional data, only first curve will be provided
            idx = responseData.Length;
            break;
        }
      } while (idx < responseData.Length && !readOneElement);
      return success;
    }
  }

  public class CurveDataFlex : EchoDataItem
  {
    // Header fields
    public byte HeaderLength;

    public float XScale;
    public float XOffset;
    public float YScale;
    public float YOffset;
    ushort CompressedBytesCount;
    ushort UncompressedBytesCount;

    public ushort ChangeCounter;

    // compressed/ uncompressed data
    byte[] CompressedBytes;
    public short[] Uncompressed;

    /// <summary>
    /// No changes
    /// </summary>
    /// <param name="curveType">type of curve</param>
    public CurveDataFlex(CurveTypes curveType)
      : base(curveType)
    {
    }

    /// <summary>
    /// reads class
    /// </summary>
    /// <param name="data">Response from device as byte array</param>
    /// <param name="idx">index of next element</param>
    /// <returns>success check</returns>
    public override bool Read(byte[] data, ref int idx)
    {
      // next parameter to read are tlv header, type is already read, length badly needed for check
      // need at least 22 bytes additional in data for header, if not == nok
      if (idx + 22 >= data.Length)
        return false;

      Version = data[idx++];
      HeaderLength = data[idx++];

      // Data starts after header
      int dataOffset = idx + HeaderLength - 1;

      XScale = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      XOffset = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      YScale = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      YOffset = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      CompressedBytesCount = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;
      UncompressedBytesCount = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;

      // now new data, idx incremented
      ChangeCounter = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;

      // This moves independent to the header length
      CompressedBytes = new byte[CompressedBytesCount];
      for (int i = 0; i < CompressedBytesCount; i++)
      {
        if (i + dataOffset >= data.Length)
          return false;
        CompressedBytes[i] = data[i + dataOffset];
      }
      short[] uncompressed = UncompressFlex(CompressedBytes, UncompressedBytesCount);
      // The sample count is half the byte count, but UncompressFlex is given the byte count as its
      // output length, so its array is longer than the cnt samples copied.
      int cnt = UncompressedBytesCount / 2;
      Uncompressed = new short[cnt];
      // copy data
      for (int i = 0; i < cnt; i++)
      {
        if (i < uncompressed.Length)
          Uncompressed[i] = uncompressed[i];
        else
          Uncompressed[i] = 0;
      }

      // increase index by compressed bytes count
      idx = dataOffset + CompressedBytesCount;

      return true;
    }

    private enum ws : int
    {
      fstPfx = 0,
      scndPfx = 1,
      sign = 2,
      pdiff = 3,
      ndiff = 4
    } ;

    /// <summary>
    /// uncompress curve data
    /// </summary>
    /// <param name="cCurve">compressed data</param>
    /// <param name="uncompressedCount">length of the returned array</param>
    /// <returns>array with data</returns>
    internal static short[] UncompressFlex(byte[] cCurve, ushort uncompressedCount)
    {
      // Samples are decoded as int, so large steps cannot wrap; they are clamped to short range at
      // the end.
      int Wert = (int)ByteArray.BytesToLongVVO3(cCurve, 0, 2, true); 
      int diff = 0;
      int diffOffset = 0;
      ArrayList uData = new ArrayList();
      uData.Add(Wert);
      bool[] bits = new bool[cCurve.Length * 8];
      byte[] bitmask = new byte[] { 0x80, 0x40, 0x20, 0x10, 8, 4, 2, 1 };
      bool bit = false;
      // to bits
      for (int idx = 0; idx < cCurve.Length; idx++)
      {
        byte b = cCurve[idx];
        for (int i = 0; i < 8; i++)
        {
          bit = (b & bitmask[i]) == 0 ? false : true;
          bits[(idx * 8) + i] = bit;
        }
      }

      ws state = ws.fstPfx;
      int cntBitsForDifference = 0;
      byte cntBitsForPrefix = 0;
      for (int idx = 16; idx < bits.Length; idx++)
      {
        switch (state)
        {   // first prefix after skipping first 16 bits
          // The prefix is two bits read as a count 0..3: the first bit is worth 2 and the second
          // 1.
          case ws.fstPfx:
            diff = 0;
            cntBitsForPrefix = 0;
            if (bits[idx])
              cntBitsForPrefix = 2;
            state = ws.scndPfx;
            break;
          case ws.scndPfx:
            if (bits[idx])
              cntBitsForPrefix += 1;

            // The prefix sets both the magnitude width and the offset: 0 gives 2 bits plus 0, 1
            // gives 4 bits plus 4, 2 gives 7 bits plus 20, and 3 gives 15 bits plus 0x94. For
            // example prefix 2, sign 0 and all bits zero adds 20.
            if (cntBitsForPrefix == 3)
            {
              cntBitsForDifference = 14;
              diffOffset = 0x94;
            }
            else if (cntBitsForPrefix == 2)
            {
              cntBitsForDifference = 6;
              diffOffset = 20;
            }
            else if (cntBitsForPrefix == 1)
            {
              cntBitsForDifference = 3;
              diffOffset = 4;
            }
            else if (cntBitsForPrefix == 0)
            {
              cntBitsForDifference = 1;
              diffOffset = 0;
            }
            state = ws.sign;
            break;
          case ws.sign:
            if (bits[idx])
              state = ws.ndiff;
            else
              state = ws.pdiff;
            break;
          case ws.pdiff:
            if (bits[idx])
            {
              diff += 1 << cntBitsForDifference;
            }
            cntBitsForDifference--;

            if (cntBitsForDifference < 0)
            {
              state = ws.fstPfx;
              Wert += (diff + diffOffset);
              uData.Add(Wert);
            }
            break;
          case ws.ndiff:
            if (!bits[idx])
            {
              diff += 1 << cntBitsForDifference;
            }
            cntBitsForDifference--;

            if (cntBitsForDifference < 0)
            {
              state = ws.fstPfx;
              // A negative step uses inverted magnitude bits and subtracts an extra 1, the same
              // scheme as UncompressPuls.
              Wert -= (diff + 1 + diffOffset);
              uData.Add(Wert);
            }
            break;
        }
      }
      // trim data to uncompressed bytes count
      short[] uc;

      // The output always has exactly uncompressedCount entries; decoded values past that are
      // dropped, and missing ones stay 0.
      uc = new short[uncompressedCount];
      int cnt = 0;
      while (cnt < uc.Length && cnt < uData.Count)
      {
        int value = (int)uData[cnt];
        // Values out of short range are clamped, for example 40000 becomes 32767, instead of
        // wrapping.
        if (value > 32767)
          uc[cnt] = 32767;
        else if (value < -32768)
          uc[cnt] = -32768;
        else
          uc[cnt] = (short)value;
        cnt += 1;
      }

      return uc;
    }
  }

  public class EchoDataFlex : EchoDataItem
  {
    public class EchoFlex
    {
      public ushort Id;
      public float Distance;
      public float Start;
      public float Length;
      public float Amplitude;
      public float SignalReliability;
      public float Mobility;
      public float LevelEchoProbability;
      public float InterfaceEchoProbability;

      internal bool Read(byte[] data, ref int idx, int version)
      {
        // An echo takes 34 bytes, or 38 from version 2 on, and all of them are checked
        // first.
        if (idx + (version >= 2 ? 37 : 33) >= data.Length)
          return false;

        Id = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
        idx += 2;
        Distance = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        Start = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        Length = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        Amplitude = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        SignalReliability = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        Mobility = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        LevelEchoProbability = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        // From version 2 on there is an extra InterfaceEchoProbability float per echo.
        if (version >= 2)
        {
          InterfaceEchoProbability = ByteArray.BytesToFloatVVO3(data, idx);
          idx += 4;
        }

        return true;
      }
    }

    public int EchoCount;
    public EchoFlex[] Items;
    
    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="curveType">curve type</param>
    public EchoDataFlex(EchoDataItem.CurveTypes curveType)
      : base(curveType)
    {
      Items = new EchoFlex[0];
    }

    /// <summary>
    /// read from data
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="idx">Index</param>
    /// <returns>success check</returns>
    public override bool Read(byte[] data, ref int idx)
    {
      Version = data[idx++];
      // A version above 2 fails the element with an empty list, because the echo size for that
      // version is not defined here.
      if (Version > 2)
      {
        EchoCount = 0;
        Items = new EchoFlex[0];
        return false;
      }
      EchoCount = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;
      Items = new EchoFlex[EchoCount];
      for (int i = 0; i < Items.Length; i++)
      {
        EchoFlex e = new EchoFlex();
        // As in EchoData, a failed echo read is ignored and leaves idx where it was.
        e.Read(data, ref idx, Version);
        Items[i] = e;
      }
      return true;
    }

  }

}
