/*
 * Picks the background radiation illustration for the current device and draws it onto a
 * standard-size bitmap. getPicture reads the application selection and the device type number
 * parsed from SubDeviceType, and turns them into a file name under Pages by appending a suffix to
 * a base name for each application. The chosen image is loaded from pictPath and stretched over
 * the whole bitmap. pictureFilename is set to the bare file name whether or not the load succeeds,
 * and PictureFile returns a wildcard pattern for these page names.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.IO;

using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using InstanceVariables=ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Picture generator for the background radiation pages.
	/// </summary>
	public class PictureGeneratorProTracBackgroundR : PictureGenerator
	{
		public PictureGeneratorProTracBackgroundR()
		{
		}

		/// <summary>
		/// selectedItem is not read here; the result depends only on the instance data. A failed
		/// load or draw yields a 10x10 bitmap instead of an exception.
		/// </summary>
		protected override System.Drawing.Bitmap  getPicture(string selectedItem)
		{
            // Stays in effect when ApplicationTypeSel matches none of the cases below (for example
            // 7), so those applications get the level ST31 picture.
            string file = @"Pages\PgPRO_Hintergrundstrahlung_Level_ST31.png";
            string stNo = "";
			Bitmap picture=new Bitmap(standardPictureWidth,standardPictureHeight);
			Graphics graphics=Graphics.FromImage(picture);
			
			ZalvarenSubDeviceId _currSubId=new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
			ProTracFunctions devFuns=new ProTracFunctions();

			// The same device type number maps to different suffixes per application: "202" gives
			// _ST31 for level and summation slave but _MT32 for point level and mass flow.
			switch(instData.GetVariable("ApplicationTypeSel").ValueInt)
			{
				case 1: //level
					// A device type not listed leaves stNo empty, giving the suffix-free name
					// PgPRO_Hintergrundstrahlung_Level.png.
					switch(_currSubId.DeviceTypeNo)
					{
						case "202":
						case "211":
						case "206":
						case "207":
							stNo = "_ST31";
							break;
						case "203":
						case "210":
							stNo = "_MT31";
							break;
						case "197":
						case "196":
						case "204":
						case "209":
							stNo = "_MT32";
							break;
						case "205":
						case "208":
							stNo = "_MT33";
							break;
						case "200":
						case "223":
						case "201":
						case "222":
							stNo = "_Fiber";
							break;
					}
					// Example: application 1 with device type "203" builds
					// Pages\PgPRO_Hintergrundstrahlung_Level_MT31.png.
					file = @"Pages\PgPRO_Hintergrundstrahlung_Level" + stNo + ".png";
					break;

				case 2: // density
					// Density, standard slave and vapor compensator take their suffix from
					// ProTracFunctions instead of a local table.
					stNo = devFuns.GetStandardPicExtFromDevType(_currSubId.DeviceTypeNo);
					file = @"Pages\PgPRO_Hintergrundstrahlung_Density"+stNo+".png";
					break;
				case 3: //point level
					switch(_currSubId.DeviceTypeNo)
					{
						case "203":
						case "210":
							stNo = "_MT31";
							break;
						case "197":
						case "196":
							stNo = "_PT31";
							break;
						case "202":
						case "211":
						case "204":
						case "209":
						case "206":
						case "207":
							stNo = "_MT32";
							break;
						case "205":
						case "208":
							stNo = "_MT33";
							break;
						case "200":
						case "223":
						case "201":
						case "222":
							stNo = "_Fiber";
							break;
					}
					// Example: application 3 with device type "197" yields
					// Pages\PgPRO_Hintergrundstrahlung_PointLevel_PT31.png, a suffix that only
					// point level uses.
					file = @"Pages\PgPRO_Hintergrundstrahlung_PointLevel"+stNo+".png";
					break;
				case 4: //mass flow
					switch(_currSubId.DeviceTypeNo)
					{
						case "203":
						case "210":
							stNo = "_MT31";
							break;
						case "197":
						case "196":
						case "202":
						case "211":
						case "204":
						case "209":
						case "206":
						case "207":
							stNo = "_MT32";
							break;
						case "205":
						case "208":
						case "200":
						case "223":
						case "201":
						case "222":
							stNo = "_MT33";
							break;
					}
					file = @"Pages\PgPRO_Hintergrundstrahlung_MassFlow"+stNo+".png";
					break;
				case 8: //std slave
					stNo = devFuns.GetStandardPicExtFromDevType(_currSubId.DeviceTypeNo);
					file = @"Pages\PgPRO_Hintergrundstrahlung_StdSlave"+stNo+".png";
					break;
				case 5: //weighing
					// Weighing pages come only as a plain and a _Fiber variant; any other device
					// type keeps the empty suffix.
					stNo = "";
					switch(_currSubId.DeviceTypeNo)
					{
						case "205":
						case "208":
						case "200":
						case "223":
						case "201":
						case "222":
							stNo = "_Fiber";
							break;
					}
					file = @"Pages\PgPRO_Hintergrundstrahlung_WeighScale"+stNo+".png";
					break;
				case 6: //summation slave
					switch(_currSubId.DeviceTypeNo)
					{
						case "202":
						case "211":
						case "206":
						case "207":
						case "203":
						case "210":
						case "197":
						case "196":
						case "204":
						case "209":
							stNo = "_ST31";
							break;
						case "205":
						case "208":
						case "200":
						case "223":
						case "201":
						case "222":
							stNo = "_Fiber";
							break;
					}
					file = @"Pages\PgPRO_Hintergrundstrahlung_SummSlave"+stNo+".png";
					break;
				case 9: //Vapor Compensator
					stNo = devFuns.GetStandardPicExtFromDevType(_currSubId.DeviceTypeNo);
					file = @"Pages\PgPRO_Hintergrundstrahlung_VaporComp"+stNo+".png";
					break;
				case 10: //weighing summation slave
					stNo = "";
					switch(_currSubId.DeviceTypeNo)
					{
						case "205":
						case "208":
						case "200":
						case "223":
						case "201":
						case "222":
							stNo = "_Fiber";
							break;
					}
					file = @"Pages\PgPRO_Hintergrundstrahlung_WeighScale_SummSlave"+stNo+".png";
					break;
			}
			// Set before loading, so it names the requested file even when the load below fails.
			pictureFilename = Path.GetFileName(file);
			try
			{
				Image logo=LoadPictureFile(pictPath,file);
				graphics.DrawImage(logo,0,0,standardPictureWidth,standardPictureHeight);
			}
			catch(Exception ex)
			{
				// The error goes only to an attached debugger; the caller gets a 10x10 placeholder
				// rather than the standard-size bitmap.
				System.Diagnostics.Debugger.Log(0,"err",file+" error"+ex.Message+ex.StackTrace);
				return new Bitmap(10,10);
			}
			return picture;
		}

		public override string PictureFile
		{
			get
			{
				// The trailing wildcard covers the base names and suffixes assembled above.
				return @"pages\PgPRO_Hintergrundstrahlung_*";
			}
		}
	}
}
