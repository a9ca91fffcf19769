/*
 * Holds a detection threshold curve with a positive and a negative branch, each made of X and Y
 * arrays of equal length, and converts it to and from a single text record. The string constructor
 * splits the record on ';' into version, count and four '|'-separated value lists. While parsing,
 * it also records the smallest and largest Y value of each branch. Serialize writes the same
 * layout back with invariant-culture numbers, so its output can be read by the string constructor
 * again. The index getters return 0 for positions past the end instead of throwing.
 */
#region Using directives

using System;
using System.Globalization;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Repräsentiert die Detektionsschwelle für das Flex-seriell-Interfaceprotokoll
    /// auch Profilfilter genannt
    /// </summary>
    [Serializable]
    public class DetectionCurveDataFlexP3
    {
        /// <summary>
        /// Versionsnummer der Detektionsschwellendaten
        /// </summary>
        string version;
        /// <summary>
        /// Anzahl Werte
        /// </summary>
        int anzahlWerte;

        /// <summary>
        /// X-Werte der Detektionsschwelle
        /// </summary>
        float[] faSchwellwertX_positiv;
        /// <summary>
        /// Y-Werte der Detektionsschwelle
        /// </summary>
        float[] faSchwellwertY_positiv;

        /// <summary>
        /// X-Werte der Detektionsschwelle
        /// </summary>
        float[] faSchwellwertX_negativ;
        /// <summary>
        /// Y-Werte der Detektionsschwelle
        /// </summary>
        float[] faSchwellwertY_negativ;

        /// <summary>
        /// Smallest and largest Y value of the positive branch; set only by the string constructor
        /// and not updated when arrays are replaced through the properties.
        /// </summary>
        float minValue_pos;
        float maxValue_pos;

        /// <summary>
        /// Same for the negative branch; the X values take no part in either range.
        /// </summary>
        float minValue_neg;
        float maxValue_neg;

        /// <summary>
        /// Leaves all four arrays null and the count 0, and the range fields keep their default 0;
        /// arrays must be assigned before Serialize or the index getters are used.
        /// </summary>
        public DetectionCurveDataFlexP3()
        {
            this.version = "1";
            this.faSchwellwertX_positiv = null;
            this.faSchwellwertY_positiv = null;

            this.faSchwellwertX_negativ = null;
            this.faSchwellwertY_negativ = null;

            this.anzahlWerte = 0;
        }

        /// <summary>
        /// Expects 'version;count;xPos;yPos;xNeg;yNeg' with each list separated by '|'. Example:
        /// "1;3;0|1|2|;3|-1.5|7|;0|1|2|;2|2|2|" gives a count of 3, a positive range of -1.5 to 7
        /// and a negative range of 2 to 2.
        /// </summary>
        public DetectionCurveDataFlexP3(string data)
        {
            // Ranges start at 0 so that a record with a count of 0, or one that is too short,
            // reports 0 for all four.
            this.minValue_pos = 0;
            this.maxValue_pos = 0;

            this.minValue_neg = 0;
            this.maxValue_neg = 0;

            string[] faWerteListe = data.Split(';');

            // Fewer than six fields is treated as an empty curve; fields past the sixth, such as
            // the empty one after Serialize's final ';', are ignored.
            if (faWerteListe.Length >= 6)
            {
                this.version = faWerteListe[0];
                this.anzahlWerte = DtmMethodsBase.IntParse(faWerteListe[1]);

                // With at least one value the ranges start at the opposite extremes, so the first
                // Y value read becomes both minimum and maximum.
                if (this.anzahlWerte > 0)
                {
                    this.minValue_pos = float.MaxValue;
                    this.maxValue_pos = float.MinValue;

                    this.minValue_neg = float.MaxValue;
                    this.maxValue_neg = float.MinValue;
                }

                // Exactly count entries are read from each list: extra entries, such as the empty
                // one after a trailing '|', are ignored, while a list with fewer entries raises
                // IndexOutOfRangeException.
                string[] xPositiv = faWerteListe[2].Split('|');
                this.faSchwellwertX_positiv = new float[this.anzahlWerte];
                for (int i = 0; i < this.anzahlWerte; i++)
                {
                    this.faSchwellwertX_positiv[i] = (float)DtmMethodsBase.DoubleParse(xPositiv[i]);
                }

                string[] yPositiv = faWerteListe[3].Split('|');
                this.faSchwellwertY_positiv = new float[this.anzahlWerte];
                for (int i = 0; i < this.anzahlWerte; i++)
                {
                    this.faSchwellwertY_positiv[i] = (float)DtmMethodsBase.DoubleParse(yPositiv[i]);
                    // Only Y values feed the range; minimum and maximum are checked independently,
                    // so one value can set both.
                    if (minValue_pos > faSchwellwertY_positiv[i])
                        minValue_pos = faSchwellwertY_positiv[i];

                    if (maxValue_pos < faSchwellwertY_positiv[i])
                        maxValue_pos = faSchwellwertY_positiv[i];
                }

                string[] xNegativ = faWerteListe[4].Split('|');
                this.faSchwellwertX_negativ = new float[this.anzahlWerte];
                for (int i = 0; i < this.anzahlWerte; i++)
                {
                    this.faSchwellwertX_negativ[i] = (float)DtmMethodsBase.DoubleParse(xNegativ[i]);
                }

                string[] yNegativ = faWerteListe[5].Split('|');
                this.faSchwellwertY_negativ = new float[this.anzahlWerte];
                for (int i = 0; i < this.anzahlWerte; i++)
                {
                    this.faSchwellwertY_negativ[i] = (float)DtmMethodsBase.DoubleParse(yNegativ[i]);
                    if (minValue_neg > faSchwellwertY_negativ[i])
                        minValue_neg = faSchwellwertY_negativ[i];

                    if (maxValue_neg < faSchwellwertY_negativ[i])
                        maxValue_neg = faSchwellwertY_negativ[i];
                }
            }
            else
            {
                // Short input yields version "1" and empty, not null, arrays, so Serialize and the
                // getters still work on the result.
                this.version = "1";
                this.anzahlWerte = 0;

                this.faSchwellwertX_positiv = new float[0];
                this.faSchwellwertY_positiv = new float[0];

                this.faSchwellwertX_negativ = new float[0];
                this.faSchwellwertY_negativ = new float[0];
            }
        }

        public string Version
        {
            get { return version; }
            set { this.version = value; }
        }

        /// <summary>
        /// Die Anzahl der Stützwerte
        /// </summary>
        public int AnzahlWerte
        {
            get { return this.anzahlWerte; }
            set { this.anzahlWerte = value; }
        }

        /// <summary>
        /// Die X-Werte der Detektionsschwelle
        /// </summary>
        public float[] SchwellwertX_positiv
        {
            get { return this.faSchwellwertX_positiv; }
            set { this.faSchwellwertX_positiv = value; }
        }

        /// <summary>
        /// Die Y-werte der Detektionsschwelle (dB)
        /// </summary>
        public float[] SchwellwertY_positiv
        {
            get { return this.faSchwellwertY_positiv; }
            set { this.faSchwellwertY_positiv = value; }
        }

        /// <summary>
        /// Die X-Werte der Detektionsschwelle
        /// </summary>
        public float[] SchwellwertX_negativ
        {
            get { return this.faSchwellwertX_negativ; }
            set { this.faSchwellwertX_negativ = value; }
        }

        /// <summary>
        /// Die Y-werte der Detektionsschwelle (dB)
        /// </summary>
        public float[] SchwellwertY_negativ
        {
            get { return this.faSchwellwertY_negativ; }
            set { this.faSchwellwertY_negativ = value; }
        }

        /// <summary>
        /// Gibt den X-Wert des angegebenen Schwellwerts zurück
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public float GetSchwellwertX_positiv(int iIndex)
        {
            // Only the upper bound is checked: indices at or beyond the array length return 0.
            if (iIndex < this.faSchwellwertX_positiv.Length)
                return this.faSchwellwertX_positiv[iIndex];
            return 0;
        }

        /// <summary>
        /// Gibt den Y-Wert des angegebenen Schwellwerts zurück
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public float GetSchwellwertY_positiv(int iIndex)
        {
            if (iIndex < this.faSchwellwertY_positiv.Length)
                return this.faSchwellwertY_positiv[iIndex];
            return 0;
        }

        /// <summary>
        /// Gibt den X-Wert des angegebenen Schwellwerts zurück
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public float GetSchwellwertX_negativ(int iIndex)
        {
            if (iIndex < this.faSchwellwertX_negativ.Length)
                return this.faSchwellwertX_negativ[iIndex];
            return 0;
        }

        /// <summary>
        /// Gibt den Y-Wert des angegebenen Schwellwerts zurück
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public float GetSchwellwertY_negativ(int iIndex)
        {
            if (iIndex < this.faSchwellwertY_negativ.Length)
                return this.faSchwellwertY_negativ[iIndex];
            return 0;
        }

        /// <summary>
        /// The four range properties are read-only and reflect the Y arrays as parsed by the string
        /// constructor.
        /// </summary>
        public float MaxValue_positiv
        {
            get { return maxValue_pos; }
        }

        public float MinValue_positiv
        {
            get { return minValue_pos; }

        }

        public float MaxValue_negativ
        {
            get { return maxValue_neg; }
        }

        public float MinValue_negativ
        {
            get { return minValue_neg; }

        }

        /// <summary>
        /// Serialisiert die Schwellenwerte in einen String
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            // Writes 'version;count;' and then each array as values each followed by '|' and
            // closed by ';'. For version "1", count 2 and positive X {0, 1.5}, the output starts
            // "1;2;0|1.5|;". The count comes from the field while the loops run over the actual
            // array lengths, so the two must agree for the string constructor to read the record
            // back.
            string serString = this.version + ";";
            serString += this.anzahlWerte.ToString() + ";";

            for (int i = 0; i < faSchwellwertX_positiv.Length; i++)
            {
                // Invariant culture keeps '.' as the decimal separator, so the text does not
                // depend on the machine locale.
                serString += faSchwellwertX_positiv[i].ToString(CultureInfo.InvariantCulture) + "|";

            }

            serString += ";";

            for (int i = 0; i < faSchwellwertY_positiv.Length; i++)
            {
                serString += faSchwellwertY_positiv[i].ToString(CultureInfo.InvariantCulture) + "|";
            }

            serString += ";";

            for (int i = 0; i < faSchwellwertX_negativ.Length; i++)
            {
                serString += faSchwellwertX_negativ[i].ToString(CultureInfo.InvariantCulture) + "|";
            }

            serString += ";";

            for (int i = 0; i < faSchwellwertY_negativ.Length; i++)
            {
                serString += faSchwellwertY_negativ[i].ToString(CultureInfo.InvariantCulture) + "|";
            }

            // The closing ';' after the last list produces a seventh, empty field when parsed,
            // which the constructor ignores.
            serString += ";";


            return serString;
        }

    }
}; //end namespace ZALVAREN.EddDtmSuite.Runtime
