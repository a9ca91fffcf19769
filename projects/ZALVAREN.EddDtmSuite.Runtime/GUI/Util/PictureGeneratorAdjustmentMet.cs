/*
 * Chooses the adjustment-page image from instance variables of the function block numbered
 * blockNo, then hands the drawing to the base class. FbType is read first. The values 2, 3 and 8
 * look further at FbSensorType, and some sensor types also read EbSensorTypeId to refine the
 * image. Values that no case matches keep the universal image. The chosen name is stored in
 * pictureFilename, and with the pages folder in PictureName, before base.getPicture is called.
 */
using System;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Standard picture Adj
    /// </summary>
    public class PictureGeneratorAdjustmentMet:PictureGenerator
    {
    
        public PictureGeneratorAdjustmentMet()
        {
        }




        protected override Bitmap getPicture(String selectedItem)
        {
            // This fallback is kept when instData is null and for any FbType or FbSensorType value
            // that no case matches.
            String varValue = "PgMETxxx_ADJ_Universal.png";
            
            if (this.instData != null)
            {
                // The outer switch is on FbType: 2, 3 and 8 branch on sensor type, 5 and 6 map
                // directly, 1 and 7 use the universal image, and any other value leaves the
                // default.
                switch (this.instData.GetVariable("FbType", "FB", this.blockNo).ValueInt)
                {
                    case 2:
                        switch (this.instData.GetVariable("FbSensorType", "FB", this.blockNo).ValueInt)
                        {
                            case 1:
                                // This image is set before the EbSensorTypeId lookup, so a missing
                                // variable still yields it; only ids 225, 221 and 235 change the
                                // choice.
                                varValue = "PgMETxxx_ADJ_MM_5xxxx_Level.png";
                                // A local declared in one switch section shares the scope of the
                                // whole switch block, which is why case 4 below assigns it without
                                // declaring it.
                                InstanceVariable var = this.instData.GetVariable("EbSensorTypeId", "EB", this.blockNo);
                                if (var != null)
                                {
                                    if (var.ValueInt == 225)
                                    {
                                        varValue = "PgMetxxx_ADJ_MM_8xxxx_Level.png";
                                    }
                                    else if (var.ValueInt == 221)
                                    {
                                        varValue = "PgMETxxx_ADJ_MM_5x15x_Level.png";
                                    }
                                    else if (var.ValueInt == 235)
                                    {
                                        varValue = "PgMETxxx_ADJ_MM_5x15x_Level.png";
                                    }
                                    else
                                    {
                                        // Any other id keeps the same image that was set before
                                        // the lookup.
                                        varValue = "PgMETxxx_ADJ_MM_5xxxx_Level.png";
                                    }
                                }
                                break;
                            case 6:
                                varValue = "PgMETxxx_ADJ_6x06x_Level.png";
                                break;
                            // Sensor type 2 shares its image with types 10 and 13.
                            case 2:
                                varValue = "PgMETxxx_ADJ_Level.png";
                                break;
                            case 5:
                                varValue = "PgMETxxx_ADJ_3x06x_Level.png";
                                break;
                            case 14:
                                varValue = "PgFX_ADJ_3x067.png";
                                break;
                            case 4:
                                // Reuses the local declared under case 1; a missing variable or
                                // any id other than 25287 yields the 1x06x image.
                                var = this.instData.GetVariable("EbSensorTypeId", "EB", this.blockNo);
                                if (var != null)
                                {
                                    if (var.ValueInt == 25287)
                                    {
                                        varValue = "PgMETxxx_ADJ_1x17x_Level.png";
                                    }
                                    else
                                    {
                                        varValue = "PgMETxxx_ADJ_1x06x_Level.png";
                                    }
                                }
                                else
                                {
                                    varValue = "PgMETxxx_ADJ_1x06x_Level.png";
                                }
                                break;
                            case 3:
                                varValue = "PgMETxxx_ADJ_2x06x_Level.png";
                                break;
                            case 10: case 13:
                                varValue = "PgMETxxx_ADJ_Level.png";
                                break;
                        }
                        break;
                    case 3:
                        // For FbType 3, every handled sensor type (1, 2, 10 and 13) maps to the
                        // same process-pressure image; other values keep the universal default.
                        switch (this.instData.GetVariable("FbSensorType", "FB", this.blockNo).ValueInt)
                        {
                            case 1: case 2:
                                varValue = "PgMETxxx_ADJ_Prozessdruck_5xxxx.png";
                                break;
                            case 10: case 13:
                                varValue = "PgMETxxx_ADJ_Prozessdruck_5xxxx.png";
                                break;
                        }

                        break;
                    // Cases 6, 1 and 7 set the same image as the initial default.
                    case 6:
                        varValue = "PgMETxxx_ADJ_Universal.png";
                        break;
                    case 5:
                        varValue = "PgFX_ADJ_3x067.png";
                        break;
                    case 1: // for plausibility, not implemented now
                    case 7: // xy-test
                        varValue = "PgMETxxx_ADJ_Universal.png";
                        break;
                    case 8: // flow
                        // The flow mapping mirrors the level mapping under FbType 2 with Flow
                        // image names. The differences are that sensor type 2 gets the universal
                        // image here and sensor type 14 is not handled, so 14 keeps the default.
                        switch (this.instData.GetVariable("FbSensorType", "FB", this.blockNo).ValueInt)
                        {
                            case 1:
                                // Unlike the level branch, nothing is preset before this lookup;
                                // the else branch supplies the 5x06x image when the variable is
                                // missing.
                                InstanceVariable var = this.instData.GetVariable("EbSensorTypeId", "EB", this.blockNo);
                                if (var != null)
                                {
                                    if (var.ValueInt == 225)
                                    {
                                        varValue = "PgMetxxx_ADJ_8xxxx_Flow.png";
                                    }
                                    else if (var.ValueInt == 221)
                                    {
                                        varValue = "PgMETxxx_ADJ_5x15x_Flow.png";
                                    }
                                    else if (var.ValueInt == 235)
                                    {
                                        varValue = "PgMETxxx_ADJ_5x15x_Flow.png";
                                    }
                                    else
                                    {
                                        varValue = "PgMETxxx_ADJ_5x06x_Flow.png";
                                    }
                                }
                                else
                                {
                                    varValue = "PgMETxxx_ADJ_5x06x_Flow.png";
                                }
                                break;
                            case 6:
                                varValue = "PgMETxxx_ADJ_6x06x_Flow.png";
                                break;
                            case 2:
                                varValue = "PgMETxxx_ADJ_Universal.png";
                                break;
                            case 5:
                                varValue = "PgMETxxx_ADJ_3x06x_Flow.png";
                                break;
                            case 4:
                                var = this.instData.GetVariable("EbSensorTypeId", "EB", this.blockNo);
                                if (var != null)
                                {
                                    if (var.ValueInt == 25287)
                                    {
                                        varValue = "PgMETxxx_ADJ_1x17x_Flow.png";
                                    }
                                    else
                                    {
                                        varValue = "PgMETxxx_ADJ_1x06x_Flow.png";
                                    }
                                }
                                else
                                {
                                    varValue = "PgMETxxx_ADJ_1x06x_Flow.png";
                                }
                                break;
                            case 3:
                                varValue = "PgMETxxx_ADJ_2x06x_Flow.png";
                                break;
                            case 10: case 13:
                                varValue = "PgMETxxx_ADJ_Flow.png";
                                break;
                        }
                        break;
                }
            }
            

            // pictureFilename receives the bare name and PictureName the path under the pages
            // folder; both are assigned before the base call.
            this.pictureFilename = varValue; 

            this.PictureName = "pages\\" + varValue;

            return base.getPicture(selectedItem);
        }

        /// <summary>
        /// Wildcard pattern matching the PgMETxxx adjustment image names chosen above.
        /// </summary>
        public override string PictureFile
        {
            get
            {
                return "PgMETxxx_ADJ_*";
            }
        }



    } //class PictureGeneratorAdjustmentMet
}
