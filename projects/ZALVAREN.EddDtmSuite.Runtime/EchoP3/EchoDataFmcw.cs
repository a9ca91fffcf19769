/*
 * Decodes the echo list of an FMCW response: a version byte, a 16-bit echo count and then that
 * many fixed 34-byte echo records, each an ID and eight floats. The list has no length byte, so
 * the shared index ends right after the last echo; with 2 echoes the block takes 3 + 2 * 34 = 71
 * bytes. The nested Echo type reads one record and advances the same index.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class EchoDataFmcw : EchoDataItem
    {
        public int EchoCount;
        public Echo[] Items;

        public EchoDataFmcw(CurveTypes curveType)
            : base(curveType)
        {
            // Starts empty so Items can be enumerated before Read runs.
            Items = new Echo[0];
        }

		/// <summary>
		/// Does not check the buffer before the three header bytes, and returns true whatever each
		/// Echo.Read reports; a record that does not fit keeps its default zero fields and leaves
		/// idx unchanged.
		/// </summary>
		public override bool Read(byte[] data, ref int idx)
		{
            //Version[byte] | Kein | 1
            //EchoCount[UInt16] | Kein | 2
            //je Echo:
            //EchoID[UInt16] | Kein | 2
            //Distance[Float] | m | 4
            //Start[Float] | m | 4
            //Length[Float] | m | 4
            //Echohoehe[Float] | bedämpft in DC | 4
            //FalseEchoProb[Float] | % | 4
            //SignalReliability[Float] | % | 4
            //Mobility[Float] | 1/s | 4
            //LevelEchoProbability[Float] | % | 4
            Version = data[idx++];
            // The count is narrowed to ushort, so at most 65535 echoes are allocated.
            this.EchoCount = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            idx += 2;
            this.Items = new Echo[EchoCount];
            for (int i = 0; i < Items.Length; i++)            
            {
                Echo e = new Echo();
                e.Read(data, ref idx);
                Items[i] = e;
            }
			
			return true;
		}

        public class Echo
        {
            public ushort Id;
            /// <summary>
            /// Distance[Float]
            /// </summary>
            public float Distance;

            /// <summary>
            /// Start[Float]
            /// </summary>
            public float Start;

            /// <summary>
            /// Length[Float]
            /// </summary>
            public float Length;

            /// <summary>
            /// Echohoehe[Float]
            /// </summary>
            public float Amplitude;

            /// <summary>
            /// FalseEchoProb[Float]
            /// </summary>
            public float FalseEchoProb;

            /// <summary>
            /// SignalReliability[Float]
            /// </summary>
            public float SignalReliability;

            /// <summary>
            /// Mobility[Float]
            /// </summary>
            public float Mobility;

            /// <summary>
            /// LevelEchoProbability[Float]
            /// </summary>
            public float LevelEchoProbability;


            /// <summary>
            /// On success idx moves 34 bytes; on false it stays where it was.
            /// </summary>
            internal bool Read(byte[] data, ref int idx)
            {
                // An echo needs 34 bytes, and all of them are checked first.
                if (idx + 33 >= data.Length)
                    return false;
                
                this.Id = (ushort)DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
                idx += 2;
                this.Distance = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                this.Start = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                this.Length = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                this.Amplitude = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                this.FalseEchoProb = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                this.SignalReliability = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                this.Mobility = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                this.LevelEchoProbability = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                idx += 4;
                
                return true;
            }
        }
    }
}
