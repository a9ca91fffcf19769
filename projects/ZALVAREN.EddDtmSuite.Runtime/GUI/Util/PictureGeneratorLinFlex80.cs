using System;
using System.Drawing;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// generates the linearization picture displayed in the dtm virtual instrument
	/// </summary>
	public class PictureGeneratorLinFlex80: PictureGenerator 
	{
		/// <summary>
		/// type of picture, e.g. "Standard"
		/// all pictures look different in the different parts of the dtm
		/// </summary>
		protected string pictureType;
		protected int graphPosX = 230;
		protected int tankPicWidth = 230;
		protected int tankPicXOffset = 100;

		private bool showAdj = false;
		/// <summary>
		/// creates a new picturegenerator
		/// </summary>
		public PictureGeneratorLinFlex80()
		{
			// Standard is default graphic
			pictureType = "Standard";
		}

		/// <summary>
		/// if true it shows the adjustment values for Distance Offset, Range Offset and Vessel Height (only at LinarizationType 128) 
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
			string Name = pictPath + @"pages\lin_0.bmp";
			if (instData != null)
			{
				ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(instData.GetVariable("SubDeviceType").ValueStr);

				InstanceVariable linType = instData.GetVariable("LinearisationTypeSel");				

				// A selection of 128 or more draws the table curve next to the vessel picture;
				// lower values load a single picture file.
				if (linType.ValueInt >= 128)
				{
					Name = pictPath + @"pages\lin_128.bmp";

					InstanceVariableArray x = (InstanceVariableArray)this.instData.GetVariable("LinTabX");
					InstanceVariableArray y = (InstanceVariableArray)this.instData.GetVariable("LinTabY");
					if ((y.GetType().ToString().EndsWith("InstanceVariableArray")) &&
						(x.GetType().ToString().EndsWith("InstanceVariableArray")))
					{
						double distanceOffset = y.Variables["LinTabY0"].ValueDbl;
						double[] xx = new Double[x.Variables.Count];
						double[] yy = new Double[y.Variables.Count];
						for (int i = 0; i < x.Variables.Count; ++i)
						{
							xx[i] = x.Variables["LinTabX" + i.ToString()].ValueDbl;
							yy[i] = y.Variables["LinTabY" + i.ToString()].ValueDbl;
						}
						ViewSettings settings = ViewSettings.LoadFromFile(context.DtmPath + @"\xml\ViewSettings.xml");

						Color backcolor = Color.White;

						double min = 0.0d;
						double max = 100.0d;
						// Height from the sensor zero to the vessel bottom; min and max are
						// measured down from it.
						double tankHeight = this.instData.GetVariable("LinarizationCurve_SensorZeroToVesselTopDistance").ValueDbl + this.instData.GetVariable("LinarizationCurve_VesselHeight").ValueDbl;
						try
						{
							// E.g. a top distance of 1 and a height of 10 give 11; with a min
							// value of 11 that is 0 %, and with a max value of 1 it is 100 %.
							min = (tankHeight - this.instData.GetVariable("Level_AdjustmentData_MinPhysicalValue").ValueDbl) / this.instData.GetVariable("LinarizationCurve_VesselHeight").ValueDbl * 100.0d;
							max = (tankHeight - this.instData.GetVariable("Level_AdjustmentData_MaxPhysicalValue").ValueDbl) / this.instData.GetVariable("LinarizationCurve_VesselHeight").ValueDbl * 100.0d;
						}
						catch
						{
							;
						}
						string SecondPictypeName = "Lin %";
						string FirstPictypeName = "%";
						if (dictionary != null)
						{
							// Only the first letter of each dictionary text is used; an empty text
							// would make Substring throw.
							FirstPictypeName = dictionary.Text("78").Substring(0, 1) + " %";
							SecondPictypeName = dictionary.Text("2610").Substring(0, 1) + " %";
						}
						Bitmap bm;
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
							// The graph size is fixed at 250 by 200 here, so a subclass can move
							// the graph but not resize it.
							bm = LintabGraphFlex80.GetBitmap(xx, yy, 250, 200, l, backcolor, showAdj, min, max, FirstPictypeName, SecondPictypeName);
						}
						else
							bm = LintabGraphFlex80.GetBitmap(xx, yy, 250, 200, backcolor, showAdj, min, max, FirstPictypeName, SecondPictypeName);

						Bitmap tank = PictureGenerator.LoadPictureFile(Picname(linType.ValueStr));
						pic = new Bitmap(500, 200);

						Graphics grap = Graphics.FromImage(pic);
						grap.Clear(backcolor);
						grap.DrawImage(tank, new Rectangle(0, 0, tankPicWidth, 192), tankPicXOffset, 0, tankPicWidth, 192, GraphicsUnit.Pixel);
						grap.DrawImage(bm, new Rectangle(graphPosX, 0, 250, 200), 0, 0, 250, 200, GraphicsUnit.Pixel);
					}
				}
				try
				{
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
			// Name is lin_128.bmp when the composed bitmap is returned, and lin_0.bmp when
			// instData is null.
			pictureFilename = System.IO.Path.GetFileName(Name);			
			return pic;
		}

		/// <summary>
		/// wildcard for filemask for the picture file name 
		/// </summary>
		public override string PictureFile
		{
			get
			{
				return @"pages\Pg*_LIN_*";
			}
		}

		/// <summary>
		/// filename of the picture
		/// </summary>
		protected virtual string Picname(string sel)
		{
			string part="FX";
			string rangetype = "3x08x";
			string image = "Linear";
			switch (sel)
			{
				case "0":
					// Linear
					image = "Linear";
					break;
				case "1":
					// LiegenderRundtank
					image = "LiegenderRundtank";
					break;
				case "2":
					// Kugeltank
					image = "Kugeltank";
					break;
				case "3":
					// Rad
					image = "Rad";
					break;
				case "5":
					// Venturi
					image = "Venturi";
					break;
				case "6":
					// Palmer
					image = "Palmer";
					break;
				case "8":
					// VNotch
					image = "VNotch";
					break;
				case "9":
					// BiLinear
					image = "BiLinear";
					break;
				case "10":
					// BiRad
					image = "BiRad";
					break;
				default:
					image = "Kugeltank_OhneDiagramm";
					break;
			}
			return pictPath + @"pages\Pg" + part + @"_LIN_" + rangetype + "_" + image + ".png";
		}
	}
}
