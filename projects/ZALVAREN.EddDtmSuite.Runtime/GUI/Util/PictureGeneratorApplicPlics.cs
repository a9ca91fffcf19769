/*
 * Chooses an application image by measuring type and platform, loads it, and can overlay a
 * locked-state notice. getPicture builds a sub-device id from the context's device type id. On
 * platform "P3" it reads MediumType, and only the flex and puls types get a specific file. On
 * other platforms it reads ApplicationTypeSel, and each listed measuring type has a private helper
 * that turns the selection into a full path under pictPath. Unhandled helper inputs give empty or
 * partial names, and any load failure yields an empty 10x10 bitmap.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Standard picture Applic
    /// </summary>
    public class PictureGeneratorApplicPlics:PictureGenerator
    {
        /// <summary>
        /// Empty by default; compared with "Assistant" to suppress the lock notice and inside
        /// pictureNameFlexP3.
        /// </summary>
        protected string pictureType = "";

        public PictureGeneratorApplicPlics()
        {

        }




        protected override Bitmap getPicture(String selectedItem)
        {
            ZalvarenSubDeviceId id = new ZalvarenSubDeviceId(context.DeviceTypeId);
            Bitmap bm = null;

            string statusPictureName = "PS";
            // This default is kept when instData is null or when the measuring type has no
            // specific picture on the current platform.
            string fn = pictPath + "pages\\leer.bmp";
            InstanceVariable tmpvar;

            if (instData != null)
            {
                statusPictureName = new ZalvarenSubDeviceId(context.DeviceTypeId).TypePictureNameKey;

                // The platform here is read from the sub-device id, while the lock checks below
                // read context.Plattform.
                if (id.Plattform == "P3")
                {
                    // MediumType is passed to the P3 helpers as their applicationTypeSel argument:
                    // 1 selects the solids table and 0 the liquids table.
                    tmpvar = instData.GetVariable("MediumType");
                    // Only flex and puls change fn on this platform; the other listed types keep
                    // leer.bmp.
                    switch (id.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.cap:
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.flex:
                            fn = pictureNameFlexP3(tmpvar.ValueInt, context.DeviceTypeId);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                            fn = pictureNamePulsP3(tmpvar.ValueInt, context.DeviceTypeId);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.son:
                            break;
                    } // switch
                }  
                else
                {
                    // On other platforms, ApplicationTypeSel feeds every helper except the
                    // capacitive one, which reads CalSensorTypeSel instead.
                    tmpvar = instData.GetVariable("ApplicationTypeSel");
                    switch (id.MeasType)
                    {
                        case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                            fn = pictureNameDifP2(tmpvar.ValueInt);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                        // Absolute and relative pressure share one helper.
                        case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                            fn = pictureNameBarP2(tmpvar.ValueInt, id);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.cap:
                            fn = pictureNameCalP2(instData.GetVariable("CalSensorTypeSel").ValueInt);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.flex:
                            fn = pictureNameFlexP2(tmpvar.ValueInt);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.puls:
                            fn = pictureNamePulsP2(tmpvar.ValueInt);
                            break;
                        case ZalvarenSubDeviceId.MeasuringTypes.son:
                            fn = pictureNameSonP2(tmpvar.ValueInt);
                            break;
                    } //switch
                } //if
            } //if

            // An empty fn from a helper gives an empty name here.
            pictureFilename = Path.GetFileName(fn);
            try
            {
                if (bm == null)
                    bm = new Bitmap(fn);
            }

            catch (System.Exception ex)
            {
                // Any load error, including an empty path from a helper, ends here: the path and
                // error go to the debugger log, and a 10x10 bitmap is returned without the lock
                // overlay.
                System.Diagnostics.Debugger.Log(0, "err", fn + " error" + ex.Message + ex.StackTrace);
                // Error, missing file.
                return new Bitmap(10, 10);
            }

            // On "P2", puls and son are locked when ServiceFlag is non-zero; on "P3", puls and
            // flex are locked when ApplicationLocked is non-zero. Puls is the only type checked on
            // both platforms.
            bool isLocked = false;

            if ((id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls) ||
                (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son))
                if ((context.Plattform == "P2") && instData != null && instData.GetVariable("ServiceFlag").ValueInt != 0) isLocked = true;

            if ((id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls) ||
                (id.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex))
                if ((context.Plattform == "P3") && instData != null && instData.GetVariable("ApplicationLocked").ValueInt != 0) isLocked = true;

            // show info if all or only service tab commands locked.
            if ((isLocked) && (this.pictureType != "Assistant"))
            {
                Graphics g;

                g = Graphics.FromImage(bm);
                SolidBrush black = new SolidBrush(Color.Black);

                // 800 divided by the horizontal resolution, for example about 8.33 points at 96
                // dpi.
                float baseFontSize = 800.0f / bm.HorizontalResolution;
                Font f = new Font("Arial", baseFontSize);

                // The notice box is inset 30 pixels on each side and 10 from the top and is 50
                // pixels high; its black border is drawn one pixel outside it.
                RectangleF r = new RectangleF((float)30, 10, (float)(standardPictureWidth - 60), 50);

                g.FillRectangle(new SolidBrush(Color.White), r);
                g.DrawRectangle(new Pen(Color.Black), r.Left - 1, r.Top - 1, r.Width + 2, r.Height + 2);

                // context.Plattform chooses which dictionary key supplies the notice text.
                if (context.Plattform == "P3")
                    g.DrawString(dictionary.Text("editor_sId_428"), f, black, r);
                else
                    g.DrawString(dictionary.Text("4508"), f, black, r);


            } // if isLocked

            return bm;
        }



        /// <summary>
        /// Builds the P2 puls path. Value 0 takes the vessel from VesselSolidSel and value 1 from
        /// VesselLiquidSel. Any other value leaves the name empty, which gives PgPs_APP_1x06x_.png.
        /// For example, 1 with VesselLiquidSel 3 gives pages\PgPs_APP_1x06x_Bypass.png under
        /// pictPath.
        /// </summary>
        private string pictureNamePulsP2(int applicationTypeSel)
        {
            string o = "";

            if (applicationTypeSel == 0) // solids
            {
                switch (this.instData.GetVariable("VesselSolidSel").ValueInt)
                {
                    case 1:
                        o = "Silo";
                        break;
                    case 2:
                        o = "Bunker";
                        break;
                    default:
                        o = "NichtBekannt_sol";
                        break;
                }
            }

            if (applicationTypeSel == 1) // liquids
            {
                switch (this.instData.GetVariable("VesselLiquidSel").ValueInt)
                {
                    case 1:
                        o = "Lagertank";
                        break;
                    case 2:
                        o = "Standrohr";
                        break;
                    case 3:
                        o = "Bypass";
                        break;
                    case 4:
                        o = "Ruehrwerk";
                        break;
                    case 5:
                        o = "Reaktion";
                        break;
                    default:
                        o = "NichtBekannt_liq";
                        break;
                }
            }
            return pictPath + "pages\\PgPs_APP_1x06x_" + o + ".png";
        }

        /// <summary>
        /// Follows the same scheme as pictureNamePulsP2, but uses the PgSn_APP_2x06x_ prefix,
        /// different names for liquid values 4 and 5, and an extra liquid value 6.
        /// </summary>
        private string pictureNameSonP2(int applicationTypeSel)
        {
            string o = "";

            if (applicationTypeSel == 0) // solids
            {
                switch (this.instData.GetVariable("VesselSolidSel").ValueInt)
                {
                    case 1:
                        o = "Silo";
                        break;
                    case 2:
                        o = "Bunker";
                        break;
                    default:
                        o = "NichtBekannt_sol";
                        break;
                }
            }

            if (applicationTypeSel == 1) // liquids
            {
                switch (this.instData.GetVariable("VesselLiquidSel").ValueInt)
                {
                    case 1:
                        o = "Lagertank";
                        break;
                    case 2:
                        o = "Standrohr";
                        break;
                    case 3:
                        o = "Bypass";
                        break;
                    case 4:
                        o = "Ruehrwerksbehaelter";
                        break;
                    case 5:
                        o = "Reaktionsbehaelter";
                        break;
                    case 6:
                        o = "Offener_Behaelter";
                        break;
                    default:
                        o = "NichtBekannt_liq";
                        break;
                }
            }

            return pictPath + "pages\\PgSn_APP_2x06x_" + o + ".png";
        }

        /// <summary>
        /// Maps 0, 1 and 2 to full paths; any other value returns an empty string, which then ends
        /// in the load catch and the 10x10 bitmap.
        /// </summary>
        private string pictureNameDifP2(int applicationTypeSel)
        {
            string o = "";
            switch (applicationTypeSel)
            {
                case 0:
                    o = pictPath + "pages\\PgDF_APP_8x06x_Fuellstand.png";
                    break;
                case 1:
                    o = pictPath + "pages\\PgDF_APP_8x06x_Filter.png";
                    break;
                case 2:
                    o = pictPath + "pages\\PgDF_APP_8x06x_Blende.png";
                    break;
                default:
                    break;
            }

            return o;
        }

        /// <summary>
        /// Only 0 selects the Bunker image; every other value, including negative ones, selects the
        /// Lagertank image.
        /// </summary>
        private string pictureNameFlexP2(int applicationTypeSel)
        {
            string o = ""; //flex
            if (applicationTypeSel == 0)
                o = pictPath + "pages\\PgFX_APP_3x06x_Bunker.png";
            else
                o = pictPath + "pages\\PgFX_APP_3x06x_Lagertank.png";
            return o;
        }

        /// <summary>
        /// Value 0 picks a level image refined by DeviceTypeNo: "150" gives the 5x150 image, "66"
        /// or "67" the 5x066 image, and others the generic one. Value 1 gives the ZS image, and
        /// anything else returns an empty string.
        /// </summary>
        private string pictureNameBarP2(int applicationTypeSel, ZalvarenSubDeviceId id)
        {
            string o = "";

            switch (applicationTypeSel)
            {
                case 0:
                    o = pictPath + "pages\\PgBR_APP_Level_5xxxxx.png"; //baro
                    if (id.DeviceTypeNo == "150") o = pictPath + "pages\\PgBR_APP_Level_5x150.png";
                    if (id.DeviceTypeNo == "66" || id.DeviceTypeNo == "67")
                        o = pictPath + "pages\\PgBR_APP_Level_5x066.png";
                    break;
                case 1:
                    o = pictPath + "pages\\PgBR_APP_ZS_5xxxxx.png";
                    break;
                default:
                    break;
            }

            return o;
        }

        /// <summary>
        /// Values 2 and 4 select the Huellrohr image; 3 and every other value select the plain
        /// image, so the explicit case 3 adds nothing.
        /// </summary>
        private string pictureNameCalP2(int huellrohr)
        {
            string o = "";

            switch (huellrohr)
            {
                case 2:
                case 4:
                    o = pictPath + "pages\\PgCL_APP_6xxxx_Huellrohr.png"; //calibration
                    break;
                case 3:
                default:
                    o = pictPath + "pages\\PgCL_APP_6xxxx.png"; //calibration
                    break;
            }

            return o;
        }

        /// <summary>
        /// IsWL61 on subDevId decides whether "WL" follows PgPs in the name. Here
        /// applicationTypeSel 1 selects the solids table and 0 the liquids table. Other values
        /// leave the name empty, so the path ends in _APP_1x06x_ with no extension. For example,
        /// liquids with ApplicationTypeLiquids 6 on a device where IsWL61 is true gives
        /// pages\PgPsWL_APP_1x06x_Bypass.png.
        /// </summary>
        private string pictureNamePulsP3(int applicationTypeSel, string subDevId)
        {
            string o = "";
            string mm = "";

            P3PulsFlexFunctions ptr = new P3PulsFlexFunctions();

            if (ptr.IsWL61(subDevId)) mm = "WL";


            if (applicationTypeSel == 1) // solids
            {
                switch (instData.GetVariable("ApplicationTypeSolids").ValueInt)
                {
                    case 0:
                        o = "Silo.png";
                        break;
                    case 1:
                        o = "Bunker.png";
                        break;
                    case 2:
                        o = "BunkerSchnelleBefuellung.png";
                        break;
                    case 3:
                        o = "ProfilerfassungSchuettguthalden.png";
                        break;
                    case 4:
                        o = "Brecher.png";
                        break;
                    // Solids value 5 maps to the same DemonstrationTest.png as liquids value 12.
                    case 5:
                        o = "DemonstrationTest.png";
                        break;
                    default:
                        o = "NichtBekannt_sol.png";
                        break;
                } //switch
            }

            if (applicationTypeSel == 0) // liquids
            {
                switch (instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                {
                    case 0:
                        o = "Lagertank.png";
                        break;
                    case 1:
                        o = "Ruehrwerk.png";
                        break;
                    case 2:
                        o = "Schiff.png";
                        break;
                    case 3:
                        o = "Reaktion.png";
                        break;
                    case 4:
                        o = "Dosierbehaelter.png";
                        break;
                    case 5:
                        o = "Standrohr.png";
                        break;
                    case 6:
                        o = "Bypass.png";
                        break;
                    case 7:
                        o = "Kunststofftank.png";
                        break;
                    case 8:
                        o = "MobilerKunststofftank.png";
                        break;
                    case 9:
                        o = "PegelGewaesser.png";
                        break;
                    case 10:
                        o = "OffeneGerinne.png";
                        break;
                    case 11:
                        o = "RegenwasserUeberfallWehr.png";
                        break;
                    case 12:
                        o = "DemonstrationTest.png";
                        break;
                    default:
                        o = "NichtBekannt_liq.png";
                        break;
                } // switch
            }
            
            return pictPath + "pages\\PgPs" + mm + "_APP_1x06x_" + o;
        }

        /// <summary>
        /// Builds the P3 flex path; the args bundle feeds the probe-type checks. Solids values 0
        /// and 1 share the SiloMetall image. Unmatched values, and any applicationTypeSel other
        /// than 0 or 1, leave the name empty, so the path ends at the pages folder and cannot load
        /// as an image.
        /// </summary>
        private string pictureNameFlexP3(int applicationTypeSel, string subDevId)
        {
            DtmMethodArgument args = new DtmMethodArgument(instData, context, dictionary);
            P3PulsFlexFunctions ptr = new P3PulsFlexFunctions();
            string o = "";
            
            if (applicationTypeSel == 1) // solids
            {
                switch (this.instData.GetVariable("ApplicationTypeSolids").ValueInt)
                {
                    case 0:
                        o = "PgFX_APP_3x08x_SiloMetall.png";
                        break;
                    case 1:
                        o = "PgFX_APP_3x08x_SiloMetall.png";
                        break;
                    case 2:
                        o = "PgFx_APP_3x08x_DemonstrationTest.png";
                        break;
                }
            }

            if (applicationTypeSel == 0) // liquids
            {
                switch (this.instData.GetVariable("ApplicationTypeLiquids").ValueInt)
                {
                    case 0:
                        o = "PgFX_APP_3x08x_Lagertank.png";
                        break;
                    case 1:
                        // For liquids value 1, the plain Lagertank image is used when
                        // ProbeTypeCoax or ProbeTypeCoaxRef is true; otherwise the Bypass image is
                        // used.
                        if (ptr.ProbeTypeCoax(args) || ptr.ProbeTypeCoaxRef(args))
                            o = "PgFX_APP_3x08x_Lagertank.png";
                        else
                            o = "PgFX_APP_3x08x_Bypass.png";
                        break;
                    case 2:
                        // A non-zero OverlappedGasPhase selects the _Gas variant.
                        if (this.instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                            o = "PgFX_APP_3x08x_Trennschicht.png";
                        else
                            o = "PgFX_APP_3x08x_Trennschicht_Gas.png";
                        break;
                    case 3:
                        // Value 3 combines both checks: the probe checks choose the plain or the
                        // _Bypass interface image, and OverlappedGasPhase adds _Gas. For example,
                        // both probe checks false with OverlappedGasPhase 1 gives
                        // PgFX_APP_3x08x_Trennschicht_Bypass_Gas.png.
                        if (ptr.ProbeTypeCoax(args) || ptr.ProbeTypeCoaxRef(args))
                        {
                            if (this.instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                o = "PgFX_APP_3x08x_Trennschicht.png";
                            else
                                o = "PgFX_APP_3x08x_Trennschicht_Gas.png";
                        }
                        else
                        {
                            if (this.instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                                o = "PgFX_APP_3x08x_Trennschicht_Bypass.png";
                            else
                                o = "PgFX_APP_3x08x_Trennschicht_Bypass_Gas.png";
                        }
                        break;
                    case 4:
                        if (this.pictureType == "Assistant") o = "PgFx_APP_3x08x_DemonstrationTest.png";
                        else o = "PgFx_APP_3x08x_DemonstrationTest.png";
                        break;
                } // switch
            }

            return pictPath + "pages\\" + o;
            
        }

        /// <summary>
        /// Wildcard pattern over the 3x08x application image names.
        /// </summary>
        public override string PictureFile
        {
            get
            {
                return "pages\\Pg*_APP_3x08x_*";
            }
        }


    } //class PictureGeneratorApplicPlics
}
