/*
 * Draws a sensor or application selection page chosen by selectedItem and overlays its text
 * labels. getPicture maps selectedItem and the device type number to a page file and stretches
 * that image over a standard-size bitmap. It then asks loadPicInfo for label data; when that
 * returns 2, each label from picInfos is drawn in Arial at its stored position, and the label
 * whose ID equals selectedItem gets a yellow background. The result of loadPicInfo is kept in
 * picInfoFound, which IsLanguageDependant reads, so that property reflects the most recent
 * getPicture call.
 */
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using InstanceVariables=ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Picture generator for the sensor selection pages.
	/// </summary>
	public class PictureGeneratorProTracSensorSelection : PictureGenerator
	{
		public PictureGeneratorProTracSensorSelection()
		{
		}

		public override bool IsLanguageDependant
		{
			// Depends on the picInfoFound value stored by the latest getPicture call, so it is
			// meaningful only after a picture has been generated.
			get {return picInfoFound==2;}
		}

		protected override System.Drawing.Bitmap getPicture(string selectedItem)
		{
            ZalvarenSubDeviceId _currSubId=new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            
            string stNo = "";
            string file = "";

            Bitmap picture=new Bitmap(standardPictureWidth,standardPictureHeight);
			Graphics graphics=Graphics.FromImage(picture);

            // selectedItem picks the page; a value matching none of these cases leaves file empty.
            switch (selectedItem)
            {
                case "xRayAlarm":
                    ProTracFunctions devFuns=new ProTracFunctions();
                    stNo = devFuns.GetStandardPicExtFromDevType(_currSubId.DeviceTypeNo);
                    file = @"Pages\PgPRO_ADJ_XRay" + stNo + ".png";
                    break;
                case "vaporCompensation":
                    stNo = "_MT31";
                    file = @"Pages\PgPRO_APP_VaporComp" + stNo + ".png";
                    break;
                // Device types "206" and "207" are not listed here, so they keep an empty suffix
                // and get PgPRO_Istwertkorrektur_automatisch.png.
                case "stdSlave":
                switch (_currSubId.DeviceTypeNo)
					{
						case "203":
						case "210":
							stNo = "_MT31";
							break;
						case "204":
						case "209":
						case "197":
						case "196":
							stNo = "_MT32";
							break;
						case "202":
						case "211":
							stNo = "_ST31";
							break;
						case "205":
						case "208":
							stNo = "_MT33";
							break;
						case "200":
						case "223":
						case "201":
						case "222":
							stNo = "_FT31";
							break;
					}
					file = @"Pages\PgPRO_Istwertkorrektur_automatisch" + stNo + ".png";
					break;
                case "summationSlave":
                   switch (_currSubId.DeviceTypeNo)
                    {
                        case "205":
                        case "208":
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                        file = @"Pages\PgPRO_APP_Level_Summ_Fiber.png";
                        break;
                        default:
                        file = @"Pages\PgPRO_APP_Level_Summ.png";
                        break;
                        }
					break;
                case "weighScaleSumSlave":
                    switch (_currSubId.DeviceTypeNo)
                    {
                        case "205":
                        case "208":
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            file = @"Pages\PgPRO_APP_WeighScale_SummSlave_Fiber.png";
                            break;
                        default:
                            file = @"Pages\PgPRO_APP_WeighScale_SummSlave.png";
                            break;
                    }
                    break;
            }
            
            pictureFilename = Path.GetFileName(file);
            // No exception handling surrounds the load, so a failure to load the page reaches the
            // caller.
            Image logo=LoadPictureFile(pictPath,file);
            graphics.DrawImage(logo,0,0,standardPictureWidth,standardPictureHeight);
      
            picInfoFound=loadPicInfo(file);
            if(picInfoFound==2)
            {
                SolidBrush brush=new SolidBrush(Color.Black);
                foreach(PictureLabelInfo info in picInfos.Items)
                {
                    int left=0;
                    // Font size scales with the bitmap's horizontal resolution: at 96 dpi, 900/96
                    // = 9.375, which truncates to 9.
                    int size=(int)(900/picture.HorizontalResolution);
					Font labelFont = new System.Drawing.Font("Arial",size,FontStyle.Regular);
					SizeF szLabel=graphics.MeasureString(info.Text,labelFont);

					// info.Left is the anchor: CenterBottom centres the measured text on it,
					// RightBottom ends the text at it, and other alignments start the text there.
					// Example: a 60-pixel-wide label with Left 200 and CenterBottom starts at 170.
					switch(info.TextAlign)
					{
						case PictureLabelInfo.LabelAlignment.CenterBottom:
							left = info.Left-(int)szLabel.Width/2;
							break;
						case PictureLabelInfo.LabelAlignment.RightBottom:
							left = info.Left-(int)szLabel.Width;
							break;
						default:
							left = info.Left;
							break;
					}
                    // The highlight is filled before the text is drawn so the text stays on top;
                    // an empty selectedItem never highlights, even for a label with an empty ID.
                    if (info.ID == selectedItem && selectedItem!="")
						graphics.FillRectangle(new SolidBrush(Color.Yellow),left, (int)info.Top, szLabel.Width, szLabel.Height);
                    graphics.DrawString(info.Text,labelFont,brush,left,info.Top);
                }
            }
			return picture;
		}


		public override string PictureFile
		{
			get
			{
				return @"PgPRO*_ADJ_*";
			}
		}
	}
}
