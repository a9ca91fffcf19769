/*
 * Decodes the overfill detection block of an FMCW response: a change counter, the overfill limit
 * and flag, scaling values, the last updated point and a compressed curve. Header and data
 * handling follow CurveDataFmcw.Read. The compressed bytes start where the header length points,
 * CurveDataFmcw.UncompressFlex expands them, and the shared index ends after them.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class OverfillingDetectionDataFmcw : EchoDataItem
    {


        public byte HeaderLength;
        public float XScale;
        public float XOffset;
        public float YScale;
        public float OverfillLimit;
        public bool Overfilled;
        public ushort LastActualizedPoint;
        private ushort CompressedBytesCount;
        ushort UncompressedBytesCount;
        public ushort ChangeCounter;

        
        private byte[] CompressedBytes;
        public short[] Uncompressed;
        public OverfillingDetectionDataFmcw(CurveTypes curveType)
            : base(curveType)
        {

        }

        

        /// <summary>
        /// Needs 27 bytes from idx, exactly the two header bytes plus 25 bytes of fixed fields. A
        /// false return from the copy loop leaves idx after the fixed fields.
        /// </summary>
        public override bool Read(byte[] data, ref int idx)
        {
            //Byte | Kein | 1
            //HeaderLength[byte] | Kein | 1
            //Changecounter[UInt16] |  | 2
            //OverfillLimit[Float] |  | 4
            //Overfilled[byte] |  | 1
            //XScale[Float] |  | 4
            //XOffset[Float] |  | 4
            //YScale[Float] |  | 4
            //LastActualizedPoint[UInt16] |  | 2
            //CCanCompStreamLen[UInt16] | Kein | 2
            //CCanCompStreambufLen[UInt16] | Kein | 2
            //CompressedBytes[Byte] | Kein | CCanCompStreamLen 
            
            // check idx range
            if (idx + 26 >= data.Length)
                return false;
            // Read data fields
            Version = data[idx++];
            HeaderLength = data[idx++];
            // Same rule as in CurveDataFmcw: data starts HeaderLength bytes after the HeaderLength
            // byte, so HeaderLength 26 with that byte at index 5 puts the data at 31.
            int nextAfter = idx + HeaderLength-1;
            this.ChangeCounter = (ushort) DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            this.OverfillLimit = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            // Any nonzero byte counts as overfilled.
            Overfilled = data[idx++] != 0;
            XScale = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            XOffset = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            YScale = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            this.LastActualizedPoint = (ushort) DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            CompressedBytesCount = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            UncompressedBytesCount = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            
            CompressedBytes = new byte[CompressedBytesCount];
            for (int i = 0; i < CompressedBytesCount; i++)
            {
                if (i + nextAfter >= data.Length)
                    return false;
                CompressedBytes[i] = data[i + nextAfter];

            }
            // As in CurveDataFmcw, decoded values beyond half the byte count are dropped and
            // missing ones become zero; for example, 400 expanded bytes give 200 samples.
            short[] uncompressed = CurveDataFmcw.UncompressFlex(CompressedBytes, (ushort)(UncompressedBytesCount));

            int sarray = UncompressedBytesCount / 2;
            this.Uncompressed = new short[sarray];
            for (int i = 0; i < sarray; i++)
            {
                if (i < uncompressed.Length)
                    Uncompressed[i] = uncompressed[i];
                else
                    Uncompressed[i] = 0;
            }
			// Leaves idx right after the compressed data.
			idx = nextAfter + CompressedBytesCount;
			return true;
        }
	}
}
