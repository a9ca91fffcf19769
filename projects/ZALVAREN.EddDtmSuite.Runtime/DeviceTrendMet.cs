/*
 * Writes a device trend to a sectioned, semicolon-separated text file. DeviceTrendInfoMet holds
 * the trend settings as plain properties and can turn itself into XML. DeviceTrendMetV1 takes
 * these settings, the sensor info and the sample arrays. Call OpenFile first to set the target
 * file, then SetValue. SetValue creates or overwrites the file, writes the [BASICS] and
 * [SCALE_VALUE] header built by Basics, then writes the [VALUES] rows built by Values. The
 * reading, column-info and Save-As overrides return false, null or nothing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	//---------------------------------------------------------------------------------------------------//

	[Serializable]
	public class DeviceTrendInfoMet
	{
		/// <summary>
		/// These are the backing fields for the public properties below. XmlSerializer reads and
		/// writes them only through those properties, since it skips private fields.
		/// </summary>
		string	version;
		string  dtmVersion;
		string	tag;
		int		curveNo;
		int		trendMerkmalStart;
		int		trendMerkmalStop;
		int		trendMerkmalMeh;
		int		trendOptionModus;
		int		trendOptionStart;
		int		trendOptionStop;
		long	trendMerkmalRaster;
		double	trendMerkmalDifferenz;
		double	trendMerkmalStartVal;
		double	trendMerkmalStopVal;
		int		trendMesswertAuswahl;
		int		trendMesswertNr;
		int		trendMesswertSelect;
		int		trendOptionStopAuto;
		int		trendAktAnzahl;
		double	trendStartTime;
		int		trendValueFormat;

		/// <summary>
		/// Sets the defaults written when a caller changes nothing: fixed version strings, an empty
		/// Tag, a value format of 4 and zero for every other setting.
		/// </summary>
		public DeviceTrendInfoMet()
		{
			version						= "0.91";
			dtmVersion					= "0.001.001";
			tag							= "";
			curveNo						= 0;
			trendMerkmalStart			= 0;
			trendMerkmalStop			= 0;
			trendMerkmalMeh				= 0;
			trendOptionModus			= 0;
			trendOptionStart			= 0;
			trendOptionStop				= 0;
			trendMerkmalRaster			= 0;
			trendMerkmalDifferenz		= 0;
			trendMerkmalStartVal		= 0;
			trendMerkmalStopVal			= 0;
			trendMesswertAuswahl		= 0;
			trendMesswertNr				= 0;
			trendMesswertSelect			= 0;
			trendOptionStopAuto			= 0;
			trendAktAnzahl				= 0;
			trendStartTime				= 0;
			trendValueFormat			= 4;
		}

		public int TrendMerkmalStart
		{
			get
			{
				return trendMerkmalStart;
			}
			set
			{
				trendMerkmalStart = value;
			}
		}

		public int TrendMerkmalStop
		{
			get
			{
				return trendMerkmalStop;
			}
			set
			{
				trendMerkmalStop = value;
			}
		}

		public int TrendMerkmalMeh
		{
			get
			{
				return trendMerkmalMeh;
			}
			set
			{
				trendMerkmalMeh = value;
			}
		}

		public int TrendOptionModus
		{
			get
			{
				return trendOptionModus;
			}
			set
			{
				trendOptionModus = value;
			}
		}

		public int TrendOptionStart
		{
			get
			{
				return trendOptionStart;
			}
			set
			{
				trendOptionStart = value;
			}
		}

		public int TrendOptionStop
		{
			get
			{
				return trendOptionStop;
			}
			set
			{
				trendOptionStop = value;
			}
		}

		public long TrendMerkmalRaster
		{
			get
			{
				return trendMerkmalRaster;
			}
			set
			{
				trendMerkmalRaster = value;
			}
		}

		public double TrendMerkmalDifferenz
		{
			get
			{
				return trendMerkmalDifferenz;
			}
			set
			{
				trendMerkmalDifferenz = value;
			}
		}

		public double TrendMerkmalStartVal
		{
			get
			{
				return trendMerkmalStartVal;
			}
			set
			{
				trendMerkmalStartVal = value;
			}
		}

		public double TrendMerkmalStopVal
		{
			get
			{
				return trendMerkmalStopVal;
			}
			set
			{
				trendMerkmalStopVal = value;
			}
		}

		public int TrendMesswertAuswahl
		{
			get
			{
				return trendMesswertAuswahl;   
			}
			set
			{
				trendMesswertAuswahl = value;
			}
		}

		public int TrendMesswertNr
		{
			get
			{
				return trendMesswertNr;
			}
			set
			{
				trendMesswertNr = value;
			}
		}

		public int TrendMesswertSelect
		{
			get
			{
				return trendMesswertSelect;
			}
			set
			{
				trendMesswertSelect = value;
			}
		}

		public int TrendOptionStopAuto
		{
			get
			{
				return trendOptionStopAuto;
			}
			set
			{
				trendOptionStopAuto = value;
			}
		}

		public int TrendAktAnzahl
		{
			get
			{
				return trendAktAnzahl;
			}
			set
			{
				trendAktAnzahl = value;
			}
		}
		public double TrendStartTime
		{
			get
			{
				return trendStartTime;
			}
			set
			{
				trendStartTime = value;
			}
		}

		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		public string DtmVersion
		{
			get
			{
				return dtmVersion;
			}
			set
			{
				dtmVersion = value;
			}
		}

		public string Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		public int CurveNo
		{
			get
			{
				return curveNo;
			}
			set
			{
				curveNo = value;
			}
		}

		public int TrendValueFormat
		{
			get 
			{
				return trendValueFormat;
			}
			set
			{
				trendValueFormat = value;
			}
		}

		/// <summary>
		/// XmlSerializer writes each public read/write property as an element. Because the output
		/// goes to a StringWriter, the XML declaration names utf-16 as the encoding.
		/// </summary>
		public string SerializeXml()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(DeviceTrendInfoMet));

			StringWriter writer = new StringWriter();

			serializer.Serialize(writer, this);

			return writer.ToString();
		}

		public static DeviceTrendInfo DeSerializeXml(string content)
		{
			XmlSerializer serializer	= new XmlSerializer(typeof(DeviceTrendInfo));
			StringReader reader			= new StringReader(content);

			return (DeviceTrendInfo) serializer.Deserialize(reader);
		}
	}

	//---------------------------------------------------------------------------------------------------//

	public class DeviceTrendMetV1 : TrendFileBase
	{
		/// <summary>
		/// The writer is kept in a field so that CloseFile can close it after a write fails
		/// partway.
		/// </summary>
		System.IO.StreamWriter Tex;
		FileInfo		fileInfo;
		/// <summary>
		/// These are written as they stand for the MIN and MAX scale entries, and nothing in this
		/// class changes them.
		/// </summary>
		string minScaleVal	= "0";
		string maxScaleVal	= "1";

		public DeviceTrendMetV1()
		{
		}

		/// <summary>
		/// Returns true once the whole file is written. On any exception it returns false and
		/// leaves the message in LastError. This includes a missing fileInfo, a bad status string
		/// or arrays shorter than the point count.
		/// </summary>
		public bool SetValue(int[] xVal, float[,] yVal, string[] status, DeviceTrendInfoMet deviceTrendInfo, TrendSensorInfo trendSensorInfo)
		{
			try
			{
				// CreateText creates the file or truncates an existing one. If OpenFile has not
				// run, fileInfo is null, so this throws and the catch handles it.
				Tex			= fileInfo.CreateText();

				Tex.Write(Basics(deviceTrendInfo, trendSensorInfo));
				// The file is written in one pass in section order, so the header must go out
				// before the values.
				Tex.Write(Values(xVal, yVal, status, deviceTrendInfo, trendSensorInfo));

				Tex.Close();
			}
			catch (Exception e)
			{
				// Records the message for LastError and closes any writer already opened, so the
				// partly written file is not left open.
				lastError = e.Message;
				this.CloseFile();
				return false;
			}

			return true;
		}

		#region ITrendTextFileIO Members

		public override bool AllowSaving()
		{
			return true;
		}

		public override bool CloseFile()
		{
			if(Tex != null)
				Tex.Close();

			return true;
		}

		/// <summary>
		/// Builds the target from the Filepath property, the filename field and DeviceTrendExt, so
		/// these must be set first. Only the FileInfo object is created here; the file itself is
		/// created later by SetValue.
		/// </summary>
		public override bool OpenFile(string fPath, string fName)
		{
			try
			{
				fileInfo	= new FileInfo(this.Filepath + filename
									+ DeviceTrendExt);
			}
			catch (Exception e)
			{
				lastError	= e.Message;
				return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// These members have no real work in this writer.
		/// </summary>
		public override XmlDocument GetColInfo()
		{
			return null;
		}
		public override void NewFile()
		{}

		public override bool SaveFileAs(string newFilepath, string newFilename)
		{
			return false;
		}
		public override bool GetValue(out TrendData trendData)
		{
			trendData = null;
			return false;
		}
		public override bool ReadFile()
		{
			return false;
		}

		/// <summary>
		/// Builds the header as "KEY; value" lines ending in CRLF, and the comment above each line
		/// shows a sample. Doubles go through ToString with commas replaced by dots, so a culture
		/// that uses a decimal comma still gives dot decimals. Multi-part keys such as
		/// MEASURED_VALUE, START and STOP join their parts with a bare ";".
		/// </summary>
		private string Basics(DeviceTrendInfoMet deviceTrendInfo, TrendSensorInfo trendSensorInfo)
		{
			string	tex		= "";

			// [BASICS]
			tex		= "[BASICS]" + "\r\n";

			// 	VERSION; 0.82
			tex		+= "VERSION; " + deviceTrendInfo.Version + "\r\n";

			//	DEVICE_TYPE_ID; 102
			tex		+= "DEVICE_TYPE_ID; "		+ trendSensorInfo.DeviceTypeNo + "\r\n";

			//	DEVICE_NAME; MICROWAVE - LEVELTRONIC_HM50
			tex		+= "DEVICE_NAME; "			+ trendSensorInfo.DeviceName + "\r\n";

			//	SNR; 0
			tex		+= "SNR; "					+ trendSensorInfo.SerialNumber + "\r\n";

			//	TAG; MEAS. LOOP A
			tex		+= "TAG; "					+ trendSensorInfo.Tag + "\r\n";

			// DTM_VERSION; 01.08.23
			tex		+= "DTM_VERSION; "			+ deviceTrendInfo.DtmVersion + "\r\n";

			//	MEASURED_VALUE; 6; 0; 0
			tex		+= "MEASURED_VALUE; "		+ deviceTrendInfo.TrendMesswertAuswahl.ToString()
					   						+ ";" + deviceTrendInfo.TrendMesswertNr.ToString()
											+ ";" + deviceTrendInfo.TrendMesswertSelect.ToString() + "\r\n";

			//	UNIT; 4
			tex		+= "UNIT; "					+ deviceTrendInfo.TrendMerkmalMeh.ToString() + "\r\n";

			//	MEAS_LOOP; MEAS. LOOP A
			tex		+= "MEAS_LOOP; "			+ deviceTrendInfo.Tag + "\r\n";

			//	CURVE_NR; 5
			tex		+= "CURVE_NR; "				+ deviceTrendInfo.CurveNo.ToString() + "\r\n";

			//	TIME_MODE; 0
			tex		+= "TIME_MODE; "		+ deviceTrendInfo.TrendOptionModus.ToString() + "\r\n";

			//	UPDATE_TIMEBASE; 600
			tex		+= "UPDATE_TIMEBASE; "		+ deviceTrendInfo.TrendMerkmalRaster.ToString() + "\r\n";

			//	DIFFERENCE; 0
			tex		+= "DIFFERENCE; "		+ deviceTrendInfo.TrendMerkmalDifferenz.ToString().Replace(",", ".") + "\r\n";

			//	START; 0; 3; 11.00
			tex		+= "START; "		+ deviceTrendInfo.TrendOptionStart.ToString()
									+ ";" + deviceTrendInfo.TrendMerkmalStart
									+ ";"	+ deviceTrendInfo.TrendMerkmalStartVal.ToString().Replace(",", ".") + "\r\n";

			//	STOP; 0; 3; 11.00
			tex		+= "STOP; "			+ deviceTrendInfo.TrendOptionStop.ToString()
									+ ";" + deviceTrendInfo.TrendMerkmalStop
									+ ";"	+ deviceTrendInfo.TrendMerkmalStopVal.ToString().Replace(",", ".") + "\r\n";

			//	STOP_AUTO; 1
			tex		+= "STOP_AUTO; "		+ deviceTrendInfo.TrendOptionStopAuto.ToString() + "\r\n";

			//	START_TIME; 40660.9141880903
			DateTime	myTimeSpan = new DateTime(1970,1,1);
			// TrendStartTime counts seconds since 1970-01-01. It is written as an OLE Automation
			// date, that is days since 1899-12-30, so 0 gives 25569, 43200 gives 25569.5 and 86400
			// gives 25570.
			DateTime	correspondingDate	= myTimeSpan.AddSeconds(deviceTrendInfo.TrendStartTime);
			tex		+= "START_TIME; "		+ correspondingDate.ToOADate().ToString().Replace(",", ".") + "\r\n";

			//	NUMBER_PTS; 1

			tex		+= "NUMBER_PTS; "		+ deviceTrendInfo.TrendAktAnzahl.ToString() + "\r\n";

			// A blank line closes each section.
			tex += "\r\n";

			// 	[SCALE_VALUE]
			tex += "[SCALE_VALUE]" + "\r\n";

			//  MIN_TEMP; 0.0
			//  MAX_TEMP; 100.0
			tex += "MIN; " + minScaleVal + "\r\n";
			tex += "MAX; " + maxScaleVal + "\r\n";
			// The temperature bounds are fixed text and do not depend on the inputs.
			tex += "MIN_TEMP; 0.0" + "\r\n";
			tex += "MAX_TEMP; 100.0" + "\r\n";

			tex += "FORMAT; " + deviceTrendInfo.TrendValueFormat.ToString() + "\r\n";

			tex += "\r\n";

			return tex;
		}

		/// <summary>
		/// Emits up to TrendAktAnzahl rows. It stops early at the first point where both the x
		/// value and yVal[0, i] are zero, and treats that point as the end of the data. The arrays
		/// must be long enough to reach either that point or the count, or indexing throws.
		/// </summary>
		private string Values(int[] xVal, float[,] yVal, string[] status, 
			DeviceTrendInfoMet deviceTrendInfo, TrendSensorInfo trendSensorInfo)
		{
			// The capacity assumes about 20 characters per point plus room for the section tag.
			// The builder grows if the rows turn out longer.
			StringBuilder	tex	= new StringBuilder(deviceTrendInfo.TrendAktAnzahl * 20 + 100);

			//	[VALUES]
			tex.Append("[VALUES]" + "\r\n");

			//	90; 0.5066666666666667
			for(int i = 0; i <= deviceTrendInfo.TrendAktAnzahl-1; i++)
			{
				// X-Wert == 0; Y-Wert == 0
				if (xVal[i] == 0 && yVal[0, i] == 0)
					return tex.ToString();

				// Status must be an integer string, because int.Parse throws on anything else and
				// SetValue then fails. A status of 0 is written as an empty field.
				string	statStr = status[i];
				if (int.Parse(statStr) == 0)
				{
					statStr = "";
				}
				
				// Each row is y;status;x and uses only row 0 of yVal. For example, y 0.5 with
				// status "0" and x 90 gives "0.5;;90", while status "3" gives "0.5;3;90".
				tex.Append(yVal[0, i].ToString().Replace(",", "."));
				tex.Append(";");
				tex.Append(statStr);
				tex.Append(";");
				tex.Append(xVal[i].ToString());
				tex.Append("\r\n");
			}

			return tex.ToString();
		}
	}
}
