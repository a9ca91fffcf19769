#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Handels the function of the pointer to get the data
	/// </summary>
	public abstract class TrendManagerBase
	{
		#region Member

		/// <summary> Des </summary>
		protected TrendViewerSettings settingsOfViewer;

		/// <summary> Des </summary>
		protected TrendFileBase trendFile;

		/// <summary> Des </summary>
		protected InstanceVariables devData;

		/// <summary> Des </summary>
		protected TextProvider dictionary;

		/// <summary> Des </summary>
		protected DtmContext context;

		/// <summary> Des </summary>
		protected Parameters parList;

		/// <summary> Des </summary>
		protected bool bNewTrend;

		/// <summary> Des </summary>
		protected bool bFileSaved;

		/// <summary> Des </summary>
		private bool bWaitForFirstTimeWithSerialNumber;

		#endregion Member
		#region abstract functions

		public abstract bool NewDataSet(string sFilePath, string sFileName);
		
		public abstract string OpenFile();

		public abstract string SaveFileAs();

		public abstract string NewFile();

		public abstract string NewFile(string sFilepathWithoutExt);

		public abstract void ServiceCallback(string messageType, object messageData);
		#endregion
		#region constructors and destructors

		/// <summary>
		/// Constructor for the TrendManagerBase 
		/// </summary>
		public TrendManagerBase()
		{
			// A new manager starts with no unsaved data. This way the first New or Open does not
			// ask to save.
			bNewTrend = true;	
			bFileSaved = true;
			settingsOfViewer = new TrendViewerSettings();
			bWaitForFirstTimeWithSerialNumber = true;
		}
		#endregion
		#region virtual functions
		/// <summary>
		/// Gets the actual trend data data
		/// </summary>
		/// <param name="trendData"></param>
		/// <returns></returns>
		public virtual bool GetTrendCurve(out TrendData trendData)
		{
			return trendFile.GetValue(out trendData);
		}

		/// <summary>
		/// Clears all data and create a new file.
		/// </summary>
		/// <param name="sFileNameWithoutExt">Full name with path but without extension</param>
		/// <param name="bIgnoreOldFile">true, if the old file is not saved yet</param>
		/// <returns></returns>
		public virtual string NewFile(string sFileNameWithoutExt, bool bIgnoreOldFile)
		{
			// Marking the old data as saved stops NewFile from asking whether unsaved data should
			// be stored first.
			if (bIgnoreOldFile)
				this.bFileSaved = true;

			return NewFile(sFileNameWithoutExt);
		}

		/// <summary>
		/// Clears all data and creates a new file.
		/// </summary>
		/// <param name="bIgnoreOldFile"></param>
		/// <returns></returns>
		public virtual string NewFile(bool bIgnoreOldFile)
		{
			if (bIgnoreOldFile)
				this.bFileSaved = true;

			return NewFile();
		} 
		#endregion

		#region Get / Set
		/// <summary>
		/// Returns true if the file may be saved (not corrupted)
		/// </summary>
		/// <returns></returns>
		public bool AllowSaving()
		{
			return this.trendFile.AllowSaving();
		}

		/// <summary>
		/// The Text-Provider
		/// </summary>
		public TextProvider Dictionary { set { this.trendFile.Dictionary = value; } }

		public virtual DtmContext Context
		{
			set
			{
				context = value;
				this.trendFile.Context = value;
			}
		}

		/// <summary> Des </summary>
		public TrendViewerSettings SettingsOfViewer
		{
			get { return settingsOfViewer; }
			set { settingsOfViewer = value; }
		}

		public virtual void SetEnv(InstanceVariables devData, Parameters parList, DtmContext context, TextProvider dictionary)
		{
			
			this.devData = devData;
			this.dictionary = dictionary;
			this.context = context;
			this.parList = parList;

			this.trendFile.Dictionary = dictionary;
			this.trendFile.Context = context;
			this.trendFile.DevData = devData;

			// This runs only once, on the first call that has a real serial number. A file still
			// carrying the default "0_trend" name was created before the serial was known. It is
			// recreated so that its name uses the serial.
			if (devData != null && bWaitForFirstTimeWithSerialNumber && devData.GetVariable("Serialnumber") != null && devData.GetVariable("Serialnumber").ValueStr != "0")
			{
				
				if (trendFile.Filename.ToLower().Equals("0_trend"))
				{
					NewFile();
				}
				bWaitForFirstTimeWithSerialNumber = false;
			}			
		}

		/// <summary>
		/// Returns, true, if a new Trend is created (no other trend exists, no data uploaded yet
		/// </summary>
		public bool NewTrend
		{
			get
			{
				return bNewTrend;
			}
		}

		public string GetFilename()
		{
			return this.trendFile.Filename + this.trendFile.Fileext;
		}

		public virtual bool IsTemporaryFile()
		{
			// The file counts as temporary while it is unsaved. It also counts as temporary when
			// it holds no values, even if it has been saved.
			bool result = !bFileSaved;
			TrendData data;
			this.trendFile.GetValue(out data);
			if (data!= null)
			{
				int value = data.GetLength();
				result |= value == 0;
			}

			return result;
		}

		public string GetFilepath() { return trendFile.Filepath; }
		#endregion
		#region Event handling
		/// <summary>
		/// fired if saving process should be started
		/// </summary>
		public delegate void NewTrendDataEvent(object sender, TrendData trendData);

		/// <summary>
		/// fired if maximum file size is reached
		/// </summary>
		public delegate void MaximumFileSizeReachedEvent(object sender);

		public delegate void SetCursorEvent(object sender, Cursor cursor);

		/// <summary>
		/// Validates file selection during open file dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void openFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(sender is OpenFileDialog)
			{
				OpenFileDialog fileChooser = sender as OpenFileDialog;
				string sFilepath = fileChooser.FileName;
				if(sFilepath == "")
					e.Cancel = true;
				else if(!System.IO.File.Exists(sFilepath))
				{	// if file doesn't exist check for other extensions with same base name
					string sFileNameWithoutExt = Path.GetFileNameWithoutExtension(sFilepath);
					string sFilePathWithoutFileName = Path.GetDirectoryName(sFilepath);
					string filterList = fileChooser.Filter;
					string[] allfilter = filterList.Split('|');
					// FilterIndex is 1-based, and the split filter string alternates description
					// and pattern. The pattern of filter n is therefore at index 2n-1. For n = 1
					// this is index 1.
					string selectedFilter = allfilter[(fileChooser.FilterIndex * 2) - 1];
					// If the typed name does not exist, each extension of the chosen filter is
					// tried with the same base name. The first existing file is taken, and the
					// dialog closes with it.
					foreach (string filter in selectedFilter.Split(';'))
					{
						string sCurrExt = Path.GetExtension(filter);
						string sFilpathWithCorrectExt = Path.Combine(sFilePathWithoutFileName, sFileNameWithoutExt + sCurrExt);
						if (File.Exists(sFilpathWithCorrectExt))
						{  
							fileChooser.FileName = sFilpathWithCorrectExt;
							return;
						}
					}
					// no files with same base name and other extensions exist -> inform user
					context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("111", sFilepath) + "\n" + dictionary.Text("2402"));
					e.Cancel = true;
				}
			}
		}
		#endregion
		/// <summary> Checks the state of the actual data </summary>
		public bool IsEmptyFile 
		{
			get
			{
				// A missing file object and a missing data object are both treated as empty.
				if (trendFile == null)
					return true;

                TrendData trendData;
                trendFile.GetValue(out trendData);

                if (trendData == null)
					return true;

				return trendData.GetLength() == 0;
			}
		}
		#region static fuinctions
		/// <summary>
		/// Gets the formated Version-String
		/// </summary>
		/// <param name="contextDtmVersion"></param>
		public static string GetFormatedDtmVersion(string contextDtmVersion)
		{
			string sVersion = "0.0";
			System.Text.StringBuilder sbTmp = new System.Text.StringBuilder();

			uint iDotCount = 0;
			bool bNumberFound = false;
			bool bPotentialDot = false;
			char curr;
			foreach (char c in contextDtmVersion)
			{
				curr = c;
				if (Char.IsDigit(curr))
				{
					// A dot is only written once a further digit follows it. This way a trailing
					// dot, as in "1.2.", never ends up in the result.
					if (bPotentialDot)
					{
						if (bNumberFound)
						{
							sbTmp.Append('.');
							iDotCount++;
							bPotentialDot = false;
						}
					}
					bNumberFound = true;
					sbTmp.Append(curr);
				}
				else if (curr == '.' && bNumberFound != false && iDotCount < 3)
				{
					bPotentialDot = true;
				}
				else if (bNumberFound)
				{
					// Once a dotted number has been collected, any other character ends the scan.
					// A lone number without dots, like the "1" in "V1 2.5", is dropped, and the
					// scan starts again, giving "2.5".
					if (iDotCount >= 1)
					{
						break;
					}
					else
					{
						bNumberFound = false;
						sbTmp.Remove(0, sbTmp.Length);
					}
				}
			}
			// Input without at least one dotted number, including an empty string, returns "0.0".
			if (iDotCount >= 1)
				sVersion = sbTmp.ToString();

			return sVersion;
		}
		#endregion
	}
}
