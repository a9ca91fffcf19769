/*
 * Sets up and fills a temporary trend file of echo distances for the connected device. NewFile has
 * to run first: it replaces any earlier file named after the serial number, adds one column per
 * echo channel to the shared trend data, and writes the header. After that, AddData appends
 * timestamped samples and SetUnit rewrites the unit of every column. All three methods work on the
 * data object returned by trendFile.GetValue.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Trend manager that records echo distances.
	/// </summary>
	public class DtmTrendFromEchoManager : DtmTrendManager
	{
		/// <summary>
		/// Holds one entry per echo channel, indexed by echo number, so every array needs at least
		/// as many entries as NewFile can create channels (two).
		/// </summary>
		protected string[] m_saUnit = new string []{ "45", "45"};
		
		protected string[] m_saUnitString = new string []{ "m", "m"};
		
		protected string[] m_saName = new string []{ "8", "8"};
		
		public DtmTrendFromEchoManager()
		{
		}

		public override string NewFile()
		{
		
			bFileSaved = false;

			// close the file
			trendFile.CloseFile();
   
			// Because the name depends only on the serial number, the same device always maps to
			// the same file, and it is deleted below before a new one is made.
			string sFilename = devData.GetVariable("Serialnumber").ValueStr + "_EchoTrend";
			string sFilePath = Path.GetTempPath();
			string sFile = Path.Combine(sFilePath, sFilename + TrendFileBase.DtmTrendExt);
			// remove the instances of the file
			try
			{
				// If deleting fails, the error is ignored and the file is created anyway.
				if(System.IO.File.Exists(sFile))
					System.IO.File.Delete(sFile);
			}
			catch
			{
			}

			trendFile.NewFile(); // create the file

			TrendData tdArg;
			trendFile.GetValue(out tdArg);
            
			DtmTrendData trendData = tdArg as DtmTrendData;

			try
			{
                // The device fields below are read from the live device variables.
                trendData.deviceTrendInfo.DtmVersion = TrendManagerBase.GetFormatedDtmVersion(context.DtmVersion);

				// fill the device informations from the actual device
				trendData.trendSensorInfo.DeviceName        = devData.GetVariable("DeviceName").ValueStr;
				trendData.trendSensorInfo.DeviceTypeNo      = devData.GetVariable("SubDeviceType").ValueStr;
				trendData.trendSensorInfo.SerialNumber      = devData.GetVariable("Serialnumber").ValueStr;
				trendData.trendSensorInfo.Tag               = devData.GetVariable("DeviceTag").ValueStr;

				// Counts the columns added so far; each menu entry stores the index of its column.
				int nColumn = 0;
				ArrayList alWriteOnly = new ArrayList();
				ArrayList alNotVisible = new ArrayList();
				ArrayList alNoData = new ArrayList();
				ArrayList dtmInternal = new ArrayList();
				ArrayList alValInFile = new ArrayList();
				dtmInternal.Add(-1); //  -1 wird verwendet zum anzeigen des Datums/Zeitpunktes
				int nrOfEcho = 1;

				// A flex device with type number "67" gets two echo columns; every other device
				// gets one.
				ZalvarenSubDeviceId deviceDefinition = new ZalvarenSubDeviceId(trendData.trendSensorInfo.DeviceTypeNo);
				// special case for DXR427 -> have variables for 1.Channel and 2.Channel
				if(deviceDefinition.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex && deviceDefinition.DeviceTypeNo == "67")
					nrOfEcho = 2;

				for(int echoNr = 0; echoNr < nrOfEcho; echoNr++)
				{
					string tempColType = "distanz";
					// Echo 0 gets an empty suffix and echo 1 gets "2", while the column ids are
					// "1" and "2".
					string tempValNameNr = echoNr > 0 ? (echoNr + 1).ToString() : ""; // i = 0 => no number, i = 1 => 2, i = 2 => 3
					// Every list in this loop gets exactly one entry per echo, so position i in
					// each list describes the same column. SetUnit depends on these positions
					// lining up.
					trendData.alMinValue.Add(0);
					trendData.alMaxValue.Add(1);
					trendData.alValueName.Add(m_saName[echoNr]);
					trendData.alValueNameNr.Add(tempValNameNr);
					trendData.alParentName.Add("");
					trendData.alParentNameNr.Add("");
					trendData.alValueUnits.Add(m_saUnit[echoNr]);
					trendData.alValueUnitStrings.Add(m_saUnitString[echoNr]);
					trendData.alName.Add("Echo_" + echoNr.ToString());


					trendData.alUserVisibility.Add(true);

					trendData.ColEntry.alId.Add((echoNr + 1).ToString());
					trendData.ColEntry.alColType.Add(tempColType);
					trendData.ColEntry.alFbNr.Add("1");
					trendData.ColEntry.alMmessGr.Add("");
					trendData.ColEntry.alVisibleUnit.Add("");
					trendData.ColEntry.alStorageUnit.Add("");
					trendData.ColEntry.alUnitString.Add("");
					trendData.ColEntry.alFormatDzp.Add("2");
					// Takes the entry just added, so the scale text is "0" for the minimum and "1"
					// for the maximum.
					trendData.ColEntry.alScaleMin.Add(trendData.alMinValue[trendData.alMinValue.Count - 1].ToString());
					trendData.ColEntry.alScaleMax.Add(trendData.alMaxValue[trendData.alMaxValue.Count - 1].ToString());
					trendData.ColEntry.alBlockNr.Add("");
					trendData.ColEntry.alTypeId.Add("");
					trendData.ColEntry.alTypeIdNr.Add("");

					trendData.MenuEntry.alIsParent.Add(false);
					trendData.MenuEntry.alParentPosition.Add(-1);
					trendData.MenuEntry.alValueId.Add((echoNr + 1).ToString());
					trendData.MenuEntry.alText.Add("");
					trendData.MenuEntry.alTextId.Add(m_saName[echoNr]);
					trendData.MenuEntry.alMstNr.Add("");
					trendData.MenuEntry.alTypeNr.Add("");
					trendData.MenuEntry.alUserVisibility.Add(true);
					trendData.MenuEntry.alIndexOfCol.Add(nColumn++);
				}
			
				// Any exception in this block is swallowed, so the file name is still returned
				// even if the header was not written.
				bNewTrend = true;
				trendFile.Filename = sFilename;
				trendFile.Filepath = sFilePath;
				((DtmTrendV1)trendFile).CreateFileHeader();
			}
			catch (Exception ex)
			{
				string str = ex.Message;
			}

			if(sFilename != "")
				sFilename += TrendFileBase.DtmTrendExt;

			return sFilename;
		}

		/// <summary>
		/// daYVal and iaStatus are passed on unchanged. Samples are written to the file only when
		/// it is a DtmTrendV1.
		/// </summary>
		public void AddData(DateTime dtXVal, double[] daYVal, int[] iaStatus)
		{
			TrendData trendDataTmp;
			trendFile.GetValue(out trendDataTmp);
			trendDataTmp.AddData(dtXVal, daYVal, iaStatus);
			if(trendFile is DtmTrendV1)
				((DtmTrendV1)trendFile).AddNewData();
		}

		public void SetUnit(string sUnitId)
		{
			TrendData trendDataTmp;
			trendFile.GetValue(out trendDataTmp);
			DtmTrendData trendData = trendDataTmp as DtmTrendData;
            UnitList unitList = new UnitList(context.TypeData.UnitTableSelection);
			// Resolves the display text for the unit id from the device's unit table, once for all
			// columns.
			string unit = unitList.Unit(DtmMethodsBase.IntParse(sUnitId));
            
			// The loop runs for alValueUnits.Count entries, so the ColEntry lists must have at
			// least that many.
			for(int i = 0; i < trendData.alValueUnits.Count; i++)
			{
				trendData.ColEntry.alVisibleUnit[i] = sUnitId;
				trendData.ColEntry.alStorageUnit[i] = sUnitId;
				trendData.alValueUnits[i] = sUnitId;
				trendData.ColEntry.alUnitString[i] = unit;
				trendData.alValueUnitStrings[i] = unit;
			}
		}
	}
}
