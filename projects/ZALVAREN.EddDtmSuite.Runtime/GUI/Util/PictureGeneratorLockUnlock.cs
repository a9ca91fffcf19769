using System;
using System.Drawing;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Generates the lock/unlock picture displayed in the dtm virtual instrument
	/// </summary>
	public class PictureGeneratorLockUnlock : PictureGenerator
	{
		/// <summary>
		/// creates a new picturegenerator
		/// </summary>
		public PictureGeneratorLockUnlock(){}

		/// <summary>
		/// gets the picture for the standard picture type or null if the picturetyp "Others" is asked for
		/// </summary>
		/// <param name="selectedItem">the current selected item of the master combobox, when someone exists</param>
		/// <returns>bitmat of the picture</returns>
		protected override Bitmap getPicture(string selectedItem)
		{
			// Stays empty for signal devices and for measuring types that are not listed, so the
			// load below fails and the 10 by 10 placeholder is returned.
			string filenname = "";
			Bitmap pic;
			// The device id comes from the context here, not from the SubDeviceType variable.
			ZalvarenSubDeviceId deviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
			switch (context.Plattform)
			{
				case "P3":
				switch (deviceId.MeasType)
				{
					case ZalvarenSubDeviceId.MeasuringTypes.puls:
						// The cast assumes the P3 namespace yields P3Functions; any other type
						// throws.
						P3Functions functions = (P3Functions)global::ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
						if (functions.IsWL61(context.DeviceTypeId))
							filenname = "PgPSWL_Pin_1x06x.png";
						else
						filenname = "PgPS_Pin_1x06x.png";
						break;
					case ZalvarenSubDeviceId.MeasuringTypes.flex:
						filenname = "PgPS_Pin_1x06x.png";
						break;
					case ZalvarenSubDeviceId.MeasuringTypes.son:
						filenname = "PgPS_Pin_1x06x.png";
						break;
					case ZalvarenSubDeviceId.MeasuringTypes.barAbs: //flow and pressure
					case ZalvarenSubDeviceId.MeasuringTypes.barDif:
					case ZalvarenSubDeviceId.MeasuringTypes.barRel:
						filenname = "PgPS_Pin_1x06x.png";
						break;
					case ZalvarenSubDeviceId.MeasuringTypes.cap:
						break;
				}
					break;
				default:
				switch (deviceId.MeasType)
				{
					case ZalvarenSubDeviceId.MeasuringTypes.puls:
						filenname = "PgPS_Pin_1x06x.png";
						break;
					case ZalvarenSubDeviceId.MeasuringTypes.son:
						filenname = "PgPS_Pin_1x06x.png";
						break;
					case ZalvarenSubDeviceId.MeasuringTypes.Met6xx:
						if (context.DeviceTypeId == "160820")
							filenname = "PgDIS_Lock.png";
						else
							filenname = "PgMET391_Lock.png";
						break;
					case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
						filenname = "PgPRO_Lock_7xxxx.png";
						break;
				}
				break;
			}

			this.pictureFilename	= filenname;
			try
			{
				pic = new Bitmap(System.IO.Path.Combine(pictPath, "pages", filenname));
			}
			catch (Exception e)
			{
				System.Diagnostics.Debugger.Log(0, "err", filenname + " error" + e.Message + e.StackTrace);
				return new Bitmap(10, 10);
			}
			ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase functionsBase = 	ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			// For SIL devices the label is drawn at x 260, centred vertically on the standard
			// picture height.
			if (functionsBase.IsSIL(new DtmMethodArgument(instData, context, dictionary)))
			{
				Graphics grap = Graphics.FromImage(pic);
				Image SILImage = PictureGenerator.LoadPictureFile(pictPath, @"misc\SilLabel.png");
				grap.DrawImage(SILImage, 
					260,
					this.standardPictureHeight / 2 - SILImage.Height / 2, 
					SILImage.Width, 
					SILImage.Height);
			}
			return pic;
		}
		/// <summary>
		/// wildcard for filemask for the picture file name 
		/// </summary>
		public override string PictureFile
		{
			get
			{
				// This is a plain name, not a mask, unlike the linearization generators.
				return "PgMET391_Lock";
			}
		}
	}
}
