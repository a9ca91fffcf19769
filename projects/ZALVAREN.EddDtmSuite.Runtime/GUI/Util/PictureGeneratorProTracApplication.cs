/*
 * Chooses and loads the application picture for an application type whose number arrives as the
 * selectedItem string. getPicture parses that number and reads option variables from instData,
 * plus the device type from SubDeviceType. For most types it encodes the enabled options as a
 * string of 0/1 flags, which a switch maps to a file name. Most names get the extension from
 * GetStandardPicExtFromDevType, but some device types and applications drop it or use a _Fiber
 * suffix instead. The chosen file is loaded from the pages folder under pictPath and returned as
 * it is, with no labels and no rescaling.
 */
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// PictureGenerator class to create a generated picture for module 'ProTracApplication'
    /// </summary>
    public class PictureGeneratorProTracApplication : PictureGenerator
    {
        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Constructor

        /// <summary>
        /// The constructor
        /// </summary>
        public PictureGeneratorProTracApplication()
            : base()
        {
        }
        #endregion

        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Public methods

        /// <summary>
        /// the main method whiches generates the picture
        /// <seealso cref="ZALVAREN.EddDtmSuite.Runtime.GUI.Util.PictureGenerator.getPicture(System.String selectedItem)"/>
        /// </summary>
        /// <param name="selectedItem">The selected Item</param>
        /// <returns>Bitmap</returns>
        protected override Bitmap getPicture(string selectedItem)
        {
            // Fallback name, kept when the application type matches none of the cases below.
            string picName = "PgPRO_APP_Level.png";
            string options = "";
            string ext = "";
            Bitmap picture;
            
            // Get DeviceType
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId subDevice = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions functions = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ProTracFunctions();

            // ext is computed once for all cases; the level, weighing-scale and summation-slave
            // branches override or ignore it for certain device types.
            ext = functions.GetStandardPicExtFromDevType(subDevice.DeviceTypeNo);
            // Here the selected item carries the application type, not a label ID. It must be
            // decimal integer text: int.Parse throws FormatException otherwise, and this happens
            // before the try block below, so the exception leaves getPicture.
            switch (int.Parse(selectedItem)) //ApplicationTypeSel
            {
                // For level, options is a four-character flag string in a fixed order: XRay, vapor,
                // autostandardization, summation. For example, XRay with summation gives "1001",
                // which selects Level_SummXRay.
                case 1://(Level application)
                    // The options switch below always overwrites this name, since each of the
                    // sixteen four-flag combinations has a case.
                    picName = "PgPRO_APP_Level.png";
                    //Level with XRay
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        options = "1";
                    else
                        options = "0";

                    //Level with vapor compensation
                    if (instData.GetVariable("OptVaporcomp").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";

                    //Level with autostandardization
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";

                    //Level with Summation
                    if (instData.GetVariable("OptSummation").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";


                    // Devices without XRay
                    switch (subDevice.DeviceTypeNo)
                    {
                        // For these device types the level name is built with no extension; the
                        // other applications still use ext for them.
                        case "202":
                        case "211":
                        case "206":
                        case "207":
                            ext = "";
                            break;
                    }


                    // Example: vapor compensation and summation on, XRay and autostandardization
                    // off, give 0101 and PgPRO_APP_Level_SummVapor.
                    switch (options)
                    {
                        case "0000":
                            picName = "PgPRO_APP_Level" + ext + ".png";
                            break;
                        case "0001":
                            picName = "PgPRO_APP_Level_Summ" + ext + ".png";
                            break;
                        case "0010":
                            picName = "PgPRO_APP_Level_Std" + ext + ".png";
                            break;
                        case "0011":
                            picName = "PgPRO_APP_Level_SummStd" + ext + ".png";
                            break;
                        case "0100":
                            picName = "PgPRO_APP_Level_Vapor" + ext + ".png";
                            break;
                        case "0101":
                            picName = "PgPRO_APP_Level_SummVapor" + ext + ".png";
                            break;
                        case "0110":
                            picName = "PgPRO_APP_Level_StdVapor" + ext + ".png";
                            break;
                        case "0111":
                            picName = "PgPRO_APP_Level_SummStdVapor" + ext + ".png";
                            break;
                        case "1000":
                            picName = "PgPRO_APP_Level_XRay" + ext + ".png";
                            break;
                        case "1001":
                            picName = "PgPRO_APP_Level_SummXRay" + ext + ".png";
                            break;
                        case "1010":
                            picName = "PgPRO_APP_Level_StdXRay" + ext + ".png";
                            break;
                        case "1011":
                            picName = "PgPRO_APP_Level_SummStdXRay" + ext + ".png";
                            break;
                        case "1100":
                            picName = "PgPRO_APP_Level_VaporXRay" + ext + ".png";
                            break;
                        case "1101":
                            picName = "PgPRO_APP_Level_SummVaporXRay" + ext + ".png";
                            break;
                        case "1110":
                            picName = "PgPRO_APP_Level_StdVaporXRay" + ext + ".png";
                            break;
                        case "1111":
                            picName = "PgPRO_APP_Level_SummStdVaporXRay" + ext + ".png";
                            break;
                    }
                    break;
                case 2://(Density application)
                    // Density and mass flow use a different flag order than level:
                    // autostandardization, then XRay, then temperature compensation.
                    // Autostandardization counts as on when either the digital input or the option
                    // variable is non-zero.
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        options = "1";
                    else
                        options = "0";

                    //Density with XRay
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";

                    //Density with temperature compensation
                    if (instData.GetVariable("OptTempcomp").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";

                    // Example: autostandardization and temperature compensation on with XRay off
                    // give 101 and PgPRO_APP_DensityTempStd. All eight combinations have a case.
                    switch (options)
                    {
                        case "000":
                            picName = "PgPRO_APP_Density" + ext + ".png";
                            break;
                        case "001":
                            picName = "PgPRO_APP_DensityTemp" + ext + ".png";
                            break;
                        case "010":
                            picName = "PgPRO_APP_DensityXRay" + ext + ".png";
                            break;
                        case "011":
                            picName = "PgPRO_APP_DensityXRayTemp" + ext + ".png";
                            break;
                        case "100":
                            picName = "PgPRO_APP_DensityStd" + ext + ".png";
                            break;
                        case "101":
                            picName = "PgPRO_APP_DensityTempStd" + ext + ".png";
                            break;
                        case "110":
                            picName = "PgPRO_APP_DensityXRayStd" + ext + ".png";
                            break;
                        case "111":
                            picName = "PgPRO_APP_DensityXRayTempStd" + ext + ".png";
                            break;
                    }
                    break;
                case 4://(Mass flow application)
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        options = "1";
                    else
                        options = "0";

                    //MassFlow with XRay
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";

                    //MassFlow with temperature compensation
                    if (instData.GetVariable("OptTempcomp").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";

                    // Same flag order as density; for instance 011 selects
                    // PgPRO_APP_MassFlow_XRayTemp. Every name here except MassFlowStd puts an
                    // underscore before the option part.
                    switch (options)
                    {
                        case "000":
                            picName = "PgPRO_APP_MassFlow" + ext + ".png";
                            break;
                        case "001":
                            picName = "PgPRO_APP_MassFlow_Temp" + ext + ".png";
                            break;
                        case "010":
                            picName = "PgPRO_APP_MassFlow_XRay" + ext + ".png";
                            break;
                        case "011":
                            picName = "PgPRO_APP_MassFlow_XRayTemp" + ext + ".png";
                            break;
                        case "100":
                            picName = "PgPRO_APP_MassFlowStd" + ext + ".png";
                            break;
                        case "101":
                            picName = "PgPRO_APP_MassFlow_TempStd" + ext + ".png";
                            break;
                        case "110":
                            picName = "PgPRO_APP_MassFlow_XRayStd" + ext + ".png";
                            break;
                        case "111":
                            picName = "PgPRO_APP_MassFlow_XRayTempStd" + ext + ".png";
                            break;
                    }
                    break;
                case 5://(Weghing scale application)
                    picName = "PgPRO_APP_WeighScale.png";
                    // The standard extension is discarded for the weighing scale. Only the four
                    // device types below get the _Fiber suffix, and all others get none.
                    ext = "";

                    switch (subDevice.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            ext = "_Fiber";
                            break;
                    }

                    //Weighing scale with XRay
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        options = "1";
                    else
                        options = "0";

                    //Weighing scale with Summation
                    if (instData.GetVariable("OptSummation").ValueInt != 0)
                        options += "1";
                    else
                        options += "0";

                    // Built only for the IsNotSIL check below, wrapping the instance data, context
                    // and dictionary.
                    ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument arg = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodArgument(instData, context, dictionary, 0);

                    // checks for HART because this method is not SIL4 suitable
                    if (functions.IsCompatibleVersion("H", instData) && functions.IsNotSIL(arg))
                    {
                        // The moisture flag is read only when both checks pass; otherwise it is
                        // forced to 0 and OptMoistcomp has no effect on the picture.
                        if (instData.GetVariable("OptMoistcomp").ValueInt != 0)
                            options += "1";
                        else
                            options += "0";
                    }
                    else // Moisture
                        options += "0";

                    // Flag order is XRay, summation, moisture. For example, XRay with moisture but
                    // no summation gives 101 and PgPRO_APP_WeighScale_XRay_Moisture.
                    switch (options)
                    {
                        case "000":
                            picName = "PgPRO_APP_WeighScale" + ext + ".png";
                            break;
                        case "001":
                            picName = "PgPRO_APP_WeighScale_Moisture" + ext + ".png";
                            break;
                        case "010":
                            picName = "PgPRO_APP_WeighScale_Summ" + ext + ".png";
                            break;
                        case "011":
                            picName = "PgPRO_APP_WeighScale_Summ_Moisture" + ext + ".png";
                            break;
                        case "100":
                            picName = "PgPRO_APP_WeighScale_XRay" + ext + ".png";
                            break;
                        case "101":
                            picName = "PgPRO_APP_WeighScale_XRay_Moisture" + ext + ".png";
                            break;
                        case "110":
                            picName = "PgPRO_APP_WeighScale_SummXRay" + ext + ".png";
                            break;
                        case "111":
                            picName = "PgPRO_APP_WeighScale_SummXRay_Moisture" + ext + ".png";
                            break;
                    }

                    break;
                case 3:
                    //Point Level with XRay
                    if (instData.GetVariable("OptXRay").ValueInt != 0)
                        options = "1";
                    else
                        options = "0";

                    // Point level uses only the XRay flag, and its name spells Xray with a
                    // lowercase r.
                    if (options == "1")
                        picName = "PgPRO_APP_PointLevel_Xray" + ext + ".png";
                    else
                        picName = "PgPRO_APP_PointLevel" + ext + ".png";
                    break;
                case 8:
                    // The standard slave has no options; only the device extension varies the
                    // name.
                    picName = "PgPRO_APP_StdSlave" + ext + ".png";
                    break;
                case 6:
                    if (instData.GetVariable("InpAutostandardizeDig").ValueInt != 0 || instData.GetVariable("OptAutostandardize").ValueInt != 0)
                        options = "1";
                    else
                        options = "0";

                    // Device types 202, 211, 206 and 207 get the summation-slave picture without
                    // extension, the same set cleared in the level case. Every other type appends
                    // ext.
                    switch (subDevice.DeviceTypeNo)
                    {
                        case "202":
                        case "211":
                        case "206":
                        case "207":
                            if (options == "1")
                                picName = "PgPRO_APP_SummSlaveStd.png";
                            else
                                picName = "PgPRO_APP_SummSlave.png";
                            break;
                        default:
                            if (options == "1")
                                picName = "PgPRO_APP_SummSlaveStd" + ext + ".png";
                            else
                                picName = "PgPRO_APP_SummSlave" + ext + ".png";
                            break;
                    }
                    break;
                case 9:
                    // The vapor compensation picture, like the XRay one in case 7, depends only on
                    // the extension.
                    picName = "PgPRO_APP_VaporComp" + ext + ".png";
                    break;
                case 10:
                    // options is reused here as a file-name suffix, not as a flag string.
                    options = "";

                    // Only these four device types get the _Fiber suffix, as in the weighing-scale
                    // case; the standard extension is not used here.
                    switch (subDevice.DeviceTypeNo)
                    {
                        case "200":
                        case "223":
                        case "201":
                        case "222":
                            options = "_Fiber";
                            break;
                    }
                    picName = "PgPRO_APP_WeighScale_SummSlave" + options + ".png";
                    break;
                case 7:
                    picName = "PgPRO_APP_XRay" + ext + ".png";
                    break;
            }


            // The name is recorded before loading, so it is set even when the load fails.
            pictureFilename = picName;
            try
            {
                // The path is pictPath, then a pages folder, then the name. The bitmap is returned
                // at the file's own size, not at the standard picture size.
                picture = new Bitmap(System.IO.Path.Combine(pictPath, "pages", picName));
            }
            catch (System.Exception e)
            {
                // On any load error, the name, message and stack trace are sent to an attached
                // debugger. A 10 by 10 empty bitmap is returned instead of throwing.
                System.Diagnostics.Debugger.Log(0, "err", picName + " error" + e.Message + e.StackTrace);
                return new Bitmap(10, 10);
            }
            return picture;
        }
        #endregion

        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        #region Public properties
        public override string PictureFile
        {
            // Returns the same wildcard pattern as the point-adjustment generator.
            get { return "PgPRO*_ADJ_*"; }
        }
        #endregion
    }
}
