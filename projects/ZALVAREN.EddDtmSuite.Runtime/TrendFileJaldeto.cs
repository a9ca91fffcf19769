/*
 * Writes and reads a semicolon-separated trend text file, and holds the samples in the TrendData
 * list container. The file has a [BASICS] header block, one [COL_nn] block per curve, and a
 * [VALUES] block with one line per sample. SetValue builds the three blocks as strings through
 * Basics, Columns and Values and writes them in that order to fileInfo. ReadFile walks the file
 * line by line, switches section on each bracketed header, and hands data lines to ReadBasics,
 * ReadColValues or ReadValues. Column attributes are gathered in local lists and copied into
 * trendData when [VALUES] is reached, so column blocks must come before the values block; each
 * parsed row then goes through TrendData.AddData into parallel per-point lists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Trend file in the P3 layout. The trendData field is shared: ReadFile creates it, the Read
    /// helpers append to it, and GetValue hands it out.
    /// </summary>
    public class DeviceTrendP3 : DeviceTrendV1
    {
        /// <summary>
        /// Which block the reader is in. NONE makes ReadFile ignore data lines until a known header
        /// appears.
        /// </summary>
        private enum Section
        {
            NONE,
            BASICS,
            COLUMNS,
            VALUES
        }

        /// <summary>
        /// Per-curve attributes written to one [COL_nn] block by Columns. Format defaults to 3, the
        /// same fallback ReadFile and GetFormat use when no format is known.
        /// </summary>
        public class ColumnInfo
        {
            public string NameId = "";

            public string Unit = "";

            public string UnitString = "";

            public double Min = 0.0;

            public double Max = 0.0;

            public int Format = 3;
        }

        /// <summary>
        /// Maps each [BASICS] key to a case number for ReadBasics. It is built on first use and,
        /// being static, shared by all instances. Keys match exactly, case included, against the
        /// text before the first semicolon.
        /// </summary>
        private static Hashtable basicsKeys = null;

        /// <summary>
        /// Writer for the file produced by SetValue; it is opened and closed within that method.
        /// </summary>
        private StreamWriter Tex = null;

        /// <summary>
        /// Null until SetValue or ReadFile runs; both replace it with a new instance.
        /// </summary>
        private DeviceTrendDataP3 trendData = null;

        public override string Fileext => Runtime.TrendFileBase.DeviceTrendP3Ext;

        /// <summary>
        /// Writes one trend to fileInfo. yVal and status are indexed [curve, sample]; xVal and the
        /// three per-sample status arrays are indexed by sample. On any exception the message goes
        /// to lastError, CloseFile runs and false is returned.
        /// </summary>
        public bool SetValue(ulong[] xVal, float[,] yVal, int[,] status, int[] deviceStatus, int[] namurStatus, int[] devErrorStatus, ColumnInfo[] cols, DeviceTrendInfo deviceTrendInfo, TrendSensorInfo trendSensorInfo)
        {
            // Starts an empty trendData; nothing from the arrays passed in is added to it here,
            // they only go into the file.
            trendData = new DeviceTrendDataP3();
            try
            {
                // FileInfo.CreateText creates the file or overwrites an existing one.
                Tex = fileInfo.CreateText();
                // The order BASICS, columns, VALUES matters: ReadFile builds the curve lists when
                // it meets [VALUES], from the columns already read.
                Tex.Write(Basics(deviceTrendInfo, trendSensorInfo));
                Tex.Write(Columns(cols));
                Tex.Write(Values(xVal, yVal, status, deviceStatus, namurStatus, devErrorStatus, deviceTrendInfo, trendSensorInfo));
                Tex.Close();
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                CloseFile();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the [BASICS] block as "KEY; value" lines ending with a blank line. Doubles pass
        /// through Replace(",", ".") so a culture with a decimal comma still writes a point.
        /// </summary>
        private string Basics(DeviceTrendInfo deviceTrendInfo, TrendSensorInfo trendSensorInfo)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("[BASICS]\r\n");
            // ReadBasics stores the text after the semicolon as is, so the version reads back as "
            // 0.99" with its leading blank.
            stringBuilder.Append("VERSION; 0.99\r\n");
            stringBuilder.Append("DEVICE_TYPE_ID; " + trendSensorInfo.DeviceTypeNo + "\r\n");
            stringBuilder.Append("DEVICE_NAME; " + trendSensorInfo.DeviceName + "\r\n");
            stringBuilder.Append("SNR; " + trendSensorInfo.SerialNumber + "\r\n");
            stringBuilder.Append("TAG; " + trendSensorInfo.Tag + "\r\n");
            stringBuilder.Append("DTM_VERSION; " + deviceTrendInfo.DtmVersion + "\r\n");
            stringBuilder.Append("TRIGGER_VALUE; " + deviceTrendInfo.TrendTriggerValue.ToString() + "\r\n");
            stringBuilder.Append("TRIGGER_TEXT; " + deviceTrendInfo.TrendTriggerTextId.ToString() + "\r\n");
            stringBuilder.Append("TIME_MODE; " + deviceTrendInfo.TrendOptionModus.ToString() + "\r\n");
            stringBuilder.Append("UPDATE_TIMEBASE; " + deviceTrendInfo.TrendMerkmalRaster.ToString().Replace(",", ".") + "\r\n");
            stringBuilder.Append("DIFFERENCE; " + deviceTrendInfo.TrendMerkmalDifferenz.ToString().Replace(",", ".") + "\r\n");
            stringBuilder.Append("TEMPERATURE; " + deviceTrendInfo.TrendOptionTemp.ToString() + "\r\n");
            // START and STOP carry three values each. Option 1, characteristic 2 and value 3.5
            // give "START; 1; 2; 3.5", which splits into the exactly four parts that ReadBasics
            // requires.
            stringBuilder.Append("START; " + deviceTrendInfo.TrendOptionStart.ToString() + "; " + deviceTrendInfo.TrendMerkmalStart.ToString() + "; " + deviceTrendInfo.TrendMerkmalStartVal.ToString().Replace(",", ".") + "\r\n");
            stringBuilder.Append("STOP; " + deviceTrendInfo.TrendOptionStop.ToString() + "; " + deviceTrendInfo.TrendMerkmalStop.ToString() + "; " + deviceTrendInfo.TrendMerkmalStopVal.ToString().Replace(",", ".") + "\r\n");
            stringBuilder.Append("STOP_AUTO; " + deviceTrendInfo.TrendOptionStopAuto.ToString() + "\r\n");
            // ReadValues treats this number as an OLE Automation date and adds each row's first
            // field to it as milliseconds.
            stringBuilder.Append("START_TIME; " + deviceTrendInfo.TrendStartTime.ToString().Replace(",", ".") + "\r\n");
            stringBuilder.Append("NUMBER_PTS; " + deviceTrendInfo.TrendAktAnzahl.ToString() + "\r\n");
            stringBuilder.Append("UNIT; " + deviceTrendInfo.TrendMerkmalMeh.ToString() + "\r\n");
            stringBuilder.Append("MEASURED_VALUES; " + deviceTrendInfo.TrendMesswertAuswahl.ToString() + "\r\n");
            stringBuilder.Append("MEASURED_VALUES; " + deviceTrendInfo.TrendMesswertAuswahl.ToString() + "\r\n");
            stringBuilder.Append("\r\n");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds the [VALUES] block. Each row is "x; deviceStatus; namurStatus" followed by
        /// "value; status" for every curve, so curve j sits in fields 3+2j and 4+2j (0-based).
        /// </summary>
        private static string Values(ulong[] xVal, float[,] yVal, int[,] status, int[] deviceStatus, int[] namurStatus, int[] devErrorStatus, DeviceTrendInfo deviceTrendInfo, TrendSensorInfo trendSensorInfo)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("[VALUES]\r\n");
            // The row count is TrendAktAnzahl capped by xVal's length, yVal's sample dimension and
            // status.Length, which counts every element of the 2-D array. Example: 500 points, 400
            // x values, yVal 3x450, status 3x450 (1350 elements) gives 400 rows.
            int count = deviceTrendInfo.TrendAktAnzahl;
            if (count >= xVal.Length)
            {
                count = xVal.Length;
            }

            if (count >= yVal.GetLength(1))
            {
                count = yVal.GetLength(1);
            }

            if (count >= status.Length)
            {
                count = status.Length;
            }

            for (int i = 0; i < count; i++)
            {
                // A set bit 8 in the sample's error word adds 4096 (0x1000, the value of
                // TrendData.Status.SPG_UNTERBRECHUNG) to every curve status in that row. Example:
                // status 2 with devErrorStatus 9 is written as 2 | 4096 = 4098.
                int errorFlag = 0;
                if ((devErrorStatus[i] & 8) == 8)
                {
                    errorFlag = 4096;
                }

                // Written as a whole number; ReadValues reads it back as milliseconds after
                // TrendStartTime.
                stringBuilder.Append(xVal[i].ToString());
                stringBuilder.Append("; ");
                stringBuilder.Append(deviceStatus[i].ToString());
                stringBuilder.Append("; ");
                stringBuilder.Append(namurStatus[i].ToString());
                // One value/status pair per curve, in curve order. ReadValues finds curve n of
                // [COL_0n] at fields 2n+1 and 2n+2, which matches field 3+2j for j = n-1.
                for (int j = 0; j < yVal.GetLength(0); j++)
                {
                    stringBuilder.Append("; ");
                    // Replaces a decimal comma with a point so that both writer and reader use the
                    // same separator whatever the culture.
                    stringBuilder.Append(yVal[j, i].ToString().Replace(",", "."));
                    stringBuilder.Append("; ");
                    stringBuilder.Append((status[j, i] | errorFlag).ToString());
                }

                stringBuilder.Append("\r\n");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes one block per entry of cols, numbered from 1 with at least two digits: [COL_01],
        /// [COL_02], and so on. ReadFile turns that number into the column number that locates the
        /// curve's fields in each value row. Index 100 gives "100", which ReadFile still reads
        /// because it splits on ']'.
        /// </summary>
        private string Columns(ColumnInfo[] cols)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < cols.Length; i++)
            {
                stringBuilder.Append("[COL_");
                stringBuilder.Append((i + 1).ToString("00"));
                stringBuilder.Append("]");
                stringBuilder.Append("\r\n");
                stringBuilder.Append("TEXT_NR; ");
                stringBuilder.Append(cols[i].NameId);
                stringBuilder.Append("\r\n");
                stringBuilder.Append("UNIT; ");
                // A unit of "0" is written as an empty value.
                stringBuilder.Append((cols[i].Unit == "0") ? "" : cols[i].Unit);
                stringBuilder.Append("\r\n");
                stringBuilder.Append("UNIT_STRING; ");
                stringBuilder.Append((cols[i].UnitString == "0") ? "" : cols[i].UnitString);
                stringBuilder.Append("\r\n");
                stringBuilder.Append("MIN; ");
                stringBuilder.Append(cols[i].Min.ToString().Replace(",", "."));
                stringBuilder.Append("\r\n");
                stringBuilder.Append("MAX; ");
                stringBuilder.Append(cols[i].Max.ToString().Replace(",", "."));
                stringBuilder.Append("\r\n");
                stringBuilder.Append("FORMAT; ");
                stringBuilder.Append(cols[i].Format.ToString().Replace(",", "."));
                stringBuilder.Append("\r\n");
                stringBuilder.Append("\r\n");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the current trendData reference itself. The result is false only before SetValue
        /// or ReadFile has run.
        /// </summary>
        public override bool GetValue(out TrendData devTrendData)
        {
            devTrendData = trendData;
            return trendData != null;
        }

        /// <summary>
        /// Parses fileInfo into a new trendData. Bracketed lines switch the section: [COL_nn] also
        /// sets the current column number, [VALUES] turns the gathered column lists into per-curve
        /// lists, and any other bracketed line makes later data lines ignored. Returns false if
        /// anything in the loop throws, and true otherwise.
        /// </summary>
        public override bool ReadFile()
        {
            trendData = new DeviceTrendDataP3();
            // Overwritten at [VALUES] from TrendStartTime and by every parsed row.
            DateTime dateTime = new DateTime(1970, 1, 1);
            // Counts value rows with at least two fields. ReadValues advances it, and the loop
            // uses it to pace DoEvents.
            int position = 0;
            int colNr = 0;
            // Raw column attribute texts in order of appearance, one list per key. alColNumbers
            // gets one column number per column (see ReadColValues).
            ArrayList alColValueName = new ArrayList();
            ArrayList alColValueUnits = new ArrayList();
            ArrayList alColUnitStrings = new ArrayList();
            ArrayList alColMinValue = new ArrayList();
            ArrayList alColMaxValue = new ArrayList();
            ArrayList alColFormat = new ArrayList();
            ArrayList alColNumbers = new ArrayList();
            int typ = 0;
            FileStream stream = fileInfo.OpenRead();
            StreamReader streamReader = new StreamReader(stream);
            Section section = Section.NONE;
            try
            {
                for (string line = streamReader.ReadLine(); line != null; line = streamReader.ReadLine())
                {
                    if (line.StartsWith("[BASICS]"))
                    {
                        section = Section.BASICS;
                    }
                    else if (line.StartsWith("[COL_"))
                    {
                        section = Section.COLUMNS;
                        // Example: "[COL_03]" becomes "03]" and splits into "03" and "", and
                        // IntParse turns parts[0] into the column number.
                        string colText = line.Replace("[COL_", "");
                        string[] parts = colText.Split(']');
                        colNr = DtmLibrary.DtmMethodsBase.IntParse(parts[0]);
                    }
                    else if (line.StartsWith("[VALUES]"))
                    {
                        section = Section.VALUES;
                        // 1 when TIME_MODE read in [BASICS] was 0, otherwise 2. This depends on
                        // [BASICS] coming before [VALUES].
                        typ = ((trendData.deviceTrendInfo.TrendOptionModus != 0) ? 2 : 1);
                        // The per-curve lists are replaced with new ones, so only columns read
                        // before this header become curves.
                        trendData.alValueName = new ArrayList();
                        trendData.alValueNameNr = new ArrayList();
                        trendData.alParentName = new ArrayList();
                        trendData.alParentNameNr = new ArrayList();
                        trendData.alValueUnits = new ArrayList();
                        trendData.alValueUnitStrings = new ArrayList();
                        trendData.alMinValue = new ArrayList();
                        trendData.alMaxValue = new ArrayList();
                        // The base time for rows, taken as an OLE Automation date.
                        dateTime = DateTime.FromOADate(trendData.deviceTrendInfo.TrendStartTime);
                        // The curve count comes from alColNumbers. A column missing a key falls
                        // back to "" for text and 0.0 for min and max.
                        for (int i = 0; i < alColNumbers.Count; i++)
                        {
                            // Trimming removes the blank the writer puts after each semicolon.
                            trendData.alValueName.Add((alColValueName.Count > i) ? ((string)alColValueName[i]).Trim() : "");
                            trendData.alValueNameNr.Add("");
                            trendData.alParentName.Add("");
                            trendData.alParentNameNr.Add("");
                            trendData.alValueUnits.Add((alColValueUnits.Count > i) ? ((string)alColValueUnits[i]).Trim() : "");
                            trendData.alValueUnitStrings.Add((alColUnitStrings.Count > i) ? ((string)alColUnitStrings[i]).Trim() : "");
                            trendData.alMinValue.Add((alColMinValue.Count <= i) ? 0.0 : DtmLibrary.DtmMethodsBase.DoubleParse((string)alColMinValue[i]));
                            trendData.alMaxValue.Add((alColMaxValue.Count <= i) ? 0.0 : DtmLibrary.DtmMethodsBase.DoubleParse((string)alColMaxValue[i]));
                            // Formats are used only when there are as many FORMAT lines as
                            // columns; otherwise every curve gets 3. Example: three columns with
                            // two FORMAT lines give 3, 3, 3.
                            if (alColFormat.Count == alColNumbers.Count)
                            {
                                trendData.alFormat.Add(DtmLibrary.DtmMethodsBase.IntParse((string)alColFormat[i]));
                            }
                            else
                            {
                                trendData.alFormat.Add(3);
                            }
                        }
                    }
                    else if (line.StartsWith("["))
                    {
                        // Any other bracketed header ends the current block, so its data lines are
                        // skipped.
                        section = Section.NONE;
                    }
                    else
                    {
                        switch (section)
                        {
                            case Section.BASICS:
                                ReadBasics(line);
                                break;
                            case Section.VALUES:
                                ReadValues(line, typ, ref position, ref dateTime, alColNumbers);
                                break;
                            case Section.COLUMNS:
                                ReadColValues(line, colNr, ref alColValueName, ref alColValueUnits, ref alColUnitStrings, ref alColMinValue, ref alColMaxValue, ref alColFormat, ref alColNumbers);
                                break;
                        }
                    }

                    // Whenever the row counter ends in 99 (99, 199, and so on), pending window
                    // messages are processed so a long read keeps the UI responsive.
                    if (position % 100 == 99)
                    {
                        Application.DoEvents();
                    }
                }

                // The per-curve min and max already hold the file's MIN and MAX; this widens them
                // by the sample values. Example: MIN 0 and a smallest sample of -2 give a min of
                // -2.
                trendData.setMinMaxValue();
            }
            catch (Exception)
            {
                return false;
            }
            // Closing the reader also closes the FileStream it wraps.
            streamReader.Close();
            return true;
        }

        /// <summary>
        /// Handles one [BASICS] line. It looks up the text before the first semicolon and stores
        /// parts[1], or parts 1 to 3 for START and STOP, in trendData's info objects. Unknown keys
        /// and lines without a semicolon are ignored. Text fields keep the blank that follows the
        /// semicolon.
        /// </summary>
        private bool ReadBasics(string sLine)
        {
            if (basicsKeys == null)
            {
                // Room for the 19 keys, with load factor 0.5.
                Hashtable hashtable = new Hashtable(38, 0.5f);
                hashtable.Add("VERSION", 0);
                hashtable.Add("DEVICE_TYPE_ID", 1);
                hashtable.Add("DEVICE_NAME", 2);
                hashtable.Add("SNR", 3);
                hashtable.Add("TAG", 4);
                hashtable.Add("DTM_VERSION", 5);
                hashtable.Add("TRIGGER_TEXT", 6);
                hashtable.Add("TRIGGER_VALUE", 7);
                hashtable.Add("TIME_MODE", 8);
                hashtable.Add("UPDATE_TIMEBASE", 9);
                hashtable.Add("DIFFERENCE", 10);
                hashtable.Add("TEMPERATURE", 11);
                hashtable.Add("START", 12);
                hashtable.Add("STOP", 13);
                hashtable.Add("STOP_AUTO", 14);
                hashtable.Add("START_TIME", 15);
                hashtable.Add("NUMBER_PTS", 16);
                hashtable.Add("UNIT", 17);
                hashtable.Add("MEASURED_VALUES", 18);
                basicsKeys = hashtable;
            }

            DeviceTrendInfo deviceTrendInfo = trendData.deviceTrendInfo;
            TrendSensorInfo trendSensorInfo = trendData.trendSensorInfo;
            string[] parts = sLine.Split(';');
            if (parts.Length >= 2)
            {
                string key = parts[0];
                // The Hashtable indexer gives null for a missing key instead of throwing, which
                // the null test relies on.
                object keyNumber = basicsKeys[key];
                if (keyNumber != null)
                {
                    switch ((int)keyNumber)
                    {
                        case 0:
                            deviceTrendInfo.Version = parts[1];
                            break;
                        case 18:
                            deviceTrendInfo.TrendMesswertAuswahl = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                            break;
                        case 17:
                            deviceTrendInfo.TrendMerkmalMeh = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                            break;
                        case 16:
                            deviceTrendInfo.TrendAktAnzahl = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                            break;
                        case 15:
                            deviceTrendInfo.TrendStartTime = DtmLibrary.DtmMethodsBase.DoubleParse(parts[1]);
                            break;
                        case 14:
                            deviceTrendInfo.TrendOptionStopAuto = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                            break;
                        case 13:
                            // STOP is taken only when the line has exactly four parts; any other
                            // count leaves the earlier values.
                            if (parts.Length == 4)
                            {
                                deviceTrendInfo.TrendOptionStop = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                                deviceTrendInfo.TrendMerkmalStop = DtmLibrary.DtmMethodsBase.IntParse(parts[2]);
                                deviceTrendInfo.TrendMerkmalStopVal = DtmLibrary.DtmMethodsBase.DoubleParse(parts[3]);
                            }

                            break;
                        case 12:
                            // START follows the same four-part rule as STOP.
                            if (parts.Length == 4)
                            {
                                deviceTrendInfo.TrendOptionStart = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                                deviceTrendInfo.TrendMerkmalStart = DtmLibrary.DtmMethodsBase.IntParse(parts[2]);
                                deviceTrendInfo.TrendMerkmalStartVal = DtmLibrary.DtmMethodsBase.DoubleParse(parts[3]);
                            }

                            break;
                        case 11:
                            deviceTrendInfo.TrendOptionTemp = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                            break;
                        case 10:
                            deviceTrendInfo.TrendMerkmalDifferenz = DtmLibrary.DtmMethodsBase.DoubleParse(parts[1]);
                            break;
                        case 9:
                            deviceTrendInfo.TrendMerkmalRaster = DtmLibrary.DtmMethodsBase.DoubleParse(parts[1]);
                            break;
                        case 8:
                            deviceTrendInfo.TrendOptionModus = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                            break;
                        case 7:
                            deviceTrendInfo.TrendTriggerValue = DtmLibrary.DtmMethodsBase.IntParse(parts[1]);
                            break;
                        case 6:
                            deviceTrendInfo.TrendTriggerTextId = parts[1];
                            break;
                        case 5:
                            deviceTrendInfo.DtmVersion = parts[1];
                            break;
                        case 4:
                            trendSensorInfo.Tag = parts[1];
                            break;
                        case 3:
                            trendSensorInfo.SerialNumber = parts[1];
                            break;
                        case 2:
                            trendSensorInfo.DeviceName = parts[1];
                            break;
                        case 1:
                            trendSensorInfo.DeviceTypeNo = parts[1];
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Appends the raw text after the semicolon of one column key line to the list for that
        /// key. Values are kept by order of appearance, not by column number. alColNumber gets
        /// iColNr each time some list grows past it, so it holds one entry per column that has at
        /// least one known key.
        /// </summary>
        private bool ReadColValues(string sLine, int iColNr, ref ArrayList alColValueName, ref ArrayList alColValueUnits, ref ArrayList alColUnitStrings, ref ArrayList alColMinValue, ref ArrayList alColMaxValue, ref ArrayList alFormat, ref ArrayList alColNumber)
        {
            string[] parts = sLine.Split(';');
            if (parts.Length >= 2)
            {
                ArrayList targetList = null;
                string key = parts[0];
                if (key != null)
                {
                    // string.IsInterned returns the pooled instance or null. The switch compares
                    // string values, so a key equal to one of the literals selects its list, and
                    // null selects none.
                    switch (string.IsInterned(key))
                    {
                        case "MIN":
                            targetList = alColMinValue;
                            break;
                        case "MAX":
                            targetList = alColMaxValue;
                            break;
                        case "TEXT_NR":
                            targetList = alColValueName;
                            break;
                        case "UNIT":
                            targetList = alColValueUnits;
                            break;
                        case "UNIT_STRING":
                            targetList = alColUnitStrings;
                            break;
                        case "FORMAT":
                            targetList = alFormat;
                            break;
                    }
                }

                if (targetList != null)
                {
                    targetList.Add(parts[1]);
                    // Example: [COL_01] with TEXT_NR and UNIT, then [COL_02] with TEXT_NR. The
                    // TEXT_NR list reaches 2 on the second block, so alColNumber becomes [1, 2].
                    if (alColNumber.Count < targetList.Count)
                    {
                        alColNumber.Add(iColNr);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Parses one [VALUES] row and appends it to trendData. Field 0 holds milliseconds after
        /// TrendStartTime, and fields 1 and 2 hold the device and NAMUR status as trimmed text.
        /// Curve i is read at 2n+1 and 2n+2, where n is its column number. Returns false, without
        /// counting the row, when no columns were collected.
        /// </summary>
        private bool ReadValues(string sLine, int typ, ref int iActPosition, ref DateTime dtTime, ArrayList alColNumbers)
        {
            string[] parts = sLine.Split(';');
            int[] statusValues = new int[alColNumbers.Count];
            double[] values;
            if (alColNumbers.Count > 0)
            {
                values = new double[alColNumbers.Count];
            }
            else
            {
                return false;
            }

            // Rebuilt for every row, so each time is start time plus that row's offset and is not
            // summed across rows. Example: an offset of 1500 gives start plus 1.5 s.
            DateTime dateTime = DateTime.FromOADate(trendData.deviceTrendInfo.TrendStartTime);
            if (parts.Length >= 2)
            {
                // A row with too few fields or a bad number throws inside this block and is
                // skipped, yet it still advances iActPosition.
                try
                {
                    double value = DtmLibrary.DtmMethodsBase.DoubleParse(parts[0]);
                    dtTime = dateTime.AddMilliseconds(value);
                    string sDeviceStatus = parts[1].Trim();
                    string sNamurStatus = parts[2].Trim();
                    for (int i = 0; i < alColNumbers.Count; i++)
                    {
                        // Example: column 2 reads its value from parts[5] and its status from
                        // parts[6].
                        int index = (int)alColNumbers[i] * 2 + 1;
                        values[i] = DtmLibrary.DtmMethodsBase.DoubleParse(parts[index]);
                        statusValues[i] = DtmLibrary.DtmMethodsBase.IntParse(parts[index + 1]);
                    }

                    trendData.AddData(dtTime, values, statusValues, sDeviceStatus, sNamurStatus);
                }
                catch (Exception)
                {
                }

                iActPosition++;
            }

            return true;
        }
    }
    /// <summary>
    /// Holds one trend as parallel per-point lists indexed by sample (time, value array, status
    /// array and three status strings) and per-curve lists indexed by curve. Getters return a
    /// neutral value for an index out of range. Setters index the lists directly and throw for a
    /// missing index, except SetFormat.
    /// </summary>
    public abstract class TrendData
    {
        /// <summary>
        /// Codes found in curve status words. Most are single bits, but SIMULATION (0x1D) and PAUSE
        /// (0x3E8) have several bits set.
        /// </summary>
        public enum Status
        {
            OK = 0,
            SIMULATION = 0x1D,
            PAUSE = 0x3E8,
            KOMMUNIKATIONSFEHLER = 0x80,
            SPG_UNTERBRECHUNG = 0x1000,
            MESSFEHLER = 0x2000,
            TIME_MARKER = 0x4000,
            MESSWERTFEHLER = 0x8000,
            KOMMUNIKATIONSFEHLERP3 = 0x80000
        }

        /// <summary>
        /// Single-bit flags that can be combined with OR.
        /// </summary>
        public enum StatusP3Bits
        {
            InvalidValue = 1,
            UpperBoundedValue = 2,
            LowerBoundedValue = 4,
            SimulatedValue = 8,
            ErrorValue = 0x10,
            FixedValue = 0x20
        }

        /// <summary>
        /// Number of samples already folded into alMinValue and alMaxValue; setMinMaxValue starts
        /// from here.
        /// </summary>
        private int iLastCheckedMinMaxCount = 0;

        public TrendSensorInfo trendSensorInfo;

        public DeviceTrendInfo deviceTrendInfo;

        public string minScaleVal;

        public string maxScaleVal;

        public string minTempVal;

        public string maxTempVal;

        /// <summary>
        /// One DateTime per sample.
        /// </summary>
        public ArrayList alXVal;

        /// <summary>
        /// One double[] per sample, with one entry per curve.
        /// </summary>
        public ArrayList alYVal;

        /// <summary>
        /// One int[] per sample, parallel to alYVal.
        /// </summary>
        public ArrayList alStatus;

        public ArrayList alDeviceStatus;

        public ArrayList alNamurStatus;

        public ArrayList alDetailedStatus;

        /// <summary>
        /// One double per curve; alMaxValue is the matching upper bound.
        /// </summary>
        public ArrayList alMinValue;

        public ArrayList alMaxValue;

        public ArrayList alValueName;

        public ArrayList alParentName;

        public ArrayList alValueUnits;

        public ArrayList alValueUnitStrings;

        public ArrayList alValueNameNr;

        public ArrayList alParentNameNr;

        /// <summary>
        /// One bool per curve; a curve without an entry counts as visible.
        /// </summary>
        public ArrayList alUserVisibility;

        /// <summary>
        /// One int per curve.
        /// </summary>
        public ArrayList alFormat;

        /// <summary>
        /// Colors cycled by GetCurveColor; this class has only black.
        /// </summary>
        protected Color[] curveColor = new Color[1]
        {
            Color.Black
        };

        /// <summary>
        /// Adds one point whose values all carry the same status, e.g. Status.PAUSE for a gap.
        /// </summary>
        public virtual void AddData(DateTime dtX, double[] daY, int iStatus)
        {
            int[] iaStatus = new int[daY.Length];
            for (int i = 0; i < iaStatus.Length; i++)
                iaStatus[i] = iStatus;
            addPoint(dtX, daY, iaStatus, "", "", "");
        }

        /// <summary>
        /// Adds one point with a status per value; the device, NAMUR and detailed status are empty.
        /// </summary>
        public virtual void AddData(DateTime dtX, double[] daY, int[] iaStatus)
        {
            addPoint(dtX, daY, iaStatus, "", "", "");
        }

        /// <summary>
        /// The form ReadValues uses; the detailed status is stored as "".
        /// </summary>
        public virtual void AddData(DateTime dtX, double[] daY, int[] iaStatus, string sDeviceStatus, string sNamurStatus)
        {
            addPoint(dtX, daY, iaStatus, sDeviceStatus, sNamurStatus, "");
        }

        public virtual void AddData(DateTime dtX, double[] daY, int[] iaStatus, string sDeviceStatus, string sNamurStatus, string sDetailedStatus)
        {
            addPoint(dtX, daY, iaStatus, sDeviceStatus, sNamurStatus, sDetailedStatus);
        }

        /// <summary>
        /// Appends to all per-point lists at once, so they stay the same length. Not virtual, so
        /// one overload never runs another's override.
        /// </summary>
        private void addPoint(DateTime dtX, double[] daY, int[] iaStatus, string sDeviceStatus, string sNamurStatus, string sDetailedStatus)
        {
            AddXVal(dtX);
            AddYVal(daY);
            AddStatus(iaStatus);
            AddDeviceStatus(sDeviceStatus);
            AddNamurStatus(sNamurStatus);
            AddDetailedStatus(sDetailedStatus);
        }

        /// <summary>
        /// Creates every list empty, so getters work before any data is added.
        /// </summary>
        public TrendData()
        {
            trendSensorInfo = new TrendSensorInfo();
            deviceTrendInfo = new DeviceTrendInfo();
            alXVal = new ArrayList();
            alYVal = new ArrayList();
            alStatus = new ArrayList();
            alDeviceStatus = new ArrayList();
            alNamurStatus = new ArrayList();
            alDetailedStatus = new ArrayList();
            alMinValue = new ArrayList();
            alMaxValue = new ArrayList();
            alValueUnits = new ArrayList();
            alValueUnitStrings = new ArrayList();
            alValueName = new ArrayList();
            alParentName = new ArrayList();
            alValueNameNr = new ArrayList();
            alParentNameNr = new ArrayList();
            alUserVisibility = new ArrayList();
            alFormat = new ArrayList();
            minScaleVal = string.Empty;
            maxScaleVal = string.Empty;
            minTempVal = string.Empty;
            maxTempVal = string.Empty;
            iLastCheckedMinMaxCount = 0;
        }

        /// <summary>
        /// A negative index gives Transparent. Otherwise the colors repeat: with three colors,
        /// index 4 gives the second (4 % 3 = 1). An empty array gives black.
        /// </summary>
        public Color GetCurveColor(int iIndex)
        {
            if (iIndex < 0)
            {
                return Color.Transparent;
            }

            if (curveColor.Length > 0)
            {
                return curveColor[iIndex % curveColor.Length];
            }

            return Color.Black;
        }

        /// <summary>
        /// An index out of range gives the OLE Automation zero date.
        /// </summary>
        public virtual DateTime GetXVal(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alXVal.Count)
            {
                return DateTime.FromOADate(0.0);
            }

            return (DateTime)alXVal[iIndex];
        }

        /// <summary>
        /// The ArrayList indexer throws for an index out of range; the other setters behave the
        /// same way.
        /// </summary>
        public void SetXVal(DateTime dt, int iIndex)
        {
            alXVal[iIndex] = dt;
        }

        protected void AddXVal(DateTime dt)
        {
            alXVal.Add(dt);
        }

        /// <summary>
        /// Returns the stored array itself, so changing it changes the trend. An index out of range
        /// gives an empty array.
        /// </summary>
        public virtual double[] GetYVal(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alYVal.Count)
            {
                return new double[0];
            }

            return (double[])alYVal[iIndex];
        }

        public void SetYVal(double[] da, int iIndex)
        {
            alYVal[iIndex] = da;
        }

        protected void AddYVal(double[] da)
        {
            alYVal.Add(da);
        }

        /// <summary>
        /// The sample index is checked against alStatus, which addPoint keeps the same length as
        /// alYVal. Either index out of range gives 0.0.
        /// </summary>
        public virtual double GetCurveVal(int iCurveNr, int iIndex)
        {
            if (iIndex < 0 || iIndex >= alStatus.Count)
            {
                return 0.0;
            }

            double[] array = (double[])alYVal[iIndex];
            if (iCurveNr < 0 || iCurveNr >= array.Length)
            {
                return 0.0;
            }

            return array[iCurveNr];
        }

        /// <summary>
        /// Writes into the stored array and throws for a sample or curve index out of range.
        /// </summary>
        public void SetCurveVal(double d, int iIndex, int iCurveNr)
        {
            double[] array = (double[])alYVal[iIndex];
            array[iCurveNr] = d;
            alYVal[iIndex] = array;
        }

        /// <summary>
        /// An index out of range gives a one-element array holding 0.
        /// </summary>
        public virtual int[] GetStatus(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alStatus.Count)
            {
                return new int[1];
            }

            return (int[])alStatus[iIndex];
        }

        public void SetStatus(int[] ia, int iIndex)
        {
            alStatus[iIndex] = ia;
        }

        protected void AddStatus(int[] ia)
        {
            alStatus.Add(ia);
        }

        public virtual string GetDeviceStatus(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alDeviceStatus.Count)
            {
                return "";
            }

            return (string)alDeviceStatus[iIndex];
        }

        /// <summary>
        /// The number is stored as its decimal text, like string device statuses.
        /// </summary>
        public void SetDeviceStatus(int i, int iIndex)
        {
            alDeviceStatus[iIndex] = i.ToString();
        }

        public void SetDeviceStatus(string s, int iIndex)
        {
            alDeviceStatus[iIndex] = s;
        }

        protected void AddDeviceStatus(int i)
        {
            alDeviceStatus.Add(i.ToString());
        }

        protected void AddDeviceStatus(string s)
        {
            alDeviceStatus.Add(s);
        }

        public virtual string GetDetailedStatus(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alDetailedStatus.Count)
            {
                return "";
            }

            return (string)alDetailedStatus[iIndex];
        }

        public void SetDetailedStatus(int i, int iIndex)
        {
            alDetailedStatus[iIndex] = i.ToString();
        }

        public void SetDetailedStatus(string s, int iIndex)
        {
            alDetailedStatus[iIndex] = s;
        }

        protected void AddDetailedStatus(int i)
        {
            alDetailedStatus.Add(i.ToString());
        }

        protected void AddDetailedStatus(string s)
        {
            alDetailedStatus.Add(s);
        }

        public virtual string GetNamurStatus(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alNamurStatus.Count)
            {
                return "";
            }

            return (string)alNamurStatus[iIndex];
        }

        public void SetNamurStatus(int i, int iIndex)
        {
            alNamurStatus[iIndex] = i.ToString();
        }

        public void SetNamurStatus(string s, int iIndex)
        {
            alNamurStatus[iIndex] = s;
        }

        protected void AddNamurStatus(int i)
        {
            alNamurStatus.Add(i.ToString());
        }

        protected void AddNamurStatus(string s)
        {
            alNamurStatus.Add(s);
        }

        /// <summary>
        /// Either index out of range gives 0.
        /// </summary>
        public virtual int GetCurveStatus(int iCurveNr, int iIndex)
        {
            if (iIndex < 0 || iIndex >= alStatus.Count)
            {
                return 0;
            }

            int[] array = (int[])alStatus[iIndex];
            if (iCurveNr < 0 || iCurveNr >= array.Length)
            {
                return 0;
            }

            return array[iCurveNr];
        }

        public void SetCurveStatus(int i, int iIndex, int iCurveNr)
        {
            int[] array = (int[])alStatus[iIndex];
            array[iCurveNr] = i;
            alStatus[iIndex] = array;
        }

        /// <summary>
        /// The sample count, taken from alXVal.
        /// </summary>
        public virtual int GetLength()
        {
            return alXVal.Count;
        }

        /// <summary>
        /// The curve count, taken from the name list; the other per-curve lists are expected to
        /// match it.
        /// </summary>
        public virtual int GetCurveCount()
        {
            return alValueName.Count;
        }

        /// <summary>
        /// Folds samples from iLastCheckedMinMaxCount to the end into each curve's min and max. A
        /// curve without an entry takes the first value it sees; an existing entry, such as a
        /// file's MIN or MAX, can only widen. Example: min 0 and max 10 with new values -2 and 5
        /// give min -2 and max 10. With no samples nothing is added.
        /// </summary>
        public virtual void setMinMaxValue()
        {
            for (int i = 0; i < alValueName.Count; i++)
            {
                for (int j = iLastCheckedMinMaxCount; j < GetLength(); j++)
                {
                    double curveVal = GetCurveVal(i, j);
                    if (alMinValue.Count == i)
                    {
                        alMinValue.Add(curveVal);
                    }
                    else if ((double)alMinValue[i] > curveVal)
                    {
                        alMinValue[i] = curveVal;
                    }

                    if (alMaxValue.Count == i)
                    {
                        alMaxValue.Add(curveVal);
                    }
                    else if ((double)alMaxValue[i] < curveVal)
                    {
                        alMaxValue[i] = curveVal;
                    }
                }
            }

            // Marks these samples as done, so the next call scans only samples added later.
            iLastCheckedMinMaxCount = GetLength();
        }

        /// <summary>
        /// Folds only the last sample into each curve's min and max. The counter advances only when
        /// it was exactly one behind; otherwise setMinMaxValue still covers the earlier unscanned
        /// samples. With no samples GetCurveVal gets index -1 and folds in 0.0.
        /// </summary>
        public virtual void addLastValueToMinMaxValue()
        {
            for (int i = 0; i < alValueName.Count; i++)
            {
                double curveVal = GetCurveVal(i, GetLength() - 1);
                if (alMinValue.Count == i)
                {
                    alMinValue.Add(curveVal);
                }
                else if ((double)alMinValue[i] > curveVal)
                {
                    alMinValue[i] = curveVal;
                }

                if (alMaxValue.Count == i)
                {
                    alMaxValue.Add(curveVal);
                }
                else if ((double)alMaxValue[i] < curveVal)
                {
                    alMaxValue[i] = curveVal;
                }
            }

            if (iLastCheckedMinMaxCount == GetLength() - 1)
            {
                iLastCheckedMinMaxCount = GetLength();
            }
        }

        public virtual string GetName(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alValueName.Count)
            {
                return "";
            }

            return (string)alValueName[iIndex];
        }

        public void SetName(string name, int iIndex)
        {
            alValueName[iIndex] = name;
        }

        /// <summary>
        /// Adds "" to alValueNameNr as well, so both lists keep one entry per curve.
        /// </summary>
        protected void AddName(string name)
        {
            alValueName.Add(name);
            alValueNameNr.Add("");
        }

        /// <summary>
        /// The range is checked against the name list, so alValueUnits needs an entry for every
        /// name.
        /// </summary>
        public virtual string GetUnit(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alValueName.Count)
            {
                return "";
            }

            return (string)alValueUnits[iIndex];
        }

        public void SetUnit(string unit, int iIndex)
        {
            alValueUnits[iIndex] = unit;
        }

        protected void AddUnit(string unit)
        {
            alValueUnits.Add(unit);
        }

        public virtual string GetUnitString(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alValueUnitStrings.Count)
            {
                return "";
            }

            return (string)alValueUnitStrings[iIndex];
        }

        public void SetUnitString(string unit, int iIndex)
        {
            alValueUnitStrings[iIndex] = unit;
        }

        protected void AddUnitString(string unit)
        {
            alValueUnitStrings.Add(unit);
        }

        /// <summary>
        /// An index out of range gives 0.0, as GetMax does.
        /// </summary>
        public double GetMin(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alMinValue.Count)
            {
                return 0.0;
            }

            return (double)alMinValue[iIndex];
        }

        public void SetMin(double min, int iIndex)
        {
            alMinValue[iIndex] = min;
        }

        protected void AddMin(double min)
        {
            alMinValue.Add(min);
        }

        public double GetMax(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alMaxValue.Count)
            {
                return 0.0;
            }

            return (double)alMaxValue[iIndex];
        }

        public void SetMax(double max, int iIndex)
        {
            alMaxValue[iIndex] = max;
        }

        protected void AddMax(double max)
        {
            alMaxValue.Add(max);
        }

        /// <summary>
        /// An index out of range gives 3, the same default as ColumnInfo.Format.
        /// </summary>
        public virtual int GetFormat(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alFormat.Count)
            {
                return 3;
            }

            return (int)alFormat[iIndex];
        }

        /// <summary>
        /// Replaces an existing entry, appends at the end, and ignores an index beyond the end.
        /// Example: with two entries, index 1 replaces, index 2 appends and index 5 does nothing.
        /// </summary>
        public void SetFormat(int fmt, int iIndex)
        {
            if (alFormat.Count > iIndex)
            {
                alFormat[iIndex] = fmt;
            }
            else if (alFormat.Count == iIndex)
            {
                alFormat.Add(fmt);
            }
        }

        protected void AddFormat(int fmt)
        {
            alFormat.Add(fmt);
        }

        /// <summary>
        /// A curve without an entry is treated as visible.
        /// </summary>
        public virtual bool GetUserVisibility(int iIndex)
        {
            if (iIndex < 0 || iIndex >= alUserVisibility.Count)
            {
                return true;
            }

            return (bool)alUserVisibility[iIndex];
        }

        public void SetUserVisibility(bool vis, int iIndex)
        {
            alUserVisibility[iIndex] = vis;
        }

        protected void AddUserVisibility(bool vis)
        {
            alUserVisibility.Add(vis);
        }
    }
}
