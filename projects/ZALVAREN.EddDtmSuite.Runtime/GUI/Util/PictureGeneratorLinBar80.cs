/*
 * Builds the linearization picture for a pressure device from its instance data. When the
 * linearization type selection is 128 or more and both table variables are arrays, it reads the
 * X/Y table, works out min/max percentage bounds from the vessel geometry and adjustment values,
 * and renders a curve with LintabGraphFlex80. It then places that curve beside a cropped tank
 * image on a 500x200 bitmap. Otherwise it loads a prebuilt image, whose file Picname picks from
 * the selection string and whether P3BarFunctions reports a differential device. The protected
 * layout fields let subclasses move and resize the graph and the tank crop.
 */
using System;
using System.Drawing;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Generates the linearization picture displayed in the dtm virtual instrument for pressure devices
	/// </summary>
	public class PictureGeneratorLinBar80 : PictureGenerator
	{
		/// <summary>
		/// type of picture, e.g. "Standard"
		/// all pictures look different in the different parts of the dtm
		/// </summary>
		protected string pictureType;
		/// <summary>
		/// Left edge of the graph on the canvas; with the defaults, 240 + 250 = 490 fits inside the
		/// 500-pixel-wide bitmap.
		/// </summary>
		protected int graphPosX = 240;
		protected int graphWidth = 250;
		protected int graphHeight = 200;
		/// <summary>
		/// The tank crop is read from source x = 100, is 240 wide and is drawn at canvas x 0..240,
		/// so the graph at 240 sits right beside it.
		/// </summary>
		protected int tankPicWidth = 240;
		protected int tankPicXOffset = 100;

		/// <summary>
		/// Passed to both GetBitmap overloads as the flag for drawing adjustment values.
		/// </summary>
		private bool showAdj = false;
		/// <summary>
		/// creates a new picturegenerator
		/// </summary>
		public PictureGeneratorLinBar80()
		{
			// Standard is default graphic
			pictureType = "Standard";
		}

		/// <summary>
		/// if true, it shows the adjustment values for Distance Offset, Range Offset and Vessel Height (only at LinarizationType 128)
		/// </summary>
		public bool ShowAdjustment
		{
			get { return showAdj; }
			set { showAdj = value; }
		}

		/// <summary>
		/// gets the picture for the standard picture type or null if the picturetyp "Others" is asked for
		/// </summary>
		/// <param name="selectedItem">the current selected item of the master combobox, when someone exists</param>
		/// <returns>bitmat of the picture</returns>
		protected override Bitmap getPicture(string selectedItem)
		{
			Bitmap pic = null;
			// Only used in the debugger message if loading fails; it is replaced by the Picname
			// result before any load.
			string Name = pictPath + @"pages\lin_0.bmp";
			// Without instance data nothing is loaded, and null is returned.
			if (instData != null)
			{
				ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);

				InstanceVariable linType = instData.GetVariable("LinearisationTypeSel");

				// Selections of 128 and above take the drawn-table path; lower ones use only a
				// prebuilt picture.
				if (linType.ValueInt >= 128)
				{
					Name = pictPath + @"pages\lin_128.bmp";

					InstanceVariableArray x = (InstanceVariableArray)this.instData.GetVariable("LinTabX");
					InstanceVariableArray y = (InstanceVariableArray)this.instData.GetVariable("LinTabY");
					// If either check fails, pic stays null and the fallback below loads the
					// Picname file instead.
					if ((y.GetType().ToString().EndsWith("InstanceVariableArray")) &&
						(x.GetType().ToString().EndsWith("InstanceVariableArray")))
					{
						double distanceOffset = y.Variables["LinTabY0"].ValueDbl;
						double[] xx = new Double[x.Variables.Count];
						double[] yy = new Double[y.Variables.Count];
						// Both arrays are filled by index using keys built from the index, e.g. i
						// = 3 reads "LinTabX3" and "LinTabY3"; the loop count comes from the X
						// array.
						for (int i = 0; i < x.Variables.Count; ++i)
						{
							xx[i] = x.Variables["LinTabX" + i.ToString()].ValueDbl;
							yy[i] = y.Variables["LinTabY" + i.ToString()].ValueDbl;
						}

						Color backcolor = Color.White;

						double min = 0.0d;
						double max = 100.0d;

						try
						{
							// Bounds are percent of vessel height: (distance to vessel top +
							// adjustment value) / height * 100, e.g. (0.5 + 1.5) / 4 * 100 = 50. A
							// failed lookup keeps the defaults for any bound not yet assigned.
							min = (this.instData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl + this.instData.GetVariable("AdjustmentData_MinPhysicalValue").ValueDbl) / this.instData.GetVariable("LinarizationCurve_VesselHeight").ValueDbl * 100.0d;
							max = (this.instData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl + this.instData.GetVariable("AdjustmentData_MaxPhysicalValue").ValueDbl) / this.instData.GetVariable("LinarizationCurve_VesselHeight").ValueDbl * 100.0d;
						}
						catch
						{
							;
						}

						Bitmap bm;
						string SecondPictypeName = "V %";
						string FirstPictypeName = "H %";
						// Labels become the first letter of the dictionary texts plus " %";
						// without a dictionary "H %" and "V %" are used.
						if (dictionary != null)
						{
							FirstPictypeName = dictionary.Text("78").Substring(0, 1) + " %";
							SecondPictypeName = dictionary.Text("2610").Substring(0, 1) + " %";
						}
						// A non-empty selection is parsed and passed to the overload that takes an
						// extra int; text that does not parse leaves 0.
						if (selectedItem != "")
						{
							int l = 0;
							try
							{
								l = int.Parse(selectedItem);
							}
							catch
							{
								;
							}
							bm = LintabGraphFlex80.GetBitmap(xx, yy, graphWidth, graphHeight, l, backcolor, showAdj, min, max, FirstPictypeName, SecondPictypeName);
						}
						else
							bm = LintabGraphFlex80.GetBitmap(xx, yy, graphWidth, graphHeight, backcolor, showAdj, min, max, FirstPictypeName, SecondPictypeName);

						// The tank background is the same file the prebuilt-picture fallback would
						// use.
						Bitmap tank = PictureGenerator.LoadPictureFile(Picname(linType.ValueStr));
						pic = new Bitmap(500, 200);

						Graphics grap = Graphics.FromImage(pic);
						grap.Clear(backcolor);
						// Takes 192 rows of the tank image, while the graph below fills the full
						// 200-pixel height.
						grap.DrawImage(tank, new Rectangle(0, 0, tankPicWidth, 192), tankPicXOffset, 0, tankPicWidth, 192, GraphicsUnit.Pixel);
						grap.DrawImage(bm, new Rectangle(graphPosX, 0, graphWidth, graphHeight), 0, 0, graphWidth, graphHeight, GraphicsUnit.Pixel);
					}
				}
				// Set from Picname on both paths, keeping only the file name.
				this.pictureFilename = System.IO.Path.GetFileName(Picname(linType.ValueStr));
				try
				{
					// A load failure is logged, and a 10x10 placeholder bitmap is returned
					// instead.
					if (pic == null)
					{
						Name = Picname(linType.ValueStr);
						pic = PictureGenerator.LoadPictureFile(Name);
					}
				}
				catch (Exception e)
				{
					System.Diagnostics.Debugger.Log(0, "err", Name + " error" + e.Message + e.StackTrace);
					return new Bitmap(10, 10);
				}
			}
			return pic;
		}
		/// <summary>
		/// filename of the picture
		/// </summary>
		protected virtual string Picname(string sel)
		{
			string retStr = "PgBR_LIN_5xx8x_Linear.png";
			DtmMethodArgument args = new DtmMethodArgument(instData, context, dictionary);
			P3BarFunctions functions = new P3BarFunctions();
			// Only read in the non-differential default branch below.
			bool elDif = functions.IsElDif(args);
			// Differential devices get the "_Grau" image set.
			if (functions.IsDif(args))
			{
				switch (sel)
				{
					// For "0", active application 5 selects the Linear image, and any other value
					// selects the Level image.
					case "0":
						// Linear
						if (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
							retStr = "PgBr_LIN_8xxxx_Linear_Grau.png";
						else
							retStr = "PgBr_LIN_8xxxx_Level_Grau.png";

						break;
					case "1":
						// LiegenderRundtank
						retStr = "PgBr_LIN_Level_8xxxx_LiegenderRundtank_Grau.png";
						break;
					case "2":
						// Kugeltank

						retStr = "PgBr_LIN_Level_8xxxx_Kugeltank_Grau.png";
						break;
					case "3":
						// Rad
						retStr = "PgBr_LIN_8xxxx_Rad_Grau.png";
						break;
					case "9":
						// BiLinear
						retStr = "PgBr_LIN_8xxxx_BiLinear_Grau.png";
						break;
					case "10":
						// BiRad
						retStr = "PgBr_LIN_8xxxx_BiRad_Grau.png";
						break;
					// Selections not listed get a picture without a diagram, chosen by the active
					// application.
					default:
						if (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
							retStr = "PgBr_LIN_8xxxx_Linear_OhneDiagramm.png";
						else
							retStr = "PgBr_LIN_Level_8xxxx_Kugeltank_OhneDiagramm.png";
						break;
				}
			}
			else
			{
				// Non-differential devices also handle "5", "6" and "8"; "1" and "2" map to the
				// same file.
				switch (sel)
				{
					case "0":
						// Linear

						if (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
							retStr = "PgBr_LIN_8xxxx_Linear_Grau.png";
						else
							retStr = "PgBR_LIN_5xx8x_Linear.png";
						break;
					case "1":
						// LiegenderRundtank
						retStr = "PgBR_LIN_5xx8x_Kugeltank_OhneDiagramm.png";
						break;
					case "2":
						// Kugeltank
						retStr = "PgBR_LIN_5xx8x_Kugeltank_OhneDiagramm.png";
						break;
					case "3":
						// Rad
						retStr = "PgBr_LIN_8xxxx_Rad_Grau.png";
						break;
					case "5":
						// Venturi
						retStr = "PgBR_LIN_5xx8x_Venturi_Korrektur.png";
						break;
					case "6":
						// Palmer
						// hier kein Diagramm
						retStr = "PgBR_LIN_5xx8x_Palmer_Korrektur.png";
						break;
					case "8":
						// VNotch
						retStr = "PgBR_LIN_5xx8x_VNotch_Korrektur.png";
						break;
					case "9":
						// BiLinear
						retStr = "PgBr_LIN_8xxxx_BiLinear_Grau.png";
						break;
					case "10":
						// BiRad
						retStr = "PgBr_LIN_8xxxx_BiRad_Grau.png";
						break;
					default:
						// The electrical differential check takes priority over the application 5
						// check. Application 5 alone gives the Venturi image, and anything else
						// gives the Kugeltank image.
						if (elDif && instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
							retStr = "PgBr_LIN_8xxxx_Linear_OhneDiagramm.png";
						else if (instData.GetVariable("ApplicationConfigPressure_ActiveApplication").ValueInt == 5)
							retStr = "PgBR_LIN_5xx8x_Venturi_Korrektur_OhneDiagramm.png";
						else
							retStr = "PgBR_LIN_5xx8x_Kugeltank_OhneDiagramm.png";
						break;
				}
			}
			// Every branch assigns retStr, so the result is always a file under the pages folder
			// of pictPath.
			return pictPath + @"pages\" + retStr;
		}
	}
}
