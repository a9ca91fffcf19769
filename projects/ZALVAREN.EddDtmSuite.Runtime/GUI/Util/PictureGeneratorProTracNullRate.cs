/*
 * Draws the weigh scale zero rate illustration: the device type number from SubDeviceType picks
 * either the plain page or its _Fiber variant, which is loaded from pictPath and stretched over a
 * standard-size bitmap.
 */
using System;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using InstanceVariables=ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using System.IO;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Picture generator for the weigh scale zero rate page.
	/// </summary>
	public class PictureGeneratorProTracNullRate : PictureGenerator
	{
		public PictureGeneratorProTracNullRate()
		{
		}

		protected override System.Drawing.Bitmap  getPicture(string  selectedItem)
		{
            string file = @"Pages\PgPRO_ZeroRate_WeighScale.png";
			string stNo="";
			Bitmap picture=new Bitmap(standardPictureWidth,standardPictureHeight);
			Graphics graphics=Graphics.FromImage(picture);

			ZalvarenSubDeviceId _currSubId=new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);

			// Only these four device types choose _Fiber; every other type, including an
			// unrecognised one, uses PgPRO_ZeroRate_WeighScale.png.
			switch(_currSubId.DeviceTypeNo)
			{
				case "200":
				case "201":
				case "222":
				case "223":
					stNo="_Fiber";
					break;
			}
            
			file = @"Pages\PgPRO_ZeroRate_WeighScale"+stNo+".png";
            
            pictureFilename = Path.GetFileName(file);
            try
			{
                Image logo=LoadPictureFile(pictPath,file);
                graphics.DrawImage(logo,0,0,standardPictureWidth,standardPictureHeight);
    		}
			catch(Exception ex)
			{
				// A failed load is logged to the debugger and replaced by a 10x10 bitmap.
				System.Diagnostics.Debugger.Log(0,"err",file+" error"+ex.Message+ex.StackTrace);
				return new Bitmap(10,10);
			}
			return picture;
		}


		public override string PictureFile
		{
			get
			{
				return @"pages\PgPRO_ZeroRate_WeighScale_*";
			}
		}
	}
}
