/*
 * Stores a sequence of echo-shots behind an abstract file API and defines the shot record and its
 * per-kind item wrapper. EchoFileBase keeps file names, sensor and file info and the last error,
 * and leaves opening, creating, adding, indexing and loading to subclasses; GetEchoShotFromIndex
 * forwards to the protected loadDataFromIndex hook. An EchoShot holds one text slot per
 * EchoShotItems kind, joined with '#' behind the date either into a length-prefixed string inside
 * a linked binary record, into a plain string, or as XML. GetItemData parses a slot into a typed
 * object, with defaults when the slot is missing, and EchoShotItem.Data turns typed objects back
 * into slot text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public abstract class EchoFileBase
    {
        public static readonly int CurrentFileVersionP2 = 5;


        public static readonly int CurrentFileVersionP3 = 5;


        /// <summary>
        /// The three extensions are read from VendorSpecifics.FileExtensions once, when this type
        /// is initialised.
        /// </summary>
        public static readonly string EchoCurveExt = VendorSpecifics.FileExtensions.EchoP1FileExtension;


        public static readonly string EchoCurveP2Ext = VendorSpecifics.FileExtensions.EchoP2FileExtension;


        public static readonly string EchoCurveP3Ext = VendorSpecifics.FileExtensions.EchoP3FileExtension;


        /// <summary>
        /// File names
        /// </summary>
        protected string filename;


        protected string filepath;

        protected string fileext;



        protected string filenameTemp;


        protected string filepathTemp;



        /// <summary>

        /// Last error message

        /// </summary>


        protected string lastError;



        /// <summary>
        /// Created in the constructor and exposed only through a getter, so callers always change
        /// this same instance in place.
        /// </summary>
        private EchoSensorInfo sensorInfo;


        private EchoFileInfo fileInfo;



        /// <summary>
        /// Write-only from outside through the Dictionary property; only subclasses can read it.
        /// </summary>
        protected TextProvider dictionary;

        /// <summary>

        /// Konstruktor des EchoFileBase-Objekts

        /// </summary>

        public EchoFileBase()

        {

            // Names start as empty strings rather than null, so callers can compare them with ""
            // directly; lastError is not set here and stays null until ClearLastError or a
            // subclass assigns it.
            this.filename = "";

            this.filepath = "";

            this.fileext = "";

            this.filenameTemp = "";

            this.filepathTemp = "";

            this.fileInfo = new EchoFileInfo();

            this.sensorInfo = new EchoSensorInfo();

            // Defaults to false; the StoredCurvesFromDevice property can only set it, so only
            // subclasses read it.
            bStoredCurvesFromDevice = false;

        }



        /// <summary>

        /// Sensor information: tag, serial number, device name and type, measuring range

        /// </summary>

        /// 

        public EchoSensorInfo SensorInfo

        {

            get { return this.sensorInfo; }

        }


        /// <summary>
        /// File information
        /// </summary>
        public EchoFileInfo FileInfo
        {
            get { return this.fileInfo; }
        }


        /// <summary>
        /// Complete file name including extension
        /// </summary>
        public string Filename
        {
            get { return this.filename; }
            set { this.filename = value; }
        }



        /// <summary>
        /// only the path
        /// </summary>
        public string Filepath
        {
            get { return this.filepath; }
            set { this.filepath = value; }
        }



        /// <summary>
        /// only the file extension
        /// </summary>
        public string Fileext
        {
            get { return this.fileext; }
            set { this.fileext = value; }
        }



        /// <summary>

        /// Name of the temporary file

        /// </summary>

        public string FilenameTemp

        {

            get { return this.filenameTemp; }

            set { this.filenameTemp = value; }

        }


        /// <summary>
        /// Path of the temporary file
        /// </summary>
        public string FilepathTemp
        {
            get { return this.filepathTemp; }
            set { this.filepathTemp = value; }
        }



        /// <summary>

        /// Letzte Fehlermeldung

        /// </summary>

        public string LastError

        {

            // Returns null before the first error or ClearLastError call, and "" after
            // ClearLastError.
            get { return this.lastError; }

        }


        public TextProvider Dictionary
        {
            set { this.dictionary = value; }
        }


        public bool StoredCurvesFromDevice
        {
            set { this.bStoredCurvesFromDevice = value; }
        }



        public void ClearLastError() { this.lastError = ""; }

        /// <summary>

        /// Provides an echo-shot.

        /// </summary>

        /// <param name="iIndex">The index corresponding to GetNrShots() - 1</param>

        /// <param name="esiToLoad">The item to be loaded (default all items are loaded)</param>

        /// <returns>The echo-shot</returns>

        public virtual EchoShot GetEchoShotFromIndex(int iIndex, params EchoShot.EchoShotItems[] esiToLoad)
        {
            // The params array goes to loadDataFromIndex unchanged; when the caller lists no items
            // it is an empty array, not null.
            return this.loadDataFromIndex(iIndex, esiToLoad);
        }


        public abstract double CurveTimeFirst { get; }


        public abstract double CurveTimeLast { get; }


        /// <summary>

        /// Gets the number of echo-shots contained.

        /// </summary>

        public abstract int Length { get; }



        /// <summary>

        /// Gets or sets the current echo-shot index.

        /// </summary>

        /// <returns>The current echo-shot index</returns>

        public abstract int CurrentIndex { get; set; }


        /// <summary>

        /// Gets the current echo-shot data.

        /// </summary>

        /// <returns>The current echo-shot data</returns>

        public abstract EchoShot CurrentData { get; }



        /// <summary>

        /// Is the file readonly?

        /// </summary>

        /// <returns></returns>

        public virtual bool IsReadOnly()
        {
            // The base answers false; only an override can make a file read-only.
            return false;
        }
        public abstract long GetIdxForTime(double timeVal);



        public virtual bool Delete()
        {
            // The base deletes nothing and reports failure; only a subclass override can delete.
            return false;
        }

        /// <summary>

        /// Adds an echo-shot to the current data.

        /// </summary>

        /// <param name="shot">The echo-shot to add</param>

        /// <returns>True if success</returns>

        public abstract bool AddShot(EchoShot shot);

        /// <summary>

        /// Opens the EchoFile.

        /// </summary>

        /// <returns>False on failure</returns>

        public abstract bool Open();


        /// <summary>
        /// Erzeugt die Datei.
        /// </summary>
        public abstract bool Create();


        /// <summary>
        /// Schliesst die Datei.
        /// </summary>
        public abstract void Close();



        public abstract bool SaveAs(string sFilename);



        public abstract bool IsOpened();



        /// <summary>
        /// Starts at 0 and is only exposed read-only through FileLength, so subclasses must keep it
        /// up to date.
        /// </summary>
        protected long fileLength = 0;


        public long FileLength
        {
            get { return this.fileLength; }
        }


        protected bool bStoredCurvesFromDevice;

        /// <summary>
        /// Called by GetEchoShotFromIndex; implementations decide how the index and the item filter
        /// map onto stored data.
        /// </summary>
        protected abstract EchoShot loadDataFromIndex(int index, params EchoShot.EchoShotItems[] esiToLoad);

    }



    /// <summary>
    /// One shot: the date, an index and one EchoShotItem slot per kind, plus a few public fields
    /// that only the XML form carries.
    /// </summary>
    [Serializable()]
    public class EchoShot
    {
        /// <summary>
        /// Each member's numeric value is its slot in Items and its field position in the '#'
        /// string, where slot i is field i + 1 after the date; reordering or inserting in the
        /// middle shifts every later field in stored data, so new kinds belong just before last.
        /// </summary>
        public enum EchoShotItems

        {

            Echokurve,

            Echos,

            Rohwertkurve,

            Stoerechokurve,

            Stoerechos,

            Distanz,

            Dist_Status,

            Echo_vermessen,

            MB_Ende,

            ST_Ende,

            St_Steigung_a,

            St_Steigung_e,

            log_Echokurve,

            Echos_vermessen_id,

            B_Leerprofil,

            AufzeichnungsRaster,

            Distanz_2,

            Dist_Status_2,

            Echo_vermessen_2,

            Echos_vermessen_2_id,
            

			DetectionCurveP3,
            EchoCurveP3,
            RawCurveP3,
            EchosP3,
            FalseSignalCurveP3,
            VesselHeight_MeasureEnd,
            FalseSignalsP3,
            AdditionalInformationEchoCurve,
            EchoCurveComparisonP3,
            OverfillingDetectionDataP3,

            Percent,

            AbgleichInfoP2,

            RawCurveP3Volt,

            BaselineCurveP3Volt,

            DifferenceBaselineCurveP3Volt,

            DetectionCurveDataFlexP3,

            AdditionalInformationEchoCurveFlexP3,


			/// <summary>
			/// Not an item: its value is the number of kinds and sizes Items and every
			/// serialization loop.
			/// </summary>
			last

        }



        /// <summary>
        /// An OLE Automation date value, turned into text by DateStr through DateTime.FromOADate.
        /// </summary>
        private double date;

        private int index;



        /// <summary>
        /// A null entry means the item is absent; the attribute makes XmlSerializer write each
        /// entry as an EchoShotItem element.
        /// </summary>
        [XmlArrayItem(typeof(EchoShotItem))]

        public EchoShotItem[] Items;

        /// <summary>
        /// These public fields and Error are written only by SerializeXml; the '#' string forms
        /// carry only the date and the item slots.
        /// </summary>
        public double Min_Abgleich = 0.0;
        public double Max_Abgleich = 0.0;

        public double MB_Start = -1.1;
        public bool Error = false;



        /// <summary>
        /// Every slot starts null, which GetItemData treats as missing and answers with the kind's
        /// default.
        /// </summary>
        public EchoShot()

        {

            this.Items = new EchoShotItem[(int)EchoShotItems.last];

        }



        [XmlAttribute]

        public double DateValue

        {

            get { return this.date; }

            set { this.date = value; }

        }


        [XmlIgnore]

        public string DateStr

        {

            // DateTime.FromOADate throws for values outside its range; such a failure yields the
            // exception message as the text instead of propagating.
            get

            {

                string dateStr = "";

                try

                {

                    dateStr = DateTime.FromOADate(this.date).ToString();

                }

                catch (Exception err)

                {

                    dateStr = err.Message;

                    System.Diagnostics.Debug.WriteLine("EchoShot::DateStr Error " + err.Message);

                }

                return dateStr;

            }

        }


        [XmlAttribute]

        public int Index

        {

            get { return this.index; }

            set { this.index = value; }

        }



        /// <summary>
        /// Parses slot ItemNr into a typed object. Curve kinds need the count from the
        /// AufzeichnungsRaster slot, read by a recursive call that cannot recurse further because
        /// of the guard. Example: raster text "4" gives 4.0, so Echokurve is built with NrMes 4;
        /// Stoerechokurve and B_Leerprofil always use 1. ItemNr outside 0..last-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public object GetItemData(int ItemNr)

        {

            object objRet = null;



            EchoShotItem ESI = this.Items[ItemNr];

            if (ESI != null)

            {

                string sData = ESI.SerializedData;

                int NrMes = 1;

                if (ItemNr != (int)EchoShotItems.AufzeichnungsRaster)

                {

                    object tmp = this.GetItemData((int)EchoShotItems.AufzeichnungsRaster);

                    // The recursive call returns a boxed 0.0 when the raster slot is missing or
                    // empty, so the slot is checked directly to keep NrMes at 1 then; a raster of
                    // 2.7 truncates to 2.
                    if (tmp != null && this.Items[(int)EchoShotItems.AufzeichnungsRaster] != null && this.Items[(int)EchoShotItems.AufzeichnungsRaster].SerializedData != "")

                        NrMes = (int)((double)tmp);

                }

                // Empty text skips parsing, so the slot falls through to the defaults below like a
                // missing one.
                if (sData != "")

                {

                    // Switches on the type stored in the item, which the deserializers set equal
                    // to the slot index.
                    switch (ESI.ItemType)

                    {

                        case EchoShotItems.Echokurve:

                        case EchoShotItems.Rohwertkurve:

                            objRet = new EchoKurveData(sData, NrMes);

                            break;

                        case EchoShotItems.log_Echokurve:

                            objRet = new EchoKurveData(sData, NrMes, EchoKurveData.CurveTypes.logechokurve);

                            break;

                        case EchoShotItems.Stoerechokurve:

                        case EchoShotItems.B_Leerprofil:

                            objRet = new EchoKurveData(sData, 1);

                            break;

                        case EchoShotItems.Echos:

                        case EchoShotItems.Stoerechos:

                            objRet = EchodatenType.DeSerialize(sData);

                            break;

                        case EchoShotItems.Distanz:

                        case EchoShotItems.MB_Ende:

                        case EchoShotItems.ST_Ende:

                        case EchoShotItems.St_Steigung_a:

                        case EchoShotItems.St_Steigung_e:

                        case EchoShotItems.AufzeichnungsRaster:

                        case EchoShotItems.Distanz_2:

                        case EchoShotItems.VesselHeight_MeasureEnd:

                        case EchoShotItems.Percent:

                            // Scalar kinds become a boxed double; the status and measured-echo
                            // kinds below become a boxed int, parsed as a double and truncated, so
                            // "3.0" gives 3.
                            double d = DtmMethodsBase.DoubleParse(sData);

                            objRet = d;

                            break;

                        case EchoShotItems.Dist_Status:

                        case EchoShotItems.Echo_vermessen:

                        case EchoShotItems.Echos_vermessen_id:

                        case EchoShotItems.Dist_Status_2:

                        case EchoShotItems.Echo_vermessen_2:

                        case EchoShotItems.Echos_vermessen_2_id:

                            if (sData == "")

                                sData = "0";

                            int i = (int)DtmMethodsBase.DoubleParse(sData);

                            objRet = i;

                            break;

						case EchoShotItems.DetectionCurveP3:
                        case EchoShotItems.EchoCurveP3:
                        case EchoShotItems.RawCurveP3:
                        case EchoShotItems.FalseSignalCurveP3:
                        case EchoShotItems.EchoCurveComparisonP3:
                        case EchoShotItems.RawCurveP3Volt:
                        case EchoShotItems.BaselineCurveP3Volt:
                        case EchoShotItems.DifferenceBaselineCurveP3Volt:
                            objRet = new CurveDataP3(sData);
							break;
						case EchoShotItems.EchosP3:
							objRet = EchosDataP3.DeSerialize(sData);
							break;
						case EchoShotItems.FalseSignalsP3:
							objRet = FalseSignalsDataP3.DeSerialize(sData);
							break;
						case EchoShotItems.AdditionalInformationEchoCurve:
							objRet = AdditionalInformationEchoCurveP3.DeSerialize(sData);
							break;
                        case EchoShotItems.OverfillingDetectionDataP3:
                            objRet = new OverfillingDetectionDataP3(sData);
                            break;
                        case EchoShotItems.DetectionCurveDataFlexP3:
                            objRet = new DetectionCurveDataFlexP3(sData);
                            break;
                        case EchoShotItems.AdditionalInformationEchoCurveFlexP3:
                            objRet = AdditionalInformationEchoCurveP3Flex.DeSerialize(sData);
                            break;

                        case EchoShotItems.AbgleichInfoP2:
                            objRet = AbgleichInformationen.DeSerialize(sData);
                            break;

                    }

                }

            }

            // Defaults are keyed on ItemNr: scalars give 0.0, Percent gives NaN so it differs from
            // a stored 0, measured-echo ids give 0, Dist_Status kinds give 1, and object kinds
            // stay null.
            if (objRet == null)
            {

                switch ((EchoShotItems)ItemNr)

                {

						case EchoShotItems.Stoerechokurve:

						case EchoShotItems.B_Leerprofil:

							objRet = null;

							break;

						case EchoShotItems.Echokurve:

						case EchoShotItems.Rohwertkurve:

						case EchoShotItems.log_Echokurve:

							objRet = null;

							break;

						case EchoShotItems.Echos:

						case EchoShotItems.Stoerechos:

							objRet = null;

							break;

						case EchoShotItems.Distanz:

						case EchoShotItems.MB_Ende:

						case EchoShotItems.ST_Ende:

						case EchoShotItems.St_Steigung_a:

						case EchoShotItems.St_Steigung_e:

						case EchoShotItems.AufzeichnungsRaster:

						case EchoShotItems.Distanz_2:

						case EchoShotItems.VesselHeight_MeasureEnd:

							double d = 0.0;

							objRet = d;

							break;

						case EchoShotItems.Percent:

							double dD = double.NaN;

							objRet = dD;

							break;

						case EchoShotItems.Echo_vermessen:

						case EchoShotItems.Echos_vermessen_id:

						case EchoShotItems.Echo_vermessen_2:

						case EchoShotItems.Echos_vermessen_2_id:

							int iVermessen = 0;

							objRet = iVermessen;

							break;

						case EchoShotItems.Dist_Status:

						case EchoShotItems.Dist_Status_2:

							int iStatus = 1;

							objRet = iStatus;

							break;

						case EchoShotItems.DetectionCurveP3:
						case EchoShotItems.EchoCurveP3:
						case EchoShotItems.RawCurveP3:
						case EchoShotItems.EchosP3:
                        case EchoShotItems.FalseSignalCurveP3:
						case EchoShotItems.FalseSignalsP3:
						case EchoShotItems.AdditionalInformationEchoCurve:
						case EchoShotItems.EchoCurveComparisonP3:
						case EchoShotItems.OverfillingDetectionDataP3:
                        case EchoShotItems.RawCurveP3Volt:
                        case EchoShotItems.BaselineCurveP3Volt:
                        case EchoShotItems.DifferenceBaselineCurveP3Volt:
                        case EchoShotItems.DetectionCurveDataFlexP3:
                        case EchoShotItems.AdditionalInformationEchoCurveFlexP3:
							objRet = null;
							break;


						case EchoShotItems.AbgleichInfoP2:
							objRet = null;
							break;
                }

            }



            // Callers must unbox to the exact type: casting a boxed double item such as Distanz
            // straight to int throws InvalidCastException.
            return objRet;

        }

		#region Binary-Serialization

		/// <summary>
		/// Speicherung eines EchoShots im Binär-Format
		/// </summary>
		/// <param name="stm"></param>
		/// <param name="nextPosition"></param>
		/// <returns></returns>
		public bool Serialize(FileStream stm, ref long nextPosition)
		{

            // Layout is date#slot0#slot1#...#slotN-1# with a trailing '#', so slot text must not
            // contain '#', since readers split on it.
            string strShot = this.date.ToString() + (char)('#');

            for (int i = 0; i < (int)EchoShotItems.last; i++)
            {
                // A null slot still writes an empty field so every later slot keeps its position.
                if (this.Items[i] == null)

                    strShot += (char)('#');

                else

                    strShot += this.Items[i].SerializedData + (char)('#');

            }

            long position = nextPosition;

            // Record layout: an Int64 link, the Int32 index, then the string with BinaryWriter's
            // length prefix.
            stm.Seek(nextPosition, SeekOrigin.Begin);

            BinaryWriter bw = new BinaryWriter(stm);

            // A placeholder link is written first and overwritten once the record's end is known.
            bw.Write(nextPosition);

            bw.Write(this.index);

            bw.Write(strShot);

            // Example: a record at 100 with a 50-byte prefixed string ends at 100 + 8 + 4 + 50 =
            // 162, so 162 becomes both the stored link and the caller's next position.
            nextPosition = stm.Position;

            // After the link is rewritten the stream sits just past the 8-byte link, not at the
            // record end; the writer is not disposed, which would close the stream.
            stm.Seek(position, SeekOrigin.Begin);

            bw.Write(nextPosition);

            return true;
            
        }

		/// <summary>
		/// Laden eines EchoShots aus dem Binär-Format
		/// </summary>
		/// <param name="stm"></param>
		/// <param name="position"></param>
		/// <param name="esiToLoad"></param>
		/// <returns></returns>
		public bool DeSerialize(FileStream stm, long position, params EchoShotItems[] esiToLoad)

        {

            // An empty filter means load every kind; otherwise only listed kinds are copied, and
            // other slots keep whatever they held before.
            ArrayList VecToLoad = new ArrayList();

            VecToLoad.AddRange(esiToLoad);

            if (stm == null)

                return false;

            if (!stm.CanRead)

                return false;



            stm.Seek(position, SeekOrigin.Begin);

            BinaryReader br = new BinaryReader(stm);



            // Reads in write order: the link, the index, then the prefixed string.
            Int64 DataOffset = br.ReadInt64();

            this.index = br.ReadInt32();

            string strShot = br.ReadString();

            string[] sSerData = strShot.Split((char)'#');

            this.date = DtmMethodsBase.DoubleParse(sSerData[0]);

            for (int i = 0; i < (int)EchoShotItems.last; i++)

            {

                if (VecToLoad.Count == 0 || VecToLoad.Contains((EchoShotItems)i))

                {

                    // Strings with fewer fields leave later slots untouched. Example: a string
                    // written with 20 kinds splits into 22 parts, so slots 0 to 20 are filled,
                    // slot 20 from the trailing empty field, and slots from 21 up keep their
                    // values.
                    if ((i + 1) < sSerData.Length)

                    {

                        // A slot written as null comes back as an item with "" text, which
                        // GetItemData treats as missing.
                        EchoShotItem esItem = new EchoShotItem((EchoShotItems)i, sSerData[i + 1]);

                        this.Items[i] = esItem;

                    }

                }



            }

            return true;

        }
		#endregion

		#region Xml-Serialization

		/// <summary>
		/// Speicherung eines EchoShots im Xml-Format
		/// </summary>
		/// <returns></returns>
		public string SerializeXml()
        {

            // Writes DateValue and Index as attributes, Items and the public fields; DateStr is
            // skipped through XmlIgnore.
            XmlSerializer x = new XmlSerializer(typeof(EchoShot));

            StringWriter SW = new StringWriter();

            x.Serialize(SW, this);

            return SW.ToString();

        }

		/// <summary>
		/// Laden eines EchoShots aus dem Xml-Format
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public static EchoShot DeSerializeXml(string content)
        {

            XmlSerializer x = new XmlSerializer(typeof(EchoShot));

            StringReader SR = new StringReader(content);

            EchoShot E = (EchoShot)x.Deserialize(SR);

            return E;

        }

		/// <summary>
		/// Speicherung von definierten Informationsbestandteilen eines EchoShots
		/// im String-Format
		/// </summary>
		/// <returns></returns>
		public string Serialize()
        {

            // Same text as the binary record's string, without the link and index header.
            string strShot = this.date.ToString() + (char)('#');

            for (int i = 0; i < (int)EchoShotItems.last; i++)
            {
                if (this.Items[i] == null)

                    strShot += (char)('#');

                else

                    strShot += this.Items[i].SerializedData + (char)('#');

            }

            return strShot;

        }

		/// <summary>
		/// Laden definierter Informationsbestandteile eines EchoShots
		/// aus dem String-Format
		/// </summary>
		/// <param name="sShot"></param>
		/// <param name="esiToLoad"></param>
		/// <returns></returns>
		public bool DeSerialize(string sShot, params EchoShotItems[] esiToLoad)
        {

            ArrayList VecToLoad = new ArrayList();

            VecToLoad.AddRange(esiToLoad);

            // Null or empty input returns false and leaves the shot unchanged; the index is never
            // set by this overload.
            if (sShot == null)

                return false;

            if (sShot == "")

                return false;

            string strShot = sShot;

            string[] sSerData = strShot.Split((char)'#');

            this.date = DtmMethodsBase.DoubleParse(sSerData[0]);

            for (int i = 0; i < (int)EchoShotItems.last; i++)

            {

                if (VecToLoad.Count == 0 || VecToLoad.Contains((EchoShotItems)i))

                {

                    if ((i + 1) < sSerData.Length)

                    {

                        EchoShotItem esItem = new EchoShotItem((EchoShotItems)i, sSerData[i + 1]);

                        this.Items[i] = esItem;

                    }

                }



            }



            return true;

        }
		#endregion
    }



    [Serializable()]
    public class EchoShotItem
    {

        private EchoShot.EchoShotItems itemType;

        private string serializedData;



        /// <summary>
        /// A parameterless constructor, required by XmlSerializer, with kind Echokurve and empty
        /// text.
        /// </summary>
        public EchoShotItem()

        {

            this.serializedData = "";

            this.itemType = EchoShot.EchoShotItems.Echokurve;

        }


        public EchoShotItem(EchoShot.EchoShotItems itemType)

        {

            this.itemType = itemType;

            this.serializedData = "";

        }


        public EchoShotItem(EchoShot.EchoShotItems itemType, string stringData)

        {

            this.itemType = itemType;

            this.serializedData = stringData;

        }



        [XmlAttribute]

        public EchoShot.EchoShotItems ItemType

        {

            get { return this.itemType; }

            set { this.itemType = value; }

        }


        [XmlAttribute]

        public string SerializedData

        {

            get { return this.serializedData; }

            set { this.serializedData = value; }

        }


        /// <summary>
        /// Write-only: GetItemData on EchoShot is the read path. The value must match the kind,
        /// since a mismatched cast gives null and the Serialize call then throws
        /// NullReferenceException.
        /// </summary>
        [XmlIgnore]

        public object Data
        {
            set
            {
                switch (this.itemType)
                {

					case EchoShot.EchoShotItems.Echokurve:

					case EchoShot.EchoShotItems.Rohwertkurve:

					case EchoShot.EchoShotItems.Stoerechokurve:

					case EchoShot.EchoShotItems.log_Echokurve:

					case EchoShot.EchoShotItems.B_Leerprofil:

						this.serializedData = (value as EchoKurveData).Serialize();

						break;

					case EchoShot.EchoShotItems.DetectionCurveP3:
					case EchoShot.EchoShotItems.EchoCurveP3:
					case EchoShot.EchoShotItems.RawCurveP3:
					case EchoShot.EchoShotItems.FalseSignalCurveP3:
					case EchoShot.EchoShotItems.EchoCurveComparisonP3:
					case EchoShot.EchoShotItems.RawCurveP3Volt:
					case EchoShot.EchoShotItems.BaselineCurveP3Volt:
					case EchoShot.EchoShotItems.DifferenceBaselineCurveP3Volt:
						this.serializedData = (value as CurveDataP3).Serialize();
						break;
					case EchoShot.EchoShotItems.DetectionCurveDataFlexP3:
						this.serializedData = (value as DetectionCurveDataFlexP3).Serialize();
						break;
					case EchoShot.EchoShotItems.OverfillingDetectionDataP3:
						this.serializedData = (value as OverfillingDetectionDataP3).Serialize();
						break;
					case EchoShot.EchoShotItems.AbgleichInfoP2:
						this.serializedData = (value as AbgleichInformationen).Serialize();
						break;


					// Unlisted kinds store the value's ToString text, for example a boxed int 3
					// becomes "3"; a null value throws here.
					default:

						this.serializedData = value.ToString();

						break;

                }
            }
        }
    }
}
