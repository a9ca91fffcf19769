namespace ZALVAREN.EddDtmSuite.Runtime {
    using System;
    using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
    
    
    /// <summary>
    /// Container class for curve data for dtm
    /// </summary>
    [System.SerializableAttribute()]
    public class CurveDataP3 {
        
        private string version;
        
        private CurveTypesP3 curveType;
        
        private CurveStates status;
        
        /// <summary>
        /// Factor change index to distance
        /// </summary>
        private double xScale;
        
        /// <summary>
        /// Offset change index to distance
        /// </summary>
        private double xOffset;
        
        /// <summary>
        /// scale for raw value
        /// </summary>
        private double yScale;
        
        /// <summary>
        /// offset for changed value
        /// </summary>
        private double yOffset;
        
        /// <summary>
        /// start of curvedata
        /// </summary>
        private double bereichseingrenzungStart;
        
        /// <summary>
        /// end of curvedata
        /// </summary>
        private double bereichseingrenzungEnd;
        
        /// <summary>
        /// count of points of curvedata
        /// </summary>
        private int anzahlWerte;
        
        /// <summary>
        /// curvedata for dtm
        /// </summary>
        private short[] curveData;
        
        /// <summary>
        /// minimum value in curvedata
        /// </summary>
        private short minValue;
        
        /// <summary>
        /// maximum value in curvedata
        /// </summary>
        private short maxValue;
        
        /// <summary>
        /// initialise for xml deserialisation
        /// </summary>
        public CurveDataP3() {
            // This is needed for XML deserialisation. Because yScale starts at 0, MaxValue and
            // MinValue return yOffset until the scales are set.
            this.version = "1";
            this.curveType = CurveTypesP3.echo;
            this.status = CurveStates.empty;
            this.xScale = 0;
            this.xOffset = 0;
            this.yScale = 0;
            this.yOffset = 0;
            this.bereichseingrenzungStart = 0;
            this.bereichseingrenzungEnd = 0;
            this.anzahlWerte = 0;
            this.curveData = new short[0];
            this.maxValue = 0;
            this.minValue = 0;
        }
        
        /// <summary>
        /// constructor for CurveDataP3
        /// </summary>
        /// <param name="type">curve type</param>
        public CurveDataP3(CurveDataP3.CurveTypesP3 type) {
            // This is the same as the parameterless constructor except that the curve type comes
            // from the caller.
            this.version = "1";
            this.curveType = type;
            this.status = CurveStates.empty;
            this.xScale = 0;
            this.xOffset = 0;
            this.yScale = 0;
            this.yOffset = 0;
            this.bereichseingrenzungStart = 0;
            this.bereichseingrenzungEnd = 0;
            this.anzahlWerte = 0;
            this.curveData = new short[0];
            this.maxValue = 0;
            this.minValue = 0;
        }
        
        /// <summary>
        /// constructor for CurveDataP3
        /// </summary>
        /// <param name="data">deserialize data</param>
        public CurveDataP3(string data) {
            string[] dataArray = data.Split( ';');
            // Serialize writes eleven fields, each followed by ';', so Split returns twelve parts
            // with an empty last one. Any text with eleven or more parts is taken as a record.
            // Anything shorter falls back to the same empty defaults as the parameterless
            // constructor.
            if(dataArray.Length > 10) {
                this.version = dataArray[0];
                // The numbers are cast to the enum without a range check, so a value outside
                // 16..22 is kept as an unnamed CurveTypesP3 value.
                this.curveType = (CurveTypesP3)(int.Parse(dataArray[1]));
                this.status = (CurveStates)(DtmMethodsBase.IntParse(dataArray[2]));
                this.xScale = DtmMethodsBase.DoubleParse(dataArray[3]);
                this.xOffset = DtmMethodsBase.DoubleParse(dataArray[4]);
                this.yScale = DtmMethodsBase.DoubleParse(dataArray[5]);
                this.yOffset = DtmMethodsBase.DoubleParse(dataArray[6]);
                this.bereichseingrenzungStart = DtmMethodsBase.DoubleParse(dataArray[7]);
                this.bereichseingrenzungEnd = DtmMethodsBase.DoubleParse(dataArray[8]);
                // The stored count is read as its own field and is never compared with the length
                // of the decoded curve array.
                this.anzahlWerte = DtmMethodsBase.IntParse(dataArray[9]);
                this.curveData = ShortArray.HexToShort(dataArray[10]);
                // The minimum starts at Int16.MaxValue and the maximum at Int16.MinValue, so the
                // first sample always replaces both. For example, samples {5, -2, 9} give min -2
                // and max 9.
                minValue = Int16.MaxValue;
                maxValue = Int16.MinValue;
                foreach(short i in curveData) {
                    if(minValue > i)
                        minValue = i;
                    if(maxValue < i)
                        maxValue = i;
                }
                
                // With no samples the loop leaves the starting values in place, so both are reset
                // to 0. MaxValue and MinValue then both return yOffset.
                if(curveData.Length == 0) {
                    maxValue = 0;
                    minValue = 0;
                }
            }else {
                // This is the fallback for short input. The version is "1" and the state is empty,
                // the same as the parameterless constructor.
                this.version = "1";
                this.curveType = CurveTypesP3.echo;
                this.status = CurveStates.empty;
                this.xScale = 0;
                this.xOffset = 0;
                this.yScale = 0;
                this.yOffset = 0;
                this.bereichseingrenzungStart = 0;
                this.bereichseingrenzungEnd = 0;
                this.anzahlWerte = 0;
                this.curveData = new short[0];
                
                this.maxValue = 0;
                this.minValue = 0;  
            }
        }
        
        /// <summary>
        /// version of serialisation
        /// </summary>
        public string Version {
            get {
                return this.version;
            }
            set {
                this.version = value;
            }
        }
        
        /// <summary>
        /// type of curve
        /// </summary>
        public CurveTypesP3 CurveType {
            get {
                return this.curveType;
            }
            set {
                this.curveType = value;
            }
        }
        
        /// <summary>
        /// Zustand of curve
        /// </summary>
        public CurveStates Status {
            get {
                return this.status;
            }
            set {
                this.status = value;
            }
        }
        
        /// <summary>
        /// Factor change index to distance
        /// </summary>
        public double XScale {
            get {
                return this.xScale;
            }
            set {
                this.xScale = value;
            }
        }
        
        /// <summary>
        /// Offset change index to distance
        /// </summary>
        public double XOffset {
            get {
                return this.xOffset;
            }
            set {
                this.xOffset = value;
            }
        }
        
        /// <summary>
        /// scale for raw value
        /// </summary>
        public double YScale {
            get {
                return this.yScale;
            }
            set {
                this.yScale = value;
            }
        }
        
        /// <summary>
        /// offset for changed value
        /// </summary>
        public double YOffset {
            get {
                return this.yOffset;
            }
            set {
                this.yOffset = value;
            }
        }
        
        /// <summary>
        /// Begin of curve data
        /// </summary>
        public double BereichseingrenzungStart {
            get {
                return this.bereichseingrenzungStart;
            }
            set {
                this.bereichseingrenzungStart = value;
            }
        }
        
        /// <summary>
        /// end of curve data
        /// </summary>
        public double BereichseingrenzungEnd {
            get {
                return this.bereichseingrenzungEnd;
            }
            set {
                this.bereichseingrenzungEnd = value;
            }
        }
        
        /// <summary>
        /// count of values
        /// </summary>
        public int AnzahlWerte {
            get {
                return this.anzahlWerte;
            }
            set {
                this.anzahlWerte = value;
            }
        }
        
        /// <summary>
        /// curve data
        /// </summary>
        public short[] CurveData {
            get {
                return this.curveData;
            }
            set {
                this.curveData = value;
            }
        }
        
        /// <summary>
        /// maximum curve value
        /// </summary>
        public double MaxValue {get {return maxValue * yScale + yOffset;}}
        
        /// <summary>
        /// minimum curve value
        /// </summary>
        public double MinValue {get {return minValue * yScale + yOffset;}}
        
        /// <summary>
        /// serialize data into a string
        /// </summary>
        public string Serialize() {
            // The field order here must match the indices read by the string constructor. The
            // trailing ';' after the hex data produces the empty twelfth part on split.
            string output = version + ";";
            output = output + ((int)curveType).ToString() + ";";
            output = output + ((int)status).ToString() + ";";
            // Doubles use ToString() with the current culture, so the decimal separator in the
            // text follows the machine's regional settings.
            output = output + xScale.ToString() + ";";
            output = output + xOffset.ToString() + ";";
            output = output + yScale.ToString() + ";";
            output = output + yOffset.ToString() + ";";
            output = output + bereichseingrenzungStart.ToString() + ";";
            output = output + bereichseingrenzungEnd.ToString() + ";";
            output = output + anzahlWerte.ToString() + ";";
            // An empty curve array is passed to ShortToHex like any other.
            output = output + ShortArray.ShortToHex(curveData) + ";";
            return output;
        }
        
        /// <summary>
        /// serialisiert die Curve in eine andere Version. Daten werden ggf. konvertiert.
        /// Daten der Curve werden durch Serialisierung nicht verändert.
        /// </summary>
        /// <param name="sToVersion">Version, in die die Daten konvertiert werden sollen</param>
        /// <returns>String, der die Curve enthält.</returns>
        public string Serialize(string sToVersion) {
            // This returns a string in the requested version without changing the object. Version
            // and samples are swapped in only for the call to Serialize and are then put back.
            string sOutput = "";
            string sCache = version;
            short[] shortCache = curveData;
            
            // Samples are converted only between "1" and "3". Any other pair of versions, or the
            // same version, writes the current samples and only changes the version label.
            if(sToVersion != version) {
                
                if(sToVersion == "1" && version == "3")
                {
                    // The work is done on a clone so the caller's array is not touched. The
                    // reference in curveData is replaced only for the duration of the call.
                    short[] back_up = (short[])curveData.Clone();
                    for(int i = 0; i < back_up.Length; i++)
                    {
                        // Going from "3" to "1", each sample becomes sample * yScale + yOffset,
                        // and 0.5 is added before the cast. The cast truncates toward zero. For
                        // example, 100 with yScale 0.5 and yOffset 10 gives 60, then 60.5, which
                        // is written as 60.
                        double raw_value = back_up[i] * yScale + yOffset;
                        // Because the cast truncates toward zero, adding 0.5 rounds up only for
                        // non-negative results. For example, -3.7 + 0.5 = -3.2 becomes -3. Results
                        // outside the short range do not keep their value.
                        back_up[i] = (short)(raw_value + 0.5);
                    }
                    curveData = back_up;
                }
                if(sToVersion == "3" && version == "1")
                {
                    short[] back_up = (short[])curveData.Clone();
                    for(int i = 0; i < back_up.Length; i++)
                    {
                        // Going from "1" to "3", each sample becomes (sample - yOffset) / yScale.
                        // For example, 60 with yOffset 10 and yScale 0.5 gives 100, then 100.5,
                        // which is written as 100. If yScale is 0 the division gives infinity or
                        // NaN before the cast.
                        double scaled_value = (back_up[i] - yOffset) / yScale;
                        back_up[i] = (short)(scaled_value + 0.5);
                    }
                    curveData = back_up;
                }
            }
            
            // Serialize reads the fields directly, so the target version and converted samples
            // must be in place before the call. The stored version and array are restored right
            // after it.
            version = sToVersion;
            sOutput = Serialize();
            version = sCache;
            curveData = shortCache;
            return sOutput;
        }
        
        /// <summary>
        /// Zustand im response message
        /// </summary>
        public enum CurveStates {
            
            /// <summary>
            /// no curve
            /// </summary>
            empty = 0,
            
            /// <summary>
            /// valid curve
            /// </summary>
            valid = 1,
            
            /// <summary>
            /// error in curve
            /// </summary>
            error = 2,
        }
        
        /// <summary>
        /// Available CurveTypes
        /// </summary>
        public enum CurveTypesP3 {
            
            /// <summary>
            /// Rohwert Curve
            /// </summary>
            rohwert = 16,
            
            /// <summary>
            /// Echo Curve
            /// </summary>
            echo = 17,
            
            /// <summary>
            /// Detektion Curve
            /// </summary>
            detektion = 18,
            
            /// <summary>
            /// FalseSignal Curve
            /// </summary>
            falseSignal = 19,
            
            /// <summary>
            /// Vergleichsecho Curve
            /// </summary>
            comparisonEcho = 20,
            
            /// <summary>
            /// Baseline
            /// </summary>
            baseline = 21,
            
            /// <summary>
            /// Differenz-Baseline
            /// </summary>
            differenceBaseline = 22,
            
            /// <summary>
            /// False signal detection curve
            /// </summary>
            detFalseSignal = 23,
            
            /// <summary>
            /// Echo compensation curve
            /// </summary>
            echokompensation = 24,
            
            /// <summary>
            /// Confirmed false signal detection curve
            /// </summary>
            detFalseSignalConfirmation = 25,
            
            /// <summary>
            /// Detection threshold of a Flex device
            /// </summary>
            threshold = 26,
        }
    }
    
    /// <summary>
    /// Container class for false signals for dtm
    /// </summary>
    [System.SerializableAttribute()]
    public class FalseSignalsDataP3 {
        
        private int iFalseSignalsCount;
        
        private string sVersion;
        
        private CurveStates status;
        
        private FalseSignalDataElementP3[] falseSignalDataP3;
        
        /// <summary>
        /// initialise for xml deserialisation
        /// </summary>
        public FalseSignalsDataP3() {
            this.sVersion = "1";
            this.iFalseSignalsCount = 0;
            this.status = CurveStates.empty;
            this.falseSignalDataP3 = new FalseSignalDataElementP3[0];
        }
        
        /// <summary>
        /// version of serialisation
        /// </summary>
        public string Version {
            get {
                return this.sVersion;
            }
            set {
                this.sVersion = value;
            }
        }
        
        /// <summary>
        /// Zustand der Curve
        /// </summary>
        public CurveStates Status {
            get {
                return this.status;
            }
            set {
                this.status = value;
            }
        }
        
        /// <summary>
        /// Count of false signals
        /// </summary>
        public int FalseSignalsCount {
            get {
                return this.iFalseSignalsCount;
            }
            set {
                this.iFalseSignalsCount = value;
            }
        }
        
        /// <summary>
        /// false signal data
        /// </summary>
        public FalseSignalDataElementP3[] FalseSignalDataP3 {
            get {
                return this.falseSignalDataP3;
            }
            set {
                this.falseSignalDataP3 = value;
            }
        }
        
        /// <summary>
        /// serialize data into a string
        /// </summary>
        public string Serialize() {
            // When the state is not valid, the count is set to 0 on the object itself, not just in
            // the output. After this call FalseSignalsCount reads 0 and no elements are written.
            if (this.status != CurveStates.valid)
                iFalseSignalsCount = 0;
            
            // The header is version, count and state, followed by four fields per element.
            // DeSerialize reads the count back from parts[1].
            string output = sVersion + ";";
            output = output + iFalseSignalsCount.ToString() + ";";
            output = output + ((int)this.status ).ToString() + ";" ;
            // The loop is bounded by both the count and the array length. If the array is shorter
            // than the count, the header still states the larger count but fewer elements follow.
            for ( int i=0;i<iFalseSignalsCount;i++ )
                if ( i < this.falseSignalDataP3.Length)
                    output += this.falseSignalDataP3[i].Serialize();
            return output;
        }
        
        /// <summary>
        /// deserialize string into structure
        /// </summary>
        public static FalseSignalsDataP3 DeSerialize(string data) {
            FalseSignalsDataP3 retVal = new FalseSignalsDataP3();
            // Fewer than three parts returns null. Anything else builds an object even if the
            // element fields are short.
            string[] parts = data.Split( ';');
            if( parts.Length < 3)
                return null;
            else {
                retVal.Version = parts[0];
                // Here int.Parse is used, unlike the helper parsers elsewhere. A negative count
                // makes the array allocation on the following lines throw.
                retVal.iFalseSignalsCount = int.Parse( parts[1]);
                // This enum is separate from CurveDataP3.CurveStates. The values are carried
                // across as plain ints, which share the same numbers 0..2.
                retVal.Status = (CurveStates)(int.Parse( parts[2] ));
                // The array always has the stated count. Slots without enough text after them stay
                // null.
                retVal.FalseSignalDataP3 = new FalseSignalDataElementP3[retVal.iFalseSignalsCount];
                // Element fields start after the three header parts. Each successful element
                // advances j by four through the ref parameter.
                int j = 3;
                for( int i=0;i<retVal.iFalseSignalsCount;i++)
                    if ( j < parts.Length)
                    {
                        // This returns null when fewer than four parts remain from j, and j is
                        // then left unchanged. Later iterations therefore also get null.
                        FalseSignalDataElementP3 temp = FalseSignalDataElementP3.DeSerialize( parts, ref j);
                        retVal.FalseSignalDataP3[i] = temp;
                    }
                return retVal;
            }
        }
        
        /// <summary>
        /// Zustand der Curve
        /// </summary>
        public enum CurveStates {
            
            /// <summary>
            /// leere Daten
            /// </summary>
            empty = 0,
            
            /// <summary>
            /// Daten ok
            /// </summary>
            valid = 1,
            
            /// <summary>
            /// Fehler bei der Daten
            /// </summary>
            error = 2,
        }
    }
    
    /// <summary>
    /// structure for store a false signal
    /// </summary>
    [System.SerializableAttribute()]
    public class FalseSignalDataElementP3 {
        
        private int idNr;
        
        private double dBegin;
        
        private double dEnd;
        
        private double dAmplitude;
        
        /// <summary>
        /// constructor for fresh object
        /// </summary>
        public FalseSignalDataElementP3() {
            this.idNr = 0;
            this.dBegin = 0.0;
            this.dEnd = 0.0;
            this.dAmplitude = 0.0;
        }
        
        /// <summary>
        /// serialisiert die Daten in einen String
        /// </summary>
        /// <returns>serialiserte Daten</returns>
        public string Serialize() {
            string s = "";
            // The id is written with no decimals. Begin, End and Amplitude use "0.###", which
            // rounds to at most three decimals with the culture's separator. For example, 1.23456
            // becomes "1.235" and 2.0 becomes "2".
            s = s + String.Format("{0:0}", IdNr) + ";";
            s = s + String.Format("{0:0.###}", Begin) + ";";
            s = s + String.Format("{0:0.###}", End) + ";";
            s = s + String.Format("{0:0.###}", Amplitude) + ";";
            return s;
        }
        
        /// <summary>
        /// deserialisiert die Daten aus einem String
        /// </summary>
        /// <param name="s">string, der die Curve-Daten enthält.</param>
        /// <param name="index">übergebener Index wo die daten starten. 
        /// abgelegt wird der index, wo die daten von einer Curve enden.</param>
        /// <returns>wenn deserialisieren funktioniert, wird ein Objekt der Klasse erstellt, 
        /// if an error occurs, null is returned</returns>
        public static FalseSignalDataElementP3 DeSerialize( string[] s, ref int index)
        {
            // The object is created before the length check but is returned only when four fields
            // are available at index.
            FalseSignalDataElementP3 retVal = new FalseSignalDataElementP3();
            // The fields index through index+3 must exist. The condition is Length < index + 4, so
            // exactly four remaining parts are enough.
            if ( s.Length < (4 + index)) {
                return null;
            }else {
                retVal.IdNr = DtmMethodsBase.IntParse( s[index] );
                retVal.Begin = DtmMethodsBase.DoubleParse( s[1+index] );
                retVal.End = DtmMethodsBase.DoubleParse( s[2+index] );
                retVal.Amplitude = DtmMethodsBase.DoubleParse( s[3+index] );
                // The caller's index moves past the four consumed parts only on success, so the
                // next element starts right after this one.
                index = index + 4;
                return retVal;
            }
        }
        
        /// <summary>
        /// gibt die Idnr des Wertes aus
        /// </summary>
        public int IdNr {
            get {
                return this.idNr;
            }
            set {
                this.idNr = value;
            }
        }
        
        /// <summary>
        /// Begin des Fehlers
        /// </summary>
        public double Begin {
            get {
                return this.dBegin;
            }
            set {
                this.dBegin = value;
            }
        }
        
        /// <summary>
        /// Ende des Fehlers
        /// </summary>
        public double End {
            get {
                return this.dEnd;
            }
            set {
                this.dEnd = value;
            }
        }
        
        /// <summary>
        /// Amplitude des Fehlers
        /// </summary>
        public double Amplitude {
            get {
                return this.dAmplitude;
            }
            set {
                this.dAmplitude = value;
            }
        }
    }
    
    /// <summary>
    /// This holds the level-echo details for a single echo curve. It is exchanged as twelve
    /// ';'-terminated fields in the order Serialize writes them.
    /// </summary>
    [System.SerializableAttribute()]
    public class AdditionalInformationEchoCurveP3 {
        // Referenzposition
        public double Referenceposition;
        public double ReferenceMaxPosition;
        
        // Minjustage
        public double MinAdjustment;
        
        // Maxjustage
        public double MaxAdjustment;
        
        public double VesselHeight;
        
        public int LevelEchoId;
        
        public int LevelEchoStatus;
        
        public double FocusRangeStart;
        
        public double FocusRangeEnd;
        
        public double Distance;

        public int DistanceStatus;

        public double AddRange;

        /// <summary>
        /// serialisiert die Daten in einen String
        /// </summary>
        /// <returns>serialisierte Daten</returns>
        public string Serialize() {
            string s = "";
            // Doubles use "0.###" and are cut to three decimals in the current culture. Ids and
            // status values use "0". The order must match DeSerialize.
            s = s + String.Format("{0:0.###}", Referenceposition) + ";";
            s = s + String.Format("{0:0.###}", ReferenceMaxPosition) + ";";
            s = s + String.Format("{0:0.###}", MinAdjustment) + ";";
            s = s + String.Format("{0:0.###}", MaxAdjustment) + ";";
            s = s + String.Format("{0:0.###}", VesselHeight) + ";";
            s = s + String.Format("{0:0}", LevelEchoId) + ";";
            s = s + String.Format("{0:0}", LevelEchoStatus) + ";";
            s = s + String.Format("{0:0.###}", FocusRangeStart) + ";";
            s = s + String.Format("{0:0.###}", FocusRangeEnd) + ";";
            s = s + String.Format("{0:0.###}", Distance) + ";";
            s = s + String.Format("{0:0}", DistanceStatus) + ";";
            s = s + String.Format("{0:0.###}", AddRange) + ";";
            
            return s;
        }
        
        /// <summary>
        /// deserialisiert die Daten aus einem String
        /// </summary>
        /// <returns>wenn deserialisieren funktioniert, wird ein Objekt der Klasse erstellt, 
        /// if an error occurs, null is returned</returns>
        public static AdditionalInformationEchoCurveP3 DeSerialize( string data)
        {
            AdditionalInformationEchoCurveP3 retVal = new AdditionalInformationEchoCurveP3();
            
            int index = 0;
            string[] s = data.Split( ';');
            // At least eleven parts are required. Serialize output always gives thirteen because
            // of the trailing ';', and shorter text returns null.
            if ( s.Length < (11)) {
                return null;
            }else {
                
                retVal.Referenceposition = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.ReferenceMaxPosition = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.MinAdjustment = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.MaxAdjustment = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.VesselHeight = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.LevelEchoId = DtmMethodsBase.IntParse( s[index++] );
                retVal.LevelEchoStatus = DtmMethodsBase.IntParse( s[index++]);
                retVal.FocusRangeStart = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.FocusRangeEnd = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.Distance = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.DistanceStatus = DtmMethodsBase.IntParse( s[index++] );
                // AddRange is the twelfth field and is optional. Text with only eleven fields gets
                // AddRange 1.0, while a freshly constructed object has 0.
                if( s.Length >= 12)
                    retVal.AddRange = DtmMethodsBase.DoubleParse(s[index++]);
                else
                    retVal.AddRange = 1.0;
                
                return retVal;
            }
        }
    }
    
    /// <summary>
    /// This holds the details for a total level and an interface layer. It is exchanged as twenty
    /// ';'-terminated fields in the order Serialize writes them.
    /// </summary>
    [System.SerializableAttribute()]
    public class AdditionalInformationEchoCurveP3Flex {
        
        public double AbgleichMinGesamtfuellstand;
        
        public double AbgleichMaxGesamtfuellstand;
        
        public int EchoStatusGesamtfuellstand;
        
        public int EchoIDGesamtfuellstand;
        
        public double MesswertGesamtfuellstand;

        public int MesswertstatusGesamtfuellstand;
        
        public double FokussierbereichAnfang;
        
        public double FokussierbereichEnde;
        
        // Trennschicht
        public double AbgleichMinTrennschicht;
        
        public double AbgleichMaxTrennschicht;
        
        public int EchoStatusTrennschicht;
        
        public int EchoIDTrennschicht;
        
        public double MesswertTrennschicht;
        
        public int MesswertstatusTrennschicht;
        
        public double FokussierbereichTrennschichtAnfang;
        
        public double FokussierbereichTrennschichtEnde;
        
        // Allgemeine Dinge
        public double SicherheitAmSondenende;
        
        public double SondenLaenge;
        
        public bool TrennschichtAktiv;
        
        public double EndeWirksameStoersignalausblendung;
        
        /// <summary>
        /// serialisiert die Daten in einen String
        /// </summary>
        /// <returns>serialisierte Daten</returns>
        public string Serialize() {
            string s = "";
            s = s + String.Format("{0:0.###}", AbgleichMinGesamtfuellstand) + ";";
            s = s + String.Format("{0:0.###}", AbgleichMaxGesamtfuellstand) + ";";
            s = s + String.Format("{0:0}", EchoStatusGesamtfuellstand) + ";";
            s = s + String.Format("{0:0}", EchoIDGesamtfuellstand) + ";";
            s = s + String.Format("{0:0.###}", MesswertGesamtfuellstand) + ";";
            s = s + String.Format("{0:0}", MesswertstatusGesamtfuellstand) + ";";
            s = s + String.Format("{0:0.###}", FokussierbereichAnfang) + ";";
            s = s + String.Format("{0:0.###}", FokussierbereichEnde) + ";";
            s = s + String.Format("{0:0.###}", AbgleichMinTrennschicht) + ";";
            s = s + String.Format("{0:0.###}", AbgleichMaxTrennschicht) + ";";
            s = s + String.Format("{0:0}", EchoStatusTrennschicht) + ";";
            s = s + String.Format("{0:0}", EchoIDTrennschicht) + ";";
            s = s + String.Format("{0:0.###}", MesswertTrennschicht) + ";";
            s = s + String.Format("{0:0}", MesswertstatusTrennschicht) + ";";
            s = s + String.Format("{0:0.###}", FokussierbereichTrennschichtAnfang) + ";";
            s = s + String.Format("{0:0.###}", FokussierbereichTrennschichtEnde) + ";";
            s = s + String.Format("{0:0.###}", SicherheitAmSondenende) + ";";
            s = s + String.Format("{0:0.###}", SondenLaenge) + ";";
            // The flag is written as 1 or 0. DeSerialize treats only the exact value 1 as true.
            s = s + String.Format("{0:0}", TrennschichtAktiv?1:0) + ";";
            s = s + String.Format("{0:0.###}", EndeWirksameStoersignalausblendung) + ";";
            return s;
        }
        
        /// <summary>
        /// deserialisiert die Daten aus einem String
        /// </summary>
        /// <returns>wenn deserialisieren funktioniert, wird ein Objekt der Klasse erstellt, 
        /// if an error occurs, null is returned</returns>
        public static AdditionalInformationEchoCurveP3Flex DeSerialize( string data) {
            AdditionalInformationEchoCurveP3Flex retVal = new AdditionalInformationEchoCurveP3Flex();
            int index = 0;
            string[] s = data.Split(';');
            // The first nineteen fields are required. The twentieth is optional, and without it
            // EndeWirksameStoersignalausblendung stays 0.
            if ( s.Length < 19 ) {
                return null;
            }else {
                retVal.AbgleichMinGesamtfuellstand = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.AbgleichMaxGesamtfuellstand = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.EchoStatusGesamtfuellstand = DtmMethodsBase.IntParse( s[index++] );
                retVal.EchoIDGesamtfuellstand = DtmMethodsBase.IntParse( s[index++]);
                retVal.MesswertGesamtfuellstand = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.MesswertstatusGesamtfuellstand = DtmMethodsBase.IntParse( s[index++]);
                retVal.FokussierbereichAnfang = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.FokussierbereichEnde = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.AbgleichMinTrennschicht = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.AbgleichMaxTrennschicht = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.EchoStatusTrennschicht = DtmMethodsBase.IntParse( s[index++]);
                retVal.EchoIDTrennschicht = DtmMethodsBase.IntParse( s[index++]);
                retVal.MesswertTrennschicht = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.MesswertstatusTrennschicht = DtmMethodsBase.IntParse( s[index++]);
                retVal.FokussierbereichTrennschichtAnfang = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.FokussierbereichTrennschichtEnde = DtmMethodsBase.DoubleParse( s[index++]);
                retVal.SicherheitAmSondenende = DtmMethodsBase.DoubleParse( s[index++] );
                retVal.SondenLaenge = DtmMethodsBase.DoubleParse( s[index++]);
                // Any value other than 1, including 2 or -1, reads as false.
                retVal.TrennschichtAktiv = DtmMethodsBase.IntParse( s[index++]) == 1;
                if( s.Length >= 20)
                    retVal.EndeWirksameStoersignalausblendung = DtmMethodsBase.DoubleParse(s[index++]);
                return retVal;
            }
        }
    }
    
    /// <summary>
    /// This holds the overfill curve and its state. It is exchanged as eleven ';'-terminated fields
    /// in a layout that differs from CurveDataP3, so field 3 onward do not line up with it.
    /// </summary>
    [System.SerializableAttribute()]
    public class OverfillingDetectionDataP3 {
        
        private string version;
        
        private DetectionDataP3Type curveType;
        
        /// <summary>
        /// This reuses CurveDataP3.CurveStates, so its state numbers are the same 0..2.
        /// </summary>
        private CurveDataP3.CurveStates status;
        
        private double overfillLimit;
        
        private bool overfilled;
        
        /// <summary>
        /// Factor change index to distance
        /// </summary>
        private double xScale;
        
        /// <summary>
        /// Offset change index to distance
        /// </summary>
        private double xOffset;
        
        /// <summary>
        /// scale for raw value
        /// </summary>
        private double yScale;
        
        /// <summary>
        /// counter of the last point actualized
        /// </summary>
        private int lastActualizedPoint;
        
        /// <summary>
        /// count of points of curvedata
        /// </summary>
        private int anzahlWerte;
        
        /// <summary>
        /// curvedata for dtm
        /// </summary>
        private short[] curveData;

        /// <summary>
        /// initialise for xml deserialisation
        /// </summary>
        public OverfillingDetectionDataP3() {
            this.version = "1";
            this.curveType = DetectionDataP3Type.overfill;
            this.status = CurveDataP3.CurveStates.empty;
            this.overfillLimit = 0;
            this.overfilled = false;
            this.xScale = 0;
            this.xOffset = 0;
            this.yScale = 0;
            this.lastActualizedPoint = 0;
            this.anzahlWerte = 0;
            this.curveData = new short[0];
        }
        
        /// <summary>
        /// constructor for OverfillingDetectionDataP3
        /// </summary>
        /// <param name="type">curve type</param>
        public OverfillingDetectionDataP3(DetectionDataP3Type type) {
            this.version = "1";
            this.curveType = type;
            this.status = CurveDataP3.CurveStates.empty;
            this.overfillLimit = 0;
            this.overfilled = false;
            this.xScale = 0;
            this.xOffset = 0;
            this.yScale = 0;
            this.lastActualizedPoint = 0;
            this.anzahlWerte = 0;
            this.curveData = new short[0];
        }
        
        /// <summary>
        /// constructor for OverfillingDetectionDataP3
        /// </summary>
        /// <param name="data">deserialize data</param>
        public OverfillingDetectionDataP3(string data) {
            string[] dataArray = data.Split( ';');
            // Eleven or more parts are treated as a record. Shorter text gives the same defaults
            // as the parameterless constructor.
            if(dataArray.Length > 10) {
                this.version = dataArray[0];
                // The number is cast without a check, so values other than 32 are kept as unnamed
                // DetectionDataP3Type values.
                this.curveType = (DetectionDataP3Type)(int.Parse(dataArray[1]));
                this.status = (CurveDataP3.CurveStates)(DtmMethodsBase.IntParse(dataArray[2]));
                this.overfillLimit = DtmMethodsBase.DoubleParse(dataArray[3]);
                // Any non-zero number counts as overfilled. Serialize writes only 1 or 0.
                this.overfilled = (DtmMethodsBase.IntParse(dataArray[4]) != 0);
                this.xScale = DtmMethodsBase.DoubleParse(dataArray[5]);
                this.xOffset = DtmMethodsBase.DoubleParse(dataArray[6]);
                this.yScale = DtmMethodsBase.DoubleParse(dataArray[7]);
                this.lastActualizedPoint = DtmMethodsBase.IntParse(dataArray[8]);
                this.anzahlWerte = DtmMethodsBase.IntParse(dataArray[9]);
                // There is no min or max scan here. This class exposes no scaled limits over the
                // samples.
                this.curveData = ShortArray.HexToShort(dataArray[10]);
            } else {
                this.version = "1";
                this.curveType = DetectionDataP3Type.overfill;
                this.status = CurveDataP3.CurveStates.empty;
                this.overfillLimit = 0;
                this.overfilled = false;
                this.xScale = 0;
                this.xOffset = 0;
                this.yScale = 0;
                this.lastActualizedPoint = 0;
                this.anzahlWerte = 0;
                this.curveData = new short[0];
            }
        }
        
        /// <summary>
        /// version of serialisation
        /// </summary>
        public string Version {
            get {
                return this.version;
            }
            set {
                this.version = value;
            }
        }
        /// <summary>
        /// type of curve
        /// </summary>
        public DetectionDataP3Type CurveType {
            get {
                return this.curveType;
            }
            set {
                this.curveType = value;
            }
        }
        /// <summary>
        /// Zustand of curve
        /// </summary>
        public CurveDataP3.CurveStates Status {
            get {
                return this.status;
            }
            set {
                this.status = value;
            }
        }
        
        /// <summary>
        /// Factor change index to distance
        /// </summary>
        public double XScale {
            get {
                return this.xScale;
            }
            set {
                this.xScale = value;
            }
        }
        
        /// <summary>
        /// Offset change index to distance
        /// </summary>
        public double XOffset {
            get {
                return this.xOffset;
            }
            set {
                this.xOffset = value;
            }
        }
        
        /// <summary>
        /// scale for raw value
        /// </summary>
        public double YScale {
            get {
                return this.yScale;
            }
            set {
                this.yScale = value;
            }
        }
        
        /// <summary>
        /// count of values
        /// </summary>
        public int AnzahlWerte {
            get {
                return this.anzahlWerte;
            }
            set {
                this.anzahlWerte = value;
            }
        }
        
        /// <summary>
        /// curve data
        /// </summary>
        public short[] CurveData {
            get {
                return this.curveData;
            }
            set {
                this.curveData = value;
            }
        }
        
        /// <summary>
        /// overfill state
        /// </summary>
        public bool Overfilled {
            get {
                return this.overfilled;
            }
            set {
                this.overfilled = value;
            }
        }
        
        /// <summary>
        /// overfill limit
        /// </summary>
        public double OverfillLimit {
            get {
                return this.overfillLimit;
            }
            set {
                this.overfillLimit = value;
            }
        }
        
        /// <summary>
        /// last actualized point (index) of the curve
        /// </summary>
        public int LastActualizedPoint {
            get {
                return this.lastActualizedPoint;
            }
            set {
                this.lastActualizedPoint = value;
            }
        }
        
        /// <summary>
        /// serialize data into a string
        /// </summary>
        public string Serialize() {
            // The field order must match the indices read by the string constructor. The trailing
            // ';' yields an empty last part on split.
            string output = version + ";";
            output = output + ((int)curveType).ToString() + ";";
            output = output + ((int)status).ToString() + ";";
            output = output + overfillLimit.ToString() + ";";
            output = output + (overfilled?"1":"0") + ";";
            output = output + xScale.ToString() + ";";
            output = output + xOffset.ToString() + ";";
            output = output + yScale.ToString() + ";";
            output = output + lastActualizedPoint.ToString() + ";";
            output = output + anzahlWerte.ToString() + ";";
            output = output + ShortArray.ShortToHex(curveData) + ";";
            return output;
        }
        
        /// <summary>
        /// serialisiert die Curve in eine andere Version.
        /// Daten der Curve werden durch Serialisierung nicht verändert.
        /// </summary>
        /// <param name="sToVersion">Version, in die die Daten serialisiert werden sollen</param>
        /// <returns>String, der die Curve enthält.</returns>
        public string Serialize(string sToVersion) {
            // Only the version label changes for the output. The samples are written unconverted
            // for every target version, and the stored version is restored afterwards.
            string sOutput = "";
            string sCache = version;
            short[] shortCache = curveData;
            
            version = sToVersion;
            sOutput = Serialize();
            version = sCache;
            curveData = shortCache;
            return sOutput;
        }
        
        /// <summary>
        /// Available DetectionTypes
        /// </summary>
        public enum DetectionDataP3Type {
            
            /// <summary>
            /// Overfill
            /// </summary>
            overfill = 32,
        }
    }
}
