/*
 * Reads an echo recording stored as an XML index file plus a curve data file, and exposes it as a
 * sequence of EchoShot objects. Open loads the XML, opens the data file read-only and maps each
 * 'curveheader' element to its child position. It then reads the first and last time stamps, loads
 * shot 0 and fills SensorInfo and FileInfo from root attributes. Setting CurrentIndex loads the
 * shot at that position, whose items are found through byte offsets listed in its header and read
 * from the data file. Writing is not supported: AddShot, Create and SaveAs return false.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


using System.Xml;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class EchoFileV1 : EchoFileBase
    {
        #region members

        /// <summary>
        /// Index document; its root carries the file attributes and one child element per recorded
        /// shot.
        /// </summary>
        XmlDocument dom;

        /// <summary>
        /// Time stamp from the 'datedouble' attribute of shot 0, set by Open.
        /// </summary>
        double firstDate;

        /// <summary>
        /// Time stamp of the header at lastIndex, set by Open.
        /// </summary>
        double lastDate;

        /// <summary>
        /// Zero-based index of the last shot, one less than the root's 'lastindex' attribute;
        /// Length is this plus one.
        /// </summary>
        int lastIndex;

        /// <summary>
        /// Position of currentData; changed only together with it.
        /// </summary>
        int currentIndex;

        /// <summary>
        /// Curve data file, opened read-only by Open and read by seeking to the offsets listed in
        /// each header.
        /// </summary>
        FileStream dataStream;

        EchoShot currentData;

        /// <summary>
        /// Root children by position: an entry holds the element only where the child is named
        /// 'curveheader' and is null otherwise, so shot indices are child positions.
        /// </summary>
        XmlElement[] xeIdx;

        #endregion

        public EchoFileV1()
        {
        }

        #region properties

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
            get { return lastIndex + 1; }
        }

        public override int CurrentIndex
        {
            get { return currentIndex; }
            // Clamps to 0..lastIndex, so 15 becomes 9 when lastIndex is 9. Index and data change
            // only when loading returns a shot; a missing header leaves both as they were.
            set
            {
                if (value < 0)
                    value = 0;
                if (value > lastIndex)
                    value = lastIndex;
                EchoShot tempData = loadDataFromIndex(value);
                if (tempData != null)
                {
                    currentData = tempData;
                    currentIndex = value;
                }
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

        public override bool Open()
        {
            // The index is '<filename>.xml' in filepath; the curve data uses the same base name
            // with EchoCurveExt.
            string sFilename = Path.Combine(filepath, filename + ".xml");
            dom = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched.
            dom.XmlResolver = null;
            if (!File.Exists(sFilename))
            {
                lastError = dictionary.Text("dev_sId_15", filename + ".xml");
                return false;
            }
            else
            {

                try
                {
                    dom.Load(sFilename);
                }
                catch (Exception ex)
                {
                    // A failed direct load is retried by reading the whole file as text in the
                    // system default encoding and parsing that string; if that also fails, Open
                    // reports the error and returns false.
                    Debug.WriteLine("(" + ex.Message + ")");
                    FileStream file = System.IO.File.OpenRead(sFilename);
                    StreamReader tReader = new StreamReader(file, Encoding.Default);

                    String myEchoData = tReader.ReadToEnd();

                    try
                    {
                        dom.LoadXml(myEchoData);
                    }
                    catch (Exception ex2)
                    {
                        Trace.WriteLine("Error " + ex2.Message, "EchoFileV1.Open()");
                        lastError = dictionary.Text("dev_sId_15", filename + ".xml");
                        return false;
                    }
                }

                try
                {
                    string curveExt = EchoFileBase.EchoCurveExt;
                    // Opened for reading only; the stream stays open until Close and is used by
                    // every later loadDataFromIndex call.
                    dataStream = new FileStream(Path.Combine(filepath, filename + curveExt), FileMode.Open, FileAccess.Read);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error " + ex.Message, "EchoFileV1.Open()");
                    lastError = dictionary.Text("dev_sId_15", filename + fileext);
                    return false;
                }

                // The array length equals the number of root children, so positions stay aligned
                // even when some children are not headers.
                xeIdx = new XmlElement[dom.DocumentElement.ChildNodes.Count];
                int iCount = 0;
                foreach (XmlElement xeCurve in dom.DocumentElement.ChildNodes)
                {
                    if (xeCurve.Name == "curveheader") xeIdx[iCount] = xeCurve;
                    iCount++;
                }

                // Index 0 must be a curveheader; an empty root or a different first child means
                // the file is treated as empty and Open fails.
                XmlElement xeCurveChild = GetIndexElement(0);
                if (xeCurveChild == null)
                {
                    Trace.WriteLine("empty file " + filename, "EchoFileV1.Open()");
                    lastError = dictionary.Text("dev_sId_15", filename + fileext);
                    lastIndex = 0;
                    return false;
                }

                firstDate = DtmMethodsBase.DoubleParse(xeCurveChild.GetAttribute("datedouble"));
                // Example: lastindex="10" gives lastIndex 9 and a Length of 10. The header at that
                // position must also exist; otherwise Open fails with lastIndex reset to 0.
                lastIndex = int.Parse(dom.DocumentElement.GetAttribute("lastindex")) - 1;
                xeCurveChild = GetIndexElement(lastIndex);
                if (xeCurveChild == null)
                {
                    lastError = "invalid file " + filename;
                    Trace.WriteLine("invalid file " + filename, "EchoFileV1.Open()");
                    lastError = dictionary.Text("dev_sId_15", filename + fileext);
                    lastIndex = 0;
                    return false;
                }

                lastDate = DtmMethodsBase.DoubleParse(xeCurveChild.GetAttribute("datedouble"));

                // Shot 0 is loaded with no item filter, so all slots are read; the data stream is
                // already open here, so loadDataFromIndex does not call Open again.
                currentData = loadDataFromIndex(0);
                currentIndex = 0;

                SensorInfo.DeviceName = dom.DocumentElement.GetAttribute("geraetename");
                SensorInfo.DeviceTypeNo = dom.DocumentElement.GetAttribute("device_type_id");
                SensorInfo.SerialNumber = dom.DocumentElement.GetAttribute("snr");
                SensorInfo.Tag = dom.DocumentElement.GetAttribute("sensortag");
                SensorInfo.Messgroesse = dom.DocumentElement.GetAttribute("messgroesse");
                UnitList config = new UnitList("VVO2");
                DtmMethodsBase.IntParse(SensorInfo.Messgroesse);
                // The bounds are parsed and printed in the current culture, then every ',' is
                // replaced by '.', so they are stored with a dot as the decimal separator.
                SensorInfo.Min_abgleich = DtmMethodsBase.DoubleParse(dom.DocumentElement.GetAttribute("min_abgleich")).ToString().Replace(",", ".");
                SensorInfo.Max_abgleich = DtmMethodsBase.DoubleParse(dom.DocumentElement.GetAttribute("max_abgleich")).ToString().Replace(",", ".");

                SensorInfo.Spg_offset = dom.DocumentElement.GetAttribute("spg_offset");
                // GetAttribute returns an empty string for a missing attribute, so an absent
                // offset falls back to 2/3, formatted in the current culture.
                if (SensorInfo.Spg_offset == "")
                    SensorInfo.Spg_offset = (2.0 / 3.0).ToString();

                FileInfo.Comment = dom.DocumentElement.GetAttribute("comment");
                FileInfo.DateStr = dom.DocumentElement.GetAttribute("filedate");
                // Without a device type id, one is derived from the type, bus type and measuring
                // principle attributes, with a missing bus type counted as "0".
                if (SensorInfo.DeviceTypeNo == "")
                {
                    String Typ = dom.DocumentElement.GetAttribute("geraetetyp");
                    String Messprinzip = dom.DocumentElement.GetAttribute("messprinzip");
                    String Bustyp = dom.DocumentElement.GetAttribute("bustyp");
                    if (Bustyp == "") Bustyp = "0";

                    ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(Typ, Bustyp, Messprinzip);
                    SensorInfo.DeviceTypeNo = subDevId.SubId;
                }
            }
            return true; //it loaded
        }

        /// <summary>
        /// Only the data stream is released; the loaded XML stays in memory. IsOpened then reports
        /// false, so the next load reopens the file.
        /// </summary>
        public override void Close()
        {
            if (dataStream != null)
                dataStream.Close();
        }


        public override bool AddShot(EchoShot shot)
        {
            return false;
        }

        public override bool Create()
        {
            return false;
        }

        /// <summary>
        /// Returns an XmlElement with the supplied index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private XmlElement GetIndexElement(int index)
        {
            // Indices past the end give null, which callers treat as no such shot.
            if (index >= xeIdx.Length) return null;
            return xeIdx[index];
        }

        /// <summary>
        /// Builds one shot: an empty item list loads every slot, otherwise only the listed
        /// EchoShotItems. The header's 'curvenindex' attribute holds a ';'-separated list of
        /// 1-based byte offsets into the data file, and blank or zero entries mean the item is
        /// absent. Any exception stops reading, and the shot is returned with the items filled so
        /// far.
        /// </summary>
        protected override EchoShot loadDataFromIndex(int index, params EchoShot.EchoShotItems[] esiToLoad)
        {
            ArrayList esi = new ArrayList();
            esi.AddRange(esiToLoad);
            EchoShot shot = new EchoShot();
            try
            {
                // Reopens after Close; Open also resets currentIndex and currentData to shot 0.
                if (!IsOpened()) Open();

                String version = dom.DocumentElement.GetAttribute("version");

                XmlElement curveHeader = GetIndexElement(index);
                if (curveHeader == null)
                    return null; // this can happen if no curves are included

                shot.DateValue = DtmMethodsBase.DoubleParse(curveHeader.GetAttribute("datedouble"));
                shot.Index = index;

                // Position i in this list belongs to EchoShotItems value i; a list shorter than 37
                // entries leaves the remaining slots empty.
                string[] curvenIndex = curveHeader.GetAttribute("curvenindex").Split(';');

                // iterate while different items are there...
                for (int i = 0; i < 37; i++)
                {
                    if (esi.Count == 0 || esi.Contains((EchoShot.EchoShotItems)i))
                    {
                        if (i < curvenIndex.Length)
                        {
                            // Example: entry "101" gives offset 100, while an entry of "0" gives
                            // -1 and is skipped like a blank one.
                            int iCurveIndex = curvenIndex[i].Trim().Length == 0 ? -1 : int.Parse(curvenIndex[i]) - 1;
                            if (iCurveIndex >= 0)
                            {
                                EchoShotItem item = new EchoShotItem((EchoShot.EchoShotItems)i);

                                byte[] buffer = new byte[5];
                                string Curvelength = "";

                                // Each record starts with a 5-character length that counts those 5
                                // characters too, followed by the payload.
                                dataStream.Seek((long)iCurveIndex, SeekOrigin.Begin);

                                dataStream.Read(buffer, 0, 5);
                                for (int j = 0; j < 5; j++)
                                {
                                    char c = (char)buffer[j];
                                    Curvelength = Curvelength + c.ToString();
                                }

                                // Example: a prefix reading 00012 leaves 7 payload bytes. Payloads
                                // shorter than 2 bytes are skipped, and the slot stays unfilled.
                                int bufferCurveLength = DtmMethodsBase.IntParse(Curvelength) - 5;

                                if (bufferCurveLength >= 2)
                                {
                                    buffer = new byte[bufferCurveLength];

                                    char[] CurveBuffer = new char[bufferCurveLength];
                                    dataStream.Read(buffer, 0, bufferCurveLength);

                                    StringBuilder sBuilder = new StringBuilder(bufferCurveLength);
                                    // Each byte becomes the char with the same code; no text
                                    // decoding takes place.
                                    for (int j = 0; j < bufferCurveLength; j++)
                                        CurveBuffer[j] = (char)buffer[j];

                                    // The first payload byte is dropped, and the remaining bytes
                                    // form the item's serialized text (6 characters in the example
                                    // above).
                                    sBuilder.Append(CurveBuffer, 1, bufferCurveLength - 1);
                                    item.SerializedData = sBuilder.ToString();

                                    // Parsed for every item, though only the five curve items
                                    // below use the result.
                                    EchoKurveData kurveData = new EchoKurveData(item.SerializedData, 1);
                                    // For version 0.91 files, the five curve items get Abtastrate
                                    // divided by 100000 and BereichseingrenzungEnd divided by 1000
                                    // before being re-serialized, with commas in the output
                                    // replaced by dots.
                                    if (version == "0.91")
                                    {
                                        switch ((EchoShot.EchoShotItems)i)
                                        {
                                            case EchoShot.EchoShotItems.Echokurve:
                                            case EchoShot.EchoShotItems.Rohwertkurve:
                                            case EchoShot.EchoShotItems.Stoerechokurve:
                                            case EchoShot.EchoShotItems.log_Echokurve:
                                            case EchoShot.EchoShotItems.B_Leerprofil:
                                                kurveData.Abtastrate = kurveData.Abtastrate / 100000;
                                                kurveData.BereichseingrenzungEnd = kurveData.BereichseingrenzungEnd / 1000;
                                                item.SerializedData = kurveData.Serialize().Replace(",", ".");
                                                break;
                                        }
                                    }

                                    // correct curve type
                                    switch ((EchoShot.EchoShotItems)i)
                                    {
                                        // The curve type inside each curve is forced to match its
                                        // slot, and B_Leerprofil gets stoerecho like
                                        // Stoerechokurve. The text is rewritten only when the type
                                        // changed, and then it also carries any 0.91 rescaling.
                                        case EchoShot.EchoShotItems.Echokurve:
                                            if (kurveData.CurveType != EchoKurveData.CurveTypes.echokurve)
                                            {
                                                kurveData.CurveType = EchoKurveData.CurveTypes.echokurve;
                                                item.SerializedData = kurveData.Serialize().Replace(",", ".");
                                            }
                                            break;
                                        case EchoShot.EchoShotItems.Rohwertkurve:
                                            if (kurveData.CurveType != EchoKurveData.CurveTypes.rohwerte)
                                            {
                                                kurveData.CurveType = EchoKurveData.CurveTypes.rohwerte;
                                                item.SerializedData = kurveData.Serialize().Replace(",", ".");
                                            }
                                            break;
                                        case EchoShot.EchoShotItems.Stoerechokurve:
                                            if (kurveData.CurveType != EchoKurveData.CurveTypes.stoerecho)
                                            {
                                                kurveData.CurveType = EchoKurveData.CurveTypes.stoerecho;
                                                item.SerializedData = kurveData.Serialize().Replace(",", ".");
                                            }
                                            break;
                                        case EchoShot.EchoShotItems.log_Echokurve:
                                            if (kurveData.CurveType != EchoKurveData.CurveTypes.logechokurve)
                                            {
                                                kurveData.CurveType = EchoKurveData.CurveTypes.logechokurve;
                                                item.SerializedData = kurveData.Serialize().Replace(",", ".");
                                            }
                                            break;
                                        case EchoShot.EchoShotItems.B_Leerprofil:
                                            if (kurveData.CurveType != EchoKurveData.CurveTypes.stoerecho)
                                            {
                                                kurveData.CurveType = EchoKurveData.CurveTypes.stoerecho;
                                                item.SerializedData = kurveData.Serialize().Replace(",", ".");
                                            }
                                            break;
                                        case EchoShot.EchoShotItems.Dist_Status:
                                        case EchoShot.EchoShotItems.Dist_Status_2:
                                            // Status text "3" becomes "0", and any other value
                                            // becomes "1".
                                            if (item.SerializedData == "3")
                                                item.SerializedData = "0";
                                            else
                                                item.SerializedData = "1";
                                            break;
                                        case EchoShot.EchoShotItems.AufzeichnungsRaster:
                                            // The stored value is discarded and replaced by "1".
                                            item.SerializedData = "1";
                                            break;
                                        // These items keep the payload text as read.
                                        case EchoShot.EchoShotItems.Echos:
                                            break;
                                        case EchoShot.EchoShotItems.Stoerechos:
                                            break;
                                        case EchoShot.EchoShotItems.Distanz:
                                            break;
                                        case EchoShot.EchoShotItems.Echos_vermessen_id:
                                            break;
                                        case EchoShot.EchoShotItems.Distanz_2:
                                            break;
                                    }
                                    // The item is stored only when the payload had at least 2
                                    // bytes; other slots keep what the new EchoShot holds.
                                    shot.Items[i] = item;

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                String tempStr = e.Message;
            }

            return shot;
        }

        public override bool SaveAs(string sFilename)
        {
            Trace.WriteLine("Dateim im EchoFileV1-Format können nicht gespeichert werden!");
            return false;
        }

        public override bool IsOpened()
        {
            // True if the stream supports any of read, seek or write; a closed FileStream reports
            // false for all three.
            bool ok = false;
            ok |= dataStream.CanRead;
            ok |= dataStream.CanSeek;
            ok |= dataStream.CanWrite;
            return ok;
        }
    }


} //end namespace ZALVAREN.EddDtmSuite.Runtime
