using System;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	public class FeetConverter
	{
		public FeetConverter()
		{
		}

		/// <summary>
		/// Converts the value in <I>inFeet</I> to a feet, inch and inch/16 values and returns these in <I>outFeet</I>, <I>outInch</I> and <I>outInch16</I>
		/// </summary>
		/// <param name="inFeet">input value in feet</param>
		/// <param name="outFeet">output value in feet</param>
		/// <param name="outInch">output value in inches</param>
		/// <param name="outInch16">output value in inches/16</param>
		public static void SplitFeet(double inFeet, 
			ref int outFeet, 
			ref int outInch, 
			ref int outInch16)
		{		
			// The sign is taken off and applied to the feet part, or to the first non-zero smaller
			// part when the whole feet are zero; -0.5 gives feet 0, inch -6.
			int sign = (inFeet < 0.0)? -1 : 1;
			inFeet = Math.Abs(inFeet);	// without sign

			// calculate feet
			outFeet = (int)Math.Floor(inFeet);

			// calculate remainder inches
			double inInch = (inFeet - (double)outFeet)*12.0;

			// calculate inch and inch/16
			outInch = (int)Math.Floor(inInch);
			// Rounds to the nearest sixteenth by adding 0.5 before truncating; e.g. 1.999 ft gives
			// 11.988 in, then 0.988*16+0.5 = 16.3, which truncates to 16.
			outInch16 = (int)((inInch - (double)outInch)*16.0+0.5);

			// manage calculation errors
			if(outInch16 == 16)
			{
				// A sixteenth count of 16 carries into a whole inch, e.g. 11 in 16/16 becomes 12
				// in 0/16.
				outInch += 1;
				outInch16 = 0;
			}
			
			// Checked after the sixteenth carry because that carry can produce 12 inches, which in
			// turn carries into feet; 1.999 ft ends as 2 ft 0 in 0/16.
			if(outInch == 12)
			{
				outFeet += 1;
				outInch = 0;
			}

			// apply sign to feet value
			outFeet = outFeet*sign;
			if(outFeet == 0)
			{
				if(outInch != 0) outInch *= sign;
				else outInch16 *= sign;
			}
		}

	
		/// <summary>
		/// Adds the parameters <I>feet</I>, <I>inch</I> and <I>inch16</I> and returns the float value of this in feet
		/// </summary>
		/// <param name="feet">input value in feet</param>
		/// <param name="inch">input value in inches</param>
		/// <param name="inch16">input value in inches/16</param>
		/// <returns>float value in feet</returns>
		public static double MergeFeet(int feet, int inch, int inch16)
		{
			// calculate sign of result
			double sign = (feet < 0 || (feet == 0 && (inch < 0 || (inch == 0 && inch16 < 0))))? -1 : 1;
			feet = Math.Abs(feet);		// without sign
			if(feet == 0)
			{
				inch = Math.Abs(inch);
				inch16 = Math.Abs(inch16);
			}

			// Inches and sixteenths are added with the sign of feet, so callers must pass them
			// non-negative unless feet is zero; e.g. (-2, 6, 8) gives -(2 + 6.5/12) = -2.5417.
			return sign*(Math.Abs(feet) + (inch + (inch16/16.0))/12.0);
		}
	}
}
