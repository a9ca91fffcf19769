/*
 * Holds the options of an echo curve request in an object that XmlSerializer turns into one
 * element, with every setting as an attribute, and reads back. The upload flags choose which
 * curves are requested and XResolution sets the x step. The false-signal fields carry a range, a
 * distance, an action code and a unit code, plus flags for downloading false signals and echoes.
 * IsInitialized is not written to XML, so a deserialized copy gets it only through setters that
 * run while its attributes are read.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	using System.Xml.Serialization;
	using System.IO;

	/// <summary>Serializeable class for DtmParameters</summary>
	public class RequestEchoCurvesP3
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create the instance in
		/// DeSerializeXml.
		/// </summary>
		public RequestEchoCurvesP3() : base()
		{
			xResolution = 1;
		}

		/// <summary>
		/// Only the setters of DetectionCurveUpload, EchoCurveUpload, EchosUpload, RawCurveUpload
		/// and XResolution make this true. Setting only false-signal or baseline options leaves
		/// IsInitialized false.
		/// </summary>
		private bool bInitialized = false;
		private bool detectionCurveUpload = false;
		private bool echoCurveUpload = false;
		private bool rawCurveUpload = false;
		private bool echosUpload = false;
		private bool falseSignalUpload = false;
		private bool baselineUpload = false;
		private bool differenceBaselineUpload = false;
		private bool detectionCurveInfoUpload = false;
		private int xResolution = 1;


		//false echo curve
		private bool falseSignal = false;
		private int falseSignalMode = 0;
		private double falseSignalStart = 0;
		private double falseSignalEnd = 0;
		private double falseSignalDistance = 0;
		private int unitCode = 45;

		private bool falseSignalDownload = false;
		private bool falseEchosDownload = false;

		private bool reloadFalseSignalAfterDownload = true;


		[XmlAttribute]
		public bool DetectionCurveUpload
		{
			get {return detectionCurveUpload;}
			set{
				detectionCurveUpload = value;
				bInitialized = true;
			}
		}
		
		[XmlAttribute]
		public bool EchoCurveUpload
		{
			get {return echoCurveUpload;}
			set
			{	echoCurveUpload = value;
				bInitialized = true;
			}
		}

		[XmlAttribute]
		public bool EchosUpload
		{
			get {return echosUpload;}
			set
			{	echosUpload = value;
				bInitialized = true;
			}
		}

		[XmlAttribute]
		public bool RawCurveUpload
		{
			get {return rawCurveUpload;}
			set
			{	rawCurveUpload = value;
				bInitialized = true;
			}
		}

		[XmlAttribute]
		public bool FalseSignalUpload
		{
			get {return falseSignalUpload;}
			// Unlike the four curve flags above, this setter does not mark the request as
			// initialized.
			set
			{   
				falseSignalUpload = value; 
			}
		}

		[XmlAttribute]
		public bool BaselineUpload
		{
			get {return baselineUpload;}
			set
			{    
				baselineUpload = value;
			}
		}

		[XmlAttribute]
		public bool DifferenceBaselineUpload
		{
			get {return differenceBaselineUpload;}
			set
			{
				differenceBaselineUpload = value;
			}
		}

		[XmlAttribute]
		public bool DetectionCurveInfoUpload
		{
			get {return detectionCurveInfoUpload;}
			set
			{
				detectionCurveInfoUpload = value;
			}
		}

		[XmlAttribute]
		public int XResolution
		{
			get {return xResolution;}
			set
			{	xResolution = value;
				bInitialized = true;
			}
		}

		[XmlAttribute]
		public bool FalseSignal
		{
			get {return falseSignal;}
			set
			{	
				falseSignal = value;
			}
		}

		/// <summary>
		/// The XML attribute takes the property name FalseSignalAction, not the name of its backing
		/// field falseSignalMode.
		/// </summary>
		[XmlAttribute]
		public int FalseSignalAction
		{
			get {return falseSignalMode;}
			set {falseSignalMode = value;}
		}

		[XmlAttribute]
		public int UnitCode
		{
			get {return unitCode;}
			set
			{	
				unitCode = value;
			}
		}

		[XmlAttribute]
		public double FalseSignalFunctionRangeFrom
		{
			get {return falseSignalStart;}
			set {falseSignalStart = value;}
		}

		[XmlAttribute]
		public double FalseSignalFunctionRangeTo
		{
			get {return falseSignalEnd;}
			set {falseSignalEnd = value;}
		}

		[XmlAttribute]
		public double FalseSignalFunctionDistance
		{
			get {return falseSignalDistance;}
			set {falseSignalDistance = value;}
		}


		[XmlAttribute]
		public bool FalseEchosDownload
		{
			get {return falseEchosDownload;}
			set {falseEchosDownload = value; }
		}

		[XmlAttribute]
		public bool FalseSignalDownload
		{
			get {return falseSignalDownload;}
			set {falseSignalDownload = value; }
		}

		[XmlAttribute]
		public bool ReloadFalseSignalAfterDownload
		{
			get {return reloadFalseSignalAfterDownload;}
			set {reloadFalseSignalAfterDownload = value; }
		}


		/// <summary>
		/// No property has a default-value marker, so every attribute is written, even when it
		/// still holds its default. Because StringWriter reports UTF-16, the XML declaration names
		/// utf-16.
		/// </summary>
		public string SerializeXml()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(RequestEchoCurvesP3));

			StringWriter writer = new StringWriter();

			serializer.Serialize(writer, this);

			return writer.ToString();
		}

		/// <summary>
		/// Starts from the constructor's defaults and runs the setter of each attribute present.
		/// Output of SerializeXml carries XResolution, so it always comes back with IsInitialized
		/// true. Missing attributes keep their defaults, such as XResolution 1, and malformed
		/// content throws InvalidOperationException.
		/// </summary>
		public static RequestEchoCurvesP3 DeSerializeXml(string content)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(RequestEchoCurvesP3));

			StringReader reader = new StringReader(content);

			RequestEchoCurvesP3 deserialized = (RequestEchoCurvesP3)serializer.Deserialize(reader);

			return deserialized;		
		}

		[XmlIgnore]
		public bool IsInitialized
		{get {return bInitialized;} }

		/// <summary>
		/// Assigns fields instead of going through the properties, so bInitialized is copied rather
		/// than forced to true. A new field must be added here, or clones keep its default.
		/// </summary>
		public RequestEchoCurvesP3 Clone()
		{
			RequestEchoCurvesP3 clone = new RequestEchoCurvesP3();
			clone.bInitialized = this.bInitialized;
			clone.detectionCurveUpload = this.detectionCurveUpload;
			clone.echoCurveUpload = this.echoCurveUpload;
			clone.rawCurveUpload = this.rawCurveUpload;
			clone.echosUpload = this.echosUpload;
			clone.falseSignalUpload = this.falseSignalUpload;
			clone.baselineUpload = this.baselineUpload;
			clone.differenceBaselineUpload = this.differenceBaselineUpload;
			clone.detectionCurveInfoUpload = this.detectionCurveInfoUpload;
			clone.xResolution = this.xResolution;
			clone.falseSignal = this.falseSignal;
			clone.falseSignalMode = this.falseSignalMode;
			clone.falseSignalStart = this.falseSignalStart;
			clone.falseSignalEnd = this.falseSignalEnd;
			clone.falseSignalDistance = this.falseSignalDistance;
			clone.unitCode = this.unitCode;
			clone.falseSignalDownload = this.falseSignalDownload;
			clone.falseEchosDownload = this.falseEchosDownload;
			clone.reloadFalseSignalAfterDownload = this.reloadFalseSignalAfterDownload;
			return clone;
		}
	}
}
