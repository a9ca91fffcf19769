using System;
using System.Security;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Converts one device status code into a per-value error marker code before handing the sample
	/// to TrendData.
	/// </summary>
	public class DeviceTrendData : TrendData
	{
		public DeviceTrendData():base(){
			//colors of two curves
			curveColor = new System.Drawing.Color[]{System.Drawing.Color.Red, 
													System.Drawing.Color.Blue
													};
		}

		/// <summary>
		/// Every value of the sample gets the same marker code, since only one status is given for
		/// all of them.
		/// </summary>
		public override void AddData(DateTime dtX, double[] daY, int iStatus){
			int sort = 0;
			// first we have to create a array with the status for all daY-values according to the
			//status value in the CVSP-file
			int []sortiert=new int[daY.Length];
			// Zero-padded to eight digits so fixed character positions can be tested; e.g. 10000
			// becomes "00010000", whose digit at index 3 is 1.
			string abfrage=iStatus.ToString("00000000");
			for(int i=0;i<daY.Length;i++){
				// An all-zero status yields 1000, distinct from the 0 that green uses.
				if(abfrage=="00000000")
					sort=1000;
				else
					if(abfrage.Substring(2,3)!="000"){
						// When digit 2 is not "1", sort keeps the value from the previous loop
						// pass before the bits below are added.
						if(abfrage.Substring(2,1)=="1")//OUR = out of range
							//error menue in the ZF tab sheet
							if (trendSensorInfo.IsMet()){
								//only for MET values multiplied with 1000
								if(daY[i]>0)//@Smart3: Unnecessary, but maybe it helps to define appropriate error colors: Bugfixing
									sort=(int)(daY[i]*1000); //error bars
								else
									sort=8192;// bit13: error bar with negative sign
								// For MET values the error size travels in the marker code, so the
								// plotted value is set to zero.
								daY[i]=0;
							}else
								sort=8192; //error bars
						// Digits 3 and 4 are OR-ed on top, so one sample can carry several error
						// bits at once.
						if(abfrage.Substring(3,1)=="1")//NSV = not suitable value
							sort|=0x1000; //bit 12 error bar and display (normaly brown)
						if(abfrage.Substring(4,1)=="1")//LFC = local force control
							sort|=0x4000; //bit 14: error bar with arrows (normaly orange)
					}else{
						// Digits 2 to 4 all zero while other digits are set means no error marker.
						sort=0; //==0 => green
					}

				// Raised once per call, not once per value.
				sortiert[i]=sort;
			}
			// from here we call the original function for making the trend
			//Save X-Value to TrendInfo
			base.AddData (dtX, daY, sortiert);
			//@Smart3: Increase total. Not the best placement, but it works.
			deviceTrendInfo.TrendAktAnzahl += 1;
		}
	}
}
