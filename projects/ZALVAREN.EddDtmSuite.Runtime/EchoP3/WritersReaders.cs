using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
  /// <summary>
  /// Helper class, reads Puls data from response byte array
  /// </summary>
  /// <remarks>
  /// Documentation 36294-0032 (Echo Response)
  /// Response data format is based on list with tlv data items
  /// </remarks>
  public class ResponseDataReaderPuls
  {
    /// <summary>
    /// Holds the last buffer passed to Read; nothing else in this class reads it.
    /// </summary>
    byte[] responseData;
    public CurveData RawEchoCurve;
    public CurveData PullUpFilteredCurve;
    public CurveData DetectionCurve;
    public CurveData FalseSignalCurve;
    public EchoData EchoList;
    public AdditionalInformationEchoCurve AddCurveData;
    public OverfillingDetectionData OverfillingDetection;
    
    /// <summary>
    /// Reads response data with index offset 0
    /// </summary>
    /// <param name="responseData">Response from device as byte array</param>
    /// <returns>Success information, return value is false when check is nok</returns>
    public bool Read(byte [] responseData)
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
        // Each element starts with a 2-byte type read by ByteArray.BytesToLongVVO3 with false as
        // its last argument; the element reader then starts right after it.
        EchoDataItem.CurveTypes curveType = EchoDataItem.ReadNextType(responseData, idx);
        idx += 2;
        switch (curveType)
        {
          case EchoDataItem.CurveTypes.DetectionCurve:
            // Each element reader advances idx past its own bytes, so the next loop pass starts at
            // the next type field. A failing reader aborts the whole read and keeps the curves
            // parsed so far.
            DetectionCurve = new CurveData(curveType);
            if (!DetectionCurve.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.EchoList:
            EchoList = new EchoData(curveType);
            if (!EchoList.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.PullUpFilteredCurve:
            PullUpFilteredCurve = new CurveData(curveType);
            if (!PullUpFilteredCurve.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.RawEchoCurve:
            RawEchoCurve = new CurveData(curveType);
            if (!RawEchoCurve.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.FalseSignalCurve:
            FalseSignalCurve = new CurveData(curveType);
            if (!FalseSignalCurve.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.AddCurveData:
            AddCurveData = new AdditionalInformationEchoCurve(curveType);
            if (!AddCurveData.Read(responseData, ref idx))
              return false;
            break;
          case EchoDataItem.CurveTypes.OverfillingDetectionData:
            OverfillingDetection = new OverfillingDetectionData(curveType);
            if (!OverfillingDetection.Read(responseData, ref idx))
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

  /// <summary>
  /// Base class for a echo data item
  /// </summary>
  public class EchoDataItem
  {
    /// <summary>
    /// Values are single bits, but the type field is compared as a whole, so a combined value falls
    /// to the default branch.
    /// </summary>
    public enum CurveTypes:int
    {
      undefined = 0,
      RawEchoCurve = 1,
      PullUpFilteredCurve = 2,
      DetectionCurve = 4,
      EchoList = 8,
      FalseSignalCurve = 0x10,
      AddCurveData = 0x40,
      OverfillingDetectionData = 0x80,
      Baseline = 0x100,
      DifferenceBaseline = 0x200,
      DetectionCurveInfo = 0x400,
    }

    private CurveTypes curveType;

    public byte Version;

    public EchoDataItem(CurveTypes curveType)
    {
      this.curveType = curveType;
    }

    /// <summary>
    /// CurveType
    /// </summary>
    public CurveTypes CurveType
    {
      get
      {
        return curveType;
      }
    }

    /// <summary>
    /// Reads next type from response
    /// </summary>
    /// <param name="data">Response from device as byte array</param>
    /// <param name="idx">index of next element</param>
    /// <returns>type of element</returns>
    public static CurveTypes ReadNextType(byte[] data, int idx)
    {
      CurveTypes ct;
      // Byte order depends on the last argument of BytesToLongVVO3; this reader passes false,
      // while the decompressors pass true for the start sample.
      long tlong = ByteArray.BytesToLongVVO3(data, idx, 2, false);
      ct = (CurveTypes)tlong;
      return ct;
    }

    /// <summary>
    /// Reads response from data with index, method has to override by derived classes
    /// </summary>
    /// <param name="data">Response from device as byte array</param>
    /// <param name="idx">index of next element</param>
    /// <returns>Success check</returns>
    public virtual bool Read(byte[] data, ref int idx)
    {
      return true;
    }

  }

  /// <summary>
  /// One compressed curve element: version, header length, scaling and counts, then the bit-packed
  /// samples at the end of the header.
  /// </summary>
  public class CurveData : EchoDataItem
  {
    // Header fields
    public byte HeaderLength;
    public float XScale;
    public float XOffset;
    public float YScale;
    public float YOffset;
    ushort CompressedBytesCount;
    ushort UncompressedBytesCount;
    public float ReferenceEchoPosition;

    // Version 2 only
    public ushort ChangeCounter;
    public float ReferenzechoPositionMax;

    // compressed/ uncompressed data
    byte[] CompressedBytes;
    public short[] Uncompressed;
    
    /// <summary>
    /// No changes
    /// </summary>
    /// <param name="curveType">type of curve</param>
    public CurveData(CurveTypes curveType)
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
      ReferenceEchoPosition = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      
      // now new data if version contains it
      if (Version >= 2)
      {
        ChangeCounter = (ushort) ByteArray.BytesToLongVVO3(data, idx, 2, false);
        idx += 2;
        ReferenzechoPositionMax = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
      }
      else
        ChangeCounter = 0;

      // This moves independent to the header length
      CompressedBytes = new byte[CompressedBytesCount];
      for (int i = 0; i < CompressedBytesCount; i++)
      {
        // A payload that runs past the buffer fails the element instead of throwing.
        if (i + dataOffset >= data.Length)
          return false;
        CompressedBytes[i] = data[i + dataOffset];
      }
      short[] uncompressed = UncompressPuls(CompressedBytes, UncompressedBytesCount);
      // UncompressedBytesCount is in bytes, so with 200 bytes the curve has 100 samples; samples
      // the decoder did not produce are filled with 0.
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

    private enum ws:int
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
    /// <param name="uncompressedBytesCount">uncompressed byte count in bytes</param>
    /// <returns>array with data</returns>
    internal static short[] UncompressPuls(byte[] cCurve, ushort uncompressedBytesCount)
    {
      // The first two bytes are the start sample, read with true as the last argument, unlike the
      // header fields. Fewer than two compressed bytes are not guarded here.
      short Wert = (short)ByteArray.BytesToLongVVO3(cCurve, 0, 2, true);
      short diff = 0;
      short diffOffset = 0;
      ArrayList uData = new ArrayList();
      uData.Add(Wert);
      // The bits are unpacked most significant bit first, so bit 0 is the top bit of byte 0.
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
      short cntBits = 0;
      // real algorithm
      for (int idx = 16; idx < bits.Length; idx++)
      {
        switch (state)
        {   // first prefix after skipping first 16 bits
          case ws.fstPfx:
            diff = 0;
            if (bits[idx])
            {
              state = ws.scndPfx;
            }
            else
            {
              state = ws.sign;
              cntBits = 1;
              diffOffset = 0;
            }
            break;
          case ws.scndPfx:
            if (bits[idx])
            {
              // A positive step is magnitude plus offset; a negative step has its magnitude bits
              // inverted and subtracts magnitude+1+offset, so 0 with sign 1 and bits 11 gives -1.
              cntBits = 9;
              diffOffset = 20;
            }
            else
            {
              cntBits = 3;
              diffOffset = 4;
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
              // Bits are taken most significant first, weight 1<<cntBits counting down to 1.
              diff += (short)(1 << cntBits);
            }
            cntBits--;

            if (cntBits < 0)
            {
              state = ws.fstPfx;
              // The short addition can wrap on overflow instead of saturating, unlike
              // UncompressFlex.
              Wert += (short)(diff + diffOffset);
              uData.Add(Wert);
            }
            break;
          case ws.ndiff:
            if (!bits[idx])
            {
              diff += (short)(1 << cntBits);
            }
            cntBits--;

            if (cntBits < 0)
            {
              state = ws.fstPfx;
              Wert -= (short)(diff + 1 + diffOffset);
              uData.Add(Wert);
            }
            break;
        }

      }


      short[] uc;

      // The limit is compared with the byte count, not the sample count, so up to twice the needed
      // samples can be returned. Callers copy only the first half and zero-fill the rest.
      if (uData.Count > uncompressedBytesCount)
      {
        uc = new short[uncompressedBytesCount];
        uData.CopyTo(0, uc, 0, uncompressedBytesCount);
      }
      else
      {
        uc = new short[uData.Count];
        uData.CopyTo(uc);
      }
      return uc;
    }

  }

  /// <summary>
  /// Overfill element with its own header order: change counter, limit, flag and scales, then the
  /// compressed curve decoded the same way as CurveData.
  /// </summary>
  public class OverfillingDetectionData : EchoDataItem
  {
    // Header fields
    public byte HeaderLength;
    public float XScale;
    public float XOffset;
    public float YScale;
    public float OverfillLimit;
    public bool Overfilled;
    public ushort LastActualizedPoint;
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
    public OverfillingDetectionData(CurveTypes curveType)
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
      // need at least 26 bytes additional in data for header, if not == nok
      if (idx + 26 >= data.Length)
        return false;

      Version = data[idx++];
      HeaderLength = data[idx++];

      // Data starts after header
      int dataOffset = idx + HeaderLength - 1;

      ChangeCounter = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;
      OverfillLimit = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      // Any nonzero byte counts as overfilled.
      Overfilled = data[idx++] == 0 ? false : true;
      XScale = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      XOffset = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      YScale = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      LastActualizedPoint = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;
      CompressedBytesCount = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;
      UncompressedBytesCount = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;

      // This moves independent to the header length
      CompressedBytes = new byte[CompressedBytesCount];
      for (int i = 0; i < CompressedBytesCount; i++)
      {
        if (i + dataOffset >= data.Length)
          return false;
        CompressedBytes[i] = data[i + dataOffset];
      }
      short[] uncompressed = CurveData.UncompressPuls(CompressedBytes, UncompressedBytesCount);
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
  }


  /// <summary>
  /// Echo Data
  /// </summary>
  public class EchoData : EchoDataItem
  {
    public class Echo
    {
      public ushort Id;
      public float Distance;
      public float Start;
      public float Length;
      public float Amplitude;
      public float FalseEchoProb;
      public float SignalReliability;
      public float Mobility;
      public float LevelEchoProbability;

      internal bool Read(byte[] data, ref int idx)
      {
        // An echo takes 34 bytes, and all of them are checked before reading.
        if (idx + 33 >= data.Length)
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
        FalseEchoProb = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        SignalReliability = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        Mobility = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        LevelEchoProbability = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
        return true;
      }

    }

    public int EchoCount;

    public Echo[] Items;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="curveType">curve type</param>
    public EchoData(EchoDataItem.CurveTypes curveType)
      : base(curveType)
    {
      Items = new Echo[0];
    }

    /// <summary>
    /// read from data
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="idx">Index</param>
    /// <returns>success check</returns>
    public override bool Read(byte[] data, ref int idx)
    {
      // No bounds check before the version and count bytes. The result of each echo's Read is
      // ignored, so a short echo leaves its fields at default values and idx unchanged.
      Version = data[idx++];
      EchoCount = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;
      Items = new Echo[EchoCount];
      for (int i = 0; i < Items.Length; i++)
      {
        Echo e = new Echo();
        e.Read(data, ref idx);
        Items[i] = e;
      }
      return true;
    }

  }


  public class AdditionalInformationEchoCurve : EchoDataItem
  {
    public float MinAdjustment;
    public float MaxAdjustment;
    public float VesselHeight;
    public int LevelEchoId;
    public int LevelEchoStatus;
    public float FocusRangeStart;
    public float FocusRangeEnd;
    public float Distance;
    public int DistanceStatus;
    public float AddRange;

    public AdditionalInformationEchoCurve(EchoDataItem.CurveTypes curveType)
      : base(curveType)
    {
    }

    /// <summary>
    /// Unlike CurveData, dataOffset here has no minus one, so HeaderLength counts the bytes after
    /// the length byte.
    /// </summary>
    public override bool Read(byte[] data, ref int idx)
    {
      // next parameter to read are tlv header, type is already read, length badly needed for check
      // need all 30 header bytes in data, if not == nok
      if (idx + 29 >= data.Length)
        return false;

      Version = data[idx++];
      byte headerLength = data[idx++];
      // Data starts after header
      int dataOffset = idx + headerLength;

      MinAdjustment = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      MaxAdjustment = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      VesselHeight = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      LevelEchoId = (ushort)ByteArray.BytesToLongVVO3(data, idx, 2, false);
      idx += 2;
      LevelEchoStatus = data[idx];
      idx += 1;
      FocusRangeStart = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      FocusRangeEnd = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      Distance = ByteArray.BytesToFloatVVO3(data, idx);
      idx += 4;
      DistanceStatus = data[idx];
      idx += 1;
      // AddRange is read only when the header is long enough to hold it; otherwise it defaults to
      // 1.0, which keeps shorter headers readable.
      if (idx + 4 <= dataOffset)
      {
        AddRange = ByteArray.BytesToFloatVVO3(data, idx);
        idx += 4;
      }
      else
        AddRange = 1.0f;
      // The next element starts at the end of the header, so unknown extra header bytes are
      // skipped.
      idx = dataOffset;
      return true;
    }

  }

}
