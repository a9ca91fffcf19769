/*
 * Decodes the additional echo-curve block of an FMCW response: adjustment limits, vessel height,
 * the selected level echo, the focus range and the measured distance, plus an optional range
 * value. The length byte after the version marks the end of the block, and the optional float is
 * read only when that length leaves room for it.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class AdditionalInformationEchoCurveFmcw : EchoDataItem
    {

        public float MinAdjustment;
        public float MaxAdjustment;
        public float VesselHeight;
        public int LevelEchoId;
        public int LevelEchoStatus;
        public float FocusRangeStart;
        public float FocusRangeEnd;
        public float Distance;
        public int DistanceStatus;

        public float AddRange;

        public AdditionalInformationEchoCurveFmcw(CurveTypes curveType)
            : base(curveType)
        {

        }

		/// <summary>
		/// Needs 30 bytes from idx (two header bytes and 28 bytes of fixed fields) before it reads
		/// anything, so a false return leaves idx unchanged.
		/// </summary>
		public override bool Read(byte[] data, ref int idx)
		{
            //Version[byte] | Kein | 1
            //Length [byte] | Kein | 1
            //FieldRadar: AbgleichMin[Float] | m | 4
            //FieldRadar: AbgleichMax[Float] | m | 4
            //FieldLevelMax[Float] | m | 4
            //ID Echo Gesamtfüllstand[UInt16] | Kein | 2
            //StatusEcho Gesamtfüllstand[byte] | Kein | 1
            //Focusbereich Anfang[Float] | m | 4
            //Focusbereich Ende[Float] | m | 4
            //Messwert Gesamtfüllstand[Float] | m | 4
            //Messwert Status[byte] | Kein | 1

            if (idx + 29 >= data.Length)
                return false;
            this.Version = data[idx++];
            byte length = data[idx++];
            int nextAfter = idx + length;
            this.MinAdjustment = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.MaxAdjustment = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.VesselHeight = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            // The two-byte value decoded by the library is narrowed to ushort, so the stored ID is
            // always between 0 and 65535.
            this.LevelEchoId = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            this.LevelEchoStatus = (int)data[idx];
            idx += 1;
            this.FocusRangeStart = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.FocusRangeEnd = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.Distance = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.DistanceStatus = (int) data[idx];
            idx += 1;

            // The fixed fields end 28 bytes after the header. A length of 28 gives idx ==
            // nextAfter, so AddRange falls back to 1, while a length of 32 or more means the float
            // is present.
            if (idx + 4 <= nextAfter)
            {
                this.AddRange = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
            }
            else
                this.AddRange = 1;              // for sure



            // Moves to the declared end even when the block holds more bytes than were parsed.
            idx = nextAfter;
			return true;
		}
    }
}
