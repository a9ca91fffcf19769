/*
 * Selects the pressure application picture from instance variables and returns the loaded image
 * unchanged, with no labels drawn. getPicture asks the P3BarFunctions helper for IsDif and
 * IsElDif. It then classifies the master and slave sensor types through PictureSensorType. Finally
 * it maps ApplicationConfigPressure_ActiveApplication to a file name, using a separate table for
 * each IsDif result. The pictureType field, set only by a subclass constructor, changes the choice
 * solely for application 0 on the non-IsDif path.
 */
using System;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Standard picture Applic
    /// </summary>
    public class PictureGeneratorApplicBar80:PictureGenerator
    {
        /// <summary>
        /// Null unless a subclass sets it; compared with "Assistant" in getPicture.
        /// </summary>
        protected string pictureType;

        public PictureGeneratorApplicBar80()
        {
        }




        protected override Bitmap getPicture(String selectedItem)
        {
            string varValue;

            // Bundles instance data, context and dictionary for the helper calls below.
            DtmMethodArgument args = new DtmMethodArgument(instData, context, dictionary);

            
            P3BarFunctions pFct = new P3BarFunctions();

            // Because && short-circuits, IsElDif is called only when instData is present, while
            // IsDif on the next line is called unconditionally.
            bool isDif = (this.instData != null) && pFct.IsElDif(args);
            bool isDif2 = pFct.IsDif(args);

            // Both sensor classes default to 0 without instance data; otherwise the helper
            // receives the raw type value of the master or slave sensor.
            int mSType = (this.instData != null) ? pFct.PictureSensorType(args, this.instData.GetVariable("SensorSystemInfoMaster_Type").ValueInt) : 0;
            int sSType = (this.instData != null) ? pFct.PictureSensorType(args, this.instData.GetVariable("SensorSystemInfoSlave_Type").ValueInt) : 0;
            // This fallback is kept when instData is null or the active application has no case in
            // the table that applies.
            varValue = "PgBr_APP_5xx8x_Onlinehelp-1.png";
            if (this.instData != null)
            {
                // isDif2 chooses between two application tables; values 0 and 6 appear only in the
                // second one.
                if (isDif2)
                {
                    switch (this.instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 1:
                            varValue = "PgBr_APP_DIFF_8xxxx.png";
                            break;
                        case 2:
                            varValue = "PgBr_APP_LEVEL_8xxxx.png";
                            break;
                        case 3:
                            varValue = "PgBR_APP_Density_4_5xx8x.png";
                            break;
                        case 4:
                            varValue = "PgBR_APP_Interface_4_5xx8x.png";
                            break;
                        case 5:
                            varValue = "PgBr_APP_FLOW_8xxxxx.png";
                            break;
                    } //switch
                }
                else
                {
                    switch (this.instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt)
                    {
                        case 0:
                            if (this.pictureType == "Assistant") varValue = "PgBR_APP_ZS_5xx8x.png";
                            else varValue = "PgBr_APP_ZS_5xxxxx.png";
                            break;
                        case 1:
                            varValue = "PgBr_APP_DIFFEL_5xx8x.png";
                            break;
                        // When isDif is true, the level image depends on both sensor classes: two
                        // class-0 sensors give Level_3, two non-zero classes give Level_6, and a
                        // mixed pair gives Level_2 in either order.
                        case 2:
                            if (isDif)
                            {
                                if (mSType == 0)
                                {
                                    if (sSType == 0) varValue = "PgBR_APP_Level_3_5xx8x.png"; //Pegel-Applikation-PBM-PBM
                                    else varValue = "PgBR_APP_Level_2_5xx8x.png"; //Pegel-Applikation-PBM-D6
                                }
                                else
                                {
                                    if (sSType == 0) varValue = "PgBR_APP_Level_2_5xx8x.png"; //Pegel-Applikation-D6-PBM
                                    else varValue = "PgBR_APP_Level_6_5xx8x.png"; //Pegel-Applikation-D6-D6
                                }
                            }
                            else
                            {
                                // Without isDif, only the master class matters: 0 gives the
                                // generic level image, and any other value gives the 5x066 one.
                                if (mSType == 0) varValue = "PgBr_APP_Level_5xxxxx.png";
                                else varValue = "PgBR_APP_Level_5x066.png";
                            }
                            break;
                        // For density, 0/0 gives image 1, a mixed pair gives image 2, and two
                        // non-zero classes give image 3.
                        case 3:
                            if (mSType == 0)
                            {
                                if (sSType == 0) varValue = "PgBR_APP_Density_1_5xx8x.png";
                                else varValue = "PgBR_APP_Density_2_5xx8x.png";
                            }
                            else
                            {
                                if (sSType == 0) varValue = "PgBR_APP_Density_2_5xx8x.png";
                                else varValue = "PgBR_APP_Density_3_5xx8x.png";
                            }
                            break;
                        // The interface numbering differs from density: a mixed pair gives image 3
                        // and two non-zero classes give image 2.
                        case 4:
                            if (mSType == 0)
                            {
                                if (sSType == 0) varValue = "PgBR_APP_Interface_1_5xx8x.png";
                                else varValue = "PgBR_APP_Interface_3_5xx8x.png";
                            }
                            else
                            {
                                if (sSType == 0) varValue = "PgBR_APP_Interface_3_5xx8x.png";
                                else varValue = "PgBR_APP_Interface_2_5xx8x.png";
                            }
                            break;
                        case 5:
                            if (isDif) varValue = "PgBr_APP_FLOWEL_5xx8x.png";
                            else varValue = "PgBr_APP_5xx8x_Durchfluss.png";
                            break;
                        case 6:
                            varValue = "PgBR_APP_Level_DensityCompensated.png";
                            break;
                    } //switch
                    
                }
            }

            pictureFilename = varValue;

            Bitmap bm;

            // The file is loaded from pictPath plus the pages folder and returned without further
            // drawing.
            bm = PictureGenerator.LoadPictureFile(pictPath, "pages\\" + varValue);

            return bm;
        }

        /// <summary>
        /// Follows picInfoFound as held by the base class; this class's getPicture does not call
        /// loadPicInfo.
        /// </summary>
        public override bool IsLanguageDependant
        {
            get
            {
               return ((this.picInfoFound == PictureInfoLoadState.AllFound));             
            }
        }

    } //class PictureGeneratorApplicBar80

}
