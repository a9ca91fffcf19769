/*
 * Manages one device trend file and switches between two file formats, DeviceTrendV1 and
 * DeviceTrendP3, based on the context's platform and the sub-device measuring type, or on the
 * extension of a file the user opens. OpenFile, NewFile and SaveFileAs run the user dialogs and
 * share the inherited bFileSaved flag, asking to save unsaved data before it is replaced.
 * ServiceCallback handles communication-service results. A finished trend upload is read through
 * NewDataSet and announced by NewTrendData and ExportRecord. Dynamic values fill the per-block
 * measuring-window arrays that StartDate, EndDate and HasDynamicData read. NewFile and
 * ServiceCallback use context and devData without null checks, so SetEnv must run first.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;


using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Controller for accessing trend libraries
	/// </summary>
	public partial class DeviceTrendManager : TrendManagerBase
	{
		#region Events
		/// <summary> Fired if saving process should be started </summary>
		public new event NewTrendDataEvent							NewTrendData;

		/// <summary> Event to cancel the upload</summary>
		public event CancelTrendUploadEvent							CancelTrendUpload;

		/// <summary> Event delegate</summary>
		public event NewDynamicDataEvent							NewDynamicData;

		/// <summary> Event delegate</summary>
		public event UploadBrokenEvent								UploadBroken;

		/// <summary> Event delegate</summary>
		public new event SetCursorEvent								SetCursor;
		#endregion Events
		
		#region Member
		/// <summary> Event delegate</summary>
		public event ExportRecordEvent ExportRecord;

		/// <summary> Des </summary>
		protected DateTime[] dtaMwStart;

		/// <summary> Des </summary>
		protected DateTime[] dtaMwEnd;
		
		/// <summary> Des </summary>
		protected bool bDynamicData;

		/// <summary> Des </summary>
		protected DateTime dtLoadingDate;

		#endregion
		#region constructors and destructors
		/// <summary>
		/// Constructor DeviceTrendManager
		/// </summary>
		public DeviceTrendManager()
		{
			// Starts with the V1 format and empty measuring-window arrays, so StartDate and
			// EndDate return DateTime(0) and HasDynamicData is false until dynamic values arrive.
			this.trendFile = new DeviceTrendV1();
			bDynamicData = false;
            dtaMwStart = new DateTime[0];
            dtaMwEnd = new DateTime[0];
		}


		/// <summary>
		/// Constructor DeviceTrendManager
		/// </summary>
		/// <param name="gnd3"></param>
		public DeviceTrendManager(bool gnd3)
		{
			// A true gnd3 selects the P3 format; otherwise this matches the parameterless
			// constructor.
			if (gnd3)
				this.trendFile = new DeviceTrendP3();
			else
                this.trendFile = new DeviceTrendV1();
			bDynamicData = false;
            dtaMwStart = new DateTime[0];
            dtaMwEnd = new DateTime[0];
		}
		#endregion
		#region set / get
		public override DtmContext Context
		{
			set
			{
				// An existing P3 file falls back to V1 only for platform "P2" on a non-pulse
				// device, and a V1 file moves to P3 for platform "P3" or any pulse device. For
				// example, a pulse device on "P2" gets or keeps P3.
				var subDeviceId = new ZalvarenSubDeviceId(value.DeviceTypeId);
				bool bTransLevel = subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls;

				if (this.trendFile is DeviceTrendP3)
				{
                    if (value.Plattform == "P2" && !bTransLevel)
					    this.trendFile = new DeviceTrendV1();
				}
                else if (value.Plattform == "P3" || bTransLevel)
                    this.trendFile = new DeviceTrendP3();

				// Runs after any swap so the base setter hands the context to the trend file that
				// is now current.
				base.Context = value;
			}
		}

		public override bool GetTrendCurve(out TrendData trendData)
		{
			bool result = this.trendFile.GetValue(out trendData);

			return result;
		}

		/// <summary>
		/// sFilePath must already end with a backslash and sFileName must have no extension, as
		/// every caller here prepares them. The result is the ReadFile outcome, and it is false
		/// when the file cannot be opened.
		/// </summary>
		public override bool NewDataSet(string sFilePath, string sFileName)
		{
            bool bResult = false;
            bool bLoadScriptSucceded = false;
			// open file and read it
			bResult = trendFile.OpenFile(sFilePath, sFileName);
			if (bResult)
			{
				bLoadScriptSucceded = trendFile.ReadFile();
				// The file is closed right after reading, whether or not ReadFile succeeded.
				trendFile.CloseFile();

				if (NewTrendData != null)
				{
					TrendData trendData;
					bResult = trendFile.GetValue(out trendData);
					if (bResult)
					{
						// Freshly loaded data counts as unsaved. OpenFile sets the flag back to
						// true afterwards, but an upload loaded from ServiceCallback stays unsaved
						// and triggers the save prompt later.
						this.bFileSaved = false;
						NewTrendData(this, trendData);
					}
				}
			}

			return bLoadScriptSucceded;
		}

		public override string OpenFile()
		{
			// When the context disables private dialogs, the method only warns and returns "". If
			// context or dictionary is null, this guard is skipped.
			if (context != null && dictionary != null && !context.PrivateDialogEnabled)
			{
				context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));

				return "";
			}

			// save old curve data
			string resultOfSaveDlgs;
			// Asks only for unsaved data under licence 1. Yes runs SaveFileAs, and a cancelled
			// save re-enters OpenFile to ask again. Cancel returns "", and No continues without
			// saving.
			if (!bFileSaved && context != null && context.DtmLicence == 1)
			{
				resultOfSaveDlgs = "";
				string srValue = dictionary.Text("axel_sId_116");
				if (context.Plattform == "P3")
					srValue = dictionary.Text("axel_sId_312");

				DialogResult dialogResult = context.SpecificFunctionContext.FdtMessageBox(srValue, dictionary.Text("35"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
				if (dialogResult == DialogResult.Yes)
				{
					resultOfSaveDlgs = this.SaveFileAs();
					if (resultOfSaveDlgs == "")
						return OpenFile();// opening canceled
				}
				else if (dialogResult == DialogResult.Cancel)
					return "";
			}

			// open trend file
			string sFilepath = "";
			string sExt = this.trendFile.Fileext;
			var openFileDialog = new OpenFileDialog();
			// The filter shows only the current format's extension. Because CheckFileExists is
			// off, the inherited openFileDialog_FileOk completes a typed base name with that
			// extension if such a file exists, or rejects the choice.
			openFileDialog.Filter = "TrendFiles (*"+ sExt +") | *" + sExt;
			openFileDialog.CheckFileExists = false;
			openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog_FileOk);

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				if (this.SetCursor != null)
					this.SetCursor(this, Cursors.WaitCursor);

				sFilepath = openFileDialog.FileName;

				// A chosen file whose extension differs replaces the trend file with the matching
				// format. Any unknown extension informs the user and returns "".
				if (Path.GetExtension(sFilepath) != sExt)
				{
					if (Path.GetExtension(sFilepath) == TrendFileBase.DeviceTrendExt)
						this.trendFile = new DeviceTrendV1();

					else if (Path.GetExtension(sFilepath) == TrendFileBase.DeviceTrendP3Ext)
						this.trendFile = new DeviceTrendP3();

					else
					{
						context.SpecificFunctionContext.FdtInfoBox(dictionary.Text("111", Path.GetFileName(sFilepath)) + "\n" + dictionary.Text("5302"));
						sFilepath = "";
						return "";
					}

				}
				// Splits, for example, "C:\data\abc.ext" into "C:\data\" and "abc", the form
				// NewDataSet expects.
				string sFileNameWithoutExt1 = Path.GetFileNameWithoutExtension(sFilepath);
				string sFilePathWithoutFileName = Path.GetDirectoryName(sFilepath) + "\\";
				bool bOpeningTrendSucceded = NewDataSet(sFilePathWithoutFileName, sFileNameWithoutExt1);
				

				// A file just opened from disk counts as saved even if reading failed. The chosen
				// path is returned either way.
				this.bFileSaved = true;

				if (this.SetCursor != null)
					this.SetCursor(this, Cursors.Default);
			}
			return sFilepath;
		}

		public override string SaveFileAs()
		{
			if (context != null && dictionary != null && !context.PrivateDialogEnabled)
			{
				context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));

				return "";
			}

			string sFilepath = "";

			var saveFileDialog = new SaveFileDialog();

			string sExt = this.trendFile.Fileext;

			saveFileDialog.CheckPathExists = true;
			saveFileDialog.ValidateNames = true;
			// Overwrite confirmation is left to saveFileDialog_FileOk, which asks through
			// FdtQuestionBox instead.
			saveFileDialog.OverwritePrompt = false;
			saveFileDialog.Filter = "TrendFiles (*"+ sExt +") | *" + sExt;
			saveFileDialog.AddExtension = true;
			saveFileDialog.DefaultExt = sExt;
			saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog_FileOk);

			TrendData trendData;
			this.trendFile.GetValue(out trendData);
			DateTime dtLoadingDate = this.LoadingDate;
			// A current name ending in "trend" (any case), such as the "<serial>_Trend" name
			// NewFile gives, is replaced by a proposed name. It is the sensor serial, an
			// underscore and 14 digits from LoadingDate: the year as four digits, then month, day,
			// hour, minute and second as two digits each. Other names are proposed unchanged.
			if (this.trendFile.Filename.ToLower().EndsWith("trend"))
				saveFileDialog.FileName = trendData.trendSensorInfo.SerialNumber + "_" +
										  dtLoadingDate.Year.ToString("0000") +
										  dtLoadingDate.Month.ToString("00") +
										  dtLoadingDate.Day.ToString("00") +
										  dtLoadingDate.Hour.ToString("00") +
										  dtLoadingDate.Minute.ToString("00") +
										  dtLoadingDate.Second.ToString("00") + this.trendFile.Fileext;
			else
				saveFileDialog.FileName = this.trendFile.Filename + this.trendFile.Fileext;

			DialogResult dlgResult = saveFileDialog.ShowDialog();

			if (dlgResult == DialogResult.OK)
			{
				sFilepath = saveFileDialog.FileName;
				string sFileNameWithoutExt = Path.GetFileNameWithoutExtension(sFilepath);
				string sFilePathWithoutFileName = Path.GetDirectoryName(sFilepath) + "\\";

				// The flag takes the trend file's save result, so a failed save leaves the data
				// marked unsaved. The chosen path is still returned.
				bFileSaved = this.trendFile.SaveFileAs(sFilePathWithoutFileName, sFileNameWithoutExt);
			}

			return sFilepath;
		}

		/// <summary>
		/// Marks the data saved so NewFile skips its prompt, builds the fresh temporary file, then
		/// saves it under the given directory and base name.
		/// </summary>
		public override string NewFile(string sFilepathWithoutExt)
		{
			bFileSaved = true;
			NewFile();

			trendFile.SaveFileAs(Path.GetDirectoryName(sFilepathWithoutExt),
                                Path.GetFileNameWithoutExtension(sFilepathWithoutExt));

			return GetFilename();
		}

		/// <summary>
		/// Uses the same save prompt as OpenFile; a Yes whose save is cancelled asks again through
		/// recursion.
		/// </summary>
		public override string NewFile()
		{
            string result;
			// save old curve data - orginal
			string resultOfSaveDlgs;
			if (!bFileSaved && context != null && context.DtmLicence == 1)
			{
				resultOfSaveDlgs = "";
				string srValue = dictionary.Text("axel_sId_116");
				if (context.Plattform == "P3")
					srValue = dictionary.Text("axel_sId_312");

				DialogResult dialogResult = context.SpecificFunctionContext.FdtMessageBox(srValue, dictionary.Text("35"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
				if (dialogResult == DialogResult.Yes)
				{
					resultOfSaveDlgs = SaveFileAs();
					if (resultOfSaveDlgs == "")
						return NewFile(); // save canceled
				}
				else if (dialogResult == DialogResult.Cancel)
					return "";
			}

			// Set before the old data is dropped so the new empty trend does not prompt.
			bFileSaved = true;

			trendFile.CloseFile();
			// Applies the same format rule as the Context setter, using the current context.
			var subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
			bool bTransLevel = subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls;

			if (this.trendFile is DeviceTrendP3)
			{
                if (context.Plattform == "P2" && !bTransLevel)
					this.trendFile = new DeviceTrendV1();
				
			}
            else if (context.Plattform == "P3" || bTransLevel)
                this.trendFile = new DeviceTrendP3(); 

            // The new trend lives in the system temp folder as "<serial>_Trend" plus the
            // extension. Any file already there is deleted first, and a failed delete is ignored.
            var filepath = Path.Combine(Path.GetTempPath(), devData.GetVariable("Serialnumber").ValueStr + "_Trend" + this.trendFile.Fileext);
			try { if (File.Exists(filepath)) File.Delete(filepath); }
			catch { }
			this.trendFile.NewFile();
			// This name ends in "_Trend", which SaveFileAs recognises when proposing a name;
			// SetEnv checks for it as "0_trend" while the serial is still 0.
			this.trendFile.Filename = devData.GetVariable("Serialnumber").ValueStr + "_Trend";

			TrendData trendData;
			if (this.trendFile.GetValue(out trendData) && NewTrendData != null)
                NewTrendData(this, trendData);

			// Returns the name with its extension, or "" when the trend file has no name.
			string sFilenameWithExt = trendFile.Filename;
			if (sFilenameWithExt != "")
				sFilenameWithExt += this.trendFile.Fileext;

			return sFilenameWithExt;
		}

		/// <summary>
		/// messageData must be a serialized CommServiceResult string; messageType is not used. Both
		/// job checks below run independently.
		/// </summary>
		public override void ServiceCallback(string messageType, object messageData)
		{
			CommServiceResult commServiceResult = CommServiceResult.DeSerialize((string)messageData);

			if (commServiceResult.JobType == CommJob.JobTypes.deviceTrend.ToString())
			{
				// For trend uploads, a string SpecificData holds the stored file's full path
				// without extension. On success it is loaded and then reported with its extension
				// through ExportRecord, and an empty path does nothing. Any other Success value
				// resets Progress and raises UploadBroken.
				if (commServiceResult.SpecificData as string != null)
				{
					if (commServiceResult.Success == 1)
					{
						string sFilenameWithoutExt = commServiceResult.SpecificData as string;
						if (sFilenameWithoutExt != "")
						{
							string filename = System.IO.Path.GetFileNameWithoutExtension(sFilenameWithoutExt);
							string path = System.IO.Path.GetDirectoryName(sFilenameWithoutExt) + '\\';
							NewDataSet(path, filename);
							if (ExportRecord != null)
								ExportRecord(this, sFilenameWithoutExt + this.trendFile.Fileext);
						}
					}
					else
					{	// upload failed
						Progress = 0;
						if (UploadBroken != null)
							UploadBroken(this);
					}
				}
				else if (commServiceResult.ErrInfo != null && commServiceResult.ErrInfo.Message != null)
				{
					// Without a path but with error text, the message is shown and the unchanged
					// current trend data is sent again through NewTrendData.
					context.SpecificFunctionContext.FdtMessageBox(commServiceResult.ErrInfo.Message, @"DeviceTrendManager", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

					TrendData trendData;
					bool bResult = trendFile.GetValue(out trendData);
					if (bResult && NewTrendData != null)
						NewTrendData(this, trendData);
				}
			}

			if (commServiceResult.JobType == CommJob.JobTypes.dynamicValues.ToString() && commServiceResult.SpecificData is CsrDynValues)
			{
				// get the data
				XmlElement dynValues = (commServiceResult.SpecificData as CsrDynValues).GetDynValues();
				// Start of Measuring Window for each TB
				// Create & init object vars
				var subDeviceId = new ZalvarenSubDeviceId(context.DeviceTypeId);
				// Block count: proTrac reads MaxTbCount and stays 0 if that read throws. Platform
				// "P3" or a pulse device forces 1. Other types keep 0, which leaves both arrays
				// empty.
				int iTbCount = 0;
				if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
				{
					try { iTbCount = devData.GetVariable("MaxTbCount").ValueInt; }
					catch { }
				}
				
                if (subDeviceId.Plattform == "P3" || subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
					iTbCount = 1;
				

				// The arrays are replaced on each callback, so earlier windows are lost, and
				// entries not filled below keep DateTime's default value.
				this.dtaMwStart = new DateTime[iTbCount];
				this.dtaMwEnd = new DateTime[iTbCount];
				
                 // Set dynamic data for P3  TrendFireTime and TrendLastTime
                if (subDeviceId.Plattform == "P3")
				{
					// On P3 the parameter names come from the P3Functions bound to the context's
					// function namespace. Values are seconds since 1970-01-01 UTC, so "86400" is
					// one day after that. The end value is read only when the start element
					// exists.
					P3Functions pFunctions = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
					string NameTrendRecordFirstTimeS = pFunctions.GetParNameTrendRecordFirstTimeS();
					string NameTrendRecordLastTimeS = pFunctions.GetParNameTrendRecordLastTimeS();

					XmlElement element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"" + NameTrendRecordFirstTimeS + "\"]");
					if (element != null)
					{
						this.dtaMwStart[0] = new DateTime(1970, 1, 1).AddSeconds(DtmMethodsBase.DoubleParse(element.GetAttribute("valueStr")));
                        
						element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"" + NameTrendRecordLastTimeS + "\"]");							
						this.dtaMwEnd[0] = new DateTime(1970, 1, 1).AddSeconds(DtmMethodsBase.DoubleParse(element.GetAttribute("valueStr")));
					}
				}
               // Set dynamic data for Puls64   TrendFirstTime and TrendLastTime
				if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
				{                    
						// Pulse devices use fixed parameter names with the same seconds
						// conversion. On a P3 pulse device this block runs after the P3 one and
						// overwrites index 0 when its element exists.
						string NameTrendRecordFirstTimeS = "TrendStatus_RecordFirstTime_s";
						string NameTrendRecordLastTimeS = "TrendStatus_RecordLastTime_s";

						XmlElement element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"" + NameTrendRecordFirstTimeS + "\"]");
						if (element != null)
						{
							this.dtaMwStart[0] = new DateTime(1970, 1, 1).AddSeconds(DtmMethodsBase.DoubleParse(element.GetAttribute("valueStr")));

							element = (XmlElement)dynValues.SelectSingleNode("DynVal[@name=\"" + NameTrendRecordLastTimeS + "\"]");
							this.dtaMwEnd[0] = new DateTime(1970, 1, 1).AddSeconds(DtmMethodsBase.DoubleParse(element.GetAttribute("valueStr")));
						}

				}
                // Set dynamic data for P2 TrendFirstTime and TrendLastTime
                if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac) //Transmitter Level TLBxx
				{
					// Each block i reads the child element "TB_" plus three digits, for example i
					// 7 gives "TB_007". Its MW_START and MW_END values are OLE Automation day
					// counts, and other entries are ignored.
					for (int i = 0; i < iTbCount; i++)
					{
						XmlElement tbNode = (XmlElement)dynValues.SelectSingleNode("TB_" + i.ToString("000"));
						if (tbNode != null)
						{
							foreach (XmlElement valNode in tbNode.SelectNodes("*"))
							{
								switch (valNode.GetAttribute("name"))
								{
									case "MW_START":
										this.dtaMwStart[i] = DateTime.FromOADate(DtmMethodsBase.DoubleParse(valNode.GetAttribute("valueStr")));
										break;
									case "MW_END":
										this.dtaMwEnd[i] = DateTime.FromOADate(DtmMethodsBase.DoubleParse(valNode.GetAttribute("valueStr")));
										break;
								}
							}
						}
					}
				}

				// Trigger Event
				bDynamicData = true;
				if (NewDynamicData != null)
					NewDynamicData(this);
			}
		}
		/// <summary> Percent of the running device trend upload; 0 when none runs or it broke </summary>
		public int Progress { get; set; }

		/// <summary>
		/// Gets the start date of TrendBlock
		/// </summary>
		public DateTime StartDate(int iBlockNo)
		{
			// A negative or too large block number, including any number while the arrays are
			// empty, yields DateTime(0).
			DateTime result = new DateTime(0);
			if (dtaMwStart != null && iBlockNo >= 0 && iBlockNo < dtaMwStart.Length)
				result = dtaMwStart[iBlockNo];
			return result;
		}
		/// <summary>
		/// Gets the end date of Trend Block 
		/// </summary>
		public DateTime EndDate(int iBlockNo)
		{
			DateTime result = new DateTime(0);
			if (dtaMwEnd != null && iBlockNo >= 0 && iBlockNo < dtaMwEnd.Length)
				result = dtaMwEnd[iBlockNo];
			return result;
		}

		/// <summary>
		/// Causes upload to stop in login of Data exchange
		/// </summary>
		/// <returns></returns>
		public bool CancelUploadTrendData()
		{
			// Returns the subscriber's answer, or false when nobody subscribed. With several
			// handlers, only the last one's result is kept.
			bool bResult = false;
			if (CancelTrendUpload != null)
				bResult = CancelTrendUpload(this);

			return bResult;
		}


		/// <summary> Check if the device holds dynamic trend date </summary>
		public bool HasDynamicData()
		{
			bool result = false;
			try
			{
                // The sub-device type comes from the SubDeviceType variable, and only proTrac
                // devices can return true. A block counts only if its end is more than 1 ms after
                // its start. For example, two blocks where one has end equal to start leave one
                // valid block, so the result is true.
                string sSubDeviceType = devData.Variables["SubDeviceType"].ValueStr;
				ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(sSubDeviceType);

				if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.proTrac)
				{
                	if (dtaMwStart == null || dtaMwEnd == null)
						result = false;
					else if (dtaMwStart.Length == 0 || dtaMwEnd.Length == 0)
						result = false;
					else
					{
						int iValues = dtaMwStart.Length;
						for (int i = 0; i < dtaMwStart.Length; i++)
							if (dtaMwEnd[i] <= dtaMwStart[i].AddMilliseconds(1))
								iValues--;
						
						if (iValues <= 0)
							result = false;
						else
							result = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception, such as a missing SubDeviceType variable, is logged and gives
				// false.
				Debug.WriteLine("HasDynamicData Exrror: " + ex.Message, "DeviceTrendManager");
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Validates file selection during save file dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void saveFileDialog_FileOk(
			object sender,
			System.ComponentModel.CancelEventArgs e)
		{
			if (sender is SaveFileDialog)
			{
				SaveFileDialog fileChooser = sender as SaveFileDialog;
				string sFilepath = fileChooser.FileName;
				// An empty name keeps the dialog open. For an existing file, No cancels, and Yes
				// allows the overwrite that the dialog itself no longer prompts for.
				if (sFilepath == "")
					e.Cancel = true;
				else if (File.Exists(sFilepath))
				{
					DialogResult result = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text("axel_sId_120", sFilepath), MessageBoxButtons.YesNo);
					if (result == DialogResult.No)
						e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Set by callers and read by SaveFileAs for the timestamp in the proposed file name.
		/// </summary>
		public DateTime LoadingDate { get { return dtLoadingDate; } set { dtLoadingDate = value; } }
		#endregion

		/// <summary> Asks the subscriber to cancel the upload </summary>
		public delegate bool CancelTrendUploadEvent(object sender);

		/// <summary> Fired after an uploaded record was stored </summary>
		public delegate void ExportRecordEvent(object sender, string filepath);

		/// <summary> Fired when new dynamic trend data arrived </summary>
		public delegate void NewDynamicDataEvent(object sender);

		/// <summary> Fired when an upload failed </summary>
		public delegate void UploadBrokenEvent(object sender);
	}

}
