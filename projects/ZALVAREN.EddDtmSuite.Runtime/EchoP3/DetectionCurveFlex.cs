/*
 * Decodes a detection curve given as threshold points on a positive and a negative side, each
 * point an X and a Y float. A size byte gives the number of bytes of point data, and on success
 * Read moves the shared index to the end that byte declares.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.EchoP3
{
    public class DetectionCurveFlex : EchoDataItem
    {
        public float[] SchwellwertX_positiv;
        public float[] SchwellwertY_positiv;
        public float[] SchwellwertX_negativ;
        public float[] SchwellwertY_negativ;


        /// <summary>
        /// The arrays stay null until Read runs.
        /// </summary>
        public DetectionCurveFlex(CurveTypes curveType)
            : base(curveType)
        {
            SchwellwertX_positiv = null;
            SchwellwertY_positiv = null;
            SchwellwertX_negativ = null;
            SchwellwertY_negativ = null;
        }


		/// <summary>
		/// Returns false if fewer than 65 bytes remain from idx or if reading a float throws; in
		/// the second case idx is left partway through the points.
		/// </summary>
		public override bool Read(byte[] data, ref int idx)
		{

            // check idx range
            if (idx + 64 >= data.Length)
                return false;
            // Read data fields
            Version = data[idx++];
            // LengthSchwellwert [byte] auf 2 Seiten addiert
            //SchwellwertY [Float] // positive values - skalieret, m
            //SchwellwertX [Float] // positive values - nicht skalieret, m
            //SchwellwertY [Float]  // negative values - skalieret, m
            //SchwellwertX [Float] // skalieret, m
            //[byte] Filler | Kein | 1
            byte x = data[idx++];
            // Each point index uses 16 bytes (two floats on each side), so x = 48 gives 3 points
            // per side; any remainder of x % 16 is skipped through nextAfter.
            byte length =(byte) (x / 16);
            int nextAfter = idx + x;
            SchwellwertX_positiv = new float[length];
            SchwellwertX_negativ = new float[length];
            SchwellwertY_positiv = new float[length];
            SchwellwertY_negativ = new float[length];
            // Other versions get zero-filled arrays of the declared size and only the index jump
            // below.
            if (Version == 1 || Version == 2)
            {
                try
                {
                    // Each side is stored as alternating X then Y, with all positive points before
                    // the negative ones.
                    for (int i=0; i < length; i++ )
                    {
                        SchwellwertX_positiv[i] = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                        idx += 4;
                        SchwellwertY_positiv[i] = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                        idx += 4;
                    }
                    for (int j = 0; j < length; j++)
                    {
                        SchwellwertX_negativ[j] = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                        idx += 4;
                        SchwellwertY_negativ[j] = DtmLibrary.ByteArray.BytesToFloatVVO3(data, idx);
                        idx += 4;
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("Error in DetectionCurveFlex " + e.Message);
                    return false;
                }
            }
            
            idx = nextAfter;
			return true;
		}
    }
}
