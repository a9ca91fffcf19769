/*
 * Picks or draws the linearisation picture for one device instance. getPicture builds a
 * ZalvarenSubDeviceId from SubDeviceType and reads the linearisation type, from the function block
 * when blockNo is positive. Values of 128 and above draw a curve from the LinTabX/LinTabY table
 * through LintabGraph. Any other value builds a file name under pages from the measuring type,
 * application type, sensor type and shape. pictureType is "Standard" here and "Assistant" in a
 * derived class, and it changes only the P3 flex name. pictureFilename gets the file name part of
 * the chosen path, and a failed load returns a 10x10 blank bitmap instead of throwing.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Generates pictures depending on the linearisation type.
	/// </summary>
	public class PictureGeneratorLin : PictureGenerator
	{
        /// <summary>
        /// Compared only with "Assistant" in getPicture; any other value gives the standard picture
        /// names.
        /// </summary>
        protected string pictureType;

		public PictureGeneratorLin()
		{
            // A derived constructor runs after this one, so it can overwrite this default before
            // getPicture is called.
            pictureType = "Standard";
		}

        public override string PictureFile
        {
            get
            {
                // The asterisks cover the parts that vary in the names built in getPicture, such
                // as PgPS_LIN_1x06x_Linear.png.
                return @"pages\Pg*_LIN_*";
            }
        }

		/// <summary>
		/// Returns either a drawn curve for user tables (type 128 or above) or a stored picture
		/// chosen from the measuring type and the linearisation type.
		/// </summary>
		protected override Bitmap getPicture(string selectedItem)
        {
            // Overwritten with TypePictureNameKey before the default-branch name is built.
            string baseType = "PS";
            // Measuring types without a case in the suffix switch below keep this value.
            string signalSuffix = "1x06x";
            string selectedTypeForImage = "Linear";
            // Stays null unless a user-table curve is drawn; the file at curr is loaded only while
            // this is null.
            Bitmap imageCanvas = null;
            // This is the fallback path when instData is null.
            string curr = pictPath + @"pages\" + @"lin_0.bmp";
            if (instData != null)
            {
                // Plattform, MeasType, DeviceTypeNo and TypePictureNameKey used below all come
                // from this id, so the SubDeviceType variable must exist whenever instData is set.
                ZalvarenSubDeviceId currentSubDeviceId = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);
                InstanceVariable variable;
                // A positive blockNo reads the function-block variable of that block; zero or a
                // negative value reads the device-wide variable.
                if (blockNo > 0)
                    variable = instData.GetVariable("FbLinearisationTypeSel", "FB", blockNo);
                else
                    variable = instData.GetVariable("LinearisationTypeSel");
                // Values of 128 and above select a user linearisation table, which is drawn
                // instead of loaded.
                if (variable.ValueInt >= 128)
                {
                    // Set before drawing, so pictureFilename becomes "lin_128.bmp" for a drawn
                    // curve. The same file is loaded if no curve is drawn.
                    curr = pictPath + @"pages\" + @"lin_128.bmp";
                    InstanceVariableArray arrayX;
                    InstanceVariableArray arrayY;
                    // The table must be read from the same scope as the selector, so that
                    // per-block and device-wide tables do not mix.
                    if (blockNo > 0)
                    {
                        // In block mode the table is chosen by the linearisation type value
                        // itself, used as the LT index.
                        arrayX = (InstanceVariableArray)instData.GetVariable("LinTabX", "LT", variable.ValueInt);
                        // For example, a block selector of 130 reads LinTabX and LinTabY of LT
                        // 130.
                        arrayY = (InstanceVariableArray)instData.GetVariable("LinTabY", "LT", variable.ValueInt);
                    }
                    else
                    {
                        // Without a block, one device-wide table pair is used.
                        arrayX = (InstanceVariableArray)instData.GetVariable("LinTabX");
                        arrayY = (InstanceVariableArray)instData.GetVariable("LinTabY");
                    }
                    // Compares runtime class names. If either name does not end in
                    // "InstanceVariableArray", no curve is drawn and lin_128.bmp is loaded at the
                    // end.
                    if (arrayY.GetType().ToString().EndsWith("InstanceVariableArray") &&
                        arrayX.GetType().ToString().EndsWith("InstanceVariableArray"))
                    {
                        // Unused here. LinTabY0 must exist, or the indexer fails before drawing.
                        double baseVal = arrayY.Variables["LinTabY0"].ValueDbl;
                        // Element i is read by name, so table entries must be named LinTabX0,
                        // LinTabX1 and so on, with no gaps.
                        double[] valuesX = new double[arrayX.Variables.Count];
                        double[] valuesY = new double[arrayY.Variables.Count];
                        // Both arrays are sized and walked by the X count, so the Y table must
                        // have at least as many entries as X.
                        for (int i = 0; i < arrayX.Variables.Count; i++)
                        {
                            // For example, a table of three X entries reads LinTabX0 to LinTabX2
                            // and LinTabY0 to LinTabY2.
                            valuesX[i] = arrayX.Variables["LinTabX" + i.ToString()].ValueDbl;
                            valuesY[i] = arrayY.Variables["LinTabY" + i.ToString()].ValueDbl;
                        }

						// The settings file is read again on every call, from the xml folder under
						// the DTM path.
						ViewSettings viewSettings = ViewSettings.LoadFromFile(context.DtmPath + @"\xml\ViewSettings.xml");

						// Each device other than a P3 flex uses this standard background.
						Color backColor = viewSettings.LinearisationBackgroundColorStandard;

                        // The P3 platform check and the flex measuring type must both hold for the
                        // neutral colour.
                        if( currentSubDeviceId.Plattform == "P3" && currentSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex )
                            backColor = viewSettings.LinearisationBackgroundColorNeutral;

                        // A numeric selectedItem is passed as an offset to the graph; a
                        // non-numeric one falls back to offset 0.
                        if (selectedItem != "")
                        {
                            // Remains 0 when parsing fails.
                            int offset = 0;
                            try
                            {
                                // For example, "7" gives 7. Text such as "7a", or a number beyond
                                // the int range, throws and is caught, which keeps 0.
                                offset = int.Parse(selectedItem);
                            }
                            catch
                            {
                            }

                            // The curve is drawn at 250 by 200 pixels and returned at that size,
                            // not scaled to a standard size.
                            imageCanvas = LintabGraph.GetBitmap(valuesX, valuesY, 250, 200, offset, backColor);
                        } else {
							// When imageCanvas is set here, the load at the end is skipped and
							// curr is only used for pictureFilename.
							imageCanvas = LintabGraph.GetBitmap(valuesX, valuesY, 250, 200, backColor);
						}
                    }//if (arrayY.GetType().ToString()...
                }//if (variable.ValueInt >= 128)
                else
                {
                    // Find file from current instance
                    baseType = currentSubDeviceId.TypePictureNameKey;
                    // The Met case builds the name from the function-block type, the sensor type
                    // and a shape suffix.
                    if (currentSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.Met6xx)
                    {
                        #region Met special case
                        // Holds the shape suffix together with the file extension. Values are
                        // compared as text, so only these exact strings match; any other value
                        // leaves the name without an extension.
                        String addon = "";
                        switch (variable.ValueStr)
                        {
                            case "0":
                                addon = "_Linear.png";
                                break;
                            case "1":
                                addon = "_LiegenderRundtank.png";
                                break;
                            case "2":
                                addon = "_Kugeltank.png";
                                break;
                            case "3":
                                addon = "_Radiziert.png";
                                break;
                            case "5":
                                addon = "_Venturi.png";
                                break;
                            case "6":
                                addon = "_Palmer.png";
                                break;
                            case "8":
                                addon = "_VNotch.png";
                                break;
                            default:
                                break;
                        }

                        // Reset so that "+=" in the BR branch starts from an empty name.
                        curr = "";
                        // The sensor id of the EB block with the same number; it can be null and
                        // is checked before each use.
                        InstanceVariable isvar;
                        // FbType 2, 3, 5 and 8 give sensor-specific names; 1, 6 and 7 give the
                        // universal XX picture; every other value gives the universal Met picture.
                        switch (instData.GetVariable("FbType", "FB", blockNo).ValueInt)
                        {
                            case 2:
                            case 3:
                            case 5:
                            case 8:
                                // Read once here and used both in the sensor switch and in the
                                // Radiziert override below.
                                isvar = instData.GetVariable("EbSensorTypeId", "EB", blockNo);
                                // Sensor types without a case leave curr empty, which the code
                                // below turns into the universal Met name.
                                switch (instData.GetVariable("FbSensorType", "FB", blockNo).ValueInt)
                                {
                                    // Because curr was reset to "", the "+=" here acts like an
                                    // assignment.
                                    case 1: //BR
                                        if (isvar != null)
                                        {
                                            // Sensor id 225 picks a name by shape: 0 gives the
                                            // linear picture, 1 and 2 give the level picture, and
                                            // anything else gives the universal Met name.
                                            if (isvar.ValueInt == 225)
                                            {
                                                switch (variable.ValueStr)
                                                {
                                                    case "0":
                                                        curr += "PgBR_LIN_8xxxx";
                                                        break;
                                                    case "1":
                                                    case "2":
                                                        curr += "PgBR_LIN_Level_8xxxx";
                                                        break;
                                                    default:
                                                        curr += "PgMETxxx_LIN_Universell";
                                                        break;
                                                }
                                            }
                                            else if (isvar.ValueInt == 221)
                                                curr += "PgBR_LIN_5x150";
                                            else if (isvar.ValueInt == 235)
                                                curr += "PgBR_LIN_5x150";
                                            else
                                                curr += "PgBR_LIN_5x06x";
                                        }
                                        else
                                            curr += "PgBR_LIN_5x06x";
                                        break;
                                    case 6: //CL
                                        // The remaining cases assign curr directly instead of
                                        // appending.
                                        curr = "PgCL_LIN_6x06x";
                                        break;
                                    case 2: //Br
                                        curr = "PgBr_LIN_8xxxx";
                                        break;
                                    case 5: //FMCW
                                    // FMCW and P3FMCW share one picture.
                                    case 14: //P3FMCW 
                                        curr = "PgFX_LIN_3x06x";
                                        break;
                                    case 4: //P3
                                        // isvar is null-checked in this case, as in the BR
                                        // case.
                                        if (isvar != null && isvar.ValueInt == 25287)
                                            curr = "PgPSWL_LIN_1x06x";
                                        else
                                            curr = "PgPS_LIN_1x06x";
                                        break;
                                    case 3: //SN
                                        curr = "PgSN_LIN_2x06x";
                                        break;
                                    default:
                                        break;
                                }
                                // A linearisation type of 3 overrides the sensor-specific name
                                // chosen above with a universal Radiziert picture.
                                if (variable.ValueInt == 3) //Radiziert
                                {
                                    if (isvar != null)
                                    {
                                        if (isvar.ValueInt == 225)
                                            curr = "PgMETxxx_LIN_Universell_Radiziert.png";
                                        else
                                            curr = "PgXX_LIN_Universell_Radiziert.png";
                                    }
                                    else
                                        curr = "PgXX_LIN_Universell_Radiziert.png";

                                }
                                else
                                {
                                    // Unmatched sensor types leave curr empty and fall back to the
                                    // universal Met picture.
                                    if (curr != "")
                                        curr += addon;
                                    else
                                        curr = "PgMETxxx_LIN_Universell" + addon;
                                }
                                break;
                            case 1:
                            case 6:
                            case 7:
                                // For example, FbType 6 with shape "2" gives
                                // "PgXX_LIN_Universell_Kugeltank.png".
                                curr = "PgXX_LIN_Universell" + addon;
                                break;
                            default:
                                // For example, FbType 0 with shape "5" gives
                                // "PgMETxxx_LIN_Universell_Venturi.png".
                                curr = "PgMETxxx_LIN_Universell" + addon;
                                break;
                        }
                        // The names assigned in the Radiziert branch already end in ".png"; the
                        // other names get their extension from addon. An unknown linearisation
                        // value leaves addon empty, so the path has no extension.
                        curr = pictPath + @"pages\" + curr;
                        #endregion 
                    }
                    else if (currentSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif && ( instData.GetVariable("ApplicationTypeSel")).ValueInt == 2)
                    {
                        // ApplicationTypeSel is read again in each barDif test, so a value other
                        // than 0, 1 or 2 reaches the default naming branch.
                        switch (variable.ValueStr)
                        {
                            case "0":
                                selectedTypeForImage = "PgBr_Lin_8xxxx_linear";
                                break;
                            case "3":
                                selectedTypeForImage = "PgBr_Lin_8xxxx_Rad";
                                break;
                            case "9":
                                selectedTypeForImage = "PgBr_Lin_8xxxx_BiLinear";
                                break;
                            case "10":
                                selectedTypeForImage = "PgBr_Lin_8xxxx_BiRad";
                                break;
                        }
                        // An unlisted value keeps the initial "Linear", which gives the path
                        // "Linear.png".
                        curr = pictPath + @"pages\" + selectedTypeForImage + ".png";
                    }
                    else if (currentSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif && (instData.GetVariable("ApplicationTypeSel")).ValueInt == 1)
                    {
                        // This is the default for values 0 to 2. Note the capitalisation "Lin"
                        // here, while the cases use "LIN".
                        selectedTypeForImage = "PgBr_Lin_8xxxx_DIFF";
                        // Only "0", "1" and "2" change the name; any other value keeps the DIFF
                        // name set above.
                        switch (variable.ValueStr)
                        {
                            case "0":
                                selectedTypeForImage = "PgBr_LIN_8xxxx_DIFF";
                                break;
                            case "1":
                                selectedTypeForImage = "PgBr_LIN_8xxxx_DIFF_liegenderRundtank";
                                break;
                            case "2":
                                selectedTypeForImage = "PgBr_LIN_8xxxx_DIFF_Kugeltank";
                                break;
                        }
                        curr = pictPath + @"pages\" + selectedTypeForImage + ".png";
                    }
                    else if (currentSubDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif && (instData.GetVariable("ApplicationTypeSel")).ValueInt == 0)
                    {
                        // Values other than "0", "1" and "2" keep the initial "Linear", which
                        // gives the path "Linear.png".
                        switch (variable.ValueStr)
                        {
                            case "0":
                                selectedTypeForImage = "PgBr_Lin_8xxxx_Level";
                                break;
                            case "1":
                                selectedTypeForImage = "PgBr_Lin_Level_8xxxx_LiegenderRundtank";
                                break;
                            case "2":
                                selectedTypeForImage = "PgBr_Lin_Level_8xxxx_Kugeltank";
                                break;
                        }
                        curr = pictPath + @"pages\" + selectedTypeForImage + ".png";
                    }
                    else
                    {
                        #region Default
                        // Empty unless the P3 flex assistant case sets it, so most names have no
                        // extra suffix.
                        String addon2 = "";
                        // Values "4", "7" and any value not listed fall to the default "Linear".
                        switch (variable.ValueStr)
                        {
                            case "0":
                                selectedTypeForImage = "Linear";
                                break;
                            case "1":
                                selectedTypeForImage = "LiegenderRundtank";
                                break;
                            case "2":
                                selectedTypeForImage = "Kugeltank";
                                break;
                            case "3":
                                selectedTypeForImage = "Rad";
                                break;
                            case "5":
                                selectedTypeForImage = "Venturi";
                                break;
                            case "6":
                                selectedTypeForImage = "Palmer";
                                break;
                            case "8":
                                selectedTypeForImage = "VNotch";
                                break;
                            case "9":
                                selectedTypeForImage = "BiLinear";
                                break;
                            case "10":
                                selectedTypeForImage = "BiRad";
                                break;
                            default:
                                selectedTypeForImage = "Linear";
                                break;
                        }

                        // Measuring types not listed keep the default suffix "1x06x".
                        switch (currentSubDeviceId.MeasType)
                        {
                            // Sets the same value as the default, so pulse devices get "1x06x"
                            // explicitly.
                            case ZalvarenSubDeviceId.MeasuringTypes.puls:
                                {
                                    signalSuffix = "1x06x";
                                }
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.son:
                                {
                                    signalSuffix = "2x06x";
                                }
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.flex:
                                {
                                    if (currentSubDeviceId.Plattform == "P3")
                                    {
                                        // P3 flex devices use their own suffix; flex devices on
                                        // other platforms use "3x06x".
                                        signalSuffix = "3x08x";

                                        // The assistant version of the P3 Pres picture uses the
                                        // variant without a diagram.
                                        if (pictureType == "Assistant")
                                            addon2 = "_OhneDiagramm";
                                    }
                                    else
                                        signalSuffix = "3x06x";
                                }
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.barRel:
                            case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
                                {
                                    // The base pressure suffix; device type 150 replaces it next.
                                    signalSuffix = "5x06x";
                                    // For example, a barRel device with DeviceTypeNo "150" and
                                    // shape Rad gives "5x150_Rad".
                                    if (currentSubDeviceId.DeviceTypeNo == "150")
                                        signalSuffix = "5x150";
                                    // Device types 66 and 67 use "5x066" only for these three
                                    // shapes; all other shapes keep the suffix set above.
                                    if (currentSubDeviceId.DeviceTypeNo == "66" || currentSubDeviceId.DeviceTypeNo == "67")
                                        if (selectedTypeForImage == "Linear" || selectedTypeForImage == "LiegenderRundtank" || selectedTypeForImage == "Kugeltank")
                                            signalSuffix = "5x066";

                                }
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.barDif:
                                {
                                    // Reached only when ApplicationTypeSel is not 0, 1 or 2,
                                    // because those values take the barDif branches above.
                                    signalSuffix = "8xxxx";
                                }
                                break;
                            case ZalvarenSubDeviceId.MeasuringTypes.cap:
                                {
                                    // Capacitive devices share one suffix whatever their platform.
                                    signalSuffix = "6x06x";
                                }
                                break;
                        }

                        // For example, with baseType "PS", suffix "3x08x" and Linear in the
                        // assistant, the name is "PgPS_LIN_3x08x_Linear_OhneDiagramm.png".
                        curr = pictPath + @"pages\" + "Pg" + baseType + "_LIN_" + signalSuffix + "_" + selectedTypeForImage + addon2 + ".png";
                        #endregion
                    }
                }
            }
            // Taken from the full path, so for example "...\pages\PgPS_LIN_1x06x_Linear.png" is
            // recorded as "PgPS_LIN_1x06x_Linear.png". A drawn curve records "lin_128.bmp".
            pictureFilename = Path.GetFileName(curr);
            // A missing or unreadable file makes the Bitmap constructor throw, which is caught
            // below.
            try
            {
                // A drawn curve is kept; a file is only loaded when no curve was drawn.
                if (imageCanvas == null)
                    imageCanvas = new Bitmap(curr);
            }
            catch (Exception e)
            {
                // Debugger.Log writes the path, message and stack trace only when a debugger is
                // attached; otherwise the error is silent.
                System.Diagnostics.Debugger.Log(0, "err", curr + " error" + e.Message + e.StackTrace);
				// The blank 10x10 bitmap means callers always get a bitmap, while pictureFilename
				// still names the file that failed.
				return new Bitmap(10, 10);
            }
            // Either the drawn curve or the loaded file at its own size; this method does not
            // scale it.
            return imageCanvas;
        }

	}
}
