/*
 * Reads and writes a trend file made of three parts: a first text line holding the version and the
 * header size in 8-byte units, an XML header padded with spaces to that size, and then fixed-size
 * binary records. ReadFile parses the first line and the XML menus and columns into trendData. It
 * then reopens the file as binary, aligns on the first record and reads records, retrying shifted
 * start offsets when the first record looks implausible. Files at version 0.93 or below go through
 * the semicolon text parser ReadOldFile instead. On the writing side, CreateFileHeader computes
 * the header size and keeps it in m_iHeaderLength, and AddNewData appends the records not yet
 * written and then rewrites the header at that same size, so the binary records never move;
 * CreateFileHeader therefore has to run before AddNewData or RefreshFileHeader.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// TrendFileBase implementation whose whole state is the current file (fileInfo), the parsed or
    /// collected data (trendData) and the fixed header size used while writing.
    /// </summary>
    public class DtmTrendV1 : TrendFileBase
    {
        // aktuelle unterstuetzte Datei-Version 0.98
        static int iCurrentTrendFileVersion = 98;
        // alte unterstuetzte Datei-Version 0.93
        static int iOldTrendFileVersion = 93;

        /// <summary>
        /// Set by OpenFile, SaveFileAs, CreateFileHeader and RefreshFileHeader; ReadFile returns
        /// false and AddNewData writes nothing while it is null.
        /// </summary>
        private FileInfo fileInfo = null;
        /// <summary>
        /// Filled by ReadFile, ReadOldFile or NewFile, and read by WriteHeader and AddData, which
        /// dereference it without a null check.
        /// </summary>
        private DtmTrendData trendData = null;
        /// <summary>
        /// Header size in 8-byte units, so the binary data begins at m_iHeaderLength * 8 bytes; -1
        /// means WriteHeader computes a fresh size.
        /// </summary>
        private int m_iHeaderLength;

        #region Constructors
        /// <summary>
        /// Starting at -1 makes the first WriteHeader compute the header size from the actual XML
        /// length.
        /// </summary>
        public DtmTrendV1()
        {
            // auf jeden Fall neu errechnen, wenn es metadaten für Graph gibt
            m_iHeaderLength = -1;
        }
        #endregion Constructors

        #region enhance for TRC
        public bool AddValue(XmlDocument ColInfo, double xVal, double[] yVal, int[] status)
        {
            return (true);
        }
        #endregion enhance for TRC

        #region Implement abstract methods
        /// <summary>
        /// sFileVersion comes from the file's first line (ReadFile) or is set to "0.94" by NewFile,
        /// so new files allow saving while a file read as "0.93" does not.
        /// </summary>
        public override bool AllowSaving()
        {
            // since version 0.94 is saving JobData in files allowed
            if (DtmLibrary.DtmMethodsBase.DoubleParse(sFileVersion) >= 0.94)
                return (true);

            return (false);
        }

        public override bool CloseFile()
        {
            return (false);
        }

        /// <summary>
        /// Only builds the FileInfo and neither opens the file nor checks that it exists; path,
        /// name and extension are joined without a separator, so fPath must already end in one.
        /// </summary>
        public override bool OpenFile(string fPath, string fName)
        {
            this.Filepath = fPath;
            this.Filename = fName;
            try
            {
                // The FileInfo constructor throws on an invalid path; that message goes to
                // lastError and the method returns false.
                fileInfo = new FileInfo(Filepath + Filename + DtmTrendExt);
            }
            catch (Exception e)
            {
                lastError = e.Message;
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Unlike OpenFile this joins with Path.Combine, so newFilepath needs no trailing
        /// separator.
        /// </summary>
        public override bool SaveFileAs(string newFilepath, string newFilename)
        {
            string FullFileName;

            FullFileName = Path.Combine(newFilepath, newFilename + DtmTrendExt);
            try
            {
                // The comparison is an ordinal string comparison; when the target equals the
                // current file nothing is copied and the method still returns true.
                if (fileInfo.FullName != FullFileName)
                {
                    // Overwrites an existing target; afterwards fileInfo, Filepath and Filename
                    // point to the copy, so later reads and writes go there.
                    File.Copy(fileInfo.FullName, FullFileName, true);
                    fileInfo = new FileInfo(FullFileName);
                    this.Filepath = newFilepath;
                    this.Filename = newFilename;
                }
            }
            catch (Exception e)
            {
                // Failures of the copy, including a null fileInfo when no file was assigned yet,
                // end up here as lastError with false.
                lastError = e.Message;
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// "0.94" makes AllowSaving return true; fileInfo is left as it was.
        /// </summary>
        public override void NewFile()
        {
            sFileVersion = "0.94";
            trendData = new DtmTrendData();
        }

        public override string Fileext
        {
            get
            {
                return (DtmTrendExt);
            }
        }

        public override XmlDocument GetColInfo()
        {
            return (null);
        }

        /// <summary>
        /// Returns false for no file, an old-format file, unparsable XML or a data area that is all
        /// padding; other exceptions are caught, stored in lastError, and the method still returns
        /// true.
        /// </summary>
        public override bool ReadFile()
        {
            // Header size in bytes: the second field of the first line times 8, for example 520
            // units giving 4160 bytes; it stays 0 when that field is missing.
            int iTextLength = 0;

            // keine Datei zugewiesen
            if (fileInfo == null)
                return (false);

            // versuch Datei zu öffnen, file exists?
            try
            {
                // Replaces any earlier data at once, so a read that fails later leaves a partly
                // filled or empty trendData.
                trendData = new DtmTrendData();

                string[] strings;
                string line = "";
                StreamReader reader;
                FileStream fs;
                int iCount, headerLength;
                string sXMLText, sOutString;
                char[] cData;
                int iIgnoreLower = 0;
                int iIgnoreUpper = 0;
                fs = fileInfo.OpenRead();
                reader = new StreamReader(fs);

                line = reader.ReadLine();
                // WriteHeader writes this line as the version padded to 22 characters, ';', the
                // unit count, padding to 44 characters and CRLF, so both fields need Trim.
                strings = line.Split(new char[] { ';' });

                sFileVersion = strings[0].Trim();
                string sVersion = strings[0].Trim();
                // 0.98 gives 98; rounding keeps a floating-point product lying just below a whole
                // number from truncating to one less.
                int iVersion = (int)Math.Round(DtmLibrary.DtmMethodsBase.DoubleParse(sVersion) * 100);
                trendData.deviceTrendInfo.Version = sVersion;

                // Suppresion alter File
                if (iVersion <= iOldTrendFileVersion)
                {
                    // ReadOldFile refills trendData from the text format, so GetValue still
                    // delivers data even though false is returned here.
                    ReadOldFile();
                    return (false);
                }

                if (strings.Length >= 2)
                    iTextLength = DtmLibrary.DtmMethodsBase.IntParse(strings[1].Trim()) * 8;

                // Stream position of the underlying file after the first ReadLine; the
                // StreamReader reads ahead in blocks, so this is where its buffered read stopped.
                headerLength = (int)(reader.BaseStream.Position);

                // Number of characters read as XML text next: the header size minus the position
                // reached so far.
                iIgnoreLower = (int)(iTextLength - headerLength);

                long lngthgf = fileInfo.Length;

                // Der Kopf kann nicht länger als die Datei selbst sein
                if (iIgnoreLower > lngthgf)
                    iIgnoreLower = (int)lngthgf;

                cData = new char[iIgnoreLower];
                try
                {
                    // A failing read is ignored; whatever landed in cData, possibly nothing, is
                    // still handed to the XML parser.
                    iCount = reader.ReadBlock(cData, 0, iIgnoreLower);
                }
                catch (Exception ex)
                {
                    string sMsg = ex.Message;
                }
                sXMLText = new string(cData);
                // Trim removes the space padding that WriteHeader appends after the XML.
                sXMLText = sXMLText.Trim();

                // Verarbeitung String to XML, Fehlerhaft formatierte Zeichen
                XmlDocument xmlColInside = new XmlDocument();
                // With no resolver, LoadXml resolves no external DTDs or entities.
                xmlColInside.XmlResolver = null;
                try
                {
                    xmlColInside.LoadXml(sXMLText);
                }
                catch (System.Exception ex1)
                {
                    //Sollte doch Fehlerhaft sein, versuchen wir es über String bearbeiten
                    try
                    {
                        // Fallback for text the parser rejects: each quoted attribute value is
                        // passed through FormatTextForXML and rejoined with the text between the
                        // quotes. With a="x" b="y" the pieces are up to the first quote, the
                        // formatted x, the text " b=" through the next quote, the formatted y, and
                        // the rest after the last quote. Text containing no quote reduces to an
                        // empty string, which fails to load and ends in false.
                        int istart = sXMLText.IndexOf("\"", 0);
                        int iend = sXMLText.IndexOf("\"", istart + 1);
                        string sprep = "";
                        string sOut = "";
                        string sFinal = "";//Endstring!
                        DtmUtil utilCollection = new DtmUtil();

                        sFinal = sXMLText.Substring(0, istart + 1);

                        //Suche nach Zeichen, falls vorhanden Xml Zulässig
                        while (istart >= 0 && iend >= 0)
                        {
                            sprep = sXMLText.Substring(istart + 1, iend - istart - 1);
                            sOut = utilCollection.FormatTextForXML(sprep);
                            sFinal += sOut;

                            istart = sXMLText.IndexOf("\"", iend + 1);
                            // The next quote is searched after iend, so it lies beyond it whenever
                            // one exists; otherwise the rest from the last quote to the end is
                            // appended and the loop ends.
                            if (istart > iend)
                                sFinal += sXMLText.Substring(iend, (istart - iend + 1));
                            else
                                sFinal += sXMLText.Substring(iend);

                            iend = sXMLText.IndexOf("\"", istart + 1);
                        }
                        xmlColInside.LoadXml(sFinal);

                    }
                    catch (System.Exception ex2)
                    {
                        Trace.WriteLine("Fehler beim einlesen der XmlDatei " + fileInfo.FullName + "\n" + ex2.Message, "DtmTrendV1");
                        return (false);
                    }
                }

                // Daten schon da, also einfacher
                // TrendInfos
                XmlNode kennung = xmlColInside.SelectSingleNode("VVOTREND");

                // Each root attribute read here must be present: a missing one gives a null node
                // whose Value throws into the outer handler. CheckString only turns a null value
                // into "".
                trendData.trendSensorInfo.Tag = CheckString(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("sensortag").Value); ;
                trendData.trendSensorInfo.SerialNumber = CheckString(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("snr").Value); ;
                trendData.trendSensorInfo.DeviceName = CheckString(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("geraetename").Value); ;
                trendData.trendSensorInfo.DeviceTypeNo = CheckString(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("device_type_id").Value);
                trendData.deviceTrendInfo.DtmVersion = CheckString(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("dtm_version").Value);
                // lastindex counts 8-byte units written so far, not records; the record count is
                // derived from it below.
                trendData.deviceTrendInfo.TrendAktAnzahl = DtmLibrary.DtmMethodsBase.IntParse(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("lastindex").Value);
                trendData.deviceTrendInfo.TrendStartTime = DtmLibrary.DtmMethodsBase.DoubleParse(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("basetime").Value);

                // unitTableSelection is read only from 0.96 on; older files leave it at its
                // default.
                if (iVersion >= 96)
                    trendData.trendSensorInfo.UnitTableSelection = ((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("unitTableSelection").Value;

                int menge = DtmLibrary.DtmMethodsBase.IntParse(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("lastindex").Value);
                double zeit = DtmLibrary.DtmMethodsBase.DoubleParse(((XmlNamedNodeMap)kennung.Attributes).GetNamedItem("basetime").Value);
                // basetime is an OLE Automation date, and every record stores its time as seconds
                // after it.
                DateTime dtiMinDt = DateTime.FromOADate(zeit);

                // childnodes lesen von kennungen
                XmlNode eintragle = kennung.FirstChild;

                #region Menus

                // MenuEntry keeps one parallel ArrayList per attribute; each branch below adds
                // exactly one item to each list, and to alUserVisibility only from 0.97 on, so an
                // index refers to the same entry in every list.
                XmlNode curMenu = eintragle.FirstChild;

                string sParentName = "";
                string sParentNameNr = "";

                // Counts non-parent entries, giving each one the next curve slot; after the loop
                // it equals the number of curves per record.
                int iIndexCounter = 0;

                while (curMenu != null)
                {
                    // Wenn es Childnodes hat, hat es einen Parent
                    if (curMenu.HasChildNodes)
                    {
                        string sxm = CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("text_nr").Value);
                        // checkTextNr swaps certain text numbers for others before they are
                        // stored.
                        sxm = checkTextNr(sxm);
                        int iParentPos = -1;

                        // Menü ist Eltern
                        trendData.MenuEntry.alIsParent.Add(true);

                        // gibt keine Eltern
                        iParentPos = trendData.MenuEntry.alParentPosition.Add( -1);

                        trendData.MenuEntry.alText.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("text").Value));
                        trendData.MenuEntry.alMstNr.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("mst_nr").Value));
                        trendData.MenuEntry.alTypeNr.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("typ_nr").Value));
                        trendData.MenuEntry.alTextId.Add(sxm);
                        trendData.MenuEntry.alValueId.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("id").Value));
                        trendData.MenuEntry.alStatusId.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("status_id").Value));
                        // Parents hold no data column, hence -1.
                        trendData.MenuEntry.alIndexOfCol.Add( -1);
                        if (iVersion >= 97)
                            trendData.MenuEntry.alUserVisibility.Add(CheckBool(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("user_visibility").Value, true));

                        sParentName = CheckString(sxm);
                        sParentNameNr = CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("typ_nr").Value);

                        // childnodes lesen von menu
                        XmlNode childEintrag = curMenu.FirstChild;

                        while (childEintrag != null)
                        {

                            sxm = CheckString(((XmlNamedNodeMap)childEintrag.Attributes).GetNamedItem("text_nr").Value);
                            sxm = checkTextNr(sxm);

                            // ist ein Kind des vorigen Menüeintrages
                            trendData.MenuEntry.alIsParent.Add(false);

                            trendData.MenuEntry.alParentPosition.Add(iParentPos);

                            trendData.MenuEntry.alText.Add(CheckString(((XmlNamedNodeMap)childEintrag.Attributes).GetNamedItem("text").Value));
                            trendData.MenuEntry.alMstNr.Add(CheckString(((XmlNamedNodeMap)childEintrag.Attributes).GetNamedItem("mst_nr").Value));
                            trendData.MenuEntry.alTypeNr.Add(CheckString(((XmlNamedNodeMap)childEintrag.Attributes).GetNamedItem("typ_nr").Value));
                            trendData.MenuEntry.alTextId.Add(sxm);
                            trendData.MenuEntry.alValueId.Add(CheckString(((XmlNamedNodeMap)childEintrag.Attributes).GetNamedItem("id").Value));
                            trendData.MenuEntry.alStatusId.Add(CheckString(((XmlNamedNodeMap)childEintrag.Attributes).GetNamedItem("status_id").Value));

                            // Children take consecutive curve slots: a parent followed by two
                            // children and then a leaf gives slots 0, 1 and 2.
                            trendData.MenuEntry.alIndexOfCol.Add(iIndexCounter++);
                            if (iVersion >= 97)
                                trendData.MenuEntry.alUserVisibility.Add(CheckBool(((XmlNamedNodeMap)childEintrag.Attributes).GetNamedItem("user_visibility").Value, true));

                            childEintrag = childEintrag.NextSibling;
                        } // ende while childeintrag
                    } // ende if hat childs
                    else
                    {
                        string sxm = CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("text_nr").Value);
                        sxm = checkTextNr(sxm);

                        // ist nicht Eltern
                        trendData.MenuEntry.alIsParent.Add(false);
                        trendData.MenuEntry.alParentPosition.Add( -1);

                        trendData.MenuEntry.alText.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("text").Value));
                        trendData.MenuEntry.alMstNr.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("mst_nr").Value));
                        trendData.MenuEntry.alTypeNr.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("typ_nr").Value));
                        trendData.MenuEntry.alTextId.Add(sxm);
                        trendData.MenuEntry.alValueId.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("id").Value));
                        trendData.MenuEntry.alStatusId.Add(CheckString(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("status_id").Value));

                        // Entries without children and without a parent also occupy a curve slot.
                        trendData.MenuEntry.alIndexOfCol.Add(iIndexCounter++);
                        if (iVersion >= 97)
                            trendData.MenuEntry.alUserVisibility.Add(CheckBool(((XmlNamedNodeMap)curMenu.Attributes).GetNamedItem("user_visibility").Value, true));

                    } // ende else hat kein child

                    curMenu = curMenu.NextSibling;
                } //ende while

                #endregion Menus

                int iCount1 = iIndexCounter;
                // Units per record are one time value plus a value and a status per curve, plus
                // three status integers from 0.95 on, matching AddData. With 3 curves and
                // lastindex 100 this gives 100 / 10 = 10 records.
                int iCountForEntrys = menge / (iCount1 * 2 + 1);
                if (iVersion >= 95)
                    iCountForEntrys = menge / (iCount1 * 2 + 4);

                // Init for Menu entries
                trendData.alValueName = new ArrayList(iCount1);
                trendData.alValueNameNr = new ArrayList(iCount1);
                trendData.alParentName = new ArrayList(iCount1);
                trendData.alParentNameNr = new ArrayList(iCount1);
                trendData.alValueUnits = new ArrayList(iCount1);
                trendData.alMinValue = new ArrayList(iCount1);
                trendData.alMaxValue = new ArrayList(iCount1);

                #region Columns

                // Expected to be the column element following menu in the header.
                XmlNode colInfo = eintragle.NextSibling;

                // childnodes lesen von columns
                XmlNode columnEintrag = colInfo.FirstChild;

                while (columnEintrag != null)
                {
                    // Status columns are skipped, so ColEntry holds only value columns; statuses
                    // are matched through the menu's status_id instead.
                    if (CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("col_type").Value).ToLower() == "status")
                    {
                        columnEintrag = columnEintrag.NextSibling;
                        continue;
                    }

                    // Every listed attribute is required, except unit_str, which defaults to "".
                    trendData.ColEntry.alId.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("id").Value));
                    trendData.ColEntry.alColType.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("col_type").Value));
                    trendData.ColEntry.alFbNr.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("fb_nr").Value));
                    trendData.ColEntry.alMmessGr.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("mess_gr").Value));
                    trendData.ColEntry.alVisibleUnit.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("visible_unit").Value));
                    trendData.ColEntry.alStorageUnit.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("storage_unit").Value));
                    if (((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("unit_str") != null)
                        trendData.ColEntry.alUnitString.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("unit_str").Value));
                    else
                        trendData.ColEntry.alUnitString.Add("");
                    trendData.ColEntry.alFormatDzp.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("format_dzp").Value));
                    trendData.ColEntry.alScaleMin.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("scale_min").Value));
                    trendData.ColEntry.alScaleMax.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("scale_max").Value));
                    trendData.ColEntry.alBlockNr.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("block_nr").Value));
                    trendData.ColEntry.alTypeId.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("typeid").Value));
                    trendData.ColEntry.alTypeIdNr.Add(CheckString(((XmlNamedNodeMap)columnEintrag.Attributes).GetNamedItem("typeid_nr").Value));

                    columnEintrag = columnEintrag.NextSibling;
                }

                #endregion Columns

                //Min Max Bestimmung

                for (int iI = 0; iI < trendData.MenuEntry.alValueId.Count; iI++)
                {
                    // Hauptwerte, keine Parent ein Zweig
                    int iPos = trendData.ColEntry.alId.IndexOf(trendData.MenuEntry.alValueId[iI].ToString());
                    // A menu entry with a matching value column contributes its names, the
                    // parent's text id and type number, unit, scale and format.
                    if (iPos >= 0)
                    {
                        // -1 marks a top-level entry, which gets empty parent fields.
                        int curParentPos = (int)trendData.MenuEntry.alParentPosition[iI];

                        if (curParentPos != -1)
                        {
                            trendData.alParentName.Add(trendData.MenuEntry.alTextId[curParentPos].ToString());
                            trendData.alParentNameNr.Add(trendData.MenuEntry.alTypeNr[curParentPos].ToString());
                        }
                        else
                        {
                            trendData.alParentName.Add("");
                            trendData.alParentNameNr.Add("");

                        }
                        trendData.alValueName.Add(trendData.MenuEntry.alTextId[iI].ToString());
                        trendData.alValueNameNr.Add(trendData.MenuEntry.alTypeNr[iI].ToString());

                        // alUserVisibility is only filled for 0.97 files, as on the menu side.
                        if (iVersion >= 97)
                            trendData.alUserVisibility.Add((bool)trendData.MenuEntry.alUserVisibility[iI]);

                        trendData.alValueUnits.Add(trendData.ColEntry.alStorageUnit[iPos].ToString());
                        trendData.alValueUnitStrings.Add(trendData.ColEntry.alUnitString[iPos].ToString());
                        // scale_min and scale_max become the min and max values, and format_dzp
                        // becomes the format number.
                        trendData.alMinValue.Add(DtmLibrary.DtmMethodsBase.DoubleParse(trendData.ColEntry.alScaleMin[iPos].ToString()));
                        trendData.alMaxValue.Add(DtmLibrary.DtmMethodsBase.DoubleParse(trendData.ColEntry.alScaleMax[iPos].ToString()));
                        trendData.alFormat.Add(DtmLibrary.DtmMethodsBase.IntParse(trendData.ColEntry.alFormatDzp[iPos].ToString()));
                    }
                    else
                    {
                        // Parents carry no curve and are left out of the per-curve lists.
                        if ((bool)trendData.MenuEntry.alIsParent[iI])
                            continue;

                        // StatusEinträge
                        trendData.alValueName.Add("");
                        trendData.alValueNameNr.Add("");
                        trendData.alParentName.Add("");
                        trendData.alParentNameNr.Add("");
                        trendData.alValueUnits.Add("");
                        trendData.alMinValue.Add(0.0);
                        trendData.alMaxValue.Add(100.0);
                        trendData.alFormat.Add(2);
                    }
                } // ende for (int iI=0; iI>trendData.MenuEntry.alValueId.Count ; iI++)

                // Closing the reader also closes the first FileStream; the binary pass opens a new
                // one.
                reader.Close();

                // Protecting against underflow of Filelength/ precaution for new edition
                int iHdCounter = 0;

                byte[] bDataArray = new byte[8];
                long lLength = 0;
                // Bytes per record: 8 bytes each for the time and for the 2 * n values and
                // statuses, plus 12 bytes for three Int32 from 0.95 on. With 3 curves that is 56 +
                // 12 = 68 bytes.
                int iLengthOfData = (1 + iCount1 * 2) * 8;

                // Precaution in Case parts of new Version already in file
                if (iVersion >= 95)
                    iLengthOfData = iLengthOfData + 3 * 4;

                fs = fileInfo.OpenRead();

                // UTF8 Prüfung
                BinaryReader br1 = new BinaryReader(fs);
                // A leading 0xEF is taken as the UTF-8 byte order mark (EF BB BF), which moves
                // every offset by 3; WriteHeader itself writes ASCII without a mark.
                byte flag = br1.ReadByte();
                if (flag == 0xef)      //Für UTF8, ist das auf ASCII notwendig?!
                    lLength = 3;

                // Setze BinayCursor an Position
                fs.Seek(iTextLength + lLength - 1, SeekOrigin.Begin);        //+3 UTF8!

                // Nachschauen, ob 32, 32 => Irrtümlich
                BinaryReader br = new BinaryReader(fs);
                byte[] message = br.ReadBytes(2);

                // Check ob 2 32 endet
                if (message.Length != 2 || message[0] != 32 || message[1] == 32 )
                {
                    // Check ob erste Stelle nicht gleich 32 
                    if (message[0] != 32)
                    {
                        // Rückwärts! "Ignoriere" number
                        fs.Seek(-9, SeekOrigin.Current);
                        // If the byte before the expected start is no space, the search begins 8
                        // bytes earlier.
                        lLength-=8;
                    }

                    // Vorwärts! "Ignoriere", gehe um die "Verrutschung ins Ziel"
                    int i = 0;
                    // Counts the spaces at the search position. Example: with both bytes spaces,
                    // the search starts two bytes after the probe, and i spaces put the first
                    // non-space byte at the old start plus i + 1, which the lLength update below
                    // produces.
                    byte[] okay2 = br.ReadBytes(iLengthOfData);
                    while (i < iLengthOfData && okay2[i] == 32)
                    {
                        i += 1;
                    }

                    // Setze zum letzten 32
                    lLength += i + 1;

                    // "Sollwert" falscher End-Wert
                    if (i == iLengthOfData)
                    {
                        // A whole record length of spaces means no data was found: the user is
                        // shown a message through the context when one exists, and the read fails.
                        if (context != null)
                            context.SpecificFunctionContext.FdtMessageBox(dictionary.Text("dev_sId_15", fileInfo.Name), dictionary.Text("8028"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return (false);
                    }
                }

                // Da Lesezeiger vor der Überprüfung verschoben wurde, wieder an gewünschte Position setzen
                fs.Seek(iTextLength + lLength, SeekOrigin.Begin);

                //  Datei lesen!
                try
                {
                    // Retry offset for the first record. Each failed try restarts iShift bytes
                    // before start + iLengthOfData, so with 68-byte records the tries go to start
                    // + 60, start + 52 and so on in 8-byte steps until iShift is no longer below
                    // 68.
                    int iShift = 0;
                    for (iHdCounter = 0; iHdCounter < iCountForEntrys; iHdCounter++)
                    {
                        try
                        {
                            // Check auf Laenge der Datei, ->Kann im letzten Wert passieren!
                            if (br.BaseStream.Position == br.BaseStream.Length)
                            {
                                Trace.WriteLine("Ende der Datei bei Zeile " + iHdCounter + " / " + iCountForEntrys, "DtmTrendV1");
                                break;
                            }

                            double[] d1 = new double[iCount1];
                            int[] i1 = new int[iCount1];
                            double val;
                            
                            // Lesen der Datasets
                            val = br.ReadDouble();
                            for (int iJ = 0; iJ < iCount1 * 2; iJ++)
                            {
                                try
                                {
                                    int bPos1 = -1;
                                    int bPos2 = -1;
                                    // The raw double at position iJ is taken as value id iJ + 1 or
                                    // status id iJ + 1; the matching menu entry gives the curve
                                    // slot. Doubles matching neither are read and dropped so that
                                    // the stream stays aligned.
                                    int sPos = trendData.MenuEntry.alValueId.IndexOf((iJ + 1).ToString());
                                    if (sPos >= 0)
                                        bPos1 = DtmLibrary.DtmMethodsBase.IntParse(trendData.MenuEntry.alIndexOfCol[sPos].ToString());

                                    sPos = trendData.MenuEntry.alStatusId.IndexOf((iJ + 1).ToString());
                                    if (sPos >= 0)
                                        bPos2 = DtmLibrary.DtmMethodsBase.IntParse(trendData.MenuEntry.alIndexOfCol[sPos].ToString());

                                    double val1 = br.ReadDouble();
                                    if (bPos1 >= 0)
                                        d1[bPos1] = val1;
                                    else if (bPos2 >= 0)
                                        i1[bPos2] = (int)val1;
                                }
                                catch (Exception ex)
                                {
                                    lastError = ex.Message;
                                }
                            }

                            DateTime dtiDate = new DateTime();
                            // dtiMinDt plus val seconds gives the sample time; the next step drops
                            // its milliseconds.
                            dtiDate = dtiMinDt.AddSeconds(val);

                            if (dtiDate.Millisecond != 0)
                                dtiDate = dtiDate.AddMilliseconds(-dtiDate.Millisecond);

                            if (iVersion >= 95)
                            {
                                string devst, nastat, detst;
                                // Three Int32 stored as strings, 12 bytes in all, matching the
                                // extra bytes counted in iLengthOfData.
                                devst = br.ReadInt32().ToString();
                                nastat = br.ReadInt32().ToString();
                                detst = br.ReadInt32().ToString();

                                // Prüfung auf Datenrichtigkeit
                                if (iHdCounter == 0 && iShift < iLengthOfData)
                                if (!CheckCorrect(val,  d1, i1, devst, nastat, detst))
                                {
                                    iHdCounter = -1;
                                    iShift += 8;
                                    fs.Seek(iTextLength + lLength + iLengthOfData - iShift, SeekOrigin.Begin);
                                    continue;
                                }

                                // normales Einlesen
                                trendData.AddData(dtiDate, d1, i1, devst, nastat, detst);
                            }
                            else
                            {
                                // Before 0.95 a record has no status integers, so "0" is checked
                                // and none is stored.
                                if (iHdCounter == 0 && iShift < iLengthOfData)
                                if (!CheckCorrect(val, d1, i1, "0", "0", "0"))
                                {
                                    iHdCounter = -1;
                                    iShift += 8;
                                    fs.Seek(iTextLength + lLength + iLengthOfData - iShift, SeekOrigin.Begin);
                                    continue;
                                }
                                trendData.AddData(dtiDate, d1, i1);
                            }
                        }
                        catch (Exception ex1)
                        {
                            // The message is kept; after the first record a failing record is
                            // skipped and reading goes on with the next.
                            lastError = ex1.Message;
                            // Erste Message berechtigt --> Anzahl an Daten falsch!
                            if (iHdCounter == 0 && iShift < iLengthOfData)
                            {
                                iHdCounter = -1;
                                iShift += 8;
                                fs.Seek(iTextLength + lLength + iLengthOfData - iShift, SeekOrigin.Begin);
                                continue;
                            }
                        }
                    } // ende for iHdCounter..

                }
                catch (Exception ex)
                {
                    // Datei bis zum letzen gültigen Wert einlesen!
                    lastError = ex.Message;
                }

                fs.Close();
                // Runs after all records are added so that the min and max reflect the data read.
                trendData.setMinMaxValue();

            } // ende try
            catch
            {
                // The message says opening failed, whatever the actual cause; the method still
                // returns true below.
                if (dictionary != null)
                    lastError = dictionary.Text("111", fileInfo.Name);
                else
                    lastError = "Error when opening file " + fileInfo.Name;
            }

            return (true);
        }

        /// <summary>
        /// Überprüfung auf Gültigkeit der nachfolgenden Werte
        /// </summary>
        private bool CheckCorrect(double dTimeDiff, double[] da, int[] ia, string sDeviceStatus, string sNamurStatus, string sDetailedStatus)
        {
            // Flags a record as implausible when the time or any value exceeds e^64 (about 6.2e27)
            // in magnitude, a status integer lies outside 0 to 65535, or a per-curve status lies
            // outside 0 to 65536. NaN passes every test, since comparisons with NaN are false.
            bool bCheck = false;
            bCheck |= (Math.Abs(dTimeDiff) > Math.Exp(64));

            bCheck |= DtmLibrary.DtmMethodsBase.IntParse(sDeviceStatus) < 0;
            bCheck |= DtmLibrary.DtmMethodsBase.IntParse(sNamurStatus) < 0;
            bCheck |= DtmLibrary.DtmMethodsBase.IntParse(sDetailedStatus) < 0;

            bCheck |= DtmLibrary.DtmMethodsBase.IntParse(sDeviceStatus) > UInt16.MaxValue;
            bCheck |= DtmLibrary.DtmMethodsBase.IntParse(sNamurStatus) > UInt16.MaxValue;
            bCheck |= DtmLibrary.DtmMethodsBase.IntParse(sDetailedStatus) > UInt16.MaxValue;

            foreach (int i in ia)
            {
                bCheck |= i > 65536;
                bCheck |= i < 0;
            }

            foreach (double d in da)
            {
                double d1 = (double)d;
                bCheck |= Math.Abs(d1) > Math.Exp(64);
            }

            return !bCheck;
        }

        /// <summary>
        /// Retrieve stored TrendData
        /// </summary>
        public override bool GetValue(out TrendData dtmTrendData)
        {
            // The out parameter is always assigned, with null when nothing was read or created;
            // false is returned only in that case.
            dtmTrendData = trendData;

            if (trendData == null)
                return (false);
            return (true);
        }

        #region Trend Download

        /// <summary>
        /// Truncates or creates the file and writes only the header; the size it returns is kept
        /// for later rewrites. trendData must already be filled.
        /// </summary>
        public bool CreateFileHeader()
        {
            fileInfo = new FileInfo(System.IO.Path.Combine(filepath + "\\", filename + DtmTrendExt));
            FileStream fs = fileInfo.Open(FileMode.Create, FileAccess.ReadWrite);
            // Kennung
            m_iHeaderLength = WriteHeader(fs);
            fs.Close();
            return (true);
        }

        /// <summary>
        /// Refresh verwendet die "alte", ursprünglich errechnete Länge des Kopfes
        /// </summary>
        /// <returns></returns>
        public bool RefreshFileHeader()
        {
            // OpenOrCreate keeps existing bytes, and passing the stored size makes the new header
            // fill exactly the old header area, so records after it stay in place. If
            // CreateFileHeader never ran, a fresh size is computed.
            fileInfo = new FileInfo(System.IO.Path.Combine(filepath + "\\", filename + DtmTrendExt));
            FileStream fs = fileInfo.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite);
            // Kennung
            WriteHeader(fs, m_iHeaderLength);
            fs.Close();
            return (true);
        }

        /// <summary>
        /// fileLength is read before closing because fs.Length is not available once the stream is
        /// closed.
        /// </summary>
        public bool AddNewData()
        {
            if (fileInfo != null)
            {
                FileStream fs = fileInfo.Open(FileMode.OpenOrCreate, FileAccess.Write);
                AddData(fs);
                fileLength = fs.Length;
                fs.Close();
            }
            return (true);
        }

        protected int WriteHeader(FileStream fs)
        {
            return WriteHeader(fs, -1);
        }

        /// <summary>
        /// Writes from offset 0 as ASCII, so characters equal bytes and match the byte offsets
        /// ReadFile computes. The writer is flushed but not closed, because closing it would also
        /// close fs, which AddData and the callers still use.
        /// </summary>
        protected int WriteHeader(FileStream fs, int iHeaderLength)
        {
            fs.Seek(0, SeekOrigin.Begin);
            StreamWriter fp = new StreamWriter(fs, System.Text.Encoding.ASCII);
            DtmUtil utilCollection = new DtmUtil();

            // Kennung
            string strHeaderLine = "<VVOTREND";
            strHeaderLine += " sensortag=\"" + utilCollection.FormatTextForXML(trendData.trendSensorInfo.Tag) + "\"";
            strHeaderLine += " snr=\"" + trendData.trendSensorInfo.SerialNumber + "\"";
            strHeaderLine += " geraetename=\"" + trendData.trendSensorInfo.DeviceName + "\"";
            strHeaderLine += " device_type_id=\"" + trendData.trendSensorInfo.DeviceTypeNo + "\"";
            strHeaderLine += " dtm_version=\"" + trendData.deviceTrendInfo.DtmVersion + "\"";
            strHeaderLine += " lastindex=\"" + trendData.deviceTrendInfo.TrendAktAnzahl.ToString() + "\"";
            strHeaderLine += " basetime=\"" + trendData.deviceTrendInfo.TrendStartTime.ToString() + "\"";
            strHeaderLine += " unitTableSelection=\"" + trendData.trendSensorInfo.UnitTableSelection + "\"";
            strHeaderLine += ">\r\n";

            // Menu
            strHeaderLine += "\t";
            strHeaderLine += "<menu>";
            // 1-based position of the parent menuentry currently left open, or -1; its children
            // are written inside it, and it is closed when the next top-level entry or the end of
            // the menu comes.
            int parentpos = -1;
            int iCount = trendData.MenuEntry.alParentPosition.Count;

            for (int i = 1; i <= iCount; i++)
            {
                // schliessen, wenn ein neuer Parent bzw. Kind ohne Parent kommt
                if ((int)trendData.MenuEntry.alParentPosition[i - 1] == -1 && parentpos > -1)
                {
                    strHeaderLine += "</menuentry>";
                    parentpos = -1;
                }

                // status_id is the value id plus the number of value columns, matching the status
                // column ids written below: with 3 columns, value id 2 gets status id 5. Ids of 0
                // or less leave both attributes empty.
                int iColumInfoId = DtmLibrary.DtmMethodsBase.IntParse(trendData.MenuEntry.alValueId[i - 1].ToString());
                string sColumInfoId = "";
                string sColumInfoStatusId = "";
                if (iColumInfoId > 0)
                {
                    // erste columnid des familienjuwels ;-)
                    sColumInfoId = (iColumInfoId).ToString();
                    sColumInfoStatusId = (iColumInfoId + trendData.ColEntry.alId.Count).ToString();
                }

                // open
                strHeaderLine += "<menuentry";
                strHeaderLine += " id=\"" + sColumInfoId + "\"";
                strHeaderLine += " status_id=\"" + sColumInfoStatusId + "\"";
                strHeaderLine += " text=\"" + "" + "\"";
                // For an empty list the attribute is written with an empty value rather than
                // indexing into it.
                if (trendData.MenuEntry.alTextId.Count > 0)
                    strHeaderLine += " text_nr=\"" + trendData.MenuEntry.alTextId[i - 1].ToString() + "\"";
                else
                    strHeaderLine += " text_nr=\"" + "" + "\"";

                if (trendData.MenuEntry.alMstNr.Count > 0)
                    strHeaderLine += " mst_nr=\"" + trendData.MenuEntry.alMstNr[i - 1].ToString() + "\"";
                else
                    strHeaderLine += " mst_nr=\"" + "" + "\"";

                if (trendData.MenuEntry.alTypeNr.Count > 0)
                    strHeaderLine += " typ_nr=\"" + trendData.MenuEntry.alTypeNr[i - 1].ToString() + "\"";

                // Required from 0.97 on; visible when the menu holds no visibility (older file).
                strHeaderLine += " user_visibility=\"" + (trendData.MenuEntry.alUserVisibility.Count > 0 ? trendData.MenuEntry.alUserVisibility[i - 1] : true).ToString() + "\"";

                // With an empty type list every entry is self-closed; otherwise parents stay open
                // and all other entries end in "/".
                if (trendData.MenuEntry.alTypeNr.Count > 0)     // nur spezieller Fall für defekte Datei
                {
                    if ((bool)trendData.MenuEntry.alIsParent[i - 1])
                        parentpos = i;
                    else
                        strHeaderLine += "/";
                }
                else
                    strHeaderLine += "/";

                // close
                strHeaderLine += ">";
            }

            // Closes a parent still open after the last entry so that the XML stays well formed.
            if (parentpos > -1)
                strHeaderLine += "</menuentry>";
            strHeaderLine += "</menu>";

            // Columns
            iCount = trendData.ColEntry.alId.Count;
            strHeaderLine += "<column>";
            for (int i = 1; i <= iCount; i++)
            {
                // colentry
                strHeaderLine += "<colentry";
                // Value columns are renumbered 1 to iCount in list order, whatever ids were
                // loaded, and the menu's value ids are expected to use this numbering.
                strHeaderLine += " id=\"" + i.ToString() + "\"";
                strHeaderLine += " col_type=\"" + trendData.ColEntry.alColType[i - 1].ToString() + "\"";

                // regler filter -1
                if (trendData.ColEntry.alFbNr.Count > 0)
                    strHeaderLine += " fb_nr=\"" + trendData.ColEntry.alFbNr[i - 1].ToString() + "\"";
                else
                    strHeaderLine += " fb_nr=\"" + "1" + "\"";

                strHeaderLine += " mess_gr=\"" + "" + "\"";

                // Units of 0 or less, or units that do not parse as positive, are written as "01".
                if (DtmLibrary.DtmMethodsBase.IntParse(trendData.ColEntry.alVisibleUnit[i - 1].ToString()) > 0)
                    strHeaderLine += " visible_unit=\"" + trendData.ColEntry.alVisibleUnit[i - 1].ToString() + "\"";
                else
                    strHeaderLine += " visible_unit=\"" + "01" + "\"";

                if (DtmLibrary.DtmMethodsBase.IntParse(trendData.ColEntry.alStorageUnit[i - 1].ToString()) > 0)
                    strHeaderLine += " storage_unit=\"" + trendData.ColEntry.alStorageUnit[i - 1].ToString() + "\"";
                else
                    strHeaderLine += " storage_unit=\"" + "01" + "\"";

                strHeaderLine += " unit_str=\"" + utilCollection.FormatTextForXML(trendData.ColEntry.alUnitString[i - 1].ToString()) + "\"";

                // Columns past the end of the format list get format "2".
                if (trendData.ColEntry.alFormatDzp.Count < i)
                    strHeaderLine += " format_dzp=\"" + "2" + "\"";
                else
                    strHeaderLine += " format_dzp=\"" + trendData.ColEntry.alFormatDzp[i - 1].ToString() + "\"";

                strHeaderLine += " scale_min=\"" + trendData.ColEntry.alScaleMin[i - 1].ToString() + "\"";
                strHeaderLine += " scale_max=\"" + trendData.ColEntry.alScaleMax[i - 1].ToString() + "\"";

                strHeaderLine += " block_nr=\"" + "" + "\"";
                strHeaderLine += " typeid=\"" + "" + "\"";
                strHeaderLine += " typeid_nr=\"" + "" + "\"";
                strHeaderLine += "/>";
            }

            // Status, jetzt mit anderer ID, statt einzel immer Gesamt Infos
            for (int i = 1; i <= iCount; i++)
            {
                // colentry
                strHeaderLine += "<colentry";
                strHeaderLine += " id=\"" + (i + iCount).ToString() + "\"";
                strHeaderLine += " col_type=\"" + "status" + "\"";

                // regler filter -1
                if (trendData.ColEntry.alFbNr.Count > 0)
                    strHeaderLine += " fb_nr=\"" + trendData.ColEntry.alFbNr[i - 1].ToString() + "\"";
                else
                    strHeaderLine += " fb_nr=\"" + "1" + "\"";

                strHeaderLine += " mess_gr=\"" + "" + "\"";
                strHeaderLine += " visible_unit=\"" + trendData.ColEntry.alVisibleUnit[i - 1].ToString() + "\"";
                strHeaderLine += " storage_unit=\"" + trendData.ColEntry.alStorageUnit[i - 1].ToString() + "\"";
                strHeaderLine += " unit_str=\"" + utilCollection.FormatTextForXML(trendData.ColEntry.alUnitString[i - 1].ToString()) + "\"";

                if (trendData.ColEntry.alFormatDzp.Count < i)
                    strHeaderLine += " format_dzp=\"" + "2" + "\"";
                else
                    strHeaderLine += " format_dzp=\"" + trendData.ColEntry.alFormatDzp[i - 1].ToString() + "\"";

                strHeaderLine += " scale_min=\"" + trendData.ColEntry.alScaleMin[i - 1].ToString() + "\"";
                strHeaderLine += " scale_max=\"" + trendData.ColEntry.alScaleMax[i - 1].ToString() + "\"";
                strHeaderLine += " block_nr=\"" + "" + "\"";
                strHeaderLine += " typeid=\"" + "" + "\"";
                strHeaderLine += " typeid_nr=\"" + "" + "\"";
                strHeaderLine += "/>";
            }


            strHeaderLine += "</column>";
            strHeaderLine += "</VVOTREND>";
            strHeaderLine += "\r\n";

            // With ASCII output this character count is also the byte count.
            int hLength = strHeaderLine.Length;

            //Artefaktsetzung! Extra Puffer
            if (iHeaderLength == -1)
                iHeaderLength = (hLength / 8 + 5) * 4;
            int lngth = iHeaderLength * 8;

            //Korrektur der VersionsBezeichnung (TrendV1_Klasse)
            string strVersion = string.Format("{0}.{1}", (iCurrentTrendFileVersion / 100).ToString(), (iCurrentTrendFileVersion % 100).ToString());

            // Start Header of file
            string info = strVersion.PadRight(22, ' ') + ";";
            // Länge des XML als Info speichern
            info += iHeaderLength.ToString();
            // The first line always takes 46 characters: 44 padded ones plus CRLF.
            info = info.PadRight(44, ' ');
            info += "\r\n";
            fp.Write(info);
            fp.Flush();

            // Write Xml-data
            fp.Write(strHeaderLine);
            fp.Flush();

            // Padding
            string sFiller = "";
            // Pads so that the header ends exactly at iHeaderLength * 8 bytes, the offset where
            // ReadFile expects the first record.
            sFiller = sFiller.PadRight(lngth - (info.Length + hLength), ' ');
            fp.Write(sFiller);
            fp.Flush();

            return iHeaderLength;   // Länge zurückgeben
        }

        /// <summary>
        /// Appends the records not yet in the file and then rewrites the header with the updated
        /// lastindex and basetime.
        /// </summary>
        protected void AddData(FileStream fs)
        {
            fs.Seek(0, SeekOrigin.End);
            BinaryWriter binWr = new BinaryWriter(fs);
            DateTime dtiMinDt = DateTime.FromOADate(trendData.deviceTrendInfo.TrendStartTime);
            // Units per record, the same divisor ReadFile uses for files at 0.95 or later.
            int iCount = trendData.GetCurveCount() * 2 + 1 + 3;

            // TrendAktAnzahl / iCount is the number of records already written: with 3 curves,
            // iCount is 10, so 40 units means appending starts at record 4.
            for (int i = trendData.deviceTrendInfo.TrendAktAnzahl / iCount; i < trendData.GetLength(); i++)
            {
                DateTime dt = trendData.GetXVal(i);
                // A base time before 1970, such as the OLE date 0, is replaced by the first
                // record's time; the header rewrite below then stores it.
                if (dtiMinDt < new DateTime(1970, 1, 1))
                {
                    dtiMinDt = dt;
                    trendData.deviceTrendInfo.TrendStartTime = dt.ToOADate();
                }

                // Stored as seconds after the base time, which ReadFile adds back.
                double val = (dt - dtiMinDt).TotalSeconds;
                double[] daValues = trendData.GetYVal(i);
                int[] iaValues = trendData.GetStatus(i);

                binWr.Write(val);

                // All values are written first and then all statuses as doubles; this order
                // matches ReadFile's ids 1 to n for values and n + 1 to 2n for statuses.
                for (int iK = 0; iK < daValues.Length; iK++)
                    binWr.Write((double)daValues[iK]);

                for (int iK = 0; iK < iaValues.Length; iK++)
                    binWr.Write((double)iaValues[iK]);

                // Unabhängige Werte
                binWr.Write(DtmLibrary.DtmMethodsBase.IntParse(trendData.GetDeviceStatus(i)));
                binWr.Write(DtmLibrary.DtmMethodsBase.IntParse(trendData.GetNamurStatus(i)));
                binWr.Write(DtmLibrary.DtmMethodsBase.IntParse(trendData.GetDetailedStatus(i)));

                // Write data always sequentially
                binWr.Flush();
                // Raising the count after each record keeps the start index right for the next
                // call.
                trendData.deviceTrendInfo.TrendAktAnzahl += iCount;
            }

            // Am Ende Länge des Headers in Akutalisieren und Datei schliessen
            WriteHeader(fs, m_iHeaderLength);
        }
        #endregion Trend Download

        /// <summary>
        /// Test von Supportanfragen und ggf Korrektur
        /// </summary>
        protected string checkTextNr(string sNr)
        {
            switch (sNr)
            {
                case "80":
                    sNr = "2003";
                    break;
                case "3651":
                    sNr = "3804";
                    break;
                case "4305":
                    sNr = "3502";
                    break;
                case "56":
                    sNr = "10144";
                    break;
                case "39":
                    sNr = "3741";
                    break;
                case "125":
                    sNr = "130";
                    break;
                case "184":
                    sNr = "47";
                    break;
                case "185":
                    sNr = "46";
                    break;
                case "186":
                    sNr = "48";
                    break;
            }
            return (sNr);
        }

        protected bool ReadOldFile()
        {
            int iCounter = 0;

            trendData = new DtmTrendData();
            StreamReader sr = fileInfo.OpenText();
            for (string line = sr.ReadLine(); line != null; line = sr.ReadLine())
            {
                iCounter++;
                line = line.Trim();
                string[] teile = line.Split(new char[] { ';' });
                if (teile.Length > 0)
                {
                    switch (iCounter)
                    {
                        case 1:
                            trendData.trendSensorInfo.DeviceTypeNo = teile[1].Trim();
                            trendData.trendSensorInfo.DeviceName = teile[2].Trim();
                            trendData.trendSensorInfo.SerialNumber = teile[3].Trim();
                            trendData.trendSensorInfo.Tag = teile[4].Trim();
                            break;
                        case 2:
                            // Only names and empty companion entries are built here; menu and
                            // column metadata stay empty in this format.
                            trendData.alValueName = new ArrayList(teile.Length - 3);
                            trendData.alValueNameNr = new ArrayList(teile.Length - 3);
                            trendData.alParentName = new ArrayList(teile.Length - 3);
                            trendData.alParentNameNr = new ArrayList(teile.Length - 3);
                            trendData.alValueUnits = new ArrayList(teile.Length - 3);
                            for (int i = 3; i < teile.Length; i++)
                            {
                                trendData.alValueName.Add(teile[i].Trim());
                                trendData.alValueNameNr.Add("");
                                trendData.alParentName.Add("");
                                trendData.alParentNameNr.Add("");
                                trendData.alValueUnits.Add("");
                            }
                            break;
                        case 3:
                            trendData.alMinValue = new ArrayList(teile.Length - 3);
                            for (int i = 3; i < teile.Length; i++)
                                trendData.alMinValue.Add(DtmLibrary.DtmMethodsBase.DoubleParse(teile[i].Trim()));
                            break;
                        case 4:
                            trendData.alMaxValue = new ArrayList(teile.Length - 3);
                            for (int i = 3; i < teile.Length; i++)
                                trendData.alMaxValue.Add(DtmLibrary.DtmMethodsBase.DoubleParse(teile[i].Trim()));
                            break;
                        default:
                            // Lines whose first field is not positive are skipped as data.
                            if (DtmLibrary.DtmMethodsBase.IntParse(teile[0].Trim()) > 0)
                            {
                                double[] daValues = new double[teile.Length - 3];
                                int[] iaValues = new int[teile.Length - 3];
                                DateTime dt = DateTime.FromOADate(DtmLibrary.DtmMethodsBase.DoubleParse(teile[2].Trim()));
                                for (int i = 3; i < teile.Length; i++)
                                {
                                    double d = DtmLibrary.DtmMethodsBase.DoubleParse(teile[i].Trim());
                                    daValues[i - 3] = d;
                                    iaValues[i - 3] = 0;
                                }

                                trendData.AddData(dt, daValues, iaValues);
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Maps a null attribute value to "" so that callers can call string methods on the result.
        /// </summary>
        public string CheckString(string stringVal)
        {
            if (stringVal == null)
                return ("");
            return (stringVal);
        }

        /// <summary>
        /// Returns the default for a missing value or text Boolean.Parse rejects; Boolean.Parse
        /// accepts "true" or "false" in any letter case, with surrounding whitespace.
        /// </summary>
        public bool CheckBool(string boolVal, bool bDefaultVal)
        {
            if (boolVal == null)
                return (bDefaultVal);
            try
            {
                return (Boolean.Parse(boolVal));
            }
            catch
            {
                return (bDefaultVal);
            }
        }


#endregion Implement abstract methods
    }
} // namespace
