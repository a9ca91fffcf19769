/*
 * Abstract base for trend file handlers. It holds the file name, path, last error text and length,
 * and declares the open, read, save and close operations that each file format implements. Context
 * objects come in through setter-only properties. The three extensions are read once from
 * VendorSpecifics when the type initializes.
 */
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public abstract class TrendFileBase
	{
		protected string	sFileVersion;
		protected string	filename;
		protected string	filepath;
		protected string	lastError;

		private TrendSensorInfo	sensorInfo;
		private TrendFileInfo	fileInfo;
		protected DtmContext context;
		/// <summary>
		/// This field is static, so setting Dictionary on any instance changes it for every
		/// handler.
		/// </summary>
		public static TextProvider dictionary;
		protected InstanceVariables devData;

		protected long fileLength = 0;

		public static readonly string DtmTrendExt = VendorSpecifics.FileExtensions.DTMTrendFileExtension;
		public static readonly string DeviceTrendExt = VendorSpecifics.FileExtensions.DeviceTrendFileExtension;
		public static readonly string DeviceTrendP3Ext = VendorSpecifics.FileExtensions.DeviceTrendP3FileExtension;

		/// <summary>
		/// Starts with an empty name and path and fresh info objects, so Comment works before any
		/// file is opened.
		/// </summary>
		public TrendFileBase()
		{
			filename		= "";
			filepath		= "";
			fileInfo		= new TrendFileInfo();
			sensorInfo		= new TrendSensorInfo();
		}

		public string FileVersion
		{
			get
			{
				return sFileVersion;
			}
		}

		public string Filename
		{
			get
			{
				return filename;
			}
			set
			{
				filename = value;
			}
		}

		public string Filepath
		{
			get
			{
				return filepath;
			}
			set
			{
				filepath = value;
			}
		}

		/// <summary>
		/// The base returns a wildcard, and derived formats may override it with their own
		/// extension.
		/// </summary>
		public virtual string Fileext
		{
			get
			{
				return ".*";
			}
		}

		/// <summary>
		/// Stays null until a derived class records a failure, and nothing here resets it.
		/// </summary>
		public string LastError
		{
			get
			{
				return lastError;
			}
		}

		public TextProvider Dictionary
		{
			set
			{
				dictionary = value;
			}
		}

		public DtmContext Context
		{
			set
			{
				context = value;
			}
		}

		public InstanceVariables DevData
		{
			set
			{
				devData = value;
			}
		}

		public string Comment 
		{
			get
			{
				return fileInfo.Comment;
			}
			set
			{
				fileInfo.Comment = value;
			}
		}

		public long FileLength
		{
			// Nothing in this base class assigns fileLength, so it reads 0 unless a derived class
			// sets it.
			get
			{
				return fileLength;
			}
		}

		public abstract bool OpenFile(string filepath, string filename);
		public abstract bool CloseFile();
		public abstract bool SaveFileAs(string newFilepath, string newFilename);
		public abstract void NewFile();
		public abstract bool ReadFile();
		public abstract bool GetValue(out TrendData trendData);
		public abstract bool AllowSaving();
		public abstract XmlDocument GetColInfo();
	}
}
