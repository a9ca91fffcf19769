/*
 * Reads and writes a binary file of echo shots. The file starts with a header at byte 0: an Int16
 * version, an Int32 last shot index, an optional string from version 4 on, then the sensor info
 * and the file info. Shot records start at byte 2000. Open follows a chain of Int64 links from
 * record to record to build a table of byte offsets, and AddShot appends a record at the end of
 * that chain. loadDataFromIndex then seeks through the table to read single shots. It opens the
 * stream itself when needed and closes it again afterwards, so most members work whether the file
 * is open or not. WriteFileHeader rewrites only the header in place, and SaveAs uses it after
 * copying the file.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class EchoFileV2 : EchoFileBase
    {
        double firstDate = 0;
        double lastDate = 0;

        /// <summary>
        /// Zero-based index of the last shot, or -1 when the file holds none. It is stored as the
        /// Int32 at byte 2 of the file, and Length derives the shot count from it.
        /// </summary>
        int lastIndex;
        /// <summary>
        /// Byte offset of the first shot record. The header is written from byte 0, and the shot
        /// data begins here.
        /// </summary>
        long dataPositionOffset = 2000;
        /// <summary>
        /// Offset where the next shot will be written. Open sets it from the end of the chain, and
        /// shot.Serialize moves it past each record it writes.
        /// </summary>
        long nextPosition;

        int currentIndex;
        FileStream dataStream;
        EchoShot currentData;
        /// <summary>
        /// Boxed long byte offsets of the shot records, with list position equal to shot index.
        /// Open rebuilds it and AddShot appends to it.
        /// </summary>
        ArrayList positionTable;

        /// <summary>
        /// Written as the first Int16 of the file. From 4 up, the header also carries a string
        /// after the count.
        /// </summary>
        short version = 1;
        /// <summary>
        /// Highest file version that Open accepts.
        /// </summary>
        protected int  maxVersion = 5;
   
   
        public EchoFileV2()
        {
            lastIndex = -1;
            nextPosition = dataPositionOffset;
            positionTable = new ArrayList(1000);
            currentIndex = -1;

            bStoredCurvesFromDevice = false;
        }

        #region Properties
        public override double CurveTimeFirst
        {
            get { return firstDate; }
        }
        public override double CurveTimeLast
        {
            get { return lastDate; }
        }
        public override int Length
        {
            // lastIndex of -1 gives 0, so an empty file has length zero.
            get { return lastIndex + 1; }
        }

        public override int CurrentIndex
        {
            set
            {

                // The value is clamped to 0..lastIndex: 7 with lastIndex 4 becomes 4. On an empty
                // file 0 becomes -1, loadDataFromIndex returns null, and nothing changes.
                if (value < 0) value = 0;
                if (value > lastIndex) value = lastIndex;

                // Load echo curve to ensure
                // we have such an entry for this index      
                EchoShot tmp = loadDataFromIndex(value);
                // If the shot cannot be read, the previous index and data are kept.
                if (tmp != null)
                {
                    currentData = tmp;
                    currentIndex = value;
                }
            }
            get
            {
                return currentIndex;
            }
        }

        public override EchoShot CurrentData
        {
            get { return currentData; }
        }
        #endregion

        public override long GetIdxForTime(double timeVal)
        {
            return 0;
        }       

        /// <summary>
        /// Open existing file
        /// </summary>
        public override bool Open()
        {
            string HeaderString = "";

            try
            {
                // An empty extension falls back to the default echo curve extension, here and in
                // Create and SaveAs.
                if (fileext == "")
                {
                    fileext = EchoCurveP2Ext;
                }

                // Original file
                string original = Path.Combine(filepath, this.filename + this.fileext);

                // use the temp filename if the file get saved
                if (this.filenameTemp != "" && this.filepathTemp != "")
                {
                    // While a temp copy is named, Open reads and writes that copy instead of the
                    // named file.
                    original = Path.Combine(filepathTemp, this.filenameTemp + this.fileext);
                }

                // If the stream is already open, it is only rewound, and the header and position
                // table are read again from the start.
                if (!IsOpened())
                {
                    FileAccess fileAccess = FileAccess.ReadWrite;
                    // get file attribut for read only
                    FileAttributes fileAttributes = File.GetAttributes(original);
                    // A file with the read-only attribute is opened for reading only, so the
                    // stream's CanWrite stays false and IsReadOnly reports it.
                    if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        fileAccess = FileAccess.Read;
                    try
                    {
                        // If read/write access is refused for any other reason, a second try opens
                        // the file for reading only; if that also throws, the outer catch returns
                        // false.
                        dataStream = new FileStream(original, FileMode.Open, fileAccess);
                    }
                    catch
                    {
                        // Try to open with read access only
                        fileAccess = FileAccess.Read;
                        dataStream = new FileStream(original, FileMode.Open, fileAccess);
                    }

                }
                else
                    dataStream.Seek(0, SeekOrigin.Begin);

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "EchoFileV2.Open()");

                if (dictionary != null)
                    lastError = dictionary.Text("111", filename + fileext);
                else
                    lastError = "Error when opening file " + filename + fileext;
                return false;
            }

            BinaryReader reader = new BinaryReader(dataStream);
            
			short ver;
            try
            {
                // Header layout: Int16 version at byte 0, then the Int32 last index at byte 2.
                // AddShot rewrites that count in place at the same offset.
                ver = reader.ReadInt16();

                // Read total Datacount
                lastIndex = reader.ReadInt32();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "EchoFileV2.Open()");
                if (dictionary != null)
                    lastError = dictionary.Text("axel_sId_15", filename + fileext);
                else
                    lastError = "Faulty file " + filename + fileext;
                Close();
                return false;
            }

            // Check Version
            if (ver <= 0 || ver > maxVersion)
            {
                // Only versions 1 through maxVersion are accepted; anything else closes the stream
                // and fails.
                Trace.WriteLine("Wrong file version " + ver.ToString(), "EchoFileV2.Open()");

                if (dictionary != null)
                    lastError = dictionary.Text("axel_sId_390", filename + fileext, ver.ToString(), maxVersion.ToString());
                else
                  lastError = "Faulty file " + filename + fileext;
                
                Close();
                return false;
            }

            version = ver;
            SensorInfo.Version = ver;

            // Versions 4 and up store a marker string right after the count. Older files have
            // none, so nothing is read here and the sensor info follows the count directly.
            if (Version  >= 4) HeaderString = reader.ReadString();

            // Read header
            bool bResult = false;
            try
            {
                // Sensor info and then file info are read from wherever the stream stands after
                // the header string, so this order must match Create and WriteFileHeader.
                bResult = SensorInfo.DeSerialize(dataStream);
            }
            catch
            {
                bResult = false;
            }

            if (!bResult)
            {
                Close();
                Trace.WriteLine("Error reading SensorInfo file " + Filename, "EchoFileV2.Open()");
                if (dictionary != null)
                    lastError = dictionary.Text("axel_sId_15", filename + fileext);
                else
                    lastError = "Faulty file " + filename + fileext;
                return false;
            }

            bool bResult2 = false;
            try
            {
                bResult2 = FileInfo.DeSerialize(dataStream);
            }
            catch
            {
                bResult2 = false;
            }

            if (!bResult2)
            {
                Close();
                Trace.WriteLine("Error reading FileInfo file " + Filename, "EchoFileV2.Open()");
                if (dictionary != null)
                    lastError = dictionary.Text("axel_sId_15", filename + fileext);
                else
                    lastError = "Faulty file " + filename + fileext;
                return false;
            }

            // The marker written by Create or WriteFileHeader when the curves came from the device
            // flags the file info as such.
            if (HeaderString.Trim ()== "Echocurves form echocurvestorage (device)")           FileInfo.CurveFromEchoCurveStorage = true;

            // Read position table
            long position = dataPositionOffset;
            // Clearing first keeps a re-open from appending duplicate offsets.
            positionTable.Clear();
            for (int i = 0; i <= (int)lastIndex; i++)
            {
                try
                {                                      
                    // The Int64 stored at each record's offset is taken as the offset of the
                    // following record. With lastIndex 2, the table gets 2000, then the link read
                    // at 2000, then the link read there. The link read from the last record
                    // becomes nextPosition.
                    positionTable.Add(position);
                    dataStream.Seek(position, SeekOrigin.Begin);
                    position = reader.ReadInt64();
                }
                catch { }
            }
            nextPosition = position;

            // Load first data set
            if (currentIndex < 0 || currentIndex > (int)lastIndex)
                if (lastIndex >= 0)
                {
                    // The first shot is loaded only when the current index is out of range, so
                    // re-opening keeps an existing selection.
                    currentData = loadDataFromIndex(0);
                    currentIndex = 0;
                }

            return true;
        }

        /// <summary>
        /// Create new data file 
        /// </summary>
        public override bool Create()
        {
            // Close old stream
            Close();

            try
            {
                // FileMode.Create truncates an existing file, so any shots in it are lost.
                if (fileext == "")
                {
                    fileext = EchoCurveP2Ext;
                }

                // Open
                dataStream = new FileStream(Path.Combine(filepath, filename + fileext), FileMode.Create, FileAccess.ReadWrite);
            }
            catch (Exception ex)
            {
                // When the name cannot be created, suffixes _00 to _99 are tried. For example,
                // "meas" becomes "meas_00" if that file can be created. The suffix is kept in
                // filename, and lastError is cleared on success.
                Trace.WriteLine("Create() Error: " + ex.Message, "EchoFileV2");

                if (dictionary != null)
                    lastError = dictionary.Text("axel_sId_23", filename + fileext);
                else
                    lastError = "Error when creating the file " + filename + fileext;
                
                // New filename
                int i = 0;
                bool bDone = false;
                while (!bDone)
                {
                    try
                    {
                        dataStream = new FileStream(Path.Combine(filepath, filename + "_" + i.ToString("00") + fileext), FileMode.Create, FileAccess.ReadWrite);
                        filename = filename + "_" + i.ToString("00");
                        lastError = "";
                        Trace.WriteLine("Create() use " + filename + fileext + " to save", "EchoFileV2");
                        bDone = true;

                    }
                    catch
                    {
                        i++;
                        // After 100 failed suffixes, Create gives up and leaves lastError set.
                        if (i >= 100) return false;
                    }
                }

            }
            Trace.WriteLine("Create() use " + filename + fileext + " to save", "EchoFileV2");
            // Write 
            BinaryWriter writer = new BinaryWriter(dataStream);            
            try
            {

                // File header
                writer.Write(this.version);            
                // The current count is written, which is -1 for an object without shots.
                writer.Write(lastIndex);           

                // The version field defaults to 1, so the marker string is only written when
                // Version has been set to 4 or more before Create.
                if (this.Version >= 4)
                {
                    if (bStoredCurvesFromDevice)
                       writer.Write ("Echocurves form echocurvestorage (device)");
                    else
                        writer.Write ("");
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "EchoFileV2.Create()");

                if (dictionary != null)
                    lastError = dictionary.Text("118", filename + fileext);
                else
                    lastError = "Error when saving file " + filename + fileext;

                // If we fail, close file
                Close();
                return false;
            }

            // Sensor info       
            if (!SensorInfo.Serialize(dataStream))
            {
                Close();
                Trace.WriteLine("Error SensorInfo file " + Filename, "EchoFileV2.Create()");
                if (dictionary != null)
                    lastError = dictionary.Text("118", filename + fileext);
                else
                    lastError = "Error when saving file " + filename + fileext;
                return false;
            }

            if (!FileInfo.Serialize(dataStream))
            {
                Close();
                Trace.WriteLine("Error writing FileInfo " + Filename, "EchoFileV2.Create()");
                if (dictionary != null)
                    lastError = dictionary.Text("118", filename + fileext);
                else
                    lastError = "Error when saving file " + filename + fileext;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Close strem
        /// </summary>
        public override void Close()
        {
            // Setting the stream to null makes IsOpened false, which is what the open-on-demand
            // paths test.
            if (dataStream != null)
            {
                dataStream.Close();
                dataStream = null;
            }
        }

        /// <summary>
        /// Delete data file
        /// </summary>
        public override bool Delete()
        {
            bool ok = false;

            // Nothing is deleted while the stream is open; the method then returns false.
            if (!IsOpened())
            {
                try
                {
                    // Use temporary file
                    if (this.filenameTemp != "" && filepathTemp != null)
                    {
                        Debug.WriteLine("Delete : " + filenameTemp + fileext, "EchoFileV2");
                        File.Delete(Path.Combine(filepathTemp, filenameTemp + fileext));
                    }
                    else
                    {
                        Debug.WriteLine("Delete : " + filename + fileext, "EchoFileV2");
                        File.Delete(Path.Combine(filepath, filename + fileext));
                    }
                    ok = true;

                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Delete Error: " + ex.Message, "EchoFileV2");
                }
            }

            return ok;
        }

        /// <summary>
        /// Add new shot to datafile
        /// </summary>
        public override bool AddShot(EchoShot shot)
        {
            // Increment shot count
            lastIndex++;
            // The index comes from the in-memory count. On an empty file, the first shot gets
            // index 0 and is written at offset 2000.
            shot.Index = lastIndex;

            // Save position
            long position = nextPosition;

            // Serialize shot
            if (dataStream == null)
            {
                // Open reloads lastIndex and nextPosition from the file, which replaces the
                // earlier increment. The count is therefore incremented again from the loaded
                // value.
                Open();
                if (dataStream == null)
                {
                    Trace.WriteLine("AddShot failed: Datastream is not opened", "EchoFileV2");
                    return false;
                }
                // Open reloaded the count and next position from the file
                lastIndex++;
                shot.Index = lastIndex;
                position = nextPosition;
            }

            // The record is written at nextPosition, and nextPosition is advanced past it. The old
            // value saved in position is what goes into the table.
            if (shot.Serialize(dataStream, ref nextPosition))
            {
                // Save total shot count
                dataStream.Seek( 2, SeekOrigin.Begin);
                // Byte 2 is the count field that follows the 2-byte version. Rewriting it after
                // each shot keeps the stored count equal to the records written.
                BinaryWriter writer = new BinaryWriter(dataStream);

                writer.Write(lastIndex);

                // Save position in table
                positionTable.Add(position);

                // Set current index to this
                currentData = shot;
                currentIndex = lastIndex;

                // Flush all buffers
                dataStream.Flush();

                // New data
                fileLength = dataStream.Length;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Loads one specific data set from file
        /// </summary>
        protected override EchoShot loadDataFromIndex(int index, params EchoShot.EchoShotItems[] esiItemsToLoad)
        {
            // The index is checked against the table as it stands before any re-open.
            if (index < 0 || index >= positionTable.Count)
                return null;

            // New datashot
            EchoShot tmp = new EchoShot();

            // Check data stream
            bool wasOpen = false;
            // Remembers whether the stream was open, so a stream opened here is closed again after
            // a successful read.
            if (IsOpened())
                wasOpen = true;
            if (!IsOpened())
            {
                // Open if not opend
                Open();
                // This may happen if echocurvelist count was wrong
                if (index >= positionTable.Count)
                {
                    if ( positionTable.Count == 0 )
                    {
                        Close();
                        return null;
                    }                
                    // After Open, the table may be shorter than the stored count implied. The
                    // index is clamped to the last entry, or null is returned if there are none.
                    index = positionTable.Count-1;
                }

            }

            // Try to deserialize, set position automatically
            if (tmp.DeSerialize(dataStream, (long)positionTable[index], esiItemsToLoad))
            {
                // Close again
                if (!wasOpen) Close();
                // Set current data
                return tmp;
            }
            // Error occured
            Close();
            // Any failed read closes the stream, even one that was open before the call.
            return null;
        }

        /// <summary>
        /// Saves the data to the given filename 
        /// </summary>
        public override bool SaveAs(string sFilename)
        {

            if (fileext == "")
            {
                fileext = EchoCurveP2Ext;
            }

            // The copy source is always the named file, not a temp copy.
            string original = Path.Combine(filepath, this.filename + this.fileext);

            try
            {
                // Close all things
                Close();
                
                // Copy and rename file
                if (original != sFilename)
                {              
                 
                    // An existing target is overwritten, and the attributes are reset to Normal so
                    // a read-only source still gives a writable copy.
                    File.Copy(original, sFilename, true);
                    File.SetAttributes(sFilename, FileAttributes.Normal);

                    // Only file header may be saved with new filename
  
                    this.filepath = Path.GetDirectoryName(sFilename);
                    // From here on, the object refers to the new file, and WriteFileHeader writes
                    // its header there.
                    this.filename = Path.GetFileNameWithoutExtension(sFilename);   

                }

                if (!WriteFileHeader() )    
                    return false;

            }
            catch (Exception ex)
            {
                if (dictionary != null )
                    lastError = dictionary.Text("29714");
                else
                    lastError = "error during file saving";
    
                Trace.WriteLine("SaveAs Exception: " + ex.Message);
                return false;
            }
            
            return true;
        
        }
        /// <summary>
        /// For Saveas only the Header would be changed, write only these data to the file
        /// echocurve generation is not allowed
        /// </summary>
        /// <returns>boolean value if the file could written</returns>
        public bool WriteFileHeader ()
        {
            bool wasOpen = true;
            BinaryWriter writer;
            try
            {
                // Get SensorInfo and FileInfo  

                EchoSensorInfo sensorInfo = SensorInfo;
                
                // Only Comment and Date are carried into the file info that gets written. They are
                // captured before Open, because Open re-reads the file info from disk and would
                // replace in-memory edits.
                EchoFileInfo fileInfo = new EchoFileInfo();
                fileInfo.Comment = this.FileInfo.Comment;
                fileInfo.Date = this.FileInfo.Date;

                // Check opening
                if (!IsOpened())
                {
                    // A stream opened here is closed again at the end of the method or on any
                    // failure path.
                    Open();
                    wasOpen = false;

                    // Reset current file info after open
                    this.FileInfo.Comment = fileInfo.Comment;
                    this.FileInfo.Date = fileInfo.Date;
                }              
                
                // Seek to start
                dataStream.Seek(0, SeekOrigin.Begin);
                writer = new BinaryWriter(dataStream);

                try
                {
                    // File header
                    writer.Write(this.version);                
                    // The header is rewritten from byte 0 in the same order Create used: version,
                    // count, optional marker, sensor info, file info.
                    writer.Write(lastIndex);

                    if (this.Version >= 4)
                    {
                        if (bStoredCurvesFromDevice)
                            writer.Write("Echocurves form echocurvestorage (device)");
                        else
                            writer.Write("");
                    }

                }
                catch (Exception ex)
                {
                    Trace.WriteLine("SaveAs Exception: " + ex.Message);
                    if (dictionary != null )
                        lastError = lastError = dictionary.Text("29714");
                    else
                        lastError = "error during file saving";
                    
                    if (!wasOpen) Close();
                    return false;
                }

                // The sensor info object was captured before the possible Open and is written as
                // it was then held.
                if (!sensorInfo.Serialize(dataStream))
                {
                    if (!wasOpen) Close();
                    if (dictionary != null )
                        lastError = dictionary.Text("29714");
                    else
                        lastError = "error during file saving";
                    
                    return false;
                }
                if (!fileInfo.Serialize(dataStream))
                {
                    if (!wasOpen) Close();
                    if (dictionary != null )
                        lastError = dictionary.Text("29714");
                    else
                        lastError = "error during file saving";
                    return false;
                }                              

                // Flush pushes the rewritten header to disk before the stream may be closed.
                dataStream.Flush();
                if (!wasOpen) Close();

            }
            catch (Exception ex)
            {
                Trace.WriteLine("WriteFileHeader Error: " + ex.Message, "EchoFileV2");
                if (dictionary != null )
                    lastError = dictionary.Text("29714");
                else
                    lastError = "error during file saving";

                return false;
            }

            // The temporary backup and the reffered file we want to write get the same metadata
            //!this is only necessary to hold the data in the FileInfo, SensorInfo and echoshot. 
            if (this.filepathTemp != "" && this.filenameTemp != "")
            {
                // When a temp copy is active, the same header is also written to the named file:
                // the stream and temp names are cleared so the recursive call opens the named
                // file, then all three are restored, and so are the count, position table and
                // current data that its Open replaced with the named file's. A failed write of
                // the named file fails the call.
                var tmpDataStream = this.dataStream;
                var tmpFilePathTemp = this.filepathTemp;
                var tmpfileNameTemp = this.filenameTemp;
                var tmpLastIndex = this.lastIndex;
                var tmpNextPosition = this.nextPosition;
                var tmpPositionTable = (ArrayList)this.positionTable.Clone();
                var tmpCurrentData = this.currentData;
                var tmpCurrentIndex = this.currentIndex;
                this.dataStream = null;
                this.filepathTemp = "";
                this.filenameTemp = "";      
            
                bool bResult = this.WriteFileHeader ();
                this.filepathTemp = tmpFilePathTemp;
                this.filenameTemp = tmpfileNameTemp;
                this.dataStream = tmpDataStream;
                this.lastIndex = tmpLastIndex;
                this.nextPosition = tmpNextPosition;
                this.positionTable = tmpPositionTable;
                this.currentData = tmpCurrentData;
                this.currentIndex = tmpCurrentIndex;
                if (!bResult) return false;
                
            }
            return true;
        }

          public int Version
        {
            // Setting Version also updates SensorInfo.Version, so both headers stay at the same
            // version. Create and WriteFileHeader use this value to decide whether to write the
            // marker string.
            get { return (short)version; }
            set
            {
                version = (short)value;
                SensorInfo.Version = (short)value;
            }
        }

        public override bool IsOpened()
        {
            bool r = false;
            // True if the stream exists and can read, seek or write. A closed FileStream reports
            // false for all three.
            if (dataStream != null)
            {
                r |= dataStream.CanRead;
                r |= dataStream.CanSeek;
                r |= dataStream.CanWrite;
            }
            return r;
        }

        public override bool IsReadOnly()
        {
            // True when there is no stream, or when it can read but not write.
            bool r = true;
            if (dataStream != null)
            {
                r &= dataStream.CanRead;
                r &= !dataStream.CanWrite;
            }
            return r;
        }
    }
}
