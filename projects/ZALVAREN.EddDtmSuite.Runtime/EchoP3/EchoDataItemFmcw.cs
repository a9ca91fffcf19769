/*
 * Holds the curve type and version of one item in an FMCW echo response and reads the two-byte
 * type tag that comes before each item. The curve type is fixed at construction and exposed
 * read-only, while Read is a virtual hook whose base version consumes nothing and reports success.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class EchoDataItemFmcw
    {

        private EchoDataItemFmcw.CurveTypes curveType;
        

        /// <summary>
        /// Each named value is a distinct power of two.
        /// </summary>
        public enum CurveTypes : int
        {
            undefined = 0,
            /// <summary>
            /// Echokurve 
            /// </summary>
            RawEchoCurve = 1,
            /// <summary>
            /// Pullup-Kurve
            /// </summary>
            PullUpFilteredCurve = 2,
            /// <summary>
            /// Detektionskurve
            /// </summary>
            DetectionCurve = 4,
            /// <summary>
            /// Echoliste
            /// </summary>
            EchoList = 8,
            /// <summary>
            /// Stoerechobasislinie
            /// </summary>
            FalseSignalCurve = 16,
            
            AddCurveData = 64,

            OverfillingDetectionData = 128,
            /// <summary>
            /// Basiskurve
            /// </summary>
            Baseline = 256,
            /// <summary>
            /// Differdenzkurve
            /// </summary>
            DifferenceBaseline = 512,
            /// <summary>
            /// detection curve info
            /// </summary>
            DetectionCurveInfo = 1024

        }



        public EchoDataItemFmcw(CurveTypes curveType)
        {
            this.curveType = curveType;
        }

        public CurveTypes CurveType
        {
            get
            {
                return this.curveType;
            }
        }

        public byte Version;


        /// <summary>
        /// Reads the tag at idx without moving it, so the caller must skip the two bytes itself;
        /// numbers outside the named values are still cast and come back as unnamed CurveTypes.
        /// </summary>
        public static CurveTypes ReadNextType(byte[] data, int idx)
        {
            long type = DtmLibrary.ByteArray.BytesToLongVVO3(data, idx, 2, false);
            return (CurveTypes)type;
        }

        /// <summary>
        /// Consumes no bytes and returns true.
        /// </summary>
        public virtual bool Read(byte[] data, ref int idx)
        {
            return true;
        }

    }
}
