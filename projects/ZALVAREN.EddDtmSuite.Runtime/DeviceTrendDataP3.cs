/*
 * Extends the two-curve device trend to sixteen curves. The constructor replaces the inherited
 * colour palette, and both array-status AddData overloads forward to the base implementation. The
 * overload that also takes device and NAMUR status strings additionally counts each call in
 * deviceTrendInfo.TrendAktAnzahl.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime
{
     public class DeviceTrendDataP3 : DeviceTrendData
     {
		/// <summary>
		/// Runs after DeviceTrendData's constructor, so this 16-entry array replaces the red/blue
		/// pair set there.
		/// </summary>
		public DeviceTrendDataP3()
		{
			//colors of 16 curves
			curveColor = new System.Drawing.Color[]{System.Drawing.Color.Red, 
													System.Drawing.Color.Blue,
													System.Drawing.Color.Green, 
													System.Drawing.Color.Purple, 
													System.Drawing.Color.DarkOliveGreen,
													System.Drawing.Color.DarkCyan,
													System.Drawing.Color.SaddleBrown,
													System.Drawing.Color.Firebrick,
													System.Drawing.Color.Olive,
													System.Drawing.Color.SlateGray,
													System.Drawing.Color.DarkOrange,
													System.Drawing.Color.DarkGreen,
													System.Drawing.Color.BlueViolet,
													System.Drawing.Color.Brown,
													System.Drawing.Color.Chocolate,
													System.Drawing.Color.DarkGoldenrod,
													};
		}

		 /// <summary>
		 /// Passes the per-value status array through unchanged; this override does not touch the
		 /// count.
		 /// </summary>
		 public override void AddData(System.DateTime dtX, double[] daY, int[] iaStatus){
			 base.AddData (dtX, daY, iaStatus);
		 }


		/// <summary>
		/// Add new trend data, created by @Smart3
		/// </summary>
		public override void AddData (DateTime dtX, double [] daY, int [] iaStatus, string sDeviceStatus, string sNamurStatus)
		{
			// The base call runs first, then the count rises by one per call, however many values
			// daY holds.
			base.AddData (dtX, daY, iaStatus, sDeviceStatus, sNamurStatus);
			//@Smart3: Increase total. Not the best placement, but it works.
			deviceTrendInfo.TrendAktAnzahl += 1;
		}
    }
}
