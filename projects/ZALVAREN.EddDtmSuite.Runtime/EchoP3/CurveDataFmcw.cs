/*
 * Decodes one compressed curve of an FMCW echo response and provides a bit-level decoder for the
 * compressed sample stream. Read parses a header with scaling values and two byte counts, copies
 * the compressed bytes from where the header length points, expands them into 16-bit samples and
 * leaves the shared index after the compressed data. UncompressFlex turns a start value and a
 * stream of variable-length signed differences into a running sum clamped to the short range, and
 * OverfillingDetectionDataFmcw calls it as well.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class CurveDataFmcw : EchoDataItem
    {

        public byte HeaderLength;
        public float XScale;
        public float XOffset;
        public float YScale;
        public float YOffset;
        private ushort CompressedBytesCount;
        /// <summary>
        /// Byte count of the expanded curve; Read keeps half of it as the number of 16-bit samples.
        /// </summary>
        private ushort UncompressedBytesCount;
        public float ReferenceEchoPosition;
        public ushort ChangeCounter;
        public float ReferenzechoPositionMax;
     
        
        private byte[] CompressedBytes;
        public short[] Uncompressed;

        public CurveDataFmcw(CurveTypes curveType)
            : base(curveType)
        {

        }

        /// <summary>
        /// Returns false if the first 23 bytes from idx are missing or a compressed byte lies
        /// outside data. In that case idx has already moved, and ResponseDataReaderFmcw stops at
        /// such a failure.
        /// </summary>
        public override bool Read(byte[] data, ref int idx)
        {
           
            //Byte | Kein | 1
            //HeaderLength[byte] | Kein | 1
            //XScale[Float] |  | 4
            //XOffset[Float] |  | 4
            //YScale[Float] |  | 4
            //YOffset[Float] |  | 4
            //CCanCompStreambufLen[UInt16] | Kein | 2
            //CCanCompStreamLen[UInt16] | Kein | 2
            //ReferenceEchoPosition[Float] | m | 4
            //nur ab Version 2:
            //Changecounter[UInt16] |  | 2
            //nur ab Version 2:
            //Referenzechoposition Max[Float] | m | 4
            //CompressedBytes[Byte] | Kein | CCanCompStreamLen 

            // check idx range
            if (idx + 22 >= data.Length)
                return false;
            // Read data fields
            Version = data[idx++];
            HeaderLength = data[idx++];
            // Compressed data begins HeaderLength bytes after the HeaderLength byte itself. With
            // that byte at index 10 and HeaderLength 25, nextAfter is 11 + 25 - 1 = 35.
            int nextAfter = idx + HeaderLength - 1;
            XScale = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            XOffset = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            YScale = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            YOffset = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            CompressedBytesCount = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            UncompressedBytesCount = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            ReferenceEchoPosition = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
            idx += 4;
            // Version 2 adds a change counter and a maximum reference position, six more header
            // bytes; older versions report ChangeCounter as 0.
            if (this.Version >= 2)
            {
                this.ChangeCounter = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
                idx += 2;
                this.ReferenzechoPositionMax = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
            }
            else
                this.ChangeCounter = 0;
            
            // Bytes are taken from nextAfter onward, not from idx, so the header length alone
            // positions the data even if the parsed fields end earlier.
            CompressedBytes = new byte[CompressedBytesCount];
            for (int i = 0; i < CompressedBytesCount; i++)
            {
                if (i + nextAfter >= data.Length)
                    return false;
                CompressedBytes[i] = data[i + nextAfter];

            }
            // Decoded by CurveDataFlex.UncompressFlex with the expanded byte count; the loop below
            // trims or zero-pads whatever array comes back to half that count.
            short[] uncompressed = CurveDataFlex.UncompressFlex(CompressedBytes, (ushort)(UncompressedBytesCount));

            // Two bytes per sample, so 1000 expanded bytes give 500 samples, and any sample the
            // decoder did not produce is set to 0.
            int sarray = UncompressedBytesCount / 2;
            this.Uncompressed = new short[sarray];
            for (int i = 0; i < sarray; i++)
            {
                if( i < uncompressed.Length)
                    Uncompressed[i] = uncompressed[i];
                else
                    Uncompressed[i] = 0;
            }
			// Ends after the compressed bytes; for example, 35 + 120 = 155 for 120 compressed
			// bytes.
			idx = nextAfter + CompressedBytesCount;
			return true;
        }


        /// <summary>
        /// The first two bytes of cCurve are the first sample, and the rest is read bit by bit,
        /// most significant bit of each byte first. Each difference is coded as two prefix bits, a
        /// sign bit and 2, 4, 7 or 15 magnitude bits chosen by the prefix (0, 1, 2, 3), and each
        /// completed code adds one value to the output. Bits left at the end that do not finish a
        /// code are dropped.
        /// </summary>
        internal static short[] UncompressFlex(byte[] cCurve, ushort uncompressedCount)
        {
            int actualValue = (int)DtmLibrary.ByteArray.BytesToLongVVO3(cCurve, 0, 2, true);
            int difference = 0;
            int startOffset = 0;
            System.Collections.ArrayList returnValue = new System.Collections.ArrayList();
            returnValue.Add(actualValue);
            bool[] Bits = new bool[cCurve.Length * 8];
            byte[] Mask = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };
            bool bit = false;
            for (int i = 0; i < cCurve.Length; i++)
            {
                byte card = cCurve[i];
                for (int j = 0; j < 8; j++)
                {
                    bit = (card & Mask[j]) != 0;
                    Bits[i * 8 + j] = bit;
                }
            }

            ws actualWs = ws.fstPfx;

            int Bitcount = 0;
            byte Prefix = 0;
            for (int i = 16; i < Bits.Length; i++)
            {
                switch (actualWs)
                {
                    case ws.fstPfx:
                        difference = 0;
                        Prefix = 0;
                        if (Bits[i]) Prefix = 2;
                        actualWs = ws.scndPfx;
                        continue;

                    case ws.scndPfx:
                        if (Bits[i]) Prefix++;
                        // The offsets make the prefix ranges follow on from each other: prefix 0
                        // covers 0 to 3, 1 covers 4 to 19, 2 covers 20 to 147, and 3 covers 148
                        // upward. Bitcount is the weight of the first magnitude bit, so Bitcount +
                        // 1 bits are read.
                        if (Prefix == 3)
                        {
                            Bitcount = 14;
                            startOffset = 148;
                        }
                        else if (Prefix == 2)
                        {
                            Bitcount = 6;
                            startOffset = 20;
                        }
                        else if (Prefix == 1)
                        {
                            Bitcount = 3;
                            startOffset = 4;
                        }
                        else if (Prefix == 0)
                        {
                            Bitcount = 1;
                            startOffset = 0;
                        }
                        actualWs = ws.sign;
                        continue;

                    case ws.sign:
                        if (Bits[i]) actualWs = ws.ndiff;
                        else actualWs = ws.pdiff;
                        continue;

                    case ws.pdiff:
                        // Example: prefix bits 0 1 give Bitcount 3 and offset 4; sign 0 and
                        // magnitude bits 0 1 0 1 give a difference of 5, so the value rises by 9.
                        if (Bits[i])
                            difference = difference + (1 << Bitcount);
                        if (--Bitcount < 0)
                        {
                            actualWs = ws.fstPfx;
                            actualValue = actualValue + difference + startOffset;
                            returnValue.Add(actualValue);
                        }
                        continue;

                    case ws.ndiff:
                        // Negative magnitudes are sent inverted and shifted by one. For example,
                        // prefix 0 0, sign 1 and bits 1 0 give a difference of 1, so the value
                        // falls by 1 + 1 + 0 = 2.
                        if (!Bits[i])
                            difference = difference + (1 << Bitcount);
                        if (--Bitcount < 0)
                        {
                            actualWs = ws.fstPfx;
                            actualValue = actualValue - difference - 1 - startOffset;
                            returnValue.Add(actualValue);
                        }
                        continue;

                }
            }
            // The output length is uncompressedCount: values past the decoded count stay 0, and
            // decoded values beyond that length are discarded.
            short[] result = new short[uncompressedCount];
            for (int i = 0; i < result.Length && i < returnValue.Count; i++)
            {
                int v = (int)returnValue[i];
                // The running sum can leave the 16-bit range, so it is clamped rather than
                // wrapped.
                if (v > 32767)
                    result[i] = 32767;
                else if (v < -32768)
                    result[i] = -32768;
                else
                    result[i] = (short) v;
            }
            return result;

        }

        /// <summary>
        /// Decoder states: first prefix bit, second prefix bit, sign bit, then the magnitude bits
        /// of a positive or a negative difference.
        /// </summary>
        private enum ws
        {
            fstPfx,
            scndPfx,
            sign,
            pdiff,
            ndiff
        };
	}
}
