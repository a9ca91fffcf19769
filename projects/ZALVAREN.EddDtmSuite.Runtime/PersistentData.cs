/*
 * Saves and restores a device's offline and online variable sets to and from a COM stream. The
 * abstract base reads and checks a 4-byte identifier plus a one-byte data set count.
 * PersistentDataDevice01 supplies its own identifier and the layout: identifier, count (always 2),
 * offline length, online length, offline XML, online XML, with lengths as 4-byte little-endian
 * integers. Each set is XML-serialized as InstanceVariables. All reads and writes are sequential,
 * so ReadData must consume fields in exactly the order WriteData produced them.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// Base for persistence formats: a subclass sets StorageIdentifier and calls checkIdentifier at
  /// the start of ReadData, which also fills dataSetCount.
  /// </summary>
  public abstract class PersistentData
  {
    /// <summary>
    /// Expected header; checkIdentifier compares its first four bytes, so it must hold at least
    /// four.
    /// </summary>
    public byte[] StorageIdentifier;
    public byte[] ReadIdentifier;
    /// <summary>
    /// Number of data sets announced by the last header read; set by checkIdentifier.
    /// </summary>
    protected byte  dataSetCount;

    /// <summary>
    /// Reads the 4-byte header and one count byte from the current stream position. A header
    /// mismatch does not stop the count read, so five bytes are consumed either way unless a read
    /// throws; a read error returns false at once.
    /// </summary>
    protected bool checkIdentifier(UCOMIStream pStm)
    {
      bool  res = true;

      byte[] data = new byte[4];
      // Passed as the pcbRead argument of the IStream Read call; a zero pointer means the number
      // of bytes read is not reported back.
      IntPtr pos = new IntPtr(0);

      try
      {
        pStm.Read(data, 4, pos);
      }
      catch (Exception ex)
      {
        Debug.Write("PersistentData", "Error reading persistent data:" + ex.Message);
        return false;
      }

      ReadIdentifier = data;

      if (ReadIdentifier[0] != StorageIdentifier[0]) res = false;
      if (ReadIdentifier[1] != StorageIdentifier[1]) res = false;
      if (ReadIdentifier[2] != StorageIdentifier[2]) res = false;
      if (ReadIdentifier[3] != StorageIdentifier[3]) res = false;

      /////////////////////////////////////////////////////////////////////////////////
      // read count of incoming data sets  
      /////////////////////////////////////////////////////////////////////////////////
      byte[]  num = new byte[1];

      pos = new IntPtr(0);

      try
      {
        pStm.Read(num, 1,  pos);
      }
      catch (Exception ex)
      {
        Debug.Write("PersistentData", "Error reading persistent data:" + ex.Message);
        return false;
      }

      // Stored even when the identifier did not match; callers check the return value first.
      dataSetCount = num[0];

      /////////////////////////////////////////////////////////////////////////////////
      // return validation result
      /////////////////////////////////////////////////////////////////////////////////
      return res;
    }

    public abstract InstanceVariables GetOfflineData();
    public abstract InstanceVariables GetOnlineData();

    public abstract bool ReadData(UCOMIStream pStm);
    public abstract bool WriteData(UCOMIStream pStm);
  }


   /// <summary>
   /// Format identified by the four bytes set in the constructor, holding two data sets, offline
   /// first and online second.
   /// </summary>
   public class PersistentDataDevice01 : PersistentData
  {
    InstanceVariables online;
    InstanceVariables offline;

    public PersistentDataDevice01(InstanceVariables offline, InstanceVariables online)
    {
      this.online = online;
      this.offline = offline;
      StorageIdentifier = new byte[4] { 0x98, 0x01, 0x01, 0x01 };
      ReadIdentifier = new byte[4];
    }

    /// <summary>
    /// Returns the current field; once ReadData replaces it, references returned earlier still
    /// point to the old instance.
    /// </summary>
    public override InstanceVariables GetOfflineData()
    {
      return offline;
    }

    public override InstanceVariables GetOnlineData()
    {
      return online;
    }

    /// <summary>
    /// Replaces offline and online with the sets read from pStm. Returns false only when the header
    /// does not match or fewer than two data sets are announced; past those checks it returns true.
    /// </summary>
    public override bool ReadData(UCOMIStream pStm)
    {
      bool res = true;

      /////////////////////////////////////////////////////////////////////////////////
      // check identifier
      /////////////////////////////////////////////////////////////////////////////////
      if (!checkIdentifier(pStm))
      {
        return false;
      }

      /////////////////////////////////////////////////////////////////////////////////
      // check count of incoming data sets  
      /////////////////////////////////////////////////////////////////////////////////
      if (dataSetCount < 0x02)
      {
        // dataSetCount is a byte, so only counts 0 and 1 are rejected; a count above 2 passes and
        // only the first two sets are read.
        return false;
      }

      /////////////////////////////////////////////////////////////////////////////////
      // read data 
      /////////////////////////////////////////////////////////////////////////////////
      int offlineLength = readLength(pStm);
      // Both lengths are read before any data, matching the order WriteData writes them; a failed
      // read gives -1, which leads to the branch creating a fresh InstanceVariables(true).
      int onlineLength = readLength(pStm);

      XmlSerializer s = new XmlSerializer(typeof (InstanceVariables));

      // A zero or negative length skips reading and installs new InstanceVariables(true).
      if (offlineLength > 0)
      {
        Stream sOffline = readStream(pStm, offlineLength);

        try
        {
          // If deserialization throws, the error goes to debug output only and offline keeps its
          // previous value.
          offline = (InstanceVariables) s.Deserialize(sOffline);
        }
        catch (Exception ex)
        {
          Debug.Write("PersistentData", "Error reading persistent data:" + ex.Message);
        }
      }
      else
      {
        offline = new InstanceVariables(true);
      }

      if (onlineLength > 0)
      {
        Stream sOnline = readStream(pStm, onlineLength);

        try
        {
          online = (InstanceVariables)s.Deserialize(sOnline);
        }
        catch (Exception ex)
        {
          Debug.Write("PersistentData", "Error reading persistent data:" + ex.Message);
        }
      }
      else
      {
        online = new InstanceVariables(true);
      }
      /////////////////////////////////////////////////////////////////////////////////
      // return validation result
      /////////////////////////////////////////////////////////////////////////////////
      return res;
    }

    /// <summary>
    /// Writes the layout ReadData expects. Both sets are serialized into memory first because their
    /// lengths must be written before their bytes.
    /// </summary>
    public override bool WriteData(UCOMIStream pStm)
    {
      bool res = true;

      /////////////////////////////////////////////////////////////////////////////////
      // serialize data  
      /////////////////////////////////////////////////////////////////////////////////
      XmlSerializer s = new XmlSerializer(typeof(InstanceVariables));
      Stream sOffline = new MemoryStream(1000);
      s.Serialize(sOffline, offline);

      Stream sOnline = new MemoryStream(1000);
      s.Serialize(sOnline, online);

      /////////////////////////////////////////////////////////////////////////////////
      // write data 
      /////////////////////////////////////////////////////////////////////////////////
      IntPtr pos = new IntPtr(0);

      pStm.Write(StorageIdentifier, 4, pos);

      /////////////////////////////////////////////////////////////////////////////////
      // write count of incoming data sets  
      /////////////////////////////////////////////////////////////////////////////////
      pos = new IntPtr(0);
      // Local array shadowing the dataSetCount field; writing leaves the field unchanged.
      byte[] dataSetCount = new byte[1] {0x02};

      pStm.Write(dataSetCount, 1, pos);

      writeLength((int) sOffline.Length, pStm);
      writeLength((int) sOnline.Length, pStm);
      
      writeStream(sOffline,  pStm);
      writeStream(sOnline,  pStm);


      /////////////////////////////////////////////////////////////////////////////////
      // return validation result
      /////////////////////////////////////////////////////////////////////////////////
      return res;
    }

    /// <summary>
    /// Little-endian, lowest byte first. Example: 1000 (0x3E8) gives E8 03 00 00.
    /// </summary>
    private byte[] int32ToBytes(int cb)
    {
      byte[] arr = new byte[4];       

      arr[3] = (byte)((cb >> 24) & 0xFF);
      arr[2] = (byte)((cb >> 16) & 0xFF);
      arr[1] = (byte)((cb >> 8) & 0xFF);
      arr[0] = (byte)((cb) & 0xFF);
      
      return arr;   

    }

    private bool writeLength(int cb, UCOMIStream pStm)
    {
      bool res = true;

      IntPtr pos = new IntPtr(0);
      byte[] lenght = int32ToBytes(cb);
      pStm.Write(lenght, lenght.Length, pos);

      return res;
    }

    private int readLength(UCOMIStream pStm)
    {
      /////////////////////////////////////////////////////////////////////////////////
      // read length of data set
      /////////////////////////////////////////////////////////////////////////////////
      byte[] cb = new byte[4];
      IntPtr pos = new IntPtr(0);

      try
      {
        pStm.Read(cb, 4, pos);
      }
      catch (Exception ex)
      {
        Debug.Write("PersistentData", "Error reading persistent data:" + ex.Message);
        return -1;
      }

      // Reassembles the little-endian value written by int32ToBytes; E8 03 00 00 gives 232 + 3*256
      // = 1000.
      int x = 0;
      x = cb[0];
      x += cb[1] << 8;
      x += cb[2] << 16;
      x += cb[3] << 24;

      return x;
    }

    private bool writeStream(Stream stWriter, UCOMIStream pStm)
    {
      bool res = true;


      IntPtr pos = new IntPtr(0);

      byte[] data = new byte[stWriter.Length];
      // Serialize left the position at the end, so it is reset to 0 before the whole buffer is
      // copied out.
      stWriter.Position = 0;
      stWriter.Read(data, 0, (int) stWriter.Length);

      pStm.Write(data, data.Length, pos);

      return res;
    }

    /// <summary>
    /// Reads count bytes into a new buffer and wraps it in a MemoryStream for the serializer; a
    /// read error returns null.
    /// </summary>
    private Stream readStream(UCOMIStream pStm, int count)
    {
      byte[] datas = new byte[count];
      IntPtr pos;
      try
      {
        pos = new IntPtr(0);
        pStm.Read(datas, count, pos);
      }
      catch (Exception ex)
      {
        Debug.Write("PersistentData", "Error reading persistent data:" + ex.Message);
        return null;
      }
      Stream  stReader = new MemoryStream(datas, 0, count);

      return stReader;
    }

  }
}
