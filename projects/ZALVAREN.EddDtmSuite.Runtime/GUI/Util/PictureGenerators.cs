/*
 * Each generator picks a page image for a device configuration screen from the device context and
 * instance variables, and returns it as a Bitmap from its getPicture override, usually recording
 * the chosen file name in pictureFilename. Some compose onto a standardPictureWidth by
 * standardPictureHeight canvas: the base settings page adds label overlays, and the dielectric
 * page adds text labels read through loadPicInfo. The others load the file at its own size from
 * the pages folder under pictPath, and return a 10 by 10 bitmap when loading throws. All of them
 * read the inherited instData, context, dictionary and pictPath, so these must be set before a
 * picture is requested.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.ComponentModel.Design;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    /// <summary>
    /// Generates pictures depending on Apllic Type for the assistant.
    /// </summary>
    public class PictureGeneratorApplicPlicsAssistant : PictureGeneratorApplicPlics
    {
        public PictureGeneratorApplicPlicsAssistant()
        {
            // Only pictureType differs from the base generator; picture selection is inherited
            // unchanged.
            pictureType = "Assistant";
        }
    }

    /// <summary>
    /// Generates the picture for the base settings page.
    /// </summary>
    public class PictureGeneratorBaseSettings : PictureGenerator
    {
        public override string PictureFile
        {
            get
            {
                return "Pages\\Pg*_GS_1xx6x";
            }
        }

        public PictureGeneratorBaseSettings()
        {
        }

        /// <summary>
        /// Scales one of three page templates to the standard canvas size, then overlays the
        /// SilLabel and WhgLabel images when the device function set reports them active;
        /// selectedItem plays no part here.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            // Create new canvas
            Bitmap imageCanvas = new Bitmap(standardPictureWidth, standardPictureHeight);
            Graphics g = Graphics.FromImage(imageCanvas);

            // Get infos about currentdevice
            ZalvarenSubDeviceId currentSubDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
            // The function set is found from the namespace string and answers the IsSIL and
            // WhgActivated checks below; args bundles instance data, context, dictionary and block
            // number for those calls.
            DtmMethodsBase dtmMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument args = new DtmMethodArgument(instData, context, dictionary, blockNo);

            // Default template, replaced only when a P3 namespace reports IsWL61 for the
            // SubDeviceType value, or when a non-P3 device id yields the proTrac measuring type.
            string imageName = "Pages\\PgPS_GS_1x06x.png";
            if (context.FunctionNameSpace == "P3" || context.FunctionNameSpace=="P3Bar"
                    || context.FunctionNameSpace == "P3FMCW")
            {
                P3PulsFlexFunctions p3functions = new P3PulsFlexFunctions();
                if ( p3functions.IsWL61(instData.GetVariable("SubDeviceType").ValueStr) )
                    imageName = "Pages\\PgPSWL_GS_1x06x.png";
            }
            else
            {
                if ( currentSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac )
                    imageName = "Pages\\PgPRO_Inbetriebnahme_7xxxx.png";
            }
            // Keeps the bare file name without the Pages folder, e.g. PgPS_GS_1x06x.png.
            pictureFilename = Path.GetFileName(imageName);

            Image imageTemplate = PictureGenerator.LoadPictureFile(pictPath, imageName);
            g.DrawImage(imageTemplate, 0, 0, standardPictureWidth, standardPictureHeight); 

            int offsetY = 30;

            // Loaded even when not drawn, because its height also sets the vertical position of
            // the WHG label.
            Image flagSil = PictureGenerator.LoadPictureFile(pictPath, @"misc\SilLabel.png");
            if (dtmMethods.IsSIL(args))
            {
                g.DrawImage(flagSil, 260, standardPictureHeight / 2 - flagSil.Height / 2 + offsetY, flagSil.Width, flagSil.Height);
            }
            Image flagWhg = PictureGenerator.LoadPictureFile(pictPath, @"misc\WhgLabel.png");
            if (dtmMethods.WhgActivated(args))
            {
                // The WHG label sits one and a half SIL heights below the SIL position whether or
                // not SIL is drawn; e.g. with a 300 pixel canvas and 40 pixel labels, SIL top is
                // 150-20+30=160 and WHG top is 150-20+60+30=220.
                g.DrawImage(flagWhg, 260, standardPictureHeight / 2 - flagWhg.Height / 2 + 3*flagSil.Height/2 + offsetY, flagWhg.Width, flagWhg.Height);
            }
            return imageCanvas;
        }

    }

    /// <summary>
    /// Generates the picture for changing the device address depending on the protocol.
    /// </summary>
    public class PictureGeneratorChangeAddress : PictureGenerator
    {
        public override string PictureFile
        {
            get
            {
                return "PgMET*_REL_*";
            }
        }

        public PictureGeneratorChangeAddress()
        {
        }

        /// <summary>
        /// Chooses the page by protocol in the order HART, Modbus, then all others, and returns the
        /// file loaded at its own size rather than drawn onto a standard canvas.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            string pictureName = "";
            Bitmap imageCanvas;

            DtmMethodArgument args = new DtmMethodArgument(instData, context, dictionary);
            DtmMethodsBase dtmMethods = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            if (dtmMethods.IsHart(args))
            {
                if (context.Plattform == "P3")
                {
                    // The cast requires that the function set registered for this namespace is a
                    // P3Functions; any other type throws InvalidCastException here, outside the
                    // try block below.
                    P3Functions f3functions = (P3Functions) DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                        if (f3functions.IsWL61(instData.GetVariable("SubDeviceType").ValueStr))
                        pictureName = "PgPSWL_Hart_1x06xx.png";
                    else
                        pictureName = "PgPS_Hart_1x06xx.png";
                }
                else
                    pictureName = "PgPS_Hart_1x06xx.png";
            }
            else if (dtmMethods.IsModbus(args))
            {
                pictureName = "PgMODBUS_Geraeteadresse.png";
            }
            else
            {
                if (context.Plattform == "P3")
                {
                    P3Functions f3functions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
                    if (f3functions.IsWL61(instData.GetVariable("SubDeviceType").ValueStr))
                        pictureName = "PgPSWL_Geraeteadresse_PA_FF.png";
                    else
                        pictureName = "PgXX_Geraeteadresse_PA_FF.png";
                }
                else
                    pictureName = "PgXX_Geraeteadresse_PA_FF.png";
            }
            // Set before loading, so the name is recorded even when loading fails.
            pictureFilename = pictureName;
            // A load failure is written to the debugger log and replaced by a 10 by 10 blank
            // bitmap instead of propagating.
            try
            {
                imageCanvas = new Bitmap(Path.Combine(pictPath, "pages", pictureName));
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Log(0, "err", pictureName + " error" + e.Message + e.StackTrace);
                return new Bitmap(10, 10);
            }
            return imageCanvas;
        }
    }

    /// <summary>
    /// Generates the picture for the dielectric calculation.
    /// </summary>
    public class PictureGeneratorDielectricCalcFlexP3 : PictureGenerator
    {
        public override string PictureFile
        {
            get
            {
                return "PgFX_APP_3x08x_ErCalculate_Trennschicht.png";
            }
        }

        public PictureGeneratorDielectricCalcFlexP3()
        {
        }

        /// <summary>
        /// Interface applications get one of four images chosen from the liquid application type
        /// and gas phase variables; all other applications get the distance assistant image, and
        /// labels from the picture info are then drawn over it.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            // neue Bitmap erstellen
            Bitmap imageCanvas = new Bitmap(standardPictureWidth, standardPictureHeight);
            Graphics g = Graphics.FromImage(imageCanvas);

            string imageName;
            P3PulsFlexFunctions f3functions = new P3PulsFlexFunctions();
            if( f3functions.IsInterfaceApp(new DtmMethodArgument(instData, context, dictionary)) )
            {
                imageName = "Pages\\PgFX_APP_3x08x_ErCalculate_Trennschicht.png";
                // With no instance data the plain interface image chosen just above is kept.
                if (instData != null)
                {
                    // ApplicationTypeLiquids equal to 2 selects the images without Bypass, any
                    // other value the Bypass ones; a non-zero OverlappedGasPhase then picks the
                    // _Gas variant.
                    if (instData.GetVariable("ApplicationTypeLiquids").ValueInt == 2)
                        if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                            imageName = "Pages\\PgFX_APP_3x08x_ErCalculate_Trennschicht.png";
                        else
                            imageName = "Pages\\PgFX_APP_3x08x_ErCalculate_Trennschicht_Gas.png";
                    else
                        if (instData.GetVariable("OverlappedGasPhase").ValueInt == 0)
                            imageName = "Pages\\PgFX_APP_3x08x_ErCalculate_Trennschicht_Bypass.png";
                        else
                            imageName = "Pages\\PgFX_APP_3x08x_ErCalculate_Trennschicht_Bypass_Gas.png";
                }
            }
            else
                imageName = "Pages\\PgFX_Distanz_DzAssi.png";

            pictureFilename = Path.GetFileName(imageName);

            Image imageTemplate = PictureGenerator.LoadPictureFile(pictPath, imageName);
            g.DrawImage(imageTemplate, 0, 0, standardPictureWidth, standardPictureHeight);

            // Label drawing runs only when loadPicInfo returns 2; any other result leaves the bare
            // template.
            picInfoFound = loadPicInfo(imageName);

            if (picInfoFound == 2)
            {
                SolidBrush blackBrush = new SolidBrush(Color.Black);
                foreach (PictureLabelInfo li in picInfos.Items)
                {
                    SizeF stringSize;
                    Font font;
                    int xPos;
                    int textRes;

                    xPos = 0;
                    // Font size in points derived from the canvas resolution: at 96 dpi, 900/96 =
                    // 9.375, truncated to 9.
                    textRes = (int)(900.0f / imageCanvas.HorizontalResolution);

                    font = new Font("Arial", textRes, FontStyle.Regular);
                    stringSize = g.MeasureString(li.Text, font);

                    // li.Left is the anchor point: with Left 200 and a measured width of 51.7,
                    // TopCenter gives 200 - 51/2 = 175, because the width is cast to int before
                    // halving, and TopRight gives 149.
                    switch (li.TextAlign)
                    {
                        case PictureLabelInfo.LabelAlignment.TopCenter:
                            xPos = li.Left - (int)stringSize.Width / 2;
                            break;
                        case PictureLabelInfo.LabelAlignment.TopRight:
                            xPos = li.Left - (int)stringSize.Width;
                            break;
                        case PictureLabelInfo.LabelAlignment.TopLeft:
                        default:
                            xPos = li.Left;
                            break;
                    }

                    // The empty-string check keeps labels with an empty ID from being highlighted
                    // when nothing is selected.
                    if (li.ID == selectedItem && selectedItem != "")
                        g.FillRectangle(new SolidBrush(Color.Yellow), xPos, li.Top, stringSize.Width, stringSize.Height);

                    g.DrawString(li.Text, font, blackBrush, xPos, li.Top);

                }
            }
            return imageCanvas;
        }

    }

    /// <summary>
    /// Generates the picture of the selected display view.
    /// </summary>
    public class PictureGeneratorDisplayDis80 : PictureGenerator
    {
        public override string PictureFile
        {
            get
            {
                return "PgDIS_DIS_View*";
            }
        }

        public PictureGeneratorDisplayDis80()
        {
        }

        /// <summary>
        /// Maps the five page ids 10001 to 10005 to view images; any other id leaves the name
        /// empty, so the path points at the pages folder itself and the load ends in the catch
        /// below.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            string pictureName = "";
            switch (instData.GetVariable("PlicscomPageIdSel").ValueInt)
            {
                case 10001:
                    pictureName = "PgDIS_DIS_View1.png";
                    break;
                case 10002:
                    pictureName = "PgDIS_DIS_View2.png";
                    break;
                case 10003:
                    pictureName = "PgDIS_DIS_View3.png";
                    break;
                case 10004:
                    pictureName = "PgDIS_DIS_View4.png";
                    break;
                case 10005:
                    pictureName = "PgDIS_DIS_View5.png";
                    break;
            }
            pictureFilename = pictureName;
            Bitmap imageCanvas;
            try
            {
                imageCanvas = new Bitmap(Path.Combine(pictPath, "pages", pictureName));
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Log(0, "err", pictureName + " error" + e.Message + e.StackTrace);
                return new Bitmap(10, 10);
            }
            return imageCanvas;
        }

    }

    /// <summary>
    /// Generates the picture of the selected display view.
    /// </summary>
    public class PictureGeneratorDisplayP3 : PictureGenerator
    {
        public override string PictureFile
        {
            get
            {
                return "PgXX_DIS_View*";
            }
        }

        public PictureGeneratorDisplayP3()
        {
        }

        /// <summary>
        /// Same lookup as the DIS80 variant, but only ids 10001 to 10003 have images and the
        /// selection variable may come from either of two names.
        /// </summary>
        protected override Bitmap getPicture(string selectedItem)
        {
            string pictureName = "";
            Bitmap imageCanvas;
            // DisplayConfig_PictureSelection takes precedence; PlicscomPageIdSel is read only when
            // that variable does not exist.
            InstanceVariable variable = instData.GetVariable("DisplayConfig_PictureSelection");
            if (variable == null)
                variable = instData.GetVariable("PlicscomPageIdSel");
            if (variable != null)
            {
                switch (variable.ValueInt)
                {
                    case 10002:
                        pictureName = "PgXX_DIS_View2.png";
                        break;
                    case 10001:
                        pictureName = "PgXX_DIS_View1.png";
                        break;
                    case 10003:
                        pictureName = "PgXX_DIS_View3.png";
                        break;
                }
                // Updated only when one of the variables exists; otherwise pictureFilename keeps
                // whatever value it held before this call.
                pictureFilename = pictureName;
            }
            try
            {
                imageCanvas = new Bitmap(Path.Combine(pictPath, "pages", pictureName));
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Log(0, "err", pictureName + " error" + e.Message + e.StackTrace);
                return new Bitmap(10, 10);
            }
            return imageCanvas;
        }

    }


}
