/*
 * Holds data containers for echo curves and echo lists, each able to convert itself to and from a
 * stored form. EchoFileInfo writes only its date and comment to a binary stream. The other classes
 * use semicolon-separated text: Serialize emits fields in a fixed order, and DeSerialize or a
 * parsing constructor reads them back by position, so both sides must keep the same order. The
 * list containers, EchodatenType and EchosDataP3, write a header followed by fixed-size field
 * groups, one per element. Their parsers limit the element count to the complete groups actually
 * present and pass a shared index by ref to each element parser, which advances it past the fields
 * it consumed.
 */
using System;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
namespace ZALVAREN.EddDtmSuite.Runtime
{
    #region EchoFileInfo
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    //----                                                                   ----
    //---- EchoFileInfo  ( stores the data: 1. filedescription, 2. date-time ----
    //----                                                                   ----
    //---- V1.1  11.07.06                                                    ----
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    public class EchoFileInfo
    {
        public string DateStr;             // date as string without formatting
        public double Date;                // date as numeric
        private string comment;        // this stores the usertext
        private int commentLength = 1000;   // maximum length of the usertext
        private bool bCurveFromEchoCurveStorage;
        private string staticFileInfo;
        /// <summary>
        /// Stamps Date with the current time via ToOADate; if that conversion throws, Date falls
        /// back to 1. DateStr is left null. The comment is set through the Comment property so the
        /// length rule applies from the start.
        /// </summary>
        public EchoFileInfo()
        {
            try
            {
                Date = DateTime.Now.ToOADate();
            }
            catch { Date = 1; };
            this.Comment = "";
            staticFileInfo = "";
            this.bCurveFromEchoCurveStorage = false;
         }
        // ---- Public ---- (file vars and methods )

        public string StaticFileInfo
        {
            get { return staticFileInfo; }
            set { staticFileInfo = value; }
        }
        /// <summary>
        /// The setter cuts text to commentLength characters, so a 1200-character text keeps its
        /// first 1000. The value must not be null, because its Length is read before anything else.
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                if (value.Length > commentLength) value = value.Substring(0, commentLength);
                comment = value;
            }
        }
        // ---- Public ---- (method: Save date and usertext)
        public bool Serialize(FileStream stm)
        {
            // Writes Date as an 8-byte double, then the comment as a length-prefixed string.
            // DateStr, StaticFileInfo and CurveFromEchoCurveStorage are not stored. The writer is
            // not disposed, so the caller's stream stays open and the caller must flush and close
            // it. Write exceptions propagate; otherwise the result is true.
            BinaryWriter sr = new BinaryWriter(stm);
            sr.Write(Date);
            sr.Write(this.comment);
            return true;
        }
        // ---- Public ---- (method: Load date and usertext)
        public bool DeSerialize(FileStream stm)
        {
            // Reads in exactly the order Serialize writes: the double first, then the string. The
            // private field is assigned directly, bypassing the Comment setter, so a stored text
            // longer than 1000 characters is kept whole. DateStr is not updated.
            BinaryReader sr = new BinaryReader(stm);
            Date = sr.ReadDouble();
            comment = sr.ReadString();
            return true;
        }
        /// <summary>
        /// Runtime flag only; neither Serialize nor DeSerialize touches it.
        /// </summary>
        public bool CurveFromEchoCurveStorage
        {
            get { return bCurveFromEchoCurveStorage; }
            set { bCurveFromEchoCurveStorage = value; }
        }
    }
    #endregion

    /// <summary>
    /// One curve with its range and rate settings. Its text form is eleven ';'-separated fields
    /// written by Serialize and read back by position in the two parsing constructors.
    /// </summary>
    [Serializable]
    public class EchoKurveData
    {
        private string version;
        private CurveTypes curveType;
        private double date;
        private CurveStates status;
        private int errorStatus;
        /// <summary>
        /// Not part of the text form; the parsing constructors derive it from abtastrate and either
        /// the given aufzeichnungsraster or the curve range.
        /// </summary>
        private double abtastrateGesamt;
        private double bereichseingrenzungStart;
        private double bereichseingrenzungEnd;
        private double abtastrate;
        private short[] curveData;
        private short[] curveDataWide;
        private double endStoerechospeicher;
        /// <summary>
        /// Serialize stores the integer value of these members and the parsers cast it back, so
        /// reordering them changes what stored numbers mean.
        /// </summary>
        public enum CurveStates
        {
            empty,
            valid,
            error
        }
        /// <summary>
        /// Stored as its integer value, like CurveStates, so the member order must stay fixed.
        /// </summary>
        public enum CurveTypes
        {
            rohwerte,
            echokurve,
            stoerecho,
            logechokurve,
            detFalseSignal
        }
        /// <summary>
        /// Defaults: empty status, version "1", current time (falling back to 1) and zero-length
        /// arrays, so CurveData and CurveDataWide are non-null after this constructor.
        /// </summary>
        public EchoKurveData()
        {
            curveType = CurveTypes.echokurve;
            status = CurveStates.empty;
            version = "1";
            try
            {
                date = DateTime.Now.ToOADate();
            }
            catch { date = 1; };
            errorStatus = 0;
            abtastrateGesamt = 0;
            bereichseingrenzungStart = 0;
            bereichseingrenzungEnd = 0;
            abtastrate = 0;
            curveData = new short[0];
            curveDataWide = new short[0];
            endStoerechospeicher = 0;
        }
        /// <summary>
        /// Same defaults as the parameterless constructor, except the curve type comes from the
        /// caller.
        /// </summary>
        public EchoKurveData(CurveTypes curveType)
        {
            status = CurveStates.empty;
            version = "1";
            try
            {
                date = DateTime.Now.ToOADate();
            }
            catch { date = 1; };
            errorStatus = 0;
            abtastrateGesamt = 0;
            bereichseingrenzungStart = 0;
            bereichseingrenzungEnd = 0;
            abtastrate = 0;
            curveData = new short[0];
            curveDataWide = new short[0];
            endStoerechospeicher = 0;
            this.curveType = curveType;
        }
        /// <summary>
        /// Parses the Serialize format. Fields 0 to 10 are, in order: version, type, status, error
        /// status, date, abtastrate, range start, range end, hex curve, hex wide curve and
        /// endStoerechospeicher. At least eleven parts are needed. Otherwise only status is set to
        /// empty, and the other fields keep language defaults rather than the parameterless
        /// defaults: version and both arrays are null and the type is rohwerte.
        /// </summary>
        public EchoKurveData(string data, int aufzeichnungsraster)
        {
            string s = data;
            string[] d = s.Split(';');
            if (d.Length > 10)
            {
                this.version = d[0];
                curveType = (CurveTypes)DtmMethodsBase.IntParse(d[1]);
                status = (CurveStates)DtmMethodsBase.IntParse(d[2]);
                errorStatus = DtmMethodsBase.IntParse(d[3]);
                date = DtmMethodsBase.DoubleParse(d[4]);
                abtastrate = DtmMethodsBase.DoubleParse(d[5]);
                bereichseingrenzungStart = DtmMethodsBase.DoubleParse(d[6]);
                bereichseingrenzungEnd = DtmMethodsBase.DoubleParse(d[7]);
                curveData = ShortArray.HexToShort(d[8]);
                curveDataWide = ShortArray.HexToShort(d[9]);
                endStoerechospeicher = DtmMethodsBase.DoubleParse(d[10]);
                // With a positive aufzeichnungsraster, the total is abtastrate times that value.
                // Otherwise the point spacing is divided by abtastrate and rounded by adding 0.5
                // and truncating. For example, start 0, end 100, 11 points and abtastrate 2 give
                // 100/10/2 = 5, then 5.5, truncated to 5, so abtastrateGesamt is 10.
                if (aufzeichnungsraster > 0)
                    abtastrateGesamt = abtastrate * aufzeichnungsraster;
                else
                    abtastrateGesamt = abtastrate * (int)((bereichseingrenzungEnd - bereichseingrenzungStart) / (curveData.Length - 1) / abtastrate + 0.5);
            }
            else status = CurveStates.empty;
        }

        /// <summary>
        /// Same parsing as the two-argument constructor, but the stored type is replaced by the
        /// caller's.
        /// </summary>
        public EchoKurveData(string data, int aufzeichnungsraster, CurveTypes Type)
        {
            string s = data;
            string[] d = s.Split(';');
            if (d.Length > 10)
            {
                this.version = d[0];
                curveType = (CurveTypes)DtmMethodsBase.IntParse(d[1]);
                // The net effect is that curveType always equals Type whenever the data has enough
                // fields.
                if (Type != curveType)
                    curveType = Type;
                status = (CurveStates)DtmMethodsBase.IntParse(d[2]);
                errorStatus = DtmMethodsBase.IntParse(d[3]);
                date = DtmMethodsBase.DoubleParse(d[4]);
                abtastrate = DtmMethodsBase.DoubleParse(d[5]);
                bereichseingrenzungStart = DtmMethodsBase.DoubleParse(d[6]);
                bereichseingrenzungEnd = DtmMethodsBase.DoubleParse(d[7]);
                curveData = ShortArray.HexToShort(d[8]);
                curveDataWide = ShortArray.HexToShort(d[9]);
                endStoerechospeicher = DtmMethodsBase.DoubleParse(d[10]);
                if (aufzeichnungsraster > 0)
                    abtastrateGesamt = abtastrate * aufzeichnungsraster;
                else
                    abtastrateGesamt = abtastrate * (int)((bereichseingrenzungEnd - bereichseingrenzungStart) / (curveData.Length - 1) / abtastrate + 0.5);
            }
            else status = CurveStates.empty;
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public CurveTypes CurveType
        {
            get { return curveType; }
            set { curveType = value; }
        }
        public double Date
        {
            get { return date; }
            set { date = value; }
        }
        public CurveStates Status
        {
            get { return status; }
            set { status = value; }
        }
        public int ErrorStatus
        {
            get { return errorStatus; }
            set { errorStatus = value; }
        }
        public double AbtastrateGesamt
        {
            get { return abtastrateGesamt; }
            set { abtastrateGesamt = value; }
        }
        public double BereichseingrenzungStart
        {
            get { return bereichseingrenzungStart; }
            set { bereichseingrenzungStart = value; }
        }
        public double BereichseingrenzungEnd
        {
            get { return bereichseingrenzungEnd; }
            set { bereichseingrenzungEnd = value; }
        }
        public double Abtastrate
        {
            get { return abtastrate; }
            set { abtastrate = value; }
        }
        public short[] CurveData
        {
            get { return curveData; }
            set { curveData = value; }
        }
        public short[] CurveDataWide
        {
            get { return curveDataWide; }
            set { curveDataWide = value; }
        }
        public double EndStoerechospeicher
        {
            get { return endStoerechospeicher; }
            set { endStoerechospeicher = value; }
        }
        /// <summary>
        /// Produces the eleven fields read by the parsing constructors, with no trailing ';'.
        /// Numbers use ToString in the current culture, so the decimal separator follows the thread
        /// culture. abtastrateGesamt is not written. If any step throws, the result is an empty
        /// string.
        /// </summary>
        public string Serialize()
        {
            string retVal = "";
            try
            {
                retVal += version + ";";
                retVal += ((int)curveType).ToString() + ";";
                retVal += ((int)status).ToString() + ";";
                retVal += errorStatus.ToString() + ";";
                retVal += date.ToString() + ";";
                retVal += abtastrate.ToString() + ";";
                retVal += bereichseingrenzungStart.ToString() + ";";
                retVal += bereichseingrenzungEnd.ToString() + ";";
                retVal += ShortArray.ShortToHex(curveData) + ";";
                retVal += ShortArray.ShortToHex(curveDataWide) + ";";
                retVal += endStoerechospeicher.ToString();
            }
            catch
            {
                retVal = "";
            }
            return retVal;
        }
    }

    /// <summary>
    /// One echo entry. Its text form is ten integer fields, each followed by ';'. Ort is not part
    /// of it.
    /// </summary>
    [Serializable]
    public class EchoDataElement
    {
        private int idNr;
        private double ort;
        private int ortKorr;
        private int anfang;
        private int laenge;
        private int ampNorm;
        private int ampStc;
        private int nutz;
        private int relAmplitude;
        private int schwellwert;
        private int stoer;
        public EchoDataElement()
        {
            this.idNr = 0;
            this.ort = 0;
            this.ortKorr = 0;
            this.anfang = 0;
            this.laenge = 0;
            this.ampNorm = 0;
            this.ampStc = 0;
            this.nutz = 0;
            this.relAmplitude = 0;
            this.schwellwert = 0;
            this.stoer = 0;
        }
        /// <summary>
        /// The write order (IdNr, OrtKorr, AmpNorm, AmpStc, Anfang, Laenge, Nutz, Stoer,
        /// RelAmplitude, Schwellwert) differs from the declaration order and must match
        /// DeSerialize.
        /// </summary>
        public string Serialize()
        {
            string retVal = "";
            retVal += string.Format("{0:0}", IdNr) + ";";
            retVal += string.Format("{0:0}", OrtKorr) + ";";
            retVal += string.Format("{0:0}", AmpNorm) + ";";
            retVal += string.Format("{0:0}", AmpStc) + ";";
            retVal += string.Format("{0:0}", Anfang) + ";";
            retVal += string.Format("{0:0}", Laenge) + ";";
            retVal += string.Format("{0:0}", Nutz) + ";";
            retVal += string.Format("{0:0}", Stoer) + ";";
            retVal += string.Format("{0:0}", RelAmplitude) + ";";
            retVal += string.Format("{0:0}", Schwellwert) + ";";
            return retVal;
        }

        /// <summary>
        /// Reads ten fields starting at index and moves index past them, so consecutive calls walk
        /// through a list. If fewer than ten fields remain, it returns null and leaves index
        /// unchanged. For example, starting at index 6 needs s.Length of at least 16 and leaves
        /// index at 16.
        /// </summary>
        public static EchoDataElement DeSerialize(string[] s, ref int index)
        {
            EchoDataElement retVal = new EchoDataElement();
            if (s.Length < 10 + index) return null;
            retVal.IdNr = DtmMethodsBase.IntParse(s[index]);
            retVal.OrtKorr = DtmMethodsBase.IntParse(s[1 + index]);
            retVal.AmpNorm = DtmMethodsBase.IntParse(s[2 + index]);
            retVal.AmpStc = DtmMethodsBase.IntParse(s[3 + index]);
            retVal.Anfang = DtmMethodsBase.IntParse(s[4 + index]);
            retVal.Laenge = DtmMethodsBase.IntParse(s[5 + index]);
            retVal.Nutz = DtmMethodsBase.IntParse(s[6 + index]);
            retVal.Stoer = DtmMethodsBase.IntParse(s[7 + index]);
            retVal.RelAmplitude = DtmMethodsBase.IntParse(s[8 + index]);
            retVal.Schwellwert = DtmMethodsBase.IntParse(s[9 + index]);
            index += 10;
            return retVal;
        }

        public int IdNr
        {
            get { return idNr; }
            set { idNr = value; }
        }
        public double Ort
        {
            get { return ort; }
            set { ort = value; }
        }
        public int OrtKorr
        {
            get { return ortKorr; }
            set { ortKorr = value; }
        }
        public int Anfang
        {
            get { return anfang; }
            set { anfang = value; }
        }
        public int Laenge
        {
            get { return laenge; }
            set { laenge = value; }
        }
        public int AmpNorm
        {
            get { return ampNorm; }
            set { ampNorm = value; }
        }
        public int AmpStc
        {
            get { return ampStc; }
            set { ampStc = value; }
        }
        public int Nutz
        {
            get { return nutz; }
            set { nutz = value; }
        }
        public int RelAmplitude
        {
            get { return relAmplitude; }
            set { relAmplitude = value; }
        }
        public int Schwellwert
        {
            get { return schwellwert; }
            set { schwellwert = value; }
        }
        public int Stoer
        {
            get { return stoer; }
            set { stoer = value; }
        }
    }

    /// <summary>
    /// One disturbing-echo entry. Its text form is five integer fields, each followed by ';'. Ort
    /// is not stored.
    /// </summary>
    [Serializable]
    public class StoerEchoDataElement
    {
        private int idNr;
        private double ort;
        private int amp;
        private int stoer;
        private int anfang;
        private int ende;
        public StoerEchoDataElement()
        {
            this.idNr = 0;
            this.ort = 0;
            this.amp = 0;
            this.stoer = 0;
            this.anfang = 0;
            this.ende = 0;
        }
        /// <summary>
        /// The write order is IdNr, Anfang, Ende, Stoer, Amp, matching DeSerialize.
        /// </summary>
        public string Serialize()
        {
            string retVal = "";
            retVal += string.Format("{0:0}", IdNr) + ";";
            retVal += string.Format("{0:0}", Anfang) + ";";
            retVal += string.Format("{0:0}", Ende) + ";";
            retVal += string.Format("{0:0}", Stoer) + ";";
            retVal += string.Format("{0:0}", Amp) + ";";
            return retVal;
        }

        /// <summary>
        /// Reads five fields from index and advances it by 5. It returns null without moving index
        /// when s.Length is below index plus 5; starting at 6 needs at least 11 parts.
        /// </summary>
        public static StoerEchoDataElement DeSerialize(string[] s, ref int index)
        {
            StoerEchoDataElement retVal = new StoerEchoDataElement();
            if (s.Length < 5 + index) return null;
            retVal.IdNr = DtmMethodsBase.IntParse(s[index]);
            retVal.Anfang = DtmMethodsBase.IntParse(s[1 + index]);
            retVal.Ende = DtmMethodsBase.IntParse(s[2 + index]);
            retVal.Stoer = DtmMethodsBase.IntParse(s[3 + index]);
            retVal.Amp = DtmMethodsBase.IntParse(s[4 + index]);
            index += 5;
            return retVal;
        }

        public int IdNr
        {
            get { return idNr; }
            set { idNr = value; }
        }
        public double Ort
        {
            get { return ort; }
            set { ort = value; }
        }
        public int Amp
        {
            get { return amp; }
            set { amp = value; }
        }
        public int Stoer
        {
            get { return stoer; }
            set { stoer = value; }
        }
        public int Anfang
        {
            get { return anfang; }
            set { anfang = value; }
        }
        public int Ende
        {
            get { return ende; }
            set { ende = value; }
        }
    }

    /// <summary>
    /// A list of echo entries. Its text form is a six-field header (version, type, count, stc,
    /// date, status) followed by one field group per element, whose type is chosen by EdTyp.
    /// </summary>
    [Serializable]
    public class EchodatenType
    {
        public enum CurveStates
        {
            empty,
            valid,
            error
        }
        /// <summary>
        /// Stored as an integer; it also decides the element size of 10 or 5 fields on reading.
        /// </summary>
        public enum EchodatenTypen
    	{
		    EtEchos,
		    EtStoerechos
	    };

        private int anzahlEchos;
        private int stc;
        private string version;
        private double date;
        private CurveStates status;
        private EchodatenTypen edTyp;

        /// <summary>
        /// Only the array matching EdTyp is used. DeSerialize sets the other one to null, so
        /// callers must check EdTyp before using either.
        /// </summary>
        private StoerEchoDataElement[] echoDatenSE;
        private EchoDataElement[] echoDatenEK;

        public EchodatenType()
        {
            version = "1";
            edTyp = EchodatenTypen.EtEchos;
            anzahlEchos = 0;
            stc = 0;
            try
            {
                date = DateTime.Now.ToOADate();
            }
            catch { date = 1; };
            status = CurveStates.empty;
            echoDatenSE = new StoerEchoDataElement[0];
            echoDatenEK = new EchoDataElement[0];
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public double Date
        {
            get { return date; }
            set { date = value; }
        }
        public CurveStates Status
        {
            get { return status; }
            set { status = value; }
        }
        public int AnzahlEchos
        {
            get { return anzahlEchos; }
            set { anzahlEchos = value; }
        }
        public int Stc
        {
            get { return stc; }
            set { stc = value; }
        }
        public EchodatenTypen EdTyp
        {
            get { return edTyp; }
            set { edTyp = value; }
        }

        public StoerEchoDataElement[] EchoDatenSE
        {
            get { return echoDatenSE; }
            set { echoDatenSE = value; }
        }
        public EchoDataElement[] EchoDatenEK
        {
            get { return echoDatenEK; }
            set { echoDatenEK = value; }
        }
        /// <summary>
        /// Unless status is valid, the count is forced to 0. This changes the object's own
        /// anzahlEchos, and no elements are written. The date is written with five decimals.
        /// </summary>
        public string Serialize()
        {
            if (status != CurveStates.valid) anzahlEchos = 0;
            string retVal = version + ";";
            retVal += ((int)edTyp).ToString() + ";";
            retVal += anzahlEchos.ToString() + ";";
            retVal += stc.ToString() + ";";
            retVal += string.Format("{0:0.00000}", date) + ";";
            retVal += ((int)status).ToString() + ";";
            // An index beyond the matching array is skipped, so the written count can exceed the
            // elements actually emitted; DeSerialize clamps for this.
            for (int i = 0; i < anzahlEchos; i++)
            {
                if (edTyp == EchodatenTypen.EtEchos && i < echoDatenEK.Length) retVal += echoDatenEK[i].Serialize();
                if (edTyp == EchodatenTypen.EtStoerechos && i < EchoDatenSE.Length) retVal += echoDatenSE[i].Serialize();
            }
            return retVal;
        }

        /// <summary>
        /// Returns null when the six header fields are missing. Elements are parsed only from
        /// complete field groups.
        /// </summary>
        public static EchodatenType DeSerialize(string data)
        {
            EchodatenType retVal = new EchodatenType();
            string s = data;
            string[] d = s.Split(';');
            if (d.Length < 6) return null;
            retVal.Version = d[0];
            retVal.EdTyp = (EchodatenTypen)DtmMethodsBase.IntParse(d[1]);
            // Disturbing-echo entries take 5 fields; every other type value is read as 10-field
            // echo entries.
            int elementFields = (retVal.EdTyp == EchodatenTypen.EtStoerechos) ? 5 : 10;
            // Limits the stored count to the complete groups after the header. For example, a
            // header plus two echo entries, with its trailing ';', splits into 27 parts, so
            // (27-6)/10 = 2; a stated count of 5 becomes 2, and a negative count becomes 0.
            retVal.AnzahlEchos = Math.Max(0, Math.Min(DtmMethodsBase.IntParse(d[2]), (d.Length - 6) / elementFields));
            retVal.Stc = DtmMethodsBase.IntParse(d[3]);
            retVal.Date = DtmMethodsBase.DoubleParse(d[4]);
            retVal.Status = (CurveStates)DtmMethodsBase.IntParse(d[5]);
            if (retVal.EdTyp == EchodatenTypen.EtEchos)
            {
                retVal.EchoDatenEK = new EchoDataElement[retVal.AnzahlEchos];
                retVal.EchoDatenSE = null;
            }
            if (retVal.EdTyp == EchodatenTypen.EtStoerechos)
            {
                retVal.EchoDatenEK = null;
                retVal.EchoDatenSE = new StoerEchoDataElement[retVal.AnzahlEchos];
            }
            // Because of the clamp, every element parser here finds its fields present and
            // advances index by one group per loop.
            int index = 6;
            for (int i = 0; i < retVal.AnzahlEchos; i++)
                if (index < d.Length)
                    if (retVal.EdTyp == EchodatenTypen.EtStoerechos)
                    {
                        StoerEchoDataElement q = StoerEchoDataElement.DeSerialize(d, ref index);
                        retVal.EchoDatenSE[i] = q;
                    }
                    else
                    {
                        EchoDataElement q = EchoDataElement.DeSerialize(d, ref index);
                        retVal.EchoDatenEK[i] = q;
                    }
            return retVal;
        }
     
    }

    /// <summary>
    /// Holds a minimum and maximum value with a version. Its text form is three ';'-terminated
    /// fields.
    /// </summary>
    [Serializable]
    public class AbgleichInformationen
    {
        private string version;
        private double dMinAbgleich;
        private double dMaxAbgleich;
        public AbgleichInformationen()
        {
            version = "1";
            dMinAbgleich = 0;
            dMaxAbgleich = 0;
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public double MinAbgleich
        {
            get { return dMinAbgleich; }
            set { dMinAbgleich = value; }
        }
        public double MaxAbgleich
        {
            get { return dMaxAbgleich; }
            set { dMaxAbgleich = value; }
        }
        /// <summary>
        /// Doubles use ToString in the current culture, so the decimal separator follows the thread
        /// culture.
        /// </summary>
        public string Serialize()
        {
            string retVal = version + ";";
            retVal += dMinAbgleich.ToString() + ";";
            retVal += dMaxAbgleich.ToString() + ";";
            return retVal;
        }

        /// <summary>
        /// Needs at least three parts and returns null otherwise; the trailing ';' from Serialize
        /// adds an empty fourth part, which is ignored.
        /// </summary>
        public static AbgleichInformationen DeSerialize(string data)
        {
            AbgleichInformationen retVal = new AbgleichInformationen();
            string s = data;
            string[] d = s.Split(';');
            if (d.Length < 3) return null;
            retVal.Version = d[0];
            retVal.dMinAbgleich = DtmMethodsBase.DoubleParse(d[1]);
            retVal.dMaxAbgleich = DtmMethodsBase.DoubleParse(d[2]);
            return retVal;
        }

    }

    /// <summary>
    /// A list of EchoDataElementP3 entries. Its text form is a three-field header (version, count,
    /// status) followed by nine-field groups.
    /// </summary>
    [Serializable]
    public class EchosDataP3
    {
        public enum CurveStates
        {
            empty,
            valid,
            error
        }
        private int anzahlEchos;
        private string version;
        private CurveStates status;
        private EchoDataElementP3[] echoDatenP3;
        public EchosDataP3()
        {
            version = "1";
            anzahlEchos = 0;
            status = CurveStates.empty;
            echoDatenP3 = new EchoDataElementP3[0];
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public CurveStates Status
        {
            get { return status; }
            set { status = value; }
        }
        public int AnzahlEchos
        {
            get { return anzahlEchos; }
            set { anzahlEchos = value; }
        }
        public EchoDataElementP3[] EchoDatenP3
        {
            get { return echoDatenP3; }
            set { echoDatenP3 = value; }
        }
        /// <summary>
        /// As in EchodatenType, a non-valid status forces the stored count to 0, which also changes
        /// this object. Array indices beyond the array length are skipped.
        /// </summary>
        public string Serialize()
        {
            if (status != CurveStates.valid) anzahlEchos = 0;
            string retVal = version + ";";
            retVal += anzahlEchos.ToString() + ";";
            retVal += ((int)status).ToString() + ";";
            for (int i = 0; i < anzahlEchos; i++)
            {
                if (i < echoDatenP3.Length) retVal += echoDatenP3[i].Serialize();
            }
            return retVal;
        }

        public static EchosDataP3 DeSerialize(string data)
        {
            EchosDataP3 retVal = new EchosDataP3();
            string s = data;
            string[] d = s.Split(';');
            if (d.Length < 3) return null;
            retVal.Version = d[0];
            // int.Parse throws on non-numeric or out-of-range text, so malformed headers raise an
            // exception instead of giving a value. The count is clamped to complete groups: 3
            // header parts plus 2 entries plus the trailing empty part make 22, and (22-3)/9 = 2.
            retVal.AnzahlEchos = Math.Max(0, Math.Min(int.Parse(d[1]), (d.Length - 3) / 9));
            retVal.Status = (CurveStates)int.Parse(d[2]);
            retVal.EchoDatenP3 = new EchoDataElementP3[retVal.AnzahlEchos];
            int index = 3;
            for (int i = 0; i < retVal.AnzahlEchos; i++)
                if (index < d.Length)
                {
                    EchoDataElementP3 q = EchoDataElementP3.DeSerialize(d, ref index);
                    retVal.EchoDatenP3[i] = q;
                }
            return retVal;
        }
     
    }
    /// <summary>
    /// One detailed echo entry. Every value except IdNr is a double, and all nine fields are
    /// stored.
    /// </summary>
    [Serializable]
    public class EchoDataElementP3
    {
        private int idNr;
        private double ort;
        private double anfang;
        private double laenge;
        private double amplitude;
        private double stoerechow;
        private double messsicherheit;
        private double mobilitaet;
        private double fuellstandsw;
        public EchoDataElementP3()
        {
            this.idNr = 0;
            this.ort = 0;
            this.anfang = 0;
            this.laenge = 0;
            this.amplitude = 0;
            this.stoerechow = 0;
            this.messsicherheit = 0;
            this.mobilitaet = 0;
            this.fuellstandsw = 0;
        }
        /// <summary>
        /// "0.###" keeps at most three rounded decimals and drops trailing zeros: 1.23456 becomes
        /// "1.235" and 2.0 becomes "2". The separator follows the current culture.
        /// </summary>
        public string Serialize()
        {
            string retVal = "";
            retVal += string.Format("{0:0}", IdNr) + ";";
            retVal += string.Format("{0:0.###}", Ort) + ";";
            retVal += string.Format("{0:0.###}", Anfang) + ";";
            retVal += string.Format("{0:0.###}", Laenge) + ";";
            retVal += string.Format("{0:0.###}", Amplitude) + ";";
            retVal += string.Format("{0:0.###}", Stoerechow) + ";";
            retVal += string.Format("{0:0.###}", Messsicherheit) + ";";
            retVal += string.Format("{0:0.###}", Mobilitaet) + ";";
            retVal += string.Format("{0:0.###}", Fuellstandsw) + ";";
            return retVal;
        }

        /// <summary>
        /// Reads nine fields from index and advances it by 9. It returns null without moving index
        /// when fewer than nine remain; starting at 3 needs at least 12 parts.
        /// </summary>
        public static EchoDataElementP3 DeSerialize(string[] s, ref int index)
        {
            EchoDataElementP3 retVal = new EchoDataElementP3();
            if (s.Length < 9 + index) return null;
            retVal.IdNr = DtmMethodsBase.IntParse(s[index]);
            retVal.Ort = DtmMethodsBase.DoubleParse(s[1+ index]);
            retVal.Anfang = DtmMethodsBase.DoubleParse(s[2 + index]);
            retVal.Laenge = DtmMethodsBase.DoubleParse(s[3 + index]);
            retVal.Amplitude = DtmMethodsBase.DoubleParse(s[4 + index]);
            retVal.Stoerechow = DtmMethodsBase.DoubleParse(s[5 + index]);
            retVal.Messsicherheit = DtmMethodsBase.DoubleParse(s[6 + index]);
            retVal.Mobilitaet = DtmMethodsBase.DoubleParse(s[7 + index]);
            retVal.Fuellstandsw = DtmMethodsBase.DoubleParse(s[8 + index]);
            index += 9;
            return retVal;
        }
        public int IdNr
        {
            get { return idNr; }
            set { idNr = value; }
        }
        public double Ort
        {
            get { return ort; }
            set { ort = value; }
        }
        public double Anfang
        {
            get { return anfang; }
            set { anfang = value; }
        }
        public double Laenge
        {
            get { return laenge; }
            set { laenge = value; }
        }
        public double Amplitude
        {
            get { return amplitude; }
            set { amplitude = value; }
        }
        public double Stoerechow
        {
            get { return stoerechow; }
            set { stoerechow = value; }
        }
        public double Messsicherheit
        {
            get { return messsicherheit; }
            set { messsicherheit = value; }
        }
        public double Mobilitaet
        {
            get { return mobilitaet; }
            set { mobilitaet = value; }
        }
        public double Fuellstandsw
        {
            get { return fuellstandsw; }
            set { fuellstandsw = value; }
        }

    }

}
