/*
 * Holds build settings for device descriptions across fieldbuses. DeviceRevisionInfos groups, for
 * HART, HARTSil, PA and FF, a DeviceRevisionCollection with a SymbolTable, plus per-bus counts, a
 * Library, Options and PictureCompression. The smaller classes are property bags whose
 * [XmlAttribute] marks make XmlSerializer write them as attributes, while the public fields of
 * DeviceRevisionInfos become elements. Each constructor fills in defaults, so a new
 * DeviceRevisionInfos has every nested object in place before any value is read.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Holds Informations about the EDD-Revision(s), Symboltables and other Options
	/// </summary>
	public class DeviceRevisionInfos
	{
		public string Note;

		// Hart
		public DeviceRevisionCollection HartDeviceRevisions;
		public SymbolTable SymbolTable_HART;
		// LHART Revision : 5,6,7
		public byte HartRevision;

		// LHART
		public DeviceRevisionCollection HartSilDeviceRevisions;
		public SymbolTable SymbolTable_HARTSil;

		// PA
		public DeviceRevisionCollection PaDeviceRevisions;
        public SymbolTable SymbolTable_PB;
        public int NumberOfFBs_PB;
		public int BaseVvo3Slot_PB;
		public int BaseVvo3Index_PB;

		// FF
		public DeviceRevisionCollection FfDeviceRevisions;
		public SymbolTable SymbolTable_FF;
		public int NumberOfFBs_FF;
        /// <summary>
        /// Unlike the SymbolTable fields, this string is not set by the constructor and stays null
        /// until it is assigned or read from XML.
        /// </summary>
        public string Filenname_Symboltabelle_FF;

        // General
        public Library EddLibrary;
        public Options EddOptions;
        public PictureCompression Compression_Pictures;

        public DeviceRevisionInfos()
		{
			this.Note = "";
			this.HartDeviceRevisions = new DeviceRevisionCollection();
			this.SymbolTable_HART = new SymbolTable();
			// Defaults to 7, with both NumberOfFBs counters at 0 and the PB slot and index bases
			// at 4 and 80. XmlSerializer keeps these values for any member the XML omits.
			this.HartRevision = 7;
			this.HartSilDeviceRevisions = new DeviceRevisionCollection();
			this.SymbolTable_HARTSil = new SymbolTable();
			this.PaDeviceRevisions = new DeviceRevisionCollection();
			this.SymbolTable_PB = new SymbolTable();
			this.NumberOfFBs_PB = 0;
			this.BaseVvo3Slot_PB = 4;
			this.BaseVvo3Index_PB = 80;
			this.FfDeviceRevisions = new DeviceRevisionCollection();
			this.SymbolTable_FF = new SymbolTable();
			this.NumberOfFBs_FF = 0;
            this.EddLibrary = new Library();
		    this.EddOptions = new Options();
            this.Compression_Pictures = new PictureCompression();
        }
	}

	/// <summary>
	/// One Revision of the Edd-File
	/// </summary>
	public class DeviceRevision
	{
		private int    revision;               // default 1
		private int    fromFirmwareVersion;    // default 0
        private int    vvoCommunicationRevision;  // default 0
		private int    fieldbusCommunicationRevision;  // default 0
		private bool   useForEddBuild;         // default false

		[XmlAttribute]
		public int Revision
		{
			get {return this.revision;}
			set {this.revision = value;}
		}

		[XmlAttribute]
		public int FromFirmwareVersion
		{
			get {return this.fromFirmwareVersion;}
			set {this.fromFirmwareVersion = value;}
		}

        [XmlAttribute]
		public int VvoCommunicationRevision
		{
			get {return this.vvoCommunicationRevision;}
			set {this.vvoCommunicationRevision = value;}
		}

		[XmlAttribute]
		public int FieldbusCommunicationRevision
		{
			get {return this.fieldbusCommunicationRevision;}
			set {this.fieldbusCommunicationRevision = value;}
		}

		[XmlAttribute]
		public bool UseForEddBuild
		{
			get {return this.useForEddBuild;}
			set {this.useForEddBuild = value;}
		}

		public DeviceRevision()
		{
			this.revision = 1;
			this.fromFirmwareVersion = 0;
            this.vvoCommunicationRevision = 0;
            this.fieldbusCommunicationRevision = 0;
			this.useForEddBuild = false;
		}
	}

	public class Library
	{
        private string sourcepfad;
        private string ddCodeLibraryPrefix;

		[XmlAttribute]
		public string Sourcepfad
		{
			get {return this.sourcepfad;}
			set {this.sourcepfad = value;}
		}

        [XmlAttribute]
        public string DDCodeLibraryPrefix
        {
            get { return this.ddCodeLibraryPrefix; }
            set { this.ddCodeLibraryPrefix = value; }
        }
		/// <summary>
		/// Only the prefix gets a default; Sourcepfad stays null, and XmlSerializer writes no
		/// attribute for a null string.
		/// </summary>
		public Library()
		{
			this.ddCodeLibraryPrefix = String.Empty;
		}
	}

	public class Options
	{
		private bool	packedAiTb;
		private bool	zeroTerminatedStrings;

		[XmlAttribute]
		public bool PackedAiTb
		{
			get {return this.packedAiTb;}
			set {this.packedAiTb = value;}
		}
		[XmlAttribute]
		public bool ZeroTerminatedStrings
		{
			get {return this.zeroTerminatedStrings;}
			set {this.zeroTerminatedStrings = value;}
		}
		/// <summary>
		/// PackedAiTb starts true and ZeroTerminatedStrings false, so an XML element lacking either
		/// attribute keeps these values.
		/// </summary>
		public Options()
		{
			this.packedAiTb = true;
			this.zeroTerminatedStrings = false;
		}
	}
	public class SymbolTable
	{
		private string path;
		private string filenname;

		[XmlAttribute]
		public string Path
		{
			get {return this.path;}
			set {this.path = value;}
		}

		[XmlAttribute]
		public string Filename
		{
			get {return this.filenname;}
			set {this.filenname = value;}
		}
        /// <summary>
        /// Both strings start empty rather than null; the Filename property reads and writes the
        /// field spelled filenname.
        /// </summary>
        public SymbolTable()
        {
            this.path = String.Empty;
            this.filenname = String.Empty;
        }
    }
}
