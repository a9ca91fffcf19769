using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Device trend file of the P2 devices: a [BASICS] block with the recording settings and a
	/// [VALUES] block with one line "time; status; value[; temperature]" per point. Time is the
	/// device time stamp in seconds when TIME_MODE is not 0, else the point number times
	/// UPDATE_TIMEBASE seconds; both count from START_TIME.
	/// </summary>
	public class DeviceTrendV1 : TrendFileBase
	{
		protected FileInfo fileInfo = null;
		private DeviceTrendData trendData = null;

		public override string Fileext
		{
			get { return DeviceTrendExt; }
		}

		public override bool OpenFile(string fPath, string fName)
		{
			this.Filepath = fPath;
			this.Filename = fName;
			try
			{
				// Windows refuses these characters in a path (a P3 trend result is XML); Mono does not.
				if ((fPath + fName).IndexOfAny(new char[] { '"', '<', '>', '|' }) >= 0)
					return false;
				fileInfo = new FileInfo(Path.Combine(fPath, fName + Fileext));
			}
			catch (Exception e)
			{
				lastError = e.Message;
				return false;
			}
			return true;
		}

		public override bool CloseFile()
		{
			return true;
		}

		/// <summary>
		/// Writes the points read from the device. xVal is null when the device records by time
		/// raster; yVal holds the value in row 0 and the temperature in row 1 if recorded.
		/// </summary>
		public bool SetValue(int[] xVal, float[,] yVal, string[] status, DeviceTrendInfo deviceTrendInfo, TrendSensorInfo trendSensorInfo)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("[BASICS]\r\n");
				sb.Append("VERSION; " + deviceTrendInfo.Version + "\r\n");
				sb.Append("DEVICE_TYPE_ID; " + trendSensorInfo.DeviceTypeNo + "\r\n");
				sb.Append("DEVICE_NAME; " + trendSensorInfo.DeviceName + "\r\n");
				sb.Append("SNR; " + trendSensorInfo.SerialNumber + "\r\n");
				sb.Append("TAG; " + trendSensorInfo.Tag + "\r\n");
				sb.Append("DTM_VERSION; " + deviceTrendInfo.DtmVersion + "\r\n");
				sb.Append("MEASURED_VALUE; " + deviceTrendInfo.TrendMesswertAuswahl + "; " + deviceTrendInfo.TrendMesswertNr + "; " + deviceTrendInfo.TrendMesswertSelect + "\r\n");
				sb.Append("UNIT; " + deviceTrendInfo.TrendMerkmalMeh + "\r\n");
				sb.Append("TIME_MODE; " + deviceTrendInfo.TrendOptionModus + "\r\n");
				sb.Append("UPDATE_TIMEBASE; " + text(deviceTrendInfo.TrendMerkmalRaster) + "\r\n");
				sb.Append("TEMPERATURE; " + deviceTrendInfo.TrendOptionTemp + "\r\n");
				sb.Append("START_TIME; " + text(deviceTrendInfo.TrendStartTime) + "\r\n");
				sb.Append("\r\n[VALUES]\r\n");
				int count = Math.Min(deviceTrendInfo.TrendAktAnzahl, Math.Min(yVal.GetLength(1), status.Length));
				for (int i = 0; i < count; i++)
				{
					sb.Append((xVal != null ? xVal[i] : 0) + "; " + status[i]);
					for (int j = 0; j < yVal.GetLength(0); j++)
						sb.Append("; " + text(yVal[j, i]));
					sb.Append("\r\n");
				}
				File.WriteAllText(fileInfo.FullName, sb.ToString(), Encoding.ASCII);
			}
			catch (Exception e)
			{
				lastError = e.Message;
				return false;
			}
			return true;
		}

		private static string text(double value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads a file written by SetValue; false when it cannot be read.
		/// </summary>
		public override bool ReadFile()
		{
			trendData = new DeviceTrendData();
			DeviceTrendInfo info = trendData.deviceTrendInfo;
			TrendSensorInfo sensor = trendData.trendSensorInfo;
			bool values = false;
			int point = 0;
			try
			{
				foreach (string line in File.ReadAllLines(fileInfo.FullName))
				{
					if (line.StartsWith("["))
					{
						values = line.StartsWith("[VALUES]");
						if (values)
							addCurves();
						continue;
					}
					string[] parts = line.Split(';');
					if (parts.Length < 2)
						continue;
					if (values)
					{
						double[] daY = new double[parts.Length - 2];
						for (int j = 0; j < daY.Length; j++)
							daY[j] = DtmMethodsBase.DoubleParse(parts[j + 2]);
						double seconds = info.TrendOptionModus != 0 ? DtmMethodsBase.DoubleParse(parts[0]) : point * info.TrendMerkmalRaster;
						trendData.AddData(DateTime.FromOADate(info.TrendStartTime).AddSeconds(seconds), daY, DtmMethodsBase.IntParse(parts[1]));
						point++;
						continue;
					}
					string value = parts[1].Trim();
					switch (parts[0])
					{
						case "VERSION": info.Version = value; break;
						case "DEVICE_TYPE_ID": sensor.DeviceTypeNo = value; break;
						case "DEVICE_NAME": sensor.DeviceName = value; break;
						case "SNR": sensor.SerialNumber = value; break;
						case "TAG": sensor.Tag = value; break;
						case "DTM_VERSION": info.DtmVersion = value; break;
						case "MEASURED_VALUE":
							info.TrendMesswertAuswahl = DtmMethodsBase.IntParse(value);
							if (parts.Length == 4)
							{
								info.TrendMesswertNr = DtmMethodsBase.IntParse(parts[2]);
								info.TrendMesswertSelect = DtmMethodsBase.IntParse(parts[3]);
							}
							break;
						case "UNIT": info.TrendMerkmalMeh = DtmMethodsBase.IntParse(value); break;
						case "TIME_MODE": info.TrendOptionModus = DtmMethodsBase.IntParse(value); break;
						case "UPDATE_TIMEBASE": info.TrendMerkmalRaster = DtmMethodsBase.DoubleParse(value); break;
						case "TEMPERATURE": info.TrendOptionTemp = DtmMethodsBase.IntParse(value); break;
						case "START_TIME": info.TrendStartTime = DtmMethodsBase.DoubleParse(value); break;
					}
				}
			}
			catch (Exception e)
			{
				lastError = e.Message;
				return false;
			}
			// AddData counted the points read; the header's count is not used.
			trendData.setMinMaxValue();
			return true;
		}

		/// <summary>
		/// The value curve, and the temperature curve in tenths of degrees Celsius if recorded.
		/// </summary>
		private void addCurves()
		{
			DeviceTrendInfo info = trendData.deviceTrendInfo;
			info.TrendAktAnzahl = 0;
			trendData.alValueName.Add(info.GetCurveName(trendData.trendSensorInfo.DeviceTypeNo));
			trendData.alValueUnits.Add(info.TrendMerkmalMeh.ToString());
			trendData.alFormat.Add(info.TrendValueFormat);
			if (info.TrendOptionTemp != 0)
			{
				trendData.alValueName.Add(info.TrendTempTextId);
				trendData.alValueUnits.Add("32");
				trendData.alFormat.Add(info.TrendTempFormat);
			}
		}

		public override bool GetValue(out TrendData devTrendData)
		{
			devTrendData = trendData;
			return trendData != null;
		}

		public override void NewFile()
		{
			trendData = new DeviceTrendData();
		}

		/// <summary>
		/// Copies the file; afterwards this object refers to the copy.
		/// </summary>
		public override bool SaveFileAs(string newFilepath, string newFilename)
		{
			try
			{
				string target = Path.Combine(newFilepath, newFilename + Fileext);
				if (fileInfo.FullName != target)
				{
					File.Copy(fileInfo.FullName, target, true);
					OpenFile(newFilepath, newFilename);
				}
			}
			catch (Exception e)
			{
				lastError = e.Message;
				return false;
			}
			return true;
		}

		public override bool AllowSaving()
		{
			return true;
		}

		public override XmlDocument GetColInfo()
		{
			return null;
		}
	}
}
