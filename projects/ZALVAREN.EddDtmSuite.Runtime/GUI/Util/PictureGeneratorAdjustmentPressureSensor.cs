/*
 * Picks the pressure adjustment image from the device's measuring type, the ApplicationTypeSel
 * variable and the device type number. It stores the image path in PictureName and its bare name
 * in pictureFilename, then leaves the drawing to base.getPicture. The relative-pressure type has
 * its own three-way choice, and every other measuring type chooses between the standard and the ZS
 * image.
 */
using System;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Standard picture Adj
    /// </summary>
    public class PictureGeneratorAdjustmentPressureSensor:PictureGenerator
    {
        public PictureGeneratorAdjustmentPressureSensor()
        {
        }



        protected override Bitmap getPicture(String selectedItem)
        {
            int lastIndex;
            // Built from the context's device type id; its MeasType and DeviceTypeNo drive the
            // choice below.
            ZalvarenSubDeviceId subDevice = new ZalvarenSubDeviceId(context.DeviceTypeId);

            switch (subDevice.MeasType)
            {
                case ZalvarenSubDeviceId.MeasuringTypes.barRel:

                    // For ApplicationTypeSel values other than 0, 1 and 2, PictureName keeps
                    // whatever value it already held.
                    switch(this.instData.GetVariable("ApplicationTypeSel").ValueInt)
                    {
                        case 0: // Standard
                            PictureName = "Pages\\PgBr_ADJ_MM_8xxxx.png"; 
                            break;
                        case 1: // Differenzdruck
                            PictureName = "Pages\\PgBr_ADJ_DIFF_8xxxx.png";
                            break;
                        case 2: // Durchfluss
                            PictureName = "Pages\\PgBr_ADJ_FLOW_8xxxx.png";
                            break;
                    } //case
                    break;

                default:
                    if (this.instData.GetVariable("ApplicationTypeSel").ValueInt == 0)
                    {
                        // DeviceTypeNo is compared as an exact string, so for example "0150" would
                        // not match and would fall to the generic 5xxxx image.
                        if (subDevice.DeviceTypeNo == "150")
                        {
                            PictureName = "Pages\\PgBr_ADJ_MM_5x15x.png"; 
                        }
                        else if ((subDevice.DeviceTypeNo == "66") || (subDevice.DeviceTypeNo == "67"))
                        {
                            PictureName = "Pages\\PgBr_ADJ_MM_5x066.png"; 
                        }
                        else
                        {
                            PictureName = "Pages\\PgBr_ADJ_MM_5xxxx.png"; 
                        }
                    }
                    else
                    {
                        PictureName = "Pages\\PgBr_ADJ_ZS_5xxxx.png"; 
                    }

                    break;
            } //switch

            // Strips the folder: for "Pages\PgBr_ADJ_MM_5x15x.png" the last backslash sits before
            // the name, so the substring after it is "PgBr_ADJ_MM_5x15x.png".
            lastIndex = PictureName.LastIndexOf("\\");
            pictureFilename = PictureName.Substring(lastIndex + 1);
            return base.getPicture(selectedItem);
        }


        /// <summary>
        /// Picture Filename
        /// </summary>
        public override string PictureFile
        {
            get
            {
                return "Pages\\PgBr_ADJ_*_5xxxx";
            }
        }
    } //class PictureGeneratorAdjustmentPressureSensor
}
