/*
 * Decodes one block of level and interface measurement settings and results from a byte buffer,
 * fills the public fields in a fixed wire order and moves the caller's shared index past the
 * block. Read takes a version byte and a length byte first. The length, not the number of bytes
 * parsed, decides where the index ends, so any trailing bytes in the block are skipped. Version 2
 * and later carry one extra float after the fixed fields.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class AdditionalInformationEchoCurveFlex : EchoDataItem
    {
        public float AbgleichMinGesamtfuellstand;
        public float AbgleichMaxGesamtfuellstand;
        public byte EchoStatusGesamtfuellstand;
        public ushort EchoIDGesamtfuellstand;
        public float MesswertGesamtfuellstand;
        public byte MesswertstatusGesamtfuellstand;
        public float FokussierbereichAnfang;
        public float FokussierbereichEnde;
        public float AbgleichMinTrennschicht;
        public float AbgleichMaxTrennschicht;
        public byte EchoStatusTrennschicht;
        public ushort EchoIDTrennschicht;
        public float MesswertTrennschicht;
        public byte MesswertstatusTrennschicht;
        public float FokussierbereichTrennschichtAnfang;
        public float FokussierbereichTrennschichtEnde;
        public float SicherheitAmSondenende;
        public float SondenLaenge;
        /// <summary>
        /// Set to true for any nonzero byte, not only for 1.
        /// </summary>
        public bool TrennschichtAktiv;
        /// <summary>
        /// Read only when Version is 2 or higher; for older blocks it keeps whatever value it had
        /// before Read.
        /// </summary>
        public float EndeWirksameStoersignalausblendung;
     
       
        public AdditionalInformationEchoCurveFlex(CurveTypes curveType)
            : base(curveType)
        {

        }

        /// <summary>
        /// Returns false when the buffer is too short, and by then idx may already have moved past
        /// the two header bytes, so a caller that retries must restore it. Floats and 16-bit IDs
        /// are decoded by the DtmLibrary helpers at the current index, which is then advanced by
        /// the field size.
        /// </summary>
        public override bool Read(byte[] data, ref int idx)
        {
            // Check length
            //Length [byte] | Kein | 1
            //Version[byte] | Kein | 1
            //FieldRadar: AbgleichMin[Float] | m | 4
            //FieldRadar: AbgleichMax[Float] | m | 4
            //StatusEcho Gesamtfüllstand[byte] | Kein | 1
            //ID Echo Gesamtfüllstand[UInt16] | Kein | 2
            //Messwert Gesamtfüllstand[Float] | m | 4
            //Messwert Status[byte] | Kein | 1
            //Focusbereich Anfang[Float] | m | 4
            //Focusbereich Ende[Float] | m | 4
            //Abgleich Trennschicht Anfang[Float] | m | 4
            //Abgleich Trennschicht Ende[Float] | m | 4
            //Status Echo Trennschicht[byte] | Kein | 1
            // Echo-ID Trennschicht[UInt16]
            //Messwert Trennschicht[Float] | m | 4
            //Messwert Status Trennschicht [byte] | Kein |  1
            //Focussierbereich Trennschicht Anfang[Float] | m | 4
            //Focussierbereich Trennschicht Ende[Float] | m | 4
            //Sicherheit am Sondenende [Float] | m | 4
            //Sondenlänge [Float] | m | 4
            //Eigenprodukt aktiv[byte] | Kein | 1
            //End of Line, Sync data bits, unused[Byte] | Kein | 1
            if (idx + 2 >= data.Length)
                return false;
            Version = data[idx++];
            byte length = data[idx++];
            // End of the block as declared by the length byte, counted from the first byte after
            // the two header bytes; for example, idx 10 on entry and length 58 give nextAfter 70.
            int nextAfter = idx + length;
            // The fixed fields below take 57 bytes (twelve floats, two UInt16 IDs and five single
            // bytes), so at least 57 bytes must remain after the header.
            if (idx + 56 >= data.Length)
                return false;
            this.AbgleichMinGesamtfuellstand = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.AbgleichMaxGesamtfuellstand = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.EchoStatusGesamtfuellstand = data[idx];
            idx += 1;
            this.EchoIDGesamtfuellstand = DtmLibrary.ByteArray.BytesToUInt16VVO3(data, idx);
            idx += 2;
            this.MesswertGesamtfuellstand = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.MesswertstatusGesamtfuellstand = data[idx];
            idx += 1;
            this.FokussierbereichAnfang = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.FokussierbereichEnde = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.AbgleichMinTrennschicht = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.AbgleichMaxTrennschicht = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.EchoStatusTrennschicht = data[idx];
            idx += 1;
            this.EchoIDTrennschicht = DtmLibrary.ByteArray.BytesToUInt16VVO3(data, idx);
            idx += 2;
            this.MesswertTrennschicht = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.MesswertstatusTrennschicht = data[idx];
            idx += 1;
            this.FokussierbereichTrennschichtAnfang = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.FokussierbereichTrennschichtEnde = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.SicherheitAmSondenende = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.SondenLaenge = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.TrennschichtAktiv = data[idx] != 0;
            idx += 1;
            if (Version >= 2)
            {
                // Requires idx + 4 to be a valid index, so the float may not end on the last byte
                // of the buffer.
                if (idx + 4 >= data.Length)
                    return false;
                this.EndeWirksameStoersignalausblendung = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
            }
            // Jumps to the declared end. With length 58 and 57 parsed bytes, the one leftover byte
            // is skipped, and a length smaller than the parsed bytes would move idx backwards.
            idx = nextAfter;
            return true;
        }
    }
}
